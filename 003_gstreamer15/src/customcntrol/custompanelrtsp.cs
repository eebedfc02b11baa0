/*
 * Plays one RTSP stream through a GStreamer pipeline, draws its video into a child panel, shows
 * peak audio levels on a meter, and raises alarms for audio silence, black frames, frozen frames,
 * timeouts and lost streams. The constructor reads config.xml, starts a GLib main loop on its own
 * thread and builds the pipeline from a launch string; startview then sets the URL and overlay
 * text and moves the pipeline to Playing. Bus messages go to OnBusMessage through that main loop.
 * OnBusSyncMessage hands the video sink the panel's window handle. Alarms turn the 10-pixel border
 * red, beep, append to a daily log, send throttled mail and write flags into
 * web\App_Data\<idx+1>.json under one static lock. On end of stream, error or Reload, the panel
 * passes its saved geometry to the parent form's reinitrtsp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Mail;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Gst;
using GtkSharp.GstreamerSharp;
using Gst.Video;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data;
using Newtonsoft.Json;
using gstreamer15;

namespace customcntrol
{
  /// <summary>
  /// One instance watches one stream. The end-of-stream, error, click and Reload paths cast Parent
  /// to Form19 and call into it, and every status file it writes is numbered idx + 1.
  /// </summary>
  class custompanelrtsp : System.Windows.Forms.Panel
  {
    /// <summary>
    /// Child panel whose native window receives the rendered video; clicks, double clicks, right
    /// clicks and Escape on it drive muting, full screen and the context menu.
    /// </summary>
    private System.Windows.Forms.Panel videoPanel;
    /// <summary>
    /// Peak meter fed one 0-100 value per audio channel from each level message.
    /// </summary>
    public Ernzo.WinForms.Controls.PeakMeterCtrl audiometer;
    /// <summary>
    /// Rotated label that shows the raw peak dB text of the first channel; lbl2 shows the second
    /// channel or "No Audio".
    /// </summary>
    private customlbl lbl1;
    private customlbl lbl2;
    /// <summary>
    /// Audio icon, visible only while this panel's volume element is unmuted; clicking it mutes
    /// again.
    /// </summary>
    private System.Windows.Forms.PictureBox pic;
    /// <summary>
    /// "BLACK FRAME" banner, shown while a black spell is active; llb2 is the matching "FREEZE
    /// FRAME" banner.
    /// </summary>
    private System.Windows.Forms.Label llb1;
    private System.Windows.Forms.Label llb2;
    private Gst.Pipeline _pipeline;
    /// <summary>
    /// Captured on the UI thread in the constructor, so the sync bus handler, which runs on a
    /// GStreamer thread, reads a plain IntPtr and never touches the control.
    /// </summary>
    private IntPtr _videoPanelHandle;
    /// <summary>
    /// Runs _mainLoop.Run; Dispose calls Quit, which lets this thread finish.
    /// </summary>
    private Thread _mainGlibThread;
    private GLib.MainLoop _mainLoop;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Mail settings filled by loadsetting; with enable_mail false no alarm path sends mail.
    /// </summary>
    private bool enable_mail = false;
    private string mail_from = string.Empty;
    private string mail_password = string.Empty;
    private string smtp_host = string.Empty;
    private int smtp_port = 0;
    private string mail_to = string.Empty;
    private string cc_to = string.Empty;

    /// <summary>
    /// Stream URL given to startview. It is set on the rtspsrc named "udp" and reused for the log
    /// line, the mail subject and reinitrtsp.
    /// </summary>
    private string udppath = string.Empty;
    private string channelname = string.Empty;
    private string path;
    private int prognumber = 0;
    /// <summary>
    /// Border colour painted by OnPaint: green while healthy, red after an alarm. The timeout
    /// handler also reads it as alarm state.
    /// </summary>
    private Color cl = Color.Green;


    private int audiocnt = 0;
    /// <summary>
    /// Counts GstRTSPSrcTimeout messages between repeated alarms. Starting at 500 makes the first
    /// timeout alarm even when the border is already red.
    /// </summary>
    private int videocnt = 500;
    private bool isfullscreen = false;
    /// <summary>
    /// Panel geometry and LED count saved by startview; full-screen exit restores them and
    /// reinitrtsp receives them.
    /// </summary>
    private int height = 0, width = 0, x = 0, y = 0, ledcount = 0;
    /// <summary>
    /// Set and cleared by the decodebin pad handlers; NoMorePads reads them to tell whether a video
    /// or audio stream was found.
    /// </summary>
    private bool isaudio = false;
    private bool isvideo = false;
    /// <summary>
    /// Set first in Dispose so handlers still running on other threads stop writing status files
    /// and raising alarms.
    /// </summary>
    private bool isexit = false;
    /// <summary>
    /// From config; when true, the constructor fills trans with a frame-rate and scaling fragment
    /// that goes after the video decoder.
    /// </summary>
    private bool istranscode = false;
    private string trans = "";
    /// <summary>
    /// Black-frame state shared by the videoanalyse path and the external-process path; blackcnt
    /// spaces out repeated beeps in the latter.
    /// </summary>
    private bool isblack = false;
    private int blackcnt = 0;
    /// <summary>
    /// Process id of the analyser launched by startalarm; 0 until one has started.
    /// </summary>
    private int procid = 0;
    /// <summary>
    /// Enables the videoanalyse messages, both when the launch string is built and later through
    /// alarm_Click.
    /// </summary>
    public bool isalarm = false;
    /// <summary>
    /// Last mail time and last call time used by videoinputerror and audioinputerror to throttle
    /// alarm mail.
    /// </summary>
    private DateTime mailsendvid, lastcallvid;
    private DateTime mailsendaud, lastcallaud;
    /// <summary>
    /// Path of a sound file for alarms; when empty or missing, the beep methods fall back to
    /// Console.Beep.
    /// </summary>
    private string sndfile = "";
    /// <summary>
    /// Index passed in by startview; status files and log lines use idx + 1.
    /// </summary>
    private int idx = 0;
    /// <summary>
    /// Timestamps (nanoseconds) of the first silent level message and of the first black frame. 0
    /// means no spell is being timed.
    /// </summary>
    private ulong oldblacktime = 0, oldaudiotime = 0;
    /// <summary>
    /// Reference luma for freeze detection; it changes only when a frame differs from it by at
    /// least 0.00003.
    /// </summary>
    private decimal lumaold = 0;
    private ulong oldlumatime = 0;
    /// <summary>
    /// Alarm thresholds in whole seconds, overwritten from config columns 41, 42 and 43.
    /// </summary>
    private ulong blacktime = 5;
    private ulong freezetime = 5;
    private ulong audiotime = 5;
    private string mviewfontfamily;
    private string mviewfontcolor;
    private string mviewoutlinecolor;
    private string fontsize = "20";
    /// <summary>
    /// Shading strength on a 0-10 scale; startview multiplies it by 25.5 to reach the overlay's
    /// 0-255 range.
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
    /// <summary>
    /// Seconds that must pass between alarm calls before a new mail is sent right away.
    /// </summary>
    private int repeat_mail = 30;
    /// <summary>
    /// Tail of the video branch in the launch string, ending at d3dvideosink; built by
    /// CreatePipeline.
    /// </summary>
    string deinter = "";

    public custompanelrtsp()
    {
      path = AppDomain.CurrentDomain.BaseDirectory + "config";
      InitializeComponent();
      audiometer.Start(83);
      // Settings must load before the transcode check and before the pipeline is built, because
      // CreatePipeline reads isalarm, ismviewbg, isdeinterlace and trans.
      loadsetting();
      if (istranscode)
        trans = "! videorate ! video/x-raw,framerate=12/1 !  videoscale ! video/x-raw,width=352,height=288";

      // GStreamer must be initialised before any element or pipeline is created.
      Gst.Application.Init();
      ObjectManager.Initialize();
      // Reading Handle here also creates the native window if it does not exist yet, before any
      // sink asks for it.
      _videoPanelHandle = this.videoPanel.Handle;
      this.InitGStreamerPipeline();
      this.DoubleBuffered = true;

    }

    /// <summary>
    /// Starts the GLib main loop thread before the pipeline exists, so the bus signal watch added
    /// below has a running loop to dispatch from.
    /// </summary>
    private void InitGStreamerPipeline()
    {
      _mainLoop = new GLib.MainLoop();
      _mainGlibThread = new Thread(_mainLoop.Run);
      _mainGlibThread.Start();
      _pipeline = this.CreatePipeline("camera-pipeline");

      if (_pipeline == null)
        Console.WriteLine("Pipeline could not be created");

      // Without sync emission the SyncMessage event never fires. Sync handlers run on the thread
      // that posts the message, which the overlay handle hand-off needs.
      _pipeline.Bus.EnableSyncMessageEmission();
      _pipeline.Bus.SyncMessage += this.OnBusSyncMessage;
      // AddSignalWatch delivers bus messages to Message from the GLib main loop, so OnBusMessage
      // runs on _mainGlibThread and not on the UI thread.
      _pipeline.Bus.AddSignalWatch();
      _pipeline.Bus.Message += this.OnBusMessage;

    }

    /// <summary>
    /// Central bus dispatcher. End of stream and errors rebuild the panel through the parent,
    /// stream start clears io_status, and element messages feed the meter and the silence, timeout,
    /// black and freeze detectors.
    /// </summary>
    private void OnBusMessage(object o, MessageArgs margs)
    {
      Gst.Message message = margs.Message;
      Element src = message.Src as Element;

      switch (message.Type)
      {
        case MessageType.StateChanged:
          break;

        // The pipeline goes to Null before the parent rebuilds the panel, so this one stops
        // pulling from the stream. The true flag and idx go to reinitrtsp; Reload passes false
        // instead.
        case MessageType.Eos:
          Console.WriteLine("EOS");
          _pipeline.SetState(State.Null);
          var frmpanel = this.Parent as Form19;
          if (!isexit)
          {
            changesetting(idx + 1, "io_status", "1");
          }

          if (islog)
          {
            Thread td = new Thread(() => writelog("EOS"));
            td.Start();

          }

          frmpanel.reinitrtsp(this.Name, udppath, channelname, height, width, x, y, ledcount, true, idx);

          break;

        // Follows the end-of-stream path, but without the Null state change and inside a try, so a
        // missing Form19 parent is swallowed.
        case MessageType.Error:
          GLib.GException err;
          string debug;
          message.ParseError(out err, out debug);
          Utils.PrintErr(string.Format("Error received from element {0}: {1}", message.Src.Name, err.Message));
          Utils.PrintErr(string.Format("Debugging information {0}", debug != null ? debug : "(none)"));

          try
          {
            if (!isexit)
            {
              changesetting(idx + 1, "io_status", "1");
            }

            if (islog)
            {
              Thread td = new Thread(() => writelog(err.Message));
              td.Start();
            }

            var frmpan = this.Parent as Form19;
            frmpan.reinitrtsp(this.Name, udppath, channelname, height, width, x, y, ledcount, true, idx);
          }
          catch (Exception ed)
          {
          }
          break;

        case MessageType.Qos:
          break;

        // The first stream start after (re)connecting marks the input as running again in the
        // status file.
        case MessageType.StreamStart:
          changesetting(idx + 1, "io_status", "0");
          break;
        case MessageType.Element:

          // Posted by the "level" element (message=true in the pipeline string). "peak" holds one
          // dB value per channel in a ValueArray. Two or more channels take the first branch, and
          // the else branch handles a one-channel (mono) array.
          if (message.Structure.Name == "level")
          {
            if (!isexit)
            {
              try
              {
                Structure structure = message.Structure;
                GLib.Value peakvalue = structure.GetValue("peak");
                if (peakvalue.Val.GetType() == typeof(GLib.ValueArray) && ((GLib.ValueArray)peakvalue.Val).Count > 1)
                {
                  GLib.ValueArray peakarr = (GLib.ValueArray)peakvalue.Val;
                  lbl1.NewText = ((GLib.Value)peakarr[0]).Val.ToString();
                  lbl2.NewText = ((GLib.Value)peakarr[1]).Val.ToString();
                  // Converts peak dB to a linear percent: 10^(dB/20)*100. For example, 0 dB gives
                  // 100, -6 dB about 50, and -40 dB exactly 1, so the silence test below means a
                  // peak under -40 dB.
                  double leftaudiolevel = Math.Pow(10, (double)((GLib.Value)peakarr[0]).Val / 20) * 100;
                  double rightaudiolevel = Math.Pow(10, (double)((GLib.Value)peakarr[1]).Val / 20) * 100;
                  int[] values = new int[2];
                  values[0] = (int)leftaudiolevel;
                  values[1] = (int)rightaudiolevel;
                  try
                  {
                    audiometer.SetData(values, 0, values.Length);
                    // Only the first channel decides silence; a silent second channel alone raises
                    // nothing.
                    if(leftaudiolevel < 1)
                    {
                      ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                      // The first silent message anchors the spell; later silent messages measure
                      // from it.
                      if (oldaudiotime == 0) { oldaudiotime = timestamp; }
                      // Integer division by 1e9 gives whole seconds, so with audiotime = 5 the
                      // alarm fires once 6 full seconds of silence have passed. isaudioloss makes
                      // the alarm fire once per silent spell.
                      if ((timestamp - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                      {
                        // isaudioloss is set before anything slow starts, so messages arriving
                        // while the beep, log and mail threads run cannot fire the alarm again.
                        isaudioloss = true;
                        cl = Color.Red;
                        this.Invalidate();
                        Thread td = new Thread(new ThreadStart(PlayBeep));
                        td.Start();
                        if (islog)
                        {
                          Thread tm = new Thread(() => writelog("Audio Loss"));
                          tm.Start();
                        }
                        if (enable_mail)
                        {
                          Thread t = new Thread(() => audioinputerror());
                          t.Start();
                        }

                        changesetting(idx + 1, "audio_status", "1");

                      }
                    }
                    else
                    {
                      // Any red border turns green here, whatever alarm set it, but only once the
                      // int level is above 1. For example, a level of 1.5 ends the silent spell
                      // below yet leaves the border red.
                      if (cl == Color.Red)
                      {
                        if (values[0] > 1)
                        {
                          cl = Color.Green;
                          this.Invalidate();
                        }

                      }

                      // Runs on the first loud message after any silent one, even a spell too
                      // short to alarm, and writes audio_status 0 each time.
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
                  // This branch repeats the stereo logic for a one-channel peak array, showing
                  // one meter band and "No Audio" on the second label.
                  GLib.ValueArray peakarr = (GLib.ValueArray)peakvalue.Val;
                  lbl1.NewText = ((GLib.Value)peakarr[0]).Val.ToString();
                  lbl2.NewText = "No Audio";
                  double leftaudiolevel = Math.Pow(10, (double)((GLib.Value)peakarr[0]).Val / 20) * 100;
                  int[] values = new int[1];
                  values[0] = (int)leftaudiolevel;
                  try
                  {
                    audiometer.SetData(values, 0, values.Length);
                    if (leftaudiolevel < 1)
                    {
                      ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
                      if (oldaudiotime == 0) { oldaudiotime = timestamp; }
                      if ((timestamp - oldaudiotime) / 1000000000 > audiotime && !isaudioloss)
                      {
                        isaudioloss = true;
                        cl = Color.Red;
                        this.Invalidate();
                        Thread td = new Thread(new ThreadStart(PlayBeep));
                        td.Start();

                        if (islog)
                        {
                          Thread tm = new Thread(() => writelog("Audio Loss"));
                          tm.Start();


                        }
                        if (enable_mail)
                        {
                          Thread t = new Thread(() => audioinputerror());
                          t.Start();
                        }
                        changesetting(idx + 1, "audio_status", "1");

                      }
                    }
                    else
                    {
                      if (cl == Color.Red)
                      {
                        if (values[0] > 1)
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
                  catch (Exception ex)
                  {

                  }
                }

              }
              catch (Exception ex)
              {
              }
            }
          }
          else if (message.Structure.Name == "GstRTSPSrcTimeout")
          {
            if (!isexit)
            {
              try
              {
                videocnt++;
                // Alarms on the first timeout while green, or on every 61st one while red. For
                // example, with the border red and videocnt at 0, messages take it to 61, and that
                // message alarms and resets it. The rtspsrc timeout in the launch string is
                // 2000000 microseconds, two seconds.
                if (cl == Color.Green || videocnt > 60)
                {
                  videocnt = 0;
                  cl = Color.Red;
                  this.Invalidate();
                  Thread td = new Thread(new ThreadStart(PlayBeep));
                  td.Start();
                  if (islog)
                  {
                    Thread tm = new Thread(() => writelog("IO Error"));
                    tm.Start();
                  }
                  if (enable_mail)
                  {
                    Thread t = new Thread(() => videoinputerror());
                    t.Start();
                  }
                }

                // io_status is set to 1 on every timeout message, including those that raise no
                // alarm.
                changesetting(idx + 1, "io_status", "1");
              }
              catch (Exception ex)
              {

              }
            }

          }

          else if (message.Structure.Name == "GstVideoAnalyse")
          {
            // Posted by the element named videoanalyse only while its message property is true,
            // which isalarm and alarm_Click control.
            Gst.Structure structure = message.Structure;
            decimal value = Convert.ToDecimal(structure.GetValue("luma-average").Val);
            decimal variance = Convert.ToDecimal(structure.GetValue("luma-variance").Val);
            // A frame whose average luma is below 0.064 counts as black; frames at or above it end
            // a black spell.
            if (value < 0.064m)
            {
              ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
              if (oldblacktime == 0) { oldblacktime = timestamp; }
              // Same whole-second timing as the audio detector: more than blacktime seconds after
              // the first black frame, and once per spell through isblack.
              if ((timestamp - oldblacktime) / 1000000000 > blacktime && !isblack)
              {
                isblack = true;
                {
                  Thread td = new Thread(new ThreadStart(PlayBeep));
                  td.Start();
                }
                if (islog)
                {
                  Thread td = new Thread(() => writelog("Black Start"));
                  td.Start();
                }
                try
                {
                  // This handler runs on the GLib main loop thread, so the banner is shown through
                  // Invoke on the UI thread.
                  if (llb1.InvokeRequired)
                  {
                    llb1.Invoke(new MethodInvoker(delegate { llb1.Visible = true; }));
                  }
                  else
                  {
                    llb1.Visible = true;
                  }

                  changesetting(idx + 1, "black_status", "1");
                }
                catch (Exception exd)
                {
                }
              }
            }
            else
            {
              // A non-black frame resets the timer, and only a spell that actually alarmed logs
              // Black End and writes black_status 0.
              if (oldblacktime != 0)
              {
                oldblacktime = 0;
                if (isblack)
                {
                  isblack = false;
                  if (islog)
                  {
                    Thread td = new Thread(() => writelog("Black End"));
                    td.Start();
                  }
                  try
                  {
                    if (llb1.InvokeRequired)
                    {
                      llb1.Invoke(new MethodInvoker(delegate { llb1.Visible = false; }));
                    }
                    else
                    {
                      llb1.Visible = false;
                    }

                    changesetting(idx + 1, "black_status", "0");
                  }
                  catch (Exception exd)
                  {
                  }
                }
              }

            }


            // The frame is compared with lumaold, the last frame that changed, not with the
            // previous frame. For example, from 0.50000 the values 0.50001 and 0.50002 count as
            // frozen, and 0.50003 counts as a change because the difference is not below 0.00003.
            if (lumaold == value || Math.Abs(value - lumaold) < 0.00003m)
            {
              ulong timestamp = Convert.ToUInt64(structure.GetValue("timestamp").Val.ToString().Trim());
              if (oldlumatime == 0) { oldlumatime = timestamp; }
              // freezetime follows the same rule as the other detectors: more than that many
              // whole seconds since the first unchanged frame.
              if ((timestamp - oldlumatime) / 1000000000 > freezetime && !isfreeze)
              {
                isfreeze = true;
                {
                  Thread td = new Thread(new ThreadStart(PlayBeep));
                  td.Start();
                }
                if (islog)
                {
                  Thread td = new Thread(() => writelog("Freeze Start"));
                  td.Start();
                }

                try
                {
                  if (llb2.InvokeRequired)
                  {
                    llb2.Invoke(new MethodInvoker(delegate { llb2.Visible = true; }));
                  }
                  else
                  {
                    llb2.Visible = true;
                  }



                }
                catch (Exception exd)
                {

                }

                changesetting(idx + 1, "freeze_status", "1");
              }
            }
            else
            {
              // Moving the reference only on change means slow drift builds up until it crosses
              // the 0.00003 step.
              lumaold = value;
              if (oldlumatime != 0)
              {
                oldlumatime = 0;
                if (isfreeze)
                {
                  isfreeze = false;
                  if (islog)
                  {
                    Thread td = new Thread(() => writelog("Freeze End"));
                    td.Start();
                  }
                  try
                  {
                    if (llb2.InvokeRequired)
                    {
                      llb2.Invoke(new MethodInvoker(delegate { llb2.Visible = false; }));
                    }
                    else
                    {
                      llb2.Visible = false;
                    }
                  }
                  catch (Exception exd)
                  {
                  }
                  changesetting(idx + 1, "freeze_status", "0");
                }
              }

            }

          }

          break;

      }
    }
    private void OnBusSyncMessage(object o, SyncMessageArgs args)
    {
      var bus = o as Bus;
      var message = args.Message;

      // Only the prepare-window-handle message matters here; every other sync message returns at
      // once.
      if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message))
        return;

      Element msgSrc = message.Src as Element;

      if (msgSrc == null)
        return;

      // The sink is searched across the whole pipeline by the overlay interface rather than taken
      // from the message source.
      msgSrc = this._pipeline;
      var imageSink = (msgSrc as Bin)?.GetByInterface(VideoOverlayAdapter.GType);

      if (imageSink == null)
        Console.WriteLine("Overlay is null");
      var overlay = new VideoOverlayAdapter(imageSink.Handle);
      // Points the sink at the video panel's native window, so frames are drawn inside this
      // control instead of a window of the sink's own.
      overlay.WindowHandle = this._videoPanelHandle;
      overlay.HandleEvents(true);
    }



    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.audiometer = new Ernzo.WinForms.Controls.PeakMeterCtrl();
      this.videoPanel = new System.Windows.Forms.Panel();
      lbl1 = new customlbl();
      lbl2 = new customlbl();
      this.pic = new PictureBox();
      this.llb1 = new Label();
      this.llb2 = new Label();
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
      videoPanel.Click += new System.EventHandler(this.videoPanel_Click);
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
      this.llb1.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
      this.llb2.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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

      this.pic.BackgroundImage = gstreamer15.Properties.Resources.audio;
      this.pic.Location = new System.Drawing.Point(15, 310);
      this.pic.Name = "pic1";
      this.pic.Size = new System.Drawing.Size(30, 30);
      this.pic.Visible = false;
      pic.Click += new System.EventHandler(this.pic_Click);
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
      pic.BringToFront();
      this.MinimumSize = new System.Drawing.Size(120, 100);
      this.Size = new System.Drawing.Size(541, 356);
      videoPanel.KeyDown += videoPanel_KeyDown;
      this.ResumeLayout(false);

    }
    #endregion

    private Gst.Pipeline CreatePipeline(string name)
    {
      // The videoanalyse element posts messages only when alarms are enabled at build time;
      // alarm_Click can change this later.
      string alevel = "false";
      if (isalarm)
      {
        alevel = "true";
      }
      else
      {
        alevel = "false";
      }
      deinter = "";
      // Shaded background or deinterlacing converts the video to BGRA before the sink. For
      // example, background on and deinterlace off gives "! videoconvert ! video/x-raw,format=BGRA
      // ! d3dvideosink".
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
      // rtspsrc is named "udp", and "udp." links its dynamic pads twice, picking video and audio
      // with media caps. The decodebins "decoder" and "decodera", the overlay "txt" and the volume
      // "vol" are looked up by name later, so renaming them breaks startview and muting. Volume
      // starts muted, and level always posts messages, so the meter works even when the video
      // alarms are off.
      return (Pipeline)Parse.Launch("rtspsrc latency=100 protocols=tcp drop-on-latency=true timeout=2000000  name=udp udp. ! queue  ! application/x-rtp,media=video  ! decodebin name=decoder ! queue " + trans + "   ! videoconvert ! videoanalyse name=videoanalyse message=" + alevel + " ! textoverlay name=txt valignment=top halignment=left font-desc=\"Sans, 20\" draw-outline=true " + deinter  + 
        " udp. ! queue ! application/x-rtp,media=audio  ! decodebin name=decodera !  audioconvert ! level message=true ! volume name=vol mute=true  ! audioresample ! autoaudiosink ");
    }

    public Gst.Pipeline CreatePipelinenew(string name)
    {

      // Builds an RTMP graph element by element: rtmpsrc to decodebin. The video branch runs
      // queue, videorate, a 15 fps filter, videoscale, a 480x270 filter, videoconvert, textoverlay
      // and d3dvideosink. The audio branch runs queue, audioconvert, level, volume and
      // autoaudiosink. Any failed creation or link returns null.
      Element src = Gst.ElementFactory.Make("rtmpsrc", "udp");
      src["timeout"] = 12;
      src["do-timestamp"] = true;
      Element videoQueue = Gst.ElementFactory.Make("queue", "video_queue");
      Element videoQueue1 = Gst.ElementFactory.Make("queue", "video_queue1");
      Element decodebin = Gst.ElementFactory.Make("decodebin", "dv");
      Element videorate = Gst.ElementFactory.Make("videorate", "vr");
      Element csp = Gst.ElementFactory.Make("videoconvert", "csp");
      Element demux = Gst.ElementFactory.Make("flvdemux", "demux");
      Element videosink = Gst.ElementFactory.Make("d3dvideosink", "autovideosink");
      // With sync off, the sink renders each buffer when it arrives instead of waiting for the
      // pipeline clock.
      videosink["sync"] = false;
      Element videoscale = Gst.ElementFactory.Make("videoscale", "vscale");
      Element audioQueue = Gst.ElementFactory.Make("queue", "audio_queue");
      Element audioQueue1 = Gst.ElementFactory.Make("queue", "audio_queue1");
      Element adec = Gst.ElementFactory.Make("decodebin", "adec");
      Element aconv = Gst.ElementFactory.Make("audioconvert", "acv");
      Element audiolevel = Gst.ElementFactory.Make("level", "lvl");
      audiolevel["message"] = true;
      Element vol = Gst.ElementFactory.Make("volume", "vol");
      vol["mute"] = true;
      Element resample = Gst.ElementFactory.Make("audioresample", "aesample");
      Element auOut = Gst.ElementFactory.Make("autoaudiosink", "as");
      auOut["sync"] = false;
      Caps rateCaps = Gst.Caps.FromString("video/x-raw,framerate=15/1");
      Element rateFilter = Gst.ElementFactory.Make("capsfilter", "filter");
      rateFilter["caps"] = rateCaps;
      Caps scaleCaps = Gst.Caps.FromString("video/x-raw,width=480,height=270");
      Element scaleFilter = Gst.ElementFactory.Make("capsfilter", "filtervs");
      scaleFilter["caps"] = scaleCaps;
      Element txt = Gst.ElementFactory.Make("textoverlay", "txt");
      // The textoverlay enums match getvalign and gethalign: valignment 2 is top and halignment 0
      // is left.
      txt["valignment"] = 2;
      txt["halignment"] = 0;
      txt["font-desc"] = "Sans, 20";
      txt["draw-outline"] = true;
      Gst.Pipeline camera_pipeline = new Gst.Pipeline("test-pipeline");
      // Make returns null when a plugin is missing, so one check covers every element before any
      // is added.
      if (src == null || videoQueue1 == null || decodebin == null || videorate == null || rateFilter == null || videoscale == null || scaleFilter == null
          || videoQueue == null || demux == null || csp == null || videosink == null || camera_pipeline == null || txt == null
          || audioQueue == null || audioQueue1 == null || adec == null || aconv == null || audiolevel == null || vol == null || resample == null || auOut == null)
      {
        Console.WriteLine("Not all elements could be created.");
        return null;
      }
      camera_pipeline.Add(src, decodebin, csp, videoQueue1, videoQueue, demux, videosink, txt, videorate, rateFilter, videoscale, scaleFilter);
      camera_pipeline.Add(audioQueue1, aconv, audiolevel, vol, auOut);
      // decodebin creates its output pads only after the stream type is known. The first video pad
      // links to videoQueue1 and the first audio pad to audioQueue1; later pads of the same kind
      // stay unlinked because of the IsLinked checks.
      decodebin.PadAdded += (object o, Gst.PadAddedArgs args) =>
     {
       Gst.Caps caps1 = args.NewPad.QueryCaps();
       if (caps1 == null)
       {
         return;
       }
       Gst.Structure structure = caps1[0];
       if (structure.Name.Contains("video"))
       {

         isvideo = true;
         Gst.Pad videopad = videoQueue1.GetStaticPad("sink");
         if (videopad.IsLinked)
         {
           return;
         }
         args.NewPad.Link(videopad);
       }
       if (structure.Name.Contains("audio"))
       {
         isaudio = true;
         Gst.Pad audiopad = audioQueue1.GetStaticPad("sink");
         if (audiopad.IsLinked)
         {
           return;
         }
         args.NewPad.Link(audiopad);
       }
     };



      // Fires once all pads exist. If a stream kind is missing, it raises one long alarm. When
      // both are missing, only the no-audio mail goes, because audio is checked first.
      decodebin.NoMorePadsEvent += (object o, EventArgs args) =>
      {
        if (!isaudio || !isvideo)
        {
          cl = Color.Red;
          this.Invalidate();
          Thread td = new Thread(new ThreadStart(PlayBeeplong));
          td.Start();

          if (enable_mail)
          {

            if (!isaudio)
            {
              Thread t = new Thread(() => sendmail("Input has no audio signal "));
              t.Start();

            }
            else if (!isvideo)
            {
              Thread t = new Thread(() => sendmail("Input has no Vidio signal"));
              t.Start();

            }
          }
        }

      };

      // A decoder pad going away mid-play means that stream was lost; it clears the matching flag
      // and raises a long alarm and mail, unless the panel is being disposed.
      decodebin.PadRemoved += (object o, PadRemovedArgs args) =>
     {
       try
       {
         if (!isexit)
         {
           Gst.Caps caps1 = args.OldPad.QueryCaps();
           if (caps1 == null)
           {
             return;
           }
           Gst.Structure structure = caps1[0];
           if (structure.Name.Contains("video"))
           {
             isvideo = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost Vidio signal"));
               t.Start();
             }
           }
           else if (structure.Name.Contains("audio"))
           {
             isaudio = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost audio signal "));
               t.Start();
             }

           }
         }
       }
       catch (Exception ex)
       {

       }

     };

      // The static links are made here. The decodebin outputs are linked later in PadAdded, once
      // pads exist.
      if (!src.Link(decodebin))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!videoQueue1.Link(videorate))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }
      if (!videorate.Link(rateFilter))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }
      if (!rateFilter.Link(videoscale))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }
      if (!videoscale.Link(scaleFilter))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!scaleFilter.Link(csp))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!audioQueue1.Link(aconv))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }
      if (!csp.Link(txt))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!txt.Link(videosink))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }
      if (!aconv.Link(audiolevel))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!audiolevel.Link(vol))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      if (!vol.Link(auOut))
      {
        Console.WriteLine("Elements could not be linked.");
        return null;
      }

      return camera_pipeline;
    }

    public void startview(string address, string chname, int id = -1)
    {
      // Must be called once after construction; it needs the named elements that CreatePipeline's
      // launch string provides.
      this.idx = id;

      // Centres the black banner in the panel and puts the freeze banner 50 pixels lower, so both
      // can show at once.
      this.llb1.Location = new System.Drawing.Point((Width - llb1.Width) / 2, (Height - llb1.Height) / 2);
      this.llb2.Location = new System.Drawing.Point((Width - llb2.Width) / 2, ((Height - llb2.Height) / 2) + 50);
      udppath = address;
      channelname = chname;
      // Saved so full-screen exit and reinitrtsp can restore this size and position.
      height = this.Height;
      width = this.Width;
      x = this.Location.X;
      y = this.Location.Y;
      ledcount = audiometer.LEDCount;

      Element src = _pipeline.GetByName("udp");
      Element txt = _pipeline.GetByName("txt");
      Element demux = _pipeline.GetByName("demux");
      Element decoder = _pipeline.GetByName("decoder");
      Element decodera = _pipeline.GetByName("decodera");

      src["location"] = address;

      // Replaces & first so the ampersands of the later entities are not escaped again. For
      // example, "A&B<1>" becomes "A&amp;B&lt;1&gt;".
      txt["text"] =chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
      // Builds a Pango description such as "Sans, 20" from the configured family and size.
      txt["font-desc"] = mviewfontfamily + ", " + fontsize;
      // The configured HTML colour string is converted to the ARGB integer that the color property
      // takes.
      txt["color"] =System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
      txt["draw-outline"] = ismviewoutline;
      txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
      txt["shaded-background"] = ismviewbg;
      // Scales 0-10 to 0-255; for example, 5 gives 127.5, truncated to 127.
      txt["shading-value"] = (int)(mviewbgalpha * 25.5);
      txt["valignment"] = getvalign(valign);
      txt["halignment"] = gethalign(halign);
      // The launch string links these decoders' pads by itself; these handlers only record which
      // stream kinds appeared.
      decoder.PadAdded += (object o, PadAddedArgs args) =>
      {

        Gst.Caps caps1 = args.NewPad.QueryCaps();
        if (caps1 == null)
        {
          return;
        }
        Gst.Structure structure = caps1[0];
        if (structure.Name.Contains("video"))
        {

          isvideo = true;
        }


      };

      decodera.PadAdded += (object o, PadAddedArgs args) =>
      {
        Gst.Caps caps1 = args.NewPad.QueryCaps();
        if (caps1 == null)
        {
          return;
        }
        Gst.Structure structure = caps1[0];
        if (structure.Name.Contains("audio"))
        {
          isaudio = true;
        }
      };

      // Raises one alarm and mail when the video decoder finished without producing a video pad.
      decoder.NoMorePadsEvent += (object o, EventArgs args) =>
      {
        if (!isvideo)
        {
          cl = Color.Red;
          this.Invalidate();
          Thread td = new Thread(new ThreadStart(PlayBeeplong));
          td.Start();

          if (enable_mail)
          {

            if (!isvideo)
            {
              Thread t = new Thread(() => sendmail("Input has no Vidio signal"));
              t.Start();

            }
          }
        }

      };

      // Raises one alarm and mail when the audio decoder finished without producing an audio pad.
      decodera.NoMorePadsEvent += (object o, EventArgs args) =>
      {
        if (!isaudio)
        {
          cl = Color.Red;
          this.Invalidate();
          Thread td = new Thread(new ThreadStart(PlayBeeplong));
          td.Start();

          if (enable_mail)
          {

            if (!isaudio)
            {
              Thread t = new Thread(() => sendmail("Input has no audio signal "));
              t.Start();

            }
          }
        }

      };

      // Handles losing the video pad mid-play, mirroring the audio handler below.
      decoder.PadRemoved += (object o, PadRemovedArgs args) =>
     {
       try
       {
         if (!isexit)
         {
           Gst.Caps caps1 = args.OldPad.QueryCaps();
           if (caps1 == null)
           {
             return;
           }
           Gst.Structure structure = caps1[0];
           if (structure.Name.Contains("video"))
           {
             isvideo = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost Vidio signal"));
               t.Start();
             }
           }
         }

       }
       catch (Exception ex)
       {

       }

     };


      decodera.PadRemoved += (object o, PadRemovedArgs args) =>
     {

       try
       {
         if (!isexit)
         {

           Gst.Caps caps1 = args.OldPad.QueryCaps();
           if (caps1 == null)
           {
             return;
           }
           Gst.Structure structure = caps1[0];
           if (structure.Name.Contains("audio"))
           {
             isaudio = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost audio signal "));
               t.Start();
             }
           }
         }
       }
       catch (Exception ex)
       {

       }

     };



      // On success the four status fields are reset: "0" when alarms are on, "" when they are off,
      // which alarm_Click also writes when alarms are disabled.
      StateChangeReturn ret = this._pipeline.SetState(State.Playing);
      if (ret == StateChangeReturn.Failure)
      {
        Console.WriteLine("Unable to set the pipeline to the playing state");
      }
      else
      {
        if (isalarm)
        {
          changestatus(this.idx + 1, "0");
        }
        else
        {
          changestatus(this.idx + 1, "");
        }
      }

    }

    /// <summary>
    /// This matches startview but is used when the panel is rebuilt. It leaves the status file as
    /// the error handlers set it.
    /// </summary>
    public void startviewreinit(string address, string chname, int id = -1)
    {
      this.idx = id;

      this.llb1.Location = new System.Drawing.Point((Width - llb1.Width) / 2, (Height - llb1.Height) / 2);
      this.llb2.Location = new System.Drawing.Point((Width - llb2.Width) / 2, ((Height - llb2.Height) / 2) + 50);
      udppath = address;
      channelname = chname;
      height = this.Height;
      width = this.Width;
      x = this.Location.X;
      y = this.Location.Y;
      ledcount = audiometer.LEDCount;

      Element src = _pipeline.GetByName("udp");
      Element txt = _pipeline.GetByName("txt");
      Element demux = _pipeline.GetByName("demux");
      Element decoder = _pipeline.GetByName("decoder");
      Element decodera = _pipeline.GetByName("decodera");
      src["location"] = address;

      txt["text"] = chname.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
      txt["font-desc"] = mviewfontfamily + ", " + fontsize;
      txt["color"] = System.Drawing.ColorTranslator.FromHtml(mviewfontcolor).ToArgb();
      txt["draw-outline"] = ismviewoutline;
      txt["outline-color"] = System.Drawing.ColorTranslator.FromHtml(mviewoutlinecolor).ToArgb();
      txt["shaded-background"] = ismviewbg;
      txt["shading-value"] = (int)(mviewbgalpha * 25.5);
      txt["valignment"] = getvalign(valign);
      txt["halignment"] = gethalign(halign);
      // Same steps as startview up to here, so one panel can be brought back at the given index.
      Element queue1 = _pipeline.GetByName("video_queue");
      Element queue2 = _pipeline.GetByName("audio_queue");
      decoder.PadAdded += (object o, PadAddedArgs args) =>
      {
        Gst.Caps caps1 = args.NewPad.QueryCaps();
        if (caps1 == null)
        {
          return;
        }
        Gst.Structure structure = caps1[0];
        if (structure.Name.Contains("video"))
        {

          isvideo = true;
        }

      };

      decodera.PadAdded += (object o, PadAddedArgs args) =>
      {
        Gst.Caps caps1 = args.NewPad.QueryCaps();
        if (caps1 == null)
        {
          return;
        }
        Gst.Structure structure = caps1[0];
        if (structure.Name.Contains("audio"))
        {

          isaudio = true;
        }
      };

      decoder.NoMorePadsEvent += (object o, EventArgs args) =>
      {
        if (!isvideo)
        {
          cl = Color.Red;
          this.Invalidate();
          Thread td = new Thread(new ThreadStart(PlayBeeplong));
          td.Start();

          if (enable_mail)
          {

            if (!isvideo)
            {
              Thread t = new Thread(() => sendmail("Input has no Vidio signal"));
              t.Start();

            }
          }
        }

      };

      decodera.NoMorePadsEvent += (object o, EventArgs args) =>
      {
        if (!isaudio)
        {
          cl = Color.Red;
          this.Invalidate();
          Thread td = new Thread(new ThreadStart(PlayBeeplong));
          td.Start();

          if (enable_mail)
          {

            if (!isaudio)
            {
              Thread t = new Thread(() => sendmail("Input has no audio signal "));
              t.Start();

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
           Gst.Caps caps1 = args.OldPad.QueryCaps();
           if (caps1 == null)
           {
             return;
           }
           Gst.Structure structure = caps1[0];
           if (structure.Name.Contains("video"))
           {
             isvideo = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost Vidio signal"));
               t.Start();
             }
           }
         }
       }
       catch (Exception ex)
       {

       }

     };


      decodera.PadRemoved += (object o, PadRemovedArgs args) =>
     {

       try
       {
         if (!isexit)
         {
           Gst.Caps caps1 = args.OldPad.QueryCaps();
           if (caps1 == null)
           {
             return;
           }
           Gst.Structure structure = caps1[0];
           if (structure.Name.Contains("audio"))
           {
             isaudio = false;
             cl = Color.Red;
             this.Invalidate();
             Thread td = new Thread(new ThreadStart(PlayBeeplong));
             td.Start();

             if (enable_mail)
             {
               Thread t = new Thread(() => sendmail("Input lost audio signal "));
               t.Start();
             }
           }
         }

       }
       catch (Exception ex)
       {

       }

     };



      // Leaves the status file as it is; io_status stays 1 from the end-of-stream or error handler
      // until the StreamStart message writes 0.
      StateChangeReturn ret = this._pipeline.SetState(State.Playing);
      if (ret == StateChangeReturn.Failure)
      {
        Console.WriteLine("Unable to set the pipeline to the playing state");
      }
    }

    /// <summary>
    /// Mutes this panel's volume element and hides the audio icon; exceptions, such as a missing
    /// pipeline, are ignored.
    /// </summary>
    public void stopaudio()
    {
      try
      {
        Element vol = _pipeline.GetByName("vol");
        vol["mute"] = true;
        pic.Visible = false;
      }
      catch (Exception ex)
      {

      }
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        // Set before anything is torn down, so bus and pad handlers running on other threads skip
        // their alarm and status work.
        this.isexit = true;
      // Clears all four status fields to "" for this panel's file.
      changestatus(this.idx + 1, "");
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      this.videoPanel = null;
      this.audiometer = null;
      lbl1 = null;
      lbl2 = null;
      this.pic = null;

        // Detaching the handlers before the state drops to Null keeps teardown messages out of the
        // rebuild and alarm paths.
        if (_pipeline != null) { 
          this._pipeline.Bus.Message -= this.OnBusMessage;
          this._pipeline.Bus.SyncMessage -= this.OnBusSyncMessage;
      }

      // Steps through Ready to Null before disposing, then quits the main loop so _mainGlibThread
      // finishes.
      _pipeline?.SetState(State.Ready);
      _pipeline?.SetState(State.Null);
      _pipeline?.Dispose();
      _mainLoop.Quit();

      

      base.Dispose(disposing);
      }
      catch (Exception exw)
      {

      }
      


    }

    /// <summary>
    /// Pad probe callback that prints a line and returns Ok, so data keeps flowing past the probe.
    /// </summary>
    private Gst.PadProbeReturn probe_block(Gst.Pad pad, Gst.PadProbeInfo info)
    {
      Console.WriteLine("mutedone");
      return Gst.PadProbeReturn.Ok;
    }


    #region windows form events
    /// <summary>
    /// Single click makes this panel the audible one.
    /// </summary>
    private void videoPanel_Click(object sender, EventArgs e)
    {

      try
      {
        var frmpanel = Parent as Form19;
        // The parent is called first, so the unmute below comes after anything that call does to
        // this panel's volume and takes effect.
        frmpanel.stopaudio();
        Element vol = _pipeline.GetByName("vol");
        vol["mute"] = false;
        pic.Visible = true;
      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Mutes this panel; the Mute menu item is wired to it as well.
    /// </summary>
    private void pic_Click(object sender, EventArgs e)
    {
      try
      {
        Element vol = _pipeline.GetByName("vol");
        vol["mute"] = true;
        pic.Visible = false;
      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Toggles full screen: fill the parent at 0,0 with 100 LEDs, or go back to the geometry saved
    /// by startview. Focus moves to the video panel so Escape reaches its KeyDown handler.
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
          this.isfullscreen = true;
          videoPanel.Focus();
          this.BringToFront();
        }
        else
        {

          this.Size = new System.Drawing.Size(width, height);
          this.Location = new System.Drawing.Point(x, y);
          audiometer.LEDCount = ledcount;
          lbl1.Focus();
          this.isfullscreen = false;
        }



      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Sets a form's bounds to the whole screen and switches it to manual placement.
    /// </summary>
    private void setFormLocation(Form form, Screen screen)
    {
      Rectangle screenBounds = screen.Bounds;
      form.SetBounds(screenBounds.X, screenBounds.Y, screenBounds.Width, screenBounds.Height);
      form.StartPosition = FormStartPosition.Manual;
    }


    /// <summary>
    /// Escape only leaves full screen; it does nothing when the panel is already normal size.
    /// </summary>
    void videoPanel_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
      {
        if (isfullscreen)
        {
          this.Size = new System.Drawing.Size(width, height);
          this.Location = new System.Drawing.Point(x, y);
          audiometer.LEDCount = ledcount;
          lbl1.Focus();
          this.isfullscreen = false;
        }

      }
    }
    #endregion

    /// <summary>
    /// Public alarm for a missing stream or network error: red border, a four-second beep and, if
    /// enabled, one mail without throttling.
    /// </summary>
    public void playerror()
    {
      cl = Color.Red;
      this.Invalidate();

      Thread td = new Thread(new ThreadStart(PlayBeepmedium));
      td.Start();

      if (enable_mail)
      {

        Thread t = new Thread(() => sendmail("No Stream in this rtmp url or network error"));
        t.Start();


      }
    }

    /// <summary>
    /// Beep used for silence, black, freeze and timeout alarms. Callers run it on its own thread
    /// because Console.Beep blocks, here for 2500 ms at 7000 Hz.
    /// </summary>
    private void PlayBeep()
    {
      if (sndfile != "" && System.IO.File.Exists(sndfile))
      {
      
        try
        {
          System.Media.SoundPlayer wavPlayer;
          wavPlayer = new System.Media.SoundPlayer(sndfile);
          wavPlayer.Play();
        }
        catch
        {

        }

      }
      else
      {
        Console.Beep(7000, 2500);
      }


    }

    /// <summary>
    /// Same as PlayBeep with a four-second fallback tone; playerror uses it.
    /// </summary>
    private void PlayBeepmedium()
    {
      if (sndfile != "" && System.IO.File.Exists(sndfile))
      {
        try
        {
          System.Media.SoundPlayer wavPlayer;
          wavPlayer = new System.Media.SoundPlayer(sndfile);
          wavPlayer.Play();
        }
        catch
        {

        }
      }
      else
      {
        Console.Beep(7000, 4000);
      }


    }

    /// <summary>
    /// Same as PlayBeep with a ten-second fallback tone, used for missing or lost streams.
    /// </summary>
    private void PlayBeeplong()
    {
      if (sndfile != "" && System.IO.File.Exists(sndfile))
      {
        try
        {
          System.Media.SoundPlayer wavPlayer;
          wavPlayer = new System.Media.SoundPlayer(sndfile);
          wavPlayer.Play();
        }
        catch
        {

        }
      }
      else
      {
        Console.Beep(7000, 10000);
      }

    }
    /// <summary>
    /// Paints the alarm border only when BorderStyle is FixedSingle.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
      {
        int thickness = 10;
        int halfThickness = thickness / 2;
        using (Pen p = new Pen(cl, thickness))
        {
          // The pen is centred on the rectangle edge, so insetting by half the thickness keeps the
          // 10-pixel line inside. For a 500x300 client area, the rectangle is (5,5) with size
          // 490x290, and the line covers pixels 0-10 on each side.
          e.Graphics.DrawRectangle(p, new Rectangle(halfThickness,
                                                    halfThickness,
                                                    ClientSize.Width - thickness,
                                                    ClientSize.Height - thickness));
        }
      }
    }

    /// <summary>
    /// Reads the first row of the first table in config\config.xml by column index. Fields are
    /// assigned in order, so if a conversion throws, the earlier fields keep their loaded values
    /// and the later ones keep their defaults; the exception is swallowed.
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
          // The stored password is passed through gstreamer15.encdec.Decrypt before use in
          // SmtpClient credentials.
          mail_password = gstreamer15.encdec.Decrypt(ds.Tables[0].Rows[0][5].ToString());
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
          // Values are read as UInt32 and widened into the ulong threshold fields.
          blacktime = Convert.ToUInt32(ds.Tables[0].Rows[0][41].ToString());
          freezetime = Convert.ToUInt32(ds.Tables[0].Rows[0][42].ToString());
          audiotime = Convert.ToUInt32(ds.Tables[0].Rows[0][43].ToString());
          isdeinterlace = Convert.ToBoolean(ds.Tables[0].Rows[0][44].ToString());
        }
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// Appends "date time, idx+1, url, channel, message" to Log\&lt;dd-MM-yyyy&gt;_alarmlog.txt. If
    /// the Log folder does not exist, AppendAllText throws and the line is dropped.
    /// </summary>
    private void writelog(string msg)
    {
      try
      {
        // Shares statuslock with the status-file writers, so log lines from concurrent alarm
        // threads do not interleave.
        lock (statuslock)
        File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")+", "+(idx + 1) + ", " + udppath + ", " + channelname + ",  " + msg + Environment.NewLine);
      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Throttles "Input Stoped" mail. A call sends at once when more than repeat_mail seconds have
    /// passed since the previous call, which is the case on the first call because the fields start
    /// at DateTime.MinValue. During an unbroken run of calls, it sends again only after 900 seconds
    /// since the last mail. For example, with repeat_mail 30 and calls every 20 s, mail goes at 0 s
    /// and then at the first call after 900 s.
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
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Same throttling as videoinputerror, with its own timestamps, for "Input audio level down".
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
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Builds and sends one alert mail synchronously, so callers run it on a new thread. Every
    /// failure is swallowed.
    /// </summary>
    private void sendmail(string error)
    {
      try
      {
        using MailMessage mail = new MailMessage();
        mail.From = new MailAddress(mail_from, "MV Multiview");
        // Addresses are comma-separated. Each one that MailAddress rejects, including the empty
        // entry that an empty list produces, is skipped alone.
        var mls = mail_to.Split(',');

        foreach (var m in mls)
        {
          try
          {
            mail.To.Add(new MailAddress(m));
          }
          catch (Exception ex)
          {

          }

        }
        var cmls = cc_to.Split(',');
        foreach (var m in cmls)
        {
          try
          {
            mail.CC.Add(new MailAddress(m));
          }
          catch (Exception ex)
          {

          }

        }

        // The sender is always added as a recipient, so the mail has at least one To address when
        // the configured lists are empty or invalid.
        mail.To.Add(new MailAddress(mail_from));
        // Subject has the form "<channel> of <url> <error>".
        mail.Subject = channelname + " of " + udppath + " " + error;
        string messageBodyTxt = "<html><Head></Head><body style='width:100%;max-width:700px;margin:auto;'>Dear Sir,<br/></body></html>";
        mail.BodyEncoding = System.Text.Encoding.GetEncoding("utf-8");

        // The plain-text view is the HTML body with every tag removed by the regex; both views use
        // quoted-printable.
        AlternateView plainView = AlternateView.CreateAlternateViewFromString(System.Text.RegularExpressions.Regex.Replace(messageBodyTxt, @"<(.|\n)*?>", string.Empty), null, "text/plain");
        AlternateView htmlView = AlternateView.CreateAlternateViewFromString(messageBodyTxt, null, "text/html");
        plainView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
        htmlView.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
        mail.AlternateViews.Add(plainView);
        mail.AlternateViews.Add(htmlView);

        mail.IsBodyHtml = true;
        using SmtpClient smtp = new SmtpClient();
        smtp.Host = smtp_host;
        smtp.Port = smtp_port;
        smtp.Credentials = new NetworkCredential(mail_from, mail_password);
        // SSL is always on; smtp_port comes from config and is 0 when config.xml was not read.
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
    /// Builds a fresh context menu on each right click with four items: full-screen toggle, Reload,
    /// Mute and alarm toggle. Each item's text and icon reflect the current state.
    /// </summary>
    private void videoPanel_CellMouseUp(object sender, MouseEventArgs e)
    {

      if (e.Button == MouseButtons.Right)
      {

        // Disposes the previous menu so right clicks do not pile up undisposed menus.
        lastmenu?.Dispose();
        ContextMenuStrip m = lastmenu = new ContextMenuStrip();

        ToolStripMenuItem menuItem = new ToolStripMenuItem();
        menuItem.Name = "addToolStripMenuItem1";
        menuItem.Size = new System.Drawing.Size(175, 24);
        if (isfullscreen)
        {
          menuItem.Text = "Exit FullScreen";
          menuItem.Image = gstreamer15.Properties.Resources.collase;
        }

        else
        {
          menuItem.Text = "FullScreen";
          menuItem.Image = gstreamer15.Properties.Resources.fullscreen;
        }


        // Full screen reuses the double-click handler, so menu and mouse behave the same.
        menuItem.Click += new EventHandler(this.videoPanel_doubleClick);


        ToolStripMenuItem menuItem1 = new ToolStripMenuItem();
        menuItem1.Name = "removeToolStripMenuItem1";
        menuItem1.Size = new System.Drawing.Size(175, 24);
        menuItem1.Text = "Reload";
        menuItem1.Image = gstreamer15.Properties.Resources.reload;
        menuItem1.Click += new EventHandler(this.reloadpanel);


        ToolStripMenuItem menuItem2 = new ToolStripMenuItem();
        menuItem2.Name = "muteToolStripMenuItem1";
        menuItem2.Size = new System.Drawing.Size(175, 24);
        menuItem2.Text = "Mute";
        menuItem2.Image = gstreamer15.Properties.Resources.mute;
        menuItem2.Click += new EventHandler(this.pic_Click);



        ToolStripMenuItem menuItem3 = new ToolStripMenuItem();
        menuItem3.Name = "alarmToolStripMenuItem1";
        menuItem3.Size = new System.Drawing.Size(175, 24);

        if (isalarm)
        {
          menuItem3.Text = "Disable Alarm";
          menuItem3.Image = gstreamer15.Properties.Resources.desablealarm;
        }

        else
        {
          menuItem3.Text = "Enable Alarm";
          menuItem3.Image = gstreamer15.Properties.Resources.enablealarm;
        }
        // alarm_Click flips isalarm, so the next menu shows the opposite label.
        menuItem3.Click += new EventHandler(this.alarm_Click);

        m.Items.AddRange(new ToolStripItem[] { menuItem, menuItem1, menuItem2,  menuItem3 });

        m.Name = "contextMenuStrip1";
        m.Size = new System.Drawing.Size(176, 104);
        m.Show(this.videoPanel, e.Location);
        // The second Show moves the menu to the screen cursor position.
        m.Show(Cursor.Position);
      }

    }

    /// <summary>
    /// Stops this pipeline and asks the parent to rebuild the panel with the saved geometry and
    /// false, where the end-of-stream and error paths pass true and idx.
    /// </summary>
    private void reloadpanel(object sender, EventArgs e)
    {
      try
      {


        _pipeline.SetState(Gst.State.Paused);
        _pipeline.SetState(Gst.State.Null);
        var frmpanel = Parent as Form19;
        frmpanel.reinitrtsp(this.Name, udppath, channelname, height, width, x, y, ledcount, false);

      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Public full-screen toggle that runs through Invoke, so callers on any thread can use it. Its
    /// behaviour matches the double-click handler.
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
          this.isfullscreen = true;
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
          this.isfullscreen = false;
        }));

      }
    }

    /// <summary>
    /// Public, thread-marshalled exit from full screen; it does nothing when not in full screen.
    /// </summary>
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
          this.isfullscreen = false;
        }));
      }
    }

    /// <summary>
    /// Launches config\mvc.exe hidden, with stderr redirected, to analyse the stream for black and
    /// frozen frames. Each stderr line goes to ffmpeg_ErrorDataReceived, and the process id is kept
    /// for killmvc and tmr_clock_Tick.
    /// </summary>
    private void startalarm(string path, string videosrccodec)
    {
      string args = "";

      // Double quotes in the URL are escaped as \" so the quoted input argument stays whole. The
      // option text after the URL sits inside the same quotes.
      args = " -hide_banner -nostats   -i \"" + (path ?? string.Empty).Replace("\"", "\\\"") + " live=1 timeout=3000  buffer=20000k flashver=11,4,0,0\"";
      // Filters for black frames and freezes, with output discarded by the null muxer; only the
      // messages on stderr matter.
      args += " -vf \"blackframe=99:32,blackdetect,freezedetect = n = -65dB: d = 4\" -f null -";

      System.Diagnostics.ProcessStartInfo procStartInfo =
          new System.Diagnostics.ProcessStartInfo();

      procStartInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + "config\\mvc.exe";

      procStartInfo.CreateNoWindow = true;
      procStartInfo.RedirectStandardError = true;
      procStartInfo.UseShellExecute = false;
      procStartInfo.Arguments = args;
      procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
      System.Diagnostics.Process process = new System.Diagnostics.Process();
      process.EnableRaisingEvents = true;
      process.ErrorDataReceived += ffmpeg_ErrorDataReceived;
      process.Exited += new EventHandler(myProcess_Exited);
      process.StartInfo = procStartInfo;
      process.Start();
      // Must follow Start: asynchronous stderr reading raises ErrorDataReceived per line from then
      // on.
      process.BeginErrorReadLine();
      this.procid = process.Id;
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
    /// Parses each stderr line of the analyser. Freeze start and end markers toggle the freeze
    /// banner and freeze_status. Lines containing "pblack" start or continue a black spell, and any
    /// other line ends it. At end of stream, e.Data is null, Contains throws, and the outer catch
    /// ignores it.
    /// </summary>
    public void ffmpeg_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
    {

      try
      {
        if (e.Data.Contains("lavfi.freezedetect.freeze_start"))
        {

          if (!isexit)
          {
            Thread td = new Thread(new ThreadStart(PlayBeep));
            td.Start();
            try
            {
              if (llb2.InvokeRequired)
              {
                llb2.Invoke(new MethodInvoker(delegate { llb2.Visible = true; }));
              }
              else
              {
                llb2.Visible = true;
              }
            }
            catch (Exception exd)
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
                llb2.Invoke(new MethodInvoker(delegate { llb2.Visible = false; }));
              }
              else
              {
                llb2.Visible = false;
              }
            }
            catch (Exception exd)
            {

            }
            changesetting(idx + 1, "freeze_status", "0");
          }

        }
        if (e.Data.Contains("pblack"))
        {
          // The first pblack line of a spell beeps. Later lines only count, so the next beep comes
          // on the 703rd consecutive pblack line, with 701 quiet lines in between.
          if ((!isblack || blackcnt > 700) && !isexit)
          {
            blackcnt = 0;
            if (!isexit)
            {
              Thread td = new Thread(new ThreadStart(PlayBeep));
              td.Start();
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
                llb1.Invoke(new MethodInvoker(delegate { llb1.Visible = true; }));
              }
              else
              {
                llb1.Visible = true;
              }

              changesetting(idx + 1, "black_status", "1");
            }
            catch (Exception exd)
            {
            }

          }

        }
        else
        {
          // Every line without "pblack", freeze messages included, ends a black spell and writes
          // black_status 0.
          if (isblack)
          {
            isblack = false;
            try
            {
              if (llb1.InvokeRequired)
              {
                llb1.Invoke(new MethodInvoker(delegate { blackcnt = 0; llb1.Visible = false; }));
              }
              else
              {
                blackcnt = 0; llb1.Visible = false;
              }
              changesetting(idx + 1, "black_status", "0");
            }
            catch (Exception exd)
            {
            }
          }

        }

        // A black_end line hides the banner and writes black_status 0, even when the state was
        // already cleared above.
        if (e.Data.Contains("black_end"))
        {
          try
          {
            if (llb1.InvokeRequired)
            {
              llb1.Invoke(new MethodInvoker(delegate { blackcnt = 0; llb1.Visible = false; }));
            }
            else
            {
              blackcnt = 0; llb1.Visible = false;
            }
            changesetting(idx + 1, "black_status", "0");
          }
          catch (Exception exd)
          {
          }
        }
      }
      catch (Exception exw)
      { }
    }

    /// <summary>
    /// Kills the analyser by saved id; if no such process exists, GetProcessById throws and nothing
    /// happens.
    /// </summary>
    private void killmvc()
    {
      try
      {
        System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(this.procid);
        proc.Kill();
      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// Checks the analyser process. GetProcessById throws when the process is no longer running,
    /// and the catch then launches a new one for the current URL. With procid 0 nothing is checked.
    /// </summary>
    private void tmr_clock_Tick(object sender, EventArgs e)
    {
      try
      {
        if (!isexit)
        {
          if (procid != 0)
          {
            System.Diagnostics.Process pr = System.Diagnostics.Process.GetProcessById(procid);
            pr.Dispose();
          }
        }

      }
      catch (Exception ex)
      {
        startalarm(udppath, "");
      }
    }

    private void alarm_Click(object sender, EventArgs e)
    {
      try
      {
        if (isalarm)
        {
          // Disabling hides both banners and clears all four status fields to "". The
          // audio-silence detector keeps running because level always posts messages.
          this.isalarm = false;
          llb1.Visible = false;
          llb2.Visible = false;

          changestatus(this.idx + 1, "");
          // Both branches reset the black and freeze spell timers and flags, so detection starts
          // fresh after a toggle.
          oldblacktime = 0;
          oldlumatime = 0;
          isblack = false;
          isfreeze = false;
          // Turns GstVideoAnalyse messages off or on at run time without rebuilding the pipeline.
          Element video_alarm = _pipeline.GetByName("videoanalyse");
          video_alarm["message"] = false;
        }
        else
        {
          this.isalarm = true;
          oldblacktime = 0;
          oldlumatime = 0;
          isblack = false;
          isfreeze = false;
          Element video_alarm = _pipeline.GetByName("videoanalyse");
          video_alarm["message"] = true;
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
    /// Rewrites one field in web\App_Data\&lt;id&gt;.json. It does nothing if the file does not
    /// exist. Callers pass idx + 1. The several threads that call this take statuslock, so their
    /// reads and writes do not overlap.
    /// </summary>
    public void changesetting(int id, string type, string status)
    {
      try
      {
        // Path is relative to the application folder. For example, changesetting(3, "io_status",
        // "1") rewrites web\App_Data\3.json with "io_status": "1".
        string destinationFile = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
        lock (statuslock)
        if (File.Exists(destinationFile))
        {
          string contents = System.IO.File.ReadAllText(destinationFile);
          dynamic jsondata = JsonConvert.DeserializeObject(contents);
          // The indexer sets the key to the string, adding it when absent; the file is then
          // rewritten indented as a whole.
          jsondata[type] = status;
          string output = JsonConvert.SerializeObject(jsondata, Formatting.Indented);
          File.WriteAllText(destinationFile, output);
        }
      }
      catch (Exception ex)
      {

      }

    }

    /// <summary>
    /// Sets black_status, freeze_status, audio_status and io_status to one value in a single locked
    /// rewrite.
    /// </summary>
    public void changestatus(int id, string status)
    {
      try
      {
        string destinationFile = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
        lock (statuslock)
        if (File.Exists(destinationFile))
        {
          string contents = System.IO.File.ReadAllText(destinationFile);
          dynamic jsondata = JsonConvert.DeserializeObject(contents);
          jsondata["black_status"] = status;
          jsondata["freeze_status"] = status;
          jsondata["audio_status"] = status;
          jsondata["io_status"] = status;
          string output = JsonConvert.SerializeObject(jsondata, Formatting.Indented);
          File.WriteAllText(destinationFile, output);
        }

      }
      catch (Exception ex)
      {

      }

    }

    /// <summary>
    /// Returns the field as a string, or "0" when the file is missing, the key is absent or reading
    /// fails.
    /// </summary>
    public string readstatus(int id, string type)
    {
      string res = "0";
      try
      {
        string destinationFile = AppDomain.CurrentDomain.BaseDirectory + "web\\App_Data\\" + id + ".json";
        if (File.Exists(destinationFile))
        {
          string contents = System.IO.File.ReadAllText(destinationFile);
          dynamic jsondata = JsonConvert.DeserializeObject(contents);
          res = jsondata[type] ?? "0";
        }
      }
      catch (Exception ex)
      {

      }
      return res;
    }
    /// <summary>
    /// Maps the configured text to the overlay's valignment integer: baseline 0, bottom 1, top 2,
    /// center 4. The match is case-sensitive, and any other text gives top.
    /// </summary>
    private int getvalign(string v)
    {
      int al = 2;
      switch (v)
      {
        case "top":
          al = 2;
          break;


        case "center":
          al = 4;
          break;
        case "bottom":
          al = 1;
          break;
        case "baseline":
          al = 0;
          break;
        default:
          al = 2;
          break;

      }
      return al;
    }
    /// <summary>
    /// Maps left, center and right to 0, 1 and 2. Any other text, including a different case such
    /// as "Right", gives left.
    /// </summary>
    private int gethalign(string v)
    {
      int al = 0;
      switch (v)
      {
        case "left":
          al = 0;
          break;
        case "center":
          al = 1;
          break;
        case "right":
          al = 2;
          break;
   
        default:
          al = 0;
          break;

      }
      return al;
    }

  }



}
