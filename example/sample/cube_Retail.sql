-- Sample Analysis Services catalog Retail (schema rowsets of $SYSTEM).
INSERT INTO $SYSTEM.DBSCHEMA_CATALOGS VALUES ('Retail', 'Sales model'), ('Planning', 'Budget model');
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUPS VALUES
 ('Retail', '', 'Retail', 'Sales', 'Sales lines', 0, 'Sales'),
 ('Retail', '', 'Retail', 'Returns', NULL, 0, 'Returns');
INSERT INTO $SYSTEM.DBSCHEMA_TABLES VALUES
 ('Retail', '$SYSTEM', 'MDSCHEMA_MEASURES', 'SYSTEM TABLE', NULL, NULL, NULL, '2026-01-01', '2026-01-01', NULL),
 ('Retail', 'Retail', 'Sales', 'TABLE', '{A1}', 'Sales lines', 1, '2026-03-01 10:00:00', '2026-12-01 06:00:00', 1);
INSERT INTO $SYSTEM.MDSCHEMA_MEASURES (CATALOG_NAME, CUBE_NAME, MEASURE_NAME, MEASURE_CAPTION, MEASUREGROUP_NAME, EXPRESSION) VALUES
 ('Retail', 'Retail', 'Sales Amount', 'Sales Amount', 'Sales', NULL),
 ('Retail', 'Retail', 'Return Amount', 'Return Amount', 'Returns', NULL),
 ('Retail', 'Retail', 'Net Amount', 'Net Amount', 'Sales', '[Measures].[Sales Amount]' || char(10) || '- [Measures].[Return Amount]');
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUP_DIMENSIONS VALUES
 ('Retail', '', 'Retail', 'Sales', 'MANY', '[Date]', 'ONE', 1, 0, '[Date].[Date]');
INSERT INTO $SYSTEM.MDSCHEMA_LEVELS (CATALOG_NAME, CUBE_NAME, DIMENSION_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, LEVEL_NAME, LEVEL_CAPTION,
 LEVEL_NUMBER, LEVEL_ORIGIN, LEVEL_IS_VISIBLE, LEVEL_KEY_SQL_COLUMN_NAME) VALUES
 ('Retail', 'Retail', '[Date]', '[Date].[Calendar]', '(All)', '(All)', 0, 1, 1, NULL),
 ('Retail', 'Retail', '[Date]', '[Date].[Calendar]', 'Month', 'Month', 2, 1, 1, 'MonthKey'),
 ('Retail', 'Retail', '[Date]', '[Date].[Calendar]', 'Year', 'Year', 1, 1, 1, 'YearKey'),
 ('Retail', 'Retail', '[Date]', '[Date].[Year]', '(All)', '(All)', 0, 2, 1, NULL),
 ('Retail', 'Retail', '[Date]', '[Date].[Year]', 'Year', 'Year', 1, 2, 1, 'YearKey');
