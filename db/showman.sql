-- showman: master tables, settings rows and the lookup procedures (MariaDB dialect).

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

-- the stores that the settings above name
INSERT INTO tbl_mst_location (loc_code, loc_name) VALUES ('S000', 'Main store'), ('W000', 'Wholesale store'), ('S001', 'Showroom store');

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
  SELECT o.status FROM tbl_ser_order_hdr o WHERE (IFNULL(ord_no, '') <> '' AND o.ord_no = ord_no) OR (IFNULL(mobile_slno, '') <> '' AND o.mobile_slno = mobile_slno) ORDER BY o.trn_dt DESC LIMIT 1;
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

-- Stock movements, receipts, requisitions and serials: objects of the showman database.
-- A move changes the serial's row in tbl_gen_warranty (loc_code, mobile_type) and the quantities of
-- tbl_gen_stock_on_hand, and is recorded in tbl_str_transfer_hdr/det. Lists are comma separated.

CREATE TABLE tbl_str_transfer_hdr (trf_no VARCHAR(11) PRIMARY KEY, trn_dt DATETIME NOT NULL,
  loc_code VARCHAR(20) NOT NULL, issue_loc_code VARCHAR(20), receive_loc_code VARCHAR(20), driver_code VARCHAR(50),
  remarks VARCHAR(500), yearly_sn VARCHAR(50), created_by VARCHAR(50), KEY (trn_dt));
CREATE TABLE tbl_str_transfer_det (id INT AUTO_INCREMENT PRIMARY KEY, trf_no VARCHAR(11) NOT NULL, mobile_slno VARCHAR(50),
  stk_code VARCHAR(50), model_code VARCHAR(50), mobile_type VARCHAR(5), qty INT, from_loc_code VARCHAR(20),
  to_loc_code VARCHAR(20), KEY (trf_no), KEY (mobile_slno));
-- receipts of new serials into a location (spr_Generate_bulkmobile_receipt)
CREATE TABLE tbl_str_receipt_hdr (receipt_no VARCHAR(11) PRIMARY KEY, trn_dt DATETIME NOT NULL, loc_code VARCHAR(20),
  stk_code VARCHAR(50), qty INT, remarks VARCHAR(500), customs_info INT, created_by VARCHAR(50));
CREATE TABLE tbl_str_receipt_det (id INT AUTO_INCREMENT PRIMARY KEY, receipt_no VARCHAR(11) NOT NULL,
  mobile_slno VARCHAR(50), KEY (receipt_no));
-- accessory swaps: the main store sends new_serial to a showroom in exchange for the customer's old_serial
CREATE TABLE tbl_str_requisition_acc (req_id INT AUTO_INCREMENT PRIMARY KEY, receipt_no VARCHAR(11), trf_no VARCHAR(11),
  old_serial VARCHAR(50), new_serial VARCHAR(500), qty INT, loc_code VARCHAR(20), store_loc_code VARCHAR(20),
  user_code VARCHAR(50), user_name VARCHAR(100), trn_dt DATETIME, KEY (old_serial), KEY (loc_code));
-- last number given per kind (T transfer, R receipt, S serial) and key (location prefix + year)
CREATE TABLE tbl_gen_doc_counter (kind CHAR(1) NOT NULL, doc_key VARCHAR(6) NOT NULL, last_no INT NOT NULL,
  PRIMARY KEY (kind, doc_key));

DELIMITER //

-- Transfer dates are on the business's clock, which MstTransferReport reads as the site's clock + 8 hours.
CREATE FUNCTION fn_trn_dt() RETURNS DATETIME NOT DETERMINISTIC RETURN NOW() + INTERVAL 8 HOUR//

CREATE FUNCTION fn_list_count(p_list TEXT) RETURNS INT DETERMINISTIC
  RETURN IF(TRIM(IFNULL(p_list, '')) = '', 0, 1 + LENGTH(p_list) - LENGTH(REPLACE(p_list, ',', '')))//

-- the i-th item of a list (past the end: the last one)
CREATE FUNCTION fn_list_item(p_list TEXT, p_i INT) RETURNS VARCHAR(500) DETERMINISTIC
  RETURN TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_list, ''), ',', p_i), ',', -1))//

-- next number: first 4 characters of the location, 2-digit year, 5-digit sequence (11 characters)
CREATE FUNCTION fn_doc_no(p_kind CHAR(1), p_loc VARCHAR(20)) RETURNS VARCHAR(11) NOT DETERMINISTIC MODIFIES SQL DATA
BEGIN
  DECLARE k VARCHAR(6) DEFAULT CONCAT(RPAD(LEFT(IFNULL(p_loc, ''), 4), 4, '0'), DATE_FORMAT(fn_trn_dt(), '%y'));
  INSERT INTO tbl_gen_doc_counter VALUES (p_kind, k, LAST_INSERT_ID(1)) ON DUPLICATE KEY UPDATE last_no = LAST_INSERT_ID(last_no + 1);
  RETURN CONCAT(k, LPAD(LAST_INSERT_ID(), 5, '0'));
END//

-- n new serials ("APP0" + year + sequence, none already known), each followed by ','
CREATE FUNCTION GenerateSerialNumbers(n INT) RETURNS TEXT NOT DETERMINISTIC MODIFIES SQL DATA
BEGIN
  DECLARE r TEXT DEFAULT ''; DECLARE s VARCHAR(11);
  WHILE n > 0 DO
    SET s = fn_doc_no('S', 'APP');
    IF NOT EXISTS (SELECT 1 FROM tbl_gen_warranty w WHERE w.mobile_slno = s) THEN SET r = CONCAT(r, s, ','), n = n - 1; END IF;
  END WHILE;
  RETURN r;
END//

CREATE PROCEDURE spr_str_on_hand(IN p_loc VARCHAR(20), IN p_stk VARCHAR(50), IN p_type VARCHAR(5), IN p_qty INT)
  INSERT INTO tbl_gen_stock_on_hand (loc_code, stk_code, mobile_type, qty) VALUES (p_loc, p_stk, p_type, p_qty)
  ON DUPLICATE KEY UPDATE qty = IFNULL(qty, 0) + p_qty//

-- Moves serials (each to its type in p_types; none given: keeps its type) and 'SL' quantities of stock codes from
-- p_issue to p_receive (an existing other location) under one new transfer made by p_loc. A serial moves only when
-- it is at p_issue and not sold ('SO'), a quantity only when p_issue holds it; p_cats (empty: any) limits the
-- categories. The rest comes back in p_bad_*; p_trf_no is '' when nothing moved.
CREATE PROCEDURE spr_str_transfer(IN p_serials TEXT, IN p_types TEXT, IN p_stks TEXT, IN p_qtys TEXT, IN p_remarks VARCHAR(500),
  IN p_driver VARCHAR(50), IN p_issue VARCHAR(20), IN p_receive VARCHAR(20), IN p_loc VARCHAR(20), IN p_user VARCHAR(50),
  IN p_cats TEXT, IN p_yearly VARCHAR(50), OUT p_bad_sl TEXT, OUT p_bad_stk TEXT, OUT p_bad_qty TEXT, OUT p_trf_no VARCHAR(11))
