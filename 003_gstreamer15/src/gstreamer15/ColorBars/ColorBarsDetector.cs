/*
 * ColorBarsDetector.cs — 8 adet renkli bar tespiti
 */

using System;
using System.Collections.Generic;

namespace gstreamer15.ColorBars
{
    public class ColorBarsResult
    {
        public bool ColorBars;
        public double Match;
        public double SmoothedMatch;
        public double Threshold;
    }

    public class ColorBarsDetector
    {
        /// <summary>
        /// Smoothed match percentage at or above which bars are reported.
        /// </summary>
        public double MatchThreshold = 85.0;
        public int SampleStep = 2;
        /// <summary>
        /// Number of recent match scores that Smooth averages; Reset clears them.
        /// </summary>
        public int HistorySize = 5;

        private readonly Queue<double> _history = new Queue<double>();

        public void Reset()
        {
            _history.Clear();
        }

        private double Smooth(double value)
        {
            _history.Enqueue(value);
            while (_history.Count > HistorySize) _history.Dequeue();

            double sum = 0;
            foreach (double v in _history) sum += v;
            return sum / _history.Count;
        }

        /// <summary>
        /// Reads only the middle row of a one-byte-per-pixel luma frame and splits it into eight
        /// equal-width bars. Each bar's average over every SampleStep-th sample is scored against
        /// its expected level. The result is the mean of the eight scores, from 0 to 100.
        /// </summary>
        private double DetectColorBars(byte[] frame, int width, int height)
        {
            if (frame == null) return 0;

            int midY = height / 2;
            int rowIndex = midY * width;

            // 8 adet bar için beklenen Y değerleri (soldan sağa)
            // White, Yellow, Cyan, Green, Magenta, Red, Blue, Black
            int[] expectedY = { 235, 210, 170, 145, 105, 80, 40, 16 };

            // Columns beyond 8 times barWidth are never read; for width 100, barWidth is 12, so
            // columns 96 to 99 are skipped.
            int barWidth = width / 8;
            double totalMatch = 0;

            for (int i = 0; i < 8; i++)
            {
                int barX = i * barWidth;
                int barEnd = barX + barWidth;

                long barSum = 0;
                int barCount = 0;

                for (int x = barX; x < barEnd; x += SampleStep)
                {
                    barSum += frame[rowIndex + x];
                    barCount++;
                }

                if (barCount == 0) continue;

                double avgY = (double)barSum / barCount;
                double diff = Math.Abs(avgY - expectedY[i]);

                // Each unit of difference costs 2 points, so an average 10 away from the expected
                // level scores 80, and one 50 or more away scores 0.
                double barMatch = Math.Max(0, 100.0 - (diff * 2.0));
                totalMatch += barMatch;
            }

            return totalMatch / 8.0;
        }

        public ColorBarsResult Process(byte[] frame, int width, int height)
        {
            ColorBarsResult result = new ColorBarsResult();

            if (frame == null) return result;
            if (width < 64 || height < 64) return result;

            result.Match = DetectColorBars(frame, width, height);
            result.SmoothedMatch = Smooth(result.Match);
            // The result is new on each call, so a smoothed match strictly between MatchThreshold
            // minus 5 and MatchThreshold leaves ColorBars false.
            result.Threshold = MatchThreshold;

            if (result.SmoothedMatch >= MatchThreshold)
            {
                result.ColorBars = true;
            }
            else if (result.SmoothedMatch <= MatchThreshold - 5)
            {
                result.ColorBars = false;
            }

            return result;
        }
    }
}
