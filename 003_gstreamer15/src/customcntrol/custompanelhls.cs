/*
 * Shows one HLS stream inside a WinForms panel and watches it for faults in the signal. The
 * constructor reads config\config.xml and builds a GStreamer pipeline whose bus is served by a
 * GLib main loop on its own thread; startview then points the HTTP source at a URL and starts
 * playback. Bus messages drive the alarms: level peaks for audio loss, videoanalyse luma for black
 * and frozen picture, and errors for timed retries and a rebuild through the parent Form19. Each
 * alarm can turn the border red, beep on a worker thread, append to a daily log, send mail, and
 * write a status field into web\App_Data\<panel number>.json under one lock shared by every panel.
 */
using Gst;
using Gst.Video;
using GtkSharp.GstreamerSharp;
using System;
using System.Data;

using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using gstreamer15;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Media;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
namespace customcntrol
{
    /// <summary>
    /// A bordered panel that holds the video surface, a two-band peak meter, two rotated labels
    /// with raw peak values, two hidden alarm banners and a speaker icon. Its fields are touched
    /// from the UI thread, the GLib loop thread that runs OnBusMessage, GStreamer streaming
    /// threads, and short-lived worker threads for beeps, mail and logging.
    /// </summary>
    internal class custompanelhls : Panel
    {
        string path = AppDomain.CurrentDomain.BaseDirectory + "config";
        /// <summary>
        /// Number of delayed Ready-to-Playing restarts OnBusMessage tries on errors before it hands
        /// the panel to the parent to be rebuilt.
        /// </summary>
        private const int MaxRetry = 3;
        private bool enable_mail = false;
        private string mail_from = "";
        private string mail_password = "";
        private string smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "";
        private string cc_to = "";
        /// <summary>
        /// Seconds. videoinputerror and audioinputerror send mail at once when two alarms are
        /// further apart than this.
        /// </summary>
        private int repeat_mail = 30;
        /// <summary>
        /// Stream URL given to startview. It is also used in mail subjects, log lines, the analyser
        /// process and reinithls.
        /// </summary>
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        /// <summary>
        /// Border colour drawn by OnPaint: green normally, red while an alarm stands.
        /// </summary>
        private Color cl = Color.Green;
        private int audiocnt = 0;
        /// <summary>
        /// Counts GstUDPSrcTimeout messages since the last video alarm. Because it starts above the
        /// limit of 60, the first timeout always raises an alarm.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
        /// <summary>
        /// Size and position saved by startview. Leaving fullscreen restores the panel to them, and
        /// reinithls receives them.
        /// </summary>
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        /// <summary>
        /// LED count of the meter in normal view. Fullscreen raises it to 100 and later restores
        /// this value.
        /// </summary>
        private int ledcount = 0;
        /// <summary>
        /// Set when the decoder exposes an audio or video pad and cleared when such a pad is
        /// removed. The NoMorePads handlers raise an alarm if either flag is still false.
        /// </summary>
        private bool isaudio = false;
        private bool isvideo = false;
        /// <summary>
        /// Set first in Dispose. Bus, pad and analyser handlers check it so they stop raising
        /// alarms while the panel closes.
        /// </summary>
        private bool isexit = false;
        private bool istranscode = false;
        /// <summary>
        /// Caps chain spliced into the video branch of CreatePipeline. It stays empty unless
        /// transcoding is enabled.
        /// </summary>
        private string trans = "";
        /// <summary>
        /// Latches that limit each black or freeze stretch to one start event and one end event.
        /// </summary>
        private bool isblack = false;
        private bool isfreeze = false;
        private Panel videoPanel;
        /// <summary>
        /// Native window handle of videoPanel. It is read in the constructor so OnBusSyncMessage
        /// can pass it to the video sink from a streaming thread without touching the control.
        /// </summary>
        private IntPtr _videoPanelHandle;
        private Pipeline _pipeline;
        public Ernzo.WinForms.Controls.PeakMeterCtrl audiometer;
        Thread _mainGlibThread;
        GLib.MainLoop _mainLoop;
        DateTime mailsendvid;
        DateTime lastcallvid;
        DateTime mailsendaud;
        DateTime lastcallaud;
        customlbl lbl1;
        customlbl lbl2;
        private string sndfile = "";
        /// <summary>
        /// Running-time stamps, in nanoseconds, at which the current black and silent stretches
        /// began. Zero means no stretch is being timed.
        /// </summary>
        private ulong oldblacktime = 0;
        private ulong oldaudiotime = 0;
        /// <summary>
        /// Luma average at the start of the current still stretch. It is the reference for the
        /// freeze test, not the previous frame's value.
        /// </summary>
        decimal lumaold = 0;
        private ulong oldlumatime = 0;
        /// <summary>
        /// Counts black lines from the external analyser between repeated beeps.
        /// </summary>
        int blackcnt = 0;
        /// <summary>
        /// Seconds a black, frozen or silent stretch must exceed before it raises an alarm.
        /// loadsetting may replace these defaults.
        /// </summary>
        private ulong blacktime = 5;
        private ulong freezetime = 5;
        private ulong audiotime = 5;
        /// <summary>
        /// When true, the videoanalyse element posts luma messages, so black and freeze detection
        /// runs. CreatePipeline reads it, and alarm_Click toggles it at run time.
        /// </summary>
        public bool isalarm = false;
        private System.ComponentModel.IContainer components = null;
        PictureBox pic;
        private string fontsize = "20";
        /// <summary>
        /// Background opacity on a 0 to 10 scale. startview multiplies it by 25.5 to get the
        /// overlay's shading value.
        /// </summary>
        private int mviewbgalpha = 5;
        private bool ismviewbg = false;
        private bool ismviewoutline = false;
        private string valign = "top";
        private string halign = "left";
        /// <summary>
        /// Process id of the external analyser started by startalarm. killmvc and tmr_clock_Tick
        /// use it.
        /// </summary>
        private int procid = 0;
        private bool isdeinterlace = false;
        private string mviewfontfamily;
        private string mviewfontcolor;
        private string mviewoutlinecolor;
        private bool islog = false;
        /// <summary>
        /// Zero-based panel index from startview. Status files and log lines use idx + 1, so the
        /// default of -1 maps to 0.json.
        /// </summary>
        int idx = 0;
        private bool isaudioloss = false;
        private string deinter = "";
        Label llb1;
        Label llb2;
        /// <summary>
        /// Order matters here. The child controls must exist before the meter starts. Settings must
        /// load before trans is built and before CreatePipeline reads isalarm, ismviewbg and
        /// isdeinterlace. GStreamer is initialised before any element is made, and the panel handle
        /// is cached before the pipeline can ask for a window. The pipeline is built but not
        /// played; startview or startviewinit starts it.
        /// </summary>
        public custompanelhls()
        {

            InitializeComponent();
            audiometer.Start(83);
            loadsetting();
            // Drops video to 12 frames per second and scales it to 352x288 before display. The
            // chain is placed right after the first queue of the video branch.
            if (istranscode == true) trans = "! videorate ! video/x-raw,framerate=12/1 !  videoscale ! video/x-raw,width=352,height=288";
            Gst.Application.Init();
            ObjectManager.Initialize();
            _videoPanelHandle = videoPanel.Handle;
            InitGStreamerPipeline();
            this.DoubleBuffered = true;
            
        }
        /// <summary>
        /// Starts a GLib main loop on a dedicated thread, builds the pipeline, and connects two bus
        /// paths. The synchronous SyncMessage event runs on the posting streaming thread and serves
        /// only the window-handle request. The asynchronous watch is dispatched by the main loop to
        /// OnBusMessage.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            _mainLoop = new GLib.MainLoop();
            // This is a foreground thread, so it keeps running until Dispose calls _mainLoop.Quit
            // and Run returns.
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();
            _pipeline = CreatePipeline("camera-pipeline");
            if (_pipeline == null) Console.WriteLine("Pipeline could not be created");
            // SyncMessage events fire only after sync emission has been enabled on the bus.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddWatch(OnBusMessage);
        }
        int retryCount = 0;
        /// <summary>
        /// Handles each asynchronous bus message on the GLib loop thread. EOS and StreamStart
        /// manage playback, Error drives the retry ladder, and Element messages carry the audio
        /// level and video luma data behind the alarms.
        /// </summary>
        private bool OnBusMessage(object o, global::Gst.Message message)
        {
            global::Gst.Element srcElement = message.Src as global::Gst.Element;
            switch (message.Type)
            {
                case global::Gst.MessageType.Eos:
                    Console.WriteLine("EOS");
                    // End of stream is answered by cycling Paused then Playing, so the pipeline
                    // resumes instead of staying stopped.
                    _pipeline.SetState(State.Paused);
                    _pipeline.SetState(State.Playing);
                    break;
                case global::Gst.MessageType.StreamStart:
                    // A new stream has started, so the error ladder begins again and the panel's
                    // io_status is cleared to 0.
                    retryCount = 0;
                    changesetting(idx+1, "io_status", "0");
                    break;
                case global::Gst.MessageType.Error:
                    // ParseError yields the GLib error and the optional debug text. Both are
                    // printed before the retry ladder runs.
                    message.ParseError(out var err, out var debug);
                    Utils.PrintErr(
                            $"Error received from element {message.Src.Name}: {err.Message}");
                    Utils.PrintErr(
                        $"Debugging information {debug ?? "(none)"}");
                    Console.WriteLine(err.Message);
                    // Each error first cycles the pipeline at once. The retry count then decides
                    // what happens next. Errors 1 to 3 each schedule a Ready then Playing restart
                    // 3 s later. The fourth error resets the count and schedules a rebuild. A
                    // StreamStart between errors puts the count back to 0.
                    _pipeline.SetState(State.Paused);
                    _pipeline.SetState(State.Playing);
                    if (retryCount < MaxRetry)
                    {
                        retryCount++;
                        Console.WriteLine($"Retry {retryCount}");
                        // Runs on a thread pool thread, so the 3 s wait does not block the GLib
                        // loop.
                        Task.Run(async () =>
                        {
                            await Task.Delay(3000);
                            _pipeline.SetState(State.Ready);
                            _pipeline.SetState(State.Playing);
                        });
                    }
                    else
                    {
                        retryCount = 0;
                        // After 3 s the pipeline goes to Null, and the parent Form19 rebuilds the
                        // panel from the saved URL, name, size, position and LED count, with true
                        // and idx as the last two arguments. io_status is set to 1 first unless
                        // the panel is closing.
                        Task.Run(async () =>
                        {
                            await Task.Delay(3000);
                            if (!isexit) {
                                changesetting(idx + 1, "io_status", "1");
                            }
                            _pipeline.SetState(State.Null);
                            Form19 parent = this.Parent as Form19;
                            parent.reinithls(this.Name, udppath, channelname,
                                    height, width, x, y, ledcount, true, idx);
                               
                        });
                    }
                    break;
                case MessageType.Element:
                    // The level element posts a structure named level whose peak field holds one
                    // dB value per channel. isexit stops meter updates during Dispose.
                    if (message.Structure.Name == "level" && !isexit)
                    {
                        try {
                            Gst.Structure structure = message.Structure;
                            GLib.Value lvl_values = structure.GetValue("peak");

                            // More than one value means at least two channels. The first two feed
                            // the two labels and the two meter bands.
                            if (lvl_values.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)lvl_values.Val).Count > 1)
                            {
                                GLib.ValueArray arr = (GLib.ValueArray)lvl_values.Val;
                                lbl1.NewText = ((GLib.Value)arr[0]).Val.ToString();
                                lbl2.NewText = ((GLib.Value)arr[1]).Val.ToString();
                                // A dB peak becomes a percentage of full scale by 10^(dB/20)*100.
                                // For example, 0 dB gives 100, -6 dB about 50, and -40 dB exactly
                                // 1. Only the left value decides the silence test below.
                                double l = Math.Pow(10, ((double)((GLib.Value)arr[0]).Val) / 20) * 100;
                                double r = Math.Pow(10, ((double)((GLib.Value)arr[1]).Val) / 20) * 100;

                                int[] lvl = new int[2];
                                lvl[0] = (int)l;
                                lvl[1] = (int)r;

                                try
                                {
                                    audiometer.SetData(lvl, 0, lvl.Length);
                                    // A value below 1 percent, that is a left peak under -40 dB,
                                    // counts as silence. The first silent message stamps
                                    // oldaudiotime from the message's timestamp field, read
                                    // through its string form as nanoseconds.
                                    if (l < 1)
                                    {
                                        ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }

                                        // Timestamps are in nanoseconds. Integer division by 1e9
                                        // gives whole seconds, and the test is strict. So with
                                        // audiotime = 5, a 5.9 s silence gives 5 and does not
                                        // alarm, while 6.0 s gives 6 and does. isaudioloss makes
                                        // the alarm fire only once per silent stretch.
                                        if ((((timestamp - oldaudiotime) / 1000000000)) > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            this.Invalidate();
                                            Thread beep = new Thread(PlayBeep);
                                            beep.Start();
                                            if (islog == true)
                                            {
                                                Thread logthread = new Thread(() => writelog("Audio Loss"));
                                                logthread.Start();
                                            }
                                            if (enable_mail == true)
                                            {
                                                Thread th = new Thread(() => audioinputerror());
                                                th.Start();
                                            }
                                            // Marks the panel's audio_status as 1 in its status
                                            // file.
                                            changesetting(idx+1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        // A louder message ends the silence. The border returns to
                                        // green only once the left band is at least 2 after
                                        // truncation. A peak between -40 dB and about -34 dB
                                        // therefore resets the timer but leaves a red border red.
                                        if (cl == Color.Red)
                                        {
                                            if (lvl[0] > 1)
                                            {
                                                cl = Color.Green;
                                                this.Invalidate();
                                            }

                                        }
                                        // A nonzero oldaudiotime marks a timed stretch. The reset
                                        // and the audio_status write therefore happen once each
                                        // time sound returns, not on every loud message.
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx+1, "audio_status", "0");
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            else
                            {
                                // This branch handles a one-channel (mono) peak array. Its value
                                // is used as a single band, and the right label shows "No
                                // Audio".
                                GLib.ValueArray arr = (GLib.ValueArray)lvl_values.Val;
                                lbl1.NewText = ((GLib.Value)arr[0]).Val.ToString();
                                lbl2.NewText = "No Audio";
                                double l = Math.Pow(10, ((double)((GLib.Value)arr[0]).Val) / 20) * 100;
                                int[] lvl = new int[1];
                                lvl[0] = (int)l;
                                try
                                {
                                    audiometer.SetData(lvl, 0, lvl.Length);
                                    // The silence timer, the once-per-stretch latch and the
                                    // recovery steps match the stereo branch and share
                                    // oldaudiotime and isaudioloss with it.
                                    if (l < 1)
                                    {
                                        ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }

                                        if ((((timestamp - oldaudiotime) / 1000000000)) > audiotime && !isaudioloss)
                                        {

                                            isaudioloss = true;
                                            cl = Color.Red;
                                            this.Invalidate();
                                            Thread beep = new Thread(PlayBeep);
                                            beep.Start();
                                            if (islog == true)
                                            {
                                                Thread logthread = new Thread(() => writelog("Audio Loss"));
                                                logthread.Start();
                                            }
                                            if (enable_mail == true)
                                            {
                                                Thread th = new Thread(() => audioinputerror());
                                                th.Start();
                                            }
                                            changesetting(idx+1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        if (cl == Color.Red)
                                        {
                                            if (lvl[0] > 1)
                                            {
                                                cl = Color.Green;
                                                this.Invalidate();
                                            }

                                        }
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx+1, "audio_status", "0");
                                        }
                                    }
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
                    // A structure named GstUDPSrcTimeout is treated as lost input, and io_status
                    // is set to 1 on each one.
                    if (message.Structure.Name == "GstUDPSrcTimeout")
                    {
                        if (!isexit)
                        {
                            try
                            {


                                videocnt++;
                                // An alarm fires on the first timeout while the border is green.
                                // Otherwise it fires only after 60 more timeouts, so a long outage
                                // repeats the beep, log and mail at that spacing. After an alarm
                                // videocnt is 0; the 61st following timeout raises it to 61, which
                                // exceeds 60 and raises the alarm again.
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;
                                    cl = Color.Red;
                                    this.Invalidate();
                                    Thread beep = new Thread(PlayBeep);
                                    beep.Start();
                                    if (islog == true)
                                    {
                                        Thread logthread = new Thread(() => writelog("IO Error"));
                                        logthread.Start();
                                    }
                                    if (enable_mail == true)
                                    {
                                        Thread th = new Thread(() => videoinputerror());
                                        th.Start();
                                    }
                                }
                                changesetting(idx+1, "io_status", "1");

                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }

                    else if (message.Structure.Name == "GstVideoAnalyse")
                    {
                        // These messages arrive only while videoanalyse has message set to true,
                        // which isalarm and alarm_Click control. The luma average drives both the
                        // black test and the freeze test.
                        Gst.Structure structure = message.Structure;
                        decimal l = Convert.ToDecimal(structure.GetValue("luma-average").Val);
                        decimal v = Convert.ToDecimal(structure.GetValue("luma-variance").Val);

                        // A luma average under 0.064 counts as a black frame. Timing works like
                        // the audio test: with blacktime 5, frames stamped up to 5.9 s after the
                        // first black one give 5 whole seconds and no alarm. The first frame at
                        // 6.0 s or later gives 6 and raises Black Start once.
                        if (l < 0.064m)
                        {

                            ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                            if (oldblacktime == 0)
                            {
                                oldblacktime = timestamp;
                            }

                            if ((((timestamp - oldblacktime) / 1000000000)) > blacktime && !isblack)
                            {
                                isblack = true;
                                Thread beep = new Thread(PlayBeep);
                                beep.Start();
                                if (islog == true)
                                {
                                    Thread logthread = new Thread(() => writelog("Black Start"));
                                    logthread.Start();
                                }
                                try
                                {

                                    // OnBusMessage runs on the GLib loop thread, so the banner is
                                    // changed through Invoke when the label belongs to another
                                    // thread.
                                    if (llb1.InvokeRequired)

                                    {

                                        llb1.Invoke(new MethodInvoker(delegate {
                                            llb1.Visible = true;

                                        }));

                                    }
                                    else

                                    {

                                        llb1.Visible = true;

                                    }
                                    changesetting(idx+1, "black_status", "1");

                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        else
                        {
                            // Any brighter frame ends the timing. The Black End log line and
                            // black_status 0 follow only if a Black Start had been raised.
                            if (oldblacktime != 0)
                            {
                                oldblacktime = 0;
                                if (isblack)
                                {
                                    isblack = false;
                                    if (islog == true)
                                    {
                                        Thread logthread = new Thread(() => writelog("Black End"));
                                        logthread.Start();
                                    }
                                    try
                                    {

                                        if (llb1.InvokeRequired)

                                        {

                                            llb1.Invoke(new MethodInvoker(delegate {
                                                llb1.Visible = false;

                                            }));

                                        }
                                        else

                                        {
                                            llb1.Visible = false;

                                        }
                                        changesetting(idx+1, "black_status", "0");

                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }
                            }
                        }
                        // Frozen means the luma average stays within 0.00003 of lumaold. lumaold
                        // is refreshed only when this test fails, so the comparison is against the
                        // start of the still stretch. For example, with lumaold at 0.5, frames of
                        // 0.50001 and 0.50002 both count as frozen, while 0.50004 differs by
                        // 0.00004 and becomes the new reference. A steady black picture passes
                        // both this test and the black test.
                        if (lumaold == l || Math.Abs(l - lumaold) < 0.00003m)
                        {
                            ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                            if (oldlumatime == 0)
                            {
                                oldlumatime = timestamp;
                            }

                            // Freeze needs more than freezetime whole seconds of near-constant
                            // luma. isfreeze keeps it to a single alarm until the picture changes
                            // again.
                            if ((((timestamp - oldlumatime) / 1000000000)) > freezetime && !isfreeze)
                            {
                                isfreeze = true;
                                Thread beep = new Thread(PlayBeep);
                                beep.Start();
                                if (islog == true)
                                {
                                    Thread logthread = new Thread(() => writelog("Freeze Start"));
                                    logthread.Start();
                                }
                                try
                                {

                                    if (llb2.InvokeRequired)

                                    {

                                        llb2.Invoke(new MethodInvoker(delegate {
                                            llb2.Visible = true;

                                        }));

                                    }
                                    else

                                    {

                                        llb2.Visible = true;

                                    }


                                }
                                catch (Exception ex)
                                {

                                }
                                changesetting(idx+1, "freeze_status", "1");

                            }
                        }
                        else
                        {
                            // The picture moved, so the new reference is stored and any freeze
                            // stretch is closed.
                            lumaold = l;
                            if (oldlumatime != 0)
                            {
                                oldlumatime = 0;
                                if (isfreeze)
                                {
                                    isfreeze = false;
                                    if (islog == true)
                                    {
                                        Thread logthread = new Thread(() => writelog("Freeze End"));
                                        logthread.Start();
                                    }
                                    try
                                    {

                                        if (llb2.InvokeRequired)

                                        {

                                            llb2.Invoke(new MethodInvoker(delegate {
                                                llb2.Visible = false;

                                            }));

                                        }
                                        else

                                        {

                                            llb2.Visible = false;

                                        }



                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    changesetting(idx+1, "freeze_status", "0");
                                }
                            }
                        }
                    }
                    break;
                case global::Gst.MessageType.Tag:
                    break;

            }
            // Returning true keeps this watch attached to the bus.
            return true;
        }

        /// <summary>
        /// Runs synchronously on the streaming thread that posts the message, before the sink opens
        /// a window of its own. For the prepare-window-handle request, it finds the element that
        /// implements the video overlay interface, points it at videoPanel's handle, and lets it
        /// handle events. Every other sync message returns at once.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Gst.Bus bus = o as Gst.Bus;
            global::Gst.Message msg = args.Message;
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg)) return;

            Element src = msg.Src as Element;

            if (src == null) return;

            // The search starts from the whole pipeline rather than the posting element, so the
            // first overlay-capable element in the bin is used.
            src = _pipeline;
            var element = (src as global::Gst.Bin)?.GetByInterface(VideoOverlayAdapter.GType);
            if (element == null) Console.WriteLine("Overlay is null");
            var overlay = new VideoOverlayAdapter(element.Handle)
            {
                WindowHandle = _videoPanelHandle
            };

            overlay.HandleEvents(true);
        }

        /// <summary>
        /// Builds and lays out the child controls in code. The meter sits at the right edge and
        /// stretches vertically, and videoPanel fills the rest. lbl1 and lbl2 show raw peak values
        /// rotated -90 degrees above the meter, llb1 and llb2 are the hidden BLACK FRAME and FREEZE
        /// FRAME banners, and pic is the hidden speaker icon. The banners and the icon are brought
        /// to the front so they draw over the video. Click, double-click, mouse-up and key handlers
        /// on videoPanel drive audio selection, fullscreen and the context menu.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();

            this.lbl1 = new customlbl();
            this.lbl2 = new customlbl();
            this.pic = new PictureBox();
            llb1 = new Label();
            llb2 = new Label();
            SuspendLayout();
            // audiometer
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
            this.audiometer.Location = new System.Drawing.Point(503, 53);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 290);
            this.audiometer.TabIndex = 49;

            // videoPanel
            this.videoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.videoPanel.BorderStyle = BorderStyle.None;
            this.videoPanel.Location = new System.Drawing.Point(10, 10);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(492, 334);
            this.videoPanel.TabIndex = 6;
            this.videoPanel.Click += new System.EventHandler(this.videoPanel_Click);
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            this.videoPanel.MouseUp += new MouseEventHandler(this.videoPanel_CellMouseUp);
            // lbl1
            this.lbl1.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor = Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new System.Drawing.Size(25, 80);
            this.lbl1.Location = new System.Drawing.Point(490, 12);

            this.lbl2.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new System.Drawing.Size(25, 80);
            this.lbl2.Location = new System.Drawing.Point(503, 12);

            llb1 = new Label();
            this.llb1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb1.ForeColor = Color.Red;
            this.llb1.BackColor = Color.Blue;
            this.llb1.AutoSize = true;
            this.llb1.Padding = new Padding(6);
            this.llb1.Width = this.Width;
            this.llb1.Height = 50;
            this.llb1.Location = new System.Drawing.Point(this.Width / 2, this.Height / 2);
            this.llb1.TextAlign = ContentAlignment.MiddleCenter;
            this.llb1.Text = "BLACK FRAME";
            this.llb1.Visible = false;

            llb2 = new Label();
            this.llb2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb2.ForeColor = Color.Red;
            this.llb2.BackColor = Color.Blue;
            this.llb2.AutoSize = true;
            this.llb2.Padding = new Padding(6);
            this.llb2.Width = this.Width;
            this.llb2.Height = 50;
            this.llb2.Location = new System.Drawing.Point(0, 0);
            this.llb2.TextAlign = ContentAlignment.MiddleCenter;
            this.llb2.Text = "FREEZE FRAME";
            this.llb2.Visible = false;

            this.pic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)
              | System.Windows.Forms.AnchorStyles.Left));
            this.pic.BackgroundImage = global::gstreamer15.Properties.Resources.audio;
            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);

            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);
           
            this.BackColor = System.Drawing.SystemColors.Control;
           
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.audiometer);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.lbl2);
         
            this.Controls.Add(this.llb1);
            this.Controls.Add(this.llb2);

            this.Controls.Add(this.pic);
            llb1.BringToFront();
            llb2.BringToFront();
            this.pic.BringToFront();
           
            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
          videoPanel.KeyDown += new KeyEventHandler(videoPanel_KeyDown);
            ResumeLayout(false);

        }
        /// <summary>
        /// Builds the playing pipeline from a launch string. The source named udp has no location
        /// yet; startview sets it. hlsdemux feeds a queue limited only by 5 s of data, since 0
        /// turns off its buffer and byte limits, and then decodebin named decoder. Video runs
        /// through trans, videoconvert, videoanalyse and textoverlay txt into the sink chain in
        /// deinter. Audio, reached through decoder., runs through level and the muted volume vol.
        /// Later code looks up udp, txt, decoder, vol and videoanalyse by name.
        /// </summary>
        public Pipeline CreatePipeline(string name)
        {
            string alarm = "false";
            // The videoanalyse message property is set from isalarm, so with alarms off no luma
            // messages reach OnBusMessage.
            if (isalarm)
            {
                alarm = "true";
            }
            else
            {
                alarm = "false";
            }
            deinter = "";
            // A shaded background or deinterlacing adds a videoconvert and forces BGRA before
            // d3dvideosink, and deinterlacing also inserts deinterlace method=10 ahead of the
            // caps. Without either, textoverlay links straight to the sink.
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
            return (Pipeline)Parse.Launch("souphttpsrc is-live=true name=udp  timeout=30 ! hlsdemux  async-handling=true ! queue max-size-buffers=0 max-size-bytes=0 max-size-time=5000000000 ! decodebin name=decoder ! queue " + trans + "  ! videoconvert ! videoanalyse name=videoanalyse message=" + alarm + "  ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 20\"  draw-outline=true " + deinter + " decoder. ! queue !  audioconvert ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink");
        }
        /// <summary>
        /// Builds a similar pipeline element by element. The HTTP source feeds hlsdemux, whose
        /// runtime pad links to decodebin dv. Video goes through a queue, videorate at 13 frames
        /// per second, videoscale to 480x270, videoconvert and a top-left textoverlay to
        /// d3dvideosink. Audio goes through a queue, audioconvert, level and a muted volume to
        /// autoaudiosink. The method returns null as soon as an element is missing or a link fails.
        /// </summary>
        public Pipeline CreatePipelinenew(string name)
        {
           
            var udpsrc = ElementFactory.Make("souphttpsrc", "udp");
            udpsrc["is-live"] = true;
            // A retries value of -1 lets souphttpsrc retry without limit, and keep-alive reuses
            // the connection between requests.
            udpsrc["retries"] = -1;
            udpsrc["keep-alive"] = true;
            var videoQueue = ElementFactory.Make("queue", "video_queue");
            var videoQueue1 = ElementFactory.Make("queue", "video_queue1");
            var dv = ElementFactory.Make("decodebin", "dv");
            var vrate = ElementFactory.Make("videorate", "vr");
            var convert = ElementFactory.Make("videoconvert", "csp");
            var demux = ElementFactory.Make("hlsdemux", "demux");
            var videosink = ElementFactory.Make("d3dvideosink", "autovideosink");
            var videoscale = ElementFactory.Make("videoscale", "vscale");
            var audioQueue = ElementFactory.Make("queue", "audio_queue");
            var deca = ElementFactory.Make("decodebin", "adec");
            var audioQueue1 = ElementFactory.Make("queue", "audio_queue1");
            var aconv = ElementFactory.Make("audioconvert", "acv");
            var lvl = ElementFactory.Make("level", "lvl");
            lvl["message"] = true;
            var vol = ElementFactory.Make("volume", "vol");
            vol["mute"] = true;
            var aesample = ElementFactory.Make("audioresample", "aesample");
            var audiosink = ElementFactory.Make("autoaudiosink", "as");

            var cs = Gst.Caps.FromString("video/x-raw,framerate=13/1");

            var filter = ElementFactory.Make("capsfilter", "filter");
            filter["caps"] = cs;
            var cs1 = Gst.Caps.FromString("video/x-raw,width=480,height=270");

            var filter1 = ElementFactory.Make("capsfilter", "filtervs");
            filter1["caps"] = cs1;
            var textoverlay = ElementFactory.Make("textoverlay", "txt");
            // 2 and 0 are textoverlay's top and left values, the same numbers getvalign and
            // gethalign return for top and left.
            textoverlay["valignment"] = 2;
            textoverlay["halignment"] = 0;
            textoverlay["font-desc"] = "Sans, 20";
            textoverlay["draw-outline"] = true;

            var pipe = new Gst.Pipeline("test-pipeline");
            if (udpsrc == null || videoQueue1 == null || dv == null || vrate == null 
                 || audioQueue == null || deca == null || aconv == null || lvl == null || vol == null || aesample == null
              || filter == null || videoscale == null || filter1 == null
                 || videoQueue == null || demux == null || convert == null || videosink == null
                 || pipe == null || textoverlay == null || audioQueue1 == null || audiosink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }
            pipe.Add(udpsrc, dv, convert, videoQueue1, videoQueue, demux, videosink, textoverlay, vrate
              , filter, videoscale, filter1);
            pipe.Add(audioQueue1, aconv, lvl, vol, audiosink);

            if (!udpsrc.Link(demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // hlsdemux exposes its stream pad at runtime; it feeds the decoder.
            demux.PadAdded += (o, args) => args.NewPad.Link(dv.GetStaticPad("sink"));

            // decodebin adds pads once the stream type is known. The first structure of the pad's
            // caps picks the branch. A branch whose queue is already linked ignores later pads, so
            // only the first video pad and the first audio pad are used.
            dv.PadAdded += (o, args) =>
            {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var str = caps[0];
                if (str.Name.Contains("video"))
                {
                    isvideo = true;
                    var videoSinkPad = videoQueue1.GetStaticPad("sink");
                    if (videoSinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(videoSinkPad);
                }

                if (str.Name.Contains("audio"))
                {
                    isaudio = true;
                    var sinkPad = audioQueue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };
            // Once the last pad is out, a missing audio or video stream turns the border red,
            // plays the long beep and, with mail enabled, sends one mail naming the missing kind.
            // When both are missing, audio is the one reported.
            dv.NoMorePadsEvent += (o, args) =>
            {
                if (!isaudio || !isvideo) {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread beep = new Thread(PlayBeeplong);
                    beep.Start();
                    if (enable_mail == true)
                    {
                        if (!isaudio)
                        {
                            Thread th = new Thread(() => sendmail("Input has no audio signal "));
                            th.Start();
                        }
                        else if (!isvideo)
                        {
                            Thread th = new Thread(() => sendmail("Input has no Vidio signal"));
                            th.Start();
                        }
                    }
                }
            };
            // A pad removed while the panel is running means the stream lost that kind of signal.
            // The flag is cleared and the same long beep and mail path runs.
            dv.PadRemoved += (o, args) =>
            {
                try
                {

               
                if (!isexit)
                {
                    var caps = args.OldPad.QueryCaps();
                    if (caps == null) return;

                    var str = caps[0];
                    if (str.Name.Contains("video"))
                    {
                        isvideo = false;
                        cl = Color.Red;
                        this.Invalidate();
                        Thread beep = new Thread(PlayBeeplong);
                        beep.Start();
                        if (enable_mail == true)
                        {
                            Thread th = new Thread(() => sendmail("Input lost Vidio signal"));
                            th.Start();
                        }
                    }

                    else if (str.Name.Contains("audio"))
                    {
                        isaudio = false;
                        cl = Color.Red;
                        this.Invalidate();
                        Thread beep = new Thread(PlayBeeplong);
                        beep.Start();
                        if (enable_mail == true)
                        {
                            Thread th = new Thread(() => sendmail("Input lost audio signal "));
                            th.Start();
                            }

                    }
                    }
                }
                catch (Exception ex)
                {

                }
            };
            // Video branch links, in order. The two capsfilters fix the rate and size that
            // videorate and videoscale must produce.
            if (!videoQueue1.Link(vrate))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!vrate.Link(filter))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!filter.Link(videoscale))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!videoscale.Link(filter1))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!filter1.Link(convert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue1.Link(aconv))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!convert.Link(textoverlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textoverlay.Link(videosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


                // Audio branch links: audioconvert, then level, then volume, then the sink.
                if (!aconv.Link(lvl))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!lvl.Link(vol))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!vol.Link(audiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipe;
        }
        static Pipeline CreatePipelinenew1(string name)
        {
            var udpsrc = ElementFactory.Make("udpsrc", "udp");
            udpsrc["timeout"] = 100000000;
            udpsrc["buffer-size"] = 20000000;
            var videoQueue = ElementFactory.Make("queue2", "video_queue");
            var dv = ElementFactory.Make("decodebin", "d");
            var convert = ElementFactory.Make("videoconvert", "csp");

            var demux = ElementFactory.Make("tsdemux", "demux");
            var videosink = ElementFactory.Make("autovideosink", "autovideosink");
            var audioQueue = ElementFactory.Make("queue2", "audio_queue");
            var deca = ElementFactory.Make("decodebin", "adec");
            var aconv = ElementFactory.Make("audioconvert", "acv");
            var lvl = ElementFactory.Make("level", "lvl");
            lvl["message"] = true;
            var vol = ElementFactory.Make("volume", "vol");
            vol["mute"] = true;
            var aesample = ElementFactory.Make("audioresample", "aesample");
            var audiosink = ElementFactory.Make("autoaudiosink", "as");
            var textoverlay = ElementFactory.Make("textoverlay", "txt");
            textoverlay["valignment"] = 2;
            textoverlay["halignment"] = 0;
            textoverlay["font-desc"] = "Sans, 20";
            textoverlay["draw-outline"] = true;

            var overlay = ElementFactory.Make("textoverlay", "txt1");
            overlay["valignment"] = 2;
            overlay["halignment"] = 2;
            overlay["font-desc"] = "Sans, 20";
            overlay["draw-outline"] = true;

            var pipe = new Gst.Pipeline("test-pipeline");
            if (udpsrc == null || videoQueue == null || dv == null
                 || convert == null || demux == null || videosink == null || pipe == null || textoverlay == null || overlay == null
                 || audioQueue == null || deca == null || aconv == null || lvl == null || vol == null || aesample == null || audiosink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }
            pipe.Add(udpsrc, dv, convert, videoQueue, demux, videosink, textoverlay, overlay);
            pipe.Add(audioQueue, deca, aconv, lvl, vol, aesample, audiosink);

            if (!udpsrc.Link(demux))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            dv.PadAdded += (o, args) =>
            {

                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var str = caps[0];
                if (str.Name.Contains("video"))
                {
                    var sinkPad = convert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
            };
            deca.PadAdded += (o, args) =>
            {
                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var str = caps[0];
                if (str.Name.Contains("audio"))
                {
                    var sinkPad = aconv.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }

            };
            if (!videoQueue.Link(dv))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue.Link(deca))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            if (!convert.Link(textoverlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textoverlay.Link(overlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!overlay.Link(videosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!aconv.Link(lvl))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            if (!lvl.Link(vol))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!vol.Link(aesample))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!aesample.Link(audiosink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipe;
        }
        /// <summary>
        /// Starts playback of address under the display name chname for panel index id. It centres
        /// the two banners and saves the URL, name, size, position and LED count that fullscreen
        /// exit and reinithls use. It sets the source location and the overlay text and style from
        /// the loaded settings, and hooks the decoder's pad events to track whether audio and video
        /// are present. If the state change does not fail, all four status fields become 0 with
        /// alarms on, or an empty string with alarms off.
        /// </summary>
        public void startview(string address, string chname, int id = -1)
        {
            idx = id;
             llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
            // The freeze banner sits 50 pixels below the black banner, so both can show at the
            // same time.
            llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2 + 50);
            udppath = address;
            channelname = chname;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;

            var udpsource = _pipeline.GetByName("udp");
            var txt = _pipeline.GetByName("txt");
            var demux1 = _pipeline.GetByName("demux");
            var decoder = _pipeline.GetByName("decoder");
            // The location must be set before the change to Playing, because the source reads it
            // when it starts.
            udpsource["location"] = address;
            // textoverlay parses its text as Pango markup, so markup characters are escaped. & is
            // replaced first so the entities added after it are not escaped again: A&B<1> becomes
            // A&amp;B&lt;1&gt;.
            txt["text"] = (chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;"));
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;
            // Colours come from HTML notation in the settings, such as #FF0000, and are passed as
            // ARGB integers.
            txt["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            // A setting of 10 gives 255, and 5 gives 127 once 127.5 is truncated.
            txt["shading-value"] = (int)(mviewbgalpha*25.5);
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);

            // In the launch-string pipeline, gst-launch parsing links the decoder's pads through
            // decoder., so these handlers only record which kinds of stream appeared.
            decoder.PadAdded += (o, args) =>
            {

                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var str = caps[0];
                if (str.Name.Contains("video"))
                {
                    isvideo = true;
                }
                if (str.Name.Contains("audio"))
                {
                    isaudio = true;
                }
            };
            // Runs once the decoder has exposed all its pads, and raises the same missing-stream
            // alarm that CreatePipelinenew wires up.
            decoder.NoMorePadsEvent += (o, args) =>
            {
                if (!isaudio || !isvideo)
                {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread beep = new Thread(PlayBeeplong);
                    beep.Start();
                    if (enable_mail == true)
                    {
                        if (!isaudio)
                        {
                            Thread th = new Thread(() => sendmail("Input has no audio signal "));
                            th.Start();
                        }
                        else if (!isvideo)
                        {
                            Thread th = new Thread(() => sendmail("Input has no Vidio signal"));
                            th.Start();
                        }
                    }
                }
            };
            decoder.PadRemoved += (o, args) =>
            {
                try
                {
                    if (!isexit)
                    {
                        var caps = args.OldPad.QueryCaps();
                        if (caps == null) return;

                        var str = caps[0];
                        if (str.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread beep = new Thread(PlayBeeplong);
                            beep.Start();
                            if (enable_mail == true)
                            {
                                Thread th = new Thread(() => sendmail("Input lost Vidio signal"));
                                th.Start();
                            }
                        }
                        else if (str.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread beep = new Thread(PlayBeeplong);
                            beep.Start();
                            if (enable_mail == true)
                            {
                                Thread th = new Thread(() => sendmail("Input lost audio signal "));
                                th.Start();
                            }
                            }
                    }
                }
                catch (Exception ex)
                {

                }
            };

            // Any result other than Failure, including an asynchronous or no-preroll change,
            // counts as started.
            var ret1 = _pipeline.SetState(State.Playing);
            if (ret1 == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
            else {
                if (isalarm)
                {
                    changestatus(idx+1, "0");
                }
                else
                {
                    changestatus(idx + 1, "");
                }  
            }
        }
        /// <summary>
        /// Does the same set-up as startview but leaves the status file untouched after starting.
        /// </summary>
        public void startviewinit(string address, string chname, int id = -1)
        {
            idx = id;
            llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
            llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2 + 50);
            udppath = address;
            channelname = chname;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;

            var udpsource = _pipeline.GetByName("udp");
            var txt = _pipeline.GetByName("txt");
            var demux1 = _pipeline.GetByName("demux");
            var decoder = _pipeline.GetByName("decoder");
            udpsource["location"] = address;
            txt["text"] = (chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;"));
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;
            txt["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            txt["shading-value"] = (int)(mviewbgalpha * 25.5);
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);

            decoder.PadAdded += (o, args) =>
            {

                var caps = args.NewPad.QueryCaps();
                if (caps == null) return;

                var str = caps[0];
                if (str.Name.Contains("video"))
                {
                    isvideo = true;
                }
                if (str.Name.Contains("audio"))
                {
                    isaudio = true;
                }
            };
            decoder.NoMorePadsEvent += (o, args) =>
            {
                if (!isaudio || !isvideo)
                {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread beep = new Thread(PlayBeeplong);
                    beep.Start();
                    if (enable_mail == true)
                    {
                        if (!isaudio)
                        {
                            Thread th = new Thread(() => sendmail("Input has no audio signal "));
                            th.Start();
                        }
                        else if (!isvideo)
                        {
                            Thread th = new Thread(() => sendmail("Input has no Vidio signal"));
                            th.Start();
                        }
                    }
                }
            };
            decoder.PadRemoved += (o, args) =>
            {
                try
                {
                    if (!isexit)
                    {
                        var caps = args.OldPad.QueryCaps();
                        if (caps == null) return;

                        var str = caps[0];
                        if (str.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread beep = new Thread(PlayBeeplong);
                            beep.Start();
                            if (enable_mail == true)
                            {
                                Thread th = new Thread(() => sendmail("Input lost Vidio signal"));
                                th.Start();
                            }
                        }
                        else if (str.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread beep = new Thread(PlayBeeplong);
                            beep.Start();
                            if (enable_mail == true)
                            {
                                Thread th = new Thread(() => sendmail("Input lost audio signal "));
                                th.Start();
                            }
                        }
                    }
                }
                catch (Exception ex)
                { }
            };

            var ret1 = _pipeline.SetState(State.Playing);
            if (ret1 == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
        }
        /// <summary>
        /// Public way to mute this panel from outside, with the same effect as pic_Click.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                var vol = _pipeline.GetByName("vol");
                vol["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception ex)
            {

            }
        }
        private PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
           
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        /// <summary>
        /// isexit is set first so bus, pad and analyser handlers stop raising alarms during
        /// teardown. The status file is cleared, the external analyser is killed, child references
        /// are dropped, the pipeline goes through Ready to Null so it releases its resources, and
        /// the GLib loop is quit so its thread can end. An exception at any step skips all
        /// remaining steps, including base.Dispose.
        /// </summary>
        protected override void
        Dispose(bool disposing)
        {
            try
            {

            
            isexit = true;
            changestatus(idx + 1, "");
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
            _pipeline.SetState(State.Ready);
            _pipeline.SetState(State.Null);
            _mainLoop.Quit();
            base.Dispose(disposing);

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// A click makes this panel the one being heard. The parent's stopaudio runs first, then
        /// this panel's vol is unmuted and the speaker icon is shown.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {
                Form19 parent = this.Parent as Form19;
                parent.stopaudio();
                var vol = _pipeline.GetByName("vol");
                vol["mute"] = false;
                pic.Visible = true;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// The speaker icon and the Mute menu item share this handler.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                var vol = _pipeline.GetByName("vol");
                vol["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Toggles fullscreen inside the parent; the Fullscreen menu item also calls it. Entering
        /// gives the panel the parent's full size at 0,0 with 100 LEDs and brings it to the front.
        /// Leaving restores the size, position and LED count saved by startview. If startview never
        /// ran, those values are zero and MinimumSize holds the panel at 120x100. Focus goes to
        /// videoPanel so Escape reaches videoPanel_KeyDown.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try {
                if (!isfullscreen)
                {
                    isfullscreen = true;
                    this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height); ;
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
            }
            catch (Exception ex)
            {

            }
        }

        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            form.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
        /// <summary>
        /// Escape leaves fullscreen with the same restore steps as the double-click handler; other
        /// keys are ignored.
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
        /// Public alarm for a URL that yields no stream: a red border, the medium beep and, with
        /// mail enabled, one mail.
        /// </summary>
        public void playerror()
        {
            cl = Color.Red;
            this.Invalidate();
            Thread beep = new Thread(PlayBeepmedium);
            beep.Start();
            if (enable_mail)
            {
                Thread th = new Thread(() => sendmail("No Stream in this HLS url or network error"));
                th.Start();
            }
            
        }
        /// <summary>
        /// All three beep methods play the configured sound file when it exists. Otherwise they
        /// sound the console speaker at 7000 Hz, for 2.5 s here, 4 s in PlayBeepmedium and 10 s in
        /// PlayBeeplong. Console.Beep blocks for its whole length, which is why every caller starts
        /// these methods on a new thread.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                
                try
                {
                    SoundPlayer simpleSound = new SoundPlayer(sndfile);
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
        private void PlayBeepmedium()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {

                try
                {
                    SoundPlayer simpleSound = new SoundPlayer(sndfile);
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
        private void PlayBeeplong()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {

                try
                {
                    SoundPlayer simpleSound = new SoundPlayer(sndfile);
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
        /// Draws the alarm border in cl. A pen is centred on its path, so a 10-pixel pen on a
        /// rectangle inset by 5 covers exactly the outer 10 pixels. On a 541x356 panel the
        /// rectangle is 5,5,531,346. Nothing is drawn unless BorderStyle is FixedSingle, which
        /// InitializeComponent sets.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (BorderStyle == BorderStyle.FixedSingle)
            {
                int borderSize = 10;
                int d = borderSize / 2;
                using (Pen p = new Pen(cl, borderSize))
                {
                    e.Graphics.DrawRectangle(p, new Rectangle(d, d,
                                                              ClientRectangle.Width - borderSize,
                                                              ClientRectangle.Height - borderSize));
                }
            }
        }
        /// <summary>
        /// Reads config\config.xml into a DataSet and takes values from the first row of the first
        /// table by column position, not by name. Conversion stops at the first bad or missing
        /// column. Fields read before that point keep their new values and the rest keep their
        /// defaults. A missing file leaves every default in place.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml"))
                {
                    DataSet dset = new DataSet();
                    dset.ReadXml(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml");
                    enable_mail = Convert.ToBoolean(dset.Tables[0].Rows[0][3].ToString());
                    mail_from = dset.Tables[0].Rows[0][4].ToString();
                    // The stored password is passed through encdec.Decrypt before sendmail uses
                    // it.
                    mail_password = encdec.Decrypt(dset.Tables[0].Rows[0][5].ToString());
                    smtp_host = dset.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32(dset.Tables[0].Rows[0][7].ToString());
                    mail_to = dset.Tables[0].Rows[0][8].ToString();
                    cc_to = dset.Tables[0].Rows[0][9].ToString();

                    istranscode = Convert.ToBoolean(dset.Tables[0].Rows[0][13].ToString());
                    sndfile = dset.Tables[0].Rows[0][16].ToString();
                    repeat_mail = Convert.ToInt32(dset.Tables[0].Rows[0][18].ToString());
                    islog = Convert.ToBoolean(dset.Tables[0].Rows[0][31].ToString());
                    isalarm = Convert.ToBoolean(dset.Tables[0].Rows[0][15].ToString());
                    fontsize = dset.Tables[0].Rows[0][32].ToString();
                    mviewfontfamily = dset.Tables[0].Rows[0][33].ToString();
                    mviewfontcolor = dset.Tables[0].Rows[0][34].ToString();
                    mviewoutlinecolor = dset.Tables[0].Rows[0][35].ToString();
                    ismviewoutline = Convert.ToBoolean(dset.Tables[0].Rows[0][36].ToString());
                    ismviewbg = Convert.ToBoolean(dset.Tables[0].Rows[0][37].ToString());
                    mviewbgalpha = Convert.ToInt32(dset.Tables[0].Rows[0][38].ToString());
                    halign = dset.Tables[0].Rows[0][39].ToString();
                    valign = dset.Tables[0].Rows[0][40].ToString();
                    // Read as 32-bit values and widened to ulong for the nanosecond comparisons in
                    // OnBusMessage.
                    blacktime = Convert.ToUInt32(dset.Tables[0].Rows[0][41].ToString());
                    freezetime = Convert.ToUInt32(dset.Tables[0].Rows[0][42].ToString());
                    audiotime = Convert.ToUInt32(dset.Tables[0].Rows[0][43].ToString());
                    isdeinterlace = Convert.ToBoolean(dset.Tables[0].Rows[0][44].ToString());
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Limits how often Input Stoped mails go out for the video timeout alarm. It runs on a
        /// worker thread started by OnBusMessage.
        /// </summary>
        private void videoinputerror()
        {
            try
            {
                if (mailsendvid == null)
                {
                    mailsendvid = DateTime.Now;
                    lastcallvid = DateTime.Now;

                    sendmail("Input Stoped");
                }
                else
                {
                    // lastcallvid records every call and mailsendvid every mail. A call more than
                    // repeat_mail seconds after the previous one sends mail at once. Calls that
                    // keep coming closer together still send mail once 900 s have passed since the
                    // last mail. With repeat_mail 30, alarms at 0 s, 20 s and 100 s send mail at 0
                    // s and 100 s only.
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
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Uses the same limit as videoinputerror but with its own pair of times, so audio and
        /// video mails do not hold each other back.
        /// </summary>
        private void audioinputerror()
        {
            try
            {
                if (mailsendaud == null)
                {
                    mailsendaud = DateTime.Now;
                    lastcallaud = DateTime.Now;

                    sendmail("Input audio level down");
                }
                else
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
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Sends one alert mail synchronously; every call path reaches it on a worker thread, so
        /// the SMTP exchange never blocks the bus loop or the UI. Recipients come from the
        /// comma-separated mail_to and cc_to lists. An address that fails to parse, such as the
        /// empty entry an empty list yields, is skipped on its own. The sender is also added to To,
        /// and any failure in building or sending drops the mail.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {
                using System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                mail.From = new System.Net.Mail.MailAddress(mail_from, "MV Multiview");
                string[] emailsplit = mail_to.Split(',');
                foreach (string email in emailsplit)
                {
                    try
                    {
                        mail.To.Add(new MailAddress(email));

                    }
                    catch (Exception ex)
                    {

                    }
                }
                string[] ccsplit = cc_to.Split(',');
                foreach (string email in ccsplit)
                {
                    try
                    {
                        mail.CC.Add(new MailAddress(email));

                    }
                    catch (Exception ex)
                    {

                    }
                }
                mail.To.Add(new MailAddress(mail_from));
                // The subject is the channel name, the word of, the stream URL, then the error
                // text.
                mail.Subject = channelname + " of " + udppath +" "+ error;

                string htmlBody = @"<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";

                mail.BodyEncoding = System.Text.Encoding.GetEncoding("utf-8");
                // The plain-text view is the HTML body with every tag removed by a non-greedy
                // pattern, leaving only the greeting.
                AlternateView txtView = AlternateView.CreateAlternateViewFromString(Regex.Replace(htmlBody, @"<(.|\n)*?>", string.Empty), null,
                                                                     "text/plain");

                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlBody, null, "text/html");
                txtView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;

                mail.AlternateViews.Add(txtView);
                mail.AlternateViews.Add(htmlView);
                mail.IsBodyHtml = true;
                using SmtpClient smtp = new SmtpClient();
                smtp.Host = smtp_host;
                smtp.Port = smtp_port;
                smtp.Credentials = new NetworkCredential(mail_from, mail_password);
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
        /// A right click builds a menu whose labels reflect the current state: Fullscreen or Exit
        /// FullScreen, Reload, Mute, and Enable or Disable Alarm. The items reuse the double-click,
        /// reload, speaker-icon and alarm-toggle handlers.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastmenu?.Dispose();
                ContextMenuStrip mnu = lastmenu = new ContextMenuStrip();
               
                ToolStripMenuItem add = new ToolStripMenuItem();
                add.Name = "addToolStripMenuItem1";
                add.Size = new System.Drawing.Size(175, 24);
                if (isfullscreen == true)
                {
                    add.Text = "Exit FullScreen";
                    add.Image = global::gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    add.Text = "FullScreen";
                    add.Image = global::gstreamer15.Properties.Resources.fullscreen;
                }
                add.Click += new EventHandler(videoPanel_doubleClick);

                ToolStripMenuItem remove = new ToolStripMenuItem();
                remove.Name = "removeToolStripMenuItem1";
                remove.Size = new System.Drawing.Size(175, 24);
                remove.Text = "Reload";
                remove.Image = global::gstreamer15.Properties.Resources.reload;
                remove.Click += new System.EventHandler(reloadpanel);

                ToolStripMenuItem mute = new ToolStripMenuItem();
                mute.Name = "muteToolStripMenuItem1";
                mute.Size = new System.Drawing.Size(175, 24);
                mute.Text = "Mute";
                mute.Image = global::gstreamer15.Properties.Resources.mute;
                mute.Click += new System.EventHandler(pic_Click);

                ToolStripMenuItem alarm = new ToolStripMenuItem();
                alarm.Name = "alarmToolStripMenuItem1";
                alarm.Size = new System.Drawing.Size(175, 24);
                if (isalarm == true)
                {
                    alarm.Text = "Disable Alarm";
                    alarm.Image = global::gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarm.Text = "Enable Alarm";
                    alarm.Image = global::gstreamer15.Properties.Resources.enablealarm;
                }
                    alarm.Click += new System.EventHandler(alarm_Click);

                mnu.Items.AddRange(new ToolStripItem[] { add, remove, mute, alarm });
                mnu.Name = "contextMenuStrip1";
                mnu.Size = new System.Drawing.Size(176, 104);
                mnu.Show(videoPanel, e.Location);
                // The second Show places the menu at the cursor's screen position.
                mnu.Show(Cursor.Position);
            }
        }
        /// <summary>
        /// Stops this pipeline and asks the parent to rebuild the panel from its saved values. It
        /// passes false and -1 where the error path passes true and idx.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {
                _pipeline.SetState(State.Paused);
                _pipeline.SetState(State.Null);
                Form19 parent = this.Parent as Form19;
                parent.reinithls(this.Name, udppath, channelname,
                        height, width, x, y, ledcount, false, -1);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Can be called from any thread, because the resize runs on the UI thread through Invoke.
        /// It toggles in the same way as the double-click handler.
        /// </summary>
        public void gotofullscreen()
        {
            if (isfullscreen == false)
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height); ;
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
        }

        /// <summary>
        /// Restores the normal view only when fullscreen is on, also through Invoke.
        /// </summary>
        public void exitfullscreen()
        {
            if (isfullscreen == true)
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
        }
        /// <summary>
        /// Appends one line to Log\dd-MM-yyyy_alarmlog.txt under statuslock, with the time, panel
        /// number idx+1, URL, channel and message. If the Log folder is missing, the append throws
        /// and the line is dropped.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                lock (statuslock)
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", " + (idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Starts config\mvc.exe hidden, with the stream URL as input and a filter argument naming
        /// blackframe, blackdetect and freezedetect. Its standard error is read line by line into
        /// ffmpeg_ErrorDataReceived. Quotes in the URL become %22 so they cannot close the quoted
        /// argument. The process id is kept for killmvc and tmr_clock_Tick.
        /// </summary>
        private void startalarm(string path, string videosrccodec)
        {
            string alarm = "";
            alarm = " -hide_banner -nostats -thread_queue_size 4120 -re -i \"" + (path ?? "").Replace("\"", "%22") + "\"";
            alarm += " -vf \"blackframe=99:32,blackdetect,freezedetect = n = -65dB: d = 4\" -f null -";
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = AppDomain.CurrentDomain.BaseDirectory + @"config\mvc.exe";
            start.CreateNoWindow = true;
            start.RedirectStandardError = true;
            start.UseShellExecute = false;
            start.Arguments = alarm;
            start.WindowStyle = ProcessWindowStyle.Hidden;

            Process tempProc = new Process();
            tempProc.EnableRaisingEvents = true;
            tempProc.ErrorDataReceived += new DataReceivedEventHandler(ffmpeg_ErrorDataReceived);
            tempProc.Exited += new EventHandler(myProcess_Exited);
            tempProc.StartInfo = start;
            tempProc.Start();
            // This starts the asynchronous reads; without it, ErrorDataReceived never fires.
            tempProc.BeginErrorReadLine();
            procid = tempProc.Id;
            
        }
        void myProcess_Exited(object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Turns the analyser's error-stream lines into the same banners and status fields the
        /// videoanalyse path uses. Lines with freeze_start or freeze_end show or hide the freeze
        /// banner. A line containing pblack shows the black banner and beeps. Any other line, or a
        /// black_end line, clears the black state. When the stream closes, Data is null, and the
        /// outer catch absorbs the resulting exception.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try { 
            if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
            {
                
                if (!isexit)
                {

                    Thread beep = new Thread(PlayBeep);
                    beep.Start();
                    try
                    {

                        if (llb2.InvokeRequired)

                        {

                            llb2.Invoke(new MethodInvoker(delegate {
                                llb2.Visible = true;

                            }));

                        }
                        else

                        {

                            llb2.Visible = true;

                        }



                    }
                    catch (Exception ex)
                    {

                    }
                        changesetting(idx + 1, "freeze_status", "1");
                    }
                }
            else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
            {
                if (!isexit)
                {

                        try
                        {

                            if (llb2.InvokeRequired)

                            {

                                llb2.Invoke(new MethodInvoker(delegate {
                                    llb2.Visible = false;

                                }));

                            }
                            else

                            {

                                llb2.Visible = false;

                            }



                        }
                        catch (Exception ex)
                        {

                        }
                        changesetting(idx + 1, "freeze_status", "0");
                    }
            }
            if (e.Data.Contains("pblack"))
            {
                // While black persists, the beep repeats only after blackcnt exceeds 700. The
                // first pblack line beeps, the next 701 lines raise blackcnt to 701, and the 703rd
                // beeps again: one beep per 702 black lines.
                if ((!isblack || blackcnt > 700) && !isexit)
                {
                  
                    blackcnt = 0;
                    if (!isexit)
                    {
                        Thread beep = new Thread(PlayBeep);
                        beep.Start();
                    }

                }
                else { 
                    blackcnt++;
                    }
                    if (!isblack)
                    {
                        isblack = true;

                        try
                        {

                        if (llb1.InvokeRequired)

                        {

                            llb1.Invoke(new MethodInvoker(delegate {
                                llb1.Visible = true;

                            }));

                        }
                        else

                        {

                            llb1.Visible = true;

                        }
                        changesetting(idx + 1, "black_status", "1");

                        }
                        catch (Exception ex)
                        {

                        }
                   }
            }
            else
            {
                // Any line without pblack, including a freeze line, ends a black stretch.
                if (isblack)
                {

                    isblack = false;
                    try
                    {

                        if (llb1.InvokeRequired)

                        {

                            llb1.Invoke(new MethodInvoker(delegate {
                                blackcnt = 0;
                                llb1.Visible = false;

                            }));

                        }
                        else

                        {
                            blackcnt = 0;
                            llb1.Visible = false;

                        }
                        changesetting(idx + 1, "black_status", "0");

                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

                
            if (e.Data.Contains("black_end"))
            {
                try
                {

                    if (llb1.InvokeRequired)

                    {

                        llb1.Invoke(new MethodInvoker(delegate {
                            blackcnt = 0;
                            llb1.Visible = false;

                        }));

                    }
                    else

                    {
                        blackcnt = 0;
                        llb1.Visible = false;

                    }
                    changesetting(idx + 1, "black_status", "0");

                }
                catch (Exception ex)
                {

                }
            }
            }catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Kills the process recorded by startalarm. Failures, such as a process that has already
        /// exited, are ignored.
        /// </summary>
        private void killmvc()
        {
            try
            {
                Process prc = Process.GetProcessById(procid);
                prc.Kill();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Watches the external analyser. GetProcessById throws when no process with procid is
        /// running, and the catch then starts a new one for the same URL. Dispose here releases
        /// only the Process object, not the running program. While procid is still 0, nothing is
        /// checked, so this method never starts the first analyser.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit && procid != 0)
                {
                    Process prc = Process.GetProcessById(procid);
                    prc.Dispose();
                }





            }
            catch (Exception ex)
            {
                startalarm(udppath,"");
            }
        }
        /// <summary>
        /// Toggles alarms for this panel. Both directions reset the black and freeze timers and
        /// latches and set the videoanalyse message property, so detection starts from a clean
        /// state. Turning alarms off also hides both banners and blanks all four status fields.
        /// </summary>
        private void alarm_Click(object sender, EventArgs e)
        {
            try
            {
                if (isalarm == true)
                {
                    isalarm = false;
                    llb1.Visible = false;
                    llb2.Visible = false;
                    changestatus(idx+1, "");
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    var videoanalyse = _pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = false;
                }
                else{
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    var videoanalyse = _pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = true;
                }
                  
            }
            catch (Exception ex)
            {

            }
        }

        // changesetting, changestatus and writelog are called from several threads; one lock
        // keeps each read-modify-write of a status file, and each append to the log, whole.
        static readonly object statuslock = new object();
        /// <summary>
        /// Sets one key of the panel's status file, web\App_Data\&lt;id&gt;.json, by reading it,
        /// changing the key and rewriting it indented, all under statuslock. The keys used are
        /// io_status, audio_status, black_status and freeze_status, with 1 for an alarm and 0 for
        /// clear. A missing file is left missing, and errors are ignored.
        /// </summary>
        public void changesetting(int id, string type, string status)
        {
            try
            {
                string pt = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id+ ".json";
                lock (statuslock)
                if (System.IO.File.Exists(pt))
                {
                    string json1 = System.IO.File.ReadAllText(pt);
                    dynamic jsonObj1 = Newtonsoft.Json.JsonConvert.DeserializeObject(json1);
                    jsonObj1[type] = status;
                    string output = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj1, Newtonsoft.Json.Formatting.Indented);
                    System.IO.File.WriteAllText(pt, output);
                }
                else
                {
                    
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Sets all four status keys to one value. Callers pass 0 when monitoring starts with
        /// alarms on, and an empty string when it stops or alarms are off.
        /// </summary>
        public void changestatus(int id, string status)
        {
            try
            {
                string pt = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                lock (statuslock)
                if (File.Exists(pt))
                {
                    string json1 = System.IO.File.ReadAllText(pt);
                    dynamic jsonObj1 = Newtonsoft.Json.JsonConvert.DeserializeObject(json1);
                    jsonObj1["black_status"] = status;
                    jsonObj1["freeze_status"] = status;
                    jsonObj1["audio_status"] = status;
                    jsonObj1["io_status"] = status;
                    string output = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj1, Newtonsoft.Json.Formatting.Indented);
                    System.IO.File.WriteAllText(pt, output);
                }
                else
                {

                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Reads one status key without taking statuslock. It returns 0 when the file is missing,
        /// the key is absent, or reading fails.
        /// </summary>
        public string readstatus(int id, string type)
        {
            string status = "0";
            try
            {
                string pt = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                if (System.IO.File.Exists(pt))
                {
                    string json1 = System.IO.File.ReadAllText(pt);
                    dynamic jsonObj1 = Newtonsoft.Json.JsonConvert.DeserializeObject(json1);
                    status = jsonObj1[type] ?? "0";
                }
            }
            catch (Exception ex)
            {

            }
            return status;
        }

        /// <summary>
        /// Maps the configured vertical alignment to textoverlay's valignment values: baseline 0,
        /// bottom 1, top 2, center 4. Any other text falls back to top.
        /// </summary>
        private int getvalign(string v)
        {
            int res = 2;
            switch (v)
            {
                case "top":
                    res = 2;
                    break;
                case "center":
                    res = 4;
                    break;
                case "bottom":
                    res = 1;
                    break;
                case "baseline":
                    res = 0;
                    break;
                default:
                    res = 2;
                    break;
            }
            return res;
        }
        /// <summary>
        /// Maps left, center and right to 0, 1 and 2; any other text gives left.
        /// </summary>
        private int gethalign(string v)
        {
            int res = 0;
            switch (v)
            {
                case "left":
                    res = 0;
                    break;
                case "center":
                    res = 1;
                    break;
                case "right":
                    res = 2;
                    break;
                default:
                    res = 0;
                    break;
            }
            return res;
        }
    }
}
