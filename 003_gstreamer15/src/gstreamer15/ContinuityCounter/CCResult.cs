/*
 * Totals from continuity-counter checking: packet counts by error kind, TEI errors and an error
 * rate.
 */
namespace gstreamer15.ContinuityCounter
{
    public class CCResult
    {
        public long TotalPackets;

        public long ErrorPackets;

        public long DuplicatePackets;

        public long LostPackets;

        public long TEIErrors;

        public double ErrorRate;
    }
}
