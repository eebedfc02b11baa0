/*
 * Plays an MPEG transport stream received over UDP with GStreamer, drawing the video inside the
 * embedded panel and showing audio levels on a two-band peak meter. The constructor builds the
 * child controls, initializes GStreamer, caches the panel's window handle and then builds the
 * pipeline, whose asynchronous bus messages are dispatched by a GLib main loop on its own thread.
 * startview must be called next: it looks elements up by name to set the source URI and the two
 * overlay captions, links the demuxer's dynamic pads, and starts playback. The synchronous bus
 * handler gives the video sink the cached panel handle. The asynchronous handler turns level
 * readings into meter values. Dispose stops the pipeline and quits the loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GtkSharp.GstreamerSharp;
using Gst;
using Gst.Video;
using System.Threading;
using Newtonsoft.Json;
using Ernzo.WinForms.Controls;

namespace gstreamer15
{
    internal class custompanelfullscreen : Panel
    {

        string path;
        bool enable_mail = false;
        string mail_from = "";
        string mail_password = "";
        string smtp_host = "";
        int smtp_port = 0;
        string mail_to = "";
        string cc_to = "";
        string udppath = "";
        string channelname = "";
        int prognumber = 0;
        /// <summary>
        /// Border color used by OnPaint.
        /// </summary>
        Color cl = Color.Green;
        int height = 0;
        int width = 0;
        int x = 0;
        int y = 0;
        int ledcount = 0;
        /// <summary>
        /// Set by the demuxer pad handler in startview once an audio pad appears.
        /// </summary>
        bool isaudio = false;

        /// <summary>
        /// Set by the demuxer pad handler in startview once a video pad appears.
        /// </summary>
        bool isvideo = false;

        bool isexit = false;

        public System.Windows.Forms.Panel videoPanel;
        private System.ComponentModel.IContainer components = null;
        public PeakMeterCtrl audiometer;

        public custompanelfullscreen()
        {
            path = AppDomain.CurrentDomain.BaseDirectory + "config";
            
            // The controls must exist before their handle and meter are used below.
            InitializeComponent();
            audiometer.Start(66);

            // Both initializations must run before InitGStreamerPipeline creates any element.
            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();
            // The handle is read here so the sync bus handler can pass a plain value to the video
            // sink. It does not have to touch the control from GStreamer's streaming thread.
            _videoPanelHandle = videoPanel.Handle; 
            InitGStreamerPipeline();
        }
      
      
        /// <summary>
        /// The main loop is started before the pipeline exists because bus watches are only
        /// dispatched while the loop runs. If building fails, _pipeline stays null, no bus handlers
        /// are attached, and startview returns early.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();

            //Create the elements

            _pipeline = CreatePipelinenew("camera-pipeline");
            if (_pipeline == null)
            {
                Console.WriteLine("Pipeline could not be created");
                return;
            }

            // Without sync emission SyncMessage never fires. The overlay's window-handle request
            // has to be answered synchronously on the posting thread, before the sink opens a
            // window of its own.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            // Asynchronous messages reach OnBusMessage on the main-loop thread, and the watch
            // stays active while that handler returns true.
            _pipeline.Bus.AddWatch(OnBusMessage);
        }

        /// <summary>
        /// Builds a comparable graph from a launch description: 10 fps video, queue2 buffering, and
        /// the volume element starting muted.
        /// </summary>
        private static Pipeline CreatePipeline(string name)
        {
            return (Pipeline)Parse.Launch("udpsrc  name=udp timeout=100000000 buffer-size =20000000 ! tsdemux   name=demux   demux. ! queue2 ! decodebin ! queue2 ! videorate ! video/x-raw,framerate=10/1 ! videoconvert ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 22\" shaded-background=yes ! textoverlay name=txt1 valignment=top halignment=right font-desc=\"Sans, 22\" shaded-background=yes ! autovideosink   demux. ! queue2 ! decodebin   ! audioconvert  ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink");
        }
        
        /// <summary>
        /// Video path: udp → demux → video_queue → d → video_queue1 → vr → filter → csp → txt →
        /// txt1 → sink. Audio path: demux → audio_queue → adec → audio_queue1 → acv → lvl → vol →
        /// aesample → as. Demuxer and decodebin outputs are linked at runtime. startview and
        /// stopaudio find elements by these names, so renaming breaks them. Returns null on any
        /// creation or link failure.
        /// </summary>
        private static Pipeline CreatePipelinenew(string name)
        {
            Element udpsrc = ElementFactory.Make("udpsrc", "udp");
            // The timeout is in nanoseconds, so 100000000 is 0.1 s without data before udpsrc
            // posts a timeout message. The buffer size is in bytes.
            udpsrc["timeout"] = 100000000;
            udpsrc["buffer-size"] = 20000000;

            Element videoQueue = ElementFactory.Make("queue", "video_queue");
            Element videoQueue1 = ElementFactory.Make("queue", "video_queue1");

            Element decodeBin = ElementFactory.Make("decodebin", "d");

            Element videorate = ElementFactory.Make("videorate", "vr");

            Element videoConvert = ElementFactory.Make("videoconvert", "csp");
            Element demuxer = ElementFactory.Make("tsdemux", "demux");

            Element videoSink = ElementFactory.Make("autovideosink", "autovideosink");

            Element audioQueue = ElementFactory.Make("queue", "audio_queue");
            Element audiodecodeBin = ElementFactory.Make("decodebin", "adec");
            Element audioQueue1 = ElementFactory.Make("queue", "audio_queue1");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");
            Element level = ElementFactory.Make("level", "lvl");
            // This makes level post the "level" element messages that OnBusMessage converts into
            // meter readings.
            level["message"] = true;
            Element volume = ElementFactory.Make("volume", "vol");
            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");
            
            // The capsfilter after videorate forces a 15 fps output, and videorate drops or
            // duplicates frames to meet it.
            Gst.Caps caps = Gst.Caps.FromString("video/x-raw,framerate=15/1");
            Element elementCaps = ElementFactory.Make("capsfilter", "filter");
           elementCaps["caps"] = caps;

            Element textdata = ElementFactory.Make("textoverlay", "txt");
            // In textoverlay's enums, valignment 2 is top and halignment 0 is left, so the channel
            // name sits at the top-left.
            textdata["valignment"] = 2;
            textdata["halignment"] = 0;
            textdata["font-desc"] = "Sans, 20";
            textdata["draw-outline"] = true;

            Element textdata1 = ElementFactory.Make("textoverlay", "txt1");
            textdata1["valignment"] = 2;
            // halignment 2 is right, so the address caption sits at the top-right.
            textdata1["halignment"] = 2;
            textdata1["font-desc"] = "Sans, 20";
             textdata1["draw-outline"] = true;
            
            Pipeline pipeline = new Pipeline("test-pipeline");

            // ElementFactory.Make yields null when a plugin is not installed, so one check covers
            // every element.
            if (pipeline == null || udpsrc == null || videoQueue1 == null || decodeBin == null || videorate == null || elementCaps == null || videoQueue == null || demuxer == null || videoConvert == null || videoSink == null || pipeline == null || textdata == null || textdata1 == null || audioQueue == null || audioQueue1 == null || audiodecodeBin == null || audioConvert == null || level == null || volume == null || audioresample == null || audioSink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }


            // Elements must be in the same bin before they can be linked.
            pipeline.Add(udpsrc, decodeBin, videoConvert, videoQueue1, videoQueue, demuxer, videoSink,  textdata, textdata1, videorate, elementCaps);
            pipeline.Add(audioQueue, audioQueue1,audiodecodeBin, audioConvert, level, volume, audioresample, audioSink);

            // Only this link is static at the source end. tsdemux creates its output pads once the
            // stream is parsed, and startview links them.
            if (!udpsrc.Link(demuxer))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // decodebin exposes pads only after it picks a decoder. The first pad whose caps name
            // contains "video" (for example "video/x-raw") is linked. The IsLinked check keeps any
            // later video pad unlinked, and non-video pads are ignored.
            decodeBin.PadAdded += (o, args) =>
              {
                  Caps padCaps = args.NewPad.QueryCaps();
                  if (padCaps == null)
                      return;

                  // Only the first caps structure is inspected.
                  var structure = padCaps[0];
                  if (structure.Name.Contains("video"))
                  {
                      var videosinkpad = videoQueue1.GetStaticPad("sink");
                      if (videosinkpad.IsLinked)
                      {
                          return;
                      }
                      args.NewPad.Link(videosinkpad);
                  
                  }
              };


            // Same rule for the audio decoder: only the first pad with "audio" in its caps name
            // feeds audio_queue1.
            audiodecodeBin.PadAdded += (o, args) =>
              {
                  Caps padCaps = args.NewPad.QueryCaps();
                  if (padCaps == null)
                      return;

                  var structure = padCaps[0];
                  if (structure.Name.Contains("audio"))
                  {
                      var audiosinkpad = audioQueue1.GetStaticPad("sink");
                      if (audiosinkpad.IsLinked)
                      {
                          return;
                      }
                      args.NewPad.Link(audiosinkpad);
                  
                  }
              };

            // Queue-to-decoder links are static. The decoder-to-queue links happen in the PadAdded
            // handlers above.
            if (!videoQueue.Link(decodeBin))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue.Link(audiodecodeBin))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!videoQueue1.Link(videorate))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!videorate.Link(elementCaps))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!elementCaps.Link(videoConvert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue1.Link(audioConvert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!videoConvert.Link(textdata))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textdata.Link(textdata1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textdata1.Link(videoSink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioConvert.Link(level))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!level.Link(volume))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!volume.Link(audioresample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioresample.Link(audioSink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            return pipeline;
        }


        /// <summary>
        /// Variant without videorate, capsfilter or the second queues: decoded pads go straight
        /// into csp and acv, queue2 buffers the demuxer outputs, and vol starts muted.
        /// </summary>
        private static Pipeline CreatePipelinenew1(string name)
        {
            Element udpsrc = ElementFactory.Make("udpsrc", "udp");
            udpsrc["timeout"] = 100000000;
            udpsrc["buffer-size"] = 20000000;

          Element  videoQueue = ElementFactory.Make("queue2", "video_queue");

            Element decodeBin = ElementFactory.Make("decodebin", "d");

            Element videoConvert = ElementFactory.Make("videoconvert", "csp");
            Element demuxer = ElementFactory.Make("tsdemux", "demux");

            Element videoSink = ElementFactory.Make("autovideosink", "autovideosink");

            Element audioQueue = ElementFactory.Make("queue2", "audio_queue");
             Element audiodecodeBin = ElementFactory.Make("decodebin", "adec");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");
            Element level = ElementFactory.Make("level", "lvl");
            level["message"] = true;
            Element volume = ElementFactory.Make("volume", "vol");
             volume["mute"] = true;
            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");

            Element textdata = ElementFactory.Make("textoverlay", "txt");
            textdata["valignment"] = 2;
            textdata["halignment"] = 0;
            textdata["font-desc"] = "Sans, 20";
            textdata["draw-outline"] = true;

            Element textdata1 = ElementFactory.Make("textoverlay", "txt1");
            textdata1["valignment"] = 2;
            textdata1["halignment"] = 2;
            textdata1["font-desc"] = "Sans, 20";
            textdata1["draw-outline"] = true;

            Pipeline pipeline = new Pipeline("test-pipeline");

            if (pipeline == null || udpsrc == null || decodeBin == null || videoQueue == null || demuxer == null || videoConvert == null || videoSink == null || pipeline == null || textdata == null || textdata1 == null || audioQueue == null  || audiodecodeBin == null || audioConvert == null || level == null || volume == null || audioresample == null || audioSink == null)  
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }


            pipeline.Add(udpsrc, decodeBin,  videoConvert,  videoQueue,  demuxer, videoSink, textdata, textdata1); 
            pipeline.Add(audioQueue,  audiodecodeBin, audioConvert, level, volume, audioresample, audioSink);

           
            if (!udpsrc.Link(demuxer))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            decodeBin.PadAdded += (o, args) =>
            {
                Caps padCaps = args.NewPad.QueryCaps();
                if (padCaps == null)
                    return;

                var structure = padCaps[0];
                if (structure.Name.Contains("video"))
                {
                    var videosinkpad = videoConvert.GetStaticPad("sink");
                    if (videosinkpad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(videosinkpad);

                }
            };


            audiodecodeBin.PadAdded += (o, args) =>
            {
                Caps padCaps = args.NewPad.QueryCaps();
                if (padCaps == null)
                    return;

                var structure = padCaps[0];
                if (structure.Name.Contains("audio"))
                {
                    var audiosinkpad = audioConvert.GetStaticPad("sink");
                    if (audiosinkpad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(audiosinkpad);

                }
            };

            if (!videoQueue.Link(decodeBin))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue.Link(audiodecodeBin))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!videoConvert.Link(textdata))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textdata.Link(textdata1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textdata1.Link(videoSink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioConvert.Link(level))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!level.Link(volume))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!volume.Link(audioresample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioresample.Link(audioSink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            return pipeline;
        }



        /// <summary>
        /// Call after construction. It needs the elements named "udp", "txt", "txt1", "demux",
        /// "video_queue" and "audio_queue" from CreatePipelinenew, and returns early without error
        /// if the pipeline was never built.
        /// </summary>
        public void startview(string address,string chname,int prog)
        {
            udppath = address;
            channelname = chname;
            prognumber = prog;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            if (_pipeline == null)
                return;

            Element udpsrc = _pipeline.GetByName("udp");
            Element textdata = _pipeline.GetByName("txt");
            Element textdata1 = _pipeline.GetByName("txt1");

            Element demuxerelement = _pipeline.GetByName("demux");

            udpsrc["uri"] = address;

            textdata["text"] = chname;
            textdata1["text"] = address.ToLower().Replace("udp://","");

            Element videoQueue = _pipeline.GetByName("video_queue");
            Element audioQueue = _pipeline.GetByName("audio_queue");

            // tsdemux adds pads from its streaming thread after playback starts. The first video
            // pad goes to video_queue and the first audio pad to audio_queue. Later pads of the
            // same kind are left unlinked, and other kinds are ignored.
            demuxerelement.PadAdded += (o, args) =>
            {
                Caps padCaps = args.NewPad.QueryCaps();
                if (padCaps == null)
                    return;

                var structure = padCaps[0];
                if (structure.Name.Contains("video"))
                {
                    isvideo = true;
                    var videosinkpad = videoQueue.GetStaticPad("sink");
                    if (videosinkpad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(videosinkpad);

                }
                else if (structure.Name.Contains("audio"))
                {
                    isaudio = true;

                    var audiosinkpad = audioQueue.GetStaticPad("sink");
                    if (audiosinkpad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(audiosinkpad);

                }

            };
            demuxerelement.NoMorePadsEvent += (o, args) =>
            {
            };
            demuxerelement.PadRemoved += (o, args) =>
            {
            };


            // Playback usually starts asynchronously. Only an outright Failure is reported, and
            // only to the console.
            StateChangeReturn ret = _pipeline.SetState(State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
        }

        /// <summary>
        /// Mutes through the element named "vol". In CreatePipelinenew's graph vol is not muted at
        /// creation, so audio plays until this runs. Any exception, including a null _pipeline, is
        /// swallowed.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                Element volumeelement = _pipeline.GetByName("vol");
                volumeelement["mute"] = true;
            }
            catch (Exception ex)
            {

            }
        }

        
        /// <summary>
        /// Pad-probe callback that logs and returns Ok, so data keeps flowing past the probe.
        /// </summary>
        Gst.PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }

        Thread _mainGlibThread;
        GLib.MainLoop _mainLoop;

        Pipeline _pipeline;
        nint _videoPanelHandle;

        

        /// <summary>
        /// Closing the parent form of type fullscreen ends the full-screen view.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            fullscreen s = this.Parent as fullscreen;
            s.Close();
        }

        /// <summary>
        /// The pipeline goes through Ready to Null so that sockets and sinks are released before
        /// the main loop is quit and its thread can end. Every exception, including one from
        /// base.Dispose, is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            try
            {
                isexit = true;
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                _pipeline?.SetState(State.Ready);
                _pipeline?.SetState(State.Null);
                _mainLoop.Quit();

                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
            }
        }

        private DateTime mailsendvid = new DateTime();
        private DateTime lastcallvid = new DateTime();

        private DateTime mailsendaud = new DateTime();
        private DateTime lastcallaud = new DateTime();

        /// <summary>
        /// The key code is shown first. Escape then closes the parent fullscreen form.
        /// </summary>
        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            MessageBox.Show(e.KeyCode + "");
            if(e.KeyCode==Keys.Escape)
            {
                fullscreen s = this.Parent as fullscreen;
                s.Close();
            }
        }

        /// <summary>
        /// Runs on the main-loop thread. EOS and errors go only to the console or Utils.PrintErr.
        /// Level messages drive the meter, and udpsrc timeouts are ignored.
        /// </summary>
        private bool OnBusMessage(object o, Gst.Message message)
        {
            Gst.Element source = message.Src as Gst.Element;

            switch (message.Type)
            {

                case Gst.MessageType.Eos:
                    Console.WriteLine("EOS");
                    break;
                case Gst.MessageType.Error:
                    GLib.GException err;
                    string debug;
                    message.ParseError(out err, out debug);
                    Utils.PrintErr(string.Format("Error received from element {0}: {1}", message.Src.Name, err.Message));
                    Utils.PrintErr(string.Format("Debugging information {0}", (debug ?? "(none)")));
                    break;
                case MessageType.Element:
                    if (message.Structure.Name == "level")
                    {
                        try
                        {
                            Gst.Structure messageStructure = message.Structure;
                            // "peak" holds one decibel value per channel, with 0 dB meaning full
                            // scale.
                            GLib.Value peakVal = messageStructure.GetValue("peak");
                            // With two or more channels the first two feed the meter's two bands.
                            // Otherwise only one band is set.
                            if (peakVal.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peakVal.Val).Count > 1)
                            {
                                GLib.ValueArray peaks = (GLib.ValueArray)peakVal.Val;
                                // This converts dB to a percentage of full scale: 10^(dB/20)·100.
                                // For example, 0 dB → 100, −6 dB → 10^−0.3·100 ≈ 50.1 → 50, and
                                // −20 dB → 10. The int cast truncates.
                                double leftaudiolevel = Math.Pow(10, (double)((GLib.Value)peaks[0]).Val / 20.0) * 100;


                                double rightaudiolevel = Math.Pow(10, (double)((GLib.Value)peaks[1]).Val / 20.0) * 100;

                                int[] data = new int[2];
                                data[0] = (int)leftaudiolevel;
                                data[1] = (int)rightaudiolevel;


                                try
                                {
                                   
                                    audiometer.SetData(data, 0, data.Length);
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                 // If "peak" is not a ValueArray, this cast throws and the outer
                                 // catch drops the message.
                                 GLib.ValueArray peaks = (GLib.ValueArray)peakVal.Val;
                                double leftaudiolevel = Math.Pow(10, (double)((GLib.Value)peaks[0]).Val / 20.0) * 100;

                                int[] data = new int[1];
                                data[0] = (int)leftaudiolevel;
                              


                                try
                                {
                                 
                                    audiometer.SetData(data, 0, data.Length);
                                }
                                catch (Exception ex)
                                {
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    else if (message.Structure.Name == "GstUDPSrcTimeout")
                    {
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Acts only on the prepare-window-handle request. It searches the whole pipeline for an
        /// element implementing VideoOverlay, rather than using the message source, and points it
        /// at the cached panel handle. HandleEvents(true) lets the sink handle window events
        /// itself.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Bus bus = o as Bus;
            Gst.Message msg = args.Message;

            if (!Global.IsVideoOverlayPrepareWindowHandleMessage(msg))
                return;

            Element srcelement = msg.Src as Element;
            if (srcelement == null)
                return;
            srcelement = _pipeline;
            Element overlay = (srcelement as Bin).GetByInterface(VideoOverlayAdapter.GType);
            if (overlay == null)
                Console.WriteLine("Overlay is null");

            VideoOverlayAdapter adapter = new VideoOverlayAdapter(overlay.Handle);
            adapter.WindowHandle = _videoPanelHandle;
            adapter.HandleEvents(true);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // audiometer
            // 
            this.audiometer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.audiometer.BandsCount = 2;
            this.audiometer.ColoredGrid = true;
            this.audiometer.ColorHigh = System.Drawing.Color.Red;
            this.audiometer.ColorHighBack = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.audiometer.ColorMedium = System.Drawing.Color.Yellow;
            this.audiometer.ColorMediumBack = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(150)))));
            this.audiometer.ColorNormal = System.Drawing.Color.Green;
            this.audiometer.ColorNormalBack = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(255)))), ((int)(((byte)(150)))));
            this.audiometer.FalloffColor = System.Drawing.Color.Red;
            this.audiometer.FalloffSpeed = 15;
            this.audiometer.GridColor = System.Drawing.Color.Gainsboro;
            this.audiometer.LEDCount = 35;
            this.audiometer.Location = new System.Drawing.Point(511, 52);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 298);
            this.audiometer.TabIndex = 49;
            // 
            // videoPanel
            // 
            this.videoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.videoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.videoPanel.Location = new System.Drawing.Point(2, 2);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(508, 350);
            this.videoPanel.TabIndex = 6;
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            //
            // custompanelfullscreen
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            this.ResumeLayout(false);

        }
        #endregion
        private void PlayBeep()
        {
            // Plays a 7000 Hz tone for 2.5 seconds. Console.Beep blocks the calling thread for the
            // duration.
            Console.Beep(7000, 2500);
        }
        private void PlayBeeplong()
        {
            // Same tone for 10 seconds.
            Console.Beep(7000, 10000);
        }

        /// <summary>
        /// Draws a 3-pixel border in cl. The pen is centered on the rectangle's edge, so it is
        /// inset by halfBorder = 3/2 = 1 and shrunk by the full width. For example, a 539×354
        /// client area gives the rectangle (1, 1, 536, 351).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                int borderWidth = 3;
                int halfBorder = borderWidth / 2;
                using (Pen pen = new Pen(cl, borderWidth))
                {
                    // Create the location and size for the border.
                    e.Graphics.DrawRectangle(pen, new Rectangle(halfBorder, halfBorder,
                        this.ClientSize.Width - borderWidth,
                        this.ClientSize.Height - borderWidth));
                }
            }
        }
    }
}
