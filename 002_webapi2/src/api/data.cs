/*
 * Two property-only classes with no logic of their own; streams has one property per column of the
 * streams table, under slightly different names.
 */
namespace webapi2.api
{
    public class data
    {
        public bool status { get; set; }
        public string message { get; set; }
        public string username { get; set; }
        public int id { get; set; }
    }

    public class streams
    {
        public int id { get; set; }
        public string source { get; set; }
        public string destination { get; set; }
        public string msg { get; set; }
        public int status { get; set; }
        public string lastupdate { get; set; }
    }
}
