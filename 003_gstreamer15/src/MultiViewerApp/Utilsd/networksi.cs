/*
 * A plain data holder with three string properties, each settable, unvalidated.
 */
namespace MultiViewerApp.Utilsd
{
    class networksi
    {
        public string ip { get; set; }
        public string name { get; set; }
        public string display { get; set; }
    }
}
