/*
 * BlurDetector.cs — odak dışı veya blur tespiti
 */

using System;
using System.Collections.Generic;

namespace gstreamer15.BlurDetect
{
    /// <summary>
    /// Holds one frame's outcome: Sharpness is the raw Laplacian standard deviation,
    /// SmoothedSharpness its running average, and Threshold the value it was compared against.
    /// </summary>
    public class BlurResult
    {
        public bool Blurred;
        public double Sharpness;
        public double SmoothedSharpness;
        public double Threshold;
    }

    public class BlurDetector
    {
        // Laplacian varyans bazlı keskinlik değerlendirmesi
        public double BlurThreshold = 25.0; // Bulanıklık eşiği
        /// <summary>
        /// Sampling stride in pixels along both axes; it must be positive, or the sampling loops
        /// never advance.
        /// </summary>
        public int SampleStep = 2;
        /// <summary>
        /// Number of recent sharpness values that Smooth averages.
        /// </summary>
        public int HistorySize = 10;

        private readonly Queue<double> _history = new Queue<double>();

        public void Reset()
        {
            _history.Clear();
        }

        /// <summary>
        /// Appends the value, trims the queue to the newest HistorySize entries and returns their
        /// mean, so the first call returns the value itself. History persists across calls, so one
        /// instance should follow a single stream; Reset restarts the average.
        /// </summary>
        private double Smooth(double value)
        {
            _history.Enqueue(value);
            while (_history.Count > HistorySize) _history.Dequeue();

            double sum = 0;
            foreach (double v in _history) sum += v;
            return sum / _history.Count;
        }

        // Adaptive threshold based on resolution
        private double GetAdaptiveThreshold(int width, int height)
        {
            // Lower resolution = more tolerance
            int pixels = width * height;
            // A 1920x1080 frame has 2,073,600 pixels, fails the first two tests and gets 30.
            if (pixels <= 720 * 576) // SD
                return 25.0;
            else if (pixels <= 1280 * 720) // 720p
                return 25.0;
            else if (pixels <= 1920 * 1080) // 1080p
                return 30.0;
            else // 4K or higher
                return 35.0;
        }

        /// <summary>
        /// Treats frame as one luma byte per pixel with a row stride equal to width. Applies a
        /// 4-neighbour Laplacian on a SampleStep grid inside the central 80% and returns the
        /// standard deviation of the responses. For width 1920, x runs from 193 to 1726, so every
        /// neighbour stays inside the frame.
        /// </summary>
        private double CalculateSharpness(byte[] frame, int width, int height)
        {
            // Center 80% yatay, 80% dikey alan örneklemesi
            long sum = 0;
            long sumSq = 0;
            long count = 0;
            int stride = width;

            int xStart = width / 10;
            int xEnd = width - (width / 10);
            int yStart = height / 10;
            int yEnd = height - (height / 10);

            for (int y = yStart + 1; y < yEnd - 1; y += SampleStep)
            {
                int rowIndex = y * stride;
                for (int x = xStart + 1; x < xEnd - 1; x += SampleStep)
                {
                    int center = frame[rowIndex + x];
                    int laplacian = 
                        (center * 4) -
                        frame[rowIndex + x - 1] -
                        frame[rowIndex + x + 1] -
                        frame[(y - 1) * stride + x] -
                        frame[(y + 1) * stride + x];

                    sum += laplacian;
                    sumSq += (long)laplacian * laplacian;
                    count++;
                }
            }

            if (count == 0) return 0;

            double mean = (double)sum / count;
            double variance = ((double)sumSq / count) - (mean * mean);
            // Floating-point rounding can push the computed variance slightly below zero.
            if (variance < 0) variance = 0;

            return Math.Sqrt(variance);
        }

        /// <summary>
        /// Each call replaces the public BlurThreshold with the resolution-based value, so a value
        /// set by the caller is overwritten before use.
        /// </summary>
        public BlurResult Process(byte[] frame, int width, int height)
        {
            BlurResult result = new BlurResult();

            if (frame == null) return result;
            // Missing or small frames return an all-default result and add nothing to the history.
            if (width < 64 || height < 64) return result;

            // Adaptasyon: çözünürlüğe göre eşik (SD/720p → 25, 1080p → 30, 4K → 35)
            BlurThreshold = GetAdaptiveThreshold(width, height);
            result.Sharpness = CalculateSharpness(frame, width, height);
            result.SmoothedSharpness = Smooth(result.Sharpness);
            result.Threshold = BlurThreshold;

            // A fresh result starts with Blurred false, so a smoothed value strictly between the
            // threshold and the threshold plus 5 also reports not blurred.
            if (result.SmoothedSharpness <= BlurThreshold)
            {
                result.Blurred = true;
            }
            else if (result.SmoothedSharpness >= BlurThreshold + 5)
            {
                result.Blurred = false;
            }

            return result;
        }
    }
}
