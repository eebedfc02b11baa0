/*
 * Starts tile controls from the app's assembly by reflection, plays loopback streams on them, and
 * polls their private state through Pump until playback, meter or overlay data show up. NewTile,
 * Run, State and Level serve every tile test in this class. UdpTile bundles the sender, form and
 * cleanup for the UDP cases, while the HLS case runs its own sender, HTTP server and folder. The
 * form is created on the test thread, so that thread is its UI thread, and only pumping lets the
 * tiles' cross-thread updates arrive.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static AppTests.Ui;

namespace AppTests
{
    // Tiles play loopback streams through GStreamer, built and started the way Form19 does it
    // (new tile, Bounds, isalarm, Controls.Add; later startview).
    public partial class TileTests
    {
        /// <summary>
        /// Any type in the app's assembly would do here: it pins the assembly so tile types can be
        /// looked up by full-name string.
        /// </summary>
        static readonly Assembly App = typeof(gstreamer15.FreezeDetector).Assembly;

        /// <summary>
        /// Starts a child process directly, without a shell, with both output streams redirected
        /// away from the test console.
        /// </summary>
        static Process Run(string file, string args) =>
            Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });

        static Control NewTile(string type, Form form)
        {
            // The true argument lets Activator use a non-public parameterless constructor. An
            // unknown type name makes GetType return null, and CreateInstance then throws.
            var tile = (Control)Activator.CreateInstance(App.GetType("customcntrol." + type), true);
            tile.Name = "vv00";
            // These bounds leave a 2-pixel margin inside the 560x400 form.
            tile.Bounds = new Rectangle(2, 2, 536, 356);
            // isalarm is cleared before the tile joins the form. GetField without binding flags
            // finds only public fields, so this field must be public.
            tile.GetType().GetField("isalarm").SetValue(tile, false);
            form.Controls.Add(tile);
            return tile;
        }

        /// <summary>
        /// A zero timeout returns the current state at once, without waiting for a pending change.
        /// The pending state and the return code are discarded.
        /// </summary>
        static Gst.State State(Control tile)
        {
            ((Gst.Element)Field(tile, "_pipeline")).GetState(out Gst.State state, out _, 0);
            return state;
        }

        /// <summary>
        /// lbl1 is the meter's left label, read through its NewText property. An empty string means
        /// no level has arrived yet.
        /// </summary>
        static string Level(Control tile) { var l = Field(tile, "lbl1"); return (string)l.GetType().GetProperty("NewText").GetValue(l); }

        [Fact]
        public void UdpTilePlaysLoopbackTsWithMeterAndServiceInfo()
        {
            // service_name metadata puts "LoopService" into the stream's service description,
            // which the overlay's ServiceName must report.
            UdpTile("-f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440:sample_rate=48000 -ac 2 -metadata service_name=LoopService", tile =>
            {
                var overlay = (gstreamer15.VideoInfoOverlay)Field(tile, "overlay");

                Assert.True(Pump(() => State(tile) == Gst.State.Playing && Level(tile) != "" && overlay.ServiceName == "LoopService", 30),
                    $"state {State(tile)}, level '{Level(tile)}', service '{overlay.ServiceName}'");
                Assert.InRange(double.Parse(Level(tile)), -60.0, 0.0);

                // the meter and the overlay are set from GStreamer's threads, but Mono's paint dies on a redraw begun off the UI thread
                var ui = Thread.CurrentThread;
                // The handler below stores the sender's type name as the key. When the event fires
                // on a thread other than ui, captured above, it adds a suffix to the key.
                var redrawn = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
                // One off-thread redraw by either control adds a second key for that control and
                // breaks the equality below.
                InvalidateEventHandler seen = (s, e) => redrawn[s.GetType().Name + (Thread.CurrentThread == ui ? "" : " off the UI thread")] = true;
                ((Control)Field(tile, "lbl1")).Invalidated += seen;
                overlay.Invalidated += seen;
                // Pumps for 3 s with a condition that never holds, so meter and overlay updates
                // can arrive.
                Pump(() => false, 3);
                // Ordinal sorting puts "VideoInfoOverlay" before "customlbl", because 'V' (0x56)
                // sorts below 'c' (0x63). Exactly these two on-thread keys must exist, so each
                // control must redraw at least once, and only on the UI thread.
                Assert.Equal(new[] { "VideoInfoOverlay", "customlbl" }, redrawn.Keys.OrderBy(k => k, StringComparer.Ordinal));
            });
        }

        // Plays a loopback TS made by ffmpeg from the given inputs on a UDP tile, then check(tile).
        static void UdpTile(string inputs, Action<Control> check)
        {
            int port = FreePort(SocketType.Dgram, ProtocolType.Udp);
            // -re sends in real time. -g 25 gives one key frame per second at 25 fps. pkt_size
            // 1316 carries seven 188-byte TS packets per datagram, and -t 60 ends the sender after
            // a minute.
            var sender = Run("ffmpeg", "-hide_banner -loglevel error -re " + inputs + " -c:v libx264 -preset ultrafast -tune zerolatency -g 25 " +
                "-c:a aac -f mpegts -t 60 udp://127.0.0.1:" + port + "?pkt_size=1316");
            var form = new Form { Size = new Size(560, 400) };
            try
            {
                var tile = NewTile("custompanel", form);
                form.Show();
                tile.GetType().GetMethod("startview").Invoke(tile, new object[] { "udp://127.0.0.1:" + port, "Loop", 1, "", "", 0 });
                // check runs on this thread, and the form has no message loop of its own, so any
                // waiting inside check must go through Pump.
                check(tile);
                tile.Dispose();
            }
            finally
            {
                form.Dispose();
                // Only the sender is killed here, and nothing waits for it to exit.
                if (!sender.HasExited) sender.Kill();
            }
        }

        static string Right(Control tile) { var l = Field(tile, "lbl2"); return (string)l.GetType().GetProperty("NewText").GetValue(l); }

        // level posts a one-entry peak array for mono: the meter's first label shows its dB, the second "No Audio"
        [Fact]
        public void UdpTileShowsMonoAudioLevel()
        {
            UdpTile("-f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440:sample_rate=48000 -ac 1", tile =>
            {
                // Mono case: waits up to 20 s for the left label, then expects "No Audio" on the
                // right at once, without pumping for it.
                Assert.True(Pump(() => Level(tile) != "", 20), $"state {State(tile)}, level '{Level(tile)}'");
                Assert.InRange(double.Parse(Level(tile)), -60.0, 0.0);
                Assert.Equal("No Audio", Right(tile));
            });
        }

        // a program without video keeps the red border while its audio plays
        [Fact]
        public void UdpTileWithoutVideoStaysRedWhileAudioPlays()
        {
            // Audio only: ffmpeg is given no video input.
            UdpTile("-f lavfi -i sine=frequency=440:sample_rate=48000 -ac 2", tile =>
            {
                Assert.True(Pump(() => Level(tile) != "", 20), $"state {State(tile)}, level '{Level(tile)}'");
                // Once a level shows, five more seconds pass before the border colour is checked.
                Pump(() => false, 5);
                // Pump returns true as soon as cl is anything other than red. Assert.False
                // therefore passes only if the border stays red for the whole 3 s.
                Assert.False(Pump(() => (Color)Field(tile, "cl") != Color.Red, 3), "the border turned green while the video is missing");
            });
        }

        [Fact]
        public void HlsTilePlaysLoopbackPlaylist()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // hlssink writes 1 s segments, keeps at most 8 on disk, and keeps rewriting live.m3u8
            // in the temp folder.
            var sender = Run("gst-launch-1.0", "-q videotestsrc is-live=true ! video/x-raw,width=320,height=240,framerate=25/1 " +
                "! x264enc tune=zerolatency key-int-max=25 ! mpegtsmux name=m ! hlssink target-duration=1 max-files=8 " +
                $"location={dir}/seg%05d.ts playlist-location={dir}/live.m3u8 " +
                "audiotestsrc is-live=true ! audio/x-raw,channels=2 ! avenc_aac ! m.");
            int port = FreePort(SocketType.Stream, ProtocolType.Tcp);
            // HttpListener serves that folder on a free loopback TCP port.
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            new Thread(() =>
            {
                // static file server for the playlist and its segments
                while (http.IsListening)
                {
                    try
                    {
                        // GetContext throws once http.Stop runs. The catch swallows it, and
                        // IsListening turning false ends the loop. The thread is a background
                        // thread, so it cannot keep the process alive.
                        var ctx = http.GetContext();
                        // Path.GetFileName keeps only the last part of the request path, so each
                        // request maps to a file directly in the folder. A missing file gets a 404
                        // with an empty body.
                        string file = Path.Combine(dir, Path.GetFileName(ctx.Request.Url.AbsolutePath));
                        byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                        ctx.Response.StatusCode = File.Exists(file) ? 200 : 404;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            var form = new Form { Size = new Size(560, 400) };
            try
            {
                // The tile starts only after at least three segments exist, which may take up to
                // 20 s.
                Assert.True(Pump(() => Directory.GetFiles(dir, "*.ts").Length >= 3, 20), "hlssink wrote no segments");
                var tile = NewTile("custompanelhls", form);
                form.Show();
                tile.GetType().GetMethod("startview").Invoke(tile, new object[] { $"http://127.0.0.1:{port}/live.m3u8", "Loop", 0 });

                // Only the state and the meter are awaited; frames are not counted here.
                Assert.True(Pump(() => State(tile) == Gst.State.Playing && Level(tile) != "", 30), $"state {State(tile)}, level '{Level(tile)}'");
                Assert.True((bool)Field(tile, "isvideo") && (bool)Field(tile, "isaudio"));
                tile.Dispose();
            }
            finally
            {
                // Cleanup order: the form first, then the HTTP server, the sender and finally the
                // folder.
                form.Dispose();
                http.Stop();
                if (!sender.HasExited) sender.Kill();
                Directory.Delete(dir, true);
            }
        }
    }
}
