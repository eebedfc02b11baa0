// Stand-in for YoutubeDLSharp.Metadata (outside library, not served): the video JSON of yt-dlp -J.
using Newtonsoft.Json;

namespace YoutubeDLSharp.Metadata
{
    public class VideoData
    {
        [JsonProperty("thumbnail")] public string Thumbnail { get; set; }
        [JsonProperty("formats")] public FormatData[] Formats { get; set; }
    }

    public class FormatData
    {
        [JsonProperty("format")] public string Format { get; set; }
        [JsonProperty("url")] public string Url { get; set; }
        [JsonProperty("acodec")] public string AudioCodec { get; set; }
    }
}
