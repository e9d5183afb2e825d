-- Showroom pages (group J): e-payment units requests (CentralEPayment, CentralEPaymentPrint), the daily sync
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

-- Settings rows the pages read: the hour after which no payment requests are taken, and the amount choices of the
-- ABBILI credit units (range1 the amount, range2 the fee added to it; given_value 0 = one fee for all amounts).
INSERT INTO tbl_mst_ranges (type_code, description, range1, range2, given_value)
SELECT 'adslofftime', '24', NULL, NULL, NULL FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_mst_ranges WHERE type_code = 'adslofftime');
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

CREATE PROCEDURE spr_GetMAXRequestIDByLocCode(IN loc_code VARCHAR(20))
  SELECT MAX(r.req_id) FROM tbl_sal_units_request r WHERE r.loc_code = loc_code //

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
