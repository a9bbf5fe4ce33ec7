using System.Linq;
using Xunit;

namespace ViewModel.Tests
{
    public class MetadataManagementTests
    {
        public MetadataManagementTests()
        {
            StandInServer.Metadata();
        }

        [Fact]
        public void LoadsTheWholeModelOfAllProjectsOrOfOne()
        {
            var all = new MetadataManagement(-1);
            Assert.Equal("Sales", all.Name);
            // With all projects loaded there are 8 connections. Project 1 alone has the 5 listed
            // below.
            Assert.Equal(8, all.Connections.Count);
            Assert.Equal(new[] { "Account", "CRONUS$Item", "Customer" }, all.extract_phase_info_objects.Select(o => o.source_object_name));
            Assert.Equal(new[] { "Account", "customer", "Customer", "Date", "Geography" }, all.dim_objects.Select(d => d.destination_table_name));
            Assert.Equal(new[] { "Sales", "Balance" }, all.fact_objects.Select(f => f.destination_table_name));
            Assert.Equal(new[] { "Sales", "Finance" }, all.Projects.Select(p => p.Name));
            // Test results come back in descending id order.
            Assert.Equal(new[] { 3, 2, 1 }, all.tests_objects.Select(t => t.id));

            var sales = new MetadataManagement(1);
            Assert.Equal(new[] { "HLP-1", "STG-1", "DWH", "LOG", "AUX" }, sales.Connections.Select(c => c.Name));

            var customer = sales.extract_phase_info_objects[1];
            Assert.Equal("HLP-1", customer.HelperName);
            // Columns are sorted by ordinal_position here because the order they come back in is
            // not asserted.
            Assert.Equal(new[] { "CustomerId", "Name", "timestamp", "Amount", "SYS_CHANGE_VERSION" }, customer.Source_schemas.OrderBy(c => c.ordinal_position).Select(c => c.Column_Name));
            Assert.Equal(new[] { "Amount", "timestamp" }, customer.Source_schemas.Where(c => c.Different_Data_Type).Select(c => c.Column_Name).OrderBy(n => n));
            // The two columns flagged Different_Data_Type are the ones written differently:
            // timestamp is cast to bigint and Amount gets the oldAmount alias. The other key
            // columns are only bracketed.
            Assert.Equal("[CustomerId],[Name],cast(timestamp as bigint) timestamp,[Amount] as oldAmount", customer.primary_key_columns_for_testing);
            Assert.Equal(new[] { "PK", "ROWCOUNT" }, customer.tests_extract_phase_info.Select(t => t.Test_Type_ID));
            var item = sales.extract_phase_info_objects[0];
            Assert.Equal("[No_]", item.primary_key_columns_for_testing);
            // The count adds one subquery per company table and begins with a space.
            Assert.Equal(" (select count(*) from [dbo].[CRONUS$Item]) + (select count(*) from [dbo].[Contoso$Item])", item.navision_count);
            Assert.Equal(new[] { "No_" }, item.Source_schemas.Select(c => c.Column_Name));
            Assert.Equal(2, sales.extract_phase_info_objects.Count);

            var dimCustomer = sales.dim_objects[1];
            Assert.Equal(new[] { "CustomerCode Overwrite", "Geography_City Overwrite", "Name History" }, dimCustomer.dim_columns.Select(c => c.source_column_name + " " + c.type_description).OrderBy(c => c));
            // A dimension with no columns gets an empty list, not null.
            Assert.Empty(sales.dim_objects[0].dim_columns);
            Assert.Equal(new[] { "Sales" }, sales.fact_objects.Select(f => f.destination_table_name));
            Assert.Equal("Sales", Assert.Single(sales.Projects).Name);

            Assert.Equal(new[] { 4, 3, 2 }, sales.etl_objects.Select(l => l.id));
            // Each parsed log value keeps its opening tag in front of the number.
            Assert.Equal("<inserted_rows>10", sales.etl_objects[2].inserted_rows);
            Assert.Equal("<updated_rows>2", sales.etl_objects[2].updated_rows);
            Assert.Equal("<deleted_rows>1", sales.etl_objects[2].deleted_rows);
            Assert.Equal("<STGId>1", sales.etl_objects[1].STGId);
            // A log row with no end date is left at the default DateTime.
            Assert.Equal(default, sales.etl_objects[1].end_date);

            Assert.Equal(new[] { 3, 1 }, sales.tests_objects.Select(t => t.id));
            Assert.Equal("CRONUS$Item", sales.tests_objects[0].source_table_name);
            Assert.Equal(new[] { "Duplicate key 42", "Duplicate key 43" }, sales.tests_objects[1].etl_test_result_messages.Select(m => m.message_information));
            // A test with no messages keeps a null list, unlike dim_columns above, which is empty.
            Assert.Null(sales.tests_objects[0].etl_test_result_messages);

            // last_execution_tests holds three results for project 1, while tests_objects holds
            // two.
            Assert.Equal(new[] { 3, 2, 1 }, sales.last_execution_tests.Select(t => t.id));
            Assert.Equal(2, sales.last_execution_tests[2].etl_test_result_messages.Count);
            Assert.Equal(1, sales.error_test);
            Assert.Equal("ERROR. Se han encontrado errores en tablas importantes.", sales.message);
        }

