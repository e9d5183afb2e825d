-- Group F (stock movements, receipts, requisitions, serials) objects of the showman database.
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
