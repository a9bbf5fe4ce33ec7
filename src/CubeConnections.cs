/*
 * Holds what is gathered for one DWH connection of a project: its id, connection string, table
 * lists, role copies, facts and relationships.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ViewModel
{
    public class CubeConnections
    {
        public int DWHId { get; set; }
        public string ConnectionString { get; set; }
        public List<dimensions_load_phase_info> Dimensions { get; set; }
        public List<dimensions_load_phase_info> CalculatedDimensions { get; set; }
        public List<load_phase_info> facts { get; set; }
        public List<dimensions_facts_load_phase_info_relationships> relations { get; set; }
    }
}