        [Fact]
        public void SplitsXcsByItsNumberOfPieces()
        {
            // At this setting the loaded logs include rows 1 and 5 to 7, which the lookups below
            // need.
            StandInServer.Run("Sales_MD", "UPDATE md.Configuration SET Documentator_logs = 10");
            // The three rows give $xcs in three shapes: no tags at all, four tagged values, and
            // eight values that have only closing tags.
            StandInServer.Run("Sales_LOG", @"INSERT INTO [log].etl_table_load_info (id, schema_name, table_name, start_date, [$xcs]) VALUES
                (5, 'stg', 'A', '2026-11-05', 'no tags'),
                (6, 'stg', 'A', '2026-11-06', '<inserted_rows>1</inserted_rows><updated_rows>2</updated_rows><deleted_rows>3</deleted_rows><ProjectName>P</ProjectName>'),
                (7, 'stg', 'A', '2026-11-07', '1</inserted_rows>2</updated_rows>3</deleted_rows>4</ProjectName>5</PackageName>6</HLPId>7</STGId>8</STGId>')");

            var logs = new MetadataManagement(-1).etl_objects.ToDictionary(l => l.id);

            Assert.Null(logs[5].inserted_rows);
            // The pieces fill the fields in order. Row 6 ends with an empty piece, so package_name
            // becomes "" and HLPId stays null.
            Assert.Equal(new[] { "<inserted_rows>1", "<updated_rows>2", "<deleted_rows>3", "<ProjectName>P", "", null },
                new[] { logs[6].inserted_rows, logs[6].updated_rows, logs[6].deleted_rows, logs[6].project_name, logs[6].package_name, logs[6].HLPId });
            // Row 7 has more pieces than row 6, but none of its values are taken.
            Assert.Null(logs[7].inserted_rows);
            Assert.Equal("<inserted_rows>1", logs[1].inserted_rows);
            Assert.Null(logs[1].updated_rows);
        }

        [Fact]
        public void StatusMessageFollowsTheErrorCount()
        {
            StandInServer.Run("Sales_MD", "UPDATE md.test_extract_phase_info SET important_table = 'N'");
            // Every existing result is copied with id + 10 and an Error status.
            StandInServer.Run("Sales_LOG", @"INSERT INTO [log].etl_test_result SELECT id + 10, TestName, ExecutionDate, 'Error', Executed, Category, TestType,
                ExternalReference, CompletePath, ActualDifferences, MaxDifferences, ToleranceMatrix, CurrentErrorStatus, ExpendedTimeSeconds,
                PerformanceTarget, nRowsSource, nRowsDestination FROM [log].etl_test_result");
            // Errors with no table marked important give only "Warning!".
            Assert.Equal("Warning!", new MetadataManagement(1).message);

            StandInServer.Run("Sales_LOG", "UPDATE [log].etl_test_result SET CurrentErrorStatusDesc = 'Error' WHERE id = 2");
            // With result 2 also in error, the message becomes "ERROR".
            Assert.Equal("ERROR", new MetadataManagement(1).message);

            StandInServer.Run("Sales_LOG", "UPDATE [log].etl_test_result SET CurrentErrorStatusDesc = 'OK' WHERE id <> 1");
            // Only results 1 and 11 stay as before, and the message goes back to "Warning!".
            Assert.Equal("Warning!", new MetadataManagement(1).message);

            StandInServer.Run("Sales_LOG", "UPDATE [log].etl_test_result SET CurrentErrorStatusDesc = 'OK'");
            var none = new MetadataManagement(1);
            Assert.Equal(0, none.error_test);
            // With every result OK, the error count is 0.
            Assert.Equal("OK. No se han encontrado errores.", none.message);
        }

        [Fact]
        public void TestResultsAreFilteredByTheProjectBeforeTheFirstHash()
        {
            // Row 4 names project 10 before its first '#'. Row 5 has no '#' and no execution date.
            StandInServer.Run("Sales_LOG", @"INSERT INTO [log].etl_test_result VALUES
                (4, 'Other PK', '2026-11-04 04:00:00', 'OK', 1, 'Quality', 'PK', '10#dbo#Customer', '', 0, 0, 'none', '0', 1, 10, 1, 1),
                (5, 'Loose test', NULL, 'OK', 1, 'Quality', 'PK', 'no reference', '', 0, 0, 'none', '0', 1, 10, 1, 1)");

            var sales = new MetadataManagement(1);

            // tests_objects is filtered by project, so neither new row appears for project 1.
            Assert.Equal(new[] { 3, 1 }, sales.tests_objects.Select(t => t.id));
            Assert.Equal(new[] { 2 }, new MetadataManagement(2).tests_objects.Select(t => t.id));
            // last_execution_tests is not filtered by project, so both new rows appear in it.
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }, sales.last_execution_tests.Select(t => t.id));
            // The id before the first '#' becomes id_project.
            Assert.Equal(10, sales.last_execution_tests[1].id_project);
            Assert.Equal(default, sales.last_execution_tests[0].execution_date);
        }
    }
}
