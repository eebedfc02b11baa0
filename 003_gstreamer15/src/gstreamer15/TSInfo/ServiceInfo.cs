/*
 * Service details taken from a matching SDT entry; Found marks that a match was parsed.
 */
namespace gstreamer15.TSInfo
{
    public class ServiceInfo
    {
        public string ServiceName = "";

        public string ProviderName = "";

        public ushort ServiceID;

        public byte ServiceType;

        public bool FreeCAMode;

        public byte RunningStatus;

        public bool Found;
    }
}
