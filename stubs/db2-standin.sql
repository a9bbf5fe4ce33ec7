-- Stand-in for DB2's catalog (DB2 can't be had here): run as a superuser in a PostgreSQL database,
-- it makes that database answer the ODBC queries of ModelDatabase's DB2 path through the
-- odbc-postgresql driver, with information_schema.tables labelling base tables 'TABLE' as DB2's
-- catalog does, and with SYSCAT.VIEWS holding the text of its views.
DO $$
BEGIN
    EXECUTE 'CREATE OR REPLACE VIEW information_schema.tables AS '
        || replace(rtrim(pg_get_viewdef('information_schema.tables'::regclass), ';'), '''BASE TABLE''', '''TABLE''');
END
$$;

-- DB2 keeps the text of each view in SYSCAT.VIEWS (VIEWSCHEMA, VIEWNAME, TEXT).
CREATE SCHEMA IF NOT EXISTS syscat;
CREATE OR REPLACE VIEW syscat.views AS
    SELECT table_schema::varchar AS viewschema, table_name::varchar AS viewname, view_definition::varchar AS text
    FROM information_schema.views;
GRANT USAGE ON SCHEMA syscat TO PUBLIC;
GRANT SELECT ON syscat.views TO PUBLIC;
