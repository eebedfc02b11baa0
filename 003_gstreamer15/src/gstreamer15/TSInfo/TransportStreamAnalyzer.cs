/*
 * Analyses a transport stream for one service. Each buffer goes first to the continuity-counter
 * detector, then is split into packets that update per-PID counters, bitrate counters and, for
 * table PIDs, the section assembler. Completed sections drive the chain PAT, then PMT PID, then
 * PMT, then service PIDs; the SDT supplies the service details. A parsed PMT also rebuilds the set
 * of PIDs the CC detector monitors. Statistics are refreshed after every buffer, while InfoUpdated
 * and StatisticsUpdated fire at most about once a second.
 */
using System;
using System.Collections.Generic;
using gstreamer15.ContinuityCounter;
using gstreamer15.TSInfo;

namespace gstreamer15.TSInfo
{
    public class TransportStreamAnalyzer
    {

        private readonly SectionAssembler _sectionAssembler;
        private readonly PATParser _pat;
        private readonly PMTParser _pmt;
        private readonly SDTParser _sdt;
        private readonly ContinuityCounterDetector _cc;

        public event Action<TransportStreamInfo> InfoUpdated;
        public event Action<AnalyzerStatistics> StatisticsUpdated;
        public event Action<IReadOnlyDictionary<int, ContinuityCounterDetector.PIDStatistics>> PIDStatisticsUpdated;

        private readonly AnalyzerStatistics _statistics = new AnalyzerStatistics();

        public AnalyzerStatistics Statistics { get { return _statistics; } }

        /// <summary>
        /// Exposes the live dictionary, so readers see entries change as packets arrive.
        /// </summary>
        public IReadOnlyDictionary<int, PIDInfo> PIDTable => _pidTable;

        public TransportStreamInfo Info { get { return _info; } }

        /// <summary>
        /// Starts at construction time, so the first event pair comes no sooner than about a second
        /// after the analyzer is created.
        /// </summary>
        private DateTime _lastEvent = DateTime.UtcNow;
        private readonly BitrateCounter _tsBitrate = new BitrateCounter();
        private readonly BitrateCounter _serviceBitrate =
                      new BitrateCounter();

        private readonly BitrateCounter _videoBitrate =
                      new BitrateCounter();

        private readonly BitrateCounter _audioBitrate =
                      new BitrateCounter();

        /// <summary>
        /// Program number looked up in the PAT and the SDT; Reset keeps it.
        /// </summary>
        private int _serviceID;

        private readonly Dictionary<int, PIDInfo> _pidTable =
            new Dictionary<int, PIDInfo>();

        /// <summary>
        /// PIDs counted toward the service bitrate. The set is empty until the first PMT is parsed,
        /// so earlier packets count only toward the total.
        /// </summary>
        private readonly HashSet<int> _servicePids =
            new HashSet<int>();

        private readonly TransportStreamInfo _info =
            new TransportStreamInfo();

        /// <summary>
        /// Sections reach SectionCompleted synchronously from inside ProcessPacket through this
        /// subscription.
        /// </summary>
        public TransportStreamAnalyzer(int serviceID)
        {
            _serviceID = serviceID;

            _sectionAssembler = new SectionAssembler();
            _pat = new PATParser();
            _pmt = new PMTParser();
            _sdt = new SDTParser();
            _cc = new ContinuityCounterDetector();

            _sectionAssembler.SectionCompleted += SectionCompleted;
        }

        /// <summary>
        /// Entries are created on first sight of a PID and kept until Reset.
        /// </summary>
        private PIDInfo GetPID(int pid)
        {
            PIDInfo info;

            if (!_pidTable.TryGetValue(pid, out info))
            {
                info = new PIDInfo();
                info.PID = pid;
                _pidTable.Add(pid, info);
            }

            return info;
        }



