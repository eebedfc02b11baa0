using System;
using System.Linq;
using System.Windows.Forms;
using Gst.PbUtils;
using Gst.Video;
using Gst;

//https://github.com/GStreamer/gst-plugins-good/blob/master/tests/examples/directfb/gst_discover.c
namespace gstreamer15
{
    public partial class Form5 : Form
    {
        /// <summary>
        /// Discovers one remote file when the button is clicked and prints the results to the
        /// console.
        /// </summary>
        public Form5()
        {
            InitializeComponent();
        }
        /// Discoverer Test
        public Gst.PbUtils.Discoverer Discoverer;
        public GLib.MainLoop MainLoop;


        private void button1_Click(object sender, EventArgs e)
        {
            // A remote HTTP URI, so discovery needs network access.
            string uri = "http://download.blender.org/durian/trailer/sintel_trailer-1080p.mp4";
            
            Gst.Application.Init();            Console.WriteLine("Discovering '{0}'", uri);
            // The discoverer process takes as argument the the URI of a media
            //file, and will print information about that file.

            //Or, more specifically, this example program will discover a URI:
            //get its duration, whether the URI refers to a live source
            //(such as an Internet radio feed), whether the URI is seekable
            //within the source (useful for telling if we should display a
            //position slider),
            //as well as obtaining any available metadata (via tags).


            Discoverer = new Discoverer(5 * Gst.Constants.SECOND);
            // The constructor's 5 * SECOND is the per-URI timeout. Past it, Discovered reports
            // DiscovererResult.Timeout.
            Discoverer.Discovered += new DiscoveredHandler(HandleDiscovered);
            Discoverer.Finished += new EventHandler((object s, EventArgs a) => { 
                    Console.WriteLine("Finished discovering");
                    // Makes MainLoop.Run below return, so the click handler can stop the
                    // discoverer.
                    MainLoop.Quit(); 
            });

            // Start the discoverer process (nothing to do yet)
            Discoverer.Start();

            // Add a request to process asynchronously the URI logged from command
            // line.
            
            if (!Discoverer.DiscoverUriAsync(uri))
            {
                Console.WriteLine("Failed to start discovering URI '{0}'", uri);
            }
            else
            {
                // Create a GLib Main Loop and set it to run
                MainLoop = new GLib.MainLoop();
                // Blocks the UI thread until Finished. The Discovered and Finished handlers are
                // dispatched by this loop.
                MainLoop.Run();

                // Stop the discoverer process
                Discoverer.Stop();
            }

        }

        // Gst.PbUtils.Discoverer >> Gst.Object >> GLib.Object
        public void PrintTagForeach(Gst.TagList tags, string tag, int depth)
        {
            // CopyValue fills an empty value with the tag's own type.
            GLib.Value val = GLib.Value.Empty;
            TagList.CopyValue(ref val, tags, tag);

            string str;

            // Strings print as is; other types are printed in GStreamer's serialized text form.
            if (val.Val is string)
                str = (string)val.Val;
            else
                str = Gst.Value.Serialize(val);

            // Indent using two spaces per depth
            Console.WriteLine("{0}{1}: {2}", new string(' ', 2 * depth), Gst.Tag.GetNick(tag), str);
        }

        public void PrintStreamInfo(Gst.PbUtils.DiscovererStreamInfo info, int depth)
        {
            Gst.Caps caps = info.Caps;
            string desc = null;

            if (caps != null)
            {
                // A codec description is asked for only when the caps are fixed; otherwise the
                // full caps string is printed.
                if (caps.IsFixed)
                    desc = Gst.PbUtils.Global.PbUtilsGetCodecDescription(caps);
                else
                    desc = caps.ToString();
            }

            // Indent using two spaces per depth
            Console.WriteLine("{0}{1}: {2}", new string(' ', 2 * depth), info.StreamTypeNick, desc != null ? desc : "");

            Gst.TagList tags = info.Tags;
            if (tags != null)
            {
                // Indent using two spaces per depth
                Console.WriteLine("{0}Tags:", new string(' ', 2 * (depth + 1)));
                tags.Foreach((Gst.TagList list, string tag) =>
                {
                    // Tags go two levels below the stream line, one below the "Tags:" heading.
                    PrintTagForeach(list, tag, depth + 2);
                // Indent using two spaces per depth + 2
                });
            }
        }

