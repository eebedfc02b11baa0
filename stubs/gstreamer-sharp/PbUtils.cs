// Stand-in for the GStreamer C# binding (gstreamer-sharp): hands on to Debian's GStreamer 1.22.
// This file: Gst.PbUtils (GstDiscoverer and its info objects from libgstpbutils).
using System;
using N = Gst.Native;

namespace Gst.PbUtils
{
    public enum DiscovererResult { Ok = 0, UriInvalid = 1, Error = 2, Timeout = 3, Busy = 4, MissingPlugins = 5 }

    public delegate void DiscoveredHandler(object o, DiscoveredArgs args);

    public class DiscoveredArgs : EventArgs
    {
        public DiscovererInfo Info { get; internal set; }
        /// <summary>The native GError* (valid during the handler).</summary>
        public IntPtr Error { get; internal set; }
    }

    public static class Global
    {
        public static string PbUtilsGetCodecDescription(Caps caps) => N.Str(N.gst_pb_utils_get_codec_description(caps.Handle), true);
    }

    public class Discoverer : GLib.Object
    {
        static readonly N.Signal3 discovered = (d, info, err, data) => Callbacks.Guard(() =>
        {
            var self = (Discoverer)Wrap(d, false);
            self.onDiscovered?.Invoke(self, new DiscoveredArgs { Info = (DiscovererInfo)Wrap(info, false), Error = err });
        }, 0);
        static readonly N.Signal1 finished = (d, data) => Callbacks.Guard(() =>
        {
            var self = (Discoverer)Wrap(d, false);
            self.onFinished?.Invoke(self, EventArgs.Empty);
        }, 0);

        DiscoveredHandler onDiscovered;
        EventHandler onFinished;

        internal Discoverer(IntPtr raw) : base(raw)
        {
            Callbacks.Connect(raw, "discovered", discovered);
            Callbacks.Connect(raw, "finished", finished);
        }

        public Discoverer(ulong timeout) : this(New(timeout)) { }

        static IntPtr New(ulong timeout)
        {
            IntPtr d = N.gst_discoverer_new(timeout, out IntPtr err);
            if (d == IntPtr.Zero) throw new GLib.GException(err);
            return d;
        }

        public event DiscoveredHandler Discovered { add => onDiscovered += value; remove => onDiscovered -= value; }
        public event EventHandler Finished { add => onFinished += value; remove => onFinished -= value; }

        /// <summary>Results arrive from the default main context (the code's GLib.MainLoop).</summary>
        public void Start() => N.gst_discoverer_start(Handle);
        public void Stop() => N.gst_discoverer_stop(Handle);
        public bool DiscoverUriAsync(string uri) => N.gst_discoverer_discover_uri_async(Handle, uri);
    }

    public class DiscovererInfo : GLib.Object
    {
        internal DiscovererInfo(IntPtr raw) : base(raw) { }

        public DiscovererResult Result => (DiscovererResult)N.gst_discoverer_info_get_result(Handle);
        public string Uri => N.Str(N.gst_discoverer_info_get_uri(Handle));
        public ulong Duration => N.gst_discoverer_info_get_duration(Handle);
        public bool Seekable => N.gst_discoverer_info_get_seekable(Handle);

        public Structure Misc
        {
            get
            {
                IntPtr s = N.gst_discoverer_info_get_misc(Handle);
                return s == IntPtr.Zero ? null : new Structure(s, this);
            }
        }

        public TagList Tags
        {
            get
            {
                IntPtr t = N.gst_discoverer_info_get_tags(Handle);
                return t == IntPtr.Zero ? null : new TagList(t, this);
            }
        }

        public DiscovererStreamInfo StreamInfo => Wrap(N.gst_discoverer_info_get_stream_info(Handle), true) as DiscovererStreamInfo;
        public DiscovererStreamInfo[] VideoStreams => N.List<DiscovererStreamInfo>(N.gst_discoverer_info_get_video_streams(Handle));
    }

    public class DiscovererStreamInfo : GLib.Object
    {
        internal DiscovererStreamInfo(IntPtr raw) : base(raw) { }

        public Caps Caps => Caps.Own(N.gst_discoverer_stream_info_get_caps(Handle));
        public string StreamTypeNick => N.Str(N.gst_discoverer_stream_info_get_stream_type_nick(Handle));
        public DiscovererStreamInfo Next => Wrap(N.gst_discoverer_stream_info_get_next(Handle), true) as DiscovererStreamInfo;

        public TagList Tags
        {
            get
            {
                IntPtr t = N.gst_discoverer_stream_info_get_tags(Handle);
                return t == IntPtr.Zero ? null : new TagList(t, this);
            }
        }
    }

    public class DiscovererContainerInfo : DiscovererStreamInfo
    {
        internal DiscovererContainerInfo(IntPtr raw) : base(raw) { }
        public DiscovererStreamInfo[] Streams => N.List<DiscovererStreamInfo>(N.gst_discoverer_container_info_get_streams(Handle));
    }

    public class DiscovererVideoInfo : DiscovererStreamInfo
    {
        internal DiscovererVideoInfo(IntPtr raw) : base(raw) { }
        public uint Width => N.gst_discoverer_video_info_get_width(Handle);
        public uint Height => N.gst_discoverer_video_info_get_height(Handle);
        public uint FramerateNum => N.gst_discoverer_video_info_get_framerate_num(Handle);
    }
}