BEGIN
  DECLARE i INT DEFAULT 1; DECLARE v_item, v_stk VARCHAR(500); DECLARE v_old, v_type VARCHAR(5); DECLARE v_qty INT;
  DECLARE v_ok BOOL;
  DECLARE CONTINUE HANDLER FOR NOT FOUND BEGIN END;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  SET p_bad_sl = '', p_bad_stk = '', p_bad_qty = '', p_trf_no = '', p_cats = IFNULL(p_cats, '');
  SET v_ok = IFNULL(p_issue <> p_receive, FALSE) AND EXISTS (SELECT 1 FROM tbl_mst_location l WHERE l.loc_code = p_receive);
  START TRANSACTION;
  IF v_ok THEN
    SET p_trf_no = fn_doc_no('T', p_loc);
    INSERT INTO tbl_str_transfer_hdr VALUES (p_trf_no, fn_trn_dt(), p_loc, p_issue, p_receive, p_driver, p_remarks, p_yearly, p_user);
  END IF;
  WHILE i <= fn_list_count(p_serials) DO
    SET v_item = fn_list_item(p_serials, i), v_stk = NULL;
    SELECT w.stk_code, w.mobile_type INTO v_stk, v_old FROM tbl_gen_warranty w JOIN tbl_mst_stock s ON s.stk_code = w.stk_code
      WHERE w.mobile_slno = v_item AND w.loc_code = p_issue AND w.mobile_type <> 'SO' AND (p_cats = '' OR FIND_IN_SET(s.cat_code, p_cats))
      LIMIT 1;
    SET v_type = IFNULL(NULLIF(fn_list_item(p_types, i), ''), v_old);
    IF v_ok AND v_stk IS NOT NULL THEN
      UPDATE tbl_gen_warranty w SET w.loc_code = p_receive, w.mobile_type = v_type, w.upd_dt = NOW()
        WHERE w.mobile_slno = v_item AND w.loc_code = p_issue;
      CALL spr_str_on_hand(p_issue, v_stk, v_old, -1);
      CALL spr_str_on_hand(p_receive, v_stk, v_type, 1);
      INSERT INTO tbl_str_transfer_det (trf_no, mobile_slno, stk_code, model_code, mobile_type, qty, from_loc_code, to_loc_code)
        SELECT p_trf_no, v_item, v_stk, s.model_code, v_type, 1, p_issue, p_receive FROM tbl_mst_stock s WHERE s.stk_code = v_stk;
    ELSE
      SET p_bad_sl = CONCAT_WS(',', NULLIF(p_bad_sl, ''), v_item);
    END IF;
    SET i = i + 1;
  END WHILE;
  SET i = 1;
  WHILE i <= fn_list_count(p_stks) DO
    SET v_item = fn_list_item(p_stks, i), v_qty = CAST(fn_list_item(p_qtys, i) AS SIGNED);
    IF v_ok AND v_qty > 0 AND EXISTS (SELECT 1 FROM tbl_gen_stock_on_hand h JOIN tbl_mst_stock s ON s.stk_code = h.stk_code
        WHERE h.loc_code = p_issue AND h.stk_code = v_item AND h.mobile_type = 'SL' AND h.qty >= v_qty
          AND (p_cats = '' OR FIND_IN_SET(s.cat_code, p_cats))) THEN
      CALL spr_str_on_hand(p_issue, v_item, 'SL', -v_qty);
      CALL spr_str_on_hand(p_receive, v_item, 'SL', v_qty);
      INSERT INTO tbl_str_transfer_det (trf_no, stk_code, model_code, mobile_type, qty, from_loc_code, to_loc_code)
        SELECT p_trf_no, v_item, s.model_code, 'SL', v_qty, p_issue, p_receive FROM tbl_mst_stock s WHERE s.stk_code = v_item;
    ELSE
      SET p_bad_stk = CONCAT_WS(',', NULLIF(p_bad_stk, ''), v_item), p_bad_qty = CONCAT_WS(',', NULLIF(p_bad_qty, ''), fn_list_item(p_qtys, i));
    END IF;
    SET i = i + 1;
  END WHILE;
  IF v_ok AND NOT EXISTS (SELECT 1 FROM tbl_str_transfer_det d WHERE d.trf_no = p_trf_no) THEN
    DELETE FROM tbl_str_transfer_hdr WHERE trf_no = p_trf_no;
    SET p_trf_no = '';
  END IF;
  COMMIT;
END//

-- the categories a user type deals in (its policy statement); none: no constraint
CREATE PROCEDURE spr_getCategoryConstraints(IN strUserType VARCHAR(20))
  SELECT DISTINCT p.cat_code FROM tbl_policystatement p WHERE p.user_type = strUserType AND IFNULL(p.cat_code, '') <> ''
  ORDER BY p.cat_code//

