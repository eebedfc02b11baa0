using System.Collections.Generic;
using System.Linq;
using System.Text;
using gstreamer15.TSInfo;
using Xunit;

namespace AppTests
{
    // The UDP tile's info overlay: TransportStreamAnalyzer fed aligned 188-byte packets.
    public class TransportStreamTests
    {
        // MPEG-2 CRC32: polynomial 0x04C11DB7, initial 0xFFFFFFFF, no reflection, no final xor.
        static uint Crc32(byte[] d)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in d)
            {
                crc ^= (uint)b << 24;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return crc;
        }

        static byte[] Section(byte tableId, int ext, params byte[] body)
        {
            var s = new List<byte> { tableId, 0, 0, (byte)(ext >> 8), (byte)ext, 0xC1, 0, 0 };
            s.AddRange(body);
            int len = s.Count - 3 + 4;
            s[1] = (byte)(0xB0 | (len >> 8));
            s[2] = (byte)len;
            uint crc = Crc32(s.ToArray());
            s.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return s.ToArray();
        }

        static byte[] Packet(int pid, int cc, byte[] section = null)
        {
            var p = Enumerable.Repeat((byte)0xFF, 188).ToArray();
            p[0] = 0x47;
            p[1] = (byte)((section != null ? 0x40 : 0) | (pid >> 8));
            p[2] = (byte)pid;
            p[3] = (byte)(0x10 | cc);
            if (section != null)
            {
                p[4] = 0; // pointer_field
                section.CopyTo(p, 5);
            }
            return p;
        }

        [Fact]
        public void FindsServiceFromPsiAndCountsContinuityJump()
        {
            byte[] pat = Section(0x00, 0x0001, 0x00, 0x00, 0xE0, 0x10, 0x00, 0x01, 0xE1, 0x00);
            byte[] pmt = Section(0x02, 0x0001, 0xE1, 0x01, 0xF0, 0x00,
                0x1B, 0xE1, 0x01, 0xF0, 0x00,
                0x0F, 0xE1, 0x02, 0xF0, 0x00);
            byte[] prov = Encoding.ASCII.GetBytes("Provider"), name = Encoding.ASCII.GetBytes("Channel One");
            var sdt = new List<byte> { 0x00, 0x01, 0xFF, 0x00, 0x01, 0xFC, 0x80, (byte)(5 + prov.Length + name.Length),
                0x48, (byte)(3 + prov.Length + name.Length), 0x01, (byte)prov.Length };
            sdt.AddRange(prov);
            sdt.Add((byte)name.Length);
            sdt.AddRange(name);

            var an = new TransportStreamAnalyzer(1);
            an.ProcessBuffer(new[] { Packet(0, 0, pat), Packet(0x100, 0, pmt), Packet(17, 0, Section(0x42, 0x0001, sdt.ToArray())) }
                .SelectMany(p => p).ToArray());

            Assert.Equal(0x100, an.Info.PMTPID);
            Assert.Equal(0x101, an.Info.VideoPID);
            Assert.Equal("H264", an.Info.VideoCodec);
            Assert.Equal(new List<int> { 0x102 }, an.Info.AudioPIDs);
            Assert.Equal("Channel One", an.Info.Service.ServiceName);
            Assert.Equal("Provider", an.Info.Service.ProviderName);

            // Video CC 0,1,2 then 5: two packets lost, one error event.
            an.ProcessBuffer(new[] { 0, 1, 2, 5, 6 }.SelectMany(cc => Packet(0x101, cc)).ToArray());
            Assert.Equal(2, an.Statistics.LostPackets);
            Assert.Equal(1, an.Statistics.CCErrors);
        }
    }
}
