/*
 * Loads one database's metadata into a single object: general info, data files, tables, views and
 * the newest ETL test results from a log database. The constructor picks a path from the
 * lower-cased source name, opens the connection, runs the matching fillDatabase* method, then the
 * matching fillTables* method, and closes it. The fillDatabase* step creates the tables, views and
 * files lists that the fillTables* methods and fillDatabaseFiles append to, so that order is
 * required. fillUnitTests runs last on every path because it only attaches results to entries
 * already in tables. The "MD" config connection string reaches a metadata database, and through it
 * the log database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;

namespace ViewModel
{
    public class ModelDatabase
    {
        /// <summary>
        /// Used only inside fillTablesSQLServer, which opens and closes it around the helper
        /// lookup.
        /// </summary>
        SqlConnection cnMD;
        /// <summary>
        /// OLE DB connection shared by the SQL Server, Oracle and PostgreSQL paths and passed to
        /// the ModelTable fill methods; it stays null on the DB2 path.
        /// </summary>
        OleDbConnection cn;
        /// <summary>
        /// Set only on the DB2 path; fillTablesDB2 reads this field rather than taking a connection
        /// argument.
        /// </summary>
        OdbcConnection cnodbc;

        /// <summary>
        /// These are compared with source.ToLower(), so they must stay lower case; they are also
        /// passed to fillDatabaseGeneralInfo to choose which columns and file query apply.
        /// </summary>
        const string oracle = "oracle";
        const string sqlserver = "sqlserver";
        const string postgresql = "postgresql";
        const string db2 = "db2";

        /// <summary>
        /// schemas is a comma-separated list; connectionType and connectionId only matter on the
        /// SQL Server path. Any exception the fill methods do not catch themselves propagates out
        /// of the constructor.
        /// </summary>
        public ModelDatabase(string ConString, string source, string schemas, string connectionType, string connectionId)
        {

            this.wiki_url = "https://wiki.example/sites/docs/Wiki Framework";
            // Because source is lower-cased, "Oracle" and "ORACLE" both pick the oracle path; any
            // unrecognised name falls to default and is handled exactly as SQL Server.
            switch (source.ToLower())
            {
                case sqlserver:
                    cn = new OleDbConnection(ConString);
                    cn.Open();
                    fillDatabaseSQLServer();
                    fillTablesSQLServer(schemas, connectionType, connectionId);
                    cn.Close();
                    break;

                case oracle:
                    cn = new OleDbConnection(ConString);
                    cn.Open();
                    fillDatabaseOracle();
                    fillTablesOracle(schemas);
                    cn.Close();
                    break;
                case postgresql:
                    cn = new OleDbConnection(ConString);
                    cn.Open();
                    fillDatabasePostgre();
                    fillTablesPostgre(schemas);
                    cn.Close();
                    break;
                // DB2 goes through ODBC instead of OLE DB, so cn is never assigned on this path.
                case db2:
                    cnodbc = new OdbcConnection(ConString);
                    cnodbc.Open();
                    fillDatabaseDB2(cnodbc);
                    fillTablesDB2(schemas);
                    cnodbc.Close();
                    break;
                default:
                    cn = new OleDbConnection(ConString);
                    cn.Open();
                    fillDatabaseSQLServer();
                    fillTablesSQLServer(schemas, connectionType, connectionId);
                    cn.Close();
                    break;
            }
            // Must follow the switch: tests are matched against the table list the fill methods
            // have just built.
            fillUnitTests();
            // Guards the DB2 path, where cn is null; on the other paths cn was already closed
            // inside the switch.
            if (cn != null)
            {
                cn.Close();
            }
        }
        /// <summary>
        /// Takes the database name from the ODBC connection; the SCHEMATA query only has to return
        /// at least one row, since fillDatabaseGeneralInfoODBC reads Rows[0] and stores
        /// placeholders for every other field.
        /// </summary>
        public void fillDatabaseDB2(OdbcConnection cnodbc)
        {
            // Each fillDatabase* path creates these lists when missing and keeps them when
            // present, so the fillTables* methods can always append.
            if (tables == null)
            {
                tables = new List<ModelTable>();
            }
            if (views == null)
            {
                views = new List<ModelTable>();
            }
            if (files == null)
            {
                files = new List<ModelDBFile>();
            }

            this.name = cnodbc.Database;

            Console.WriteLine("-Obtaining database " + name);


            OdbcCommand cmd = new OdbcCommand("select * from INFORMATION_SCHEMA.SCHEMATA", cnodbc);
            fillDatabaseGeneralInfoODBC(name, cmd, db2);


        }
        /// <summary>
        /// Reads the name from the only row of v$database (Rows[0] throws if there is none), then
        /// hands a query loaded from a script file to fillDatabaseGeneralInfo.
        /// </summary>
        public void fillDatabaseOracle()
        {
            if (tables == null)
            {
                tables = new List<ModelTable>();
            }
            if (views == null)
            {
                views = new List<ModelTable>();
            }
            if (files == null)
            {
                files = new List<ModelDBFile>();
            }

            OleDbCommand cmd = new OleDbCommand("select name from v$database",cn);
            DataSet ds = new DataSet();
            OleDbDataAdapter adaptador = new OleDbDataAdapter(cmd);
            adaptador.Fill(ds);
            DataRow row = ds.Tables[0].Rows[0];

            this.name = row[0].ToString();

            Console.WriteLine("-Obtaining database " + name);

            // A relative path resolves against the process's current directory; the script must
            // return at least seven columns in the order fillDatabaseGeneralInfo reads them.
            cmd = new OleDbCommand(System.IO.File.ReadAllText("queries/sp_helpdb_ORACLE.sql"), cn);
            fillDatabaseGeneralInfo(name, cmd, oracle);


        }
        /// <summary>
        /// The first query confirms cn.Database is a non-template database and takes its stored
        /// name; if it is not, Rows[0] throws.
        /// </summary>
        public void fillDatabasePostgre()
        {
            if (tables == null)
            {
                tables = new List<ModelTable>();
            }
            if (views == null)
            {
                views = new List<ModelTable>();
            }
            if (files == null)
            {
                files = new List<ModelDBFile>();
            }

            this.name = cn.Database;

            OleDbCommand cmd = new OleDbCommand("SELECT t1.datname AS db_name\r\n                                                FROM pg_database t1 where datistemplate = false and t1.datname = ?", cn);
            // OLE DB binds ? markers by position, so the parameter name is ignored and only the
            // order of AddWithValue calls matters.
            cmd.Parameters.AddWithValue("database", this.name);
            DataSet ds = new DataSet();
            OleDbDataAdapter adaptador = new OleDbDataAdapter(cmd);
            adaptador.Fill(ds);
            DataRow row = ds.Tables[0].Rows[0];

            this.name = row[0].ToString();

            Console.WriteLine("-Obtaining database " + name);

            // Returns four columns (name, pretty size, owner, datdba) matching row[0..3]; the
            // second copy of pg_database, restricted to the same name, supplies the owner name.
            cmd = new OleDbCommand("SELECT t1.datname AS db_name,\r\n\t                                pg_size_pretty(pg_database_size(t1.datname)) AS db_size,\r\n                                    pg_catalog.pg_get_userbyid(d.datdba) AS owner,\r\n\t                                t1.datdba AS db_id\r\n                                 FROM pg_database t1,pg_catalog.pg_database d\r\n                                where t1.datistemplate = false and t1.datname = ? and d.datname = ?", cn);
            // The same value is bound twice, once for each ? marker.
            cmd.Parameters.AddWithValue("database", this.name);
            cmd.Parameters.AddWithValue("database2", this.name);
            fillDatabaseGeneralInfo(name, cmd, postgresql);
        }
        /// <summary>
        /// sp_helpdb with a database name returns two result sets, a summary row and one row per
        /// file; fillDatabaseGeneralInfo reads both and also creates the lists this method does
        /// not.
        /// </summary>
        public void fillDatabaseSQLServer()
        {
            this.name = cn.Database;
            OleDbCommand cmd = new OleDbCommand("exec sp_helpdb ?", cn);
            cmd.Parameters.AddWithValue("table", this.name);
            fillDatabaseGeneralInfo(name, cmd, sqlserver);
        }
        /// <summary>
        /// Runs cmd and reads its first row by position: 1 size, 2 owner, 3 id, 4 created, 5
        /// status, 6 compatibility level; column 0 is skipped because the caller already set name.
        /// </summary>
        public void fillDatabaseGeneralInfo(string name, OleDbCommand cmd, string source)
        {
            if (tables == null)
            {
                tables = new List<ModelTable>();
            }
            if (views == null)
            {
                views = new List<ModelTable>();
            }
            if (files == null)
            {
                files = new List<ModelDBFile>();
            }
            DataSet ds = new DataSet();
            OleDbDataAdapter adaptador = new OleDbDataAdapter(cmd);
            adaptador.Fill(ds);
            DataRow row = ds.Tables[0].Rows[0];
            this.db_size = row[1].ToString();
            this.owner = row[2].ToString();
            this.dbid = row[3].ToString();
            // The PostgreSQL query has only four columns, so indexes 4 to 6 would throw;
            // placeholders are stored instead.
            if (source == postgresql)
            {
                this.created = "No disponible";
                this.status = "";
                this.compatibility_level = "";
            }
            else
            {
                this.created = row[4].ToString();
                this.status = row[5].ToString();
                this.compatibility_level = row[6].ToString();
            }
            DataRowCollection rows;


            // Files come from the second result set on SQL Server and from a separate script on
            // Oracle; PostgreSQL gets none, so its files list stays empty.
            if (source == sqlserver)
            {
                rows = ds.Tables[1].Rows;
                fillDatabaseFiles(rows);
            }
            else if (source == oracle)
            {
                // Runs on cn directly; on this path that is the same connection cmd used.
                cmd = new OleDbCommand(System.IO.File.ReadAllText("queries/sp_helpdb_files_ORACLE.sql"), cn);


                ds = new DataSet();
                adaptador = new OleDbDataAdapter(cmd);
                adaptador.Fill(ds);
                rows = ds.Tables[0].Rows;
                fillDatabaseFiles(rows);
            }
        }
        /// <summary>
        /// Runs the query only so that at least one row must exist; none of its values are used and
        /// every field gets a placeholder.
        /// </summary>
        public void fillDatabaseGeneralInfoODBC(string name, OdbcCommand cmd, string source)
        {
            if (tables == null)
            {
                tables = new List<ModelTable>();
            }
            if (views == null)
            {
                views = new List<ModelTable>();
            }
            if (files == null)
            {
                files = new List<ModelDBFile>();
            }
            DataSet ds = new DataSet();
            OdbcDataAdapter adaptador = new OdbcDataAdapter(cmd);
            adaptador.Fill(ds);
            DataRow row = ds.Tables[0].Rows[0];
            this.db_size = "No disponible";
            this.owner = "No disponible";
            this.dbid = "No disponible";
            this.created = "No disponible";
            this.status = "";
            this.compatibility_level = "";
        }
        /// <summary>
        /// Maps each row by position into a new ModelDBFile appended to files, which must already
        /// exist: name, id, file name, filegroup, size, maxsize, growth.
        /// </summary>
        public void fillDatabaseFiles(DataRowCollection dbFiles)
        {
            foreach (DataRow row in dbFiles)
            {
                ModelDBFile file = new ModelDBFile();
                file.name = row[0].ToString();
                file.id = row[1].ToString();
                file.filename = row[2].ToString();
                file.filegroup = row[3].ToString();
                file.size = row[4].ToString();
                file.maxsize = row[5].ToString();
                file.growth = row[6].ToString();
                file.usage = "";
                files.Add(file);
            }
        }
        /// <summary>
        /// Lists INFORMATION_SCHEMA.TABLES for the given schemas, optionally narrowed to source
        /// objects registered for one helper in the metadata database, and fills a ModelTable for
        /// each row, putting base tables in tables and views in views.
        /// </summary>
        public void fillTablesSQLServer(string schemas, string connectionType, string connectionId)
        {

            //Filtrar schemas
            string[] sourceSchemaSplitted = schemas.Split(',');

            // One ? marker and one value per schema: "dbo,stg" gives "?,?" with values [dbo, stg].
            // Names are not trimmed, so "dbo, stg" sends " stg".
            List<string> parameterValues = new List<string>();
            string sourceSchemasList = string.Empty;
            foreach (string s in sourceSchemaSplitted)
            {
                sourceSchemasList = sourceSchemasList + "?,";
                parameterValues.Add(s);
            }
            // Drops the trailing comma the loop leaves.
            sourceSchemasList = sourceSchemasList.TrimEnd(',');
            // End of filtrar schemas



            //Filtro de tablas por ETL
            string sourceObject = "";
            string sql = "";


            //Abrir conexion a MD
            string db = ConfigurationManager.ConnectionStrings["MD"].ToString();
            // The metadata connection comes from the "MD" config entry and is closed again before
            // the source query runs.
            cnMD = new SqlConnection(db);
            cnMD.Open();

            // Only the exact, case-sensitive type "HLP" narrows by table name; any other value
            // lists every table in the schemas.
            if (connectionType == "HLP")
            {
                SqlCommand cmdMD = new SqlCommand("SELECT * FROM [md].[extract_phase_info] where HelperId = @helperId", cnMD);
                cmdMD.Parameters.AddWithValue("@helperId", connectionId);
                cmdMD.CommandTimeout = 300;  //parámetro optativo
                SqlDataReader drMD = cmdMD.ExecuteReader();
                while (drMD.Read())
                {

                    sourceObject = sourceObject + "?,";
                    // Object names go after the schema values, matching the SQL, where the schema
                    // list precedes the TABLE_NAME list; positional binding makes this order
                    // essential.
                    parameterValues.Add(drMD["source_object_name"].ToString());

                }
                drMD.Close();
                sourceObject = sourceObject.TrimEnd(',');
                // Example: schemas "dbo" and two registered objects give "table_schema in (?) and
                // TABLE_NAME in (?,?)" with three parameters, in that order.
                sql = "select * from INFORMATION_SCHEMA.TABLES where table_schema in (" + sourceSchemasList + ") and TABLE_NAME in (" + sourceObject + ")";
            }
            else
            {
                sql = "select * from INFORMATION_SCHEMA.TABLES where table_schema in (" + sourceSchemasList + ")";
            }
            
            
            cnMD.Close();


            // End of filtro de tablas por ETL

            OleDbCommand cmd = new OleDbCommand(sql, cn);
            cmd.CommandTimeout = 300;  //parámetro optativo
            // The names p0, p1 and so on are only labels; values bind by position.
            for (int i = 0; i < parameterValues.Count; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, parameterValues[i]);
            }
            // This outer catch covers a failing query and ends the table load; the per-row try
            // below lets one bad table fail without stopping the rest.
            try
            {

                OleDbDataReader dr = cmd.ExecuteReader();




                while (dr.Read())
                {
                    try
                    {
                        string tableType = dr["TABLE_TYPE"].ToString();
                        ModelTable model = new ModelTable();
                        model.schema = dr["TABLE_SCHEMA"].ToString();
                        // Write adds no newline, so the schema prints directly in front of the
                        // "---Obtaining table" message.
                        Console.Write(model.schema);
                        model.name = dr["TABLE_NAME"].ToString();
                        Console.WriteLine("---Obtaining table " + model.name);


                        // Filled before the type check, so rows of any other TABLE_TYPE are filled
                        // and then dropped.
                        model.fillTableSQLServer(cn);

                        if (tableType == "BASE TABLE")
                        {
                            try
                            {
                                model.isView = false;
                                
                                tables.Add(model);
                            }
                            catch(Exception ex)
                            {
                                Console.WriteLine("---Error in table "+ model.name +" " + ex.Message);
                            }

                        }
                        if (tableType == "VIEW")
                        {
                            model.isView = true;
                            try
                            {
                                // If the script read throws, views.Add is skipped, so the view is
                                // logged and left out.
                                model.fillSQLscript(cn);
                                views.Add(model);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("---Error in view " + model.name + " " + ex.Message);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine("---Error: " + ex.Message);
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error loading table " + ex.Message);

            }
        }
        /// <summary>
        /// For each comma-separated schema, runs two queries on cn: tables from SYS.DBA_OBJECTS
        /// with NUM_ROWS from all_tables, then views with their text from all_views. Nothing here
        /// catches exceptions, so one failing object ends the whole load.
        /// </summary>
        public void fillTablesOracle(string schemas)
        {
            // Recorremos cada schema
            foreach (string s in schemas.Split(','))
            {

                // The connecting user must be able to read SYS.DBA_OBJECTS; the schema is bound
                // unchanged, so it must match OWNER as Oracle stores it, which is upper case for
                // unquoted names.
                OleDbCommand cmd = new OleDbCommand("select d.*,t.NUM_ROWS as \"rows\" from SYS.DBA_OBJECTS d \r\n" +
                                                    "LEFT JOIN all_tables t ON d.OWNER = t.OWNER and d.OBJECT_NAME = t.TABLE_NAME\r\n" +
                                                    "where d.OWNER = ? and d.OBJECT_TYPE = 'TABLE' ", cn);
                cmd.CommandTimeout = 300;  //parámetro optativo
                cmd.Parameters.AddWithValue("owner", s);
                OleDbDataReader dr = cmd.ExecuteReader();




                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["OBJECT_NAME"].ToString();
                    model.owner = dr["OWNER"].ToString();
                    // A direct cast: CREATED must be a non-null date or the cast throws.
                    model.created_datetime = (DateTime)dr["CREATED"];
                    // NUM_ROWS comes from a left join and is null for never-analysed tables, which
                    // keep a row count of 0.
                    if (!(dr["rows"] is DBNull))
                    {
                        model.rows = int.Parse(dr["rows"].ToString());
                    }


                    Console.WriteLine("---Obtaining table " + model.name);

                    model.fillTableOracle(cn, model.name);
                    model.isView = false;

                    tables.Add(model);
                }
                dr.Close();

                // The left join keeps every view in DBA_OBJECTS; one with no all_views match
                // yields empty VIEW_NAME and TEXT strings.
                cmd = new OleDbCommand("select  v.VIEW_NAME,v.OWNER,v.TEXT,d.CREATED FROM SYS.DBA_OBJECTS d\r\n" +
                                            "LEFT JOIN all_views v ON d.OWNER = v.OWNER and d.OBJECT_NAME = v.VIEW_NAME\r\n" +
                                            "where d.OWNER = ? and d.OBJECT_TYPE = 'VIEW'", cn);
                cmd.Parameters.AddWithValue("owner", s);
                dr = cmd.ExecuteReader();


                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["VIEW_NAME"].ToString();
                    model.viewText = dr["TEXT"].ToString();
                    model.owner = dr["OWNER"].ToString();
                    model.created_datetime = (DateTime)dr["CREATED"];
                    Console.WriteLine("---Obtaining view " + model.name);
                    model.isView = true;
                    model.fillTableOracle(cn, model.name);
                    views.Add(model);
                }
                dr.Close();
            }
        }
        /// <summary>
        /// Follows the same two-pass pattern per schema as the Oracle method, through
        /// information_schema: base tables first, then views with their definition. owner holds
        /// table_catalog, which is the database name.
        /// </summary>
        public void fillTablesPostgre(string schemas)
        {
            // Recorremos cada schema
            foreach (string s in schemas.Split(','))
            {


                OleDbCommand cmd = new OleDbCommand("SELECT table_catalog,\r\n" +
                                                        "table_schema,\r\n" +
                                                        "table_name\r\n" +
                                                    "FROM information_schema.tables\r\n" + 
                                                    "WHERE table_schema = ? and table_type = 'BASE TABLE'", cn);
                
                cmd.Parameters.AddWithValue("owner", s);
                OleDbDataReader dr = cmd.ExecuteReader();




                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["table_name"].ToString();
                    model.owner = dr["table_catalog"].ToString();
                    Console.WriteLine("---Obtaining table " + model.name);
                    model.fillTablePostgre(cn, model.name);
                    model.isView = false;
                    tables.Add(model);
                }
                dr.Close();

                cmd = new OleDbCommand("select table_catalog,\r\n" +
                                            "table_schema ,\r\n" +
                                            "table_name,\r\n" +
                                            "view_definition\r\n" +
                                    "from information_schema.views\r\n" +
                                         "WHERE table_schema = ?", cn);
                cmd.Parameters.AddWithValue("owner", s);
                dr = cmd.ExecuteReader();


                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["table_name"].ToString();
                    model.viewText = dr["view_definition"].ToString();
                    model.owner = dr["table_catalog"].ToString();
                    Console.WriteLine("---Obtaining view " + model.name);
                    // As on the SQL Server and Oracle paths, views get isView true, so their rows
                    // are counted.
                    model.isView = true;
                    model.fillTablePostgre(cn, model.name);
                    views.Add(model);
                }
                dr.Close();
            }
        }

        /// <summary>
        /// Attaches recent ETL test results from a log database to matching entries in tables. The
        /// log connection string is read from md.connections and stripped of OLE DB keywords that
        /// SqlConnection does not accept before it is used.
        /// </summary>
        public void fillUnitTests()
        {

            string db = ConfigurationManager.ConnectionStrings["MD"].ToString();
            SqlConnection cnConfig = new SqlConnection(db);
            SqlCommand cmdConfig = new SqlCommand("select ConnectionString from md.connections where ConnectionType='LOG'", cnConfig);
            cnConfig.Open();

            // ExecuteScalar yields the first column of the first row, so with several LOG rows
            // only one is used; with none it returns null and ToString throws.
            string connectionString = cmdConfig.ExecuteScalar().ToString();
            cnConfig.Close();
            // Quitamos el provider
            int indexProvider = connectionString.ToUpper().IndexOf("PROVIDER");
            // Assumes a ";" follows the keyword; without one lengthProvider is -1 and Substring
            // throws.
            int lengthProvider = connectionString.ToUpper().Substring(indexProvider).IndexOf(";");
            string provider = connectionString.Substring(indexProvider, lengthProvider);
            // lengthProvider + 1 also removes the ";", so "Provider=X;Data Source=Y" becomes
            // "Data Source=Y".
            connectionString = connectionString.Remove(indexProvider, lengthProvider + 1);

            // Quitamos el auto translate, where it appears; a string that ends without ";" gets
            // one, so the keyword is removed whole even when it comes last.
            int indexAutoTranslate = connectionString.ToUpper().IndexOf("AUTO TRANS");
            // Skipped when the keyword is absent, leaving the string as it is.
            if (indexAutoTranslate >= 0)
            {
                connectionString = connectionString.TrimEnd(';') + ";";
                int lengthAutoTranslate = connectionString.ToUpper().Substring(indexAutoTranslate).IndexOf(";");
                // Example: "Data Source=S;Auto Translate=False" becomes "...False;", the index is
                // 14 and the length 20, and Remove(14, 21) leaves "Data Source=S;".
                connectionString = connectionString.Remove(indexAutoTranslate, lengthAutoTranslate + 1);
            }


            // Preparamos la conexion
            SqlConnection cnLogDatabase = new SqlConnection(connectionString);
            cnLogDatabase.Open();
            // Only the 500 highest ids are read; older results are never attached.
            SqlCommand cmdLog = new SqlCommand("select top 500 * from log.etl_test_result order by id desc", cnLogDatabase);
            SqlDataReader dr = cmdLog.ExecuteReader();
            while (dr.Read())
            {
                etl_test_result test = new etl_test_result();
                // Every int.Parse here needs a non-null integer; ExecutionDate is the only column
                // checked for NULL.
                test.id = int.Parse(dr["id"].ToString());
                test.test_name = dr["TestName"].ToString();
                test.category = dr["Category"].ToString();
                test.test_type = dr["TestType"].ToString();
                test.complete_path = dr["CompletePath"].ToString();
                test.actual_differences = int.Parse(dr["ActualDifferences"].ToString());
                test.max_differences = int.Parse(dr["MaxDifferences"].ToString());
                test.tolerance_matrix = dr["ToleranceMatrix"].ToString();
                test.current_error_status = dr["CurrentErrorStatus"].ToString();
                test.current_error_status_desc = dr["CurrentErrorStatusDesc"].ToString();
                test.executed = int.Parse(dr["Executed"].ToString());
                test.expend_time_seconds = int.Parse(dr["ExpendedTimeSeconds"].ToString());
                test.performance_target = int.Parse(dr["PerformanceTarget"].ToString());
                test.n_rows_source = int.Parse(dr["nRowsSource"].ToString());
                test.n_rows_destination = int.Parse(dr["nRowsDestination"].ToString());

                if (!Convert.IsDBNull(dr["ExecutionDate"]))
                {
                    test.execution_date = Convert.ToDateTime(dr["ExecutionDate"]);
                }

                // Extraer vinculo a tabla
                string[] split = dr["ExternalReference"].ToString().Split('#');
                // Example: "12#dbo#My Table" gives project 12, schema "dbo" and table "MyTable". A
                // malformed reference stops at the first failing step; "12#dbo" sets project and
                // schema but no table name, so the test matches no table.
                try
                {
                    test.id_project = int.Parse(split[0]);
                    test.source_schema = split[1];
                    test.source_table_name = split[2].Replace(" ", string.Empty);
                }
                catch (Exception)
                {
                }
                // Fin extraer vinculo a table

                foreach (ModelTable item in tables)
                {
                    // Matching is by name only, ignoring schema, and only against tables, not
                    // views; a name found in two schemas gets the same test object in both.
                    if (item.name == test.source_table_name)
                    {
                        if (item.tests == null)
                        {
                            item.tests = new List<etl_test_result>();
                        }

                        // Only the exact status text "Error" loads messages, and they are reloaded
                        // for each table the test matches.
                        if (test.current_error_status_desc.Equals("Error"))
                        {
                            // A second connection is needed because dr is still open on
                            // cnLogDatabase, and a SqlConnection allows one open reader at a time
                            // unless MARS is enabled.
                            SqlConnection cnLogDatabaseMSG = new SqlConnection(connectionString);
                            cnLogDatabaseMSG.Open();
                            // Joins the result to its messages by test id, which is appended to
                            // the SQL as an integer.
                            SqlCommand cmdLogMSG = new SqlCommand("select idTest, idResult, MessageInformation from log.etl_test_result tr, log.etl_test_result_messages tm" +
                                                                            "\r\n where tr.id=" + test.id + " and tr.id=tm.idTest", cnLogDatabaseMSG);
                            SqlDataReader drMSG = cmdLogMSG.ExecuteReader();
                            List<etl_test_result_message> tmList = new List<etl_test_result_message>();
                            while (drMSG.Read())
                            {
                                etl_test_result_message etrm = new etl_test_result_message();
                                etrm.id_test = int.Parse(drMSG["idTest"].ToString());
                                etrm.id_result = int.Parse(drMSG["idResult"].ToString());
                                etrm.message_information = drMSG["MessageInformation"].ToString();
                                tmList.Add(etrm);

                            }
                            drMSG.Close();
                            cnLogDatabaseMSG.Close();

                            test.etl_test_result_messages = tmList;
                        }

                        // The test is added whether or not it has messages.
                        item.tests.Add(test);
                    }
                }
            }

            dr.Close();
            cnLogDatabase.Close();


        }
    
        /// <summary>
        /// Follows the same two-pass pattern per schema over INFORMATION_SCHEMA.tables through
        /// ODBC, using TABLE_TYPE 'TABLE' for tables and 'VIEW' for views. It uses the cnodbc field
        /// set by the constructor.
        /// </summary>
        public void fillTablesDB2(string schemas)
        {
            // Recorremos cada schema
            foreach (string s in schemas.Split(','))
            {


                OdbcCommand cmd = new OdbcCommand(@"select *
                                                      from INFORMATION_SCHEMA.tables
                                                      where TABLE_TYPE = 'TABLE' AND TABLE_SCHEMA = ?", cnodbc);
                
                cmd.Parameters.AddWithValue("schema", s);
                OdbcDataReader dr = cmd.ExecuteReader();




                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["TABLE_NAME"].ToString();
                    model.owner = dr["TABLE_CATALOG"].ToString();
                    Console.WriteLine("---Obtaining table " + model.name);
                    model.fillTableDB2(cnodbc, model.name);
                    model.isView = false;
                    tables.Add(model);
                }
                dr.Close();

                cmd = new OdbcCommand(@"select *
                                            from INFORMATION_SCHEMA.tables
                                            where TABLE_TYPE = 'VIEW' AND TABLE_SCHEMA = ?", cnodbc);
                cmd.Parameters.AddWithValue("schema", s);
                dr = cmd.ExecuteReader();


                while (dr.Read())
                {
                    ModelTable model = new ModelTable();
                    model.schema = s;
                    model.name = dr["TABLE_NAME"].ToString();
                    // Starts empty; no view text is read by this query.
                    model.viewText = "";
                    model.owner = dr["TABLE_CATALOG"].ToString();
                    Console.WriteLine("---Obtaining view " + model.name);
                    // DB2 views get isView true, so their text is read from SYSCAT.VIEWS.
                    model.isView = true;
                    model.fillTableDB2(cnodbc, model.name);
                    views.Add(model);
                }
                dr.Close();
            }
        }

        /// <summary>
        /// Null until a fillDatabase* method runs; holds base tables only, and fillUnitTests
        /// attaches tests only to these.
        /// </summary>
        public List<ModelTable> tables { get; set;}
        public List<ModelTable> views { get; set; }
        /// <summary>
        /// Filled only on the SQL Server and Oracle paths.
        /// </summary>
        public List<ModelDBFile> files { get; set; }

        public string wiki_url { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Stored as text exactly as the source returns it, such as the pretty-printed size on
        /// PostgreSQL.
        /// </summary>
        public string db_size { get; set; }
        public string owner { get; set; }
        public string dbid { get; set; }
        /// <summary>
        /// Holds the placeholder "No disponible" on PostgreSQL and DB2; status and
        /// compatibility_level are empty on those paths.
        /// </summary>
        public string created { get; set; }
        public string status { get; set; }
        public string compatibility_level { get; set; }
    }
}
