// Stand-in for the GStreamer C# binding (gstreamer-sharp): hands on to Debian's GStreamer 1.22.
// This file: the Gst core types the app calls (elements, bins, pads, bus, messages, caps, probes).
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using N = Gst.Native;

namespace Gst
{
    /// <summary>
    /// VoidPending (0) has no name here, unlike in gstreamer-sharp; GetState reports it as the
    /// pending state when no change is under way, so it arrives as an unnamed value.
    /// </summary>
    public enum State { Null = 1, Ready = 2, Paused = 3, Playing = 4 }
    /// <summary>
    /// Only two results are named here. GStreamer also returns Async (2) and NoPreroll (3), which
    /// gstreamer-sharp names; here they cast to unnamed values, so a SetState that completes
    /// asynchronously equals neither Success nor Failure.
    /// </summary>
    public enum StateChangeReturn { Failure = 0, Success = 1 }
    /// <summary>
    /// Only Ok is named. GStreamer reports failed links as negative codes, which gstreamer-sharp
    /// names and which come back here as unnamed values.
    /// </summary>
    public enum PadLinkReturn { Ok = 0 }
    public enum PadProbeReturn { Drop = 0, Ok = 1, Pass = 3 }
    [Flags] public enum PadProbeType { Block = 2, Buffer = 16, EventDownstream = 64, BlockDownstream = 2 | 16 | 32 | 64 }
    [Flags] public enum MapFlags { Read = 1 }
    public enum EventType { Eos = 28174 }
    [Flags]
    public enum MessageType : uint
    {
        Eos = 1, Error = 2, Warning = 4, Tag = 16, StateChanged = 64, Element = 32768, Qos = 16777216,
        StreamStart = 268435456, DeviceAdded = 2147483649, DeviceRemoved = 2147483650
    }

    public delegate bool BusFunc(Bus bus, Message message);
    public delegate PadProbeReturn PadProbeCallback(Pad pad, PadProbeInfo info);
    public delegate void PadAddedHandler(object o, PadAddedArgs args);
    public delegate void PadRemovedHandler(object o, PadRemovedArgs args);
    public delegate void SyncMessageHandler(object o, SyncMessageArgs args);
    public delegate void MessageHandler(object o, MessageArgs args);
    public delegate void TagForeachFunc(TagList list, string tag);

    public class PadAddedArgs : EventArgs { public Pad NewPad { get; internal set; } }
    public class PadRemovedArgs : EventArgs { public Pad OldPad { get; internal set; } }
    public class SyncMessageArgs : EventArgs { public Message Message { get; internal set; } }
    public class MessageArgs : EventArgs { public Message Message { get; internal set; } }

    public static class Application
    {
        public static void Init() => N.gst_init(IntPtr.Zero, IntPtr.Zero);
    }

    public static class Constants
    {
        public const ulong CLOCK_TIME_NONE = ulong.MaxValue;
        public const long SECOND = 1000000000L;
    }

    /// <summary>
    /// Native entry points GStreamer calls back on its own threads. They are static fields, so the
    /// collector never frees them; per-call managed targets travel as GCHandles.
    /// </summary>
    internal static class Callbacks
    {
        internal static readonly N.Notify FreeHandle = data => GCHandle.FromIntPtr(data).Free();

        internal static readonly N.BusCb Bus = (bus, msg, data) => Guard(() =>
            ((BusFunc)GCHandle.FromIntPtr(data).Target)((Gst.Bus)GLib.Object.Wrap(bus, false), new Message(msg, false)), true);

        internal static readonly N.ProbeCb Probe = (pad, info, data) => Guard(() =>
            (int)((PadProbeCallback)GCHandle.FromIntPtr(data).Target)((Pad)GLib.Object.Wrap(pad, false), new PadProbeInfo(info)), (int)PadProbeReturn.Ok);

        internal static readonly N.Signal2 PadAdded = (e, pad, data) => Guard(() =>
            ((Element)GLib.Object.Wrap(e, false)).FirePad(pad, true), 0);
        internal static readonly N.Signal2 PadRemoved = (e, pad, data) => Guard(() =>
            ((Element)GLib.Object.Wrap(e, false)).FirePad(pad, false), 0);
        internal static readonly N.Signal1 NoMorePads = (e, data) => Guard(() =>
            ((Element)GLib.Object.Wrap(e, false)).FireNoMorePads(), 0);
        internal static readonly N.Signal2 SyncMessage = (b, msg, data) => Guard(() =>
            ((Gst.Bus)GLib.Object.Wrap(b, false)).FireMessage(msg, true), 0);
        internal static readonly N.Signal2 Message = (b, msg, data) => Guard(() =>
            ((Gst.Bus)GLib.Object.Wrap(b, false)).FireMessage(msg, false), 0);

