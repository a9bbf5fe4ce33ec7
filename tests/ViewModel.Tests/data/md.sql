-- MD of two projects: 1 Sales (HLP 1, STG 1, DWH 3) and 2 Finance (HLP 2, STG 2, DWH 2).
INSERT INTO md.projects VALUES (1, 'Sales'), (2, 'Finance');
INSERT INTO md.connections VALUES
 (1, 1, 'HLP', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_HLP;', 'SQLNCLI11', 'Helper 1', 'dbo', 'sqlserver'),
 (2, 2, 'HLP', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Finance_HLP;', 'SQLNCLI11', 'Helper 2', 'dbo', 'sqlserver'),
 (3, 1, 'STG', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_STG;', 'SQLNCLI11', 'Staging 1', 'stg', 'sqlserver'),
 (4, 2, 'STG', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Finance_STG;', 'SQLNCLI11', 'Staging 2', 'stg', 'sqlserver'),
 (5, 3, 'DWH', 'Data Source=standin;Initial Catalog=Sales_DWH;', 'SQLNCLI11', 'Warehouse 1', 'dim,fact', 'sqlserver'),
 (6, 2, 'DWH', 'Data Source=standin;Initial Catalog=Finance_DWH;', 'SQLNCLI11', NULL, 'dim,fact', 'sqlserver'),
 (7, 1, 'LOG', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_LOG;Auto Translate=False;', 'SQLNCLI11', 'Logs', 'log', 'sqlserver'),
 (8, 1, 'AUX', 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_AUX;', 'SQLNCLI11', 'Auxiliary', 'dbo', 'sqlserver');
INSERT INTO md.Projects_Connections VALUES (1, 1, 1, 3), (2, 2, 2, 2);
INSERT INTO md.Configuration VALUES (3, 500, 'Date', 'DateKey');
INSERT INTO md.NavisionCompanies VALUES ('CRONUS'), ('Contoso');
INSERT INTO md.load_patterns VALUES ('FULL', 'Full load'), ('NAV', 'Navision');

INSERT INTO md.extract_phase_info VALUES
 ('dbo', 'Customer', 'stg', 'Customer', 'FULL', 'Y', 'Y', 'table', NULL, NULL, 1, 1, 1, 'N', 1, 'Y', 'N', 'dbo'),
 ('dbo', 'CRONUS$Item', 'stg', 'Item', 'NAV', 'Y', 'Y', 'table', 'No_', NULL, 1, 1, 1, 'N', 2, 'Y', 'N', 'dbo'),
 ('dbo', 'Retired', 'stg', 'Retired', 'FULL', 'N', 'N', 'table', 'Id', NULL, 1, 1, 1, 'N', 3, 'N', 'N', 'dbo'),
 ('dbo', 'Account', 'stg', 'Account', 'FULL', 'Y', 'Y', 'table', 'AccountId, Year', 'Modified', 2, 2, 2, 'Y', 1, 'Y', 'Y', 'dbo');
INSERT INTO md.Source_Schema VALUES
 (1, 1, 'dbo', 'Customer', 'CustomerId', 'CustomerId', 'int', 'int', 1),
 (1, 1, 'dbo', 'Customer', 'Name', 'Name', 'nvarchar', 'nvarchar', 2),
 (1, 1, 'dbo', 'Customer', 'timestamp', 'timestamp', 'timestamp', 'binary', 3),
 (1, 1, 'dbo', 'Customer', 'Amount', 'Amount', 'money', 'decimal', 4),
 (1, 1, 'dbo', 'Customer', 'SYS_CHANGE_VERSION', 'SYS_CHANGE_VERSION', 'bigint', 'bigint', 5),
 (1, 1, 'dbo', 'CRONUS$Item', 'No_', 'No_', 'nvarchar', 'nvarchar', 1),
 (2, 2, 'dbo', 'Account', 'AccountId', 'AccountId', 'int', 'int', 1),
 (2, 2, 'dbo', 'Account', 'Year', 'Year', 'int', 'int', 2);
INSERT INTO md.test_extract_phase_info VALUES
 ('dbo', 'Customer', 1, 1, 'PK', 'Y', 'Y', NULL, NULL, NULL, 'Y'),
 ('dbo', 'Customer', 1, 1, 'ROWCOUNT', 'Y', 'N', 'Amount > 0', NULL, NULL, 'N'),
 ('dbo', 'Account', 2, 2, 'ROWCOUNT', 'N', 'Y', NULL, 'Year', 'SUM(Amount)', 'N');

INSERT INTO md.SCD_Types VALUES (1, 'Overwrite'), (2, 'History');
INSERT INTO md.Converts VALUES ('int', 'Int64'), ('nvarchar', 'String'), ('decimal', 'Decimal');
INSERT INTO md.dimensions_load_phase_info VALUES
 ('etl', 'v_DimCustomer', 'Customer', 'Y', 'Y', 'CustomerCode', 'N', 1, 1, 3, 1),
 ('etl', 'v_DimGeography', 'Geography', 'Y', 'Y', 'GeographyCode', 'N', 1, 1, 3, 1),
 ('etl', 'v_DimDate', 'Date', 'Y', 'Y', 'DateKey', 'N', 1, 1, 3, 1),
 ('etl', 'v_DimClient', 'customer', 'Y', 'Y', 'ClientCode', 'N', 2, 1, 3, 1),
 ('etl', 'v_DimAccount', 'Account', 'Y', 'Y', 'AccountCode', 'Y', 1, 2, 2, 2);
INSERT INTO md.dimensions_load_phase_info_columns VALUES
 ('etl', 'v_DimCustomer', 'CustomerCode', 'nvarchar', 1, 'false'),
 ('etl', 'v_DimCustomer', 'Name', 'nvarchar', 2, 'false'),
 ('etl', 'v_DimCustomer', 'Geography_City', 'nvarchar', 1, 'false'),
 ('etl', 'v_DimGeography', 'City', 'nvarchar', 1, 'false'),
 ('etl', 'v_DimGeography', 'Country', 'nvarchar', 2, 'true'),
 ('etl', 'v_DimDate', 'DateKey', 'int', 1, 'true'),
 ('etl', 'v_DimDate', 'Year', 'int', 1, 'false'),
 ('etl', 'v_DimDate', 'Quarter', 'int', 1, 'false'),
 ('etl', 'v_DimDate', 'Month', 'int', 1, 'false'),
 ('etl', 'v_DimAccount', 'AccountCode', 'nvarchar', 1, 'false');
INSERT INTO md.dimensions_load_phase_info_columns_lookup VALUES
 ('Customer', 'GeographyCode', 'Geography', 'GeographyCode', 'id_sk_Geography', NULL, 'City, Country', 1, 3, 1,
  1, 'OneDirection', 0, 'OneDirection', 'Many', 'One', 'Customer', 'id_sk_Geography', 'Geography', 'sk_Geography');
INSERT INTO md.dimensions_load_phase_info_hierarchies VALUES
 (1, 'etl', 'v_DimDate', 'Calendar', 'Year,Quarter,Month');

INSERT INTO md.load_phase_info VALUES
 ('v_FactSales', 'Sales', 'Y', 'Y', 'OrderId', 'N', 'N', NULL, 3, 'N', 1, 3, 1),
 ('v_FactBalance', 'Balance', 'Y', 'Y', 'BalanceId', 'N', 'Y', 'SnapshotDate', 3, 'Y', 2, 2, 2);
INSERT INTO md.load_phase_info_columns VALUES
 ('Sales', 'OrderDateKey', 'Date', 'DateKey', 'id_sk_OrderDate', 'OrderDate_Date', 1, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_OrderDate', 'Date', 'sk_Date'),
 ('Sales', 'ShipDateKey', 'Date', 'DateKey', 'id_sk_ShipDate', 'ShipDate_Date', 0, 'OneDirection', 1, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_ShipDate', 'Date', 'sk_Date'),
 ('Sales', 'CustomerCode', 'Customer', 'CustomerCode', 'id_sk_Customer', NULL, 1, 'BothDirections', 0, 'OneDirection', 'Many', 'One', 'Sales', 'id_sk_Customer', 'Customer', 'sk_Customer');
INSERT INTO md.load_phase_info_columns_fact VALUES
 ('etl', 'v_FactSales', 'Amount', 'decimal', 'false'),
 ('etl', 'v_FactSales', 'Quantity', 'int', 'false');
INSERT INTO md.Measures VALUES
 (1, 'etl', 'v_FactSales', 'Amount', 'Total Amount', 'SUM({{destination_table_name}}[{{source_column_name}}])', 'Sales', '#,0.00', 1),
 (1, 'etl', 'v_FactSales', 'Amount', 'Amount YTD', 'TOTALYTD({{Pattern_1}}, {{DateTimension}}[{{datekey}}]) /* {{source_table_name}} */', 'Time', '#,0.00', NULL);
