/*
 * Shows one UDP MPEG transport stream on a WinForms panel using a GStreamer pipeline. The video is
 * drawn into an inner panel and audio peak levels go to a stereo meter. The constructor builds the
 * child controls, initialises GStreamer, starts a GLib main loop on its own thread and builds the
 * pipeline, which stays idle until startview sets its address and program and switches it to
 * Playing. Two bus handlers share the pipeline. The synchronous one hands the video sink the inner
 * panel's window handle. The watch on the GLib loop turns level messages into meter data and UDP
 * receive timeouts into a red border. Clicks unmute this panel's audio, double-click and Escape
 * toggle a fill-the-parent view, and the mail helpers send alerts using settings read from a
 * config XML file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using GLib;
using gstreamer15;
using System.IO;
using Newtonsoft.Json;
using Ernzo.WinForms.Controls;
using System.Data;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Net.Mime;
using Gst;
using Gst.Video;
namespace customcntrol
{
     /// <summary>
     /// Panel subclass that hosts the video area and the peak meter, paints its own coloured border
     /// and owns one GStreamer pipeline for its whole lifetime.
     /// </summary>
     class custompanelnew2:System.Windows.Forms.Panel
    {
        /// <summary>
        /// Only ever disposed in Dispose; nothing is added to it here.
        /// </summary>
        private IContainer components = null;
        private string path = AppDomain.CurrentDomain.BaseDirectory + "config";

        /// <summary>
        /// Mail settings, filled by loadsetting from the first row of the config file and read by
        /// sendmail; they keep these defaults when the file is missing.
        /// </summary>
        private bool enable_mail = false;
        private string mail_from = "";
        private string mail_password = "";
        private string smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "";
        private string cc_to = "";
        /// <summary>
        /// Stream address, channel name and program number recorded by startview; the first two
        /// make up the alert mail subject.
        /// </summary>
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        /// <summary>
        /// Border colour used by OnPaint; it starts green and is set to red by the UDP timeout
        /// handling in OnBusMessage.
        /// </summary>
        private System.Drawing.Color cl = System.Drawing.Color.Green;
        private int audiocnt = 0;
        /// <summary>
        /// Counts UDP timeout messages between border repaints; the initial 500 means the first
        /// timeout already exceeds the threshold of 50.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
       
        /// <summary>
        /// Size and location captured in startview, restored when leaving the enlarged view;
        /// ledcount keeps the meter's normal LED count for the same purpose.
        /// </summary>
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        private int ledcount = 0;
        private System.Windows.Forms.Panel videoPanel;


        public PeakMeterCtrl audiometer;
        private customlbl lbl1;
   
        private customlbl lbl2;



        /// <summary>
        /// Built once in the constructor; startview, stopaudio, the click handler and Dispose all
        /// find its elements by the names given in CreatePipeline.
        /// </summary>
        private Gst.Pipeline _pipeline;
                    /// <summary>
                    /// Native handle of videoPanel, read once on the UI thread so that the sync bus
                    /// handler never has to touch the control from a streaming thread.
                    /// </summary>
                    private IntPtr _videoPanelHandle;

        /// <summary>
        /// Thread that runs _mainLoop; created as a foreground thread by default, so it keeps the
        /// process alive until Dispose calls Quit on the loop.
        /// </summary>
        private System.Threading.Thread _mainGlibThread;
                    private GLib.MainLoop _mainLoop;

        /// <summary>
        /// Timestamps for alert throttling; they start at DateTime.MinValue, so the first error
        /// call always finds more than 60 seconds since the last call.
        /// </summary>
        private DateTime mailsendvid;
        private DateTime lastcallvid;
        private DateTime mailsendaud;
        private DateTime lastcallaud;

           private bool isaudio = false;
            private bool isvideo = false;
        private bool isexit = false;
       
        /// <summary>
        /// Order matters: InitializeComponent must create videoPanel before its Handle is read, and
        /// Gst.Application.Init must run before any pipeline is built.
        /// </summary>
        public custompanelnew2()
        {
            InitializeComponent();
       
            // The meter is started before any level data can arrive from the pipeline.
            audiometer.Start(66);
            Gst.Application.Init();

GtkSharp.GstreamerSharp.ObjectManager.Initialize();
   
            // Reading Handle forces creation of the native window if it does not exist yet, so the
            // overlay later receives a valid handle.
            _videoPanelHandle = videoPanel.Handle;
            InitGStreamerPipeline();
           
            
        }
                /// <summary>
                /// Creates the GLib main loop thread first so the bus watch added below has a
                /// running loop to dispatch on, then builds the pipeline and attaches both bus
                /// handlers; the pipeline is left in its initial state until startview.
                /// </summary>
                private void InitGStreamerPipeline()
        {
           _mainLoop = new GLib.MainLoop();
           _mainGlibThread = new System.Threading.Thread(_mainLoop.Run);
            _mainGlibThread.Start();
           _pipeline = CreatePipeline("camera-pipeline");
           


           if (_pipeline == null)
               Console.WriteLine("Pipeline could not be created");

          // Sync emission must be enabled for the SyncMessage event to fire; that handler runs on
          // whatever thread posts the message.
          _pipeline.Bus.EnableSyncMessageEmission();
          _pipeline.Bus.SyncMessage += OnBusSyncMessage;
          // The watch is dispatched by the default main context, which the loop on _mainGlibThread
          // runs, so OnBusMessage runs on that thread rather than the UI thread.
          _pipeline.Bus.AddWatch(OnBusMessage);

        }
        /// <summary>
        /// Asynchronous bus callback; returning true keeps the watch installed, so it runs for
        /// every later message. It handles end of stream, errors, level readings and UDP timeouts,
        /// and ignores other message types.
        /// </summary>
        private bool OnBusMessage (object o, Gst.Message message)
    {
 
      Gst.Element src = message.Src as Gst.Element;
      switch (message.Type)
      {
            
       
          case MessageType.Eos:
              Console.WriteLine("EOS");
              
              break;
     
          case MessageType.Error:
            GLib.GException err;
            string debug;
            // ParseError fills the GLib error and an optional debug string; a null debug string is
            // printed as "(none)".
            message.ParseError(out err, out debug);
            

            Utils.PrintErr(String.Format("Error received from element {0}: {1}",
           message.Src.Name, err.Message));
            Utils.PrintErr(String.Format("Debugging information {0}",
            debug != null ? debug : "(none)"));

              break;
          // Element messages are told apart by their structure name: "level" comes from the level
          // element, which posts because message=true in the pipeline description, and
          // "GstUDPSrcTimeout" comes from udpsrc when no data arrives within its timeout.
          case MessageType.Element:
              if (message.Structure.Name=="level")
              {
                  try
                  {
                      Gst.Structure s = message.Structure;
                     
                      var peak = s.GetValue("peak");
                      if (peak.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peak.Val).Count > 1)
                      {
                          var arr = (GLib.ValueArray)peak.Val;
                          // The level element reports peak per channel in dB, and 10^(dB/20)*100
                          // turns it into a percentage of full scale for the meter. For example, 0
                          // dB gives 100, -6 dB gives about 50 and -20 dB gives 10. Index 1
                          // is read only when the array has at least two channels; a mono array
                          // takes the else branch.
                          var leftpeak = Math.Pow(10, (double)((GLib.Value)((arr)[0])).Val / 20) * 100;
                          var rightpeak = Math.Pow(10, (double)((GLib.Value)((arr)[1])).Val / 20) * 100;
                         
                          // Two values match the meter's BandsCount of 2; the cast truncates, so
                          // 49.9 becomes 49, and a peak above 0 dB gives a value above 100.
                          int[] arrData = new int[2];
                          arrData[0] = (int)leftpeak;
                          arrData[1] = (int)rightpeak;
                          // Meter errors are swallowed so that one bad reading does not break the
                          // bus watch.
                          try
                          {
                              audiometer.SetData(arrData, 0, arrData.Length);
                          }
                          catch (Exception ex3)
                          { }
                      }
                      else
                      {
                          // This branch handles a one-entry (mono) array. The meter is then fed a
                          // single value and the labels show that channel's value and "No
                          // Audio".
                          var arr = (GLib.ValueArray)peak.Val;

                          // lbl1 shows the raw dB reading as text, not the converted percentage.
                          lbl1.NewText = ((GLib.Value)((arr)[0])).Val.ToString();
                          lbl2.NewText = "No Audio";
                          var leftpeak = Math.Pow(10, (double)((GLib.Value)((arr)[0])).Val / 20) * 100;
                          int[] arrData = new int[1];
                          arrData[0] = (int)leftpeak;
                          
                          try
                          {
                              audiometer.SetData(arrData, 0, arrData.Length);
                          }
                          catch (Exception ex2)
                          { }

                      }
                     
                  }
                  catch (Exception ex)
                  { }
              

              }
              else if(message.Structure.Name == "GstUDPSrcTimeout") 
              {
                  try
                  {

                      // With a timeout of 100000000 ns (0.1 s) this counts each 0.1 s stretch with
                      // no UDP data. The first timeout resets the count and turns the border red.
                      // While the border stays red, the panel is repainted only when the count
                      // passes 50, that is about every 51 timeouts.
                      videocnt++;
                      if (cl == System.Drawing.Color.Green || videocnt > 50) 
                      {
                          videocnt = 0;
                          cl = System.Drawing.Color.Red;
                          // Invalidate queues a repaint so OnPaint draws the border in the new
                          // colour.
                          this.Invalidate();
                      }


                  }
                  catch (Exception ex) { }
              }


              break;
          
      }
      return true;
    }
        /// <summary>
        /// Runs on the posting streaming thread and reacts only to the video sink's request for a
        /// window handle. It then gives the sink the panel's handle, so video is drawn inside
        /// videoPanel rather than in a separate window.
        /// </summary>
        private void OnBusSyncMessage(object o, Gst.SyncMessageArgs args)
        {
            var bus = o as Gst.Bus;
            var message = args.Message;
            if (Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message) == false)
                return;

     
                var src = (message.Src as Gst.Element);
                if (src == null)
                    return;
                // The search always starts from the whole pipeline, not from the element that
                // posted the message; GetByInterface returns an element in the bin that implements
                // the video overlay interface.
                src = _pipeline;
                var overlay = (src as Gst.Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
                if (overlay == null)
                    Console.WriteLine("Overlay is null");
                var overlayAdapter = new Gst.Video.VideoOverlayAdapter(overlay.Handle);
                overlayAdapter.WindowHandle = _videoPanelHandle;
                // Lets the sink handle window events for the handle it was just given.
                overlayAdapter.HandleEvents(true);


        }

        
        /// <summary>
        /// Designer-style layout: the video panel (508 px wide) is anchored on all sides and the 25
        /// px meter strip at x=511 is anchored right, so resizing stretches the video and keeps the
        /// meter on the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.lbl1 = new gstreamer15.customlbl();
            this.lbl2 = new gstreamer15.customlbl();
            this.SuspendLayout();
            // 
            // audiometer
            // 
            this.audiometer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right));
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
            this.audiometer.Location = new System.Drawing.Point(511, 2);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 350);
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
            this.videoPanel.Click += new System.EventHandler(videoPanel_Click);
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
           
            // 
            // custompanelnew2
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
          
            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            
            this.videoPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Builds the pipeline from a launch string. udpsrc feeds tsdemux; one demux branch decodes
        /// video, scales it to 320x240 and shows it. A second branch, starting at "demux.", decodes
        /// audio, measures it with level, mutes it with volume and plays it. The names udp, demux
        /// and vol are looked up by GetByName elsewhere, so renaming them breaks startview,
        /// stopaudio and the click handler.
        /// </summary>
        private static Gst.Pipeline CreatePipeline(String name)
        {
            // udpsrc timeout is in nanoseconds (100 ms here) and buffer-size is in bytes; the
            // volume element starts muted, so no panel is audible until clicked.
            Gst.Pipeline pipeline = (Gst.Pipeline)Parse.Launch("udpsrc  name=udp timeout=100000000 buffer-size =20000000 ! tsdemux   name=demux ! queue ! decodebin ! queue !  videoscale ! video/x-raw,width=320,height=240 ! videoconvert   !  autovideosink  demux. ! queue ! decodebin ! queue ! tee  ! queue ! audioconvert  ! level message=true ! queue !   volume name=vol mute=true  ! audioresample ! autoaudiosink");
            return pipeline;
        }
        /// <summary>
        /// Builds a pipeline element by element instead of from a launch string. It adds videorate
        /// followed by a 15 fps capsfilter on the video path, and separate audio and video
        /// decodebin chains. Each element is null-checked, and each link failure returns null after
        /// logging.
        /// </summary>
        private static Gst.Pipeline CreatePipelinenew(String name)
        {
            // Same udpsrc settings as the launch string in CreatePipeline: a 100 ms timeout and a
            // 20000000-byte buffer.
            Gst.Element udpsrc = Gst.ElementFactory.Make("udpsrc", "udp");
            udpsrc["timeout"] = 100000000;
            udpsrc["buffer-size"] = 20000000;
            Gst.Element video_queue = Gst.ElementFactory.Make("queue", "video_queue");
            Gst.Element video_queue1 = Gst.ElementFactory.Make("queue", "video_queue1");
            Gst.Element video_deco = Gst.ElementFactory.Make("decodebin", "d");
            Gst.Element v = Gst.ElementFactory.Make("videorate", "vr");
            Gst.Element video_convert = Gst.ElementFactory.Make("videoconvert", "csp");
            Gst.Element tsdemux = Gst.ElementFactory.Make("tsdemux", "demux");
            Gst.Element videosink = Gst.ElementFactory.Make("autovideosink", "autovideosink");

            Gst.Element audio_queue = Gst.ElementFactory.Make("queue", "audio_queue");
            Gst.Element audio_deco = Gst.ElementFactory.Make("decodebin", "adec");
            Gst.Element audio_queue1 = Gst.ElementFactory.Make("queue", "audio_queue1");
            Gst.Element audio_convert = Gst.ElementFactory.Make("audioconvert", "acv");
            Gst.Element level = Gst.ElementFactory.Make("level", "lvl");
            level["message"] = true;
            Gst.Element volume = Gst.ElementFactory.Make("volume", "vol");
            volume["mute"] = true;
            Gst.Element aesample = Gst.ElementFactory.Make("audioresample", "aesample");
            Gst.Element audiosink = Gst.ElementFactory.Make("autoaudiosink", "as");
            Gst.Caps caps = Gst.Caps.FromString("video/x-raw,framerate=15/1");
            Gst.Element cfilter = Gst.ElementFactory.Make("capsfilter", "filter");
            cfilter["caps"] = caps;
            Gst.Element txt = Gst.ElementFactory.Make("textoverlay", "txt");
            txt["valignment"] = 2;
            txt["halignment"] = 0;
            txt["font-desc"] = "Sans, 20";
            txt["draw-outline"] = true;
            Gst.Element txt1 = Gst.ElementFactory.Make("textoverlay", "txt1");
            txt1["valignment"] = 2;
            txt1["halignment"] = 2;
            txt1["font-desc"] = "Sans, 20";
            txt1["draw-outline"] = true;
            Gst.Pipeline pipeline = new Gst.Pipeline("test-pipeline");

            if (udpsrc == null || video_queue1 == null || video_deco == null || v == null || cfilter == null || video_queue == null || tsdemux == null || video_convert == null || videosink == null || pipeline == null || txt == null || txt1 == null || audio_queue == null || audio_queue1 == null || audio_deco == null || audio_convert == null || level == null || volume == null || aesample == null || audiosink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }

            // Elements must belong to the pipeline before they can be linked to each other.
            pipeline.Add(udpsrc, video_deco, video_convert, video_queue1, video_queue, tsdemux, videosink, v, cfilter);
            pipeline.Add(audio_queue, audio_queue1, audio_deco, audio_convert, level, volume, aesample, audiosink);
            if (!udpsrc.Link(tsdemux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // decodebin creates its output pads only once it knows the stream, so linking happens
            // here. The first caps structure name decides the media type. Once the queue's sink
            // pad is linked, a second pad of the same type returns early and stays unlinked.
            video_deco.PadAdded += (o, args) =>
            {
                Gst.Caps caps1 = args.NewPad.QueryCaps();
                if (caps1 == null)
                    return;
                Gst.Structure info = caps1[0];
                if (info.Name.Contains("video"))
                {
                    Gst.Pad pad = video_queue1.GetStaticPad("sink");
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
            };
            // Same dynamic-pad rule for the audio decoder: only a pad whose caps name contains
            // "audio" is linked, and only while audio_queue1's sink pad is free.
            audio_deco.PadAdded += (o, args) =>
            {
                Gst.Caps caps1 = args.NewPad.QueryCaps();
                if (caps1 == null)
                    return;
                Gst.Structure info = caps1[0];
                if (info.Name.Contains("audio"))
                {
                    Gst.Pad pad = audio_queue1.GetStaticPad("sink");
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
            };
            if (!video_queue.Link(video_deco))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audio_queue.Link(audio_deco))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }



           

            // Video path after decoding: queue, videorate, 15 fps capsfilter, videoconvert, sink;
            // videorate drops or duplicates frames to meet the framerate set by the capsfilter.
            if (!video_queue1.Link(v))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!v.Link(cfilter))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!cfilter.Link(video_convert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // Audio path after decoding: queue, convert, level, muted volume, resample, sink, the
            // same order as in the launch string.
            if (!audio_queue1.Link(audio_convert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!video_convert.Link(videosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audio_convert.Link(level))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!level.Link(volume))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!volume.Link(aesample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!aesample.Link(audiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipeline;
        }
        /// <summary>
        /// Variant of CreatePipelinenew that uses queue2 elements and links the decoders' dynamic
        /// pads straight to videoconvert and audioconvert. The video path runs through two
        /// textoverlay elements before the sink.
        /// </summary>
        private static Gst.Pipeline CreatePipelinenew1(String name)
        {
            Gst.Element udpsrc = Gst.ElementFactory.Make("udpsrc", "udp");
            udpsrc["timeout"] = 100000000;
            udpsrc["buffer-size"] = 20000000;
            Gst.Element video_queue = Gst.ElementFactory.Make("queue2", "video_queue");
            Gst.Element video_deco = Gst.ElementFactory.Make("decodebin", "d");
            Gst.Element video_convert = Gst.ElementFactory.Make("videoconvert", "csp");
            Gst.Element tsdemux = Gst.ElementFactory.Make("tsdemux", "demux");
            Gst.Element videosink = Gst.ElementFactory.Make("autovideosink", "autovideosink");

            Gst.Element audio_queue = Gst.ElementFactory.Make("queue2", "audio_queue");
            Gst.Element audio_deco = Gst.ElementFactory.Make("decodebin", "adec");
            Gst.Element audio_convert = Gst.ElementFactory.Make("audioconvert", "acv");
            Gst.Element level = Gst.ElementFactory.Make("level", "lvl");
            level["message"] = true;
            Gst.Element volume = Gst.ElementFactory.Make("volume", "vol");
            volume["mute"] = true;
            Gst.Element aesample = Gst.ElementFactory.Make("audioresample", "aesample");
            Gst.Element audiosink = Gst.ElementFactory.Make("autoaudiosink", "as");
            Gst.Element txt = Gst.ElementFactory.Make("textoverlay", "txt");
            txt["valignment"] = 2;
            txt["halignment"] = 0;
            txt["font-desc"] = "Sans, 20";
            txt["draw-outline"] = true;
            Gst.Element txt1 = Gst.ElementFactory.Make("textoverlay", "txt1");
            txt1["valignment"] = 2;
            txt1["halignment"] = 2;
            txt1["font-desc"] = "Sans, 20";
            txt1["draw-outline"] = true;
            Gst.Pipeline pipeline = new Gst.Pipeline("test-pipeline");

            if (udpsrc == null || video_deco == null || video_queue == null || video_convert == null || tsdemux == null || audio_queue == null || audio_deco == null || audio_convert == null || level == null || volume == null || aesample == null || audiosink == null || pipeline == null || txt == null || txt1 == null || videosink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }

            pipeline.Add(udpsrc, video_deco, video_convert, video_queue, tsdemux, videosink, txt, txt1);
            pipeline.Add(audio_queue, audio_deco, audio_convert, level, volume, aesample, audiosink);
            if (!udpsrc.Link(tsdemux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // The first decoded video pad links to videoconvert's sink pad; later video pads
            // return early once that pad is linked.
            video_deco.PadAdded += (o, args) =>
            {
                Gst.Caps caps = args.NewPad.QueryCaps();
                if (caps == null)
                    return;
                Gst.Structure info = caps[0];
                if (info.Name.Contains("video"))
                {
                    Gst.Pad pad = video_convert.GetStaticPad("sink");
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
            };
            audio_deco.PadAdded += (o, args) =>
            {
                Gst.Caps caps = args.NewPad.QueryCaps();
                if (caps == null)
                    return;
                Gst.Structure info = caps[0];
                if (info.Name.Contains("audio"))
                {
                    Gst.Pad pad = audio_convert.GetStaticPad("sink");
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
            };
            if (!video_queue.Link(video_deco))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audio_queue.Link(audio_deco))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }



            // Video after conversion passes through both text overlays in turn and then to the
            // sink.
            if (!video_convert.Link(txt))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!txt.Link(txt1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!txt1.Link(videosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audio_convert.Link(level))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!level.Link(volume))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!volume.Link(aesample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!aesample.Link(audiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipeline;
        }
        /// <summary>
        /// Loads the mail settings and records the stream details. It then saves the current size,
        /// location and LED count as the restore point for the enlarged view, selects the transport
        /// stream program and UDP address, and starts playback. It is meant to be called after the
        /// panel has been placed, since a later move is not captured.
        /// </summary>
        public   void  startview(string address,string chname,int prog)
        {
            loadsetting();
            udppath = address;
            channelname = chname;
            prognumber = prog;
            height = this.Height; width = this.Width;
            x = this.Location.X; y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            Gst.Element udp = _pipeline.GetByName("udp");
            Gst.Element demux = _pipeline.GetByName("demux");
            // program-number picks which program tsdemux outputs when the transport stream carries
            // several.
            demux["program-number"] = prog;
            udp["uri"] = address;
            
            // SetState may return Async while the change completes in the background; only Failure
            // is reported here.
            var ret = _pipeline.SetState(State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine ("Unable to set the pipeline to the playing state");
            }
           
        }

      
        /// <summary>
        /// Mutes this panel's volume element, found by its name "vol"; any failure, such as a
        /// missing element, is swallowed.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                

                Gst.Element volume = _pipeline.GetByName("vol");
                volume["mute"] = true;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Pad probe callback that only logs; returning Ok leaves the probe in place and lets data
        /// pass.
        /// </summary>
        private PadProbeReturn probe_block(Gst.Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        
        /// <summary>
        /// Marks the panel as exiting, steps the pipeline down through Ready to Null to release its
        /// resources, and then quits the GLib loop so _mainGlibThread's Run returns. An exception
        /// in any step is caught, and the steps after it do not run.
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
                _pipeline.SetState(State.Ready);
                _pipeline.SetState(State.Null);
                _mainLoop.Quit();
                base.Dispose(disposing);
            }
            catch(Exception ex) { }
          
        }
         
        /// <summary>
        /// Calls the parent's stopaudio before unmuting this panel, so this panel ends up unmuted
        /// even if that call mutes it too. If the parent is not a Form19, fr is null, the exception
        /// is caught and the unmute is skipped.
        /// </summary>
        private void videoPanel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Form19 fr = this.Parent as Form19;
                fr.stopaudio();

                Gst.Element volume = _pipeline.GetByName("vol");
                volume["mute"] = false;
            }
            catch (Exception ex) { }
        }
       
        /// <summary>
        /// Toggles between filling the parent and the geometry saved in startview. If startview was
        /// never called, the saved size is 0x0, and MinimumSize clamps the restored size to
        /// 120x100.
        /// </summary>
        private void videoPanel_doubleClick(object sender, System.EventArgs e)
        {
            try {
                if (!isfullscreen)
                {
                    // Uses the parent's full Width and Height and moves to its origin, and
                    // BringToFront puts this panel above sibling panels.
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new Point(0, 0);
                 
                    audiometer.LEDCount = 100;
                    isfullscreen = true;
                    // Focus goes to videoPanel so its KeyDown handler receives the Escape key.
                    videoPanel.Focus();
                    this.BringToFront();
                }
                else
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Escape leaves the enlarged view using the same restore steps as the double-click
        /// handler; it does nothing when the panel is not enlarged.
        /// </summary>
        private void videoPanel_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen)
                {

                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }

            }
        }
        private void PlayBeep()
        {

            // Console.Beep takes a frequency in hertz and a duration in milliseconds: 7000 Hz for
            // 2.5 seconds here, and 10 seconds in PlayBeeplong.
            Console.Beep(7000, 2500);
        }
        private void PlayBeeplong()
        {

            Console.Beep(7000, 10000);
        }
        /// <summary>
        /// Draws a 3 px border in cl over the panel's client area. The pen is centred on the
        /// rectangle's edges, so insetting by 1 keeps the stroke inside. For a 541x356 client area
        /// the rectangle is (1,1,538,353), and its right edge at x=539 paints pixels 538 to 540,
        /// the last column.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                int width = 3;
                int offset = width / 2;
                using (var p = new Pen(cl, width))
                {
                    e.Graphics.DrawRectangle(p, new Rectangle(offset, offset,
                        this.ClientSize.Width - width, this.ClientSize.Height - width));
                }
            }
        }

        /// <summary>
        /// Reads config\config.xml under the application directory into a DataSet and takes columns
        /// 3 to 9 of the first table's first row by position. They hold the enable flag, sender,
        /// encrypted password (passed through encdec.Decrypt), SMTP host, port, recipients and CC
        /// list. A missing file leaves all fields unchanged. A parse error is swallowed, and fields
        /// read before it keep their new values.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml"))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml");
                    enable_mail = Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString());
                    mail_from = ds.Tables[0].Rows[0][4].ToString();
                    mail_password = encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
                    smtp_host = ds.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32(ds.Tables[0].Rows[0][7].ToString());
                    mail_to = ds.Tables[0].Rows[0][8].ToString();
                    cc_to = ds.Tables[0].Rows[0][9].ToString();
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Throttles the video alert mail. A call more than 60 seconds after the previous call
        /// sends at once. Calls closer together send again only once more than 900 seconds have
        /// passed since the last mail. With calls every 10 seconds from t=0, mails go out at t=0
        /// and t=910.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallvid).TotalSeconds > 60)
                {
                    mailsendvid = DateTime.Now;
                    lastcallvid = DateTime.Now;
                    sendmail("Input Stoped");
                }
                else
                {
                    lastcallvid = DateTime.Now;
                    if (DateTime.Now.Subtract(mailsendvid).TotalSeconds > 900)
                    {
                        mailsendvid = DateTime.Now;
                        sendmail("Input Stoped");
                    }
                }
            }
            catch (Exception ex) { }

        }
        /// <summary>
        /// Same throttling as videoinputerror, with its own audio timestamps and message, so video
        /// and audio alerts do not hold each other back.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallaud).TotalSeconds > 60)
                {
                    mailsendaud = DateTime.Now;
                    lastcallaud = DateTime.Now;
                    sendmail("Input audio level down");
                }
                else
                {
                    lastcallaud = DateTime.Now;
                    if (DateTime.Now.Subtract(mailsendaud).TotalSeconds > 900)
                    {
                        mailsendaud = DateTime.Now;
                        sendmail("Input audio level down");
                    }
                }
            }
            catch (Exception ex) { }

        }
       

        /// <summary>
        /// Sends a single alert mail. The subject combines the channel, the UDP address and the
        /// error text, and the HTML body is paired with a plain-text copy. Any failure while
        /// building or sending is swallowed.
        /// </summary>
        private void sendmail(String error)
        {
            try
            {
                using MailMessage mm = new MailMessage();
                mm.From = new MailAddress(mail_from, "ELLEVO Multiview");
                // Each comma-separated address is added on its own, so a malformed entry is
                // skipped without dropping the rest. An empty string splits into one empty entry,
                // which MailAddress rejects and the catch ignores.
                string[] to1 = mail_to.Split(',');
                foreach (string t1 in to1)
                {
                    try
                    {
                        mm.To.Add(new MailAddress(t1));
                    }
                    catch (Exception ex) { }
                }
                string[] cc1 = cc_to.Split(',');
                foreach (string c1 in cc1)
                {
                    try
                    {
                        mm.CC.Add(new MailAddress(c1));
                    }
                    catch (Exception ex) { }
                }
                // The sender is always added as a recipient as well.
                mm.To.Add(new MailAddress(mail_from));
                mm.Subject = channelname + " of " + udppath + " " + error;
                String source = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";
                mm.BodyEncoding = System.Text.Encoding.GetEncoding("utf-8");
                // The plain-text view is the HTML with every tag removed by the lazy pattern; for
                // example "<b>Hi</b>" becomes "Hi".
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(System.Text.RegularExpressions.Regex.Replace(source, @"<(.|\n)*?>", string.Empty), null, "text/plain");
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(source, null, "text/html");
                plainView.TransferEncoding = TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = TransferEncoding.QuotedPrintable;
                mm.AlternateViews.Add(plainView);
                mm.AlternateViews.Add(htmlView);
                mm.IsBodyHtml = true;
                using SmtpClient smtp = new SmtpClient();
                smtp.Host = smtp_host;
                smtp.Port = smtp_port;
                smtp.Credentials = new System.Net.NetworkCredential(mail_from, mail_password);
                // SSL is always turned on, whatever port is configured.
                smtp.EnableSsl = true;
                smtp.Send(mm);
            }
            catch (Exception ex) { }
        }

    }

   

}
