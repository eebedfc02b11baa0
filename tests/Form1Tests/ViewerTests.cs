/*
 * Each test saves a layout named viewertest through Open, drives the main window to show it, and
 * undoes all of that through Close in its finally block. Streams come from ffmpeg processes fed to
 * free loopback UDP ports. The tests reach into tiles by name and read private fields, or call
 * private handlers, through App.Field and Call. Pipelines, timers and web commands act off the UI
 * thread, so every wait on them is polled with App.Until, and every control access is marshalled
 * through app.Ui.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using gstreamer15.Models;
using gstreamer15.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Form1Tests
{
    /// <summary>
    /// The viewer opened by the main window from a saved layout: tiles play loopback streams (started by
    /// Form19's timer), the tile menu's handlers, the alarms (log, status file, mail) and the full-screen player.
    /// </summary>
    [Collection("app")]
    public class ViewerTests
    {
        readonly App app;

        public ViewerTests(App app)
        {
            this.app = app;
        }

        /// <summary>
        /// Looks up an instance method by name, whether public or private, and invokes it, so menu
        /// and click handlers run without a real mouse event. A wrong name makes GetMethod return
        /// null, and the call then throws.
        /// </summary>
        static void Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback UDP port. Disposing the socket
        /// on return frees that port again, so the feed and the tile can bind it.
        /// </summary>
        static int FreeUdpPort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        // A TS with video and a 440 Hz tone (stereo, or mono with channels 1), paced in real time, on 127.0.0.1:port.
        static Process Feed(int port, int channels = 2) =>
            Process.Start(new ProcessStartInfo("ffmpeg", "-hide_banner -loglevel error -re -f lavfi -i testsrc=size=320x240:rate=25 " +
                "-f lavfi -i sine=frequency=440:sample_rate=48000 -ac " + channels + " -c:v libx264 -preset ultrafast -tune zerolatency -g 25 " +
                "-c:a aac -f mpegts -t 90 udp://127.0.0.1:" + port + "?pkt_size=1316") { UseShellExecute = false, RedirectStandardError = true });

        /// <summary>
        /// Path of today's alarm log in the Log folder: the day, month and year joined by dashes,
        /// followed by _alarmlog.txt.
        /// </summary>
        static string TodayLog() => App.At("Log", DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt");

        /// <summary>
        /// The grid always has two rows, and columns sets its width. Only the cells passed in are
        /// saved, and positions with no cell get no tile.
        /// </summary>
        void Open(int columns, params CellConfig[] cells)
        {
            var layout = new ViewerLayout { Rows = 2, Columns = columns };
            layout.Cells.AddRange(cells);
            LayoutService.Save(layout, "viewertest");
            App.ClearProfiles();
            app.Ui(() =>
            {
                app.Form.updatetext();
                app.Find<ComboBox>("ddl_layout").SelectedItem = "viewertest";
                app.Find<Button>("btn_open").PerformClick();
            });
        }

        /// <summary>
        /// Closes the viewer first, then deletes the layout, then refreshes the list so that later
        /// tests no longer see viewertest.
        /// </summary>
        void Close()
        {
            app.Ui(() => app.Find<Button>("btn_close").PerformClick());
            LayoutService.Delete("viewertest");
            app.Ui(() => app.Form.updatetext());
        }

        /// <summary>
        /// Tiles are named vv followed by the row and the column, so vv10 is row 1, column 0. The
        /// lookup gives null when no tile exists for that name.
        /// </summary>
        Control Tile(string name) => app.Ui(() => app.Viewer().Controls[name]);

        /// <summary>
        /// A tile counts as playing only when its pipeline reports Playing and its level label lbl1
        /// has non-empty NewText, which shows that audio reached the meter. A GetState timeout of 0
        /// returns the current state at once.
        /// </summary>
        bool Playing(Control tile) => app.Ui(() =>
        {
            ((Gst.Element)App.Field(tile, "_pipeline")).GetState(out Gst.State state, out _, 0);
            var level = App.Field(tile, "lbl1");
            return state == Gst.State.Playing && (string)level.GetType().GetProperty("NewText").GetValue(level) != "";
        });

        /// <summary>
        /// Names the channel Loop plus the row and the column, so the cell at 0,0 is Loop00, the
        /// name that the player title and the alarm log line expect later.
        /// </summary>
        static CellConfig Udp(int row, int col, int port) =>
            new CellConfig { Row = row, Column = col, srctype = "UDP", InputUrl = "udp://127.0.0.1:" + port, channelname = "Loop" + row + col, progid = "1" };

        // A UDP tile's info overlay moved to another tile no longer follows the tile it left.
        [Fact]
        public void InfoOverlayMovedToAnotherTileLeavesTheOldTile()
        {
            // The overlay is added to a and then to b, and WinForms moves it out of a's controls.
            // Resizing a must then leave the overlay's cached font untouched, which is checked by
            // comparing the font object by reference.
            bool same = app.Ui(() =>
            {
                using (var a = new Panel { Size = new Size(354, 200) })
                using (var b = new Panel { Size = new Size(354, 200) })
                using (var overlay = new gstreamer15.VideoInfoOverlay())
                {
                    a.Controls.Add(overlay);
                    b.Controls.Add(overlay);
                    object font = App.Field(overlay, "_textFont");
                    a.Size = new Size(708, 400);
                    return App.Field(overlay, "_textFont") == font;
                }
            });
            Assert.True(same, "resizing the old tile leaves the overlay alone");
        }

        [Fact]
        public void ViewerPlaysAUdpTileBesideClockLogAndImageTiles()
        {
            // A blank 64x48 PNG for the image tile, whose picture size is compared against it
            // later.
            string png = Path.Combine(Path.GetTempPath(), "viewertest.png");
            using (var bmp = new Bitmap(64, 48))
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            // Gives the log tile known text to show, written in the log's comma-separated form:
            // time, channel, URL, name, message.
            File.AppendAllText(TodayLog(), DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", 9, udp://127.0.0.1:9, Nine,  Viewer test line" + Environment.NewLine);
            int port = FreeUdpPort();
            var feed = Feed(port);
            // the clock spans two columns; the last cell has no source
            Open(3, new CellConfig { Row = 0, Column = 0, ColumnSpan = 2, srctype = "CLOCK", InputUrl = "CLOCK", channelname = "CLOCK", progid = "20", video_id = "#FFFFFF", audio_id = "#000000" },
                new CellConfig { Row = 0, Column = 2, srctype = "LOG", InputUrl = "LOG", channelname = "LOG", progid = "10", video_id = "#FFFFFF", audio_id = "#000000", iface = "Sans" },
                Udp(1, 0, port),
                new CellConfig { Row = 1, Column = 1, srctype = "IMAGE", InputUrl = "IMAGE", channelname = "IMAGE", progid = "Zoom", video_id = "#000000", audio_id = png },
                new CellConfig { Row = 1, Column = 2 });
            try
            {
                // While a viewer is open, isclose is true and the open button is disabled.
                Assert.True(app.Form.isclose);
                Assert.False(app.Ui(() => app.Find<Button>("btn_open").Enabled));
                // The cell at row 1, column 2 has no source, so no tile is built for it.
                Assert.Null(Tile("vv12"));
                // The spanning clock must be wider than one and a half ordinary tiles. With equal
                // columns of width w, the clock is about 2w, which exceeds 1.5w.
                Assert.True(app.Ui(() => Tile("vv00").Width > Tile("vv11").Width * 3 / 2), "the clock spans two columns");
                // The web status files are numbered like the listed cells, so the image, the
                // fourth cell, writes 4.json with type IMAGE. The empty fifth cell writes no
                // 5.json.
                Assert.Equal("IMAGE", (string)JObject.Parse(File.ReadAllText(App.At("web", "App_Data", "4.json")))["type"]);
                Assert.False(File.Exists(App.At("web", "App_Data", "5.json")));
                var udp = Tile("vv10");
                Assert.Equal("custompanel", udp.GetType().Name);
                App.Until(() => Playing(udp), "the UDP tile plays the loopback TS with a meter level");

                // the clock ticks, the log shows today's alarm log, the image shows the file
                string clock = app.Ui(() => ((Label)App.Field(Tile("vv00"), "clock")).Text);
                // The clock shows 12-hour time with AM or PM, and the clock text itself serves as
                // the failure message.
                Assert.True(DateTime.TryParseExact(clock, "hh:mm:ss tt", null, System.Globalization.DateTimeStyles.None, out _), clock);
                App.Until(() => app.Ui(() => ((RichTextBox)App.Field(Tile("vv02"), "log")).Text).Contains("Viewer test line"), "the log tile shows today's log");
                Assert.Equal(new Size(64, 48), app.Ui(() => ((PictureBox)App.Field(Tile("vv11"), "pic")).Image.Size));

                // Closing here checks that the main window returns to idle. The Close in finally
                // then only deletes the layout and refreshes the list.
                app.Ui(() => app.Find<Button>("btn_close").PerformClick());
                Assert.False(app.Form.isclose);
                Assert.Null(app.Viewer());
                Assert.True(app.Ui(() => app.Find<Button>("btn_open").Enabled));
            }
            finally
            {
                // The feed runs for 90 s, so it is killed only if it is still sending.
                Close();
                if (!feed.HasExited) feed.Kill();
                File.Delete(png);
            }
        }
            /// <summary>
            /// Reads the mute property of the element named vol inside the tile's pipeline.
            /// </summary>
            static bool Muted(Control tile) => (bool)((Gst.Element)((Gst.Bin)App.Field(tile, "_pipeline")).GetByName("vol"))["mute"];

        [Fact]
        public void TileMenuFullScreenMuteAlarmAndReload()
        {
            int port = FreeUdpPort();
            var feed = Feed(port);
            Open(2, Udp(0, 0, port), Udp(0, 1, FreeUdpPort()));
            try
            {
                var tile = Tile("vv00");
                var other = Tile("vv01");
                App.Until(() => Playing(tile), "tile 1 plays");
                // The cell's bounds are saved to compare against after full screen and after
                // reload.
                var cell = app.Ui(() => tile.Bounds);
                var whole = app.Ui(() => new Rectangle(Point.Empty, app.Viewer().Size));

                // FullScreen / Exit FullScreen, then the viewer's fullscreenwindow and the web's exitfullscreen
                app.Ui(() => Call(tile, "videoPanel_doubleClick", null, EventArgs.Empty));
                Assert.Equal(whole, app.Ui(() => tile.Bounds));
                app.Ui(() => Call(tile, "videoPanel_doubleClick", null, EventArgs.Empty));
                Assert.Equal(cell, app.Ui(() => tile.Bounds));
                // Channel 2 is the second tile, other. The web's exitfullscreen, sent through
                // App.Send, restores it from off the UI thread, so the change is polled.
                app.Ui(() => app.Viewer().fullscreenwindow(2));
                Assert.Equal(whole, app.Ui(() => other.Bounds));
                Assert.True(App.Send("0", "exitfullscreen"));
                App.Until(() => app.Ui(() => other.Bounds) != whole, "exitfullscreen sends the tile back");

                // one tile heard at a time: clicking a tile mutes the others; Mute mutes it again
                Assert.True(app.Ui(() => Muted(tile) && Muted(other)));
                app.Ui(() => Call(tile, "videoPanel_Click", null, EventArgs.Empty));
                Assert.False(app.Ui(() => Muted(tile)));
                app.Ui(() => Call(other, "videoPanel_Click", null, EventArgs.Empty));
                Assert.True(app.Ui(() => Muted(tile) && !Muted(other)));
                app.Ui(() => Call(other, "pic_Click", null, EventArgs.Empty));
                Assert.True(app.Ui(() => Muted(other)));

                // Disable Alarm blanks the web status of the tile; Enable Alarm turns it back on
                app.Ui(() => Call(tile, "alarm_Click", null, EventArgs.Empty));
                Assert.False((bool)App.Field(tile, "isalarm"));
                Assert.Equal("", (string)JObject.Parse(File.ReadAllText(App.At("web", "App_Data", "1.json")))["io_status"]);
                app.Ui(() => Call(tile, "alarm_Click", null, EventArgs.Empty));
                Assert.True((bool)App.Field(tile, "isalarm"));

                // Reload puts a new tile of the same name in place, which plays again
                app.Ui(() => Call(tile, "reloadpanel", null, EventArgs.Empty));
                var reloaded = Tile("vv00");
                Assert.NotSame(tile, reloaded);
                Assert.Equal(cell, app.Ui(() => reloaded.Bounds));
                App.Until(() => Playing(reloaded), "the reloaded tile plays");
            }
            finally
            {
                Close();
                if (!feed.HasExited) feed.Kill();
            }
        }

        // The web's showfulscreen opens channel 1 on the second screen. The tile and the player share the UDP port, and the
        // kernel hands the stream to one of them: once the viewer has closed, the player, which stays open, takes it all.
        [Fact]
        public void WebOpensAChannelInTheFullScreenPlayerOnTheSecondScreen()
        {
            int port = FreeUdpPort();
            var feed = Feed(port, 1);
            Open(2, Udp(0, 0, port));
            try
            {
                App.Until(() => Playing(Tile("vv00")), "tile 1 plays");
                // showfulscreen for channel 1 opens the fullscreen form titled with the channel's
                // name, on the second screen. Screen.AllScreens[1] throws when there is only one
                // screen.
                Assert.True(App.Send("1", "showfulscreen"));
                App.Until(() => app.Ui(() => Application.OpenForms.OfType<gstreamer15.fullscreen>().Any()), "showfulscreen opens the player");
                var player = app.Ui(() => Application.OpenForms.OfType<gstreamer15.fullscreen>().Single());
                Assert.Equal("Loop00", app.Ui(() => player.Text));
                Assert.Equal(app.Ui(() => Screen.AllScreens[1].Bounds), app.Ui(() => player.Bounds));
                // Once the viewer is closed, the tile no longer shares the port, and the player's
                // panel must then report both video and audio.
                app.Ui(() => app.Find<Button>("btn_close").PerformClick());
                var panel = app.Ui(() => player.Controls[0]);
                App.Until(() => app.Ui(() =>
                {
                    ((Gst.Element)App.Field(panel, "_pipeline")).GetState(out Gst.State state, out _, 0);
                    return state == Gst.State.Playing && (bool)App.Field(panel, "isvideo") && (bool)App.Field(panel, "isaudio");
                }), "the full-screen player plays the loopback TS");
                // its meter shows the mono tone as one band
                var meter = app.Ui(() => App.Field(panel, "audiometer"));
                // _values holds one value per band. A single band above zero means the mono tone
                // reached the player's meter.
                App.Until(() => app.Ui(() => App.Field(meter, "_values") is int[] v && v.Length == 1 && v[0] > 0), "the player's meter shows the mono tone");
                app.Ui(() => player.Close());
            }
            finally
            {
                Close();
                if (!feed.HasExited) feed.Kill();
            }
        }

        // A loopback SMTP server speaking enough to take the app's EHLO and STARTTLS (the tiles send with EnableSsl).
        static TcpListener Smtp(StringBuilder seen)
        {
            // Port 0 lets the OS choose, and the test reads the chosen port from LocalEndpoint for
            // the smtp_port setting.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Serves one connection on a background thread and records every line the client
            // sends. At STARTTLS it answers 220 and stops without any TLS handshake, since the
            // test only needs that command to arrive.
            new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        // If the client goes quiet, the 20 s timeout makes ReadLine throw, and the
                        // empty catch ends the thread.
                        client.ReceiveTimeout = 20000;
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 127.0.0.1 ESMTP");
                        for (string line; (line = reader.ReadLine()) != null;)
                        {
                            lock (seen) seen.AppendLine(line);
                            // A multiline EHLO reply: each line starts 250- and the last starts
                            // 250 followed by a space. It advertises STARTTLS so that the client
                            // sends it.
                            if (line.StartsWith("EHLO")) writer.Write("250-127.0.0.1\r\n250-STARTTLS\r\n250 AUTH PLAIN LOGIN\r\n");
                            else if (line == "STARTTLS") { writer.WriteLine("220 Go ahead"); break; }
                            else writer.WriteLine("250 OK");
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void TileFedNothingRaisesItsIoAlarmToLogStatusAndMail()
        {
            var seen = new StringBuilder();
            var smtp = Smtp(seen);
            // Turns on the alarm with logging and mail, and points SMTP at the loopback listener.
            // Only ismail is switched back off in finally.
            App.Setting("isalarm", true);
            App.Setting("islog", true);
            App.Setting("ismail", true);
            App.Setting("mail_from", "mv@example.com");
            App.Setting("mail_to", "ops@example.com");
            App.Setting("mail_password", "6FXwV8YuLwPrIVFc6y74ug==");
            App.Setting("smtp_host", "127.0.0.1");
            App.Setting("smtp_port", ((IPEndPoint)smtp.LocalEndpoint).Port);
            int port = FreeUdpPort();
            // No feed is started on this port, so the tile receives nothing and raises its IO
            // alarm. The expected log line carries channel 1, the URL, Loop00 and IO Error.
            string line = ", 1, udp://127.0.0.1:" + port + ", Loop00,  IO Error";
            Open(2, Udp(0, 0, port));
            try
            {
                App.Until(() => File.Exists(TodayLog()) && File.ReadAllText(TodayLog()).Contains(line), "the IO alarm is logged");
                App.Until(() => (string)JObject.Parse(File.ReadAllText(App.At("web", "App_Data", "1.json")))["io_status"] == "1", "1.json shows the IO alarm");
                // seen is locked because the server thread appends to it at the same time.
                App.Until(() => { lock (seen) return seen.ToString().Contains("STARTTLS"); }, "the alarm mail reaches the SMTP server");
                // The first line the client sent must be EHLO.
                Assert.StartsWith("EHLO", seen.ToString());
            }
            finally
            {
                Close();
                smtp.Stop();
                App.Setting("ismail", false);
            }
        }
    }
}

