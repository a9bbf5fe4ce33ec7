-- The MD (metadata) database: schema md, with the tables and columns that ViewModel reads.
CREATE SCHEMA md;
GO

CREATE TABLE md.projects (
    idProject int NOT NULL PRIMARY KEY,
    Name nvarchar(100) NOT NULL
);

CREATE TABLE md.connections (
    id int NOT NULL PRIMARY KEY,
    connectionId int NOT NULL,
    ConnectionType varchar(10) NOT NULL,
    ConnectionString nvarchar(1000) NOT NULL,
    provider nvarchar(100) NULL,
    Description nvarchar(255) NULL,
    db_schemas nvarchar(255) NULL,
    source varchar(20) NULL
);

CREATE TABLE md.Projects_Connections (
    idProject int NOT NULL,
    HelperId int NOT NULL,
    STGid int NOT NULL,
    DWHId int NOT NULL
);

CREATE TABLE md.Configuration (
    Documentator_logs int NULL,
    Documentator_unitTest int NULL,
    SSASDateDimensionName nvarchar(128) NULL,
    SSASDateDimensionDate nvarchar(128) NULL
);

CREATE TABLE md.NavisionCompanies (
    Company nvarchar(30) NOT NULL
);

CREATE TABLE md.load_patterns (
    load_pattern_id varchar(10) NOT NULL PRIMARY KEY,
    load_pattern nvarchar(100) NULL
);

CREATE TABLE md.extract_phase_info (
    source_object_schema nvarchar(128) NOT NULL,
    source_object_name nvarchar(128) NOT NULL,
    destination_table_Schema nvarchar(128) NULL,
    destination_table_name nvarchar(128) NULL,
    load_pattern_id varchar(10) NULL,
    active_for_load char(1) NOT NULL,
    active_for_creation char(1) NULL,
    source_type_id nvarchar(20) NULL,
    primary_key_columns nvarchar(1000) NULL,
    incremental_column_name nvarchar(128) NULL,
    HelperId int NOT NULL,
    STGId int NOT NULL,
    IdProject int NOT NULL,
    Create_SK_in_Staging char(1) NULL,
    OrderGroup int NULL,
    Active_for_orquestator char(1) NULL,
    Detect_Deletes char(1) NULL,
    SchemaVariable nvarchar(128) NULL
);

CREATE TABLE md.Source_Schema (
    HelperId int NOT NULL,
    STGID int NOT NULL,
    table_schema_name nvarchar(128) NOT NULL,
    Table_Name nvarchar(128) NOT NULL,
    Column_Name nvarchar(128) NOT NULL,
    Destination_Column_Name nvarchar(128) NULL,
    Data_Type nvarchar(128) NULL,
    Destination_Data_Type nvarchar(128) NULL,
    ordinal_position int NULL
);

CREATE TABLE md.test_extract_phase_info (
    Source_Object_Schema nvarchar(128) NOT NULL,
    Source_Object_name nvarchar(128) NOT NULL,
    HelperId int NOT NULL,
    STGID int NOT NULL,
    Test_Type_ID nvarchar(50) NOT NULL,
    Daily_test char(1) NULL,
    Production_test char(1) NULL,
    Where_Condition nvarchar(1000) NULL,
    GroupBy_Condition nvarchar(1000) NULL,
    Aggregate_Condition nvarchar(1000) NULL,
    important_table char(1) NULL
);

CREATE TABLE md.SCD_Types (
    idType int NOT NULL PRIMARY KEY,
    TypeDescription nvarchar(100) NULL
);

CREATE TABLE md.Converts (
    SQLType nvarchar(50) NOT NULL PRIMARY KEY,
    ssastype nvarchar(50) NOT NULL
);

CREATE TABLE md.dimensions_load_phase_info (
    source_schema nvarchar(128) NOT NULL,
    source_table_name nvarchar(128) NOT NULL,
    destination_table_name nvarchar(128) NOT NULL,
    active_for_creation char(1) NULL,
    active_for_load char(1) NULL,
    primary_key_columns nvarchar(1000) NULL,
    Detect_Deletes char(1) NULL,
    OrderGroup int NULL,
    STGId int NOT NULL,
    DWHId int NOT NULL,
    IdProject int NOT NULL
);

