using GtkSharp;
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using Gst;
using Gst.Video;
using System.Data.SqlClient;
using Ernzo.WinForms.Controls;
using System.Threading;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.IO.Ports;
using System.IO.MemoryMappedFiles;
using gstreamer15;
using DateTime = System.DateTime;
using Debug = System.Diagnostics.Debug;

namespace customcntrol
{
    /// <summary>
    /// Plays one RTMP input in videoPanel through a GStreamer pipeline and watches it. It drives a
    /// two-band peak meter, audio-loss, black-frame and freeze detection, and a coloured border
    /// (green normal, red alarm), with beeps, log lines and rate-limited mail. Alarm states go to
    /// web\App_Data\{idx + 1}.json.
    /// </summary>
    class custompanelrtmp : Panel
    {
        private string path = AppDomain.CurrentDomain.BaseDirectory + "config";
        private System.Windows.Forms.Panel videoPanel;
        public Ernzo.WinForms.Controls.PeakMeterCtrl audiometer;
        private gstreamer15.customlbl lbl1;
        private gstreamer15.customlbl lbl2;
        private System.Windows.Forms.PictureBox pic;
        private System.Windows.Forms.Label llb1;
        private System.Windows.Forms.Label llb2;
        private Gst.Pipeline _pipeline;
        private IntPtr _videoPanelHandle;
        private Thread _mainGlibThread;
        private GLib.MainLoop _mainLoop;
        private DateTime mailsendvid;
        private DateTime lastcallvid;
        private DateTime mailsendaud;
        private DateTime lastcallaud;
        private int idx;
        private string mviewfontfamily;
        private string mviewfontcolor;
        private string mviewoutlinecolor;
        private System.ComponentModel.IContainer components = null;
        private bool enable_mail = false;
        private string mail_from = "";
        private string mail_password = "";
        private string smtp_host = "";
        private int smtp_port = 0;
        private string mail_to = "";
        private string cc_to = "";
        /// <summary>
        /// Seconds; see videoinputerror for how it limits mail.
        /// </summary>
        private int repeat_mail = 30;
        private string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        private Color cl = Color.Green;
        private int audiocnt = 0;
        /// <summary>
        /// Starts above 60 so the very first udp timeout raises an alarm whatever the border
        /// colour.
        /// </summary>
        private int videocnt = 500;
        private bool isfullscreen = false;
        private int height = 0;
        private int width = 0;
        private int x = 0;
        private int y = 0;
        private int ledcount = 0;
        private bool isaudio = false;
        private bool isvideo = false;
        private bool isexit = false;
        private bool istranscode = false;
        private string trans = "";
        private bool isblack = false;
        private int blackcnt = 0;
        private int procid = 0;
        public bool isalarm = false;
        private string sndfile = "";
        /// <summary>
        /// Zero in oldblacktime, oldaudiotime and oldlumatime means no episode is running; the
        /// first matching message stores its timestamp.
        /// </summary>
        private ulong oldblacktime = 0;
        private ulong oldaudiotime = 0;
        private decimal lumaold = 0;
        private ulong oldlumatime = 0;
        /// <summary>
        /// Thresholds in whole seconds, overwritten by loadsetting.
        /// </summary>
        private ulong blacktime = 5;
        private ulong freezetime = 5;
        private ulong audiotime = 5;
        private string fontsize="20";
        /// <summary>
        /// Shading level 0 to 10; startview scales it to 0 to 255.
        /// </summary>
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
        /// <summary>
        /// loadsetting has to run before the pipeline is built, because istranscode, isalarm,
        /// ismviewbg and isdeinterlace are baked into the launch string. Gst.Application.Init must
        /// precede any other Gst call.
        /// </summary>
        public custompanelrtmp()
        {
            InitializeComponent();
            audiometer.Start(83);
            loadsetting();
            if (istranscode)
            {
                // Spliced in after the video queue; cuts the video to 12 fps at 352x288 before
                // analysis and display.
                trans = "! videorate ! video/x-raw,framerate=12/1 !  videoscale ! video/x-raw,width=352,height=288";
            }

            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();
            // Read here on the UI thread; the sync bus handler runs on a streaming thread and uses
            // this copy instead of touching the control.
            _videoPanelHandle = videoPanel.Handle;
            InitGStreamerPipeline();
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// The signal watch only dispatches while a GLib main loop runs, so the loop gets its own
        /// thread. OnBusMessage therefore runs there, not on the UI thread, which is why label
        /// changes go through Invoke.
        /// </summary>
        private void InitGStreamerPipeline()
        {
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();

            _pipeline = CreatePipeline("camera-pipeline");

            if (_pipeline == null)
                Console.WriteLine("Pipeline could not be created");

            // Sync emission is needed for the prepare-window-handle message, which must be
            // answered on the streaming thread before the sink opens a window of its own.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddSignalWatch();
            _pipeline.Bus.Message += OnBusMessage;
        }

        /// <summary>
        /// Handles bus messages on the main-loop thread. EOS and errors hand the panel back to the
        /// parent for a rebuild; element messages drive the meter and the audio, input, black and
        /// freeze alarms.
        /// </summary>
        private void OnBusMessage(object o, MessageArgs margs)
        {
            Gst.Message msg = margs.Message;
            Element element = msg.Src as Gst.Element;

            switch (msg.Type)
            {
                // The pipeline is stopped and the parent rebuilds the panel with the geometry
                // saved in startview. io_status is marked failed unless the panel is being
                // disposed.
                case Gst.MessageType.Eos:
                    Console.WriteLine("EOS");
                    _pipeline.SetState(Gst.State.Null);
                    Form19 parent = this.Parent as Form19;
                    if (!isexit)
                    {
                        changesetting(idx + 1, "io_status", "1");
                    }
                    parent.reinitrtmp(this.Name, udppath, channelname, height, width, x, y, ledcount, true,idx);
                    break;

                case Gst.MessageType.Qos:
                    break;
                // A new stream means input is flowing again, so the failure flag is cleared.
                case Gst.MessageType.StreamStart:
                    changesetting(idx + 1, "io_status", "0");
                    break;

                case Gst.MessageType.Error:
                    GLib.GException error;
                    string debug;
                    msg.ParseError(out error, out debug);
                    Utils.PrintErr(String.Format("Error received from element {0}: {1}", msg.Src.Name, error.Message));
                    Utils.PrintErr(String.Format("Debugging information {0}", debug ?? "(none)"));
                    // Same recovery as EOS but without stopping the pipeline first; any failure in
                    // the rebuild is dropped.
                    try
                    {
                        if (!isexit)
                        {
                            changesetting(idx + 1, "io_status", "1");
                        }
                        Form19 parent1 = this.Parent as Form19;
                        parent1.reinitrtmp(this.Name, udppath, channelname, height, width, x, y, ledcount, true,idx);
                    }
                    catch (Exception e1)
                    {

                    }
                    break;
                case Gst.MessageType.Element:
                    // Peak values arrive in dB per channel. Only the first channel decides audio
                    // loss.
                    if (msg.Structure.Name == "level" && !isexit)
                    {
                        try
                        {
                            Gst.Structure s = msg.Structure;
                            GLib.Value val = s.GetValue("peak");
                            if (val.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)val.Val).Count > 1)
                            {
                                GLib.ValueArray l = (GLib.ValueArray)val.Val;
                                lbl1.NewText = ((GLib.Value)l[0]).Val.ToString();
                                lbl2.NewText = ((GLib.Value)l[1]).Val.ToString();
                                Debug.WriteLine(val.Val.ToString());
                                // dB to a linear percentage of full scale, 100 * 10^(dB/20). 0 dB
                                // gives 100, -6 dB about 50 and -40 dB exactly 1, so anything
                                // quieter than -40 dB counts as silence below.
                                double ch1 = Math.Pow(10.0, (double)(((GLib.Value)l[0]).Val) / 20.0) * 100.0;
                                double ch2 = Math.Pow(10.0, (double)(((GLib.Value)l[1]).Val) / 20.0) * 100.0;
                                int[] dataArray = new int[2];
                                dataArray[0] = (int)ch1;
                                dataArray[1] = (int)ch2;
                                try
                                {
                                    audiometer.SetData(dataArray, 0, dataArray.Length);
                                    if (ch1 < 1)
                                    {
                                        
                                        // The level timestamp is in nanoseconds. Integer division
                                        // to whole seconds means that with audiotime 5 the alarm
                                        // fires once 6 s of silence have passed.
                                        ulong tm1 = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = tm1;
                                        }
                                        // isaudioloss makes the alarm fire once per silent
                                        // stretch; it is cleared only when sound returns.
                                        if ((tm1 - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            this.Invalidate();
                                            Thread playbeep = new Thread(PlayBeep);
                                            playbeep.Start();
                                            if (islog)
                                            {
                                                Thread writelogthread = new Thread(() => writelog("Audio Loss"));
                                                writelogthread.Start();
                                            }
                                            if (enable_mail)
                                            {
                                                
                                                Thread playmail = new Thread(() => audioinputerror());
                                                playmail.Start(); 
                                            }


                                            changesetting(idx + 1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        // The border turns green only if it was red and the level
                                        // is above 1. The status key is reset once per silent
                                        // stretch.
                                        if (cl == Color.Red && dataArray[0] > 1)
                                        {
                                            cl = Color.Green;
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
                                catch (Exception ex)
                                {
                                    Debug.Write(ex.ToString());
                                }
                            }
                            else
                            {
                                // Reached for a one-channel peak array: the second band gets no
                                // data and lbl2 shows No Audio. A value that is not a ValueArray
                                // throws on the cast and the outer catch drops it.
                                GLib.ValueArray l = (GLib.ValueArray)val.Val;
                                lbl1.NewText = ((GLib.Value)l[0]).Val.ToString();
                                lbl2.NewText = "No Audio";
                                double ch1 = Math.Pow(10.0, (double)(((GLib.Value)l[0]).Val) / 20.0) * 100.0;
                                int[] dataArray = new int[1];
                                dataArray[0] = (int)ch1;
                                try
                                {
                                    audiometer.SetData(dataArray, 0, dataArray.Length);
                                    if (ch1 < 1)
                                    {
                                        ulong tm1 = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                                        if (oldaudiotime == 0)
                                        {
                                            oldaudiotime = tm1;
                                        }
                                        if ((tm1 - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                                        {
                                            isaudioloss = true;
                                            cl = Color.Red;
                                            this.Invalidate();
                                            Thread playbeep = new Thread(PlayBeep);
                                            playbeep.Start();
                                            if (islog)
                                            {
                                                Thread writelogthread = new Thread(() => writelog("Audio Loss"));
                                                writelogthread.Start();
                                            }
                                            if (enable_mail)
                                            {
                                                Thread playmail = new Thread(() => audioinputerror());
                                                playmail.Start();
                                            }
                                            changesetting(idx + 1, "audio_status", "1");
                                        }
                                    }
                                    else
                                    {
                                        if (cl == Color.Red && dataArray[0] > 1)
                                        {
                                            cl = Color.Green;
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
                                catch (Exception ex)
                                {
                                    Debug.Write(ex.ToString());
                                }

                            }
                        }
                        catch(Exception e1)
                        {
                            
                        }
                    }
                    else if (msg.Structure.Name == "GstUDPSrcTimeout")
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
                                    this.Invalidate();
                                    Thread playbeep = new Thread(PlayBeep);
                                    playbeep.Start();
                                    if (islog)
                                    {
                                        Thread writelogthread = new Thread(() => writelog("IO Error"));
                                        writelogthread.Start();
                                    }
                                    if (enable_mail)
                                    {
                                        Thread playmail = new Thread(() => videoinputerror());
                                        playmail.Start();
                                    }
                                }
                                changesetting(idx + 1, "io_status", "1");

                            }
                            catch (Exception ex)
                            {
                                Debug.Write(ex.ToString());
                            }
                        }

                    }else if (msg.Structure.Name == "GstVideoAnalyse")
                    {
                        Gst.Structure s = msg.Structure;
                        decimal lumaavg = Convert.ToDecimal(s.GetValue("luma-average").Val);
                        decimal lumavariance = Convert.ToDecimal(s.GetValue("luma-variance").Val);
                        if (lumaavg < 0.064m)
                        {

                            ulong tm1 = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldblacktime == 0)
                            {
                                oldblacktime = tm1;
                            }
                            // Same whole-second rule as audio: with blacktime 5, black must last 6
                            // s before the overlay shows.
                            if ((tm1 - oldblacktime) / 1000000000 > blacktime)
                            {
                                if (!isblack)
                                {
                                    isblack = true;
                                    Thread playbeep = new Thread(PlayBeep);
                                    playbeep.Start();
                                    if (islog)
                                    {
                                        Thread writelogthread = new Thread(() => writelog("Black Start"));
                                        writelogthread.Start();
                                    }
                                    try
                                    {
                                        if (llb1.InvokeRequired)
                                        {
                                            llb1.Invoke(new MethodInvoker(() => llb1.Visible = true));
                                        }
                                        else
                                        {
                                            llb1.Visible = true;
                                        }
                                        changesetting(idx + 1, "black_status", "1");
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.Write(ex.ToString());
                                    }

                                }

                            }
                        }
                        else
                        {
                            // Any non-black frame ends the run. The overlay and status are cleared
                            // only if the alarm had fired.
                            if (oldblacktime != 0)
                            {
                                oldblacktime = 0;

                                if (isblack)
                                {
                                    isblack = false;
                                    if (islog)
                                    {
                                        Thread writelogthread = new Thread(() => writelog("Black End"));
                                        writelogthread.Start();
                                    }
                                    try
                                    {
                                        if (llb1.InvokeRequired)
                                        {
                                            llb1.Invoke(new MethodInvoker(() => llb1.Visible = false));
                                        }
                                        else
                                        {
                                            llb1.Visible = false;
                                        }
                                        changesetting(idx + 1, "black_status", "0");
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.Write(ex.ToString());
                                    }
                                }
                            }
                        }

                        // Compared with the last frame whose luma moved, not the previous frame,
                        // so a slow drift still ends a freeze once it adds up to 0.00003. This
                        // runs for black frames too, so a steady black picture can raise both
                        // overlays.
                        if (lumaold == lumaavg || Math.Abs(lumaavg - lumaold) < 0.00003m)
                        {
                            ulong tm1 = Convert.ToUInt64(s.GetValue("timestamp").Val.ToString().Trim());
                            if (oldlumatime == 0)
                            {
                                oldlumatime = tm1;
                            }
                            if ((tm1 - oldlumatime) / 1000000000 > freezetime)
                            {
                                if (!isfreeze)
                                {
                                    isfreeze = true;
                                    Thread playbeep = new Thread(PlayBeep);
                                    playbeep.Start();
                                    if (islog)
                                    {
                                        Thread writelogthread = new Thread(() => writelog("Freeze Start"));
                                        writelogthread.Start();
                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke(new MethodInvoker(() => llb2.Visible = true));
                                        }
                                        else
                                        {
                                            llb2.Visible = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.Write(ex.ToString());
                                    }
                                    changesetting(idx + 1, "freeze_status", "1");
                                }

                            }
                        }
                        else
                        {
                            lumaold = lumaavg;
                            if (oldlumatime != 0)
                            {
                                oldlumatime = 0;
                                if (isfreeze)
                                {
                                    isfreeze = false;
                                    if (islog)
                                    {
                                        Thread writelogthread = new Thread(() => writelog("Freeze End"));
                                        writelogthread.Start();
                                    }
                                    try
                                    {
                                        if (llb2.InvokeRequired)
                                        {
                                            llb2.Invoke(new MethodInvoker(() => llb2.Visible = false));
                                        }
                                        else
                                        {
                                            llb2.Visible = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.Write(ex.ToString());
                                    }
                                    changesetting(idx + 1, "freeze_status", "0");
                                }


                            }
                        }
                    }

                    break;
                case Gst.MessageType.StateChanged:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Answers only prepare-window-handle. The overlay is found over the whole pipeline by
        /// interface rather than taken from the message source. It gets the handle captured in the
        /// constructor, since this runs on a streaming thread.
        /// </summary>
        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            var bus = o as Bus;
            var msg = args.Message;

            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg))
                return;

            var src = msg.Src as Gst.Element;
            if (src == null) return;

            src = _pipeline;
            var overlay = (src as Gst.Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);

            if (overlay == null) Console.WriteLine("Overlay is null");

            var videoOverlay = new Gst.Video.VideoOverlayAdapter(overlay.Handle);
            videoOverlay.WindowHandle = _videoPanelHandle;
            videoOverlay.HandleEvents(true);
        }

        /// <summary>
        /// llb1 and llb2 are sized and placed against the panel's size at this point; startview
        /// recentres them once the real size is known. Both stay hidden until an alarm.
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
            this.lbl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl1.AutoSize = false;
            this.lbl1.NewText = "";
            this.lbl1.ForeColor = System.Drawing.Color.Red;
            this.lbl1.RotateAngle = -90;
            this.lbl1.Size = new System.Drawing.Size(25, 80);
            this.lbl1.Location = new System.Drawing.Point(490, 12);

            // 
            // lbl2
            // 
            this.lbl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl2.AutoSize = false;
            this.lbl2.NewText = "";
            this.lbl2.ForeColor = System.Drawing.Color.Blue;
            this.lbl2.RotateAngle = -90;
            this.lbl2.Size = new System.Drawing.Size(25, 80);
            this.lbl2.Location = new System.Drawing.Point(503, 12);
            //
            // llb1
            //
            this.llb1 = new System.Windows.Forms.Label();
            this.llb1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb1.ForeColor = System.Drawing.Color.Red;
            this.llb1.BackColor = System.Drawing.Color.Blue;
            this.llb1.AutoSize = true;
            this.llb1.Padding = new Padding(6);
            this.llb1.Width = this.Width;
            this.llb1.Height = 50;
            this.llb1.Location = new System.Drawing.Point(this.Width / 2, this.Height / 2);
            this.llb1.TextAlign = ContentAlignment.MiddleCenter;
            this.llb1.Text = "BLACK FRAME";
            this.llb1.Visible = false;

            //
            // llb2
            //
            this.llb2 = new System.Windows.Forms.Label();
            this.llb2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.llb2.ForeColor = System.Drawing.Color.Red;
            this.llb2.BackColor = System.Drawing.Color.Blue;
            this.llb2.AutoSize = true;
            this.llb2.Padding = new Padding(6);
            this.llb2.Width = this.Width;
            this.llb2.Height = 50;
            this.llb2.Location = new System.Drawing.Point(0, 0);
            this.llb2.TextAlign = ContentAlignment.MiddleCenter;
            this.llb2.Text = "FREEZE FRAME";
            this.llb2.Visible = false;
            // 
            // pic
            // 
            this.pic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pic.BackgroundImage = global::gstreamer15.Properties.Resources.audio;
            this.pic.Location = new System.Drawing.Point(15, 310);
            this.pic.Name = "pic1";
            this.pic.Size = new System.Drawing.Size(30, 30);
            this.pic.Visible = false;
            this.pic.Click += new System.EventHandler(this.pic_Click);
            // 
            // custompanelrtmp
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
        /// Builds the pipeline from a launch string. The video branch runs source, decodebin,
        /// queue, optional transcode, videoconvert, videoanalyse, textoverlay, then the sink part
        /// in deinter. The audio branch, from the second "decoder." reference, runs queue,
        /// audioconvert, level, volume, autoaudiosink. The names udp, txt, decoder, videoanalyse
        /// and vol are looked up by GetByName.
        /// </summary>
        private Gst.Pipeline CreatePipeline(string name)
        {
            string metavalue = "false";
            // videoanalyse posts its luma messages only when metavalue is true, so black and
            // freeze detection follow isalarm at build time; alarm_Click flips it later.
            if (isalarm)
            {
                metavalue = "true";
            }
            else
            {
                metavalue = "false";
            }
            deinter = "";
            // BGRA conversion is added when background shading or deinterlacing is on; otherwise
            // frames go straight to the sink. deinter must end with d3dvideosink, because the "
            // sync=false" that follows it in the launch string sets that element's property.
            if (ismviewbg || isdeinterlace)
            {
                deinter = "! videoconvert ";
                if(isdeinterlace)
                {
                    deinter += " ! deinterlace method=10 ! video/x-raw,format=BGRA ";
                }
                else
                {
                    deinter += " ! video/x-raw,format=BGRA ";
                }
                deinter+= " ! d3dvideosink ";
            }
            else
            {
                deinter = " ! d3dvideosink ";
            }
            // Both sinks run with sync=false, so frames are shown as they arrive rather than held
            // to the clock. The volume starts muted; clicking the picture unmutes it.
            return (Gst.Pipeline)Gst.Parse.Launch("rtmpsrc do-timestamp=true timeout=12  name=udp   ! decodebin name=decoder ! queue " + trans + "   ! videoconvert ! videoanalyse name=videoanalyse message=" + metavalue + " ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 20\" draw-outline=true " + deinter + " sync=false decoder. ! queue !  audioconvert ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink sync=false");
        }
        /// <summary>
        /// Builds a similar pipeline element by element, with video cut to 15 fps and 480x270
        /// before conversion and overlay. Returns null if any element cannot be made or any static
        /// link fails. decodebin pads appear at run time, so they are linked in PadAdded.
        /// </summary>
        public Gst.Pipeline CreatePipelinenew(string name)
        {
            // Creating Elements
            Element udpsrc = Gst.ElementFactory.Make("rtmpsrc", "udp");
            udpsrc["timeout"] = 12;
            udpsrc["do-timestamp"] = true;
            Element videoQueue = Gst.ElementFactory.Make("queue", "video_queue");
            Element videoQueue1 = Gst.ElementFactory.Make("queue", "video_queue1");
            Element decoder = Gst.ElementFactory.Make("decodebin", "dv");
            Element rate = Gst.ElementFactory.Make("videorate", "vr");
            Element colorSpace = Gst.ElementFactory.Make("videoconvert", "csp");
            Element demux = Gst.ElementFactory.Make("flvdemux", "demux");
            Element videoSink = Gst.ElementFactory.Make("d3dvideosink", "autovideosink");
            videoSink["sync"] = false;
            Element scale = Gst.ElementFactory.Make("videoscale", "vscale");

            // for audio
            Element audioQueue = Gst.ElementFactory.Make("queue", "audio_queue");
            Element dec = Gst.ElementFactory.Make("decodebin", "adec");

            Element audioQueue1 = Gst.ElementFactory.Make("queue", "audio_queue1");
            Element convert = Gst.ElementFactory.Make("audioconvert", "acv");
            Element lvl = Gst.ElementFactory.Make("level", "lvl");

            lvl["message"] = true;
            Element volume = Gst.ElementFactory.Make("volume", "vol");
            volume["mute"] = true;
            Element atSample = Gst.ElementFactory.Make("audioresample", "aesample");
            Element asink = Gst.ElementFactory.Make("autoaudiosink", "as");
            asink["sync"] = false;

            Caps frcaps = Gst.Caps.FromString("video/x-raw,framerate=15/1");
            Element filtervr = Gst.ElementFactory.Make("capsfilter", "filter");
            filtervr["caps"] = frcaps;
            Caps scalecaps = Gst.Caps.FromString("video/x-raw,width=480,height=270");
            Element scalefiltervr = Gst.ElementFactory.Make("capsfilter", "filtervs");
            scalefiltervr["caps"] = scalecaps;
            Element textoverlay = Gst.ElementFactory.Make("textoverlay", "txt");
            // 2 and 0 are top and left in the textoverlay alignment enums, matching getvalign and
            // gethalign.
            textoverlay["valignment"] = 2;
            textoverlay["halignment"] = 0;
            textoverlay["font-desc"] = "Sans, 20";
            textoverlay["draw-outline"] = true;

            // Pipeline is a special kind of bin, which has its own bus for messages
            var pipeline = new Gst.Pipeline("test-pipeline");
            // Check if everything could be created
            if (udpsrc == null || videoQueue1 == null || decoder == null || rate == null || filtervr == null || scale == null || scalefiltervr == null || videoQueue == null || demux==null || colorSpace == null || videoSink == null || pipeline == null || textoverlay == null || audioQueue == null || audioQueue1 == null || dec == null || convert == null || lvl == null || volume == null || atSample == null || asink == null)
            {
                Console.WriteLine("Not all elements could be created.");
                return null;
            }
            // The decoder pads are dynamic, so they are linked when they are added
            pipeline.Add(udpsrc, decoder, colorSpace,videoQueue1,videoQueue, demux, videoSink, textoverlay, rate, filtervr, scale, scalefiltervr);
            pipeline.Add(audioQueue1, convert, lvl, volume, asink);
            decoder.PadAdded += (o, args) =>
            {
               
                Caps caps = args.NewPad.QueryCaps();
                if (caps == null)
                    return;
                Structure structure = caps[0];
                Debug.Write(structure.Name);
                if (structure.Name.Contains("video"))
                {
                    isvideo = true;
                    Pad pad = videoQueue1.GetStaticPad("sink");
                    // Only the first video pad is linked; later ones find the queue's sink already
                    // taken and are left alone. Audio below works the same way.
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
                if (structure.Name.Contains("audio"))
                {
                    isaudio = true;
                    Pad pad = audioQueue1.GetStaticPad("sink");
                    if (pad.IsLinked)
                    {
                        return;
                    }
                    args.NewPad.Link(pad);
                }
            };
            decoder.NoMorePadsEvent += (object o, EventArgs args) =>
            {

                // Fires once decodebin has exposed every stream. A missing stream turns the border
                // red with a long beep; when both are missing the mail names audio.
                if (!isaudio || !isvideo)
                {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread playbeeplong = new Thread(PlayBeeplong);
                    playbeeplong.Start();
                    if (enable_mail) {
                        if (!isaudio)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no audio signal "));
                        playaudiomail.Start();
                    }
                    else if (!isvideo)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no Vidio signal"));
                        playaudiomail.Start();
                    }
                     }
                }
            };
            // Ignored while disposing, so teardown raises no alarm.
            decoder.PadRemoved += (object o, PadRemovedArgs args) =>
            {
                try
                {
                    if (!isexit)
                    {
                        Gst.Caps caps = args.OldPad.QueryCaps();
                        if (caps == null)
                            return;
                        Gst.Structure structure = caps[0];

                        if (structure.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                Thread playvidmail = new Thread(() => sendmail("Input lost Vidio signal"));
                            playvidmail.Start();
                            }
                        }
                        else if (structure.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                Thread playvidmail1 = new Thread(() => sendmail("Input lost audio signal "));
                            playvidmail1.Start();
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
            };
            // Link and check if they are linked together
            if (!udpsrc.Link(decoder))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!videoQueue1.Link(rate))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
           
            if (!rate.Link(filtervr))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!filtervr.Link(scale))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!scale.Link(scalefiltervr))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!scalefiltervr.Link(colorSpace))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!audioQueue1.Link(convert))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!colorSpace.Link(textoverlay))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!textoverlay.Link(videoSink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!convert.Link(lvl))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!lvl.Link(volume))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            if (!volume.Link(asink))
            {
                Console.WriteLine("Elements could not be linked.");
                return null;
            }
            return pipeline;
        }

        /// <summary>
        /// Starts playback of address with chname as overlay text. id is stored in idx, and status
        /// files are numbered idx + 1, so the default -1 writes to 0.json. Geometry is saved for
        /// fullscreen restore and for the parent's rebuild.
        /// </summary>
        public void startview(string address, string chname,int id = -1)
        {
            idx = id;

            llb1.Location = new System.Drawing.Point((this.Width - llb1.Width) / 2, (this.Height - llb1.Height) / 2);
            // Both overlays are centred; the freeze label sits 50 px below the black label.
            llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2+50);

            udppath = address;
            channelname = chname;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            Element udpsrc = _pipeline.GetByName("udp");
            Element txt = _pipeline.GetByName("txt");
            Element demux = _pipeline.GetByName("demux");
            Element decoder = _pipeline.GetByName("decoder");
            // rtmpsrc passes options after a space in the location on to librtmp; live=1 marks the
            // stream as live.
            udpsrc["location"] = address + " live=1";
            
            // Text is escaped for Pango markup, which textoverlay parses. & is replaced first so
            // the entities added after it are not escaped again.
            txt["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;
            // ColorTranslator takes HTML colour strings such as #RRGGBB; ToArgb gives the packed
            // ARGB value textoverlay expects.
            txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            // Maps 0–10 onto 0–255: 5 gives 127 (127.5 truncated) and 10 gives 255.
            txt["shading-value"] = (int)(mviewbgalpha * 25.5);
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);
            // The launch string links decodebin pads by itself, so these handlers only track which
            // streams exist. Each call adds another set.
            decoder.PadAdded += (o, args) =>
            {
                Gst.Caps caps = args.NewPad.QueryCaps();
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
            decoder.NoMorePadsEvent += (object o, EventArgs args) =>
            {
                
                if (!isaudio || !isvideo)
                {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread playbeeplong = new Thread(PlayBeeplong);
                    playbeeplong.Start();
                    if (enable_mail) {
                        if (!isaudio)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no audio signal "));
                        playaudiomail.Start();
                    }
                    else if (!isvideo)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no Vidio signal"));
                        playaudiomail.Start();
                    }
                     }
                }
            };
            decoder.PadRemoved += (object o, PadRemovedArgs args) =>
            {
                try
                {
                    if (!isexit)
                    {
                        Gst.Caps caps = args.OldPad.QueryCaps();
                        if (caps == null)
                            return;
                        Gst.Structure structure = caps[0];

                        if (structure.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                Thread playvidmail = new Thread(() => sendmail("Input lost Vidio signal"));
                            playvidmail.Start();
                            }
                        }
                        else if (structure.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                Thread playvidmail1 = new Thread(() => sendmail("Input lost audio signal "));
                            playvidmail1.Start();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.Write(ex.ToString());
                }
            };
            // On success the four status keys are reset, to "0" while alarms are on and to an
            // empty string while they are off.
            StateChangeReturn ret = _pipeline.SetState(State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
            else
            {
                if (isalarm)
                {
                    changestatus(idx + 1, "0");
                }
                else
                {
                    changestatus(idx + 1, "");
                }

            }
        }

        /// <summary>
        /// Same setup as startview, but it leaves the status keys alone, so a failure flag written
        /// before it stays until a StreamStart message clears it.
        /// </summary>
        public void startviewreinit(string address, string chname,int id = -1)
        {
            idx = id;
            llb1.Location = new System.Drawing.Point((this.Width-llb1.Width) / 2, (this.Height - llb1.Height)/2);
            llb2.Location = new System.Drawing.Point((this.Width - llb2.Width) / 2, (this.Height - llb2.Height) / 2 + 50);
            udppath = address;
            channelname = chname;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;
            ledcount = audiometer.LEDCount;
            Element udpsrc = _pipeline.GetByName("udp");
            Element txt = _pipeline.GetByName("txt");
            Element demux = _pipeline.GetByName("demux");
            Element decoder = _pipeline.GetByName("decoder");
            udpsrc["location"] = address + " live=1";
            txt["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
            txt["font-desc"] = mviewfontfamily + ", " + fontsize;
            txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
            txt["draw-outline"] = ismviewoutline;
            txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
            txt["shaded-background"] = ismviewbg;
            txt["shading-value"] = (int)(mviewbgalpha * 25.5);
            txt["valignment"] = getvalign(valign);
            txt["halignment"] = gethalign(halign);
            Element video_queue = _pipeline.GetByName("video_queue");
            Element audio_queue = _pipeline.GetByName("audio_queue");
            decoder.PadAdded += (o, args) =>
            {
                Gst.Caps caps = args.NewPad.QueryCaps();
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
            decoder.NoMorePadsEvent += (object o, EventArgs args) =>
            {
                if (!isaudio || !isvideo)
                {
                    cl = Color.Red;
                    this.Invalidate();
                    Thread playbeeplong = new Thread(PlayBeeplong);
                    playbeeplong.Start();
                    if (enable_mail) {
                        if (!isaudio)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no audio signal "));
                        playaudiomail.Start();
                    }
                    else if (!isvideo)
                    {
                        Thread playaudiomail = new Thread(() => sendmail("Input has no Vidio signal"));
                        playaudiomail.Start();
                    }
                     }
                }
            };
            decoder.PadRemoved += (object o, PadRemovedArgs args) =>
            {
                try
                {
                    if (!isexit)
                    {
                        Gst.Caps caps = args.OldPad.QueryCaps();
                        if (caps == null)
                            return;
                        Gst.Structure structure = caps[0];

                        if (structure.Name.Contains("video"))
                        {
                            isvideo = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                Thread playvidmail = new Thread(() => sendmail("Input lost Vidio signal"));
                            playvidmail.Start();
                            }
                        }
                        else if (structure.Name.Contains("audio"))
                        {
                            isaudio = false;
                            cl = Color.Red;
                            this.Invalidate();
                            Thread playbeeplong = new Thread(PlayBeeplong);
                            playbeeplong.Start();
                            if (enable_mail) {
                                  Thread playvidmail1 = new Thread(() => sendmail("Input lost audio signal "));
                            playvidmail1.Start();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.Write(ex.ToString());
                }
            };
            StateChangeReturn ret = _pipeline.SetState(State.Playing);
            if (ret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
        }
        /// <summary>
        /// Mutes this panel and hides the speaker icon; errors, such as a missing vol element, are
        /// ignored.
        /// </summary>
        public void stopaudio()
        {
            try
            {
                Element volume = _pipeline.GetByName("vol");
                volume["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception e1)
            {

            }
        }
        private Gst.PadProbeReturn probe_block(Gst.Pad pad, Gst.PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return Gst.PadProbeReturn.Ok;
        }

        /// <summary>
        /// Disposes the pipeline when controls are released
        /// </summary>
        /// <param name="disposing"></param>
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
                if (_pipeline != null)
                {

                    _pipeline.Bus.Message -= OnBusMessage;
                    _pipeline.Bus.SyncMessage -= OnBusSyncMessage;
                }
                _pipeline?.SetState(State.Ready);
                _pipeline?.SetState(State.Null);
                _pipeline?.Dispose();
                _mainLoop.Quit();

                base.Dispose(disposing);

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The parent's stopaudio runs before this panel is unmuted, so this panel ends up audible
        /// even if the parent mutes every panel.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {
                Form19 fr = (this.Parent as Form19);
                fr.stopaudio();
                Element volume = _pipeline.GetByName("vol");
                volume["mute"] = false;
                pic.Visible = true;

            }
            catch (Exception e1)
            {

            }
        }
        private void pic_Click(object sender, EventArgs e)
        {
            try
            {
                Element volume = _pipeline.GetByName("vol");
                volume["mute"] = true;
                pic.Visible = false;
            }
            catch (Exception e1)
            {

            }
        }

        /// <summary>
        /// Toggles between filling the parent and the size and position saved in startview. Before
        /// startview has run those are zero, and MinimumSize holds the panel at 120x100.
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
                    // Focus on videoPanel lets Escape reach videoPanel_KeyDown.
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
            catch (Exception exe)
            {

            }
        }
        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle rect = screen.Bounds;
            form.SetBounds(rect.X, rect.Y, rect.Width, rect.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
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
        /// Red border, 4 s beep and, if mail is on, a no-stream mail.
        /// </summary>
        public void playerror()
        {
            
            cl = Color.Red;
            this.Invalidate();
            Thread playbeepmedium = new Thread(PlayBeepmedium);
            playbeepmedium.Start();
            if (enable_mail) {
            Thread playvidmail = new Thread(() => sendmail("No Stream in this rtmp url or network error"));
            playvidmail.Start();
            }
        }

         /// <summary>
         /// The three PlayBeep variants play the configured sound file if it exists, or else a 7000
         /// Hz tone for 2.5, 4 or 10 s. Console.Beep blocks for its full duration, so each variant
         /// is started on its own thread.
         /// </summary>
         private void PlayBeep()
        {
            if (sndfile != "" && System.IO.File.Exists(sndfile)) {
                try {
                    System.Media.SoundPlayer PLAYER = new System.Media.SoundPlayer(sndfile);
                    PLAYER.Play();
                }catch(Exception wav)
                {

                }
            } else {
                Console.Beep(7000, 2500);
            }
        }
        private void PlayBeepmedium()
        {

            if (sndfile != "" && System.IO.File.Exists(sndfile)) {
                try {
                    System.Media.SoundPlayer PLAYER = new System.Media.SoundPlayer(sndfile);
                    PLAYER.Play();
                }catch(Exception wav)
                {

                }
            } else {
                Console.Beep(7000, 4000);
            }
        }
        private void PlayBeeplong()
        {
            
            if (sndfile != "" && System.IO.File.Exists(sndfile)) {
                 try {
                    System.Media.SoundPlayer PLAYER = new System.Media.SoundPlayer(sndfile);
                    PLAYER.Play();
                }catch(Exception wav)
                {

                }
            } else {
                Console.Beep(7000, 10000);
            }
        }


        /// <summary>
        /// Draws the status border. A pen is centred on its path, so the rectangle is inset by half
        /// the width: with a 200x100 client area it is 5,5,190,90 and the 10 px stroke covers the
        /// outer 10 px.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                int thickness = 10;
                int halfThickness = thickness / 2;
                using (Pen p = new Pen(cl, thickness))
                {
                    e.Graphics.DrawRectangle(p, new Rectangle(halfThickness,
                                                              halfThickness,
                                                              ClientSize.Width - thickness,
                                                              ClientSize.Height - thickness));
                }
            }
        }

        /// <summary>
        /// Reads the first row of the first table in config\config.xml by column position, so the
        /// column order in that file is the contract. A missing or unparsable value throws; fields
        /// read before it keep their new values and the rest keep their defaults. A missing file
        /// leaves every default.
        /// </summary>
        private void loadsetting()
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "config\\" + "config.xml"))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "config\\" + "config.xml");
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
                      blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][41].ToString());
                      freezetime = Convert.ToUInt32(ds.Tables[0].Rows[0][42].ToString());
                      audiotime = Convert.ToUInt32(ds.Tables[0].Rows[0][43].ToString());
                      isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
                }
            }
            catch (Exception err)
            {

            }
        }
        /// <summary>
        /// Appends one line per event to Log\{dd-MM-yyyy}_alarmlog.txt: time, panel number,
        /// address, channel name, message. If the Log folder is missing the append throws and the
        /// line is lost.
        /// </summary>
        private void writelog(string msg)
        {
            try {
                lock (statuslock)
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + ", "+ (idx+1) +", " + udppath + ", " + channelname + ",  "+ msg + Environment.NewLine);
            }
            catch(Exception ex)
            {

            }
        }
        /// <summary>
        /// Limits input-stopped mail. A call more than repeat_mail seconds after the previous one
        /// starts a new episode and mails at once. Calls closer together extend the episode and
        /// mail at most once every 900 s. With repeat_mail 30 and a call every 10 s, mails go out
        /// at 0 s and again after 900 s. The first call always mails, since lastcallvid starts at
        /// DateTime.MinValue.
        /// </summary>
        private void videoinputerror()
        {
            try {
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
            } catch (Exception ex)
                {

                }
        }
        /// <summary>
        /// Same rule as videoinputerror, with separate timestamps for audio.
        /// </summary>
        private void audioinputerror()
        {
                try {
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
                } catch (Exception ex)
                {

                }

        }
        /// <summary>
        /// Recipients are comma-separated, and each address MailAddress rejects is skipped on its
        /// own, including the single empty entry an empty cc_to splits into. The sender is always
        /// added to To. The plain-text part is the HTML with its tags stripped. Every failure is
        /// dropped, so a mail error never reaches the caller.
        /// </summary>
        private void sendmail(string error)
        {
            try
            {
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(mail_from, "MV Multiview");

                string[] strArray = mail_to.Split(',');
                foreach (var a in strArray)
                {
                    try { mail.To.Add(new MailAddress(a)); } catch (Exception ee) { }
                }
                string[] strccArray = cc_to.Split(',');
                foreach (var a in strccArray)
                {
                    try { mail.CC.Add(new MailAddress(a)); } catch (Exception ee) { }
                }
                mail.To.Add(new MailAddress(mail_from));
                mail.Subject = channelname + " of " + udppath + " " + error;
                string htmlBody;

                htmlBody = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";
                mail.BodyEncoding = Encoding.GetEncoding("utf-8");
                AlternateView plainTextView = AlternateView.CreateAlternateViewFromString(System.Text.RegularExpressions.Regex.Replace(htmlBody, @"<(.|\n)*?>", string.Empty), null, "text/plain");
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlBody, null, "text/html");
                plainTextView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
                mail.AlternateViews.Add(plainTextView);
                mail.AlternateViews.Add(htmlView);
                mail.IsBodyHtml = true;
                using SmtpClient client = new SmtpClient();
                client.Host = smtp_host;
                client.Port = smtp_port;
                client.Credentials = new NetworkCredential(mail_from, mail_password);
                client.EnableSsl = true;
                client.Send(mail);

            }
            catch (Exception e)
            {

            }

        }
        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// A fresh menu is built on each right click so its labels follow the current fullscreen
        /// and alarm states.
        /// </summary>
        private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
        {


            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {


                lastmenu?.Dispose();
                ContextMenuStrip m = lastmenu = new ContextMenuStrip();
                System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
                addToolStripMenuItem1.Name = "addToolStripMenuItem1";
                addToolStripMenuItem1.Size = new System.Drawing.Size(175, 24);
                if (isfullscreen)
                {
                    addToolStripMenuItem1.Text = "Exit FullScreen";
                    addToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.collase;
                }
                else
                {
                    addToolStripMenuItem1.Text = "FullScreen";
                    addToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.fullscreen;
                }
                // Reuses the double-click handler, so the menu item and a double click toggle the
                // same way.
                addToolStripMenuItem1.Click += new System.EventHandler(videoPanel_doubleClick);
                System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
                removeToolStripMenuItem1.Name = "removeToolStripMenuItem1";
                removeToolStripMenuItem1.Size = new System.Drawing.Size(175, 24);
                removeToolStripMenuItem1.Text = "Reload";
                removeToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.reload;
                removeToolStripMenuItem1.Click += new System.EventHandler(this.reloadpanel);
                System.Windows.Forms.ToolStripMenuItem muteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
                muteToolStripMenuItem1.Name = "muteToolStripMenuItem1";
                muteToolStripMenuItem1.Size = new System.Drawing.Size(175, 24);
                muteToolStripMenuItem1.Text = "Mute";
                muteToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.mute;
                // Reuses pic_Click, so Mute also hides the speaker icon.
                muteToolStripMenuItem1.Click += new System.EventHandler(pic_Click);
                System.Windows.Forms.ToolStripMenuItem alarmToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
                alarmToolStripMenuItem1.Name = "alarmToolStripMenuItem1";
                alarmToolStripMenuItem1.Size = new System.Drawing.Size(175, 24);
                if (isalarm)
                {
                    alarmToolStripMenuItem1.Text = "Disable Alarm";
                    alarmToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.desablealarm;
                }
                else
                {
                    alarmToolStripMenuItem1.Text = "Enable Alarm";
                    alarmToolStripMenuItem1.Image = global::gstreamer15.Properties.Resources.enablealarm;
                }
                alarmToolStripMenuItem1.Click += new System.EventHandler(alarm_Click);
                m.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { addToolStripMenuItem1,
                removeToolStripMenuItem1,
            muteToolStripMenuItem1,
        alarmToolStripMenuItem1});
                m.Name = "contextMenuStrip1";
                m.Size = new System.Drawing.Size(176, 104);
                m.Show(videoPanel, e.Location);
                m.Show(Cursor.Position);

            }
        }

        /// <summary>
        /// Stops the pipeline and lets the parent rebuild the panel. It passes false and -1 where
        /// the EOS and error paths pass true and idx.
        /// </summary>
        private void reloadpanel(object sender, EventArgs e)
        {
            try
            {

                _pipeline.SetState(State.Paused);
                _pipeline.SetState(State.Null);
                Form19 parent = this.Parent as Form19;
                parent.reinitrtmp(this.Name, udppath, channelname, height, width, x, y, ledcount, false,-1);
            }
            catch (Exception e1)
            {

            }
        }
        /// <summary>
        /// Marshals onto the UI thread so it can be called from other threads; the fullscreen state
        /// is read before the Invoke.
        /// </summary>
        public void gotofullscreen()
        {
            if (!isfullscreen)
            {

                this.Invoke((Action)(() =>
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
                this.Invoke((Action)(() =>
                {
                    this.Size = new System.Drawing.Size(width, height);
                    this.Location = new System.Drawing.Point(x, y);
                    audiometer.LEDCount = ledcount;
                    lbl1.Focus();
                    isfullscreen = false;
                }));
            }
        }
        public void exitfullscreen()
        {
            if (isfullscreen)
            {

                this.Invoke((Action)(() =>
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
        /// Runs config\mvc.exe with ffmpeg-style arguments. The input opens with librtmp options,
        /// and blackframe, blackdetect and freezedetect report to stderr while output goes to the
        /// null muxer. Stderr is read line by line in ffmpeg_ErrorDataReceived, and the id is kept
        /// for killmvc and the watchdog.
        /// </summary>
        private void startalarm(string path, string videosrccodec)
        {
            string args = "";
            // Embedded quotes are escaped because the address sits inside a quoted argument
            // together with its options.
            args = " -hide_banner -nostats   -i \"" + path.Replace("\"", "\\\"") + " live=1 timeout=3000  buffer=20000k flashver=11,4,0,0\"";
            args += " -vf \"blackframe=99:32,blackdetect,freezedetect = n = -65dB: d = 4\" -f null -";
            ProcessStartInfo ffmpegProcessInfo = new ProcessStartInfo();
            ffmpegProcessInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "config\\mvc.exe";
            ffmpegProcessInfo.CreateNoWindow = true;
            ffmpegProcessInfo.RedirectStandardError = true;
            ffmpegProcessInfo.UseShellExecute = false;
            ffmpegProcessInfo.Arguments = args;
            ffmpegProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process ffmpegProcess = new Process();
            ffmpegProcess.EnableRaisingEvents = true;
            ffmpegProcess.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(ffmpeg_ErrorDataReceived);
            ffmpegProcess.Exited += new EventHandler(myProcess_Exited);
            ffmpegProcess.StartInfo = ffmpegProcessInfo;

            ffmpegProcess.Start();

            ffmpegProcess.BeginErrorReadLine();
            procid = ffmpegProcess.Id;
            
        }
        private void myProcess_Exited(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Called on a worker thread for each stderr line, hence Invoke for the labels. At end of
        /// output Data is null; Contains then throws and the outer catch drops it.
        /// </summary>
        public void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try { 
                if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
                {
                    if ( !isexit)
                    {
                        Thread playbeep = new Thread(PlayBeep);
                        playbeep.Start();
                        try
                        {

                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke(new MethodInvoker(() => llb2.Visible = true));
                            }
                            else
                            {
                                llb2.Visible = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Write(ex.ToString());
                        }
                        changesetting(idx + 1, "freeze_status", "1");
                    }
                }
                else if (e.Data.Contains("lavfi.freezedetect.freeze_end"))
                {
                    if ( !isexit)
                    {
                        try
                        {

                            if (llb2.InvokeRequired)
                            {
                                llb2.Invoke(new MethodInvoker(() => llb2.Visible = false));
                            }
                            else
                            {
                                llb2.Visible = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Write(ex.ToString());
                        }
                        changesetting(idx + 1, "freeze_status", "0");
                    }

                }
                if (e.Data.Contains("pblack"))
                {
                    if ((!isblack || blackcnt > 700) && !isexit)
                    {
                        blackcnt = 0;
                        if (!isexit)
                        {
                            Thread playbeep = new Thread(PlayBeep);
                            playbeep.Start();
                        }

                    }
                    else
                    {
                        blackcnt++;
                    }
                    if (!isblack)
                    {
                        isblack = true;

                        try
                        {

                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke(new MethodInvoker(() => llb1.Visible = true));
                            }
                            else
                            {
                                llb1.Visible = true;
                            }
                            changesetting(idx + 1, "black_status", "1");
                        }
                        catch (Exception ex)
                        {
                            Debug.Write(ex.ToString());
                        }
                    }
                }
                else
                {
                    if (isblack)
                    {
                        isblack = false;
                        try
                        {

                            if (llb1.InvokeRequired)
                            {
                                llb1.Invoke(new MethodInvoker(() => { blackcnt = 0; llb1.Visible = false; }));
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
                            Debug.Write(ex.ToString());
                        }

                    }
                }
                // A blackdetect end line also hides the overlay and clears the status.
                if (e.Data.Contains("black_end"))
                {
                    try
                    {

                        if (llb1.InvokeRequired)
                        {
                            llb1.Invoke(new MethodInvoker(() => { blackcnt = 0; llb1.Visible = false; }));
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
                        Debug.Write(ex.ToString());
                    }
                }
            } catch(Exception eex)
            {
                Debug.WriteLine(eex.ToString());
            }
        }

        private void killmvc()
        {
            try
            {
                Process p = Process.GetProcessById(procid);
                p.Kill();
            }
            catch (Exception efg)
            {

            }
        }

        /// <summary>
        /// Watchdog: GetProcessById throws when no process has that id, and the catch restarts the
        /// analyser. It only checks once procid is set, so the first start is not made here.
        /// </summary>
        private void tmr_clock_Tick(object sender, EventArgs e)
        {
            try
            {
                if(!isexit&&procid!=0)
                {
                Process p = Process.GetProcessById(procid);
                p.Dispose();
                }
                
            }
            catch (Exception ex)
            {
                startalarm(udppath, "");
            }

        }
        /// <summary>
        /// Toggles alarms. Both directions clear the black and freeze timers and flags so the next
        /// episode starts from zero, and set videoanalyse's message property. Disabling also hides
        /// both overlays and blanks the status keys. Audio-loss detection is not affected.
        /// </summary>
        private void alarm_Click(object sender, EventArgs e)
        {
            try { 
            if (isalarm == true)
            {
                isalarm = false;

                llb1.Visible = false;
                llb2.Visible = false;
                changestatus(idx + 1, "");
                oldblacktime = 0;
                oldlumatime = 0;
                isblack = false;
                isfreeze = false;
                Element videoanalyse = _pipeline.GetByName("videoanalyse");
                videoanalyse["message"] = false;

            }
            else
            {
                isalarm = true;
                    oldblacktime = 0;
                    oldlumatime = 0;
                    isblack = false;
                    isfreeze = false;
                    Element videoanalyse = _pipeline.GetByName("videoanalyse");
                    videoanalyse["message"] = true;

            }
            } catch(Exception ex)
                {

                }

        }
        // changesetting, changestatus and writelog are called from several threads; one lock
        // keeps each read-modify-write of a status file, and each append to the log, whole.
        static readonly object statuslock = new object();
        /// <summary>
        /// Sets one key in web\App_Data\{id}.json by reading, changing and rewriting the whole file
        /// under statuslock. Nothing is written when the file does not exist, and a key not yet
        /// present is added. Callers write "1" for alarm and "0" for clear.
        /// </summary>
        public void changesetting(int id,string type,string status)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                lock (statuslock)
                if (System.IO.File.Exists(path))
                {
                    string myJsonString = System.IO.File.ReadAllText(path);

                    dynamic jsonObj = JsonConvert.DeserializeObject(myJsonString);
                    jsonObj[type] = status;
                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    System.IO.File.WriteAllText(path, output);
                }
            }
            catch (Exception es)
            {
                Debug.WriteLine(es.ToString());
            }
        }
        /// <summary>
        /// Sets all four status keys to the same value under the same lock.
        /// </summary>
        public void changestatus(int id,string status)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                lock (statuslock)
                if (System.IO.File.Exists(path))
                {
                    string myJsonString = System.IO.File.ReadAllText(path);

                    dynamic jsonObj = JsonConvert.DeserializeObject(myJsonString);
                    jsonObj["black_status"] = status;
                    jsonObj["freeze_status"] = status;
                    jsonObj["audio_status"] = status;
                    jsonObj["io_status"] = status;
                    string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
                    System.IO.File.WriteAllText(path, output);
                }
            }
            catch (Exception es)
            {
                Debug.WriteLine(es.ToString());
            }
        }
        /// <summary>
        /// Returns "0" when the file or the key is missing or the read fails.
        /// </summary>
        public string readstatus(int id,string type)
        {
            string status = "0";
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
                if (System.IO.File.Exists(path))
                {
                    string myJsonString = System.IO.File.ReadAllText(path);

                    dynamic jsonObj = JsonConvert.DeserializeObject(myJsonString);
                    status = jsonObj[type] ?? "0";
                }
            }
            catch (Exception es)
            {

            }
            return status;
        }
        /// <summary>
        /// Maps the configured text to the textoverlay valignment enum: baseline 0, bottom 1, top
        /// 2, center 4. Anything else falls back to top.
        /// </summary>
        private int getvalign(string v)
        {
            int val = 2;
            switch(v)
            {
                case "top":val= 2;
                    break;
                case "center":val = 4;
                    break;
                case "bottom":val = 1;
                    break;
                case "baseline":val = 0;
                    break;
                default: val= 2;
                    break;
            }
            return val;
        }
        /// <summary>
        /// Maps to the textoverlay halignment enum: left 0, center 1, right 2. Anything else falls
        /// back to left.
        /// </summary>
        private int gethalign(string v)
        {
            int val = 0;
            switch (v)
            {
                case "left": val= 0;
                    break;
                case "center": val = 1;
                    break;
                case "right": val = 2;
                    break;
                default: val = 0;
                    break;
            }
            return val;
        }
    }
}
