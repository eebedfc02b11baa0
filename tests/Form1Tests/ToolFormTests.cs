using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Form1Tests
{
    // The GStreamer tool windows only the main window opens, each from its button, run as far as this
    // machine goes (no camera, no microphone, no sound card, no network).
    [Collection("app")]
    public class ToolFormTests
    {
        readonly App app;

        public ToolFormTests(App app)
        {
            this.app = app;
        }

        static Gst.State State(object element)
        {
            ((Gst.Element)element).GetState(out Gst.State state, out _, 0);
            return state;
        }

        T Open<T>(string button) where T : Form
        {
            return app.Ui(() =>
            {
                app.Find<Button>(button).PerformClick();
                return Application.OpenForms.OfType<T>().Single();
            });
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr d);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int n);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr d, IntPtr w, bool propagate, IntPtr mask, byte[] ev);
        [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr d);

        // The child windows of an X window (the screen's root when window is zero).
        static long[] Children(IntPtr window)
        {
            IntPtr d = XOpenDisplay(null);
            XQueryTree(d, window == IntPtr.Zero ? XDefaultRootWindow(d) : window, out _, out _, out IntPtr list, out int n);
            var ids = new long[n];
            for (int i = 0; i < n; i++) ids[i] = Marshal.ReadIntPtr(list, i * IntPtr.Size).ToInt64();
            if (list != IntPtr.Zero) XFree(list);
            XCloseDisplay(d);
            return ids;
        }

        // The screen's top-level window that holds an X window.
        static long Top(IntPtr window)
        {
            IntPtr d = XOpenDisplay(null), root, parent, list;
            while (XQueryTree(d, window, out root, out parent, out list, out _) != 0 && parent != root)
            {
                if (list != IntPtr.Zero) XFree(list);
                window = parent;
            }
            if (list != IntPtr.Zero) XFree(list);
            XCloseDisplay(d);
            return window.ToInt64();
        }

        // What a window manager sends when the user closes a window: WM_PROTOCOLS / WM_DELETE_WINDOW (LP64 XClientMessageEvent).
        static void CloseWindow(long window)
        {
            IntPtr d = XOpenDisplay(null);
            var ev = new byte[192];
            BitConverter.GetBytes(33).CopyTo(ev, 0);   // ClientMessage
            BitConverter.GetBytes(window).CopyTo(ev, 32);
            BitConverter.GetBytes((long)XInternAtom(d, "WM_PROTOCOLS", false)).CopyTo(ev, 40);
            BitConverter.GetBytes(32).CopyTo(ev, 48);
            BitConverter.GetBytes((long)XInternAtom(d, "WM_DELETE_WINDOW", false)).CopyTo(ev, 56);
            XSendEvent(d, (IntPtr)window, false, IntPtr.Zero, ev);
            XCloseDisplay(d);
        }

        [Fact]
        public void ToolWindowsOpenFromTheMainWindowAndRunAsFarAsTheMachineAllows()
        {
            var console = new StringWriter();
            TextWriter stdout = Console.Out;
            TextWriter synced = TextWriter.Synchronized(console);
            Console.SetOut(synced);
            // read under the writer's own lock: GStreamer's threads print while the test reads
            Func<string> output = () => { lock (synced) return console.ToString(); };
            try
            {
                // Form4: its button plays a test tone through a tee (sound branch, scope branch) and waits on the
                // UI thread for an error or EOS on the bus; the tone ends by itself, and its EOS ends the wait.
                var form4 = Open<gstreamer15.Form4>("btn_form4");
                long[] before = Children(IntPtr.Zero);
                app.Form.BeginInvoke(new Action(() => ((Button)form4.Controls["button1"]).PerformClick()));
                App.Until(() => output().Contains("Obtained request pad src_1 for video branch."), "Form4 requests the tee's pads");
                Assert.Contains("Obtained request pad src_0 for audio branch.", output());
                long[] video = null;
                App.Until(() => (video = Children(IntPtr.Zero).Except(before).ToArray()).Length > 0, "Form4's pipeline plays into a window of its own");
                IAsyncResult ui = app.Form.BeginInvoke(new Action(() => { }));
                Assert.False(ui.AsyncWaitHandle.WaitOne(500), "the UI thread waits on the bus");
                bool ended = ui.AsyncWaitHandle.WaitOne(30000);
                if (!ended) foreach (long w in video) CloseWindow(w);
                Assert.True(ended, "the tone's end of stream ends the wait (pads released, pipeline stopped)");
                Assert.DoesNotContain("Tee could not be linked", output());

                // Form5 discovers a fixed remote URI, out of reach here; its handler, given an audio-only file,
                // prints the topology and stops where the video details would follow.
                var form5 = Open<gstreamer15.Form5>("btn_form5");
                string wav = Path.Combine(Path.GetTempPath(), "form5-tone.wav");
                Process.Start("ffmpeg", "-y -loglevel error -f lavfi -i sine=duration=1 " + wav).WaitForExit();
                var errors = new StringWriter();
                TextWriter stderr = Console.Error;
                Console.SetError(TextWriter.Synchronized(errors));
                var discoverer = new Gst.PbUtils.Discoverer(5 * Gst.Constants.SECOND);
                var finished = new ManualResetEventSlim();
                discoverer.Discovered += form5.HandleDiscovered;
                discoverer.Finished += (s, e) => finished.Set();
                var loop = new GLib.MainLoop();
                new Thread(loop.Run) { IsBackground = true }.Start();
                discoverer.Start();
                Assert.True(discoverer.DiscoverUriAsync(new Uri(wav).AbsoluteUri));
                bool done = finished.Wait(30000);
                loop.Quit();
                discoverer.Stop();
                Console.SetError(stderr);
                Assert.True(done, "the discoverer finishes");
                Assert.Contains("Stream information:", output());
                Assert.DoesNotContain("Exception", errors.ToString());

                // Form12: no sound card, no sound server: its error path.
                var form12 = Open<gstreamer15.Form12>("btn_form12");
                app.Ui(() => ((Button)form12.Controls["button1"]).PerformClick());
                Assert.Contains("Unable to set the pipeline to the playing state", output());
                // a second click stops the first click's pipeline and loop before it starts anew
                App.Until(() => output().Contains("Error received from element"), "Form12's loop reports the source's error");
                var firstLoop = (Thread)App.Field(form12, "_mainGlibThread");
                var firstPipeline = App.Field(form12, "_pipeline");
                app.Ui(() => ((Button)form12.Controls["button1"]).PerformClick());
                App.Until(() => !firstLoop.IsAlive, "the first click's loop ends");
                Assert.Equal(Gst.State.Null, State(firstPipeline));

                // Form20 plays a test picture into its panel and swaps the effect every 5 s.
                before = Children(IntPtr.Zero);
                var form20 = Open<gstreamer15.Form20>("btn_form20");
                var pipeline = (Gst.Bin)App.Field(form20, "_pipeline");
                var first = (Gst.Object)App.Field(form20, "cur_effect");
                App.Until(() => App.Field(form20, "cur_effect") != first, "Form20 swaps the effect");
                long form = Top(app.Ui(() => ((Control)App.Field(form20, "videoPanel")).Handle));
                Assert.Equal(new[] { form }, Children(IntPtr.Zero).Except(before));   // the video went into its panel, not a window of its own
                string next = ((Gst.Object)App.Field(form20, "cur_effect")).Name;
                Assert.StartsWith("navigationtest", next);
                Assert.NotNull(pipeline.GetByName(next));
                Assert.Null(pipeline.GetByName(first.Name));
                Assert.Equal(Gst.State.Playing, State(pipeline));
                // closing it stops the pipeline and its loop
                var form20Loop = (Thread)App.Field(form20, "_mainGlibThread");
                app.Ui(() => form20.Close());
                Assert.Equal(Gst.State.Null, State(pipeline));
                App.Until(() => !form20Loop.IsAlive, "closing Form20 ends its loop");

                // Online_Class: no camera, no microphone: empty lists and a pipeline that never starts.
                var online = Open<gstreamer15.Online_Class>("btn_online");
                Assert.Equal(new[] { 0, 0 }, app.Ui(() => new[] { ((ComboBox)App.Field(online, "ddlcamera")).Items.Count, ((ComboBox)App.Field(online, "ddlmic")).Items.Count }));
                Assert.Equal(Gst.State.Null, State(App.Field(online, "_pipeline")));
            }
            finally
            {
                Console.SetOut(stdout);
                app.Ui(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != app.Form).ToArray())
                        f.Close();
                });
            }
        }
    }
}
