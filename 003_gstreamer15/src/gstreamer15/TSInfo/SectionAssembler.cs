/*
 * Rebuilds PSI/SI sections from fixed-size transport packets, with one buffer per PID. A packet
 * with payload_unit_start_indicator set starts a new section after its pointer field. Later
 * packets on that PID append their payloads until the length given by section_length is reached.
 * SectionCompleted then fires with the buffer and the section length, and the buffer waits for the
 * next start packet. Callers pass packets in stream order; a start packet always discards any
 * unfinished section on its PID.
 */
using System;
using System.Collections.Generic;

namespace gstreamer15.TSInfo
{
    public class SectionAssembler
    {

        private readonly Dictionary<int, SectionBuffer> _buffers = new Dictionary<int, SectionBuffer>();

        /// <summary>
        /// Buffers are created on first use and kept until Reset.
        /// </summary>
        private SectionBuffer GetBuffer(int pid)
        {
            SectionBuffer buffer;
            if (!_buffers.TryGetValue(pid, out buffer))
            {
                buffer = new SectionBuffer();
                _buffers.Add(pid, buffer);
            }

            return buffer;
        }
        /// <summary>
        /// Handlers receive the PID's own buffer, which is reused for the next section, so they
        /// must use or copy it during the call.
        /// </summary>
        public event SectionReadyHandler SectionCompleted;

        public void Reset()
        {
            _buffers.Clear();
        }

        private class SectionBuffer
        {
            /// <summary>
            /// Sections whose length exceeds this 4096-byte buffer stop growing and never complete;
            /// the next start packet resets them.
            /// </summary>
            public byte[] Buffer = new byte[1024 * 4];
            public int Length;
            public int ExpectedLength;

            public bool Started;

            public byte ContinuityCounter;
            public bool CCInitialized;
        }

        public delegate void SectionReadyHandler(
    int pid,
    byte[] section,
    int length);

        public void ProcessPacket(
            byte[] packet,
            int offset)
        {
            int pid = ((packet[offset + 1] & 0x1F) << 8) | packet[offset + 2];

            // Control value 2 means adaptation field only and 0 is reserved; neither carries
            // payload.
            int adaptation = (packet[offset + 3] >> 4) & 0x03;

            if (adaptation == 0 || adaptation == 2)
                return;

            bool payloadUnitStartIndicator = (packet[offset + 1] & 0x40) != 0;
            // =====================================================
            // PAYLOAD START
            // =====================================================

            int payloadOffset = offset + 4;

            // ADAPTATION FIELD

            if (adaptation == 3)
            {
                // The adaptation field is one length byte followed by that many bytes.
                int adaptationLength = packet[payloadOffset];

                payloadOffset += adaptationLength + 1;
            }

            // Returns when the adaptation field fills the rest of the packet, leaving no payload.
            if (payloadOffset >= offset + TSConstants.TS_PACKET_SIZE)
                return;

            SectionBuffer sb = GetBuffer(pid);

            // =====================================================
            // POINTER FIELD
            // =====================================================

            int copyLength;

            // The pointer byte counts bytes that finish an earlier section before the new one
            // starts. Those bytes are skipped, not appended, and any unfinished section on this
            // PID is dropped.
            if (payloadUnitStartIndicator)
            {
                int pointer = packet[payloadOffset];
                payloadOffset++;

                payloadOffset += pointer;

                // reset

                sb.Length = 0;
                sb.ExpectedLength = 0;

                sb.Started = true;
            }

            // Continuation packets on a PID are ignored until its first start packet.
            if (!sb.Started)
                return;

            // =====================================================
            // COPY DATA
            // =====================================================

            copyLength = (offset + TSConstants.TS_PACKET_SIZE) - payloadOffset;

            // The copy is limited to what remains in both the packet and the buffer. A pointer
            // running past the packet end gives a length of zero or less and nothing is copied.
            copyLength = Math.Min(copyLength, sb.Buffer.Length - sb.Length);

            if (copyLength <= 0)
                return;

            Buffer.BlockCopy(
                packet,
                payloadOffset,
                sb.Buffer,
                sb.Length,
                copyLength);

            sb.Length += copyLength;

            // =====================================================
            // CHECK SECTION LENGTH
            // =====================================================

            if (sb.Length >= 3 &&
                sb.ExpectedLength == 0)
            {
                // Read once, as soon as the first 3 bytes are present; for bytes 0xB0 0x11 it
                // gives 3 + 17 = 20.
                sb.ExpectedLength =
                    3 + (
                        ((sb.Buffer[1] & 0x0F) << 8) |
                          sb.Buffer[2]
                    );
            }

            // =====================================================
            // SECTION COMPLETE
            // =====================================================

            if (sb.ExpectedLength > 0 &&
                sb.Length >= sb.ExpectedLength)
            {
                // The whole rest of the packet was appended, so Length can exceed ExpectedLength.
                // Only ExpectedLength bytes are reported, and the extra bytes, stuffing or a
                // following section, are dropped with the reset.
                SectionCompleted?.Invoke(
                    pid,
                    sb.Buffer,
                    sb.ExpectedLength);

                sb.Length = 0;
                sb.ExpectedLength = 0;

                sb.Started = false;
            }
        }
    }
}
