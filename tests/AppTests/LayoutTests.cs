using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using gstreamer15.Models;
using gstreamer15.Services;
using MultiViewerApp;
using Xunit;
using static AppTests.Ui;

namespace AppTests
{
    // Layout list (MainForm) and layout designer driven as a user does, the modal windows they open
    // (Prompt, setting dialog, MessageBox) answered in turn from a timer on this UI thread.
    [Collection("WinForms")]
    public class LayoutTests
    {
        /// <summary>
        /// NonPublic is needed because OnMouseDown, reached by reflection below, is protected.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        // Runs open() (which shows modal windows) and answers each modal window it shows with the next step.
        static void Answer(Action open, params Action<Form>[] steps)
        {
            // Each step answers exactly one modal window, in the order given.
            var left = new Queue<Action<Form>>(steps);
            Exception error = null;
            // The window already answered; a step is never handed the same window again, even
            // while that window is still closing.
            Form last = null;
            var clock = Stopwatch.StartNew();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Takes the last visible modal form in OpenForms, so a window opened by a step
                    // is answered before the window beneath it.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    // After 60 s the open window is closed so that open() returns instead of
                    // hanging the run. Only the first error is kept.
                    if (top != null && clock.Elapsed > TimeSpan.FromSeconds(60))
                    {
                        error = error ?? new TimeoutException(top.Text + " left open");
                        top.Close();
                    }
                    // Nothing to do while no modal window is up, while the last one is still
                    // showing, or once every step is used.
                    if (top == null || top == last || left.Count == 0) return;
                    last = top;
                    Action<Form> step = left.Dequeue();
                    // posted, so this tick ends: a step may open a further modal window that the next step answers
                    top.BeginInvoke(new Action(() =>
                    {
                        // A failing step closes its window so the modal loop ends. The error is
                        // rethrown once open() returns.
                        try { step(top); }
                        catch (Exception ex) { error = ex; top.Close(); }
                    }));
                };
                timer.Start();
                // open() blocks in a modal loop. The timer ticks inside that loop on this same
                // thread.
                open();
            }
            if (error != null) throw new Exception("answering a modal window", error);
            // A step left over means fewer modal windows opened than the test expected.
            Assert.Empty(left);
        }

        /// <summary>
        /// First throws when no button matches, so a missing button fails the step.
        /// </summary>
        static void Click(Form f, Func<Button, bool> which) => f.Controls.OfType<Button>().First(which).PerformClick();

        static Action<Form> Type(string text) => f =>
        {
            // Single: a prompt is expected to hold exactly one text box.
            f.Controls.OfType<TextBox>().Single().Text = text;
            Click(f, b => b.Text == "OK");
        };

        static Action<Form> Press(DialogResult r) => f =>
        {
            // The type name check keeps a step meant for a message box from pressing buttons on a
            // prompt.
            Assert.Equal("MessageBoxForm", f.GetType().Name);
            // The mnemonic marker is stripped, so "&Yes" matches DialogResult.Yes.
            Click(f, b => b.Text.Replace("&", "") == r.ToString());
        };

        [Fact]
        public void MainFormListsPreviewsAndDeletesLayouts()
        {
            // A 2x2 grid with the top row merged across both columns gives three tiles.
            var big = new ViewerLayout { Rows = 2, Columns = 2 };
            big.Cells.Add(new CellConfig { Row = 0, Column = 0, ColumnSpan = 2 });
            big.Cells.Add(new CellConfig { Row = 1, Column = 0 });
            big.Cells.Add(new CellConfig { Row = 1, Column = 1 });
            LayoutService.Save(big, "preview-main");
            LayoutService.Save(new ViewerLayout { Rows = 1, Columns = 1, Cells = { new CellConfig() } }, "preview-other");
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    Assert.NotNull(form.Icon);
                    var list = Field<ComboBox>(form, "cmbLayouts");
                    var canvas = Field<Panel>(form, "canvas");
                    Assert.Contains("preview-main", list.Items.Cast<string>());
                    Assert.Contains("preview-other", list.Items.Cast<string>());

                    list.SelectedItem = "preview-main";
                    Field<Button>(form, "btnLoad").PerformClick();
                    var tiles = canvas.Controls.Cast<Control>().ToArray();
                    Assert.Equal(new[] { "1", "2", "3" }, tiles.Select(t => t.Controls[0].Text));
                    // Each tile is inset 2 px on every side. With a 400-wide canvas, w = 200, and
                    // the top tile sits at x 2 and is 396 wide.
                    int w = canvas.Width / 2;
                    Assert.Equal(new System.Drawing.Rectangle(2, 2, 2 * w - 4, canvas.Height / 2 - 4), tiles[0].Bounds);
                    // The third tile starts in column 1: x is w + 2.
                    Assert.Equal(w + 2, tiles[2].Left);

                    // Delete asks first: No keeps the file, Yes removes it from disk and from the list
                    Answer(() => Field<Button>(form, "btnDelete").PerformClick(), Press(DialogResult.No));
                    Assert.NotNull(LayoutService.Load("preview-main"));
                    Answer(() => Field<Button>(form, "btnDelete").PerformClick(), Press(DialogResult.Yes));
                    Assert.Null(LayoutService.Load("preview-main"));
                    Assert.DoesNotContain("preview-main", list.Items.Cast<string>());
                    Assert.Contains("preview-other", LayoutService.GetLayouts());

                    // nothing picked: a message, nothing deleted
                    Answer(() => Field<Button>(form, "btnDelete").PerformClick(), Press(DialogResult.OK));
                    Assert.Contains("preview-other", LayoutService.GetLayouts());
                    form.Close();
                }
            }
            finally
            {
                // Both names are deleted even when an assertion failed earlier.
                LayoutService.Delete("preview-main");
                LayoutService.Delete("preview-other");
            }
        }

        // Right-clicks the cell whose origin is (r, c) and picks a menu entry.
        static void Menu(LayoutDesignerForm d, int r, int c, string entry, params Action<Form>[] steps)
        {
            Panel canvas = Field<Panel>(d, "canvas");
            // A cell is found by the Row and Column of the CellConfig held in its Tag.
            Panel cell = canvas.Controls.OfType<Panel>().Single(p => ((CellConfig)p.Tag).Row == r && ((CellConfig)p.Tag).Column == c);
            // The title label is the only label without a Tag.
            Label title = cell.Controls.OfType<Label>().Single(l => l.Tag == null);
            // A right-button mouse-down on the title at (5, 5) is what the designer reacts to with
            // its cell menu.
            typeof(Control).GetMethod("OnMouseDown", Any).Invoke(title, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            var menu = Field<ContextMenuStrip>(d, "cellMenu");
            Answer(() => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == entry).PerformClick(), steps);
            // Closed so the next Menu call starts from a shut menu.
            menu.Close();
        }

        static List<CellConfig> Cells(LayoutDesignerForm d) => Field<List<CellConfig>>(d, "cells");

        // The source dialog: pick the type, fill it through fill, press Save.
        static Action<Form> Source(string type, Action<Form> fill) => f =>
        {
            Field<ComboBox>(f, "ddl_src_type").SelectedItem = type;
            // Clearing the network choice keeps the saved values independent of which interfaces
            // this machine lists.
            Field<ComboBox>(f, "ddlnetwork").SelectedIndex = -1;
            fill(f);
            Field<Button>(f, "button1").PerformClick();
        };

        static Action<Form> Url(string url, string name) => f =>
        {
            Field<TextBox>(f, "txt_path").Text = url;
            Field<TextBox>(f, "txt_name").Text = name;
        };

        [Fact]
        public void DesignerMergesUnmergesAssignsAndSavesALayoutThatLoadsBack()
        {
            using (var d = new LayoutDesignerForm())
            {
                d.Show();
                Assert.NotNull(d.Icon);
                Field<NumericUpDown>(d, "numRows").Value = 2;
                Field<NumericUpDown>(d, "numCols").Value = 3;
                // Rebuilding must dispose the old cell panels and not just remove them.
                Control old = Field<Panel>(d, "canvas").Controls[0];
                Field<Button>(d, "btnBuild").PerformClick();
                Assert.Equal(6, Field<Panel>(d, "canvas").Controls.Count);
                Assert.True(old.IsDisposed);

                // the 2x2 merge covers half of the merged 0,1-0,2: 0,2 gets a cell of its own again
                Menu(d, 0, 1, "Merge Cell (Resize)", Type("2x1"));
                Menu(d, 0, 0, "Merge Cell (Resize)", Type("2x2"));
                // The 2x2 merge covers 3 of the 6 cells: 6 - 3 = 3 remain (0,0, 0,2 and 1,2).
                Assert.Equal(3, Cells(d).Count);
                Menu(d, 0, 2, "Merge Cell (Resize)", Type("1x2"));
                // 0,2 absorbs 1,2, leaving 2 cells.
                Assert.Equal(2, Cells(d).Count);
                Menu(d, 0, 2, "Unmerge Cell");
                Assert.Equal(3, Cells(d).Count);
                // Unmerging gives 1,2 back as a single-row cell.
                Assert.Contains(Cells(d), x => x.Row == 1 && x.Column == 2 && x.RowSpan == 1);

                Menu(d, 0, 0, "Add / Change URL", Source("RTSP", Url("rtsp://127.0.0.1:8554/cam", "Cam")));
                // Title format is "name - url".
                Assert.Equal("Cam - rtsp://127.0.0.1:8554/cam", Cells(d)[0].Title);

                Answer(() => Field<Button>(d, "btnSave").PerformClick(), Type("designed"));
                try
                {
                    ViewerLayout saved = LayoutService.Load("designed");
                    Assert.Equal(new[] { 2, 3 }, new[] { saved.Rows, saved.Columns });
                    Assert.Equal(new[] { "0,0 2x2 RTSP", "0,2 1x1 ", "1,2 1x1 " },
                        saved.Cells.Select(x => x.Row + "," + x.Column + " " + x.RowSpan + "x" + x.ColumnSpan + " " + x.srctype));
                    CellConfig cam = saved.Cells[0];
                    // For a URL source, progid is "0", and both channelname and prog_name take the
                    // typed name.
                    Assert.Equal(new[] { "rtsp://127.0.0.1:8554/cam", "Cam", "0", "Cam" }, new[] { cam.InputUrl, cam.channelname, cam.progid, cam.prog_name });

                    // the name exists: No keeps the saved file as it was
                    Field<NumericUpDown>(d, "numRows").Value = 3;
                    Answer(() => Field<Button>(d, "btnSave").PerformClick(), Type("designed"), Press(DialogResult.No));
                    Assert.Equal(2, LayoutService.Load("designed").Rows);
                    // Yes saves the grid the cells were built for, not the spinner's size without a rebuild
                    Answer(() => Field<Button>(d, "btnSave").PerformClick(), Type("designed"), Press(DialogResult.Yes));
                    Assert.Equal(2, LayoutService.Load("designed").Rows);
                }
                finally
                {
                    LayoutService.Delete("designed");
                }
                d.Close();
            }
        }

        // Scans the address and checks how many programs the dialog found.
        static Action<Form> Scan(string file, int found = 1) => f =>
        {
            Field<TextBox>(f, "txt_path").Text = file;
            Field<TextBox>(f, "txt_name").Text = "Chan";
            Field<Button>(f, "btn_scan").PerformClick();
            // Waits up to 30 s for the scan to report. The label text keeps its trailing space.
            Pump(() => Field<Label>(f, "lbl_scan").Text.EndsWith("Program Found "), 30);
            Assert.Equal(found + " Program Found ", Field<Label>(f, "lbl_scan").Text);
        };

        // Each type's values come back to the designer's cell in the fields Form1/Form19 read for that type.
        [Fact]
        public void SourceDialogReturnsEveryTypesValuesToTheDesigner()
        {
            // A unique file name keeps concurrent runs from sharing the stream file.
            string ts = Path.Combine(Path.GetTempPath(), "sources-" + Guid.NewGuid().ToString("N") + ".ts");
            // Only the path is carried into the cell. No image file is written.
            string logo = Path.ChangeExtension(ts, ".png");
            // A free UDP port nothing sends to, for the scan that finds no program.
            int silent = FreePort(System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            // One second of MPEG-TS with service id 7 named Test7. This is where the expected "7"
            // and "Test7" come from.
            var ff = Process.Start(new ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=160x120:rate=25:duration=1 -f lavfi -i sine=duration=1 " +
                "-c:v mpeg2video -c:a mp2 -mpegts_service_id 7 -metadata service_name=Test7 -f mpegts \"" + ts + "\"") { UseShellExecute = false });
            Assert.True(ff.WaitForExit(30000));
            Action<Form> colours(string panel) => f => Field<Panel>(f, panel).BackColor = System.Drawing.Color.FromArgb(0x12, 0x34, 0x56);
            string font = null;
            // expect holds InputUrl, channelname, progid, prog_name, video_id, audio_id, iface. A
            // null means "whatever came back", except at index 6, where it means the font read
            // from the dialog.
            var cases = new (string type, Action<Form> fill, string[] expect)[]
            {
                // an address that sends nothing ends the scan with no program
                ("UDP", f => { Scan("udp://127.0.0.1:" + silent, 0)(f); Scan(ts)(f); }, new[] { ts, "Chan", "7", "Test7", "0x100", "0x101", "" }),
                ("AUDIO-UDP", f => { Scan(ts)(f); Field<ComboBox>(f, "ddl_vpattern").SelectedItem = "snow"; }, new[] { ts, "Chan", "7", "Test7", "snow", "0x101", "" }),
                ("RTMP", Url("rtmp://127.0.0.1/live/a", "A"), new[] { "rtmp://127.0.0.1/live/a", "A", "0", "A", "0", "0", "" }),
                ("HLS", Url("http://127.0.0.1/b.m3u8", "B"), new[] { "http://127.0.0.1/b.m3u8", "B", "0", "B", "0", "0", "" }),
                ("SRT", Url("srt://127.0.0.1:9000", "C"), new[] { "srt://127.0.0.1:9000", "C", "0", "C", "0", "0", "" }),
                ("CLOCK", f => { Field<ComboBox>(f, "ddl_fsize").Text = "20"; colours("pan_fcolor")(f); }, new[] { "CLOCK", "CLOCK", "20", "CLOCK", "#123456", null, "" }),
                ("LOG", f => { Field<ComboBox>(f, "ddl_fsize").Text = "12"; font = Field<ComboBox>(f, "ddl_fontfamily").Text; colours("pan_bcolor")(f); },
                    new[] { "LOG", "LOG", "12", "LOG", null, "#123456", null }),
                ("IMAGE", f => { Field<ComboBox>(f, "ddl_imgscale").SelectedItem = "Zoom"; Field<TextBox>(f, "txt_imagepath").Text = logo; colours("pan_imgbg")(f); },
                    new[] { "IMAGE", "IMAGE", "Zoom", "IMAGE", "#123456", logo, "" }),
            };
            try
            {
                using (var d = new LayoutDesignerForm())
                {
                    d.Show();
                    // 3 rows give room for the 8 cases plus the DECKLINK cell at 2,0.
                    Field<NumericUpDown>(d, "numRows").Value = 3;
                    Field<Button>(d, "btnBuild").PerformClick();
                    for (int i = 0; i < cases.Length; i++)
                    {
                        // Cases go row-major, four to a row: case 5 lands at 1,1.
                        Menu(d, i / 4, i % 4, "Add / Change URL", Source(cases[i].type, cases[i].fill));
                        CellConfig cell = Cells(d).Single(x => x.Row == i / 4 && x.Column == i % 4);
                        string[] got = { cell.InputUrl, cell.channelname, cell.progid, cell.prog_name, cell.video_id, cell.audio_id, cell.iface };
                        // Example: LOG's null at index 4 takes the cell's own video_id, and its
                        // null at index 6 takes font.
                        string[] want = cases[i].expect.Select((v, k) => v ?? (k == 6 ? font : got[k])).ToArray();
                        // The type prefix names the failing case in the assertion message.
                        Assert.Equal(cases[i].type + ": " + string.Join(" | ", want), cases[i].type + ": " + string.Join(" | ", got));
                        Assert.Equal(cases[i].type, cell.srctype);
                    }
                    // Guards the LOG case: an empty font would make its iface comparison
                    // meaningless.
                    Assert.False(string.IsNullOrEmpty(font));

                    // no capture card here: the list holds the placeholder alone, Save asks for a device, the dialog stays
                    // until Cancel, the cell keeps no source
                    Menu(d, 2, 0, "Add / Change URL", Source("DECKLINK", f =>
                    {
                        Assert.Equal(new object[] { "Select Decklink Device" }, Field<ComboBox>(f, "ddl_decklinkin").Items.Cast<object>());
                        Field<TextBox>(f, "txt_deckname").Text = "Card";
                    }),
                        Press(DialogResult.OK), f => Field<Button>(f, "button2").PerformClick());
                    Assert.Equal("", Cells(d).Single(x => x.Row == 2 && x.Column == 0).srctype);
                    d.Close();
                }
            }
            finally { File.Delete(ts); }
        }
    }
}
