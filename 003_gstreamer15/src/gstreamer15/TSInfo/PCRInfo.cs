/*
 * Holds the running PCR statistics that PCRDetector updates; the internal totals are the running
 * sums behind the averages.
 */
namespace gstreamer15.TSInfo
{
    public class PCRInfo
    {
        public long PCRCount;

        public double CurrentIntervalMs;
        public double MaxIntervalMs;
        public double AverageIntervalMs;

        /// <summary>
        /// Starts at the largest double so that the first measured interval always becomes the
        /// minimum.
        /// </summary>
        public double MinIntervalMs = double.MaxValue;

        internal double TotalInterval;

        public double CurrentJitterUs;
        public double MaxJitterUs;
        public double AverageJitterUs;

        public double MinJitterUs = double.MaxValue;

        internal double TotalJitter;

        public long RepetitionErrors;
        public long DiscontinuityCount;
        public long AccuracyErrors;
        public double PCRAccuracyNs;
        public double MaxPCRAccuracyNs;
        public double AveragePCRAccuracyNs;

        internal double TotalAccuracy;

        /// <summary>
        /// -1 marks that no PCR has been seen yet; UpdatePCR checks for it and seeds its state from
        /// the first PCR.
        /// </summary>
        public long LastPCR = -1;
        public long LastArrivalTicks = -1;
    }
}
