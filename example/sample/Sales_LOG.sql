-- Sample logs: three loads and two tests, one of them failing on an important table.
INSERT INTO [log].etl_table_load_info VALUES
 (1, 'stg', 'Customer', 'FULL', '501', '2026-12-01 01:00:00', '2026-12-01 01:02:00', 'OK', 'etl',
  '<inserted_rows>120</inserted_rows><updated_rows>4</updated_rows><deleted_rows>0</deleted_rows><ProjectName>Retail</ProjectName><PackageName>Customer.dtsx</PackageName><HLPId>1</HLPId><STGId>1</STGId>'),
 (2, 'stg', 'SalesLine', 'NAV', '502', '2026-12-01 01:02:00', '2026-12-01 01:09:00', 'OK', 'etl',
  '<inserted_rows>3400</inserted_rows><updated_rows>0</updated_rows><deleted_rows>2</deleted_rows>'),
 (3, 'stg', 'Customer', 'FULL', '503', '2026-12-02 01:00:00', NULL, 'Running', 'etl', '<inserted_rows>0</inserted_rows>');
INSERT INTO [log].etl_test_result VALUES
 (1, 'Customer PK', '2026-12-02 02:00:00', 'Error', 1, 'Quality', 'PK', '1#dbo#Customer', 'tests/Customer/PK', 2, 0, 'none', '1', 3, 10, 120, 118),
 (2, 'Sales Line ROWCOUNT', '2026-12-02 02:01:00', 'OK', 1, 'Volume', 'ROWCOUNT', '1#dbo#CRONUS$Sales Line', 'tests/SalesLine/ROWCOUNT', 0, 0, 'none', '0', 4, 10, 3400, 3400);
INSERT INTO [log].etl_test_result_messages VALUES (1, 1, 'Duplicate CustomerId 17');
