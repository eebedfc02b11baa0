/*
 * Plays one MPEG transport stream received over UDP inside a WinForms tile through a GStreamer
 * pipeline, and watches it for silent audio, black, frozen, pixelated or color-bar video, missing
 * or lost elementary streams, and input timeouts. The constructor reads config\config.xml, builds
 * the pipeline with CreatePipelinenew and starts a GLib main-loop thread. startview then sets the
 * UDP address, program number and caption, wires the demuxer's dynamic pads and sets the pipeline
 * playing. Results arrive on two paths: OnBusMessage handles bus messages (level readings, udpsrc
 * timeouts, QoS, stream start) on the main-loop thread, and PixelProbe, a buffer probe on a
 * grayscale analysis branch, runs on a streaming thread. Both paths share the latch flags and the
 * border color cl, and report through beeps, log lines, throttled mail, the info overlay and
 * per-tile JSON status files written under statuslock; Dispose and reloadpanel set isexit so late
 * callbacks stop raising alarms, then stop the pipeline.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Media;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Thread = System.Threading.Thread;
using Ernzo.WinForms.Controls;
using gstreamer15.SceneChange;
using Gst.Video;
using gstreamer15.TSInfo;
using Gst;
using GLib;
using Process = System.Diagnostics.Process;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace customcntrol
{
    /// <summary>
    /// One stream tile. Its 10-pixel border color cl is the main health signal: it turns Green when
    /// decoded pads appear, or when audio recovers while video is present, and Red on input, stream
    /// or audio alarms. A single click picks the audible tile, a double click or the menu toggles
    /// full screen, Escape leaves full screen, and the right-click menu also offers reload, mute
    /// and alarm toggling. videoPanel_Click and reloadpanel expect the parent control to be a
    /// gstreamer15.Form19.
    /// </summary>
    internal class custompanel : Panel
    {
        string path;
        private System.Windows.Forms.Panel videoPanel;
        /// <summary>
        /// Public so the host can reach the meter; SetData receives 0–100 values computed in
        /// OnBusMessage from the level element's dB peaks.
        /// </summary>
        public PeakMeterCtrl audiometer;
        private gstreamer15.customlbl lbl1;
        private gstreamer15.customlbl lbl2;
        private PictureBox pic;
        private Label llb1;
        private Label llb2;
        private PictureBox errorpic;
        /// <summary>
        /// Info box in the lower right. startview shows it only when isinfovisible is set; the
        /// analyzer events fill its stream fields and PixelProbe its alarm letters.
        /// </summary>
        gstreamer15.VideoInfoOverlay overlay;




        /// <summary>
        /// Mail settings filled by loadsetting. enable_mail gates every mail thread this class
        /// starts, and the SMTP fields are used as they are by sendmail.
        /// </summary>
        Boolean enable_mail = false;
        string mail_from = "";
        string mail_password = "";
        string smtp_host = "";
        int smtp_port = 0;
        string mail_to = "";
        string cc_to = "";
        /// <summary>
        /// Gap in seconds that videoinputerror and audioinputerror compare call times against. The
        /// default of 30 holds only until loadsetting reads it from the config.
        /// </summary>
        int repeat_mail = 30;
        /// <summary>
        /// Stream identity set by startview. reloadpanel passes these values back to the host,
        /// writelog and sendmail embed udppath and channelname, and startalarm reads udppath.
        /// </summary>
        string udppath = "";
        string channelname = "";
        int prognumber = 0;
        string ifaceip = "";
        string ifacename = "";
        bool islog = false;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Border color read by OnPaint. It is written from the bus watch, the decodebin pad
        /// callbacks and public methods, and each write is followed by Invalidate so the border
        /// repaints.
        /// </summary>
        Color cl = Color.Green;
        // Serialises the read-modify-write of this tile's status file across threads.
        readonly object statuslock = new object();
        /// <summary>
        /// Counts consecutive GstUDPSrcTimeout messages; Qos and StreamStart reset it to 0.
        /// Starting at 500 makes the very first timeout pass the &gt; 60 test and raise an alarm.
        /// </summary>
        int videocnt = 500;
        bool isfullscreen = false;
        /// <summary>
        /// Size and position saved by startview. Leaving full screen restores them, so a tile that
        /// was resized after startview returns to its startview layout.
        /// </summary>
        int height = 0;
        int width = 0;
        int x = 0;
        int y = 0;
        /// <summary>
        /// LEDCount saved by startview. Full screen switches the meter to 100 LEDs, and restoring
        /// puts this value back.
        /// </summary>
        int ledcount = 0;
        /// <summary>
        /// Set by the demuxer's pad-added handler and cleared by pad-removed. PixelProbe shows "A"
        /// or "V" for a missing stream, and the audio handlers return the border to Green only
        /// while isvideo holds.
        /// </summary>
        bool isaudio = false;
        bool isvideo = false;
        /// <summary>
        /// Set when the tile is torn down or reloaded. The bus handlers, pad-removed and the freeze
        /// markers check it, so late callbacks from a stopping pipeline raise no alarms.
        /// </summary>
        bool isexit = false;
        /// <summary>
        /// Read from config before the pipeline is built. When true, videoscale and a 640x360 caps
        /// filter go into the preview branch; changing it later has no effect on an already built
        /// pipeline.
        /// </summary>
        public bool istranscode = false;
        /// <summary>
        /// Episode latches. Each one turns true on the first detection, so the beep, log and status
        /// write happen once per episode, and it turns false when the condition clears, which
        /// re-arms the next episode.
        /// </summary>
        bool isblack = false;
        bool isfreeze = false;
        /// <summary>
        /// Gates all video analysis in PixelProbe; when false, frames are mapped and unmapped
        /// without being examined. Read from config and toggled by the menu's alarm item.
        /// </summary>
        public bool isalarm = false;
        bool isaudioloss = false;
        bool ispixeleted = false;
        /// <summary>
        /// Process id of the external process started by startalarm. A value of 0 means none, and
        /// tmr_clock_Tick then checks nothing.
        /// </summary>
        int procid = 0;
        /// <summary>
        /// Optional alarm sound path. When it is empty or the file is missing, the PlayBeep
        /// variants fall back to Console.Beep.
        /// </summary>
        string sndfile = "";
        ulong oldblacktime = 0;
        /// <summary>
        /// Level-message timestamp, in nanoseconds, of the first silent reading in the current
        /// silence. A value of 0 means no silence is being timed.
        /// </summary>
        ulong oldaudiotime = 0;
        decimal lumaold = 0;
        ulong oldlumatime = 0;
        /// <summary>
        /// Alarm durations in whole seconds from config. The constructor and PixelProbe convert
        /// them into frame counts for the detectors.
        /// </summary>
        ulong blacktime = 5;
        ulong freezetime = 5;
        /// <summary>
        /// Mail throttle state: the time of the last sent video mail and of the last video call.
        /// The audio pair below works the same way.
        /// </summary>
        DateTime mailsendvid;
        DateTime lastcallvid;
        DateTime mailsendaud;
        DateTime lastcallaud;
        ulong audiotime = 5;
        ulong pixeltime = 5;
        /// <summary>
        /// Tile index. Status files use idx + 1, so startview's default id of -1 maps to 0.json.
        /// </summary>
        int idx = 0;

        /// <summary>
        /// Caption style read from config. The font family and size form textoverlay's font-desc,
        /// so "Sans" and "20" give "Sans, 20"; the colors are HTML color strings.
        /// </summary>
        string mviewfontfamily;
        string mviewfontcolor;
        string mviewoutlinecolor;
        string fontsize = "20";
        /// <summary>
        /// Caption background strength from 0 to 10. startview multiplies it by 25.5 for
        /// shading-value, so 5 gives (int)127.5 = 127 and 10 gives 255.
        /// </summary>
        int mviewbgalpha = 5;
        bool ismviewbg = false;
        bool ismviewoutline = false;
        /// <summary>
        /// Caption alignment words, turned into textoverlay numbers by getvalign and gethalign.
        /// </summary>
        string valign = "top";
        string halign = "left";
        /// <summary>
        /// Together with ismviewbg, selects the tail of the display branch in CreatePipelinenew:
        /// deinterlace and/or a BGRA caps filter placed before the sink.
        /// </summary>
        bool isdeinterlace = false;
        string deinter = "";


        string trans = "";
        
        
        ushort serviceId = 101;
        ushort pmtPid = 0xFFFF;
        bool patFound = false;
        bool pmtFound = false;
        readonly HashSet<ushort> servicePids = new HashSet<ushort>();
        long totalBytes = 0;
        long serviceBytes = 0;
        long lastTotalBytes = 0;
        long lastServiceBytes = 0;


        private Pipeline _pipeline;
        /// <summary>
        /// Read once on the UI thread in the constructor, because OnBusSyncMessage runs on a
        /// streaming thread and must not touch the control itself.
        /// </summary>
        private IntPtr _videoPanelHandle;
        /// <summary>
        /// Runs _mainLoop, which dispatches the bus watch OnBusMessage. The thread ends when
        /// Dispose calls Quit.
        /// </summary>
        private System.Threading.Thread _mainGlibThread;
        private GLib.MainLoop _mainLoop;
        /// <summary>
        /// Frame rate and picture size from the analysis branch caps. PixelProbe reads them once,
        /// and Analyzer_InfoUpdated shows them in the overlay.
        /// </summary>
        private double _fps = 0;
        private int _lostFrames = 0;
        /// <summary>
        /// Guards the one-time caps read. Once it is true, later caps changes are not picked up.
        /// </summary>
        private bool _fpsRead = false;
        private int _videoWidth = 0;
        private int _videoHeight = 0;
        private int _videoStride = 0;
        private int _sameFrameCount = 0;
        /// <summary>
        /// Counts buffers so that the pixelization detector runs on every fifth one.
        /// </summary>
        private int _pixelFrameCounter = 0;
        private int _sceneIgnoreFrames = 0;

        /// <summary>
        /// Detectors fed with GRAY8 frames by PixelProbe. Their DurationFrames values come from the
        /// configured seconds, first in the constructor and again once the real frame rate is
        /// known.
        /// </summary>
        private gstreamer15.FreezeDetector freezeDetector = new gstreamer15.FreezeDetector();
        private gstreamer15.BlackDetector blackDetector = new gstreamer15.BlackDetector();
        private gstreamer15.PixelizationDetector pixelDetector = new gstreamer15.PixelizationDetector();
        private SceneDetector sceneDetector = new SceneDetector();
        private gstreamer15.ColorBars.ColorBarsDetector colorBarsDetector = new gstreamer15.ColorBars.ColorBarsDetector();
        private byte[] _smallFrame = new byte[76800];
        /// <summary>
        /// Last pixelization result, kept between the fifth-frame runs.
        /// </summary>
        private gstreamer15.PixelizationResult pixelResult = new gstreamer15.PixelizationResult();
        /// <summary>
        /// From config. When true, startview creates the analyzer and shows the overlay, and
        /// OnBuffer feeds the analyzer.
        /// </summary>
        private bool isinfovisible = true;
        /// <summary>
        /// Set when a decodebin exposes a decoded video or audio pad. CheckStreamFormat turns the
        /// border Red if either is still false 3 seconds after streamStartTime.
        /// </summary>
        private bool videoDecodePadFound;
        private bool audioDecodePadFound;
        private DateTime streamStartTime = DateTime.UtcNow;


       


        /// <summary>
        /// The order matters. The controls must exist before the meter starts, the settings must be
        /// loaded before the pipeline is built because CreatePipelinenew reads istranscode and the
        /// caption style, and GStreamer must be initialised before any element is made. The
        /// pipeline is not set playing until startview.
        /// </summary>
        public custompanel()
        {
            path = AppDomain.CurrentDomain.BaseDirectory + "config";

            InitializeComponent();
            audiometer.Start(83);
            loadsetting();


            if (istranscode  )
            { 
        trans = "! videorate ! video/x-raw,framerate=25/1 !  videoscale ! video/x-raw,width=640,height=360";
            }
            
             // Must come before any element is created; the next line sets up gstreamer-sharp's
             // object mapping for the wrapper types that the pipeline code casts to.
             Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();

            _videoPanelHandle = videoPanel.Handle;

            InitGStreamerPipeline();

            // Reduces flicker when Invalidate repaints the colored border.
            this.DoubleBuffered = true;
            // Placeholder durations that assume 25 fps until PixelProbe reads the real rate.
            // Pixelization runs on every fifth frame, so its count is seconds × 5: pixeltime 5
            // gives 25 runs, and freezetime 5 gives 125 frames.
            freezeDetector.DurationFrames = (int)freezetime*25;
            blackDetector.DurationFrames = (int)blacktime*25;
            pixelDetector.DurationFrames = (int)pixeltime * 5;
        }



        /// <summary>
        /// Starts the GLib main loop on its own thread, builds the pipeline and attaches the bus
        /// handlers. If CreatePipelinenew returns null, no handlers are attached and _pipeline
        /// stays null, so later calls that use it throw inside their own try blocks.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            // Set up the GStreamer pipeline
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new System.Threading.Thread(_mainLoop.Run);
            _mainGlibThread.Start();

            _pipeline = CreatePipelinenew("camera-pipeline");



            if (_pipeline == null)
            {
                Console.WriteLine("Pipeline could not be created");
                return;
            }


            // SYNC  MESSAGES
            _pipeline.Bus.EnableSyncMessageEmission();
            // Sync messages are delivered on the thread that posts them, before the sink opens a
            // window of its own. That is why the window handle is handed over here and not in the
            // main-loop watch.
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;



            // MESSAGES
            _pipeline.Bus.AddWatch(OnBusMessage);
        }



        /// <summary>
        /// Bus watch on the main-loop thread; returning true keeps the watch installed. Only Qos,
        /// StreamStart and the level and udpsrc-timeout element messages change state. Eos and
        /// Error are only printed.
        /// </summary>
        private bool OnBusMessage(object o, Gst.Message message)
        {
            switch (message.Type)
            {


                case Gst.MessageType.Eos: // END STREAM
                    Console.WriteLine("EOS");
                    break;

                // QoS messages appear only while buffers reach a sink, so they count as proof of
                // live input: io_status is cleared and the timeout count restarts. Both steps are
                // skipped after isexit.
                case Gst.MessageType.Qos:
                    if (!isexit)
                    {
                        changesetting(idx + 1, "io_status", "0");
                        videocnt = 0;
                    }
                    break;

                // A new stream start is treated in the same way as live input.
                case Gst.MessageType.StreamStart:
                    if (!isexit)
                    {
                        videocnt = 0;
                        changesetting(idx + 1, "io_status", "0");
                    }
                    break;



                // Errors are only printed. The pipeline state and the border color stay as they
                // are.
                case Gst.MessageType.Error:
                    {

                        message.ParseError(out GLib.GException error, out string debug);
                        gstreamer15.Utils.PrintErr($"Error received from element {message.Src.Name}: {error.Message}");
                        gstreamer15.Utils.PrintErr($"Debugging information {debug ?? "(none)"}");

                    }
                    break;

                case Gst.MessageType.Element:
                    {
                        // The level element posts "level" messages with one peak value per channel
                        // in dB, always as a ValueArray. Two or more channels take the first branch;
                        // a mono stream's one-entry array takes the else branch.
                        if (message.Structure.Name == "level" && !isexit)
                        {
                            try
                            {
                                Gst.Structure s = message.Structure;
                                var p = s.GetValue("peak");
                                

                                if (p.Val.GetType() == typeof(ValueArray) && ((GLib.ValueArray)p.Val).Count > 1)
                                {
                                    var v = (GLib.ValueArray)p.Val;
                                    // The labels show the raw dB peaks as text, for example
                                    // "-23.5". For a two-channel stream lbl1 shows the first
                                    // channel and lbl2 the second.
                                    lbl1.NewText = ((GLib.Value)v[0]).Val.ToString();
                                    lbl2.NewText = ((GLib.Value)v[1]).Val.ToString();



                                    // Converts dB to a 0–100 meter scale: 10^(dB/20) * 100. For
                                    // example, -20 dB gives 10 and 0 dB gives 100. peakL < 1 therefore
                                    // means the peak is below -40 dB.
                                    var peakL = Math.Pow(10, (double)((GLib.Value)v[0]).Val / 20) * 100;
                                    var peakR = Math.Pow(10, (double)((GLib.Value)v[1]).Val / 20) * 100;



                                    // Truncated to int for the meter: -6 dB gives 50.1 and so 50.
                                    int[] channels = { (int)peakL, (int)peakR };

                                    // Any exception from here on, such as a failed timestamp
                                    // parse, is swallowed, and the silence state stays as it was.
                                    try
                                    {
                                        audiometer.SetData(channels, 0, channels.Length);

                                        // Silence is judged on the first channel only. peakR drives
                                        // the meter but never the alarm.
                                        if (peakL < 1)
                                        {

                                            // The level message's timestamp field holds stream
                                            // time in nanoseconds; it is read through its string
                                            // form.
                                            UInt64 timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                                            // The first silent reading starts the timer.
                                            if (oldaudiotime == 0)
                                            {
                                                oldaudiotime = timestamp;
                                            }

                                            // Uses integer division to whole seconds, so with
                                            // audiotime 5 the alarm fires only once 6 s of
                                            // silence have passed. If timestamp were ever smaller than
                                            // oldaudiotime, the unsigned subtraction would wrap to
                                            // a huge value and fire at once.
                                            if (((timestamp - oldaudiotime) / 1000000000) > audiotime)
                                            {
                                                // Latch: while in loss, further silent readings do
                                                // nothing. Only a reading at or above -40 dB clears
                                                // it.
                                                if (!isaudioloss)
                                                {
                                                    isaudioloss = true;
                                                    cl = Color.Red;
                                                    this.Invalidate();
                                                    // Beeps run on their own thread because Console.Beep
                                                    // blocks for seconds and would stall the bus watch.
                                                    Thread sndpl = new Thread(new ThreadStart(PlayBeep));
                                                    sndpl.Start();

                                                    if (islog)
                                                    {
                                                        // Log writes also run on their own threads, so file
                                                        // access never holds up the bus watch.
                                                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Audio Loss")));
                                                        writelogThread.Start();
                                                    }

                                                    if (enable_mail)
                                                    {
                                                        // audioinputerror decides whether a mail actually
                                                        // goes out.
                                                        Thread mailThread1 = new Thread(new ThreadStart(() => audioinputerror()));
                                                        mailThread1.Start();
                                                    }

                                                    // Marks audio loss in this tile's JSON status file.
                                                    changesetting(idx + 1, "audio_status", "1");
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Only clears red when the first channel is above 1,
                                            // i.e. above -40 dB, and the input has video: a red
                                            // border for lost or missing video stays.
                                            if (cl == Color.Red)
                                            {
                                                if (channels[0] > 1 && isvideo)
                                                {
                                                    cl = Color.Green;
                                                    this.Invalidate();
                                                }
                                            }

                                            // Resetting oldaudiotime to 0 restarts the silence
                                            // timer, so a short burst of sound between two
                                            // silences re-arms the full audiotime delay.
                                            if (oldaudiotime != 0)
                                            {
                                                oldaudiotime = 0;
                                                isaudioloss = false;
                                                changesetting(idx + 1, "audio_status", "0");
                                            }
                                        }

                                    }
                                    catch (Exception er) { }


                                }
                                else
                                {
                                    // The single-channel branch reads the one channel of the array.
                                    ValueArray v = (GLib.ValueArray)p.Val;

                                    // A one-channel array: lbl2 shows "No Audio" and the meter
                                    // receives a single value.
                                    lbl1.NewText = ((GLib.Value)v[0]).Val.ToString();
                                    lbl2.NewText = "No Audio";


                                    var peakL = Math.Pow(10, (double)((GLib.Value)v[0]).Val / 20) * 100;
                                    int[] channels = { (int)peakL };

                                    try
                                    {
                                        audiometer.SetData(channels, 0, channels.Length);

                                        // Same silence timing and recovery as the multi-channel
                                        // branch, applied to the only channel.
                                        if (peakL < 1)
                                        {

                                            UInt64 timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                                            if (oldaudiotime == 0)
                                            {
                                                oldaudiotime = timestamp;
                                            }

                                            if (((timestamp - oldaudiotime) / 1000000000) > audiotime)
                                            {
                                                if (!isaudioloss)
                                                {
                                                    isaudioloss = true;
                                                    cl = Color.Red;
                                                    this.Invalidate();
                                                    Thread sndpl = new Thread(new ThreadStart(PlayBeep));
                                                    sndpl.Start();

                                                    if (islog)
                                                    {
                                                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Audio Loss")));
                                                        writelogThread.Start();
                                                    }

                                                    if (enable_mail)
                                                    {
                                                        Thread mailThread1 = new Thread(new ThreadStart(() => audioinputerror()));
                                                        mailThread1.Start();
                                                    }
                                                    changesetting(idx + 1, "audio_status", "1");
                                                }
                                            }

                                        }
                                        else
                                        {
                                            if (cl == Color.Red)
                                            {
                                                if (channels[0] > 1 && isvideo)
                                                {
                                                    cl = Color.Green;
                                                    this.Invalidate();
                                                }
                                            }

                                            if (oldaudiotime != 0)
                                            {
                                                oldaudiotime = 0;
                                                isaudioloss = false;
                                                changesetting(idx + 1, "audio_status", "0");
                                            }
                                        }
                                    }
                                    catch (Exception er) { }


                                }
                            }
                            catch (Exception ex) { }
                        }
                        else if (message.Structure.Name == "GstUDPSrcTimeout")
                        {
                            // udpsrc posts GstUDPSrcTimeout when no packet arrives within its
                            // timeout, which CreatePipelinenew sets to 1 s. These messages are
                            // ignored after isexit.
                            if (!isexit)
                            {
                                try
                                {
                                    videocnt = videocnt + 1;


                                    // Raises the alarm on the first timeout after a Green state,
                                    // and again on every 61st consecutive timeout while Red. After
                                    // the reset to 0, the count reaches 61 on the 61st message and
                                    // passes the > 60 test.
                                    if (cl == Color.Green || videocnt > 60)
                                    {
                                        videocnt = 0;
                                        cl = Color.Red;
                                        this.Invalidate();

                                        Thread sndpl1 = new Thread(new ThreadStart(PlayBeep));
                                        sndpl1.Start();

                                        if (islog)
                                        {
                                            Thread writelogThread = new Thread(new ThreadStart(() => writelog("IO Error")));
                                            writelogThread.Start();
                                        }

                                        if (enable_mail)
                                        {
                                            Thread mailThread2 = new Thread(new ThreadStart(() => videoinputerror()));
                                            mailThread2.Start();
                                        }
                                    }
                                    // io_status is set on every timeout message, including those
                                    // that raise no new alarm.
                                    changesetting(idx + 1, "io_status", "1");
                                }
                                catch (Exception er) { }
                            }
                        }

                        break;
                    }
            }
            return true;
        }

       
        /// <summary>
        /// Runs on a streaming thread. When the sink asks for a window handle, this passes it
        /// videoPanel's handle, so the video renders inside this tile and not in a separate window.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            var msg = args.Message;

            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg)) return;
            var src = msg.Src as Element;
            if (src == null) return;

            // The sink is looked up as the element in the pipeline that implements the video
            // overlay interface; the message source is not used for this.
            Element imagesink = _pipeline.GetByInterface(VideoOverlayAdapter.GType);
            if (imagesink == null) Console.WriteLine("Overlay is null");

            VideoOverlayAdapter overlayAdapter = new VideoOverlayAdapter(imagesink.Handle);
            overlayAdapter.WindowHandle = _videoPanelHandle;
            // Lets the sink handle the window's events.
            overlayAdapter.HandleEvents(true);
        }


        /// <summary>
        /// Builds the child controls: the video panel, the meter, two rotated dB labels, the hidden
        /// BLACK and FREEZE warning labels, the speaker icon and the info overlay. The warning
        /// labels are placed from the size the panel has at this moment; startview re-centres them
        /// once the tile has its real size. BringToFront keeps the labels, the icon and the overlay
        /// above the video panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.audiometer = new PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.lbl1 = new gstreamer15.customlbl();
            this.lbl2 = new gstreamer15.customlbl();

            this.llb1 = new Label();
            this.llb2 = new Label();

            this.pic = new PictureBox();
            this.errorpic = new PictureBox();
            this.overlay = new gstreamer15.VideoInfoOverlay();

            this.SuspendLayout();
            // 
            // audiometer
            // 
            this.audiometer.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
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
            this.audiometer.Location = new System.Drawing.Point(503, 53);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 290);
            this.audiometer.TabIndex = 49;

            // videoPanel............

            this.videoPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.videoPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.videoPanel.Location = new System.Drawing.Point(10, 10);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(492, 334);        
            this.videoPanel.TabIndex = 6;

            this.videoPanel.Click += new System.EventHandler(this.videoPanel_Click);
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            this.videoPanel.MouseUp += new MouseEventHandler(this.videoPanel_CellMouseUp);






            //lable

            this.lbl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor = System.Drawing.Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new System.Drawing.Size(25, 80);
            this.lbl1.Location = new System.Drawing.Point(490, 12);
               

            // label 2

            this.lbl2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = System.Drawing.Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new System.Drawing.Size(25, 80);
            this.lbl2.Location = new System.Drawing.Point(503, 12);
            llb1 = new Label();
            llb1.Font = new Font("Microsoft Sans Serif", 20f, FontStyle.Bold, GraphicsUnit.Point, 0);
            llb1.ForeColor = System.Drawing.Color.Red;
            llb1.BackColor = System.Drawing.Color.Blue;
            llb1.AutoSize = true;
            llb1.Padding = new Padding(6);
            llb1.Width = this.Width;

            llb1.Height = 50;
            llb1.Location = new Point(this.Width / 2, this.Height / 2);
            llb1.TextAlign = ContentAlignment.MiddleCenter;
            llb1.Text = "BLACK FRAME";
            llb1.Visible = false;


            llb2 = new Label();
            llb2.Font = new Font("Microsoft Sans Serif", 20f, FontStyle.Bold, GraphicsUnit.Point, 0);
            llb2.ForeColor = System.Drawing.Color.Red;
            llb2.BackColor = System.Drawing.Color.Blue;
            llb2.AutoSize =true;
            llb2.Padding = new Padding(6);
            llb2.Width = this.Width;
            llb2.Height = 50;
            llb2.Location = new Point(0, 0);
            llb2.TextAlign = ContentAlignment.MiddleCenter;
            llb2.Text = "FREEZE FRAME";
            llb2.Visible = false;





            // picturebox for audio
   
            this.pic.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left;

            pic.BackgroundImage = global::gstreamer15.Properties.Resources.audio;

            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);
            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);




            errorpic.Dock = DockStyle.Fill;
            errorpic.BackgroundImage = global::gstreamer15.Properties.Resources.red;
            this.errorpic.Location = new System.Drawing.Point(15, 310);
            this.errorpic.Name = "errorpic";
            this.errorpic.Size = new System.Drawing.Size(200, 200);
            this.errorpic.Visible = true;

            this.overlay.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            overlay.BringToFront();
            overlay.Enabled = false;
            overlay.Visible = false;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.lbl2);



            this.Controls.Add(this.llb1);
            this.Controls.Add(this.llb2);

            this.Controls.Add(this.pic);
            this.Controls.Add(this.overlay);
            llb1.BringToFront();
            llb2.BringToFront();
            pic.BringToFront();
            overlay.BringToFront();



            this.MinimumSize = new Size(120, 100); 
            this.Size = new System.Drawing.Size(541, 356);
            this.videoPanel.KeyDown += new KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Alternative to CreatePipelinenew that builds the pipeline from a description string.
        /// Parse.Launch creates udpsrc with a 0.1 s timeout feeding tsdemux. The video branch runs
        /// decodebin → videoconvert → two captions → autovideosink. The audio branch runs through
        /// level and a muted volume to autoaudiosink.
        /// </summary>
        private Pipeline CreatePipeline(string name)
        {
            string ismute = "false";

            if (isalarm)
            {
                ismute = "true";
            }
            else
            {
                ismute = "false";
            }


            deinter = "";
            if (ismviewbg || isdeinterlace)
            {
                deinter = "";

                if (isdeinterlace)
                {
                    deinter += " ! deinterlace method=10 ! video/x-raw,format=BGRA ";
                }
                else
                {
                    deinter += " ! video/x-raw,format=BGRA ";
                }


                deinter += " ! d3dvideosink ";

            }
            else
            {
                deinter = " ! d3dvideosink ";
            }

            Pipeline pipeline = (Pipeline)Parse.Launch(
                "udpsrc  name=udp timeout=100000000 buffer-size =20000000 ! tsdemux   name=demux " +
                "! queue ! decodebin ! queue ! videoconvert  " +
                "! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 22\" shaded-background=yes " +
                "! textoverlay name=txt1 valignment=top halignment=right font-desc=\"Sans, 22\" shaded-background=yes " +
                "! autovideosink " +
                "demux. ! queue ! decodebin ! queue  ! audioconvert  ! level message=true " +
                "! volume name=vol mute=true  ! audioresample ! autoaudiosink");

            return pipeline;
        }




        /// <summary>
        /// Buffer probe on the source pad of the identity element in the analysis branch. It
        /// therefore sees GRAY8 frames, one luma byte per pixel, on a streaming thread. When
        /// isalarm is set it runs the detectors, updates the latches, warning labels, status file
        /// and overlay letters, then lets the buffer pass to the fakesink. Because the analysis
        /// queue can drop frames, all frame counts refer to frames that reach this probe.
        /// </summary>
        private PadProbeReturn PixelProbe(Pad pad, PadProbeInfo info)
        {
            Gst.Buffer buffer = info.Buffer;
            if (buffer == null)
                return PadProbeReturn.Ok;


            // The first buffer that has caps fixes the frame rate, the size and the durations. For
            // example, framerate 30000/1001 gives 29.97 fps, so freezetime 5 becomes (int)149.85 =
            // 149 frames and pixeltime 5 becomes (int)(5 × 5.994) = 29 runs.
            if (!_fpsRead)
            {
                var caps = pad.CurrentCaps;
                if (caps != null)
                {
                    Gst.Structure s = caps.GetStructure(0);

                    s.GetFraction("framerate", out int fpsNum, out int fpsDen);
                    _fps = (double)fpsNum / fpsDen;
                    
                    if (s.GetInt("width", out int vw))
                        _videoWidth = vw;

                    if (s.GetInt("height", out int vh))
                        _videoHeight = vh;

                    _videoStride = _videoWidth;
                    freezeDetector.DurationFrames = (int)(freezetime * _fps);
                    blackDetector.DurationFrames = (int)(blacktime * _fps);
                    pixelDetector.DurationFrames = (int)(pixeltime * (_fps / 5));

                    _fpsRead = true;
                }
            }




            // Counts every buffer, even while analysis is off. The first pixelization run after
            // analysis is enabled can therefore come at once.
            _pixelFrameCounter++;

            // A buffer that cannot be mapped passes through without analysis.
            if ( !buffer.Map(out var map, Gst.MapFlags.Read))
                return PadProbeReturn.Ok;

            // With analysis off the buffer is only unmapped. The latches, labels and overlay keep
            // their last state.
            if(isalarm)
            { 

                var result = blackDetector.Process(
                        map.Data,
                        _videoWidth,
                        _videoHeight);

            // Freeze detection runs on every analysed frame.
            bool frozen = freezeDetector.ProcessFrame(
       map.Data,
       _videoWidth,
       _videoHeight);


            // Pixelization is the costly check, so it runs on every fifth frame. Between runs,
            // pixelResult keeps the last result, so the P flag persists until the next run.
            if (_pixelFrameCounter >= 5)
            {
                _pixelFrameCounter = 0;


               
                     pixelResult = pixelDetector.Process(
                    map.Data,
                    _videoWidth,
                    _videoHeight);
                
            }



            // Color-bar detection also runs on every analysed frame.
            var colorResult = colorBarsDetector.Process(
    map.Data,
    _videoWidth,
    _videoHeight);



            // Unmapped as soon as the detectors finish; map.Data must not be used after this
            // point.
            buffer.Unmap(map);

            // Letters for the overlay: C for color bars, P for pixelization, B for black, F for
            // freeze, A for audio and V for video.
            List<string> filters = new List<string>();


            // Color bars have no latch. With logging on, a log thread starts for every analysed
            // frame that shows bars, and no beep, label or status field is used for them.
            if (colorResult.ColorBars)
            {
                filters.Add("C");
                if (islog)
                {
                    Thread writelogThread = new Thread(new ThreadStart(() => writelog("Color Bar detected")));
                    writelogThread.Start();
                }
            }


            if (pixelResult.Pixelized)
            {
                filters.Add("P");
                // Start of a pixelization episode: beep, log line, warning label and pixel_status
                // 1, once per episode.
                if (!ispixeleted)
                {
                    ispixeleted = true;

                    Thread sndpl = new Thread(new ThreadStart(PlayBeep));
                    sndpl.Start();
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Pixeleted Video Start")));
                        writelogThread.Start();
                    }

                    try
                    {
                        // The probe runs off the UI thread, so label changes go through
                        // BeginInvoke, which never makes the streaming thread wait on the UI
                        // thread (that may be stopping the pipeline).
                        if (llb1.InvokeRequired)
                        {
                            llb1.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb1.Text = "Pixeleted Frame";
                                llb1.Visible = true;
                            }));
                        }
                        else
                        {
                            // Only the BeginInvoke path changes the text, so this path would show
                            // whatever text llb1 last held.
                            llb1.Visible = true;
                        }
                        changesetting(idx + 1, "pixel_status", "1");
                    }
                    catch (Exception) { }

                }


            }
            else
            {
                // End of the episode: log line, llb1 hidden and pixel_status 0. llb1 is shared
                // with the black warning, so this hides it even while black is still active.
                if (ispixeleted)
                {
                    ispixeleted = false;
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Pixeleted Video End")));
                        writelogThread.Start();
                    }

                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb1.Visible = false;
                            }));
                        }
                        else
                        {
                            llb1.Visible = false;
                        }
                        changesetting(idx + 1, "pixel_status", "0");
                    }
                    catch (Exception) { }

                }
            }




            // Black follows the same latch pattern with llb1 and black_status. Ending either black
            // or pixelization hides llb1.
            if (result.IsBlack)
            {
                filters.Add("B");
                if (!isblack)
                {
                    isblack = true;
                    Thread sndpl = new Thread(new ThreadStart(PlayBeep));
                    sndpl.Start();
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Black Start")));
                        writelogThread.Start();
                    }

                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb1.Text = "BLACK FRAME";
                                llb1.Visible = true;
                            }));
                        }
                        else
                        {
                            llb1.Visible = true;
                        }
                        changesetting(idx + 1, "black_status", "1");
                    }
                    catch (Exception) { }

                }

               
            }

            else
            {
                if (isblack)
                {
                    isblack = false;
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Black End")));
                        writelogThread.Start();
                    }

                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb1.Visible = false;
                            }));
                        }
                        else
                        {
                            llb1.Visible = false;
                        }
                        changesetting(idx + 1, "black_status", "0");
                    }
                    catch (Exception) { }

                }

                
            }

           
            // Freeze uses llb2, whose text stays "FREEZE FRAME", and freeze_status.
            if (frozen)
            {
                Console.WriteLine("VIDEO FREEZE DETECTED");
                filters.Add("F");
                if (!isfreeze)
                {
                    isfreeze = true;

                    Thread sndpl = new Thread(new ThreadStart(PlayBeep));
                    sndpl.Start();
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Freeze Start")));
                        writelogThread.Start();
                    }



                    try
                    {
                        if (llb2.InvokeRequired)
                        {
                            llb2.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb2.Visible = true;
                            }));
                        }
                        else
                        {
                            llb2.Visible = true;
                        }

                    }
                    catch (Exception) { }

                    changesetting(idx + 1, "freeze_status", "1");
                }

            }

            else
            {
                if (isfreeze)
                {
                    isfreeze = false;
                    if (islog)
                    {
                        Thread writelogThread = new Thread(new ThreadStart(() => writelog("Freeze End")));
                        writelogThread.Start();
                    }

                    try
                    {
                        if (llb2.InvokeRequired)
                        {
                            llb2.BeginInvoke((MethodInvoker)(() =>
                            {
                                llb2.Visible = false;
                            }));
                        }
                        else
                        {
                            llb2.Visible = false;
                        }
                    }
                    catch (Exception) { }
                    changesetting(idx + 1, "freeze_status", "0");
                }
            }

            // Audio letters: a latched audio loss and a demuxer without an audio pad can both add
            // "A".
            if (isaudioloss)
            {
                filters.Add("A");
            }



            if(!isaudio)
            {
                filters.Add("A");
            }

            if (!isvideo)
            {
                filters.Add("V");
            }

           

            // For example, black and freeze give "B | F"; no letters give a check mark and clear
            // the overlay's alarm state. The overlay is not invalidated here, so the new text
            // appears at its next repaint.
            if (filters.Count > 0)
            {
                overlay.alarm = String.Join(" | ", filters);
                overlay.isalarm = true;
            }
            else
            {
                overlay.isalarm = false;
                overlay.alarm = "✔";
            }
            }
            else
            {
                buffer.Unmap(map);
            }

            // Ok lets the buffer continue to the fakesink.
            return PadProbeReturn.Ok;
        }



        /// <summary>
        /// Builds the pipeline the constructor uses. Input: udpsrc → mainqueue → tsdemux, whose
        /// pads startview links to video_queue and audio_queue. Video: video_queue → decodebin →
        /// video_queue1 → tee. One tee branch is the preview, optionally scaled to 640x360, with
        /// the caption and an optional deinterlace/BGRA stage before d3dvideosink; the other
        /// converts to GRAY8 for PixelProbe and ends in a fakesink. Audio: decodebin → audioconvert
        /// → level → muted volume → audioresample → autoaudiosink. Returns null when a checked
        /// element is missing or a checked link fails.
        /// </summary>
        public Pipeline CreatePipelinenew(string name)
        {
            Element source = ElementFactory.Make("udpsrc", "udp");
            // The timeout is in nanoseconds, so 1000000000 means 1 s without packets before a
            // GstUDPSrcTimeout message. buffer-size is the socket receive buffer in bytes.
            source["timeout"] = 1000000000;
            source["buffer-size"] = 10000000;

            

            Element video_queue = ElementFactory.Make("queue", "video_queue");
            Element mainqueue = ElementFactory.Make("queue", "mainqueue");
            Element video_queue1 = ElementFactory.Make("queue", "video_queue1");


            Element _videoDecoder = ElementFactory.Make("decodebin", "d");



            Element videorate = ElementFactory.Make("videorate", "vr");


            Element csp = ElementFactory.Make("videoconvert", "csp");

            Element _demux = ElementFactory.Make("tsdemux", "demux");



            // sync false renders each frame when it arrives instead of waiting for its clock time.
            // async false keeps state changes from waiting for this sink to preroll.
            Element _videoSink = ElementFactory.Make("d3dvideosink", "autovideosink");
            _videoSink["sync"] = false;
            _videoSink["async"] = false;


            Element csp2 = ElementFactory.Make("videoconvert", "csp2");


            Element deinterlace = ElementFactory.Make("deinterlace", "deinterlace");


            Element videotee = ElementFactory.Make("tee", "videotee");


            Element previewQueue = ElementFactory.Make("queue", "previewQueue");
            Element analysisQueue = ElementFactory.Make("queue", "analysisQueue");

            // Converts the analysis frames to GRAY8 so that the detectors get one byte per pixel.
            Element grayconvert = ElementFactory.Make("videoconvert", "gray");

            Caps graycaps = Caps.FromString("video/x-raw,format=GRAY8");

            Element grayfilter = ElementFactory.Make("capsfilter", "grayfilter");
            grayfilter["caps"] = graycaps;

            Element analysis = ElementFactory.Make("identity", "analysis");
            Element analysisSink = ElementFactory.Make("fakesink", "analysisSink");

            // The probe is attached before the pipeline runs, so the very first analysed frame
            // already reaches PixelProbe.
            Pad pad = analysis.GetStaticPad("src");
            pad.AddProbe(PadProbeType.Buffer, new PadProbeCallback(PixelProbe));


            deinterlace["method"] = 10;

            Element videoscale = ElementFactory.Make("videoscale", "vscale");


            // audio section //


            // audio queue
            Element audio_queue = ElementFactory.Make("queue", "audio_queue");
            Element _audioDecoder = ElementFactory.Make("decodebin", "adec");
            Element audio_queue1 = ElementFactory.Make("queue", "audio_queue1");

            Element audioConvert = ElementFactory.Make("audioconvert", "acv");

            Element level = ElementFactory.Make("level", "lvl");
            // Makes level post the "level" element messages that OnBusMessage turns into meter
            // values and silence alarms.
            level["message"] = true;

            Element volume = ElementFactory.Make("volume", "vol");
            // Every tile starts muted; videoPanel_Click unmutes only the tile that was clicked.
            volume["mute"] = true;

            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element autoaudiosink = ElementFactory.Make("autoaudiosink", "as");
            autoaudiosink["sync"] = false;
            autoaudiosink["async-handling"] = true;

            analysisSink["sync"] = false;
            analysisSink["async"] = false;

            // A limit of 0 disables that limit, so these queues never fill up and block upstream.
            video_queue["max-size-time"] = 0;
            video_queue["max-size-buffers"] = 0;
            video_queue["max-size-bytes"] = 0;
            video_queue1["max-size-time"] = 0;
            video_queue1["max-size-buffers"] = 0;
            video_queue1["max-size-bytes"] = 0;

            audio_queue["max-size-time"] = 0;
            audio_queue["max-size-buffers"] = 0;
            audio_queue["max-size-bytes"] = 0;
            audio_queue1["max-size-time"] = 0;
            audio_queue1["max-size-buffers"] = 0;
            audio_queue1["max-size-bytes"] = 0;

            // Holds at most 2 buffers and, with leaky set to 2 (downstream), drops the oldest when
            // full, so slow analysis never stalls the tee and the preview branch.
            analysisQueue["max-size-buffers"] = 2;
            analysisQueue["max-size-bytes"] = 0;
            analysisQueue["max-size-time"] = 0L;
            analysisQueue["leaky"] = 2;

            previewQueue["max-size-buffers"] = 0;
            previewQueue["max-size-bytes"] = 0;
            previewQueue["max-size-time"] = 0L;


            Caps caps = Caps.FromString("video/x-raw,framerate=25/1");
            Element capsfilter = ElementFactory.Make("capsfilter", "filter");
            capsfilter["caps"] = caps;

            // Used only when istranscode is set.
            Caps caps1 = Caps.FromString("video/x-raw,width=640,height=360");
            Element filtervs = ElementFactory.Make("capsfilter", "filtervs");
            filtervs["caps"] = caps1;

            // BGRA caps before the sink, used when a caption background or deinterlacing is
            // enabled.
            Caps caps2 = Caps.FromString("video/x-raw,format=BGRA");
            Element filterrgb = ElementFactory.Make("capsfilter", "filterrgb");
            filterrgb["caps"] = caps2;

            Element txt = ElementFactory.Make("textoverlay", "txt");
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;


            // Colors are HTML color strings converted to ARGB ints; for example, "#FF0000" gives
            // the bit pattern 0xFFFF0000.
            txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            // Words such as "top" or "right" become textoverlay's numeric alignment values.
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);




            // ElementFactory.Make returns null when a plugin is missing; this check covers the
            // elements listed in it.
            Pipeline pipeline = new Pipeline("test-pipeline");
            if (source == null || mainqueue == null || video_queue1 == null || _videoDecoder == null || videorate == null
                || capsfilter == null || videoscale == null || filtervs == null || video_queue == null || _demux == null
                || csp == null || _videoSink == null || pipeline == null || txt == null || audio_queue == null || audio_queue1 == null ||
                _audioDecoder == null || audioConvert == null || level == null || volume == null || audioresample == null
                || autoaudiosink == null || filterrgb == null || csp2 == null || deinterlace == null)

            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }


            pipeline.Add(source, mainqueue, _videoDecoder, csp, video_queue1, video_queue, _demux, _videoSink
                , txt, videorate, capsfilter, videoscale, filtervs, filterrgb, csp2, deinterlace);



            pipeline.Add(audio_queue, audio_queue1, _audioDecoder, audioConvert, level, volume, audioresample, autoaudiosink);
            pipeline.Add(videotee);
            pipeline.Add(previewQueue);
            pipeline.Add(analysisQueue);
            pipeline.Add(grayconvert);
            pipeline.Add(grayfilter);
            pipeline.Add(analysis);
            pipeline.Add(analysisSink);



            if (!source.Link(mainqueue))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!mainqueue.Link(_demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }




            // Runs when decodebin exposes a decoded pad. For the first video pad it sets
            // videoDecodePadFound, turns the border Green and links the pad to video_queue1. The
            // IsLinked test leaves any later video pad unlinked.
            _videoDecoder.PadAdded += (o, args) =>
            {
                Caps pr = args.NewPad.QueryCaps();
                if (pr == null)
                    return;


                // The first caps structure names the media type, for example "video/x-raw".
                var str = pr[0];

                if (str.Name.Contains("video"))
                {


                    videoDecodePadFound = true;

                    cl = Color.Green;
                    this.Invalidate();


                    var sinkPad = video_queue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }


            };

            // Same handling for the audio decoder, which links its first audio pad to
            // audio_queue1.
            _audioDecoder.PadAdded += (o, args) =>
            {
                Caps pr = args.NewPad.QueryCaps();
                if (pr == null)
                    return;


                var str = pr[0];

                if (str.Name.Contains("audio"))
                {
                    audioDecodePadFound = true;
                    cl = Color.Green;
                    this.Invalidate();

                    var sinkPad = audio_queue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }


            };



            // The demuxer outputs are linked later by startview's pad-added handler; here only the
            // queues are linked to the decoders.
            if (!video_queue.Link(_videoDecoder))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audio_queue.Link(_audioDecoder))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audio_queue1.Link(audioConvert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            if (!video_queue1.Link(videotee))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            // Linking a tee requests a new source pad for each branch.
            if (!videotee.Link(previewQueue))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            // Preview branch: with istranscode, videoscale and the 640x360 caps filter sit between
            // previewQueue and videoconvert.
            if (istranscode)
            {
                if (!previewQueue.Link(videoscale))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

                if (!videoscale.Link(filtervs))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

                if (!filtervs.Link(csp))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }
            else
            {
                if (!previewQueue.Link(csp))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }




            if (!csp.Link(txt))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // With a caption background or deinterlacing, frames pass through csp2, the optional
            // deinterlace and the BGRA filter before the sink. Otherwise csp2 feeds the sink
            // directly.
            if (ismviewbg || isdeinterlace)
            {
                if (!txt.Link(csp2))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

                if (isdeinterlace)
                {
                    if (!csp2.Link(deinterlace))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }

                    if (!deinterlace.Link(filterrgb))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }
                else
                {
                    if (!csp2.Link(filterrgb))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }
                if (!filterrgb.Link(_videoSink))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }
            else
            {
                if (!txt.Link(csp2))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (!csp2.Link(_videoSink))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }

           


            // Audio chain after decoding. level sits before volume, so muting does not change the
            // meter readings or the silence alarm.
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
            if (!audioresample.Link(autoaudiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }




            // analize link

            if (!videotee.Link(analysisQueue))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // The rest of the analysis branch: leaky queue → GRAY8 conversion → identity carrying
            // PixelProbe → fakesink.
            analysisQueue.Link(grayconvert);
            grayconvert.Link(grayfilter);
            grayfilter.Link(analysis);
            analysis.Link(analysisSink);



            return pipeline;
        }




        /// <summary>
        /// Simpler variant. udpsrc feeds tsdemux directly, the queues are queue2 elements, and the
        /// decoders link straight to the converters. Two captions follow, the second one fixed at
        /// the top right, before autovideosink. It has no analysis branch and no mainqueue.
        /// </summary>
        private Pipeline CreatePipelinenew1(string name)
        {
            Element source = ElementFactory.Make("udpsrc", "udp");
            source["timeout"] = 100000000;
            source["buffer-size"] = 20000000;

            Element video_queue = ElementFactory.Make("queue2", "video_queue");
            Element _videoDecoder = ElementFactory.Make("decodebin", "d");
            Element videoConvert = ElementFactory.Make("videoconvert", "csp");
            Element _demux = ElementFactory.Make("tsdemux", "demux");
            Element _videoSink = ElementFactory.Make("autovideosink", "autovideosink");

            // audio section //

            Element audio_queue = ElementFactory.Make("queue2", "audio_queue");
            Element _audioDecoder = ElementFactory.Make("decodebin", "adec");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");
            Element level = ElementFactory.Make("level", "lvl");
            level["message"] = true;

            Element volume = ElementFactory.Make("volume", "vol");
            volume["mute"] = true;

            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element autoaudiosink = ElementFactory.Make("autoaudiosink", "as");

            // text over layer
            Element txt = ElementFactory.Make("textoverlay", "txt");
            txt["valignment"] = 2;
            txt["halignment"] = 0;
            txt["font-desc"] = "Sans, 20";
            txt["draw-outline"] = true;


            txt["font-desc"] = mviewfontfamily + ", " + fontsize;


            txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);

            Element txt1 = ElementFactory.Make("textoverlay", "txt1");
            txt1["valignment"] = 2;
            txt1["halignment"] = 2;
            txt1["font-desc"] = "Sans, 20";
            txt1["draw-outline"] = true;

            Pipeline pipeline = new Pipeline("test-pipeline");
            if (source == null || video_queue == null || _videoDecoder == null
                || _demux == null || videoConvert == null || _videoSink == null || pipeline == null || txt == null ||
                txt1 == null || audio_queue == null || _audioDecoder == null || audioConvert == null || level == null ||
                volume == null || audioresample == null || autoaudiosink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }



            pipeline.Add(source, _videoDecoder, videoConvert, video_queue, _demux, _videoSink, txt, txt1);
            pipeline.Add(audio_queue, _audioDecoder, audioConvert, level, volume, audioresample, autoaudiosink);

            if (!source.Link(_demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // Decoded pads link directly to videoConvert and audioConvert, with no queue after the
            // decoders.
            _videoDecoder.PadAdded += (o, args) =>
            {
                Caps pr = args.NewPad.QueryCaps();
                if (pr == null)
                    return;


                var str = pr[0];

                if (str.Name.Contains("video"))
                {
                    var sinkPad = videoConvert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }


            };

            _audioDecoder.PadAdded += (o, args) =>
            {
                Caps po = args.NewPad.QueryCaps();
                if (po == null)
                    return;


                var str = po[0];

                if (str.Name.Contains("audio"))
                {
                    var audioPad = audioConvert.GetStaticPad("sink");
                    if (audioPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(audioPad);
                }


            };

            if (!video_queue.Link(_videoDecoder))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audio_queue.Link(_audioDecoder))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!videoConvert.Link(txt))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!txt.Link(txt1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!txt1.Link(_videoSink))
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
            if (!audioresample.Link(autoaudiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            return pipeline;
        }



        /// <summary>
        /// Copies into the overlay the analyzer's service name, first audio codec and PID, and
        /// video codec and PID, plus the size and frame rate taken by PixelProbe, for example
        /// "1920x1080" and "25". Each call also runs CheckStreamFormat, so the 3-second decode
        /// check happens whenever info is updated. The repaint goes through BeginInvoke when the
        /// call comes from another thread.
        /// </summary>
        private void Analyzer_InfoUpdated(TransportStreamInfo info)
        {
            overlay.ServiceName = info.Service.ServiceName;
            if (isaudio)
            {
                overlay.AudioCodec = info.AudioCodecs[0];
                overlay.AudioPID = info.AudioPIDs[0] + "";
            }
            else
            {
                overlay.AudioCodec = "No Audio";
            }



            if (isvideo)
            {
                overlay.VideoCodec = info.VideoCodec;
                overlay.Resolution = _videoWidth + "x" + _videoHeight;
                overlay.FPS = _fps + "";
                overlay.VideoPID = info.VideoPID + "";
            }
            else
            {
                overlay.VideoCodec = "No Video";
            }


            CheckStreamFormat();
            if (overlay.InvokeRequired)
                overlay.BeginInvoke((MethodInvoker)(() => overlay.Invalidate()));
            else
                overlay.Invalidate();
        }

        /// <summary>
        /// Bitrates are shown with two decimals, so 3.456 becomes "3.46 Mbps"; LostPackets and
        /// CCErrors are shown as plain numbers.
        /// </summary>
        private void Analyzer_StatisticsUpdated(AnalyzerStatistics stat)
        {

            overlay.TSBitrate = $"{stat.TSBitrateMbps:0.00} Mbps";
            overlay.ServiceBitrate = $"{stat.ServiceBitrateMbps:0.00} Mbps";
            overlay.LostPacket = stat.LostPackets + "";
            overlay.ErrorPackets = stat.CCErrors + "";
            if (overlay.InvokeRequired)
                overlay.BeginInvoke((MethodInvoker)(() => overlay.Invalidate()));
            else
                overlay.Invalidate();
        }

        /// <summary>
        /// Created by startview only when isinfovisible is set; OnBuffer feeds it raw
        /// transport-stream bytes.
        /// </summary>
        TransportStreamAnalyzer _analyzer;
        private int framesReceived;


        /// <summary>
        /// Starts playback of one stream. It saves the identity and layout, points udpsrc and
        /// tsdemux at the address and program, styles the caption, wires the demuxer's pad handlers
        /// and sets the pipeline Playing. The settings are read again, but the branch layout chosen
        /// in the constructor from istranscode, ismviewbg and isdeinterlace stays. Any exception,
        /// including one from a null pipeline, is printed and playback does not start.
        /// </summary>
        public void startview(string address, string chname, int prog, string networkip, string networkname, int id = -1)
        {
            try
            {
                idx = id;
                // Centres the black warning and places the freeze warning 50 pixels below the
                // centre.
                llb1.Location = new Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
                llb2.Location = new Point((this.Width - llb2.Width) / 2, ((this.Height - llb2.Height) / 2 ) + 50);
                loadsetting();

                if (isinfovisible)
                {
                    // The program number tells the analyzer which service to report.
                    _analyzer = new TransportStreamAnalyzer(prog);
                    _analyzer.InfoUpdated += Analyzer_InfoUpdated;
                    _analyzer.StatisticsUpdated += Analyzer_StatisticsUpdated;

                    overlay.isalarm = false;
                    overlay.alarm = "✔";
                    overlay.Visible = true;
                }


                udppath = address;
                channelname = chname;
                prognumber = prog;
                serviceId = (ushort)prog;
                ifaceip = networkip;
                ifacename = networkname;

                // Saves the current layout as the restore point for leaving full screen and for
                // reloadpanel.
                height = this.Height;
                width = this.Width;
                x = this.Location.X;
                y = this.Location.Y;
                ledcount = audiometer.LEDCount;



                var source = _pipeline.GetByName("udp");
                var mainQueue = _pipeline.GetByName("mainqueue");

                Pad inputPad = mainQueue.GetStaticPad("src");
                // Probes the raw transport-stream buffers between mainqueue and the demuxer, so
                // the analyzer sees the whole multiplex and not only the selected program.
                inputPad.AddProbe(PadProbeType.Buffer, OnBuffer);


                var t = _pipeline.GetByName("txt");
                var demux = _pipeline.GetByName("demux");
                // Selects the program the demuxer exposes, for example 101.
                demux["program-number"] = prog;

                // The stream address goes to udpsrc's uri; multicast-iface is set by interface
                // name only when one is given.
                source["uri"] = address;

                if (networkname != "")
                {
                    source["multicast-iface"] = networkname;
                }

                // Escapes markup characters before the name is used as caption text. & is replaced
                // first so the ampersands of the later entities are not escaped again: "A<B"
                // becomes "A&lt;B", not "A&amp;lt;B".
                t["text"] = chname.Replace("&", "&amp;")
    .Replace("'", "&apos;")
    .Replace("\"", "&quot;")
    .Replace(">", "&gt;")
    .Replace("<", "&lt;");


                t["font-desc"] = mviewfontfamily + ", " + fontsize;


                t["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
                t["draw-outline"] = ismviewoutline;
                t["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
                t["shaded-background"] = ismviewbg;
                t["shading-value"] = (int)(mviewbgalpha * 25.5);
                t["valignment"] = getvalign(valign);
                t["halignment"] = gethalign(halign);




                var videoQueue = _pipeline.GetByName("video_queue");
                var audioQueue = _pipeline.GetByName("audio_queue");



                // Runs on a streaming thread for each elementary stream the demuxer exposes. It
                // records that video or audio exists and links the first pad of each kind to its
                // queue; further pads of the same kind stay unlinked.
                demux.PadAdded += (o, args) =>
                {
                    Caps pr = args.NewPad.QueryCaps();
                    if (pr == null)
                        return;


                    var str = pr[0];

                    if (str.Name.Contains("video"))
                    {
                        isvideo = true;

                        var sinkPad = videoQueue.GetStaticPad("sink");
                        if (sinkPad.IsLinked)
                        {
                            return;
                        }
                        args.NewPad.Link(sinkPad);
                    }
                    else if (str.Name.Contains("audio"))
                    {
                        isaudio = true;

                        var sinkPad = audioQueue.GetStaticPad("sink");
                        if (sinkPad.IsLinked)
                        {
                            return;
                        }
                        args.NewPad.Link(sinkPad);
                    }
                };

                // Once the demuxer has exposed all its pads, a missing stream turns the border Red
                // and starts a 10-second beep. Audio is checked first, so when both are missing
                // only "no audio" is logged and mailed.
                demux.NoMorePadsEvent += (o, args) =>
                {
                    if (!isaudio || !isvideo)
                    {
                        cl = Color.Red;
                        this.Invalidate();


                        Thread sndpl = new Thread(new ThreadStart(PlayBeeplong));
                        sndpl.Start();

                        if (!isaudio)
                        {
                            if (islog)
                            {
                                Thread writelogThread = new Thread(new ThreadStart(() => writelog("Input has no audio signal")));
                                writelogThread.Start();
                            }

                            if (enable_mail)
                            {
                                Thread mailThread = new Thread(new ThreadStart(() => sendmail("Input has no audio signal")));
                                mailThread.Start();
                            }
                        }
                        else if (!isvideo)
                        {
                            if (islog)
                            {
                                Thread writelogThread = new Thread(new ThreadStart(() => writelog("Input has no Vidio signal")));
                                writelogThread.Start();
                            }

                            if (enable_mail)
                            {
                                Thread mailThread = new Thread(new ThreadStart(() => sendmail("Input has no Vidio signal")));
                                mailThread.Start();
                            }
                        }


                    }


                };


                // A stream lost during play clears isaudio or isvideo, turns the border Red,
                // starts a long beep, sends mail and writes a log line, then unlinks the removed
                // pad from its queue. Ignored after isexit.
                demux.PadRemoved += (o, args) =>
                {
                    if (!isexit)
                    {

                        Caps pr = args.OldPad.QueryCaps();
                        if (pr == null)
                            return;


                        var str = pr[0];

                        if (str.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();



                            Thread sndpl = new Thread(new ThreadStart(PlayBeeplong));
                            sndpl.Start();

                            if (enable_mail)
                            {
                                Thread mailThread1 = new Thread(new ThreadStart(() => sendmail("Input lost Vidio signal")));
                                mailThread1.Start();
                            }
                            if (islog)
                            {
                                Thread writelogThread = new Thread(new ThreadStart(() => writelog("Input lost Vidio signal")));
                                writelogThread.Start();
                            }
                            if (args.OldPad == null)
                                return;

                            Pad VideosinkPad = videoQueue.GetStaticPad("sink");
                            if (args.OldPad.IsLinked)
                                args.OldPad.Unlink(VideosinkPad);
                        }
                        else if (str.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();

                            Thread sndpl = new Thread(new ThreadStart(PlayBeeplong));
                            sndpl.Start();

                            if (enable_mail)
                            {
                                Thread mailThread = new Thread(new ThreadStart(() => sendmail("Input lost audio signal ")));
                                mailThread.Start();
                            }

                            if (islog)
                            {
                                Thread writelogThread = new Thread(new ThreadStart(() => writelog("Input lost audio signal")));
                                writelogThread.Start();
                            }


                            if (args.OldPad == null)
                                return;
                            Pad AudiosinkPad = audioQueue.GetStaticPad("sink");
                            if (args.OldPad.IsLinked)
                                args.OldPad.Unlink(AudiosinkPad);
                        }
                    }

                };

                // Restarts the 3-second decode grace period just before playback begins.
                ResetStreamDetection();
                var ret = _pipeline.SetState(State.Playing);

                if (ret == StateChangeReturn.Failure)
                {
                    Console.WriteLine("Unable to set the pipeline to the playing state");
                    return;
                }

                // With alarms on, all five status fields become "0"; with alarms off, they become
                // empty strings.
                if (isalarm)
                {
                    changestatus(idx + 1, "0");
                }
                else
                {
                    changestatus(idx + 1, "");
                }

            }
            catch (Exception er)
            {
                Console.WriteLine("Unable to start the pipeline: " + er.Message);

            }


        }

        /// <summary>
        /// Passes each mainqueue buffer's bytes to the analyzer. The finally block unmaps the
        /// buffer even if ProcessBuffer throws.
        /// </summary>
        private PadProbeReturn OnBuffer(Pad pad, PadProbeInfo info)
        {
            var buffer = info.Buffer;
            if (buffer == null) return PadProbeReturn.Ok;

            if (!buffer.Map(out var map, MapFlags.Read))
                return PadProbeReturn.Ok;

            try
            {
                if (isinfovisible)
                    _analyzer.ProcessBuffer(map.Data, 0, (int)map.Size);
            }
            finally
            {
                buffer.Unmap(map);
            }

            return PadProbeReturn.Ok;
        }

        void ResetStreamDetection()
        {
            videoDecodePadFound = false;
            audioDecodePadFound = false;
            streamStartTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Only turns the border Red, never Green. A stream that still has no decoded video or
        /// audio pad 3 seconds after start is flagged each time the analyzer reports.
        /// </summary>
        void CheckStreamFormat()
        {
            // Check only after 3 seconds
            if ((DateTime.UtcNow - streamStartTime).TotalSeconds < 3)
                return;


            if (!videoDecodePadFound)
            {
                if (cl != Color.Red)
                {
                    cl = Color.Red;
                    this.Invalidate();
                }
            }

            if (!audioDecodePadFound)
            {
               
                if (cl != Color.Red)
                {
                    cl = Color.Red;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Lets the host mute this tile: it mutes the vol element and hides the speaker icon.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                var volume1 = _pipeline.GetByName("vol");
                volume1["mute"] = true;
                pic.Visible = false;

            }
            catch (Exception ex) { }
        }

        private PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return Gst.PadProbeReturn.Ok;
        }

      
        /// <summary>
        /// Teardown order: isexit is set first so late bus and pad callbacks raise nothing, the
        /// status fields are blanked, the pipeline goes to Ready and then Null, and the main loop
        /// is told to quit so its thread ends. Errors at any step are swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                isexit = true;
                changestatus(idx + 1, "");

                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                videoPanel = null;
                audiometer = null;
                lbl1 = null;
                lbl2 = null;
                pic = null;


                _pipeline?.SetState(State.Ready);
                _pipeline?.SetState(State.Null);
                _mainLoop.Quit();
                base.Dispose(disposing);

            }
            catch (Exception ex) { }
        }






        /// <summary>
        /// Makes this tile the audible one. The host's stopaudio runs first, then this tile unmutes
        /// and shows its speaker icon. If the parent is not a Form19, the call throws before
        /// unmuting and the click has no effect.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {
                gstreamer15.Form19 p = this.Parent as gstreamer15.Form19;
                p.stopaudio();


                var volume1 = _pipeline.GetByName("vol");
                volume1["mute"] = false;
                pic.Visible = true;

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Mutes again; also the handler of the menu's Mute item.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                var volume1 = _pipeline.GetByName("vol");
                volume1["mute"] = true;
                pic.Visible = false;

            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Toggles full screen within the parent. The tile either fills the parent at (0,0) with
        /// 100 meter LEDs, or returns to the size, position and LED count saved by startview. Focus
        /// goes to videoPanel so that Escape reaches videoPanel_KeyDown. Also the handler of the
        /// menu's FullScreen item.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try
            {

                if (!isfullscreen)
                {
                    this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new System.Drawing.Point(0, 0);
                    audiometer.LEDCount = 100;
                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();
                }
                else
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }

            }
            catch (Exception ex) { }




        }

        private void setFormLocation(Form form, Screen screen)
        {
            var b = screen.Bounds;
            form.SetBounds(b.X, b.Y, b.Width, b.Height);
            form.StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// Escape only restores the saved layout; it does nothing when the tile is not in full
        /// screen.
        /// </summary>
        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen)
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }
            }
        }

        /// <summary>
        /// Lets the host flag a dead input: Red border, 4-second beep and optional mail. No log
        /// line and no status field are written.
        /// </summary>
        public void playerror()
        {
            cl = Color.Red;

            this.Invalidate();

            Thread sndplmedium = new Thread(new ThreadStart(PlayBeepmedium));
            sndplmedium.Start();
            if (enable_mail)
            {
                Thread mailThread1 = new Thread(new ThreadStart(() => sendmail("No Stream  or network error")));
                mailThread1.Start();
            }
        }

        /// <summary>
        /// Runs on its own thread. SoundPlayer.Play returns at once and plays asynchronously.
        /// Without a sound file, Console.Beep blocks this thread for 2.5 s at 7000 Hz; the medium
        /// and long variants below differ only in beep length, 4 s and 10 s.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && System.IO.File.Exists(sndfile))
            {
                try
                {
                    SoundPlayer someSound = new SoundPlayer(sndfile);
                    someSound.Play();
                }
                catch (Exception ex) { }
            }
            else
            {
                Console.Beep(7000, 2500);
            }
        }

        private void PlayBeepmedium()
        {
            if (sndfile != "" && System.IO.File.Exists(sndfile))
            {
                try
                {
                    SoundPlayer someSound = new SoundPlayer(sndfile);
                    someSound.Play();
                }
                catch (Exception ex) { }
            }
            else
            {
                Console.Beep(7000, 4000);
            }
        }

        private void PlayBeeplong()
        {
            if (sndfile != "" && System.IO.File.Exists(sndfile))
            {
                try
                {
                    SoundPlayer someSound = new SoundPlayer(sndfile);
                    someSound.Play();
                }
                catch (Exception ex) { }
            }
            else
            {
                Console.Beep(7000, 10000);
            }
        }

        /// <summary>
        /// Draws the status border. A 10-pixel pen is centred on its path, so insetting the
        /// rectangle by 5 keeps the whole stroke inside the client area. For a 539x354 client the
        /// rectangle is (5, 5, 529, 344), and the stroke covers 0 to 10 pixels from each edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (BorderStyle == BorderStyle.FixedSingle)
            {
                int borderWidth = 10; 
                int halfWidth = borderWidth / 2;

                using (Pen pen = new Pen(cl, borderWidth))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(halfWidth, halfWidth, this.ClientSize.Width - borderWidth, this.ClientSize.Height - borderWidth)); ;
                }
            }
        }

        /// <summary>
        /// Reads config\config.xml into a DataSet and takes every setting from the first row of the
        /// first table by column position, so the XML must keep its element order. Without the
        /// file, all fields keep their current values. A bad value throws and is swallowed: that
        /// field and every later one keep their old values, while earlier fields keep their new
        /// ones.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "config\\config.xml"))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "config\\config.xml");

                    enable_mail = Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString());
                    mail_from = ds.Tables[0].Rows[0][4].ToString();
                    mail_password = gstreamer15.encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
                    smtp_host = ds.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32((ds.Tables[0].Rows[0][7].ToString()));
                    mail_to = ds.Tables[0].Rows[0][8].ToString();
                    cc_to = ds.Tables[0].Rows[0][9].ToString();

                    istranscode = Convert.ToBoolean(ds.Tables[0].Rows[0][13].ToString());


                    sndfile =  ds.Tables[0].Rows[0][16].ToString();


                    repeat_mail = Convert.ToInt32((ds.Tables[0].Rows[0][18].ToString()));
                    islog = Convert.ToBoolean(ds.Tables[0].Rows[0][31].ToString());
                    isalarm = Convert.ToBoolean(ds.Tables[0].Rows[0][15].ToString());

                    fontsize = ds.Tables[0].Rows[0][32].ToString();
                    mviewfontfamily = ds.Tables[0].Rows[0][33].ToString();
                    mviewfontcolor = ds.Tables[0].Rows[0][34].ToString();
                    mviewoutlinecolor = ds.Tables[0].Rows[0][35].ToString();
                    ismviewoutline = Convert.ToBoolean(ds.Tables[0].Rows[0][36].ToString());
                    ismviewbg = Convert.ToBoolean(ds.Tables[0].Rows[0][37].ToString());
                    mviewbgalpha = Convert.ToInt32((ds.Tables[0].Rows[0][38].ToString()));
                    halign = ds.Tables[0].Rows[0][39].ToString();
                    valign = ds.Tables[0].Rows[0][40].ToString();

                    // Durations are parsed as unsigned values, so a negative number throws and
                    // stops loading at that point.
                    blacktime = Convert.ToUInt32((ds.Tables[0].Rows[0][41].ToString()));
                    freezetime = Convert.ToUInt32((ds.Tables[0].Rows[0][42].ToString()));
                    audiotime = Convert.ToUInt32((ds.Tables[0].Rows[0][43].ToString()));
                    isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
                    pixeltime = Convert.ToUInt32((ds.Tables[0].Rows[0][45].ToString()));
                    isinfovisible = Convert.ToBoolean(ds.Tables[0].Rows[0][46].ToString());
                }

            }
            catch (Exception er) { }
        }

        /// <summary>
        /// Appends a line to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt, one file per day. The line holds
        /// the date and time, the tile number idx + 1, the URL, the channel name and the message,
        /// separated by commas. Any failure, such as a missing Log folder, drops the line silently.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                System.IO.File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Log" + "\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")
                + ", " + (idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);
            }
            catch (Exception er) { }

        }

        /// <summary>
        /// Mail throttle. A mail goes out when more than repeat_mail seconds have passed since the
        /// previous call. Calls closer together only refresh lastcallvid, but still send once 900 s
        /// have passed since the last mail. The first call finds lastcallvid at its default value
        /// and sends. Example with repeat_mail 30: calls at 0, 10 and 20 s send only at 0, and a
        /// call at 60 s sends again.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                // send mail script
                if (mailsendvid == null)
                {
                    mailsendvid = DateTime.Now;
                    lastcallvid = DateTime.Now;
                    sendmail("Input Stoped");
                }
                else if (DateTime.Now.Subtract(lastcallvid).TotalSeconds > repeat_mail)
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
            catch (Exception er) { }
        }

        /// <summary>
        /// Same throttle for audio loss, using its own mailsendaud and lastcallaud.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                // send mail script
                if (mailsendaud == null)
                {
                    mailsendaud = DateTime.Now;
                    lastcallaud = DateTime.Now;
                    sendmail("Input audio level down");
                }
                else if (DateTime.Now.Subtract(lastcallaud).TotalSeconds > repeat_mail)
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
            catch (Exception er) { }
        }


        /// <summary>
        /// Builds and sends one alarm mail, with the subject "&lt;channel&gt; of &lt;url&gt;
        /// &lt;error&gt;". Every failure is swallowed.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {

                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(mail_from, "MV Multiview");

                // Split the string in To addresses

                string[] MultiTo = mail_to.Split(',');
                // Comma-separated lists. An address that fails to parse is skipped on its own, and
                // so is the single empty entry produced by an empty list.
                foreach (string mail_id in MultiTo)
                {
                    try
                    { mail.To.Add(new MailAddress(mail_id)); }
                    catch (Exception er) { }
                }

                string[] MultiCC = cc_to.Split(',');
                foreach (string mail_id in MultiCC)
                {
                    try
                    { mail.CC.Add(new MailAddress(mail_id)); }
                    catch (Exception er) { }

                }

                // The sender is also added as a recipient.
                mail.To.Add(new MailAddress(mail_from));



                mail.Subject = channelname + " of " + udppath + " " + error;

                string html = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>" +
            "Dear Sir,<br/>" +

            "</body></html>";





                mail.BodyEncoding = System.Text.Encoding.GetEncoding("utf-8");




                // The plain-text view is the HTML with every tag removed by the regex.
                AlternateView PlainView = AlternateView.CreateAlternateViewFromString(
                  System.Text.RegularExpressions.Regex.Replace(html, "<(.|\\n)*?>", string.Empty),
                  null, "text/plain");

                AlternateView HtmlView = AlternateView.CreateAlternateViewFromString(html, null, "text/html");

                PlainView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                HtmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;


                mail.AlternateViews.Add(PlainView);
                mail.AlternateViews.Add(HtmlView);


                mail.IsBodyHtml = true;
                using SmtpClient smtpClient = new SmtpClient();
                smtpClient.Host = smtp_host;
                smtpClient.Port = smtp_port;
                smtpClient.Credentials = new NetworkCredential(mail_from, mail_password);
                smtpClient.EnableSsl = true;

                // Accepts the server certificate only when there are no policy errors. The
                // callback is set on the static ServicePointManager, so it applies to every
                // connection in the process.
                ServicePointManager.ServerCertificateValidationCallback =
                  (object s,
                   X509Certificate certificate,
                   X509Chain chain,
                   SslPolicyErrors sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                // Blocks this mail thread until the server answers; a failure is caught by the
                // outer catch.
                smtpClient.Send(mail);


            }
            catch (Exception er) { }


        }



        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// On a right click, builds a fresh menu with FullScreen, Reload, Mute and Alarm items.
        /// Each item's text and icon come from isfullscreen and isalarm at that moment, and the
        /// items reuse the existing click handlers.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {


            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                lastmenu?.Dispose();
                ContextMenuStrip stripMenus = lastmenu = new ContextMenuStrip();

                ToolStripMenuItem fullscreenItem = new ToolStripMenuItem();
                fullscreenItem.Name = "addToolStripMenuItem1";
                fullscreenItem.Size = new Size(175, 24);
                if (isfullscreen)
                {
                    fullscreenItem.Text = "Exit FullScreen";
                    fullscreenItem.Image = global::gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    fullscreenItem.Text = "FullScreen";
                    fullscreenItem.Image = global::gstreamer15.Properties.Resources.fullscreen;
                }
                fullscreenItem.Click += new EventHandler(videoPanel_doubleClick);


                ToolStripMenuItem reloadItem = new ToolStripMenuItem();
                reloadItem.Name = "removeToolStripMenuItem1";
                reloadItem.Size = new Size(175, 24);
                reloadItem.Text = "Reload";
                reloadItem.Image = global::gstreamer15.Properties.Resources.reload;
                reloadItem.Click += new EventHandler(reloadpanel);


                ToolStripMenuItem muteItem = new ToolStripMenuItem();
                muteItem.Name = "muteToolStripMenuItem1";
                muteItem.Size = new Size(175, 24);
                muteItem.Text = "Mute";
                muteItem.Image = global::gstreamer15.Properties.Resources.mute;
                muteItem.Click += new EventHandler(pic_Click);


                ToolStripMenuItem alarmItem = new ToolStripMenuItem();
                alarmItem.Name = "alarmToolStripMenuItem1";
                alarmItem.Size = new Size(175, 24);
                if (isalarm)
                {
                    alarmItem.Text = "Disable Alarm";
                    alarmItem.Image = global::gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarmItem.Text = "Enable Alarm";
                    alarmItem.Image = global::gstreamer15.Properties.Resources.enablealarm;
                }
                alarmItem.Click += new EventHandler(alarm_Click);

                stripMenus.Items.AddRange(new ToolStripItem[] { fullscreenItem, reloadItem, muteItem, alarmItem });
                stripMenus.Name = "contextMenuStrip1";
                stripMenus.Size = new Size(176, 104);
                stripMenus.Show(videoPanel, e.Location);
                stripMenus.Show(System.Windows.Forms.Cursor.Position);
            }


        }

        /// <summary>
        /// Stops this tile's pipeline and asks the host's reinitudp to set the stream up again with
        /// the saved address, program, interface, index and layout. isexit is set first so the
        /// stopping pipeline raises no alarms.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {

                isexit = true;
                _pipeline.SetState(State.Paused);
                _pipeline.SetState(State.Null);
                gstreamer15.Form19 p = this.Parent as gstreamer15.Form19;
                p.reinitudp(this.Name, udppath, channelname, prognumber, height, width, x, y, ledcount, false, ifaceip, ifacename, idx);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Callable from any thread: Invoke runs the change on the UI thread and waits for it. If
        /// the tile is already in full screen, it restores the saved layout instead.
        /// </summary>
        public void gotofullscreen()
        {
            if (!isfullscreen)
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new System.Drawing.Point(0, 0);
                    audiometer.LEDCount = 100;
                    isfullscreen = true;


                    videoPanel.Focus();
                    this.BringToFront();
                }));
            }
            else
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }
        }

        /// <summary>
        /// Restores the saved layout on the UI thread; does nothing outside full screen.
        /// </summary>
        public void exitfullscreen()
        {
            if (isfullscreen)
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }
        }

        /// <summary>
        /// Starts config\mvc.exe hidden on the same UDP address. The arguments select the program
        /// with -map 0:p:&lt;progid&gt; and add localaddr only when an interface address is given.
        /// Standard error is read line by line into ffmpeg_ErrorDataReceived, which looks for the
        /// filters' markers. Double quotes are stripped from the address and interface so they
        /// cannot close the quoted input argument.
        /// </summary>
        private void startalarm(string path, string progid,string netinterface, string videosrccodec)
        {

            string par = "";
            if (netinterface !="")
                par = "  -hide_banner -rtbufsize 50M  -nostats -buffer_size 9388608     -i \"" + udppath.Replace("\"", "") + "?fifo_size=1000000&overrun_nonfatal=1&localaddr="+ netinterface.Replace("\"", "") + "\" -map 0:p:" + progid;
            else
                par = "   -hide_banner -rtbufsize 50M -nostats -buffer_size 9388608    -i \"" + udppath.Replace("\"", "") + "?fifo_size=1000000&overrun_nonfatal=1\" -map 0:p:" + progid;


            par = par + " -vf \"blackdetect=d=2:pix_th=0.00,metadata=print:key=lavfi.black_start," + "blackdetect" +
"=d=2:pix_th=0.00,metadata=print:key=lavfi.black_end,freezedetect = n = -65dB: d = 5"+
"\"   -f null -";


            System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo();
            StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "config" + "\\mvc.exe";

            StartInfo.CreateNoWindow = true;
            StartInfo.RedirectStandardError = true;
            StartInfo.UseShellExecute = false;
            StartInfo.Arguments = par;
            StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            Process myProcess = new Process();

            myProcess.EnableRaisingEvents = true;
            myProcess.ErrorDataReceived += ffmpeg_ErrorDataReceived;
            myProcess.Exited += new EventHandler(myProcess_Exited);

            myProcess.StartInfo = StartInfo;
            myProcess.Start();
            myProcess.BeginErrorReadLine();
            procid = myProcess.Id;

        }



        private void myProcess_Exited(object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception er) { }
        }


        /// <summary>
        /// Scans the external process's stderr lines for freeze and black markers and reacts as
        /// PixelProbe does: beep, log line, warning label shown through a blocking Invoke, and
        /// status fields. Freeze markers are ignored after isexit; black markers are not. The final
        /// callback, whose Data is null, throws inside the try and is ignored.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                {

                    if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
                    {
                        if (!isexit)
                        {
                            Thread sndplay = new Thread(new ThreadStart(PlayBeep));
                            sndplay.Start();
                            if (islog)
                            {
                                Thread writelogThread = new Thread(new ThreadStart(() => writelog("Freeze Start")));
                                writelogThread.Start();
                            }


                            try
                            {
                                if (llb2.InvokeRequired)
                                {
                                    llb2.Invoke((MethodInvoker)(() =>
                                    {
                                        llb2.Visible = true;
                                    }));
                                }
                                else
                                {
                                    llb2.Visible = true;
                                }

                            }
                            catch (Exception er) { }
                            changesetting(idx + 1, "freeze_status", "1");
                        }

                    }
                    else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
                    {
                        if (!isexit)
                        {
                            try
                            {
                                if (islog)
                                {
                                    Thread writelogThread = new Thread(new ThreadStart(() => writelog("Freeze End")));
                                    writelogThread.Start();
                                }

                                if (llb2.InvokeRequired)
                                {
                                    llb2.Invoke((MethodInvoker)(() =>
                                    {
                                        llb2.Visible = false;
                                    }));
                                }
                                else
                                {
                                    llb2.Visible = false;
                                }

                                changesetting(idx + 1, "freeze_status", "0");
                            }
                            catch (Exception er) { }

                        }

                    }



                    if (e.Data.Contains("lavfi.black_start"))
                    {
                        Thread sndplay = new Thread(new ThreadStart(PlayBeep));
                        sndplay.Start();
                        if (islog)
                        {
                            Thread writelogThread = new Thread(new ThreadStart(() => writelog("Black Start")));
                            writelogThread.Start();
                        }

                        try
                        {
                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke((MethodInvoker)(() =>
                                {
                                    llb1.Visible = true;
                                }));
                            }
                            else
                            {
                                llb1.Visible = true;
                            }
                            changesetting(idx + 1, "black_status", "1");
                        }
                        catch (Exception er) { }
                    }
                    else if (e.Data.Contains("lavfi.black_end"))
                    {
                        if (islog)
                        {
                            Thread writelogThread = new Thread(new ThreadStart(() => writelog("Black End")));
                            writelogThread.Start();
                        }


                        try
                        {
                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke((MethodInvoker)(() =>
                                {
                                    llb1.Visible = false;
                                }));
                            }
                            else
                            {
                                llb1.Visible = false;
                            }
                            changesetting(idx + 1, "black_status", "0");
                        }
                        catch (Exception er) { }
                    }

                }
            }
            catch (Exception er) { }

        }



        /// <summary>
        /// Kills the external process by its id; a process that has already ended throws, and the
        /// error is ignored.
        /// </summary>
        private void killmvc()
        {
            try
            {
                Process proc = Process.GetProcessById(procid);
                proc.Kill();
            }
            catch (Exception er) { }
        }

        /// <summary>
        /// Watchdog. GetProcessById throws when no process with procid is running, and the catch
        /// then starts a new one. With procid 0 nothing is checked and nothing is restarted.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit)
                {
                    if (procid != 0)
                    {
                        Process myProcess = Process.GetProcessById(procid);
                        myProcess.Dispose();
                    }
                }
            }
            catch (Exception er)
            {
                startalarm(udppath, prognumber + "", ifaceip, "");
            }

        }

        /// <summary>
        /// Toggles video analysis. Both directions reset the black and freeze latches, so the next
        /// detection starts a fresh episode. Disabling also hides both warning labels and blanks
        /// the status fields; enabling writes nothing, so the fields change only at the next
        /// detection edge.
        /// </summary>
        private void alarm_Click(object sender, EventArgs e)
        {
            try
            {
                if (isalarm)
                {
                    isalarm = false;
                    llb1.Visible = false;
                    llb2.Visible = false;
                    changestatus(idx + 1, "");
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                }
                else
                {
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                }
            }
            catch (Exception er) { }

        }

        private void vidpan_Paint(object sender, PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, "Garlara", Font, new Point(10, 10), Color.Red);

        }

        /// <summary>
        /// Read-modify-write of web\App_Data\{id}.json, which holds one object. A missing file is
        /// skipped silently. Calls from several threads take turns on statuslock, so none loses
        /// another's update.
        /// </summary>
        private void changesetting(int id, string type, string status)
        {
            lock (statuslock)
            try
            {
                // One file per tile; for example, id 3 reads web\App_Data\3.json. Values are
                // stored as strings such as "1" and "0", and indexing the parsed object replaces
                // an existing property or adds a new one.
                string settingfile = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                if (System.IO.File.Exists(settingfile))
                {

                    string settings = System.IO.File.ReadAllText(settingfile);
                    dynamic jsonObj = JsonConvert.DeserializeObject(settings);

                    jsonObj[type] = status;
                    string strResultJson = Convert.ToString(JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented));

                    System.IO.File.WriteAllText(settingfile, strResultJson);

                }
            }
            catch (Exception er) { }


        }


        /// <summary>
        /// Sets all five dashboard status fields of the object to the same value.
        /// </summary>
        private void changestatus(int id, string status)
        {
            lock (statuslock)
            try
            {
                string settingfile = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                if (System.IO.File.Exists(settingfile))
                {

                    string settings = System.IO.File.ReadAllText(settingfile);
                    dynamic jsonObj = JsonConvert.DeserializeObject(settings);

                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;
                    jsonObj["pixel_status"] = status;
                    string strResultJson = Convert.ToString(JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented));

                    System.IO.File.WriteAllText(settingfile, strResultJson);

                }
            }
            catch (Exception er) { }


        }



        /// <summary>
        /// Maps caption words to textoverlay's valignment numbers; for example, "center" gives 4.
        /// An unknown word falls back to 2, the same value as "top".
        /// </summary>
        private int getvalign(string v)
        {
            int a = 2;
            switch (v)
            {
                case "top": a = 2; break;
                case "center": a = 4; break;
                case "bottom": a = 1; break;
                case "baseline": a = 0; break;
                default: a = 2; break;

            }
            return a;

        }

        /// <summary>
        /// Horizontal counterpart: "left" gives 0, "center" 1, "right" 2, and any other word 0.
        /// </summary>
        private int gethalign(string v)
        {
            int a = 0;
            switch (v)
            {
                case "left": a = 0; break;
                case "center": a = 1; break;
                case "right": a = 2; break;
                default: a = 0; break;

            }
            return a;

        }

    }
}
