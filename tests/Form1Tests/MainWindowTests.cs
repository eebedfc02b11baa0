/*
 * Drives the real main window from end to end. A shared App fixture runs Form1 with its own
 * message loop on a dedicated STA thread, and tests reach it in three ways: by Invoke, by the web
 * layer's command sender or raw TCP on port 5557, and by editing the config files the app reads.
 * Helpers write channel profiles and config.xml settings, a command makes the app reread them, and
 * Until polls for the result. config.xml and rtspserver.yml are captured when the fixture starts
 * and written back only on Dispose, so each test's edits persist into later tests in the
 * collection.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Form1Tests
{
    /// <summary>
    /// The main window on its own UI thread, started as Program.Main starts it (behind the trial check,
    /// on a fresh or running trial record); config\ is the shipped one beside the test, restored afterwards.
    /// </summary>
    public sealed class App : IDisposable
    {
        /// <summary>
        /// Assigned only after Shown has fired. The test thread reaches it only through Invoke.
        /// </summary>
        public readonly Encoder.Form1 Form;
        readonly Thread ui;
        /// <summary>
        /// Raw bytes of config.xml and the lines of the yml, captured before any test edits them.
        /// </summary>
        readonly byte[] config;
        readonly string[] yml;

        /// <summary>
        /// Runs once, before the first App is built, so the base directory is fixed before the app
        /// joins any path.
        /// </summary>
        static App()
        {
            // The app joins AppDomain.BaseDirectory + @"config\..." and so on: the exe's BaseDirectory ends
            // with a separator, the test host's does not. Mono's live setup object takes the exe's form.
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            // Appending "/" makes the test host's base directory end with a separator, like the
            // exe's, so paths joined by plain concatenation stay inside it.
            if (!setup.ApplicationBase.EndsWith("/"))
                setup.ApplicationBase += "/";
        }

        // A field of one of the app's objects, whatever its access.
        public static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        public static string At(params string[] parts)
        {
            // BaseDirectory always comes first, so At("config", "config.xml") names the shipped
            // config beside the test.
            return Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(parts).ToArray());
        }

        public App()
        {
            // Both snapshots are taken before the window exists.
            config = File.ReadAllBytes(At("config", "config.xml"));
            yml = File.ReadAllLines(At("config", "rtspserver.yml"));
            Encoder.Form1 form = null;
            var shown = new ManualResetEventSlim();
            // The form is created on the new thread, so that thread owns its handle and message
            // loop. The outer local is read only after Shown.
            ui = new Thread(() =>
            {
                form = new Encoder.Form1();
                form.Shown += (s, e) => shown.Set();
                // Application.Run blocks this thread until the form closes.
                Application.Run(form);
            });
            // The apartment state must be set before Start, and WinForms needs STA for its UI
            // thread.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the window never closes.
            ui.IsBackground = true;
            ui.Start();
            // Waits up to 60 s for Shown. Waiting on the event also makes the form reference set
            // on the UI thread visible here.
            Assert.True(shown.Wait(60000), "the main window did not open");
            Form = form;
        }

        /// <summary>
        /// Invoke blocks until the UI thread has run f, and returns the result as object, which the
        /// cast converts back.
        /// </summary>
        public T Ui<T>(Func<T> f) { return (T)Form.Invoke(f); }

        public void Ui(Action a) { Form.Invoke(a); }

        /// <summary>
        /// Looks only among the form's direct children. An unknown name gives null.
        /// </summary>
        public T Find<T>(string name) where T : Control { return (T)Form.Controls[name]; }

        public gstreamer15.Form19 Viewer()
        {
            // Returns null while no viewer is open; SingleOrDefault throws if two are open.
            return Ui(() => Application.OpenForms.OfType<gstreamer15.Form19>().SingleOrDefault());
        }

        public string Tile(string name)
        {
            // Looks for a control with that name in every open viewer and returns its runtime type
            // name, which shows which kind of tile was built. Returns null when no viewer has the
            // name.
            return Ui(() => Application.OpenForms.OfType<gstreamer15.Form19>().Select(v => v.Controls[name]).Where(c => c != null).Select(c => c.GetType().Name).SingleOrDefault());
        }

        public static void Until(Func<bool> done, string what)
        {
            // Polls every 200 ms on the test thread, which the UI thread does not depend on. It
            // fails the test with the given description after 30 s.
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "timed out: " + what);
                Thread.Sleep(200);
            }
        }

        // The web's own sender (call.asmx's sendcommamnd through TcpTransfer); true when the app took the command.
        public static bool Send(string id, string command)
        {
            // The reply is checked as raw text and must contain "status":true.
            return new webapi2.api.call().sendcommamnd(id, command).Contains("\"status\":true");
        }

        // Channel profiles (config\N.xml) override the layout's cells; status files stay until deleted.
        public static void ClearProfiles()
        {
            // Every XML file except config.xml is deleted, including channel profiles and
            // reload.xml from earlier runs.
            foreach (string f in Directory.GetFiles(At("config"), "*.xml").Where(f => Path.GetFileName(f) != "config.xml"))
                File.Delete(f);
            foreach (string f in Directory.GetFiles(At("web", "App_Data"), "*.json"))
                File.Delete(f);
        }

        /// <summary>
        /// The file is named channel - 1, so channel 2 writes config\1.xml with ID 2. The "\n\r"
        /// separators are written as given.
        /// </summary>
        public static void Profile(int channel, string type, string source, string name, string video, string audio, string prog)
        {
            // As the web's SendRegistration writes it, channel is 1-based.
            File.WriteAllText(At("config", (channel - 1) + ".xml"), "<xml>\n\r<profile>\n\r <src_type>" + type + "</src_type>\n\r<source>" + source +
                "</source>\n\r<name>" + name + "</name>\n\r<video_id>" + video + "</video_id>\n\r<audio_id>" + audio + "</audio_id>\n\r<prog_id>" + prog +
                "</prog_id>\n\r<prog_name>" + type + "</prog_name>\n\r<ID>" + channel + "</ID>\n\r<ifacename>Sans</ifacename>\n\r<ifaceip></ifaceip>\n\r</profile>\n\r</xml>");
        }

        public static void Setting(string name, object value)
        {
            var doc = XDocument.Load(At("config", "config.xml"));
            // SetElementValue replaces the value, or adds the element when config lacks it. The
            // object is written in its string form, so false is stored as "false".
            doc.Element("configs").Element("config").SetElementValue(name, value);
            doc.Save(At("config", "config.xml"));
        }

        public void Dispose()
        {
            // Closing through Invoke ends Application.Run on the UI thread.
            Ui(() => Form.Close());
            // Allows up to 15 s for the loop to exit before the files are restored.
            ui.Join(15000);
            // Writing back the snapshots undoes every test's edits to config.xml and the yml.
            File.WriteAllBytes(At("config", "config.xml"), config);
            File.WriteAllLines(At("config", "rtspserver.yml"), yml);
        }
    }

    /// <summary>
    /// This collection ties one App instance to every class in "app", so xUnit opens the window
    /// once and runs those tests one at a time.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<App> { }

    [Collection("app")]
    public class MainWindowTests
    {
        readonly App app;

        public MainWindowTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void OpensBehindTheTrialCheckAndListensFor5557()
        {
            // The licence label is read on the UI thread.
            Assert.StartsWith("Trial", app.Ui(() => app.Find<Label>("lbl_licence").Text));
            Assert.True(Directory.Exists(App.At("Log")));
            // Connect throws if nothing listens on 5557, and that fails the test.
            using (var client = new TcpClient())
                client.Connect("127.0.0.1", 5557);
        }

        [Fact]
        public void WebCommandsRebuildTheViewer()
        {
            App.Setting("nowindow", 4);
            App.ClearProfiles();
            // Channels 1 and 2 become a LOG tile and a CLOCK tile.
            App.Profile(1, "LOG", "LOG", "LOG", "#FFFFFF", "#000000", "12");
            App.Profile(2, "CLOCK", "CLOCK", "CLOCK", "#FFFFFF", "#000000", "20");
            Assert.True(App.Send("0", "reloadsetting"));
            // The field is read from the test thread and polled until the int reaches 4.
            App.Until(() => (int)App.Field(app.Form, "nowindow") == 4, "reloadsetting reads nowindow");
            app.Ui(() => app.Find<Button>("btn_open").PerformClick());
            try
            {
                // Tiles are named vv plus row and column. In the 2 x 2 grid, channel 1 is vv00 and
                // channel 2 is vv01, and channels 3 and 4 are vv10 and vv11.
                Assert.Equal("custompanellog", app.Tile("vv00"));
                Assert.Equal("custompanelclock", app.Tile("vv01"));

                // a text that is not a command is dropped, the next one still runs
                using (var client = new TcpClient("127.0.0.1", 5557))
                    client.GetStream().Write(new byte[] { 0x7b, 0x7b }, 0, 2);
                // Channel 2's profile is rewritten as an image. reload for id 2 must then turn
                // vv01 into an image tile and refresh App_Data\2.json.
                App.Profile(2, "IMAGE", "IMAGE", "IMAGE", "#000000", App.At("none.png"), "Zoom");
                Assert.True(App.Send("2", "reload"));
                App.Until(() => app.Tile("vv01") == "custompanelimage", "reload turns tile 2 into an image");
                App.Until(() => File.ReadAllText(App.At("web", "App_Data", "2.json")).Contains("IMAGE"), "reload refreshes 2.json");

                Assert.True(App.Send("1", "fullscreen"));
                // The nested Ui calls run inline, because Invoke on the owning thread executes at
                // once. Tile 1's bounds must equal the viewer's full size at the origin.
                App.Until(() => app.Ui(() => app.Viewer().Controls["vv00"].Bounds == new System.Drawing.Rectangle(System.Drawing.Point.Empty, app.Viewer().Size)), "tile 1 fills the viewer");

                // reload.xml holds two profiles, with IDs 3 and 4. resetconfig must write them out
                // as channel files, so 3.xml ends up with ID 4.
                File.WriteAllText(App.At("config", "reload.xml"), "<xml><profile><src_type>CLOCK</src_type><source>CLOCK</source><name>CLOCK</name><video_id>#00FF00</video_id>" +
                    "<audio_id>#000000</audio_id><prog_id>10</prog_id><prog_name>CLOCK</prog_name><ID>3</ID><ifacename></ifacename><ifaceip></ifaceip></profile>" +
                    "<profile><src_type>LOG</src_type><source>LOG</source><name>LOG</name><video_id>#00FF00</video_id><audio_id>#000000</audio_id><prog_id>10</prog_id>" +
                    "<prog_name>LOG</prog_name><ID>4</ID><ifacename>Sans</ifacename><ifaceip></ifaceip></profile></xml>");
                Assert.True(App.Send("1", "resetconfig"));
                App.Until(() => app.Tile("vv11") == "custompanellog", "resetconfig adds tiles 3 and 4");
                Assert.Equal("custompanelclock", app.Tile("vv10"));
                Assert.Equal("4", XDocument.Load(App.At("config", "3.xml")).Root.Element("profile").Element("ID").Value);

                // 6 windows: the largest divisor not above the square root gives 2 rows of 3
                App.Setting("nowindow", 6);
                // For 6, the square root is about 2.45. Of the divisors 1 and 2, the largest is 2,
                // giving 2 rows of 6 / 2 = 3 columns, so channel 3's clock moves to vv02.
                Assert.True(App.Send("0", "reloadsetting"));
                App.Until(() => app.Tile("vv02") == "custompanelclock", "reloadsetting regrids to 2 x 3");
                Assert.Equal(new[] { 2, 3 }, app.Ui(() => new[] { app.Viewer().row, app.Viewer().col }));
            }
            finally
            {
                // The viewer is closed even when a check fails, so later tests start without one.
                app.Ui(() => app.Find<Button>("btn_close").PerformClick());
            }
        }

        /// <summary>
        /// A refused TCP connection throws SocketException and reads as not listening.
        /// </summary>
        static bool Listening(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void ServerDialogPatchesTheYmlSavesConfigAndRestartsTheServer()
        {
            // The dialog is built, filled and applied on the UI thread, then returned so the
            // finally block can close it.
            var dialog = app.Ui(() =>
            {
                var d = new gstreamer15.server();
                d.Show(app.Form);
                ((NumericUpDown)d.Controls["nu_rtspport"]).Value = 18554;
                ((NumericUpDown)d.Controls["nu_rtmpport"]).Value = 11935;
                ((NumericUpDown)d.Controls["nu_hlsport"]).Value = 18888;
                ((NumericUpDown)d.Controls["nu_webrtcport"]).Value = 18889;
                ((CheckBox)d.Controls["chk_wecrtc"]).Checked = false;
                ((CheckBox)d.Controls["chk_rtspserver"]).Checked = true;
                ((CheckBox)d.Controls["chk_rtmp"]).Checked = false;
                ((Button)d.Controls["btn_rtsp"]).PerformClick();
                return d;
            });
            try
            {
                // The yml is checked at fixed indexes, so the shipped file's layout must not
                // shift.
                string[] yml = File.ReadAllLines(App.At("config", "rtspserver.yml"));
                Assert.Equal("rtspAddress: :18554", yml[73]);
                Assert.Equal("rtmpDisable: yes", yml[100]);
                Assert.Equal("hlsAddress: :18888", yml[122]);
                // WebRTC has its own keys, and no key is written twice
                Assert.Equal(new[] { "webrtcDisable: yes", "webrtcAddress: :18889" }, new[] { yml[172], yml[174] });
                // hlsAddress may appear only once.
                Assert.Single(yml, l => l.StartsWith("hlsAddress:"));
                var c = XDocument.Load(App.At("config", "config.xml")).Root.Element("config");
                // Booleans are stored as lowercase text. RTMP is switched off but still records
                // port 11935.
                Assert.Equal(new[] { "true", "18554", "false", "11935", "false", "18889" }, new[] { "isserver", "rtsp_port", "isrtmp", "rtmp_port", "iswebrtc", "webrtc_port" }.Select(n => c.Element(n).Value));
                // the tiles read config.xml by position: saveoutput keeps all 47 in place
                var ds = new DataSet();
                ds.ReadXml(App.At("config", "config.xml"));
                // DataSet reads the config element as a table whose columns follow the element
                // order. 47 columns must remain, with rtsp_port at index 23.
                Assert.Equal(47, ds.Tables[0].Columns.Count);
                Assert.Equal("rtsp_port", ds.Tables[0].Columns[23].ColumnName);
                // Allows up to 30 s for the restarted server to listen on the new RTSP and HLS
                // ports. RTMP is disabled, so its port must stay closed.
                App.Until(() => Listening(18554) && Listening(18888), "the streaming server listens on the new ports");
                Assert.False(Listening(11935));

                // the web's serversetting turns the server off, here with an empty port, and sends reloadserver
                App.Setting("isserver", false);
                App.Setting("rtsp_port", "");
                Assert.True(App.Send("0", "reloadserver"));
                App.Until(() => !Listening(18554), "reloadserver stops the streaming server");
                // The server flag drops to false, but the empty port leaves rtsp_port at 18554.
                Assert.False(app.Form.isrtspserver);
                Assert.Equal(18554, app.Form.rtsp_port);
            }
            finally
            {
                app.Ui(() => dialog.Close());
                // Turns the server off and restores port 8554 in config.xml. The reply to this
                // Send is not checked.
                App.Setting("isserver", false);
                App.Setting("rtsp_port", 8554);
                App.Send("0", "reloadserver");
                // read between the UI thread's messages: once it is 8554, reloadserver has run to its end and written config.xml
                App.Until(() => app.Ui(() => app.Form.rtsp_port) == 8554, "reloadserver reads the restored port");
            }
        }
    }
}
