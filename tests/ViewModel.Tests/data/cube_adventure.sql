-- Analysis Services catalog Adventure: cubes Sales and Budget.
INSERT INTO $SYSTEM.DBSCHEMA_CATALOGS VALUES ('Adventure', NULL), ('Finance', NULL);
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUPS VALUES
 ('Adventure', '', 'Sales', 'Internet Sales', 'Web orders', 0, 'Internet Sales'),
 ('Adventure', '', 'Sales', 'Reseller Sales', NULL, 1, 'Reseller Sales'),
 ('Adventure', '', 'Sales', 'null', NULL, 0, 'null'),
 ('Adventure', '', 'Budget', 'Budget', NULL, 0, 'Budget');
INSERT INTO $SYSTEM.DBSCHEMA_TABLES VALUES
 ('Adventure', '$SYSTEM', 'DBSCHEMA_TABLES', 'SYSTEM TABLE', NULL, NULL, NULL, '2026-01-01', '2026-01-01', NULL),
 ('Adventure', 'Sales', 'Internet Sales', 'TABLE', '{1}', 'Orders', 1, '2026-01-02 08:00:00', '2026-06-01 09:30:00', 1);
INSERT INTO $SYSTEM.MDSCHEMA_MEASURES (CATALOG_NAME, CUBE_NAME, MEASURE_NAME, MEASURE_CAPTION, MEASUREGROUP_NAME, EXPRESSION, DESCRIPTION) VALUES
 ('Adventure', 'Sales', 'Sales Amount', 'Sales Amount', 'Internet Sales', NULL, 'The customer''s amount'),
 ('Adventure', 'Sales', 'Order Count', 'Order Count', 'Internet Sales', '', NULL),
 ('Adventure', 'Sales', 'Margin', 'Margin', 'Internet Sales', '[Sales Amount]' || char(13) || char(10) || '- [Cost]' || char(10) || '+ 0', NULL),
 ('Adventure', 'Sales', 'Reseller Amount', 'Reseller Amount', 'Reseller Sales', NULL, NULL),
 ('Adventure', 'Sales', 'Ratio', 'Ratio', '', '[Margin] / [Sales Amount]', NULL);
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUP_DIMENSIONS VALUES
 ('Adventure', '', 'Sales', 'Internet Sales', 'MANY', '[Date]', 'ONE', 1, 0, '[Date].[Date]'),
 ('Adventure', '', 'Sales', 'Internet Sales', 'MANY', '[Customer]', 'ONE', 1, 0, '[Customer].[Customer]');
INSERT INTO $SYSTEM.MDSCHEMA_LEVELS (CATALOG_NAME, CUBE_NAME, DIMENSION_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, LEVEL_NAME, LEVEL_CAPTION,
 LEVEL_NUMBER, LEVEL_ORIGIN, LEVEL_IS_VISIBLE, LEVEL_KEY_SQL_COLUMN_NAME) VALUES
 ('Adventure', 'Sales', '[Date]', '[Date].[Calendar]', '(All)', '(All)', 0, 1, 1, NULL),
 ('Adventure', 'Sales', '[Date]', '[Date].[Calendar]', 'Month', 'Month', 3, 1, 1, 'MonthKey'),
 ('Adventure', 'Sales', '[Date]', '[Date].[Calendar]', 'Year', 'Year', 1, 1, 1, 'YearKey'),
 ('Adventure', 'Sales', '[Date]', '[Date].[Calendar]', 'Quarter', 'Quarter', 2, 1, 1, 'QuarterKey'),
 ('Adventure', 'Sales', '[Date]', '[Date].[Year]', '(All)', '(All)', 0, 2, 1, NULL),
 ('Adventure', 'Sales', '[Date]', '[Date].[Year]', 'Year', 'Year', 1, 2, 1, 'YearKey'),
 ('Adventure', 'Sales', '[Customer]', '[Customer].[Customer]', '(All)', '(All)', 0, 2, 1, NULL),
 ('Adventure', 'Sales', '[Customer]', '[Customer].[Customer]', 'Customer', 'Customer', 1, 2, 0, 'CustomerKey');
