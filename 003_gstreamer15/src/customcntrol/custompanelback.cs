/*
 * Shows one UDP MPEG transport stream program in a WinForms panel through a GStreamer pipeline,
 * and raises alarms for lost input, silent audio, black picture and frozen picture. The
 * constructor loads settings from config.xml, starts a GLib main loop on its own thread and builds
 * the pipeline from those settings. startview later points the UDP source and demuxer at a stream,
 * links the demuxer's pads and sets the pipeline playing. Bus messages reach OnBusMessage on the
 * main-loop thread, which tracks silence, black and freeze runs in shared fields. From there it
 * turns the border red or green, shows the warning labels, and starts threads that beep, append to
 * a daily log and send throttled mail. Each alarm change is also written into a per-panel JSON
 * file under web\App_Data, and Dispose sets isexit first so late handlers stop touching that
 * state.
 */
namespace customcntrol
{
    using Gst;
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Media;
    using System.Net;
    using System.Net.Mail;
    using System.Net.Security;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using gstreamer15;
    using GtkSharp.GstreamerSharp;
    using Newtonsoft.Json;

    /// <summary>
    /// Its fields are shared between the UI thread, the GLib main-loop thread that runs
    /// OnBusMessage, and the GStreamer streaming threads that run the pad and sync handlers. Label
    /// visibility changes go through Invoke, while the flags and the border colour are set
    /// directly.
    /// </summary>
    internal class custompanelback : Panel
    {
        private IContainer components = null;
        /// <summary>
        /// Mail settings, all overwritten by loadsetting from fixed columns of config.xml. The
        /// defaults here stand only when that file is missing, or when a read fails before a
        /// field's column is reached.
        /// </summary>
        private bool enable_mail = false;
        private string mail_from = "";
        private string mail_password = "";
        private string smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "";
        private string cc_to = "";
        /// <summary>
        /// Seconds between two input errors after which the next error counts as a new episode and
        /// mails at once; see videoinputerror for the throttle.
        /// </summary>
        private int repeat_mail = 30;
        private String path;
        /// <summary>
        /// Stream parameters saved by startview, so that reloadpanel can hand them back to the
        /// parent and writelog, sendmail and startalarm can name or open the stream.
        /// </summary>
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        private string ifaceip = "";
        private string ifacename = "";
        private bool islog = false;
        /// <summary>
        /// Border colour drawn by OnPaint. Red marks any alarm, and only the audio branch of
        /// OnBusMessage turns it green again.
        /// </summary>
        private Color cl = Color.Green;
        /// <summary>
        /// Counts GstUDPSrcTimeout messages since the last input alarm or stream start. Starting at
        /// 500 makes the very first timeout alarm even when the border is already red, since 501
        /// &gt; 60.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
        /// <summary>
        /// Size and position captured by startview. The fullscreen handlers restore the panel to
        /// these, so before startview runs they are 0, and a restore shrinks the panel to its
        /// MinimumSize of 120 x 100.
        /// </summary>
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        private int ledcount = 0;
        /// <summary>
        /// Set when the demuxer exposes an audio or video pad and cleared when one is removed. The
        /// no-more-pads check and the return to a green border read them.
        /// </summary>
        private bool isaudio = false;
        private bool isvideo = false;
        /// <summary>
        /// Set first in Dispose. The bus handler, the pad-removed handler and the freeze branch of
        /// the stderr handler check it, so they stop raising alarms and writing status once the
        /// panel is being torn down.
        /// </summary>
        private bool isexit = false;
        private System.Windows.Forms.Panel videoPanel;
        public Ernzo.WinForms.Controls.PeakMeterCtrl audiometer;
        /// <summary>
        /// Read from config before the pipeline is built. When true, CreatePipelinenew inserts a 25
        /// fps, 640x360 conversion chain ahead of colour conversion.
        /// </summary>
        public bool istranscode = false;
        private customlbl lbl1;
        private customlbl lbl2;
        private PictureBox pic;
        /// <summary>
        /// Latches that make each black, freeze or audio-loss alarm fire once per run. They are
        /// cleared when the condition ends, and the black and freeze ones are also reset by
        /// alarm_Click.
        /// </summary>
        private bool isblack = false;
        private bool isfreeze = false;
        private bool isaudioloss = false;
        /// <summary>
        /// Id of the process started by startalarm; killmvc and tmr_clock_Tick find it again by
        /// this id, and 0 means none was started.
        /// </summary>
        private int procid = 0;
        /// <summary>
        /// Read from config, and decides whether videoanalyse posts messages, so the black and
        /// freeze checks in OnBusMessage only see data while it is true.
        /// </summary>
        public bool isalarm = false;
        /// <summary>
        /// Sound file for alarms. When it is empty or missing, the PlayBeep methods fall back to a
        /// console tone.
        /// </summary>
        private string sndfile = "";
        private Label llb1;
        private Label llb2;
        /// <summary>
        /// Start timestamps of the current black and silent runs, in nanoseconds taken from the
        /// element messages; 0 means no run is open.
        /// </summary>
        private ulong oldblacktime = 0;
        private ulong oldaudiotime = 0;
        /// <summary>
        /// Reference luma for freeze detection, replaced only when a frame's luma moves at least
        /// 0.00003 away from it; oldlumatime is the start of the current unchanged run.
        /// </summary>
        private decimal lumaold = 0;
        private ulong oldlumatime = 0;
        /// <summary>
        /// Alarm thresholds in seconds; a run must last more than this many whole seconds.
        /// loadsetting overwrites them from config.
        /// </summary>
        private ulong blacktime = 5;
        private ulong freezetime = 5;
        private ulong audiotime = 5;
        /// <summary>
        /// Size text appended to the font family to form the textoverlay font-desc; for example,
        /// family Sans and size 20 give "Sans, 20".
        /// </summary>
        private string fontsize = "20";
        private int mviewbgalpha = 5;
        private bool ismviewbg = false;
        private PictureBox errorpic;
        /// <summary>
        /// The pipeline plus the GLib loop and its thread. Dispose steps the pipeline down to Null
        /// and quits the loop.
        /// </summary>
        private Pipeline _pipeline;
        /// <summary>
        /// Cached in the constructor because OnBusSyncMessage runs on a streaming thread, where
        /// reading videoPanel.Handle would be a cross-thread access to the control.
        /// </summary>
        private IntPtr _videoPanelHandle;
        private Thread _mainGlibThread;
        private GLib.MainLoop _mainLoop;
        /// <summary>
        /// Panel index passed to startview. Status files and log lines use idx + 1, so the default
        /// -1 writes to 0.json.
        /// </summary>
        private int idx;
        /// <summary>
        /// Overlay settings from config. valign and halign are text names that getvalign and
        /// gethalign turn into textoverlay alignment values.
        /// </summary>
        private bool ismviewoutline = false;
        private string valign = "top";
        private string halign = "left";
        private bool isdeinterlace = false;
        private string mviewfontfamily;
        private string mviewfontcolor;
        private string mviewoutlinecolor;
        /// <summary>
        /// The order matters. The controls must exist before the meter starts and before the
        /// GStreamer setup. Settings must be loaded before InitGStreamerPipeline because
        /// CreatePipelinenew reads them. Reading videoPanel.Handle here creates the native window
        /// that the sync handler later hands to the sink.
        /// </summary>
        public custompanelback()
        {            
            path = AppDomain.CurrentDomain.BaseDirectory + "config";
            InitializeComponent();
            audiometer.Start(83);
            loadsetting();


            // GStreamer and the binding's object manager are initialised here, before any element
            // is made.
            Gst.Application.Init();
            ObjectManager.Initialize();
            _videoPanelHandle = videoPanel.Handle;
            InitGStreamerPipeline();

            this.DoubleBuffered = true;
        }
        /// <summary>
        /// The GLib main loop starts on its own thread first, so the bus watch added below has a
        /// running loop to dispatch OnBusMessage from. The sync handler is separate and runs on
        /// whichever thread posts the message.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();