        /// <summary>An exception must not unwind into native code: it is printed instead.</summary>
        internal static T Guard<T>(Func<T> f, T fallback)
        {
            try { return f(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); return fallback; }
        }

        internal static int Guard(Action f, int fallback) => Guard(() => { f(); return 0; }, fallback);

        internal static void Connect(IntPtr inst, string signal, Delegate cb) =>
            N.g_signal_connect_data(inst, signal, Marshal.GetFunctionPointerForDelegate(cb), IntPtr.Zero, IntPtr.Zero, 0);
    }

    /// <summary>
    /// The code names Windows-only elements; here they become the Debian elements doing the same job.
    /// d3dvideosink takes any raw format, the X sinks only some: a videoconvert goes before them.
    /// </summary>
    internal static class Names
    {
        static string videoSink;
        static readonly System.Collections.Generic.HashSet<IntPtr> sinkBins = new System.Collections.Generic.HashSet<IntPtr>();
        static readonly Regex windowsOnly = new Regex(@"(?<![\w.-])(d3dvideosink|directsoundsrc|ksvideosrc|gdiscreencapsrc)(?![\w-])");

        static string Map(string factory)
        {
            switch (factory)
            {
                case "d3dvideosink": return "videoconvert ! " + VideoSink();
                case "directsoundsrc": return "pulsesrc";
                case "ksvideosrc": return "v4l2src";
                case "gdiscreencapsrc": return "ximagesrc";
                default: return factory;
            }
        }

        internal static string MapLaunch(string description) => windowsOnly.Replace(description, m => Map(m.Value));

        /// <summary>gst_element_factory_make with the Windows-only names mapped (the video sink as a bin with a ghost sink pad).</summary>
        internal static IntPtr Make(string factory, string name)
        {
            // Unlike a real d3dvideosink, which is one sink element, the mapped sink is a GstBin
            // with a ghost sink pad. It therefore wraps as Gst.Bin, and any properties set on it
            // go first to the bin.
            if (factory != "d3dvideosink") return N.gst_element_factory_make(Map(factory), name);
            IntPtr bin = N.gst_parse_bin_from_description(Map(factory), true, out IntPtr error);
            if (bin == IntPtr.Zero) { N.g_error_free(error); return IntPtr.Zero; }
            if (name != null) N.gst_object_set_name(bin, name);
            lock (sinkBins) sinkBins.Add(bin);
            return bin;
        }

        /// <summary>Properties set on a mapped video sink bin go to the sink inside it.</summary>
        internal static Object SinkOf(Object o)
        {
            lock (sinkBins) if (!sinkBins.Contains(o.Handle)) return null;
            return ((Bin)o).GetByInterface(Video.VideoOverlayAdapter.GType);
        }

        /// <summary>xvimagesink scales in hardware but needs the X server's XVideo (Xvfb has none): ximagesink then.</summary>
        static string VideoSink()
        {
            if (videoSink != null) return videoSink;
            string name = "ximagesink";
            IntPtr xv = N.gst_element_factory_make("xvimagesink", null);
            if (xv != IntPtr.Zero)
            {
                N.g_object_ref_sink(xv);
                if (N.gst_element_set_state(xv, (int)State.Ready) == (int)StateChangeReturn.Success) name = "xvimagesink";
                N.gst_element_set_state(xv, (int)State.Null);
                N.g_object_unref(xv);
            }
            return videoSink = name;
        }
    }

    public static class ElementFactory
    {
        /// <summary>
        /// gstreamer-sharp passes the factory name straight to GStreamer, so a Windows-only name
        /// gives null on other systems. Here the name is mapped first, and d3dvideosink comes back
        /// as a bin.
        /// </summary>
        public static Element Make(string factoryname, string name = null) =>
            GLib.Object.Wrap(Names.Make(factoryname, name), true) as Element;
    }

