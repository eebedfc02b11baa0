/*
 * Defines MPEG transport stream constants: the 188-byte packet size, the 0x47 sync byte, and the
 * fixed PIDs of the PAT, CAT, NIT, SDT, EIT, TDT and null packets, plus an enum for classifying
 * PIDs.
 */
namespace gstreamer15.TSInfo
{
    public static class TSConstants
    {
        public const int TS_PACKET_SIZE = 188;
        public const int SYNC_BYTE = 0x47;
        public const int PAT_PID = 0x0000;
        public const int CAT_PID = 0x0001;
        public const int NULL_PID = 0x1FFF;
        public const int NIT_PID = 0x0010;
        public const int SDT_PID = 0x0011;
        public const int EIT_PID = 0x0012;
        public const int TDT_PID = 0x0014;
    }

    public enum PIDType
    {
        Unknown,
        PAT,
        CAT,
        PMT,
        PCR,
        Video,
        Audio,
        Subtitle,
        Teletext,
        NIT,
        SDT,
        EIT,
        TDT,
        Null,
        ECM,
        EMM
    }
}
