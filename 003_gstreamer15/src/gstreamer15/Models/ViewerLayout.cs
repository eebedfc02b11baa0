/*
 * Grid size plus the cell list that LayoutService writes to and reads from JSON.
 */
namespace gstreamer15.Models
{
    using System.Collections.Generic;
    public class ViewerLayout
    {
        public int Rows { get; set; }
        public int Columns { get; set; }

        public List<CellConfig> Cells { get; set; }
            = new List<CellConfig>();
    }
}
