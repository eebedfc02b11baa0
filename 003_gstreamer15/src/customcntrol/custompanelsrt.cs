/*
 * Plays one SRT stream through a GStreamer pipeline into a child video panel, shows a peak meter
 * and a channel-name overlay, and raises alarms for audio silence, black frames, frozen frames and
 * input timeouts. The constructor reads config\config.xml, builds the pipeline from a launch
 * string and runs a GLib main loop on its own thread. startview then sets the source URI and
 * overlay styling by element name and starts playback. Bus messages from level, videoanalyse, the
 * UDP source timeout and SRT warnings drive shared flags and the border color cl, and each alarm
 * starts worker threads for a beep, a log line and a throttled mail. Alarm states are also written
 * into web\App_Data\<index+1>.json under a static lock that all panels share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ernzo.WinForms.Controls;
using Gst;
using GtkSharp.GstreamerSharp;
using Newtonsoft.Json;
using glib = GLib;
using gstreamer15;
using gst = Gst;
using Diag = System.Diagnostics;
using System.Net;


namespace customcntrol
{
    /// <summary>
    /// Owns its pipeline, the GLib loop thread and its child controls. Dispose sets isexit before
    /// it detaches the bus handlers, stops the pipeline and quits the loop. Many methods wrap their
    /// body in a try with an empty catch, so a failure shows only as a step that did not happen.
    /// </summary>
    class custompanelsrt : Panel
    {

        private string path;
        /// <summary>
        /// Mail settings are loaded by loadsetting. When enable_mail is false, none of the alarm
        /// paths starts a mail thread, because every caller of sendmail checks this flag first.
        /// </summary>
        private bool enable_mail = false;
        private string mail_from = "", mail_password = "", smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "", cc_to = "";
        /// <summary>
        /// Seconds of quiet needed between two calls of videoinputerror or audioinputerror before
        /// the next call mails at once. The 900 s fallback inside those methods applies within that
        /// window.
        /// </summary>
        private int repeat_mail = 30;
        /// <summary>
        /// Stream address given to startview. It is reused in the mail subject, the log line,
        /// reloadpanel and startalarm.
        /// </summary>
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        /// <summary>
        /// Border color painted by OnPaint. Every alarm kind shares it: audio, IO and stream alarms
        /// set it red, and only the audio recovery path sets it back to green.
        /// </summary>
        private Color cl = Color.Green;
        private int audiocnt = 0;
        /// <summary>
        /// Counts input timeouts since the last IO alarm. While the border is already red, an IO
        /// alarm repeats only once this passes 60, which is on every 61st timeout.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
        /// <summary>
        /// height, width, x, y and ledcount hold the layout captured in startview. Leaving
        /// fullscreen restores exactly these values, whatever the panel's size was before
        /// fullscreen.
        /// </summary>
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        private int ledcount = 0;
        private bool isaudio = false;
        private bool isvideo = false;
        /// <summary>
        /// Dispose sets this first. Bus, pad and stderr handlers test it so that no new alarms,
        /// status writes or beeps start during teardown.
        /// </summary>
        private bool isexit = false;
        private bool istranscode = false;
        /// <summary>
        /// Transcode fragment spliced into the launch string right after the video queue2. It stays
        /// empty unless config enables transcoding.
        /// </summary>
        private string trans = "";
        private bool isblack = false;
        /// <summary>
        /// Counts pblack stderr lines seen while already black. Past 700, one more beep plays and
        /// the count restarts.
        /// </summary>
        private int blackcnt = 0;
        /// <summary>
        /// Process id of the process started by startalarm. tmr_clock_Tick polls it and killmvc
        /// ends it.
        /// </summary>
        private int procid = 0;
        public bool isalarm = false;
        private string sndfile = "";
        /// <summary>
        /// oldblacktime, oldaudiotime and oldlumatime hold the pipeline timestamp, in nanoseconds,
        /// at which the current black, silence or unchanged-luma run began. A value of 0 means no
        /// run is in progress.
        /// </summary>
        private ulong oldblacktime = 0;
        private ulong oldaudiotime = 0;
        /// <summary>
        /// Luma of the last frame that counted as changed. Freeze detection compares each new frame
        /// with this value, not with the frame just before it.
        /// </summary>
        private decimal lumaold = 0;
        private ulong oldlumatime = 0;
        /// <summary>
        /// Whole-second thresholds for black, freeze and silence, replaced from config. A run must
        /// exceed the threshold, so a value of 5 needs at least 6 s.
        /// </summary>
        private ulong blacktime = 5;
        private ulong freezetime = 5;
        private ulong audiotime = 5;
        /// <summary>
        /// Point size appended to mviewfontfamily to form the overlay font-desc. For example, a
        /// family of Sans and a size of 20 give "Sans, 20".
        /// </summary>
        private string fontsize = "20";
        /// <summary>
        /// Background opacity in tenths. startview multiplies it by 25.5 and truncates the result,
        /// so 5 gives a shading-value of 127 and 10 gives 255.
        /// </summary>
        private int mviewbgalpha = 5;
        private bool ismviewbg = false;
        private bool ismviewoutline = false;
        /// <summary>
        /// Overlay alignment words. getvalign and gethalign map them to textoverlay enum integers,
        /// and any unknown word falls back to top and left.
        /// </summary>
        private string valign = "top";
        private string halign = "left";
        /// <summary>
        /// When set, CreatePipeline inserts a deinterlace step and BGRA caps in front of the video
        /// sink.
        /// </summary>
        private bool isdeinterlace = false;
        private bool islog = false;
        private bool isaudioloss = false;
        private bool isfreeze = false;
        private Panel videoPanel;
        private string deinter = "";
        /// <summary>
        /// Public so the owner can reach the meter. The level handler feeds it percentages of full
        /// scale.
        /// </summary>
        public PeakMeterCtrl audiometer;
        /// <summary>
        /// lbl1 and lbl2 show the raw dB peak text of the first two channels. llb1 and llb2 are the
        /// BLACK FRAME and FREEZE FRAME banners.
        /// </summary>
        private customlbl lbl1;
        private customlbl lbl2;
        private IContainer components = null;
        /// <summary>
        /// Speaker icon, shown while this panel's audio is unmuted. Clicking it mutes the panel
        /// again.
        /// </summary>
        private PictureBox pic;
        private Label llb1, llb2;

        private string mviewfontfamily, mviewfontcolor, mviewoutlinecolor;
        /// <summary>
        /// Two-second watchdog for the startalarm process. Only startalarm enables it.
        /// </summary>
        private System.Windows.Forms.Timer tmr_clock;
        private Gst.Pipeline _pipeline;
        /// <summary>
        /// Native handle of videoPanel. The constructor captures it on the UI thread so that the
        /// sync bus handler never has to touch the control.
        /// </summary>
        private IntPtr _videoPanelHandle;
        /// <summary>
        /// Thread that runs _mainLoop. Bus.AddSignalWatch dispatches OnBusMessage through the
        /// default GLib main context, so bus messages are handled on this thread and not on the UI
        /// thread.
        /// </summary>
        private Thread _mainGlibThread;
        private glib.MainLoop _mainLoop;
        /// <summary>
        /// Mail throttling times for each alarm kind. lastcall* is the time of the latest alarm
        /// call and mailsend* the time of the latest mail actually sent. Both start at
        /// DateTime.MinValue, so the first call always mails.
        /// </summary>
        private DateTime mailsendvid, lastcallvid, mailsendaud, lastcallaud;
        /// <summary>
        /// Zero-based panel index set by startview. Status files and log lines use idx + 1, so the
        /// default of -1 maps to 0.json.
        /// </summary>
        private int idx;


        /// <summary>
        /// Initializes the panel.
        /// </summary>
        public custompanelsrt()
        {
            path = AppDomain.CurrentDomain.BaseDirectory + "config";
            // The child controls must exist first: the meter is started and videoPanel's handle is
            // read below.
            InitializeComponent();
            audiometer.Start(83);

            // loadsetting has to run before the transcode fragment and the pipeline are built,
            // because CreatePipeline reads isalarm, ismviewbg, isdeinterlace and trans.
            loadsetting();
            // Transcoding lowers the video to 12 fps at 352x288 ahead of analysis and display.
            if (istranscode) trans = "! videorate ! video/x-raw,framerate=12/1 !  videoscale ! video/x-raw,width=352,height=288";
            // GStreamer is initialised before ObjectManager and before any element is created.
            // Both steps must come before CreatePipeline.
            Gst.Application.Init();
            ObjectManager.Initialize();
            // Reading Handle creates the native window now, on the UI thread, and caches it for
            // the streaming thread.
            _videoPanelHandle = videoPanel.Handle;

            // Starts the GLib loop and builds the pipeline. Playback begins only when startview
            // sets it to Playing.
            InitGStreamerPipeline();
            this.DoubleBuffered = true;
        }




        #region Video

        /// <summary>
        /// Initializes GStreamer pipeline for video capture
        /// </summary>
        private void InitGStreamerPipeline()
        {
            // The loop runs on its own thread for the life of the panel, and Dispose ends it with
            // Quit.
            _mainLoop = new glib.MainLoop();
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();
            // The element names set in the launch string (udp, txt, decoder, videoanalyse, vol)
            // are looked up later by startview, alarm_Click and the mute handlers.
            _pipeline = CreatePipeline("camera-pipeline");

            if (_pipeline == null) Console.WriteLine("Pipeline could not be created");
            // Sync emission makes OnBusSyncMessage run on the streaming thread that posts the
            // message. The window handle is therefore attached before the video sink opens a
            // window of its own.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            // The signal watch delivers all other messages asynchronously to OnBusMessage through
            // the GLib loop started above.
            _pipeline.Bus.AddSignalWatch();
            _pipeline.Bus.Message += OnBusMessage;
        }

        private void MsgCallback(object o, Gst.MessageArgs args)
        {
            Gst.Message msg = args.Message;
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg))
            {
            }
        }
        /// <summary>
        /// Central alarm dispatcher for bus messages. EOS and errors stop the pipeline. Element
        /// messages from level, the UDP source and videoanalyse drive the audio-loss, IO, black and
        /// freeze alarms, and SRT warnings that carry a specific debug marker count as IO errors.
        /// The handler runs on the GLib loop thread, so banner visibility changes go through
        /// Invoke.
        /// </summary>
        private void OnBusMessage(object o, MessageArgs margs)
        {


            Gst.Message msg = margs.Message;

            Gst.Element src = msg.Src as Gst.Element;
            Console.WriteLine(msg.Type);
            switch (msg.Type)
            {
                // End of stream drops the pipeline to Null, and nothing here restarts it.
                case Gst.MessageType.Eos:
                    Console.WriteLine("EOS");
                    _pipeline.SetState(Gst.State.Null);
                    Console.WriteLine("EOS");
                    break;
                // Errors are printed and the pipeline is stopped. This path sets no border color,
                // no status and sends no mail.
                case Gst.MessageType.Error:
                    Console.WriteLine("Error");
                    msg.ParseError(out var gError, out var debug);
                    Utils.PrintErr($"Error received from element {msg.Src.Name}: {gError.Message}");
                    Utils.PrintErr($"Debugging information {debug ?? "(none)"}");
                    try
                    {
                        _pipeline.SetState(Gst.State.Null);
                    }
                    catch (Exception p)
                    {

                    }
                    break;
                case Gst.MessageType.Element:
                    // Level messages are ignored once isexit is set, so a closing panel does not
                    // write status or start alarm threads.
                    if (msg.Structure.Name == "level" && !isexit)
                    {
                        try
                        {
                            Structure s = msg.Structure;

                            GLib.Value peakvalue = s.GetValue("peak");
                            // A stereo (or multi-channel) stream yields a GLib.ValueArray of
                            // per-channel peaks. A one-channel (mono) array takes the
                            // single-channel path below.
                            if (peakvalue.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peakvalue.Val).Count > 1)
                            {
                                GLib.ValueArray peakarr = (GLib.ValueArray)peakvalue.Val;
                                // The labels show the raw dB text, while the meter gets the
                                // percentages computed below.
                                lbl1.NewText = ((GLib.Value)peakarr[0]).Val.ToString();
                                lbl2.NewText = ((GLib.Value)peakarr[1]).Val.ToString();
                                // Converts dB to a percentage of full scale as 10^(dB/20)*100. For
                                // example, 0 dB gives 100, -20 dB gives 10 and -40 dB gives
                                // exactly 1.
                                double leftlevel = Math.Pow(10, (double)((GLib.Value)peakarr[0]).Val / 20) * 100.0;
                                double rightlevel = Math.Pow(10, (double)((GLib.Value)peakarr[1]).Val / 20) * 100.0;
                                // Only the first two channels reach the meter and the loss check.
                                // Any further channels are ignored.
                                int[] data = { (int)(leftlevel), (int)(rightlevel) };



                                try
                                {
                                    audiometer.SetData(data, 0, data.Length);
                                    // Silence is judged on the left channel only, when it is below
                                    // 1 percent, which is quieter than -40 dB. At exactly -40 dB
                                    // the level is 1.0 and counts as sound.
                                    if (leftlevel < 1)
                                    {
                                        // The message timestamp is parsed from its text. A run
                                        // starts at the first quiet message and is measured
                                        // against later ones.
                                        ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }
                                        // Unsigned subtraction: timestamp is expected to be at least
                                        // oldaudiotime, since both come from the same running
                                        // pipeline clock.
                                        if ((timestamp - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                                        {
                                            // isaudioloss latches the alarm so that one silence
                                            // run raises it only once. It is cleared only when
                                            // sound returns.
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            Invalidate();
                                            // The alarm fires once per run. The beep, the log line
                                            // and the mail each get a new thread so that the bus
                                            // loop is not held up.
                                            Thread t = new Thread(PlayBeep);
                                            t.Start();
                                            if (islog)
                                            {
                                                Thread log = new Thread(() => writelog("Audio Loss"));
                                                log.Start();
                                            }
                                            if (enable_mail)
                                            {

                                                // audioinputerror applies the mail throttle, so this
                                                // thread may end without sending anything.
                                                Thread mail = new Thread(() => audioinputerror());
                                                mail.Start();
                                            }
                                            // audio_status becomes 1 once per run, and the else
                                            // branch writes 0 each time a run ends.
                                            changesetting(idx + 1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        // Green comes back only when the truncated level is above
                                        // 1. For example, a left level of 1.5 (about -36.5 dB)
                                        // ends the silence run below but truncates to 1, so the
                                        // border stays red.
                                        if (cl == Color.Red && data[0] > 1)
                                        {
                                            cl = Color.Green;
                                            Invalidate();
                                        }
                                        // A nonzero oldaudiotime means a run was open. Closing it
                                        // clears the latch and writes status 0.
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx + 1, "audio_status", "0");

                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            else
                            {
                                // Mono path, reached when the array has one entry. If the peak
                                // value is not a ValueArray, this cast throws and the outer catch
                                // absorbs it, so nothing is updated.
                                GLib.ValueArray peakarr = (GLib.ValueArray)peakvalue.Val;
                                lbl1.NewText = ((GLib.Value)peakarr[0]).Val.ToString();
                                // With a single channel, the second label reads "No Audio" instead
                                // of a value.
                                lbl2.NewText = "No Audio";

                                // Uses the same dB conversion, 1 percent silence rule and
                                // whole-second threshold as the multi-channel path, applied to the
                                // only channel.
                                double leftlevel = Math.Pow(10, (double)((GLib.Value)peakarr[0]).Val / 20) * 100.0;
                                int[] data = { (int)(leftlevel) };
                                try
                                {

                                    audiometer.SetData(data, 0, data.Length);
                                    if (leftlevel < 1)
                                    {
                                        ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = timestamp;
                                        }
                                        if ((timestamp - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            Invalidate();
                                            Thread t = new Thread(PlayBeep);
                                            t.Start();
                                            if (islog)
                                            {
                                                Thread log = new Thread(() => writelog("Audio Loss"));
                                                log.Start();
                                            }
                                            if (enable_mail)
                                            {

                                                Thread mail = new Thread(() => audioinputerror());
                                                mail.Start();
                                            }
                                            changesetting(idx + 1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        if (cl == Color.Red && data[0] > 1)
                                        {
                                            cl = Color.Green;
                                            Invalidate();
                                        }
                                        if (oldaudiotime != 0)
                                        {
                                            oldaudiotime = 0;
                                            isaudioloss = false;
                                            changesetting(idx + 1, "audio_status", "0");

                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }

                            }
                        }
                        catch (Exception g)
                        {

                        }
                    }
                    else if (msg.Structure.Name == "GstUDPSrcTimeout")
                    {
                        // GstUDPSrcTimeout is posted by a udpsrc whose timeout passed without
                        // data. It is treated as an input IO error.
                        if (!isexit)
                        {
                            try
                            {
                                // io_status is set to 1 on every timeout, but the beep, log and
                                // mail fire only on the first timeout after green, or on every
                                // 61st timeout while red. For example, after an alarm videocnt is
                                // 0. Timeouts 1 to 60 stay silent, and the 61st makes videocnt 61
                                // and alarms again.
                                videocnt++;
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;

                                    cl = Color.Red;
                                    Invalidate();
                                    Thread t = new Thread(PlayBeep);
                                    t.Start();
                                    if (islog)
                                    {
                                        Thread log = new Thread(() => writelog("IO Error"));
                                        log.Start();
                                    }
                                    if (enable_mail)
                                    {
                                        // videoinputerror applies the mail throttle, so this
                                        // thread may end without sending anything.
                                        Thread mail = new Thread(() => videoinputerror());
                                        mail.Start();
                                    }
                                }
                                changesetting(idx + 1, "io_status", "1");
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                    else if (msg.Structure.Name == "GstVideoAnalyse")
                    {
                        // videoanalyse posts these messages only while its message property is on,
                        // and that property follows isalarm. Black and freeze detection therefore
                        // run only while alarms are enabled.
                        Structure s = msg.Structure;
                        decimal luma = Convert.ToDecimal(s.GetValue("luma-average").Val);
                        decimal variance = Convert.ToDecimal(s.GetValue("luma-variance").Val);

                        // Frames with an average luma below 0.064 count as black. The run must
                        // exceed blacktime whole seconds before the alarm fires.
                        if (luma < 0.064m)
                        {
                            ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldblacktime == 0)
                            {
                                oldblacktime = timestamp;
                            }
                            // Integer division of nanoseconds gives whole seconds. With blacktime
                            // 5, for example, 5.9 s of black gives 5 and keeps waiting, while 6.0
                            // s gives 6 and raises the alarm.
                            if ((timestamp - oldblacktime) / 1000000000 > blacktime && !isblack)
                            {
                                // The black alarm beeps, logs and shows the banner, but unlike the
                                // audio and IO alarms it leaves the border color and mail alone.
                                isblack = true;
                                Thread t = new Thread(PlayBeep);
                                t.Start();
                                if (islog)
                                {
                                    Thread log = new Thread(() => writelog("Black Start"));
                                    log.Start();
                                }
                                try
                                {
                                    // This handler runs off the UI thread, so the banner is shown
                                    // through Invoke when the label requires it.
                                    if (llb1.InvokeRequired)
                                    {
                                        llb1.Invoke(new MethodInvoker(
                                        delegate()
                                        {
                                            llb1.Visible = true;


                                        }

                                        ));
                                    }
                                    else
                                    {
                                        llb1.Visible = true;
                                    }
                                    // black_status is written inside the same try after the
                                    // banner, so if showing the banner throws, the status is not
                                    // written.
                                    changesetting(idx + 1, "black_status", "1");
                                }
                                catch (Exception m)
                                {

                                }

                            }


                        }
                        else
                        {
                            // Any non-black frame closes the run. The end is logged, hidden and
                            // written only if the alarm had actually fired.
                            if (oldblacktime != 0)
                            {
                                oldblacktime = 0;
                                if (isblack)
                                {
                                    isblack = false;
                                    if (islog)
                                    {
                                        Thread log = new Thread(() => writelog("Black End"));
                                        log.Start();
                                    }
                                    try
                                    {
                                        if (llb1.InvokeRequired)
                                        {
                                            llb1.Invoke(new MethodInvoker(
                                            delegate ()
                                            {
                                                llb1.Visible = false;


                                            }

                                            ));
                                        }
                                        else
                                        {
                                            llb1.Visible = false;
                                        }
                                        changesetting(idx + 1, "black_status", "0");
                                    }
                                    catch (Exception m)
                                    {

                                    }
                                }
                            }
                        }
                        // A frame counts as unchanged when its luma is within 0.00003 of lumaold.
                        // Because lumaold changes only when a frame counts as changed, slow drift
                        // still breaks a run: at steps of 0.00002 per frame, the second frame is
                        // 0.00004 away.
                        if (lumaold == luma || Math.Abs(luma - lumaold) < 0.00003m)
                        {
                            ulong timestamp = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldlumatime == 0)
                            {
                                oldlumatime = timestamp;
                            }
                            // Same whole-second rule as black: with freezetime 5, "Freeze Start"
                            // needs at least 6 s of unchanged luma.
                            if ((timestamp - oldlumatime) / 1000000000 > freezetime && !isfreeze)
                            {
                                // The freeze alarm gives a beep, a log line, the banner and
                                // freeze_status. It does not change the border or send mail.
                                isfreeze = true;
                                Thread t = new Thread(PlayBeep);
                                t.Start();
                                if (islog)
                                {
                                    Thread log = new Thread(() => writelog("Freeze Start"));
                                    log.Start();
                                }
                                try
                                {
                                    if (llb2.InvokeRequired)
                                    {
                                        llb2.Invoke(new MethodInvoker(
                                        delegate ()
                                        {
                                            llb2.Visible = true;


                                        }

                                        ));
                                    }
                                    else
                                    {
                                        llb2.Visible = true;
                                    }
                                }
                                catch (Exception m)
                                {

                                }
                                changesetting(idx + 1, "freeze_status", "1");

                            }

                        }
                        else
                        {
                            // The changed frame becomes the new reference before the run is
                            // closed.
                            lumaold = luma;
                            if (oldlumatime != 0)
                            {
                                oldlumatime = 0;
                                if (isfreeze)
                                {
                                    isfreeze = false;
                                    if (islog)
                                    {
                                        Thread log = new Thread(() => writelog("Freeze End"));
                                        log.Start();
                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke(new MethodInvoker(
                                            delegate ()
                                            {
                                                llb2.Visible = false;


                                            }

                                            ));
                                        }
                                        else
                                        {
                                            llb2.Visible = false;
                                        }
                                    }
                                    catch (Exception m)
                                    {

                                    }
                                    changesetting(idx + 1, "freeze_status", "0");
                                }
                            }
                        }
                    }
                    break;
                case Gst.MessageType.StateChanged:
                    break;
                case Gst.MessageType.Warning:

                    IntPtr warningError = IntPtr.Zero;
                    string warningDebug = null;
                    msg.ParseWarning(ref warningError, ref warningDebug);
                    // Warnings whose debug text contains this source marker are handled exactly
                    // like a UDP timeout, including the 61-timeout repeat and the io_status write.
                    if (warningDebug != null && warningDebug.Contains("gstsrtobject.c(1644)"))
                    {
                        if (!isexit)
                        {
                            try
                            {
                                videocnt++;
                                if (cl == Color.Green || videocnt > 60)
                                {
                                    videocnt = 0;

                                    cl = Color.Red;
                                    Invalidate();
                                    Thread t = new Thread(PlayBeep);
                                    t.Start();
                                    if (islog)
                                    {
                                        Thread log = new Thread(() => writelog("IO Error"));
                                        log.Start();
                                    }
                                    if (enable_mail)
                                    {
                                        Thread mail = new Thread(() => videoinputerror());
                                        mail.Start();
                                    }
                                }
                                changesetting(idx + 1, "io_status", "1");
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }

                    break;


            }
        }
        /// <summary>
        /// Appends one comma-separated line per event to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt, one
        /// file per day. Each line holds the timestamp, idx + 1, the address, the channel name and
        /// the message. If the Log folder is missing, AppendAllText throws and the line is silently
        /// dropped.
        /// </summary>
        private void writelog(string msg)
        {
            try
            {
                lock (statuslock)
                System.IO.File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", " + (idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);

            }
            catch (Exception e)
            {
            }
        }



        /// <summary>
        /// Runs on the streaming thread for every message. Only the prepare-window-handle request
        /// gets past the first check.
        /// </summary>
        private void OnBusSyncMessage(object o, Gst.SyncMessageArgs args)
        {
            Gst.Bus obj = o as Gst.Bus;
            Gst.Message msg = args.Message;
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg))
                return;

            Gst.Element src = msg.Src as Gst.Element;
            if (src == null)
                return;

            // The overlay element is searched for in the whole pipeline and not taken from the
            // message source, so the sink is found whichever element posted the request.
            src = _pipeline;
            Gst.Element overlay = (src as Gst.Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);

            if (overlay == null)
                Console.WriteLine("Overlay is null");
            var gstOverlay = new Gst.Video.VideoOverlayAdapter(overlay.Handle);

            // Uses the handle cached in the constructor, so no WinForms call happens on this
            // thread.
            gstOverlay.WindowHandle = _videoPanelHandle;

            // Lets the sink handle mouse and key events arriving in the panel window.
            gstOverlay.HandleEvents(true);
        }

        /// <summary>
        /// Builds the child controls: the video panel on the left, the peak meter and two rotated
        /// value labels on the right, the black and freeze banners, the speaker icon and the
        /// watchdog timer. The banners are placed from the panel size at this point, and startview
        /// centres them again.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.videoPanel = new System.Windows.Forms.Panel();
            this.lbl1 = new gstreamer15.customlbl();
            this.lbl2 = new gstreamer15.customlbl();
            this.pic = new System.Windows.Forms.PictureBox();
            this.llb1 = new System.Windows.Forms.Label();
            this.llb2 = new System.Windows.Forms.Label();
            this.tmr_clock = new System.Windows.Forms.Timer(this.components);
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
            this.audiometer.Location = new System.Drawing.Point(503, 53);
            this.audiometer.Name = "audiometer";
            this.audiometer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.audiometer.Size = new System.Drawing.Size(25, 290);
            this.audiometer.TabIndex = 49;
            // 
            // videoPanel
            // 
            this.videoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.lbl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor =Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new System.Drawing.Size(25, 80);
            this.lbl1.Location = new System.Drawing.Point(490, 12);
           
            
            // 
            // lbl2
            // 
            this.lbl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new System.Drawing.Size(25, 80);
            this.lbl2.Location = new System.Drawing.Point(503, 12);
            
            // 
            // llb1
            // 
            this.llb1 = new System.Windows.Forms.Label();
            this.llb1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb1.ForeColor = System.Drawing.Color.Red;
            this.llb1.BackColor = System.Drawing.Color.Blue;
            this.llb1.AutoSize = true;
            this.llb1.Padding = new Padding(6);
            this.llb1.Width = this.Width;
            this.llb1.Height = 50;
            this.llb1.Location = new System.Drawing.Point(this.Width / 2, this.Height / 2);
            this.llb1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.llb1.Text = "BLACK FRAME";
            this.llb1.Visible = false;
            this.llb2 = new System.Windows.Forms.Label();
            this.llb2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb2.ForeColor = System.Drawing.Color.Red;
            this.llb2.BackColor = System.Drawing.Color.Blue;
            this.llb2.AutoSize = true;
            this.llb2.Padding = new Padding(6);
            this.llb2.Width = this.Width;
            this.llb2.Height = 50;
            this.llb2.Location = new System.Drawing.Point(0, 0);
            this.llb2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.llb2.Text = "FREEZE FRAME";
            this.llb2.Visible = false;
            this.pic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left)));
            // 
            // pic
            // 
            this.pic.BackgroundImage = gstreamer15.Properties.Resources.audio;
            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);
            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);
            // 
            // tmr_clock
            // 
            this.tmr_clock.Interval = 2000;
            this.tmr_clock.Tick += new System.EventHandler(this.tmr_clock_Tick);

            this.tmr_clock.Enabled = false;
            // 
            // custompanelsrt
            // 
            this.BackColor = SystemColors.Control;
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
            videoPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);
        }
        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// A right click builds a fresh menu whose labels reflect the current fullscreen and alarm
        /// states. The items reuse the panel's own handlers for the fullscreen toggle, reload, mute
        /// and the alarm toggle.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastmenu?.Dispose();
                ContextMenuStrip m = lastmenu = new ContextMenuStrip();
                ToolStripMenuItem fullscreen = new ToolStripMenuItem();
                fullscreen.Name = "addToolStripMenuItem1";
                fullscreen.Size = new System.Drawing.Size(175, 24);
                if (isfullscreen)
                {
                    fullscreen.Text = "Exit FullScreen";
                    fullscreen.Image = gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    fullscreen.Text = "FullScreen";
                    fullscreen.Image = gstreamer15.Properties.Resources.fullscreen;
                }
                // Reuses the double-click toggle, so the menu and the mouse always switch the same
                // state.
                fullscreen.Click += videoPanel_doubleClick;

                ToolStripMenuItem reload = new ToolStripMenuItem();
                reload.Name = "removeToolStripMenuItem1";
                reload.Size = new System.Drawing.Size(175, 24);
                reload.Text = "Reload";
                reload.Image = gstreamer15.Properties.Resources.reload;
                reload.Click += reloadpanel;
                ToolStripMenuItem mute = new ToolStripMenuItem();
                mute.Name = "muteToolStripMenuItem1";
                mute.Size = new System.Drawing.Size(175, 24);
                mute.Text = "Mute";
                mute.Image = gstreamer15.Properties.Resources.mute;
                mute.Click += pic_Click;

                ToolStripMenuItem alarm = new ToolStripMenuItem();
                alarm.Name = "alarmToolStripMenuItem1";
                alarm.Size = new System.Drawing.Size(175, 24);

                if (isalarm)
                {
                    alarm.Text = "Disable Alarm";
                    alarm.Image = gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarm.Text = "Enable Alarm";
                    alarm.Image = gstreamer15.Properties.Resources.enablealarm;
                }
                alarm.Click += alarm_Click;

                m.Items.AddRange(new ToolStripItem[] {
            fullscreen,reload,mute,alarm});
                m.Name = "contextMenuStrip1";
                m.Size = new System.Drawing.Size(176, 104);

                m.Show(videoPanel, e.Location);
                m.Show(Cursor.Position);

            }
        }
        /// <summary>
        /// Stops this pipeline by going to Paused and then Null, then asks the parent Form19 to
        /// rebuild the panel with the saved address, name, geometry and LED count. If the parent is
        /// not a Form19, m is null and the call throws into the empty catch, with the pipeline
        /// already stopped.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {
                _pipeline.SetState(Gst.State.Paused);
                _pipeline.SetState(Gst.State.Null);
                
                Form19 m = this.Parent as Form19;
                m.reinitsrt(this.Name, udppath, channelname, height, width, x, y, ledcount, false);
            }
            catch (Exception m)
            {
            }
        }
        /// <summary>
        /// Starts config\mvc.exe with blackframe, blackdetect and freezedetect filter arguments on
        /// the given path and reads its stderr line by line into ffmpeg_ErrorDataReceived. The
        /// process id is stored for the watchdog timer, which starts the process again when it is
        /// gone.
        /// </summary>
        private void startalarm(string path, string videosrccodec)
        {
            string args = "";
            // Quotes are removed from the path so that it stays one quoted argument, and a null
            // path becomes empty.
            args = " -hide_banner -nostats -thread_queue_size 4120 -re -i \"" + (path ?? "").Replace("\"", string.Empty) + "\"";
            args += " -vf \"blackframe=99:32,blackdetect,freezedetect = n = -65dB: d = 4\" -f null -";
            Diag.ProcessStartInfo ffmpeg_ProcessInfo = new Diag.ProcessStartInfo();
            ffmpeg_ProcessInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "config\\mvc.exe";
            ffmpeg_ProcessInfo.CreateNoWindow = true;
            ffmpeg_ProcessInfo.RedirectStandardError = true;
            ffmpeg_ProcessInfo.UseShellExecute = false;
            ffmpeg_ProcessInfo.Arguments = args;
            ffmpeg_ProcessInfo.WindowStyle = Diag.ProcessWindowStyle.Hidden;
            Diag.Process ffmpeg_Process = new Diag.Process();
            ffmpeg_Process.EnableRaisingEvents = true;
            ffmpeg_Process.ErrorDataReceived += new Diag.DataReceivedEventHandler(ffmpeg_ErrorDataReceived);
            ffmpeg_Process.Exited += new EventHandler(myProcess_Exited);
            ffmpeg_Process.StartInfo = ffmpeg_ProcessInfo;
            ffmpeg_Process.Start();
            // Asynchronous reading has to start after Start. Lines then arrive on a separate
            // thread, not the UI thread.
            ffmpeg_Process.BeginErrorReadLine();
            procid = ffmpeg_Process.Id;
            tmr_clock.Enabled = true;
        }
        void myProcess_Exited(object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception j)
            {
            }

        }
        /// <summary>
        /// Parses each stderr line of the startalarm process. Freeze markers show or hide the
        /// FREEZE banner, lines containing pblack show the BLACK banner, and any other line hides
        /// it again. It shares isblack and the banners with the GStreamer black detection in
        /// OnBusMessage.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, Diag.DataReceivedEventArgs e)
        {
            try
            {
                // The start of a freeze beeps unless the panel is closing. The end of a freeze
                // only hides the banner.
                if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
                {
                    if (isexit == false)
                    {
                        Thread t = new Thread(PlayBeep);
                        t.Start();
                    }
                    try
                    {
                        if (llb2.InvokeRequired)
                        {
                            llb2.Invoke(new MethodInvoker(
                            delegate ()
                            {
                                llb2.Visible = true;
                            }

                            ));
                        }
                        else
                        {
                            llb2.Visible = true;
                        }
                    }
                    catch (Exception d)
                    {

                    }
                }
                else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
                {
                    try
                    {
                        if (llb2.InvokeRequired)
                        {
                            llb2.Invoke(new MethodInvoker(
                            delegate ()
                            {
                                llb2.Visible = false;
                            }

                            ));
                        }
                        else
                        {
                            llb2.Visible = false;
                        }
                    }
                    catch (Exception d)
                    {

                    }

                }
                if (e.Data.Contains("pblack"))
                {
                    // While black, each further pblack line increments blackcnt, and the beep
                    // repeats once the count passes 700. That happens on the 702nd pblack line
                    // after the last beep.
                    if ((isblack == false || blackcnt > 700) && isexit == false)
                    {
                        blackcnt = 0;
                        if (isexit == false)
                        {
                            Thread t = new Thread(PlayBeep);
                            t.Start();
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
                                llb1.Invoke(new MethodInvoker(
                                delegate ()
                                {
                                    llb1.Visible = true;
                                }

                                ));
                            }
                            else
                            {
                                llb1.Visible = true;
                            }
                        }
                        catch (Exception d)
                        {

                        }


                    }
                }
                else
                {
                    // Any line without pblack ends the black state at once, so unrelated stderr
                    // lines also hide the banner.
                    if (isblack == true)
                    {
                        isblack = false;
                        try
                        {
                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke(new MethodInvoker(
                                delegate ()
                                {
                                    blackcnt = 0;
                                    llb1.Visible = false;


                                }

                                ));
                            }
                            else
                            {
                                blackcnt = 0;
                                llb1.Visible = false;
                            }
                        }
                        catch (Exception d)
                        {

                        }

                    }
                }
                // black_end hides the banner and resets blackcnt without touching isblack.
                if (e.Data.Contains("black_end"))
                {
                    try
                    {
                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke(new MethodInvoker(
                            delegate ()
                            {
                                blackcnt = 0;
                                llb1.Visible = false;


                            }

                            ));
                        }
                        else
                        {
                            blackcnt = 0;
                            llb1.Visible = false;
                        }
                    }
                    catch (Exception d)
                    {

                    }
                }


            }
            catch (Exception j)
            {

            }
        }
        #endregion
        /// <summary>
        /// Builds the live pipeline as one launch string. srtsrc (udp) feeds decodebin (decoder).
        /// The video branch runs through queue2, the optional transcode fragment, videoconvert,
        /// videoanalyse, textoverlay (txt) and the sink chain in deinter. The audio branch at
        /// "decoder." runs through queue2, audioconvert, level, a muted volume (vol) and
        /// autoaudiosink. Other methods look elements up by these names, so renaming one here
        /// breaks them.
        /// </summary>
        public Pipeline CreatePipeline(string name)
        {
            // videoanalyse posts analysis messages only when message is true, so the alarm setting
            // decides whether black and freeze detection run from the start.
            string alarm = "false";
            if (isalarm)
            {
                alarm = "true";
            }
            else
            {
                alarm = "false";
            }
            deinter = "";
            // For example, with ismviewbg on and isdeinterlace off this gives "! videoconvert  !
            // video/x-raw,format=BGRA  ! d3dvideosink ", and with both off it gives just " !
            // d3dvideosink ".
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
                // The fragment always ends with the sink, so the " sync=false" that follows it in
                // the launch string becomes a property of d3dvideosink.
                deinter += " ! d3dvideosink ";
            }
            else
            {
                deinter = " ! d3dvideosink ";
            }
            // do-timestamp stamps buffers as they arrive. Both sinks run with sync=false, so
            // frames and audio are rendered as they come and not against the clock. level with
            // message=true posts the per-channel peak messages that OnBusMessage reads.
            return (Gst.Pipeline)Gst.Parse.Launch(" srtsrc   name=udp  do-timestamp=true      ! decodebin name=decoder ! queue2 " + trans + "  ! videoconvert ! videoanalyse name=videoanalyse message=" + alarm + " !  textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 20\"  draw-outline=true " + deinter + " sync=false decoder. ! queue2 !  audioconvert ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink sync=false");
        }
        /// <summary>
        /// Builds an HLS variant element by element. souphttpsrc feeds hlsdemux, whose runtime pad
        /// feeds decodebin. Decoded video passes a queue, a 13 fps videorate, a 480x270 videoscale,
        /// videoconvert and textoverlay into d3dvideosink. Decoded audio passes a queue,
        /// audioconvert, level and a muted volume into autoaudiosink. Returns null when an element
        /// cannot be made or a static link fails.
        /// </summary>
        public Pipeline CreatePipelinenew(string name)
        {
            Element srcElement = ElementFactory.Make("souphttpsrc", "udp");
            // The source is marked live, set to keep retrying and set to keep its connection
            // alive.
            srcElement["is-live"] = true;
            srcElement["retries"] = -1;
            srcElement["keep-alive"] = true;
            Element videoQueue = ElementFactory.Make("queue", "video_queue");
            Element videoQueue1 = ElementFactory.Make("queue", "video_queue1");



            Element decoderElement = ElementFactory.Make("decodebin", "dv");

            Element videoRate = ElementFactory.Make("videorate", "vr");
            // Caps filters fix the output: videorate must produce 13 fps and videoscale 480x270
            // before conversion.
            Caps videoRateCaps = Caps.FromString("video/x-raw,framerate=13/1");
            Element videoRateFilter = ElementFactory.Make("capsfilter", "filter");
            videoRateFilter["caps"] = videoRateCaps;

            Element videoScale = ElementFactory.Make("videoscale", "vscale");
            Caps videoScaleCaps = Caps.FromString("video/x-raw,width=480,height=270");
            Element videoScaleFilter = ElementFactory.Make("capsfilter", "filtervs");
            videoScaleFilter["caps"] = videoScaleCaps;




            Element demux = ElementFactory.Make("hlsdemux", "demux");



            Element videoConvert = ElementFactory.Make("videoconvert", "csp");

            Element videoSink = ElementFactory.Make("d3dvideosink", "autovideosink");

            Element audioQueue = ElementFactory.Make("queue", "audio_queue");

            Element audioQueue1 = ElementFactory.Make("queue", "audio_queue1");
            Element audioDecoderElement = ElementFactory.Make("decodebin", "adec");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");

            Element level = ElementFactory.Make("level", "lvl");
            level["message"] = true;
            Element volume = ElementFactory.Make("volume", "vol");
            volume["mute"] = true;

            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");


            Element osd = ElementFactory.Make("textoverlay", "txt");
            // Integer enum values of textoverlay: valignment 2 is top and halignment 0 is left,
            // matching getvalign and gethalign.
            osd["valignment"] = 2;
            osd["halignment"] = 0;
            osd["font-desc"] = "Sans, 20";
            osd["draw-outline"] = true;
            Pipeline pipeline = new Pipeline("test-pipeline");

            // A failed Make returns null, so the whole build is abandoned before any linking.
            if (srcElement == null || videoQueue1 == null || decoderElement == null || videoRate == null || videoScaleFilter == null || videoScale == null || videoRateFilter == null || videoQueue == null || demux == null || videoConvert == null || videoSink == null || pipeline == null || osd == null || audioQueue == null || audioQueue1 == null || audioDecoderElement == null || audioConvert == null || level == null || volume == null || audioresample == null || audioSink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }

            pipeline.Add(srcElement, decoderElement, videoConvert, videoQueue1, videoQueue, demux, videoSink, osd, videoRate, videoRateFilter, videoScale, videoScaleFilter);
            pipeline.Add(audioQueue1, audioConvert, level, volume, audioSink);
            if (srcElement.Link(demux) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // hlsdemux exposes its stream pad at runtime; it feeds the decoder.
            demux.PadAdded += delegate (object o, PadAddedArgs args) { args.NewPad.Link(decoderElement.GetStaticPad("sink")); };
            // Decoded pads are routed by the name of their first caps structure. The first video
            // pad goes to videoQueue1 and the first audio pad to audioQueue1. A later pad of the
            // same kind stays unlinked because that queue's sink pad is already taken. isvideo and
            // isaudio record what was seen.
            decoderElement.PadAdded += delegate (object o, PadAddedArgs args)
            {
                Caps caps = args.NewPad.QueryCaps();

                if (caps == null)
                    return;

                Structure structure = caps[0];
                if (structure.Name.Contains("video"))
                {
                    isvideo = true;
                    Pad sinkPad = videoQueue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }
                if (structure.Name.Contains("audio"))
                {
                    isaudio = true;
                    Pad sinkPad = audioQueue1.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);
                }



            };
            // Once decodebin has announced all its pads, a missing video or audio stream turns the
            // border red, plays the long beep and, if mail is enabled, sends a mail. When both are
            // missing, only the audio mail is sent.
            decoderElement.NoMorePadsEvent += delegate (object o, EventArgs args)
            {
                if (isaudio == false || isvideo == false)
                {
                    cl = Color.Red;
                    Invalidate();
                    Thread st = new Thread(PlayBeeplong);
                    st.Start();

                    if (enable_mail)
                    {
                        if (isaudio == false)
                        {
                            Thread tm = new Thread(() => sendmail("Input has no audio signal "));
                            tm.Start();
                        }
                        else if (isvideo == false)
                        {
                            Thread tm = new Thread(() => sendmail("Input has no Vidio signal"));
                            tm.Start();
                        }

                    }
                }


            };
            // A removed decoded pad means that stream kind has gone. Its flag is cleared, the
            // border turns red, the long beep plays and a mail goes out if enabled. This is
            // skipped while the panel is closing.
            decoderElement.PadRemoved += delegate (object o, PadRemovedArgs args)
            {
                try
                {
                    if (isexit == false)
                    {

                        Caps caps = args.OldPad.QueryCaps();

                        if (caps == null)
                            return;

                        Structure structure = caps[0];
                        if (structure.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            Invalidate();
                            Thread t = new Thread(PlayBeeplong);
                            t.Start();
                            if (enable_mail)
                            {
                                Thread tm = new Thread(() => sendmail("Input lost Vidio signal"));
                                tm.Start();

                            }
                        }
                        else if (structure.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            Invalidate();
                            Thread t = new Thread(PlayBeeplong);
                            t.Start();
                            if (enable_mail)
                            {
                                Thread tm = new Thread(() => sendmail("Input lost audio signal "));
                                tm.Start();
                            }
                        }

                    }
                }
                catch (Exception j)
                {

                }


            };
            // The fixed parts of both branches are linked here, and any failed link abandons the
            // pipeline with null.
            if (videoQueue1.Link(videoRate) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoRate.Link(videoRateFilter) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoRateFilter.Link(videoScale) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoScale.Link(videoScaleFilter) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoScaleFilter.Link(videoConvert) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (audioQueue1.Link(audioConvert) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoConvert.Link(osd) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (osd.Link(videoSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            if (audioConvert.Link(level) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (level.Link(volume) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (volume.Link(audioSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipeline;
        }
        /// <summary>
        /// Builds a UDP variant. udpsrc is linked to tsdemux, one queue2 feeds a decodebin for
        /// video and another queue2 feeds a second decodebin for audio. Video passes videoconvert
        /// and two textoverlays into autovideosink, and audio passes audioconvert, level, a muted
        /// volume and audioresample into autoaudiosink. The method is static, so its handlers touch
        /// no panel state.
        /// </summary>
        private static Pipeline CreatePipelinenew1(string name)
        {
           
            Element srcElement = ElementFactory.Make("udpsrc", "udp");
            // udpsrc's timeout is in nanoseconds, so 100000000 means 0.1 s without data before a
            // GstUDPSrcTimeout message. buffer-size asks for a 20000000-byte receive buffer.
            srcElement["timeout"] = 100000000;
            srcElement["buffer-size"] = 20000000;
            Element videoQueue = ElementFactory.Make("queue2", "video_queue");

            Element decoderElement = ElementFactory.Make("decodebin", "d");

            Element videoConvert = ElementFactory.Make("videoconvert", "csp");

            Element demux = ElementFactory.Make("tsdemux", "demux");



            Element audioQueue = ElementFactory.Make("queue2", "audio_queue");

            Element videoSink = ElementFactory.Make("autovideosink", "autovideosink");
            Element audioDecoderElement = ElementFactory.Make("decodebin", "adec");
            Element audioConvert = ElementFactory.Make("audioconvert", "acv");

            Element level = ElementFactory.Make("level", "lvl");
            level["message"] = true;
            Element volume = ElementFactory.Make("volume", "vol");
            volume["mute"] = true;

            Element audioresample = ElementFactory.Make("audioresample", "aesample");
            Element audioSink = ElementFactory.Make("autoaudiosink", "as");




            Element osd = ElementFactory.Make("textoverlay", "txt");
            osd["valignment"] = 2;
            osd["halignment"] = 0;
            osd["font-desc"] = "Sans, 20";
            osd["draw-outline"] = true;

            Element osd1 = ElementFactory.Make("textoverlay", "txt1");
            osd1["valignment"] = 2;
            // halignment 2 places this second overlay on the right while osd stays on the left,
            // and both sit at the top.
            osd1["halignment"] = 2;
            osd1["font-desc"] = "Sans, 20";
            osd1["draw-outline"] = true;

            Pipeline pipeline = new Pipeline("test-pipeline");

            if (srcElement == null || decoderElement == null || videoQueue == null || demux == null || videoConvert == null || videoSink == null || pipeline == null || osd == null || osd1 == null || audioQueue == null || audioDecoderElement == null || audioConvert == null || level == null || volume == null || audioresample == null || audioSink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }

            pipeline.Add(srcElement, decoderElement, videoConvert, videoQueue, demux, videoSink, osd, osd1);
            pipeline.Add(audioQueue, audioDecoderElement, audioConvert, level, volume, audioresample, audioSink);

            if (srcElement.Link(demux) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            // Only video pads of the first decodebin and audio pads of the second are linked, and
            // each sink pad takes only the first matching pad.
            decoderElement.PadAdded += delegate (object o, PadAddedArgs args)
            {
                Caps caps = args.NewPad.QueryCaps();

                if (caps == null)
                    return;

                Structure structure = caps[0];
                if (structure.Name.Contains("video"))
                {


                    Pad sinkPad = videoConvert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);

                }
            };
            audioDecoderElement.PadAdded += delegate (object o, PadAddedArgs args)
            {
                Caps caps = args.NewPad.QueryCaps();

                if (caps == null)
                    return;

                Structure structure = caps[0];
                if (structure.Name.Contains("audio"))
                {
                    Pad sinkPad = audioConvert.GetStaticPad("sink");
                    if (sinkPad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(sinkPad);

                }
            };
            if (audioQueue.Link(audioDecoderElement) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoQueue.Link(decoderElement) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (videoConvert.Link(osd) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (osd.Link(osd1) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (osd1.Link(videoSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }


            if (audioConvert.Link(level) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (level.Link(volume) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (volume.Link(audioresample) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (audioresample.Link(audioSink) == false)
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }

            return pipeline;
        }

        /// <summary>
        /// Configures the already built pipeline for one channel and starts it. It records the
        /// index, address, name and current layout, then sets the srtsrc URI and overlay styling on
        /// elements found by name. It attaches decodebin handlers that track which stream kinds
        /// appear or vanish, then sets Playing. On success every status key becomes "0" when alarms
        /// are on, or empty otherwise.
        /// </summary>
        public void startview(string address, string chname, int id = -1)
        {
            try
            {
                // idx must be set before anything that writes status or logs, because those use
                // idx + 1.
                idx = id;
                // Both banners are centred in the current panel size, with the freeze banner 50
                // pixels lower so the two do not overlap.
                llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
                llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, ((this.Height - llb2.Height) / 2)+50);
                udppath = address;
                channelname = chname;
                // The size and location stored here are what leaving fullscreen restores, so this
                // must run before any fullscreen toggle.
                height = this.Height;
                width = this.Width;
                x = this.Location.X;
                y = this.Location.Y;
                ledcount = audiometer.LEDCount;

                Element Source = _pipeline.GetByName("udp");
                Element text = _pipeline.GetByName("txt");
                Element decodebin = _pipeline.GetByName("decoder");
                // The SRT query sets caller mode, a packet size of 1316 and a latency of 500.
                Source["uri"] = address + "?mode=caller&pksize=1316&latency=500";
                // textoverlay parses its text as markup, so the name is escaped. & is replaced
                // first so that the entities added after it are not escaped twice. For example,
                // A&B <1> becomes A&amp;B &lt;1&gt;.
                text["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");

                text["font-desc"] = mviewfontfamily + ", " + fontsize;
                // Colors come from config as HTML color strings and are converted to ARGB
                // integers. A string that FromHtml cannot parse throws, and the catch below then
                // skips the rest of startview, including Playing.
                text["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();


                text["draw-outline"] = ismviewoutline;
                text["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
                text["shaded-background"] = ismviewbg;
                text["shading-value"] = (int)(mviewbgalpha * 25.5);
                text["valignment"] = getvalign(valign);
                text["halignment"] = gethalign(halign);
                // Unlike in CreatePipelinenew, these handlers only record stream kinds, and
                // linking decodebin's pads is left to the launch string. Each call of startview
                // adds another set of handlers to the same decodebin.
                decodebin.PadAdded += delegate (object o, PadAddedArgs args)
                {


                    Caps caps = args.NewPad.QueryCaps();

                    if (caps == null)
                        return;

                    Structure structure = caps[0];
                    if (structure.Name.Contains("video"))
                    {
                        isvideo = true;

                    }
                    if (structure.Name.Contains("audio"))
                    {
                        isaudio = true;
                    }



                };
                // Same no-stream rule as in CreatePipelinenew: a red border, the long beep and at
                // most one mail, with audio checked first.
                decodebin.NoMorePadsEvent += delegate (object o, EventArgs args)
                {
                    if (isaudio == false || isvideo == false)
                    {
                        cl = Color.Red;
                        Invalidate();
                        Thread st = new Thread(PlayBeeplong);
                        st.Start();

                        if (enable_mail)
                        {
                            if (isaudio == false)
                            {
                                Thread tm = new Thread(() => sendmail("Input has no audio signal "));
                                tm.Start();
                            }
                            else if (isvideo == false)
                            {
                                Thread tm = new Thread(() => sendmail("Input has no Vidio signal"));
                                tm.Start();
                            }

                        }
                    }


                };
                // Same lost-stream alarm as in CreatePipelinenew, skipped while the panel is
                // closing.
                decodebin.PadRemoved += delegate (object o, PadRemovedArgs args)
                {
                    try
                    {
                        if (isexit == false)
                        {

                            Caps caps = args.OldPad.QueryCaps();

                            if (caps == null)
                                return;

                            Structure structure = caps[0];
                            if (structure.Name.Contains("video"))
                            {
                                isvideo = false;
                                cl = Color.Red;
                                Invalidate();
                                Thread t = new Thread(PlayBeeplong);
                                t.Start();
                                if (enable_mail)
                                {
                                    Thread tm = new Thread(() => sendmail("Input lost Vidio signal"));
                                    tm.Start();

                                }
                            }
                            else if (structure.Name.Contains("audio"))
                            {
                                isaudio = false;
                                cl = Color.Red;
                                Invalidate();
                                Thread t = new Thread(PlayBeeplong);
                                t.Start();
                                if (enable_mail)
                                {
                                    Thread tm = new Thread(() => sendmail("Input lost audio signal "));
                                    tm.Start();
                                }
                            }

                        }
                    }
                    catch (Exception j)
                    {

                    }


                };

                // Returns early on Failure, leaving the status file unchanged. An asynchronous
                // result still counts as started.
                StateChangeReturn ret = _pipeline.SetState(Gst.State.Playing);

                if (ret == Gst.StateChangeReturn.Failure)
                {
                    Console.WriteLine("Unable to set the pipeline to the playing state");
                    return;
                }
                if (isalarm)
                {
                    changestatus(idx + 1, "0");
                }
                else
                {
                    changestatus(idx + 1, "");
                }


            }
            catch (Exception e)
            {
            }

        }
        /// <summary>
        /// Same setup as startview, but the URI sets only caller mode, with no packet size or
        /// latency, and no status file is written after Playing. The layout capture and the
        /// decodebin handlers are the same.
        /// </summary>
        public void startviewinit(string address, string chname, int id = -1)
        {
            try
            {
                idx = id;
                llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
                llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, ((this.Height - llb2.Height) / 2) + 50);
                udppath = address;
                channelname = chname;
                height = this.Height;
                width = this.Width;
                x = this.Location.X;
                y = this.Location.Y;
                ledcount = audiometer.LEDCount;

                Element Source = _pipeline.GetByName("udp");
                Element text = _pipeline.GetByName("txt");
                Element decodebin = _pipeline.GetByName("decoder");
                Source["uri"] = address + "?mode=caller";
                text["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");

                text["font-desc"] = mviewfontfamily + ", " + fontsize;
                text["color"] = ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
                text["draw-outline"] = ismviewoutline;
                text["outline-color"] = ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
                text["shaded-background"] = ismviewbg;
                text["shading-value"] = (int)(mviewbgalpha * 25.5);
                text["valignment"] = getvalign(valign);
                text["halignment"] = gethalign(halign);
                decodebin.PadAdded += delegate (object o, PadAddedArgs args)
                {


                    Caps caps = args.NewPad.QueryCaps();

                    if (caps == null)
                        return;

                    Structure structure = caps[0];
                    if (structure.Name.Contains("video"))
                    {
                        isvideo = true;

                    }
                    if (structure.Name.Contains("audio"))
                    {
                        isaudio = true;
                    }



                };
                decodebin.NoMorePadsEvent += delegate (object o, EventArgs args)
                {
                    if (isaudio == false || isvideo == false)
                    {
                        cl = Color.Red;
                        Invalidate();
                        Thread st = new Thread(PlayBeeplong);
                        st.Start();

                        if (enable_mail)
                        {
                            if (isaudio == false)
                            {
                                Thread tm = new Thread(() => sendmail("Input has no audio signal "));
                                tm.Start();
                            }
                            else if (isvideo == false)
                            {
                                Thread tm = new Thread(() => sendmail("Input has no Vidio signal"));
                                tm.Start();
                            }

                        }
                    }


                };
                decodebin.PadRemoved += delegate (object o, PadRemovedArgs args)
                {
                    try
                    {
                        if (isexit == false)
                        {
                            Console.WriteLine("padremoved");
                            Caps caps = args.OldPad.QueryCaps();

                            if (caps == null)
                                return;

                            Structure structure = caps[0];
                            if (structure.Name.Contains("video"))
                            {
                                isvideo = false;
                                cl = Color.Red;
                                Invalidate();
                                Thread t = new Thread(PlayBeeplong);
                                t.Start();
                                if (enable_mail)
                                {
                                    Thread tm = new Thread(() => sendmail("Input lost Vidio signal"));
                                    tm.Start();

                                }
                            }
                            else if (structure.Name.Contains("audio"))
                            {
                                isaudio = false;
                                cl = Color.Red;
                                Invalidate();
                                Thread t = new Thread(PlayBeeplong);
                                t.Start();
                                if (enable_mail)
                                {
                                    Thread tm = new Thread(() => sendmail("Input lost audio signal "));
                                    tm.Start();
                                }
                            }

                        }
                    }
                    catch (Exception j)
                    {

                    }


                };

                StateChangeReturn ret = _pipeline.SetState(Gst.State.Playing);

                if (ret == Gst.StateChangeReturn.Failure)
                {
                    Console.WriteLine("Unable to set the pipeline to the playing state");
                    return;
                }


            }
            catch (Exception e)
            {
            }

        }
        /// <summary>
        /// Mutes this panel's vol element and hides the speaker icon. Any exception is swallowed.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                Element vol = _pipeline.GetByName("vol");
                vol["mute"] = true;
                pic.Visible = false;

            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Pad probe callback that only logs and returns Ok, which lets data through unchanged.
        /// </summary>
        private PadProbeReturn probe_block(Pad pad, PadProbeInfo info)
        {
            Console.WriteLine("mutedone");


            return PadProbeReturn.Ok;
        }




        #region

        /// <summary>
        /// Teardown order matters. isexit is set first so that handlers on other threads stop
        /// raising alarms. Then the components are disposed, the bus handlers are removed before
        /// the pipeline goes to Ready and Null and is disposed, and finally the GLib loop is quit
        /// so its thread can end.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {

                isexit = true;

                if (disposing && components != null)
                {
                    components.Dispose();
                }
                videoPanel = null;
                audiometer = null;
                lbl1 = null;
                lbl2 = null;
                pic = null;
                if (_pipeline != null)
                {
                    _pipeline.Bus.Message -= OnBusMessage;
                    _pipeline.Bus.SyncMessage -= OnBusSyncMessage;
                }
                _pipeline.SetState(Gst.State.Ready);
                _pipeline?.SetState(Gst.State.Null);
                _pipeline?.Dispose();
                _mainLoop.Quit();
                // Forces a collection and waits for finalizers of the released objects before
                // base.Dispose runs.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                base.Dispose(disposing);
            }
            catch (Exception e)
            {

            }

        }
        #endregion

        /// <summary>
        /// A single click makes this panel the audible one: the parent's stopaudio runs first, then
        /// this panel's vol is unmuted and the speaker icon is shown. If the parent is not a
        /// Form19, the call throws and nothing is unmuted.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {

                Form19 m1 = this.Parent as Form19;
                m1.stopaudio();
                Element vol = _pipeline.GetByName("vol");
                vol["mute"] = false;

                pic.Visible = true;


            }
            catch (Exception m)
            {

            }
        }

        /// <summary>
        /// Mutes this panel again. It also handles the context menu's Mute item.
        /// </summary>
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                Element vol = _pipeline.GetByName("vol");
                vol["mute"] = true;

                pic.Visible = false;

            }
            catch (Exception m)
            {

            }

        }

        /// <summary>
        /// Toggles fullscreen within the parent. Entering takes the parent's width and height at
        /// 0,0, sets a 100-LED meter and brings the panel to the front. Leaving restores the size,
        /// location and LED count captured in startview.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try
            {
                if (isfullscreen == false)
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
            }

            catch (Exception k)
            {
            }
        }
        /// <summary>
        /// Sizes a form to a screen's bounds and sets its start position to manual.
        /// </summary>
        private void setFormLocation(System.Windows.Forms.Form form, Screen screen)
        {
            Rectangle r = screen.Bounds;
            form.SetBounds(r.X, r.Y, r.Width, r.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
        //my ESC button for leaving fullscreen
        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape leaves fullscreen the same way the double-click toggle does. It depends on
            // videoPanel holding the focus, which entering fullscreen gives it.
            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen)
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    isfullscreen = false;
                    lbl1.Focus();
                }
            }

        }
        /// <summary>
        /// Public alarm for a stream that cannot be played: a red border, the medium beep and, if
        /// mail is enabled, one mail that bypasses the throttle.
        /// </summary>
        public void playerror()
        {
            cl = Color.Red;
            Invalidate();
            Thread t = new Thread(PlayBeepmedium);
            t.Start();
            if (enable_mail)
            {
                Thread tm = new Thread(() => sendmail("No Stream in this HLS url or network error"));
                tm.Start();
            }

        }
        /// <summary>
        /// All three beep methods play the configured sound file when it exists, through
        /// SoundPlayer.Play, which returns at once. They differ only in the length of the fallback
        /// Console.Beep: 2.5 s here, 4 s for medium and 10 s for long. Console.Beep blocks for that
        /// time, which is why callers start these on their own threads.
        /// </summary>
        private void PlayBeep()
        {
            if (sndfile != "" && File.Exists(sndfile))
            {
                try
                {
                    System.Media.SoundPlayer sp = new System.Media.SoundPlayer(sndfile);
                    sp.Play();
                }
                catch (Exception p)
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
                    System.Media.SoundPlayer sp = new System.Media.SoundPlayer(sndfile);
                    sp.Play();
                }
                catch (Exception p)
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
                    System.Media.SoundPlayer sp = new System.Media.SoundPlayer(sndfile);
                    sp.Play();
                }
                catch (Exception p)
                {

                }
            }
            else
            {
                Console.Beep(7000, 10000);
            }

        }
        /// <summary>
        /// Draws the alarm border in cl. The 10-pixel pen is centred on its path, so the rectangle
        /// is inset by 5 and shrunk by 10. For a 500x300 client area, for example, the path is
        /// (5,5,490,290) and the stroke covers 0 to 500.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {


            if (BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
            {

                int borderWidth = 10;
                int offset = borderWidth / 2;
                using (Pen pen = new Pen(cl, borderWidth))
                    e.Graphics.DrawRectangle(pen, new Rectangle(offset, offset,
                          this.ClientSize.Width - borderWidth,
                          this.ClientSize.Height - borderWidth));


            }
        }

        /// <summary>
        /// Thread-safe form of the double-click toggle. The change is marshalled with Invoke, which
        /// blocks until the UI thread has run it and requires the handle to exist.
        /// </summary>
        public void gotofullscreen()
        {
            if (isfullscreen == false)
            {
                this.Invoke(new MethodInvoker(
                   delegate ()
                   {
                       this.Size = new System.Drawing.Size(this.Parent.Width, this.Parent.Height);
                       this.Location = new System.Drawing.Point(0, 0);

                       audiometer.LEDCount = 100;
                       isfullscreen = true;
                       videoPanel.Focus();
                       this.BringToFront();

                   }

    ));
            }
            else
            {
                this.Invoke(new MethodInvoker(
                delegate ()
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;

                }

    ));
            }

        }
        /// <summary>
        /// Leaves fullscreen through Invoke, and does nothing when the panel is not in fullscreen.
        /// </summary>
        public void exitfullscreen()
        {
            if (isfullscreen)
            {
                this.Invoke(new MethodInvoker(
                delegate ()
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;

                }

    ));
            }
        }
        /// <summary>
        /// Reads settings from the first row of the first table in config\config.xml by column
        /// position. Indices written as n - 1 count columns from 1. All reads share one try, so a
        /// conversion failure stops at that column and every later field keeps its default. A
        /// missing file leaves all defaults.
        /// </summary>
        private void loadsetting()
        {
            try
            {


                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml"))
                {
                    string configfile = AppDomain.CurrentDomain.BaseDirectory + @"config\config.xml";
                    DataSet ds = new DataSet();
                    ds.ReadXml(configfile);
                    enable_mail = Convert.ToBoolean(ds.Tables[0].Rows[0][3].ToString());
                    mail_from = ds.Tables[0].Rows[0][4].ToString();
                    // The stored password is passed through encdec.Decrypt before sendmail uses
                    // it.
                    mail_password = encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
                    smtp_host = ds.Tables[0].Rows[0][6].ToString();
                    smtp_port = Convert.ToInt32(ds.Tables[0].Rows[0][7].ToString());
                    mail_to = ds.Tables[0].Rows[0][8].ToString();
                    cc_to = ds.Tables[0].Rows[0][9].ToString();
                    istranscode = Convert.ToBoolean(ds.Tables[0].Rows[0][13].ToString());
                    sndfile = ds.Tables[0].Rows[0][16].ToString();
                    repeat_mail = Convert.ToInt32(ds.Tables[0].Rows[0][19 - 1].ToString());
                    islog = Convert.ToBoolean(ds.Tables[0].Rows[0][32 - 1].ToString());
                    isalarm = Convert.ToBoolean(ds.Tables[0].Rows[0][16 - 1].ToString());
                    fontsize = ds.Tables[0].Rows[0][33 - 1].ToString();
                    mviewfontfamily = ds.Tables[0].Rows[0][34 - 1].ToString();
                    mviewfontcolor = ds.Tables[0].Rows[0][35 - 1].ToString();
                    mviewoutlinecolor = ds.Tables[0].Rows[0][36 - 1].ToString();
                    ismviewoutline = Convert.ToBoolean(ds.Tables[0].Rows[0][37 - 1].ToString());
                    ismviewbg = Convert.ToBoolean(ds.Tables[0].Rows[0][38 - 1].ToString());
                    mviewbgalpha = Convert.ToInt32(ds.Tables[0].Rows[0][39 - 1].ToString());
                    halign = ds.Tables[0].Rows[0][40 - 1].ToString();
                    valign = ds.Tables[0].Rows[0][41 - 1].ToString();
                    // The thresholds are read as unsigned integers, so a negative value throws and
                    // stops loading at this point.
                    blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][42 - 1].ToString());
                    freezetime = Convert.ToUInt32(ds.Tables[0].Rows[0][43 - 1].ToString());
                    audiotime = Convert.ToUInt32(ds.Tables[0].Rows[0][44 - 1].ToString());
                    isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][45 - 1].ToString());
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Mail throttle for IO alarms. A call more than repeat_mail seconds after the previous
        /// call mails at once. A call inside that window mails only if the last mail is more than
        /// 900 s old. For example, with repeat_mail 30 and alarms every 10 s from t=0, a mail goes
        /// out at 0, then none until t=910, and after a 40 s pause the next alarm mails at once.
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
                    if (DateTime.Now.Subtract(mailsendvid).TotalSeconds > (900))
                    {
                        mailsendvid = DateTime.Now;
                        sendmail("Input Stoped");
                    }
                }
            }
            catch (Exception p)
            {

            }
        }
        /// <summary>
        /// Same throttle as videoinputerror, with its own timestamps for audio alarms.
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
                    if (DateTime.Now.Subtract(mailsendaud).TotalSeconds > (900))
                    {
                        mailsendaud = DateTime.Now;
                        sendmail("Input audio level down");
                    }
                }
            }
            catch (Exception p)
            {

            }
        }



     
        /// <summary>
        /// Builds one alert mail and sends it synchronously over SMTP with SSL. Recipients come
        /// from the comma-separated mail_to and cc_to, plus the sender in To. The subject is the
        /// channel name, the address and the error text. The body has an HTML view and a plain view
        /// with the tags stripped. Any failure, including a bad sender address or an SMTP error, is
        /// swallowed.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(mail_from, "MV Multiview");
                string[] tolist = mail_to.Split(',');
                // Each address is added on its own, so a malformed entry, or an empty one from a
                // trailing comma, is skipped without dropping the rest.
                foreach (string a in tolist)
                {
                    try
                    {
                        mail.To.Add(new MailAddress(a));
                    }
                    catch (Exception p)
                    {

                    }
                }
                string[] cclist = cc_to.Split(',');
                foreach (string a in cclist)
                {
                    try
                    {
                        mail.CC.Add(new MailAddress(a));
                    }
                    catch (Exception p)
                    {

                    }
                }
                // The sender always gets a copy, so the mail has at least one To address even when
                // no configured recipient parses.
                mail.To.Add(new MailAddress(mail_from));
                mail.Subject = channelname + " of " + udppath + " " + error;
                string body = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";
                mail.BodyEncoding = Encoding.GetEncoding("utf-8");
                // The regex removes every tag, so the plain view keeps only the text, here "Dear
                // Sir,".
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(System.Text.RegularExpressions.Regex.Replace(body, "<(.|\n)*?>", string.Empty), null, "text/plain");
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                plainView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                mail.AlternateViews.Add(plainView);
                mail.AlternateViews.Add(htmlView);
                mail.IsBodyHtml = true;
                using System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                smtp.Host = smtp_host;
                smtp.Port = smtp_port;
                // Logs in with the sender address and the decrypted password.
                smtp.Credentials = new System.Net.NetworkCredential(mail_from, mail_password);
                smtp.EnableSsl = true;
                smtp.Send(mail);
            }
            catch (Exception k)
            {

            }

        }
        /// <summary>
        /// Ends the startalarm process by its stored id. If it has already exited, the lookup
        /// throws and nothing happens.
        /// </summary>
        private void killmvc()
        {
            try
            {
                Diag.Process mvc = Diag.Process.GetProcessById(procid);
                mvc.Kill();
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Watchdog run every 2 s. GetProcessById throws when no process has the stored id, and the
        /// catch then starts the process again through startalarm, which stores the new id. The
        /// Process object from the lookup is disposed at once, while the process itself keeps
        /// running.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!isexit && procid != 0)
                {
                    Diag.Process mvc = Diag.Process.GetProcessById(procid);
                    mvc.Dispose();
                }
            }
            catch (Exception ex)
            {
                startalarm(udppath, "");
            }
        }
        /// <summary>
        /// Toggles alarms for this panel. Both directions reset the black and freeze run trackers
        /// so detection starts fresh, and switch videoanalyse's message property so its analysis
        /// messages stop or resume. Disabling also hides both banners and blanks all four status
        /// keys, while enabling leaves the status file as it is.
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
                    Element analyse = _pipeline.GetByName("videoanalyse");
                    analyse["message"] = false;
                }
                else
                {
                    isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    Element analyse = _pipeline.GetByName("videoanalyse");
                    analyse["message"] = true;
                }
            }
            catch (Exception m)
            {

            }
        }
        // changesetting, changestatus and writelog are called from several threads; one lock
        // keeps each read-modify-write of a status file, and each append to the log, whole.
        static readonly object statuslock = new object();
        /// <summary>
        /// Sets one status key in web\App_Data\&lt;id&gt;.json; the calls here set audio_status,
        /// io_status, black_status or freeze_status, always with id idx + 1. A missing file is not
        /// created, and any read, parse or write failure is swallowed.
        /// </summary>
        public void changesetting(int id, string type, string status)
        {
            try
            {
                string file = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                lock (statuslock)
                if (File.Exists(file))
                {
                    // Read-modify-write of the whole file, under statuslock so writers on other
                    // threads do not interleave here.
                    string json = File.ReadAllText(file);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj[type] = status;
                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(file, output);
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Sets all four status keys of the panel's file to the same value: "0" after startview
        /// when alarms are on, and empty after alarms are disabled or when startview runs with
        /// alarms off.
        /// </summary>
        public void changestatus(int id, string status)
        {
            try
            {
                string file = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                lock (statuslock)
                if (File.Exists(file))
                {
                    string json = File.ReadAllText(file);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;
                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    File.WriteAllText(file, output);
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Returns one status value, or "0" when the file is missing, cannot be read or parsed, or
        /// lacks the key.
        /// </summary>
        public string readstatus(int id, string type)
        {
            string status = "0";
            try
            {
                string file = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                if (File.Exists(file))
                {
                    string json = File.ReadAllText(file);
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    status = jsonObj[type] ?? "0";
                }
            }
            catch (Exception e)
            {

            }
            return status;
        }
        /// <summary>
        /// Maps alignment words to textoverlay's valignment integers: baseline 0, bottom 1, top 2
        /// and center 4. Any other word gives top.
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
        /// Maps left, center and right to 0, 1 and 2. Any other word gives left.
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
                    align = 0;
                    break;
            }
            return align;
        }
    }
}
