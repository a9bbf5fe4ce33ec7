/*
 * These tests check the tabular model that CubeProject and MetadataManagement build for each
 * connection against the data StandInServer.Metadata sets up. xUnit creates a new instance of the
 * class for each test, so the constructor runs before every test and the rows a test inserts do
 * not carry into the next one. Fill opens a SqlConnection to the Sales_MD catalog, fills one
 * project and returns its only connection. The assertions flatten dimensions, columns, measures,
 * hierarchies, role dimensions and relations into strings, so a whole list can be compared in one
 * step.
 */
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace ViewModel.Tests
{
    public class CubeProjectTests
    {
        public CubeProjectTests()
        {
            StandInServer.Metadata();
        }

        /// <summary>
        /// Each column becomes "TabularType TabularPrefix+source_column_name data_type
        /// SSAS_IsHidden", for example "key sk_Customer Int64 true". An empty SSAS_IsHidden leaves
        /// a trailing space, which the expected foreign columns show. Callers split the result on
        /// ", ", so this only works while no part contains a comma followed by a space.
        /// </summary>
        static string Columns(dimensions_load_phase_info table)
        {
            return string.Join(", ", table.dim_columns.Select(c => c.TabularType + " " + c.TabularPrefix + c.source_column_name + " " + c.data_type + " " + c.SSAS_IsHidden));
        }

        /// <summary>
        /// The connection is closed before the project is inspected, so every assertion runs on
        /// data already loaded. Assert.Single makes the test fail unless the project ends up with
        /// exactly one connection.
        /// </summary>
        static CubeConnections Fill(int idProject)
        {
            var cn = new SqlConnection("Data Source=standin;Initial Catalog=Sales_MD");
            cn.Open();
            var project = new CubeProject();
            project.fillProjectData(cn, idProject);
            cn.Close();
            return Assert.Single(project.Connections);
        }

        [Fact]
        public void BuildsTheTabularModelOfEachProject()
        {
            // The constructor argument -1 loads all projects. Index 0 is Sales and index 1 is
            // Finance.
            var projects = new MetadataManagement(-1).Projects;

            var finance = Assert.Single(projects[1].Connections);
            Assert.Equal(2, finance.DWHId);
            Assert.Equal(new[] { "Account", "Balance" }, finance.Dimensions.Select(d => d.destination_table_name));

            var sales = Assert.Single(projects[0].Connections);
            Assert.Equal(3, sales.DWHId);
            Assert.Equal("Data Source=standin;Initial Catalog=Sales_DWH;", sales.ConnectionString);
            // The fourth table repeats Customer, so its name gets the numeric sufix "1". The fact
            // table comes last.
            Assert.Equal(new[] { "dim Customer", "dim Geography", "dim Date", "dim customer1", "fact Sales" },
                sales.Dimensions.Select(d => d.destination_table_schema + " " + d.destination_table_name + d.sufix));

            var customer = sales.Dimensions[0];
            // The key column comes first. The order of the next three columns is not fixed, so
            // they are sorted before they are compared.
            Assert.Equal("key sk_Customer Int64 true", Columns(customer).Split(", ")[0]);
            Assert.Equal(new[] { "Column CustomerCode String false", "Column Geography_City String false", "Column Name String false" },
                Columns(customer).Split(", ").Skip(1).Take(3).OrderBy(c => c));
            // Foreign columns carry a numbered prefix such as Geography_1 and have an empty hidden
            // flag.
            Assert.EndsWith("ForeignKey id_sk_Geography Int64 true, ForeignColumn Geography_1City String , ForeignColumn Geography_Country String ", Columns(customer));

            var fact = sales.Dimensions[4];
            Assert.Equal(new[] { "Column Amount Decimal false", "Column id_sk_Customer Int64 true", "Column id_sk_OrderDate Int64 true",
                "Column id_sk_ShipDate Int64 true", "Column Quantity Int64 false", "key sk_Sales Int64 true" }, Columns(fact).Split(", ").OrderBy(c => c));
            // The second measure is the expanded pattern. It refers to the [Total Amount] measure
            // and names its source view in a trailing comment.
            Assert.Equal(new[] { "SUM(Sales[Amount])", "TOTALYTD([Total Amount], Date[DateKey]) /* v_FactSales */" }, fact.Measures.Select(m => m.calculation));

            var calendar = Assert.Single(sales.Dimensions[2].hierarchies);
            Assert.Equal(new[] { "0 Year", "1 Quarter", "2 Month" }, calendar.levels.Select(l => l.ordinal + " " + l.name));

            // The calculated dimensions are role copies of Date, one for each fact date column.
            // Each copy keeps Date's key and its Calendar hierarchy.
            Assert.Equal(new[] { "OrderDate", "ShipDate" }, sales.CalculatedDimensions.Select(d => d.destination_table_name + d.sufix).OrderBy(n => n));
            Assert.All(sales.CalculatedDimensions, role =>
            {
                Assert.Equal("Date", role.originaltable);
                Assert.Equal("key sk_Date Int64 true", Columns(role).Split(", ")[0]);
                Assert.Equal("Calendar", Assert.Single(role.hierarchies).name);
            });

            // Each relation is written as from.column-to.column, followed by isActive and
            // RelyOnReferentialIntegrity. In the expected data only the ShipDate relation is
            // inactive.
            Assert.Equal(new[] { "Customer.id_sk_Geography-Geography.sk_Geography true false", "Sales.id_sk_Customer-Customer.sk_Customer true false",
                "Sales.id_sk_OrderDate-OrderDate.sk_Date true true", "Sales.id_sk_ShipDate-ShipDate.sk_Date false true" },
                sales.relations.Select(r => r.fromTable + "." + r.fromColumn + "-" + r.toTable + "." + r.toColumn + " " + r.isActive + " " + r.RelyOnReferentialIntegrity).OrderBy(r => r));
        }

        [Fact]
        public void DropDuplicatesNumbersRepeatedTablesAndPrefixesAcrossTheConnection()
        {
            // These rows add a third table named CUSTOMER in another case, a Geography_Country
            // column on Customer, a lookup that takes City into a new output column, and a fact
            // role with the Geography_Date suffix.
            StandInServer.Run("Sales_MD", @"
                INSERT INTO md.dimensions_load_phase_info VALUES ('etl', 'v_DimBuyer', 'CUSTOMER', 'Y', 'Y', 'BuyerCode', 'N', 2, 1, 3, 1);
                INSERT INTO md.dimensions_load_phase_info_columns VALUES
                 ('etl', 'v_DimCustomer', 'Geography_Country', 'nvarchar', 1, 'false'), ('etl', 'v_DimClient', 'Geography_City', 'nvarchar', 1, 'false');
                INSERT INTO md.dimensions_load_phase_info_columns_lookup (dimension_table_name, dimension_table_column_name, dimension_lookup_table_name,
                 dimension_lookup_table_column_name, column_output_name, OtherColumns, idproject) VALUES ('customer', 'GeographyCode', 'Geography', 'GeographyCode', 'id_sk_Geo', 'City', 1);
                INSERT INTO md.load_phase_info_columns (fact_table_name, fact_table_column_name, dimension_table_name, dimension_table_column_name,
                 column_output_name, dimension_role_suffix) VALUES ('Sales', 'GeoDateKey', 'Date', 'DateKey', 'id_sk_Geography', 'Geography_Date')");

            var sales = Fill(1);

            // The table number keeps rising across the connection: customer1 is followed by
            // CUSTOMER2, even though the names differ in case.
            Assert.Equal(new[] { "Customer", "Geography", "Date", "customer1", "CUSTOMER2", "Sales" }, sales.Dimensions.Select(d => d.destination_table_name + d.sufix));
            // The new fact role makes a third Geography table, so it is numbered 3.
            Assert.Equal(new[] { "Geography3", "OrderDate", "ShipDate" }, sales.CalculatedDimensions.Select(d => d.destination_table_name + d.sufix).OrderBy(n => n));
            Assert.Equal(new[] { "Geography_1City", "Geography_2Country" }, sales.Dimensions[0].dim_columns.Where(c => c.TabularType == "ForeignColumn").Select(c => c.TabularPrefix + c.source_column_name));
            // The prefix numbers also keep counting across tables: Customer uses 1 and 2, so the
            // repeated customer table gets Geography_3.
            Assert.Equal("Geography_3City", sales.Dimensions[3].dim_columns.Single(c => c.TabularType == "ForeignColumn").TabularPrefix + "City");
        }

        [Fact]
        public void ReplacePatternTakesTheLastMeasureOfThePatternOrNothing()
        {
            // The second row names a pattern that does not exist and has a NULL last value.
            StandInServer.Run("Sales_MD", @"INSERT INTO md.Measures VALUES
                (1, 'etl', 'v_FactSales', 'Amount', 'Net Amount', 'SUM(Sales[Net])', 'Sales', '0', 1),
                (1, 'etl', 'v_FactSales', 'Amount', 'Orphan', 'COUNT({{Pattern_9}}) + {{source_column_name}}', 'Sales', '0', NULL)");

            // ToDictionary throws if two measures share a name, so the measure names must stay
            // unique.
            var measures = Fill(1).Dimensions.Single(d => d.destination_table_name == "Sales").Measures.ToDictionary(m => m.name, m => m.calculation);

            // Two measures now feed the YTD pattern. The result refers to Net Amount, the last
            // one, instead of Total Amount.
            Assert.Equal("TOTALYTD([Net Amount], Date[DateKey]) /* v_FactSales */", measures["Amount YTD"]);
            // The unknown {{Pattern_9}} placeholder becomes empty text, and {{source_column_name}}
            // becomes the column name Amount.
            Assert.Equal("COUNT() + Amount", measures["Orphan"]);
        }
    }
}
