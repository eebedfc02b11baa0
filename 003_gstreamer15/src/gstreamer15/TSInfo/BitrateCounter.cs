/*
 * Accumulates byte counts and turns them into a megabit-per-second rate at most once per second,
 * measured against UTC wall-clock time.
 */
using System;

namespace gstreamer15.TSInfo
{
    public class BitrateCounter
    {
        private DateTime _last = DateTime.UtcNow;

        private long _bytes;
        public const int TsPacketSize = 188;
        private double _bitrate;

        public void Reset()
        {
            _bytes = 0;
            _bitrate = 0;
            _last = DateTime.UtcNow;
        }

        public void AddPacket()
        {
            _bytes += TsPacketSize;
        }

        public void AddBytes(int bytes)
        {
            _bytes += bytes;
        }

        public void Update()
        {
            var now = DateTime.UtcNow;

            double secs = (now - _last).TotalSeconds;

            // Windows shorter than a second keep accumulating, so Mbps returns the previous rate.
            // For example, 2,350,000 bytes after 2 s gives 9.4 Mbps, and then the count restarts.
            if (secs < 1.0)
                return;

            _bitrate = (_bytes * 8.0) / secs / 1000000.0;

            _bytes = 0;

            _last = now;
        }

        public double Mbps
        {
            get
            {
                Update();
                return _bitrate;
            }
        }
    }
}
