/*
 * ContinuityCounterDetector.cs — CC bozukluklarını tespit eder
 */

using System;
using System.Collections.Generic;
using gstreamer15.TSInfo;

namespace gstreamer15.ContinuityCounter
{
    /// <summary>
    /// Tracks MPEG-TS packets per PID. It counts packets and bytes, and checks each 4-bit
    /// continuity counter against the previous one on the same PID, recording lost, duplicate and
    /// damaged packets. Per-PID results are kept in a fixed state table, and the totals go into one
    /// shared CCResult. ProcessBuffer splits arbitrary chunks into packets and carries partial
    /// packets between calls, so chunks must arrive in stream order.
    /// </summary>
    public class ContinuityCounterDetector
    {
        /// <summary>
        /// Holds the bytes left over after the last scan. That tail is always shorter than one
        /// 188-byte packet, so it fits here and is prepended to the next chunk.
        /// </summary>
        private readonly byte[] _carryBuffer = new byte[4096];
        private int _carryLength = 0;

        // PID durumları
        private class PIDState
        {
            /// <summary>
            /// Initialized turns true on the first packet of a PID. From then on, LastCC and
            /// LastPacket hold the counter and the 188 bytes of the packet that currently serves as
            /// the CC base.
            /// </summary>
            public bool Initialized;
            public byte LastCC;
            /// <summary>
            /// Number of upcoming countable packets whose CC is taken as the new base without a
            /// check; it is set to 1 when a discontinuity indicator is seen.
            /// </summary>
            public int IgnoreCCPackets;
            public long PacketCount;
            public long ErrorCount;
            public long LostPackets;
            public long DuplicatePackets;
            public long TEIErrors;
            public long Bytes;
            public long PayloadPackets;
            public long AdaptationOnlyPackets;
            public long ScrambledPackets;
            public long NullPackets;
            /// <summary>
            /// Bytes counted since the last bitrate computation; GetPIDBitrate zeroes it when it
            /// recomputes.
            /// </summary>
            public long IntervalBytes;
            public double BitrateMbps;
            public DateTime LastBitrateUpdate = DateTime.UtcNow;
            public bool HasLastPacket;
            public byte[] LastPacket = new byte[TSConstants.TS_PACKET_SIZE];
        }

        /// <summary>
        /// One state per possible 13-bit PID, indexed directly by PID value from 0 to 8191.
        /// </summary>
        private readonly PIDState[] _pid = new PIDState[8192];
        /// <summary>
        /// Optional PID filter; while it is empty, every PID is processed.
        /// </summary>
        private readonly List<int> _monitoredPids = new List<int>();
        /// <summary>
        /// Aggregate totals across all processed PIDs; ErrorPackets counts error events, not
        /// missing packets.
        /// </summary>
        private readonly CCResult _result = new CCResult();

        public ContinuityCounterDetector()
        {
            for (int i = 0; i < _pid.Length; i++)
                _pid[i] = new PIDState();
        }

        /// <summary>
        /// Clears every PID's counters and continuity state, drops any carried partial packet,
        /// removes the PID filter and zeroes the totals. LastPacket is left as it was, but
        /// Initialized false makes the next packet overwrite it.
        /// </summary>
        public void Reset()
        {
            foreach (var st in _pid)
            {
                st.Initialized = false;
                st.LastCC = 0;
                st.IgnoreCCPackets = 0;
                st.PacketCount = 0;
                st.ErrorCount = 0;
                st.LostPackets = 0;
                st.DuplicatePackets = 0;
                st.TEIErrors = 0;
                st.Bytes = 0;
                st.IntervalBytes = 0;
                st.BitrateMbps = 0;
                st.PayloadPackets = 0;
                st.AdaptationOnlyPackets = 0;
                st.ScrambledPackets = 0;
                st.NullPackets = 0;
                st.LastBitrateUpdate = DateTime.UtcNow;
            }
            _carryLength = 0;
            ClearPIDFilter();
            ResetStatistics();
        }

