/*
 * Looks up one service in a Service Description Table section and records its id, running status,
 * free-CA flag, provider name and service name in Service. ParseSection checks the table id and
 * the declared length, walks the service loop to the entry with the requested id, reads that
 * entry's descriptors and returns true. Any other outcome returns false and leaves Service
 * unchanged. ParseServiceDescriptor decodes the two length-prefixed names with DVBTextDecoder.
 * Service is one reused object, so fields a section does not supply keep earlier values.
 */
namespace gstreamer15.TSInfo
{
    public class SDTParser
    {

        /// <summary>
        /// Shared by reference: TransportStreamAnalyzer puts this same object into its info, so
        /// later matches update that info in place.
        /// </summary>
        public ServiceInfo Service { get; } = new ServiceInfo();

        /// <summary>
        /// Table ids 0x42 and 0x46 are the SDT for the actual and for another transport stream.
        /// Both are accepted, so a matching service id from either one fills Service.
        /// </summary>
        public bool ParseSection(
            byte[] section,
            int length,
            int serviceID)
        {
            if (section == null)
                return false;

            // length is clipped to the array so later bounds checks can rely on it.
            if (length > section.Length)
                length = section.Length;

            // =====================================================
            // MINIMUM SDT SECTION SIZE
            // =====================================================

            if (length < 11)
                return false;

            // =====================================================
            // TABLE ID
            // =====================================================

            if (section[0] != 0x42 &&
                section[0] != 0x46)
                return false;

            // =====================================================
            // SECTION LENGTH
            // =====================================================

            int sectionLength =
                ((section[1] & 0x0F) << 8) |
                 section[2];

            // section_length counts from byte 3, so the whole section is 3 plus that value and
            // must fit within length.
            if (3 + sectionLength > length)
                return false;

            // The service loop ends before the 4-byte CRC.
            int end = 3 + sectionLength - 4;

            // The service loop starts after the 11-byte fixed part: the 3-byte table header, 5
            // bytes of transport_stream_id, version and section numbers, 2 bytes of
            // original_network_id and 1 reserved byte.
            int offset = 11;

            // =====================================================
            // SERVICE LIST
            // =====================================================

            while (offset + 5 <= end)
            {
                // =================================================
                // SERVICE ID
                // =================================================

                int currentServiceID =
                    (section[offset] << 8) |
                    section[offset + 1];

                // =================================================
                // RUNNING STATUS
                // =================================================

                byte runningStatus =
                    (byte)((section[offset + 3] >> 5) & 0x07);

                // =================================================
                // FREE CA MODE
                // =================================================

                bool freeCAMode =
                    (section[offset + 3] & 0x10) != 0;

                // =================================================
                // DESCRIPTORS LENGTH
                // =================================================

                int descriptorsLength =
                    ((section[offset + 3] & 0x0F) << 8) |
                     section[offset + 4];

                // =================================================
                // MATCH REQUESTED SERVICE
                // =================================================

                if (currentServiceID == serviceID)
                {
                    // Running status and free-CA mode come from the top 4 bits of the entry's
                    // fourth byte; the low 4 bits begin the descriptor loop length.
                    Service.ServiceID =
                        (ushort)currentServiceID;

                    Service.RunningStatus = runningStatus;

                    Service.FreeCAMode = freeCAMode;

                    // The descriptor loop length is trimmed to the loop end.
                    ParseDescriptors(
                        section,
                        offset + 5,
                        System.Math.Min(descriptorsLength, end - (offset + 5)));

                    // Found is set even when no service descriptor is present; the names then keep
                    // earlier values.
                    Service.Found = true;

                    return true;
                }

                // =================================================
                // NEXT ENTRY
                // =================================================

                offset += 5 + descriptorsLength;
            }

            // A section without the requested service returns false, so multi-section SDTs are
            // matched one section at a time.
            return false;
        }

        // =====================================================
        // PARSE DESCRIPTORS
        // =====================================================

        private void ParseDescriptors(
            byte[] data,
            int offset,
            int length)
        {
            // The body of each descriptor must end by this bound.
            int end = offset + length;

            while (offset + 2 <= end)
            {
                byte tag = data[offset];

                // A single byte, so each descriptor body is at most 255 bytes.
                byte descriptorLength = data[offset + 1];

                // =========================================
                // INVALID DESCRIPTOR
                // =========================================

                if (offset + 2 + descriptorLength > end)
                    return;

                // Only the service descriptor (0x48) is used; other tags are skipped by their
                // length.
                switch (tag)
                {
                    // =========================================
                    // SERVICE DESCRIPTOR
                    // =========================================

                    case 0x48:

                        ParseServiceDescriptor(
                            data,
                            offset + 2,
                            descriptorLength);

                        break;
                }

                offset += 2 + descriptorLength;
            }
        }

        // =====================================================
        // SERVICE DESCRIPTOR
        // =====================================================

        private void ParseServiceDescriptor(
            byte[] data,
            int offset,
            int length)
        {
            // The body needs at least the service_type byte and the two name length bytes.
            if (length < 3)
                return;

            int end = offset + length;

            int o = offset;

            // ===================================================
            // SERVICE TYPE
            // ===================================================

            Service.ServiceType = data[o++];

            // ===================================================
            // PROVIDER NAME
            // ===================================================

            int providerLength = data[o++];

            // Uses >= because the service-name length byte must still follow the provider name.
            // With a body length of 3 and an empty provider, o is offset+2 and end is offset+3, so
            // parsing continues. ServiceType is already set when this returns early.
            if (o + providerLength >= end)
                return;

            if (providerLength > 0)
            {
                // Text decoding, including any character-set prefix, is left to DVBTextDecoder.
                Service.ProviderName =
                    DVBTextDecoder.Decode(
                        data,
                        o,
                        providerLength);

                o += providerLength;
            }

            // ===================================================
            // SERVICE NAME
            // ===================================================

            int serviceLength = data[o++];

            // Uses > because the service name may end exactly at the end of the descriptor.
            if (o + serviceLength > end)
                return;

            // An empty name leaves the previous ServiceName in place.
            if (serviceLength > 0)
            {
                Service.ServiceName =
                    DVBTextDecoder.Decode(
                        data,
                        o,
                        serviceLength);
            }
        }
    }
}
