// Stand-in for BjSTools.MultiMedia.FFmpegMediaInfo (not served as a package), written from this project's call:
// hands the probe to ffprobe (config\fmv.exe beside the app when present, else Debian's ffprobe on PATH).
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace BjSTools.MultiMedia
{
    public static class FFmpegMediaInfo
    {
        /// <summary>Returns ffprobe's XML list of the programs (services) of a stream URL or file; an address that
        /// sends nothing for 5 s (ffprobe's -timeout, in microseconds) gives a list without programs.</summary>
        public static Task<string> getudpinfoaync(string url)
        {
            return Task.Run(() =>
            {
                string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "fmv.exe");
                ProcessStartInfo psi = new ProcessStartInfo(File.Exists(bin) ? bin : "ffprobe",
                    "-v quiet -print_format xml -show_programs -timeout 5000000 \"" + (url ?? "").Replace("\"", "") + "\"");
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                using (Process process = Process.Start(psi))
                {
                    string xml = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return xml;
                }
            });
        }
    }
}
