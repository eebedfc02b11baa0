// Stand-in for TcpTransferLib (outside library, not served): the TcpTransfer members the web calls.
// Connect opens a TCP connection (false when nobody listens), Send writes UTF-8 text, Stop closes;
// the receiver reads one message to the end of the stream.
using System;
using System.Net.Sockets;
using System.Text;

namespace TcpTransferLib
{
    public class TcpTransfer
    {
        public int bufferChunk = 4096;
        public int connectionTimeout = 15000;
        public int receiveTimeout = 15000;
        public int sendTimeout = 15000;
        public bool pingOnReceiveTimeout;
        public TcpClient masterClient;

        public bool Connect(string host, int port)
        {
            var client = new TcpClient { ReceiveTimeout = receiveTimeout, SendTimeout = sendTimeout, SendBufferSize = bufferChunk };
            try
            {
                if (!client.ConnectAsync(host, port).Wait(connectionTimeout)) { client.Close(); return false; }
            }
            catch (Exception) { client.Close(); return false; }
            masterClient = client;
            return true;
        }

        public void Send(string text, TcpClient client)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            client.GetStream().Write(data, 0, data.Length);
        }

        public void Stop()
        {
            if (masterClient != null) masterClient.Close();
            masterClient = null;
        }
    }
}