        /// <summary>
        /// Zeroes only the aggregate totals; per-PID counters and CC state are kept.
        /// </summary>
        public void ResetStatistics()
        {
            _result.TotalPackets = 0;
            _result.ErrorPackets = 0;
            _result.DuplicatePackets = 0;
            _result.LostPackets = 0;
            _result.TEIErrors = 0;
            _result.ErrorRate = 0;
        }

        /// <summary>
        /// Out-of-range and already-listed PIDs are ignored. Adding the first PID switches
        /// processing from all PIDs to the listed ones only.
        /// </summary>
        public void AddMonitoredPid(int pid)
        {
            if (pid < 0 || pid > 8191) return;
            if (!_monitoredPids.Contains(pid))
                _monitoredPids.Add(pid);
        }

        public void RemoveMonitoredPid(int pid)
        {
            _monitoredPids.Remove(pid);
        }

        public void ClearPIDFilter()
        {
            _monitoredPids.Clear();
        }

        private bool IsPIDMonitored(int pid)
        {
            if (_monitoredPids.Count == 0) return true;
            return _monitoredPids.Contains(pid);
        }

        /// <summary>
        /// Compares a full 188-byte packet at offset in a, byte by byte, with the stored packet b;
        /// the caller has already checked that the range fits.
        /// </summary>
        private static bool PacketEquals(byte[] a, int offset, byte[] b)
        {
            for (int i = 0; i < TSConstants.TS_PACKET_SIZE; i++)
            {
                if (a[offset + i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes ErrorRate as the percentage of error events over total packets before
        /// returning. For example, 3 errors over 1,000 packets give 0.3. With no packets, the
        /// stored rate is returned unchanged.
        /// </summary>
        public CCResult GetResult()
        {
            if (_result.TotalPackets > 0)
            {
                _result.ErrorRate = (double)_result.ErrorPackets * 100.0 / (double)_result.TotalPackets;
            }
            return _result;
        }

        /// <summary>
        /// These getters return 0 for PIDs outside 0..8191 instead of throwing.
        /// </summary>
        public long GetPacketCount(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].PacketCount;
        }

        public long GetErrorCount(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].ErrorCount;
        }

        public long GetLostPackets(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].LostPackets;
        }

        public long GetDuplicatePackets(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].DuplicatePackets;
        }

        public long GetTEIErrors(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].TEIErrors;
        }

