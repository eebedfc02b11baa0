/*
 * Converts a DVB text field to a string by reading its first byte as a character-table selector. A
 * printable first byte means there is no selector. Known selectors pick an ISO-8859 code page or
 * UTF-8 and are skipped, and anything else falls back to Latin-1.
 */
using System;
using System.Text;

namespace gstreamer15.TSInfo
{
    public static class DVBTextDecoder
    {
        public static string Decode(byte[] data, int offset, int length)
        {
            if (data == null || length <= 0)
                return "";

            // Plain ASCII / Latin1
            if (data[offset] >= 0x20)
            {
                // Only this branch strips trailing NUL characters; the selector branches return
                // them as decoded.
                return Encoding.GetEncoding(28591)
                    .GetString(data, offset, length)
                    .TrimEnd('\0');
            }

            switch (data[offset])
            {
                case 0x01:
                    return Encoding.GetEncoding(28595)
                        .GetString(data, offset + 1, length - 1);

                case 0x02:
                    return Encoding.GetEncoding(28596)
                        .GetString(data, offset + 1, length - 1);

                case 0x03:
                    return Encoding.GetEncoding(28597)
                        .GetString(data, offset + 1, length - 1);

                case 0x04:
                    return Encoding.GetEncoding(28598)
                        .GetString(data, offset + 1, length - 1);

                case 0x05:
                    return Encoding.GetEncoding(28599)
                        .GetString(data, offset + 1, length - 1);

                case 0x15:
                    return Encoding.UTF8
                        .GetString(data, offset + 1, length - 1);
            }

            // Unlisted selectors below 0x20 are decoded along with the text, so the selector byte
            // stays in the result as a control character.
            return Encoding.GetEncoding(28591)
                .GetString(data, offset, length);
        }
    }
}
