// Stand-in for YoutubeDLSharp.Metadata (outside library, not served): the video JSON of yt-dlp -J.
using Newtonsoft.Json;

namespace YoutubeDLSharp.Metadata
{
    public class VideoData
    {
        [JsonProperty("id")] public string ID { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("thumbnail")] public string Thumbnail { get; set; }
        [JsonProperty("formats")] public FormatData[] Formats { get; set; }
    }

    public class FormatData
    {
        [JsonProperty("format_id")] public string FormatId { get; set; }
        [JsonProperty("format")] public string Format { get; set; }
        [JsonProperty("url")] public string Url { get; set; }
        [JsonProperty("ext")] public string Extension { get; set; }
        [JsonProperty("vcodec")] public string VideoCodec { get; set; }
        [JsonProperty("acodec")] public string AudioCodec { get; set; }
    }
}
