/*
 * Saves a one-cell layout whose only cell is an RTSP source. It opens the layout the way a user
 * would, through the main window's layout list and open button, and checks that the viewer builds
 * an RTSP tile rather than a UDP one. The finally block closes the viewer, deletes the saved
 * layout and refreshes the list, whatever the asserts did.
 */
using System.Windows.Forms;
using gstreamer15.Models;
using gstreamer15.Services;
using Xunit;

namespace Form1Tests
{
    [Collection("app")]
    public class ViewerRtspTests
    {
        readonly App app;

        public ViewerRtspTests(App app)
        {
            this.app = app;
        }

        // An RTSP cell gets an RTSP tile, which the viewer's timer starts on the cell's address.
        [Fact]
        public void RtspCellGetsAnRtspTileThatTheTimerStarts()
        {
            var layout = new ViewerLayout { Rows = 1, Columns = 1 };
            layout.Cells.Add(new CellConfig { Row = 0, Column = 0, srctype = "RTSP", InputUrl = "rtsp://127.0.0.1:9/none", channelname = "Cam" });
            LayoutService.Save(layout, "rtsptest");
            App.ClearProfiles();
            try
            {
                app.Ui(() =>
                {
                    // updatetext runs before the new name is picked so that the combo box can find
                    // the layout saved just above.
                    app.Form.updatetext();
                    app.Find<ComboBox>("ddl_layout").SelectedItem = "rtsptest";
                    app.Find<Button>("btn_open").PerformClick();
                });
                Assert.Equal("custompanelrtsp", app.Tile("vv00"));
                var tile = app.Ui(() => app.Viewer().Controls["vv00"]);
                // Polled, because the tile's private udppath only becomes the cell's address once
                // the viewer's timer has started the tile.
                App.Until(() => (string)App.Field(tile, "udppath") == "rtsp://127.0.0.1:9/none", "the timer starts the RTSP tile");
            }
            finally
            {
                app.Ui(() => app.Find<Button>("btn_close").PerformClick());
                LayoutService.Delete("rtsptest");
                app.Ui(() => app.Form.updatetext());
            }
        }
    }
}
