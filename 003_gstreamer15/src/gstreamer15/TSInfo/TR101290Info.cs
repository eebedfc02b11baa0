/*
 * Counters grouped by the three TR 101 290 priority levels, plus one alarm flag per level.
 * TR101290Analyzer.Update writes the sync-byte, CC and PCR counters and the three flags.
 */
namespace gstreamer15.TSInfo
{
    public class TR101290Info
    {
        // =====================================================
        // PRIORITY 1
        // =====================================================

        public bool SyncLoss;

        public long SyncByteErrors;

        public long PATErrors;

        public long PMTErrors;

        public long CCErrors;

        // =====================================================
        // PRIORITY 2
        // =====================================================

        public long PCRRepetitionErrors;

        /// <summary>
        /// Copied by Update but not part of any alarm.
        /// </summary>
        public long PCRDiscontinuities;

        public long PCRAccuracyErrors;

        public long PTSErrors;

        public long CATErrors;

        // =====================================================
        // PRIORITY 3
        // =====================================================

        public long NITErrors;

        public long SDTErrors;

        public long EITErrors;

        public long BufferErrors;

        public long TransportErrors;

        // =====================================================
        // LEDS
        // =====================================================

        public bool Priority1Alarm;

        public bool Priority2Alarm;

        public bool Priority3Alarm;
    }
}
