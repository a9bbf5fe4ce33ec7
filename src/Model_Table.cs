/*
 * Holds metadata about one database table or view and fills it from the catalog of SQL Server,
 * Oracle, PostgreSQL or DB2, and declares plain data holders for ETL configuration, tests,
 * dimensions, measures and connections. A caller sets name, schema and isView on a ModelTable,
 * then calls the fill method for its engine on a connection it supplies. Every fill method appends
 * to columns, creating the list when it is null, so calling one twice lists each column twice. The
 * SQL Server path also opens its own connection from the "LOG" connection string and appends up to
 * fifty load-history entries to logs. fillSQLscript runs on its own and only collects view text.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace ViewModel
{
    /// <summary>
    /// The Oracle, PostgreSQL and DB2 fill methods look up the name argument, not the name
    /// property, while all of them use the schema property. The caller must keep the two
    /// consistent.
    /// </summary>
    public class ModelTable
    {

        public String name { get; set; }
        public String owner { get; set; }
        public DateTime created_datetime { get; set; }
        public int rows { get; set; }
        public String schema { get; set; }
        public List<ModelColumn> columns { get; set; }
        public List<etl_test_result> tests { get; set; }
        public Boolean isView { get; set; }
        public List<String> viewCreationSQL { get; set; }
        public String viewText { get; set; }
        public List<etl_table_load_info> logs { get; set; }


        /// <summary>
        /// Used only inside fillTableSQLServer, which replaces it with a new connection on every
        /// call and closes it at the end.
        /// </summary>
        private SqlConnection cnLOG;

        /// <summary>
        /// Wraps the identifier in double quotes and doubles any quote inside it, so my"tab becomes
        /// "my""tab". A null identifier becomes "", an empty quoted name. The Oracle and PostgreSQL
        /// row counts use it.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "\"" + (identifier ?? "").Replace("\"", "\"\"") + "\"";
        }



        /// <summary>
        /// Resets viewCreationSQL on every call, so a table that is not a view ends up with an
        /// empty list rather than null or stale text.
        /// </summary>
        public void fillSQLscript(OleDbConnection cn)
        {  
            viewCreationSQL = new List<string>();
            if (isView)
            {
                // OleDb binds "?" by position, so the parameter name "table" is not used. The
                // argument is schema and name joined by a dot, without quoting.
                OleDbCommand cmd = new OleDbCommand("exec sp_helptext ?", cn);
                cmd.Parameters.AddWithValue("table", schema+"."+name);
                DataSet ds = new DataSet();
                new OleDbDataAdapter(cmd).Fill(ds);
                // sp_helptext returns the definition split over rows. Each row is appended in the
                // order returned, so joining the list rebuilds the text.
                foreach(DataRow row in ds.Tables[0].Rows)
                {
                    viewCreationSQL.Add(row[0].ToString());
                }
            }
        }


        /// <summary>
        /// Reads two sp_help result sets. Row 0 of the first gives the owner at index 1 and the
        /// creation time at index 3. The second gives one row per column, and its fields are mapped
        /// by position from index 0 to 9.
        /// </summary>
        public void fillTableSQLServer(OleDbConnection cn)
        {
            OleDbCommand cmd = new OleDbCommand("exec sp_help ?",cn);
            cmd.CommandTimeout = 300;
            cmd.Parameters.AddWithValue("table", schema + "." + name);
            DataSet ds = new DataSet();
            new OleDbDataAdapter(cmd).Fill(ds);
            // Throws if sp_help returns no rows in its first result set. The cast on the next
            // lines throws unless index 3 holds a DateTime.
            DataRow row = ds.Tables[0].Rows[0];
            this.owner = row[1].ToString();
            this.created_datetime = (DateTime) row[3];
            
            // Columns are appended to any list already there, not replaced.
            if (this.columns == null)
            {
                this.columns = new List<ModelColumn>();
            }
            foreach(DataRow row1 in ds.Tables[1].Rows)
            {
                ModelColumn c = new ModelColumn();
                c.name = row1[0].ToString();
                c.type = row1[1].ToString();
                c.computed= row1[2].ToString();
                c.length = row1[3].ToString();
                c.prec = row1[4].ToString();
                c.scale = row1[5].ToString();
                c.nullable = row1[6].ToString();
                c.trim = row1[7].ToString();
                c.fixedlen = row1[8].ToString();
                c.collation = row1[9].ToString();
                columns.Add(c);
            }
            // The names are bracketed and any closing bracket inside them is doubled, so schema
            // dbo and name a]b give [dbo].[a]]b]. A null name gives an empty bracket pair.
            OleDbCommand cmdCOUNT = new OleDbCommand("SELECT COUNT(*) FROM [" + (this.schema ?? "").Replace("]", "]]") + "].["+ (this.name ?? "").Replace("]", "]]") + "]",cn);
            cmdCOUNT.CommandTimeout = 300;

            DataSet ds1 = new DataSet();
            new OleDbDataAdapter(cmdCOUNT).Fill(ds1);
            // The unboxing cast needs the value to be a boxed int, which is what SQL Server's
            // COUNT(*) returns.
            this.rows = (int) ds1.Tables[0].Rows[0][0];


            // The "LOG" connection string must exist in the application configuration. Otherwise
            // the indexer returns null and ToString throws.
            string cstrLOG = ConfigurationManager.ConnectionStrings["LOG"].ToString();
            
            cnLOG = new SqlConnection(cstrLOG);
            cnLOG.Open();

            if(this.logs == null)
            {
                this.logs = new List<etl_table_load_info>();
            }


            // Takes the 50 entries with the highest id for this schema and table, newest first. A
            // null name or schema is sent as an empty string and matches only rows stored that
            // way.
            SqlCommand cmd1 = new SqlCommand("select top 50 * from log.etl_table_load_info where table_name = @table_name and schema_name = @schema_name order by id desc", cnLOG);
            cmd1.Parameters.AddWithValue("@table_name", this.name ?? "");
            cmd1.Parameters.AddWithValue("@schema_name", this.schema ?? "");
            cmd1.CommandTimeout = 300;
            SqlDataReader reader = cmd1.ExecuteReader();

            // The split matches these tags in any order, but the branches below assign the pieces
            // by position. The values land in the right fields only when the tags appear in this
            // order.
            string[] separator = { "</inserted_rows>" , "</updated_rows>", "</deleted_rows>", "</ProjectName>", "</PackageName>", "</HLPId>", "</STGId>" };



            while (reader.Read())
            {
                etl_table_load_info load = new etl_table_load_info();
                // The id goes through a string, so an empty value throws a FormatException.
                load.id = Convert.ToInt32(reader["id"].ToString());
                load.schema_name = reader["schema_name"].ToString();
                load.table_name = reader["table_name"].ToString();
                load.type = reader["type"].ToString();
                load.ssis_server_execution_id = reader["ssis_server_execution_id"].ToString();
                // start_date has no null check, and Convert.ToDateTime throws on DBNull. A row
                // missing this value stops the whole load.
                load.start_date = Convert.ToDateTime(reader["start_date"]);


                //if component not finish means null, so this will fail
                    if(!(reader["end_date"] is DBNull))
                {
                    load.end_date = Convert.ToDateTime(reader["end_date"]);
                }

                load.status = reader["status"].ToString();
                load.loaded_by = reader["loaded_by"].ToString();

                load.xcs = reader["$xcs"].ToString();
                // StringSplitOptions.None keeps the empty piece after the last tag.
                // "<inserted_rows>5</inserted_rows><updated_rows>2</updated_rows>" gives
                // "<inserted_rows>5", "<updated_rows>2" and "", three pieces.
                string[] substrings = load.xcs.Split(separator,
                                   StringSplitOptions.None);

                // The branches are chosen by how many pieces the split produced.
                // The XCS text is split on the closing tags, so the piece before each closing
                // tag holds that value with its opening tag still attached; a value with all
                // seven tags yields eight pieces.
                if (substrings.Length > 1 && substrings.Length < 3)
                {
                    // Two pieces mean one closing tag was found, so only inserted_rows is set. A
                    // single piece, with no tag, skips every branch and leaves all the parsed
                    // fields unset.
                    load.inserted_rows = substrings[0];
                }
                else if (substrings.Length > 1 && substrings.Length < 4)
                {
                    // Three pieces, as in the example at the split, set inserted_rows and
                    // updated_rows.
                    load.inserted_rows = substrings[0];
                    load.updated_rows = substrings[1];
                }
                else if (substrings.Length > 1 && substrings.Length < 5)
                {
                    // Four pieces mean three tags, which fills the three row-count fields.
                    load.inserted_rows = substrings[0];
                    load.updated_rows = substrings[1];
                    load.deleted_rows = substrings[2];
                }
                else if (substrings.Length > 1 && substrings.Length < 7)
                {
                    // Both five and six pieces take this branch and read indexes 0 to 4. With five
                    // pieces, index 4 is the text after the fourth tag.
                    load.inserted_rows = substrings[0];
                    load.updated_rows = substrings[1];
                    load.deleted_rows = substrings[2];
                    load.project_name = substrings[3];
                    load.package_name = substrings[4];
                }
                else if (substrings.Length > 1 && substrings.Length < 9)
                {
                    // Seven or eight pieces read indexes 0 to 6. Any text after the seventh tag,
                    // index 7, is ignored. More than eight pieces, possible only with repeated
                    // tags, set nothing.
                    load.inserted_rows = substrings[0];
                    load.updated_rows = substrings[1];
                    load.deleted_rows = substrings[2];
                    load.project_name = substrings[3];
                    load.package_name = substrings[4];
                    load.HLPId = substrings[5];
                    load.STGId = substrings[6];
                }


                

                // logs is never cleared, so calling the method again adds the same history a
                // second time.
                this.logs.Add(load);
            }
            reader.Close();
            cnLOG.Close();
        }


        /// <summary>
        /// Column data is matched by table name and by the schema as owner, so tables with the same
        /// name in other schemas are left out.
        /// </summary>
        public void fillTableOracle(OleDbConnection cn,String name)
        {
            // The positional "?" parameters are bound in the order added, table name first and
            // then owner, to match the WHERE clause.
            OleDbCommand cmdSelectColumns = new OleDbCommand("SELECT * FROM all_tab_cols WHERE table_name = ? AND owner = ?", cn);
            cmdSelectColumns.Parameters.AddWithValue("table", name);
            cmdSelectColumns.Parameters.AddWithValue("owner", schema ?? "");
            OleDbDataReader reader = cmdSelectColumns.ExecuteReader();
            
            if (this.columns == null)
            {
                this.columns = new List<ModelColumn>();
            }
            while (reader.Read())
            {
                ModelColumn c = new ModelColumn();
                c.name = reader["COLUMN_NAME"].ToString();
                c.type = reader["DATA_TYPE"].ToString();
                // The Oracle columns query supplies no computed or trim values, so "-" fills those
                // fields.
                c.computed = "-";
                c.length = reader["DATA_LENGTH"].ToString();
                c.prec = reader["DATA_PRECISION"].ToString();
                c.scale = reader["DATA_SCALE"].ToString();
                c.nullable = reader["NULLABLE"].ToString();
                c.trim= "-";
                // DEFAULT_LENGTH is what fills fixedlen on the Oracle path.
                c.fixedlen = reader["DEFAULT_LENGTH"].ToString();
                c.collation = reader["CHARACTER_SET_NAME"].ToString();
                columns.Add(c);
            }
            reader.Close();
            // Rows are counted only for views. For tables, rows keeps whatever value it had
            // before.
            if (this.isView)
            {
                // Quoting makes Oracle match the names exactly, including their case, so the
                // schema and name must be spelled as the catalog stores them.
                OleDbCommand cmdCOUNT = new OleDbCommand("SELECT COUNT(*) as \"numrows\" FROM " + QuoteIdentifier(this.schema) + "." + QuoteIdentifier(name), cn);

                OleDbDataReader readerCOUNT = cmdCOUNT.ExecuteReader();
                // COUNT(*) returns one row. The value is parsed through its string form into an
                // int.
                while(readerCOUNT.Read())
                {
                    this.rows = Convert.ToInt32(readerCOUNT["numrows"].ToString());
                }
                readerCOUNT.Close();

            }

        }

        public void fillTablePostgre(OleDbConnection cn, String name)
        {
            // The parameters are added as schema then table, matching the order of the "?"
            // markers.
            OleDbCommand cmdSelectColumns = new OleDbCommand("SELECT * FROM information_schema.columns WHERE table_schema = ? AND table_name = ?", cn);
            cmdSelectColumns.Parameters.AddWithValue("schema", schema ?? "");
            cmdSelectColumns.Parameters.AddWithValue("table", name ?? "");
            OleDbDataReader reader = cmdSelectColumns.ExecuteReader();

            if (this.columns == null)
            {
                this.columns = new List<ModelColumn>();
            }

            while (reader.Read())
            {
                ModelColumn c = new ModelColumn();
                
                c.name = reader["column_name"].ToString();
                c.type = reader["data_type"].ToString();

                c.computed = "-";
                // The substring tests run in this order, and the first match wins. A type name
                // containing "char", such as character varying, takes its length from
                // character_maximum_length. Types that match no branch keep length and prec unset.
                if(c.type.Contains("char"))
                {
                    c.length = reader["character_maximum_length"].ToString();
                    c.prec = "";

                }
                else if (c.type.Contains("int"))
                {
                    // Only the exact names int, bigint, tinyint and smallint get a byte length.
                    // Other names containing "int", such as integer or interval, reach this branch
                    // but leave length unset and still read numeric_precision.
                    if(c.type == "int")
                    {
                        c.length = "4";
                    }
                    else if(c.type == "bigint")
                    {
                        c.length = "8";
                    }
                    else if (c.type == "tinyint")
                    {
                        c.length = "1";
                    }
                    else if (c.type == "smallint")
                    {
                        c.length = "2";
                    }
                    c.prec = reader["numeric_precision"].ToString();
                }
                else if (c.type.Contains("datetime"))
                {
                    // Types containing "datetime" get a fixed length of 8 and take their precision
                    // from datetime_precision.
                    c.length = "8";
                    c.prec = reader["datetime_precision"].ToString();
                }
                else if (c.type.Contains("double precision"))
                {
                    c.length = "8";
                    c.prec = reader["numeric_precision"].ToString();
                }
                else if (c.type.Contains("numeric"))
                {
                    // numeric is given an empty length because its size comes from its precision
                    // and scale.
                    c.length = "";
                    c.prec = reader["numeric_precision"].ToString();
                }
                else if (c.type.Contains("boolean"))
                {
                    c.length = "1";
                    c.prec = reader["numeric_precision"].ToString();
                }
                // Scale and nullability are read for every column, whatever branch was taken.
                c.scale = reader["numeric_scale"].ToString();
                c.nullable = reader["is_nullable"].ToString();
                c.trim = "-";
                c.fixedlen = "-";
                c.collation = "-";

                columns.Add(c);
            }
            reader.Close();
            if (this.isView)
            {
                // This is the same quoted row count as the Oracle path. It runs only for views and
                // keeps the value from the last row read.
                OleDbCommand cmdCOUNT = new OleDbCommand("SELECT COUNT(*) as \"numrows\" FROM " + QuoteIdentifier(this.schema) + "." + QuoteIdentifier(name), cn);
                OleDbDataReader readerCOUNT = cmdCOUNT.ExecuteReader();
                while (readerCOUNT.Read())
                {
                    this.rows = Convert.ToInt32(readerCOUNT["numrows"].ToString());
                }
                readerCOUNT.Close();
            }
        }

        public void fillTableDB2(System.Data.Odbc.OdbcConnection cnodbc, String name)
        {
            // Every attribute except the name is cast to text in the query, so each reader value
            // converts to a string without needing type-specific handling.
            System.Data.Odbc.OdbcCommand cmdSelectColumns = new System.Data.Odbc.OdbcCommand(@"select COLUMN_NAME,cast(DATA_TYPE as CHARACTER VARYING(100)) as DATA_TYPE,
                                                    cast(NUMERIC_PRECISION as CHARACTER VARYING(100)) as NUMERIC_PRECISION,
                                                    cast(CHARACTER_MAXIMUM_LENGTH as CHARACTER VARYING(100)) as CHARACTER_MAXIMUM_LENGTH,
                                                    cast(NUMERIC_SCALE as CHARACTER VARYING(100)) as NUMERIC_SCALE,
                                                    cast(IS_NULLABLE as CHARACTER VARYING(100)) as IS_NULLABLE
                                                    from INFORMATION_SCHEMA.columns
                                                    where TABLE_SCHEMA = ? AND TABLE_NAME = ?", cnodbc);
            cmdSelectColumns.Parameters.AddWithValue("schema", schema ?? "");
            cmdSelectColumns.Parameters.AddWithValue("table", name ?? "");
            System.Data.Odbc.OdbcDataReader reader = cmdSelectColumns.ExecuteReader();

            if (this.columns == null)
            {
                this.columns = new List<ModelColumn>();
            }

            while (reader.Read())
            {
                ModelColumn c = new ModelColumn();

                c.name = reader["COLUMN_NAME"].ToString();
                c.type = reader["DATA_TYPE"].ToString();

                c.computed = "-";
                // Only NATIONAL CHARACTER types get a length and only DECIMAL types get a
                // precision. Every other type, and the length of DECIMAL, stays unset.
                if (c.type.Contains("NATIONAL CHARACTER"))
                {
                    c.length = reader["CHARACTER_MAXIMUM_LENGTH"].ToString();
                    c.prec = "";

                }
                else if (c.type.Contains("DECIMAL"))
                {
                    c.prec = reader["NUMERIC_PRECISION"].ToString();
                }
                c.scale = reader["NUMERIC_SCALE"].ToString();
                c.nullable = reader["IS_NULLABLE"].ToString();
                c.trim = "-";
                c.fixedlen = "-";
                c.collation = "-";

                columns.Add(c);
            }
            reader.Close();
            if (this.isView)
            {
                // For DB2 the view definition goes into viewText as a single string, not into the
                // viewCreationSQL list.
                System.Data.Odbc.OdbcCommand cmdSelectView = new System.Data.Odbc.OdbcCommand(@"SELECT TEXT
                                                         FROM SYSCAT.VIEWS
                                                         WHERE VIEWNAME = ? and viewschema = ?", cnodbc);
                // The view name is added before the schema, matching the order of the "?" markers
                // in the query.
                cmdSelectView.Parameters.AddWithValue("view", name ?? "");
                cmdSelectView.Parameters.AddWithValue("schema", schema ?? "");

                System.Data.Odbc.OdbcDataReader readerView = cmdSelectView.ExecuteReader();
                // If several rows come back, viewText keeps only the last one read.
                while(readerView.Read())
                {
                    this.viewText = readerView["TEXT"].ToString();
                }
                readerView.Close();
            }
        }


    }

    /// <summary>
    /// Describes one column of a dimension: where it comes from, its type and how it is shown in
    /// the tabular model. It is listed in dimensions_load_phase_info.dim_columns.
    /// </summary>
    public class dimensions_load_phase_info_columns
    {
        public String source_schema { get; set; }
        public String source_table_name { get; set; }
        public String source_column_name { get; set; }
        public string changeType { get; set; }
        public string ordinal { get; set; }
        public string type_description { get; set; }
        public string data_type { get; set; }
        public string SSAS_IsHidden { get; set; }
        public string TabularType { get; set; }
        public string TabularPrefix { get; set; }

           

    }

    /// <summary>
    /// Pairs a load pattern id with its name. extract_phase_info refers to patterns by
    /// load_pattern_id.
    /// </summary>
    public class load_patterns
    {
        public string load_pattern_id { get; set; }
        public string load_pattern { get; set; }

    }
    /// <summary>
    /// Pairs a slowly-changing-dimension type id with its description.
    /// </summary>
    public class SCD_Types
    {
        public string idType { get; set; }
        public string TypeDescription { get; set; }
    }

    /// <summary>
    /// Maps one source column to its destination column and type. Different_Data_Type is a stored
    /// flag and is not computed from the two type strings.
    /// </summary>
    public class Source_schema
    {
        public string HelperId { get; set; }
        public string table_schema_name { get; set; }
        public string Table_Name { get; set; }
        public string Column_Name { get; set; }
        public string Destination_Column_Name { get; set; }
        public string Data_Type { get; set; }
        public string Destination_Data_Type { get; set; }
        public bool Different_Data_Type { get; set; }
        public string ordinal_position { get; set; }
        public int STGid { get; set; }

    }

    /// <summary>
    /// Holds one test run. actual_differences and max_differences are kept side by side for
    /// comparison, and the messages list may be null until filled.
    /// </summary>
    public class etl_test_result
    {
        public int id { get; set; }
        public string test_name { get; set; }
        public string category { get; set; }
        public string test_type { get; set; }
        public int id_project { get; set; }
        public string source_schema { get; set; }
        public string source_table_name { get; set; }
        public string complete_path { get; set; }
        public int actual_differences { get; set; }
        public int max_differences { get; set; }
        public string tolerance_matrix { get; set; }
        public string current_error_status { get; set; }
        public String current_error_status_desc { get; set; }
        public int executed { get; set; }
        public int expend_time_seconds { get; set; }
        public int performance_target { get; set; }
        public int n_rows_source { get; set; }
        public int n_rows_destination { get; set; }
        public DateTime execution_date { get; set; }
        public List<etl_test_result_message> etl_test_result_messages { get; set; }
    }

    /// <summary>
    /// Holds the test settings of one extracted object. Most flags and ids are held as strings, as
    /// the comments on them note.
    /// </summary>
    public class test_extract_phase_info
    {
        public string Source_Object_Schema { get; set; }

        public string Source_Object_name { get; set; }

        public string daily_test { get; set; } //BIT const BK TYPE

        public string production_test { get; set; }

        public string Test_Type_ID { get; set; } //int

        public string Where_Condition { get; set; }

        public string GroupBy_Condition { get; set; }

        public string Aggregate_Condition { get; set; }
        public string important_table { get; set; }
        public int HelperID { get; set; }
        public int STGId { get; set; }
    }


    /// <summary>
    /// Holds the load settings of one dimension, with its columns, hierarchies and measures as
    /// nested lists that may be null until filled.
    /// </summary>
    public class dimensions_load_phase_info
    {
        public string source_schema { get; set; }

        public string source_table_name { get; set; }

        public string destination_table_schema { get; set; }

        public string destination_table_name { get; set; }

        public string active_for_creation { get; set; }

        public string active_for_load { get; set; }
        public string primary_key_columns { get; set; }

        public string incremental_column_name { get; set; }

        public string Detect_Deletes { get; set; } //BIT

        public string OrderGroup { get; set; }

        public string STGId { get; set; }
        
        public string DWHId { get; set; }
        public string IdProject { get; set; }
        public string originaltable { get; set; }
        public string sufix { get; set; }

        public List<dimensions_load_phase_info_columns> dim_columns { get; set; }
        public List<dimensions_load_phase_info_hierarchies> hierarchies { get; set; }
        public List<measures_loap_phase_info> Measures { get; set; }
    }

    /// <summary>
    /// A named hierarchy, whose levels carry their own ordinal numbers.
    /// </summary>
    public class dimensions_load_phase_info_hierarchies
    {
        public string name { get; set; }

        public List<hierachy_levels> levels { get; set; }
    }

    public class hierachy_levels
    {
        public string name { get; set; }

        public string column { get; set; }
        public int ordinal { get; set; }
    }


    /// <summary>
    /// Holds the settings of one relationship between two tables, from a table and column to a
    /// table and column.
    /// </summary>
    public class dimensions_facts_load_phase_info_relationships
    {
        public String name
        {
            get
            {
             // Returns a new GUID on every read, so two reads of name never match and each
             // serialization gives a different value.
             return Guid.NewGuid().ToString();
            }
        }
        public String isActive { get; set; }
        public String CrossFilter { get; set; }
        public String RelyOnReferentialIntegrity { get; set; }
        public String securityFilteringBehavior { get; set; }
        public String fromCardinality { get; set; }
        public String toCardinality { get; set; }
        public String fromTable { get; set; }
        public String fromColumn { get; set; }
        public String toTable { get; set; }
        public String toColumn { get; set; }

    }

    /// <summary>
    /// Describes one measure: its source column, calculation, format string and display folder.
    /// </summary>
    public class measures_loap_phase_info
    {
        public string name { get; set; }
        
        public string DisplayFolder { get; set; }

        public string source_schema { get; set; }
      
        public string source_table_name { get; set; }

        public string source_column_name { get; set; }
       
        public string data_type { get; set; }


        public string calculation { get; set; }

        public string format_string { get; set; }
       
        public string destination_table_name { get; set; }
        public string idProject { get; set; }


    }

    /// <summary>
    /// Holds the load settings of one table. Its yes/no settings are strings, as the comments on
    /// them note.
    /// </summary>
    public class load_phase_info
    {

        public string source_table_name { get; set; }

        public string destination_table_name { get; set; }

        public string active_for_creation { get; set; }

        public string active_for_load { get; set; }

        public string primary_key_columns { get; set; }

        public string incremental_column_name { get; set; }

        public string DetectDeletes { get; set; } //BIT

        public string snapshotbehaviour { get; set; } //BIT

        public string snapshotColumnName { get; set; }

        public string SSAS_IsHidden { get; set; }

        public string OrderGroup { get; set; }

        public string  UpdateSkWhenBKChange { get; set; }

        public string STGId { get; set; }
        
        public string DWHId { get; set; }
        public string IdProject { get; set; }
    }

    /// <summary>
    /// Holds the full extract settings of one source object, including its source columns and
    /// tests. Several numeric and yes/no settings are kept as strings.
    /// </summary>
    public class extract_phase_info { 
    
        public string source_object_schema { get; set; }

        public string source_object_name { get; set; }
        public string destination_table_Schema { get; set; }
        public string destination_table_name { get; set; }

        public string load_pattern_id { get; set; }

        public string active_for_load { get; set; } //BIT

        public string active_for_creation { get; set; } //BIT

        public string source_type_id { get; set; }

        public string primary_key_columns { get; set; }

        public string primary_key_columns_for_testing { get; set; }

        public string incremental_column_name { get; set; }

        public string differential_column_name { get; set; }

        public string HelperId { get; set; }

        public string Create_SK_in_Staging { get; set; } //BIT

        public string OrderGroup { get; set; } //int

        public string Active_for_orquestator { get; set; } //BIT

        public string Detect_Deletes { get; set; } //BIT

        public List<Source_schema> Source_schemas { get; set; }

        public List<test_extract_phase_info> tests_extract_phase_info { get; set; }

        public String load_pattern { get; set; }

        public string Helper_Connection { get; set; }
        public int uid { get; set; }

        public String HelperName { get; set; }

        public String StagingName { get; set; }

        public String SchemaVariable { get; set; }

        public int iDProject { get; set; }

        public int STGId { get; set; }

        public String navision_count { get; set; }
    }

    /// <summary>
    /// Describes one configured connection. Its display name is derived from the connection type.
    /// </summary>
    public class Connection
    {
        public string connectionId { get; set; }

        public string ConnectionType { get; set; }

        public string ConnectionString { get; set; }
        public string provider { get; set; }

        public string Description { get; set; }
        public string db_schemas { get; set; }
        public String id { get; set; }
        public String source { get; set; }
        /// <summary>
        /// The type is compared case-sensitively. ConnectionType "HLP" with connectionId "7" gives
        /// "HLP-7", "SRC" gives just "SRC", and a null type gives null.
        /// </summary>
        public string Name
        {
            get
            {
                String res = ConnectionType;
                if (ConnectionType == "HLP" || ConnectionType == "STG")
                {
                    res = res + "-" + connectionId;
                }
                return res;
            }
        }

    
}
}
