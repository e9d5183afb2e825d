-- showman: master tables, settings rows and the lookup procedures of groups B and C (MariaDB dialect).

CREATE TABLE tbl_mst_ranges (type_code VARCHAR(50) NOT NULL, description VARCHAR(500), range1 INT, range2 INT,
  given_value INT, KEY (type_code));

CREATE TABLE tbl_mst_brand (brand_code VARCHAR(20) PRIMARY KEY, brand_name VARCHAR(100), brand_desc VARCHAR(200));
CREATE TABLE tbl_gen_category (cat_code VARCHAR(20) PRIMARY KEY, cat_desc VARCHAR(100));
CREATE TABLE tbl_mst_model (model_code VARCHAR(50) PRIMARY KEY, model_desc VARCHAR(200), sales_cn VARCHAR(1) DEFAULT 'Y',
  pro_family VARCHAR(50), brand_code VARCHAR(20), active VARCHAR(1) DEFAULT 'Y', upd_dt DATETIME DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE tbl_mst_stock (stk_code VARCHAR(50) PRIMARY KEY, stk_desc VARCHAR(200), device_title VARCHAR(200),
  cat_code VARCHAR(20), model_code VARCHAR(50), brand_code VARCHAR(20), on_sale VARCHAR(1) DEFAULT 'Y',
  active VARCHAR(1) DEFAULT 'Y', offer VARCHAR(16),
  sel_price DOUBLE DEFAULT 0, ws_price DOUBLE DEFAULT 0, shelf_price DOUBLE DEFAULT 0,
  shw_price2 DOUBLE DEFAULT 0, shw_price3 DOUBLE DEFAULT 0, shw_price4 DOUBLE DEFAULT 0, shw_price5 DOUBLE DEFAULT 0,
  shw_price6 DOUBLE DEFAULT 0, ws_price2 DOUBLE DEFAULT 0, ws_price3 DOUBLE DEFAULT 0, ws_price4 DOUBLE DEFAULT 0,
  ws_price5 DOUBLE DEFAULT 0, ws_price6 DOUBLE DEFAULT 0,
  created_by VARCHAR(50), created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  upd_by VARCHAR(50), upd_dt DATETIME DEFAULT CURRENT_TIMESTAMP, KEY (model_code), KEY (brand_code, cat_code));

-- loc_type: S showroom / store ...; loc_type2: R retail, V wholesale; price_group 1..6 picks the price column.
CREATE TABLE tbl_mst_location (loc_code VARCHAR(20) PRIMARY KEY, loc_name VARCHAR(100), arabic_name VARCHAR(100),
  phone VARCHAR(50), price_group INT, loc_type VARCHAR(1), loc_type2 VARCHAR(1), `int2` INT, `int3` INT, `int4` INT,
  active VARCHAR(1) DEFAULT 'Y');
CREATE TABLE tbl_rel_loc (parent VARCHAR(20) NOT NULL, child VARCHAR(20) NOT NULL, PRIMARY KEY (parent, child));

CREATE TABLE tbl_mst_user (user_code VARCHAR(50) PRIMARY KEY, user_name VARCHAR(100), user_type VARCHAR(20),
  loc_code VARCHAR(20), password VARCHAR(200), ip_address VARCHAR(50));

CREATE TABLE tbl_warranty (brand_code VARCHAR(20), cat_code VARCHAR(20), warranty INT);
CREATE TABLE tbl_policystatement (user_type VARCHAR(20), cat_code VARCHAR(20), brand_code VARCHAR(20));
CREATE TABLE tbl_mst_policystatement (tblName VARCHAR(100), readPS VARCHAR(1), writePS VARCHAR(1), deletePS VARCHAR(1));
CREATE TABLE tbl_all_showrooms (Loc1 VARCHAR(100), Phone1 VARCHAR(50), Loc2 VARCHAR(100), Phone2 VARCHAR(50),
  Loc3 VARCHAR(100), Phone3 VARCHAR(50), Loc4 VARCHAR(100), Phone4 VARCHAR(50));
CREATE TABLE tbl_showrooms_sites (loc_code VARCHAR(20) PRIMARY KEY, city_name VARCHAR(100), addr2 VARCHAR(200),
  winter_from_dt VARCHAR(50), winter_to_dt VARCHAR(50), longitude VARCHAR(50), latitude VARCHAR(50), image_link VARCHAR(500));
CREATE TABLE tbl_slides (slide_id INT AUTO_INCREMENT PRIMARY KEY, slide_image_link VARCHAR(500), slide_link VARCHAR(500),
  active VARCHAR(1) DEFAULT 'Y', title VARCHAR(200), `order` INT);
CREATE TABLE tbl_mst_ver_link (id VARCHAR(50) PRIMARY KEY, mabcoappver VARCHAR(50), description VARCHAR(500));

CREATE TABLE tbl_images (image_id INT AUTO_INCREMENT PRIMARY KEY, image_link VARCHAR(1000), image_type VARCHAR(2));
CREATE TABLE tbl_stock_image (stk_code VARCHAR(50) NOT NULL, image_id INT NOT NULL, PRIMARY KEY (stk_code, image_id));

CREATE TABLE tbl_gen_stock_on_hand (loc_code VARCHAR(20) NOT NULL, stk_code VARCHAR(50) NOT NULL,
  mobile_type VARCHAR(5) NOT NULL DEFAULT 'SL', qty INT DEFAULT 0, PRIMARY KEY (loc_code, stk_code, mobile_type));
CREATE TABLE tbl_gen_warranty (mobile_slno VARCHAR(50) NOT NULL, loc_code VARCHAR(20), stk_code VARCHAR(50),
  model_code VARCHAR(50), mobile_type VARCHAR(5) DEFAULT 'SL', wty_start_dt DATETIME, wty_end_dt DATETIME,
  fcc_set VARCHAR(20), void_wty VARCHAR(1) DEFAULT 'N', created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  upd_dt DATETIME DEFAULT CURRENT_TIMESTAMP, KEY (mobile_slno), KEY (loc_code), KEY (stk_code));
CREATE TABLE tbl_encrypted_serials (mobile_slno VARCHAR(50) PRIMARY KEY, code VARCHAR(200));

-- service: orders (status codes 1..22) and their invoices
CREATE TABLE tbl_ser_order_hdr (ord_no VARCHAR(20) PRIMARY KEY, mobile_slno VARCHAR(50), loc_code VARCHAR(20),
  status INT, trn_dt DATETIME DEFAULT CURRENT_TIMESTAMP, KEY (mobile_slno));
CREATE TABLE tbl_ser_invoice_hdr (inv_no VARCHAR(20) PRIMARY KEY, ord_no VARCHAR(20), loc_code VARCHAR(20),
  trn_dt DATETIME DEFAULT CURRENT_TIMESTAMP, spare_charge_total DOUBLE DEFAULT 0, wksp_charge DOUBLE DEFAULT 0,
  labour_charge DOUBLE DEFAULT 0, maintenance_disc DOUBLE DEFAULT 0, shw_disc DOUBLE DEFAULT 0, KEY (loc_code, trn_dt));

-- settings the code reads (description or range1 per type_code)
INSERT INTO tbl_mst_ranges (type_code, description, range1, range2, given_value) VALUES
 ('general', 'S000', NULL, NULL, NULL),             -- main store location
 ('secondary_wholesale', 'W000', NULL, NULL, NULL), -- store for wholesale transfers
 ('secondary_showroom', 'S001', NULL, NULL, NULL),  -- store for showroom transfers
 ('webserverlocation', 'http://127.0.0.1:8080/', NULL, NULL, NULL), -- prefix of slide images
 ('mabcoappver', '1.0', NULL, NULL, NULL),          -- current phone app version
 ('showmanver', 'Showman', 1, NULL, NULL),          -- range1: current Showman version
 ('adslofftime', '24', NULL, NULL, NULL),           -- hour from which unit requests close
 ('accessoryswap', '1', NULL, NULL, NULL),          -- quantity of an accessory swap
 ('appofferrange', 'app offer price range', 0, 0, NULL),
 ('appdisconoffer', 'app offer discount', 0, NULL, NULL),
 ('appinvocedate', 'app offer months', 3, NULL, NULL),
 ('dollarprice', 'USD', 1, NULL, NULL);             -- range1: local currency per dollar

DELIMITER //

-- price of a stock at a location: price_group picks the column, loc_type2 R retail / V wholesale
CREATE FUNCTION fn_loc_price(p_stk_code VARCHAR(50), p_loc_code VARCHAR(20)) RETURNS DOUBLE READS SQL DATA
BEGIN
  RETURN (SELECT CASE WHEN l.loc_type2 = 'R' THEN ELT(l.price_group, s.sel_price, s.shw_price2, s.shw_price3, s.shw_price4, s.shw_price5, s.shw_price6)
                      WHEN l.loc_type2 = 'V' THEN ELT(l.price_group, s.ws_price, s.ws_price2, s.ws_price3, s.ws_price4, s.ws_price5, s.ws_price6) END
          FROM tbl_mst_stock s, tbl_mst_location l WHERE s.stk_code = p_stk_code AND l.loc_code = p_loc_code);
END//

-- 1 when a Showman version newer than last_ver is out, else 0
CREATE PROCEDURE spr_check_showman_version(IN last_ver INT)
BEGIN
  SELECT CASE WHEN IFNULL(MAX(r.range1), 0) > last_ver THEN 1 ELSE 0 END FROM tbl_mst_ranges r WHERE r.type_code = 'showmanver';
END//

CREATE PROCEDURE ZENVATRA_Spr_GetSlides()
BEGIN
  SELECT slide_id, slide_image_link, slide_link, active, title, `order` FROM tbl_slides WHERE active = 'Y' ORDER BY `order`, slide_id;
END//

CREATE PROCEDURE spr_Get_Showrooms_Sites()
BEGIN
  SELECT s.city_name, l.loc_code, l.loc_name, l.phone, s.addr2, s.winter_from_dt, s.winter_to_dt, s.longitude, s.latitude, s.image_link
  FROM tbl_showrooms_sites s JOIN tbl_mst_location l ON l.loc_code = s.loc_code WHERE l.active = 'Y' ORDER BY s.city_name, l.loc_name;
END//

-- latest service order by its number or by the device serial
CREATE PROCEDURE spr_GetStatusBySOorSN(IN ord_no VARCHAR(20), IN mobile_slno VARCHAR(50))
BEGIN
  SELECT o.status FROM tbl_ser_order_hdr o WHERE o.ord_no = ord_no OR o.mobile_slno = mobile_slno ORDER BY o.trn_dt DESC LIMIT 1;
END//

-- the app's current version and download link, when it differs from the caller's
CREATE PROCEDURE udf_get_ver_link(IN `text` VARCHAR(50), IN id VARCHAR(50))
BEGIN
  SELECT v.mabcoappver, v.description FROM tbl_mst_ver_link v WHERE v.id = id AND (`text` IS NULL OR v.mabcoappver <> `text`);
END//

-- active stocks by description part / code / model (empty = any), with the showrooms holding them
CREATE PROCEDURE GetMstStocksByDesc(IN stk_desc VARCHAR(200), IN stk_code VARCHAR(50), IN model_code VARCHAR(50))
BEGIN
  SELECT s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.upd_dt, s.active, s.ws_price, s.shelf_price,
         s.shw_price2, s.shw_price3, s.shw_price4, s.shw_price5, s.shw_price6, s.ws_price2, s.ws_price3, s.ws_price4, s.ws_price5,
         s.ws_price6, IFNULL(s.offer, '') offer, h.loc_code
  FROM tbl_mst_stock s JOIN tbl_gen_stock_on_hand h ON h.stk_code = s.stk_code AND h.qty > 0
       JOIN tbl_mst_location l ON l.loc_code = h.loc_code AND l.loc_type = 'S' AND l.active = 'Y'
  WHERE s.active = 'Y' AND (IFNULL(stk_desc, '') = '' OR s.stk_desc LIKE CONCAT('%', stk_desc, '%'))
    AND (IFNULL(stk_code, '') = '' OR s.stk_code = stk_code) AND (IFNULL(model_code, '') = '' OR s.model_code = model_code)
  ORDER BY s.stk_code, h.loc_code;
END//

CREATE PROCEDURE GetStockByBrandAndCat(IN brand_code VARCHAR(20), IN cat_code VARCHAR(20))
BEGIN
  SELECT s.stk_code, IFNULL(s.device_title, s.stk_desc) device_title,
         (SELECT MIN(i.image_link) FROM tbl_stock_image si JOIN tbl_images i ON i.image_id = si.image_id AND i.image_type = '1'
          WHERE si.stk_code = s.stk_code) image_link, s.shelf_price
  FROM tbl_mst_stock s WHERE s.brand_code = brand_code AND s.cat_code = cat_code AND s.active = 'Y' ORDER BY s.stk_code;
END//

CREATE PROCEDURE spr_Get_Stock_By_Model_and_Cat(IN model_code VARCHAR(50), IN cat_code VARCHAR(20))
BEGIN
  SELECT s.stk_code, s.stk_desc FROM tbl_mst_stock s
  WHERE s.model_code = model_code AND s.cat_code = cat_code AND s.active = 'Y' ORDER BY s.stk_desc;
END//

CREATE PROCEDURE GetStkPrice(IN stk_code VARCHAR(50), IN loc_code VARCHAR(20))
BEGIN
  SELECT fn_loc_price(stk_code, loc_code);
END//

-- lowest price at the location among the model's active stocks
CREATE PROCEDURE spr_GetPriceByModel(IN model_code VARCHAR(50), IN loc_code VARCHAR(20), INOUT price VARCHAR(25))
BEGIN
  SET price = (SELECT CAST(MIN(fn_loc_price(s.stk_code, loc_code)) AS CHAR) FROM tbl_mst_stock s
               WHERE s.model_code = model_code AND s.active = 'Y');
END//

-- the price ranges products are searched by
CREATE PROCEDURE GetPrice()
BEGIN
  SELECT range1, range2, description FROM tbl_mst_ranges WHERE type_code = 'searchprice' ORDER BY range1;
END//

-- active stocks whose shelf price lies in the search range named desc
CREATE PROCEDURE GetBrandByPrice(IN `desc` VARCHAR(500))
BEGIN
  SELECT s.stk_code, IFNULL(s.device_title, s.stk_desc) device_title, CAST(ROUND(s.shelf_price) AS SIGNED) shelf_price,
         (SELECT MIN(i.image_link) FROM tbl_stock_image si JOIN tbl_images i ON i.image_id = si.image_id AND i.image_type = '1'
          WHERE si.stk_code = s.stk_code) image_link, s.cat_code, s.created_dt, s.stk_desc description
  FROM tbl_mst_stock s JOIN tbl_mst_ranges r ON r.type_code = 'searchprice' AND r.description = `desc`
  WHERE s.active = 'Y' AND s.shelf_price BETWEEN r.range1 AND r.range2 ORDER BY s.shelf_price, s.stk_code;
END//

DELIMITER ;
