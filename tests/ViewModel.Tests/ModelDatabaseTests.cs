using System;
using System.Linq;
using Xunit;

namespace ViewModel.Tests
{
    public class ModelDatabaseTests
    {
        const string SqlServer = "Provider=SQLOLEDB;Data Source=standin;Initial Catalog=Sales_STG";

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
            Assert.Equal(new[] { Environment.UserName, "150" }, new[] { database.owner, database.compatibility_level });
            Assert.Equal(new[] { "dbo", "stg" }, database.files.Select(f => f.name));
            Assert.EndsWith("stg.db", database.files[1].filename);

            Assert.Equal(new[] { "dbo.Account", "dbo.Customer", "stg.Customer", "stg.Item" }, database.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            var customer = database.tables.Single(t => t.schema == "dbo" && t.name == "Customer");
            Assert.Equal("dbo", customer.owner);
            Assert.NotEqual(default, customer.created_datetime);
            Assert.Equal(3, customer.rows);
            Assert.Equal(new[] { "CustomerId int 4 10 no", "Name nvarchar 100       yes", "Amount decimal 9 18 yes" },
                customer.columns.Select(c => c.name + " " + c.type + " " + c.length + " " + c.prec + " " + c.nullable));
            Assert.Empty(customer.logs);
            Assert.Equal(new[] { 1 }, customer.tests.Select(t => t.id));
            Assert.Equal(2, customer.tests[0].etl_test_result_messages.Count);

            var stgCustomer = database.tables.Single(t => t.schema == "stg" && t.name == "Customer");
            Assert.Equal(new[] { 4, 2, 1 }, stgCustomer.logs.Select(l => l.id));
            Assert.Equal("<updated_rows>2", stgCustomer.logs[1].updated_rows);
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
            var helper = new ModelDatabase(SqlServer, "sqlserver", "dbo,stg", "HLP", "1");
            Assert.Equal(new[] { "dbo.Customer", "stg.Customer" }, helper.tables.Select(t => t.schema + "." + t.name).OrderBy(n => n));
            Assert.Empty(helper.views);

            StandInServer.Run("Sales_STG", @"CREATE SCHEMA INFORMATION_SCHEMA;
                CREATE TABLE INFORMATION_SCHEMA.TABLES (TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), TABLE_TYPE varchar(10));
                INSERT INTO INFORMATION_SCHEMA.TABLES VALUES ('Sales_STG', 'dbo', 'Customer', 'BASE TABLE'), ('Sales_STG', 'dbo', 'Account', 'SYNONYM'),
                 ('Sales_STG', 'dbo', 'v_Customer', 'VIEW')");
            var typed = new ModelDatabase(SqlServer, "unknown", "dbo", "DWH", "1");
            Assert.Equal("Customer", typed.tables.Single().name);
            Assert.Equal("v_Customer", typed.views.Single().name);
        }
    }
}
