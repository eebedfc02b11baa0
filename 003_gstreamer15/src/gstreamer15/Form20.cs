/*
 * Plays a live test pattern through an effect element and swaps that effect for the next one every
 * five seconds without stopping playback. The constructor starts a GLib main loop on its own
 * thread and builds the pipeline, and a repeating timeout on that loop starts each swap. A
 * blocking probe on the first queue's source pad stops data upstream of the effect. An EOS is then
 * pushed into the current effect, and when it comes out the other side the effect is replaced. A
 * sync bus handler points the video sink's output at the form's panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Gst;
using Gst.Video;


namespace gstreamer15
{
    public partial class Form20 : Form
    {
        private Gst.Pipeline _pipeline;
        /// <summary>
        /// Captured on the UI thread in the constructor, so the streaming-thread sync handler never
        /// reads the panel control itself.
        /// </summary>
        private IntPtr _videoPanelHandle;

        /// <summary>
        /// Runs the GLib main loop, which dispatches the five-second timeout and the bus watch away
        /// from the WinForms UI thread.
        /// </summary>
        private System.Threading.Thread _mainGlibThread;

        private GLib.MainLoop _mainLoop;

        /// <summary>
        /// Static, so every Form20 instance shares it. It holds the spare effects in rotation
        /// order, and the effect currently in the pipeline is not in the queue.
        /// </summary>
        static Queue<Gst.Element> effects = new Queue<Element>();

        Element videoConvert;
        Pad videopad, srcpad, blockpad;
        Element conv_before, conv_after;
        Element cur_effect;
        /// <summary>
        /// filter2 is created and given caps but is never added to or linked into the pipeline.
        /// </summary>
        Element pipeline, src, q1, q2, effect, filter1, filter2, sink;

        string[] effect_names;

        private string DEFAULT_EFFECTS = "exclusion,navigationtest,agingtv,videoflip,vertigotv,gaussianblur,shagadelictv,edgetv";
        public Form20()
        {
            // The panel must exist before its handle is read below, so InitializeComponent has to
            // run first.
            InitializeComponent();


            Gst.Application.Init();
            GtkSharp.GstreamerSharp.ObjectManager.Initialize();

            _videoPanelHandle = this.videoPanel.Handle;
            // Building the pipeline here starts playback as soon as the form is constructed,
            // before any button press.
            InitGStreamerPipeline();
        }

        private void InitGStreamerPipeline()
        {
            _mainLoop = new GLib.MainLoop();
            _mainGlibThread = new System.Threading.Thread(_mainLoop.Run);

            _mainGlibThread.Start();


            // Names whose plugin is not installed make ElementFactory.Make return null and are
            // skipped, so the queue holds only effects that can actually be created.
            effect_names = DEFAULT_EFFECTS.Split(',');

            for (int i = 0; i < effect_names.Length; i++)
            {
                Gst.Element element = Gst.ElementFactory.Make(effect_names[i]);

                if (null != element)
                {
                    System.Console.WriteLine("Adding effect " + effect_names[i]);
                    effects.Enqueue(element);

                }
            }
            this._pipeline = new Pipeline("pipeline");


            src = ElementFactory.Make("videotestsrc");
            // A live source produces frames in real time, so pausing the data with a probe does
            // not cause a backlog of frames.
            src["is-live"] = true;

            filter1 = ElementFactory.Make("capsfilter");


            // Forces 320x240 with a YUV format ahead of the effects. The videoconvert elements on
            // both sides of the effect adapt formats it cannot take.
            Gst.Util.SetObjectArg(filter1, "caps", "video/x-raw, width=320, height=240," +
                "format={ I420, YV12, YUY2, UYVY, AYUV, Y41B, Y42B,YVYU, Y444, v210, v216, NV12, NV21, UYVP, A420, YUV9, YVU9, IYU1 }");

            q1 = ElementFactory.Make("queue");

            // This is the blocking point used by each swap; everything downstream of it, including
            // the effect, can be drained.
            blockpad = q1.GetStaticPad("src");

            conv_before = ElementFactory.Make("videoconvert");

            // Takes the first effect that could be created. If none could, Queue.Dequeue throws
            // InvalidOperationException here.
            effect = effects.Dequeue();

            cur_effect = effect;



            conv_after = ElementFactory.Make("videoconvert");
            q2 = ElementFactory.Make("queue");


            filter2 = ElementFactory.Make("capsfilter");

            Gst.Util.SetObjectArg(filter2, "caps", "video/x-raw, width=320, height=240," +
                "format={ RGBx, BGRx, xRGB, xBGR, RGBA, BGRA, ARGB, ABGR, RGB, BGR }");
            sink = ElementFactory.Make("autovideosink");


            this._pipeline.Add(src, filter1, q1, conv_before, effect, conv_after, q2, sink);

            // Links the chain in argument order: src → filter1 → q1 → conv_before → effect →
            // conv_after → q2 → sink.
            Gst.Element.Link(src, filter1, q1, conv_before, effect, conv_after, q2, sink);

            if (null == _pipeline)
            {
                Console.WriteLine("Pipeline could not be created");
            }

            _pipeline.Bus.EnableSyncMessageEmission();
            // Sync messages arrive on the streaming thread that posts them, which is needed to set
            // the window handle before the sink opens its own window.
            _pipeline.Bus.SyncMessage += OnBusSyncMessage;
            _pipeline.Bus.AddWatch(OnBusMessage);
            _pipeline.SetState(Gst.State.Playing);




            // Registered on the default main context that _mainLoop runs, so timeout_cb fires
            // every 5000 ms on the GLib thread.
            GLib.Timeout.Add(5000, new GLib.TimeoutHandler(timeout_cb));

        }

        bool timeout_cb()
        {
          
            this.blockpad.AddProbe(PadProbeType.BlockDownstream, pad_probe_cb);

            // Returning true keeps the timeout active, so a swap is triggered every five seconds.
            return true;
        }

        PadProbeReturn pad_probe_cb(Gst.Pad pad, PadProbeInfo info)
        {
            Pad srcpad, sinkpad;

            // The block probe removes itself inside its own callback, so it fires once per timeout
            // and data flows again after this returns.
            pad.RemoveProbe(info.Id);
          

            srcpad = cur_effect.GetStaticPad("src");
            // Watches what leaves the effect so the swap can happen only once the EOS has drained
            // through it.
            srcpad.AddProbe(PadProbeType.Block | PadProbeType.EventDownstream, event_probe_cb);

            sinkpad = cur_effect.GetStaticPad("sink");
            // EOS enters at the effect's sink pad, so only the effect and what follows it see it;
            // upstream elements keep running.
            sinkpad.SendEvent(Event.NewEos());


            return PadProbeReturn.Ok;
        }

        PadProbeReturn event_probe_cb(Gst.Pad pad, PadProbeInfo info)
        {
            // Buffers and other events pass through untouched until the EOS sent by pad_probe_cb
            // arrives.
            if (info.Event.Type != EventType.Eos)
                return PadProbeReturn.Pass;

            pad.RemoveProbe(info.Id);
            Element new_element;


            // push back cur effect
            effects.Enqueue(cur_effect);
            // Round robin: with effects A, B and C where A is current, the queue B,C becomes B,C,A
            // and B is taken next. The queue cannot be empty here because cur_effect was just
            // enqueued.
            new_element = effects.Dequeue();

            if (null == new_element)
            {

                _mainLoop.Quit();
                return PadProbeReturn.Drop;

            }
            // The old effect must reach Null before it is removed from the bin and reused later.
            cur_effect.SetState(State.Null);
            this._pipeline.Remove(cur_effect);
            this._pipeline.Add(new_element);
            Gst.Element.Link(conv_before, new_element, conv_after);
            // Brings the new element up to the pipeline's Playing state so it can accept the data
            // that resumes.
            new_element.SyncStateWithParent();
            cur_effect = new_element;

            // Dropping the EOS keeps it from reaching the sink, which would otherwise end
            // playback.
            return PadProbeReturn.Drop;
        }



        private void button1_Click(object sender, EventArgs e)
        {
            // The pipeline is already set to Playing in InitGStreamerPipeline, so this only
            // matters if its state has changed since then.
            this._pipeline.SetState(Gst.State.Playing);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _pipeline.SetState(Gst.State.Ready);
            _pipeline.SetState(Gst.State.Null);
            // Quitting the loop lets _mainGlibThread's Run call return, so the thread ends.
            _mainLoop.Quit();
            base.OnFormClosing(e);
        }

        private bool OnBusMessage(object o, Gst.Message message)
        {
            Element source = message.Src as Element;

            switch (message.Type)
            {
                case Gst.MessageType.Eos:
                    Console.WriteLine("EOS");
                    break;
                case Gst.MessageType.Error:
                    GLib.GException err;
                    string debug;
                    message.ParseError(out err, out debug);
                    Utils.PrintErr(string.Format("Error received from element {0}: {1}", message.Src.Name, err.Message));
                    Utils.PrintErr(string.Format("Debugging information {0}", debug != null ? debug : "(none)"));
                    break;
                case MessageType.StateChanged:
                    break;
            }

            // Returning true keeps the bus watch installed for later messages.
            return true;
        }

        private void OnBusSyncMessage(object o, SyncMessageArgs args)
        {
            Bus bus = o as Bus;
            Gst.Message message = args.Message;

            if (!Gst.Video.Global.IsVideoOverlayPrepareWindowHandleMessage(message))
                return;

            Element elm = message.Src as Element;

            if (elm == null)
                return;

            // Discards the message source and searches the whole pipeline for the element that
            // implements the video overlay interface.
            elm = _pipeline;

            Gst.Element overlay = (elm as Gst.Bin)?.GetByInterface(Gst.Video.VideoOverlayAdapter.GType);
            if (overlay == null)
                Console.WriteLine("Overlay is null");
            var adapter = new Gst.Video.VideoOverlayAdapter(overlay.Handle);

            // Renders into the panel handle captured in the constructor instead of a separate sink
            // window.
            adapter.WindowHandle = this._videoPanelHandle;
            adapter.HandleEvents(true);

        }

    }
}
