using System.Windows.Forms;
using gstreamer15.Models;
using MultiViewerApp.Utilsd;
using Xunit;
using static AppTests.Ui;

namespace AppTests
{
    // The source dialog reopened on a saved tile shows that tile's values.
    [Collection("WinForms")]
    public class SourceDialogTests
    {
        [Fact]
        public void ReopenedDialogKeepsSavedValues()
        {
            using (var log = new setting(new CellConfig { srctype = "LOG", InputUrl = "LOG", channelname = "LOG", progid = "20",
                video_id = "#FFFFFF", audio_id = "#000000", iface = "DejaVu Sans Mono" }))
            {
                log.Show();
                Assert.Equal("DejaVu Sans Mono", Field<ComboBox>(log, "ddl_fontfamily").Text);
                log.Close();
            }
            using (var deck = new setting(new CellConfig { srctype = "DECKLINK", InputUrl = "Select Decklink Device",
                channelname = "Studio A", progid = "Select Decklink Device", audio_id = "auto" }))
            {
                deck.Show();
                Assert.Equal("Studio A", Field<TextBox>(deck, "txt_deckname").Text);
                deck.Close();
            }
        }
    }
}
