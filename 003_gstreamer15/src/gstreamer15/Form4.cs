/*
 * Plays a test tone and draws its waveform at the same time, by splitting one audio source with a
 * tee into an audio branch and a wavescope video branch. Everything happens inside one button
 * handler. It creates the elements, links each branch on its own, and then links the tee's
 * requested source pads to the two queues by hand. It then blocks on the bus until EOS or an error
 * and tears the pipeline down. Each failure case prints a message and skips the rest of the
 * handler.
 */
using System;
using System.Windows.Forms;

namespace gstreamer15
{
    public partial class Form4 : Form
    {
        public Form4()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The handler runs this every time the button is clicked, before any element is made.
            Gst.Application.Init();

            Gst.Element audiotestsrc = Gst.ElementFactory.Make("audiotestsrc", "audio_source");
            Gst.Element tee = Gst.ElementFactory.Make("tee", "tee");
            Gst.Element audio_queue = Gst.ElementFactory.Make("queue", "audio_queue");
            Gst.Element audio_convert = Gst.ElementFactory.Make("audioconvert", "audio_convert");
            Gst.Element audio_resample = Gst.ElementFactory.Make("audioresample", "audio_resample");
            Gst.Element audio_sink = Gst.ElementFactory.Make("autoaudiosink", "audio_sink");
            Gst.Element video_queue = Gst.ElementFactory.Make("queue", "video_queue");
            Gst.Element visual = Gst.ElementFactory.Make("wavescope", "visual");
            Gst.Element csp = Gst.ElementFactory.Make("videoconvert", "csp");
            Gst.Element video_sink = Gst.ElementFactory.Make("autovideosink", "video_sink");

            Gst.Pipeline pipeline = new Gst.Pipeline("test-pipeline");

            // Make returns null for a factory that isn't installed, so a missing plugin ends up in
            // this branch.
            if (null == audiotestsrc || null == tee || tee == null || audio_queue == null || audio_convert == null || audio_resample == null ||
                audio_sink == null || video_queue == null || visual == null || csp == null || video_sink == null || pipeline == null)
            {
                System.Console.WriteLine("Not all elements could be created.");


            }
            else
            {

            




            pipeline.Add(audiotestsrc, tee, audio_queue, audio_convert, audio_resample, audio_sink,
                    video_queue, visual, csp, video_sink);
                // Only the source-to-tee link and the links inside each branch are made here; the
                // tee's outputs stay unconnected until request pads are linked below.
                if (!audiotestsrc.Link(tee) ||
                    !Gst.Element.Link(audio_queue, audio_convert, audio_resample, audio_sink) ||
                    !Gst.Element.Link(video_queue, visual, csp, video_sink))
                {
                    System.Console.WriteLine("Elements could not be linked.");


                }
                else
                {

                    // http://sourceforge.net/p/gstreamer/mailman/message/33939347/
                    Gst.PadTemplate tee_src_pad_template = tee.GetPadTemplate("src_%u");

                    // Each RequestPad call on the src_%u template creates a new source pad. Two
                    // calls give one pad per branch.
                    Gst.Pad tee_audio_pad = tee.RequestPad(tee_src_pad_template, null, null);
                    System.Console.WriteLine("Obtained request pad {0} for audio branch.", tee_audio_pad.Name);

                    Gst.Pad queue_audio_pad = audio_queue.GetStaticPad("sink");

                    Gst.Pad tee_video_pad = tee.RequestPad(tee_src_pad_template, null, null);
                    System.Console.WriteLine("Obtained request pad {0} for video branch.", tee_video_pad.Name);

                    Gst.Pad queue_video_pad = video_queue.GetStaticPad("sink");

                    // Both pad links must return Ok; if either fails, nothing is played.
                    if (Gst.PadLinkReturn.Ok != tee_audio_pad.Link(queue_audio_pad) || Gst.PadLinkReturn.Ok != tee_video_pad.Link(queue_video_pad))
                    {
                        System.Console.WriteLine("Tee could not be linked.");

                    }
                    else
                    {
                        // The tone stops after 250 buffers (about 6 s), so its EOS reaches both sinks
                        // and ends the bus wait below.
                        audiotestsrc["num-buffers"] = 250;
                        // A Failure return is only logged, and the code still goes on to wait on
                        // the bus.
                        Gst.StateChangeReturn ret = pipeline.SetState(Gst.State.Playing);
                        if (ret == Gst.StateChangeReturn.Failure)
                        {
                            System.Console.WriteLine("Unable to set the pipeline to the playing state (check the bus for error messages).");
                        }

                        // Wait until error or EOS
                        Gst.Bus bus = pipeline.Bus;
                        // Waits with no timeout and blocks the UI thread, so the form does not
                        // respond while the tone plays. The returned message is not inspected.
                        bus.TimedPopFiltered(Gst.Constants.CLOCK_TIME_NONE, Gst.MessageType.Eos | Gst.MessageType.Error);

                        // Release the request pads from the Tee, and unref them
                        tee.ReleaseRequestPad(tee_audio_pad);
                        // Request pads have to be handed back to the tee explicitly; unlike static
                        // pads, they are not released just by stopping the pipeline.
                        tee.ReleaseRequestPad(tee_video_pad);

                        // Free resources
                        pipeline.SetState(Gst.State.Null);

                    }
                }
            }

        }
    }
}