        public byte GetLastCC(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].LastCC;
        }

        /// <summary>
        /// Parses one packet at offset, updates its PID's counters and checks its continuity
        /// counter. A packet with too few bytes or a wrong sync byte is skipped without being
        /// counted.
        /// </summary>
        public void ProcessPacket(byte[] data, int offset)
        {
            if (data == null) return;

            // SAFETY: Ensure we don't read past buffer end
            if (offset < 0) return;
            if (offset + TSConstants.TS_PACKET_SIZE > data.Length) return;
            if (data[offset] != TSConstants.SYNC_BYTE) return;

            byte b1 = data[offset + 1];
            byte b2 = data[offset + 2];
            byte b3 = data[offset + 3];

            // The PID is the low 5 bits of byte 1 followed by byte 2; bytes 0x41 and 0x00 give PID
            // 0x100, which is 256.
            int pid = ((b1 & 0x1F) << 8) | b2;

            // Null packets (PID 8191) are padding — do not count them as content
            if (pid == TSConstants.NULL_PID)
            {
                // Null packets are counted on PID 8191 even when a filter is set. They add nothing
                // to PacketCount or the totals, so GetAllPIDStatistics and ActivePIDs never list
                // them.
                _pid[TSConstants.NULL_PID].NullPackets++;
                return;
            }

            if (!IsPIDMonitored(pid)) return;

            PIDState st = _pid[pid];
            // Packet and byte counts include damaged, reserved-AFC and adaptation-only packets.
            st.PacketCount++;
            st.Bytes += TSConstants.TS_PACKET_SIZE;
            st.IntervalBytes += TSConstants.TS_PACKET_SIZE;
            _result.TotalPackets++;

            // TEI: Transport Error Indicator set means this packet was damaged
            // during transit (bit 7 of byte 1). Count it as error, do NOT use
            // its CC value for continuity calculations.
            if ((b1 & 0x80) != 0)
            {
                st.TEIErrors++;
                st.ErrorCount++;
                _result.TEIErrors++;
                _result.ErrorPackets++;
                return;
            }

            // Scrambling control (attributes, not payload)
            int sc = (b3 >> 6) & 3;
            // Scrambled packets are only counted here; their CC is still checked below.
            if (sc != 0) st.ScrambledPackets++;

            // Adaptation field control
            int afc = (b3 >> 4) & 3;
            // Such packets stay in the packet and byte totals but leave the CC state untouched.
            if (afc == 0) return; // reserved — no CC interpretation.

            // Only AFC=01 (payload only) and AFC=11 (adaptation field followed
            // by payload) carry payload bytes; AFC=10 (adaptation field only)
            // carries none and its CC must hold steady from the prior payload packet.
            bool countable = false;
            switch (afc)
            {
                case 1: // payload only
                    countable = true;
                    st.PayloadPackets++;
                    break;
                case 2: // adaptation only — do not count CC
                    countable = false;
                    st.AdaptationOnlyPackets++;
                    break;
                case 3: // both adaptation and payload
                    // Byte 4 is adaptation_field_length. The 188-byte packet minus its 4-byte
                    // header and the length byte leaves 183 bytes, which the comparison uses.
                    int afLen = data[offset + 4];
                    if (afLen >= TSConstants.TS_PACKET_SIZE - 5)
                    {
                        // An adaptation_field_length of 183 or more leaves no
                        // valid payload, so skip CC tracking.
                        countable = false;
                        st.AdaptationOnlyPackets++;
                    }
                    else
                    {
                        countable = true;
                        st.PayloadPackets++;
                    }
                    break;
            }

            // The CC is the low 4 bits of byte 3, so it ranges from 0 to 15.
            byte cc = (byte)(b3 & 0x0F);
            // The first packet on a PID, countable or not, only seeds LastCC and LastPacket; no
            // error can be raised for it.
            if (!st.Initialized)
            {
                st.Initialized = true;
                st.LastCC = cc;
                Buffer.BlockCopy(data, offset, st.LastPacket, 0, TSConstants.TS_PACKET_SIZE);
                st.HasLastPacket = true;
                return;
            }

            if (!countable)
            {
                // AFC=10 (adaptation field only) or invalid-length AFC=11.
                // CC must hold steady here; any CC jump indicates real
                // corruption/loss, not a legal counter turn.
                if (cc != st.LastCC)
                {
                    // CC changed without a payload — any unexpected CC
                    // change counts as an error for that PID.
                    st.ErrorCount++;
                    _result.ErrorPackets++;
                }
                // Do NOT update LastCC — must hold steady from last payload packet.
                return;
            }

            // discontinuity_indicator exists only when an adaptation field is
            // present (adaptation_field_control='10' (AFC=2) or '11' (AFC=3)).
            // Only read the flag when the adaptation field carries it
            // (byte offset+5 & 0x80).
            bool discontinuity = false;
            if (afc == 2 || afc == 3)
            {
                int adapLength = data[offset + 4];
                // A length of 0 means the adaptation field has no flags byte, so the flags are
                // read only when at least one byte follows the length.
                if (adapLength > 0 && adapLength <= TSConstants.TS_PACKET_SIZE - 5)
                {
                    byte flags = data[offset + 5];
                    discontinuity = (flags & 0x80) != 0;
                }
            }

            // Set by the discontinuity_indicator: this packet's CC may jump, so it is taken as the
            // new CC base without any check.
            if (discontinuity) st.IgnoreCCPackets = 1;
            // The counter is set to 1 and consumed in the same call, so a discontinuity exempts
            // only the packet that carries it.
            if (st.IgnoreCCPackets > 0)
            {
                st.IgnoreCCPackets--;
                st.LastCC = cc;
                Buffer.BlockCopy(data, offset, st.LastPacket, 0, TSConstants.TS_PACKET_SIZE);
                st.HasLastPacket = true;
                return;
            }

            // The counter wraps modulo 16, so a LastCC of 15 expects 0.
            byte expected = (byte)((st.LastCC + 1) & 0x0F);
            if (cc == expected)
            {
                st.LastCC = cc;
                Buffer.BlockCopy(data, offset, st.LastPacket, 0, TSConstants.TS_PACKET_SIZE);
                st.HasLastPacket = true;
                return;
            }

            if (cc == st.LastCC)
            {
                // Same CC — check if it's a true TS duplicate
                if (st.HasLastPacket)
                {
                    // Byte-identical repeats are accepted silently any number of times, since
                    // LastCC and LastPacket stay unchanged.
                    if (PacketEquals(data, offset, st.LastPacket))
                    {
                        // True TS duplicate — ignore silently (no error)
                        return;
                    }
                }

                // Same CC but different content — error
                st.DuplicatePackets++;
                st.ErrorCount++;
                _result.DuplicatePackets++;
                _result.ErrorPackets++;
                // The new content replaces LastPacket, but LastCC stays, so the next expected CC
                // does not change.
                Buffer.BlockCopy(data, offset, st.LastPacket, 0, TSConstants.TS_PACKET_SIZE);
            }
            else
            {
                // Different CC — the modulo-16 gap is the number of missing
                // CC values; a single error event is raised for the gap.
                int gap = ((cc - expected + 16) & 0x0F);
                // For example, LastCC 5 expects 6; a CC of 9 gives (9 - 6 + 16) & 15 = 3 lost
                // packets and one error. A CC that steps back from 5 to 4 gives 14.
                if (gap > 0)
                {
                    st.LostPackets += gap;
                    st.ErrorCount++;
                    _result.LostPackets += gap;
                    _result.ErrorPackets++;
                }
                st.LastCC = cc;
                Buffer.BlockCopy(data, offset, st.LastPacket, 0, TSConstants.TS_PACKET_SIZE);
                st.HasLastPacket = true;
            }
        }

        /// <summary>
        /// Processes the whole array through the ranged overload.
        /// </summary>
        public void ProcessBuffer(byte[] buffer)
        {
            if (buffer == null) return;
            ProcessBuffer(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Scans the range for packets, prepends any tail carried from the previous call, and
        /// carries the unscanned remainder to the next call, so a packet may be split anywhere
        /// between chunks.
        /// </summary>
        public void ProcessBuffer(byte[] buffer, int offset, int length)
        {
            if (buffer == null) return;
            if (length <= 0) return;

            byte[] combined;
            int combinedLength;

            if (_carryLength > 0)
            {
                // When bytes are carried, a new array joins the tail and the chunk, and scanning
                // starts at its beginning; otherwise the caller's array is scanned in place.
                combined = new byte[_carryLength + length];
                Buffer.BlockCopy(_carryBuffer, 0, combined, 0, _carryLength);
                Buffer.BlockCopy(buffer, offset, combined, _carryLength, length);
                combinedLength = _carryLength + length;
                offset = 0;
            }
            else
            {
                // A negative offset is clamped to 0.
                if (offset < 0) offset = 0;
                combined = buffer;
                combinedLength = offset + length;
            }

            int i = offset;
            while (i + TSConstants.TS_PACKET_SIZE <= combinedLength)
            {
                if (combined[i] != TSConstants.SYNC_BYTE)
                {
                    i++;
                    continue;
                }

                // A 0x47 is accepted only if up to four following packet starts that lie inside
                // the data also hold 0x47; starts past the end are not checked.
                bool aligned = true;
                for (int k = 1; k <= 4; k++)
                {
                    int next = i + TSConstants.TS_PACKET_SIZE * k;
                    if (next >= combinedLength) break;
                    if (combined[next] != TSConstants.SYNC_BYTE)
                    {
                        aligned = false;
                        break;
                    }
                }

                if (!aligned)
                {
                    // On a mismatch the scan moves forward one byte, which lets it resynchronise
                    // after garbage.
                    i++;
                    continue;
                }

                ProcessPacket(combined, i);
                i += TSConstants.TS_PACKET_SIZE;
            }

            // The scan stops where fewer than 188 bytes remain, so 0 to 187 bytes are carried. For
            // example, 1,000 aligned bytes yield 5 packets (940 bytes) and carry 60.
            _carryLength = combinedLength - i;
            if (_carryLength > 0)
            {
                Buffer.BlockCopy(combined, i, _carryBuffer, 0, _carryLength);
            }
        }

        // Get current bitrate for a PID (Mbps)
        public double GetPIDBitrate(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            PIDState st = _pid[pid];
            // The bitrate is recomputed only once at least one second has passed, from
            // IntervalBytes over that span, and a new interval then starts; otherwise the previous
            // value is returned. For example, 250,000 bytes over 2 seconds give 1.0 Mbps.
            double elapsed = (DateTime.UtcNow - st.LastBitrateUpdate).TotalSeconds;
            if (elapsed >= 1.0)
            {
                st.BitrateMbps = (st.IntervalBytes * 8.0 / elapsed) / 1000000.0;
                st.IntervalBytes = 0;
                st.LastBitrateUpdate = DateTime.UtcNow;
            }
            return st.BitrateMbps;
        }

        // Get bytes for a PID
        public long GetBytes(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].Bytes;
        }

        // Get payload packet count for a PID
        public long GetPayloadPackets(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].PayloadPackets;
        }

        // Get adaptation-only packet count for a PID
        public long GetAdaptationOnlyPackets(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].AdaptationOnlyPackets;
        }

        // Get scrambled packet count for a PID
        public long GetScrambledPackets(int pid)
        {
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].ScrambledPackets;
        }

        // Get null packet count
        public long GetNullPackets(int pid)
        {
            // Only PID 8191 ever accumulates null packets.
            if (pid < 0 || pid >= 8192) return 0;
            return _pid[pid].NullPackets;
        }

        // Reset single PID
        public void ResetPID(int pid)
        {
            // Replacing the state clears that PID's counters and CC history; the aggregate totals
            // are not changed.
            if (pid < 0 || pid >= 8192) return;
            _pid[pid] = new PIDState();
        }

        // Get all PID statistics
        public List<PIDStatistics> GetAllPIDStatistics()
        {
            // Lists only PIDs with a nonzero PacketCount, in ascending order. Reading each bitrate
            // can end its current measurement interval.
            List<PIDStatistics> result = new List<PIDStatistics>();
            for (int i = 0; i < 8192; i++)
            {
                PIDState st = _pid[i];
                if (st.PacketCount == 0) continue;
                result.Add(new PIDStatistics
                {
                    PID = i,
                    PacketCount = st.PacketCount,
                    Bytes = st.Bytes,
                    LostPackets = st.LostPackets,
                    DuplicatePackets = st.DuplicatePackets,
                    TEIErrors = st.TEIErrors,
                    PayloadPackets = st.PayloadPackets,
                    AdaptationOnlyPackets = st.AdaptationOnlyPackets,
                    ScrambledPackets = st.ScrambledPackets,
                    NullPackets = st.NullPackets,
                    BitrateMbps = GetPIDBitrate(i),
                    LastCC = st.LastCC
                });
            }
            return result;
        }

        /// <summary>
        /// A snapshot of one PID's counters as returned by GetAllPIDStatistics.
        /// </summary>
        public class PIDStatistics
        {
            public int PID;
            public long PacketCount;
            public long Bytes;
            public long LostPackets;
            public long DuplicatePackets;
            public long TEIErrors;
            public long PayloadPackets;
            public long AdaptationOnlyPackets;
            public long ScrambledPackets;
            public long NullPackets;
            public double BitrateMbps;
            public byte LastCC;
        }

        /// <summary>
        /// Lazily yields, in ascending order, the PIDs with at least one counted packet, reading
        /// the live states while enumeration runs.
        /// </summary>
        public IEnumerable<int> ActivePIDs
        {
            get
            {
                for (int i = 0; i < 8192; i++)
                    if (_pid[i].PacketCount > 0)
                        yield return i;
            }
        }
    }
}
