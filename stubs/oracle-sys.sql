-- Layout of SYS.db, the stand-in for Oracle's data dictionary: the views and columns that
-- ModelDatabase and src/queries read, as tables. Run it in the folder that an OraOLEDB
-- connection's Data Source names; the schemas being documented are files in the same folder, and
-- the rows are the data of whoever sets up the stand-in.
CREATE SCHEMA SYS;
GO
CREATE TABLE SYS.v$database (NAME varchar(9) NOT NULL, DBID bigint NOT NULL, CREATED datetime NOT NULL, OPEN_MODE varchar(20));
CREATE TABLE SYS.v$parameter (NAME varchar(80) NOT NULL, VALUE varchar(4000));
CREATE TABLE SYS.dba_users (USERNAME varchar(128) NOT NULL, USER_ID int NOT NULL);
CREATE TABLE SYS.dba_data_files (FILE_NAME varchar(513), FILE_ID int, TABLESPACE_NAME varchar(30), BYTES bigint, MAXBYTES bigint, INCREMENT_BY int);
CREATE TABLE SYS.DBA_OBJECTS (OWNER varchar(128) NOT NULL, OBJECT_NAME varchar(128) NOT NULL, OBJECT_TYPE varchar(23), CREATED datetime NOT NULL);
CREATE TABLE SYS.all_tables (OWNER varchar(128) NOT NULL, TABLE_NAME varchar(128) NOT NULL, NUM_ROWS bigint);
CREATE TABLE SYS.all_views (OWNER varchar(128) NOT NULL, VIEW_NAME varchar(128) NOT NULL, TEXT varchar(4000));
CREATE TABLE SYS.all_tab_cols (OWNER varchar(128) NOT NULL, TABLE_NAME varchar(128) NOT NULL, COLUMN_NAME varchar(128) NOT NULL,
    DATA_TYPE varchar(128), DATA_LENGTH int, DATA_PRECISION int, DATA_SCALE int, NULLABLE varchar(1), DEFAULT_LENGTH int,
    CHARACTER_SET_NAME varchar(44));
