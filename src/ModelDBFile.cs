/*
 * Holds one database file's attributes as strings; ModelDatabase.fillDatabaseFiles fills every
 * field by column position and always leaves usage empty.
 */
namespace ViewModel
{
    public class ModelDBFile
    {
        public string name { get; set; }
        public string id { get; set; }
        public string filename { get; set; }
        public string filegroup { get; set; }
        public string size { get; set; }
        public string maxsize { get; set; }
        public string growth { get; set; }
        public string usage { get; set; }
    }
}
