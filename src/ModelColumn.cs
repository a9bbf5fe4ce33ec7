/*
 * Holds one column's metadata entirely as strings, so size and flag values such as length, prec,
 * scale, nullable and fixedlen carry no numeric or boolean typing.
 */
namespace ViewModel
{
    public class ModelColumn
    {
        public string name { get; set; }
        public string type { get; set; }
        public string computed { get; set; }
        public string length { get; set; }
        public string prec { get; set; }
        public string scale { get; set; }
        public string nullable { get; set; }
        public string trim { get; set; }
        public string fixedlen { get; set; }
        public string collation { get; set; }
    }
}
