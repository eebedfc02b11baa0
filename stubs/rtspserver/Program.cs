// Stand-in for the streaming server config\rtspserver.exe (not available here): reads the yml given as its
// argument and listens on the RTSP, RTMP and HLS addresses it enables, accepting and closing connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace rtspserver
{
    static class Program
    {
        static void Main(string[] args)
        {
            var keys = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(args[0].Replace('\\', '/')))
            {
                int i = line.IndexOf(':');
                if (i > 0 && !line.StartsWith("#"))
                    keys[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            foreach (string p in new[] { "rtsp", "rtmp", "hls" })
            {
                if (!keys.TryGetValue(p + "Address", out string address) || keys.TryGetValue(p + "Disable", out string off) && off == "yes")
                    continue;
                var listener = new TcpListener(IPAddress.Any, int.Parse(address.Substring(address.LastIndexOf(':') + 1)));
                listener.Start();
                new Thread(() => { while (true) listener.AcceptTcpClient().Close(); }) { IsBackground = true }.Start();
                Console.WriteLine(p + " listening on " + address);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