-- catCode: the quoted category list of wsSerial.getCategoryConstraintsCond ('' or "''": any)
CREATE PROCEDURE spr_Generate_transferNo(IN strMobileSerialNos TEXT, IN strMobileTypes TEXT, IN strStockCodes TEXT,
  IN strQtys TEXT, IN strRemarks VARCHAR(500), IN strDriverCode VARCHAR(50), IN strIssueLocCode VARCHAR(20),
  IN strReceiveLocCode VARCHAR(20), IN strLocCode VARCHAR(20), IN strUserCode VARCHAR(50), IN catCode TEXT,
  INOUT strMobileSrNoResult VARCHAR(4000), INOUT strStockCodesResult VARCHAR(4000), INOUT strQtyResult VARCHAR(4000),
  INOUT strTransferNo VARCHAR(11), IN strYearlySn VARCHAR(50))
  CALL spr_str_transfer(strMobileSerialNos, strMobileTypes, strStockCodes, strQtys, strRemarks, strDriverCode, strIssueLocCode,
    strReceiveLocCode, strLocCode, strUserCode, REPLACE(IFNULL(catCode, ''), '''', ''), strYearlySn,
    strMobileSrNoResult, strStockCodesResult, strQtyResult, strTransferNo)//

-- as spr_Generate_transferNo, but catCode is a user type (wsSerial.Transfer sends "U004"); res: where the first
-- serial is after the move
CREATE PROCEDURE spr_Generate_transferNo_2(IN strMobileSerialNos TEXT, IN strMobileTypes TEXT, IN strStockCodes TEXT,
  IN strQtys TEXT, IN strRemarks VARCHAR(500), IN strDriverCode VARCHAR(50), IN strIssueLocCode VARCHAR(20),
  IN strReceiveLocCode VARCHAR(20), IN strLocCode VARCHAR(20), IN strUserCode VARCHAR(50), IN catCode TEXT,
  INOUT strMobileSrNoResult VARCHAR(4000), INOUT strStockCodesResult VARCHAR(4000), INOUT strQtyResult VARCHAR(4000),
  INOUT strTransferNo VARCHAR(11), IN strYearlySn VARCHAR(50), INOUT res VARCHAR(4000))
BEGIN
  DECLARE v_cats TEXT DEFAULT (SELECT IFNULL(GROUP_CONCAT(DISTINCT p.cat_code), '') FROM tbl_policystatement p
    WHERE p.user_type = catCode AND IFNULL(p.cat_code, '') <> '');
  CALL spr_str_transfer(strMobileSerialNos, strMobileTypes, strStockCodes, strQtys, strRemarks, strDriverCode, strIssueLocCode,
    strReceiveLocCode, strLocCode, strUserCode, v_cats, strYearlySn, strMobileSrNoResult, strStockCodesResult, strQtyResult, strTransferNo);
  SET res = (SELECT w.loc_code FROM tbl_gen_warranty w WHERE w.mobile_slno = fn_list_item(strMobileSerialNos, 1) LIMIT 1);
END//

-- the serial as wsSerial.Transfer needs it, when it can be moved to loc_code (not sold, not there already)
CREATE PROCEDURE spr_check_transfer(IN mobile_slno VARCHAR(50), IN loc_code VARCHAR(20))
  SELECT w.loc_code, w.mobile_type, w.stk_code, l.loc_type2 FROM tbl_gen_warranty w LEFT JOIN tbl_mst_location l ON l.loc_code = w.loc_code
  WHERE w.mobile_slno = mobile_slno AND w.mobile_type <> 'SO' AND w.loc_code <> loc_code LIMIT 1//

CREATE PROCEDURE spr_Generate_ReceiptNo(IN strLocCode VARCHAR(20), INOUT strReceiptNo VARCHAR(11))
  SET strReceiptNo = fn_doc_no('R', strLocCode)//

-- Receives intQty new serials (strFileData, by comma or line) of a stock of the allowed categories (catCode as in
-- spr_Generate_transferNo) into strLocCode under the unused receipt number; all or nothing. Answers the receipt
-- number, or '' when nothing was received.
CREATE PROCEDURE spr_Generate_bulkmobile_receipt(IN strFileData TEXT, IN strStockCode VARCHAR(50), IN intQty INT,
  IN strRemarks VARCHAR(500), IN strLocCode VARCHAR(20), IN strUserCode VARCHAR(50), IN strReceiptNo VARCHAR(11),
  IN intCount INT, IN catCode TEXT, IN customs_info INT, IN flag INT)
BEGIN
  DECLARE i INT DEFAULT 1; DECLARE v_sl VARCHAR(500);
  DECLARE v_cats TEXT DEFAULT REPLACE(IFNULL(catCode, ''), '''', '');
  DECLARE v_list TEXT DEFAULT REPLACE(REPLACE(IFNULL(strFileData, ''), '\r', ''), '\n', ',');
  DECLARE v_ok BOOL DEFAULT IFNULL(strReceiptNo, '') <> '' AND intQty > 0 AND fn_list_count(v_list) = intQty;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  SET v_ok = v_ok AND NOT EXISTS (SELECT 1 FROM tbl_str_receipt_hdr r WHERE r.receipt_no = strReceiptNo)
    AND EXISTS (SELECT 1 FROM tbl_mst_location l WHERE l.loc_code = strLocCode)
    AND EXISTS (SELECT 1 FROM tbl_mst_stock s WHERE s.stk_code = strStockCode AND (v_cats = '' OR FIND_IN_SET(s.cat_code, v_cats)));
  START TRANSACTION;
  IF v_ok THEN
    INSERT INTO tbl_str_receipt_hdr VALUES (strReceiptNo, fn_trn_dt(), strLocCode, strStockCode, intQty, strRemarks, customs_info, strUserCode);
  END IF;
  WHILE v_ok AND i <= intQty DO
    SET v_sl = fn_list_item(v_list, i), i = i + 1;
    IF v_sl = '' OR EXISTS (SELECT 1 FROM tbl_gen_warranty w WHERE w.mobile_slno = v_sl) THEN
      SET v_ok = FALSE;
    ELSE
      INSERT INTO tbl_gen_warranty (mobile_slno, loc_code, stk_code, model_code, mobile_type)
        SELECT v_sl, strLocCode, s.stk_code, s.model_code, 'SL' FROM tbl_mst_stock s WHERE s.stk_code = strStockCode;
      INSERT INTO tbl_str_receipt_det (receipt_no, mobile_slno) VALUES (strReceiptNo, v_sl);
    END IF;
  END WHILE;
  IF v_ok THEN
    CALL spr_str_on_hand(strLocCode, strStockCode, 'SL', intQty);
    COMMIT;
  ELSE
    ROLLBACK;
  END IF;
  SELECT IF(v_ok, strReceiptNo, '') receipt_no;
END//

-- An accessory swap for the customer's serial strRemarks (once per serial): the main store str_loc_code sends the
-- new serial(s) strStockCodes to the showroom shwLocCode. strReceiptNo: the swap's number, '' when refused.
CREATE PROCEDURE spr_Generate_req_receipt_by_sl_Acc(IN strStockCodes VARCHAR(500), IN strQtys VARCHAR(20),
  IN strRemarks VARCHAR(500), IN shwLocCode VARCHAR(20), IN strUserCode VARCHAR(50), IN str_loc_code VARCHAR(20),
  IN strSessionUser VARCHAR(100), INOUT strReceiptNo VARCHAR(11))
BEGIN
  DECLARE v_trf VARCHAR(11) DEFAULT ''; DECLARE v_bad, v_bad2, v_bad3 TEXT;
  SET strReceiptNo = '';
  IF IFNULL(strRemarks, '') <> '' AND NOT EXISTS (SELECT 1 FROM tbl_str_requisition_acc r WHERE r.old_serial = strRemarks) THEN
    CALL spr_str_transfer(strStockCodes, '', '', '', strRemarks, '', str_loc_code, shwLocCode, str_loc_code, strUserCode, '', '',
      v_bad, v_bad2, v_bad3, v_trf);
    IF v_trf <> '' THEN
      SET strReceiptNo = fn_doc_no('R', shwLocCode);
      INSERT INTO tbl_str_requisition_acc (receipt_no, trf_no, old_serial, new_serial, qty, loc_code, store_loc_code, user_code,
        user_name, trn_dt)
        SELECT strReceiptNo, v_trf, strRemarks, strStockCodes, CAST(strQtys AS SIGNED), shwLocCode, str_loc_code, strUserCode,
          strSessionUser, h.trn_dt FROM tbl_str_transfer_hdr h WHERE h.trf_no = v_trf;
    END IF;
  END IF;
END//

-- who swapped an accessory for this serial before (no row: never)
CREATE PROCEDURE spr_check_serial_req_acc(IN mobile_slno VARCHAR(50))
  SELECT IFNULL(NULLIF(r.user_name, ''), r.user_code) FROM tbl_str_requisition_acc r WHERE r.old_serial = mobile_slno
  ORDER BY r.req_id LIMIT 1//

CREATE PROCEDURE spr_get_requisition_acc_by_loc(IN loc_code VARCHAR(20))
  SELECT r.old_serial, r.new_serial, r.trn_dt FROM tbl_str_requisition_acc r WHERE r.loc_code = loc_code
  ORDER BY r.trn_dt DESC, r.req_id DESC//

DELIMITER ;

-- Offers and the pharmacists' syndicate: objects of the showman database.

-- samabco.udf_getDate(): the server's current date and time, as the offer queries compare it with end_dt.
CREATE FUNCTION udf_getDate() RETURNS DATETIME NOT DETERMINISTIC RETURN NOW();

CREATE TABLE tbl_mst_new_offer_hdr (
  offer_no INT AUTO_INCREMENT PRIMARY KEY,
  offer_desc VARCHAR(500) NOT NULL DEFAULT '',
  start_dt DATETIME NOT NULL,
  end_dt DATETIME NOT NULL,
  offer_type VARCHAR(50) NOT NULL DEFAULT '',
  active CHAR(1) NOT NULL DEFAULT 'Y',
  type VARCHAR(50) NOT NULL DEFAULT '',
  brand VARCHAR(500) NOT NULL DEFAULT '',
  model VARCHAR(500) NOT NULL DEFAULT '',
  stk VARCHAR(500) NOT NULL DEFAULT '',
  loc_type VARCHAR(50) NOT NULL DEFAULT '',
  cat VARCHAR(100) NOT NULL DEFAULT '',
  cat_det VARCHAR(500) NOT NULL DEFAULT '',
  selected_stock TEXT,
  offer_spec VARCHAR(2000) NOT NULL DEFAULT '',
  item_count INT NOT NULL DEFAULT 0,
  val DECIMAL(18,2) NOT NULL DEFAULT 0,
  KEY (end_dt)
);

-- The stock items of an offer: how many of each and the price they sell at within the offer.
CREATE TABLE tbl_mst_new_offer_det (
  offer_no INT NOT NULL,
  stk_code VARCHAR(16) NOT NULL,
  qty INT NOT NULL DEFAULT 1,
  price DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (offer_no, stk_code)
);

-- Active offers not yet ended (through the whole end day), soonest ending first.
CREATE PROCEDURE getofferhdrs2()
  SELECT offer_no, offer_desc, start_dt, end_dt, offer_type, active, type, brand, model, stk, loc_type, cat, cat_det,
         offer_spec, item_count, val
  FROM tbl_mst_new_offer_hdr
  WHERE active = 'Y' AND udf_getDate() < end_dt + INTERVAL 1 DAY
  ORDER BY end_dt;

-- Pharmacists' syndicate. A pharmacy row is one pharmacy, one insurance company it accepts and one duty date.
CREATE TABLE ph_Insurance_companies (
  company_id INT AUTO_INCREMENT PRIMARY KEY,
  company_name VARCHAR(200) NOT NULL,
  icon VARCHAR(500) NOT NULL DEFAULT ''
);

CREATE TABLE tbl_mst_region (
  region_code VARCHAR(10) PRIMARY KEY,
  region_name VARCHAR(100) NOT NULL
);

CREATE TABLE ph_Pharmacies (
  pharmacy_id VARCHAR(20) NOT NULL,
  company_id INT NOT NULL,
  Name VARCHAR(200) NOT NULL,
  Address VARCHAR(500) NOT NULL DEFAULT '',
  Phone VARCHAR(50) NOT NULL DEFAULT '',
  From_Time VARCHAR(20) NOT NULL DEFAULT '',
  To_Time VARCHAR(20) NOT NULL DEFAULT '',
  Date DATE,
  region_code VARCHAR(10),
  region_name VARCHAR(100),
  ph VARCHAR(200) NOT NULL DEFAULT '',
  KEY (pharmacy_id), KEY (company_id), KEY (Date), KEY (region_code)
);

CREATE TABLE news (
  id INT AUTO_INCREMENT PRIMARY KEY,
  news_address VARCHAR(500) NOT NULL,
  news TEXT
);

CREATE PROCEDURE ph_spr_GetInsuranceCompanies()
  SELECT company_id, company_name, icon FROM ph_Insurance_companies ORDER BY company_name;

-- The pharmacies that accept the company.
CREATE PROCEDURE ph_spr_GetPharmacybyInsuranceCompany(IN company_id INT)
  SELECT DISTINCT p.company_id AS Company_id, p.Name, p.Address, p.Phone
  FROM ph_Pharmacies p WHERE p.company_id = company_id ORDER BY p.Name;

-- The insurance companies the pharmacy accepts.
CREATE PROCEDURE ph_GetInsurance_companiesByPharmacies(IN pharmacy_id VARCHAR(20))
  SELECT DISTINCT ic.company_name
  FROM ph_Pharmacies p JOIN ph_Insurance_companies ic ON ic.company_id = p.company_id
  WHERE p.pharmacy_id = pharmacy_id ORDER BY ic.company_name;

-- The pharmacies of a region (by region code), each with the companies it accepts.
CREATE PROCEDURE ph_Getpharmacybyregion(IN region VARCHAR(10))
  SELECT DISTINCT p.company_id AS Company_id, p.pharmacy_id, p.Name, ic.company_name, p.Address, p.Phone, p.ph
  FROM ph_Pharmacies p JOIN ph_Insurance_companies ic ON ic.company_id = p.company_id
  WHERE p.region_code = region ORDER BY p.Name, ic.company_name;

-- Newest news first.
CREATE PROCEDURE ph_spr_GetNakabaNews()
  SELECT id, news_address, news FROM news ORDER BY id DESC;

-- Showroom pages: e-payment units requests (CentralEPayment, CentralEPaymentPrint), the daily sync
-- user check (DailySync) and the 24-month warranty (Warranty24Customers). MariaDB dialect.

-- The units (subscriptions and credit) a customer can pay for at a showroom; stk_desc is the Arabic name.
CREATE TABLE tbl_mst_units_stock (
  stk_code VARCHAR(50) PRIMARY KEY,
  stk_desc VARCHAR(200) NOT NULL,
  active CHAR(1) NOT NULL DEFAULT 'Y'
);

-- One payment request of a customer at a showroom; notes tells the customer's draw (see spr_Insert_Sales_Unit_Request_New).
CREATE TABLE tbl_sal_units_request (
  req_id INT AUTO_INCREMENT PRIMARY KEY,
  custm_code INT NOT NULL,
  stk_code VARCHAR(50) NOT NULL,
  qty INT NOT NULL,
  loc_code VARCHAR(20) NOT NULL,
  is_urgent CHAR(1) NOT NULL DEFAULT 'N',
  is_feed CHAR(1) NOT NULL DEFAULT 'N',
  notes VARCHAR(500) NOT NULL DEFAULT '',
  created_by VARCHAR(50),
  created_dt DATETIME NOT NULL,
  KEY (custm_code, created_dt), KEY (loc_code)
);

-- Warranty products (stock items) that extend a model's warranty to 24 months.
CREATE TABLE tbl_rel_warranty24_model (
  model_code VARCHAR(50) NOT NULL,
  stk_code VARCHAR(50) NOT NULL,
  PRIMARY KEY (model_code, stk_code)
);

-- Serials given the 24-month warranty.
CREATE TABLE tbl_warranty24_customers (
  mobile_slno VARCHAR(50) PRIMARY KEY,
  warranty_stk_code VARCHAR(50) NOT NULL,
  created_by VARCHAR(50),
  created_dt DATETIME NOT NULL
);

-- Settings rows the pages read: the amount choices of the ABBILI credit units (range1 the amount, range2 the fee
-- added to it; given_value 0 = one fee for all amounts).
INSERT INTO tbl_mst_ranges (type_code, description, range1, range2, given_value)
SELECT t.code, 'ABBILI', a.amount, a.amount DIV 10, 1
FROM (SELECT 'SYR3ABBILI1' code UNION SELECT 'MTN3ABBILI1') t
JOIN (SELECT 500 amount UNION SELECT 1000 UNION SELECT 2000 UNION SELECT 5000 UNION SELECT 10000) a
WHERE NOT EXISTS (SELECT 1 FROM tbl_mst_ranges WHERE type_code = t.code);

DELIMITER //

CREATE PROCEDURE spr_GetUnitsStocksAr()
  SELECT stk_code, stk_desc FROM tbl_mst_units_stock WHERE active = 'Y' ORDER BY stk_desc //

-- The customer's last request (unit and amount) by phone.
CREATE PROCEDURE spr_get_prev_sal_units_request(IN phone VARCHAR(50))
  SELECT r.stk_code, r.qty FROM tbl_sal_units_request r JOIN tbl_mst_customer c ON c.custm_code = r.custm_code
  WHERE c.phone1 = phone ORDER BY r.req_id DESC LIMIT 1 //

-- Requests made today for the phone (one a day).
CREATE PROCEDURE spr_check_customer_unit(IN phone VARCHAR(50))
  SELECT COUNT(*) FROM tbl_sal_units_request r JOIN tbl_mst_customer c ON c.custm_code = r.custm_code
  WHERE c.phone1 = phone AND r.created_dt >= CURDATE() //

-- The customer of the phone (added when new); custm_code gives its code.
CREATE PROCEDURE spr_Update_Insert_tbl_mst_customer_CentralPayment(IN custm_name VARCHAR(100), IN phone1 VARCHAR(50),
  INOUT custm_code INT, IN user_code VARCHAR(50))
BEGIN
  SET custm_code = (SELECT MIN(c.custm_code) FROM tbl_mst_customer c WHERE c.phone1 = phone1);
  IF custm_code IS NULL THEN
    INSERT INTO tbl_mst_customer (custm_name, phone1, created_by) VALUES (custm_name, phone1, user_code);
    SET custm_code = LAST_INSERT_ID();
  ELSE
    UPDATE tbl_mst_customer c SET c.upd_by = user_code, c.upd_dt = NOW() WHERE c.custm_code = custm_code;
  END IF;
END //

-- Adds the request; every Nth request (N = range1 of settings row 'adsloffer', none when absent) is paid by us.
CREATE PROCEDURE spr_Insert_Sales_Unit_Request_New(IN custm_code INT, IN stk_code VARCHAR(50), IN qty INT,
  IN loc_code VARCHAR(20), IN user_code VARCHAR(50), IN isUrgent CHAR(1), IN isFeed CHAR(1))
BEGIN
  DECLARE n INT;
  SET n = (SELECT MAX(range1) FROM tbl_mst_ranges WHERE type_code = 'adsloffer');
  INSERT INTO tbl_sal_units_request (custm_code, stk_code, qty, loc_code, is_urgent, is_feed, notes, created_by, created_dt)
  SELECT custm_code, stk_code, qty, loc_code, isUrgent, isFeed,
         IF(n > 0 AND (IFNULL(MAX(req_id), 0) + 1) MOD n = 0, 'مبروك فاتورتك علينا', ''), user_code, NOW()
  FROM tbl_sal_units_request;
END //

-- The cashier's latest request at the location (another cashier's may land in between).
CREATE PROCEDURE spr_GetMAXRequestIDByLocCode(IN loc_code VARCHAR(20), IN user_code VARCHAR(50))
  SELECT MAX(r.req_id) FROM tbl_sal_units_request r WHERE r.loc_code = loc_code AND r.created_by = user_code //

CREATE PROCEDURE spr_GetRequestNotesByID(IN req_id INT)
  SELECT r.notes FROM tbl_sal_units_request r WHERE r.req_id = req_id //

CREATE PROCEDURE spr_GetRequestInfoByID(IN req_id INT)
  SELECT l.loc_name, r.stk_code, u.stk_desc, r.qty, c.phone1 phone, r.created_dt
  FROM tbl_sal_units_request r LEFT JOIN tbl_mst_location l ON l.loc_code = r.loc_code
  LEFT JOIN tbl_mst_units_stock u ON u.stk_code = r.stk_code LEFT JOIN tbl_mst_customer c ON c.custm_code = r.custm_code
  WHERE r.req_id = req_id //

-- 1 when the user code and (encrypted) password match a user, else 0.
CREATE PROCEDURE spr_CheckUser(IN user_code VARCHAR(50), IN password VARCHAR(200))
  SELECT COUNT(*) FROM tbl_mst_user u WHERE u.user_code = user_code AND u.password = password //

CREATE PROCEDURE spr_get_warranty_type_by_model(IN model_code VARCHAR(50))
  SELECT s.stk_code, s.stk_desc FROM tbl_rel_warranty24_model r JOIN tbl_mst_stock s ON s.stk_code = r.stk_code
  WHERE r.model_code = model_code ORDER BY s.stk_desc //

-- Extends the sold serial's warranty to 24 months from its start, once, and records who gave which warranty.
CREATE PROCEDURE spr_Update_GetWarranty_For_Warranty24(IN user_code VARCHAR(50), IN mobile_slno VARCHAR(50),
  IN warranty_stk_code VARCHAR(50))
BEGIN
  DECLARE done INT;
  UPDATE tbl_gen_warranty w SET w.wty_end_dt = DATE_ADD(IFNULL(w.wty_start_dt, CURDATE()), INTERVAL 24 MONTH), w.upd_dt = NOW()
  WHERE w.mobile_slno = mobile_slno AND w.mobile_type = 'SO'
    AND NOT EXISTS (SELECT 1 FROM tbl_warranty24_customers c WHERE c.mobile_slno = mobile_slno);
  SET done = ROW_COUNT();
  INSERT INTO tbl_warranty24_customers (mobile_slno, warranty_stk_code, created_by, created_dt)
  SELECT mobile_slno, warranty_stk_code, user_code, NOW() FROM DUAL WHERE done > 0;
END //

CREATE PROCEDURE spr_get_warranty_price_by_stk(IN stk_code VARCHAR(50))
  SELECT IFNULL(s.sel_price, 0) FROM tbl_mst_stock s WHERE s.stk_code = stk_code //

DELIMITER ;

-- Push notifications.
DELIMITER //

-- The device token of a customer's phone (mstcustomer.GetTokenByPhone): the customer app keeps it on the customer
-- row (tbl_mst_customer.reg_id, spr_Insert_tbl_mst_customer_APP2017_2); the newest customer of that phone with one.
-- No row when the phone has no device.
CREATE PROCEDURE spr_get_token_by_phone(phone VARCHAR(30))
  SELECT c.reg_id FROM tbl_mst_customer c
  WHERE c.phone1 = TRIM(phone) AND IFNULL(c.reg_id, '') <> ''
  ORDER BY c.custm_code DESC LIMIT 1//

DELIMITER ;

-- Sales, and customers, visits, expenses, devices, availability requests.
-- Procedure parameters carry the callers' names, so columns inside are always table-qualified.

CREATE TABLE tbl_mst_customer (
  custm_code INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  custm_name VARCHAR(100),
  phone1 VARCHAR(30),
  whatsapp VARCHAR(30),
  region_code VARCHAR(10),
  disc_class VARCHAR(10),
  ext1 VARCHAR(50),
  ext2 VARCHAR(50),
  reg_id VARCHAR(255),          -- device token of the customer's phone (customer app: AddNewCustomer2's ID)
  created_by VARCHAR(50),
  created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  upd_by VARCHAR(50),
  upd_dt DATETIME,
  KEY (phone1)
) AUTO_INCREMENT = 1000001;
-- The cash customer that invoices without a customer fall back to (@cash_custm_code).
INSERT INTO tbl_mst_customer (custm_code, custm_name) VALUES (1000000, 'Cash Customer');

