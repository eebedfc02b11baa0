using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MultiViewerApp;
using MultiViewerApp.Utilsd;
using Xunit;

namespace AppTests
{
    // Layout list (MainForm), layout designer and source dialog, under Xvfb.
    [Collection("WinForms")]
    public class DialogTests
    {
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static void Pump(Func<bool> done, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void MainFormAndLayoutDesignerOpen()
        {
            foreach (Form form in new Form[] { new MainForm(), new LayoutDesignerForm() })
            {
                using (form)
                {
                    form.Show();
                    Pump(() => false, 300);
                    Assert.True(form.Visible);
                    Assert.NotNull(form.Icon);
                    form.Close();
                }
            }
        }

        // The dialog's scan button runs ffprobe through FFmpegMediaInfo and lists each service.
        [Fact]
        public void ScanFillsServiceListAndNoCardLeavesPlaceholder()
        {
            string ts = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N") + ".ts");
            var ff = Process.Start(new ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=160x120:rate=25:duration=1 -f lavfi -i sine=duration=1 " +
                "-c:v mpeg2video -c:a mp2 -mpegts_service_id 7 -metadata service_name=Test7 -f mpegts \"" + ts + "\"")
                { UseShellExecute = false });
            Assert.True(ff.WaitForExit(30000));
            try
            {
                using (var dlg = new setting())
                {
                    Field<TextBox>(dlg, "txt_path").Text = ts;
                    var list = Field<ComboBox>(dlg, "ddl_encoding");
                    var label = Field<Label>(dlg, "lbl_scan");
                    typeof(setting).GetMethod("btn_scan_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
                    Pump(() => label.Text.EndsWith("Program Found "), 30000);
                    Assert.Equal("1 Program Found ", label.Text);
                    Assert.Equal("Test7", list.GetItemText(list.Items[0]));
                    Assert.Equal("7", list.SelectedValue);

                    dlg.Show();   // Load lists the capture cards: none here, just the placeholder
                    Pump(() => false, 200);
                    var cards = Field<ComboBox>(dlg, "ddl_decklinkin");
                    Assert.Equal(new object[] { "Select Decklink Device" }, new System.Collections.ArrayList(cards.Items).ToArray());
                    dlg.Close();
                }
            }
            finally { File.Delete(ts); }
        }
    }
}
