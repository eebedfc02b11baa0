/*
 * Holds one snapshot of transport-stream analysis results as public fields: bitrates in Mbps,
 * running packet and error counters, PCR and PSI/SI error counts, sync counters and media-status
 * flags. Callers write and read the fields directly, and nothing here computes them. Reset returns
 * each value field to zero or false and stamps LastUpdated with the current UTC time.
 */
using System;

namespace gstreamer15.TSInfo
{
    public class AnalyzerStatistics
    {
        // Bitrate
        public double TSBitrateMbps;
        public double ServiceBitrateMbps;
        public double VideoBitrateMbps;
        public double AudioBitrateMbps;

        // Packet Counters
        public long TotalPackets;
        public long ServicePackets;
        public long VideoPackets;
        public long AudioPackets;
        public long LostPackets;
        public long DuplicatePackets;
        public long TEIErrors;
        public long CCErrors;

        // Error Totals
        public long ErrorPackets;

        // PCR Metrics (TR101290)
        public double PCRIntervalMs;
        public double PCRJitterUs;

        /// <summary>
        /// These counters are separate from the counters inside PCR, so zeroing them leaves PCR's
        /// DiscontinuityCount and RepetitionErrors as they were.
        /// </summary>
        public long PCRDiscontinuities;
        public long PCRRepetitionErrors;

        /// <summary>
        /// Reset does not clear PCR, so its timing history survives a statistics reset.
        /// </summary>
        public PCRInfo PCR = new PCRInfo();

        // PSI/SI
        public long PATErrors;
        public long PMTErrors;
        public long SDTErrors;
        public long CRCErrors;

        // Sync
        public long SyncLoss;
        public long SyncByteErrors;

        // Media Status
        public bool BlackDetected;
        public bool FreezeDetected;
        public bool Pixelated;

        public bool AudioPresent;
        public bool AudioSilence;
        /// <summary>
        /// Starts at construction time in UTC, and in this class only Reset moves it forward.
        /// </summary>
        public DateTime LastUpdated = DateTime.UtcNow;
        /// <summary>
        /// Clears this object in place rather than replacing it, so every holder of this instance
        /// sees the zeroed values.
        /// </summary>
        public void Reset()
        {
            TSBitrateMbps = 0;
            ServiceBitrateMbps = 0;
            VideoBitrateMbps = 0;
            AudioBitrateMbps = 0;

            TotalPackets = 0;
            ServicePackets = 0;
            VideoPackets = 0;
            AudioPackets = 0;

            LostPackets = 0;
            DuplicatePackets = 0;
            TEIErrors = 0;
            CCErrors = 0;

            ErrorPackets = 0;

            PCRIntervalMs = 0;
            PCRJitterUs = 0;
            PCRDiscontinuities = 0;
            PCRRepetitionErrors = 0;

            PATErrors = 0;
            PMTErrors = 0;
            SDTErrors = 0;
            CRCErrors = 0;

            SyncLoss = 0;
            SyncByteErrors = 0;

            BlackDetected = false;
            FreezeDetected = false;
            Pixelated = false;

            AudioPresent = false;
            AudioSilence = false;

            LastUpdated = DateTime.UtcNow;
        }
    }
}
