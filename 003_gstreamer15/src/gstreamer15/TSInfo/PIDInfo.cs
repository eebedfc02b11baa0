/*
 * A plain record describing one PID: its classified type, stream type byte, codec, scrambling
 * state, packet counters, bitrate, and the UTC times it was first and last seen.
 */
using System;

namespace gstreamer15.TSInfo
{
    public class PIDInfo
    {
        public int PID;

        public PIDType Type =
            PIDType.Unknown;

        public byte StreamType;

        public bool IsScrambled;

        public string Codec = "";

        public long PacketCount;

        public long Bytes;

        public long PayloadPackets;

        public long AdaptationOnlyPackets;

        public long ScrambledPackets;

        public double BitrateMbps;

        public DateTime FirstSeen =
            DateTime.UtcNow;

        public DateTime LastSeen =
            DateTime.UtcNow;
    }
}
