-- Sample Analysis Services catalog Planning.
INSERT INTO $SYSTEM.DBSCHEMA_CATALOGS VALUES ('Retail', 'Sales model'), ('Planning', 'Budget model');
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUPS VALUES ('Planning', '', 'Budget', 'Budget', NULL, 1, 'Budget');
INSERT INTO $SYSTEM.MDSCHEMA_MEASURES (CATALOG_NAME, CUBE_NAME, MEASURE_NAME, MEASURE_CAPTION, MEASUREGROUP_NAME, EXPRESSION) VALUES
 ('Planning', 'Budget', 'Budget Amount', 'Budget Amount', 'Budget', NULL);