           _pipeline = CreatePipelinenew("camera-pipeline");
            // On null, no bus handlers are attached, and later members that use _pipeline without
            // a null check throw into their own catch blocks.
            if (_pipeline == null)
            {
                Console.WriteLine("Pipeline could not be created");
                return;
            }
            // Sync emission is needed for the prepare-window-handle request, which has to be
            // answered on the posting thread before the sink would open a window of its own.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddWatch(OnBusMessage);
        }
        /// <summary>
        /// Handles each asynchronous bus message. QoS and stream start clear the input error,
        /// errors are printed, and element messages from level, the udpsrc timeout and videoanalyse
        /// drive the audio, input and picture alarms.
        /// </summary>
        private bool OnBusMessage(object o, Gst.Message message)
        {
            Console.WriteLine(message.Type);
            switch (message.Type)
            {
                
                case MessageType.Eos:
                    Console.WriteLine("EOS");
                    
                    break;
                // A QoS or stream-start message shows that data is flowing. So io_status goes back
                // to 0 and videocnt restarts at 0, which means the next timeout alarms at once
                // only if the border is green.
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
                // Error details are parsed only to print them; the pipeline's state is left as it
                // is.
                case MessageType.Error:
                    GLib.GException err;
                    string debug;
                    message.ParseError(out err, out debug);
                    Utils.PrintErr(String.Format("Error received from element {0}: {1}", message.Src.Name, err.Message));
                    Utils.PrintErr(String.Format("Debugging information {0}", debug ?? "(none)"));
                    break;
                case MessageType.Element:
                    // The level element posts a "level" structure per interval carrying peak
                    // values in dB, plus a buffer timestamp in nanoseconds.
                    if (message.Structure.Name == "level" && !isexit)
                    {
                        try
                        {
                            Structure s = message.Structure;
                            GLib.Value val = s.GetValue("peak");
                            // The level element reports peak as a value array with one entry per
                            // channel. The stereo branch reads entries 0 and 1, and the else
                            // branch handles a one-entry array (mono).
                            if (val.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)val.Val).Count > 1)
                            {
                                 GLib.ValueArray array = (GLib.ValueArray)(val.Val);
                                lbl1.NewText = ((GLib.Value)(array[0])).Val.ToString();
                                lbl2.NewText = ((GLib.Value)(array[1])).Val.ToString();

                                // Peak dB becomes a percentage of full scale by 10^(dB/20) x 100.
                                // For example, 0 dB gives 100, -20 dB gives 10 and -40 dB gives 1,
                                // so the currentL < 1 test below means the left channel is quieter
                                // than -40 dB.
                                double currentL = Math.Pow(10, (Double)((GLib.Value)(array[0])).Val / 20) * 100;
                                double currentR = Math.Pow(10, (Double)((GLib.Value)(array[1])).Val / 20) * 100;


                                // Both channels feed the meter, but only the left value decides
                                // silence below. Meter, parse and timestamp failures are swallowed
                                // so that one bad message does not stop the watch.
                                int[] data = { (int)currentL, (int)currentR };
                                try
                                {
                                    audiometer.SetData(data, 0, data.Length);
                                    if (currentL < 1)
                                    {
                                        // The timestamp measures how long the silence has lasted,
                                        // counted from the first silent message of the run.
                                        ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }
                                        // Integer division truncates to whole seconds, so with
                                        // audiotime = 5 the alarm fires only once 6 whole seconds
                                        // of silence have passed (for example, 6 000 000 000 ns
                                        // gives 6 > 5). The isaudioloss latch makes the beep, log,
                                        // mail and status write happen once per silent run.
                                        if ((timestamp - oldaudiotime) / 1000000000 > audiotime)

                                            if (!isaudioloss)
                                            {
                                                // The latch is set and the border recoloured. The
                                                // beep, the log line and the mail each go to their
                                                // own thread, because Console.Beep, file writes and
                                                // SMTP would otherwise block the main-loop thread
                                                // that delivers bus messages. Mail still passes
                                                // through the audioinputerror throttle.
                                                isaudioloss = true;
                                                cl = Color.Red;
                                                this.Invalidate();
                                                Thread t = new Thread(PlayBeep);
                                                t.Start();
                                                if (islog)
                                                {
                                                    Thread t1 = new Thread(() => writelog("Audio Loss"));
                                                    t1.Start();
                                                }
                                                if (enable_mail)
                                                {
                                                    Thread t2 = new Thread(() => audioinputerror());
                                                    t2.Start();
                                                }

                                                // Marks audio loss in this panel's status JSON; it
                                                // returns to 0 once the left level rises again.
                                                changesetting(idx + 1, "audio_status", "1");
                                            }
                                    }
                                    else
                                    {
                                        if (cl == Color.Red)
                                        {
                                            // The border returns to green only once the left level
                                            // is above 1 %, which is louder than -40 dB, and the
                                            // input has video, so a red border for lost or missing
                                            // video stays.
                                            if (data[0] > 1 && isvideo)
                                            {
                                                cl = Color.Green;
                                                this.Invalidate();
                                            }

                                        }
                                        // Leaving silence resets the run start and the latch, so
                                        // the next silence has to last the full audiotime again
                                        // before it alarms.
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx + 1, "audio_status", "0");
                                        }
                                    }

                                }
                                catch (Exception ex) { }

                            }
                            else
                            {
                                 // Mono path. The one channel's peak is read from the array, and
                                 // the second meter label shows "No Audio" because there is no
                                 // right channel.
                                 GLib.ValueArray array = (GLib.ValueArray)(val.Val);
                                lbl1.NewText = ((GLib.Value)(array[0])).Val.ToString();
                                lbl2.NewText = "No Audio";
                                // Same conversion and silence rule as the stereo branch, with a
                                // single meter band fed.
                                double currentL = Math.Pow(10, (Double)((GLib.Value)(array[0])).Val / 20) * 100;
                                int[] data = { (int)currentL };
                                try
                                {
                                    audiometer.SetData(data, 0, data.Length);
                                    if (currentL < 1)
                                    {
                                        ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }
                                        if ((timestamp - oldaudiotime) / 1000000000 > audiotime)

                                            if (!isaudioloss)
                                            {
                                                isaudioloss = true;
                                                cl = Color.Red;
                                                this.Invalidate();
                                                Thread t = new Thread(PlayBeep);
                                                t.Start();
                                                if (islog)
                                                {
                                                    Thread t1 = new Thread(() => writelog("Audio Loss"));
                                                    t1.Start();
                                                }
                                                if (enable_mail)
                                                {
                                                    Thread t2 = new Thread(() => audioinputerror());
                                                    t2.Start();
                                                }

                                                changesetting(idx + 1, "audio_status", "1");
                                            }
                                    }
                                    else
                                    {
                                        if (cl == Color.Red)
                                        {
                                            if (data[0] > 1 && isvideo)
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
                                catch (Exception ex) { }
                            }


                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else if (message.Structure.Name == "GstUDPSrcTimeout")
                    {
                        // udpsrc posts this structure when no packet arrives within its timeout,
                        // which CreatePipelinenew sets to 1 s. So while input is gone, it recurs
                        // about every second.
                        if (!isexit)
                            try
                            {
                                videocnt += 1;
                                // While the border is green, the first timeout alarms at once.
                                // While it is red, the alarm repeats only after 61 more timeouts,
                                // about a minute at 1 s: after an alarm videocnt is 0, and the
                                // 61st later timeout makes it 61 > 60.
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;
                                    cl = Color.Red;
                                    this.Invalidate();
                                    Thread t = new Thread(PlayBeep);
                                    t.Start();
                                    if (islog)
                                    {
                                        Thread t1 = new Thread(() => writelog("IO Error"));
                                        t1.Start();
                                    }
                                    if (enable_mail)
                                    {
                                        Thread t2 = new Thread(() => videoinputerror());
                                        t2.Start();
                                    }
                                }
                                // The input-error status is written on every timeout, alarm or
                                // not; QoS or stream start set it back to 0.
                                changesetting(idx + 1, "io_status", "1");
                            }
                            catch (Exception ex)
                            {
                            }

                    }
                    else if (message.Structure.Name == "GstVideoAnalyse")
                    {
                                
                        // videoanalyse posts these only while its message property is true, which
                        // follows isalarm. luma-average is on a 0 to 1 scale.
                        Structure s = message.Structure;
                                    
                        decimal luma = Convert.ToDecimal(s.GetValue("luma-average").Val);
                        decimal variance = Convert.ToDecimal(s.GetValue("luma-variance").Val);

                        // A frame counts as black when its average luma is below 0.064. Each
                        // further black frame extends the run measured from oldblacktime.
                        if (luma < new decimal(0.064))
                        {

                            ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                            if (oldblacktime == 0)
                            {
                                oldblacktime = timestamp;
                            }
                            // More than blacktime whole seconds are needed. With blacktime 5, a
                            // timestamp 5.9 s after the run start gives 5, which is not above 5;
                            // 6.0 s gives 6, which fires the alarm.
                            if ((timestamp - oldblacktime) / 1000000000 > blacktime)

                                if (!isblack)
                                {

                                        isblack = true;
                                        Thread t = new Thread(PlayBeep);
                                        t.Start();
                                        if (islog)
                                        {
                                            Thread t1 = new Thread(() => writelog("Black Start"));
                                            t1.Start();
                                        }
                                        try
                                        {
                                            // The bus watch runs on the GLib thread, so the label
                                            // is shown through Invoke on the UI thread when that
                                            // is required.
                                            if (llb1.InvokeRequired)
                                            {
                                                llb1.Invoke((MethodInvoker)delegate { llb1.Visible = true; });
                                            }
                                            else
                                            {
                                                llb1.Visible = true;
                                            }
                                            changesetting(idx + 1, "black_status", "1");
                                        }
                                        catch (Exception ex)
                                        { }
                                   }
                        }
                        else
                        {
                            // A non-black frame always resets the run start, so short black
                            // stretches never add up. The latch, label and status are cleared only
                            // if the alarm had fired.
                            if (oldblacktime != 0)
                            {
                                oldblacktime = 0;
                                if (isblack)
                                {
                                    isblack = false;
                                    if (islog)
                                    {
                                            Thread t1 = new Thread(() => writelog("Black End"));
                                            t1.Start();
                                    }
                                    try
                                    {
                                        if (llb1.InvokeRequired)
                                        {
                                            llb1.Invoke((MethodInvoker)delegate { llb1.Visible = false; });
                                        }
                                        else
                                        {
                                            llb1.Visible = false;
                                        }
                                        changesetting(idx + 1, "black_status", "0");
                                    }
                                    catch (Exception ex)
                                    { }
                                }
                                        
                            }
                        }
                        // Freeze compares each frame with the stored reference luma, not the
                        // previous frame. With lumaold 0.50000, frames at 0.50001 and 0.50002
                        // still count as unchanged, while 0.50004 is a change that becomes the new
                        // reference. This check runs on every message, black or not.
                        if(lumaold==luma || Math.Abs(lumaold - luma) < new decimal(0.00003))
                        {
                            Console.WriteLine(luma.ToString());
                            ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());

                            if (oldlumatime == 0)
                            {
                                oldlumatime = timestamp;
                            }
                            // As with black, more than freezetime whole seconds of unchanged luma
                            // are needed before the alarm fires. For example, with freezetime =
                            // 5, 6 s of identical frames trigger it.
                            if ((timestamp - oldlumatime) / 1000000000 > freezetime)

                                if (!isfreeze)
                                {

                                    // The freeze alarm is latched, the beep and log line run on
                                    // their own threads, and the FREEZE FRAME label is shown.
                                    isfreeze = true;
                                    Thread t = new Thread(PlayBeep);
                                    t.Start();
                                    if (islog)
                                    {
                                        Thread t1 = new Thread(() => writelog("Freeze Start"));
                                        t1.Start();
                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke((MethodInvoker)delegate { llb2.Visible = true; });
                                        }
                                        else
                                        {
                                            llb2.Visible = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    { }
                                    changesetting(idx + 1, "freeze_status", "1");
                                }
                        }
                        else
                        {
                            // A changed frame becomes the new reference and ends any unchanged
                            // run; the alarm is cleared only if it had fired.
                            lumaold = luma;
                            if (oldlumatime != 0)
                            {
                                oldlumatime = 0;
                                if (isfreeze)
                                {
                                    isfreeze = false;
                                    if (islog)
                                    {
                                        Thread t1 = new Thread(() => writelog("Freeze End"));
                                        t1.Start();
                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke((MethodInvoker)delegate { llb2.Visible = false; });
                                        }
                                        else
                                        {
                                            llb2.Visible = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    { }
                                    changesetting(idx + 1, "freeze_status", "0");
                                }
                                    
                            }
                            
                        }
                                
                    }
                    break;
            }

            // Returning true keeps the bus watch installed; false would remove it after this
            // message.
            return true;
        }
        /// <summary>
        /// Acts only on prepare-window-handle requests. It finds the element in the pipeline that
        /// implements VideoOverlay and gives it the cached videoPanel handle, so the video is drawn
        /// inside this panel and the sink handles input events for it.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Gst.Message message = args.Message;

            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message))
                return;

            Element msgsrc = message.Src as Element;
            if (msgsrc == null)
                return;

            // The sink is found by the overlay interface rather than by element name.
            Element imagesink = _pipeline?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            if (imagesink == null)
                Console.WriteLine("Overlay is null");
            Gst.Video.VideoOverlayAdapter overlay = new Gst.Video.VideoOverlayAdapter(imagesink.Handle);
            overlay.WindowHandle= _videoPanelHandle;
            overlay.HandleEvents(true);
        }
        /// <summary>
        /// Builds the child controls in code: the peak meter on the right edge, the video panel
        /// filling the rest, and two rotated labels for the left and right peak readings. It also
        /// adds the hidden BLACK FRAME and FREEZE FRAME labels and the speaker icon shown while
        /// this panel's audio is unmuted, with the warning labels and the icon brought in front of
        /// the video.
        /// </summary>
        private void InitializeComponent()
        {

            components = new System.ComponentModel.Container();


            audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.SuspendLayout();
            this.audiometer.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Right)));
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


            this.videoPanel = new System.Windows.Forms.Panel
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom
                    | AnchorStyles.Left | AnchorStyles.Right,
                BorderStyle = BorderStyle.None,
                Location = new System.Drawing.Point(10, 10),
                Name = "videoPanel",
                Size = new System.Drawing.Size(492, 334),
                TabIndex = 6
            };
            videoPanel.Click += new System.EventHandler(videoPanel_Click);
            videoPanel.DoubleClick += new System.EventHandler(videoPanel_doubleClick);
            this.videoPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.videoPanel_CellMouseUp);
            this.lbl1 = new customlbl
            {
                Anchor = ((AnchorStyles.Top | AnchorStyles.Right)),
                AutoSize = false,
                NewText = "",
                ForeColor = Color.Red,
                RotateAngle = -90,

                Size = new Size(25, 80),
                Location = new Point(490, 12)

            };
            this.lbl2 = new customlbl
            {
                Anchor = ((AnchorStyles.Top | AnchorStyles.Right)),
                AutoSize = false,
                NewText = "",
                ForeColor = Color.Blue,
                RotateAngle = -90,
                Size = new Size(25, 80),
                Location = new Point(503, 12)

            };
            this.llb1 = new Label
            {
                Font = new Font("Microsoft Sans Serif", 20, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = Color.Red,
                BackColor = Color.Blue,
                AutoSize = true,
                Padding = new Padding(6),
                Width = this.Width,
                Height = 50,
                Location = new Point(this.Width / 2, this.Height / 2),
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "BLACK FRAME",
                Visible = false
            };
            this.llb2 = new Label
            {
                Font = new Font("Microsoft Sans Serif", 20, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = Color.Red,
                BackColor = Color.Blue,
                AutoSize = true,
                Padding = new Padding(6),
                Width = this.Width,
                Height = 50,
                Location = new Point(0, 0),
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "FREEZE FRAME",
                Visible = false
            };

            this.pic = new PictureBox
            {
                Anchor = AnchorStyles.Bottom
                    | AnchorStyles.Left,
                BackgroundImage = gstreamer15.Properties.Resources.audio,
                Location = new Point(15, 310),
                Name = "pic1",
                Size = new Size(30, 30),
                Visible = false
            };
            pic.Click += new System.EventHandler(pic_Click);

            this.errorpic = new PictureBox
            {
                Dock = DockStyle.Fill,
                BackgroundImage = gstreamer15.Properties.Resources.red,
                Location = new Point(15, 310),
                Name = "errorpic",
                Size = new Size(200, 200),
                Visible = true
            };
        

            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(lbl1);
            this.Controls.Add(lbl2);
            this.Controls.Add(this.llb1);
            this.Controls.Add(this.llb2);
            this.Controls.Add(this.pic);
            this.llb1.BringToFront();
            this.llb2.BringToFront();
            this.pic.BringToFront();

            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            videoPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.videoPanel_KeyDown);


            this.ResumeLayout(false);

        }
        /// <summary>
        /// Builds a pipeline from a gst-launch description string instead of element by element,
        /// with the multicast interface, frame rate and overlay layout fixed in the string. The
        /// udp, demux, txt and vol names let GetByName find elements the same way as in the other
        /// builders.
        /// </summary>
        private static Gst.Pipeline CreatePipeline(string name)
        {
            const string PIPELINE_MULTI =
                    "udpsrc multicast-iface=\"eth1\"  name=udp timeout=100000000 buffer-size =20000000 ! tsdemux   name=demux   demux. ! queue2 ! decodebin ! queue2 ! videorate ! video/x-raw,framerate=10/1 ! videoconvert ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 22\" shaded-background=yes ! textoverlay name=txt1 valignment=top halignment=right font-desc=\"Sans, 22\" shaded-background=yes ! autovideosink   demux. ! queue2 ! decodebin   ! audioconvert  ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink";

            // Parse.Launch returns the top-level bin, which is cast here to Pipeline.
            Gst.Pipeline pipeline = (Gst.Pipeline)Gst.Parse.Launch(PIPELINE_MULTI);
            return pipeline;
        }

        /// <summary>
        /// Builds this panel's pipeline element by element. Video runs udpsrc, tsdemux,
        /// video_queue, decodebin, video_queue1, an optional 25 fps 640x360 chain, videoconvert,
        /// videoanalyse, textoverlay, an optional BGRA chain with optional deinterlace, then
        /// d3dvideosink. Audio runs audio_queue, decodebin, audio_queue1, audioconvert, level, a
        /// muted volume, audioresample and autoaudiosink. The demuxer's outputs are linked later in
        /// startview, which looks elements up by the names given here, as do the mute handlers and
        /// alarm_Click.
        /// </summary>
        public Gst.Pipeline CreatePipelinenew(string name)
        {
            Element src = ElementFactory.Make("udpsrc", "udp");
            // The timeout is in nanoseconds, so udpsrc posts GstUDPSrcTimeout after 1 s without
            // packets; buffer-size asks for a receive buffer of 10,000,000 bytes.
            src["timeout"] = 1000000000;
            src["buffer-size"] = 10000000;

            Element videoQueue = ElementFactory.Make("queue", "video_queue");
            Element videoQueue1 = ElementFactory.Make("queue", "video_queue1");
            Element vdec = ElementFactory.Make("decodebin", "d");
            Element vr = ElementFactory.Make("videorate", "vr");
            Element csp = ElementFactory.Make("videoconvert", "csp");
            Element demux = ElementFactory.Make("tsdemux", "demux");
            Element videosink = ElementFactory.Make("d3dvideosink", "autovideosink");
            Element videoanalyse = ElementFactory.Make("videoanalyse", "videoanalyse");
            Element csp1 = ElementFactory.Make("videoconvert", "csp2");
            Element deint = ElementFactory.Make("deinterlace", "deinterlace");

            deint["method"] = 10;

            // Without messages from videoanalyse, OnBusMessage gets no luma data, so black and
            // freeze detection stays off until alarm_Click turns it on.
            if (isalarm)
            {
                videoanalyse["message"] = true;
            }
            else
            {
                videoanalyse["message"] = false;
            }
            Element vscale = ElementFactory.Make("videoscale", "vscale");

            Element audioQueue = ElementFactory.Make("queue", "audio_queue");
            Element adec = ElementFactory.Make("decodebin", "adec");
            Element audioQueue1 = ElementFactory.Make("queue", "audio_queue1");
            Element acv = ElementFactory.Make("audioconvert", "acv");
            Element lvl = ElementFactory.Make("level", "lvl");
            // level must post messages for the meter and the audio-loss check. The volume starts
            // muted, so a panel is heard only after a click unmutes it.
            lvl["message"] = true;
            Element vol = ElementFactory.Make("volume", "vol");
            vol["mute"] = true;
            Element resample = ElementFactory.Make("audioresample", "aesample");
            Element aout = ElementFactory.Make("autoaudiosink", "as");


            // max-size-time 0 lifts the queues' time limit, leaving only their buffer and byte
            // limits to bound them.
            videoQueue1["max-size-time"] = 0;
            audioQueue1["max-size-time"] = 0;
            videoQueue["max-size-time"] = 0;
            audioQueue["max-size-time"] = 0;
            // Caps filters pin the transcode chain to 25 fps and 640x360. The last filter forces
            // BGRA before the sink when the background or deinterlace branch is used.
            Caps filter = Caps.FromString("video/x-raw,framerate=25/1");
            Element filterdef = ElementFactory.Make("capsfilter", "filter");
            filterdef["caps"] = filter;
            Caps filtervs = Caps.FromString("video/x-raw,width=640,height=360");
            Element filterdefvs = ElementFactory.Make("capsfilter", "filtervs");
            filterdefvs["caps"] = filtervs;

            Caps filterrgb = Caps.FromString("video/x-raw,format=BGRA");
            Element filterrgbvs = ElementFactory.Make("capsfilter", "filterrgb");
            filterrgbvs["caps"] = filterrgb;

            // The overlay style is read from config at build time; startview sets the same
            // properties again along with the text and the shading-value.
            Element overlay = ElementFactory.Make("textoverlay", "txt");
            overlay["font-desc"] = mviewfontfamily + ", " + fontsize;
            overlay["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            overlay["draw-outline"] = ismviewoutline;
            overlay["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            overlay["shaded-background"] = ismviewbg;
            overlay["valignment"] = getvalign(valign);
            overlay["halignment"] = gethalign(halign);

            Pipeline test_pipeline = new Pipeline("test-pipeline");
            if (src == null || videoQueue1 == null || vdec == null || vr == null || filterdef == null
                || vscale == null || filterdefvs == null || videoQueue == null || demux == null || csp == null
                || videosink == null || test_pipeline == null || overlay == null || audioQueue == null || audioQueue1 == null
                || adec == null || acv == null || lvl == null || vol == null || resample == null || aout == null || videoanalyse == null || filterrgbvs == null
                || csp1 == null || deint == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }


            // All elements have to be in the same pipeline before Link can connect them.
            test_pipeline.Add(src, vdec, csp, videoQueue1, videoQueue, demux, videosink, overlay, vr, filterdef, vscale, filterdefvs, videoanalyse, filterrgbvs, csp1,deint);
            test_pipeline.Add(audioQueue, audioQueue1, adec, acv, lvl, vol, resample, aout);
            // tsdemux has only sometimes pads, so only its sink can be linked now; its outputs are
            // linked by the pad-added handler in startview.
            if (!src.Link(demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            // decodebin exposes its decoded pad only once it knows the stream, so the link happens
            // here. The first pad whose caps name contains video, such as video/x-raw, goes to
            // video_queue1, and the IsLinked check returns early for any later video pad instead
            // of attempting a second link.
            vdec.PadAdded += (o, args) =>
            {

                Caps c = args.NewPad.QueryCaps();
                if (c == null)
                    return;

                Structure s = c[0];
                if (s.Name.Contains("video"))
                {
                    Pad sinkPad = videoQueue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };

            // The same pattern for the audio decoder: its first audio pad feeds audio_queue1, and
            // later ones are left unlinked.
            adec.PadAdded += (o, args) =>
            {

                Caps c = args.NewPad.QueryCaps();
                if (c == null)
                    return;

                Structure s = c[0];
                if (s.Name.Contains("audio"))
                {
                    Pad sinkPad = audioQueue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };


            // The queue-to-decoder links can be made now because a decodebin's sink pad always
            // exists.
            if (!videoQueue.Link(vdec))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue.Link(adec))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

           // With transcoding, frames are rate-converted to 25 fps and scaled to 640x360 before
           // colour conversion. Without it, decoded frames go straight from video_queue1 to
           // videoconvert.
           if (istranscode)
            {
                if (!videoQueue1.Link(vr))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (!vr.Link(filterdef))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (!filterdef.Link(vscale))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                
                if (!vscale.Link(filterdefvs))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
                if (!filterdefvs.Link(csp))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
            }
            else
            {
                if (!videoQueue1.Link(csp))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

            }

            if (!audioQueue1.Link(acv))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            
            // videoanalyse sits before the overlay, so its luma figures come from the frame before
            // the channel name is drawn on it.
            if (!csp.Link(videoanalyse))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!videoanalyse.Link(overlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            
            // A shaded background or deinterlacing sends the overlay output through a second
            // videoconvert and the BGRA caps filter; otherwise the overlay feeds the sink
            // directly.
            if (ismviewbg || isdeinterlace)
            {
                if (!overlay.Link(csp1))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }

                // When deinterlacing, the deinterlace element goes between that converter and the
                // BGRA filter.
                if (isdeinterlace)
                {
                    if (!csp1.Link(deint))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                    if (!deint.Link(filterrgbvs))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }
                else
                {

                    if (!csp1.Link(filterrgbvs))
                    {
                        Console.WriteLine("Elements could not be linked.");
                        return null;
                    }
                }

                if (!filterrgbvs.Link(videosink))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
            }
            else
            {
                if (!overlay.Link(videosink))
                {
                    Console.WriteLine("Elements could not be linked.");
                    return null;
                }
            }

            // level reads the converted samples ahead of the volume element, so the meter and the
            // silence check keep working while the output is muted.
            if (!acv.Link(lvl))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!lvl.Link(vol))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!vol.Link(resample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!resample.Link(aout))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // Returned without being started; startview sets it playing after configuring the
            // source and the demuxer.
            return test_pipeline;
        }
        /// <summary>
        /// An alternative builder with queue2 queues and two text overlays in series, the second
        /// fixed at top right. Its decoders are linked through pad-added straight into videoconvert
        /// and audioconvert, with no queue after decoding and no videoanalyse stage.
        /// </summary>
        private Gst.Pipeline CreatePipelinenew1(string name)
        {
            Element src = Gst.ElementFactory.Make("udpsrc", "udp");
            // A 100000000 ns timeout is 0.1 s, and the receive buffer is 20,000,000 bytes.
            src["timeout"] = 100000000;
            src["buffer-size"] = 20000000;
            Element videoQueue = ElementFactory.Make("queue2", "video_queue");
            Element vdec = Gst.ElementFactory.Make("decodebin", "d");

            Element videoConvert = Gst.ElementFactory.Make("videoconvert", "csp");
            Element demux = ElementFactory.Make("tsdemux", "demux");
            Element sink = Gst.ElementFactory.Make("autovideosink", "autovideosink");

            Element audioQueue = Gst.ElementFactory.Make("queue2", "audio_queue");
            Element adec = Gst.ElementFactory.Make("decodebin", "adec");
            Element audioConvert = Gst.ElementFactory.Make("audioconvert", "acv");
            Element lvl = Gst.ElementFactory.Make("level", "lvl");
            lvl["message"] = true;
            Element vol = Gst.ElementFactory.Make("volume", "vol");
            vol["mute"] = true;
            Element resample = Gst.ElementFactory.Make("audioresample", "aesample");
            Element aout = Gst.ElementFactory.Make("autoaudiosink", "as");
            Element overlay = Gst.ElementFactory.Make("textoverlay", "txt");
            // Integer values follow the textoverlay alignment enums (see getvalign and gethalign).
            // The later assignments replace these defaults with the configured ones.
            overlay["valignment"] = 2;
            overlay["halignment"] = 0;
            overlay["font-desc"] = "Sans, 20";
            overlay["draw-outline"] = true;
            overlay["font-desc"] = mviewfontfamily + ", " + fontsize;
            overlay["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            overlay["draw-outline"] = ismviewoutline;
            overlay["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            overlay["shaded-background"] = ismviewbg;
            overlay["valignment"] = getvalign(valign);
            overlay["halignment"] = gethalign(halign);
            // The second overlay keeps a fixed style; its valignment 2 and halignment 2 are the
            // values getvalign and gethalign return for top and right.
            Element overlay1 = Gst.ElementFactory.Make("textoverlay", "txt1");
            overlay1["valignment"] = 2;
            overlay1["halignment"] = 2;
            overlay1["font-desc"] = "Sans, 20";
            overlay1["draw-outline"] = true;

            Pipeline test_pipeline = new Pipeline("test-pipeline");
            if (src == null || vdec == null || videoQueue == null || demux == null || videoConvert == null || sink == null
                || test_pipeline == null || overlay == null || audioQueue == null || adec == null || audioConvert == null || lvl == null
                || vol == null || resample == null || aout == null
                || overlay1 == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }


            test_pipeline.Add(src, vdec, videoConvert, videoQueue, demux, sink, overlay, overlay1);
            test_pipeline.Add(audioQueue, adec, audioConvert, lvl, vol, resample, aout);

            if (!src.Link(demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            vdec.PadAdded += (o, args) =>
            {

                Caps c = args.NewPad.QueryCaps();
                if (c == null)
                    return;

                Structure s = c[0];
                if (s.Name.Contains("video"))
                {
                    Pad sinkPad = videoConvert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };

            adec.PadAdded += (o, args) =>
            {

                Caps c = args.NewPad.QueryCaps();
                if (c == null)
                    return;

                Structure s = c[0];
                if (s.Name.Contains("audio"))
                {
                    Pad sinkPad = audioConvert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };


            if (!videoQueue.Link(vdec))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue.Link(adec))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!videoConvert.Link(overlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // Each frame passes both overlays before the sink, so text from txt and txt1 is drawn
            // on every frame.
            if (!overlay.Link(overlay1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!overlay1.Link(sink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!audioConvert.Link(lvl))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!lvl.Link(vol))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!vol.Link(resample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!resample.Link(aout))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return test_pipeline;
        }
        /// <summary>
        /// Configures the built pipeline for one stream and starts it. It saves the stream
        /// parameters and current bounds for reload and fullscreen restore. It then sets the
        /// demuxer program, the source uri with an optional multicast interface, and the overlay
        /// text and style. Finally it hooks the demuxer's pad events, sets the pipeline playing and
        /// resets this panel's status file.
        /// </summary>
        public void startview(
            string address,
            string chname,
            int prog,
            string networkip,
            string networkname,
            int id = -1)
        {
            try
            {
                idx = id;
                // Centres the BLACK FRAME label and puts FREEZE FRAME 50 pixels below centre,
                // using the panel size at this moment.
                llb1.Location = new Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
                llb2.Location = new Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2 + 50);
                // Settings are reloaded so the overlay style and alarm options follow the current
                // config. Options read only by CreatePipelinenew, such as istranscode, stay as the
                // pipeline was built.
                loadsetting();
                udppath = address;
                channelname = chname;
                prognumber = prog;
                ifaceip = networkip;
                ifacename = networkname;
                // The bounds captured here are what the fullscreen handlers restore and what
                // reloadpanel passes back to the parent.
                height = this.Height;
                width = this.Width;
                x = this.Location.X;
                y = this.Location.Y;
                ledcount = audiometer.LEDCount;

                Gst.Element source = _pipeline.GetByName("udp");
                Gst.Element overlay = _pipeline.GetByName("txt");
                Gst.Element demux = _pipeline.GetByName("demux");

                // program-number selects which program of the transport stream tsdemux exposes;
                // uri gives udpsrc its address and port.
                demux["program-number"] = prog;
                source["uri"] = address;
                // With an empty interface name, multicast-iface keeps its current value.
                if (networkname != "")
                {
                    source["multicast-iface"] = networkname;
                }
                // The ampersand is replaced first, so the & inside entities produced by the later
                // replacements is not escaped again. For example, <A&B> becomes &lt;A&amp;B&gt;.
                overlay["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
                overlay["font-desc"] = mviewfontfamily + ", " + fontsize;
                overlay["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
                overlay["draw-outline"] = ismviewoutline;
                overlay["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
                overlay["shaded-background"] = ismviewbg;
                // shading-value runs from 0 to 255, reached at mviewbgalpha 10; for example, 5
                // gives (int)127.5 = 127.
                overlay["shading-value"] = (int)(mviewbgalpha * 25.5);
                overlay["valignment"] = getvalign(valign);
                overlay["halignment"] = gethalign(halign);
                Gst.Element videoQueue = _pipeline.GetByName("video_queue");
                Gst.Element audioQueue = _pipeline.GetByName("audio_queue");
         
                // The demuxer adds one pad per elementary stream of the program. The first video
                // pad goes to video_queue and the first audio pad to audio_queue, setting isvideo
                // and isaudio; later pads of a kind already linked are left unlinked.
                demux.PadAdded += (o, args) =>
                      {
                          Caps c = args.NewPad.QueryCaps();
                          if (c == null)
                              return;

                          Structure s = c[0];
                          if (s.Name.Contains("video"))
                          {
                              isvideo = true;
                              Pad sinkpadvideo = videoQueue.GetStaticPad("sink");
                              if (sinkpadvideo.IsLinked)
                              {
                                  return;
                              }
                              args.NewPad.Link(sinkpadvideo);
                          }
                          else if (s.Name.Contains("audio"))
                          {
                              isaudio = true;
                              Pad sinkpadaudio = audioQueue.GetStaticPad("sink");
                              if (sinkpadaudio.IsLinked)
                              {
                                  return;
                              }
                              args.NewPad.Link(sinkpadaudio);
                          }
                      };
                // Once all pads are exposed, a program lacking audio or video turns the border
                // red, plays the long beep and mails which stream is missing. When both are
                // absent, only the no-audio mail is sent.
                demux.NoMorePadsEvent += (o, args) =>
                      {
                          if (!isaudio || !isvideo)
                          {
                              cl = Color.Red;
                              this.Invalidate();
                              Thread t = new Thread(PlayBeeplong);
                              t.Start();
                              if (enable_mail)
                              {
                                  if (!isaudio)
                                  {
                                      Thread t2 = new Thread(() => sendmail("Input has no audio signal "));
                                      t2.Start();
                                  }
                                  else if (!isvideo)
                                  {
                                      Thread t1 = new Thread(() => sendmail("Input has no Vidio signal"));
                                      t1.Start();
                                  }
                              }
                          }
                      };
                // A removed video or audio pad means the stream lost it: the matching flag is
                // cleared, the border goes red, the long beep plays and mail is sent if enabled.
                demux.PadRemoved += (o, args) =>
                {
                    if (!isexit)
                    {
                        Caps c = args.OldPad.QueryCaps();
                        if (c == null)
                            return;

                        Structure s = c[0];
                        if (s.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread t = new Thread(PlayBeeplong);
                            t.Start();
                            if (enable_mail)
                            {
                                Thread t1 = new Thread(() => sendmail("Input lost Vidio signal"));
                                t1.Start();
                            }
                        }
                        else if (s.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread t = new Thread(PlayBeeplong);
                            t.Start();
                            if (enable_mail)
                            {
                                Thread t1 = new Thread(() => sendmail("Input lost audio signal "));
                                t1.Start();
                            }
                        }
                    }
                };

                // If setting Playing fails outright, the method returns before the status file is
                // reset.
                StateChangeReturn ret = _pipeline.SetState(State.Playing);
                if (ret == StateChangeReturn.Failure)
                {
                    Console.WriteLine("Unable to set the pipeline to the playing state");
                    return;
                }
                // With alarms on, all four statuses start at "0"; with alarms off, they are
                // blanked.
                if (isalarm)
                {
                    changestatus(idx + 1, "0");
                }
                else
                {
                    changestatus(idx + 1, "");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to start the pipeline: " + ex.Message);
            }
        }
        /// <summary>
        /// Mutes this panel by finding the volume element by its vol name, and hides the speaker
        /// icon.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                Gst.Element vol = _pipeline.GetByName("vol");
                vol["mute"] = true;
                this.pic.Visible = false;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// A pad probe callback that only prints; returning Ok leaves the probe installed and lets
        /// data pass.
        /// </summary>
        private PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        /// <summary>
        /// Teardown order: isexit is set first so the handlers stop updating state, then the status
        /// file is blanked and the external process killed. The pipeline is then stepped down
        /// through Ready to Null and the main loop quit before the base Panel disposes. An
        /// exception at any step skips the remaining ones, base.Dispose included.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                isexit = true;
                changestatus(idx+1, "");
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                killmvc();
                videoPanel = null;
                audiometer = null;
                lbl1 = null;
                lbl2 = null;
                pic = null;
                _pipeline?.SetState(Gst.State.Ready);
                _pipeline?.SetState(Gst.State.Null);
                _mainLoop.Quit();

                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// A left click makes this the panel whose audio is heard: the parent Form19's stopaudio
        /// runs first, then this panel's volume is unmuted and the speaker icon shown. If the
        /// parent is not a Form19, the cast gives null, the call throws into the catch, and audio
        /// stays muted.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
                try
                {
                    Form19 mvform = (this.Parent) as Form19;
                    mvform.stopaudio();
                    Gst.Element vol = _pipeline.GetByName("vol");
                    vol["mute"] = false;
                    this.pic.Visible = true;

                }
                catch (Exception ex)
                {
                }
        }
        /// <summary>
        /// Mutes again and hides the icon; the context menu's Mute item uses this handler too.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
          
                try
                {
                    Gst.Element vol = _pipeline.GetByName("vol");
                    vol["mute"] = true;
                pic.Visible = false;
                }
                catch (Exception ex)
                {
                }
            
        }
        /// <summary>
        /// Toggles between filling the parent, with a 100-LED meter and this panel brought to the
        /// front, and the bounds and LED count saved by startview. Focus moves to videoPanel when
        /// enlarged, so its KeyDown sees Escape; the context menu's fullscreen item also uses this
        /// handler.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {

            try
            {
                if (!isfullscreen)
                {
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new Point(0, 0);
            
                    audiometer.LEDCount = 100;
                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();
            }
                else
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    audiometer.LEDCount=ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
            }
        }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Gives a form the full bounds of a screen; the Manual start position makes the form keep
        /// the location set here.
        /// </summary>
        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            form.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
        /// <summary>
        /// Escape only restores from fullscreen and does nothing otherwise.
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
        /// <summary>
        /// Raises a general stream error: a red border, the medium beep and, if mail is enabled, an
        /// alert.
        /// </summary>
        public void playerror(
            )
        {
            cl = Color.Red;
            this.Invalidate();
            Thread t = new Thread(PlayBeepmedium);
            t.Start();
            if (enable_mail)
            {
                Thread t2 = new Thread(() => sendmail("No Stream  or network error"));
                t2.Start();
            }
        }
        /// <summary>
        /// Console.Beep blocks for its whole duration, 2.5 s here, which is why callers start this
        /// on its own thread. A configured sound file plays through SoundPlayer.Play, which returns
        /// at once.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer simpleSound = new System.Media.SoundPlayer(sndfile);
                    simpleSound.Play();
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                Console.Beep(7000, 2500);
            }
        }
        /// <summary>
        /// Same as PlayBeep with a 4 s fallback tone; playerror uses it.
        /// </summary>
        private void PlayBeepmedium()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer simpleSound = new System.Media.SoundPlayer(sndfile);
                    simpleSound.Play();
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                Console.Beep(7000, 4000);
            }
        }
        /// <summary>
        /// Same as PlayBeep with a 10 s fallback tone, used for missing or lost audio and video
        /// pads.
        /// </summary>
        private void PlayBeeplong()
        {

            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer simpleSound = new System.Media.SoundPlayer(sndfile);
                    simpleSound.Play();
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                Console.Beep(7000, 10000);
            }
        }
        /// <summary>
        /// Paints cl as a 10-pixel frame inside the client area. A pen is centred on its line, so
        /// the rectangle is inset by half the width: for a 500 x 300 client area it is (5, 5, 490,
        /// 290), and the stroke covers 10 pixels in from each edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                int borderWidth = 10;
                int halfWidth = borderWidth / 2;
                using (Pen borderPen = new Pen(cl, borderWidth))
                {
                    e.Graphics.DrawRectangle(
                        borderPen,
                        new Rectangle(halfWidth, halfWidth, this.ClientSize.Width - borderWidth, this.ClientSize.Height - borderWidth)
                    );
                }
            }
        }
        /// <summary>
        /// Reads config\config.xml into a DataSet and takes each setting from a fixed column of the
        /// first row of the first table. A failure such as a missing column or an unparsable value
        /// stops at that column: fields assigned earlier keep their new values and later ones keep
        /// their old ones.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "config\\config.xml"))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "config\\config.xml");
                    enable_mail = Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString());
                    mail_from = ds.Tables[0].Rows[0][4].ToString();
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
                    // The thresholds are parsed as UInt32 and widened into the ulong fields.
                    blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][41].ToString());
                    freezetime= Convert.ToUInt32(ds.Tables[0].Rows[0][42].ToString());
                    audiotime= Convert.ToUInt32(ds.Tables[0].Rows[0][43].ToString());
                    isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
                }
            }

            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Appends one line per event to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt, so each day gets its
        /// own file. A line holds the timestamp, panel number idx + 1, stream address, channel name
        /// and message. If the Log folder does not exist, AppendAllText throws and the line is
        /// dropped silently.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                File.AppendAllText(
AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt",
DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", " + (idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// When the last input-error mail went out and when videoinputerror was last called. Both
        /// start at DateTime.MinValue, so the first call always sends.
        /// </summary>
        private DateTime mailsendvid;
        private DateTime lastcallvid;
        /// <summary>
        /// Throttles input-error mail. A call more than repeat_mail seconds after the previous one
        /// starts a new episode and mails at once. Closer calls continue the episode and mail only
        /// when 900 s have passed since the last mail. For example, with repeat_mail 30, alarms 61
        /// s apart each mail, while alarms 20 s apart mail once and then every 15 minutes.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallvid).TotalSeconds > this.repeat_mail)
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
            catch (Exception ex)
            {

            }
        }
        private DateTime mailsendaud;
        private DateTime lastcallaud;
        /// <summary>
        /// The same throttle for audio-loss mail, with its own timestamps so that the two kinds do
        /// not suppress each other.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                if (DateTime.Now.Subtract(lastcallaud).TotalSeconds > this.repeat_mail)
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
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Sends one alert over SMTP with SSL using the configured account. Recipients come from
        /// comma-separated lists, and each address is added separately, so a malformed or empty
        /// entry is skipped without failing the mail; this includes the single empty entry that an
        /// empty list splits into. The sender's own address is also added to To, and the subject
        /// carries the channel, address and error text.
        /// </summary>
        private void sendmail(String error
            )
        {
            try
            {
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(mail_from, "MV Multiview");
                string[] MultiTo = mail_to.Split(',');
                foreach (string email in MultiTo)
                {
                    try
                    {
                        mail.To.Add(new MailAddress(email));
                    }
                    catch (Exception ex) { }
                }
                string[] MultiCC = cc_to.Split(',');
                foreach (string email in MultiCC)
                {
                    try
                    {
                        mail.CC.Add(new MailAddress(email));
                    }
                    catch (Exception ex) { }
                }
                mail.To.Add(new MailAddress(mail_from));
                mail.Subject = this.channelname + " of " + this.udppath + " " + error;
                string body
                    = "<html>"
                        + "<Head></Head>"
                        + "<body style='width:100%;max-width:700px;margin:auto;'>"
                                 + "Dear Sir,<br/>"
                        + "</body>"
                    + "</html>";
                mail.BodyEncoding = Encoding.GetEncoding("utf-8");
                // The plain-text alternative is the HTML with every tag removed by a non-greedy
                // regex, so it reads just "Dear Sir,".
                AlternateView PlainView = AlternateView.CreateAlternateViewFromString(Regex.Replace(body, @"<(.|\n)*?>", string.Empty), null, "text/plain");
                AlternateView HtmlView = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                PlainView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                HtmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                mail.AlternateViews.Add(PlainView);
                mail.AlternateViews.Add(HtmlView);
                mail.IsBodyHtml = true;
                using SmtpClient smtp = new SmtpClient();
                smtp.Host = this.smtp_host;
                smtp.Port = this.smtp_port;
                smtp.Credentials = new System.Net.NetworkCredential(mail_from, mail_password);
                smtp.EnableSsl = true;
                smtp.Send(mail);
            }
            catch (Exception ex)
            {
            }
        }
        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// A right click builds a fresh context menu whose texts and icons follow the current
        /// fullscreen and alarm states. Its items reuse the double-click, reload, mute and alarm
        /// handlers, and the previous menu is disposed first so menus do not pile up.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastmenu?.Dispose();
                ContextMenuStrip m = lastmenu = new ContextMenuStrip();
                ToolStripMenuItem fullscreenItem = new ToolStripMenuItem();
                fullscreenItem.Name = "addToolStripMenuItem1";
                fullscreenItem.Size = new System.Drawing.Size(175, 24);
                if (isfullscreen)
                {
                    fullscreenItem.Text = "Exit FullScreen";
                    fullscreenItem.Image = gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    fullscreenItem.Text = "FullScreen";
                    fullscreenItem.Image = gstreamer15.Properties.Resources.fullscreen;
                }

                fullscreenItem.Click += new EventHandler(videoPanel_doubleClick);

                ToolStripMenuItem reloadItem = new ToolStripMenuItem();
                reloadItem.Name = "removeToolStripMenuItem1";
                reloadItem.Size = new System.Drawing.Size(175, 24);
                reloadItem.Text = "Reload";
                reloadItem.Image = gstreamer15.Properties.Resources.reload;
                reloadItem.Click += new EventHandler(reloadpanel);
                ToolStripMenuItem mute = new ToolStripMenuItem();
                mute.Name = "muteToolStripMenuItem1";
                mute.Size = new System.Drawing.Size(175, 24);
                mute.Text = "Mute";
                mute.Image = gstreamer15.Properties.Resources.mute;
                mute.Click += new EventHandler(pic_Click);
                ToolStripMenuItem alarmItem = new ToolStripMenuItem();
                alarmItem.Name = "alarmToolStripMenuItem1";
                alarmItem.Size = new System.Drawing.Size(175, 24);
                if(isalarm)
                {
                    alarmItem.Text = "Disable Alarm";
                    alarmItem.Image = gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarmItem.Text = "Enable Alarm";
                    alarmItem.Image = gstreamer15.Properties.Resources.enablealarm; 
                }
                alarmItem.Click += new EventHandler(alarm_Click);
                m.Items.AddRange(new ToolStripItem[] { fullscreenItem,reloadItem, mute,alarmItem });
                m.Name = "contextMenuStrip1";
                m.Size = new System.Drawing.Size(176, 104);
                m.Show(videoPanel, e.Location);
                m.Show(Cursor.Position);
            }
        }
        /// <summary>
        /// Stops the pipeline by going through Paused to Null, then hands the saved stream
        /// parameters, bounds, LED count and index to the parent Form19's reinitudp.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {
                _pipeline.SetState(State.Paused);
                _pipeline.SetState(Gst.State.Null);
                gstreamer15.Form19 mvform = (this.Parent) as gstreamer15.Form19;
                mvform.reinitudp(this.Name, udppath, channelname, prognumber, height, width, x, y, ledcount, false, ifaceip, ifacename, idx);
            }

            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Runs the same resize as the double-click handler, marshalled through Invoke, so a caller
        /// on another thread waits until the UI thread has applied it.
        /// </summary>
        public void gotofullscreen()
        {
            if (!isfullscreen)
            {
                this.Invoke((Action)(() =>
                {
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);

                    this.Location = new Point(0, 0);

                    audiometer.LEDCount = 100;
                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();
                }));
            }
            else
            {
                this.Invoke((Action)(() =>
            
           {
               this.Size = new Size(width, height);
               this.Location = new Point(x, y);
               audiometer.LEDCount = ledcount;
               lbl1.Focus();
               isfullscreen = false;
           }));
         }
        }
        /// <summary>
        /// Leaves fullscreen only if the panel is in it, again through Invoke.
        /// </summary>
        public void exitfullscreen()
        {
            if (isfullscreen)
            {
                this.Invoke((Action)(() =>
                
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }

          
        }
        /// <summary>
        /// Starts the process config\mvc.exe on the saved stream. It passes an input URL with fifo
        /// and overrun options, a map of the chosen program, and a filter chain of blackdetect and
        /// freezedetect, with the output sent to the null format. Double quotes are stripped from
        /// the address and interface so they cannot end the quoted -i argument early. stderr is
        /// read line by line into ffmpeg_ErrorDataReceived, and the process id is kept in procid.
        /// </summary>
        private void startalarm(string path, string progid, string netinterface, string videosrccodec)
        {
            string arguments = "";
            if (netinterface != "")
                arguments = "  -hide_banner -rtbufsize 50M  -nostats -buffer_size 9388608     -i \"" + (udppath ?? "").Replace("\"", "") + "?fifo_size=1000000&overrun_nonfatal=1&localaddr=" + (netinterface ?? "").Replace("\"", "") + "\" " + "-map 0:p:" + progid;
            else
                arguments = "   -hide_banner -rtbufsize 50M -nostats -buffer_size 9388608    -i \"" + (udppath ?? "").Replace("\"", "") + "?fifo_size=1000000&overrun_nonfatal=1\" " + "-map 0:p:" + progid;
            arguments += " -vf \"blackdetect=d=2:pix_th=0.00,metadata=print:key=lavfi.black_start,blackdetect=d=2:pix_th=0.00,metadata=print:key=lavfi.black_end,freezedetect = n = -65dB: d = 5\"" + "   -f null -";
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = AppDomain.CurrentDomain.BaseDirectory + "config\\mvc.exe";
            info.CreateNoWindow = true;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.Arguments = arguments;
            info.WindowStyle = ProcessWindowStyle.Hidden;

            Process ffmpeg = new Process();
            ffmpeg.EnableRaisingEvents = true;
            ffmpeg.ErrorDataReceived += new DataReceivedEventHandler(ffmpeg_ErrorDataReceived);
            ffmpeg.Exited += new System.EventHandler(myProcess_Exited);
            ffmpeg.StartInfo = info;
            ffmpeg.Start();
            ffmpeg.BeginErrorReadLine();
            procid = ffmpeg.Id;

        }
        private void myProcess_Exited(object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Scans each stderr line for the detector markers. Freeze start and end toggle the FREEZE
        /// FRAME label, beep, log and status as the bus path does, and black start and end do the
        /// same for BLACK FRAME. Unlike the bus path there is no latch, so each marker line acts on
        /// its own. When the stream closes, Data is null and the resulting exception lands in the
        /// outer catch.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
                {
                    if (!isexit)
                    {
                        Thread t = new Thread(PlayBeep);
                        t.Start();
                        if (islog)
                        {
                            Thread t1 = new Thread(() => writelog("Freeze Start"));
                            t1.Start();
                        }
                        try
                        {
                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke((MethodInvoker)delegate { llb2.Visible = true; });
                            }
                            else
                            {
                                llb2.Visible = true;
                            }
                        }
                        catch (Exception ex)
                        { }
                        changesetting(idx + 1, "freeze_status", "1");
                    }

                }
                else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
                {
                    if (!isexit)
                    {
                        if (islog)
                        {
                            Thread t1 = new Thread(() => writelog("Freeze End"));
                            t1.Start();
                        }
                        try
                        {
                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke((MethodInvoker)delegate { llb2.Visible = false; });
                            }
                            else
                            {
                                llb2.Visible = false;
                            }
                            changesetting(idx + 1, "freeze_status", "0");
                        }
                        catch (Exception ex)
                        { }
                    }
                }
                // The black checks are separate ifs from the freeze branch, so a line carrying
                // both a freeze and a black marker acts on both.
                if (e.Data.Contains("lavfi.black_start"))
                {
                    Thread t = new Thread(PlayBeep);
                    t.Start();
                    if (islog)
                    {
                        Thread t1 = new Thread(() => writelog("Black Start"));
                        t1.Start();
                    }
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke((MethodInvoker)delegate { llb1.Visible = true; });
                        }
                        else
                        {
                            llb1.Visible = true;
                        }
                        changesetting(idx + 1, "black_status", "1");
                    }
                    catch (Exception ex)
                    { }
                }
                if (e.Data.Contains("lavfi.black_end"))
                {
                    if (islog)
                    {
                        Thread t1 = new Thread(() => writelog("Black End"));
                        t1.Start();
                    }
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke((MethodInvoker)delegate { llb1.Visible = false; });
                        }
                        else
                        {
                            llb1.Visible = false;
                        }
                        changesetting(idx + 1, "black_status", "0");
                    }
                    catch (Exception ex)
                    { }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Kills the process recorded in procid. If it has already exited or none was started, the
        /// lookup or Kill throws and the exception is ignored.
        /// </summary>
        private void killmvc()
        {
            try
            {
                Process pidproc = Process.GetProcessById(procid);
                pidproc.Kill();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Works as a watchdog: while not exiting and once a process has been started, looking it
        /// up by id throws after it has exited. That exception is what restarts it through
        /// startalarm with the saved stream, program and interface address.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit && procid != 0)
                {
                    Process pidproc = Process.GetProcessById(procid);
                    pidproc.Dispose();
                }
            }
            catch (Exception ex)
            {
                startalarm(udppath, prognumber.ToString(), ifaceip, "");
            }
        }
        /// <summary>
        /// Toggles alarms at run time. Both directions reset the black and freeze run starts and
        /// latches, so the next run is measured from scratch, and switch videoanalyse messages on
        /// or off. Turning alarms off also hides both warning labels and blanks the status file.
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
                    Gst.Element videoanalyse = _pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = false;
                }
                else
                {
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    Gst.Element videoanalyse = _pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Draws the word Sample in red at (10, 10) with the panel's font.
        /// </summary>
        private void vidpan_Paint(object sender, PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, "Sample",
                        this.Font, new Point(10, 10), Color.Red);
        }

        /// <summary>
        /// Sets one status key in web\App_Data\&lt;id&gt;.json and rewrites the file indented;
        /// callers pass idx + 1, so panel 0 writes 1.json. Nothing is created if the file is
        /// missing, and read, parse or write errors are ignored.
        /// </summary>
        private void changesetting(int id,string type,string status)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                if (File.Exists(filePath))
                {


                    string json = File.ReadAllText(filePath);
                    // Deserialising without a target type gives a JObject for a JSON object, and
                    // its indexer adds the key if it is absent or replaces its value.
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj[type] = status;

                    json = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(filePath, json);
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Writes the same value to all four status keys to reset the panel: "0" when monitoring
        /// starts with alarms on, and "" when alarms are off or the panel is disposed.
        /// </summary>
        private void changestatus(int id, string status)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                if (File.Exists(filePath))
                {


                    string json = File.ReadAllText(filePath);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;

                    json = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(filePath, json);
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Maps the configured vertical alignment name to the textoverlay valignment value: top 2,
        /// center 4, bottom 1, baseline 0. Matching is case-sensitive, so Top or any unknown name
        /// falls back to 2, the same as top.
        /// </summary>
        private int getvalign(string v)
        {
            int align = 2;
            switch (v)
            {
                case "top":
                    align = 2;
                    break;
                case "center":
                    align = 4;
                    break;
                case "bottom":
                    align = 1;
                    break;
                case "baseline":
                    align = 0;
                    break;
                default:
                    align = 2;
                    break;

            }
            return align;
            
        }
        /// <summary>
        /// The horizontal counterpart: left 0, center 1, right 2, and any other name gives 0, like
        /// left.
        /// </summary>
        private int gethalign(string v)
        {
            int align = 0;
            switch (v)
            {
                case "left":
                    align = 0;
                    break;
                case "center":
                    align = 1;
                    break;
                case "right":
                    align = 2;
                    break;
                default:
                    align =0;
                    break;

            }
            return align;

        }

    }
}
