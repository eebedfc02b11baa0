/*
 * What is known about the analysed service: PMT-derived PIDs and codecs, the SDT service record,
 * and counters for bitrate, packets, PCR, continuity and errors. TransportStreamAnalyzer fills the
 * PID, codec and Service fields and passes this same instance to InfoUpdated. It does not write
 * the bitrate, packet, PCR or error fields; those counts live in its AnalyzerStatistics.
 */
using System.Collections.Generic;

namespace gstreamer15.TSInfo
{
    public class TransportStreamInfo
    {
        // =================================================
        // IDENTITY
        // =================================================

        public int ServiceID;

        /// <summary>
        /// -1 marks a PID that is not yet known. Real PIDs are non-negative 13-bit values, so
        /// comparisons with -1 never match a packet.
        /// </summary>
        public int PMTPID = -1;

        public int PCRPID = -1;

        public int VideoPID = -1;

        /// <summary>
        /// Cleared and refilled in place by the analyzer rather than replaced.
        /// </summary>
        public List<int> AudioPIDs =
            new List<int>();

        public List<int> SubtitlePIDs =
            new List<int>();

        public int TeletextPID = -1;

        /// <summary>
        /// Replaced by the SDT parser's own object when a matching service is found.
        /// </summary>
        public ServiceInfo Service =
            new ServiceInfo();

        // =================================================
        // CODECS
        // =================================================

        public string VideoCodec = "";

        public List<string> AudioCodecs =
            new List<string>();

        // =================================================
        // BITRATE
        // =================================================

        public double TSBitrateMbps;

        public double ServiceBitrateMbps;

        public double VideoBitrateMbps;

        public double AudioBitrateMbps;

        // =================================================
        // PACKETS
        // =================================================

        public long TotalPackets;

        public long ServicePackets;

        public long VideoPackets;

        public long AudioPackets;

        // =================================================
        // PCR
        // =================================================

        public double PCRJitterUs;

        public double PCRIntervalMs;

        public long PCRDiscontinuities;

        // =================================================
        // CONTINUITY COUNTER
        // =================================================

        public long LostPackets;

        public long DuplicatePackets;

        public long TEIErrors;

        // =================================================
        // ERRORS
        // =================================================

        public long SyncLoss;

        public long PATErrors;

        public long PMTErrors;

        public long CRCErrors;

        // =================================================
        // RESET
        // =================================================

        public void Reset()
        {
            // ServiceID becomes -1 here, although the field starts at 0.
            ServiceID = -1;

            PMTPID = -1;

            PCRPID = -1;

            VideoPID = -1;

            AudioPIDs.Clear();

            SubtitlePIDs.Clear();

            AudioCodecs.Clear();

            VideoCodec = "";

            TeletextPID = -1;

            TSBitrateMbps = 0;

            ServiceBitrateMbps = 0;

            VideoBitrateMbps = 0;

            AudioBitrateMbps = 0;

            TotalPackets = 0;

            ServicePackets = 0;

            VideoPackets = 0;

            AudioPackets = 0;

            PCRJitterUs = 0;

            PCRIntervalMs = 0;

            PCRDiscontinuities = 0;

            LostPackets = 0;

            DuplicatePackets = 0;

            TEIErrors = 0;

            SyncLoss = 0;

            PATErrors = 0;

            PMTErrors = 0;

            CRCErrors = 0;

            // A new ServiceInfo stays detached from the SDT parser's object until the next SDT
            // match assigns it again.
            Service = new ServiceInfo();
        }
    }
}