    public static class Parse
    {
        public static Element Launch(string pipeline_description)
        {
            // The description has its Windows-only element names swapped through Names.MapLaunch
            // before parsing, which gstreamer-sharp does not do.
            IntPtr raw = N.gst_parse_launch(Names.MapLaunch(pipeline_description), out IntPtr error);
            if (raw == IntPtr.Zero) throw new GLib.GException(error);
            // When a pipeline comes back with an error set, it is kept and the error only printed,
            // whereas gstreamer-sharp throws GLib.GException whenever the error is set.
            if (error != IntPtr.Zero)
            {
                Console.Error.WriteLine("gst_parse_launch: " + new GLib.GException(error).Message);
                N.g_error_free(error);
            }
            return GLib.Object.Wrap(raw, true) as Element;
        }
    }

    public class Object : GLib.Object
    {
        internal Object(IntPtr raw) : base(raw) { }

        public string Name => N.Str(N.gst_object_get_name(Handle), true);

        /// <summary>A GObject property, converted to and from the type of its param spec.</summary>
        public object this[string property]
        {
            get
            {
                IntPtr type = PropertyType(property);
                if (type == IntPtr.Zero) return null;
                IntPtr v = N.NewValue();
                N.g_value_init(v, type);
                N.g_object_get_property(Handle, property, v);
                object result = GLib.Value.FromNative(v).Val;
                N.FreeValue(v);
                return result;
            }
            set
            {
                IntPtr type = PropertyType(property);
                // Unlike gstreamer-sharp, a property that a mapped video sink bin lacks is set on
                // the overlay sink inside it instead.
                if (type == IntPtr.Zero && Names.SinkOf(this) is Object sink)
                {
                    sink[property] = value;
                    return;
                }
                if (type == IntPtr.Zero)
                {
                    Console.Error.WriteLine("{0} has no property '{1}'", Name, property);
                    return;
                }
                IntPtr v = N.NewValue();
                N.g_value_init(v, type);
                try
                {
                    Fill(v, type, value);
                    N.g_object_set_property(Handle, property, v);
                }
                finally { N.FreeValue(v); }
            }
        }

        IntPtr PropertyType(string property)
        {
            IntPtr pspec = N.g_object_class_find_property(Marshal.ReadIntPtr(Handle), property);
            return pspec == IntPtr.Zero ? IntPtr.Zero : Marshal.ReadIntPtr(N.g_param_spec_get_default_value(pspec));
        }

        static long Int(object o) => o is ulong u ? unchecked((long)u) : Convert.ToInt64(o);

        static void Fill(IntPtr v, IntPtr type, object o)
        {
            long fundamental = (long)N.g_type_fundamental(type);
            if (o is string s && fundamental != 64)
            {
                // enums by nick or name, flags, numbers, booleans, caps: GStreamer's own parser
                if (!N.gst_value_deserialize(v, s)) throw new ArgumentException("cannot convert '" + s + "'");
                return;
            }
            switch (fundamental)
            {
                case 20: N.g_value_set_boolean(v, Convert.ToBoolean(o)); break;
                case 24: N.g_value_set_int(v, unchecked((int)Int(o))); break;
                case 28: N.g_value_set_uint(v, unchecked((uint)Int(o))); break;
                case 32: N.g_value_set_long(v, new IntPtr(Int(o))); break;
                case 36: N.g_value_set_ulong(v, new UIntPtr(unchecked((ulong)Int(o)))); break;
                case 40: N.g_value_set_int64(v, Int(o)); break;
                case 44: N.g_value_set_uint64(v, unchecked((ulong)Int(o))); break;
                case 48: N.g_value_set_enum(v, unchecked((int)Int(o))); break;
                case 52: N.g_value_set_flags(v, unchecked((uint)Int(o))); break;
                case 56: N.g_value_set_float(v, Convert.ToSingle(o)); break;
                case 60: N.g_value_set_double(v, Convert.ToDouble(o)); break;
                case 64: N.g_value_set_string(v, o?.ToString()); break;
                case 72: N.g_value_set_boxed(v, o is Caps c ? c.Handle : o is Structure st ? st.Handle : IntPtr.Zero); break;
                case 80: N.g_value_set_object(v, (o as GLib.Object)?.Handle ?? IntPtr.Zero); break;
                default: throw new ArgumentException("unsupported property type");
            }
        }
    }

    public class Element : Object
    {
        PadAddedHandler padAdded;
        PadRemovedHandler padRemoved;
        EventHandler noMorePads;
        bool padAddedOn, padRemovedOn, noMorePadsOn;