-- Customers (dealers) assigned to a location, kept by head office.
CREATE TABLE tbl_customer_location (
  custm_code INT NOT NULL,
  loc_code VARCHAR(20) NOT NULL,
  PRIMARY KEY (custm_code, loc_code)
);

CREATE TABLE tbl_sal_invoice_hdr (
  inv_no VARCHAR(30) NOT NULL PRIMARY KEY,
  trn_dt DATETIME NOT NULL,
  custm_code INT NOT NULL,
  disc_type DOUBLE DEFAULT 0, offer_discount DOUBLE DEFAULT 0, total_price DOUBLE DEFAULT 0,
  total_disc DOUBLE DEFAULT 0, total_final_price DOUBLE DEFAULT 0, shw_disc DOUBLE DEFAULT 0,
  redeem DOUBLE DEFAULT 0, pmt_amt DOUBLE DEFAULT 0, cash DOUBLE DEFAULT 0, earned_lty_pts DOUBLE DEFAULT 0,
  total_lty_pts DOUBLE DEFAULT 0, avail_kd DOUBLE DEFAULT 0, redeem_pts DOUBLE DEFAULT 0,
  pmt_mode VARCHAR(10), src_code VARCHAR(20), src_gp_code VARCHAR(20), others VARCHAR(200), remarks VARCHAR(500),
  loc_code VARCHAR(20), user_code VARCHAR(50), trn_type VARCHAR(2), offline_inv_no VARCHAR(30),
  offer_no DOUBLE DEFAULT 0, cust_name VARCHAR(100), cust_phone VARCHAR(30),
  invoice_no INT,
  KEY (loc_code, trn_dt), KEY (offline_inv_no), KEY (custm_code)
);
CREATE TABLE tbl_sal_invoice_det (
  line_no INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  inv_no VARCHAR(30) NOT NULL,
  stk_code VARCHAR(50), cat_code VARCHAR(20), mobile_slno VARCHAR(50), model_code VARCHAR(50),
  qty DOUBLE DEFAULT 0, price DOUBLE DEFAULT 0, offer_save DOUBLE DEFAULT 0, disc DOUBLE DEFAULT 0, final_price DOUBLE DEFAULT 0,
  KEY (inv_no), KEY (mobile_slno)
);
-- Reserved (not yet sold) invoices: same shape, no invoice_no.
CREATE TABLE tbl_sal_resinvoice_hdr LIKE tbl_sal_invoice_hdr;
ALTER TABLE tbl_sal_resinvoice_hdr DROP COLUMN invoice_no;
CREATE TABLE tbl_sal_resinvoice_det LIKE tbl_sal_invoice_det;
ALTER TABLE tbl_sal_resinvoice_det MODIFY price DOUBLE NULL;

