-- Database of the Consolidate Report back office: the front's shops, products, sessions and receipts.
CREATE DATABASE IF NOT EXISTS pos CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'pos'@'localhost' IDENTIFIED BY 'pos';
GRANT ALL PRIVILEGES ON pos.* TO 'pos'@'localhost';
USE pos;

CREATE TABLE IF NOT EXISTS productlevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelName VARCHAR(100) NOT NULL,
    IsShop TINYINT NOT NULL DEFAULT 0,
    MasterShop TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS products (
    ProductID INT NOT NULL PRIMARY KEY,
    ProductName VARCHAR(100) NOT NULL,
    IsNonSale TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS session (
    SessionID INT NOT NULL PRIMARY KEY,
    ShopID INT NOT NULL,
    SessionDate DATE NOT NULL
);

CREATE TABLE IF NOT EXISTS ordertransaction (
    TransactionID INT NOT NULL PRIMARY KEY,
    SessionID INT NOT NULL,
    TransactionStatusID INT NOT NULL
);

CREATE TABLE IF NOT EXISTS orderdetail (
    TransactionID INT NOT NULL,
    ProductID INT NOT NULL,
    Amount INT NOT NULL,
    PricePerUnit DECIMAL(18,2) NOT NULL
);