        internal Element(IntPtr raw) : base(raw) { }

        public event PadAddedHandler PadAdded
        {
            add { lock (this) { padAdded += value; if (!padAddedOn) Callbacks.Connect(Handle, "pad-added", Callbacks.PadAdded); padAddedOn = true; } }
            remove { lock (this) padAdded -= value; }
        }

        public event PadRemovedHandler PadRemoved
        {
            add { lock (this) { padRemoved += value; if (!padRemovedOn) Callbacks.Connect(Handle, "pad-removed", Callbacks.PadRemoved); padRemovedOn = true; } }
            remove { lock (this) padRemoved -= value; }
        }

        public event EventHandler NoMorePadsEvent
        {
            add { lock (this) { noMorePads += value; if (!noMorePadsOn) Callbacks.Connect(Handle, "no-more-pads", Callbacks.NoMorePads); noMorePadsOn = true; } }
            remove { lock (this) noMorePads -= value; }
        }

        internal void FirePad(IntPtr pad, bool added)
        {
            var p = (Pad)Wrap(pad, false);
            if (added) padAdded?.Invoke(this, new PadAddedArgs { NewPad = p });
            else padRemoved?.Invoke(this, new PadRemovedArgs { OldPad = p });
        }

        internal void FireNoMorePads() => noMorePads?.Invoke(this, EventArgs.Empty);

        public Bus Bus => Wrap(N.gst_element_get_bus(Handle), true) as Bus;

        public bool Link(Element dest) => N.gst_element_link(Handle, dest.Handle);

        public static bool Link(params Element[] elements)
        {
            for (int i = 0; i + 1 < elements.Length; i++)
                if (!elements[i].Link(elements[i + 1])) return false;
            return true;
        }

        public StateChangeReturn SetState(State state) => (StateChangeReturn)N.gst_element_set_state(Handle, (int)state);

        public StateChangeReturn GetState(out State state, out State pending, ulong timeout)
        {
            var r = (StateChangeReturn)N.gst_element_get_state(Handle, out int s, out int p, timeout);
            state = (State)s;
            pending = (State)p;
            return r;
        }

        public bool SyncStateWithParent() => N.gst_element_sync_state_with_parent(Handle);
        public Pad GetStaticPad(string name) => Wrap(N.gst_element_get_static_pad(Handle, name), true) as Pad;
        public PadTemplate GetPadTemplate(string name) => Wrap(N.gst_element_get_pad_template(Handle, name), false) as PadTemplate;

        public Pad RequestPad(PadTemplate templ, string name, Caps caps) =>
            Wrap(N.gst_element_request_pad(Handle, templ.Handle, name, caps?.Handle ?? IntPtr.Zero), true) as Pad;

        public void ReleaseRequestPad(Pad pad) => N.gst_element_release_request_pad(Handle, pad.Handle);
    }

    public class Bin : Element
    {
        internal Bin(IntPtr raw) : base(raw) { }

        public bool Add(Element element) => N.gst_bin_add(Handle, element.Handle);

        public void Add(params Element[] elements)
        {
            foreach (var e in elements) Add(e);
        }

        public bool Remove(Element element) => N.gst_bin_remove(Handle, element.Handle);
        public Element GetByName(string name) => Wrap(N.gst_bin_get_by_name(Handle, name), true) as Element;
        public Element GetByInterface(GLib.GType iface) => Wrap(N.gst_bin_get_by_interface(Handle, iface.Val), true) as Element;
    }

    public class Pipeline : Bin
    {
        internal Pipeline(IntPtr raw) : base(raw) { }
        public Pipeline(string name) : base(N.g_object_ref_sink(N.gst_pipeline_new(name))) { }
    }

    public class PadTemplate : Object
    {
        internal PadTemplate(IntPtr raw) : base(raw) { }
    }

    public class Pad : Object
    {
        internal Pad(IntPtr raw) : base(raw) { }

        public Caps QueryCaps() => Caps.Own(N.gst_pad_query_caps(Handle, IntPtr.Zero));
        public Caps CurrentCaps => Caps.Own(N.gst_pad_get_current_caps(Handle));
        public bool IsLinked => N.gst_pad_is_linked(Handle);
        public PadLinkReturn Link(Pad sinkpad) => (PadLinkReturn)N.gst_pad_link(Handle, sinkpad.Handle);
        public bool Unlink(Pad sinkpad) => N.gst_pad_unlink(Handle, sinkpad.Handle);

