-- Stand-in for DB2's catalog (DB2 can't be had here): run as a superuser in a PostgreSQL database,
-- it makes that database answer the ODBC queries of ModelDatabase's DB2 path through the
-- odbc-postgresql driver, with information_schema.tables labelling base tables 'TABLE' as DB2's
-- catalog does.
DO $$
BEGIN
    EXECUTE 'CREATE OR REPLACE VIEW information_schema.tables AS '
        || replace(rtrim(pg_get_viewdef('information_schema.tables'::regclass), ';'), '''BASE TABLE''', '''TABLE''');
END
$$;
