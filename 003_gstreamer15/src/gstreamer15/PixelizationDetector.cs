/*
 * Estimates whether a video frame with one byte per pixel shows block artifacts, and raises an
 * alarm when they persist. Process sizes the work buffers, blurs the frame with a 3x3 box filter
 * and marks strong Sobel edges. It then compares brightness steps that cross a 16-pixel grid with
 * steps inside the grid, skipping edges and percentage-based ignore regions. The ratio is averaged
 * over recent frames and run through a hysteresis counter kept between calls, so one detector
 * instance should be fed the frames of one stream in order.
 */
using gstreamer15;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace gstreamer15
{
    /// <summary>
    /// Region given in percent of the frame, so it stays valid when the resolution changes;
    /// ToRectangle truncates each product toward zero, e.g. X 10 and Width 25.5 at 1920 wide give
    /// left 192 and width 489.
    /// </summary>
    public class PercentageROI
    {
        public double X, Y, Width, Height;

        public PercentageROI(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle ToRectangle(int videoWidth, int videoHeight)
        {
            return new Rectangle(
                (int)((videoWidth * X) / 100.0),
                (int)((videoHeight * Y) / 100.0),
                (int)((videoWidth * Width) / 100.0),
                (int)((videoHeight * Height) / 100.0));
        }
    }

    public class PixelizationDetector
    {
        /// <summary>
        /// Sobel magnitude above which a blurred pixel counts as an edge and is left out of the
        /// blockiness sums.
        /// </summary>
        public int EdgeThreshold = 80;
        /// <summary>
        /// Overwritten by GetAdaptiveThreshold on every Process call that passes the size checks,
        /// so a value assigned here does not last.
        /// </summary>
        public double PixelThreshold = 1.8;

        /// <summary>
        /// Spacing between sampled columns and rows; with the default 2 and the odd margin, the
        /// horizontal pass reads even columns on odd rows and the vertical pass reads odd columns
        /// on even rows.
        /// </summary>
        public int SampleStep = 2;
        /// <summary>
        /// Number of recent blockiness indexes that Smooth averages; it must be at least 1 for the
        /// newest value to stay in the average.
        /// </summary>
        public int HistorySize = 10;

        /// <summary>
        /// Frames at or above the threshold needed before the alarm turns on; frames between the
        /// two hysteresis levels neither add to the count nor clear it.
        /// </summary>
        public int DurationFrames = 50;

        private int _pixelizedFrameCount = 0;
        private bool _pixelizationAlarm = false;

        private readonly Queue<double> _history =
              new Queue<double>();

        private Rectangle[] _cachedROIs;

        private byte[] _blurFrame;
        private bool[] _edgeMask;

        private int _width;
        private int _height;
        private int _stride;

        /// <summary>
        /// Kept in percent and converted with the current frame size on each lookup.
        /// </summary>
        private readonly List<PercentageROI> _ignorePercentRegions = new List<PercentageROI>();

        public void AddIgnoreRegionPercent(double x, double y, double width, double height)
        {
            _ignorePercentRegions.Add(new PercentageROI(x, y, width, height));
        }

        public void ClearIgnoreRegions()
        {
            _ignorePercentRegions.Clear();
        }

        /// <summary>
        /// Converts every region for each sampled pixel, so the cost grows with the number of
        /// regions; x and y are pixel positions, and Rectangle.Contains excludes the right and
        /// bottom edges.
        /// </summary>
        private bool IsIgnored(int x, int y)
        {
            foreach (var r in _ignorePercentRegions)
            {
                if (r.ToRectangle(_width, _height).Contains(x, y))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Nulling _blurFrame makes the next Process reallocate even at the same size; unlike a
        /// size change, this also drops the frame count and the alarm.
        /// </summary>
        public void Reset()
        {
            _history.Clear();
            _blurFrame = null;
            _edgeMask = null;
            _width = 0;
            _height = 0;
            _stride = 0;
            _pixelizedFrameCount = 0;
            _pixelizationAlarm = false;
        }

        private void AllocateBuffers(int width, int height)
        {
            // Buffers are reused while the size matches; a new size reallocates them and empties
            // the smoothing history, but the frame count and alarm carry over.
            if (_blurFrame != null &&
                width == _width &&
                height == _height)
                return;

            _width = width;
            _height = height;
            // Rows are taken as packed with no padding, one byte per pixel.
            _stride = width;

            int len = width * height;

            _blurFrame = new byte[len];
            _edgeMask = new bool[len];

            _history.Clear();
        }

        /// <summary>
        /// Moving average of the last HistorySize indexes, e.g. a history of 1.5, 1.7 and 1.9
        /// returns 1.7; a frame with no valid samples still adds 0.
        /// </summary>
        private double Smooth(double value)
        {
            _history.Enqueue(value);
            while (_history.Count > HistorySize)
                _history.Dequeue();

            double sum = 0;
            foreach (double x in _history)
                sum += x;

            return sum / _history.Count;
        }

        /// <summary>
        /// Larger frames get a lower trigger level: 1280x720 (921,600 pixels) gives 1.70, 1920x1080
        /// gives 1.60 and 3840x2160 gives 1.55.
        /// </summary>
        private double GetAdaptiveThreshold(int width, int height)
        {
            int pixels = width * height;

            if (pixels <= 640 * 360)
                return 1.80;
            else if (pixels <= 1280 * 720)
                return 1.70;
            else if (pixels <= 1920 * 1080)
                return 1.60;
            else
                return 1.55;
        }

        private void Blur(byte[] src)
        {
            if (src == null)
                return;

            int stride = _stride;

            // Copying first leaves the one-pixel border unblurred; the copy uses src.Length, so
            // the frame must hold exactly width*height bytes for the copy and the neighbour reads
            // to stay in range.
            Buffer.BlockCopy(src, 0, _blurFrame, 0, src.Length);

            for (int y = 1; y < _height - 1; y++)
            {
                int row = y * stride;

                for (int x = 1; x < _width - 1; x++)
                {
                    int sum = 0;

                    sum += src[(y - 1) * stride + (x - 1)];
                    sum += src[(y - 1) * stride + x];
                    sum += src[(y - 1) * stride + (x + 1)];

                    sum += src[row + (x - 1)];
                    sum += src[row + x];
                    sum += src[row + (x + 1)];

                    sum += src[(y + 1) * stride + (x - 1)];
                    sum += src[(y + 1) * stride + x];
                    sum += src[(y + 1) * stride + (x + 1)];

                    // Truncated integer mean of the 3x3 neighbourhood; only src is read, so
                    // already blurred pixels never feed into their neighbours.
                    _blurFrame[row + x] = (byte)(sum / 9);
                }
            }
        }

        /// <summary>
        /// Sobel filter on the blurred frame, with |gx|+|gy| as magnitude; a vertical step from 0
        /// to 100 gives gx 400 and gy 0, well above the default 80. Border pixels stay false after
        /// the clear.
        /// </summary>
        private void CreateEdgeMask()
        {
            Array.Clear(_edgeMask, 0, _edgeMask.Length);

            int stride = _stride;

            for (int y = 1; y < _height - 1; y++)
            {
                int row = y * stride;

                for (int x = 1; x < _width - 1; x++)
                {
                    int p00 = _blurFrame[(y - 1) * stride + (x - 1)];
                    int p01 = _blurFrame[(y - 1) * stride + x];
                    int p02 = _blurFrame[(y - 1) * stride + (x + 1)];

                    int p10 = _blurFrame[row + (x - 1)];
                    int p12 = _blurFrame[row + (x + 1)];

                    int p20 = _blurFrame[(y + 1) * stride + (x - 1)];
                    int p21 = _blurFrame[(y + 1) * stride + x];
                    int p22 = _blurFrame[(y + 1) * stride + (x + 1)];

                    int gx = -p00 + p02
                             - 2 * p10 + 2 * p12
                             - p20 + p22;

                    int gy = -p00 - 2 * p01 - p02
                             + p20 + 2 * p21 + p22;

                    int mag = Math.Abs(gx) + Math.Abs(gy);

                    if (mag > EdgeThreshold)
                    {
                        _edgeMask[row + x] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ratio of the average brightness step across 16-pixel grid lines to the average step
        /// elsewhere, measured on the blurred frame.
        /// </summary>
        private PixelizationResult CalculateBlockiness()
        {
            var result = new PixelizationResult();

            long boundarySum = 0;
            long internalSum = 0;

            int boundaryCount = 0;
            int internalCount = 0;
            int ignoredPixels = 0;

            // Skips a 10% margin on every side. The odd margin makes the sampled columns and rows
            // even, so the multiples of 16 are among them: at 1920 wide, columns 194 through 1726.
            int minX = _width / 10 | 1;
            int maxX = _width - minX;

            int minY = _height / 10 | 1;
            int maxY = _height - minY;
            int stride = _stride;

            for (int y = minY; y < maxY; y += SampleStep)
            {
                int row = y * stride;

                for (int x = minX + 1; x < maxX; x += SampleStep)
                {
                    int i = row + x;

                    if (_edgeMask[i] || IsIgnored(x, y))
                    {
                        ignoredPixels++;
                        continue;
                    }

                    // Compares with the pixel to the left, so at x = 16 the step spans columns 15
                    // and 16, the seam between two 16-wide blocks.
                    int diff = Math.Abs(_blurFrame[i] - _blurFrame[i - 1]);

                    if ((x & 15) == 0)
                    {
                        boundarySum += diff;
                        boundaryCount++;
                    }
                    else
                    {
                        internalSum += diff;
                        internalCount++;
                    }
                }
            }

            // Repeats the test vertically, comparing each sample with the pixel above it and
            // classing it by row.
            for (int y = minY + 1; y < maxY; y += SampleStep)
            {
                int row = y * stride;
                int prev = (y - 1) * stride;

                for (int x = minX; x < maxX; x += SampleStep)
                {
                    int i = row + x;

                    if (_edgeMask[i] || IsIgnored(x, y))
                    {
                        ignoredPixels++;
                        continue;
                    }

                    int diff = Math.Abs(_blurFrame[i] - _blurFrame[prev + x]);

                    if ((y & 15) == 0)
                    {
                        boundarySum += diff;
                        boundaryCount++;
                    }
                    else
                    {
                        internalSum += diff;
                        internalCount++;
                    }
                }
            }

            // Without both kinds of samples the default result is returned, with index 0 and
            // IgnoredPixels 0 even if pixels were skipped.
            if (boundaryCount == 0 || internalCount == 0)
                return result;

            result.BoundaryAverage = (double)boundarySum / boundaryCount;
            result.InternalAverage = (double)internalSum / internalCount;
            
            // The floor of 1.0 keeps near-flat content from dividing by a tiny number; e.g.
            // boundary 3.0 over internal 0.2 yields 3.0, not 15.
            if (result.InternalAverage < 1.0) result.InternalAverage = 1.0;
            
            result.BlockinessIndex = result.BoundaryAverage / result.InternalAverage;
            result.BoundarySamples = boundaryCount;
            result.InternalSamples = internalCount;
            result.IgnoredPixels = ignoredPixels;

            return result;
        }

        public PixelizationResult Process(byte[] frame,
                                           int width,
                                           int height)
        {
            var result = new PixelizationResult();

            // Rejected frames return an empty result without touching the history or the counters.
            if (frame == null)
                return result;

            if (width < 64 || height < 64)
                return result;

            AllocateBuffers(width, height);
            PixelThreshold = GetAdaptiveThreshold(width, height);

            Blur(frame);
            CreateEdgeMask();

            result = CalculateBlockiness();

            result.SmoothedIndex = Smooth(result.BlockinessIndex);
            result.Threshold = PixelThreshold;

            // Hysteresis: at 1080p the count grows at 1.60 or more, and the count and alarm reset
            // only at 1.40 or less.
            if (result.SmoothedIndex >= PixelThreshold)
            {
                _pixelizedFrameCount++;
                if (_pixelizedFrameCount >= DurationFrames)
                {
                    _pixelizationAlarm = true;
                }
            }
            else if (result.SmoothedIndex <= PixelThreshold - 0.20)
            {
                _pixelizedFrameCount = 0;
                _pixelizationAlarm = false;
            }
            result.Pixelized = _pixelizationAlarm;

            // Percentage of the whole frame, though only samples in the inner area are counted, so
            // its scale depends on SampleStep and the margin; samples in ignore regions are
            // included.
            result.EdgeDensity = 100.0 * result.IgnoredPixels / (_width * _height);

            return result;
        }
    }

    /// <summary>
    /// Per-frame output of Process; every field stays zero or false for a rejected frame, and for a
    /// frame with no samples only SmoothedIndex, Threshold and Pixelized are set.
    /// </summary>
    public class PixelizationResult
    {
        public bool Pixelized;

        public double BlockinessIndex;
        public double SmoothedIndex;

        public double BoundaryAverage;
        public double InternalAverage;

        public int BoundarySamples;
        public int InternalSamples;

        public int IgnoredPixels;

        public double Threshold;
        public double EdgeDensity;
    }
}
