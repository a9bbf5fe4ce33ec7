/*
 * Holds a message text with the integer ids of a test and a result.
 */
namespace ViewModel
{
    public class etl_test_result_message
    {
        public int id_test { get; set; }
        public int id_result { get; set; }
        public string message_information { get; set; }
    }
}
