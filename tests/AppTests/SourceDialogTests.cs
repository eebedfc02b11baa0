using System.Linq;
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
        /// <summary>
        /// Reads a string property by reflection. The property must exist, or this throws.
        /// </summary>
        static string Prop(object o, string name) => (string)o.GetType().GetProperty(name).GetValue(o);

        [Fact]
        public void ReopenedDialogKeepsSavedValues()
        {
            object nic;
            using (var log = new setting(new CellConfig { srctype = "LOG", InputUrl = "LOG", channelname = "LOG", progid = "20",
                video_id = "#FFFFFF", audio_id = "#000000", iface = "DejaVu Sans Mono" }))
            {
                log.Show();
                Assert.Equal("DejaVu Sans Mono", Field<ComboBox>(log, "ddl_fontfamily").Text);
                // The last interface is taken so that a dialog falling back to the first entry
                // fails the next check.
                nic = Field<ComboBox>(log, "ddlnetwork").Items.Cast<object>().Last();
                log.Close();
            }
            // the interface saved with a source stays chosen, not the first one listed
            using (var udp = new setting(new CellConfig { srctype = "UDP", InputUrl = "udp://127.0.0.1:5000", channelname = "U",
                progid = "1", prog_name = "P", iface = Prop(nic, "name"), ifaceip = Prop(nic, "ip") ?? "" }))
            {
                udp.Show();
                Assert.Equal(Prop(nic, "display"), Prop(Field<ComboBox>(udp, "ddlnetwork").SelectedItem, "display"));
                udp.Close();
            }
            // With no card present, the placeholder entry stands as the saved device.
            using (var deck = new setting(new CellConfig { srctype = "DECKLINK", InputUrl = "Select Decklink Device",
                channelname = "Studio A", progid = "Select Decklink Device", audio_id = "auto" }))
            {
                deck.Show();
                Assert.Equal("Studio A", Field<TextBox>(deck, "txt_deckname").Text);
                deck.Close();
            }
        }

        // A new LOG source keeps the font family picked in the dialog, whatever the (hidden) network box holds.
        [Fact]
        public void NewLogSourceSavesItsFontFamily()
        {
            using (var dialog = new setting(new CellConfig()))
            {
                dialog.Show();
                Field<ComboBox>(dialog, "ddl_src_type").SelectedItem = "LOG";
                Field<ComboBox>(dialog, "ddl_fontfamily").Text = "DejaVu Sans Mono";
                Field<Button>(dialog, "button1").PerformClick();
                // ResultCell carries what the Save button stored.
                Assert.Equal("DejaVu Sans Mono", dialog.ResultCell.iface);
            }
        }
    }
}
