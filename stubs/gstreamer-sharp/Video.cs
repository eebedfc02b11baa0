// Stand-in for the GStreamer C# binding (gstreamer-sharp): hands on to Debian's GStreamer 1.22.
// This file: Gst.Video (GstVideoOverlay from libgstvideo) so sinks draw into the app's own panels.
using System;
using N = Gst.Native;

namespace Gst.Video
{
    public static class Global
    {
        public static bool IsVideoOverlayPrepareWindowHandleMessage(Message msg) =>
            N.gst_is_video_overlay_prepare_window_handle_message(msg.Handle);
    }

    /// <summary>The GstVideoOverlay interface of a sink element (the element's native pointer).</summary>
    public class VideoOverlayAdapter
    {
        readonly IntPtr handle;

        public VideoOverlayAdapter(IntPtr handle) { this.handle = handle; }

        public static GLib.GType GType => new GLib.GType(N.gst_video_overlay_get_type());

        /// <summary>The native window to draw into (under Mono/X11 a Control.Handle is its X window id).</summary>
        public IntPtr WindowHandle
        {
            set => N.gst_video_overlay_set_window_handle(handle, new UIntPtr((ulong)value.ToInt64()));
        }

        public void HandleEvents(bool handle_events) => N.gst_video_overlay_handle_events(handle, handle_events);
    }
}