CREATE TABLE tbl_sal_coupon (
  coupon_slno VARCHAR(30) NOT NULL PRIMARY KEY,
  coupon_amount INT DEFAULT 0,
  status VARCHAR(10) NOT NULL DEFAULT 'blanc',   -- blanc, sold, used
  sold_dt DATETIME, valid_end_dt DATETIME,
  sold_custm_name VARCHAR(100), sold_custm_phone VARCHAR(30), sold_by VARCHAR(50), sold_loc_code VARCHAR(20),
  Gift CHAR(1) DEFAULT 'N',
  used_inv_no VARCHAR(30), used_dt DATETIME
);

-- Returns of sold lines (inv_line_no = tbl_sal_invoice_det.line_no).
CREATE TABLE tbl_sal_return_hdr (
  ret_no VARCHAR(30) NOT NULL PRIMARY KEY,
  trn_dt DATETIME NOT NULL,
  loc_code VARCHAR(20),
  inv_no VARCHAR(30),
  user_code VARCHAR(50)
);
CREATE TABLE tbl_sal_return_det (
  ret_no VARCHAR(30) NOT NULL,
  ret_line_no INT NOT NULL,
  inv_line_no INT NOT NULL,
  stk_code VARCHAR(50), cat_code VARCHAR(20), mobile_slno VARCHAR(50),
  inv_qty DOUBLE DEFAULT 0, rev_amt DOUBLE DEFAULT 0,
  PRIMARY KEY (ret_no, ret_line_no)
);

