// Stand-in for the GStreamer C# binding (gstreamer-sharp): hands on to Debian's GStreamer 1.22.
// This file: the GLib part (object wrappers, values, main loop, timeouts) over libglib/libgobject.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using N = Gst.Native;

namespace GLib
{
    public struct GType
    {
        internal IntPtr Val;
        internal GType(IntPtr val) { Val = val; }
    }

    /// <summary>
    /// Managed face of one GObject. There is one wrapper per native object (kept in a table, so event
    /// handlers and callbacks attached to it stay alive); the wrapper holds one native reference.
    /// </summary>
    public class Object : IDisposable
    {
        static readonly Dictionary<IntPtr, Object> table = new Dictionary<IntPtr, Object>();
        static List<KeyValuePair<IntPtr, Func<IntPtr, Object>>> types;
        IntPtr handle;

        public IntPtr Handle => handle;

        /// <summary>raw must carry a reference this wrapper now owns.</summary>
        internal Object(IntPtr raw)
        {
            handle = raw;
            lock (table) table[raw] = this;
        }

        /// <summary>Wrapper for a native object, made by its GType. owned: the caller hands over a (possibly floating) reference.</summary>
        internal static Object Wrap(IntPtr raw, bool owned)
        {
            if (raw == IntPtr.Zero) return null;
            lock (table)
            {
                if (table.TryGetValue(raw, out var known))
                {
                    if (owned) N.g_object_unref(raw);
                    return known;
                }
                if (!owned) N.g_object_ref(raw);
                else if (N.g_object_is_floating(raw)) N.g_object_ref_sink(raw);
                foreach (var t in Types())
                    if (N.g_type_check_instance_is_a(raw, t.Key))
                        return t.Value(raw);
                return new Object(raw);
            }
        }

        /// <summary>Most derived first: the first GType the instance is-a picks the wrapper class.</summary>
        static List<KeyValuePair<IntPtr, Func<IntPtr, Object>>> Types()
        {
            if (types != null) return types;
            var l = new List<KeyValuePair<IntPtr, Func<IntPtr, Object>>>();
            void add(IntPtr t, Func<IntPtr, Object> f) => l.Add(new KeyValuePair<IntPtr, Func<IntPtr, Object>>(t, f));
            add(N.gst_pipeline_get_type(), r => new Gst.Pipeline(r));
            add(N.gst_bin_get_type(), r => new Gst.Bin(r));
            add(N.gst_element_get_type(), r => new Gst.Element(r));
            add(N.gst_pad_get_type(), r => new Gst.Pad(r));
            add(N.gst_pad_template_get_type(), r => new Gst.PadTemplate(r));
            add(N.gst_bus_get_type(), r => new Gst.Bus(r));
            add(N.gst_device_get_type(), r => new Gst.Device(r));
            add(N.gst_discoverer_get_type(), r => new Gst.PbUtils.Discoverer(r));
            add(N.gst_discoverer_video_info_get_type(), r => new Gst.PbUtils.DiscovererVideoInfo(r));
            add(N.gst_discoverer_container_info_get_type(), r => new Gst.PbUtils.DiscovererContainerInfo(r));
            add(N.gst_discoverer_stream_info_get_type(), r => new Gst.PbUtils.DiscovererStreamInfo(r));
            add(N.gst_discoverer_info_get_type(), r => new Gst.PbUtils.DiscovererInfo(r));
            add(N.gst_object_get_type(), r => new Gst.Object(r));
            return types = l;
        }

        public void Dispose()
        {
            IntPtr raw;
            lock (table)
            {
                raw = handle;
                if (raw == IntPtr.Zero) return;
                table.Remove(raw);
                handle = IntPtr.Zero;
            }
            N.g_object_unref(raw);
        }
    }

    /// <summary>A value read out of a native GValue: Val holds the managed form.</summary>
    public struct Value
    {
        object val;
        internal string serialized;

        public object Val { get => val; set => val = value; }
        public static Value Empty => new Value();

        internal Value(object v) { val = v; serialized = null; }

