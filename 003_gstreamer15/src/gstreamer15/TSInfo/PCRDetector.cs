/*
 * Extracts Program Clock Reference values from transport packets on a chosen PID and keeps
 * interval, wrap and accuracy statistics in Info. ProcessPacket validates the header and the
 * adaptation field, rebuilds the 27 MHz PCR and hands it to UpdatePCR with a Stopwatch arrival
 * timestamp. Accuracy figures are computed only after SetTransportBitrate has set a positive rate.
 * Reset swaps in a fresh PCRInfo, so code holding the previous Info keeps the old object.
 */
using System;
using System.Diagnostics;

namespace gstreamer15.TSInfo
{
    public class PCRDetector
    {
        private const double PCR_CLOCK = 27000000.0;

        /// <summary>
        /// The 33-bit PCR base times 300: the value at which the full 27 MHz count wraps back to
        /// zero.
        /// </summary>
        private const long PCR_WRAP =
            8589934592L * 300L;

        public void SetTransportBitrate(double bitrateMbps)
        {
            _transportBitrate = bitrateMbps * 1000000.0;
        }
        public PCRInfo Info { get; private set; } = new PCRInfo();
        private double _transportBitrate = 0;
        public void Reset()
        {
            Info = new PCRInfo();
        }

        public void ProcessPacket(
            byte[] packet,
            int offset,
            int pcrPID)
        {
            if (packet[offset] != TSConstants.SYNC_BYTE)
                return;

            int pid =
                ((packet[offset + 1] & 0x1F) << 8) |
                 packet[offset + 2];

            if (pid != pcrPID)
                return;

            int adaptationFieldControl =
                (packet[offset + 3] >> 4) & 0x03;

            // Only control values 2 and 3 carry an adaptation field, which is where the PCR lives.
            if (adaptationFieldControl != 2 &&
                adaptationFieldControl != 3)
            {
                return;
            }

            int adaptationLength =
                packet[offset + 4];

            // Seven bytes are needed for the flags byte plus the six PCR bytes.
            if (adaptationLength < 7)
                return;

            byte flags =
                packet[offset + 5];

            if ((flags & 0x10) == 0)
                return;

            int p = offset + 6;

            long pcrBase =
                ((long)packet[p] << 25) |
                ((long)packet[p + 1] << 17) |
                ((long)packet[p + 2] << 9) |
                ((long)packet[p + 3] << 1) |
                ((packet[p + 4] & 0x80) >> 7);

            int pcrExt =
                ((packet[p + 4] & 0x01) << 8) |
                 packet[p + 5];

            // The base counts at 90 kHz and the 9-bit extension at 27 MHz, so base 90000 with
            // extension 0 gives 27,000,000, which is one second.
            long pcr =
                pcrBase * 300L + pcrExt;

            long now =
                Stopwatch.GetTimestamp();

            UpdatePCR(
                pcr,
                now);
        }

        private void UpdatePCR(
            long currentPCR,
            long arrivalTicks)
        {
            // The first PCR only seeds the state, because an interval needs two PCRs.
            if (Info.LastPCR < 0)
            {
                Info.LastPCR = currentPCR;
                Info.LastArrivalTicks = arrivalTicks;
                Info.PCRCount = 1;
                return;
            }

            long deltaPCR =
                currentPCR - Info.LastPCR;

            // Any backward step is treated as a wrap and also counted as a discontinuity, so a
            // real jump backwards lands here too and produces a very large interval.
            if (deltaPCR < 0)
            {
                deltaPCR += PCR_WRAP;
                Info.DiscontinuityCount++;
            }

            // There are 27,000 ticks per millisecond, so a delta of 1,080,000 gives 40 ms.
            double currentIntervalMs =
                deltaPCR / 27000.0;

            Info.CurrentIntervalMs =
                currentIntervalMs;

            if (currentIntervalMs >
                Info.MaxIntervalMs)
                Info.MaxIntervalMs =
                    currentIntervalMs;

            if (currentIntervalMs <
                Info.MinIntervalMs)
                Info.MinIntervalMs =
                    currentIntervalMs;

            Info.TotalInterval +=
                currentIntervalMs;

            if (_transportBitrate > 0)
            {
                // Expected time since the first PCR assumes 1504 bits, one 188-byte packet, per
                // PCR received, at the set transport bitrate.
                double expectedArrivalTime =
                    (1504.0 * Info.PCRCount) /
                    _transportBitrate;

                double expectedPCR =
                    expectedArrivalTime *
                    PCR_CLOCK;

                // TotalInterval already holds this interval: the PCR advance since the first PCR.
                double pcrAccuracy =
                    Info.TotalInterval * 27000.0 - expectedPCR;

                // Converts the difference in 27 MHz ticks to nanoseconds, about 37 ns per tick.
                double pcrAccuracyNs =
                    Math.Abs(pcrAccuracy) *
                    1000000000.0 /
                    PCR_CLOCK;

                Info.PCRAccuracyNs =
                    pcrAccuracyNs;

                if (pcrAccuracyNs >
                    Info.MaxPCRAccuracyNs)
                {
                    Info.MaxPCRAccuracyNs =
                        pcrAccuracyNs;
                }

                Info.TotalAccuracy +=
                    pcrAccuracyNs;

                // PCRCount has not been incremented yet, so here it equals the number of intervals
                // measured so far.
                Info.AveragePCRAccuracyNs =
                    Info.TotalAccuracy /
                    Info.PCRCount;

                if (pcrAccuracyNs > 500)
                {
                    Info.AccuracyErrors++;
                }
            }

            if (currentIntervalMs > 40.0)
                Info.RepetitionErrors++;

            Info.PCRCount++;

            // After the increment, PCRCount minus one is the interval count. On the second PCR it
            // is 2, so the average is that single interval.
            if (Info.PCRCount > 1)
            {
                Info.AverageIntervalMs =
                    Info.TotalInterval /
                    (Info.PCRCount - 1);

                Info.AverageJitterUs =
                    Info.TotalJitter /
                    (Info.PCRCount - 1);
            }

            Info.LastPCR = currentPCR;
            Info.LastArrivalTicks =
                arrivalTicks;
        }
    }
}