        public ulong AddProbe(PadProbeType mask, PadProbeCallback callback) =>
            (ulong)N.gst_pad_add_probe(Handle, (int)mask, Callbacks.Probe, GCHandle.ToIntPtr(GCHandle.Alloc(callback)), Callbacks.FreeHandle);

        public void RemoveProbe(ulong id) => N.gst_pad_remove_probe(Handle, new UIntPtr(id));

        /// <summary>The pad takes a reference of its own; the wrapper keeps the one it has.</summary>
        public bool SendEvent(Event evnt) => N.gst_pad_send_event(Handle, N.gst_mini_object_ref(evnt.Handle));
    }

    public class Bus : Object
    {
        SyncMessageHandler syncMessage;
        MessageHandler message;
        bool syncOn, messageOn;

        internal Bus(IntPtr raw) : base(raw) { }

        /// <summary>Fired on the thread that posts the message (a streaming thread).</summary>
        public event SyncMessageHandler SyncMessage
        {
            add { lock (this) { syncMessage += value; if (!syncOn) Callbacks.Connect(Handle, "sync-message", Callbacks.SyncMessage); syncOn = true; } }
            remove { lock (this) syncMessage -= value; }
        }

        /// <summary>Fired from the main loop once AddSignalWatch is on.</summary>
        public event MessageHandler Message
        {
            add { lock (this) { message += value; if (!messageOn) Callbacks.Connect(Handle, "message", Callbacks.Message); messageOn = true; } }
            remove { lock (this) message -= value; }
        }

        internal void FireMessage(IntPtr msg, bool sync)
        {
            var m = new Message(msg, false);
            if (sync) syncMessage?.Invoke(this, new SyncMessageArgs { Message = m });
            else message?.Invoke(this, new MessageArgs { Message = m });
        }

        public void EnableSyncMessageEmission() => N.gst_bus_enable_sync_message_emission(Handle);
        public void AddSignalWatch() => N.gst_bus_add_signal_watch(Handle);

        /// <summary>The watch goes to the default main context, which the code's GLib.MainLoop threads run.</summary>
        public uint AddWatch(BusFunc func) =>
            N.gst_bus_add_watch_full(Handle, 0, Callbacks.Bus, GCHandle.ToIntPtr(GCHandle.Alloc(func)), Callbacks.FreeHandle);

        public Message TimedPopFiltered(ulong timeout, MessageType types)
        {
            IntPtr m = N.gst_bus_timed_pop_filtered(Handle, timeout, (uint)types);
            return m == IntPtr.Zero ? null : new Message(m, true);
        }
    }

    /// <summary>A GstMiniObject reference (message, caps, event), dropped by the finalizer.</summary>
    public abstract class MiniObject
    {
        public IntPtr Handle { get; private set; }

        internal MiniObject(IntPtr raw, bool owned)
        {
            Handle = owned ? raw : N.gst_mini_object_ref(raw);
        }

        /// <summary>
        /// There is no Dispose here, so the native reference is dropped only when the finalizer
        /// runs. gstreamer-sharp's MiniObject can be disposed at once.
        /// </summary>
        ~MiniObject()
        {
            if (Handle != IntPtr.Zero) N.gst_mini_object_unref(Handle);
        }
    }

    /// <summary>Field offsets of the public GstMessage / GstEvent structs (no getter functions exist for these).</summary>
    [StructLayout(LayoutKind.Sequential)]
    struct MiniObjectLayout { IntPtr type; int refcount, lockstate; uint flags; IntPtr copy, dispose, free; uint priv_uint; IntPtr priv_pointer; }
    [StructLayout(LayoutKind.Sequential)]
    struct MessageLayout { MiniObjectLayout mini; internal int type; ulong timestamp; internal IntPtr src; }
    [StructLayout(LayoutKind.Sequential)]
    struct EventLayout { MiniObjectLayout mini; internal int type; }

    public class Message : MiniObject
    {
        static readonly int typeOffset = (int)Marshal.OffsetOf(typeof(MessageLayout), "type");
        static readonly int srcOffset = (int)Marshal.OffsetOf(typeof(MessageLayout), "src");

        internal Message(IntPtr raw, bool owned) : base(raw, owned) { }

