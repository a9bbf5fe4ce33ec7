-- LOG: load logs of four loads and the results of three tests.
INSERT INTO [log].etl_table_load_info VALUES
 (1, 'stg', 'Customer', 'FULL', '100', '2026-11-01 02:00:00', '2026-11-01 02:05:00', 'OK', 'etl', '<inserted_rows>1</inserted_rows>'),
 (2, 'stg', 'Customer', 'FULL', '101', '2026-11-02 02:00:00', '2026-11-02 02:05:00', 'OK', 'etl',
  '<inserted_rows>10</inserted_rows><updated_rows>2</updated_rows><deleted_rows>1</deleted_rows>'),
 (3, 'stg', 'Item', 'NAV', '102', '2026-11-03 02:00:00', NULL, 'Running', 'etl',
  '<inserted_rows>5</inserted_rows><updated_rows>0</updated_rows><deleted_rows>0</deleted_rows><ProjectName>Sales</ProjectName><PackageName>Item.dtsx</PackageName><HLPId>1</HLPId><STGId>1</STGId>'),
 (4, 'stg', 'Customer', 'FULL', '103', '2026-11-04 02:00:00', '2026-11-04 02:01:00', 'OK', 'etl', '<inserted_rows>7</inserted_rows><updated_rows>3</updated_rows>');
INSERT INTO [log].etl_test_result VALUES
 (1, 'Customer PK', '2026-11-04 03:00:00', 'Error', 1, 'Quality', 'PK', '1#dbo#Customer', 'tests/Customer/PK', 3, 0, 'none', '1', 5, 10, 100, 97),
 (2, 'Account ROWCOUNT', '2026-11-04 03:01:00', 'OK', 1, 'Volume', 'ROWCOUNT', '2#dbo#Account', 'tests/Account/ROWCOUNT', 0, 0, 'none', '0', 2, 10, 50, 50),
 (3, 'Item ROWCOUNT', '2026-11-04 03:02:00', 'OK', 1, 'Volume', 'ROWCOUNT', '1#dbo#CRONUS$ Item', 'tests/Item/ROWCOUNT', 0, 0, 'none', '0', 1, 10, 20, 20);
INSERT INTO [log].etl_test_result_messages VALUES (1, 1, 'Duplicate key 42'), (1, 2, 'Duplicate key 43');
