/*
 * Holds descriptive fields for one cube measure group as strings (catalog, schema, cube, names,
 * caption, description), plus a single bool for is_write_enable.
 */
namespace ViewModel
{
    public class ModelCubeMeasureGroup
    {
        public string catalog_name { get; set; }
        public string cube_name { get; set; }
        public string description { get; set; }
        public bool is_write_enable { get; set; }
        public string measuregroup_caption { get; set; }
        public string measuregroup_name { get; set; }
        public string schema_name { get; set; }
        public string catalog_cube_masuregroup { get; set; }
    }
}
