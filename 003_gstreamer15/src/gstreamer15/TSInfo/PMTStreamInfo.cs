/*
 * One elementary stream entry from a PMT section; PMTParser sets its flags and Codec from
 * stream_type and descriptors.
 */
namespace gstreamer15.TSInfo
{
    public class PMTStreamInfo
    {
        public int PID;

        public byte StreamType;

        public string Codec = "";

        public bool IsVideo;

        public bool IsAudio;

        public bool IsSubtitle;

        public bool IsTeletext;

        public bool IsPCR;

        public bool IsData;

        public bool IsScrambled;

        public string Language = "";
    }
}