        /// <summary>
        /// Each level of nesting adds two spaces. A stream with a Next prints it one level deeper.
        /// A container without a Next prints each child stream one level deeper. A null info ends
        /// the recursion.
        /// </summary>
        public void PrintTopology(Gst.PbUtils.DiscovererStreamInfo info, int depth)
        {
            if (info == null)
                return;

            PrintStreamInfo(info, depth);

            // Find the next stream related to info
            Gst.PbUtils.DiscovererStreamInfo next = info.Next;
            if (next != null)
            {
                PrintTopology(next, depth + 1);
            }
            else if (info is Gst.PbUtils.DiscovererContainerInfo)
            {
                Gst.PbUtils.DiscovererStreamInfo[] streams = ((Gst.PbUtils.DiscovererContainerInfo)info).Streams;

                foreach (Gst.PbUtils.DiscovererStreamInfo stream in streams)
                {
                    PrintTopology(stream, depth + 1);
                }
            }
        }

        /// <summary>
        /// Called once per URI from the main loop when discovery of that URI ends, whatever the
        /// result.
        /// </summary>
        public void HandleDiscovered(object disc, DiscoveredArgs args)

        {

            DiscovererInfo discovererInfo = args.Info;
            DiscovererResult result = discovererInfo.Result;
            Discoverer discoverer = (Discoverer)disc;

            string uri = discovererInfo.Uri;
            switch (result) {
            case DiscovererResult.UriInvalid:
                    Console.WriteLine("Invalid URI '{0}'", uri);
                break;
            case  DiscovererResult.Error:
                    // args.Error is a native error pointer, wrapped here to read its message.
                    GLib.GException ex = new GLib.GException(args.Error);
                    Console.WriteLine("Discoverer error: {0}", ex.Message);
                break;
            case DiscovererResult.Timeout:

                    Console.WriteLine("Timeout");
                break;
            case DiscovererResult.Busy:

                    Console.WriteLine("Busy");
                break;
            case DiscovererResult.MissingPlugins:
                {
                        Structure misc = discovererInfo.Misc;
                        // Misc may be null, in which case only the "cannot be played" line
                        // follows.
                        if (misc != null)
                        {
                            Console.WriteLine("Missing plugins: {0}", misc);
                        }
                        break;
                    }
                case DiscovererResult.Ok:
                    Console.WriteLine("Discovered '{0}'", uri);
                    break;
            }

            // Every result other than Ok, including MissingPlugins, skips the details.
            if (result != DiscovererResult.Ok)
            {
                Console.WriteLine("This URI cannot be played");
            }
            else

            {
                // If we got here, we managed to discover the requested URI

                /* Duration is available as a Long */
                Console.WriteLine("\nDuration: {0}", new TimeSpan((long)discovererInfo.Duration / 100));

                TagList tags = discovererInfo.Tags;
                if (tags != null)
                {
                    Console.WriteLine("Tags:");

                    // Print tags.  We're using the tag.foreach helper,
                    // which uses a callback to go through each tag.
                    // Indent by two.
                    tags.Foreach((Gst.TagList list, string tag) => {
                        PrintTagForeach(list, tag, 1);
                    });
                }

                /* Check if media is seekable */
                Console.WriteLine("Seekable: {0}", discovererInfo.Seekable ? "yes" : "no");

                Console.WriteLine();

                DiscovererStreamInfo info = discovererInfo.StreamInfo;
                if (info == null)
                    return;

                Console.WriteLine("Stream information:");

                // If we have a info, print its topology
                PrintTopology(info, 1);
               DiscovererStreamInfo videoInfo = discovererInfo.VideoStreams.FirstOrDefault();
                if (null == videoInfo)
                    return;

                Console.WriteLine("Video information:");
                Gst.PbUtils.DiscovererVideoInfo dvi = discovererInfo.VideoStreams[0] as Gst.PbUtils.DiscovererVideoInfo;
                // get framerate
                Console.WriteLine("Frame size:{0}x{1}", dvi.Width, dvi.Height);
                // Only the numerator is printed, so 30000/1001 shows as 30000 and 25/1 shows as
                // 25.
                Console.WriteLine("Frame Rate:{0}", dvi.FramerateNum);
                Console.WriteLine("Nickname size:{0}", dvi.StreamTypeNick);
                Console.WriteLine();
            }
        }
    }
}
