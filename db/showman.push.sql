-- Push notifications (group I).
DELIMITER //

-- The device token of a customer's phone (mstcustomer.GetTokenByPhone): the customer app keeps it on the customer
-- row (tbl_mst_customer.reg_id, spr_Insert_tbl_mst_customer_APP2017_2); the newest customer of that phone with one.
-- No row when the phone has no device.
CREATE OR REPLACE PROCEDURE spr_get_token_by_phone(phone VARCHAR(30))
  SELECT c.reg_id FROM tbl_mst_customer c
  WHERE c.phone1 = TRIM(phone) AND IFNULL(c.reg_id, '') <> ''
  ORDER BY c.custm_code DESC LIMIT 1//

DELIMITER ;
