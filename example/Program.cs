/*
 * A command-line host that picks one of four actions from its first argument and its argument
 * count. It either rebuilds the sample databases from SQL script files, or builds a
 * MetadataManagement, ModelDatabase or ModelCubeDocumentator and prints what that object loaded to
 * the console. Sample reads the MD connection string from App.config, wipes the folder its Data
 * Source names, and hands each database to Run, which executes script files batch by batch. The
 * three Print overloads only read properties of the object they are given. They send every
 * collection through List, which prints a count header and then one indented line per item.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ViewModel;

namespace Example
{
    /// <summary>
    /// The example host: "sample" makes the sample's stand-in databases, "metadata &lt;idProject&gt;"
    /// prints what MetadataManagement loads from MD and LOG, "database ..." what ModelDatabase
    /// loads from a database, "cube ..." what ModelCubeDocumentator loads from Analysis Services.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Returns 0 after a command has run and 2 after printing usage; a command that throws ends
        /// the process with an unhandled exception instead. For example "metadata 7" builds
        /// MetadataManagement for project 7, while "metadata" alone or "metadata 7 x" fails the
        /// when guard and falls through to the usage text.
        /// </summary>
        static int Main(string[] args)
        {
            // FirstOrDefault gives null for an empty argument list, which matches no case label
            // and so reaches default.
            switch (args.FirstOrDefault())
            {
                case "sample":
                    Sample();
                    return 0;
                case "metadata" when args.Length == 2:
                    // int.Parse throws FormatException on a non-numeric id such as "abc", so that
                    // input never reaches the usage message.
                    Print(new MetadataManagement(int.Parse(args[1])));
                    return 0;
                case "database" when args.Length == 6:
                    // The five values go to ModelDatabase in the order the usage text lists them;
                    // a connection string containing spaces or ';' has to be quoted as one shell
                    // argument.
                    Print(new ModelDatabase(args[1], args[2], args[3], args[4], args[5]));
                    return 0;
                case "cube" when args.Length == 3:
                    Print(new ModelCubeDocumentator(args[1], args[2]));
                    return 0;
                default:
                    Console.Error.WriteLine("usage: Example sample | metadata <idProject>"
                        + " | database <connection string> <source> <schemas> <connectionType> <connectionId>"
                        + " | cube <connection string ending in Initial Catalog=> <initial catalog>");
                    return 2;
            }
        }

        /// <summary>
        /// Makes the databases of the sample in the server folder that App.config's MD points at,
        /// anew each time.
        /// </summary>
        static void Sample()
        {
            // DbConnectionStringBuilder only parses the string and opens nothing; indexing it with
            // a key that is missing throws, so MD must name a Data Source. That value is used as a
            // folder path, with every sample database as a subfolder.
            var md = new DbConnectionStringBuilder { ConnectionString = ConfigurationManager.ConnectionStrings["MD"].ConnectionString };
            string server = md["Data Source"].ToString();
            if (Directory.Exists(server))
            {
                // The recursive delete removes every database folder under the server, not only
                // the ones made below. Each run therefore starts from nothing and never meets a
                // schema file left by an earlier run, which CREATE SCHEMA would reject.
                Directory.Delete(server, true);
            }
            // Within each call the structure script runs before the sample script that fills it;
            // Sales_STG runs a single script.
            Run(server, "Sales_MD", "database/MD.sql", "sample/Sales_MD.sql");
            Run(server, "Sales_LOG", "database/LOG.sql", "sample/Sales_LOG.sql");
            Run(server, "Sales_STG", "sample/Sales_STG.sql");
            Run(server, "ORCL", "stubs/oracle-sys.sql", "sample/ORCL.sql");
            Run(server, "Retail", "stubs/msolap-system.sql", "sample/cube_Retail.sql");
            Run(server, "Planning", "stubs/msolap-system.sql", "sample/cube_Planning.sql");
            Console.WriteLine("Sample databases made in " + Path.GetFullPath(server));
        }

        /// <summary>
        /// Creates the database folder before opening, because opening a connection to a database
        /// whose folder is missing throws. Each script path is resolved against
        /// AppContext.BaseDirectory rather than the working directory, so the script files must sit
        /// beside the built program.
        /// </summary>
        static void Run(string server, string database, params string[] scripts)
        {
            Directory.CreateDirectory(Path.Combine(server, database));
            var cn = new SqlConnection("Data Source=" + server + ";Initial Catalog=" + database);
            cn.Open();
            foreach (string script in scripts)
            {
                string sql = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, script));
                // With Multiline the pattern matches a line holding only GO, in any case and with
                // surrounding blanks, and that line is dropped. So "go" on its own line splits the
                // script, but "GOTO x" or "select 1 GO" does not.
                foreach (string batch in Regex.Split(sql, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    // Each batch runs through a reader that is closed at once, so any rows are
                    // discarded; an empty batch, such as the text after a final GO, is passed too.
                    new SqlCommand(batch, cn).ExecuteReader().Close();
                }
            }
            cn.Close();
        }

        static void List<T>(string title, IEnumerable<T> items, Func<T, string> line)
        {
            // Null items print as a count of 0. Materializing once lets the count and the lines
            // come from a single enumeration of a possibly lazy sequence.
            var list = (items ?? Enumerable.Empty<T>()).ToList();
            Console.WriteLine(title + ": " + list.Count);
            foreach (T item in list)
            {
                // Items are indented by two spaces; formatters that add "\n    " put their
                // sub-lines four spaces in, under the item.
                Console.WriteLine("  " + line(item));
            }
        }

        static void Print(MetadataManagement m)
        {
            Console.WriteLine();
            Console.WriteLine("Name: " + m.Name);
            Console.WriteLine("message: " + m.message);
            Console.WriteLine("error_test: " + m.error_test);
            List("Connections", m.Connections, c => c.Name + " " + c.Description + " [" + c.db_schemas + "]");
            // Each source object prints on one line: its schema-qualified name, load pattern,
            // testing key, column names and test type ids, with the count appended only when
            // navision_count is not null.
            List("Source objects", m.extract_phase_info_objects, o => o.source_object_schema + "." + o.source_object_name
                + " (" + o.load_pattern + ") pk for testing: " + o.primary_key_columns_for_testing
                + " columns: " + string.Join(", ", o.Source_schemas.Select(c => c.Column_Name))
                + " tests: " + string.Join(", ", o.tests_extract_phase_info.Select(t => t.Test_Type_ID))
                + (o.navision_count == null ? "" : " count:" + o.navision_count));
            List("Dimensions", m.dim_objects, d => d.destination_table_name + " columns: "
                + string.Join(", ", d.dim_columns.Select(c => c.source_column_name + " (" + c.type_description + ")")));
            List("Facts", m.fact_objects, f => f.destination_table_name + " from " + f.source_table_name);
            List("Logs", m.etl_objects, l => l.id + " " + l.schema_name + "." + l.table_name + " " + l.status + " " + l.start_date
                + " inserted " + l.inserted_rows + " updated " + l.updated_rows + " deleted " + l.deleted_rows);
            // A test result's messages follow its status, each after " | "; a null message list
            // adds nothing.
            List("Test results", m.tests_objects, t => t.id + " " + t.test_name + " " + t.current_error_status_desc
                + string.Concat((t.etl_test_result_messages ?? new List<etl_test_result_message>()).Select(x => " | " + x.message_information)));
            List("Last execution tests", m.last_execution_tests, t => t.id + " " + t.test_name + " " + t.current_error_status_desc);
            List("Projects", m.Projects, p => p.idProject + " " + p.Name + ", warehouse connections: " + p.Connections.Count);
            // Walks projects, then the warehouse connections of each, and prints the tabular
            // model: regular Dimensions first, then CalculatedDimensions, each with its columns,
            // measures and hierarchies, and then the connection's relations.
            foreach (CubeProject project in m.Projects)
            {
                foreach (CubeConnections cc in project.Connections)
                {
                    Console.WriteLine("Tabular model of " + project.Name + " on DWH " + cc.DWHId + " (" + cc.ConnectionString + ")");
                    foreach (dimensions_load_phase_info table in cc.Dimensions.Concat(cc.CalculatedDimensions))
                    {
                        // sufix is appended straight to the table name with no separator, and a
                        // non-null originaltable adds "(role of X)" after it.
                        Console.WriteLine("  " + table.destination_table_schema + " " + table.destination_table_name + table.sufix
                            + (table.originaltable == null ? "" : " (role of " + table.originaltable + ")"));
                        foreach (dimensions_load_phase_info_columns c in table.dim_columns)
                        {
                            // "hidden" shows only when SSAS_IsHidden is exactly the string "true";
                            // "True" or "1" print nothing.
                            Console.WriteLine("    " + c.TabularType + " " + c.TabularPrefix + c.source_column_name + " " + c.data_type + (c.SSAS_IsHidden == "true" ? " hidden" : ""));
                        }
                        // A null Measures list is treated as empty.
                        foreach (measures_loap_phase_info measure in table.Measures ?? new List<measures_loap_phase_info>())
                        {
                            Console.WriteLine("    measure " + measure.name + " = " + measure.calculation);
                        }
                        foreach (dimensions_load_phase_info_hierarchies h in table.hierarchies)
                        {
                            Console.WriteLine("    hierarchy " + h.name + ": " + string.Join(" > ", h.levels.Select(l => l.ordinal + " " + l.name)));
                        }
                    }
                    // The title's leading spaces nest the relation count under the connection
                    // heading, and List adds two more spaces for each relation.
                    List("  relations", cc.relations, r => r.fromTable + "." + r.fromColumn + " -> " + r.toTable + "." + r.toColumn
                        + " active " + r.isActive + " rely " + r.RelyOnReferentialIntegrity + " " + r.CrossFilter);
                }
            }
        }

        static void Print(ModelDatabase d)
        {
            Console.WriteLine();
            Console.WriteLine("name: " + d.name);
            Console.WriteLine("db_size: " + d.db_size);
            Console.WriteLine("owner: " + d.owner);
            Console.WriteLine("dbid: " + d.dbid);
            Console.WriteLine("created: " + d.created);
            Console.WriteLine("status: " + d.status);
            Console.WriteLine("compatibility_level: " + d.compatibility_level);
            List("Files", d.files, f => f.name + " " + f.filename + " " + f.filegroup + " " + f.size + " max " + f.maxsize + " growth " + f.growth);
            // Tables and views share one formatter through a tuple array, so both print the same
            // fields. A part that a given object lacks, such as viewText on a table, is skipped by
            // its null or empty check.
            foreach (var (title, list) in new[] { ("Tables", d.tables), ("Views", d.views) })
            {
                // Each column, log, test and line of view SQL becomes its own sub-line four spaces
                // in; the view text is appended only when it is not empty.
                List(title, list, t => t.schema + "." + t.name + " owner " + t.owner + ", created " + t.created_datetime + ", rows " + t.rows
                    + string.Concat((t.columns ?? new List<ModelColumn>()).Select(c => "\n    column " + c.name + " " + c.type + " length " + c.length
                        + " prec " + c.prec + " scale " + c.scale + " nullable " + c.nullable + " " + c.fixedlen + " " + c.collation))
                    + string.Concat((t.logs ?? new List<etl_table_load_info>()).Select(l => "\n    log " + l.id + " " + l.start_date + " " + l.status
                        + " inserted " + l.inserted_rows + " updated " + l.updated_rows + " deleted " + l.deleted_rows))
                    + string.Concat((t.tests ?? new List<etl_test_result>()).Select(x => "\n    test " + x.id + " " + x.test_name + " " + x.current_error_status_desc))
                    + string.Concat((t.viewCreationSQL ?? new List<string>()).Select(line => "\n    | " + line))
                    + (string.IsNullOrEmpty(t.viewText) ? "" : "\n    text: " + t.viewText));
            }
        }

        static void Print(ModelCubeDocumentator c)
        {
            Console.WriteLine();
            // catalogs is a sequence of strings, so each prints as it is.
            List("Catalogs", c.catalogs, x => x);
            List("Cubes", c.cubes, x => x.catalog + " " + x.cube_name);
            List("Measure groups", c.measuregroups, g => g.catalog_cube_masuregroup + (g.is_write_enable ? " (write enabled)" : ""));
            List("Counters", c.counters, x => x.catalog + ": measure groups " + x.measuregroups + ", direct " + x.directmeasures
                + ", calculated " + x.calculatedmeasures + ", total " + x.totalmeasures);
            // totalCounter is printed directly rather than through List, so it has no count
            // header.
            Console.WriteLine("totalCounter: measure groups " + c.totalCounter.measuregroups + ", direct " + c.totalCounter.directmeasures
                + ", calculated " + c.totalCounter.calculatedmeasures + ", total " + c.totalCounter.totalmeasures);
            List("Measures by group", c.measuresByGroup, g => g.catalog + " " + g.group + ": direct " + g.direct + ", calculated " + g.calculated + ", total " + g.total);
            List("Measures", c.calculatedanddirectmeasures, m => m.catalog_name + " " + m.cube_name + " [" + m.measure_name + "] " + m.expression);
            List("Tables", c.tables, t => t.catalog_name + " " + t.table_schema + "." + t.table_name + " modified " + t.date_modified);
            List("Dimensions", c.dimensions, d => d.catalog_name + " " + d.cube_name + " " + d.measuregroup_name + " - " + d.dimension_unique_name);
            List("Attributes", c.attributes, a => a.catalog_name + " " + a.cube_name + " " + a.dimension_name + " " + a.name + " key " + a.key);
            List("Hierarchies", c.hierarchies, h => h.catalog + " " + h.cube + " " + h.name + ": " + h.attributes_string);
        }
    }
}
