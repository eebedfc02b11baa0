/*
 * Builds MPEG transport stream packets and PSI sections by hand, feeds them to the app's analyzer
 * classes, and checks what they read from the tables and which errors they count. Crc32 and
 * Section produce long-form sections with a valid CRC. Packet wraps either a section or bare
 * stuffing in one 188-byte packet. Tests concatenate packets into one aligned buffer for
 * TransportStreamAnalyzer.ProcessBuffer, or hand a single section to PMTParser or a single packet
 * to PCRDetector.
 */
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
            // Bits go most significant first. Each byte is xored into the top 8 bits, then eight
            // shifts follow, folding in the polynomial whenever the top bit was set.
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
            // Header: table_id, two placeholder length bytes and the 16-bit table_id_extension.
            // Then 0xC1 sets version 0 with current_next_indicator, and section_number and
            // last_section_number are both 0.
            var s = new List<byte> { tableId, 0, 0, (byte)(ext >> 8), (byte)ext, 0xC1, 0, 0 };
            s.AddRange(body);
            // section_length counts the bytes after the length field plus the 4-byte CRC. For the
            // 8-byte PAT body below, 16 - 3 + 4 = 17.
            int len = s.Count - 3 + 4;
            // 0xB0 sets section_syntax_indicator and the reserved bits. The length's high bits go
            // into the low nibble.
            s[1] = (byte)(0xB0 | (len >> 8));
            s[2] = (byte)len;
            // The CRC covers every byte from table_id on and is appended big-endian.
            uint crc = Crc32(s.ToArray());
            s.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return s.ToArray();
        }

        static byte[] Packet(int pid, int cc, byte[] section = null)
        {
            // Bytes not set below stay 0xFF, the stuffing value.
            var p = Enumerable.Repeat((byte)0xFF, 188).ToArray();
            p[0] = 0x47;
            // 0x40 is payload_unit_start_indicator, set only when the packet starts a section. The
            // PID's top bits share this byte.
            p[1] = (byte)((section != null ? 0x40 : 0) | (pid >> 8));
            p[2] = (byte)pid;
            // 0x10 means payload only, with no adaptation field. cc is not masked, so callers must
            // keep it from 0 to 15.
            p[3] = (byte)(0x10 | cc);
            if (section != null)
            {
                p[4] = 0; // pointer_field
                // The section must fit in the 183 bytes after the pointer field.
                section.CopyTo(p, 5);
            }
            return p;
        }

        [Fact]
        public void FindsServiceFromPsiAndCountsContinuityJump()
        {
            // PAT body: program 0 points at network PID 0x010, and program 1 at PMT PID 0x100.
            byte[] pat = Section(0x00, 0x0001, 0x00, 0x00, 0xE0, 0x10, 0x00, 0x01, 0xE1, 0x00);
            // PMT: PCR PID 0x101 and no program descriptors. Then stream type 0x1B (H.264) on PID
            // 0x101 and 0x0F (AAC) on 0x102, each with no descriptors.
            byte[] pmt = Section(0x02, 0x0001, 0xE1, 0x01, 0xF0, 0x00,
                0x1B, 0xE1, 0x01, 0xF0, 0x00,
                0x0F, 0xE1, 0x02, 0xF0, 0x00);
            byte[] prov = Encoding.ASCII.GetBytes("Provider"), name = Encoding.ASCII.GetBytes("Channel One");
            // SDT body: original_network_id 1, a reserved byte, service_id 1 and flags, then
            // running status with the descriptor loop length. Service descriptor 0x48 carries
            // service type 1 and the length-prefixed provider and service names. The loop length,
            // 5 plus the names, counts tag, length, type and both name lengths. The descriptor's
            // own length, 3 plus the names, leaves out its tag and length.
            var sdt = new List<byte> { 0x00, 0x01, 0xFF, 0x00, 0x01, 0xFC, 0x80, (byte)(5 + prov.Length + name.Length),
                0x48, (byte)(3 + prov.Length + name.Length), 0x01, (byte)prov.Length };
            sdt.AddRange(prov);
            sdt.Add((byte)name.Length);
            sdt.AddRange(name);

            var an = new TransportStreamAnalyzer(1);
            // The SDT travels on PID 17, its standard PID.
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

        // Video CC 0,1,2, then 9 on a packet whose adaptation field sets discontinuity_indicator
        // (a legal jump), then 10 and 12: only the one packet before 12 is lost.
        [Fact]
        public void DiscontinuityIndicatorAllowsCcJumpAndNextPacketIsChecked()
        {
            var disc = Packet(0x101, 9);
            disc[3] = 0x39; // adaptation field and payload, CC 9
            // adaptation_field_length 1: the field is only the flags byte.
            disc[4] = 1;
            disc[5] = 0x80; // discontinuity_indicator
            var an = new TransportStreamAnalyzer(1);
            an.ProcessBuffer(new[] { Packet(0x101, 0), Packet(0x101, 1), Packet(0x101, 2), disc, Packet(0x101, 10), Packet(0x101, 12) }
                .SelectMany(p => p).ToArray());
            Assert.Equal(1, an.Statistics.LostPackets);
            Assert.Equal(1, an.Statistics.CCErrors);
        }

        [Fact]
        public void PacketWithoutSyncByteCountsAsSyncByteError()
        {
            var bad = Packet(0x101, 1);
            // Zeroing byte 0 removes the 0x47 sync byte from the middle packet of three.
            bad[0] = 0x00;
            var an = new TransportStreamAnalyzer(1);
            an.ProcessBuffer(new[] { Packet(0x101, 0), bad, Packet(0x101, 2) }.SelectMany(p => p).ToArray());
            Assert.Equal(1, an.Statistics.SyncByteErrors);
        }

        // A private AC3 stream also carrying a stream_identifier_descriptor (0x52), and an MPEG audio
        // stream with an ISO 639 language descriptor.
        [Fact]
        public void PmtKeepsPrivateAudioCodecAndReadsAudioLanguage()
        {
            // First stream: type 0x06 on PID 0x102, with 6 descriptor bytes holding an AC-3
            // descriptor (0x6A) and a stream_identifier_descriptor. Second stream: type 0x03 on
            // PID 0x103, with an ISO 639 descriptor (0x0A) for "deu" and audio type 0.
            byte[] pmt = Section(0x02, 0x0001, 0xE1, 0x01, 0xF0, 0x00,
                0x06, 0xE1, 0x02, 0xF0, 0x06, 0x6A, 0x01, 0x00, 0x52, 0x01, 0x03,
                0x03, 0xE1, 0x03, 0xF0, 0x06, 0x0A, 0x04, (byte)'d', (byte)'e', (byte)'u', 0x00);
            var parser = new PMTParser();
            // The section is passed with its full length, CRC included.
            Assert.True(parser.ParseSection(pmt, pmt.Length));
            // The codec must come from the AC-3 descriptor even though another descriptor follows
            // it.
            Assert.Equal("AC3", parser.Streams[0].Codec);
            Assert.Equal("deu", parser.Streams[1].Language);
        }

        // PCRs that start at an arbitrary clock value and advance exactly one packet time
        // (1504 bits at 1.504 Mbps = 1 ms = 27,000 ticks) are accurate.
        [Fact]
        public void PcrAccuracyIsMeasuredFromTheFirstPcr()
        {
            var d = new PCRDetector();
            d.SetTransportBitrate(1.504);
            for (int i = 0; i < 5; i++)
            {
                // The base starts at 900,000,000 and advances 90 per packet.
                long b = 900000000L + 90L * i; // 27,000 ticks = 90 base ticks, extension 0
                var p = Packet(0x100, 0);
                p[3] = 0x20; // adaptation field only
                // adaptation_field_length 7: the flags byte plus six PCR bytes.
                p[4] = 7;
                p[5] = 0x10; // PCR_flag
                // Bytes 6 to 9 carry bits 32 to 1 of the 33-bit base.
                p[6] = (byte)(b >> 25); p[7] = (byte)(b >> 17); p[8] = (byte)(b >> 9); p[9] = (byte)(b >> 1);
                // Bit 0 of the base takes the top bit of this byte, and 0x7E fills the six
                // reserved bits. The 9-bit extension, in this byte's low bit and all of byte 11,
                // is 0.
                p[10] = (byte)(((b & 1) << 7) | 0x7E); p[11] = 0;
                // Arguments: the packet starts at offset 0, and its PID is 0x100.
                d.ProcessPacket(p, 0, 0x100);
            }
            Assert.Equal(5, d.Info.PCRCount);
            Assert.Equal(0, d.Info.AccuracyErrors);
        }
    }
}
