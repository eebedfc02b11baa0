/*
 * Settings for one cell of the viewer grid: its position and span, input source and network
 * interface, title, and the selected stream and program identifiers, kept in ViewerLayout.Cells.
 */
namespace gstreamer15.Models
{
    public class CellConfig
    {

        /// <summary>
        /// Spans default to 1, so an unset cell covers a single grid slot.
        /// </summary>
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
        public string srctype { get; set; } = "";
        public string InputUrl { get; set; } = "";
        public string channelname { get; set; } = "";
        public string iface { get; set; } = "";
        public string ifaceip { get; set; } = "";
        public int Row { get; set; }
        public int Column { get; set; }

        public string Title { get; set; } = "";

        public string video_id { get; set; } = "";

        public string audio_id { get; set; } = "";

        public string progid { get; set; } = "0";

        public string prog_name { get; set; } = "";

    }
}
