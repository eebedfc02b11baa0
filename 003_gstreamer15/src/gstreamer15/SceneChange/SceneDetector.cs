/*
 * Detects scene cuts by comparing each frame, one byte per pixel, with the frame before it.
 * Process stores the first frame at any new size as the reference. For later frames it samples a
 * grid over the central area and counts pixels whose change exceeds PixelDifferenceThreshold. That
 * percentage is averaged over recent frames by Smooth and tested against a resolution-based
 * threshold with a 5-point band. State carried between calls is the previous frame, its size and
 * the smoothing history; Reset drops the frame and the history.
 */
using System;
using System.Collections.Generic;

namespace gstreamer15.SceneChange
{
    public class SceneDetector
    {
        // =====================================================
        // PUBLIC
        // =====================================================

        public int PixelDifferenceThreshold = 20;

        /// <summary>
        /// Overwritten by GetAdaptiveThreshold on every compared frame, so a value set from outside
        /// lasts only until the next comparison.
        /// </summary>
        public double Threshold = 35.0;

        /// <summary>
        /// Stride in pixels along both axes; 4 tests one pixel in sixteen. It must be at least 1
        /// for the sampling loops to advance.
        /// </summary>
        public int SampleStep = 4;

        /// <summary>
        /// Number of recent difference percentages that Smooth averages.
        /// </summary>
        public int HistorySize = 5;

        // =====================================================
        // PRIVATE
        // =====================================================

        private byte[] _previousFrame;

        /// <summary>
        /// Size of _previousFrame, checked by Allocate to spot a resolution change.
        /// </summary>
        private int _width;
        private int _height;

        private readonly Queue<double> _history =
            new Queue<double>();

        // =====================================================
        // RESET
        // =====================================================

        public void Reset()
        {
            // With no stored frame, the next Process call allocates again and only stores its
            // frame, so no comparison spans a reset.
            _previousFrame = null;

            _history.Clear();
        }

        // =====================================================
        // ALLOCATE
        // =====================================================

        private bool Allocate(
            int width,
            int height)
        {
            // The existing buffer is kept when the size is unchanged; returning false tells
            // Process to compare.
            if (_previousFrame != null &&
                width == _width &&
                height == _height)
            {
                return false;
            }

            _width = width;
            _height = height;

            // A new size gets a fresh buffer of width*height bytes and an emptied history, and
            // returning true makes Process treat the frame as a first frame.
            _previousFrame =
                new byte[width * height];

            _history.Clear();

            return true;
        }

        // =====================================================
        // SMOOTHING
        // =====================================================

        private double Smooth(double value)
        {
            // Moving average. With values 10, 20 and 60 queued the result is 30; until HistorySize
            // values arrive, only the values seen so far are averaged.
            _history.Enqueue(value);

            while (_history.Count > HistorySize)
                _history.Dequeue();

            double sum = 0;

            foreach (double v in _history)
                sum += v;

            return sum / _history.Count;
        }

        // =====================================================
        // DIFFERENCE
        // =====================================================

        private double CalculateDifference(
            byte[] currentFrame)
        {
            if (_previousFrame == null)
                return 0;

            long changed = 0;
            long tested = 0;

            // A 10% border on each side is skipped. For 1920x1080, x runs from 192 to 1727 and y
            // from 108 to 971, so with step 4 this tests 384 by 216 = 82944 pixels.
            int x1 = _width / 10;
            int x2 = _width - x1;

            int y1 = _height / 10;
            int y2 = _height - y1;

            for (int y = y1; y < y2; y += SampleStep)
            {
                int row = y * _width;

                for (int x = x1; x < x2; x += SampleStep)
                {
                    int idx = row + x;

                    // Indexing is row-major with stride _width, so currentFrame must hold every
                    // index the loops reach.
                    int diff =
                        Math.Abs(
                            currentFrame[idx] -
                            _previousFrame[idx]);

                    if (diff > PixelDifferenceThreshold)
                        changed++;

                    tested++;
                }
            }

            // Guards the division when the sampled area is empty.
            if (tested == 0)
                return 0;

            // Result is the percentage of sampled pixels that changed, from 0 to 100.
            return 100.0 * changed / tested;
        }

        // =====================================================
        // SAVE FRAME
        // =====================================================

        private void SaveFrame(byte[] frame)
        {
            // Copies frame.Length bytes into a buffer of width*height bytes. A longer frame makes
            // BlockCopy throw, and a shorter one leaves older bytes at the end of the reference.
            Buffer.BlockCopy(
                frame,
                0,
                _previousFrame,
                0,
                frame.Length);
        }

        // =====================================================
        // ADAPTIVE THRESHOLD
        // =====================================================

        private double GetAdaptiveThreshold(
            int width,
            int height)
        {
            // Larger pictures get a lower threshold. Up to 720*576 pixels gives 32, up to 1280*720
            // gives 30, up to 1920*1080 gives 28, and anything larger gives 25. The tiers compare
            // pixel counts, so 1024x768 (786432 pixels) is under 921600 and gets 30.
            int pixels = width * height;

            // SD / poor quality

            if (pixels <= 720 * 576)
                return 32;

            // HD

            if (pixels <= 1280 * 720)
                return 30;

            // FULL HD

            if (pixels <= 1920 * 1080)
                return 28;

            // 4K/8K

            return 25;
        }

        // =====================================================
        // PROCESS
        // =====================================================

        public SceneResult Process(
            byte[] frame,
            int width,
            int height)
        {
            // A fresh result on each call, so every field stays zero or false unless set below.
            SceneResult result =
                new SceneResult();

            // A null or undersized frame returns the empty result and leaves the stored frame and
            // the history untouched.
            if (frame == null)
                return result;

            if (width < 64 || height < 64)
                return result;

            // =================================================
            // INIT
            // =================================================

            bool firstFrame = Allocate(width, height);

            // The first frame at a given size only becomes the reference; nothing is compared or
            // smoothed for it.
            if (firstFrame ||
                _previousFrame == null ||
                _previousFrame.Length == 0)
            {
                SaveFrame(frame);

                return result;
            }

            // The threshold is chosen only after the first-frame check, so stored-only frames
            // leave Threshold as it was.
            Threshold =
                GetAdaptiveThreshold(width, height);

            // =================================================
            // DIFFERENCE
            // =================================================

            result.Difference =
                CalculateDifference(frame);

            // =================================================
            // SMOOTH
            // =================================================

            result.SmoothedDifference =
                Smooth(result.Difference);

            // =================================================
            // THRESHOLD
            // =================================================

            result.Threshold = Threshold;

            // At or above Threshold a change is reported, and at or below Threshold minus 5 it is
            // cleared. Values in between keep the new result's default of false. With threshold
            // 28, a smoothed 30 reports a change and 24 does not.
            if (result.SmoothedDifference >= Threshold)
            {
                result.SceneChanged = true;
            }
            else if (
                result.SmoothedDifference <=
                Threshold - 5)
            {
                result.SceneChanged = false;
            }

            // =================================================
            // SAVE
            // =================================================

            SaveFrame(frame);

            return result;
        }
    }


    /// <summary>
    /// Outcome of one Process call. Threshold echoes the tier that was used, and every field stays
    /// zero or false for skipped or first frames.
    /// </summary>
    public class SceneResult
    {
        public bool SceneChanged;

        public double Difference;

        public double SmoothedDifference;

        public double Threshold;
    }
}
