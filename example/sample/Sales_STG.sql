-- Sample SQL Server database (staging): schemas dbo and stg.
CREATE SCHEMA dbo;
GO
CREATE SCHEMA stg;
GO
CREATE TABLE stg.Customer (CustomerId int NOT NULL, Name nvarchar(100) NULL, Segment varchar(20) NULL, Created datetime NULL);
CREATE TABLE stg.SalesLine ([Document No_] nvarchar(20) NOT NULL, Amount decimal(18, 2) NULL);
CREATE VIEW stg.v_BigCustomers AS
SELECT c.CustomerId, c.Name
FROM Customer c
WHERE c.Segment = 'Big';
CREATE TABLE dbo.Watermark (TableName nvarchar(128) NOT NULL, LastVersion bigint NULL);
INSERT INTO stg.Customer VALUES (1, N'Contoso', 'Big', '2026-01-10'), (2, N'Fabrikam', 'Small', '2026-02-11');
INSERT INTO stg.SalesLine VALUES ('SO-1', 120.5), ('SO-2', 80);
INSERT INTO dbo.Watermark VALUES ('Customer', 42);