        public MessageType Type => (MessageType)(uint)Marshal.ReadInt32(Handle, typeOffset);
        public Object Src => GLib.Object.Wrap(Marshal.ReadIntPtr(Handle, srcOffset), false) as Object;

        public Structure Structure
        {
            get
            {
                IntPtr s = N.gst_message_get_structure(Handle);
                return s == IntPtr.Zero ? null : new Structure(s, this);
            }
        }

        public void ParseError(out GLib.GException error, out string debug)
        {
            N.gst_message_parse_error(Handle, out IntPtr err, out IntPtr dbg);
            error = new GLib.GException(err);
            N.g_error_free(err);
            debug = N.Str(dbg, true);
        }

        /// <summary>error receives the message's own GError* (not freed while the message lives).</summary>
        public void ParseWarning(ref IntPtr error, ref string debug)
        {
            N.gst_message_parse_warning(Handle, out IntPtr err, out IntPtr dbg);
            error = err;
            debug = N.Str(dbg, true);
        }

        public Device ParseDeviceAdded()
        {
            N.gst_message_parse_device_added(Handle, out IntPtr d);
            return GLib.Object.Wrap(d, true) as Device;
        }

        public Device ParseDeviceRemoved()
        {
            N.gst_message_parse_device_removed(Handle, out IntPtr d);
            return GLib.Object.Wrap(d, true) as Device;
        }
    }

    /// <summary>A structure owned by a message, caps or discoverer info, which this keeps alive.</summary>
    public class Structure
    {
        readonly object owner;
        internal IntPtr Handle { get; }

        internal Structure(IntPtr raw, object owner)
        {
            Handle = raw;
            this.owner = owner;
        }

        public string Name => N.Str(N.gst_structure_get_name(Handle));
        public GLib.Value GetValue(string fieldname) => GLib.Value.FromNative(N.gst_structure_get_value(Handle, fieldname));
        public bool GetInt(string fieldname, out int value) => N.gst_structure_get_int(Handle, fieldname, out value);
        public bool GetFraction(string fieldname, out int value_numerator, out int value_denominator) =>
            N.gst_structure_get_fraction(Handle, fieldname, out value_numerator, out value_denominator);
        public override string ToString() => N.Str(N.gst_structure_to_string(Handle), true);
    }

    public class Caps : MiniObject
    {
        internal Caps(IntPtr raw) : base(raw, true) { }
        public Caps(string caps) : base(N.gst_caps_from_string(caps), true) { }

        internal static Caps Own(IntPtr raw) => raw == IntPtr.Zero ? null : new Caps(raw);
        public static Caps FromString(string str) => Own(N.gst_caps_from_string(str));

        public Structure this[uint index] => GetStructure(index);

        public Structure GetStructure(uint index)
        {
            IntPtr s = N.gst_caps_get_structure(Handle, index);
            return s == IntPtr.Zero ? null : new Structure(s, this);
        }

        public bool IsFixed => N.gst_caps_is_fixed(Handle);
        public override string ToString() => N.Str(N.gst_caps_to_string(Handle), true);
    }

    public class Event : MiniObject
    {
        static readonly int typeOffset = (int)Marshal.OffsetOf(typeof(EventLayout), "type");

        internal Event(IntPtr raw, bool owned) : base(raw, owned) { }

        public static Event NewEos() => new Event(N.gst_event_new_eos(), true);
        public EventType Type => (EventType)Marshal.ReadInt32(Handle, typeOffset);
    }

    /// <summary>What a pad probe sees; only valid while the probe callback runs.</summary>
    public struct PadProbeInfo
    {
        public ulong Id { get; set; }
        public Buffer Buffer { get; }
        public Event Event { get; }

        internal PadProbeInfo(IntPtr info)
        {
            int type = Marshal.ReadInt32(info);
            Id = (ulong)Marshal.ReadIntPtr(info, IntPtr.Size).ToInt64();
            IntPtr data = Marshal.ReadIntPtr(info, 2 * IntPtr.Size);
            Buffer = (type & 16) != 0 && data != IntPtr.Zero ? new Buffer(data) : null;
            Event = (type & (64 | 128 | 256)) != 0 && data != IntPtr.Zero ? new Event(data, false) : null;
        }
    }

    public struct MapInfo
    {
        internal IntPtr native;
        public byte[] Data { get; set; }
        public ulong Size { get; set; }
    }