CREATE TABLE tbl_sal_visit (
  visit_code INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  custm_code INT NOT NULL,
  loc_code VARCHAR(20),
  visit_dt DATETIME NOT NULL,
  visit_duration INT DEFAULT 0,
  created_by VARCHAR(50),
  mob_visit_code INT,           -- the phone's own number for the visit
  latitude DOUBLE, longitude DOUBLE,
  created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  KEY (custm_code, visit_dt)
);

CREATE TABLE tbl_gen_expense (
  expense_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  expense_value DOUBLE NOT NULL,
  expense_dt DATETIME NOT NULL,
  loc_code VARCHAR(20) NOT NULL,
  reson VARCHAR(500),
  pact CHAR(1),
  `first` CHAR(1),
  r_expense CHAR(1),
  KEY (loc_code, expense_dt)
);

-- Read by position (MstReg.GetMstReg): reg_id, IMEI, mac_address, loc_code first.
-- Showman registers reg_id = user code with the machine's mac_address; phones their push token.
CREATE TABLE tbl_mst_push_notification (
  reg_id VARCHAR(255) NOT NULL,
  IMEI VARCHAR(50),
  mac_address VARCHAR(50),
  loc_code VARCHAR(20),
  created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  KEY (reg_id)
);

-- Products a customer asked for and could not get (AvailabilityProducts): stock wanted, the one offered instead.
CREATE TABLE tbl_availability_products (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  stk_code VARCHAR(50) NOT NULL,
  rep_stk_code VARCHAR(50),
  loc_code VARCHAR(20) NOT NULL,
  created_by VARCHAR(50),
  created_dt DATETIME NOT NULL,
  notes VARCHAR(1000)
);

DELIMITER //

