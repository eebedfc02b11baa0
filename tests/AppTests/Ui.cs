using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace AppTests
{
    // Shared by the WinForms tests: a field of one of the app's objects whatever its access, a free loopback port, and
    // pumping this UI thread.
    static class Ui
    {
        public static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        public static T Field<T>(object o, string name) => (T)Field(o, name);

        public static int FreePort(SocketType type, ProtocolType proto)
        {
            using (var s = new Socket(AddressFamily.InterNetwork, type, proto))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        // Pumps the UI thread (the tiles Invoke onto it) until done() or the time is up.
        public static bool Pump(Func<bool> done, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(50);
            }
            return false;
        }
    }
}
