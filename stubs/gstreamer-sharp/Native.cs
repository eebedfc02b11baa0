// Stand-in for the GStreamer C# binding (gstreamer-sharp): hands on to Debian's GStreamer 1.22.
// This file: the C functions of libgstreamer/libgstvideo/libgstpbutils/libgobject/libglib it calls.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Gst
{
    /// <summary>
    /// Declares P/Invoke entry points into the GLib, GObject, GStreamer core, video and pbutils
    /// shared libraries, named by their Linux sonames, plus Cdecl delegate types for the callbacks
    /// those C functions take, and four marshalling helpers used beside them. Str scans a C string
    /// up to its NUL byte, copies it, calls g_free on it when the caller says it owns it, and
    /// decodes it as UTF-8; a null pointer gives null. List walks a GList by reading each cell's
    /// data pointer and its next pointer one pointer-width further on, wraps each object through
    /// GLib.Object.Wrap with true, and then frees the list cells with g_list_free. NewValue
    /// allocates a 32-byte zeroed block from the unmanaged heap, which g_value_init must type
    /// before any g_value_set or g_value_get call. FreeValue must pair with NewValue: it calls
    /// g_value_unset only when the first word, the GType, is nonzero, then releases the block with
    /// FreeHGlobal.
    /// </summary>
    internal static class Native
    {
        const string Gst = "libgstreamer-1.0.so.0", Video = "libgstvideo-1.0.so.0", Pb = "libgstpbutils-1.0.so.0";
        const string GObj = "libgobject-2.0.so.0", GLibL = "libglib-2.0.so.0";

        // callback shapes
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void Notify(IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate bool BusCb(IntPtr bus, IntPtr msg, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate int ProbeCb(IntPtr pad, IntPtr info, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate bool SourceCb(IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void Signal1(IntPtr inst, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void Signal2(IntPtr inst, IntPtr a, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void Signal3(IntPtr inst, IntPtr a, IntPtr b, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal delegate void TagCb(IntPtr list, IntPtr tag, IntPtr data);

        // glib / gobject
        [DllImport(GLibL)] internal static extern void g_free(IntPtr p);
        [DllImport(GLibL)] internal static extern void g_error_free(IntPtr e);
        [DllImport(GLibL)] internal static extern void g_list_free(IntPtr l);
        [DllImport(GLibL)] internal static extern IntPtr g_main_loop_new(IntPtr ctx, bool running);
        [DllImport(GLibL)] internal static extern void g_main_loop_run(IntPtr loop);
        [DllImport(GLibL)] internal static extern void g_main_loop_quit(IntPtr loop);
        [DllImport(GLibL)] internal static extern uint g_timeout_add_full(int prio, uint ms, SourceCb f, IntPtr data, Notify n);
        [DllImport(GObj)] internal static extern IntPtr g_object_ref(IntPtr o);
        [DllImport(GObj)] internal static extern IntPtr g_object_ref_sink(IntPtr o);
        [DllImport(GObj)] internal static extern void g_object_unref(IntPtr o);
        [DllImport(GObj)] internal static extern bool g_object_is_floating(IntPtr o);
        [DllImport(GObj)] internal static extern IntPtr g_value_array_get_nth(IntPtr a, uint i);
        [DllImport(GObj)] internal static extern bool g_type_check_instance_is_a(IntPtr inst, IntPtr type);
        [DllImport(GObj)] internal static extern IntPtr g_type_fundamental(IntPtr type);
        [DllImport(GObj)] internal static extern bool g_type_is_a(IntPtr type, IntPtr isa);
        [DllImport(GObj)] internal static extern IntPtr g_object_class_find_property(IntPtr klass, string name);
        [DllImport(GObj)] internal static extern IntPtr g_param_spec_get_default_value(IntPtr pspec);
        [DllImport(GObj)] internal static extern void g_object_set_property(IntPtr o, string name, IntPtr v);
        [DllImport(GObj)] internal static extern void g_object_get_property(IntPtr o, string name, IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_init(IntPtr v, IntPtr type);
        [DllImport(GObj)] internal static extern void g_value_unset(IntPtr v);
        [DllImport(GObj)] internal static extern void g_value_set_boolean(IntPtr v, bool b);
        [DllImport(GObj)] internal static extern void g_value_set_int(IntPtr v, int i);
        [DllImport(GObj)] internal static extern void g_value_set_uint(IntPtr v, uint i);
        [DllImport(GObj)] internal static extern void g_value_set_long(IntPtr v, IntPtr i);
        [DllImport(GObj)] internal static extern void g_value_set_ulong(IntPtr v, UIntPtr i);
        [DllImport(GObj)] internal static extern void g_value_set_int64(IntPtr v, long i);
        [DllImport(GObj)] internal static extern void g_value_set_uint64(IntPtr v, ulong i);
        [DllImport(GObj)] internal static extern void g_value_set_float(IntPtr v, float f);
        [DllImport(GObj)] internal static extern void g_value_set_double(IntPtr v, double d);
        [DllImport(GObj)] internal static extern void g_value_set_enum(IntPtr v, int i);
        [DllImport(GObj)] internal static extern void g_value_set_flags(IntPtr v, uint i);
        [DllImport(GObj)] internal static extern void g_value_set_string(IntPtr v, string s);
        [DllImport(GObj)] internal static extern void g_value_set_boxed(IntPtr v, IntPtr b);
        [DllImport(GObj)] internal static extern void g_value_set_object(IntPtr v, IntPtr o);
        [DllImport(GObj)] internal static extern bool g_value_get_boolean(IntPtr v);
        [DllImport(GObj)] internal static extern int g_value_get_int(IntPtr v);
        [DllImport(GObj)] internal static extern uint g_value_get_uint(IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_get_long(IntPtr v);
        [DllImport(GObj)] internal static extern UIntPtr g_value_get_ulong(IntPtr v);
        [DllImport(GObj)] internal static extern long g_value_get_int64(IntPtr v);
        [DllImport(GObj)] internal static extern ulong g_value_get_uint64(IntPtr v);
        [DllImport(GObj)] internal static extern float g_value_get_float(IntPtr v);
        [DllImport(GObj)] internal static extern double g_value_get_double(IntPtr v);
        [DllImport(GObj)] internal static extern int g_value_get_enum(IntPtr v);
        [DllImport(GObj)] internal static extern uint g_value_get_flags(IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_get_string(IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_get_boxed(IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_get_object(IntPtr v);
        [DllImport(GObj)] internal static extern IntPtr g_value_array_get_type();
        [DllImport(GObj)] internal static extern ulong g_signal_connect_data(IntPtr inst, string sig, IntPtr cb, IntPtr data, IntPtr notify, int flags);

        // core
        [DllImport(Gst)] internal static extern void gst_init(IntPtr argc, IntPtr argv);
        [DllImport(Gst)] internal static extern IntPtr gst_object_get_name(IntPtr o);
        [DllImport(Gst)] internal static extern IntPtr gst_object_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_element_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_bin_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_pipeline_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_pad_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_pad_template_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_bus_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_device_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_caps_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_value_list_get_type();
        [DllImport(Gst)] internal static extern IntPtr gst_value_array_get_type();
        [DllImport(Gst)] internal static extern uint gst_value_list_get_size(IntPtr v);
        [DllImport(Gst)] internal static extern IntPtr gst_value_list_get_value(IntPtr v, uint i);
        [DllImport(Gst)] internal static extern uint gst_value_array_get_size(IntPtr v);
        [DllImport(Gst)] internal static extern IntPtr gst_value_array_get_value(IntPtr v, uint i);
        [DllImport(Gst)] internal static extern IntPtr gst_value_serialize(IntPtr v);
        [DllImport(Gst)] internal static extern bool gst_value_deserialize(IntPtr v, string s);
        [DllImport(Gst)] internal static extern IntPtr gst_mini_object_ref(IntPtr o);
        [DllImport(Gst)] internal static extern void gst_mini_object_unref(IntPtr o);
        [DllImport(Gst)] internal static extern IntPtr gst_element_factory_make(string factory, string name);
        [DllImport(Gst)] internal static extern IntPtr gst_parse_launch(string desc, out IntPtr error);
        [DllImport(Gst)] internal static extern IntPtr gst_parse_bin_from_description(string desc, bool ghost, out IntPtr error);
        [DllImport(Gst)] internal static extern bool gst_object_set_name(IntPtr o, string name);
        [DllImport(Gst)] internal static extern IntPtr gst_pipeline_new(string name);
        [DllImport(Gst)] internal static extern bool gst_bin_add(IntPtr bin, IntPtr e);
        [DllImport(Gst)] internal static extern bool gst_bin_remove(IntPtr bin, IntPtr e);
        [DllImport(Gst)] internal static extern IntPtr gst_bin_get_by_name(IntPtr bin, string name);
        [DllImport(Gst)] internal static extern IntPtr gst_bin_get_by_interface(IntPtr bin, IntPtr iface);
        [DllImport(Gst)] internal static extern bool gst_element_link(IntPtr a, IntPtr b);
        [DllImport(Gst)] internal static extern int gst_element_set_state(IntPtr e, int state);
        [DllImport(Gst)] internal static extern int gst_element_get_state(IntPtr e, out int state, out int pending, ulong timeout);
        [DllImport(Gst)] internal static extern bool gst_element_sync_state_with_parent(IntPtr e);
        [DllImport(Gst)] internal static extern IntPtr gst_element_get_bus(IntPtr e);
        [DllImport(Gst)] internal static extern IntPtr gst_element_get_static_pad(IntPtr e, string name);
        [DllImport(Gst)] internal static extern IntPtr gst_element_get_pad_template(IntPtr e, string name);
        [DllImport(Gst)] internal static extern IntPtr gst_element_request_pad(IntPtr e, IntPtr templ, string name, IntPtr caps);
        [DllImport(Gst)] internal static extern void gst_element_release_request_pad(IntPtr e, IntPtr pad);
        [DllImport(Gst)] internal static extern void gst_bus_enable_sync_message_emission(IntPtr bus);
        [DllImport(Gst)] internal static extern void gst_bus_add_signal_watch(IntPtr bus);
        [DllImport(Gst)] internal static extern uint gst_bus_add_watch_full(IntPtr bus, int prio, BusCb f, IntPtr data, Notify n);
        [DllImport(Gst)] internal static extern IntPtr gst_bus_timed_pop_filtered(IntPtr bus, ulong timeout, uint types);
        [DllImport(Gst)] internal static extern IntPtr gst_message_get_structure(IntPtr m);
        [DllImport(Gst)] internal static extern void gst_message_parse_error(IntPtr m, out IntPtr err, out IntPtr debug);
        [DllImport(Gst)] internal static extern void gst_message_parse_warning(IntPtr m, out IntPtr err, out IntPtr debug);
        [DllImport(Gst)] internal static extern void gst_message_parse_device_added(IntPtr m, out IntPtr dev);
        [DllImport(Gst)] internal static extern void gst_message_parse_device_removed(IntPtr m, out IntPtr dev);
        [DllImport(Gst)] internal static extern IntPtr gst_structure_get_name(IntPtr s);
        [DllImport(Gst)] internal static extern IntPtr gst_structure_get_value(IntPtr s, string field);
        [DllImport(Gst)] internal static extern bool gst_structure_get_int(IntPtr s, string field, out int v);
        [DllImport(Gst)] internal static extern bool gst_structure_get_fraction(IntPtr s, string field, out int n, out int d);
        [DllImport(Gst)] internal static extern IntPtr gst_structure_to_string(IntPtr s);
        [DllImport(Gst)] internal static extern IntPtr gst_caps_from_string(string s);
        [DllImport(Gst)] internal static extern IntPtr gst_caps_get_structure(IntPtr c, uint i);
        [DllImport(Gst)] internal static extern bool gst_caps_is_fixed(IntPtr c);
        [DllImport(Gst)] internal static extern IntPtr gst_caps_to_string(IntPtr c);
        [DllImport(Gst)] internal static extern IntPtr gst_pad_query_caps(IntPtr pad, IntPtr filter);
        [DllImport(Gst)] internal static extern IntPtr gst_pad_get_current_caps(IntPtr pad);
        [DllImport(Gst)] internal static extern bool gst_pad_is_linked(IntPtr pad);
        [DllImport(Gst)] internal static extern int gst_pad_link(IntPtr src, IntPtr sink);
        [DllImport(Gst)] internal static extern bool gst_pad_unlink(IntPtr src, IntPtr sink);
        [DllImport(Gst)] internal static extern UIntPtr gst_pad_add_probe(IntPtr pad, int mask, ProbeCb cb, IntPtr data, Notify n);
        [DllImport(Gst)] internal static extern void gst_pad_remove_probe(IntPtr pad, UIntPtr id);
        [DllImport(Gst)] internal static extern bool gst_pad_send_event(IntPtr pad, IntPtr ev);
        [DllImport(Gst)] internal static extern bool gst_buffer_map(IntPtr buf, IntPtr info, int flags);
        [DllImport(Gst)] internal static extern void gst_buffer_unmap(IntPtr buf, IntPtr info);
        [DllImport(Gst)] internal static extern IntPtr gst_event_new_eos();
        [DllImport(Gst)] internal static extern IntPtr gst_device_get_display_name(IntPtr d);
        [DllImport(Gst)] internal static extern IntPtr gst_device_get_device_class(IntPtr d);
        [DllImport(Gst)] internal static extern IntPtr gst_device_monitor_new();
        [DllImport(Gst)] internal static extern uint gst_device_monitor_add_filter(IntPtr m, string classes, IntPtr caps);
        [DllImport(Gst)] internal static extern IntPtr gst_device_monitor_get_devices(IntPtr m);
        [DllImport(Gst)] internal static extern bool gst_device_monitor_start(IntPtr m);
        [DllImport(Gst)] internal static extern IntPtr gst_device_monitor_get_bus(IntPtr m);
        [DllImport(Gst)] internal static extern IntPtr gst_tag_get_nick(string tag);
        [DllImport(Gst)] internal static extern void gst_tag_list_foreach(IntPtr list, TagCb f, IntPtr data);
        [DllImport(Gst)] internal static extern bool gst_tag_list_copy_value(IntPtr dest, IntPtr list, string tag);
        [DllImport(Gst)] internal static extern void gst_util_set_object_arg(IntPtr o, string name, string value);

        // video
        [DllImport(Video)] internal static extern IntPtr gst_video_overlay_get_type();
        [DllImport(Video)] internal static extern bool gst_is_video_overlay_prepare_window_handle_message(IntPtr m);
        [DllImport(Video)] internal static extern void gst_video_overlay_set_window_handle(IntPtr o, UIntPtr handle);
        [DllImport(Video)] internal static extern void gst_video_overlay_handle_events(IntPtr o, bool on);

        // pbutils
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_get_type();
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_type();
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_stream_info_get_type();
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_container_info_get_type();
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_video_info_get_type();
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_new(ulong timeout, out IntPtr err);
        [DllImport(Pb)] internal static extern void gst_discoverer_start(IntPtr d);
        [DllImport(Pb)] internal static extern void gst_discoverer_stop(IntPtr d);
        [DllImport(Pb)] internal static extern bool gst_discoverer_discover_uri_async(IntPtr d, string uri);
        [DllImport(Pb)] internal static extern int gst_discoverer_info_get_result(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_uri(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_misc(IntPtr i);
        [DllImport(Pb)] internal static extern ulong gst_discoverer_info_get_duration(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_tags(IntPtr i);
        [DllImport(Pb)] internal static extern bool gst_discoverer_info_get_seekable(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_stream_info(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_info_get_video_streams(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_stream_info_get_caps(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_stream_info_get_stream_type_nick(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_stream_info_get_tags(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_stream_info_get_next(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_discoverer_container_info_get_streams(IntPtr i);
        [DllImport(Pb)] internal static extern uint gst_discoverer_video_info_get_width(IntPtr i);
        [DllImport(Pb)] internal static extern uint gst_discoverer_video_info_get_height(IntPtr i);
        [DllImport(Pb)] internal static extern uint gst_discoverer_video_info_get_framerate_num(IntPtr i);
        [DllImport(Pb)] internal static extern IntPtr gst_pb_utils_get_codec_description(IntPtr caps);

        /// <summary>UTF-8 C string to managed; frees it with g_free when owned.</summary>
        internal static string Str(IntPtr p, bool owned = false)
        {
            if (p == IntPtr.Zero) return null;
            int n = 0;
            while (Marshal.ReadByte(p, n) != 0) n++;
            var b = new byte[n];
            Marshal.Copy(p, b, 0, n);
            if (owned) g_free(p);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>GList of objects (transfer full) to an array of wrappers.</summary>
        internal static T[] List<T>(IntPtr list) where T : GLib.Object
        {
            var items = new System.Collections.Generic.List<T>();
            for (IntPtr l = list; l != IntPtr.Zero; l = Marshal.ReadIntPtr(l, IntPtr.Size))
                items.Add(GLib.Object.Wrap(Marshal.ReadIntPtr(l), true) as T);
            g_list_free(list);
            return items.ToArray();
        }

        /// <summary>A zeroed GValue (GType + two 64-bit data words).</summary>
        internal static IntPtr NewValue()
        {
            IntPtr v = Marshal.AllocHGlobal(32);
            for (int i = 0; i < 32; i++) Marshal.WriteByte(v, i, 0);
            return v;
        }

        internal static void FreeValue(IntPtr v)
        {
            if (Marshal.ReadIntPtr(v) != IntPtr.Zero) g_value_unset(v);
            Marshal.FreeHGlobal(v);
        }
    }
}
