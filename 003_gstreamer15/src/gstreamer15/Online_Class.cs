/*
 * Builds one GStreamer pipeline that overlays a small camera picture on a scaled screen capture,
 * encodes it with microphone audio into an FLV stream sent over RTMP, and shows the mixed video in
 * a panel on the form. The constructor initializes GStreamer, starts a GLib main loop on its own
 * thread and builds the pipeline. It then fills the two combo-box lists from a DeviceMonitor and
 * selects the first microphone and camera. Bus messages from both the pipeline and the monitor
 * reach OnBusMessage, which logs errors, follows camera hot-plug and feeds the peak meter.
 * OnBusSyncMessage hands the panel handle to the video sink, and ShowCamera and Showmic point the
 * named sources at a chosen device.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Gst;
using GLib;
using Gst.Video;
using Ernzo.WinForms.Controls;
using GtkSharp.GstreamerSharp;
using System.ComponentModel;
using System.Linq;

namespace gstreamer15
{
    public partial class Online_Class : Form
    {

        Gst.DeviceMonitor _devMon;
        /// <summary>
        /// Camera display names bound to ddlcamera; after startup they are changed through
        /// BeginInvoke because a bound list updates the combo box.
        /// </summary>
        BindingList<string> _devices = new BindingList<string>();
        BindingList<string> audio_devices = new BindingList<string>();


        Gst.Pipeline _pipeline;

        /// <summary>
        /// Native handle of pan_main, read in the constructor so OnBusSyncMessage can pass it to
        /// the sink without touching the Panel from a GStreamer thread.
        /// </summary>
        nint _videoPanelHandle;

        System.Threading.Thread _mainGlibThread;
        /// <summary>
        /// Runs on _mainGlibThread so bus watches are dispatched without blocking the WinForms
        /// message loop; this is why OnBusMessage marshals list changes with BeginInvoke.
        /// </summary>
        GLib.MainLoop _mainLoop;


        private PeakMeterCtrl peakmeterctrl;
        private PictureBox logo;
        private Panel pan_main;
        private ComboBox ddlcamera;
        private ComboBox ddlmic;
        private Label Camera;
        private Label label1;
        private FontAwesome.Sharp.IconButton btn_start;

        public Online_Class()
        {
            InitializeComponent();
            ddlcamera.DataSource = _devices;
            ddlmic.DataSource = audio_devices;
            peakmeterctrl.Start(50);
            // Must precede every Gst object creation below.
            Gst.Application.Init();

            ObjectManager.Initialize();

            _videoPanelHandle = pan_main.Handle;
            InitGStreamerPipeline();
        }

        /// <summary>
        /// The videomixer "mixer" combines the screen capture (scaled to 1280x720, 25 fps) and
        /// camsource (scaled to 200x150), placing its sink_1 input at (10,10). The tee "t" splits
        /// the mix: one branch is scaled to 1280x720 I420, H.264-encoded with a keyframe at most
        /// every 50 frames (2 s at 25 fps) and muxed with the audio into flvmux "mux" for the RTMP
        /// sink; the other goes to autovideosink without clock sync. The level element posts
        /// "level" messages because of message=true.
        /// </summary>
        private static Pipeline CreatePipeline(string name)
        {

            Pipeline pipeline = Parse.Launch(
            "videomixer name=mixer  sink_1::xpos=10 sink_1::ypos=10 sink_1::sync=false " +
            " ! tee name=t " +
            " t. ! queue " +
            " ! videoscale ! video/x-raw,width=1280,height=720,format=I420,framerate=25/1 " +
            "!   videoconvert " +
            "! x264enc pass=0 tune=4 bitrate=412 speed-preset=4 bframes=3 key-int-max=50 " +

              " ! queue ! flvmux name=mux " +
              "directsoundsrc name=micsource ! audioconvert ! audio/x-raw,channels=2 ! level message=true" +
              "  ! voaacenc bitrate=64000 ! queue ! mux. " +
              "mux. !  queue   !  rtmpsink location=\"rtmp://live.stream.example/live1/channel live=1\" " +
              " gdiscreencapsrc ! video/x-raw,framerate=25/1 ! videoscale  ! video/x-raw,width=1280,height=720 " +
              " ! videoconvert  ! queue2 ! mixer. ksvideosrc name=camsource   " +
              " ! videoconvert name=convert ! videoscale ! video/x-raw,width=200,height=150,format=I420,framerate=25/1 " +
              "! queue2 " +
              "! mixer. " +
              "t. ! queue " +
                " ! videoconvert  ! autovideosink sync=\"false\""
                ) as Pipeline;
            return pipeline;
        }


        void HandleRealized(object sender, EventArgs e)
        {
            Panel area = sender as Panel;

            _videoPanelHandle = area.Handle;
        }


        private void InitGStreamerPipeline()
        {

            _mainLoop = new GLib.MainLoop();
            // The loop thread runs until OnFormClosing calls Quit.
            _mainGlibThread = new System.Threading.Thread(_mainLoop.Run);
            _mainGlibThread.Start();
            _pipeline = CreatePipeline("camera-pipeline");


            if (_pipeline == null)
                System.Console.WriteLine("Pipeline could not be created");

            // Without this, SyncMessage never fires and the sink would open its own window instead
            // of drawing into the panel.
            _pipeline.Bus.EnableSyncMessageEmission();


            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            // Async messages are delivered on the GLib loop thread.
            _pipeline.Bus.AddWatch(OnBusMessage);



            _devMon = new Gst.DeviceMonitor();
            var videoCaps = new Gst.Caps("video/x-raw");
            var audioCaps = new Gst.Caps("audio/x-raw");
            // Only raw-video and raw-audio sources are monitored, so Devices holds only those two
            // classes.
            var videoSrcId = _devMon.AddFilter("Video/Source", videoCaps);
            var audioSrcId = _devMon.AddFilter("Audio/Source", audioCaps);


            // Adding to a bound list can fire SelectedIndexChanged, which calls ShowCamera or
            // Showmic, so _pipeline must already exist here.
            foreach (var device in _devMon.Devices)
            {
                if (device.DeviceClass == "Video/Source")
                {
                    _devices.Add(device.DisplayName);


                }
                else if (device.DeviceClass == "Audio/Source")
                {
                    audio_devices.Add(device.DisplayName);
                }
            }


            // The microphone is set before the camera because only ShowCamera moves the pipeline
            // to Playing.
            var audiodevice = _devMon.Devices.FirstOrDefault(d => d.DeviceClass == "Audio/Source");
            if (audiodevice != null)
                this.Showmic(audiodevice.DisplayName);

            var device1 = _devMon.Devices.FirstOrDefault(d => d.DeviceClass == "Video/Source");
            if (device1 != null)
                this.ShowCamera(device1.DisplayName);

            // Once started, the monitor posts DeviceAdded and DeviceRemoved messages to its bus,
            // handled by the watch below.
            if (!_devMon.Start())
                System.Console.WriteLine("Device monitor cannot start");


            _devMon.Bus.AddWatch(OnBusMessage);


        }


        /// <summary>
        /// Returning true keeps the watch installed.
        /// </summary>
        bool OnBusMessage(object o, Gst.Message message)
        {

            var element = message.Src as Element;



            switch (message.Type)
            {
                case MessageType.Eos:
                    System.Console.WriteLine("EOS");
                    break;
                case MessageType.Error:
                    GLib.GException err;
                    string debug;
                    message.ParseError(out err, out debug);
                    Utils.PrintErr(string.Format("Error received from element {0}: {1}",
                        message.Src.Name, err.Message));
                    Utils.PrintErr(string.Format("Debugging information {0}",
                        debug ?? "(none)"));

                    break;
                case MessageType.DeviceAdded:
                    {
                        var device = message.ParseDeviceAdded();
                        // The monitor also reports microphones; only cameras go to the camera list.
                        if (device.DeviceClass != "Video/Source")
                            break;
                        // The lists are bound to the combo boxes, so they change on the UI thread.
                        this.BeginInvoke(new MethodInvoker(() =>
                        {
                            _devices.Add(device.DisplayName);
                            var cam = _pipeline.GetByName("camsource");
                            System.Console.WriteLine(cam["device-name"]);
                            // A camsource with no device-name means no camera is active yet, so
                            // the newly plugged camera is started.
                            if (cam["device-name"] as string == null)
                                this.ShowCamera(device.DisplayName);
                        }));


                        break;
                    }
                case MessageType.DeviceRemoved:
                    {
                        var device = message.ParseDeviceRemoved();
                        this.BeginInvoke(new MethodInvoker(() =>
                        {
                            // The selection is read before removal, because removing from the
                            // bound list can change SelectedItem.
                            var selected = ddlcamera.SelectedItem as string;
                            _devices.Remove(device.DisplayName);
                            // With no cameras left, ShowCamera(null) only stops camsource.
                            if (ddlcamera.Items.Count == 0)
                                this.ShowCamera(null);
                            else if (selected == device.DisplayName)
                            {
                                // Picks the first video source the monitor still reports.
                                var device1 = _devMon.Devices.Where(d => d.DeviceClass == "Video/Source").FirstOrDefault();
                                this.ShowCamera(device1.DisplayName);

                            }
                        }));
                        break;
                    }
                case MessageType.Element:
                    if (message.Structure.Name == "level")
                    {



                        var structure = message.Structure;
                        GLib.Value list = structure.GetValue("rms");
                        if (list.Val.GetType() == typeof(GLib.ValueArray))
                        {
                            GLib.ValueArray valarray = (GLib.ValueArray)list.Val;
                            // The level element reports RMS in dB; 10^(dB/20)*100 gives a
                            // percentage of full scale, so -20 dB gives 10 and 0 dB gives 100.
                            // Index 0 is left and 1 is right because the caps force two channels.
                            double left_channel = Math.Pow(10, (double)((GLib.Value)valarray[0]).Val / 20) * 100;
                            double right_channel = Math.Pow(10, (double)((GLib.Value)valarray[1]).Val / 20) * 100;
                            int[] leveldata = { (int)left_channel, (int)right_channel };
                            try
                            {
                                peakmeterctrl.SetData(leveldata, 0, leveldata.Length);
                            }
                            catch (Exception ex)
                            {
                                Utils.PrintErr(ex.Message);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            return true;

        }


        /// <summary>
        /// Runs synchronously on the streaming thread that posted the message, before the sink
        /// creates its own window.
        /// </summary>
        void OnBusSyncMessage(object o, Gst.SyncMessageArgs args)
        {

            var bus = o as Gst.Bus;
            var message = args.Message;

            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message))
                return;

            var element = message.Src as Gst.Element;
            if (element == null)
                return;

            element = _pipeline;
            // The overlay is looked up across the whole pipeline by interface rather than taken
            // from the message source.
            var parentOfOverlay = (element as Gst.Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);

            if (parentOfOverlay == null)
                Console.WriteLine("Overlay is null");

            var overlay = new Gst.Video.VideoOverlayAdapter(parentOfOverlay.Handle);
            overlay.WindowHandle = _videoPanelHandle;
            // Lets the sink handle window events such as expose and resize itself.
            overlay.HandleEvents(true);


        }

        /// <summary>
        /// Stops camsource so its device-name can be changed, then SyncStateWithParent brings it
        /// back to the pipeline's state; a null name leaves the source stopped.
        /// </summary>
        void ShowCamera(string name)
        {

            Utils.PrintYellow(string.Format("Show camera {0}", name));
            var camerasrc = _pipeline.GetByName("camsource");
            Gst.State pending, state;

            camerasrc.SetState(State.Null);

            if (name != null)
            {
                // The timeout is in nanoseconds, so 100 ns makes these checks effectively
                // non-blocking.
                var ret = camerasrc.GetState(out state, out pending, 100ul);
                camerasrc["device-name"] = name;
                camerasrc.SyncStateWithParent();
                ret = camerasrc.GetState(out state, out pending, 100ul);

                Utils.PrintMagenta(string.Format("Camsource state = {0} Pending = {1}", state, pending));


                ret = _pipeline.GetState(out state, out pending, 100ul);

                // Starts the whole pipeline the first time a camera is chosen.
                if (state != State.Playing)
                {
                    if (_pipeline.SetState(State.Playing) == StateChangeReturn.Failure)
                        Utils.PrintErr("Cannot set pipeline to playing state");

                }




            }


        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Ready before Null lets elements stop streaming before releasing resources.
            _pipeline.SetState(Gst.State.Ready);


            _pipeline.SetState(Gst.State.Null);
            // Ends Run on _mainGlibThread so that thread can exit.
            _mainLoop.Quit();
            base.OnFormClosing(e);
        }




        /// <summary>
        /// Same retargeting as ShowCamera, but never changes the pipeline's state.
        /// </summary>
        void Showmic(string name)
        {

            Utils.PrintYellow(string.Format("Show Mic {0}", name));
            var micsrc = _pipeline.GetByName("micsource");
            Gst.State pending, state;

            micsrc.SetState(State.Null);

            if (name != null)
            {
                var ret = micsrc.GetState(out state, out pending, 100ul);
                micsrc["device-name"] = name;
                micsrc.SyncStateWithParent();
                ret = micsrc.GetState(out state, out pending, 100ul);

                Utils.PrintMagenta(string.Format("MIcsource state = {0} Pending = {1}", state, pending));

            }

        }



        private void Online_Class_Load(object sender, EventArgs e)
        {
            ControlMoverOrResizernew.Init(this.logo);
        }

        private void ddlcamera_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection reaches ShowCamera, which then only stops camsource.
            this.ShowCamera(ddlcamera.SelectedItem as string);
        }

        private void ddlmic_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Showmic(ddlmic.SelectedItem.ToString());
        }
    }
}
