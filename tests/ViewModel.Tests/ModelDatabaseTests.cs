/*
 * Checks that ModelDatabase reads a database's name, size, owner, files, tables, columns, views,
 * logs and tests for SQL Server, Oracle, PostgreSQL and DB2 connections. Each test first loads SQL
 * scripts through StandInServer, then builds a ModelDatabase from a connection string, a type
 * name, a comma-separated schema list and two more strings, and compares the loaded values with
 * the data the scripts wrote. Some tests change the metadata rows mid-test, so each test needs the
 * fresh state that the constructor rebuilds.
 */
using System;
using System.Linq;
using Xunit;

namespace ViewModel.Tests
{
    public class ModelDatabaseTests
    {
        /// <summary>
        /// Data Source names the folder that StandInServer.Run creates, so the model reads the same
        /// Sales_STG database the scripts filled.
        /// </summary>
        const string SqlServer = "Provider=SQLOLEDB;Data Source=standin;Initial Catalog=Sales_STG";

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset and reload runs before each
        /// one, and a test that edits md.connections or adds INFORMATION_SCHEMA does not leak into
        /// the next.
        /// </summary>
        public ModelDatabaseTests()
        {
            StandInServer.Metadata();
            StandInServer.Run("Sales_STG", "data/sqlserver.sql");
        }

