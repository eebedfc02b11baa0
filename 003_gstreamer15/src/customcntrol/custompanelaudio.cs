/*
 * A WinForms panel that shows one monitored stream tile. A GStreamer pipeline draws a labelled
 * test-pattern picture into an inner panel, while a UDP transport-stream branch decodes audio
 * through a level element. Bus messages from that pipeline drive a peak meter, a coloured border,
 * and the audio-loss and input-timeout alarms. Alarms fan out to background threads that beep,
 * append to a daily log and send throttled mail, and alarm and recovery states are written into a
 * per-tile JSON status file keyed by idx + 1. Settings must be loaded before the pipeline is
 * built, and startview fills in the element properties before playback. A helper process started
 * by startalarm reports black frames on stderr, which toggles the same warning label.
 */
using Ernzo.WinForms.Controls;
using gstreamer15;
using Gst;
using Gst.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace customcntrol
{
    /// <summary>
    /// Each instance is one tile hosted by a parent form, cast to Form19 in the click and reload
    /// handlers. The fields below hold three things: the settings read by loadsetting, the stream
    /// parameters that startview saves for reloading, and the alarm state shared between the UI
    /// thread, the GLib main-loop thread and short-lived helper threads.
    /// </summary>
    class custompanelaudio:Panel
    {
        private System.ComponentModel.IContainer components = null;
        private string path;
        private Panel videoPanel;
        public PeakMeterCtrl audiometer;
        private customlbl lbl1;
        private customlbl lbl2;
        private PictureBox pic;
        private bool enable_mail = false;
        private string mail_from = "";
        private string mail_password = "";
        private string smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "";
        private string cc_to = "";
        private int repeat_mail = 30;
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        /// <summary>
        /// Border colour drawn by OnPaint. Alarms set it to Red and audio recovery sets it back to
        /// Green. The timeout branch and the level branch also read it as the "alarm is showing"
        /// flag.
        /// </summary>
        private Color cl = Color.Green;
        private int audiocnt = 0;
        /// <summary>
        /// Counts udpsrc timeout messages since the last timeout alarm. Starting above the limit of
        /// 60 means the first timeout raises an alarm even if the border is already red.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
        /// <summary>
        /// height, width, x and y hold the tile's normal size and position, which are restored when
        /// leaving fullscreen. ledcount holds the meter LED count to restore.
        /// </summary>
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        private int ledcount = 0;
        private bool isaudio = false;
        private bool isvideo = false;
        /// <summary>
        /// Set at the start of Dispose. Bus, pad and stderr handlers check it so they stop raising
        /// alarms or writing status while the tile is being torn down.
        /// </summary>
        private bool isexit = false;
        private bool istranscode = false;
        private string trans = "";
        private bool isblack = false;
        private int blackcnt = 0;
        private int procid = 0;
        public bool isalarm = false;
        private string sndfile = "";
        private ulong oldblacktime = 0;
        /// <summary>
        /// Level timestamp, in nanoseconds, of the first silent message in the current run. A value
        /// of 0 means no silent run is being timed, which is why recovery resets it to 0.
        /// </summary>
        private ulong oldaudiotime = 0;
        private decimal lumaold = 0;
        private ulong oldlumatime = 0;
        /// <summary>
        /// blacktime, freezetime and audiotime are limits in whole seconds; audiotime is the one
        /// compared with the silence length in the level branch.
        /// </summary>
        private ulong blacktime = 5;
        private ulong freezetime = 5;
        private ulong audiotime = 5;
        private string fontsize = "20";
        private int mviewbgalpha = 5;
        private bool ismviewbg = false;
        private bool ismviewoutline = false;
        private string valign = "top";
        private string halign = "left";
        private bool isdeinterlace = false;
        private bool islog = false;
        private bool isaudioloss = false;
        private bool isfreeze = false;
        private string deinter = "";
        private string ifaceip = "";
        private string ifacename = "";
        private string pattern = "";
        /// <summary>
        /// True while fullscreen code changes Size itself, so that Pan_Resize does not overwrite
        /// the saved normal size with the fullscreen size.
        /// </summary>
        private bool isfull = false;
        private string mviewfontfamily;
        private string mviewfontcolor;
        private string mviewoutlinecolor;
        private Label llb1;

        #region internal members
        /// <summary>
        /// Built once in the constructor and reused for every start. startview sets it Playing;
        /// reloadpanel and Dispose take it back down to Null.
        /// </summary>
        private Pipeline _pipeline;
        /// <summary>
        /// Window handle of videoPanel, read on the UI thread in the constructor. This way the sync
        /// bus handler, which runs on a GStreamer streaming thread, never has to touch the control
        /// itself.
        /// </summary>
        private IntPtr _videoPanelHandle;
        private Thread _mainGlibThread;
        private GLib.MainLoop _mainLoop;
        #endregion

        /// <summary>
        /// mailsendvid, lastcallvid, mailsendaud and lastcallaud are the mail throttle timestamps.
        /// They start at DateTime.MinValue, so the first alarm of each kind always passes the
        /// repeat check and sends.
        /// </summary>
        DateTime mailsendvid;
        DateTime lastcallvid;
        DateTime mailsendaud;
        DateTime lastcallaud;
        /// <summary>
        /// Zero-based tile index. Status files and log lines use idx + 1, so the default of -1 maps
        /// to the file 0.json.
        /// </summary>
        int idx;
        public custompanelaudio()
        {
            path = AppDomain.CurrentDomain.BaseDirectory + "config";

            // The order matters. InitializeComponent creates audiometer and videoPanel, which the
            // next lines use. loadsetting must run before InitGStreamerPipeline because
            // CreatePipeline reads isalarm, ismviewbg and isdeinterlace, and startview later reads
            // the font and colour settings.
            InitializeComponent();
            audiometer.Start(83);
            loadsetting();
            // Gst.Application.Init must precede any element creation. ObjectManager.Initialize
            // lets the bindings map GStreamer types to their managed wrappers, which the later
            // GetByInterface and cast to Pipeline depend on.
            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();

            // Reading Handle forces the inner panel's native window to be created now, on the UI
            // thread, so the value is ready before any sink asks for it.
            _videoPanelHandle = videoPanel.Handle;
            InitGStreamerPipeline();
            this.DoubleBuffered = true;
        }
        private void InitGStreamerPipeline()
        {
            // The GLib main loop runs on its own thread. AddWatch attaches OnBusMessage to the
            // default main context, which this loop iterates, so bus callbacks arrive on that
            // thread rather than the UI thread. For that reason the warning label is changed
            // through Invoke.
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();
            _pipeline = CreatePipeline("camera-pipeline");
            if (_pipeline is null)
                Console.WriteLine("Pipeline could not be created");
             // Sync emission makes OnBusSyncMessage run on the thread that posts the message. This
             // is needed so the sink's prepare-window-handle request is answered before the sink
             // continues.
             _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddWatch(OnBusMessage);
        }
        /// <summary>
        /// Maps asynchronous bus messages to status-file fields. Eos and Error set io_status to "1"
        /// unless the tile is exiting, and StreamStart sets it back to "0". Level messages feed the
        /// meter and the silence alarm, and udpsrc timeout messages raise the input alarm. It
        /// always returns true, which keeps the bus watch installed.
        /// </summary>
        private bool OnBusMessage(object o, Gst.Message message)
        {
            switch (message.Type)
            {
                case MessageType.Eos:
                    Console.WriteLine("EOS");
                    // After EOS no more data flows, so the pipeline is dropped to Null. Playing
                    // again needs startview or a reload through the parent.
                    _pipeline.SetState(Gst.State.Null);
                    if (!isexit)
                    {
                        changesetting(idx + 1, "io_status", "1");
                    }
                    break;
                case MessageType.StreamStart:
                    changesetting(idx + 1, "io_status", "0");
                    break;
                case MessageType.Error:
                    // ParseError returns the GError and an optional debug string. The debug string
                    // may be null, hence the "(none)" fallback.
                    message.ParseError(out GLib.GException err, out var debug);
                    Utils.PrintErr($"Error received from element {message.Src.Name}: {err.Message}");
                    Utils.PrintErr($"Debugging information {debug ?? "(none)"}");
                    try
                    {
                        if (!isexit)
                        {
                            changesetting(idx + 1, "io_status", "1");
                        }
                    }
                    catch (Exception)
                    {
                    }

                    break;
                case MessageType.Element:
                    // "level" messages come from the level element, which posts them because
                    // message=true is set in the launch string. Each one carries per-channel
                    // "peak" values in dB and a "timestamp" in nanoseconds.
                    if (message.Structure.Name == "level" && !isexit)
                    {
                        try
                        {
                            var structure = message.Structure;
                            var peaks = structure.GetValue("peak");
                            // A ValueArray of two or more peaks means multichannel audio; only
                            // channels 0 and 1 are read, for the two meter bands. The other branch
                            // handles a one-entry array as mono.
                            if (peaks.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peaks.Val).Count > 1)
                            {

                                var list = (GLib.ValueArray)peaks.Val;

                                // The raw dB peak values of the first two channels go as text to
                                // the two rotated labels beside the meter.
                                lbl1.NewText = ((GLib.Value)list[0]).Val.ToString();
                                lbl2.NewText = ((GLib.Value)list[1]).Val.ToString();
                                // Converts dB to percent of full scale with 10^(dB/20) × 100.
                                // Worked values: 0 dB gives 100, -6 dB gives about 50.1, which the
                                // int cast truncates to 50, -20 dB gives 10, and -40 dB gives 1.
                                double peakL = Math.Pow(10, (Double)((GLib.Value)list[0]).Val / 20) * 100;
                                double peakR = Math.Pow(10, (Double)((GLib.Value)list[1]).Val / 20) * 100;
                                int[] channels = new int[2];
                                channels[0] = (int)peakL;
                                channels[1] = (int)peakR;
                                try
                                {
                                    
                                        audiometer.SetData(channels, 0, channels.Length);
                                    
                                    // Only the left channel decides silence. peakL below 1 means a
                                    // peak below -40 dB, whatever the right channel carries.
                                    if (peakL < 1)
                                    {
                                        // The timestamp is read through its string form into a
                                        // ulong. The first silent message of a run becomes the
                                        // reference point.
                                        var time = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = time;

                                        }
                                        // The level timestamp is in nanoseconds. Integer division
                                        // by 10^9 gives whole seconds, so with audiotime = 5 the
                                        // alarm fires only once 6 full seconds of silence have
                                        // passed. isaudioloss keeps it to one alarm per silent
                                        // run.
                                        if ((time - oldaudiotime) / 1000000000 > audiotime && isaudioloss == false)
                                        {
                                            // Raises one alarm: red border and a beep. A log line
                                            // and a mail are added when enabled. Each runs on its
                                            // own thread, so a long beep or a slow SMTP send does
                                            // not stall the bus thread. The label change goes
                                            // through Invoke because this code runs on the GLib
                                            // thread.
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            Invalidate();
                                            Thread th = new Thread(PlayBeep);
                                            th.Start();
                                            if (islog == true)
                                            {
                                                Thread thlog = new Thread(() => writelog("Audio Loss"));
                                                thlog.Start();
                                            }
                                            if (enable_mail == true)
                                            {
                                                Thread th1 = new Thread(() => audioinputerror());
                                                th1.Start();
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
                                               changesetting(idx + 1, "audio_status", "1");
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The border returns to green only when the truncated left
                                        // percentage is above 1, that is a peak of at least 2 %
                                        // (about -34 dB). For example, peakL 1.5 ends the silent
                                        // run, because oldaudiotime is reset below, but
                                        // channels[0] is 1, so the border stays red.
                                        if (cl == Color.Red && channels[0] > 1)
                                        {
                                            cl = Color.Green;
                                            Invalidate();
                                        }
                                        // This reset happens once per silent run, so the label and
                                        // the status file are updated once at recovery rather than
                                        // on every level message.
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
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
                                                changesetting(idx + 1, "audio_status", "0");
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                // Reached for a one-entry peak array. If peak is not a ValueArray
                                // at all, this cast throws and the outer catch drops the message.
                                var list = (GLib.ValueArray)peaks.Val;

                                lbl1.NewText = ((GLib.Value)list[0]).Val.ToString();
                                // With only one channel, lbl2 shows "No Audio" and the meter
                                // receives a one-element array.
                                lbl2.NewText = "No Audio";
                                double peakL = Math.Pow(10, (Double)((GLib.Value)list[0]).Val / 20) * 100;

                                int[] channels = new int[1];
                                channels[0] = (int)peakL;
                                try
                                {
                                    
                                        audiometer.SetData(channels, 0, channels.Length);
                                    
                                    
                                    if (peakL < 1)
                                    {
                                        var time = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = time;


                                        }
                                        // This is the same silence rule as the stereo branch: more
                                        // than audiotime whole seconds below -40 dBFS raises one
                                        // alarm per run.
                                        if ((time - oldaudiotime) / 1000000000 > audiotime && isaudioloss == false)
                                        {
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            Invalidate();
                                            Thread th = new Thread(PlayBeep);
                                            th.Start();
                                            if (islog == true)
                                            {
                                                Thread thlog = new Thread(() => writelog("Audio Loss"));
                                                thlog.Start();
                                            }
                                            if (enable_mail == true)
                                            {
                                                Thread th1 = new Thread(() => audioinputerror());
                                                th1.Start();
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
                                               changesetting(idx + 1, "audio_status", "1");
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same recovery rule as the stereo branch: green again
                                        // only when the truncated percentage exceeds 1.
                                        if (cl == Color.Red && channels[0] > 1)
                                        {
                                            cl = Color.Green;
                                            Invalidate();
                                        }
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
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
                                                changesetting(idx + 1, "audio_status", "0");
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (message.Structure.Name == "GstUDPSrcTimeout")
                    {
                        // udpsrc posts GstUDPSrcTimeout when no packet arrives within its timeout
                        // property, which the launch string sets to 100000000 ns (0.1 s). During
                        // an outage these messages keep repeating.
                        if (!isexit)
                        {
                            try
                            {
                                videocnt++;
                                // An alarm fires when the border is green (the first timeout) or
                                // once videocnt exceeds 60 after the last alarm. While the border
                                // is red, the 61st timeout after a reset fires again; at one
                                // timeout per 0.1 s that is about every 6 seconds. io_status is
                                // written on every timeout either way.
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;
                                    cl = Color.Red;
                                    Invalidate();
                                    Thread th = new Thread(PlayBeep);
                                    th.Start();
                                    if (islog == true)
                                    {
                                        Thread thlog = new Thread(() => writelog("IO Error"));
                                        thlog.Start();
                                    }
                                    if (enable_mail == true)
                                    {
                                        Thread th1 = new Thread(() => videoinputerror());
                                        th1.Start();
                                    }
                                }
                                changesetting(idx + 1, "io_status", "1");
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    break;
                case MessageType.StateChanged:
                    break;
            }
            return true;
        }
       
        /// <summary>
        /// Handles synchronous bus messages on the streaming thread. Only the video overlay's
        /// prepare-window-handle request is acted on; every other message returns at once.
        /// </summary>
        void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Gst.Message message = args.Message;
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message))
                return;
            var msgsrc = message.Src as Element;
            if (msgsrc is null)
                return;
            // Finds the element that implements VideoOverlay, which is the d3dvideosink in the
            // launch string, and points it at the captured panel handle so video renders inside
            // the tile. HandleEvents(true) lets the sink process that window's events.
            Element overlay = _pipeline?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            if (overlay is null)
                Console.WriteLine("Overlay is null");

            var overlay_adapter = new VideoOverlayAdapter(overlay.Handle);
            overlay_adapter.WindowHandle = _videoPanelHandle;
            overlay_adapter.HandleEvents(true);

        }
        /// <summary>
        /// Builds the child controls by hand. videoPanel fills most of the tile and carries the
        /// click, double-click, right-click and Escape handlers. lbl1 and lbl2 are rotated -90
        /// degrees and show the peak dB text. audiometer is a two-band LED meter at the right edge.
        /// pic is an audio icon shown while unmuted. llb1 is the hidden "AUDIO LOSS" label;
        /// startview centres it. llb1 and pic are brought to the front so they draw above the video
        /// panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.audiometer = new PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.lbl1 = new customlbl();
            this.lbl2 = new customlbl();
            this.pic = new System.Windows.Forms.PictureBox();
            this.llb1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // videoPanel
            //
            this.videoPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right));
            this.videoPanel.BorderStyle = BorderStyle.None;
            this.videoPanel.Location = new System.Drawing.Point(10, 10);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(492, 334);
            this.videoPanel.TabIndex = 6;
            this.videoPanel.Click += new System.EventHandler(this.videoPanel_Click);
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            this.videoPanel.MouseUp += new MouseEventHandler(videoPanel_CellMouseUp);
            // 
            // pic1
            // 
            this.pic.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.pic.BackgroundImage = global::gstreamer15.Properties.Resources.audio;
            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);
            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);
            // 
            // lbl1
            // 
            this.lbl1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor = Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new System.Drawing.Size(25, 80);
            this.lbl1.Location = new System.Drawing.Point(490, 12);
            // 
            // customlbl2
            // 
            this.lbl2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new System.Drawing.Size(25, 80);
            this.lbl2.Location = new System.Drawing.Point(503, 12);
            // 
            // audiometer 
            //
            this.audiometer.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right)));
            this.audiometer.BandsCount = 2;
            this.audiometer.ColoredGrid = true;
            this.audiometer.ColorHigh = Color.Red;
            this.audiometer.ColorHighBack = Color.FromArgb(255, 150, 150);
            this.audiometer.ColorMedium = Color.Yellow;
            this.audiometer.ColorMediumBack = Color.FromArgb(255, 255, 150);
            this.audiometer.ColorNormal = Color.Green;
            this.audiometer.ColorNormalBack = Color.FromArgb(150, 255, 150);
            this.audiometer.FalloffColor = Color.Red;
            this.audiometer.FalloffSpeed = 15;
            this.audiometer.GridColor = Color.Gainsboro;
            this.audiometer.LEDCount = 35;
            this.audiometer.Location = new Point(503, 53);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = RightToLeft.No;
          
            this.audiometer.Size = new Size(25, 290);
            this.audiometer.TabIndex = 49;
            // 
            // ilb1
            // 
            this.llb1 = new System.Windows.Forms.Label();
            this.llb1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb1.ForeColor = Color.Red;
            this.llb1.BackColor = Color.Blue;
            this.llb1.AutoSize = true;
            this.llb1.Padding = new System.Windows.Forms.Padding(6);
            this.llb1.Width = this.Width;
            this.llb1.Height = 50;
            this.llb1.Location = new System.Drawing.Point(this.Width/2, this.Height/2);
            this.llb1.TextAlign = ContentAlignment.MiddleCenter;
            this.llb1.Text = "AUDIO LOSS";
            this.llb1.Visible = false;
            //
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.lbl2);
            this.Controls.Add(this.llb1);
          
            this.BackColor = SystemColors.Control;
           // color of border and style back color
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.pic);
            this.llb1.BringToFront();
            this.pic.BringToFront();
           
            this.Resize+=new System.EventHandler(this.Pan_Resize);
            this.MinimumSize = new Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            this.videoPanel.KeyDown += new KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Records the tile's size as its normal size on every resize made from outside. Fullscreen
        /// code sets isfull while it resizes, so a parent-sized fullscreen size never replaces the
        /// saved normal size used for restore.
        /// </summary>
        private void Pan_Resize(object sender, EventArgs e)
        {
            if (!isfull)
            {
                height = this.Height;
                width = this.Width;
            }
           
        }

        /// <summary>
        /// Parses a fixed launch description with two unlinked chains. videotestsrc → textoverlay →
        /// d3dvideosink draws the visible tile, and udpsrc → tsdemux → decodebin → audioconvert →
        /// level → volume → autoaudiosink monitors the audio. The elements named vsrc, txt, udp,
        /// demux and vol are looked up by name later, so renaming them in the string breaks
        /// startview and the mute handlers. The volume starts muted, so tiles stay silent until
        /// clicked.
        /// </summary>
        public Pipeline CreatePipeline(string name)
        {
            // ismute and deinter are computed here, but the launch string below is fixed text.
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
                deinter = "! videoconvert ";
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
            // The cast relies on Parse.Launch returning a Pipeline for a description with several
            // elements. sync=false on both sinks renders buffers as they arrive instead of waiting
            // on the pipeline clock.
            var pipeline = (Pipeline)Gst.Parse.Launch("videotestsrc name=vsrc  ! video/x-raw,width=640,height=480,framerate=10/1  ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 20\"  draw-outline=true ! videoconvert ! video/x-raw,format=BGRA ! d3dvideosink sync=false udpsrc name=udp timeout=100000000 buffer-size =20000000 ! tsdemux   name=demux  ! queue ! decodebin ! queue !  audioconvert ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink sync=false ");
            return pipeline;
        }
        /// <summary>
        /// Configures the element properties for one stream and starts playback. The parameters are
        /// kept in fields so reloadpanel can hand them back to the parent form unchanged. When
        /// omitted, id defaults to -1 and pattern to "black".
        /// </summary>
        public void startview(string address,string chname,int prog,string networkip,string networkname,int id=-1,string patt= "black")
        {
            idx = id;
            // Centres the warning label using the current sizes. For example, a 541-pixel-wide
            // tile with a 200-pixel-wide label puts the label at x = 170.
            llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height)/2);

            udppath = address;
            channelname = chname;
            ifaceip = networkip;
            ifacename = networkname;
            pattern = patt;
            prognumber = prog;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            Element src = _pipeline.GetByName("udp");
            Element text = _pipeline.GetByName("txt");
            Element demux = _pipeline.GetByName("demux");
            Element vsrc = _pipeline.GetByName("vsrc");
            // Selects which program of the transport-stream multiplex tsdemux outputs; the udpsrc
            // element then gets the stream address as its uri.
            demux["program-number"] = prog;
            src["uri"] = address;
            // An empty pattern leaves videotestsrc at its default. Any other name goes through
            // getpatternid, and unknown names come back as 13.
            if (pattern != "")
            {
                vsrc["pattern"] = getpatternid(pattern);
            }
            if (networkname != "")
            {
                // multicast-iface is set only when an interface name is given; otherwise udpsrc
                // keeps its own default.
                src["multicast-iface"] = networkname;
            }
            // textoverlay treats its text as Pango markup, so reserved characters are escaped. &
            // is replaced first so that the & in the later entities is not escaped again. For
            // example, "R&B <HD>" becomes "R&amp;B &lt;HD&gt;".
            text["text"] = chname.Replace("&", "&amp;") .Replace("'", "&apos;").Replace("\"", "&quot;") .Replace(">", "&gt;").Replace("<", "&lt;");
            // font-desc takes the form "family, size", for example "Sans, 20" built from the
            // configured family and fontsize.
            text["font-desc"] = mviewfontfamily+", "+fontsize;
            // HTML colour strings from the config are converted to packed ARGB integers. There is
            // no catch in this method, so an unparsable colour string throws out of startview to
            // its caller.
            text["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            text["draw-outline"] = ismviewoutline;
            text["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            text["shaded-background"] = ismviewbg;
            // Scales the 0–10 background setting to 0–255: 10 gives 255, and 5 gives 127.5,
            // truncated to 127.
            text["shading-value"] = (int)(mviewbgalpha * 25.5);
            text["valignment"] = getvalign(valign);
            text["halignment"] = gethalign(halign);
            // After a successful change to Playing, all four status fields are set to "0" when
            // alarms are enabled, or to "" otherwise.
            var ret = _pipeline.SetState(Gst.State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
            else if (isalarm)
            {
                changestatus(idx + 1, "0");
            }
            else
            {
                changestatus(idx + 1, "");
            }
        }
        /// <summary>
        /// A variant of startview that sets the udpsrc "location" property and attaches pad
        /// handlers to the element named "decoder". The handlers track which stream types appear
        /// and raise long-beep alarms when audio or video is missing or lost.
        /// </summary>
        public void startviewinit(string address, string chname, int id = -1)
        {
            idx = id;
            llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
            udppath = address;
            channelname = chname;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            Element src = _pipeline.GetByName("udp");
            Element text = _pipeline.GetByName("txt");
            Element demux = _pipeline.GetByName("demux");
            Element decoder = _pipeline.GetByName("decoder");
            src["location"] = address;
            text["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
            text["font-desc"] = mviewfontfamily + ", " + fontsize;
            text["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            text["draw-outline"] = ismviewoutline;
            text["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            text["shaded-background"] = ismviewbg;
            text["shading-value"] = (int)(mviewbgalpha * 25.5);
            text["valignment"] = getvalign(valign);
            text["halignment"] = gethalign(halign);
            // On each new pad, the name of its first caps structure, such as "audio/x-raw" or
            // "video/x-raw", marks that stream type as present.
            decoder.PadAdded += (o, args) =>
            {
                var newPadCaps = args.NewPad.QueryCaps();
                if (newPadCaps == null)
                    return;

                var newPadStruct = newPadCaps[0];
                if (newPadStruct.Name.Contains("video") == true)
                {
                    isvideo = true;
                }
                if (newPadStruct.Name.Contains("audio") == true)
                {
                    isaudio = true;
                }
            };
            // Once no more pads will come, a missing type gives a red border and a long beep. When
            // mail is on, one mail is sent, and missing audio takes precedence in the mail text.
            decoder.NoMorePadsEvent += (o, args) =>
            {
                if (isaudio == false || isvideo == false)
                {
                    cl = Color.Red;
                    Invalidate();
                    Thread th = new Thread(PlayBeeplong);
                    th.Start();

                    if (enable_mail == true)
                    {
                        if (isaudio == false)
                        {
                            Thread th1 = new Thread(() => sendmail("Input has no audio signal "));
                            th1.Start();
                        }
                        else
                        {
                            if (isvideo == false)
                            {
                                Thread th1 = new Thread(() => sendmail("Input has no Vidio signal"));
                                th1.Start();
                            }
                        }
                    }
                }
            };
            // When a pad goes away, the matching flag is cleared and the same long-beep alarm is
            // raised. Nothing happens while the tile is exiting.
            decoder.PadRemoved += (o, args) =>
            {
                try
                {
                    if (!isexit)
                    {

                        var newPadCaps = args.OldPad.QueryCaps();
                        if (newPadCaps == null)
                            return;

                        var newPadStruct = newPadCaps[0];
                        if (newPadStruct.Name.Contains("video") == true)
                        {
                            isvideo = false;
                            cl = Color.Red;
                            Invalidate();
                            Thread th = new Thread(PlayBeeplong);
                            th.Start();
                            if (enable_mail == true)
                            {
                                Thread th1 = new Thread(() => sendmail("Input lost Vidio signal"));
                                th1.Start();
                            }
                        }
                        else if (newPadStruct.Name.Contains("audio") == true)
                        {
                            isaudio = false;
                            cl = Color.Red;
                            Invalidate();
                            Thread th = new Thread(PlayBeeplong);
                            th.Start();
                            if (enable_mail == true)
                            {
                                Thread th1 = new Thread(() => sendmail("Input lost audio signal "));
                                th1.Start();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
             
            };
            var ret = _pipeline.SetState(Gst.State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
        }
        /// <summary>
        /// Public so the parent can mute this tile. It sets the volume element's mute and hides the
        /// audio icon. Exceptions are swallowed, for example after the controls were cleared in
        /// Dispose.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                Element vol = this._pipeline.GetByName("vol");

                vol["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A pad probe callback that prints a marker and returns Ok, which leaves the probe
        /// installed and lets the data pass.
        /// </summary>
        private PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        /// <summary>
        /// Teardown runs in this order: isexit first, so late bus, pad and stderr callbacks stop
        /// writing status; then the status fields are cleared; then the helper process is killed.
        /// The pipeline goes Ready then Null, and Quit ends the main loop's Run on the GLib thread.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                isexit = true;
                changestatus(idx + 1, "");
                
                        if (disposing )
                        {
                            if( components != null)
                            components.Dispose();
                        }
                        killmvc();
                        videoPanel = null;
                        audiometer = null;
                        lbl1 = null;
                        lbl2 = null;
                        pic = null;
                        _pipeline.SetState(Gst.State.Ready);
                        _pipeline.SetState(Gst.State.Null);
                        _mainLoop.Quit();
                        base.Dispose(disposing);
                    
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls the parent's stopaudio before unmuting this tile's volume element, so whatever the
        /// parent mutes there happens first and this tile ends up audible. If the parent is not a
        /// Form19, fr is null, the call throws, and the tile stays muted.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {

            try
            {
                gstreamer15.Form19 fr = this.Parent as gstreamer15.Form19;
                fr.stopaudio();
                Element vol = this._pipeline.GetByName("vol");
                vol["mute"] = false;
               
                pic.Visible = true;
            }
            catch (Exception)
            {
            }
           
        }

        /// <summary>
        /// Mutes this tile and hides the icon. The context menu's Mute item uses the same handler.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                Element vol = this._pipeline.GetByName("vol");
                vol["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Toggles fullscreen. isfull is held true around the resize so Pan_Resize keeps the saved
        /// normal size. Entering fullscreen fills the parent's size at (0,0) with 100 meter LEDs.
        /// Leaving restores the width, height, x, y and ledcount last saved by startview or by an
        /// outside resize.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try
            {
                
                isfull = true;
                if (!isfullscreen)
                {
                    isfullscreen = true;
                   this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new System.Drawing.Point(0, 0);
                    audiometer.LEDCount = 100;
                    videoPanel.Focus();
                    this.BringToFront();
                }
                else
                {
                    isfullscreen = false;
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                }
                isfull = false;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets a form's bounds to cover the given screen. Manual start position keeps Windows from
        /// choosing another place when the form is shown.
        /// </summary>
        private void setFormLocation(System.Windows.Forms.Form form, Screen screen)
        {

            System.Drawing.Rectangle screenBounds = screen.Bounds;

            form.SetBounds(screenBounds.X, screenBounds.Y, screenBounds.Width, screenBounds.Height);

            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

        }

        /// <summary>
        /// Escape only restores the normal size. isfull is not set here, so Pan_Resize records the
        /// restored size, which equals the saved one.
        /// </summary>
        private void videoPanel_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen == true)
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
        /// Public alarm for a stream or network error: red border, a medium beep, and a mail when
        /// mail is enabled.
        /// </summary>
        public void playerror()
        {

            cl = Color.Red;
            Invalidate();
            Thread th = new Thread(PlayBeepmedium);
            th.Start();
            if (enable_mail == true)
            {
                Thread th1 = new Thread(() => sendmail("No Stream  or network error"));
                th1.Start();
            }
        }
        /// <summary>
        /// Plays the configured sound file with SoundPlayer.Play, which returns at once and plays
        /// in the background. Without a file it falls back to Console.Beep at 7000 Hz for 2500 ms,
        /// which blocks its thread; that is why callers start it on its own thread.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && File.Exists(sndfile) == true)
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);
                    player.Play();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Console.Beep(7000, 2500);
            }
        }
        /// <summary>
        /// Same as PlayBeep, except the fallback beep lasts 4000 ms.
        /// </summary>
        private void PlayBeepmedium()
        {
            if (sndfile != "" && File.Exists(sndfile) == true)
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);
                    player.Play();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Console.Beep(7000, 4000);
            }
        }
        /// <summary>
        /// Same as PlayBeep, except the fallback beep lasts 10000 ms; it is used for missing or
        /// lost stream types.
        /// </summary>
        private void PlayBeeplong()
        {
            if (sndfile != "" && File.Exists(sndfile) == true)
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(sndfile);
                    player.Play();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Console.Beep(7000, 10000);
            }
        }
        /// <summary>
        /// A pen is centred on the rectangle's edge, so insetting by half the width keeps the whole
        /// 10-pixel stroke inside the client area. For a 500×300 client, the rectangle is at (5,5)
        /// with size 490×290, and the stroke covers 0 to 10 pixels from each edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (BorderStyle == BorderStyle.FixedSingle)
            {
                int borderWidth = 10; // 10 pixels wide
                int halfWidth = borderWidth / 2;
                using (Pen p = new Pen(cl, borderWidth))
                {
                    e.Graphics.DrawRectangle(p, new Rectangle(halfWidth, halfWidth,
                        ClientSize.Width - borderWidth,
                        ClientSize.Height - borderWidth));
                }
            }
        }
        /// <summary>
        /// Reads the first row of the first table in config\config.xml, by fixed column index. Any
        /// failure stops at that point: fields assigned earlier keep their loaded values and later
        /// ones keep their defaults. For example, a bad value in column 18 leaves islog, isalarm
        /// and the font settings at their defaults. A missing file keeps every default.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml"))
                {
                    var ds = new DataSet();
                    ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml");
                    enable_mail = Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString());
                    mail_from = ds.Tables[0].Rows[0][4].ToString();
                    mail_password = encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
                    smtp_host = ds.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32(ds.Tables[0].Rows[0][7].ToString());
                    mail_to = ds.Tables[0].Rows[0][8].ToString(); ;
                    cc_to = ds.Tables[0].Rows[0][9].ToString(); ;
                    istranscode = Convert.ToBoolean(ds.Tables[0].Rows[0][13].ToString());
                    sndfile = ds.Tables[0].Rows[0][16].ToString();
                    repeat_mail = Convert.ToInt32(ds.Tables[0].Rows[0][18].ToString());
                    islog = Convert.ToBoolean(ds.Tables[0].Rows[0][31].ToString());
                    isalarm =Convert.ToBoolean(ds.Tables[0].Rows[0][15].ToString());
                    fontsize = ds.Tables[0].Rows[0][32].ToString();
                    mviewfontfamily = ds.Tables[0].Rows[0][33].ToString();
                    mviewfontcolor = ds.Tables[0].Rows[0][34].ToString();
                    mviewoutlinecolor = ds.Tables[0].Rows[0][35].ToString();
                    ismviewoutline = Convert.ToBoolean(ds.Tables[0].Rows[0][36].ToString());
                    ismviewbg = Convert.ToBoolean(ds.Tables[0].Rows[0][37].ToString());
                    mviewbgalpha = Convert.ToInt32(ds.Tables[0].Rows[0][38].ToString());
                    halign = ds.Tables[0].Rows[0][39].ToString();
                    valign = ds.Tables[0].Rows[0][40].ToString();
                    // The values are read as UInt32 and widened to ulong. They count whole
                    // seconds, matching the integer-second comparison in the level branch.
                    blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][41].ToString());
                    freezetime = Convert.ToUInt32(ds.Tables[0].Rows[0][42].ToString());
                    audiotime = Convert.ToUInt32(ds.Tables[0].Rows[0][43].ToString());
                    isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
                    
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Throttles timeout mails. If more than repeat_mail seconds have passed since the previous
        /// call, it sends and resets both stamps. Otherwise it records the call and resends only
        /// when more than 900 s have passed since the last mail. With repeat_mail 30 and alarms
        /// every 6 s, the first alarm mails, and then one mail goes out about every 15 minutes.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallvid).TotalSeconds > repeat_mail)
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
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same throttling rule as videoinputerror, with separate timestamps, so audio mails and
        /// video mails do not hold each other back.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallaud).TotalSeconds > repeat_mail)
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
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds and sends one alert mail. The error text appears only in the subject, after the
        /// channel name and stream address; the body is a fixed greeting. Send blocks, which is why
        /// every caller runs this on its own thread. Any failure, such as a bad sender address or a
        /// refused SMTP login, is swallowed with no retry.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {
                using MailMessage msgmail = new System.Net.Mail.MailMessage();

                msgmail.From = new MailAddress(mail_from, "MV Multiview");

                // Each comma-separated entry becomes one recipient. An invalid entry throws inside
                // its own try and is skipped alone. An empty mail_to splits into one empty entry,
                // which is skipped the same way.
                string[] toarr = mail_to.Split(',');
                foreach (string t in toarr)
                {
                    try
                    {
                        msgmail.To.Add(new MailAddress(t));
                    }
                    catch (Exception)
                    {
                    }
                }
                string[] ccarr = cc_to.Split(',');
                foreach (string c in ccarr)
                {
                    try
                    {
                        msgmail.CC.Add(new MailAddress(c));
                    }
                    catch (Exception)
                    {
                    }
                }

                // The sender is also added to the To list, so the sender's own address gets a copy
                // of every alert.
                msgmail.To.Add(new MailAddress(mail_from));
                msgmail.Subject = channelname + " of " + udppath + " " + error;
                var msg = "<html>" +
                    "<Head></Head><body style='width:100%;max-width:700px;margin:auto;'>"
                + "Dear Sir,<br/>"
                + "</body>" +
                "</html>";
                msgmail.BodyEncoding = Encoding.GetEncoding("utf-8");
                // The plain-text alternative is the HTML with every tag removed by the regex,
                // leaving "Dear Sir,". Both views use quoted-printable transfer encoding.
                AlternateView textView = AlternateView.CreateAlternateViewFromString(Regex.Replace(msg, @"<(.|\n)*?>", string.Empty), null, System.Net.Mime.MediaTypeNames.Text.Plain);
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(msg, null, System.Net.Mime.MediaTypeNames.Text.Html);
                textView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                msgmail.AlternateViews.Add(textView);
                msgmail.AlternateViews.Add(htmlView);

                msgmail.IsBodyHtml = true;
                using SmtpClient client = new SmtpClient();
                client.Host = smtp_host;
                client.Port = smtp_port;
                client.Credentials = new NetworkCredential(mail_from, mail_password);
                client.EnableSsl = true;
                client.Send(msgmail);
            }
            catch (Exception)
            {
            }
        }
        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// On right-click, builds a fresh context menu. Its items toggle fullscreen, reload the
        /// stream, mute, and switch the alarm on or off. The item texts and images follow the
        /// current isfullscreen and isalarm state.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {


                // The previous menu is disposed before the new one is built, so repeated
                // right-clicks do not pile up menus.
                lastmenu?.Dispose();
                ContextMenuStrip m = lastmenu = new ContextMenuStrip();
                ToolStripMenuItem fullscreenItem = new ToolStripMenuItem();
                fullscreenItem.Name = "addToolStripMenuItem1";
                fullscreenItem.Size = new System.Drawing.Size(175, 24);
                if (isfullscreen == true)
                {
                    fullscreenItem.Text = "Exit FullScreen";
                    fullscreenItem.Image = global::gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    fullscreenItem.Text = "FullScreen";
                    fullscreenItem.Image = global::gstreamer15.Properties.Resources.fullscreen;
                }
                // The fullscreen item reuses the double-click handler, so both paths toggle the
                // same isfullscreen state.
                fullscreenItem.Click += (s, ev) => videoPanel_doubleClick(videoPanel, EventArgs.Empty);


                ToolStripMenuItem reloadItem = new ToolStripMenuItem();
                reloadItem.Name = "removeToolStripMenuItem1";
                reloadItem.Size = new System.Drawing.Size(175, 24);
                reloadItem.Text = "Reload";
                reloadItem.Image = global::gstreamer15.Properties.Resources.reload;
                reloadItem.Click += new System.EventHandler(this.reloadpanel);

                ToolStripMenuItem muteitem = new ToolStripMenuItem();
                muteitem.Name = "muteToolStripMenuItem1";
                muteitem.Size = new System.Drawing.Size(175, 24);
                muteitem.Text = "Mute";
                muteitem.Image = global::gstreamer15.Properties.Resources.mute;
                muteitem.Click += new System.EventHandler(this.pic_Click);

                ToolStripMenuItem alarmitem = new ToolStripMenuItem();
                alarmitem.Name = "alarmToolStripMenuItem1";
                alarmitem.Size = new System.Drawing.Size(175, 24);
                if (isalarm)
                {
                    alarmitem.Text = "Disable Alarm";
                    alarmitem.Image = global::gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarmitem.Text = "Enable Alarm";
                    alarmitem.Image = global::gstreamer15.Properties.Resources.enablealarm;
                }
                alarmitem.Click += new System.EventHandler(this.alarm_Click);

                m.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fullscreenItem, reloadItem, muteitem, alarmitem });
                m.Name = "contextMenuStrip1";
                m.Size = new System.Drawing.Size(176, 104);




                m.Show(this.videoPanel, e.Location);

                m.Show(Cursor.Position);


            }
        }
        /// <summary>
        /// Stops this pipeline with Paused, then Null. It then hands the saved stream parameters,
        /// tile geometry and LED count to the parent's reinitaudioudp. A parent that is not a
        /// Form19 makes the call throw, and the catch swallows it after the pipeline has already
        /// been stopped.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {
                this._pipeline.SetState(Gst.State.Paused);
                this._pipeline.SetState(Gst.State.Null);
                gstreamer15.Form19 fr = this.Parent as gstreamer15.Form19;

                fr.reinitaudioudp(this.Name, udppath,channelname, prognumber,height, width, x,y,ledcount, false,ifaceip,ifacename,idx,pattern);
            }
            catch (Exception)
            {
            }



        }
        /// <summary>
        /// A public fullscreen toggle for callers on other threads. Invoke runs the resize on the
        /// UI thread and waits for it, so isfull stays true for the whole resize and is cleared
        /// only afterwards. Invoke needs the tile's handle to exist.
        /// </summary>
        public void gotofullscreen()
        {
            isfull = true;
            if (!isfullscreen)
            {
                this.Invoke(new Action(() =>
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
                this.Invoke(new Action(() =>
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }
            isfull = false;

        }

        /// <summary>
        /// Only restores the normal size. It does nothing when the tile is not fullscreen, apart
        /// from setting and clearing isfull.
        /// </summary>
        public void exitfullscreen()
        {
            isfull = true;
            if (isfullscreen)
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }

            isfull = false;
        }

        /// <summary>
        /// Appends one line per alarm to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt, so there is one file
        /// per day. A line holds the time, idx + 1 (3 for idx 2), the stream address, the channel
        /// name and the message. A missing Log folder makes the append throw, which is swallowed.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                System.IO.File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + @"Log\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", " + (idx + 1) + ", " + udppath + ", "+channelname+",  " + msg + Environment.NewLine);
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Starts config\mvc.exe hidden, with ffmpeg-style arguments: a quoted input path, a filter
        /// chain of blackframe, blackdetect and freezedetect, and a null output. Quotes are removed
        /// from the path so it cannot close the quoted argument early. Stderr is read line by line
        /// into ffmpeg_ErrorDataReceived. The process id is kept for killmvc and tmr_clock_Tick.
        /// </summary>
        private void startalarm(string path,string videosrccodec)
        {

            string arguments ="";
            arguments = " -hide_banner -nostats -thread_queue_size 4120 -re -i \"" + (path ?? "").Replace("\"", "") + "\"";
            arguments += " -vf \"blackframe=99:32,blackdetect,freezedetect = n = -65dB: d = 4\" -f null -";
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"config\mvc.exe";
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.Arguments = arguments;
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.EnableRaisingEvents = true;
            p.ErrorDataReceived += ffmpeg_ErrorDataReceived;
            p.Exited += new EventHandler(myProcess_Exited);
            p.StartInfo = startInfo;
            p.Start();
            p.BeginErrorReadLine();
            procid = p.Id;

            
        }
        private void myProcess_Exited(object sender, EventArgs e)
        {
            try
            { 
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread for each stderr line of the helper. Lines containing
        /// "pblack" count as black frames. Beeps repeat on the first black line and then every 702
        /// consecutive black lines: blackcnt climbs from 0, and the line after it reaches 701 beeps
        /// and resets it. The first black line also shows the label and sets black_status to "1". A
        /// null line at end of stream throws and is swallowed.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data.Contains("pblack") == true)
                {
                    if ((isblack == false || blackcnt > 700) && !isexit)
                    {
                        blackcnt = 0;
                        if (!isexit)
                        {
                            Thread th = new Thread(PlayBeep);
                            th.Start();
                        }
                    }
                    else
                    {
                        blackcnt++;
                    }
                    if (isblack == false)
                    {
                        isblack = true;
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
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Any other line ends the black state, hiding the label and writing
                    // black_status "0" once.
                    if (isblack == true)
                    {
                        isblack = false;
                        try
                        {
                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke((MethodInvoker)delegate {
                                    blackcnt = 0;
                                    llb1.Visible = false;

                                });
                            }
                            else
                            {
                                blackcnt = 0;
                                llb1.Visible = false;
                            }
                           changesetting(idx + 1, "black_status", "0");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // A "black_end" line also hides the label and resets the counter, whatever the
                // black state is.
                if (e.Data.Contains("black_end") == true)
                {
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke((MethodInvoker)delegate {
                                blackcnt = 0;
                                llb1.Visible = false;

                            });
                        }
                        else
                        {
                            blackcnt = 0;
                            llb1.Visible = false;
                        }
                        changesetting(idx + 1, "black_status", "0");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Kills the helper process by its saved id. A failed lookup or kill, for example because
        /// the process already exited, is swallowed.
        /// </summary>
        private void killmvc()
        {
            try
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(procid);

                p.Kill();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A timer tick acting as a watchdog. GetProcessById throws when no process has the saved
        /// id, and the catch restarts the helper on udppath. With procid still 0, nothing is
        /// checked.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit)
                {
                    if (procid != 0)
                    {
                        System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(procid);

                        p.Dispose();
                    }
                }

            }
            catch (Exception)
            {

                startalarm(udppath,"");
            }
        }

        /// <summary>
        /// Toggles alarms and resets the black and freeze detection state. Disabling also hides the
        /// label and blanks all four status fields. The flags change before the "videoanalyse"
        /// lookup, so they take effect even if that lookup throws.
        /// </summary>
        private void alarm_Click(object sender, EventArgs e)
        {
            try
            {
                if (isalarm == true)
                {
                    isalarm = false;
                    llb1.Visible = false;
                    changestatus(idx + 1, "");
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    Element videoanalyse = this._pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = false;
                }
                else
                {
                    
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    Element videoanalyse = this._pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = true;
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// A read-modify-write of web\App_Data\&lt;id&gt;.json through Json.NET. Only the named
        /// field changes, and the file is rewritten indented. For example, changesetting(3,
        /// "audio_status", "1") updates 3.json. A missing file means nothing is written, and any
        /// failure is swallowed.
        /// </summary>
        public void changesetting(int id, string type, string status)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);

                    jsonObj[type] = status;
                    string output = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(path, output);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Sets all four status fields to the same value in one rewrite. "" blanks them, "0" marks
        /// them clear.
        /// </summary>
        public void changestatus(int id, string status)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);

                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;
                    string output = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(path, output);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the named field from the tile's status file, or "0" when the file is missing or
        /// cannot be read.
        /// </summary>
        public string readstatus(int id, string type)
        {
            string status = "0";
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"web\App_Data\" + id + ".json";
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);

                    status = jsonObj[type];
                }
            }
            catch (Exception)
            {
            }
            return status;
        }
        /// <summary>
        /// Maps alignment names to the integers set on textoverlay's valignment: top→2, center→4,
        /// bottom→1, baseline→0. Any other name gives 2, the same as top.
        /// </summary>
        private int getvalign(string v)
        {
            int ret = 2;
            switch (v)
            {
                case "top":
                    ret = 2;
                    break;
                case "center":
                    ret = 4;
                    break;
                case "bottom":
                    ret = 1;
                    break;
                case "baseline":
                    ret = 0;
                    break;
                default:
                    ret = 2;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Maps left→0, center→1, right→2 for textoverlay's halignment; any other name gives 0, the
        /// same as left.
        /// </summary>
        private int gethalign(string v)
        {
            int ret = 0;
            switch (v)
            {
                case "left":
                    ret = 0;
                    break;
                case "center":
                    ret = 1;
                    break;
                case "right":
                    ret = 2;
                    break;
                default:
                    ret = 0;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// Maps videotestsrc pattern names to the integers 0–25 in the order listed. An unknown
        /// name gives 13, the same as "smpte75".
        /// </summary>
        private int getpatternid(string p)
        {
            int ret = 13;
            switch (p)
            {
                case "smpte":
                    ret = 0;
                    break;
                case "snow":
                    ret = 1;
                    break;
                case "black":
                    ret = 2;
                    break;
                case "white":
                    ret = 3;
                    break;
                case "red":
                    ret = 4;
                    break;
                case "green":
                    ret = 5;
                    break;
                case "blue":
                    ret = 6;
                    break;
                case "checkers-1":
                    ret = 7;
                    break;
                case "checkers-2":
                    ret = 8;
                    break;
                case "checkers-4":
                    ret = 9;
                    break;
                case "checkers-8":
                    ret = 10;
                    break;
                case "circular":
                    ret = 11;
                    break;
                case "blink":
                    ret = 12;
                    break;
                case "smpte75":
                    ret = 13;
                    break;
                case "zone-plate":
                    ret = 14;
                    break;
                case "gamut":
                    ret = 15;
                    break;
                case "chroma-zone-plate":
                    ret = 16;
                    break;
                case "solid-color":
                    ret = 17;
                    break;
                case "ball":
                    ret = 18;
                    break;
                case "smpte100":
                    ret = 19;
                    break;
                case "bar":
                    ret = 20;
                    break;
                case "pinwheel":
                    ret = 21;
                    break;
                case "spokes":
                    ret = 22;
                    break;
                case "gradient":
                    ret = 23;
                    break;
                case "colors":
                    ret = 24;
                    break;
                case "smpte-rp-219":
                    ret = 25;
                    break;
                default:
                    ret = 13;
                    break;

            }
            return ret;
        }
    }
}
