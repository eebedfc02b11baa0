/*
 * Checks that the site's startapp method launches the app from a run folder that app.sh lays out
 * and web.sh then starts the site in, apart from the shared Site's folder. The test builds its own
 * run folder, starts a site on a free port and posts startapp. It then polls port 5557 until the
 * app listens, and finds the app's process through /proc. Whatever the outcome, the finally block
 * kills every matching process, stops the site and deletes the folder. Apps reads /proc, so the
 * test needs Linux.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WebTests
{
    // The site's startapp runs ..\MV Multiviewr.exe from the site folder. app.sh lays the app out in a run folder,
    // web.sh puts the site under it as web/; the app then starts behind the machine's trial check and listens on
    // 127.0.0.1:5557. In "site": 5557 is used there too.
    [Collection("site")]
    public class StartAppTests
    {
        static void Bash(string repo, string script)
        {
            var psi = new ProcessStartInfo("bash", script) { WorkingDirectory = repo, UseShellExecute = false };
            // The same three variables go to both the app.sh and the web.sh runs.
            psi.EnvironmentVariables["APP_NOBUILD"] = "1";
            psi.EnvironmentVariables["APP_NORUN"] = "1";
            psi.EnvironmentVariables["WEB_NOBUILD"] = "1";
            using (var p = Process.Start(psi))
            {
                // Each script gets 60 seconds and must exit with 0.
                Assert.True(p.WaitForExit(60000), script + " timed out");
                Assert.Equal(0, p.ExitCode);
            }
        }

        static bool Listening()
        {
            try
            {
                using (var c = new TcpClient())
                {
                    // A successful connect means something accepts on 5557; a refused connect
                    // raises SocketException and gives false, while other exceptions propagate.
                    c.Connect("127.0.0.1", 5557);
                    return true;
                }
            }
            catch (SocketException) { return false; }
        }

        // The app's processes: their command line names the exe in the run folder.
        static int[] Apps(string run) =>
            Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(n => n.All(char.IsDigit)).Where(n =>
            {
                // /proc/<pid>/cmdline holds the arguments separated by NUL bytes, so Contains
                // searches across all of them. Appending "/" keeps this run folder from matching
                // another whose name merely starts the same. A process that exits between listing
                // and reading gives an IOException and is skipped.
                try { string cmd = File.ReadAllText("/proc/" + n + "/cmdline"); return cmd.Contains(run + "/") && cmd.Contains("MV Multiviewr.exe"); }
                catch (IOException) { return false; }
            }).Select(int.Parse).ToArray();

        [Fact]
        public void StartappStartsTheLaidOutAppBehindTheTrialCheck()
        {
            // Finds the repo the same way Site does.
            string repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "web.sh"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            string run = Path.Combine(Path.GetTempPath(), "startapp-" + Guid.NewGuid().ToString("N"));
            // app.sh has to run first, so that web.sh places the site inside the laid-out run
            // folder.
            Bash(repo, "app.sh " + run);
            int port = Site.FreePort();
            Bash(repo, "web.sh start " + port + " " + run);
            try
            {
                // Checked before startapp, so a listener found later can only be the started app.
                Assert.False(Listening(), "nothing else listens on 5557");
                var site = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(60) };
                var res = site.PostAsync("http://127.0.0.1:" + port + "/api/call.asmx/startapp",
                    new System.Net.Http.StringContent("{}", System.Text.Encoding.UTF8, "application/json")).Result;
                // The raw body is searched, so the "d" wrapper around the reply does not matter.
                Assert.Contains("Application Started", res.Content.ReadAsStringAsync().Result);
                var clock = Stopwatch.StartNew();
                // Polls every half second for up to 60 seconds.
                while (!Listening())
                {
                    Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), "the started app listens on 5557");
                    Thread.Sleep(500);
                }
                // Exactly one process of the app must run from this run folder.
                Assert.Single(Apps(run));
                Assert.True(File.Exists(Path.Combine(run, "config", "APP.dat")), "the trial record beside the exe");
            }
            finally
            {
                // Runs even when an assertion failed, so no app process outlives the test and
                // keeps 5557 busy for the rest of the collection; each kill waits up to 10 seconds
                // for the process to exit.
                foreach (int pid in Apps(run))
                    using (var p = Process.GetProcessById(pid))
                    {
                        p.Kill();
                        p.WaitForExit(10000);
                    }
                Bash(repo, "web.sh stop " + run);
                try { Directory.Delete(run, true); } catch (IOException) { }
            }
        }
    }
}
