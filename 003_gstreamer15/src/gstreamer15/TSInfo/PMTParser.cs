/*
 * Parses one complete Program Map Table section (table id 0x02) into a list of elementary streams,
 * with summary PIDs for video, audio, subtitles, teletext and PCR. ParseSection validates the
 * header, skips the program-level descriptors, then walks the stream loop up to the trailing 4 CRC
 * bytes. Each entry is classified by stream_type. For private and audio entries, codec and role
 * are then refined from their descriptors. A successful parse replaces the stream results of the
 * previous one. PMTParsed stays true until Reset.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace gstreamer15.TSInfo
{
    public class PMTParser
    {
        public List<PMTStreamInfo> Streams { get; }
            = new List<PMTStreamInfo>();

        /// <summary>
        /// -1 means no section has been parsed since construction or Reset.
        /// </summary>
        public int ProgramNumber { get; private set; } = -1;
        public int Version { get; private set; } = -1;
        public int PCRPID { get; private set; } = -1;

        /// <summary>
        /// Holds the first video entry in section order; later video entries appear only in
        /// Streams.
        /// </summary>
        public int VideoPID { get; private set; } = -1;

        public List<int> AudioPIDs { get; }
            = new List<int>();

        public List<int> SubtitlePIDs { get; }
            = new List<int>();

        public int TeletextPID { get; private set; } = -1;

        public bool PMTParsed { get; private set; }

        /// <summary>
        /// Maps PID to stream_type from the last parsed section; if a PID appears twice, the later
        /// entry wins.
        /// </summary>
        private readonly Dictionary<int, byte> _streamTypes =
            new Dictionary<int, byte>();

        public void Reset()
        {
            ProgramNumber = -1;
            Version = -1;

            PMTParsed = false;

            PCRPID = -1;

            VideoPID = -1;

            TeletextPID = -1;

            Streams.Clear();

            _streamTypes.Clear();

            AudioPIDs.Clear();

            SubtitlePIDs.Clear();
        }

        /// <summary>
        /// Returns 0 for a PID that was not in the last parsed section.
        /// </summary>
        public byte GetStreamType(int pid)
        {
            byte type;
            if (_streamTypes.TryGetValue(pid, out type))
                return type;

            return 0;
        }

        /// <summary>
        /// Gives a display name for a stream_type. Type 0x10 is treated as video by ParseSection
        /// but is named "Unknown" here. "Private" entries may be renamed later from their
        /// descriptors.
        /// </summary>
        private string GetCodec(byte streamType)
        {
            switch (streamType)
            {
                case 0x01:
                case 0x02:
                    return "MPEG2 Video";

                case 0x1B:
                    return "H264";

                case 0x24:
                    return "HEVC";

                case 0x33:
                    return "VVC";

                case 0x03:
                case 0x04:
                    return "MPEG Audio";

                case 0x0F:
                    return "AAC";

                case 0x11:
                    return "AAC LATM";

                case 0x81:
                    return "AC3";

                case 0x87:
                    return "EAC3";

                case 0x06:
                    return "Private";

                case 0x86:
                    return "SCTE35";
            }

            return "Unknown";
        }
        /// <summary>
        /// Returns false without changing earlier results when the section is null, under 16 bytes,
        /// not table 0x02, or shorter than its declared length; length is first clipped to the
        /// array size.
        /// </summary>
        public bool ParseSection( byte[] section, int length)
        {
            if (section == null)
                return false;

            if (length > section.Length)
                length = section.Length;

            // 16 bytes is the 12-byte fixed header plus the 4-byte CRC, which is a PMT with no
            // program info and no streams.
            if (length < 16)
                return false;

            if (section[0] != 0x02)
                return false;

            // section_length counts the bytes after byte 2, so the whole section is 3 plus that
            // value. For example, bytes 0xB0 0x17 give 23, so the section is 26 bytes.
            int declaredLength =
                3 + (((section[1] & 0x0F) << 8) |
                       section[2]);

            if (declaredLength > length)
                return false;

            // Lists are cleared only after validation passes, so a rejected section leaves the
            // previous results intact.
            Streams.Clear();

            _streamTypes.Clear();

            AudioPIDs.Clear();

            SubtitlePIDs.Clear();

            VideoPID = -1;

            TeletextPID = -1;

            ProgramNumber =
                (section[3] << 8) |
                section[4];

            // Takes the 5-bit version_number above the current_next_indicator bit.
            Version =
                (section[5] >> 1) & 0x1F;

            // The PCR PID is the low 13 bits of bytes 8 and 9.
            PCRPID =
                ((section[8] & 0x1F) << 8) |
                 section[9];

            int programInfoLength =
                ((section[10] & 0x0F) << 8) |
                  section[11];

            // Program-level descriptors are skipped. If their length runs past the loop end, no
            // stream entries are read.
            int offset = 12 + programInfoLength;

            int sectionLength =
                ((section[1] & 0x0F) << 8) |
                  section[2];

            // The loop area stops before the CRC. With section_length 23 and no program info, end
            // is 22, which leaves room for exactly two 5-byte entries without descriptors, at
            // offsets 12 and 17.
            int end = 3 + sectionLength - 4;

            // Each entry needs its 5-byte header inside the loop area. An oversized esInfoLength
            // pushes offset past end, and the loop stops.
            while (offset + 5 <= end)
            {
                byte streamType =
                    section[offset];

                int pid =
                    ((section[offset + 1] & 0x1F) << 8) |
                     section[offset + 2];

                int esInfoLength =
                    ((section[offset + 3] & 0x0F) << 8) |
                     section[offset + 4];

                PMTStreamInfo stream =
                    new PMTStreamInfo();

                stream.PID = pid;
                stream.StreamType = streamType;

                stream.Codec =
                    GetCodec(streamType);

                // Flags the entry whose PID carries the PCR; several entries can share it.
                stream.IsPCR =
                    (pid == PCRPID);

                _streamTypes[pid] =
                    streamType;

                // ====================================
                // VIDEO
                // ====================================

                switch (streamType)
                {
                    // Video types; 0x10 is included here although GetCodec does not name it.
                    case 0x01:
                    case 0x02:
                    case 0x10:
                    case 0x1B:
                    case 0x24:
                    case 0x33:

                        stream.IsVideo = true;

                        // Only the first video PID is kept.
                        if (VideoPID < 0)
                            VideoPID = pid;

                        break;
                }

                // ====================================
                // AUDIO
                // ====================================

                switch (streamType)
                {
                    case 0x03:
                    case 0x04:
                    case 0x0F:
                    case 0x11:
                    case 0x81:
                    case 0x87:

                        stream.IsAudio = true;

                        // Kept unique because the descriptor cases below can add the same PID
                        // again.
                        if (!AudioPIDs.Contains(pid))
                            AudioPIDs.Add(pid);

                        break;
                }

                // ====================================
                // PRIVATE AND AUDIO
                // ====================================

                if (streamType == 0x06 || stream.IsAudio)
                {
                    // Only private (0x06) and already recognised audio entries have their
                    // descriptors read, so descriptors on video or other entries are ignored. The
                    // length is trimmed to the loop end.
                    ParseDescriptors(
                        section,
                        offset + 5,
                        Math.Min(esInfoLength, end - (offset + 5)),
                        stream);
                }

                Streams.Add(stream);

                // Moves past the 5-byte entry header and its descriptors.
                offset += 5 + esInfoLength;
            }

            // PMTParsed is set even when the loop found no streams.
            PMTParsed = true;

            return true;
        }

        // ============================================================
        // DESCRIPTORS
        // ============================================================

        private void ParseDescriptors(
            byte[] section,
            int offset,
            int length,
            PMTStreamInfo stream)
        {
            // Descriptors are read as tag, length and body up to this bound.
            int end = offset + length;

            while (offset + 2 <= end)
            {
                byte tag =
                    section[offset];

                int descriptorLength =
                    section[offset + 1];

                // A descriptor whose body would cross the bound stops parsing; changes from
                // earlier descriptors stay applied.
                if (offset + 2 + descriptorLength > end)
                    return;

                switch (tag)
                {
                    // =================================
                    // ISO 639 LANGUAGE
                    // =================================

                    case 0x0A:

                        // Keeps the first three bytes as the language code, so only the first
                        // language listed is used. A later 0x0A descriptor overwrites it.
                        if (descriptorLength >= 3)
                        {
                            string lang =
                                Encoding.ASCII.GetString(
                                    section,
                                    offset + 2,
                                    3);

                            stream.Language = lang;
                        }

                        break;

                    // =================================
                    // REGISTRATION
                    // =================================

                    case 0x05:

                        // Registration format identifiers "AC-3" and "EAC3" mark the entry as
                        // audio. This lets a private 0x06 entry join AudioPIDs after the
                        // stream_type switches have already run.
                        if (descriptorLength >= 4)
                        {
                            string fmt =
                                Encoding.ASCII.GetString(
                                    section,
                                    offset + 2,
                                    4);

                            if (fmt == "AC-3")
                            {
                                stream.Codec = "AC3";
                                stream.IsAudio = true;

                                if (!AudioPIDs.Contains(stream.PID))
                                    AudioPIDs.Add(stream.PID);
                            }
                            else if (fmt == "EAC3")
                            {
                                stream.Codec = "EAC3";
                                stream.IsAudio = true;

                                if (!AudioPIDs.Contains(stream.PID))
                                    AudioPIDs.Add(stream.PID);
                            }
                        }

                        break;
                        // =================================
                        // TELETEXT
                        // =================================

                        case 0x56:

                        // A teletext descriptor on a later entry replaces TeletextPID, so the last
                        // teletext entry in the section wins.
                        stream.IsTeletext = true;

                        stream.Codec = "Teletext";

                        TeletextPID = stream.PID;

                        break;

                    // =================================
                    // SUBTITLE
                    // =================================

                    case 0x59:

                        // Several subtitle entries can be collected, unlike teletext.
                        stream.IsSubtitle = true;

                        stream.Codec = "DVB Subtitle";

                        if (!SubtitlePIDs.Contains(stream.PID))
                            SubtitlePIDs.Add(stream.PID);

                        break;

                    // =================================
                    // AC3
                    // =================================

                    case 0x6A:

                        // The AC-3 descriptor overrides the codec name whatever the stream_type
                        // was.
                        stream.IsAudio = true;

                        stream.Codec = "AC3";

                        if (!AudioPIDs.Contains(stream.PID))
                            AudioPIDs.Add(stream.PID);

                        break;

                    // =================================
                    // EAC3
                    // =================================

                    case 0x7A:

                        stream.IsAudio = true;

                        stream.Codec = "EAC3";

                        if (!AudioPIDs.Contains(stream.PID))
                            AudioPIDs.Add(stream.PID);

                        break;

                    // =================================
                    // DVB AAC
                    // =================================

                    case 0x7C:

                        // The name changes only while the entry is still "Private", so entries
                        // typed as AAC or AAC LATM keep their own names.
                        stream.IsAudio = true;

                        if (stream.Codec == "Private")
                            stream.Codec = "AAC";

                        if (!AudioPIDs.Contains(stream.PID))
                            AudioPIDs.Add(stream.PID);

                        break;

                    // =================================
                    // DATA BROADCAST
                    // =================================

                    case 0x64:

                        // Only the codec label changes here.
                        stream.Codec = "Data Broadcast";

                        break;

                    // =================================
                    // SCTE35 (cue identifier)
                    // =================================

                    case 0x8A:

                        // Reached only for private or audio entries. A 0x86 entry is never passed
                        // here and keeps "SCTE35" from GetCodec.
                        stream.Codec = "SCTE-35";

                        break;
                }

                // Moves past the 2-byte descriptor header and its body.
                offset += 2 + descriptorLength;
            }
        }
    }
}
