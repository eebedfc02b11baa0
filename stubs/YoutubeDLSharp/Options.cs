// Stand-in for YoutubeDLSharp.Options (outside library, not served): an option set given as command-line words.
namespace YoutubeDLSharp.Options
{
    public class OptionSet
    {
        public string[] Args { get; private set; }

        public static OptionSet FromString(string[] lines)
        {
            return new OptionSet { Args = lines };
        }
    }
}
