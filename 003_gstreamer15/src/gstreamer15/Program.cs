/*
 * Starts the Windows Forms encoder window only when no other process owns the named mutex. A
 * second launch instead broadcasts a registered window message to all top-level windows and shows
 * a notice.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace gstreamer15
{
    static class Program
    {
        /// <summary>
        /// The static field keeps the mutex alive and owned for the whole process; initiallyOwned
        /// true gives ownership to the process that creates it.
        /// </summary>
        static Mutex mutex = new System.Threading.Mutex(true, "{8F6F0AC4-ATIF-45fd-A8CF-72F04werE6BDE9F}");
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {           
            // The zero timeout returns at once: true in the owning process, false while another
            // process holds the mutex.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Encoder.Form1());
            }
            else
            {
                NativeMethods.PostMessage(
                    (IntPtr)NativeMethods.HWND_BROADCAST,
                    NativeMethods.WM_SHOWME,
                    IntPtr.Zero,
                    IntPtr.Zero);
                MessageBox.Show("Another Instance need license", "ELLEVO Multiviewr");
                // app is already running! Exiting the application  

            }
        }
    }
    internal class NativeMethods
    {
        /// <summary>
        /// Handle value that makes PostMessage deliver to every top-level window.
        /// </summary>
        public const int HWND_BROADCAST = 0xffff;
        // With a static constructor WM_SHOWME is set on first use, not when Main is compiled (Mono
        // has no RegisterWindowMessage).
        static NativeMethods() { }
        /// <summary>
        /// RegisterWindowMessage returns the same id in every process that registers the same
        /// string, so separate instances share this message number.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");
        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
    }
    class programs
    {
        public string program_id { get; set; }
        public string program_name { get; set; }
        public string video_id { get; set; }
        public string audio_id { get; set; }
    }
    public class RegionOfInterest
    {
        public Rectangle Area;
        public bool Enabled = true;

        public RegionOfInterest() { }

        public RegionOfInterest(Rectangle rect)
        {
            Area = rect;
            Enabled = true;
        }

        /// <summary>
        /// Disabled regions match nothing; the default constructor leaves an empty Area, which also
        /// matches nothing.
        /// </summary>
        public bool Contains(int x, int y)
        {
            if (!Enabled)
                return false;
            return Area.Contains(x, y);
        }
    }
}
