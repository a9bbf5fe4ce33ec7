-- The LOG database: schema log, with the load and test logs that ViewModel reads.
CREATE SCHEMA [log];
GO

CREATE TABLE [log].etl_table_load_info (
    id int NOT NULL PRIMARY KEY,
    schema_name nvarchar(128) NOT NULL,
    table_name nvarchar(128) NOT NULL,
    type nvarchar(50) NULL,
    ssis_server_execution_id nvarchar(50) NULL,
    start_date datetime NOT NULL,
    end_date datetime NULL,
    status nvarchar(50) NULL,
    loaded_by nvarchar(128) NULL,
    [$xcs] nvarchar(4000) NULL
);

CREATE TABLE [log].etl_test_result (
    id int NOT NULL PRIMARY KEY,
    TestName nvarchar(400) NOT NULL,
    ExecutionDate datetime NULL,
    CurrentErrorStatusDesc nvarchar(50) NOT NULL,
    Executed int NOT NULL,
    Category nvarchar(100) NULL,
    TestType nvarchar(100) NULL,
    ExternalReference nvarchar(400) NULL,
    CompletePath nvarchar(1000) NULL,
    ActualDifferences int NOT NULL,
    MaxDifferences int NOT NULL,
    ToleranceMatrix nvarchar(100) NULL,
    CurrentErrorStatus nvarchar(50) NULL,
    ExpendedTimeSeconds int NOT NULL,
    PerformanceTarget int NOT NULL,
    nRowsSource int NOT NULL,
    nRowsDestination int NOT NULL
);

CREATE TABLE [log].etl_test_result_messages (
    idTest int NOT NULL,
    idResult int NOT NULL,
    MessageInformation nvarchar(4000) NULL
);
