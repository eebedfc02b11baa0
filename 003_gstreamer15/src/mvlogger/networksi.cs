/*
 * Groups three settable strings into one record with no behavior or validation.
 */
namespace mvlogger
{
    class networksi
    {
        public string ip { get; set; }

        public string name { get; set; }
        public string display { get; set; }
    }
}
