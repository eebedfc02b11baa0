/*
 * Starts the web site with the repo's web.sh on a free loopback port, in a temporary run folder
 * that is new for each instance, and stops it and deletes the folder on Dispose. SiteCollection
 * makes xUnit build one Site for the whole "site" collection, so every test there talks to the
 * same running site and sees the files earlier tests left in Run. Call, CallJson and Form post
 * JSON to the site's asmx methods, PressButton1 replays a page postback, and At maps names to
 * paths under Run. All of them block on .Result over one HttpClient with a 120-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebTests
{
    // Runs the README's start script (web.sh) on a free loopback port in a fresh run folder, stops it at the end.
    public class Site : IDisposable
    {
        /// <summary>
        /// Url ends in a slash so page and API paths are appended straight after it.
        /// </summary>
        public readonly string Repo, Run, Url;
        public readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public Site()
        {
            // Climbs from the test binaries to the first ancestor folder holding web.sh; trimming
            // the trailing slash makes GetDirectoryName drop a whole folder rather than just the
            // separator.
            Repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(Repo, "web.sh"))) Repo = Path.GetDirectoryName(Repo.TrimEnd('/'));
            // The "N" format gives 32 hex digits without dashes, so each instance gets a new
            // folder name.
            Run = Path.Combine(Path.GetTempPath(), "webtests-" + Guid.NewGuid().ToString("N"));
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            Bash("start " + port + " " + Run);
            // Fails construction, and so every test in the collection, unless the start step laid
            // out config/config.xml under Run.
            Assert.True(File.Exists(At("config", "config.xml")), "web.sh copies the app's shipped config.xml");
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS choose a free port; the listener is stopped at once so the script
            // can bind that port.
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Bash(string args)
        {
            var psi = new ProcessStartInfo("bash", "web.sh " + args) { WorkingDirectory = Repo, UseShellExecute = false };
            // Set for each script run, start and stop alike.
            psi.EnvironmentVariables["WEB_NOBUILD"] = "1";
            using (var p = Process.Start(psi))
            {
                // The script gets 60 seconds; a timeout or a non-zero exit fails the calling test
                // or the fixture.
                Assert.True(p.WaitForExit(60000), "web.sh " + args + " timed out");
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>
        /// At("config", "config.xml") gives Run/config/config.xml.
        /// </summary>
        public string At(params string[] parts) => Path.Combine(new[] { Run }.Concat(parts).ToArray());

        // POST /api/call.asmx/<method> as JSON; returns the method's string (the "d" member).
        public string Call(string method, object args)
        {
            // A null args object is sent as {} so methods without parameters still get a JSON
            // body.
            var body = new StringContent(JsonConvert.SerializeObject(args ?? new { }), Encoding.UTF8, "application/json");
            var res = Http.PostAsync(Url + "api/call.asmx/" + method, body).Result;
            string text = res.Content.ReadAsStringAsync().Result;
            Assert.True(res.IsSuccessStatusCode, method + ": " + text);
            return (string)JObject.Parse(text)["d"];
        }

        /// <summary>
        /// For methods whose "d" string is itself JSON, which is parsed a second time here.
        /// </summary>
        public JObject CallJson(string method, object args) => JObject.Parse(Call(method, args));

        /// <summary>
        /// Form("id", "2", "password", "x") gives formVars
        /// [{name:"id",value:"2"},{name:"password",value:"x"}]; an odd trailing item is dropped
        /// because Length / 2 rounds down.
        /// </summary>
        public static object Form(params string[] pairs) =>
            new { formVars = Enumerable.Range(0, pairs.Length / 2).Select(i => new { name = pairs[2 * i], value = pairs[2 * i + 1] }).ToArray() };

        // Loads an .aspx page, then posts it back as its Button1 does; returns the status code.
        public HttpStatusCode PressButton1(string page)
        {
            string html = Http.GetStringAsync(Url + page).Result;
            var fields = new Dictionary<string, string> { ["Button1"] = "x" };
            // Matches only hidden inputs whose attributes come in the order type, name, id, value;
            // values are HTML-decoded back to what the server encoded, and a repeated name keeps
            // its last value.
            foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            Assert.Contains("__VIEWSTATE", fields.Keys);
            // Returns the status instead of asserting it, so callers can expect a 500.
            return Http.PostAsync(Url + page, new FormUrlEncodedContent(fields)).Result.StatusCode;
        }

        public void Dispose()
        {
            Bash("stop " + Run);
            // An IOException from leftover files is ignored so that teardown does not fail the
            // run.
            try { Directory.Delete(Run, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }
}
