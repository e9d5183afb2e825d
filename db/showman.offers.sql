-- Group G (offers) and H (pharmacists' syndicate) objects of the showman database.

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
