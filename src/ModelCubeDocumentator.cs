/*
 * Reads the metadata of a multidimensional server over OLE DB and holds it in lists for a
 * documentation view. The constructor first loads the catalog names, then runs one loader per kind
 * of object, and each loader opens a connection per catalog, queries a schema rowset, maps every
 * row into a model object and closes the connection. After loading, the constructor builds
 * per-catalog counters, a grand total, per-measure-group measure counts and one combined measure
 * list. All loaders share the single connection field and read the catalogs list, so getCatalogs
 * must run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;

namespace ViewModel
{
    public class ModelCubeDocumentator
    {
        // public methods

        public ModelCubeDocumentator(string ConString, string initialCatalog)
        {

            // Records the moment the snapshot was taken. All the lists below are filled once here
            // and are never refreshed later.
            date = DateTime.Now;
            cnString = ConString;
            // The order matters. getCatalogs fills the catalogs list that every later loader loops
            // over. getMeasureGroups and getMeasures must both finish before the counters below
            // read their lists.
            getCatalogs(initialCatalog);
            getMeasureGroups();
            getTables();
            getMeasures();
            getDimensions();
            getAttributes();
            getHierarchies();


            // Builds one counter per catalog from the loaded lists and adds each one into
            // totalCounter. For example, catalog A with 2 groups, 3 calculated and 5 direct
            // measures gives a counter of 2/3/5/8.
            counters = new List<ModelCubeCounter>();
            totalCounter = new ModelCubeCounter();
            foreach (var catalog in this.catalogs)
            {
                var counter = new ModelCubeCounter();
                counter.catalog = catalog;
                // Groups are matched on the catalog_name read from the row. Measures are matched
                // on the catalog name from the loop.
                counter.measuregroups = measuregroups.Count(measuregroup => measuregroup.catalog_name == catalog);
                counter.calculatedmeasures = calculatedmeasures.Count(measure => measure.catalog_name == catalog);
                counter.directmeasures = directmeasures.Count(measure => measure.catalog_name == catalog);
                counter.totalmeasures = counter.calculatedmeasures + counter.directmeasures;

                counters.Add(counter);

                // The grand total is summed here field by field. Its totalmeasures is set once
                // after the loop rather than summed.
                totalCounter.measuregroups += counter.measuregroups;
                totalCounter.calculatedmeasures += counter.calculatedmeasures;
                totalCounter.directmeasures += counter.directmeasures;
                

            }
            // Set after all catalogs have been added, so it equals the sum of the per-catalog
            // direct and calculated totals.
            totalCounter.totalmeasures = totalCounter.directmeasures + totalCounter.calculatedmeasures;

            // Counts measures per measure group within each catalog, so a group name used in two
            // catalogs yields two entries.
            measuresByGroup = new List<measuregroupsInfo>();
            foreach (var catalog in this.catalogs)
            {
                var theseMeasures = calculatedmeasures.Where(measure => measure.catalog_name == catalog).ToList();
                theseMeasures.AddRange(directmeasures.Where(measure => measure.catalog_name == catalog).ToList());
                // An empty group name is shown as "blank". Direct means an empty expression and
                // calculated means anything else, so total always equals the group size. For
                // example, three measures with one expression give direct 2, calculated 1, total
                // 3.
                measuresByGroup.AddRange(theseMeasures.GroupBy(i => i.measuregroup_name).Select(grp => new measuregroupsInfo
                {
                    group = grp.Key != "" ? grp.Key : "blank",
                    catalog = catalog,
                    direct = grp.Count(measure => measure.expression == ""),
                    calculated = grp.Count(measure => measure.expression != ""),
                    total = grp.Count(measure => measure.expression == "") + grp.Count(measure => measure.expression != ""),
                }).ToList());
            }

            // Direct measures come first, then calculated ones. Neither source list is changed.
            calculatedanddirectmeasures = new List<ModelCubeMeasure>(directmeasures);
            calculatedanddirectmeasures.AddRange(calculatedmeasures);
        }

        /// <summary>
        /// Appends the catalog name straight onto the stored connection string. The string passed
        /// to the constructor must therefore end where a catalog value belongs, or the result is
        /// not a valid connection string.
        /// </summary>
        public OleDbConnection getConnection(string catalog)
        {
            return new OleDbConnection(this.cnString + catalog);
        }

        /// <summary>
        /// Opens a connection on the given catalog only to list every catalog on the server, one
        /// name per row of DBSCHEMA_CATALOGS. The names are printed to the console. Calling this
        /// again replaces the list.
        /// </summary>
        public void getCatalogs(string catalog)
        {
            
            // The cn field is shared by all loaders. Each one assigns a new connection to it and
            // closes it at the end of its own pass.
            cn = getConnection(catalog);
            cn.Open();
            catalogs = new List<string>();
            OleDbCommand cmd = new OleDbCommand("Select * from $SYSTEM.DBSCHEMA_CATALOGS", cn);
            DataSet table = new DataSet();
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            da.Fill(table);
            Console.WriteLine("The catalogs in the server are: ");
            foreach (DataRow row in table.Tables[0].Rows)
            {
                // The cast assumes CATALOG_NAME holds a string.
                string data = (string)row["CATALOG_NAME"];
                this.catalogs.Add(data);
                Console.WriteLine("     * " + data);
            }
            this.cn.Close();
        }

        /// <summary>
        /// Loads measure groups for every catalog and derives the list of distinct cubes from them.
        /// Both lists are rebuilt from scratch on each call.
        /// </summary>
        public void getMeasureGroups()
        {
            this.measuregroups = new List<ModelCubeMeasureGroup>();
            this.cubes = new List<ModelCubeInfo>();
            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining measuregroups in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();
                OleDbCommand cmd = new OleDbCommand("Select * from $SYSTEM.MDSCHEMA_MEASUREGROUPS", cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    // Rows whose MEASUREGROUP_NAME is the literal text "null" are skipped, so they
                    // produce neither a group nor a cube entry.
                    if (((string)row["MEASUREGROUP_NAME"]) != "null")
                    {

                        var measuregroup = new ModelCubeMeasureGroup();
                        measuregroup.catalog_name = (
                            row["CATALOG_NAME"] == null ? string.Empty : row["CATALOG_NAME"].ToString());
                        measuregroup.cube_name = (
                            row["CUBE_NAME"] == null ? string.Empty : row["CUBE_NAME"].ToString()
                            );
                        measuregroup.description = (
                            row["DESCRIPTION"] == null ? string.Empty : row["DESCRIPTION"].ToString()
                            );
                        // The cast requires the column to hold a boolean value.
                        measuregroup.is_write_enable = (bool)row["is_write_enabled"];
                        measuregroup.measuregroup_caption = (
                            row["MEASUREGROUP_CAPTION"] == null ? string.Empty : row["MEASUREGROUP_CAPTION"].ToString()
                            );
                        measuregroup.measuregroup_name = (
                            row["MEASUREGROUP_NAME"] == null ? string.Empty : row["MEASUREGROUP_NAME"].ToString()
                            );
                        measuregroup.schema_name = (
                            row["SCHEMA_NAME"] == null ? string.Empty : row["SCHEMA_NAME"].ToString()
                            );
                        // Composite key in the form "catalog,cube,group". A comma inside any of
                        // the names makes the parts ambiguous.
                        measuregroup.catalog_cube_masuregroup = (measuregroup.catalog_name + "," + measuregroup.cube_name + "," + measuregroup.measuregroup_name);
                        measuregroups.Add(measuregroup);

                        // A cube is added only the first time its catalog and cube name pair is
                        // seen, so cubes ends up with no duplicates per catalog.
                        if (!this.cubes.Any(x => x.cube_name == measuregroup.cube_name && x.catalog == measuregroup.catalog_name))
                        {
                            var cubeinfo = new ModelCubeInfo();
                            cubeinfo.catalog = measuregroup.catalog_name;
                            cubeinfo.cube_name = measuregroup.cube_name;
                            cubes.Add(cubeinfo);
                        }
                    }
                }
                this.cn.Close();
            }
        }

        /// <summary>
        /// Loads the table rowset of every catalog into one flat list. Each entry is tagged with
        /// the catalog from the loop, not from the row.
        /// </summary>
        public void getTables()
        {
            this.tables = new List<ModelCubeTable>();

            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining tables in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();
                OleDbCommand cmd = new OleDbCommand("Select * from $SYSTEM.DBSCHEMA_TABLES", cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    // Skips the server's own "$SYSTEM" schema so that only model tables are kept.
                    if (((string)row["TABLE_SCHEMA"]) != "$SYSTEM")
                    {
                        var tabletemp = new ModelCubeTable();
                        tabletemp.catalog_name = catalog;
                        // Both date columns are cast directly and so must hold DateTime values.
                        tabletemp.date_created = (DateTime)row["DATE_CREATED"];
                        tabletemp.date_modified = (DateTime)row["DATE_MODIFIED"];
                        tabletemp.description = (
                            row["DESCRIPTION"] == null ? string.Empty : row["DESCRIPTION"].ToString()
                            );
                        tabletemp.table_guid = (
                            row["TABLE_GUID"] == null ? string.Empty : row["TABLE_GUID"].ToString()
                            );
                        tabletemp.table_name = (
                            row["TABLE_NAME"] == null ? string.Empty : row["TABLE_NAME"].ToString()
                            );
                        tabletemp.table_olap_type = (
                            row["TABLE_OLAP_TYPE"] == null ? string.Empty : row["TABLE_OLAP_TYPE"].ToString()
                            );
                        tabletemp.table_propid = (
                            row["TABLE_PROPID"] == null ? string.Empty : row["TABLE_PROPID"].ToString()
                            );
                        tabletemp.table_schema = (
                            row["TABLE_SCHEMA"] == null ? string.Empty : row["TABLE_SCHEMA"].ToString()
                            );
                        tabletemp.table_type = (
                            row["TABLE_TYPE"] == null ? string.Empty : row["TABLE_TYPE"].ToString()
                            );
                        tables.Add(tabletemp);
                    }
                }
                this.cn.Close();
            }
        }

        // private methods
        private void getMeasures()
        {
            this.calculatedmeasures = new List<ModelCubeMeasure>();
            this.directmeasures = new List<ModelCubeMeasure>();
            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining measures in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();
                OleDbCommand cmd = new OleDbCommand("Select * from $SYSTEM.MDSCHEMA_MEASURES", cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    var measuretemp = new ModelCubeMeasure();
                    measuretemp.catalog_name = catalog;
                    measuretemp.cube_name = (
                        row["CUBE_NAME"] == null ? string.Empty : row["CUBE_NAME"].ToString()
                        );
                    measuretemp.data_type = (
                        row["DATA_TYPE"] == null ? string.Empty : row["DATA_TYPE"].ToString()
                        );
                    measuretemp.default_format_string = (
                        row["DEFAULT_FORMAT_STRING"] == null ? string.Empty : row["DEFAULT_FORMAT_STRING"].ToString()
                        );
                    // Single quotes are removed from descriptions; for example "it's" becomes
                    // "its".
                    measuretemp.description = (
                        row["DESCRIPTION"] == null ? string.Empty : row["DESCRIPTION"].ToString().Replace("'", "")
                        );
                        
                    measuretemp.expression = (
                        row["EXPRESSION"] == null ? string.Empty : row["EXPRESSION"].ToString()
                        );
                    // Each line break (CRLF, lone CR or lone LF) becomes "<br />", so "A\r\nB"
                    // turns into "A<br />B". This runs before the empty-expression test, so a
                    // non-empty expression stays non-empty.
                    measuretemp.expression = Regex.Replace(measuretemp.expression, @"\r\n?|\n", "<br />");
                    measuretemp.levels_list = (
                        row["LEVELS_LIST"] == null ? string.Empty : row["LEVELS_LIST"].ToString()
                        );
                    measuretemp.measure_aggregator = (
                        row["MEASURE_AGGREGATOR"] == null ? string.Empty : row["MEASURE_AGGREGATOR"].ToString()
                        );
                    measuretemp.measure_caption = (
                        row["MEASURE_CAPTION"] == null ? string.Empty : row["MEASURE_CAPTION"].ToString()
                        );
                    measuretemp.measure_name = (
                        row["MEASURE_NAME"] == null ? string.Empty : row["MEASURE_NAME"].ToString()
                        );
                    measuretemp.measure_display_folder = (
                        row["MEASURE_DISPLAY_FOLDER"] == null ? string.Empty : row["MEASURE_DISPLAY_FOLDER"].ToString()
                        );

                    measuretemp.measure_guid = (
                        row["MEASURE_GUID"] == null ? string.Empty : row["MEASURE_GUID"].ToString()
                        );
                    measuretemp.measure_is_visible = (
                        row["MEASURE_IS_VISIBLE"] == null ? string.Empty : row["MEASURE_IS_VISIBLE"].ToString()
                        );
                    measuretemp.measure_name_sql_column_name = (
                        row["MEASURE_NAME_SQL_COLUMN_NAME"] == null ? string.Empty : row["MEASURE_NAME_SQL_COLUMN_NAME"].ToString()
                        );
                    measuretemp.measure_unique_name = (
                        row["MEASURE_UNIQUE_NAME"] == null ? string.Empty : row["MEASURE_UNIQUE_NAME"].ToString()
                        );
                    measuretemp.measure_units = (
                        row["MEASURE_UNITS"] == null ? string.Empty : row["MEASURE_UNITS"].ToString()
                        );
                    measuretemp.measure_unqualified_caption = (
                        row["MEASURE_UNQUALIFIED_CAPTION"] == null ? string.Empty : row["MEASURE_UNQUALIFIED_CAPTION"].ToString()
                        );
                    measuretemp.measuregroup_name = (
                        row["MEASUREGROUP_NAME"] == null ? string.Empty : row["MEASUREGROUP_NAME"].ToString()
                        );
                    measuretemp.numeric_precision = (
                        row["NUMERIC_PRECISION"] == null ? string.Empty : row["NUMERIC_PRECISION"].ToString()
                        );
                    measuretemp.numeric_scale = (
                        row["NUMERIC_SCALE"] == null ? string.Empty : row["NUMERIC_SCALE"].ToString()
                        );
                    measuretemp.schema_name = (
                        row["SCHEMA_NAME"] == null ? string.Empty : row["SCHEMA_NAME"].ToString()
                        );
                    // Uses the same comma-joined catalog, cube and group layout as the
                    // measure-group key.
                    measuretemp.catalog_cube_measures = (catalog + "," + measuretemp.cube_name + "," + measuretemp.measuregroup_name);
                    // An empty expression marks a direct measure. Anything else, including text
                    // that is only a converted line break, counts as calculated.
                    if (measuretemp.expression == "")
                    {
                        directmeasures.Add(measuretemp);
                    }
                    else
                    {
                        calculatedmeasures.Add(measuretemp);
                    }
                }
                this.cn.Close();
            }
        }

        /// <summary>
        /// Loads the measure-group-to-dimension associations of every catalog. Each row becomes one
        /// entry, so a dimension used by several groups appears once per group.
        /// </summary>
        private void getDimensions()
        {
            this.dimensions = new List<ModelCubeDimension>();

            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining dimensions in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();
                // This query reads the measure-group dimensions rowset, not a plain dimensions
                // list. One dimension can therefore appear several times.
                OleDbCommand cmd = new OleDbCommand("Select * from $SYSTEM.MDSCHEMA_MEASUREGROUP_DIMENSIONS", cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    var dimension = new ModelCubeDimension();
                    dimension.catalog_name = catalog;
                    dimension.cube_name = (
                        row["CUBE_NAME"] == null ? string.Empty : row["CUBE_NAME"].ToString()
                        );
                    dimension.dimension_cardinality = (
                        row["DIMENSION_CARDINALITY"] == null ? string.Empty : row["DIMENSION_CARDINALITY"].ToString()
                        );
                    dimension.dimension_granularity = (
                        row["DIMENSION_GRANULARITY"] == null ? string.Empty : row["DIMENSION_GRANULARITY"].ToString()
                        );
                    dimension.dimension_is_fact_dimension = (
                        row["DIMENSION_IS_FACT_DIMENSION"] == null ? string.Empty : row["DIMENSION_IS_FACT_DIMENSION"].ToString()
                        );
                    dimension.dimension_is_visible = (
                        row["DIMENSION_IS_VISIBLE"] == null ? string.Empty : row["DIMENSION_IS_VISIBLE"].ToString()
                        );
                    dimension.dimension_unique_name = (
                        row["DIMENSION_UNIQUE_NAME"] == null ? string.Empty : row["DIMENSION_UNIQUE_NAME"].ToString()
                        );
                    dimension.measuregroup_cardinality = (
                        row["MEASUREGROUP_CARDINALITY"] == null ? string.Empty : row["MEASUREGROUP_CARDINALITY"].ToString()
                        );
                    dimension.measuregroup_name = (
                        row["MEASUREGROUP_NAME"] == null ? string.Empty : row["MEASUREGROUP_NAME"].ToString()
                        );
                    dimension.schema_name = (
                        row["SCHEMA_NAME"] == null ? string.Empty : row["SCHEMA_NAME"].ToString()
                        );
 
                    dimensions.Add(dimension);

                }
                this.cn.Close();
            }
 
        }

        /// <summary>
        /// Loads the attributes of every catalog through a query that renames columns. The aliases
        /// in the query must match the names read from each row below, or the lookups fail.
        /// </summary>
        private void getAttributes()
        {
            this.attributes = new List<ModelCubeAttribute>();

            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining attributes in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();

                // Filters to level_origin 2 and drops the '(All)' level. Rows come back ordered by
                // dimension unique name, and that order is kept in the list.
                OleDbCommand cmd = new OleDbCommand(@"SELECT 
	                            [CATALOG_NAME] as [DATABASE],
                                  CUBE_NAME AS [CUBE],
	                              [DIMENSION_UNIQUE_NAME] AS [DIMENSION],
                                  LEVEL_CAPTION AS [DIMENSION ATTRIBUTE],
                                  [LEVEL_KEY_SQL_COLUMN_NAME] AS [ATTRIBUTE_KEY_SQL_COLUMN_NAME],
	                              [DESCRIPTION],
	                              [LEVEL_IS_VISIBLE] AS [VISIBLE],
	                              [HIERARCHY_UNIQUE_NAME] AS [HIERARCHY]

                            FROM $system.MDSchema_levels
                            WHERE  level_origin=2
                            AND LEVEL_NAME <> '(All)'
                            order by [DIMENSION_UNIQUE_NAME]"
                , cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    var attributetemp = new ModelCubeAttribute();

                    // Unlike the other loaders, catalog_name comes from the row's DATABASE column
                    // and not from the loop variable. Values are converted with ToString and are
                    // not otherwise checked.
                    attributetemp.catalog_name = row["DATABASE"].ToString();
                    attributetemp.cube_name = row["CUBE"].ToString();
                    attributetemp.dimension_name = row["DIMENSION"].ToString();
                    attributetemp.name = row["DIMENSION ATTRIBUTE"].ToString();
                    attributetemp.visible = row["VISIBLE"].ToString();
                    attributetemp.description = row["DESCRIPTION"].ToString();
                    attributetemp.hierarchy = row["HIERARCHY"].ToString();
                    attributetemp.key = row["ATTRIBUTE_KEY_SQL_COLUMN_NAME"].ToString();

                    attributes.Add(attributetemp);

                }
                this.cn.Close();
            }

        }


        //Returns the list of hierarchies and the attributes of each hierarchy
        private void getHierarchies()
        {
            // Groups level rows into hierarchies keyed by catalog, cube and hierarchy name. It
            // then keeps only hierarchies with more than one level and builds a readable path for
            // each.
            this.hierarchies = new List<Hierarchy>();

            foreach (string catalog in this.catalogs)
            {
                Console.WriteLine("Obtaining hierarchies in catalog: " + catalog);
                this.cn = getConnection(catalog);
                this.cn.Open();

                // Levels numbered 0 are excluded. The aliases HIERARCHY, CUBE, LEVEL_NAME and
                // LEVEL_NUMBER are the names read from the row below.
                OleDbCommand cmd = new OleDbCommand(@"SELECT [CATALOG_NAME] as [DATABASE],
                                CUBE_NAME AS [CUBE],[DIMENSION_UNIQUE_NAME] AS [DIMENSION],
                                [HIERARCHY_UNIQUE_NAME] AS [HIERARCHY],
                                LEVEL_CAPTION AS [LEVEL],
                                [LEVEL_NAME],
                                [LEVEL_NUMBER] AS [LEVEL_NUMBER],
                                [LEVEL_NAME_SQL_COLUMN_NAME] AS [NAME_COLUMN],
                                [LEVEL_UNIQUE_NAME_SQL_COLUMN_NAME] AS [UNIQUE_NAME_COLUMN],
                                [LEVEL_KEY_SQL_COLUMN_NAME] AS [KEY_COLUMN]
                             FROM $system.MDSchema_levels
                             WHERE [LEVEL_NUMBER] <> 0
                             order by [HIERARCHY_UNIQUE_NAME]"
                    , cn);
                DataSet table = new DataSet();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(table);
                foreach (DataRow row in table.Tables[0].Rows)
                {
                    var recHierarchy = row["HIERARCHY"] == null ? string.Empty : row["HIERARCHY"].ToString();
                    var recCube = row["CUBE"] == null ? string.Empty : row["CUBE"].ToString();
                    var recName = row["LEVEL_NAME"] == null ? string.Empty : row["LEVEL_NAME"].ToString();
                    var recLevel = 0;
                    // If the level number does not parse, recLevel stays 0 and that level sorts
                    // first in the path.
                    int.TryParse(row["LEVEL_NUMBER"].ToString(), out recLevel);
                    // This is a linear search over all hierarchies collected so far. The catalog
                    // comes from the loop variable, so equal names in different catalogs stay
                    // separate.
                    var matches = this.hierarchies.Where(x => x.catalog == catalog && x.cube == recCube && x.name == recHierarchy).ToList();
                    Hierarchy recItem = matches.Count == 0 ? null : matches[0];
                    if (recItem == null)
                    {
                        var newHierarchy = new Hierarchy();
                        newHierarchy.catalog = catalog;
                        newHierarchy.cube = recCube;
                        newHierarchy.name = recHierarchy;
                        newHierarchy.attributes = new List<HierarchyAttribute>();
                        newHierarchy.attributes.Add(new HierarchyAttribute(recName, recLevel));
                        hierarchies.Add(newHierarchy);


                    }
                    else
                    {
                        recItem.attributes.Add(new HierarchyAttribute(recName, recLevel));
                    }
                }
                this.cn.Close();
            }
            // Drops hierarchies with only one level. Because of this, every hierarchy left has at
            // least two attributes and ordered[0] below always exists.
            this.hierarchies = hierarchies.Where(x => x.attributes.Count > 1).ToList();
            foreach(var recHierarchy in hierarchies)
            {
                // Sorts by level number, and ties keep their arrival order. For example, levels
                // (2, "Month") and (1, "Year") produce "Year > Month".
                var ordered = recHierarchy.attributes.OrderBy(x => x.level).ToList();
                var recString = ordered[0].name;
                foreach (var item in ordered.Skip(1))
                {
                    recString = recString + " > " + item.name;
                }
                recHierarchy.attributes_string = recString;
            }
        }

        //Public properties

        public List<string> catalogs { get; set; } // this collection contains the names of the catalogs in the multidimensional server

        // This represents a measuregroup which is the table of measures associated to it's dimensions.
        public List<ModelCubeMeasureGroup> measuregroups { get; set; }

        // This collection represents the tables of the server, which contains tables from all the databases.
        public List<ModelCubeTable> tables { get; set; }

        // This collection represents the calculated measures of the multidimensional server.
        public List<ModelCubeMeasure> calculatedmeasures { get; set; }

        /// <summary>
        /// Measures whose expression is empty after loading, that is, measures read straight from a
        /// measure group.
        /// </summary>
        public List<ModelCubeMeasure> directmeasures { get; set; }

        /// <summary>
        /// Filled only by the constructor, which puts the direct measures first and the calculated
        /// ones after them.
        /// </summary>
        public List<ModelCubeMeasure> calculatedanddirectmeasures { get; set; }

        //This collection contains the count of measures in each catalog in the server
        public List<ModelCubeCounter> counters { get; set; }

        /// <summary>
        /// Sum of every per-catalog counter. Its catalog field is never set.
        /// </summary>
        public ModelCubeCounter totalCounter { get; set; }

        // This collection contains a list of the measure-dimension associations at a measure-group level
        public List<ModelCubeDimension> dimensions { get; set; }

        // This collection is a list of dimension attributes and it's hierarchies for each cube in the model.
        public List<ModelCubeAttribute> attributes { get; set; }
        /// <summary>
        /// One entry per catalog and measure-group name pair, with direct, calculated and total
        /// counts. Empty group names appear as "blank".
        /// </summary>
        public List<measuregroupsInfo> measuresByGroup { get; set; }

        /// <summary>
        /// Only hierarchies with at least two levels are kept. Each one carries its levels and a
        /// path string joined with " &gt; ".
        /// </summary>
        public List<Hierarchy> hierarchies { get; set; }
        /// <summary>
        /// Distinct catalog and cube pairs, taken from the measure-group rows that were kept.
        /// </summary>
        public List<ModelCubeInfo> cubes { get; set; }

        /// <summary>
        /// Set once in the constructor to the local time at which loading began.
        /// </summary>
        public DateTime date { get; set; }

        // private variables
        private string cnString;
        /// <summary>
        /// Shared by every loader. It holds whichever connection was opened most recently and is
        /// closed after each catalog pass.
        /// </summary>
        private OleDbConnection cn;

        /// <summary>
        /// Per-group measure counts built in the constructor. Within one catalog, total always
        /// equals direct plus calculated.
        /// </summary>
        public class measuregroupsInfo
        {
            public measuregroupsInfo() { this.calculated = 0; this.direct = 0; }
            public string @group { get; set; }
            public int direct { get; set; }
            public int calculated { get; set; }
            public int total { get; set; }
            public string catalog { get; set; }
        }


        /// <summary>
        /// A catalog and cube pair. getMeasureGroups adds each pair only once.
        /// </summary>
        public class ModelCubeInfo
        {
            public string catalog { get; set; }
            public string cube_name { get; set; }
        }

        /// <summary>
        /// The constructor starts with empty strings and a null attributes list. getHierarchies
        /// assigns the list before adding any level to it.
        /// </summary>
        public class Hierarchy
        {
            public Hierarchy()
            {
                this.catalog = "";
                this.cube = "";
                this.name = "";
                this.attributes = null;
                this.attributes_string = "";
            }
            public string catalog { get; set; }
            public string cube { get; set; }
            public string name { get; set; }
            public string attributes_string { get; set; }
            public List<HierarchyAttribute> attributes { get; set; }
        }
        /// <summary>
        /// One level of a hierarchy, holding its name and its level number. The number sets its
        /// position in attributes_string.
        /// </summary>
        public class HierarchyAttribute
        {
            public HierarchyAttribute(string rec_name, int rec_level)
            {
                this.name = rec_name;
                this.level = rec_level;
            }
            public int level { get; set; }
            public string name { get; set; }
        }

    }

    /// <summary>
    /// Every field except catalog_name is copied as text from one row of the measure-group
    /// dimensions rowset.
    /// </summary>
    public class ModelCubeDimension
    {
        // This class stores the measure/measureroup - dimension associations. 
        public string catalog_name { get; set; }
        public string cube_name { get; set; }
        public string dimension_cardinality { get; set; }
        public string dimension_granularity { get; set; }
        public string dimension_is_fact_dimension { get; set; }
        public string dimension_is_visible { get; set; }
        public string dimension_unique_name { get; set; }
        public string measuregroup_cardinality { get; set; }
        public string measuregroup_name { get; set; }
        public string schema_name { get; set; }
    }

    /// <summary>
    /// Filled by the ModelCubeDocumentator constructor. totalmeasures is set to the sum of
    /// calculated and direct measures.
    /// </summary>
    public class ModelCubeCounter
    {
        // This class stores the number of measures in one catalog.
        public string catalog { get; set; }
        public int calculatedmeasures { get; set; }
        public int measuregroups { get; set; }
        public int directmeasures { get; set; }
        public int totalmeasures { get; set; }

    }

    /// <summary>
    /// getMeasures fills every field as a string, including the numeric and flag columns, and
    /// applies the quote and line-break rewrites to description and expression.
    /// </summary>
    public class ModelCubeMeasure
    {
        // This class represents a measure in a multidimensional model.
        public string catalog_name { get; set; }
        public string cube_name { get; set; }
        public string data_type { get; set; }
        public string default_format_string { get; set; }
        public string description { get; set; }
        public string expression { get; set; } // A measure with an expression is a calculated measure, one without is a direct measure
        public string levels_list { get; set; }
        public string measure_aggregator { get; set; }
        public string measure_caption { get; set; }
        public string measure_name { get; set; }
        public string measure_display_folder { get; set; }
        public string measure_guid { get; set; }
        public string measure_is_visible { get; set; }
        public string measure_name_sql_column_name { get; set; }
        public string measure_unique_name { get; set; }
        public string measure_units { get; set; }
        public string measure_unqualified_caption { get; set; }
        public string measuregroup_name { get; set; }
        public string numeric_precision { get; set; }
        public string numeric_scale { get; set; }
        public string schema_name { get; set; }
        public string catalog_cube_measures { get; set; }
    }

    /// <summary>
    /// Only the two date fields are typed. The other columns are stored as text, and catalog_name
    /// comes from the loop in getTables.
    /// </summary>
    public class ModelCubeTable
    {
        // This class represents a table from a database.
        public string catalog_name { get; set; }
        public DateTime date_created { get; set; }
        public DateTime date_modified { get; set; }
        public string description { get; set; }
        public string table_guid { get; set; }
        public string table_name { get; set; }
        public string table_olap_type { get; set; }
        public string table_propid { get; set; }
        public string table_schema { get; set; }
        public string table_type { get; set; }
    }
}
