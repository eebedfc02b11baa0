/*
 * A WinForms panel that plays one video and audio input through a GStreamer pipeline inside a
 * child panel and watches it for audio silence, black picture, frozen picture and input timeouts.
 * The constructor loads config.xml, turns those settings into pipeline text fragments, starts a
 * GLib main loop thread and builds the pipeline; startview must run next to pick the device
 * number, set the overlay text and start playback. Bus messages drive the alarm logic, which turns
 * the border red, beeps, appends to a daily log, mails through a repeat throttle and writes
 * per-channel status into a JSON file. A sync bus handler gives the video sink this panel's window
 * handle. Mouse, menu and key handlers toggle fullscreen, mute, reload and alarms, and a separate
 * path runs an external program whose stderr lines drive the same black and freeze reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Gst;
using Gst.Video;
using Newtonsoft.Json;
using gstreamer15;


namespace customcntrol
{
    class custompaneldecklink : Panel
    {
        /* mail values */
        bool enable_mail = false;
        /// <summary>
        /// Mail settings are filled by loadsetting from the config row; sendmail reads them on
        /// worker threads, so they are only written during construction.
        /// </summary>
        string mail_from = "";
        string mail_password = "";
        string smtp_host = "";
        int smtp_port = 0;
        string mail_to = "";
        string cc_to = "";

        /* set values */
        public bool istranscode = false;
        private string path;
        private Panel videoPanel;
        public Ernzo.WinForms.Controls.PeakMeterCtrl audiometer;
        private customlbl lbl1;
        private customlbl lbl2;
        private System.Windows.Forms.PictureBox pic;
        private Label llb1;
        private Label llb2;
        private PictureBox errorpic;
        private Gst.Pipeline _pipeline;
        private IntPtr _videoPanelHandle;
        private Thread _mainGlibThread;
        private GLib.MainLoop _mainLoop;

        /// <summary>
        /// Seconds without a repeated alarm after which videoinputerror and audioinputerror send a
        /// fresh mail at once, instead of waiting out the 900-second repeat window.
        /// </summary>
        int repeat_mail = 30;
        

        /// <summary>
        /// Holds the address passed to startview. It is parsed as the device number for the sources
        /// and also used in log lines, mail subjects, the reload request and startalarm.
        /// </summary>
        string udppath = "";
        string channelname = "";
        int prognumber = 0;
        string ifaceip = "";
        string ifacename = "";

        bool islog = false;
        /// <summary>
        /// Border colour drawn by OnPaint. Alarms set it to red; in this file only the audio
        /// recovery branches in OnBusMessage set it back to green.
        /// </summary>
        System.Drawing.Color cl = Color.Green;

        /// <summary>
        /// Counts GstUDPSrcTimeout messages since the last alarm or stream activity. Once it passes
        /// 60, a timeout raises the video alarm again even while the border is still red.
        /// </summary>
        int videocnt = 500;


        /// <summary>
        /// Fullscreen state plus the size, location and meter LED count saved by startview, which
        /// the fullscreen handlers restore when leaving fullscreen.
        /// </summary>
        bool isfullscreen = false;
        int height = 0;
        int width = 0;
        int x = 0;
        int y = 0;
        int ledcount = 0;
        bool isaudio = false;
        bool isvideo = false;
        /// <summary>
        /// Set first thing in Dispose so that bus callbacks still arriving stop writing status
        /// files and raising alarms while the panel is torn down.
        /// </summary>
        bool isexit = false;

        /// <summary>
        /// One-shot flags: each is set when its alarm fires and cleared on recovery, so a long
        /// outage gives a single beep, log line and mail rather than one per message.
        /// </summary>
        bool isblack = false;
        bool isfreeze = false;
        bool isaudioloss = false;
        int procid = 0;
        public bool isalarm = false;
        string sndfile = "";
        /// <summary>
        /// Start timestamps, in nanoseconds, of the current black, silence and unchanged-luma runs.
        /// Zero means no run is being timed; the first matching message stores its own timestamp.
        /// </summary>
        ulong oldblacktime = 0;
        ulong oldaudiotime = 0;
        /// <summary>
        /// Last luma average that differed from its predecessor. Freeze detection compares each new
        /// average against it.
        /// </summary>
        decimal lumaold;
        ulong oldlumatime = 0;
        /* mail times*/
        DateTime mailsendvid;
        /// <summary>
        /// Throttle timestamps. mailsend* is when the last mail went out and lastcall* is when the
        /// last alarm arrived. Both start at DateTime's default value.
        /// </summary>
        DateTime lastcallvid;
        DateTime mailsendaud;
        DateTime lastcallaud;

        /*load from config */
        ulong blacktime = 5; // seconds
        /// <summary>
        /// Alarm thresholds in whole seconds, compared against integer-divided timestamp gaps, so
        /// each needs one more full second than its value before it fires.
        /// </summary>
        ulong freezetime = 5; //seconds
        ulong audiotime = 5;
        /// <summary>
        /// Zero-based panel index taken from startview. Status files and log lines use idx + 1.
        /// </summary>
        int idx=0;
        string fontsize = "20";

        string mviewfontfamily;
        string mviewfontcolor;
        string mviewoutlinecolor;
        /// <summary>
        /// Overlay background opacity on a 0–10 scale; startview multiplies it by 25.5 to get the
        /// textoverlay shading value.
        /// </summary>
        int mviewbgalpha=5;

        bool ismviewoutline = false;
        bool ismviewbg = false;

        string valign = "top";
        string halign = "left";
        bool isdeinterlace = false;

        /// <summary>
        /// Text fragments spliced into the launch string in CreatePipeline. The constructor fills
        /// them, so they must be set before the pipeline is built.
        /// </summary>
        string trans = "";
        string bgstr = "";
        string alarmmsg = "";
    

        /// <summary>
        /// Designer container disposed in Dispose. Nothing in this file adds components to it.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The order matters. loadsetting must run before the fragments are built because they read
        /// istranscode, isalarm, ismviewbg and isdeinterlace, and GStreamer must be initialised
        /// before InitGStreamerPipeline parses the launch string.
        /// </summary>
        public custompaneldecklink()
        {
            // Stored only here; every config and data path in this class rebuilds its own path
            // from BaseDirectory.
            path = AppDomain.CurrentDomain.BaseDirectory + @"config";
           
            InitializeComponent();
            // Starts the peak meter's refresh with the value 83, passed as given to the meter
            // control.
            audiometer.Start(83);
            loadsetting();
            // When transcoding, the video is converted to 25 fps and scaled to 640×360 before
            // analysis and display.
            if (istranscode)
                trans = "! videorate ! video/x-raw,framerate=25/1 !  videoscale ! video/x-raw,width=640,height=360";
            // Becomes the videoanalyse "message" property text, so analysis messages, and with
            // them black and freeze detection, are posted only when alarms are enabled.
            if (isalarm)
            {
                alarmmsg = "message=true";
            }
            else
            {
                alarmmsg = "message=false";
            }
            // Background shading or deinterlacing needs a BGRA caps stage after the overlay.
            // Deinterlacing inserts the deinterlace element before that caps stage; otherwise only
            // the caps stage is added. With both flags off, bgstr stays empty and textoverlay
            // feeds the sink directly.
            if (ismviewbg || isdeinterlace)
            {
                bgstr = "";
                if (isdeinterlace)
                {
                    bgstr += "! deinterlace method=10 ! video/x-raw,format=BGRA ";
                }
                else
                {
                    bgstr += "! video/x-raw,format=BGRA ";
                }
            }
            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();

            // The handle is read here on the UI thread and cached, because OnBusSyncMessage runs
            // on a GStreamer streaming thread and must not touch the control itself.
            this._videoPanelHandle = videoPanel.Handle;

            InitGStreamerPipeline();
            // Reduces flicker when OnPaint redraws the coloured border.
            this.DoubleBuffered = true;


        }

        /// <summary>
        /// Creates the GLib main loop on its own thread, then builds the pipeline and wires both
        /// bus paths: synchronous messages for the window handle and a watch for everything else.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            this._mainLoop = new GLib.MainLoop();
            // The loop uses the default main context, so the bus watch added below is dispatched
            // on this thread, not the UI thread; OnBusMessage therefore marshals label changes
            // with Invoke.
            this._mainGlibThread = new Thread(_mainLoop.Run);
            this._mainGlibThread.Start();

            Console.WriteLine("Main thread started");

            this._pipeline = CreatePipeline("camera-pipeline");
            if (this._pipeline == null)
                Console.WriteLine("Pipeline could not be created");

            // Sync emission must be enabled before SyncMessage fires; the sink asks for a window
            // handle synchronously while it starts.
            this._pipeline.Bus.EnableSyncMessageEmission();
            this._pipeline.Bus.SyncMessage += OnBusSyncMessage;
            // The watch stays installed as long as OnBusMessage returns true, which it does for
            // every message.
            this._pipeline.Bus.AddWatch(OnBusMessage);

        }


        /// <summary>
        /// Central alarm handler for bus messages. Stream start and QoS clear the input error,
        /// level messages drive the audio meter and silence alarm, udpsrc timeouts raise the input
        /// alarm, and video analysis messages drive the black and freeze alarms. All status changes
        /// go through changesetting for panel idx + 1.
        /// </summary>
        private bool OnBusMessage(object o, Gst.Message message)
        {
            var msg = message.Src as Gst.Element;
            Console.WriteLine(message.Type);
            switch (message.Type)
            {
                case MessageType.Eos:
                    Console.WriteLine($"EOS");
                    break;
                // Any QoS or stream-start message counts as proof that data is flowing, so the
                // timeout counter resets and io_status drops to "0". The border colour is left as
                // it is.
                case MessageType.Qos:
                    if (!isexit)
                    {
                        changesetting(idx + 1, "io_status", "0");
                        videocnt = 0;
                    }
                    break;
                case MessageType.StreamStart:
                    if (!isexit)
                    {
                        videocnt = 0;
                        changesetting(idx + 1, "io_status", "0");
                    }
                    break;
                // Errors are printed only; the pipeline is left in whatever state the error put
                // it.
                case MessageType.Error:
                    message.ParseError(out var err, out var debug);
                    Utils.PrintErr($"Error received from element {message.Src.Name}: {err.Message}");
                    Utils.PrintErr($"Debugging information {debug ?? "(none)"}");
                    break;
                case MessageType.Element:
                    // The level element posts a "level" structure whose "peak" field holds one dB
                    // value per channel.
                    if (message.Structure.Name.Equals("level") && !isexit)
                    {
                        
                        try
                        {
                            var s = message.Structure;
                            var peak = s.GetValue("peak");
                            // Two or more channels take this branch; a single-channel array, or
                            // any other value type, falls to the else branch.
                            if (peak.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peak.Val).Count > 1)
                            {
                                GLib.ValueArray ar = (GLib.ValueArray)(peak.Val);
                                // The labels show the raw dB peaks as text, for example "-12.5".
                                lbl1.NewText = ((GLib.Value)ar[0]).Val.ToString();
                                lbl2.NewText = ((GLib.Value)ar[1]).Val.ToString();
                                // Converts dB to a percentage of full scale: 10^(dB/20)·100. At -6
                                // dB this gives about 50, and at -40 dB exactly 1, so only peaks
                                // below -40 dB count as silent.
                                double ch1 = Math.Pow(10, ((double)((GLib.Value)ar[0]).Val) / 20) * 100;
                                double ch2 = Math.Pow(10, ((double)((GLib.Value)ar[1]).Val) / 20) * 100;
                                // Only the first channel decides silence; the second is shown on
                                // the meter only.
                                int[] bands = { (int)ch1, (int)ch2 };
                                try
                                {
                                    audiometer.SetData(bands, 0, bands.Length);
                                    if (ch1 < 1 )
                                    {
                                        // The level message timestamp is in nanoseconds; dividing
                                        // the gap by 1000000000 gives whole seconds.
                                        ulong ct = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = ct;
                                        }
                                        System.Diagnostics.Debug.WriteLine((ct - oldaudiotime) / 1000000000);
                                        // With integer seconds and a strict ">", the alarm fires
                                        // only once elapsed time reaches audiotime+1 whole
                                        // seconds. With audiotime 5, 5.9 s is still 5 and does
                                        // not trigger; 6.0 s does. isaudioloss keeps it to one
                                        // alarm per silence.
                                        if (((ct - oldaudiotime) / 1000000000) > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = System.Drawing.Color.Red;
                                            this.Invalidate();
                                            // The beep runs on its own thread because the fallback
                                            // Console.Beep blocks for 2.5 seconds; logging and
                                            // mail also get their own threads so the bus thread
                                            // returns quickly.
                                            Thread t1 = new Thread(this.PlayBeep);
                                            t1.Start();


                                            if (islog)
                                            {
                                                Thread t3 = new Thread(() => this.writelog("Audio Loss"));
                                                t3.Start();

                                            }
                                            if (enable_mail)
                                            {
                                                Thread t4 = new Thread(() => this.audioinputerror());
                                                t4.Start();

                                            }

                                            changesetting(idx + 1, "audio_status", "1");
                                        }

                                    }
                                    else
                                    {
                                        // Recovery needs the meter value above 1 (above -40 dB);
                                        // only then does the border go back to green.
                                        if (cl == Color.Red && bands[0] > 1)
                                        {
                                            cl = System.Drawing.Color.Green;
                                            this.Invalidate();
                                        }

                                        // Leaving silence resets the timer and the one-shot flag,
                                        // so the next silence starts a fresh count and can alarm
                                        // again.
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                          
                                            changesetting(idx + 1, "audio_status", "0");
                                        }
                                    }


                                }
                                catch (Exception) { }

                            }
                            else
                            {
                                // This branch handles a one-channel peak array, so only one
                                // meter band is fed and the second label reads "No Audio".
                                GLib.ValueArray ar = (GLib.ValueArray)(peak.Val);
                                // With one channel the meter receives a single band and the second
                                // label reads "No Audio".
                                lbl1.NewText = ((GLib.Value)ar[0]).Val.ToString();
                                lbl2.NewText = "No Audio";
                                // Same dB-to-percent conversion as the stereo path: -40 dB maps to
                                // 1, the silence threshold.
                                double ch1 = Math.Pow(10, ((double)((GLib.Value)ar[0]).Val) / 20) * 100;
                                int[] bands = { (int)ch1 };
                                try
                                {
                                    audiometer.SetData(bands, 0, bands.Length);
                                    if (ch1 < 1 )
                                    {
                                        ulong ct = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = ct;
                                        }
                                        System.Diagnostics.Debug.WriteLine((((ct - oldaudiotime) / 1000000000)));
                                        // Same rule as the stereo path: silence must last at least
                                        // audiotime+1 whole seconds before one alarm fires.
                                        if (((ct - oldaudiotime) / 1000000000) > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = System.Drawing.Color.Red;
                                            this.Invalidate();
                                            Thread t1 = new Thread(this.PlayBeep);
                                            t1.Start();


                                            if (islog)
                                            {
                                                Thread t3 = new Thread(() => this.writelog("Audio Loss"));
                                                t3.Start();

                                            }
                                            if (enable_mail)
                                            {
                                                Thread t4 = new Thread(() => this.audioinputerror());
                                                t4.Start();


                                            }

                                            changesetting(idx + 1, "audio_status", "1");
                                        }

                                    }
                                    else
                                    {
                                        if (cl == Color.Red && bands[0] > 1)
                                        {
                                            cl = System.Drawing.Color.Green;
                                            this.Invalidate();
                                        }
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx + 1, "audio_status", "0");
                                        }
                                     
                                    }


                                }
                                catch (Exception ec) { }

                            }
                        }
                        catch (Exception) { }
                    }
                    else if (message.Structure.Name.Equals("GstUDPSrcTimeout"))
                    {
                        if (!isexit)
                        {
                            try
                            {

                                // Alarm when the border is still green, which is the first loss
                                // after a recovery, or when more than 60 timeouts have passed
                                // since the last alarm. With a 1-second udpsrc timeout, a
                                // continuous outage re-alarms about every 61 seconds.
                                videocnt = videocnt + 1;
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;
                                    cl = System.Drawing.Color.Red;
                                    this.Invalidate();
                                    Thread t1 = new Thread(this.PlayBeep);
                                    t1.Start();
                                    if (islog)
                                    {
                                        Thread t3 = new Thread(() => this.writelog("IO Error"));
                                        t3.Start();

                                    }
                                    if (enable_mail)
                                    {
                                        Thread t4 = new Thread(() => this.videoinputerror());
                                        t4.Start();

                                    }

                                }
                                // io_status is set to "1" on every timeout, not only when the
                                // alarm fires.
                                changesetting(idx + 1, "io_status", "1");

                            }
                            catch (Exception) { }

                        }
                    }
                    else if (message.Structure.Name.Equals("GstVideoAnalyse"))
                    {
                        var s = message.Structure;
                        decimal lumaavg = Convert.ToDecimal(s.GetValue("luma-average").Val);
                        decimal lumavariance = Convert.ToDecimal(s.GetValue("luma-variance").Val);
                        // Average luma below 0.064 counts as black. The run is timed from the
                        // first dark frame's timestamp and must exceed blacktime whole seconds.
                        if (lumaavg < 0.064m)
                        {
                            ulong ct = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldblacktime == 0)
                            {
                                oldblacktime = ct;
                            }
                            if (((ct - oldblacktime) / 1000000000) > blacktime && !isblack)
                            {
                                isblack = true;

                                Thread t2 = new Thread(this.PlayBeep);
                                t2.Start();

                                if (islog)
                                {
                                    Thread t3 = new Thread(() => this.writelog("Black Start"));
                                    t3.Start();

                                }
                                
                                try
                                {
                                    // This handler runs on the GLib thread, so the label is
                                    // changed through Invoke; the direct branch covers a call
                                    // already on the UI thread.
                                    if (llb1.InvokeRequired)
                                    {
                                        llb1.Invoke((MethodInvoker)delegate {
                                            llb1.Visible = true;
                                        });
                                    }
                                    else
                                    {
                                        llb1.Visible = true;
                                    }
                                    changesetting(idx + 1, "black_status", "1");
                                }
                                catch (Exception cx) { }

                            }
                        }else
                        {
                            // A bright frame ends any timed run. The end is logged and cleared
                            // only if the alarm had fired, so short dark stretches leave no trace.
                            if (oldblacktime != 0)
                            {
                                oldblacktime = 0;
                                if (isblack)
                                {
                                    isblack = false;
                                    if (islog)
                                    {
                                        Thread t4 = new Thread(() => this.writelog("Black End"));
                                        t4.Start();

                                    }
                                    try
                                    {
                                        if (llb1.InvokeRequired)
                                        {
                                            llb1.Invoke((MethodInvoker)delegate {
                                                llb1.Visible = false;
                                            });
                                        }
                                        else
                                        {
                                            llb1.Visible = false;
                                        }
                                        changesetting(idx + 1, "black_status", "0");
                                    }
                                    catch (Exception cx) { }

                                }

                            }
                        }

                        // Luma equal to, or within 0.0000003 of, the last differing value counts
                        // as an unchanged frame. lumaold is not updated here, so slow drift below
                        // the tolerance per frame still adds up against the stored value.
                        if (lumaold == lumaavg || Math.Abs(lumaavg-lumaold)<0.0000003m)
                        {
                            ulong ct = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldlumatime == 0)
                            {
                                oldlumatime = ct;
                            }
                            // With freezetime 5, the freeze alarm needs at least 6 whole seconds
                            // of unchanged luma.
                            if (((ct - oldlumatime) / 1000000000) > freezetime && !isfreeze)
                            {
                                isfreeze = true;

                                Thread t2 = new Thread(this.PlayBeep);
                                t2.Start();

                                if (islog)
                                {
                                    Thread t3 = new Thread(() => this.writelog("Freeze Start"));
                                    t3.Start();

                                }
                                
                                try
                                {
                                    if (llb2.InvokeRequired)
                                    {
                                        llb2.Invoke((MethodInvoker)delegate {
                                            llb2.Visible = true;
                                        });
                                    }
                                    else
                                    {
                                        llb2.Visible = true;
                                    }
                                }
                                catch (Exception cx) { }
                                changesetting(idx + 1, "freeze_status", "1");



                            }
                        }
                        else {
                            // A changed frame becomes the new reference and ends any freeze run;
                            // as with black, the end is reported only if the alarm had fired.
                            lumaold = lumaavg;
                            if (oldlumatime != 0)
                            {
                                oldlumatime = 0;
                                if (isfreeze )
                                {
                                    isfreeze = false;
                                    if (islog)
                                    {
                                        Thread t4 = new Thread(() => this.writelog("Freeze End"));
                                        t4.Start();

                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke((MethodInvoker)delegate {
                                                llb2.Visible = false;
                                            });
                                        }
                                        else
                                        {
                                            llb2.Visible = false;
                                        }
                                    }
                                    catch (Exception cx) { }
                                    changesetting(idx + 1, "freeze_status", "0");
                                }

                            }
                        }
                      

                    }

                    break;


                default:
                    break;


            }

            // Returning true keeps the bus watch installed.
            return true;
        }

        /// <summary>
        /// Runs synchronously on the thread that posted the message. Only the prepare-window-handle
        /// request is handled; everything else returns at once so the streaming thread is not held
        /// up.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            var bus = o as Gst.Bus;
            var msg = args.Message;
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg))
                return;
            var src = msg.Src as Gst.Element;
            if (src == null)
                return;

            // The overlay is looked up on the whole pipeline by interface rather than taken from
            // the message source, so the first element in the pipeline that implements
            // VideoOverlay receives the handle.
            src = _pipeline;
            var overlay = (src as Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            if (overlay == null)
                Console.WriteLine("Overlay is null");

            var overlayAdapter = new VideoOverlayAdapter(overlay.Handle);
            // Points the sink at the video panel's cached handle so the video renders inside this
            // control; HandleEvents(true) lets the sink handle window events.
            overlayAdapter.WindowHandle = this._videoPanelHandle;
            overlayAdapter.HandleEvents(true);
        }


        /// <summary>
        /// Designer-style layout. It creates the meter, the video panel, two rotated level labels,
        /// the BLACK FRAME and FREEZE FRAME banners, the audio icon and an error picture, and wires
        /// the panel's click, double-click, mouse-up and key handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.lbl1 = new customlbl();
            this.lbl2 = new customlbl();
            this.llb1 = new Label();
            this.llb2 = new Label();
            this.pic = new System.Windows.Forms.PictureBox();
            this.errorpic = new PictureBox();
            this.SuspendLayout();
            //
            // audiometer
            //
            this.audiometer.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.audiometer.BandsCount = 2;
            this.audiometer.ColoredGrid = true;
            this.audiometer.ColorHigh = System.Drawing.Color.Red;
            this.audiometer.ColorHighBack = System.Drawing.Color.FromArgb(255, 150, 150);
            this.audiometer.ColorMedium = System.Drawing.Color.Yellow;
            this.audiometer.ColorMediumBack = System.Drawing.Color.FromArgb(255, 255, 150);
            this.audiometer.ColorNormal = System.Drawing.Color.Green;
            this.audiometer.ColorNormalBack = System.Drawing.Color.FromArgb(150, 255, 150);
            this.audiometer.FalloffColor = System.Drawing.Color.Red;
            this.audiometer.FalloffSpeed = 15;
            this.audiometer.GridColor = System.Drawing.Color.Gainsboro;
            this.audiometer.LEDCount = 35;
            this.audiometer.Location = new System.Drawing.Point(503, 53);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 290);
            this.audiometer.TabIndex = 49;
            //
            // videoPanel
            //
            this.videoPanel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.videoPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.videoPanel.Location = new System.Drawing.Point(10, 10);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(492, 334);
            this.videoPanel.TabIndex = 6;
            this.videoPanel.Click += new System.EventHandler(this.videoPanel_Click);

            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            this.videoPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.videoPanel_CellMouseUp);
            //
            // lbl1
            //
            this.lbl1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor = System.Drawing.Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new Size(25, 80);
            this.lbl1.Location = new Point(490, 12);
            //
            // lbl2
            //
            this.lbl2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new Size(25, 80);
            this.lbl2.Location = new Point(503, 12);
            this.llb1 = new Label();
            this.llb1.Font = new Font("Microsoft Sans Serif", 20, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.llb1.ForeColor = Color.Red;
            this.llb1.BackColor = Color.Blue;
            this.llb1.AutoSize = true;
            this.llb1.Padding=new Padding(6);
            this.llb1.Width = this.Width;
            this.llb1.Height = 50;
            this.llb1.Location = new Point(this.Width / 2, this.Height / 2);
            this.llb1.TextAlign = ContentAlignment.MiddleCenter;

            this.llb1.Text = "BLACK FRAME";
            this.llb1.Visible = false;
            //
            // llb2
            //
            this.llb2 = new Label();
            this.llb2.Font = new Font("Microsoft Sans Serif", 20, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.llb2.ForeColor = Color.Red;
            this.llb2.BackColor = Color.Blue;
            this.llb2.AutoSize = true;
            this.llb2.Padding = new Padding(6);
            this.llb2.Width = this.Width;
            this.llb2.Height = 50;
            this.llb2.Location = new Point(0, 0);
            this.llb2.TextAlign = ContentAlignment.MiddleCenter;
            this.llb2.Text = "FREEZE FRAME";
            this.llb2.Visible = false;
            //
            // pic
            //
            this.pic.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pic.BackgroundImage = global::gstreamer15.Properties.Resources.audio;
            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);
            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);
            this.errorpic.Dock = DockStyle.Fill;
            this.errorpic.BackgroundImage= global::gstreamer15.Properties.Resources.red;
            this.errorpic.Location = new System.Drawing.Point(15, 310);
            this.errorpic.Name = "errorpic";
            this.errorpic.Size = new System.Drawing.Size(200, 200);
            this.errorpic.Visible = true;
            // 
            // custompaneldecklink
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.lbl2);
            this.Controls.Add(this.llb1);
            this.Controls.Add(this.llb2);
            this.Controls.Add(this.pic);
            this.llb1.BringToFront();
            this.llb2.BringToFront();
            this.pic.BringToFront();
            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            this.videoPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the pipeline from one launch string with two independent chains: the video source
        /// through queue, optional transcode, videoanalyse, textoverlay, optional BGRA stage and
        /// the sink; and the audio source through level and a muted volume to the audio sink. The
        /// names udp, udpa, alarm, txt and vol are looked up later with GetByName.
        /// </summary>
        public Gst.Pipeline CreatePipeline(string name)
        {
            return (Pipeline)Parse.Launch("decklinkvideosrc  name=udp connection=auto mode=auto ! queue  "+trans+
                " ! videoconvert ! videoanalyse name=alarm "+alarmmsg+" ! textoverlay name=txt valignment=top halignment=left font-desc =\"Sans, 22\" shaded-background=yes text=t ! videoconvert "+bgstr+" ! d3dvideosink   "+
                 " decklinkaudiosrc name=udpa ! queue ! audioconvert  ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink");
        }

        /// <summary>
        /// Builds a UDP MPEG-TS pipeline element by element instead of from a launch string. Each
        /// element is created and checked, added to the pipeline and linked; decodebin output pads
        /// are linked at runtime through PadAdded. Any failed creation or link prints a message and
        /// returns null.
        /// </summary>
        public Gst.Pipeline CreatePipelinenew(string name)
        {
            Element udpSrc = ElementFactory.Make("udpsrc", "udp");
            // udpsrc timeout is in nanoseconds: 1000000000 is one second without data before a
            // GstUDPSrcTimeout message is posted.
            udpSrc["timeout"] = 1000000000;
            udpSrc["buffer-size"] = 10000000;
            Element tsQueue = ElementFactory.Make("queue", "video_queue");
            Element videoQueue1 = ElementFactory.Make("queue", "video_queue1");
            Element decodeBin = ElementFactory.Make("decodebin", "d");
            Element videorate = ElementFactory.Make("videorate", "vr");
            Element csp = ElementFactory.Make("videoconvert", "csp");
            Element tsDemux = ElementFactory.Make("tsdemux", "demux");
            Element videoSink = ElementFactory.Make("d3dvideosink", "autovideosink");

            Element analyse = ElementFactory.Make("videoanalyse", "videoanalyse");
            Element csp1 = ElementFactory.Make("videoconvert", "csp2");
            Element deinterlace= ElementFactory.Make("deinterlace", "deinterlace");

    
            // The deinterlace method is set by its numeric enum value.
            deinterlace["method"] = 10;



            // Mirrors alarmmsg: analysis messages are posted only when alarms are enabled.
            if (isalarm)
            {
                analyse["message"] = true;
            }
            else
            {
                analyse["message"] = false;
            }
            Element videoscale = ElementFactory.Make("videoscale", "vscale");
            Element mpegtsAudioQueue = ElementFactory.Make("queue", "audio_queue");
            Element audioDecodebin = ElementFactory.Make("decodebin", "adec");
            Element audioQueue1 = ElementFactory.Make("queue", "audio_queue1");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");
            Element lvlMeter = ElementFactory.Make("level", "lvl");
            lvlMeter["message"] = true;
            Element vol = ElementFactory.Make("volume", "vol");
            vol["mute"] = true;

            Element audioResample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");
            // A max-size-time of 0 removes the time limit on these queues, so they are bounded
            // only by their buffer and byte limits.
            videoQueue1["max-size-time"] = 0;
            audioQueue1["max-size-time"] = 0;
            tsQueue["max-size-time"] = 0;
            mpegtsAudioQueue["max-size-time"] = 0;
            // These two capsfilters, 12 fps and 352×288, are linked only on the transcode path
            // below.
            Caps videofilter = Caps.FromString ("video/x-raw,framerate=12/1");
            Element vfilter = ElementFactory.Make("capsfilter","filter");
            vfilter["caps"] = videofilter;
            
            Caps videofilter1 = Caps.FromString("video/x-raw,width=352,height=288");
            Element vfilter1 = ElementFactory.Make("capsfilter", "filtervs");
            vfilter1["caps"] = videofilter1;

           
            Caps rgbcsp = Caps.FromString("video/x-raw,format=BGRA");
            Element csprgb = ElementFactory.Make("capsfilter", "filterrgb");
            csprgb["caps"] = rgbcsp;
            Element txt = ElementFactory.Make("textoverlay", "txt");
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;
            // The configured HTML colours, for example "#FFFFFF", are converted to ARGB integers
            // for textoverlay. An unparsable string throws here and aborts the build.
            txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
           

            txt["shaded-background"] = ismviewbg;
            // getvalign and gethalign map the config words to textoverlay's enum values.
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);

            var pipeline = new Pipeline("test-pipeline");

            if (udpSrc == null || videoQueue1 == null || decodeBin == null || videorate == null || vfilter == null || videoscale == null || vfilter1 == null || 
                tsQueue == null || tsDemux == null  || csp == null || videoSink == null || pipeline ==null || txt==null || 
                mpegtsAudioQueue == null || audioQueue1 == null || audioDecodebin == null || audioConvert == null 
                || lvlMeter == null || vol == null || audioResample == null || audioSink == null || analyse==null || csprgb == null || csp1==null|| deinterlace==null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }
            
           
            
            pipeline.Add(udpSrc, decodeBin,csp, videoQueue1, tsQueue, tsDemux, videoSink, txt, videorate, vfilter, videoscale, vfilter1, analyse, csprgb, csp1,deinterlace);

            pipeline.Add(mpegtsAudioQueue, audioQueue1, audioDecodebin, audioConvert, lvlMeter, vol, audioResample, audioSink);

            if (udpSrc.Link(tsDemux) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // decodebin creates its pads only once it knows the stream, so linking happens here.
            // The first pad whose caps name contains "video" is linked to videoQueue1; later video
            // pads are ignored because the sink pad is already linked.
            decodeBin.PadAdded += (o, args) => {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var capsStruct = caps[0];

                if (capsStruct.Name.Contains("video"))
                {
                    var videoQueuesinkPad = videoQueue1.GetStaticPad("sink");
                    var padLink = videoQueuesinkPad.IsLinked;

                    if (padLink)
                    {
                        return;
                    }
                    args.NewPad.Link(videoQueuesinkPad);

                }

            };
            // Same rule for audio: the first pad whose caps contain "audio" feeds audioQueue1, and
            // any further audio pad is skipped.
            audioDecodebin.PadAdded += (o, args) => {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var capsStruct = caps[0];

                if (capsStruct.Name.Contains("audio"))
                {
                    var AudioSinkPad = audioQueue1.GetStaticPad("sink");
                    var padLink = AudioSinkPad.IsLinked;
                    if (padLink)
                    {
                        return;
                    }
                    args.NewPad.Link(AudioSinkPad);



                }
            };

            if (tsQueue.Link(decodeBin) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (mpegtsAudioQueue.Link(audioDecodebin) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // Transcode path: queue, videorate, 12 fps caps, videoscale, 352×288 caps, then
            // convert. Without transcoding the queue feeds the converter directly.
            if (istranscode)
            {
                if (videoQueue1.Link(videorate) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (videorate.Link(vfilter) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (vfilter.Link(videoscale) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (videoscale.Link(vfilter1) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (vfilter1.Link(csp) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }
            else
            {
                if (videoQueue1.Link(csp) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
            }

            if (audioQueue1.Link(audioConvert) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (csp.Link(analyse) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (analyse.Link(txt) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // Same branch as bgstr: background shading or deinterlacing adds a convert and BGRA
            // caps, with deinterlace between them when enabled; otherwise the overlay feeds the
            // sink directly.
            if (ismviewbg || isdeinterlace)
            {
                if (txt.Link(csp1) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (isdeinterlace)
                {
                    if (csp1.Link(deinterlace) == false)
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                    if (deinterlace.Link(csprgb) == false)
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }
                else
                {
                    if (csp1.Link(csprgb) == false)
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }
                if (csprgb.Link(videoSink) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }


            }
            else
            {
                if (txt.Link(videoSink) == false)
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
            }

            // Audio always goes convert, level (posts the meter messages), volume (starts muted),
            // resample, sink.
            if (audioConvert.Link(lvlMeter) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (lvlMeter.Link(vol) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (vol.Link(audioResample) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (audioResample.Link(audioSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }



            return pipeline;
        }



        /// <summary>
        /// A variant of the UDP pipeline with queue2 elements, a 0.1-second udpsrc timeout, two
        /// chained text overlays and decodebin pads linked straight to the converters, without
        /// analysis or transcoding.
        /// </summary>
        private Gst.Pipeline CreatePipelinenew1(string name)
        {



            Element udpSrc = ElementFactory.Make("udpsrc", "udp");
            // 100000000 ns is 0.1 s, so timeout messages arrive ten times as often as with
            // CreatePipelinenew.
            udpSrc["timeout"] = 100000000;
            udpSrc["buffer-size"] = 20000000;
            Element tsQueue = ElementFactory.Make("queue2", "video_queue");

            Element decodeBin = ElementFactory.Make("decodebin", "d");

            Element videoConvert = ElementFactory.Make("videoconvert", "csp");
            Element tsDemux = ElementFactory.Make("tsdemux", "demux");

            Element videoSink = ElementFactory.Make("autovideosink", "autovideosink");

            Element mpegtsAudioQueue = ElementFactory.Make("queue2", "audio_queue");


            Element audioDecodebin = ElementFactory.Make("decodebin", "adec");

            Element audioConvert = ElementFactory.Make("audioconvert", "acv");
            Element lvlMeter = ElementFactory.Make("level", "lvl");
            lvlMeter["message"] = true;
            Element vol = ElementFactory.Make("volume", "vol");
            vol["mute"] = true;

            Element audioResample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");
            Element txt = ElementFactory.Make("textoverlay", "txt");

            // Later assignments below override these font and outline defaults; the effective
            // values come from the configured fields.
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

            // Second overlay, top-right (valignment 2, halignment 2), with a fixed font; no text
            // is set here.
            Element txt1 = ElementFactory.Make("textoverlay", "txt1");
            txt1["valignment"] = 2;
            txt1["halignment"] = 2;
            txt1["font-desc"] = "Sans, 20";
            txt1["draw-outline"] = true;



            var pipeline = new Pipeline("test-pipeline");

            if (udpSrc == null || tsQueue == null || decodeBin == null || tsDemux == null || videoConvert == null || videoSink == null
                || pipeline == null || txt == null || txt1 == null || mpegtsAudioQueue == null || audioDecodebin == null || audioConvert == null || lvlMeter == null
                || vol == null || audioResample == null || audioSink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }

            pipeline.Add(udpSrc, decodeBin, tsQueue, tsDemux, videoConvert, videoSink, txt, txt1);
            pipeline.Add(mpegtsAudioQueue, audioDecodebin, audioConvert, lvlMeter, vol, audioResample, audioSink);
            // Links the first video pad directly to videoConvert's sink, skipping any later one
            // once that pad is linked.
            decodeBin.PadAdded += (o, args) => {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var capsStruct = caps[0];

                if (capsStruct.Name.Contains("video"))
                {
                    var videoSinkPad = videoConvert.GetStaticPad("sink");
                    var padLink = videoSinkPad.IsLinked;
                    if (padLink)
                    {
                        return;
                    }
                    args.NewPad.Link(videoSinkPad);


                }

            };
            audioDecodebin.PadAdded += (o, args) => {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var capsStruct = caps[0];

                if (capsStruct.Name.Contains("audio"))
                {
                    var AudioSinkPad = audioConvert.GetStaticPad("sink");
                    var padLink = AudioSinkPad.IsLinked;
                    if (padLink)
                    {
                        return;
                    }
                    args.NewPad.Link(AudioSinkPad);



                }

            };
            if (udpSrc.Link(tsDemux) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (tsQueue.Link(decodeBin) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (mpegtsAudioQueue.Link(audioDecodebin) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }



            if (videoConvert.Link(txt) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (txt.Link(txt1) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (txt1.Link(videoSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }



            if (audioConvert.Link(lvlMeter) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (lvlMeter.Link(vol) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (vol.Link(audioResample) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (audioResample.Link(audioSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }





            return pipeline;
        }

        /// <summary>
        /// Must be called after construction to start playback. It stores the index, address, name
        /// and current geometry, the geometry being what fullscreen exit restores. It then sets
        /// device numbers and overlay style and moves the pipeline to Playing. Any exception, such
        /// as an address that is not an integer, is swallowed and playback does not start.
        /// </summary>
        public void startview(string address, string chname, int id = -1, string mode = "auto")
        {
            try
            {
                idx = id;
                // Centres the BLACK FRAME banner and puts FREEZE FRAME 50 px below centre, so both
                // can show at once without overlapping.
                llb1.Location = new Point((this.Width- llb1.Width) / 2, (this.Height-llb1.Height)/2);
                llb2.Location = new Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2+50);
                udppath = address;
                channelname = chname;
                height = this.Height;
                width = this.Width;
                x = this.Location.X;
                y = this.Location.Y;
                ledcount = audiometer.LEDCount;
                var udp =_pipeline.GetByName("udp");
                var udpa = _pipeline.GetByName("udpa");
                var txt = _pipeline.GetByName("txt");
                udp["mode"] = mode;
                // The address string is used as the card's device number for both video and audio
                // sources, so "0" selects device 0.
                udp["device-number"] = int.Parse(address);
                udpa["device-number"] = int.Parse(address);
                // Escapes markup characters, with "&" first so the entities added afterwards are
                // not escaped again: "A&B<" becomes "A&amp;B&lt;".
                txt["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");

                txt["font-desc"] = mviewfontfamily + ", " + fontsize;
                txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
                txt["draw-outline"] = ismviewoutline;
                txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();


                txt["shaded-background"] = ismviewbg;
                // Scales the 0–10 opacity to the shading value: 5 gives 127 and 10 gives 255.
                txt["shading-value"] = (int)(mviewbgalpha * 25.5);
                txt["valignment"] = getvalign(valign);
                txt["halignment"] = gethalign(halign);
                var status = this._pipeline.SetState(State.Playing);

                if (status == StateChangeReturn.Failure)
                {
                    Console.WriteLine("Unable to set the pipeline to the playing state");
                    return;
                }

                // Status fields start at "0" (no fault) when alarms are on and empty when off, so
                // readers of the JSON can tell monitored channels apart.
                if (isalarm)
                {
                    changestatus(idx + 1, "0");
                }else
                {
                    changestatus(idx + 1, "");
                }

            }
            catch (Exception qe) { }
        }
        /// <summary>
        /// Mutes this panel's audio and hides the speaker icon.
        /// </summary>
        public  void stopaudio()
        {
            try
            {
                var vs = this._pipeline.GetByName("vol");
                vs["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception qe) { }

        }
        /// <summary>
        /// Logs and lets data pass; not attached to any pad in this file.
        /// </summary>
        private PadProbeReturn probe_block(Gst.Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        /// <summary>
        /// Teardown order: isexit first so late bus callbacks stop, status cleared, then the
        /// pipeline goes Ready and Null before the GLib loop quits. Exceptions are swallowed, and
        /// an exception before base.Dispose skips it.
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

                this._pipeline.SetState(State.Ready);
                this._pipeline.SetState(State.Null);
                this._mainLoop.Quit();

                base.Dispose(disposing);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Clicking a panel asks the parent, cast to Form19, to stop audio, then unmutes this panel
        /// and shows its speaker icon, so the clicked panel is unmuted after the parent's call. A
        /// parent of another type throws and is silently ignored.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {
                Form19 parent = (Form19)this.Parent;
                parent.stopaudio();
                var vs = this._pipeline.GetByName("vol");
                vs["mute"] = false;
                pic.Visible = true;
            }
            catch (Exception x1) { }
        }
        /// <summary>
        /// Also used by the context menu's Mute item.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                var vs = this._pipeline.GetByName("vol");
                vs["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception cx) { }
        }

        /// <summary>
        /// Toggles between filling the parent and the geometry saved by startview. Fullscreen uses
        /// 100 meter LEDs; leaving restores the saved count and moves focus to lbl1.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try
            {
                if (!isfullscreen)
                {
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new Point(0, 0);
                    this.audiometer.LEDCount = 100;

                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();

                }
                else
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    this.audiometer.LEDCount = ledcount;

                    lbl1.Focus();

                    isfullscreen = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same toggle as the double-click handler, marshalled with Invoke so it can be called from
        /// other threads.
        /// </summary>
        public void gotofullscreen()
        {
            if (!isfullscreen)
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new Point(0, 0);
                    this.audiometer.LEDCount = 100;
                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();
                }));
            }
            else
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    this.audiometer.LEDCount = ledcount;

                    lbl1.Focus();
                    isfullscreen = false;
                }));


            }

        }
        /// <summary>
        /// Only leaves fullscreen and does nothing if the panel is not fullscreen; uses Invoke like
        /// gotofullscreen.
        /// </summary>
        public void exitfullscreen()
        {

            if (isfullscreen)
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    this.audiometer.LEDCount = ledcount;

                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }
        }
        /// <summary>
        /// Sizes a form to cover the given screen; Manual start position keeps the form from moving
        /// to its default position when shown.
        /// </summary>
        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            form.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            form.StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// Escape leaves fullscreen; the video panel gets focus when entering fullscreen, so it
        /// receives the key.
        /// </summary>
        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen)
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    this.audiometer.LEDCount = ledcount;

                    lbl1.Focus();
                    isfullscreen = false;
                }
            }
        }

        /// <summary>
        /// External error entry point: red border, a 4-second fallback beep and, if enabled, a
        /// mail, each on its own thread. It does not touch the status file or the log.
        /// </summary>
        public void playerror()
        {
            cl = System.Drawing.Color.Red;
            this.Invalidate();
            Thread t1 = new Thread(this.PlayBeepmedium);
            t1.Start();
            if (enable_mail)
            {
                Thread t4 = new Thread(() => this.sendmail("No Stream  or network error"));
                t4.Start();
            }


        }
        /// <summary>
        /// Plays the configured sound file if one exists; SoundPlayer.Play returns at once.
        /// Otherwise Console.Beep blocks this thread for 2500 ms, which is why callers start it on
        /// a new thread.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);

                    player.Play();
                }
                catch (Exception exg) { }
            }
            else
            {
                Console.Beep(7000, 2500);
            }
        }
        /// <summary>
        /// Same as PlayBeep with a 4-second fallback tone.
        /// </summary>
        private void PlayBeepmedium()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);

                    player.Play();
                }
                catch (Exception exg) { }
            }
            else
            {
                Console.Beep(7000, 4000);
            }
        }
        /// <summary>
        /// Same as PlayBeep with a 10-second fallback tone.
        /// </summary>
        private void PlayBeeplong()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);

                    player.Play();
                }
                catch (Exception exg) { }
            }
            else
            {
                Console.Beep(7000, 10000);
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                // A 10 px pen is centred on its rectangle, so the rectangle is inset by 5 px. With
                // a 541×356 client area it spans (5,5) to 531×346 and the border fits exactly
                // inside.
                int borderWidth = 10;
                int borderShift = borderWidth / 2;
                using (var pen = new Pen(cl, borderWidth))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(borderShift, borderShift,
                        this.ClientSize.Width - borderWidth, this.ClientSize.Height - borderWidth));
                }
            }
        }
        /// <summary>
        /// Reads config\config.xml into a DataSet and takes all settings from the first row of the
        /// first table by column position. A missing file keeps the defaults. On a bad value,
        /// fields read before it keep their new values, the rest keep defaults, and the exception
        /// is swallowed.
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
                    // The password column is passed through encdec.Decrypt before use.
                    mail_password = encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
                    smtp_host = ds.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32(ds.Tables[0].Rows[0][7].ToString());
                    mail_to = ds.Tables[0].Rows[0][8].ToString();
                    cc_to = ds.Tables[0].Rows[0][9].ToString();
                    istranscode = Convert.ToBoolean(ds.Tables[0].Rows[0][13].ToString());
                    sndfile = ds.Tables[0].Rows[0][16].ToString();
                    repeat_mail = Convert.ToInt32(ds.Tables[0].Rows[0][18].ToString());
                    islog = Convert.ToBoolean(ds.Tables[0].Rows[0][31].ToString());
                    isalarm = Convert.ToBoolean(ds.Tables[0].Rows[0][15].ToString());
                    fontsize = ds.Tables[0].Rows[0][32].ToString();
                    mviewfontfamily = ds.Tables[0].Rows[0][33].ToString();
                    mviewfontcolor = ds.Tables[0].Rows[0][34].ToString();
                    mviewoutlinecolor = ds.Tables[0].Rows[0][35].ToString();
                    ismviewoutline = Convert.ToBoolean(ds.Tables[0].Rows[0][36].ToString());
                    ismviewbg = Convert.ToBoolean(ds.Tables[0].Rows[0][37].ToString());
                    mviewbgalpha = Convert.ToInt32(ds.Tables[0].Rows[0][38].ToString());
                    halign = ds.Tables[0].Rows[0][39].ToString();
                    valign = ds.Tables[0].Rows[0][40].ToString();
                    // Whole-second thresholds for the black, freeze and silence alarms.
                    blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][41].ToString());
                    freezetime = Convert.ToUInt32(ds.Tables[0].Rows[0][42].ToString());
                    audiotime = Convert.ToUInt32(ds.Tables[0].Rows[0][43].ToString());
                    isdeinterlace= Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
                }

            }
            catch (Exception wcx) { }

        }
        /// <summary>
        /// Appends one line per alarm event to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt, giving one file
        /// per day, as "time, panel number, address, channel, message". The lock is shared with the
        /// status writers because several alarm threads may log at once; a missing Log folder makes
        /// the append fail silently.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                lock (statuslock)
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + @"Log\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", " + (idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Throttles input-loss mail. An alarm more than repeat_mail seconds after the previous one
        /// sends at once. Closer alarms only refresh lastcallvid and send again once 900 s have
        /// passed since the last mail. Because lastcallvid starts at DateTime's default value, the
        /// first alarm always passes the first test.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                if (mailsendvid == null)
                {
                    mailsendvid = DateTime.Now;
                    lastcallvid = DateTime.Now;
                    this.sendmail("Input Stoped");

                }
                else
                {
                    // Example with repeat_mail 30: alarms every 10 s give one mail at the start
                    // and the next roughly 900 s later. A 40-second quiet gap lets the next alarm
                    // mail immediately.
                    if (DateTime.Now.Subtract(lastcallvid).TotalSeconds > repeat_mail)
                    {
                        mailsendvid = DateTime.Now;
                        lastcallvid = DateTime.Now;
                        this.sendmail("Input Stoped");
                    }
                    else
                    {
                        lastcallvid = DateTime.Now;
                        if (DateTime.Now.Subtract(mailsendvid).TotalSeconds > (0.25 * 3600))
                        {
                            mailsendvid = DateTime.Now;
                            this.sendmail("Input Stoped");
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same throttle as videoinputerror, with its own timestamps for the audio-loss mail.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                if (mailsendaud == null)
                {
                    mailsendaud = DateTime.Now;
                    lastcallaud = DateTime.Now;
                    this.sendmail("Input audio level down");

                }
                else
                {
                    if (DateTime.Now.Subtract(lastcallaud).TotalSeconds > repeat_mail)
                    {
                        mailsendaud = DateTime.Now;
                        lastcallaud = DateTime.Now;
                        this.sendmail("Input audio level down");
                    }
                    else
                    {
                        lastcallaud = DateTime.Now;
                        if (DateTime.Now.Subtract(mailsendaud).TotalSeconds > (0.25 * 3600))
                        {
                            mailsendaud = DateTime.Now;
                            this.sendmail("Input audio level down");
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Builds and sends one alarm mail over SMTP with SSL, using the configured account as both
        /// sender and credential. Any failure is swallowed, so a bad setting only means no mail.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(mail_from, "MV Multiview");
                // Comma-separated lists are split and added one by one; an address that fails to
                // parse, including the empty entry from an empty cc setting, is skipped alone.
                string[] mail_to_list = mail_to.Split(',');

                foreach (string s in mail_to_list)
                {
                    try
                    {
                        mail.To.Add(new MailAddress(s));
                    }
                    catch (Exception) { }
                }
                string[] cc_mail_to_list = cc_to.Split(',');

                foreach (string s in cc_mail_to_list)
                {
                    try
                    {
                        mail.CC.Add(new MailAddress(s));
                    }
                    catch (Exception) { }
                }

                //Add your custom email to get a copy of whatever sent from the system
                mail.To.Add(new MailAddress(mail_from));
                // Subject is "<channel> of <address> <error>", for example "News of 1 Input
                // Stoped".
                mail.Subject = channelname + " of " + udppath + " " + error;
                string HtmlBody;
                HtmlBody = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";

                mail.BodyEncoding = System.Text.Encoding.GetEncoding("utf-8");
                // The plain-text alternative is the HTML with every tag removed by the regex,
                // leaving "Dear Sir,".
                System.Net.Mail.AlternateView plainView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(System.Text.RegularExpressions.Regex.Replace(HtmlBody, @"<(.|\n)*?>", string.Empty), null, "text/plain");
                System.Net.Mail.AlternateView htmlView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(HtmlBody, null, "text/html");
                plainView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                mail.AlternateViews.Add(plainView);
                mail.AlternateViews.Add(htmlView);
                mail.IsBodyHtml = true;
                using SmtpClient client = new SmtpClient();
                client.Host = smtp_host;
                client.Port = smtp_port;
                client.Credentials = new NetworkCredential(mail_from, mail_password);
                client.EnableSsl = true;
                client.Send(mail);
            }
            catch (Exception f4)
            {
            }
        }
        // The menu of the last right click, disposed when the next one is built.
        System.Windows.Forms.ContextMenuStrip lastmenu;
        /// <summary>
        /// On right-click, rebuilds the context menu with labels that match the current fullscreen
        /// and alarm state. Items reuse the double-click, reload, mute and alarm handlers. The
        /// previous menu is disposed first so rebuilt menus do not pile up.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                lastmenu?.Dispose();
                System.Windows.Forms.ContextMenuStrip mnu = lastmenu = new System.Windows.Forms.ContextMenuStrip();

                System.Windows.Forms.ToolStripMenuItem menuItem1 = new System.Windows.Forms.ToolStripMenuItem();
                menuItem1.Name = "addToolStripMenuItem1";
                menuItem1.Size = new System.Drawing.Size(175, 24);
                if(isfullscreen)
                {
                    menuItem1.Text = "Exit FullScreen";
                    menuItem1.Image= global::gstreamer15.Properties.Resources.collase;

                }else
                {
                    menuItem1.Text = "FullScreen";
                    menuItem1.Image = global::gstreamer15.Properties.Resources.fullscreen;
                  
                }

                menuItem1.Click += new System.EventHandler(this.videoPanel_doubleClick);

                System.Windows.Forms.ToolStripMenuItem menuItem2 = new System.Windows.Forms.ToolStripMenuItem();
                menuItem2.Name = "removeToolStripMenuItem1";
                menuItem2.Size = new System.Drawing.Size(175, 24);
                menuItem2.Text = "Reload";
                menuItem2.Image = global::gstreamer15.Properties.Resources.reload;
                menuItem2.Click += new System.EventHandler(this.reloadpanel);

                System.Windows.Forms.ToolStripMenuItem menuItem3 = new System.Windows.Forms.ToolStripMenuItem();
                menuItem3.Name = "muteToolStripMenuItem1";
                menuItem3.Size = new System.Drawing.Size(175, 24);
                menuItem3.Text = "Mute";
                menuItem3.Image = global::gstreamer15.Properties.Resources.mute;
                menuItem3.Click += new System.EventHandler(this.pic_Click);

                System.Windows.Forms.ToolStripMenuItem menuItem4 = new System.Windows.Forms.ToolStripMenuItem();
                menuItem4.Name = "alarmToolStripMenuItem1";
                menuItem4.Size = new System.Drawing.Size(175, 24);
                if(isalarm)
                {
                    menuItem4.Text = "Disable Alarm";
                    menuItem4.Image = global::gstreamer15.Properties.Resources.desablealarm;
                }else
                {
                    menuItem4.Text = "Enable Alarm";
                    menuItem4.Image = global::gstreamer15.Properties.Resources.enablealarm;
                }
               
                menuItem4.Click += new System.EventHandler(this.alarm_Click);



                mnu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
           menuItem1,
           menuItem2,
           menuItem3,
           menuItem4
        });
                mnu.Name = "contextMenuStrip1";
                mnu.Size = new System.Drawing.Size(176, 104);
                mnu.Show(videoPanel, e.Location);
                // The second Show call places the menu at the screen cursor position.
                mnu.Show(Cursor.Position);
            }
        }
        /// <summary>
        /// Stops this pipeline, then asks the parent, cast to Form19, to rebuild the panel with the
        /// saved address, channel, geometry, LED count and index.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {
                this._pipeline.SetState(State.Paused);
                this._pipeline.SetState(State.Null);
                Form19 parent = (Form19)this.Parent;
                parent.reinitdecklink(this.Name, udppath, channelname, height, width, this.x, this.y, ledcount, false, idx);

            }
            catch (Exception cx) { }
        }
        /// <summary>
        /// Starts the program config\mvc.exe hidden with an argument line for the stored address
        /// and program number. Its stderr is read line by line into ffmpeg_ErrorDataReceived, and
        /// the process id is kept for killmvc and tmr_clock_Tick.
        /// </summary>
        private void startalarm(string path, string progid, string netinterface, string videosrccodec)
        {
            string cs = "";
            // Double quotes are stripped because the address and interface are placed inside a
            // quoted -i argument; a quote in either would end that argument early.
            string safepath = (udppath ?? "").Replace("\"", "");
            string safeiface = (netinterface ?? "").Replace("\"", "");
            // When an interface is given, it is passed as localaddr in the URL query; otherwise
            // only the fifo and overrun options are set.
            if (netinterface != "")
                cs = "  -hide_banner -rtbufsize 50M  -nostats -buffer_size 9388608     -i \"" + safepath + "?fifo_size=1000000&overrun_nonfatal=1&localaddr=" + safeiface + "\" -map 0:p:" + progid;
            else
                cs = "   -hide_banner -rtbufsize 50M -nostats -buffer_size 9388608    -i \"" + safepath + "?fifo_size=1000000&overrun_nonfatal=1\" -map 0:p:" + progid;

            // The filter chain runs blackdetect with metadata print for the start and end keys,
            // then freezedetect, and discards output with -f null, so only the stderr reports
            // matter.
            cs = cs + " -vf \"blackdetect=d=2:pix_th=0.00,metadata=print:key=lavfi.black_start,blackdetect=d=2:pix_th=0.00,metadata=print:key=lavfi.black_end,freezedetect = n = -65dB: d = 5\"   -f null -";
            ProcessStartInfo _processInfo = new ProcessStartInfo();
            _processInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"config\mvc.exe";     // set the file to execute
            _processInfo.CreateNoWindow = true;   // do not show a windows


            _processInfo.RedirectStandardError = true;
            _processInfo.UseShellExecute = false;

            _processInfo.Arguments = cs;
            _processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process myProcess = new Process();

            myProcess.EnableRaisingEvents = true;

            myProcess.ErrorDataReceived += new DataReceivedEventHandler(ffmpeg_ErrorDataReceived);

            myProcess.Exited += new EventHandler(myProcess_Exited);



            myProcess.StartInfo = _processInfo;
            myProcess.Start();

            // Asynchronous reading must start after Start, or no ErrorDataReceived events are
            // raised.
            myProcess.BeginErrorReadLine();
            procid = myProcess.Id;
        }

        void myProcess_Exited(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ctx) { }
        }
        /// <summary>
        /// Matches each stderr line by substring. Freeze start and end are checked in one if/else
        /// chain and skipped after isexit. The two black checks are separate ifs without the isexit
        /// test. A null line at stream end throws and is swallowed by the outer catch.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {

                if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
                {
                    if (!isexit)
                    {
                        Thread t1 = new Thread(this.PlayBeep);
                        t1.Start();
                        if (islog)
                        {
                            Thread t3 = new Thread(() => this.writelog("Freeze Start"));
                            t3.Start();

                        }
                        try
                        {
                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke((MethodInvoker)delegate {
                                    llb2.Visible = true;
                                });
                            }
                            else
                            {
                                llb2.Visible = true;
                            }
                        }
                        catch (Exception cx) { }
                        changesetting(idx + 1, "freeze_status", "1");
                    }
                }
                else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
                {
                    if (!isexit)
                    {
                        if (islog)
                        {
                            Thread t3 = new Thread(() => this.writelog("Freeze End"));
                            t3.Start();

                        }

                        try
                        {
                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke((MethodInvoker)delegate {
                                    llb2.Visible = false;
                                });
                            }
                            else
                            {
                                llb2.Visible = false;
                            }
                            changesetting(idx + 1, "freeze_status", "0");
                        }
                        catch (Exception cx) { }
                    }

                }
                if (e.Data.Contains("lavfi.black_start"))
                {
                    Thread t1 = new Thread(this.PlayBeep);
                    t1.Start();
                    if (islog)
                    {
                        Thread t3 = new Thread(() => this.writelog("Black Start"));
                        t3.Start();

                    }
                    
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke((MethodInvoker)delegate {
                                llb1.Visible = true;
                            });
                        }
                        else
                        {
                            llb1.Visible = true;
                        }
                        changesetting(idx + 1, "black_status", "1");
                    }
                    catch (Exception cx) { }
                }
                if (e.Data.Contains("lavfi.black_end"))
                {
                    
                    if (islog)
                    {
                        Thread t3 = new Thread(() => this.writelog("Black End"));
                        t3.Start();

                    }
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke((MethodInvoker)delegate {
                                llb1.Visible = false;
                            });
                        }
                        else
                        {
                            llb1.Visible = false;
                        }
                        changesetting(idx + 1, "black_status", "0");
                    }
                    catch (Exception cx) { }
                }

            }
            catch (Exception cx) { }
        }

        /// <summary>
        /// Kills the external process by its stored id; if it has already exited, the lookup throws
        /// and the error is ignored.
        /// </summary>
        private void killmvc()
        {
            try
            {
                Process myProcess = System.Diagnostics.Process.GetProcessById(procid);
                myProcess.Kill();
            }
            catch (Exception fgf) { }

        }

        /// <summary>
        /// Liveness check: GetProcessById throws when the id no longer names a running process, and
        /// that exception is what restarts the external program.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit && procid != 0)
                {
                    Process pr = System.Diagnostics.Process.GetProcessById(procid);
                    pr.Dispose();
                }
            }
            catch (Exception) { startalarm(udppath, prognumber + "", ifaceip, ""); }
        }
        /// <summary>
        /// Toggles alarm monitoring. Both directions reset the black and freeze timers and flags so
        /// the next detection starts fresh, and set the "message" property on the analyse element
        /// named "alarm". Disabling also hides both banners and clears the status fields. Silence
        /// and timeout state are left unchanged.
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
                    var analyse= this._pipeline.GetByName("alarm");
                    analyse["message"]= false;
                }
                else
                {
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    var analyse = this._pipeline.GetByName("alarm");
                    analyse["message"] = true;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Draws a fixed red string at (10,10) with the panel font; no control in this file
        /// subscribes it to Paint.
        /// </summary>
        private void vidpan_Paint(object sender, PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, "Garlara", this.Font, new Point(10, 10), Color.Red);
        }
        // changesetting, changestatus and writelog are called from several threads; one lock
        // keeps each read-modify-write of a status file, and each append to the log, whole.
        static readonly object statuslock = new object();
        /// <summary>
        /// Sets one status key in web\App_Data\&lt;id&gt;.json and rewrites the file indented.
        /// Panel index 0 writes 1.json; startview's default id of -1 writes 0.json. A missing file
        /// is left alone, and read, parse or write errors are swallowed.
        /// </summary>
        private void changesetting(int id, string type, string status)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                // The static lock is shared by every panel, since each is an instance of this
                // class, so writes to the same file from different alarm threads cannot
                // interleave.
                lock (statuslock)
                if (File.Exists(filePath))
                {

                    string json = File.ReadAllText(filePath);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj[type] = status;

                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(filePath, output);
                }
                else
                {

                }
            }catch(Exception xc) { }
        }
        /// <summary>
        /// Like changesetting, but writes one value into all four status keys at once; used on
        /// start, alarm toggle and dispose.
        /// </summary>
        private void changestatus(int id, string status)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                lock (statuslock)
                if (File.Exists(filePath))
                {

                    string json = File.ReadAllText(filePath);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;

                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(filePath, output);
                }
                else
                {

                }
            }catch(Exception cx) { }
        }
        /// <summary>
        /// Maps config words to textoverlay vertical alignment values: baseline 0, bottom 1, top 2,
        /// center 4. Any other word falls back to top.
        /// </summary>
        private int getvalign(string v)
        {
            int i = 2;
            switch(v)
            {
                case "top":
                    i = 2;
                    break;
                case "center":
                    i = 4;
                    break;
                case "bottom":
                    i = 1;
                    break;
                case "baseline":
                    i = 0;
                    break;
                default:
                    i = 2;
                      break;
            }
            return i;
        }
        /// <summary>
        /// Maps config words to textoverlay horizontal alignment values: left 0, center 1, right 2.
        /// Any other word falls back to left.
        /// </summary>
        private int gethalign(string v)
        {
            int i = 0;
            switch (v)
            {
                case "left":
                    i = 0;
                    break;
                case "center":
                    i = 1;
                    break;
                case "right":
                    i = 2;
                    break;
              
                default:
                    i = 0;
                    break;
            }
            return i;
        }
    }
}
