/*
 * Plays a UDP video stream through GStreamer inside a WinForms panel, drawing the video into an
 * inner panel. The constructor starts GStreamer, saves the inner panel's native handle, then
 * builds the pipeline, runs a GLib main loop on its own thread and hooks the pipeline bus. When
 * the video sink asks for a window, the synchronous bus handler gives it that handle; the bus
 * watch logs end-of-stream and errors. startview sets the source address and starts playback,
 * saving the panel's bounds so double-click and Escape can switch between filling the parent and
 * those bounds. Dispose takes the pipeline down to Null and quits the loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GLib;
using Gst;
using System.Drawing;
using gstreamer15;
using System.Linq;
using Object = Gst.Object;
using Timer = System.Timers.Timer;

namespace customcntrol
{
    class custompanelnew : Panel
    {
        private string path;
        private bool isexit = false;
        private System.Windows.Forms.Panel videoPanel;
        private Pipeline _pipeline;
        private nint _videoPanelHandle;
        System.Threading.Thread _mainGlibThread;
        GLib.MainLoop _mainLoop;
        private System.ComponentModel.IContainer components = null;



        private bool enable_mail = false;
        private string mail_from = "", mail_password = "", smtp_host = "", mail_to = "", cc_to = "";
        private int smtp_port = 0;
        string udppath = "";
        private string channelname = "";
        private int prognumber = 0;
        Color cl = Color.Green;

        public custompanelnew()
        {
            path = AppDomain.CurrentDomain.BaseDirectory + "config";
            InitializeComponent();

            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();
            // The handle is read here, on the UI thread that owns the control, and stored so the
            // sync bus handler can pass it on without touching the control from a GStreamer
            // thread.
            this._videoPanelHandle = this.videoPanel.Handle;
            InitGStreamerPipeline();
        }
        private void InitGStreamerPipeline()
        {
            _mainLoop = new MainLoop();
            // The GLib loop gets its own thread so it does not block the WinForms message loop;
            // the bus watch added below is dispatched by this loop.
            _mainGlibThread = new Thread(_mainLoop.Run);
            _mainGlibThread.Start();
            _pipeline = CreatePipeline("camera-pipeline");
            if (_pipeline == null) Console.WriteLine("Pipeline could not be created");
            // Sync emission has to be on for SyncMessage to fire; the window-handle request comes
            // as a sync message and must be answered before the sink opens a window of its own.
            _pipeline.Bus.EnableSyncMessageEmission();
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddWatch(OnBusMessage);

        }

        private bool OnBusMessage(object o, Gst.Message message)
        {
            Element elmSrc = message.Src as Element;
            switch (message.Type)
            {
                case MessageType.Eos:
                    Console.WriteLine("EOS");
                    break;
                case MessageType.Error:
                    GException exc;
                    string debug;
                    message.ParseError(out exc, out debug);
                    gstreamer15.Utils.PrintErr($"Error received from element {message.Src.Name}: {exc.Message}");
                    gstreamer15.Utils.PrintErr($"Debugging information {debug ?? "(none)"}");
                    break;
            }

            // Returning true keeps the watch installed, so later messages keep arriving.
            return true;
        }

        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Gst.Bus bus = o as Gst.Bus;
            Gst.Message msg = args.Message;
            // Only prepare-window-handle requests matter here; every other sync message is
            // ignored.
            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(msg)) return;

            if (!(msg.Src is Element)) return;

            Element e = _pipeline;
            // The overlay is found by searching the whole pipeline bin for an element that
            // implements the VideoOverlay interface, rather than by using msg.Src.
            Element vsink = (e as Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            if (vsink == null) Console.WriteLine("Overlay is null");
            Gst.Video.VideoOverlayAdapter vOverlay = new Gst.Video.VideoOverlayAdapter(vsink.Handle);
            vOverlay.WindowHandle = _videoPanelHandle;

            // Lets the sink handle input events from the embedded window.
            vOverlay.HandleEvents(true);

        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.videoPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // videoPanel
            // 
            this.videoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.videoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.videoPanel.Location = new System.Drawing.Point(2, 2);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(535, 350);
            this.videoPanel.TabIndex = 6;
            this.videoPanel.Click += new System.EventHandler(this.videoPanel_Click);
            this.videoPanel.DoubleClick += new System.EventHandler(this.videoPanel_doubleClick);
            // 
            // custompanelnew
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.videoPanel);
            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            this.videoPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.videoPanel_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        private static Pipeline CreatePipeline(string name)
        {
            // The udpsrc is named "udp" so startview can find it; the queue separates receiving
            // from decoding, decodebin chooses a decoder and videoconvert adapts the frames for
            // the sink.
            var pipeline = (Pipeline)Parse.Launch
                ("udpsrc name=udp buffer-size=20000000 ! queue  ! decodebin  ! videoconvert ! autovideosink");
            return pipeline;
        }

        /// <summary>
        /// Bounds saved in startview and restored when leaving full screen.
        /// </summary>
        int height = 0;
        int width = 0;
        int x = 0;
        int y = 0;
        int ledcount = 0;
        int audiocnt = 0;
        int videocnt = 500;
        /// <summary>
        /// The address goes into the udpsrc "uri" property. The panel's size and location are taken
        /// at this call, so a later move is not what gets restored.
        /// </summary>
        public void startview(string address, string chname, int prog)
        {
            udppath = address;
            channelname = chname;
            prognumber = prog;
            height = this.Height;
            width = this.Width;
            x = this.Location.X;
            y = this.Location.Y;

            Element e = _pipeline.GetByName("udp");
            e["uri"] = address;


            // SetState can also return Async while the stream prerolls; only Failure is reported.
            StateChangeReturn sret = _pipeline.SetState(State.Playing);
            if (sret == StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");

            }

        }

        public void stopaudio()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
        private Gst.PadProbeReturn probe_block(Gst.Pad pad, Gst.PadProbeInfo info)
        {
            Console.WriteLine("mutedone");
            return PadProbeReturn.Ok;
        }
        protected override void Dispose(bool disposing)
        {
            try
            {
                isexit = true;
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // The pipeline steps down through Ready to Null before the loop quits; any
                // exception is swallowed so disposal never throws.
                _pipeline.SetState(State.Ready);
                _pipeline.SetState(State.Null);
                _mainLoop.Quit();
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
          
        }

        /// <summary>
        /// Asks the parent Form19 to stop its audio, then sets "mute" to false on the element named
        /// "vol"; an exception at any step skips the rest silently.
        /// </summary>
        private void videoPanel_Click(object sender, EventArgs e)
        {
            try
            {
                Form19 fr = this.Parent as Form19;
                fr.stopaudio();
                Element volume = _pipeline.GetByName("vol");
                volume["mute"] = false;

            }
            catch (Exception)
            {
            }
            
        }


        private bool isfullscreen = false;

        /// <summary>
        /// The first double-click fills the parent from its origin and focuses videoPanel so it
        /// gets Escape; the next one restores the bounds saved in startview.
        /// </summary>
        private void videoPanel_doubleClick(object sender, EventArgs e)
        {
            try
            {
                if (isfullscreen == false)
                {
                    this.Size = new Size(this.Parent.Width, this.Parent.Height);
                    this.Location = new Point(0, 0);
                    isfullscreen = true;
                    videoPanel.Focus();
                    this.BringToFront();
                }
                else
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    isfullscreen = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only restores the bounds in full screen; otherwise nothing changes.
            if (e.KeyCode == Keys.Escape)
            {
                if (isfullscreen == true)
                {
                    this.Size = new Size(width, height);
                    this.Location = new Point(x, y);
                    isfullscreen = false;
                }
            }
        }

        private void PlayBeep()
        {
            // 7000 Hz for 2500 ms; Console.Beep blocks the calling thread for that long.
            Console.Beep(7000, 2500);
        }

        private void PlayBeeplong()
        {
            Console.Beep(7000, 10000);
        }
        /// <summary>
        /// The base method is not called, so Paint handlers are not raised; the sink draws the
        /// video into the inner panel.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }
    }
}
