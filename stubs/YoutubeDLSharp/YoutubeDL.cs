// Stand-in for YoutubeDLSharp (outside library, not served): the members the web's getfomat calls.
// RunVideoDataFetch runs the youtube-dl/yt-dlp binary at YoutubeDLPath with -J and parses its JSON.
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using YoutubeDLSharp.Metadata;
using YoutubeDLSharp.Options;

namespace YoutubeDLSharp
{
    public class YoutubeDL
    {
        /// <summary>
        /// maxNumberOfProcesses is ignored in this stub; YoutubeDLSharp caps how many yt-dlp
        /// processes run at once with it.
        /// </summary>
        public YoutubeDL(byte maxNumberOfProcesses = 4)
        {
        }

        public string YoutubeDLPath { get; set; } = "yt-dlp";

        /// <summary>
        /// ct and fetchComments are ignored here; YoutubeDLSharp cancels the run through ct and
        /// fetches comments when asked.
        /// </summary>
        public async Task<RunResult<VideoData>> RunVideoDataFetch(string url, CancellationToken ct = default(CancellationToken), bool flat = true, bool fetchComments = false, OptionSet overrideOptions = null)
        {
            var args = (overrideOptions?.Args ?? new string[0]).ToList();
            args.Add("-J");
            if (flat) args.Add("--flat-playlist");
            args.Add("--");
            args.Add(url);
            using (var process = new Process())
            {
                process.StartInfo.FileName = YoutubeDLPath;
                process.StartInfo.Arguments = string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\""));
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                string json = await process.StandardOutput.ReadToEndAsync();
                process.WaitForExit();
                bool ok = process.ExitCode == 0 && json.Trim() != "";
                return new RunResult<VideoData>(ok, ok ? JsonConvert.DeserializeObject<VideoData>(json) : null);
            }
        }
    }

    public class RunResult<T>
    {
        public RunResult(bool success, T data)
        {
            Success = success;
            Data = data;
        }

        public bool Success { get; }
        public T Data { get; }
    }
}
