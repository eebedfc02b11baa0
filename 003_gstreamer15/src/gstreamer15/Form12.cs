/*
 * Captures audio from a named DirectSound input through a GStreamer pipeline and shows the two
 * channel levels on a two-band peak meter. A button click initializes GStreamer, starts a GLib
 * main loop on its own thread and builds the pipeline, whose bus watch is served by that loop and
 * turns each "level" message into meter data. Closing the form stops the pipeline and quits the
 * loop.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using GLib;
using Gst;

namespace gstreamer15
{
    public partial class Form12 : Form
    {
        private Gst.Pipeline _pipeline;
        private System.Threading.Thread _mainGlibThread;
        private MainLoop _mainLoop;

        public Form12()
        {
            InitializeComponent();


        }


        private static Pipeline CreatePipeline(string name)
        {            
            // With message=true the level element posts element messages carrying per-channel RMS
            // values; the caps filter forces two channels so the handler can read indexes 0 and 1.
            Pipeline pipeline = (Pipeline)Gst.Parse.Launch("directsoundsrc device-name=\"Microphone(DroidCam Virtual Audio)\"  ! audioconvert ! audio/x-raw,channels=2 ! level message=true  ! autoaudiosink");

            return pipeline;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Gst.Application.Init();
            InitGStreamerPipeline();
        }

        private void InitGStreamerPipeline()
        {
            // A second click replaces the pipeline and loop of the first: those are stopped first.
            if (_pipeline != null)
                _pipeline.SetState(Gst.State.Null);
            if (_mainLoop != null)
                _mainLoop.Quit();
            _mainLoop = new MainLoop();
            // MainLoop.Run blocks until Quit, so it runs on its own thread to keep the UI thread
            // free; the bus watch added below is served by this loop.
            _mainGlibThread = new System.Threading.Thread(_mainLoop.Run);
            _mainGlibThread.Start();

            _pipeline = CreatePipeline("camera-pipeline");
            if (_pipeline == null)
            {
                Console.WriteLine("Pipeline could not be created");
                return;
            }

            _pipeline.Bus.EnableSyncMessageEmission();

            _pipeline.Bus.AddWatch(OnBusMessage);

            // A Failure return is only logged; the pipeline stays assigned and the loop keeps
            // running.
            var stateChange = _pipeline.SetState(Gst.State.Playing);
            if (stateChange == Gst.StateChangeReturn.Failure)
            {
                Console.WriteLine("Unable to set the pipeline to the playing state");
            }
        }

        private bool OnBusMessage(object o, Gst.Message message)
        {
            Element msgSrc = message.Src as Element;

            switch (message.Type)
            {
                case Gst.MessageType.Eos:                    
                    Console.WriteLine("EOS");

                    break;
                case Gst.MessageType.Error:                    
                    GException err;                    
                    string debugInfo;                    
                    message.ParseError(out err, out debugInfo);
                    Utils.PrintErr(String.Format("Error received from element {0}: {1}", message.Src.Name, err.Message));
                    Utils.PrintErr(String.Format("Debugging information {0}", debugInfo == null ? "(none)" : debugInfo));
                    break;
                    //Analise the message
                case Gst.MessageType.Element:
                    // Element messages from other sources are ignored; only structures named
                    // "level" carry the rms field read here.
                    if (message.Structure.Name == "level")
                    {                        
                        var structure = message.Structure;
                        var value = structure.GetValue("rms");
                        if(value.Val.GetType() == typeof(ValueArray))
                        {                            
                            var arr = (ValueArray) value.Val;
                            // RMS arrives in decibels relative to full scale, so 10^(dB/20)*100
                            // gives a percentage: -20 dB becomes 10, 0 dB becomes 100, and the int
                            // cast truncates 31.6 to 31.
                            var rms0n = Math.Pow(10, (double)(((GLib.Value)arr[0]).Val) / 20) * 100;
                            var rms1n = Math.Pow(10, (double)(((GLib.Value)arr[1]).Val) / 20) * 100;                           
                            try
                            {
                                // Fills bands 0 and 1, matching the BandsCount of 2 set in the
                                // designer; exceptions are logged.
                                this.peakmeterctrl.SetData(new int[2] { (int)rms0n, (int)rms1n }, 0 ,2);
                            }
                            catch (System.Exception ex)
                            {                                
                                Utils.PrintErr(ex.Message);
                            }                            
                        }

                    }
                    break;
            }
            // Returning true keeps the watch installed; false would remove it.
            return true;
        }


        protected override void OnFormClosing(FormClosingEventArgs e)
        {            
            if (_pipeline != null)
            {
                // Steps down through Ready to Null to release the source before the loop is quit.
                _pipeline.SetState(Gst.State.Ready);
                _pipeline.SetState(Gst.State.Null);
            }

            if (_mainLoop != null)
                _mainLoop.Quit();            

            base.OnFormClosing(e);
        }

        private void Form12_Load(object sender, EventArgs e)
        {
            peakmeterctrl.Start(40);
        }
    }
}
