-- Sales (group D) and customers, visits, expenses, devices, availability requests (group E).
-- Procedure parameters carry the callers' names, so columns inside are always table-qualified.

CREATE TABLE IF NOT EXISTS tbl_mst_customer (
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
INSERT IGNORE INTO tbl_mst_customer (custm_code, custm_name) VALUES (1000000, 'Cash Customer');

-- Customers (dealers) assigned to a location, kept by head office.
CREATE TABLE IF NOT EXISTS tbl_customer_location (
  custm_code INT NOT NULL,
  loc_code VARCHAR(20) NOT NULL,
  PRIMARY KEY (custm_code, loc_code)
);

CREATE TABLE IF NOT EXISTS tbl_sal_invoice_hdr (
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
CREATE TABLE IF NOT EXISTS tbl_sal_invoice_det (
  line_no INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  inv_no VARCHAR(30) NOT NULL,
  stk_code VARCHAR(50), cat_code VARCHAR(20), mobile_slno VARCHAR(50), model_code VARCHAR(50),
  qty DOUBLE DEFAULT 0, price DOUBLE DEFAULT 0, offer_save DOUBLE DEFAULT 0, disc DOUBLE DEFAULT 0, final_price DOUBLE DEFAULT 0,
  KEY (inv_no), KEY (mobile_slno)
);
-- Reserved (not yet sold) invoices: same shape, no invoice_no.
CREATE TABLE IF NOT EXISTS tbl_sal_resinvoice_hdr LIKE tbl_sal_invoice_hdr;
ALTER TABLE tbl_sal_resinvoice_hdr DROP COLUMN IF EXISTS invoice_no;
CREATE TABLE IF NOT EXISTS tbl_sal_resinvoice_det LIKE tbl_sal_invoice_det;
ALTER TABLE tbl_sal_resinvoice_det MODIFY price DOUBLE NULL;

CREATE TABLE IF NOT EXISTS tbl_sal_coupon (
  coupon_slno VARCHAR(30) NOT NULL PRIMARY KEY,
  coupon_amount INT DEFAULT 0,
  status VARCHAR(10) NOT NULL DEFAULT 'blanc',   -- blanc, sold, used
  sold_dt DATETIME, valid_end_dt DATETIME,
  sold_custm_name VARCHAR(100), sold_custm_phone VARCHAR(30), sold_by VARCHAR(50), sold_loc_code VARCHAR(20),
  Gift CHAR(1) DEFAULT 'N',
  used_inv_no VARCHAR(30), used_dt DATETIME
);

-- Returns of sold lines (inv_line_no = tbl_sal_invoice_det.line_no).
CREATE TABLE IF NOT EXISTS tbl_sal_return_hdr (
  ret_no VARCHAR(30) NOT NULL PRIMARY KEY,
  trn_dt DATETIME NOT NULL,
  loc_code VARCHAR(20),
  inv_no VARCHAR(30),
  user_code VARCHAR(50)
);
CREATE TABLE IF NOT EXISTS tbl_sal_return_det (
  ret_no VARCHAR(30) NOT NULL,
  ret_line_no INT NOT NULL,
  inv_line_no INT NOT NULL,
  stk_code VARCHAR(50), cat_code VARCHAR(20), mobile_slno VARCHAR(50),
  inv_qty DOUBLE DEFAULT 0, rev_amt DOUBLE DEFAULT 0,
  PRIMARY KEY (ret_no, ret_line_no)
);

CREATE TABLE IF NOT EXISTS tbl_sal_visit (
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

CREATE TABLE IF NOT EXISTS tbl_gen_expense (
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
CREATE TABLE IF NOT EXISTS tbl_mst_push_notification (
  reg_id VARCHAR(255) NOT NULL,
  IMEI VARCHAR(50),
  mac_address VARCHAR(50),
  loc_code VARCHAR(20),
  created_dt DATETIME DEFAULT CURRENT_TIMESTAMP,
  KEY (reg_id)
);

-- Products a customer asked for and could not get (AvailabilityProducts): stock wanted, the one offered instead.
CREATE TABLE IF NOT EXISTS tbl_availability_products (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  stk_code VARCHAR(50) NOT NULL,
  rep_stk_code VARCHAR(50),
  loc_code VARCHAR(20) NOT NULL,
  created_by VARCHAR(50),
  created_dt DATETIME NOT NULL,
  notes VARCHAR(1000)
);

DELIMITER //

-- Field k (1-based) of a comma-separated detail line, trimmed; NULL past the last field.
CREATE OR REPLACE FUNCTION sal_field(s TEXT, k INT) RETURNS VARCHAR(100) DETERMINISTIC
RETURN IF(k > 1 + CHAR_LENGTH(s) - CHAR_LENGTH(REPLACE(s, ',', '')), NULL,
          TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(s, ',', k), ',', -1)))//

-- Writes the lines of @details ("mobile_slno, stk_code, qty, disc, final_price, offer_save,model_code,cat_code|"...)
-- to the invoice (p_res = 0) or reserved-invoice (p_res = 1) detail table; price = final_price + disc + offer_save.
CREATE OR REPLACE PROCEDURE sal_insert_lines(p_inv_no VARCHAR(30), p_details TEXT, p_res INT)
BEGIN
  DECLARE l TEXT;
  DECLARE q, d, f, o DOUBLE;
  WHILE TRIM(IFNULL(p_details, '')) <> '' DO
    SET l = SUBSTRING_INDEX(p_details, '|', 1);
    SET p_details = IF(LOCATE('|', p_details) > 0, SUBSTRING(p_details, LOCATE('|', p_details) + 1), '');
    IF TRIM(l) <> '' THEN
      SET q = IFNULL(NULLIF(sal_field(l, 3), ''), 1), d = IFNULL(NULLIF(sal_field(l, 4), ''), 0),
          f = IFNULL(NULLIF(sal_field(l, 5), ''), 0), o = IFNULL(NULLIF(sal_field(l, 6), ''), 0);
      IF p_res = 0 THEN
        INSERT INTO tbl_sal_invoice_det (inv_no, mobile_slno, stk_code, qty, disc, final_price, offer_save, model_code, cat_code, price)
        VALUES (p_inv_no, sal_field(l, 1), sal_field(l, 2), q, d, f, o, sal_field(l, 7), sal_field(l, 8), f + d + o);
      ELSE
        INSERT INTO tbl_sal_resinvoice_det (inv_no, mobile_slno, stk_code, qty, disc, final_price, offer_save, model_code, cat_code, price)
        VALUES (p_inv_no, sal_field(l, 1), sal_field(l, 2), q, d, f, o, sal_field(l, 7), sal_field(l, 8), f + d + o);
      END IF;
    END IF;
  END WHILE;
END//

-- The invoice's customer: @custm_code when given, else the customer of @cust_phone (added when new), else the cash customer.
CREATE OR REPLACE PROCEDURE sal_resolve_customer(INOUT p_code INT, p_name VARCHAR(100), p_phone VARCHAR(30), p_cash INT, p_user VARCHAR(50))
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
CREATE OR REPLACE PROCEDURE spr_insert_sales_resinvoice_offline_mob(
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
CREATE OR REPLACE PROCEDURE spr_insert_sales_invoice_offline_mob(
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
CREATE OR REPLACE PROCEDURE spr_Update_Sales_Invoice_for_Showman(inv_no VARCHAR(30), total_final_price DOUBLE,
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
CREATE OR REPLACE PROCEDURE spr_use_coupon_for_showman(inv_no VARCHAR(30), coupon_no VARCHAR(30), INOUT coupon_amount INT)
BEGIN
  UPDATE tbl_sal_coupon c SET c.status = 'used', c.used_inv_no = inv_no, c.used_dt = NOW()
  WHERE c.coupon_slno = coupon_no AND c.status = 'sold' AND c.valid_end_dt >= NOW();
  IF ROW_COUNT() > 0 THEN
    SET coupon_amount = (SELECT c.coupon_amount FROM tbl_sal_coupon c WHERE c.coupon_slno = coupon_no);
  END IF;
END//

-- Adds a customer unless one has the phone already; either way custm_code is that customer's.
CREATE OR REPLACE PROCEDURE ADDnewCustomar4Showman_new(custm_name VARCHAR(100), phone1 VARCHAR(30), whatsapp VARCHAR(30),
  INOUT custm_code VARCHAR(11))
BEGIN
  SET custm_code = (SELECT MIN(c.custm_code) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1));
  IF custm_code IS NULL THEN
    INSERT INTO tbl_mst_customer (custm_name, phone1, whatsapp) VALUES (TRIM(custm_name), TRIM(phone1), NULLIF(TRIM(whatsapp), ''));
    SET custm_code = LAST_INSERT_ID();
  END IF;
END//
CREATE OR REPLACE PROCEDURE ADDnewCustomar4Showman(custm_name VARCHAR(100), phone1 VARCHAR(30), INOUT custm_code VARCHAR(11))
  CALL ADDnewCustomar4Showman_new(custm_name, phone1, NULL, custm_code)//
CREATE OR REPLACE PROCEDURE spr_Insert_tbl_mst_customer_APP2017(custm_name VARCHAR(100), phone1 VARCHAR(30), INOUT custm_code VARCHAR(11))
  CALL ADDnewCustomar4Showman_new(custm_name, phone1, NULL, custm_code)//

-- The customer app: adds the customer as above and keeps ID, the phone's push token, on the row; @not says which.
CREATE OR REPLACE PROCEDURE spr_Insert_tbl_mst_customer_APP2017_2(ID VARCHAR(255), custm_name VARCHAR(100), phone1 VARCHAR(30),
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
CREATE OR REPLACE PROCEDURE spr_count_customer_mabcoapp(phone1 VARCHAR(30))
  SELECT COUNT(*) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1)
  UNION ALL
  SELECT COUNT(*) FROM tbl_mst_customer c WHERE c.phone1 = TRIM(phone1) AND IFNULL(c.reg_id, '') <> ''//

-- A visit of a sales rep to a customer; the same visit synced again is not written twice (0 rows).
CREATE OR REPLACE PROCEDURE spr_InertVisitForLocation_mob(custm_code INT, loc_code VARCHAR(20), visit_dt VARCHAR(30),
  visit_duration INT, created_by VARCHAR(50), visit_code INT, latitude DOUBLE, longitude DOUBLE)
BEGIN
  DECLARE d DATETIME DEFAULT CAST(REPLACE(REPLACE(TRIM(visit_dt), 'T', ' '), 'Z', '') AS DATETIME);
  INSERT INTO tbl_sal_visit (custm_code, loc_code, visit_dt, visit_duration, created_by, mob_visit_code, latitude, longitude)
  SELECT custm_code, loc_code, d, visit_duration, created_by, visit_code, latitude, longitude FROM DUAL
  WHERE d IS NOT NULL AND NOT EXISTS (SELECT 1 FROM tbl_sal_visit v WHERE v.custm_code = custm_code
    AND v.loc_code = loc_code AND v.visit_dt = d AND v.created_by <=> created_by);
END//

CREATE OR REPLACE PROCEDURE spr_insert_expense(loc_code VARCHAR(20), value DOUBLE, reson VARCHAR(500), pact CHAR(1),
  `first` CHAR(1), r_expense CHAR(1))
  INSERT INTO tbl_gen_expense (expense_value, expense_dt, loc_code, reson, pact, `first`, r_expense)
  VALUES (value, NOW(), loc_code, reson, pact, `first`, r_expense)//

-- A device registers for pushes; registering the same device again only moves it to the new location.
CREATE OR REPLACE PROCEDURE spr_insert_tbl_mst_push_notification(reg_id VARCHAR(255), IMEI VARCHAR(50), mac_address VARCHAR(50),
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