-- Writes the lines of @details ("mobile_slno, stk_code, qty, disc, final_price, offer_save,model_code,cat_code|"...)
-- to the invoice (p_res = 0) or reserved-invoice (p_res = 1) detail table; price = final_price + disc + offer_save.
CREATE PROCEDURE sal_insert_lines(p_inv_no VARCHAR(30), p_details TEXT, p_res INT)
BEGIN
  DECLARE l TEXT;
  DECLARE q, d, f, o DOUBLE;
  WHILE TRIM(IFNULL(p_details, '')) <> '' DO
    SET l = SUBSTRING_INDEX(p_details, '|', 1);
    SET p_details = IF(LOCATE('|', p_details) > 0, SUBSTRING(p_details, LOCATE('|', p_details) + 1), '');
    IF TRIM(l) <> '' THEN
      SET q = IFNULL(NULLIF(fn_list_item(l, 3), ''), 1), d = IFNULL(NULLIF(fn_list_item(l, 4), ''), 0),
          f = IFNULL(NULLIF(fn_list_item(l, 5), ''), 0), o = IFNULL(NULLIF(fn_list_item(l, 6), ''), 0);
      IF p_res = 0 THEN
        INSERT INTO tbl_sal_invoice_det (inv_no, mobile_slno, stk_code, qty, disc, final_price, offer_save, model_code, cat_code, price)
        VALUES (p_inv_no, fn_list_item(l, 1), fn_list_item(l, 2), q, d, f, o, fn_list_item(l, 7), fn_list_item(l, 8), f + d + o);
      ELSE
        INSERT INTO tbl_sal_resinvoice_det (inv_no, mobile_slno, stk_code, qty, disc, final_price, offer_save, model_code, cat_code, price)
        VALUES (p_inv_no, fn_list_item(l, 1), fn_list_item(l, 2), q, d, f, o, fn_list_item(l, 7), fn_list_item(l, 8), f + d + o);
      END IF;
    END IF;
  END WHILE;
END//

-- The invoice's customer: @custm_code when given, else the customer of @cust_phone (added when new), else the cash customer.
CREATE PROCEDURE sal_resolve_customer(INOUT p_code INT, p_name VARCHAR(100), p_phone VARCHAR(30), p_cash INT, p_user VARCHAR(50))
BEGIN
  IF IFNULL(p_code, 0) <= 0 THEN
    IF TRIM(IFNULL(p_phone, '')) <> '' THEN
      SET p_code = (SELECT MIN(c.custm_code) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(p_phone));
      IF p_code IS NULL THEN
        INSERT INTO tbl_mst_customer (custm_name, phone1, created_by) VALUES (TRIM(p_name), TRIM(p_phone), p_user);
        SET p_code = LAST_INSERT_ID();
      END IF;
    ELSE
      SET p_code = p_cash;
    END IF;
  END IF;
END//

-- A reserved invoice from the phone app; sent again (same offline number and location) it is not written twice.
CREATE PROCEDURE spr_insert_sales_resinvoice_offline_mob(
  cust_name VARCHAR(100), cust_phone VARCHAR(30), offline_inv_no VARCHAR(30), custm_code INT, disc_type DOUBLE,
  total_price DOUBLE, total_disc DOUBLE, total_final_price DOUBLE, shw_disc DOUBLE, redeem DOUBLE, pmt_amt DOUBLE,
  cash DOUBLE, earned_lty_pts DOUBLE, total_lty_pts DOUBLE, avail_kd DOUBLE, redeem_pts DOUBLE, pmt_mode VARCHAR(10),
  src_code VARCHAR(20), src_gp_code VARCHAR(20), others VARCHAR(200), remarks VARCHAR(500), loc_code VARCHAR(20),
  user_code VARCHAR(50), trn_type VARCHAR(2), cash_custm_code INT, inv_no VARCHAR(30), offer_discount DOUBLE,
  offer_no DOUBLE, details TEXT)
BEGIN
  DECLARE c INT DEFAULT custm_code;
  DECLARE n VARCHAR(30);
  IF NOT EXISTS (SELECT 1 FROM tbl_sal_resinvoice_hdr h WHERE h.offline_inv_no = offline_inv_no AND h.loc_code = loc_code) THEN
    CALL sal_resolve_customer(c, cust_name, cust_phone, cash_custm_code, user_code);
    SET n = CONCAT(loc_code, '-R', 1 + IFNULL((SELECT MAX(CAST(SUBSTRING(h.inv_no, CHAR_LENGTH(loc_code) + 3) AS UNSIGNED))
                                              FROM tbl_sal_resinvoice_hdr h WHERE h.loc_code = loc_code), 0));
    CALL sal_insert_lines(n, details, 1);
    INSERT INTO tbl_sal_resinvoice_hdr (inv_no, trn_dt, custm_code, disc_type, offer_discount, total_price, total_disc,
      total_final_price, shw_disc, redeem, pmt_amt, cash, earned_lty_pts, total_lty_pts, avail_kd, redeem_pts, pmt_mode,
      src_code, src_gp_code, others, remarks, loc_code, user_code, trn_type, offline_inv_no, offer_no, cust_name, cust_phone)
    VALUES (n, NOW(), c, disc_type, offer_discount, total_price, total_disc, total_final_price, shw_disc, redeem, pmt_amt,
      cash, earned_lty_pts, total_lty_pts, avail_kd, redeem_pts, pmt_mode, src_code, src_gp_code, others, remarks,
      loc_code, user_code, trn_type, offline_inv_no, offer_no, cust_name, cust_phone);
  END IF;
END//

-- A sale from Showman or the phone app (remarks "reserve": a reserved invoice instead); not written twice.
CREATE PROCEDURE spr_insert_sales_invoice_offline_mob(
  cust_name VARCHAR(100), cust_phone VARCHAR(30), offline_inv_no VARCHAR(30), custm_code INT, disc_type DOUBLE,
  total_price DOUBLE, total_disc DOUBLE, total_final_price DOUBLE, shw_disc DOUBLE, redeem DOUBLE, pmt_amt DOUBLE,
  cash DOUBLE, earned_lty_pts DOUBLE, total_lty_pts DOUBLE, avail_kd DOUBLE, redeem_pts DOUBLE, pmt_mode VARCHAR(10),
  src_code VARCHAR(20), src_gp_code VARCHAR(20), others VARCHAR(200), remarks VARCHAR(500), loc_code VARCHAR(20),
  user_code VARCHAR(50), trn_type VARCHAR(2), cash_custm_code INT, inv_no VARCHAR(30), offer_discount DOUBLE,
  offer_no DOUBLE, details TEXT, invoice_no INT)
BEGIN
  DECLARE c INT DEFAULT custm_code;
  DECLARE n VARCHAR(30);
  IF remarks = 'reserve' THEN
    CALL spr_insert_sales_resinvoice_offline_mob(cust_name, cust_phone, offline_inv_no, custm_code, disc_type, total_price,
      total_disc, total_final_price, shw_disc, redeem, pmt_amt, cash, earned_lty_pts, total_lty_pts, avail_kd, redeem_pts,
      pmt_mode, src_code, src_gp_code, others, remarks, loc_code, user_code, trn_type, cash_custm_code, inv_no,
      offer_discount, offer_no, details);
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_sal_invoice_hdr h WHERE h.offline_inv_no = offline_inv_no AND h.loc_code = loc_code) THEN
    CALL sal_resolve_customer(c, cust_name, cust_phone, cash_custm_code, user_code);
    SET n = CONCAT(loc_code, '-', 1 + IFNULL((SELECT MAX(CAST(SUBSTRING(h.inv_no, CHAR_LENGTH(loc_code) + 2) AS UNSIGNED))
                                             FROM tbl_sal_invoice_hdr h WHERE h.loc_code = loc_code), 0));
    CALL sal_insert_lines(n, details, 0);
    INSERT INTO tbl_sal_invoice_hdr (inv_no, trn_dt, custm_code, disc_type, offer_discount, total_price, total_disc,
      total_final_price, shw_disc, redeem, pmt_amt, cash, earned_lty_pts, total_lty_pts, avail_kd, redeem_pts, pmt_mode,
      src_code, src_gp_code, others, remarks, loc_code, user_code, trn_type, offline_inv_no, offer_no, cust_name,
      cust_phone, invoice_no)
    VALUES (n, NOW(), c, disc_type, offer_discount, total_price, total_disc, total_final_price, shw_disc, redeem, pmt_amt,
      cash, earned_lty_pts, total_lty_pts, avail_kd, redeem_pts, pmt_mode, src_code, src_gp_code, others, remarks,
      loc_code, user_code, trn_type, offline_inv_no, offer_no, cust_name, cust_phone, NULLIF(invoice_no, 0));
  END IF;
