-- The culture centre's database (connection CultDB).

CREATE TABLE book (
  Book_id INT AUTO_INCREMENT PRIMARY KEY,
  Book_name VARCHAR(300) NOT NULL,
  Author VARCHAR(200) NOT NULL DEFAULT '',
  Date DATETIME NOT NULL,
  image VARCHAR(500) NOT NULL DEFAULT ''
);

CREATE TABLE center (
  center_id INT AUTO_INCREMENT PRIMARY KEY,
  center_name VARCHAR(200) NOT NULL,
  location VARCHAR(300) NOT NULL DEFAULT '',
  tel VARCHAR(50) NOT NULL DEFAULT '',
  image VARCHAR(500) NOT NULL DEFAULT ''
);

CREATE TABLE activity (
  activity_id INT AUTO_INCREMENT PRIMARY KEY,
  center_id INT NOT NULL,
  activity_name VARCHAR(300) NOT NULL,
  Date DATETIME NOT NULL,
  Instructor VARCHAR(200) NOT NULL DEFAULT '',
  activity_type VARCHAR(100) NOT NULL DEFAULT '',
  KEY (center_id)
);

CREATE TABLE event (
  event_id INT AUTO_INCREMENT PRIMARY KEY,
  event_name VARCHAR(300) NOT NULL,
  location VARCHAR(300) NOT NULL DEFAULT '',
  Date DATETIME NOT NULL,
  image VARCHAR(500) NOT NULL DEFAULT ''
);

CREATE TABLE tbl_zenvatra_mobile_software (
  app_id INT AUTO_INCREMENT PRIMARY KEY,
  app_name VARCHAR(200) NOT NULL,
  app_path VARCHAR(500) NOT NULL DEFAULT '',
  app_desc VARCHAR(1000) NOT NULL DEFAULT ''
);

-- Search by key: the rows whose field named by `key` contains `name`; an unknown field finds nothing.
CREATE PROCEDURE spr_get_book_by_key(IN name VARCHAR(300), IN `key` VARCHAR(50))
  SELECT Book_id, Book_name, Author, Date, image FROM book
  WHERE CASE `key` WHEN 'Book_name' THEN Book_name WHEN 'Author' THEN Author END LIKE CONCAT('%', name, '%')
  ORDER BY Book_name;

-- Activities with their centre (one without its centre is left out); fields: activity_name, Instructor,
-- activity_type, center_name.
CREATE PROCEDURE spr_get_activity_by_key(IN name VARCHAR(300), IN `key` VARCHAR(50))
  SELECT a.activity_id, a.activity_name, a.Date, a.Instructor, a.activity_type,
         c.center_id, c.center_name, c.location, c.tel, c.image
  FROM activity a JOIN center c ON c.center_id = a.center_id
  WHERE CASE `key` WHEN 'activity_name' THEN a.activity_name WHEN 'Instructor' THEN a.Instructor
                   WHEN 'activity_type' THEN a.activity_type WHEN 'center_name' THEN c.center_name END
        LIKE CONCAT('%', name, '%')
  ORDER BY a.Date;

CREATE PROCEDURE spr_get_center_by_key(IN name VARCHAR(300), IN `key` VARCHAR(50))
  SELECT center_id, center_name, location, tel, image FROM center
  WHERE CASE `key` WHEN 'center_name' THEN center_name WHEN 'location' THEN location END LIKE CONCAT('%', name, '%')
  ORDER BY center_name;
