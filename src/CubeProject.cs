/*
 * Reads a project's model metadata, including SSAS tabular properties, from md tables into an
 * object graph. fillProjectData loads the project name, then for each DWH connection of the
 * project fills its plain tables with their columns, measures and hierarchies, then its
 * role-playing copies and its relationships, and finally renames clashing tables and columns.
 * Every helper uses the caller's SqlConnection, which must already be open. Several helpers run
 * further queries while a reader on that connection is still open, so the connection needs
 * multiple active result sets enabled. Results are built in place by passing the owning objects
 * down to each helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace ViewModel
{
    /// <summary>
    /// Name and Connections stay null until fillProjectData has run.
    /// </summary>
    public class CubeProject
    {
        /// <summary>
        /// Taken from the method argument, not read back from the query.
        /// </summary>
        public int idProject { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Holds one entry per distinct DWH connection linked to the project. fillProjectData
        /// rebuilds it from scratch on each call.
        /// </summary>
        public List<CubeConnections> Connections {get;set;}

        /// <summary>
        /// Replaces Name, idProject and Connections. A project id with no row in md.projects
        /// throws, because the first row is read without a check. For each connection, FillTables
        /// and FillCalculatedTables must both run before DropDuplicates, which walks both lists.
        /// FillRelations only needs its empty list.
        /// </summary>
        public void fillProjectData(SqlConnection cn, int idActualProject)
        {
             
            SqlCommand cm1 = new SqlCommand(@"  select p.idProject,p.Name
                                from md.projects p 
                                where idProject=@idProject
		                        ", cn);
            
            cm1.Parameters.AddWithValue("idProject", idActualProject);

            DataSet ds1 = new DataSet();
            SqlDataAdapter da1 = new SqlDataAdapter(cm1);
            da1.Fill(ds1);
            // The first connection-free query uses a DataSet. SqlDataAdapter.Fill opens and closes
            // the connection itself if it is closed, but the reader-based helpers later need it
            // open.
            DataRowCollection drc = ds1.Tables[0].Rows;

            // With no matching project, indexing the empty row collection throws
            // IndexOutOfRangeException here.
            this.Name = drc[0]["Name"].ToString();
            this.idProject = idActualProject;

            this.Connections = new List<CubeConnections>();

            // Keeps only project links whose connection has type DWH. The distinct collapses
            // repeated links to the same connection into a single CubeConnections entry.
            SqlCommand cm = new SqlCommand(@" select distinct c.ConnectionString,coalesce(Description,'') Descripcion,Dwhid 
		                from md.Projects_Connections pc 
		                    inner join md.Connections c 
                                on pc.Dwhid=c.connectionId and c.ConnectionType='DWH'
                        where idProject=@idProject
		    ", cn);
            cm.Parameters.AddWithValue("idProject", idActualProject);

            // A new DataSet makes Tables[0] refer to this query's result rather than the project
            // row.
            ds1 = new DataSet();
            da1 = new SqlDataAdapter(cm);
            da1.Fill(ds1);
            drc = ds1.Tables[0].Rows;
            foreach (DataRow dr in drc)
            {
                int intDwHId;
                CubeConnections cc = new CubeConnections();
                cc.ConnectionString = dr["ConnectionString"].ToString();
                // TryParse sets intDwHId to 0 when the value is empty or not an integer. A NULL
                // Dwhid therefore gives DWHId 0, and FillTables and FillCalculatedTables then
                // filter on 0.
                Int32.TryParse(dr["DWHid"].ToString(), out intDwHId);
                cc.DWHId = intDwHId;
                // Each list is created before its Fill call because the helpers only Add to it.
                cc.Dimensions = new List<dimensions_load_phase_info>();
                FillTables(cn, idActualProject, cc);

                cc.CalculatedDimensions = new List<dimensions_load_phase_info>();
                FillCalculatedTables(cn, idActualProject, cc);

                cc.relations = new List<dimensions_facts_load_phase_info_relationships>();
                FillRelations(cn, cc, idActualProject);
                // Runs last, because it compares names across both Dimensions and
                // CalculatedDimensions and appends to TabularPrefix values that FillColumns has
                // set.
                DropDuplicates(cc);

                Connections.Add(cc);
            }
        }
           
        /// <summary>
        /// Renames clashes in place, first across Dimensions, then across CalculatedDimensions, so
        /// first occurrences keep their names. Tables clash when destination_table_name matches
        /// ignoring case; each later one gets a numeric sufix. Columns clash only within one table,
        /// when TabularPrefix plus source_column_name matches ignoring case; each later one has a
        /// number appended to its TabularPrefix.
        /// </summary>
        private static void DropDuplicates(CubeConnections CC)
        {
            // Both counters start at 1 and are never reset, so numbers are unique per connection
            // rather than per name. For tables 'Date', 'date', 'Customer', 'customer', the second
            // gets sufix 1 and the fourth gets sufix 2.
            int SourceTablesDuplicates = 1;
            int ColumnsDuplicates = 1;
            // Shared by both loops, so a calculated table is compared against plain tables too.
            List<string> physicalTableNames = new List<string>();
           
            foreach (dimensions_load_phase_info dlpi in CC.Dimensions)
            {
                bool found = false;
                //Check dimension or fact tables duplicates
                foreach (string actualName in physicalTableNames)
                {
                    // Both sides are lowered, so 'Sales' and 'SALES' count as the same table.
                    if (actualName.ToLower() == dlpi.destination_table_name.ToLower())
                    {
                        found = true;
                    }
                }
                
                if (found)
                {
                    dlpi.sufix = SourceTablesDuplicates.ToString();//Generate an unique source table sufix.
                    SourceTablesDuplicates = SourceTablesDuplicates + 1;
                }
                else
                {
                    // Only first occurrences are recorded; a table that received a sufix is not
                    // added.
                    physicalTableNames.Add(dlpi.destination_table_name);
                }

                //Check Columns prefix duplicates
                List<string> ColumnsNames = new List<string>();
                // ColumnsNames starts empty for every table, so columns clash only inside one
                // table. ColumnsDuplicates, however, keeps counting across all tables of the
                // connection.
                foreach (dimensions_load_phase_info_columns dlpic in dlpi.dim_columns)
                {
                    found = false;
                    foreach (string actualName in ColumnsNames)
                    {
                        // If TabularPrefix is null, C# concatenation treats it as empty, so the
                        // column compares by its bare name.
                        string colName = dlpic.TabularPrefix + dlpic.source_column_name;
                        if (actualName.ToLower() == colName.ToLower())
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        // Example: two entries with prefix 'customer_' and column 'Name' in one
                        // table, with the counter at 1. The second entry's prefix becomes
                        // 'customer_1', so its combined name is 'customer_1Name'.
                        dlpic.TabularPrefix = dlpic.TabularPrefix + ColumnsDuplicates.ToString();//Generate an unique column prefix.
                        ColumnsDuplicates = ColumnsDuplicates + 1;
                    }
                    else
                    {
                        // The unchanged combined name is recorded, so later columns are compared
                        // against it.
                        ColumnsNames.Add(dlpic.TabularPrefix+  dlpic.source_column_name);
                    }
                }


            }

            
            // Same rules as the loop above, sharing physicalTableNames and both counters, so a
            // role copy named like a plain table gets a sufix.
            foreach (dimensions_load_phase_info dlpi in CC.CalculatedDimensions)
            {
                bool found = false;
                //Check dimension or fact tables duplicates
                foreach (string actualName in physicalTableNames)
                {
                    if (actualName.ToLower() == dlpi.destination_table_name.ToLower())
                    {
                        found = true;
                    }
                }

                if (found)
                {
                    dlpi.sufix = SourceTablesDuplicates.ToString();//Generate an unique source table sufix.
                    SourceTablesDuplicates = SourceTablesDuplicates + 1;
                }
                else
                {
                    physicalTableNames.Add(dlpi.destination_table_name);
                }

                //Check Columns prefix duplicates
                List<string> ColumnsNames = new List<string>();
                foreach (dimensions_load_phase_info_columns dlpic in dlpi.dim_columns)
                {
                    found = false;
                    foreach (string actualName in ColumnsNames)
                    {
                        string colName = dlpic.TabularPrefix + dlpic.source_column_name;
                        if (actualName.ToLower() == colName.ToLower())
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        dlpic.TabularPrefix = dlpic.TabularPrefix + ColumnsDuplicates.ToString();//Generate an unique column prefix.
                        ColumnsDuplicates = ColumnsDuplicates + 1;
                    }
                    else
                    {
                        ColumnsNames.Add(dlpic.TabularPrefix + dlpic.source_column_name);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one relationship per row to CC.relations. Rows come from the union of
        /// dimension-to-dimension lookups and fact-to-dimension links, and are filtered only by
        /// project. Every DWH connection of a project therefore receives the same relationship
        /// list. Only the SSAS_* columns of each row are copied into the relationship.
        /// </summary>
        private static void FillRelations(SqlConnection cn, CubeConnections CC,int idActualProject)
        {
            // The second union branch presents a fact column as if it were a dimension lookup,
            // with the fact as dimension_table_name and the dimension as the lookup table. For
            // those rows SSAS_toTable is derived by removing 'id_sk_' from column_output_name, so
            // 'id_sk_customer' becomes 'customer'. Lookup rows keep their stored SSAS_toTable. The
            // right join keeps every relation, whether or not its pair of table and lookup table
            // occurs more than once.
            SqlCommand cm = new SqlCommand(@"with relations as (
                                SELECT [dimension_table_name],
                                       [dimension_table_column_name],
                                       [dimension_lookup_table_name],
                                       [dimension_lookup_table_column_name],
                                       [column_output_name],
                                       [dimension_role_suffix],
                                       [OtherColumns],
                                       [stgid],
                                       [dwhid],
                                       [idproject],
                                       [SSAS_isActive],
                                       [SSAS_CrossFilter],
                                       [SSAS_relyOnReferentialIntegrity],
                                       [SSAS_securityFilteringBehavior],
                                       [SSAS_fromCardinality],
                                       [SSAS_toCardinality],
                                       [SSAS_fromTable],
                                       [SSAS_fromColumn],
                                       [SSAS_toTable],
                                       [SSAS_toColumn]
                                FROM MD.dimensions_load_phase_info_columns_lookup
                                union all
                                SELECT [fact_table_name] [dimension_table_name],
                                       [fact_table_column_name] [dimension_table_column_name],
                                       [dimension_table_name]  [dimension_lookup_table_name],
                                       [dimension_table_column_name]  [dimension_lookup_table_column_name],
                                       [column_output_name],
                                       [dimension_role_suffix],
	                                  '' OtherColumns,
                                       li.stgid,
	                                  li.DWHid,
	                                  li.idproject,
                                       [SSAS_isActive],
                                       [SSAS_CrossFilter],
                                       [SSAS_relyOnReferentialIntegrity],
                                       [SSAS_securityFilteringBehavior],
                                       [SSAS_fromCardinality],
                                       [SSAS_toCardinality],
                                       [SSAS_fromTable],
                                       [SSAS_fromColumn],
                                       replace(column_output_name,'id_sk_','')   [SSAS_toTable],
                                       [SSAS_toColumn]
                                FROM MD.load_phase_info_columns lic
                                     INNER JOIN md.load_phase_info li ON lic.fact_table_name = li.destination_table_name
	                                )
							  , rolePlaying as (
	                                select dimension_table_name,dimension_lookup_table_name
							   from relations
							   group by dimension_table_name,dimension_lookup_table_name
							   having count(*)>1
                                    )
							 select 
							 r.dimension_table_name,
							 r.dimension_table_column_name,
							 replace(dimension_role_suffix,'_'+ r.dimension_lookup_table_name ,'')  dimension_lookup_table_name,
							 r.dimension_lookup_table_column_name,
							 column_output_name,
							 dimension_role_suffix,
							 OtherColumns,stgid,dwhid,idproject,SSAS_isActive,SSAS_CrossFilter,
							 SSAS_relyOnReferentialIntegrity,SSAS_securityFilteringBehavior,SSAS_fromCardinality,SSAS_toCardinality,
							 SSAS_fromTable,SSAS_fromColumn,
                                SSAS_toTable,SSAS_toColumn
							 from rolePlaying rp
							    right  join relations r 
								   on r.dimension_table_name=rp.dimension_table_name
								   and rp.dimension_lookup_table_name=r.dimension_lookup_table_name

                                    WHERE idproject=@idActualProject ;", cn);

            cm.Parameters.AddWithValue("@idActualProject", idActualProject);
            // Reading starts at once on the open connection; no other reader is open in
            // fillProjectData at this point.
            SqlDataReader dr = cm.ExecuteReader();

            while (dr.Read())
            {
                dimensions_facts_load_phase_info_relationships relation = new dimensions_facts_load_phase_info_relationships();
                relation.CrossFilter = dr["SSAS_CrossFilter"].ToString();
                relation.fromCardinality = dr["SSAS_fromCardinality"].ToString();
                relation.fromColumn = dr["SSAS_fromColumn"].ToString();
                relation.fromTable = dr["SSAS_fromTable"].ToString();
                relation.toColumn = dr["SSAS_toColumn"].ToString();
                relation.toTable = dr["SSAS_toTable"].ToString();
                // Lower-cased so that a bit value, which reads as 'True' or 'False', becomes
                // 'true' or 'false'. The other SSAS fields keep their stored case.
                relation.isActive = dr["SSAS_isActive"].ToString().ToLower();
                relation.RelyOnReferentialIntegrity = dr["SSAS_RelyOnReferentialIntegrity"].ToString().ToLower();
                relation.securityFilteringBehavior = dr["SSAS_securityFilteringBehavior"].ToString();
                relation.toCardinality = dr["SSAS_toCardinality"].ToString();

                CC.relations.Add(relation);
            }
            // Closing the reader frees the connection for the next command issued from
            // fillProjectData's loop.
            dr.Close();


        }

        /// <summary>
        /// Loads the project's dimension and fact tables for this connection's DWHId into
        /// CC.Dimensions. Facts are marked by destination_table_schema 'fact' and source_schema
        /// 'etl'; dimensions get 'dim' with their stored source schema. For each table it fills
        /// columns, measures and hierarchies while this reader is still open, so those helpers'
        /// commands run alongside it on the same connection.
        /// </summary>
        private static void FillTables(SqlConnection cn, int idActualProject, CubeConnections CC)
        {
            // Both union halves expose the same column list, so the project and DWH filter applies
            // to dimensions and facts alike. The literal 'etl' replaces the fact's source schema,
            // and FillColumns relies on it to match fact columns.
            SqlCommand cm = new SqlCommand(@" with dwTables as (
                            SELECT source_schema,
                                   source_table_name,
                                   active_for_creation,
                                   active_for_load,
                                   'dim' destination_table_schema, 
                                   destination_table_name,
                                   Detect_Deletes,
                                   DWHid,
	                              idproject,OrderGroup,primary_key_columns,stgid
                            FROM md.dimensions_load_phase_info
                            UNION ALL
                            SELECT 'etl',
                                   source_table_name,
                                   active_for_creation,
                                   active_for_load,
                                    'fact' destination_table_schema, 
                                   destination_table_name,
                                   Detect_Deletes,DWHid,
                                   idproject,OrderGroup,primary_key_columns,stgid
                            FROM md.load_phase_info)
                            select * from dwTables
                            where idProject=@idProject and DWHid=@dwhid;
		    ", cn);

            cm.Parameters.AddWithValue("idProject", idActualProject);
            cm.Parameters.AddWithValue("DWHId", CC.DWHId);
            SqlDataReader dr = cm.ExecuteReader();
            while (dr.Read())
            {
                dimensions_load_phase_info dlpi = new dimensions_load_phase_info();
                dlpi.active_for_creation = dr["active_for_creation"].ToString();
                dlpi.active_for_load = dr["active_for_load"].ToString();
                dlpi.destination_table_schema = dr["destination_table_schema"].ToString();
                dlpi.destination_table_name = dr["destination_table_name"].ToString();
                dlpi.Detect_Deletes = dr["Detect_Deletes"].ToString();
                // Kept as text on the table entry, unlike the int DWHId on CubeConnections.
                dlpi.DWHId = dr["DWHId"].ToString();
                dlpi.IdProject = dr["IdProject"].ToString();
                dlpi.OrderGroup = dr["OrderGroup"].ToString();
                dlpi.primary_key_columns = dr["primary_key_columns"].ToString();
                dlpi.source_schema = dr["source_schema"].ToString();
                dlpi.source_table_name = dr["source_table_name"].ToString();
                dlpi.STGId = dr["STGId"].ToString();

                dlpi.dim_columns = new List<dimensions_load_phase_info_columns>();
                // Called without Calculated, so the key column is named from
                // destination_table_name.
                FillColumns(cn, dlpi);

                dlpi.Measures = new List<measures_loap_phase_info>();
                // FillMeasures queries by IdProject and source_table_name, so both must be set
                // above before this call.
                FillMeasures(cn, dlpi);


                dlpi.hierarchies = new List<dimensions_load_phase_info_hierarchies>();
                // Fillhierarchies queries by IdProject, source_schema and source_table_name, all
                // set above.
                Fillhierarchies(cn, dlpi);

                CC.Dimensions.Add(dlpi);
            }
            dr.Close();
        }

        /// <summary>
        /// Replaces dlpi.hierarchies with one entry per row matching the table's project, source
        /// schema and source table. Each row's levels text is split on commas into ordered levels;
        /// each level's name and column are both the raw piece, with no trimming. 'Year,Month,Day'
        /// gives Year 0, Month 1 and Day 2, while 'Year, Month' keeps ' Month' with its leading
        /// space. An empty or NULL levels value yields one level with an empty name.
        /// </summary>
        private static void Fillhierarchies(SqlConnection cn, dimensions_load_phase_info dlpi)
        {
            SqlCommand cm = new SqlCommand(@" select * From  md.dimensions_load_phase_info_hierarchies
                        where idproject=@idproject and   source_Schema=@source_Schema and source_table_name=@source_table_name ;
		    ", cn);

            cm.Parameters.AddWithValue("idproject", dlpi.IdProject);
            cm.Parameters.AddWithValue("source_Schema", dlpi.source_schema);
            cm.Parameters.AddWithValue("source_table_name", dlpi.source_table_name);



            SqlDataReader dr = cm.ExecuteReader();
            // The list is reset here, so a caller's pre-created list is discarded and callers need
            // not create one.
            dlpi.hierarchies = new List<dimensions_load_phase_info_hierarchies>();
            while (dr.Read())
            {
                dimensions_load_phase_info_hierarchies dlpih = new dimensions_load_phase_info_hierarchies();
                dlpih.name = dr["Hierarchy_name"].ToString();
                dlpih.levels = new List<hierachy_levels>();
                // Ordinals start at 0 and follow the order of the pieces in the levels text.
                int ordinal = 0;
                foreach (string atr in dr["levels"].ToString().Split(','))
                {
                    hierachy_levels hl = new hierachy_levels();
                    hl.name = atr;
                    hl.column = atr;
                    hl.ordinal = ordinal;
                    dlpih.levels.Add(hl);
                    ordinal++;  //suponemos que vienen en el mismo orden
                }

                dlpi.hierarchies.Add(dlpih);
            }
            dr.Close();
        }

        /// <summary>
        /// Builds dlpi.dim_columns in a fixed order. First comes a hidden Int64 key column, then
        /// the table's own columns, then, for each lookup from this table, a hidden ForeignKey
        /// column followed by the chosen columns of the looked-up table as ForeignColumn entries.
        /// Own columns are matched by source schema and source table name; lookups are matched by
        /// destination_table_name. When Calculated is true, the key is named from originaltable
        /// instead.
        /// </summary>
        private static void FillColumns(SqlConnection cn, dimensions_load_phase_info dlpi, bool Calculated = false)
        {

            // Unions three sources: dimension columns, fact columns, and the fact's dimension-link
            // columns. The link columns are forced to Int64 and hidden, with schema 'etl' to match
            // fact entries. The inner joins to md.Converts drop any column whose data_type has no
            // mapping, and ssastype comes from that mapping.
            SqlCommand cm = new SqlCommand(@" WITH ColumnList
                                 AS (
                                 SELECT dlic.source_schema,
                                        source_table_name,
                                        source_column_name,
                                        Data_type,
                                        c.ssastype,
		                             ssas_IsHidden
                                 FROM md.dimensions_load_phase_info_columns dlic
                                      INNER JOIN md.Converts c ON dlic.data_type = c.SQLType
                                 UNION ALL
                                 SELECT dlic.source_schema,
                                        source_table_name,
                                        source_column_name,
                                        Data_type,
                                        c.ssastype,
		                              ssas_IsHidden
                                 FROM md.[load_phase_info_columns_fact] dlic
                                      INNER JOIN md.Converts c ON dlic.data_type = c.SQLType
                                 UNION ALL
                                 SELECT 'etl',
                                        source_table_name,
                                        column_output_name AS source_column_name,
                                        'int' AS data_type,
                                        'Int64' AS ssastype,
		                              'true' as ssas_IsHidden
                                 FROM md.load_phase_info_columns lic
                                      INNER JOIN md.load_phase_info li ON lic.fact_table_name = li.destination_table_name)
                                 SELECT *
                                 FROM columnList
                        where  source_Schema=@source_Schema and source_table_name=@source_table_name ;
		    ", cn);

            cm.Parameters.AddWithValue("source_Schema", dlpi.source_schema);
            cm.Parameters.AddWithValue("source_table_name", dlpi.source_table_name);

            SqlDataReader dr = cm.ExecuteReader();

            // The key column is always added, even when the query returns no rows for the table.
            dimensions_load_phase_info_columns keyColumn = new dimensions_load_phase_info_columns();
            keyColumn.source_schema = dlpi.source_schema;
            keyColumn.source_table_name = dlpi.source_table_name;
            if (Calculated)
            {
                // A role copy 'ShipDate' of 'Date' gets key 'sk_Date', the same key name as the
                // plain 'Date' table.
                keyColumn.source_column_name = "sk_" + dlpi.originaltable;
            }
            else
            {
                // A table with destination 'customer' gets key 'sk_customer'.
                keyColumn.source_column_name = "sk_" + dlpi.destination_table_name;
            }
            keyColumn.TabularType = "key";
            // Unlike the query-based columns below, the key's data_type is set directly to the
            // SSAS type name.
            keyColumn.data_type = "Int64";
            keyColumn.SSAS_IsHidden = "true";
            dlpi.dim_columns.Add(keyColumn);

            while (dr.Read())
            {
                dimensions_load_phase_info_columns dlic = new dimensions_load_phase_info_columns();
                dlic.source_schema = dlpi.source_schema;
                dlic.source_table_name = dlpi.source_table_name;
                dlic.source_column_name = dr["source_column_name"].ToString();
                // data_type holds the mapped SSAS type from md.Converts, not the SQL type.
                dlic.data_type = dr["ssastype"].ToString();
                dlic.SSAS_IsHidden = dr["SSAS_IsHidden"].ToString();
                // A NULL database value reads as an empty string and takes the default.
                if(string.IsNullOrEmpty(dlic.SSAS_IsHidden))
                {
                    dlic.SSAS_IsHidden = "true";
                }
                dlic.TabularType = "Column";
                dlpi.dim_columns.Add(dlic);
            }
            // The first reader is closed before the lookup query reuses the dr variable.
            dr.Close();


            // Matches on destination_table_name, which for a role copy is the role name rather
            // than originaltable.
            SqlCommand cm1 = new SqlCommand(@"SELECT *   FROM MD.dimensions_load_phase_info_columns_lookup 
                                WHERE dimension_table_name=@dimtable_name  ;", cn);
            cm1.Parameters.AddWithValue("dimtable_name", dlpi.destination_table_name);

            // Stays open while cm2 runs for each row below, so the two readers share the
            // connection at once.
            dr = cm1.ExecuteReader();

            while (dr.Read())
            {
                dimensions_load_phase_info_columns dlic = new dimensions_load_phase_info_columns();
                dlic.source_schema = dlpi.source_schema;
                dlic.source_table_name = dlpi.source_table_name;
                dlic.source_column_name = dr["column_output_name"].ToString();
                dlic.data_type = "Int64";
                dlic.TabularType = "ForeignKey";
                dlic.SSAS_IsHidden = "true";
                dlpi.dim_columns.Add(dlic);

                // Spaces are stripped before splitting, so 'Name, City' becomes 'Name,City'.
                // Spaces inside a column name are removed as well.
                string columnsLookup = dr["OtherColumns"].ToString().Replace(" ","");
                if (columnsLookup!="")
                {
                    string[] strColumnsArr = columnsLookup.Split(',');
                    // Only numbered placeholders go into the SQL text; for 'Name,City' this yields
                    // ' in (@col0,@col1)'. The column names themselves are bound as parameters in
                    // the loop below.
                    columnsLookup = " in (" + String.Join(",", strColumnsArr.Select((column, index) => "@col" + index)) + ")";
                    string sql = @"select dlic.*,c.ssastype 
                                                    from md.dimensions_load_phase_info dli inner join
                                                        md.dimensions_load_phase_info_columns dlic on dli.source_schema = dlic.source_schema and dli.source_table_name = dlic.source_table_name
                                                        inner join md.Converts c on dlic.data_type = c.SQLType
                                    where dli.destination_table_name = @destination_table_name
                              and source_column_name " + columnsLookup;

                    SqlCommand cm2 = new SqlCommand(sql, cn);
                    // The looked-up table is found by its destination_table_name. Its columns are
                    // taken from md.dimensions_load_phase_info_columns, so only dimension columns
                    // can be pulled in this way.
                    cm2.Parameters.AddWithValue("destination_table_name", dr["dimension_lookup_table_name"].ToString());
                    for (int index = 0; index < strColumnsArr.Length; index++)
                    {
                        cm2.Parameters.AddWithValue("col" + index, strColumnsArr[index]);
                    }
                    
                    SqlDataReader drf = cm2.ExecuteReader();

                    while (drf.Read())
                    {
                        dimensions_load_phase_info_columns dlicf = new dimensions_load_phase_info_columns();
                        dlicf.source_schema = dlpi.source_schema;
                        dlicf.source_table_name = dlpi.source_table_name;
                        dlicf.source_column_name = drf["source_column_name"].ToString();
                        // The prefix is the lookup table name plus '_', for example 'customer_'.
                        // DropDuplicates appends a number to it when the combined name clashes
                        // within this table.
                        dlicf.TabularPrefix =  dr["dimension_lookup_table_name"].ToString() + "_";
                        dlicf.data_type = drf["ssastype"].ToString();
                        dlicf.TabularType = "ForeignColumn";

                        dlpi.dim_columns.Add(dlicf);
                    }
                    // Closed before the outer reader moves to its next lookup row.
                    drf.Close();

                }
            }
            dr.Close();
        }

        /// <summary>
        /// Adds one copy of a table for each role it plays. A role exists where a table links to
        /// the same lookup table more than once; that count covers every project, and only the
        /// final rows are filtered by project and DWH. Each link's dimension_role_suffix, with '_'
        /// plus the lookup table name removed, becomes the copy's destination_table_name, and the
        /// real name goes to originaltable. Example: a fact linking twice to 'date' with suffixes
        /// 'OrderDate_date' and 'ShipDate_date' yields copies 'OrderDate' and 'ShipDate' of 'date'.
        /// </summary>
        private static void FillCalculatedTables(SqlConnection cn, int idActualProject, CubeConnections CC)
        {
            // The roles CTE emits one row per link in a role-playing pair. Two links with the same
            // suffix therefore produce two copies with the same name, and DropDuplicates later
            // gives the second one a sufix. This query selects no destination_table_schema, so
            // that property is never set on these entries.
            SqlCommand cm = new SqlCommand(@" 
                        WITH dwTables
                             AS (
                             SELECT source_schema,
                                    source_table_name,
                                    active_for_creation,
                                    active_for_load,
                                    destination_table_name,
                                    Detect_Deletes,
                                    DWHid,
                                    idproject,
                                    OrderGroup,
                                    primary_key_columns,
                                    stgid
                             FROM md.dimensions_load_phase_info
                             UNION ALL
                             SELECT 'etl',
                                    source_table_name,
                                    active_for_creation,
                                    active_for_load,
                                    destination_table_name,
                                    Detect_Deletes,
                                    DWHid,
                                    idproject,
                                    OrderGroup,
                                    primary_key_columns,
                                    stgid
                             FROM md.load_phase_info),
                             relations
                             AS (
                             SELECT [dimension_table_name],
                                    [dimension_table_column_name],
                                    [dimension_lookup_table_name],
                                    [dimension_lookup_table_column_name],
                                    [column_output_name],
                                    [dimension_role_suffix],
                                    [OtherColumns],
                                    [stgid],
                                    [dwhid],
                                    [idproject],
                                    [SSAS_isActive],
                                    [SSAS_CrossFilter],
                                    [SSAS_relyOnReferentialIntegrity],
                                    [SSAS_securityFilteringBehavior],
                                    [SSAS_fromCardinality],
                                    [SSAS_toCardinality],
                                    [SSAS_fromTable],
                                    [SSAS_fromColumn],
                                    [SSAS_toTable],
                                    [SSAS_toColumn]
                             FROM MD.dimensions_load_phase_info_columns_lookup
                             UNION ALL
                             SELECT [fact_table_name] [dimension_table_name],
                                    [fact_table_column_name] [dimension_table_column_name],
                                    [dimension_table_name] [dimension_lookup_table_name],
                                    [dimension_table_column_name] [dimension_lookup_table_column_name],
                                    [column_output_name],
                                    [dimension_role_suffix],
                                    '' OtherColumns,
                                    li.stgid,
                                    li.DWHid,
                                    li.idproject,
                                    [SSAS_isActive],
                                    [SSAS_CrossFilter],
                                    [SSAS_relyOnReferentialIntegrity],
                                    [SSAS_securityFilteringBehavior],
                                    [SSAS_fromCardinality],
                                    [SSAS_toCardinality],
                                    [SSAS_fromTable],
                                    [SSAS_fromColumn],
                                    [SSAS_toTable],
                                    [SSAS_toColumn]
                             FROM MD.load_phase_info_columns lic
                                  INNER JOIN md.load_phase_info li ON lic.fact_table_name = li.destination_table_name),
                             rolePlaying
                             AS (SELECT dimension_table_name,
                                        dimension_lookup_table_name
                                 FROM relations
                                 GROUP BY dimension_table_name,
                                          dimension_lookup_table_name
                                 HAVING COUNT(*) > 1),
                             roles
                             AS (SELECT rp.dimension_lookup_table_name table_name,
                                        replace(dimension_role_suffix, '_'+r.dimension_lookup_table_name, '') role_table_name
                                 FROM rolePlaying rp
                                      INNER JOIN relations r ON r.dimension_table_name = rp.dimension_table_name
                                                                AND rp.dimension_lookup_table_name = r.dimension_lookup_table_name)
                             SELECT t.source_schema,
                                    t.source_table_name,
                                    t.active_for_load,
                                    t.active_for_creation,
                                    roles.role_table_name destination_table_name,
                                    Detect_Deletes,
                                    dwhid,
                                    idproject,
                                    OrderGroup,
                                    primary_key_columns,
                                    stgid,
                                    destination_table_name  originaltable
                             FROM dwTables t
                                  INNER JOIN roles ON destination_table_name = table_name
                            where idProject=@idProject and DWHid=@dwhid;
		    ", cn);

            cm.Parameters.AddWithValue("idProject", idActualProject);
            cm.Parameters.AddWithValue("DWHId", CC.DWHId);
            SqlDataReader dr = cm.ExecuteReader();
            while (dr.Read())
            {
                dimensions_load_phase_info dlpi = new dimensions_load_phase_info();
                dlpi.active_for_creation = dr["active_for_creation"].ToString();
                dlpi.active_for_load = dr["active_for_load"].ToString();
                // The role name, which FillColumns then uses to find lookups that start from this
                // copy.
                dlpi.destination_table_name = dr["destination_table_name"].ToString();
                dlpi.Detect_Deletes = dr["Detect_Deletes"].ToString();
                dlpi.DWHId = dr["DWHId"].ToString();
                dlpi.IdProject = dr["IdProject"].ToString();
                dlpi.OrderGroup = dr["OrderGroup"].ToString();
                dlpi.primary_key_columns = dr["primary_key_columns"].ToString();
                dlpi.source_schema = dr["source_schema"].ToString();
                dlpi.source_table_name = dr["source_table_name"].ToString();
                dlpi.originaltable = dr["originaltable"].ToString();
                dlpi.STGId = dr["STGId"].ToString();

                dlpi.dim_columns = new List<dimensions_load_phase_info_columns>();
                // Calculated set to true names the key 'sk_' plus originaltable, so the copy keeps
                // the surrogate key of the table it copies.
                FillColumns(cn, dlpi, true);

                //*****calculated dimensions dont have calculetd columns or measures

                Fillhierarchies(cn, dlpi);

                // The copy is listed with the hierarchies read for its source schema and table,
                // the same ones its original gets.
                CC.CalculatedDimensions.Add(dlpi);
            }
            dr.Close();
        }
        /// <summary>
        /// Fills dlpi.Measures from md.Measures rows that match the table's project and
        /// source_table_name; the schema is not compared. Each Expression has its fixed
        /// placeholders replaced with exact-case matching: {{source_column_name}},
        /// {{source_table_name}}, {{destination_table_name}}, and the configured date table
        /// {{DateTimension}} and date column {{datekey}}. ReplacePattern then resolves one
        /// remaining placeholder.
        /// </summary>
        private static void FillMeasures(SqlConnection cn, dimensions_load_phase_info dlpi)
        {
            string datedimension = "";
            string datedimensiondatefield = "";

            // If md.Configuration has several rows, the last one read wins. With no rows, the two
            // date placeholders are replaced by empty strings.
            SqlCommand cm1 = new SqlCommand("SELECT SSASDateDimensionName, SSASDateDimensionDate FROM md.Configuration", cn);
            SqlDataReader dr1 = cm1.ExecuteReader();
            while (dr1.Read())
            {
                datedimension = dr1["SSASDateDimensionName"].ToString();
                datedimensiondatefield = dr1["SSASDateDimensionDate"].ToString();
            }
            dr1.Close();
            SqlCommand cm = new SqlCommand(@"select  * From md.Measures
                                where idproject=@idActualProject and source_table_name=@sourcetable ;", cn);

            cm.Parameters.AddWithValue("@idActualProject", dlpi.IdProject);
            cm.Parameters.AddWithValue("@sourcetable", dlpi.source_table_name);

            SqlDataReader dr = cm.ExecuteReader();
            while (dr.Read())
            {
                measures_loap_phase_info mlpi = new measures_loap_phase_info();
                mlpi.calculation = dr["Expression"].ToString();
                mlpi.idProject = dlpi.IdProject;
                mlpi.name = dr["name"].ToString();
                mlpi.DisplayFolder = dr["DisplayFolder"].ToString();
                mlpi.format_string = dr["formastring"].ToString();
                mlpi.source_column_name = dr["source_column_name"].ToString();
                mlpi.source_schema = dr["source_schema"].ToString();
                mlpi.source_table_name = dr["source_table_name"].ToString();
                mlpi.destination_table_name = dlpi.destination_table_name;

                // Example: "SUM('{{destination_table_name}}'[{{source_column_name}}])" for
                // destination 'sales' and column 'amount' becomes "SUM('sales'[amount])".
                mlpi.calculation = mlpi.calculation.Replace("{{source_column_name}}", mlpi.source_column_name)
                                                        .Replace("{{source_table_name}}", mlpi.source_table_name)
                                                        .Replace("{{destination_table_name}}", mlpi.destination_table_name);

                mlpi.calculation = mlpi.calculation.Replace("{{DateTimension}}", datedimension)
                                                        .Replace("{{datekey}}", datedimensiondatefield);

         
                // Runs after the fixed replacements, so only {{...}} text still left counts as a
                // pattern reference.
                ReplacePattern(cn, mlpi);
                dlpi.Measures.Add(mlpi);


            }
            dr.Close();
        }
        /// <summary>
        /// Resolves the first {{...}} placeholder left in the expression. It looks up another
        /// measure of the same project and source table whose idPattern equals the code inside the
        /// braces, with 'Pattern_' removed. The found name is bracketed by quotename, for example
        /// '[Total Sales]'. If several rows match, the last one wins; if none match, the
        /// placeholder becomes an empty string. Placeholders with a different code stay in the
        /// text.
        /// </summary>
        private static void ReplacePattern(SqlConnection cn, measures_loap_phase_info measure)
        {
            if (measure.calculation.Contains("{{"))
            {
                string patternColumnAttribute = "";
                // Takes the text between the first '{{' and the first '}}', so '{{Pattern_7}}'
                // gives 'Pattern_7'. If '}}' is missing or appears before '{{', the length is
                // negative and Substring throws ArgumentOutOfRangeException.
                string patternCode = measure.calculation.Substring(measure.calculation.IndexOf("{{") + 2, measure.calculation.IndexOf("}}") - measure.calculation.IndexOf("{{") - 2);

                // This replace is case-sensitive, so only the exact 'Pattern_' prefix is removed;
                // 'Pattern_7' becomes '7'.
                patternCode = patternCode.Replace("Pattern_","");


                SqlCommand cm = new SqlCommand(@"select  quotename(name) name From md.Measures
                                where idproject=@idActualProject and source_table_name=@sourcetable and idPattern=@idPattern;", cn);

                cm.Parameters.AddWithValue("@idActualProject", measure.idProject);
                cm.Parameters.AddWithValue("@sourcetable", measure.source_table_name);
                cm.Parameters.AddWithValue("@idPattern", patternCode);

                SqlDataReader dr = cm.ExecuteReader();
                while (dr.Read())
                {
                    patternColumnAttribute = dr["name"].ToString();                       
                }
                dr.Close();

                // Handles a placeholder written with the bare code, such as {{7}}.
                measure.calculation = measure.calculation.Replace("{{" + patternCode + "}}", patternColumnAttribute);
                // The placeholder is matched whatever its case; the rest of the expression keeps
                // its own.
                measure.calculation= measure.calculation.Replace("{{pattern_" + patternCode + "}}", patternColumnAttribute, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

}