        [Fact]
        public void DocumentsASqlServerDatabase()
        {
            var database = new ModelDatabase(SqlServer, "sqlserver", "dbo,stg", "DWH", "1");

            Assert.Equal("Sales_STG", database.name);
            Assert.EndsWith(" MB", database.db_size);
            // The owner is expected to be whoever runs the tests, so this passes on any machine.
            Assert.Equal(new[] { Environment.UserName, "150" }, new[] { database.owner, database.compatibility_level });
            Assert.Equal(new[] { "dbo", "stg" }, database.files.Select(f => f.name));
            Assert.EndsWith("stg.db", database.files[1].filename);

            // The names are sorted here, so the test does not depend on the order in which tables
            // are read.
            Assert.Equal(new[] { "dbo.Account", "dbo.Customer", "stg.Customer", "stg.Item" }, database.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            var customer = database.tables.Single(t => t.schema == "dbo" && t.name == "Customer");
            Assert.Equal("dbo", customer.owner);
            Assert.NotEqual(default, customer.created_datetime);
            Assert.Equal(3, customer.rows);
            // Each column is flattened to its fields joined by single spaces, so an empty or
            // padded field shows up as extra spaces, and the padded nvarchar row is compared
            // exactly as written.
            Assert.Equal(new[] { "CustomerId int 4 10 no", "Name nvarchar 100       yes", "Amount decimal 9 18 yes" },
                customer.columns.Select(c => c.name + " " + c.type + " " + c.length + " " + c.prec + " " + c.nullable));
            Assert.Empty(customer.logs);
            Assert.Equal(new[] { 1 }, customer.tests.Select(t => t.id));
            Assert.Equal(2, customer.tests[0].etl_test_result_messages.Count);

            var stgCustomer = database.tables.Single(t => t.schema == "stg" && t.name == "Customer");
            // The logs must come back in this order, 4, 2 and then 1, not sorted by the test.
            Assert.Equal(new[] { 4, 2, 1 }, stgCustomer.logs.Select(l => l.id));
            Assert.Equal("<updated_rows>2", stgCustomer.logs[1].updated_rows);
            Assert.Equal("<deleted_rows>1", stgCustomer.logs[1].deleted_rows);
            Assert.Null(stgCustomer.logs[2].updated_rows);
            // Both Customer tables must hold the very same test object, not just equal copies.
            Assert.Same(customer.tests[0], stgCustomer.tests[0]);
            Assert.Equal(2, database.tables.Single(t => t.name == "Item").rows);
            Assert.Equal(2, database.tables.Single(t => t.name == "Account").tests.Single().id);

            Assert.Equal(new[] { "dbo.v_Customer", "stg.v_Item" }, database.views.Select(v => v.schema + "." + v.name).OrderBy(n => n));
            var view = database.views.Single(v => v.name == "v_Customer");
            Assert.True(view.isView);
            Assert.Equal(new[] { "CREATE VIEW v_Customer AS", "SELECT CustomerId, Name", "FROM Customer" }, view.viewCreationSQL);
            Assert.Equal(new[] { "CustomerId", "Name" }, view.columns.Select(c => c.name));
            Assert.Equal(3, view.rows);
        }

        [Fact]
        public void KeepsOnlyTheHelperTablesAndTheKnownTableTypes()
        {
            // With HLP instead of DWH, only the two Customer tables are kept and no views are
            // returned.
            var helper = new ModelDatabase(SqlServer, "sqlserver", "dbo,stg", "HLP", "1");
            Assert.Equal(new[] { "dbo.Customer", "stg.Customer" }, helper.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            Assert.Empty(helper.views);

            // Creating INFORMATION_SCHEMA.TABLES gives the unknown type something to query, and it
            // mixes one BASE TABLE, one SYNONYM and one VIEW row.
            StandInServer.Run("Sales_STG", @"CREATE SCHEMA INFORMATION_SCHEMA;
                CREATE TABLE INFORMATION_SCHEMA.TABLES (TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), TABLE_TYPE varchar(10));
                INSERT INTO INFORMATION_SCHEMA.TABLES VALUES ('Sales_STG', 'dbo', 'Customer', 'BASE TABLE'), ('Sales_STG', 'dbo', 'Account', 'SYNONYM'),
                 ('Sales_STG', 'dbo', 'v_Customer', 'VIEW')");
            // Only the BASE TABLE row becomes a table and only the VIEW row becomes a view, so the
            // SYNONYM Account is dropped.
            var typed = new ModelDatabase(SqlServer, "unknown", "dbo", "DWH", "1");
            Assert.Equal("Customer", typed.tables.Single().name);
            Assert.Equal("v_Customer", typed.views.Single().name);
        }

        [Fact]
        public void TakesALogConnectionWithoutAutoTranslateOrWithItLast()
        {
            // This points the LOG connection at Sales_LOG without an Auto Translate setting, and
            // the Customer tests must still load from it.
            StandInServer.Run("Sales_MD", "UPDATE md.connections SET ConnectionString = 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_LOG' WHERE ConnectionType = 'LOG'");
            var database = new ModelDatabase(SqlServer, "sqlserver", "dbo", "DWH", "1");
            Assert.Equal(new[] { 1 }, database.tables.Single(t => t.name == "Customer").tests.Select(t => t.id));

            StandInServer.Run("Sales_MD", "UPDATE md.connections SET ConnectionString = 'Provider=SQLNCLI11;Data Source=standin;Initial Catalog=Sales_LOG;Auto Translate=False' WHERE ConnectionType = 'LOG'");
            // Here Auto Translate=False comes last in the string, and MetadataManagement must
            // still list all three test objects, ids 3, 2 and 1.
            Assert.Equal(new[] { 3, 2, 1 }, new MetadataManagement(-1).tests_objects.Select(t => t.id));
        }

        [Fact]
        public void DocumentsAnOracleDatabase()
        {
            // The sys stub script must run before the data script, which fills the tables the stub
            // creates.
            StandInServer.Run("ORCL", "stubs/oracle-sys.sql");
            StandInServer.Run("ORCL", "data/oracle.sql");

            var database = new ModelDatabase("Provider=OraOLEDB.Oracle;Data Source=standin/ORCL;User Id=hr;Password=hr", "oracle", "HR,SALES", "DWH", "1");

            // DateTime.ToString uses the current culture, so the expected creation time is
            // formatted the same way as database.created.
            Assert.Equal(new[] { "ORCL", "1.5 MB", "SYS", "1589003", new DateTime(2025, 5, 1, 10, 0, 0).ToString(), "READ WRITE", "19.0.0" },
                new[] { database.name, database.db_size, database.owner, database.dbid, database.created, database.status, database.compatibility_level });
            Assert.Equal(new[] { "/u01/ORCL/system01.dbf 1 SYSTEM 1048576 3435972198 1280", "/u01/ORCL/users01.dbf 4 USERS 524288 3435972198 160" },
                database.files.Select(f => f.filename + " " + f.id + " " + f.filegroup + " " + f.size + " " + f.maxsize + " " + f.growth));

            // This list is not sorted, so HR.EMPLOYEES must come before SALES.Customer.
            Assert.Equal(new[] { "HR.EMPLOYEES", "SALES.Customer" }, database.tables.Select(t => t.schema + "." + t.name));
            var employees = database.tables[0];
            Assert.Equal(new[] { "HR", "3", new DateTime(2025, 6, 1, 8, 0, 0).ToString() }, new[] { employees.owner, employees.rows.ToString(), employees.created_datetime.ToString() });
            // The NUMBER column has an empty fixedlen and collation, so its string ends in two
            // spaces.
            Assert.Equal(new[] { "EMPLOYEE_ID NUMBER 22 6 0 N  ", "NAME VARCHAR2 50   Y  AL32UTF8" },
                employees.columns.Select(c => c.name + " " + c.type + " " + c.length + " " + c.prec + " " + c.scale + " " + c.nullable + " " + c.fixedlen + " " + c.collation));
            Assert.Equal("1", database.tables[1].columns.Single().fixedlen);
            Assert.Equal(0, database.tables[1].rows);
            Assert.Equal(1, database.tables[1].tests.Single().id);

            var view = Assert.Single(database.views);
            Assert.Equal(new[] { "EMP_VIEW", "HR", "SELECT NAME FROM EMPLOYEES WHERE EMPLOYEE_ID > 1", "2" }, new[] { view.name, view.owner, view.viewText, view.rows.ToString() });
            Assert.Equal("NAME", view.columns.Single().name);
        }

        /// <summary>
        /// Joins each column's name, type, length, precision, scale and nullable flag with single
        /// spaces and separates columns with a comma. An empty field leaves two spaces in a row, as
        /// in "id integer  32 0 NO" where the integer has no length.
        /// </summary>
        static string Columns(ModelTable table)
        {
            return string.Join(", ", table.columns.Select(c => c.name + " " + c.type + " " + c.length + " " + c.prec + " " + c.scale + " " + c.nullable));
        }

        [Fact]
        public void DocumentsAPostgreSqlDatabase()
        {
            // RunPostgres sends the whole file as one command, with no splitting on GO lines.
            StandInServer.RunPostgres("viewmodel_pg", "data/postgresql.sql");

            var database = new ModelDatabase("Provider=PostgreSQL OLE DB Provider;Data Source=localhost;Location=viewmodel_pg;User ID=viewmodel;Password=viewmodel",
                "postgresql", "sales,hr", "DWH", "1");

            // The created date is expected to be the literal text "No disponible" rather than a
            // date.
            Assert.Equal(new[] { "viewmodel_pg", "viewmodel", "No disponible" }, new[] { database.name, database.owner, database.created });
            Assert.EndsWith("B", database.db_size);
            Assert.True(int.Parse(database.dbid) > 0);
            Assert.Equal(new[] { "hr.employee", "sales.Account", "sales.Customer" }, database.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            var customer = database.tables.Single(t => t.name == "Customer");
            Assert.Equal("id integer  32 0 NO, name character varying 50   YES, amount numeric  10 2 YES, active boolean 1   YES", Columns(customer));
            // A bigint is expected to report both a byte length of 8 and a precision of 64.
            Assert.Equal("id bigint 8 64 0 NO, code character 4   YES", Columns(database.tables.Single(t => t.name == "Account")));
            Assert.Equal("id smallint 2 16 0 YES, salary double precision 8 53  YES", Columns(database.tables.Single(t => t.name == "employee")));
            Assert.Equal(1, customer.tests.Single().id);

            Assert.Equal(new[] { "hr.v_employee", "sales.v_customer" }, database.views.Select(v => v.schema + "." + v.name).OrderBy(n => n));
            var view = database.views.Single(v => v.name == "v_customer");
            Assert.Contains("FROM sales.\"Customer\"", view.viewText);
            Assert.Equal(new[] { "id", "name" }, view.columns.Select(c => c.name));
        }

        [Fact]
        public void DocumentsADb2DatabaseThroughOdbc()
        {
            // The DB2 path is exercised against a PostgreSQL database reached through the ODBC
            // driver, loaded with the same script as the PostgreSQL test.
            StandInServer.RunPostgres("viewmodel_db2", "data/postgresql.sql");

            // The raw ODBC string from StandInServer.Postgres plus the database name is passed
            // with type "db2".
            var database = new ModelDatabase(StandInServer.Postgres + "viewmodel_db2", "db2", "sales,hr", "DWH", "1");

            Assert.Equal(new[] { "viewmodel_db2", "No disponible" }, new[] { database.name, database.owner });
            Assert.Equal(new[] { "hr.employee", "sales.Account", "sales.Customer" }, database.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            var customer = database.tables.Single(t => t.name == "Customer");
            Assert.Equal(new[] { "id", "name", "amount", "active" }, customer.columns.Select(c => c.name));
            // Only scale and nullable are checked for amount here, expecting "2" and "YES".
            Assert.Equal("2 YES", customer.columns[2].scale + " " + customer.columns[2].nullable);
            Assert.Equal(2, database.tables.Single(t => t.name == "Account").tests.Single().id);
            Assert.Equal(new[] { "hr.v_employee", "sales.v_customer" }, database.views.Select(v => v.schema + "." + v.name).OrderBy(n => n));
            Assert.Equal(new[] { "id", "name" }, database.views.Single(v => v.name == "v_customer").columns.Select(c => c.name));
        }
    }
}
