/*
 * Collects counters from analyzer statistics, PCR info and continuity-counter results into one
 * TR101290Info and derives a flag for each of the three priority levels. Update overwrites the
 * counters on each call, so the flags reflect the totals passed in.
 */
using gstreamer15.ContinuityCounter;
using gstreamer15.TSInfo;

namespace gstreamer15.TSInfo
{
    public class TR101290Analyzer
    {
        public TR101290Info Info { get; } = new TR101290Info();

        public void Update(AnalyzerStatistics stats, PCRInfo pcr, CCResult cc)
        {
            // =====================================================
            // PRIORITY 1
            // =====================================================

            Info.SyncByteErrors = stats.SyncByteErrors;
            Info.CCErrors = cc.ErrorPackets;

            // =====================================================
            // PRIORITY 2
            // =====================================================

            Info.PCRRepetitionErrors = pcr.RepetitionErrors;
            Info.PCRDiscontinuities = pcr.DiscontinuityCount;
            Info.PCRAccuracyErrors = pcr.AccuracyErrors;

            // =====================================================
            // ALARMS
            // =====================================================

            Info.Priority1Alarm =
                Info.SyncByteErrors > 0 ||
                Info.CCErrors > 0;

            // PCR discontinuities are copied but do not raise this alarm.
            Info.Priority2Alarm =
                Info.PCRRepetitionErrors > 0 ||
                Info.PCRAccuracyErrors > 0;

            // Update does not write NITErrors or SDTErrors, so this flag follows whatever Info
            // already holds.
            Info.Priority3Alarm =
                Info.NITErrors > 0 ||
                Info.SDTErrors > 0;
        }
    }
}