    public class Buffer
    {
        readonly IntPtr raw;
        internal Buffer(IntPtr raw) { this.raw = raw; }

        /// <summary>Maps the buffer; Data is a copy of the mapped bytes.</summary>
        public bool Map(out MapInfo info, MapFlags flags)
        {
            info = new MapInfo { native = Marshal.AllocHGlobal(16 * IntPtr.Size) };
            if (!N.gst_buffer_map(raw, info.native, (int)flags))
            {
                Marshal.FreeHGlobal(info.native);
                info.native = IntPtr.Zero;
                return false;
            }
            IntPtr data = Marshal.ReadIntPtr(info.native, 2 * IntPtr.Size);
            long size = Marshal.ReadIntPtr(info.native, 3 * IntPtr.Size).ToInt64();
            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, (int)size);
            info.Data = bytes;
            info.Size = (ulong)size;
            return true;
        }

        public void Unmap(MapInfo info)
        {
            if (info.native == IntPtr.Zero) return;
            N.gst_buffer_unmap(raw, info.native);
            Marshal.FreeHGlobal(info.native);
        }
    }

    public class Device : Object
    {
        internal Device(IntPtr raw) : base(raw) { }
        public string DisplayName => N.Str(N.gst_device_get_display_name(Handle), true);
        public string DeviceClass => N.Str(N.gst_device_get_device_class(Handle), true);
    }

    public class DeviceMonitor : Object
    {
        public DeviceMonitor() : base(N.g_object_ref_sink(N.gst_device_monitor_new())) { }

        public uint AddFilter(string classes, Caps caps) => N.gst_device_monitor_add_filter(Handle, classes, caps?.Handle ?? IntPtr.Zero);
        public Device[] Devices => N.List<Device>(N.gst_device_monitor_get_devices(Handle));
        public bool Start() => N.gst_device_monitor_start(Handle);
        public Bus Bus => Wrap(N.gst_device_monitor_get_bus(Handle), true) as Bus;
    }

    /// <summary>A tag list borrowed from its owner (discoverer info), which this keeps alive.</summary>
    public class TagList
    {
        readonly object owner;
        internal IntPtr Handle { get; }

        internal TagList(IntPtr raw, object owner)
        {
            Handle = raw;
            this.owner = owner;
        }

        static readonly N.TagCb each = (list, tag, data) =>
        {
            var call = (Tuple<TagList, TagForeachFunc>)GCHandle.FromIntPtr(data).Target;
            Callbacks.Guard(() => call.Item2(call.Item1, N.Str(tag)), 0);
        };

        public void Foreach(TagForeachFunc func)
        {
            var h = GCHandle.Alloc(Tuple.Create(this, func));
            try { N.gst_tag_list_foreach(Handle, each, GCHandle.ToIntPtr(h)); }
            finally { h.Free(); }
        }

        public static bool CopyValue(ref GLib.Value dest, TagList list, string tag)
        {
            IntPtr v = N.NewValue();
            try
            {
                if (!N.gst_tag_list_copy_value(v, list.Handle, tag)) return false;
                dest = GLib.Value.FromNative(v);
                dest.serialized = N.Str(N.gst_value_serialize(v), true);
                return true;
            }
            finally { N.FreeValue(v); }
        }
    }

    public static class Tag
    {
        public static string GetNick(string tag) => N.Str(N.gst_tag_get_nick(tag));
    }

    /// <summary>
    /// Only values filled by TagList.CopyValue carry GStreamer's text form. Any other value gives
    /// Val.ToString(), while gstreamer-sharp's Serialize asks GStreamer to serialize the value
    /// itself.
    /// </summary>
    public static class Value
    {
        /// <summary>GStreamer's text form of the value (taken from the native value it was read from).</summary>
        public static string Serialize(GLib.Value value) => value.serialized ?? value.Val?.ToString();
    }

    public static class Util
    {
        public static void SetObjectArg(GLib.Object objekt, string name, string value) => N.gst_util_set_object_arg(objekt.Handle, name, value);
    }
}

namespace GtkSharp.GstreamerSharp
{
    /// <summary>
    /// The body is empty here; gstreamer-sharp's Initialize registers its wrapper types with GLib
    /// so that native objects map to them.
    /// </summary>
    public static class ObjectManager
    {
        /// <summary>Wrappers are made by native GType on demand (GLib.Object.Wrap): nothing to register.</summary>
        public static void Initialize() { }
    }
}