        /// <summary>Managed form of a native GValue*: numbers, strings, enums as int, lists/arrays as ValueArray.</summary>
        internal static Value FromNative(IntPtr v)
        {
            if (v == IntPtr.Zero) return Empty;
            IntPtr type = Marshal.ReadIntPtr(v);
            if (type == N.g_value_array_get_type())
            {
                IntPtr arr = N.g_value_get_boxed(v);
                var items = new List<Value>();
                uint n = arr == IntPtr.Zero ? 0 : (uint)Marshal.ReadInt32(arr);
                for (uint i = 0; i < n; i++) items.Add(FromNative(N.g_value_array_get_nth(arr, i)));
                return new Value(new ValueArray(items));
            }
            if (type == N.gst_value_list_get_type() || type == N.gst_value_array_get_type())
            {
                bool list = type == N.gst_value_list_get_type();
                uint n = list ? N.gst_value_list_get_size(v) : N.gst_value_array_get_size(v);
                var items = new List<Value>();
                for (uint i = 0; i < n; i++)
                    items.Add(FromNative(list ? N.gst_value_list_get_value(v, i) : N.gst_value_array_get_value(v, i)));
                return new Value(new ValueArray(items));
            }
            switch ((long)N.g_type_fundamental(type))
            {
                case 20: return new Value(N.g_value_get_boolean(v));
                case 24: return new Value(N.g_value_get_int(v));
                case 28: return new Value(N.g_value_get_uint(v));
                case 32: return new Value((long)N.g_value_get_long(v));
                case 36: return new Value((ulong)N.g_value_get_ulong(v));
                case 40: return new Value(N.g_value_get_int64(v));
                case 44: return new Value(N.g_value_get_uint64(v));
                case 48: return new Value(N.g_value_get_enum(v));
                case 52: return new Value(N.g_value_get_flags(v));
                case 56: return new Value(N.g_value_get_float(v));
                case 60: return new Value(N.g_value_get_double(v));
                case 64: return new Value(N.Str(N.g_value_get_string(v)));
                case 80: return new Value(Object.Wrap(N.g_value_get_object(v), false));
            }
            if (N.g_type_is_a(type, N.gst_caps_get_type()))
            {
                IntPtr c = N.g_value_get_boxed(v);
                return new Value(c == IntPtr.Zero ? null : new Gst.Caps(N.gst_mini_object_ref(c)));
            }
            return new Value(N.Str(N.gst_value_serialize(v), true));
        }
    }

    /// <summary>The items of a GValueArray / GstValueList / GstValueArray; each item is a boxed GLib.Value.</summary>
    public class ValueArray
    {
        readonly List<Value> items;
        internal ValueArray(List<Value> items) { this.items = items; }
        public int Count => items.Count;
        public object this[int index] => items[index];
    }

    public class GException : Exception
    {
        readonly string msg;

        /// <summary>Reads the message of a native GError*.</summary>
        public GException(IntPtr error)
        {
            msg = error == IntPtr.Zero ? "" : N.Str(Marshal.ReadIntPtr(error, 8));
        }

        public override string Message => msg;
    }

    public class MainLoop
    {
        readonly IntPtr loop = N.g_main_loop_new(IntPtr.Zero, false);

        /// <summary>Runs the default main context (bus watches, timeouts) until Quit.</summary>
        public void Run() => N.g_main_loop_run(loop);
        public void Quit() => N.g_main_loop_quit(loop);
    }

    public delegate bool TimeoutHandler();

    public static class Timeout
    {
        static readonly N.SourceCb fire = data =>
        {
            try { return ((TimeoutHandler)GCHandle.FromIntPtr(data).Target)(); }
            catch (Exception e) { Console.Error.WriteLine(e); return false; }
        };

        public static uint Add(uint interval, TimeoutHandler hndlr)
        {
            return N.g_timeout_add_full(0, interval, fire, GCHandle.ToIntPtr(GCHandle.Alloc(hndlr)), Gst.Callbacks.FreeHandle);
        }
    }
}