CREATE TABLE md.dimensions_load_phase_info_columns (
    source_schema nvarchar(128) NOT NULL,
    source_table_name nvarchar(128) NOT NULL,
    source_column_name nvarchar(128) NOT NULL,
    data_type nvarchar(50) NULL,
    changeType int NULL,
    SSAS_IsHidden varchar(5) NULL
);

CREATE TABLE md.dimensions_load_phase_info_columns_lookup (
    dimension_table_name nvarchar(128) NOT NULL,
    dimension_table_column_name nvarchar(128) NOT NULL,
    dimension_lookup_table_name nvarchar(128) NOT NULL,
    dimension_lookup_table_column_name nvarchar(128) NOT NULL,
    column_output_name nvarchar(128) NOT NULL,
    dimension_role_suffix nvarchar(128) NULL,
    OtherColumns nvarchar(1000) NULL,
    stgid int NULL,
    dwhid int NULL,
    idproject int NOT NULL,
    SSAS_isActive bit NULL,
    SSAS_CrossFilter nvarchar(50) NULL,
    SSAS_relyOnReferentialIntegrity bit NULL,
    SSAS_securityFilteringBehavior nvarchar(50) NULL,
    SSAS_fromCardinality nvarchar(50) NULL,
    SSAS_toCardinality nvarchar(50) NULL,
    SSAS_fromTable nvarchar(128) NULL,
    SSAS_fromColumn nvarchar(128) NULL,
    SSAS_toTable nvarchar(128) NULL,
    SSAS_toColumn nvarchar(128) NULL
);

CREATE TABLE md.dimensions_load_phase_info_hierarchies (
    idproject int NOT NULL,
    source_schema nvarchar(128) NOT NULL,
    source_table_name nvarchar(128) NOT NULL,
    Hierarchy_name nvarchar(128) NOT NULL,
    levels nvarchar(1000) NOT NULL
);

CREATE TABLE md.load_phase_info (
    source_table_name nvarchar(128) NOT NULL,
    destination_table_name nvarchar(128) NOT NULL,
    active_for_creation char(1) NULL,
    active_for_load char(1) NULL,
    primary_key_columns nvarchar(1000) NULL,
    Detect_Deletes char(1) NULL,
    snapshotbehaviour char(1) NULL,
    snapshotColumnName nvarchar(128) NULL,
    OrderGroup int NULL,
    UpdateSkWhenBKChange char(1) NULL,
    STGId int NOT NULL,
    DWHId int NOT NULL,
    IdProject int NOT NULL
);

CREATE TABLE md.load_phase_info_columns (
    fact_table_name nvarchar(128) NOT NULL,
    fact_table_column_name nvarchar(128) NOT NULL,
    dimension_table_name nvarchar(128) NOT NULL,
    dimension_table_column_name nvarchar(128) NOT NULL,
    column_output_name nvarchar(128) NOT NULL,
    dimension_role_suffix nvarchar(128) NULL,
    SSAS_isActive bit NULL,
    SSAS_CrossFilter nvarchar(50) NULL,
    SSAS_relyOnReferentialIntegrity bit NULL,
    SSAS_securityFilteringBehavior nvarchar(50) NULL,
    SSAS_fromCardinality nvarchar(50) NULL,
    SSAS_toCardinality nvarchar(50) NULL,
    SSAS_fromTable nvarchar(128) NULL,
    SSAS_fromColumn nvarchar(128) NULL,
    SSAS_toTable nvarchar(128) NULL,
    SSAS_toColumn nvarchar(128) NULL
);

CREATE TABLE md.load_phase_info_columns_fact (
    source_schema nvarchar(128) NOT NULL,
    source_table_name nvarchar(128) NOT NULL,
    source_column_name nvarchar(128) NOT NULL,
    data_type nvarchar(50) NULL,
    SSAS_IsHidden varchar(5) NULL
);

CREATE TABLE md.Measures (
    idproject int NOT NULL,
    source_schema nvarchar(128) NULL,
    source_table_name nvarchar(128) NOT NULL,
    source_column_name nvarchar(128) NULL,
    name nvarchar(128) NOT NULL,
    Expression nvarchar(4000) NULL,
    DisplayFolder nvarchar(128) NULL,
    formastring nvarchar(100) NULL,
    idPattern int NULL
);
