/*
 * Plain holder for a network entry's ip, name and display strings.
 */
namespace webapi2.api
{
    class networksi
    {
        public string ip { get; set; }
        public string name { get; set; }
        public string display { get; set; }
    }
}
