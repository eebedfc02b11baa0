using System;

namespace gstreamer15
{
    /// <summary>
    /// Flags a frozen picture: DurationFrames consecutive frames whose Y plane did not change
    /// beyond encoder noise. One instance per video stream, like BlackDetector.
    /// </summary>
    public class FreezeDetector
    {
        public int DurationFrames = 50;        // 連續幾幀判定為 freeze
        public int NoiseThreshold = 12;        // 每像素差異在此以內視為雜訊
        public double ChangedPercent = 0.1;    // 超過此百分比的取樣像素變化 = 畫面有變

        private byte[] _previous;
        private int _stillFrames = 0;

        /// <summary>
        /// Only the first width * height bytes (the Y plane, stride equal to width) are compared,
        /// every second row and column. Returns true while the still run has reached
        /// DurationFrames; the first changed frame clears it.
        /// </summary>
        public bool ProcessFrame(byte[] frame, int width, int height)
        {
            if (frame == null || width <= 0 || height <= 0 || DurationFrames <= 0)
                return false;
            int size = width * height;
            if (frame.Length < size)
                return false;

            if (_previous == null || _previous.Length != size)
            {
                _previous = new byte[size];
                Buffer.BlockCopy(frame, 0, _previous, 0, size);
                _stillFrames = 0;
                return false;
            }

            int changed = 0;
            int samples = 0;
            for (int y = 0; y < height; y += 2)
            {
                int row = y * width;
                for (int x = 0; x < width; x += 2)
                {
                    if (Math.Abs(frame[row + x] - _previous[row + x]) > NoiseThreshold)
                        changed++;
                    samples++;
                }
            }
            Buffer.BlockCopy(frame, 0, _previous, 0, size);

            if (100.0 * changed / samples > ChangedPercent)
                _stillFrames = 0;
            else if (_stillFrames < int.MaxValue)
                _stillFrames++;

            return _stillFrames >= DurationFrames;
        }
    }
}
