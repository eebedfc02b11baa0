/*
 * Exercises the site's web methods through the shared Site fixture. It checks both their replies
 * and the files they leave under the run folder: the sqlite database, config XML, App_Data status
 * files, logs and reload.xml. All tests share one running site and folder, so state persists
 * between them in whatever order xUnit runs them. Tests that need users press the index setup
 * button first, and pressing it again must still succeed. Receive takes the app's side by
 * listening on loopback port 5557, while the scan and format tests make their own input with
 * ffmpeg and a local HttpListener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebTests
{
    [Collection("site")]
    public class WebJobTests
    {
        /// <summary>
        /// The exact reply every settings form gives while nothing listens on 5557.
        /// </summary>
        const string Saved = "Config save successfully. But App is not Running";
        readonly Site site;

        public WebJobTests(Site site)
        {
            // xUnit passes in the one Site of the "site" collection.
            this.site = site;
        }

        [Fact]
        public void SetupButtonsCreateTablesAndSampleRows()
        {
            // Other tests press this button as well, so a repeated press is expected to return 200
            // too.
            Assert.Equal(HttpStatusCode.OK, site.PressButton1("index.aspx"));
            Assert.Equal(HttpStatusCode.OK, site.PressButton1("chnagepassword.aspx"));
            // the sample stream row has the fixed ID 1, so a second click fails on the primary key
            Assert.Equal(HttpStatusCode.InternalServerError, site.PressButton1("chnagepassword.aspx"));
            // Setup writes the database under the site's web folder.
            Assert.True(File.Exists(site.At("web", "transcoder.sqlite")));
        }

        [Fact]
        public void LoginChecksUserAndPassword()
        {
            site.PressButton1("index.aspx");
            // The user and id 1 come from the sample rows written by the index setup.
            var ok = site.CallJson("login", new { uname = "jdoe", password = "PASSWORD_PLACEHOLDER" });
            Assert.True((bool)ok["status"]);
            Assert.Equal("John Doe", (string)ok["username"]);
            Assert.Equal(1, (int)ok["id"]);
            // A wrong password and an unknown user get different messages.
            Assert.Equal("Username or password incorrect!", (string)site.CallJson("login", new { uname = "jdoe", password = "x" })["message"]);
            Assert.Equal("User not Exist!", (string)site.CallJson("login", new { uname = "nobody", password = "x" })["message"]);
        }

        [Fact]
        public void ChangepasswordNeedsTheOldPassword()
        {
            site.PressButton1("index.aspx");
            // right after a login, which must have let go of the database, several times over
            string old = "PASSWORD_PLACEHOLDER";
            // Each round logs in with the current password and then changes it. Round 0 moves the
            // setup password to n3w0 and round 5 leaves n3w5, so afterwards the setup password no
            // longer matches.
            for (int i = 0; i < 6; i++)
            {
                Assert.True((bool)site.CallJson("login", new { uname = "rdoe", password = old })["status"]);
                // User id 2 is the user that logged in just above; the old and new passwords go in
                // as form fields.
                var changed = site.CallJson("changepassword", Site.Form("id", "2", "oldpassword", old, "password", "n3w" + i));
                Assert.Equal("Password Change successfully", (string)changed["message"]);
                old = "n3w" + i;
            }
            var r = site.CallJson("changepassword", Site.Form("id", "2", "oldpassword", "PASSWORD_PLACEHOLDER", "password", "x"));
            Assert.Equal("Old password not matched", (string)r["message"]);
        }

        [Fact]
        public void SendRegistrationWritesProfileThatGetconfigReadsAndDeleteconfigRemoves()
        {
            // a source URL and a name with characters that XML and JSON escape
            var r = site.CallJson("SendRegistration", Site.Form("ddl_srctype", "UDP", "source", "udp://239.1.1.1:1234?fifo_size=1000&overrun_nonfatal=1", "chname", "Svc \"A\" <HD>", "channelid", "3",
                "ddl_service", "{\"program_id\":\"1\",\"program_name\":\"News & Co\",\"video_id\":\"0x100\",\"audio_id\":\"0x101\"}",
                "ddl_networkinterface", "{\"ip\":\"127.0.0.1\",\"name\":\"lo\",\"display\":\"127.0.0.1(lo)\"}"));
            // ddl_service and ddl_networkinterface carry JSON objects as string values, and their
            // fields come back as separate profile elements below.
            Assert.True((bool)r["status"]);
            // The profile lands in config/2.xml, while channel 3 names the status file and is the
            // key for getconfig and deleteconfig.
            string xml = File.ReadAllText(site.At("config", "2.xml"));
            var p = XDocument.Parse(xml).Root.Element("profile");
            // Values are compared in document order, so moving a profile element breaks this.
            // XDocument unescapes them, so the quotes, angle brackets and ampersands must come
            // back exactly as sent.
            Assert.Equal(new[] { "UDP", "udp://239.1.1.1:1234?fifo_size=1000&overrun_nonfatal=1", "Svc \"A\" <HD>", "0x100", "0x101", "1", "News & Co", "3", "lo", "127.0.0.1" },
                p.Elements().Select(e => e.Value));
            // the app is not running, so the web writes the tile's status file itself
            var status = JObject.Parse(File.ReadAllText(site.At("web", "App_Data", "3.json")));
            Assert.Equal("UDP", (string)status["type"]);
            Assert.Equal("Svc \"A\" <HD>", (string)status["chname"]);
            // getconfig must return the file's text unchanged, not a reformatted document.
            Assert.Equal(xml, site.Call("getconfig", new { id = "3" }));

            Assert.True((bool)site.CallJson("deleteconfig", new { id = "3" })["status"]);
            // Deletion removes both the profile and the status file, and getconfig then returns an
            // empty string.
            Assert.False(File.Exists(site.At("config", "2.xml")));
            Assert.False(File.Exists(site.At("web", "App_Data", "3.json")));
            Assert.Equal("", site.Call("getconfig", new { id = "3" }));

            r = site.CallJson("SendRegistration", Site.Form("ddl_srctype", "UDP", "source", "udp://239.1.1.1:1234", "chname", "B", "channelid", "4"));
            // Without ddl_service, a UDP source is refused.
            Assert.Equal("UDP Service not Selected", (string)r["message"]);
        }

        [Fact]
        public void SettingFormsWriteConfigXmlThatGetsettingReads()
        {
            // Each of the five forms reports a save while the app is not running.
            Assert.Equal(Saved, (string)site.CallJson("windowsetting", Site.Form("ddl_windows", "4", "ddl_networkinterface", "", "alarmsound", "beep.wav",
                "chk_transcoding", "false", "chk_preview", "true", "chk_alarm", "true"))["message"]);
            Assert.Equal(Saved, (string)site.CallJson("setwindow", new { noofwindow = 9 })["message"]);
            Assert.Equal(Saved, (string)site.CallJson("outputsetting", Site.Form("chk_isoutput", "true", "ddl_outputtype", "UDP",
                "outputurl", "udp://127.0.0.1:5000?pkt_size=1316&ttl=4", "ddl_framesize", "1280x720", "ddl_bitrate", "2000", "ddl_codec", "h264"))["message"]);
            Assert.Equal(Saved, (string)site.CallJson("serversetting", Site.Form("chk_isserver", "true", "chk_rtspport", "true", "txt_rtspport", "8554",
                "chk_rtmpport", "true", "txt_rtmpport", "1935", "chk_httpport", "false", "txt_httpport", "8888", "chk_webrtcport", "false",
                "txt_webrtcport", "8889", "chk_hlsremux", "false"))["message"]);
            Assert.Equal(Saved, (string)site.CallJson("mailsetting", Site.Form("chk_ismail", "true", "mailfrom", "mv@example.org", "mailpassword", "s3crét",
                "smtphost", "127.0.0.1", "smtpport", "2525", "mailto", "ops@example.org", "ccto", "", "repeatmail", "5"))["message"]);

            var c = XDocument.Load(site.At("config", "config.xml")).Root.Element("config");
            // nowindow is expected to be 9, not the 4 sent by windowsetting, because setwindow ran
            // later and overwrote it; only the listed keys are checked.
            var expect = new Dictionary<string, string> { ["nowindow"] = "9", ["nip"] = "", ["alarm_snd"] = "beep.wav", ["ispreview"] = "true",
                ["isudp"] = "true", ["udppath"] = "udp://127.0.0.1:5000?pkt_size=1316&ttl=4", ["udp_size"] = "1280x720", ["rtsp_port"] = "8554", ["ishls"] = "false",
                ["ismail"] = "true", ["smtp_port"] = "2525", ["mail_to"] = "ops@example.org", ["repeat_mail"] = "5" };
            foreach (var e in expect) Assert.Equal(e.Value, c.Element(e.Key).Value);
            // the app's tiles decrypt the saved password for their alarm mail
            string saved = c.Element("mail_password").Value;
            // Loads the app's Release build from the repo, so it must already be built there.
            // Invoke with a null target calls the static Decrypt, and the round trip must keep the
            // non-ASCII character.
            var decrypt = Assembly.LoadFrom(Path.Combine(site.Repo, "003_gstreamer15", "bin", "Release", "net48", "MV Multiviewr.exe")).GetType("gstreamer15.encdec").GetMethod("Decrypt");
            Assert.Equal("s3crét", decrypt.Invoke(null, new object[] { saved }));

            // getsetting leaves the password out, and saving the mail form with it empty keeps the stored one
            var s = JObject.Parse(site.Call("getsetting", null));
            // getsetting returns the password element empty.
            Assert.Equal("", (string)s["setting"]["configs"]["config"]["mail_password"]);
            Assert.Equal(Saved, (string)site.CallJson("mailsetting", Site.Form("chk_ismail", "true", "mailfrom", "mv@example.org", "mailpassword", "",
                "smtphost", "127.0.0.1", "smtpport", "2525", "mailto", "ops@example.org", "ccto", "", "repeatmail", "5"))["message"]);
            // The stored encrypted value is unchanged after the form is saved with an empty
            // password.
            Assert.Equal(saved, XDocument.Load(site.At("config", "config.xml")).Root.Element("config").Element("mail_password").Value);
            var networks = JArray.Parse(site.Call("getinteface", null));
            // getsetting's networks equal getinteface's list, and each display is built as
            // ip(name).
            Assert.Equal(networks.ToString(), s["networks"].ToString());
            Assert.All(networks, n => Assert.Equal((string)n["ip"] + "(" + (string)n["name"] + ")", (string)n["display"]));
        }

        [Fact]
        public void WithoutLicenceStreamBoardAndWindowListRefuse()
        {
            // A status file for tile 1 is written first, so the empty replies do not come from
            // missing data.
            File.WriteAllText(site.At("web", "App_Data", "1.json"), "{\"ID\":\"1\",\"type\":\"UDP\"}");
            Assert.Equal("", site.Call("getstream", null));
            Assert.Empty(JObject.Parse(site.Call("getsetting", null))["window"]);
        }

        [Fact]
        public void GetlogReturnsTodaysAlarmLog()
        {
            // The file name uses the local date as day-month-year. The Log folder must already
            // exist, because File.Delete throws on a missing directory but not on a missing file.
            string log = site.At("Log", DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt");
            File.Delete(log);
            Assert.Equal("Log File not Exist", site.Call("getlog", new { id = "1" }));
            string line = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", 1, udp://239.1.1.1:1234, Svc A,  Video Black\r\n";
            File.WriteAllText(log, line);
            // The log is returned verbatim, line ending included.
            Assert.Equal(line, site.Call("getlog", new { id = "1" }));
        }

        /// <summary>
        /// Takes the app's side: listens on loopback 5557 and accepts count connections one after
        /// another, reading each until the sender closes it, so each command is one connection. The
        /// listener stops in finally, so the port is freed even when an assertion fails; if 5557 is
        /// already taken, Start throws.
        /// </summary>
        static List<string> Receive(int count, Action act)
        {
            var listener = new TcpListener(IPAddress.Loopback, 5557);
            listener.Start();
            var got = new List<string>();
            var task = Task.Run(() =>
            {
                for (int i = 0; i < count; i++)
                    using (var client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                        got.Add(reader.ReadToEnd());
            });
            try
            {
                act();
                // got is filled on the background task and read here only as a count in the
                // failure text, or by the caller after Wait succeeds.
                Assert.True(task.Wait(30000), "the app side got " + got.Count + " of " + count + " commands");
            }
            finally
            {
                listener.Stop();
            }
            return got;
        }

        [Fact]
        public void CommandsReachTheAppOnPort5557()
        {
            var r = site.CallJson("sendcommamnd", new { id = "2", comm = "Reload" });
            // With no listener, sendcommamnd reports the app as down, while gotofullscreen still
            // answers Done.
            Assert.Equal("Application is not running", (string)r["message"]);
            Assert.Equal("Done", (string)site.CallJson("gotofullscreen", new { id = "4" })["message"]);

            // The three calls must arrive as three connections in this order.
            var got = Receive(3, () =>
            {
                Assert.Equal("Command execute successfully", (string)site.CallJson("sendcommamnd", new { id = "2", comm = "Reload" })["message"]);
                Assert.Equal("Done", (string)site.CallJson("gotofullscreen", new { id = "4" })["message"]);
                Assert.Equal("Config save successfully", (string)site.CallJson("setwindow", new { noofwindow = 16 })["message"]);
            });
            // The command name arrives lowercased, setwindow sends reloadsetting with id 0, and
            // the spacing inside each JSON text is compared exactly.
            Assert.Equal(new[] { "{\"command\":\"reload\", \"id\": 2}", "{\"command\":\"fullscreen\", \"id\": 4}", "{\"command\":\"reloadsetting\", \"id\": 0}" }, got);
        }

        string Upload(string method, byte[] file)
        {
            // The file goes as a multipart part named "file"; these replies come back as XML, and
            // Root.Value gives its text.
            var form = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "reload.xml" } };
            var res = site.Http.PostAsync(site.Url + "api/call.asmx/" + method, form).Result;
            return XDocument.Parse(res.Content.ReadAsStringAsync().Result).Root.Value;
        }

        [Fact]
        public void ResetconfigVariantsWriteReloadXml()
        {
            // All three upload variants write config/reload.xml.
            string reload = site.At("config", "reload.xml");
            byte[] xml = Encoding.UTF8.GetBytes("<configs><config><nowindow>25</nowindow></config></configs>");
            Assert.Contains("Config Changed Successfully", Upload("resetconfig", xml));
            Assert.Equal("25", XDocument.Load(reload).Root.Element("config").Element("nowindow").Value);
            Assert.Contains("Error Occured", Upload("resetconfig", Encoding.UTF8.GetBytes("not xml")));
            // A plain JSON call carries no file.
            Assert.Equal("No File uploaded.", (string)site.CallJson("resetconfig", null)["message"]);

            byte[] raw = Encoding.UTF8.GetBytes("<configs><config><nowindow>36</nowindow></config></configs>\n");
            Assert.Contains("Config Changed Successfully", Upload("resetconfigform", raw));
            // Bytes are compared, so resetconfigform must store the upload unchanged, trailing
            // newline included.
            Assert.Equal(raw, File.ReadAllBytes(reload));

            raw = Encoding.UTF8.GetBytes("<configs><config><nowindow>49</nowindow></config></configs>");
            // The file goes as a JSON array of byte values.
            Assert.True((bool)site.CallJson("resetconfigbyte", new { f = raw.Select(b => (int)b).ToArray(), fileName = "reload.xml" })["status"]);
            Assert.Equal(raw, File.ReadAllBytes(reload));
        }

        [Fact]
        public void ScanipListsTheProgramsOfATransportStream()
        {
            string ts = site.At("scan.ts");
            // Needs ffmpeg on the PATH; it writes a one-second MPEG-TS with one program.
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=size=160x120:rate=25 -f lavfi -i sine -t 1 " +
                "-c:v mpeg2video -c:a mp2 -metadata service_name=Svc -f mpegts " + ts) { UseShellExecute = false });
            Assert.True(ffmpeg.WaitForExit(60000));
            // Scanip is given a file path here in place of a network address.
            var programs = JArray.Parse(site.Call("Scanip", new { ip = ts, interf = "" }));
            var p = Assert.Single(programs);
            // 1, 0x100 and 0x101 are the program number and stream PIDs that ffmpeg's mpegts muxer
            // uses by default; Svc comes from the metadata set above.
            Assert.Equal(new[] { "1", "Svc", "0x100", "0x101" }, new[] { "program_id", "program_name", "video_id", "audio_id" }.Select(k => (string)p[k]));
            // A missing file gives an empty list.
            Assert.Empty(JArray.Parse(site.Call("Scanip", new { ip = site.At("none.ts"), interf = "" })));
        }

        [Fact]
        public void GetfomatListsTheFormatsOfAVideoPage()
        {
            int port = Site.FreePort();
            var http = new HttpListener();
            // Serves the same page for every request on a free port.
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Task.Run(() =>
            {
                while (http.IsListening)
                {
                    var ctx = http.GetContext();
                    byte[] page = Encoding.UTF8.GetBytes("<html><head><title>Clip</title></head><body><video poster=\"/thumb.jpg?size=1\">" +
                        "<source src=\"/clip.mp4\" type='video/mp4; codecs=\"avc1.42E01E\"'></video></body></html>");
                    ctx.Response.ContentType = "text/html";
                    ctx.Response.OutputStream.Write(page, 0, page.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                var v = JObject.Parse(site.Call("getfomat", new { url = "http://127.0.0.1:" + port + "/video.html" }));
                // The poster path is made absolute against the page URL, and its query string is
                // dropped.
                Assert.Equal("http://127.0.0.1:" + port + "/thumb.jpg", (string)v["Thumbnail"]);
                var f = Assert.Single(v["Formats"]);
                Assert.Equal("http://127.0.0.1:" + port + "/clip.mp4", (string)f["Url"]);
                // The page has one source, so there is one format, labelled as video only.
                Assert.EndsWith(" Video only", (string)f["Format"]);
            }
            finally
            {
                http.Stop();
            }
            // With the server stopped the page cannot be fetched, and getfomat returns an empty
            // object.
            Assert.Equal("{}", site.Call("getfomat", new { url = "http://127.0.0.1:" + port + "/video.html" }));
        }
    }
}
