/*
 * Scans a Program Association Table section for one program number and records the PID of its PMT.
 * The transport stream ID and version are taken from the header whenever the section passes its
 * checks, even if the program is absent. PMTPID changes only on a match, and Reset restores the -1
 * markers that PMTFound relies on.
 */
using System;

namespace gstreamer15.TSInfo
{
    public class PATParser
    {
        public int PMTPID { get; private set; } = -1;
        public int TransportStreamID { get; private set; } = -1;
        public int Version { get; private set; } = -1;

        public bool PMTFound => PMTPID >= 0;

        public void Reset()
        {
            PMTPID = -1;
            TransportStreamID = -1;
            Version = -1;
        }

        public bool ParseSection(byte[] section, int length, int serviceID)
        {
            if (section == null)
                return false;

            // Twelve bytes cover the eight-byte header plus the four-byte CRC.
            if (length < 12)
                return false;

            // Table ID must be 0
            if (section[0] != 0x00)
                return false;

            int sectionLength =
                (((section[1] & 0x0F) << 8) | section[2]);

            if ((sectionLength + 3) > length)
                return false;

            TransportStreamID =
                (section[3] << 8) |
                 section[4];

            Version =
                (section[5] & 0x3E) >> 1;

            int offset = 8;
            // Entries are four bytes long and run from offset 8 up to the CRC; for example,
            // sectionLength 13 gives end 12, which is one entry at bytes 8 to 11.
            int end = 3 + sectionLength - 4;

            while (offset + 4 <= end)
            {
                int programNumber =
                    (section[offset] << 8) |
                     section[offset + 1];

                int pmtPID =
                    ((section[offset + 2] & 0x1F) << 8) |
                     section[offset + 3];

                // Program number 0 carries the network PID, not a PMT, so it is skipped.
                if (programNumber == 0)
                {
                    offset += 4;
                    continue;
                }

                if (programNumber == serviceID)
                {
                    PMTPID = pmtPID;
                    return true;
                }

                offset += 4;
            }

            return false;
        }
    }
}
