-- A SQL Server database with schemas dbo and stg, two tables and a view in each.
CREATE SCHEMA dbo;
GO
CREATE SCHEMA stg;
GO
CREATE TABLE dbo.Customer (CustomerId int NOT NULL, Name nvarchar(50) NULL, Amount decimal(18, 2) NULL);
CREATE TABLE dbo.Account (AccountId int NOT NULL, Code varchar(10) NOT NULL);
CREATE VIEW dbo.v_Customer AS
SELECT CustomerId, Name
FROM Customer;
CREATE TABLE stg.Customer (CustomerId int NOT NULL, Name nvarchar(50) NULL);
CREATE TABLE stg.Item (No_ nvarchar(20) NOT NULL, Price money NULL);
CREATE VIEW stg.v_Item AS SELECT No_ FROM Item WHERE Price > 0;
INSERT INTO dbo.Customer VALUES (1, N'Ann', 10.5), (2, N'Bob', NULL), (3, N'Cy', 1);
INSERT INTO dbo.Account VALUES (1, 'A1');
INSERT INTO stg.Customer VALUES (1, N'Ann'), (2, N'Bob');
INSERT INTO stg.Item VALUES ('I1', 2), ('I2', 0);
