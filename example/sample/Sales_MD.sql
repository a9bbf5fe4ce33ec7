-- Sample metadata: project 1 "Retail", with a helper, a staging and a warehouse database.
INSERT INTO md.projects VALUES (1, 'Retail');
INSERT INTO md.connections VALUES
 (1, 1, 'HLP', 'Provider=SQLOLEDB;Data Source=sample-server;Initial Catalog=Sales_HLP;', 'SQLOLEDB', 'ERP helper', 'dbo', 'sqlserver'),
 (2, 1, 'STG', 'Provider=SQLOLEDB;Data Source=sample-server;Initial Catalog=Sales_STG;', 'SQLOLEDB', 'Staging', 'stg', 'sqlserver'),
 (3, 1, 'DWH', 'Provider=SQLOLEDB;Data Source=sample-server;Initial Catalog=Sales_DWH;', 'SQLOLEDB', 'Warehouse', 'dim,fact', 'sqlserver'),
 (4, 1, 'LOG', 'Provider=SQLOLEDB;Data Source=sample-server;Initial Catalog=Sales_LOG;Auto Translate=False;', 'SQLOLEDB', 'Logs', 'log', 'sqlserver');
INSERT INTO md.Projects_Connections VALUES (1, 1, 1, 1);
INSERT INTO md.Configuration VALUES (20, 100, 'Date', 'DateKey');
INSERT INTO md.NavisionCompanies VALUES ('CRONUS');
INSERT INTO md.load_patterns VALUES ('FULL', 'Full load'), ('NAV', 'Navision');
INSERT INTO md.extract_phase_info VALUES
 ('dbo', 'Customer', 'stg', 'Customer', 'FULL', 'Y', 'Y', 'table', 'CustomerId', NULL, 1, 1, 1, 'N', 1, 'Y', 'N', 'dbo'),
 ('dbo', 'CRONUS$Sales Line', 'stg', 'SalesLine', 'NAV', 'Y', 'Y', 'table', NULL, NULL, 1, 1, 1, 'N', 2, 'Y', 'N', 'dbo');
INSERT INTO md.Source_Schema VALUES
 (1, 1, 'dbo', 'Customer', 'CustomerId', 'CustomerId', 'int', 'int', 1),
 (1, 1, 'dbo', 'Customer', 'Name', 'Name', 'nvarchar', 'nvarchar', 2),
 (1, 1, 'dbo', 'CRONUS$Sales Line', 'Document No_', 'Document No_', 'nvarchar', 'nvarchar', 1),
 (1, 1, 'dbo', 'CRONUS$Sales Line', 'Amount', 'Amount', 'money', 'decimal', 2);
INSERT INTO md.test_extract_phase_info VALUES
 ('dbo', 'Customer', 1, 1, 'PK', 'Y', 'Y', NULL, NULL, NULL, 'Y');
INSERT INTO md.SCD_Types VALUES (1, 'Overwrite'), (2, 'History');
INSERT INTO md.Converts VALUES ('int', 'Int64'), ('nvarchar', 'String'), ('decimal', 'Decimal');
INSERT INTO md.dimensions_load_phase_info VALUES
 ('etl', 'v_DimCustomer', 'Customer', 'Y', 'Y', 'CustomerId', 'N', 1, 1, 1, 1),
 ('etl', 'v_DimCountry', 'Country', 'Y', 'Y', 'CountryCode', 'N', 1, 1, 1, 1),
 ('etl', 'v_DimDate', 'Date', 'Y', 'Y', 'DateKey', 'N', 1, 1, 1, 1);
INSERT INTO md.dimensions_load_phase_info_columns VALUES
 ('etl', 'v_DimCustomer', 'Name', 'nvarchar', 1, 'false'),
 ('etl', 'v_DimCustomer', 'Segment', 'nvarchar', 2, 'false'),
 ('etl', 'v_DimCountry', 'CountryName', 'nvarchar', 1, 'false'),
 ('etl', 'v_DimDate', 'DateKey', 'int', 1, 'true'),
 ('etl', 'v_DimDate', 'Year', 'int', 1, 'false'),
 ('etl', 'v_DimDate', 'Month', 'int', 1, 'false');
INSERT INTO md.dimensions_load_phase_info_columns_lookup VALUES
 ('Customer', 'CountryCode', 'Country', 'CountryCode', 'id_sk_Country', NULL, 'CountryName', 1, 1, 1,
  1, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Customer', 'id_sk_Country', 'Country', 'sk_Country');
INSERT INTO md.dimensions_load_phase_info_hierarchies VALUES (1, 'etl', 'v_DimDate', 'Calendar', 'Year,Month');
INSERT INTO md.load_phase_info VALUES
 ('v_FactSales', 'Sales', 'Y', 'Y', 'SalesId', 'N', 'N', NULL, 3, 'N', 1, 1, 1);
INSERT INTO md.load_phase_info_columns VALUES
 ('Sales', 'OrderDateKey', 'Date', 'DateKey', 'id_sk_OrderDate', 'OrderDate_Date', 1, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_OrderDate', 'Date', 'sk_Date'),
 ('Sales', 'DueDateKey', 'Date', 'DateKey', 'id_sk_DueDate', 'DueDate_Date', 0, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_DueDate', 'Date', 'sk_Date'),
 ('Sales', 'CustomerId', 'Customer', 'CustomerId', 'id_sk_Customer', NULL, 1, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_Customer', 'Customer', 'sk_Customer');
INSERT INTO md.load_phase_info_columns_fact VALUES ('etl', 'v_FactSales', 'Amount', 'decimal', 'false');
INSERT INTO md.Measures VALUES
 (1, 'etl', 'v_FactSales', 'Amount', 'Sales Amount', 'SUM({{destination_table_name}}[{{source_column_name}}])', 'Sales', '#,0.00', 1),
 (1, 'etl', 'v_FactSales', 'Amount', 'Sales Amount YTD', 'TOTALYTD({{Pattern_1}}, {{DateTimension}}[{{datekey}}])', 'Sales', '#,0.00', NULL);
