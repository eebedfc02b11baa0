/*
 * Runs each non-UDP stream tile against a real local source started as a child process, and checks
 * through the tile's private fields that its GStreamer pipeline reaches Playing with a drawn frame
 * and a dB reading. WithTile fixes the order for every case: the servers delegate fills the
 * process list, then the tile is built and shown, then start calls startview, then check polls
 * through Pump. Pump keeps this thread, which owns the form, processing the calls the tile
 * marshals onto it. Frames, Level, Right and State read the tile between pumps, and Listening
 * holds back the TCP servers' clients until the server accepts connections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using static AppTests.Ui;

namespace AppTests
{
    // The other stream tiles (AUDIO-UDP, RTMP, SRT, RTSP) each play a loopback source; the capture-card tile
    // meets no card. Shared setup: a temp folder, the senders/servers (killed at the end), the tile on a form.
    public partial class TileTests
    {
        /// <summary>
        /// Shared gst-launch fragment: a live 320x240 test pattern at 25 fps, encoded as H.264 with
        /// a key frame at most every 25 frames, which is one per second.
        /// </summary>
        const string Video = "videotestsrc is-live=true ! video/x-raw,width=320,height=240,framerate=25/1 ! x264enc tune=zerolatency key-int-max=25";
        /// <summary>
        /// Live stereo test tone at reduced volume, encoded as AAC. Callers turn it mono by
        /// replacing the text "channels=2", so that exact substring must stay in this string.
        /// </summary>
        const string Audio = "audiotestsrc is-live=true volume=0.3 ! audio/x-raw,channels=2 ! avenc_aac";

        // Frames the tile's video sink has drawn (basesink stats).
        static long Frames(Control tile)
        {
            // The pipeline comes from the tile's private field. GetByInterface picks the element
            // that implements the video overlay interface, which is the sink rendering into the
            // tile.
            var sink = ((Gst.Bin)Field(tile, "_pipeline")).GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            // The sink's stats property is a structure serialized to text. Backslashes are
            // stripped before the regex so an escaped form still matches. A null stats becomes an
            // empty string, which simply fails to match.
            var m = Regex.Match(((string)sink["stats"] ?? "").Replace("\\", ""), @"rendered=\(guint64\)(\d+)");
            // With no match yet, the count reads as zero frames, so polling callers keep waiting
            // instead of throwing.
            return m.Success ? long.Parse(m.Groups[1].Value) : 0;
        }

        // Starts the given processes, builds the tile on a form, calls start(tile) and then check(tile); cleans up.
        static void WithTile(string type, Action<string, List<Process>> servers, Action<Control> start, Action<Control> check)
        {
            // A fresh GUID-named folder per call keeps each run's config, log and pid files apart.
            // It is deleted recursively in the finally block.
            string dir = Path.Combine(Path.GetTempPath(), "tile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var procs = new List<Process>();
            var form = new Form { Size = new Size(560, 400) };
            try
            {
                // The servers start before the tile exists. If a servers delegate fails its own
                // readiness assert, the processes it already added to procs are still killed
                // below.
                servers(dir, procs);
                var tile = NewTile(type, form);
                form.Show();
                start(tile);
                check(tile);
                // This disposes the tile while its sources still run. If a check throws, this line
                // is skipped, and form.Dispose disposes the tile as a child control instead.
                tile.Dispose();
            }
            finally
            {
                // The form is disposed before any process is killed, so the tile is gone before
                // its source stops.
                form.Dispose();
                // Each child still running is killed and given up to five seconds to exit before
                // its folder is deleted.
                foreach (var p in procs)
                    if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); }
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Shared pass condition for audio-and-video tiles. Within 30 seconds the pipeline must be
        /// Playing, the left meter label must show text, and the sink must have drawn a frame. The
        /// failure message records the last value of all three.
        /// </summary>
        static void PlaysWithMeter(Control tile)
        {
            Assert.True(Pump(() => State(tile) == Gst.State.Playing && Level(tile) != "" && Frames(tile) > 0, 30),
                $"state {State(tile)}, level '{Level(tile)}', frames {Frames(tile)}");
            // The meter text must parse as a number from -60 to 0 dB. Text that is not a number
            // makes double.Parse throw.
            Assert.InRange(double.Parse(Level(tile)), -60.0, 0.0);
            // The tile's own isvideo and isaudio flags must both be set.
            Assert.True((bool)Field(tile, "isvideo") && (bool)Field(tile, "isaudio"));
        }

        // A mono source's level has one channel: lbl1 shows its dB, lbl2 "No Audio".
        static void PlaysWithMeter(Control tile, int channels)
        {
            PlaysWithMeter(tile);
            // Only the mono case adds a check: lbl2 gets up to five more seconds to show "No
            // Audio". Stereo leaves lbl2 unchecked.
            if (channels == 1) Assert.True(Pump(() => Right(tile) == "No Audio", 5), $"lbl2 '{Right(tile)}'");
        }

        /// <summary>
        /// Readiness probe for TCP servers. A refused connection throws SocketException and reads
        /// as not listening, and the client is disposed at once. The UDP and SRT sources cannot be
        /// probed this way.
        /// </summary>
        static bool Listening(int port)
        {
            try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return true; } }
            catch (SocketException) { return false; }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void AudioUdpTileShowsPatternWithMeterAndRaisesAudioLoss(int channels)
        {
            // FreePort binds a socket to get the port and then closes it, so ffmpeg sends to a
            // port that was free a moment ago.
            int port = FreePort(SocketType.Dgram, ProtocolType.Udp);
            // 8 s of tone, then silence: the tile's audio alarm needs more than audio_time (5) seconds of it
            WithTile("custompanelaudio", (dir, procs) => procs.Add(Run("ffmpeg", "-hide_banner -loglevel error -re -f lavfi -i sine=frequency=440:sample_rate=48000:duration=8,apad " +
                    "-ac " + channels + " -c:a aac -f mpegts -t 40 udp://127.0.0.1:" + port + "?pkt_size=1316")),
                tile => tile.GetType().GetMethod("startview").Invoke(tile, new object[] { "udp://127.0.0.1:" + port, "Radio", 1, "", "", 0, "smpte" }),
                tile =>
                {
                    // This is the same wait and range check as PlaysWithMeter, written inline.
                    // This tile's isvideo and isaudio flags are not asserted.
                    Assert.True(Pump(() => State(tile) == Gst.State.Playing && Level(tile) != "" && Frames(tile) > 0, 30),
                        $"state {State(tile)}, level '{Level(tile)}', frames {Frames(tile)}");
                    Assert.InRange(double.Parse(Level(tile)), -60.0, 0.0);
                    // a mono level has one channel: lbl2 shows "No Audio"
                    if (channels == 1) Assert.True(Pump(() => Right(tile) == "No Audio", 5), $"lbl2 '{Right(tile)}'");
                    // llb1 is the loss label. The tone ends at 8 s and the alarm needs more than 5
                    // s of silence, so it can show about 13 s after the sender starts. That fits
                    // inside the 25 s allowed after the playing wait.
                    var loss = (Label)Field(tile, "llb1");
                    Assert.True(Pump(() => loss.Visible, 25), "no AUDIO LOSS after the tone stopped");
                    // Once the alarm is up, the border colour field cl must be red.
                    Assert.Equal(Color.Red, Field(tile, "cl"));
                });
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void RtmpTilePlaysLoopbackNginxRtmp(int channels)
        {
            int port = FreePort(SocketType.Stream, ProtocolType.Tcp);
            // RTMP needs a server between the sender and the tile, so nginx with its RTMP module
            // is started first on a free TCP port.
            WithTile("custompanelrtmp", (dir, procs) =>
            {
                // daemon off and master_process off keep nginx as one foreground process, so the
                // Process object is the server itself and killing it stops serving. The pid file
                // and error log go into the temp folder. Doubled braces are literal braces in the
                // interpolated string.
                File.WriteAllText(Path.Combine(dir, "nginx.conf"), "load_module /usr/lib/nginx/modules/ngx_rtmp_module.so;\ndaemon off;\nmaster_process off;\n" +
                    $"pid {dir}/nginx.pid;\nerror_log {dir}/error.log;\nevents {{}}\nrtmp {{ server {{ listen 127.0.0.1:{port}; application live {{ live on; }} }} }}\n");
                // -p makes the temp folder nginx's prefix, and -e sends startup errors to the same
                // log.
                procs.Add(Run("nginx", $"-p {dir} -e {dir}/error.log -c {dir}/nginx.conf"));
                // The publisher starts only once nginx accepts TCP connections, which may take up
                // to 10 s.
                Assert.True(Pump(() => Listening(port), 10), "nginx rtmp did not listen");
                // ffmpeg publishes 60 s of stream at real-time speed (-re) to application live,
                // stream key x, which is the URL the tile then plays.
                procs.Add(Run("ffmpeg", $"-hide_banner -loglevel error -re -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440 -ac {channels} " +
                    $"-c:v libx264 -preset ultrafast -tune zerolatency -g 25 -c:a aac -ar 44100 -t 60 -f flv rtmp://127.0.0.1:{port}/live/x"));
            },
                tile => tile.GetType().GetMethod("startview").Invoke(tile, new object[] { $"rtmp://127.0.0.1:{port}/live/x", "Loop", 0 }),
                tile => PlaysWithMeter(tile, channels));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void SrtTilePlaysLoopbackSrtListener(int channels)
        {
            // SRT runs over UDP, so the port is taken from a datagram socket.
            int port = FreePort(SocketType.Dgram, ProtocolType.Udp);
            // srtsink with no host in its URI waits as a listener on the port, and the tile
            // connects to it. The trailing "! m." links the audio branch into the muxer named m.
            // There is no Listening gate, so PlaysWithMeter's 30 s wait also covers startup.
            WithTile("custompanelsrt", (dir, procs) => procs.Add(Run("gst-launch-1.0", $"-q {Video} ! mpegtsmux name=m ! srtsink uri=srt://:{port} {Audio.Replace("channels=2", "channels=" + channels)} ! m.")),
                tile => tile.GetType().GetMethod("startview").Invoke(tile, new object[] { $"srt://127.0.0.1:{port}", "Loop", 0 }),
                tile => PlaysWithMeter(tile, channels));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void RtspTilePlaysLoopbackRtspServer(int channels)
        {
            int port = FreePort(SocketType.Stream, ProtocolType.Tcp);
            WithTile("custompanelrtsp", (dir, procs) =>
            {
                // The RTSP server is a short Python GStreamer script, written into the temp folder
                // and given the port as its first argument.
                string script = Path.Combine(dir, "rtsp.py");
                // The factory is shared, so one media pipeline serves every client. Its payloaders
                // are named pay0 and pay1, the names the RTSP server library uses to find each
                // stream: H.264 on payload type 96 and AAC on 97.
                File.WriteAllText(script, "import sys, gi\ngi.require_version('GstRtspServer', '1.0')\nfrom gi.repository import Gst, GstRtspServer, GLib\n" +
                    "Gst.init(None)\ns = GstRtspServer.RTSPServer(address='127.0.0.1', service=sys.argv[1])\nf = GstRtspServer.RTSPMediaFactory()\nf.set_shared(True)\n" +
                    $"f.set_launch('( {Video} ! rtph264pay name=pay0 pt=96 {Audio.Replace("channels=2", "channels=" + channels)} ! rtpmp4gpay name=pay1 pt=97 )')\n" +
                    "s.get_mount_points().add_factory('/live', f)\ns.attach(None)\nGLib.MainLoop().run()\n");
                // The interpreter is a child process in procs, so WithTile kills the server at the
                // end.
                procs.Add(Run("/usr/bin/python3", $"{script} {port}"));
                // The tile starts only once the server accepts TCP connections on the port, within
                // 10 s.
                Assert.True(Pump(() => Listening(port), 10), "RTSP server did not listen");
            },
                tile => tile.GetType().GetMethod("startview").Invoke(tile, new object[] { $"rtsp://127.0.0.1:{port}/live", "Loop", 0 }),
                tile => PlaysWithMeter(tile, channels));
        }

        [Fact]
        public void CaptureCardTileWithoutCardReportsItCannotPlay()
        {
            // The real console writer is kept so the redirect can be undone.
            var console = Console.Out;
            var output = new StringWriter();
            WithTile("custompaneldecklink", (dir, procs) => { },
                tile =>
                {
                    // Only startview's output is captured. The finally restores the console even
                    // if Invoke throws, so later tests write to the real console.
                    Console.SetOut(output);
                    // With no capture card present, the pipeline cannot change state, and the tile
                    // writes GStreamer's state-change failure text to the console.
                    try { tile.GetType().GetMethod("startview").Invoke(tile, new object[] { "0", "Card", 0, "auto" }); }
                    finally { Console.SetOut(console); }
                },
                tile =>
                {
                    // The message is matched as a substring of everything written during
                    // startview.
                    Assert.Contains("Unable to set the pipeline to the playing state", output.ToString());
                    // The pipeline must also be left in a state other than Playing.
                    Assert.NotEqual(Gst.State.Playing, State(tile));
                });
        }
    }
}
