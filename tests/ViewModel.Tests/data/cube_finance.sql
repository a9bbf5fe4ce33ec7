-- Analysis Services catalog Finance: cube Sales with one measure group.
INSERT INTO $SYSTEM.DBSCHEMA_CATALOGS VALUES ('Adventure', NULL), ('Finance', NULL);
INSERT INTO $SYSTEM.MDSCHEMA_MEASUREGROUPS VALUES ('Finance', '', 'Sales', 'Ledger', NULL, 0, 'Ledger');
INSERT INTO $SYSTEM.MDSCHEMA_MEASURES (CATALOG_NAME, CUBE_NAME, MEASURE_NAME, MEASUREGROUP_NAME) VALUES ('Finance', 'Sales', 'Balance', 'Ledger');
