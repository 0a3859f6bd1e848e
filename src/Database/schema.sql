-- AlleRel tables (MySQL / MariaDB)
CREATE TABLE IF NOT EXISTS fact_slot_addr (
    province VARCHAR(64) NOT NULL,
    city VARCHAR(64) NOT NULL,
    area VARCHAR(64) NOT NULL,
    slot INT NOT NULL,
    PRIMARY KEY (province, city, area)
);

CREATE TABLE IF NOT EXISTS packet_info (
    barcode VARCHAR(64) NOT NULL PRIMARY KEY,
    weight DECIMAL(10, 3),
    pic_path VARCHAR(255),
    plat_id VARCHAR(16),
    scan_time DATETIME
);
