using System.Linq;
using Xunit;

namespace ViewModel.Tests
{
    public class ModelCubeDocumentatorTests
    {
        readonly ModelCubeDocumentator server;

        public ModelCubeDocumentatorTests()
        {
            StandInServer.Reset();
            foreach (string catalog in new[] { "adventure", "finance" })
            {
                StandInServer.Run(catalog, "stubs/msolap-system.sql");
                StandInServer.Run(catalog, "data/cube_" + catalog + ".sql");
            }
            // The connection string stops at "Initial Catalog=", and the catalog name is passed as
            // a separate argument.
            server = new ModelCubeDocumentator("Provider=MSOLAP;Data Source=standin;Initial Catalog=", "adventure");
        }

        [Fact]
        public void DocumentsTheCatalogsOfAServer()
        {
            // The catalogs are created in lower case but come back capitalized.
            Assert.Equal(new[] { "Adventure", "Finance" }, server.catalogs);
            Assert.Equal(new[] { "Adventure,Sales,Internet Sales", "Adventure,Sales,Reseller Sales", "Adventure,Budget,Budget", "Finance,Sales,Ledger" },
                server.measuregroups.Select(g => g.catalog_cube_masuregroup));
            Assert.True(server.measuregroups[1].is_write_enable);
            Assert.Equal(new[] { "Adventure Sales", "Adventure Budget", "Finance Sales" }, server.cubes.Select(c => c.catalog + " " + c.cube_name));
            var table = Assert.Single(server.tables);
            Assert.Equal("Internet Sales", table.table_name);
            Assert.Equal(new System.DateTime(2026, 6, 1, 9, 30, 0), table.date_modified);

            Assert.Equal(new[] { "Sales Amount", "Order Count", "Reseller Amount", "Balance" }, server.directmeasures.Select(m => m.measure_name));
            Assert.Equal(new[] { "Margin", "Ratio" }, server.calculatedmeasures.Select(m => m.measure_name));
            // Line breaks in the MDX expression come back as "<br />".
            Assert.Equal("[Sales Amount]<br />- [Cost]<br />+ 0", server.calculatedmeasures[0].expression);
            Assert.Equal("The customers amount", server.directmeasures[0].description);
            // The 6 combined measures are the 4 direct ones plus the 2 calculated ones.
            Assert.Equal(6, server.calculatedanddirectmeasures.Count);
            Assert.Equal(2, server.dimensions.Count);
            Assert.Equal(new[] { "[Customer] Customer CustomerKey False", "[Date] Year YearKey True" },
                server.attributes.Select(a => a.dimension_name + " " + a.name + " " + a.key + " " + a.visible));

            var hierarchy = Assert.Single(server.hierarchies);
            Assert.Equal("[Date].[Calendar]", hierarchy.name);
            // Hierarchy levels are joined with " > ".
            Assert.Equal("Year > Quarter > Month", hierarchy.attributes_string);
        }

        [Fact]
        public void CountsMeasuresPerCatalogAndGroup()
        {
            // Each counter is catalog, measure groups, calculated, direct, total. For Adventure
            // that is 3 groups, 2 calculated and 3 direct measures, with a total of 5.
            Assert.Equal(new[] { "Adventure 3 2 3 5", "Finance 1 0 1 1" },
                server.counters.Select(c => c.catalog + " " + c.measuregroups + " " + c.calculatedmeasures + " " + c.directmeasures + " " + c.totalmeasures));
            var total = server.totalCounter;
            // The totals add up both catalogs, for example 3 + 1 = 4 groups and 5 + 1 = 6
            // measures.
            Assert.Equal(new[] { 4, 2, 4, 6 }, new[] { total.measuregroups, total.calculatedmeasures, total.directmeasures, total.totalmeasures });
            // A calculated measure with no group is counted under "blank". Counting by group,
            // Internet Sales has 2 direct measures and 1 calculated one, for a total of 3.
            Assert.Equal(new[] { "Adventure Internet Sales 2 1 3", "Adventure blank 0 1 1", "Adventure Reseller Sales 1 0 1", "Finance Ledger 1 0 1" },
                server.measuresByGroup.Select(g => g.catalog + " " + g.group + " " + g.direct + " " + g.calculated + " " + g.total));
        }
    }
}
