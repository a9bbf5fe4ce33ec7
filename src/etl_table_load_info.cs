/*
 * Carries one record of a table load: schema and table, type, status, start and end times, who ran
 * it, the package and project, and row counts. Only id and the two dates are typed; counts and
 * other ids are strings.
 */
using System;

namespace ViewModel
{
    public class etl_table_load_info
    {
        public int id { get; set; }
        public string schema_name { get; set; }
        public string table_name { get; set; }
        public string type { get; set; }
        public string ssis_server_execution_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public string status { get; set; }
        public string loaded_by { get; set; }
        public string xcs { get; set; }
        public string inserted_rows { get; set; }
        public string updated_rows { get; set; }
        public string deleted_rows { get; set; }
        public string project_name { get; set; }
        public string package_name { get; set; }
        public string HLPId { get; set; }
        public string STGId { get; set; }
    }
}
