/*
 * A plain record of one PID's packet and byte counts, its bitrate in Mbps and the UTC time of its
 * last update.
 */
using System;

namespace gstreamer15.TSInfo
{
    public class PIDBitrateInfo
    {
        public int PID { get; set; }
        public long PacketCount { get; set; }
        public long ByteCount { get; set; }
        public double BitrateMbps { get; set; }
        public DateTime LastUpdate { get; set; } = DateTime.UtcNow;
    }
}
