/*
 * Describes one attribute of a cube dimension by catalog, cube, dimension, hierarchy and key;
 * every field, visibility included, is a string.
 */
namespace ViewModel
{
    public class ModelCubeAttribute
    {

        public string catalog_name { get; set; }

        public string cube_name { get; set; }

        public string dimension_name { get; set; }


        public string name { get; set; }

        public string description { get; set; }

        public string hierarchy { get; set; }


        public string key { get; set; }

        public string visible { get; set; }

    }
}
