/*
 * Plain holder for a program's id, name, and video and audio ids.
 */
namespace webapi2.api
{
    class programs
    {
        public string program_id { get; set; }
        public string program_name { get; set; }
        public string video_id { get; set; }
        public string audio_id { get; set; }
    }
}