END//

-- Showman corrects an invoice: totals, remarks, paper invoice number; given details replace its lines.
CREATE PROCEDURE spr_Update_Sales_Invoice_for_Showman(inv_no VARCHAR(30), total_final_price DOUBLE,
  total_disc DOUBLE, remarks VARCHAR(500), invoice_no INT, details TEXT)
BEGIN
  UPDATE tbl_sal_invoice_hdr h SET h.total_final_price = total_final_price, h.total_disc = total_disc,
    h.remarks = remarks, h.invoice_no = NULLIF(invoice_no, 0)
  WHERE h.inv_no = inv_no;
  IF ROW_COUNT() > 0 AND TRIM(IFNULL(details, '')) <> '' THEN
    DELETE FROM tbl_sal_invoice_det WHERE tbl_sal_invoice_det.inv_no = inv_no;
    CALL sal_insert_lines(inv_no, details, 0);
  END IF;
END//

-- A sold coupon still in its validity is used once, on the invoice; its amount comes back.
CREATE PROCEDURE spr_use_coupon_for_showman(inv_no VARCHAR(30), coupon_no VARCHAR(30), INOUT coupon_amount INT)
BEGIN
  UPDATE tbl_sal_coupon c SET c.status = 'used', c.used_inv_no = inv_no, c.used_dt = NOW()
  WHERE c.coupon_slno = coupon_no AND c.status = 'sold' AND c.valid_end_dt >= NOW();
  IF ROW_COUNT() > 0 THEN
    SET coupon_amount = (SELECT c.coupon_amount FROM tbl_sal_coupon c WHERE c.coupon_slno = coupon_no);
  END IF;
END//

-- Adds a customer unless one has the phone already; either way custm_code is that customer's.
CREATE PROCEDURE ADDnewCustomar4Showman_new(custm_name VARCHAR(100), phone1 VARCHAR(30), whatsapp VARCHAR(30),
  INOUT custm_code VARCHAR(11))
BEGIN
  SET custm_code = (SELECT MIN(c.custm_code) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1));
  IF custm_code IS NULL THEN
    INSERT INTO tbl_mst_customer (custm_name, phone1, whatsapp) VALUES (TRIM(custm_name), TRIM(phone1), NULLIF(TRIM(whatsapp), ''));
    SET custm_code = LAST_INSERT_ID();
  END IF;
END//
CREATE PROCEDURE ADDnewCustomar4Showman(custm_name VARCHAR(100), phone1 VARCHAR(30), INOUT custm_code VARCHAR(11))
  CALL ADDnewCustomar4Showman_new(custm_name, phone1, NULL, custm_code)//
CREATE PROCEDURE spr_Insert_tbl_mst_customer_APP2017(custm_name VARCHAR(100), phone1 VARCHAR(30), INOUT custm_code VARCHAR(11))
  CALL ADDnewCustomar4Showman_new(custm_name, phone1, NULL, custm_code)//

-- The customer app: adds the customer as above and keeps ID, the phone's push token, on the row; @not says which.
CREATE PROCEDURE spr_Insert_tbl_mst_customer_APP2017_2(ID VARCHAR(255), custm_name VARCHAR(100), phone1 VARCHAR(30),
  INOUT custm_code VARCHAR(11), INOUT `not` VARCHAR(1000))
BEGIN
  DECLARE found INT DEFAULT (SELECT COUNT(*) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1));
  CALL ADDnewCustomar4Showman_new(custm_name, phone1, NULL, custm_code);
  IF TRIM(IFNULL(ID, '')) <> '' THEN
    UPDATE tbl_mst_customer c SET c.reg_id = TRIM(ID) WHERE c.custm_code = custm_code;
  END IF;
  SET `not` = CONCAT('Customer ', custm_code, IF(found > 0, ' already registered', ' added'));
END//

-- Two rows: customers with the phone, and how many of them have a device to notify.
CREATE PROCEDURE spr_count_customer_mabcoapp(phone1 VARCHAR(30))
  SELECT COUNT(*) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1)
  UNION ALL
  SELECT COUNT(*) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1) AND IFNULL(c.reg_id, '') <> ''//

-- A visit of a sales rep to a customer; the same visit synced again is not written twice (0 rows).
CREATE PROCEDURE spr_InertVisitForLocation_mob(custm_code INT, loc_code VARCHAR(20), visit_dt VARCHAR(30),
  visit_duration INT, created_by VARCHAR(50), visit_code INT, latitude DOUBLE, longitude DOUBLE)
BEGIN
  DECLARE d DATETIME DEFAULT CAST(REPLACE(REPLACE(TRIM(visit_dt), 'T', ' '), 'Z', '') AS DATETIME);
  INSERT INTO tbl_sal_visit (custm_code, loc_code, visit_dt, visit_duration, created_by, mob_visit_code, latitude, longitude)
  SELECT custm_code, loc_code, d, visit_duration, created_by, visit_code, latitude, longitude FROM DUAL
  WHERE d IS NOT NULL AND NOT EXISTS (SELECT 1 FROM tbl_sal_visit v WHERE v.custm_code = custm_code
    AND v.loc_code = loc_code AND v.visit_dt = d AND v.created_by <=> created_by);
END//

CREATE PROCEDURE spr_insert_expense(loc_code VARCHAR(20), value DOUBLE, reson VARCHAR(500), pact CHAR(1),
  `first` CHAR(1), r_expense CHAR(1))
  INSERT INTO tbl_gen_expense (expense_value, expense_dt, loc_code, reson, pact, `first`, r_expense)
  VALUES (value, NOW(), loc_code, reson, pact, `first`, r_expense)//

-- A device registers for pushes; registering the same device again only moves it to the new location.
CREATE PROCEDURE spr_insert_tbl_mst_push_notification(reg_id VARCHAR(255), IMEI VARCHAR(50), mac_address VARCHAR(50),
  loc_code VARCHAR(20))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_mst_push_notification p WHERE p.reg_id = reg_id AND p.IMEI <=> IMEI AND p.mac_address <=> mac_address) THEN
    UPDATE tbl_mst_push_notification p SET p.loc_code = loc_code
    WHERE p.reg_id = reg_id AND p.IMEI <=> IMEI AND p.mac_address <=> mac_address;
  ELSE
    INSERT INTO tbl_mst_push_notification (reg_id, IMEI, mac_address, loc_code) VALUES (reg_id, IMEI, mac_address, loc_code);
  END IF;
END//

DELIMITER ;
