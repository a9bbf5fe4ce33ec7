-- Sample PostgreSQL database (also loaded into the DB2 stand-in database): schemas retail and staff.
DROP SCHEMA IF EXISTS retail CASCADE;
DROP SCHEMA IF EXISTS staff CASCADE;
CREATE SCHEMA retail;
CREATE SCHEMA staff;
CREATE TABLE retail."Customer" (id integer NOT NULL, name varchar(100), segment char(10), credit numeric(12, 2));
CREATE TABLE retail.sales_line (document_no varchar(20) NOT NULL, amount numeric(18, 2), quantity bigint);
CREATE VIEW retail.big_customers AS SELECT id, name FROM retail."Customer" WHERE segment = 'Big';
CREATE TABLE staff.employee (id smallint NOT NULL, name varchar(50), active boolean, rate double precision);
INSERT INTO retail."Customer" VALUES (1, 'Contoso', 'Big', 1000), (2, 'Fabrikam', 'Small', 50);
