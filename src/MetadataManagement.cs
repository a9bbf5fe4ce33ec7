/*
 * Loads ETL metadata from an MD database, and recent load and test logs from a LOG database, into
 * in-memory lists used to build documentation. The constructor does all of it: it opens cnMD,
 * builds the LOG connection string from md.connections, takes the project name from the database
 * name, and then calls the fill methods in a fixed order. Connections, source, dimension, fact and
 * cube-project data are read through cnMD first. The three log fills run while cnLOG is open,
 * still read configuration through cnMD, and use cnLOG2 for the messages of failing tests. A
 * project id of -1 loads every project, any other value filters most queries, and
 * fillLastExecutionTest finally sets message and error_test.
 */
namespace ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SqlClient;
    using System.Data;
    using System.Configuration;

    /// <summary>
    /// This class oversees getting all the information needed to create the output
    /// documentation from the metadata from the SQL Server scripts
    /// </summary>
    public class MetadataManagement
    {

        // Declare SQLConnections
        SqlConnection cnMD;
        /// <summary>
        /// Connection to the log database, built from the LOG row of md.connections. The
        /// constructor opens it only around the three log fill methods, and each of those keeps its
        /// main reader open on it.
        /// </summary>
        SqlConnection cnLOG;
        /// <summary>
        /// Second connection with the same string as cnLOG. The two test fill methods open it
        /// briefly for each failing test to read that test's messages while their main reader still
        /// holds cnLOG, then close it again before the next row.
        /// </summary>
        SqlConnection cnLOG2;
        #region constructor
        /// <summary>
        /// Does all loading eagerly: once it returns normally, every public list has been filled
        /// and the connections it opened are closed again. An argument of -1 selects every project;
        /// any other value is stored in idActualProject and used as an idProject filter by most of
        /// the fill queries.
        /// </summary>
        public MetadataManagement(int aux_idActualProject)
        {
            this.idActualProject = aux_idActualProject;
            this.wiki_url = "http://www.docs-portal.example/wiki/aba";
            // Taken at construction, so it records when the metadata was read; the property has no
            // setter, so this is its only assignment.
            this.date = DateTime.Now;

            // Declare connection with md database
            string aux_MD_conn = ConfigurationManager.ConnectionStrings["MD"].ToString();
            // cnMD stays open from here until the end of the constructor. Every fill method reads
            // from it. Several readers are left open on it at the same time (for example a row
            // reader and its test queries), so the MD connection string must enable
            // MultipleActiveResultSets.
            cnMD = new SqlConnection(aux_MD_conn);
            
            //Get log connection string
            SqlCommand cmdServerConnectionString = new SqlCommand("select ConnectionString from md.connections where ConnectionType='LOG'", cnMD);
            // cnMD is opened just before its first command. ExecuteScalar returns the first column
            // of the first row, so md.connections must hold a LOG row; if there are several,
            // whichever the server returns first is used.
            cnMD.Open();
            string aux_LOG_conn = cmdServerConnectionString.ExecuteScalar().ToString();
            
            //-->log connection (used in query mode)
            // delete provider from string
            int indexProvider = aux_LOG_conn.ToUpper().IndexOf("PROVIDER");
            // SqlConnection does not accept a Provider keyword, so it is cut out. The length runs
            // from "Provider" up to the next ';', and Remove takes one more character to drop that
            // ';'. Example: "Provider=P;Data Source=S;" gives index 0 and length 10, and removing
            // 11 characters leaves "Data Source=S;".
            int lengthProvider = aux_LOG_conn.ToUpper().Substring(indexProvider).IndexOf(";");
            string aux_provider = aux_LOG_conn.Substring(indexProvider, lengthProvider);
            aux_LOG_conn = aux_LOG_conn.Remove(indexProvider, lengthProvider + 1);

            
            //-->log connection (used in dataset mode)
            // delete autotranslate from string
            int indexAutoTranslate = aux_LOG_conn.ToUpper().IndexOf("AUTO TRANS");
            // Same removal for the "Auto Translate=...;" keyword, where it appears; a string that
            // ends without ';' gets one, so the keyword is removed whole even when it comes last.
            // It runs on the string already stripped of Provider, so the two indexes are computed
            // independently.
            if (indexAutoTranslate >= 0)
            {
                aux_LOG_conn = aux_LOG_conn.TrimEnd(';') + ";";
                // Example: in "Data Source=S;Auto Translate=False" the keyword starts at index 14.
                // Trimming and re-adding ';' only changes the end, so that index stays valid. The
                // length to the new ';' is 20, and removing 21 characters leaves "Data Source=S;".
                int lengthAutoTranslate = aux_LOG_conn.ToUpper().Substring(indexAutoTranslate).IndexOf(";");
                aux_LOG_conn = aux_LOG_conn.Remove(indexAutoTranslate, lengthAutoTranslate + 1);
            }

            // Both log connections share one connection string but are separate objects, so each
            // can carry its own open reader; neither is opened here.
            this.cnLOG = new SqlConnection(aux_LOG_conn);
            this.cnLOG2 = new SqlConnection(aux_LOG_conn);

            // Get database project name
            SqlCommand queryDatabaseName = new SqlCommand("select DB_NAME() as DBName", cnMD);
            SqlDataReader drDatabaseName = queryDatabaseName.ExecuteReader();
            // Get name of project from database name
            while (drDatabaseName.Read())
            {
                string aux_name = drDatabaseName["DBName"].ToString();
                aux_name = aux_name.Trim();
                // The project name is the part of the current database name before its first '_';
                // for example "Sales_MD" gives "Sales". The database name must contain '_'.
                // fillLastExecutionTest later rebuilds "[Sales_MD]" from this Name to reach the
                // metadata tables, so the two must agree.
                int indexName = aux_name.IndexOf("_");
                this.Name = aux_name.Substring(0, indexName);
            }
            // The reader is closed before the fill methods start, so cnMD carries only the readers
            // those methods open themselves.
            drDatabaseName.Close();
            Console.WriteLine("Obtaining metadata...");
            
            //--- Obtener Conexiones
            fillConnectionsMD();
            //--- Obtener filas Source
            //Obtendre les taules segons quins estan amb active: Y a la taula md.extract_phase_info
            fillSourceObjects(idActualProject);
            //--- Obtener filas dimension
            //Obtendre les taules segons quins estan amb active: Y a la taula md.dimensions_load_phase_info
            fillDimObjects(idActualProject);
            //--- Obtener filas facts, v
            //Obtendre les taules segons quins estan amb active: Y a la taula md.load_phase_info
            fillFactObjects(idActualProject);

            //--- Obtener projectes dels Cubs
            fillCubeProjects(idActualProject);

            // cnLOG is opened only now, after every MD-only fill has run. cnMD is closed last,
            // after cnLOG, because fillLogObjects and fillTestLogObjects still read
            // md.Configuration through cnMD while their log readers are open.
            cnLOG.Open();
            //--- Obtener filas de logs sense tests
            fillLogObjects();
            //--- Obtener filas de test's
            fillTestLogObjects();
            //--- Obtener últims test's 
            fillLastExecutionTest();
            cnLOG.Close();

            //Tanquem connexions
            cnMD.Close();
        }


        #endregion

        #region attributes
        /// <summary>
        /// Url of the project 
        /// </summary>
        public string wiki_url { set; get; }
        /// <summary>
        /// Project name
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// Date of documentation generation
        /// </summary>
        public DateTime date { get; }
        /// <summary>
        /// Number of test that has possitive error
        /// </summary>
        public int error_test { set; get; }
        /// <summary>
        /// Message of the control test.
        /// </summary>
        public string message { set; get; }
        /// <summary>
        /// -1 stands for every project; other values restrict the connection, source, dimension,
        /// fact, test-log and cube-project queries to that idProject. The fill methods read it only
        /// during construction, so changing it later does not alter the lists already built.
        /// </summary>
        public int idActualProject { set; get; }
        /// <summary>
        /// List of conections that exist
        /// </summary>
        public List<Connection> Connections { set; get; }
        /// <summary>
        /// List of source objects
        /// </summary>
        public List<extract_phase_info> extract_phase_info_objects { set; get; }
        /// <summary>
        /// List of dimension objects
        /// </summary>
        public List<dimensions_load_phase_info> dim_objects { set; get; }
        /// <summary>
        /// List of fact objects
        /// </summary>
        public List<load_phase_info> fact_objects { set; get; }
        /// <summary>
        /// List of etl objects logs test, including arguments inside table call
        /// </summary>
        public List<etl_test_result> tests_objects { set; get; }
        /// <summary>
        /// List of last test executions
        /// </summary>
        public List<etl_test_result> last_execution_tests { set; get; }
        /// <summary>
        /// List of etl objects logs
        /// </summary>
        public List<etl_table_load_info> etl_objects { set; get; }

        /// <summary>
        /// List of Projects
        /// </summary>
        public List<CubeProject> Projects { set; get; }
        #endregion

        #region methods

        /// <summary>
        /// Appends connection rows to Connections. With -1 it copies every row of md.connections.
        /// Otherwise, for each md.Projects_Connections row of the project, it adds the helper,
        /// staging and warehouse connections that row names, plus every connection of the shared
        /// types LOG, AUX, MNT, SIS and SAS. A project with two such rows therefore gets the shared
        /// connections twice.
        /// </summary>
        private void fillConnectionsMD()
        {     
            Console.WriteLine("   Filling connections...");
            // The list is created only when it is still null, so calls append rather than replace.
            // The constructor calls this once on a fresh instance, so the list starts empty; the
            // source, dimension, fact and log fill methods follow the same pattern.
            if (this.Connections == null)
            {
                this.Connections = new List<Connection>();
            }

            if (this.idActualProject == -1)
            {
                SqlCommand queryConnexions = new SqlCommand("select * from md.connections", cnMD);
                SqlDataReader drConnexions = queryConnexions.ExecuteReader();

                while (drConnexions.Read())
                {
                    Connection con = new Connection();
                    // Each column is read by name and turned into a string; a NULL column becomes
                    // an empty string, because DBNull converts to "".
                    con.connectionId = drConnexions["connectionId"].ToString();
                    con.ConnectionType = drConnexions["ConnectionType"].ToString();
                    con.ConnectionString = drConnexions["ConnectionString"].ToString();
                    con.provider = drConnexions["provider"].ToString();
                    con.Description = drConnexions["Description"].ToString();
                    con.db_schemas = drConnexions["db_schemas"].ToString();
                    con.id = drConnexions["id"].ToString();
                    con.source = drConnexions["source"].ToString();
                    Connections.Add(con);
                }
                drConnexions.Close();
            }
            else
            {
                //Obtenim Helperid i STGid del projecte actual
                SqlCommand queryProject_Conn = new SqlCommand(@"select * from [md].[Projects_Connections] where idProject=" + idActualProject, cnMD);
                // This reader stays open while the per-row connection query below runs on the same
                // cnMD; it is one of the overlapping readers on that connection.
                SqlDataReader drProject_Conn = queryProject_Conn.ExecuteReader();
                while(drProject_Conn.Read())
                {
                    // The three ids are parsed from their text form, so each must hold an integer;
                    // a NULL reads as "" and the conversion throws.
                    int helperId = Convert.ToInt32(drProject_Conn["HelperId"].ToString());
                    int stgId = Convert.ToInt32(drProject_Conn["STGid"].ToString());
                    int dwhId = Convert.ToInt32(drProject_Conn["DWHId"].ToString());

                    // AND binds tighter than OR in SQL, so each type is paired with its own id,
                    // and the final IN clause adds the shared connection types whatever their id.
                    // Example: HelperId 2, STGid 3 and DWHId 4 select HLP 2, STG 3 and DWH 4, plus
                    // every LOG, AUX, MNT, SIS or SAS row.
                    SqlCommand queryConnexions = new SqlCommand(@"select * from md.connections 
                                                        WHERE ConnectionType = 'HLP' and connectionId =" + helperId
                                                    + @"
                                                      or ConnectionType = 'STG' and connectionId =" + stgId
                                                    + @"
                                                      or ConnectionType = 'DWH' and connectionId =" + dwhId
                                                    + @"
                                                      or ConnectionType in ('LOG','AUX','MNT','SIS','SAS')", cnMD);
                    SqlDataReader drConnexions = queryConnexions.ExecuteReader();

                    while (drConnexions.Read())
                    {
                        Connection con = new Connection();
                        con.connectionId = drConnexions["connectionId"].ToString();
                        con.ConnectionType = drConnexions["ConnectionType"].ToString();
                        con.ConnectionString = drConnexions["ConnectionString"].ToString();
                        con.provider = drConnexions["provider"].ToString();
                        con.Description = drConnexions["Description"].ToString();
                        con.db_schemas = drConnexions["db_schemas"].ToString();
                        con.id = drConnexions["id"].ToString();
                        con.source = drConnexions["source"].ToString();
                        Connections.Add(con);
                    }
                    drConnexions.Close();
                }
                drProject_Conn.Close();
            }
        }

        /// <summary>
        /// Builds one extract_phase_info per active source object from a joined result that has one
        /// row per source column. The outer loop starts an object at the current row. The inner
        /// loop consumes rows while the schema-name key stays the same. The rows are ordered by that
        /// key, so all rows of one object are adjacent in the reader.
        /// </summary>
        private void fillSourceObjects(int idActualProject)
        {
            Console.WriteLine("   Filling source objects...");
            // new list
            if (this.extract_phase_info_objects == null)
            {
                this.extract_phase_info_objects = new List<extract_phase_info>();
            }

            //Obtenim companyies de NAV
            SqlCommand queryNavCompanies = new SqlCommand(@"select * from [md].[NavisionCompanies];", cnMD);
            // The company list is read once, before the main query, and reused for every object
            // whose load pattern id is 'NAV'.
            SqlDataReader drNavCompanies = queryNavCompanies.ExecuteReader();

            List<string> listNavCompanies = new List<string>();
            while (drNavCompanies.Read())
            {
                listNavCompanies.Add(drNavCompanies["Company"].ToString());
            }
            drNavCompanies.Close();

            // collect data
            SqlCommand queryRow;
            if (idActualProject == -1)
            {
                // The LEFT JOIN yields one row per source column. An active object with no
                // md.Source_Schema rows gets a single row with NULL column fields, and so one
                // Source_schema made of empty strings. The labels join a prefix to the id; for
                // example HelperId 3 gives "HLP-3". The ORDER BY keeps an object's rows together
                // for the grouping loops below.
                queryRow = new SqlCommand(@"SELECT epi.*,
                                               'HLP-'+CAST(epi.HelperId AS VARCHAR(2)) HelperConnection,
                                               'STG-'+CAST(epi.STGId AS VARCHAR(2)) StagingConnection,
                                               sc.Column_Name,
                                               sc.Destination_Column_Name,
                                               sc.Data_Type,
                                               sc.Destination_Data_Type,
                                               sc.ordinal_position,
                                               lp.*
                                                FROM md.extract_phase_info epi
                                                        LEFT JOIN md.Source_Schema sc ON epi.source_object_schema = table_schema_name
                                                                                        AND epi.source_object_name = sc.Table_Name
                                                                                        AND epi.HelperId = sc.HelperId
                                                                                        and epi.STGId=sc.STGID
                                                        LEFT JOIN md.load_patterns lp ON epi.load_pattern_id = lp.load_pattern_id
                                                WHERE active_for_load = 'Y'
                                                ORDER BY epi.source_object_schema, epi.source_object_name;", cnMD);
            }
            else
            {
                // Same query as the branch above with the extra idProject condition; the two texts
                // must be kept in step when either one is changed.
                queryRow = new SqlCommand(@"SELECT epi.*,
                                               'HLP-'+CAST(epi.HelperId AS VARCHAR(2)) HelperConnection,
                                               'STG-'+CAST(epi.STGId AS VARCHAR(2)) StagingConnection,
                                               sc.Column_Name,
                                               sc.Destination_Column_Name,
                                               sc.Data_Type,
                                               sc.Destination_Data_Type,
                                               sc.ordinal_position,
                                               lp.*
                                                FROM md.extract_phase_info epi
                                                        LEFT JOIN md.Source_Schema sc ON epi.source_object_schema = table_schema_name
                                                                                        AND epi.source_object_name = sc.Table_Name
                                                                                        AND epi.HelperId = sc.HelperId
                                                                                        and epi.STGId=sc.STGID
                                                        LEFT JOIN md.load_patterns lp ON epi.load_pattern_id = lp.load_pattern_id
                                                WHERE active_for_load = 'Y' and idProject=" + this.idActualProject + @"
                                                ORDER BY epi.source_object_schema, epi.source_object_name;", cnMD);
            }
            // This reader stays open for the whole method while the key, test and column queries
            // for each object run on cnMD.
            SqlDataReader drRow = queryRow.ExecuteReader();
            #region each source object
            // Holds the "schema-name" key of the object whose rows are being consumed; an empty
            // string means no object has been started yet.
            string aux_name = "";
            // recollim la primera fila
            bool hasRows = drRow.Read();
            // On each pass drRow sits on the first row of a new object, because the inner loop
            // below stops either at the end of the data or on the first row of the next key.
            while (hasRows)
            {
                // new object
                extract_phase_info s_object = new extract_phase_info();
                s_object.source_object_schema = drRow["source_object_schema"].ToString();
                s_object.source_object_name = drRow["source_object_name"].ToString();
                s_object.destination_table_Schema = drRow["destination_table_Schema"].ToString();
                s_object.destination_table_name = drRow["destination_table_name"].ToString();
                s_object.load_pattern_id = drRow["load_pattern_id"].ToString();
                s_object.active_for_load = drRow["active_for_load"].ToString();
                s_object.active_for_creation = drRow["active_for_creation"].ToString();
                s_object.source_type_id = drRow["source_type_id"].ToString();
                s_object.primary_key_columns = drRow["primary_key_columns"].ToString();
                // Posar la primary key amb els corresponents separadors
                List<string> pk = drRow["primary_key_columns"].ToString().Split(',').Select(i => i.Trim()).ToList();
                s_object.primary_key_columns_for_testing = "";
                // Several key columns are joined back with ',' after trimming, without brackets.
                // Example: "A, B ,C" becomes ["A","B","C"] and then "A,B,C".
                if (pk.Count > 1)
                {
                    foreach (string p in pk)
                    {
                        if (pk.IndexOf(p) == pk.Count - 1)
                        {
                            s_object.primary_key_columns_for_testing += p;
                        }
                        else
                        {
                            s_object.primary_key_columns_for_testing += p + ",";
                        }
                    }
                }
                else
                {
                    // A single key column is wrapped in brackets, using the stored untrimmed text:
                    // "Id" becomes "[Id]". When there is no key, the code falls through to a query
                    // that lists the object's columns instead.
                    if (pk[0] != "")
                    {
                        s_object.primary_key_columns_for_testing = ("[" + s_object.primary_key_columns + "]");
                    }
                    else
                    {
                        // The query lists every column of the object except SYS_CHANGE_VERSION.
                        // Timestamp and rowversion columns become a bigint cast that keeps their
                        // name, columns with an unchanged type are only bracket-quoted, and
                        // changed ones get an alias of "old" plus the name. FOR XML PATH('')
                        // concatenates the pieces and STUFF drops the leading ','. Example: Id
                        // int→int and Name varchar→nvarchar give "[Id],[Name] as oldName".
                        SqlCommand queryPKTesting = new SqlCommand(@"select stuff(( select ','+ case when Column_Name='timestamp' then 'cast(timestamp as bigint) timestamp' 
                                                        when Data_Type='timestamp' then 'cast('+Column_Name+' as bigint) ' +Column_Name
                                                        when Data_Type='rowversion' then 'cast('+Column_Name+' as bigint) ' +Column_Name
                                                        else
							                                                                                    case when Destination_Data_Type=Data_Type 
							                                                                                        then quotename(column_name)
						                                                                                        else quotename(column_name) + ' as old'+column_name
							                                                                                    end  
							                                                                                end
                                                from md.Source_Schema 
                                                WHERE 
                                                    Column_Name != 'SYS_CHANGE_VERSION' and
                                                    table_Schema_name=@pk_schema 
                                                    and table_name=@pk_name 
                                                    and stgid=@pk_stgid
                                                    and helperid=@pk_helperid
                                                    for xml path('')),1,1,'') list ", cnMD);
                        queryPKTesting.Parameters.AddWithValue("@pk_schema", drRow["source_object_schema"].ToString());
                        queryPKTesting.Parameters.AddWithValue("@pk_name", drRow["source_object_name"].ToString());
                        queryPKTesting.Parameters.AddWithValue("@pk_stgid", drRow["STGid"]);
                        queryPKTesting.Parameters.AddWithValue("@pk_helperid", drRow["HelperId"]);
                        SqlDataReader drPKTesting = queryPKTesting.ExecuteReader();

                        DataTable t = new DataTable();
                        t.Load(drPKTesting);

                        // Loading the reader into a DataTable reads it fully and closes it. The
                        // outer SELECT has no FROM, so it returns exactly one row; when no column
                        // matches, its value is NULL and the field becomes an empty string.
                        s_object.primary_key_columns_for_testing = t.Rows[0][0].ToString();
                    }
                }

                s_object.incremental_column_name = drRow["incremental_column_name"].ToString();
                s_object.HelperId = drRow["HelperId"].ToString();
                s_object.Create_SK_in_Staging = drRow["Create_SK_in_Staging"].ToString();
                s_object.OrderGroup = drRow["OrderGroup"].ToString();
                s_object.Active_for_orquestator = drRow["Active_for_orquestator"].ToString();
                s_object.Detect_Deletes = drRow["Detect_Deletes"].ToString();
                s_object.load_pattern = drRow["load_pattern"].ToString();
                s_object.SchemaVariable = drRow["SchemaVariable"].ToString();
                s_object.HelperName = drRow["HelperConnection"].ToString();
                s_object.StagingName = drRow["StagingConnection"].ToString();
                int idProject;
                // TryParse sets the out value to 0 when the text is empty or not a number, so a
                // NULL IdProject or STGid is stored as 0 instead of raising an error.
                Int32.TryParse(drRow["IdProject"].ToString(), out idProject);
                s_object.iDProject = idProject;
                int stgId;
                Int32.TryParse(drRow["STGid"].ToString(), out stgId);
                s_object.STGId = stgId;

                // new source schema list
                s_object.Source_schemas = new List<Source_schema>();
                string navision_table_name = "";
                // For the 'NAV' pattern, navision_count holds a SQL expression that adds up the
                // row counts of the object's table in each company. The table part is the text
                // after the first '$' in the object name, or the whole name when it has no '$'.
                // Example: schema dbo, name "A$Item" and companies X and Y give " (select count(*)
                // from [dbo].[X$Item]) + (select count(*) from [dbo].[Y$Item])". An empty company
                // list gives "".
                if (drRow["load_pattern_id"].ToString() == "NAV")
                {
                    string navision_count = "";
                    foreach (string c in listNavCompanies)
                    {
                        navision_table_name = drRow["source_object_name"].ToString();
                        int indexCompany = navision_table_name.IndexOf("$");
                        navision_table_name = navision_table_name.Substring(indexCompany + 1);
                        if (listNavCompanies.IndexOf(c) == listNavCompanies.Count - 1)
                        {
                            navision_count += " (select count(*) from [" + drRow["source_object_schema"].ToString() + "].[" + c + "$" + navision_table_name + "])";
                        }
                        else
                        {
                            navision_count += " (select count(*) from [" + drRow["source_object_schema"].ToString() + "].[" + c + "$" + navision_table_name + "]) " + "+";
                        }
                    }
                    s_object.navision_count = navision_count;
                }


                // The object is added to the list before its tests and columns are filled; the
                // list holds a reference, so the later additions still show in it.
                extract_phase_info_objects.Add(s_object);


                #region test's per source object
                // new list
                s_object.tests_extract_phase_info = new List<test_extract_phase_info>();

                // collect test'ts
                SqlCommand queryRow_t = new SqlCommand(@"SELECT *
                                                        FROM md.test_extract_phase_info
                                                        WHERE Source_Object_Schema = @soc
                                                              AND Source_Object_name = @son and Helperid=@hlpid and STGID=@stgid; ", cnMD);
                queryRow_t.Parameters.Add("soc", SqlDbType.NVarChar).Value = drRow["source_object_schema"].ToString();
                queryRow_t.Parameters.Add("son", SqlDbType.NVarChar).Value = drRow["source_object_name"].ToString();
                queryRow_t.Parameters.Add("STGId", SqlDbType.Int).Value = s_object.STGId;
                // HelperId is parsed with int.Parse, so the object's HelperId must hold an integer
                // at this point.
                queryRow_t.Parameters.Add("hlpid", SqlDbType.Int).Value = int.Parse(s_object.HelperId);
                SqlDataReader drRow_t = queryRow_t.ExecuteReader();
                while (drRow_t.Read())
                {
                    // new object
                    test_extract_phase_info t_object = new test_extract_phase_info();
                    t_object.Source_Object_Schema = drRow_t["Source_Object_Schema"].ToString();
                    t_object.Source_Object_name = drRow_t["Source_Object_name"].ToString();
                    t_object.daily_test = drRow_t["Daily_test"].ToString();
                    t_object.production_test = drRow_t["Production_test"].ToString();
                    t_object.Test_Type_ID = drRow_t["Test_Type_ID"].ToString();
                    t_object.Where_Condition = drRow_t["Where_Condition"].ToString();
                    t_object.GroupBy_Condition = drRow_t["GroupBy_Condition"].ToString();
                    t_object.Aggregate_Condition = drRow_t["Aggregate_Condition"].ToString();                    
                    t_object.important_table = drRow_t["important_table"].ToString();
                    
                    int testHelperId;
                    // The helper and staging ids of each test come from the object's row in drRow,
                    // not from the test row, so every test of an object carries the object's ids;
                    // a non-numeric value becomes 0.
                    Int32.TryParse(drRow["HelperID"].ToString(), out testHelperId);
                    t_object.HelperID = testHelperId;
                    int testStgId;
                    Int32.TryParse(drRow["STGid"].ToString(), out testStgId);
                    t_object.STGId = testStgId;

                    s_object.tests_extract_phase_info.Add(t_object);

                }
                drRow_t.Close();
                #endregion

                // next
                if (aux_name == "")
                {
                    // For the first object the key is set from the current row. For later objects
                    // the inner loop has already moved aux_name to this object's key, so
                    // sameObject is true on entry and at least one row becomes a Source_schema
                    // before the loop can stop.
                    aux_name = drRow["source_object_schema"].ToString() + "-" + drRow["source_object_name"].ToString();
                }
                bool sameObject = (aux_name == drRow["source_object_schema"].ToString() + "-" + drRow["source_object_name"].ToString());
                while (sameObject && hasRows)
                {
                    #region source schema per source object
                    Source_schema s_schema = new Source_schema();
                    s_schema.HelperId = drRow["HelperId"].ToString();
                    s_schema.table_schema_name = drRow["source_object_schema"].ToString();
                    s_schema.Table_Name = drRow["source_object_name"].ToString();
                    s_schema.Column_Name = drRow["Column_Name"].ToString();
                    s_schema.Destination_Column_Name = drRow["Destination_Column_Name"].ToString();
                    s_schema.Data_Type = drRow["Data_Type"].ToString();
                    s_schema.Destination_Data_Type = drRow["Destination_Data_Type"].ToString();
                    // The comparison is exact and case-sensitive: "int" against "INT" counts as
                    // different, while two empty values, as on a row without a column match, count
                    // as equal.
                    if (s_schema.Data_Type.Equals(s_schema.Destination_Data_Type))
                    {
                        s_schema.Different_Data_Type = false;
                    }
                    else
                    {
                        s_schema.Different_Data_Type = true;
                    }
                    s_schema.ordinal_position = drRow["ordinal_position"].ToString();
                    s_object.Source_schemas.Add(s_schema);
                    #endregion


                    #region next row
                    // Reading past the last row sets hasRows to false, which ends both this loop
                    // and the outer one.
                    hasRows = drRow.Read();
                    if (hasRows)
                    {
                        // sameObject is computed against the previous key before aux_name moves to
                        // the new one. When a new object starts, the inner loop exits with aux_name
                        // already set to that object's key, so the next outer pass matches at
                        // once.
                        sameObject = (aux_name == drRow["source_object_schema"].ToString() + "-" + drRow["source_object_name"].ToString());
                        aux_name = drRow["source_object_schema"].ToString() + "-" + drRow["source_object_name"].ToString();
                    }
                    #endregion
                }
            }
            #endregion
            drRow.Close();
        }

        /// <summary>
        /// Builds dimensions from a join with one row per dimension column. The inner loop takes
        /// rows while the column's table name equals the dimension's source table name; the rows are
        /// ordered by that name, so the rows of one dimension are adjacent.
        /// </summary>
        private void fillDimObjects(int idActualProject)
        {
            Console.WriteLine("   Filling dim objects...");
            // new list
            if (this.dim_objects == null)
            {
                this.dim_objects = new List<dimensions_load_phase_info>();
            }

            // collect data
            SqlCommand queryRow;
            if (idActualProject == -1)
            {
                // Both schema columns are the literal 'etl' on every row. The LEFT JOINs give one
                // row per dimension column, or a single row with NULL column fields for a
                // dimension without columns. scd.* supplies TypeDescription for the column's
                // change type.
                queryRow = new SqlCommand(@"select dlp.*,N'etl' source_schema,N'etl' schema_col, col.source_table_name as table_name_col, col.source_column_name, col.changeType, scd.* 
		                                    from md.dimensions_load_phase_info dlp 
		                                    left join md.dimensions_load_phase_info_columns col on dlp.source_table_name = col.source_table_name 
		                                    left join md.SCD_Types scd on scd.idType = col.changeType 
		                                    order by dlp.source_table_name
	                                     ", cnMD);
            }
            else
            {
                // Same query as the branch above with the idProject filter; the two texts must be
                // changed together.
                queryRow = new SqlCommand(@"select dlp.*,N'etl' source_schema,N'etl' schema_col, col.source_table_name as table_name_col, col.source_column_name, col.changeType, scd.* 
		                                    from md.dimensions_load_phase_info dlp 
		                                    left join md.dimensions_load_phase_info_columns col on dlp.source_table_name = col.source_table_name 
		                                    left join md.SCD_Types scd on scd.idType = col.changeType where dlp.idProject=" + this.idActualProject + @"
		                                    order by dlp.source_table_name
	                                     ", cnMD);
            }
            SqlDataReader drRow = queryRow.ExecuteReader();
            #region each dimension
            // recollim la primera fila
            bool hasRows = drRow.Read();
            // Each pass starts on the first row of a dimension; the inner loop leaves drRow on the
            // next dimension's first row or past the end.
            while (hasRows)
            {
                // new object
                dimensions_load_phase_info dim_object = new dimensions_load_phase_info();
                dim_object.source_schema = drRow["source_schema"].ToString();
                dim_object.source_table_name = drRow["source_table_name"].ToString();
                dim_object.destination_table_name = drRow["destination_table_name"].ToString();
                dim_object.active_for_creation = drRow["active_for_creation"].ToString();
                dim_object.active_for_load = drRow["active_for_load"].ToString();
                dim_object.primary_key_columns = drRow["primary_key_columns"].ToString();
                dim_object.Detect_Deletes = drRow["Detect_Deletes"].ToString();
                dim_object.OrderGroup = drRow["OrderGroup"].ToString();
                // The dimension's ids and project are kept as strings here rather than parsed, so
                // NULL values simply become empty strings.
                dim_object.STGId = drRow["STGId"].ToString();
                dim_object.DWHId = drRow["DWHId"].ToString();
                dim_object.IdProject = drRow["IdProject"].ToString();
                // new dim columns list
                dim_object.dim_columns = new List<dimensions_load_phase_info_columns>();
                // Added before its columns are collected; the columns list is filled through the
                // same reference.
                dim_objects.Add(dim_object);
                #region columns per dimension
                // next
                while (hasRows)
                {
                    dimensions_load_phase_info_columns dim_col = new dimensions_load_phase_info_columns();
                    dim_col.source_table_name = drRow["table_name_col"].ToString();
                    // A mismatch means the row belongs to the next dimension. Breaking without
                    // reading leaves that row for the next outer pass. A dimension with no column
                    // rows has a NULL (empty) table_name_col, which never matches; its own row is
                    // read past so the next outer pass starts on the next dimension.
                    if (dim_object.source_table_name != dim_col.source_table_name)
                    {
                        if (dim_object.dim_columns.Count == 0)
                        {
                            hasRows = drRow.Read();
                        }
                        break;
                    }
                    dim_col.source_schema = drRow["schema_col"].ToString();
                    dim_col.source_column_name = drRow["source_column_name"].ToString();
                    dim_col.changeType = drRow["changeType"].ToString();
                    // TypeDescription comes from the SCD_Types join and is empty when the change
                    // type has no matching idType.
                    dim_col.type_description = drRow["TypeDescription"].ToString();

                    // afegim el dim_col a la llista
                    dim_object.dim_columns.Add(dim_col);

                    #region next row
                    hasRows = drRow.Read();
                    #endregion
                }
                #endregion

            }
            #endregion
            drRow.Close();
        }

        /// <summary>
        /// Builds one load_phase_info per row of md.load_phase_info, filtered only by project.
        /// Unlike the source query, there is no active_for_load condition and no join, so each row
        /// is a whole fact. All fields are stored as strings, with NULLs as "".
        /// </summary>
        private void fillFactObjects(int idActualProject)
        {
            Console.WriteLine("   Filling fact objects...");
            // new list
            if (this.fact_objects == null)
            {
                this.fact_objects = new List<load_phase_info>();
            }

            // collect data
            SqlCommand queryRow;
            if (idActualProject == -1)
            {
                queryRow = new SqlCommand("select * from md.load_phase_info", cnMD);
            }
            else
            {
                queryRow = new SqlCommand("select * from md.load_phase_info where idProject=" + this.idActualProject + "", cnMD);
            }
            SqlDataReader drRow = queryRow.ExecuteReader();

            while (drRow.Read())
            {
                // new object
                load_phase_info fact_object = new load_phase_info();
                fact_object.source_table_name = drRow["source_table_name"].ToString();
                fact_object.destination_table_name = drRow["destination_table_name"].ToString();
                fact_object.active_for_creation = drRow["active_for_creation"].ToString();
                fact_object.active_for_load = drRow["active_for_load"].ToString();
                fact_object.primary_key_columns = drRow["primary_key_columns"].ToString();
                // The column Detect_Deletes goes into the property DetectDeletes; every other
                // column maps to a property of the same name.
                fact_object.DetectDeletes = drRow["Detect_Deletes"].ToString();
                fact_object.snapshotbehaviour = drRow["snapshotbehaviour"].ToString();
                fact_object.snapshotColumnName = drRow["snapshotColumnName"].ToString();
                fact_object.OrderGroup = drRow["OrderGroup"].ToString();
                fact_object.UpdateSkWhenBKChange = drRow["UpdateSkWhenBKChange"].ToString();
                fact_object.STGId = drRow["STGId"].ToString();
                 fact_object.DWHId = drRow["DWHId"].ToString();
                 fact_object.IdProject = drRow["IdProject"].ToString();
                fact_objects.Add(fact_object);
            }
            drRow.Close();

        }

        /// <summary>
        /// Reads the newest rows of log.etl_table_load_info through cnLOG, with no project filter,
        /// and splits each row's $xcs text into row counts and package details. The number of rows
        /// comes from md.Configuration, read through cnMD.
        /// </summary>
        private void fillLogObjects()
        {

            #region get number of logs in etl_table_load_info to take
            // collect data
            int top_log = 500;
            // Any failure while reading the configured count, such as a missing column or a NULL
            // value that cannot be converted, is swallowed and the default of 500 stays. An empty
            // configuration table also leaves 500.
            try
            {
                SqlCommand queryconfig = new SqlCommand("select top(1) Documentator_logs from md.Configuration", cnMD);
                SqlDataReader drconfig = queryconfig.ExecuteReader();
                while (drconfig.Read())
                {
                    top_log = Convert.ToInt32(drconfig["Documentator_logs"].ToString());
                }
                drconfig.Close();
            }
            catch 
            {
            }
            #endregion

            Console.WriteLine("   Filling log objects...");
            // new list
            if (this.etl_objects == null)
            {
                this.etl_objects = new List<etl_table_load_info>();
            }

            // collect data
            SqlCommand queryRow = new SqlCommand("select top " + top_log + " * from log.etl_table_load_info order by id desc", cnLOG);
            SqlDataReader drRow = queryRow.ExecuteReader();

            // The closing tags act as one set of separators, so each piece is the text that comes
            // before a tag. Fields are then assigned by position, not by which tag ended the
            // piece.
            var delimiters = new string[] { "</inserted_rows>", "</updated_rows>", "</deleted_rows>", 
                                            "</ProjectName>", "</PackageName>", "</HLPId>", "</STGId>" };
            while (drRow.Read())
            {
                // new object
                etl_table_load_info etl_object = new etl_table_load_info();
                etl_object.id = Convert.ToInt32(drRow["id"].ToString());
                etl_object.schema_name = drRow["schema_name"].ToString();
                etl_object.table_name = drRow["table_name"].ToString();
                etl_object.type = drRow["type"].ToString();
                etl_object.ssis_server_execution_id = drRow["ssis_server_execution_id"].ToString();
                // start_date must be non-null; end_date keeps its default when the column is NULL.
                etl_object.start_date = Convert.ToDateTime(drRow["start_date"]);
                if (!(drRow["end_date"] is DBNull))
                {
                    etl_object.end_date = Convert.ToDateTime(drRow["end_date"]);
                }
                etl_object.status = drRow["status"].ToString();
                etl_object.loaded_by = drRow["loaded_by"].ToString();
                
                etl_object.xcs = drRow["$xcs"].ToString();
                // Example: a value that contains the first three closing tags splits into four
                // pieces, the last being the text after the third tag, so the four-piece branch
                // fills inserted, updated and deleted rows.
                string[] substrings = etl_object.xcs.Split(delimiters, StringSplitOptions.None);
                // The branch is chosen by piece count: 2 pieces fill inserted,
                // 3 inserted and updated, 4 the first three fields, 5–6 the first five fields, and
                // 7–8 all seven. A value with no delimiter gives one piece and fills nothing.
                if (substrings.Length > 1 && substrings.Length < 3)
                {
                    etl_object.inserted_rows = substrings[0];
                }
                else if (substrings.Length > 1 && substrings.Length < 4)
                {
                    etl_object.inserted_rows = substrings[0];
                    etl_object.updated_rows = substrings[1];
                }
                else if (substrings.Length > 1 && substrings.Length < 5)
                {
                    etl_object.inserted_rows = substrings[0];
                    etl_object.updated_rows = substrings[1];
                    etl_object.deleted_rows = substrings[2];
                }
                else if (substrings.Length > 1 && substrings.Length < 7)
                {
                    etl_object.inserted_rows = substrings[0];
                    etl_object.updated_rows = substrings[1];
                    etl_object.deleted_rows = substrings[2];
                    etl_object.project_name = substrings[3];
                    etl_object.package_name = substrings[4];
                }
                else if (substrings.Length > 1 && substrings.Length < 9)
                {
                    etl_object.inserted_rows = substrings[0];
                    etl_object.updated_rows = substrings[1];
                    etl_object.deleted_rows = substrings[2];
                    etl_object.project_name = substrings[3];
                    etl_object.package_name = substrings[4];
                    etl_object.HLPId = substrings[5];
                    etl_object.STGId = substrings[6];
                }

                etl_objects.Add(etl_object);
            }
            drRow.Close();
        }

        /// <summary>
        /// Works like fillLogObjects but for log.etl_test_result, with its own configured count
        /// taken from Documentator_unitTest and a default of 500. For a specific project, the query
        /// keeps rows whose ExternalReference starts with that project id before the first '#'.
        /// Rows whose status description is "Error" also get their messages loaded through cnLOG2.
        /// </summary>
        private void fillTestLogObjects()
        {
            #region get number of logs in etl_test_result
            // collect data
            int top_test_log = 500;
            try
            {
                SqlCommand queryconfig = new SqlCommand("select top(1) [Documentator_unitTest] from md.Configuration", cnMD);
                SqlDataReader drconfig = queryconfig.ExecuteReader();
                while (drconfig.Read())
                {
                    top_test_log = Convert.ToInt32(drconfig["Documentator_unitTest"].ToString());
                }
                drconfig.Close();
            }
            catch 
            {
            }
            #endregion


            Console.WriteLine("   Filling test log objects...");
            // new list
            if (this.tests_objects == null)
            {
                this.tests_objects = new List<etl_test_result>();
            }

            // collect data
            SqlCommand queryRow;
            if (this.idActualProject == -1)
            {
                queryRow = new SqlCommand("select top " + top_test_log + " * from log.etl_test_result order by id desc", cnLOG);
            }
            else
            {
                // The SUBSTRING takes the text before the first '#'. Example: "12#dbo#Orders" has
                // '#' at position 3, so the length is 2 and the prefix "12" is compared with the
                // project id. With no '#', CHARINDEX is 0, the length is 0 and the prefix is an
                // empty string.
                queryRow = new SqlCommand("select top " + top_test_log + " * from log.etl_test_result where SUBSTRING(ExternalReference,1,CHARINDEX('#', externalreference,1)- iif(CHARINDEX('#', externalreference,1)=0,0, 1))=" + this.idActualProject + " order by id desc", cnLOG);
            }
            
            SqlDataReader drRow = queryRow.ExecuteReader();

            while (drRow.Read())
            {
                // new object
                etl_test_result test_log_object = new etl_test_result();
                test_log_object.id = int.Parse(drRow["id"].ToString());
                test_log_object.test_name = drRow["TestName"].ToString();
                test_log_object.category = drRow["Category"].ToString();
                test_log_object.test_type = drRow["TestType"].ToString();
                // ExternalReference must have at least three '#'-separated parts with a numeric
                // first part, or parsing or indexing throws here; fillLastExecutionTest guards the
                // same step with a try block. Example: "12#dbo#Order Lines" gives project 12,
                // schema "dbo" and table "OrderLines", with the spaces removed.
                string[] split = drRow["ExternalReference"].ToString().Split('#');
                test_log_object.id_project = int.Parse(split[0]);
                test_log_object.source_schema = split[1];
                test_log_object.source_table_name = split[2].Replace(" ", string.Empty);
                test_log_object.complete_path = drRow["CompletePath"].ToString();
                // These numeric columns are parsed from text, so each must be non-null and hold
                // integer text.
                test_log_object.actual_differences = int.Parse(drRow["ActualDifferences"].ToString());
                test_log_object.max_differences = int.Parse(drRow["MaxDifferences"].ToString());
                test_log_object.tolerance_matrix = drRow["ToleranceMatrix"].ToString();
                test_log_object.current_error_status = drRow["CurrentErrorStatus"].ToString();
                test_log_object.current_error_status_desc = drRow["CurrentErrorStatusDesc"].ToString();
                test_log_object.executed = int.Parse(drRow["Executed"].ToString());
                test_log_object.expend_time_seconds = int.Parse(drRow["ExpendedTimeSeconds"].ToString());
                test_log_object.performance_target = int.Parse(drRow["PerformanceTarget"].ToString());
                test_log_object.n_rows_source = int.Parse(drRow["nRowsSource"].ToString());
                test_log_object.n_rows_destination = int.Parse(drRow["nRowsDestination"].ToString());
                // ExecutionDate is optional; a NULL leaves execution_date at its default.
                if (!Convert.IsDBNull(drRow["ExecutionDate"])){
                test_log_object.execution_date = Convert.ToDateTime(drRow["ExecutionDate"]);
                }

                // Only a description exactly equal to "Error", case-sensitive, triggers the
                // message read. cnLOG2 is used because drRow still holds cnLOG. It is opened and
                // closed around each failing test, so the one connection serves them in turn.
                if (test_log_object.current_error_status_desc.Equals("Error"))
                {
                    cnLOG2.Open();
                    // collect data
                    SqlCommand queryRows = new SqlCommand(@"select idTest, idResult, MessageInformation from log.etl_test_result tr, log.etl_test_result_messages tm
                                                                            where tr.id=" + test_log_object.id + " and tr.id=tm.idTest", cnLOG2);
                    SqlDataReader drRows = queryRows.ExecuteReader();
                    List<etl_test_result_message> aux_etl_test_result_messages = new List<etl_test_result_message>();
                    while (drRows.Read())
                    {
                        // new row
                        etl_test_result_message aux_etl_test_result_message = new etl_test_result_message();
                        aux_etl_test_result_message.id_test = int.Parse(drRows["idTest"].ToString());
                        aux_etl_test_result_message.id_result = int.Parse(drRows["idResult"].ToString());
                        aux_etl_test_result_message.message_information = drRows["MessageInformation"].ToString();
                        //add row to table
                        aux_etl_test_result_messages.Add(aux_etl_test_result_message);
                    }
                    drRows.Close();
                    cnLOG2.Close();
                    test_log_object.etl_test_result_messages = aux_etl_test_result_messages;
                }
                tests_objects.Add(test_log_object);

            }
            drRow.Close();

        }
        /// <summary>
        /// Reads every row of log.etl_test_result, with no TOP and no project filter, into
        /// last_execution_tests and attaches error messages the same way the test log fill does. It
        /// then sets error_test and message from the results. It needs Name, set by the
        /// constructor, to reach the metadata database "&lt;Name&gt;_MD", and it needs cnLOG to be
        /// open.
        /// </summary>
        private void fillLastExecutionTest()
        {
            if (this.last_execution_tests == null)
            {
                this.last_execution_tests = new List<etl_test_result>();
            }


            // collect data
            SqlCommand queryRow = new SqlCommand(@"select ts.*, tepi.important_table from [log].etl_test_result ts
                              left join [" + this.Name + @"_MD].[md].[test_extract_phase_info] tepi ON ts.TestName like '%' + replace(tepi.Source_Object_name, '%', '[%]') + '%'
                              and ts.TestName like '%' + replace(tepi.Test_Type_ID, '%', '[%]') + '%'
                              group by ts.id, ts.TestName, ts.ExecutionDate, ts.CurrentErrorStatusDesc, ts.executed, ts.Category, ts.testType, ts.ExternalReference, 
							  ts.CompletePath, ts.ActualDifferences, ts.MaxDifferences, ts.ToleranceMatrix, ts.CurrentErrorStatus, ts.CurrentErrorStatusdesc, 
							  ts.Executed, ts.ExpendedTimeSeconds, ts.PerformanceTarget, ts.nRowsSource, ts.nRowsDestination, tepi.important_table
                              order by id desc", cnLOG);
            // The join matches a metadata row when TestName contains both its source object name
            // and its test type id; any '%' in those values is escaped as '[%]' so it matches
            // literally. The GROUP BY over the listed columns collapses duplicate matches, but a
            // test matched by rows with different important_table values still appears once per
            // value. Example: Name "Sales" gives the database [Sales_MD].
            SqlDataReader drRow = queryRow.ExecuteReader();
            // Holds the joined important_table flag of the current row; it is empty when no
            // metadata row matched.
            string aux_important_table;
            while (drRow.Read())
            {
                etl_test_result last_test_log_object = new etl_test_result();
                last_test_log_object.id = int.Parse(drRow["id"].ToString());
                last_test_log_object.test_name = drRow["TestName"].ToString();
                if (!Convert.IsDBNull(drRow["ExecutionDate"]))
                {
                    last_test_log_object.execution_date = Convert.ToDateTime(drRow["ExecutionDate"]);
                }
                aux_important_table = drRow["important_table"].ToString();
                last_test_log_object.category = drRow["Category"].ToString();
                last_test_log_object.test_type = drRow["TestType"].ToString();
                string[] split = drRow["ExternalReference"].ToString().Split('#');
                // A malformed ExternalReference is tolerated here: fields are set in order until
                // one fails, and the rest keep their defaults. Example: "12#dbo" sets project 12
                // and schema "dbo" but leaves source_table_name unset.
                try
                {
                    last_test_log_object.id_project = int.Parse(split[0]);
                    last_test_log_object.source_schema = split[1];
                    last_test_log_object.source_table_name = split[2].Replace(" ", string.Empty);
                }
                catch (Exception)
                {

                }
                last_test_log_object.complete_path = drRow["CompletePath"].ToString();
                // Unlike the reference fields, these numeric columns are not guarded and must
                // still parse as integers.
                last_test_log_object.actual_differences = int.Parse(drRow["ActualDifferences"].ToString());
                last_test_log_object.max_differences = int.Parse(drRow["MaxDifferences"].ToString());
                last_test_log_object.tolerance_matrix = drRow["ToleranceMatrix"].ToString();
                last_test_log_object.current_error_status = drRow["CurrentErrorStatus"].ToString();
                last_test_log_object.current_error_status_desc = drRow["CurrentErrorStatusDesc"].ToString();
                last_test_log_object.executed = int.Parse(drRow["Executed"].ToString());
                last_test_log_object.expend_time_seconds = int.Parse(drRow["ExpendedTimeSeconds"].ToString());
                last_test_log_object.performance_target = int.Parse(drRow["PerformanceTarget"].ToString());
                last_test_log_object.n_rows_source = int.Parse(drRow["nRowsSource"].ToString());
                last_test_log_object.n_rows_destination = int.Parse(drRow["nRowsDestination"].ToString());


                // A failing test on a table flagged "Y" sets the strongest message. Once it is
                // set, message is no longer null, so the count-based choice at the end of the
                // method leaves it alone.
                if (aux_important_table == "Y" && last_test_log_object.current_error_status_desc == "Error")
                {
                    message = "ERROR. Se han encontrado errores en tablas importantes.";
                }
                if (last_test_log_object.current_error_status_desc.Equals("Error"))
                {
                    // As in fillTestLogObjects, cnLOG2 is opened for each failing test because
                    // drRow keeps cnLOG busy.
                    cnLOG2.Open();
                    // collect data
                    SqlCommand queryRows = new SqlCommand(@"select idTest, idResult, MessageInformation from log.etl_test_result tr, log.etl_test_result_messages tm
                                                                            where tr.id=" + last_test_log_object.id + " and tr.id=tm.idTest", cnLOG2);
                    SqlDataReader drRows = queryRows.ExecuteReader();
                    List<etl_test_result_message> aux_etl_test_result_messages = new List<etl_test_result_message>();
                    while (drRows.Read())
                    {
                        // new row
                        etl_test_result_message aux_etl_test_result_message = new etl_test_result_message();
                        aux_etl_test_result_message.id_test = int.Parse(drRows["idTest"].ToString());
                        aux_etl_test_result_message.id_result = int.Parse(drRows["idResult"].ToString());
                        aux_etl_test_result_message.message_information = drRows["MessageInformation"].ToString();
                        //add row to table
                        aux_etl_test_result_messages.Add(aux_etl_test_result_message);
                    }
                    drRows.Close();
                    cnLOG2.Close();
                    last_test_log_object.etl_test_result_messages = aux_etl_test_result_messages;
                }
                last_execution_tests.Add(last_test_log_object);

            }
            drRow.Close();

            // The count covers the whole table, not one project. COUNT always returns one row, so
            // error_test is assigned exactly once.
            SqlCommand queryRow_error = new SqlCommand(@"select count(CurrentErrorStatusDesc)as Errors FROM [log].[etl_test_result] 
                                                        where CurrentErrorStatusDesc = 'Error'", cnLOG);
            SqlDataReader dr_error = queryRow_error.ExecuteReader();
            while (dr_error.Read())
            {
                error_test = Convert.ToInt32(dr_error["Errors"]);
            }
            dr_error.Close();
            // message is chosen from the count only when no important-table error has set it.
            // Example: 0 errors give the "OK" text, 3 give "Warning!", and 5 or more give "ERROR".
            // COUNT cannot be negative, so the last branch covers every count from 5 upward.
            if (message == null)
            {
                if (error_test == 0)
                {
                    message = "OK. No se han encontrado errores.";
                }
                else
                {
                    if (error_test > 0 && error_test < 5)
                    {
                        message = "Warning!";
                    }
                    else
                    {
                        message = "ERROR";
                    }
                }
            }



        }
        /// <summary>
        /// Replaces Projects with a new list on every call, unlike the other fill methods. Each
        /// project loads its own details through cnMD while drProjects is still open on that
        /// connection.
        /// </summary>
        private void fillCubeProjects(int idActualProject)
        {
            this.Projects = new List<CubeProject>();

            SqlCommand queryProjects;
            if (idActualProject == -1)
            {
                queryProjects = new SqlCommand("select * from md.projects", cnMD);
            }
            else
            {
                queryProjects = new SqlCommand("select * from md.projects where idProject=" + idActualProject, cnMD);
            }
            
            SqlDataReader drProjects = queryProjects.ExecuteReader();

            while (drProjects.Read())
            {
                CubeProject project = new CubeProject();
                // idProject is parsed from text and must hold an integer. fillProjectData then
                // loads the project's details on cnMD, so this method has to run before the
                // constructor closes that connection.
                project.idProject = int.Parse(drProjects["idProject"].ToString());
                project.fillProjectData(cnMD, project.idProject);
                this.Projects.Add(project);
            }
            drProjects.Close();
        }

        #endregion

    }
}