        /// <summary>
        /// Clears all analysis state, including the PMT PID, so a PAT must arrive before PMT
        /// sections are assembled again. _info.Reset sets ServiceID to -1 and gives _info a new
        /// ServiceInfo, detached from the SDT parser's object. The parsers are not reset here.
        /// </summary>
        public void Reset()
        {
            _pidTable.Clear();
            _servicePids.Clear();
            _tsBitrate.Reset();
            _serviceBitrate.Reset();
            _videoBitrate.Reset();
            _audioBitrate.Reset();
            _cc.Reset();
            _info.Reset();
            _statistics.Reset();
            _sectionAssembler.Reset();
        }
        public void ProcessBuffer(byte[] buffer)
        {
            ProcessBuffer(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Packets are taken from offset in whole packet steps; a trailing partial packet is
        /// dropped rather than kept for the next call.
        /// </summary>
        public void ProcessBuffer(byte[] buffer, int offset, int length)
        {
            if (buffer == null)
                return;

            if (length <= 0)
                return;


            // The CC detector sees the whole buffer before per-packet processing, so a PMT parsed
            // in this buffer changes its PID filter only for later buffers.
            _cc.ProcessBuffer(buffer, offset, length);

            int end = offset + length;

            for (int pos = offset; pos + TSConstants.TS_PACKET_SIZE <= end; pos += TSConstants.TS_PACKET_SIZE)
            {
                ProcessPacket(buffer, pos);
            }

            // Runs for every buffer, so Statistics stays current between the throttled events.
            UpdateStatistics();

            // =================================================
            // TIME SPACING FOR UI EVENTS
            // =================================================

            if ((DateTime.UtcNow - _lastEvent).TotalMilliseconds >= 999)
            {
                // Timing depends on buffer arrival: no events fire while no buffers come in. A 999
                // ms gap gives about one event pair per second.
                _lastEvent = DateTime.UtcNow;

                RaiseInfoUpdated();
                RaiseStatisticsUpdated();
            }
        }



        /// <summary>
        /// A packet without the sync byte is counted and skipped. No realignment is tried, so a
        /// misaligned buffer counts every packet as a sync error.
        /// </summary>
        private void ProcessPacket(byte[] packet, int offset)
        {
            if (packet[offset] != TSConstants.SYNC_BYTE)
            {
                _statistics.SyncByteErrors++;
                return;
            }

            byte b1 = packet[offset + 1];
            byte b2 = packet[offset + 2];
            byte b3 = packet[offset + 3];

            int pid = ((b1 & 0x1F) << 8) | b2;

            // adaptation_field_control: 1 payload only, 2 adaptation field only, 3 both.
            int adaptationField = (b3 >> 4) & 0x03;

            // The type is recomputed on every packet, so a PID takes on its role as soon as the
            // PAT and PMT have been parsed.
            PIDInfo info = GetPID(pid);

            // =====================================================
            // UPDATE TYPE
            // =====================================================

            UpdatePIDType(info);

            // =====================================================
            // UPDATE COUNTERS
            // =====================================================

            info.PacketCount++;
            info.Bytes += TSConstants.TS_PACKET_SIZE;

            // UpdateStatistics replaces this count with the CC detector's total at the end of each
            // buffer.
            _statistics.TotalPackets++;

            _tsBitrate.AddPacket();

            if (_servicePids.Contains(pid))
            {
                _serviceBitrate.AddPacket();
                _statistics.ServicePackets++;
            }

            // VideoPID stays -1 until a PMT names a video stream, and -1 never matches a 13-bit
            // PID.
            if (pid == _info.VideoPID)
            {
                _videoBitrate.AddPacket();
                _statistics.VideoPackets++;
            }

            // The audio list is searched on every packet; it holds only the PMT's audio PIDs.
            if (_info.AudioPIDs.Contains(pid))
            {
                _audioBitrate.AddPacket();
                _statistics.AudioPackets++;
            }

            // =====================================================
            // SECTIONS
            // =====================================================

            switch (pid)
            {
                // Fixed table PIDs always go to the assembler. Only PAT, PMT and SDT sections are
                // used; the others are assembled and then dropped.
                case TSConstants.PAT_PID:
                case TSConstants.CAT_PID:
                case TSConstants.NIT_PID:
                case TSConstants.SDT_PID:
                case TSConstants.EIT_PID:
                    _sectionAssembler.ProcessPacket(packet, offset);
                    break;

                default:

                    // The PMT PID is known only after a PAT section is parsed; until then PMT
                    // packets are only counted.
                    if (pid == _info.PMTPID)
                    {
                        _sectionAssembler.ProcessPacket(packet, offset);
                    }
                    break;
            }



            // =====================================================
            // ADAPTATION
            // =====================================================

            if (adaptationField == 1 || adaptationField == 3)
                info.PayloadPackets++;

            // Payload and adaptation-only counts are independent; reserved value 0 adds to
            // neither.
            if (adaptationField == 2)
                info.AdaptationOnlyPackets++;

            // =====================================================
            // SCRAMBLING
            // =====================================================

            int transportScrambling = (b3 >> 6) & 0x03;

            // Any nonzero scrambling control value counts as scrambled.
            if (transportScrambling != 0)
                info.ScrambledPackets++;

            info.LastSeen = DateTime.UtcNow;
        }

        /// <summary>
        /// Dispatches completed sections by PID. A PID matching none of the branches, such as CAT,
        /// NIT or EIT, is ignored.
        /// </summary>
        private void SectionCompleted(
            int pid,
            byte[] section,
            int length)
        {
            // =====================================================
            // PAT
            // =====================================================

            if (pid == TSConstants.PAT_PID)
            {
                // A successful PAT parse sets the PMT PID, which later packets are routed and
                // typed by.
                if (_pat.ParseSection(section, length, _serviceID))
                {
                    _info.PMTPID = _pat.PMTPID;
                }
            }

            // =====================================================
            // PMT
            // =====================================================

            else if (pid == _info.PMTPID)
            {
                // Order matters: CopyPMTInformation fills _info before UpdateServicePIDList reads
                // it, and the CC monitoring set is then rebuilt from the new list plus the PAT and
                // SDT PIDs.
                if (_pmt.ParseSection(section, length))
                {
                    CopyPMTInformation();
                    UpdateServicePIDList();
                    _cc.ClearPIDFilter();

                    foreach (var x in _servicePids)
                    {
                        _cc.AddMonitoredPid(x);
                    }

                    _cc.AddMonitoredPid(TSConstants.PAT_PID);
                    _cc.AddMonitoredPid(TSConstants.SDT_PID);
                }
            }

            // =====================================================
            // SDT
            // =====================================================

            else if (pid == TSConstants.SDT_PID)
            {
                if (_sdt.ParseSection(section, length, _serviceID))
                {
                    // After this, _info.Service and the parser's Service are the same object, so
                    // each later match updates it in place.
                    _info.Service = _sdt.Service;
                }
            }
        }

        /// <summary>
        /// Copies the parser's PID lists and codec names into _info. The lists are cleared and
        /// refilled in place, so handlers holding them see the changes.
        /// </summary>
        private void CopyPMTInformation()
        {
            _info.PCRPID = _pmt.PCRPID;

            _info.VideoPID = _pmt.VideoPID;

            _info.AudioPIDs.Clear();
            _info.AudioPIDs.AddRange(_pmt.AudioPIDs);

            _info.SubtitlePIDs.Clear();
            _info.SubtitlePIDs.AddRange(_pmt.SubtitlePIDs);

            _info.TeletextPID = _pmt.TeletextPID;

            // =================================================
            // CODECS
            // =================================================

            _info.VideoCodec = "";

            _info.AudioCodecs.Clear();

            foreach (var stream in _pmt.Streams)
            {
                if (stream.IsVideo)
                {
                    // With several video streams, the last one's codec is kept, while VideoPID is
                    // the first video PID the parser saw.
                    _info.VideoCodec = stream.Codec;
                }

                if (stream.IsAudio)
                {
                    // One entry per audio stream in PMT order; repeated codec names are kept.
                    _info.AudioCodecs.Add(stream.Codec);
                }
            }
        }

        /// <summary>
        /// Rebuilds the service PID set from _info. A HashSet is used, so a PCR carried on the
        /// video PID counts only once.
        /// </summary>
        private void UpdateServicePIDList()
        {
            _servicePids.Clear();

            // ROUTING
            _servicePids.Add(TSConstants.PAT_PID);
            _servicePids.Add(TSConstants.SDT_PID);

            // SERVICE
            _servicePids.Add(_info.PMTPID);

            // PCR
            _servicePids.Add(_info.PCRPID);

            // VIDEO
            if (_info.VideoPID >= 0)
                _servicePids.Add(_info.VideoPID);

            // AUDIO

            foreach (int pid in _info.AudioPIDs)
                _servicePids.Add(pid);

            // SUBTITLE

            foreach (int pid in _info.SubtitlePIDs)
                _servicePids.Add(pid);

            // TELETEXT

            if (_info.TeletextPID >= 0)
                _servicePids.Add(_info.TeletextPID);
        }

        private void RaiseInfoUpdated()
        {
            InfoUpdated?.Invoke(_info);
        }

        private void RaiseStatisticsUpdated()
        {
            StatisticsUpdated?.Invoke(_statistics);
        }

        private void UpdateStatistics()
        {
            // BITRATE
            _statistics.TSBitrateMbps = _tsBitrate.Mbps;
            _statistics.ServiceBitrateMbps = _serviceBitrate.Mbps;
            _statistics.VideoBitrateMbps = _videoBitrate.Mbps;
            _statistics.AudioBitrateMbps = _audioBitrate.Mbps;

            // CONTINUITY COUNTER

            var cc = _cc.GetResult();

            _statistics.TotalPackets = cc.TotalPackets;
            _statistics.LostPackets = cc.LostPackets;
            _statistics.DuplicatePackets = cc.DuplicatePackets;
            _statistics.TEIErrors = cc.TEIErrors;
            _statistics.CCErrors = cc.ErrorPackets;

            _statistics.LastUpdated = DateTime.UtcNow;
        }

        /// <summary>
        /// Fixed table PIDs are checked first, then roles from the PMT. The first match wins, so a
        /// PCR carried on the video PID is typed PCR. A PID matching nothing keeps its previous
        /// Type.
        /// </summary>
        private void UpdatePIDType(PIDInfo pid)
        {
            if (pid.PID == TSConstants.PAT_PID)
            {
                pid.Type = PIDType.PAT;
                return;
            }

            if (pid.PID == TSConstants.CAT_PID)
            {
                pid.Type = PIDType.CAT;
                return;
            }

            if (pid.PID == TSConstants.NIT_PID)
            {
                pid.Type = PIDType.NIT;
                return;
            }

            if (pid.PID == TSConstants.SDT_PID)
            {
                pid.Type = PIDType.SDT;
                return;
            }

            if (pid.PID == TSConstants.EIT_PID)
            {
                pid.Type = PIDType.EIT;
                return;
            }

            if (pid.PID == TSConstants.TDT_PID)
            {
                pid.Type = PIDType.TDT;
                return;
            }

            if (pid.PID == TSConstants.NULL_PID)
            {
                pid.Type = PIDType.Null;
                return;
            }

            if (pid.PID == _info.PMTPID)
            {
                pid.Type = PIDType.PMT;
                return;
            }

            if (pid.PID == _info.PCRPID)
            {
                pid.Type = PIDType.PCR;
                return;
            }

            if (pid.PID == _info.VideoPID)
            {
                pid.Type = PIDType.Video;
                return;
            }

            if (_info.AudioPIDs.Contains(pid.PID))
            {
                pid.Type = PIDType.Audio;
                return;
            }

            if (_info.SubtitlePIDs.Contains(pid.PID))
            {
                pid.Type = PIDType.Subtitle;
                return;
            }

            if (pid.PID == _info.TeletextPID)
            {
                pid.Type = PIDType.Teletext;
                return;
            }
        }
    }
}
