// Stand-in for Basler's pylon C .NET wrapper (PylonC.NET.dll) and the camera it drives: the
// handles, static Pylon/GenApi calls, buffers and enums SyreMex's Camera.cs uses, over ONE
// simulated monochrome camera. The camera has a node map of features with limits (sensor, AoI
// and offsets, binning, gain, black level, gamma, exposure, frame rate, pixel format, trigger,
// acquisition) and a stream grabber that fills the registered buffers with generated frames
// (a planet disc whose brightness follows exposure, gain, black level and gamma, with noise and
// the frame number in the first 32 pixels) at the set size, pixel format and resulting frame
// rate. Written from the calls in Camera.cs, not from the vendor's library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace PylonC.NET
{
    /// <summary>Opaque handle: valid while it refers to an object of the library.</summary>
    public abstract class PylonHandle
    {
        internal object Target;
        public bool IsValid { get { return Target != null; } }
        public void SetInvalid() { Target = null; }
        public override bool Equals(object obj)
        {
            PylonHandle other = obj as PylonHandle;
            return other != null && other.GetType() == GetType() && ReferenceEquals(other.Target, Target);
        }
        public override int GetHashCode() { return Target == null ? 0 : Target.GetHashCode(); }
    }

    public class PYLON_DEVICE_HANDLE : PylonHandle { }
    public class PYLON_DEVICE_INFO_HANDLE : PylonHandle { }
    public class PYLON_STREAMGRABBER_HANDLE : PylonHandle { }
    public class PYLON_STREAMBUFFER_HANDLE : PylonHandle { }
    public class PYLON_WAITOBJECT_HANDLE : PylonHandle { }
    public class PYLON_DEVICECALLBACK_HANDLE : PylonHandle { }
    public class PYLON_FORMAT_CONVERTER_HANDLE : PylonHandle { }
    public class NODEMAP_HANDLE : PylonHandle { }
    public class NODE_HANDLE : PylonHandle { }
    // Declared by Camera.cs as fields only.
    public class NODE_CALLBACK_HANDLE : PylonHandle { }
    public class PYLON_EVENTGRABBER_HANDLE : PylonHandle { }
    public class PYLON_EVENTADAPTER_HANDLE : PylonHandle { }
    public class PYLON_WAITOBJECTS_HANDLE : PylonHandle { }

    public enum EPixelType { Mono8, Mono12, Mono16 }
    public enum EPylonGrabStatus { Idle, Queued, Grabbed, Canceled, Failed }
    public enum EGenApiNodeType { IntegerNode, FloatNode, BooleanNode, EnumerationNode, CommandNode, StringNode }

    /// <summary>Result of one grabbed (or cancelled) buffer.</summary>
    public struct PylonGrabResult_t
    {
        public EPylonGrabStatus Status;
        public PYLON_STREAMBUFFER_HANDLE hBuffer;
        public EPixelType PixelType;
        public int SizeX;
        public int SizeY;
        public int Context;
    }

    /// <summary>Only created by Camera.cs (field initializer).</summary>
    public struct PylonEventResult_t { }

    /// <summary>Only created by Camera.cs (field initializer); no node callback is registered.</summary>
    public class NodeCallbackHandler { }

    public delegate void DeviceCallback(PYLON_DEVICE_HANDLE hDevice);

    /// <summary>
    /// Handler registered for the removal of a device; the simulated camera is never unplugged,
    /// so it is only kept while registered.
    /// </summary>
    public class DeviceCallbackHandler
    {
        public event DeviceCallback CallbackEvent;
    }

    /// <summary>Memory block that frames are grabbed into; Array is pinned while the buffer lives.</summary>
    public class PylonBuffer<T> : IDisposable where T : struct
    {
        private GCHandle m_pin;
        public T[] Array { get; private set; }
        // Format of the frame last written into the buffer.
        internal EPixelType PixelType;
        internal int SizeX, SizeY;

        public PylonBuffer(uint size, bool pinned)
        {
            Array = new T[size / Marshal.SizeOf(typeof(T))];
            if (pinned) m_pin = GCHandle.Alloc(Array, GCHandleType.Pinned);
        }

        public void Dispose()
        {
            if (m_pin.IsAllocated) m_pin.Free();
        }
    }

    public static class GenApi
    {
        internal static string LastError = "";
        internal static string LastDetail = "";

        public static string GetLastErrorMessage() { return LastError; }
        public static string GetLastErrorDetail() { return LastDetail; }

        public static NODE_HANDLE NodeMapGetNode(NODEMAP_HANDLE hMap, string name)
        {
            NodeMap map = Pylon.Get<NodeMap>(hMap);
            Feature f;
            map.Features.TryGetValue(name, out f);
            NODE_HANDLE hNode = new NODE_HANDLE();
            hNode.Target = f;
            return hNode;
        }

        public static EGenApiNodeType NodeGetType(NODE_HANDLE hNode) { return Pylon.Get<Feature>(hNode).Type; }
        public static long IntegerGetValue(NODE_HANDLE hNode) { return Pylon.Get<Feature>(hNode).GetInt(); }
        public static void IntegerSetValue(NODE_HANDLE hNode, long value) { Pylon.Get<Feature>(hNode).SetInt(value); }
        public static void BooleanSetValue(NODE_HANDLE hNode, bool value) { Pylon.Get<Feature>(hNode).SetBool(value); }
    }

    public static class Pylon
    {
        public const uint cPylonAccessModeControl = 0x1;
        public const uint cPylonAccessModeStream = 0x2;
        public const uint cPylonAccessModeEvent = 0x4;

        private static bool s_initialized;
        // The one camera on the simulated bus.
        private static readonly SimCamera s_camera = new SimCamera();

        internal static Exception Error(string message, string detail = "")
        {
            GenApi.LastError = message;
            GenApi.LastDetail = detail;
            return new Exception(message);
        }

        internal static T Get<T>(PylonHandle h) where T : class
        {
            T t = h == null ? null : h.Target as T;
            if (t == null) throw Error("PylonC error #c0000002 'Invalid handle.'", "Invalid " + typeof(T).Name + " handle.");
            return t;
        }

        public static void Initialize() { s_initialized = true; }

        public static uint EnumerateDevices()
        {
            if (!s_initialized) throw Error("PylonC error #c0000003 'Not initialized.'");
            return 1;
        }

        public static PYLON_DEVICE_HANDLE CreateDeviceByIndex(uint index)
        {
            if (index >= EnumerateDevices()) throw Error("PylonC error #c0000004 'Invalid device index.'", "Index " + index + " out of range.");
            Device d = new Device();
            d.Camera = s_camera;
            PYLON_DEVICE_HANDLE hDev = new PYLON_DEVICE_HANDLE();
            hDev.Target = d;
            return hDev;
        }

        public static void DestroyDevice(PYLON_DEVICE_HANDLE hDev)
        {
            Device d = Get<Device>(hDev);
            if (d.Open) throw Error("PylonC error #c0000005 'Device is open.'");
            hDev.SetInvalid();
        }

        /// <summary>
        /// The index must be below the count from EnumerateDevices, and the device must be unowned;
        /// accessMode is never read here. Pylon instead checks whether the requested control,
        /// stream or event access can be granted.
        /// </summary>
        public static bool IsDeviceAccessible(uint index, uint accessMode)
        {
            return index < EnumerateDevices() && s_camera.Owner == null;
        }

        /// <summary>
        /// accessMode is ignored in this stub. The only check is that the one simulated camera is
        /// not already owned by another Device. Pylon opens the device with the access rights the
        /// mode asks for.
        /// </summary>
        public static void DeviceOpen(PYLON_DEVICE_HANDLE hDev, uint accessMode)
        {
            Device d = Get<Device>(hDev);
            lock (d.Camera)
            {
                if (d.Open || (d.Camera.Owner != null && d.Camera.Owner != d)) throw Error("PylonC error #c2000001 'Failed to open device.'", "The device is already opened.");
                d.Camera.Owner = d;
                d.Open = true;
            }
        }

        public static void DeviceClose(PYLON_DEVICE_HANDLE hDev)
        {
            Device d = Get<Device>(hDev);
            if (!d.Open) throw Error("PylonC error #c0000006 'Device is not open.'");
            lock (d.Camera)
            {
                d.Camera.Stop();
                d.Camera.Grabber = new Grabber();
                d.Camera.Removal = null;
                d.Camera.Owner = null;
                d.Open = false;
            }
        }

        public static bool DeviceIsOpen(PYLON_DEVICE_HANDLE hDev) { return Get<Device>(hDev).Open; }

        private static SimCamera OpenCamera(PYLON_DEVICE_HANDLE hDev)
        {
            Device d = Get<Device>(hDev);
            if (!d.Open) throw Error("PylonC error #c0000006 'Device is not open.'");
            return d.Camera;
        }

        private static Feature Node(PYLON_DEVICE_HANDLE hDev, string name)
        {
            Feature f;
            if (!OpenCamera(hDev).Nodes.Features.TryGetValue(name, out f)) throw Error("PylonC error #c0000007 'Node not existing.'", "There is no feature named '" + name + "'.");
            return f;
        }

        /// <summary>Names "EnumEntry_Feature_Entry" ask for one entry of an enumeration.</summary>
        private static bool EntryExists(SimCamera cam, string name)
        {
            if (!name.StartsWith("EnumEntry_")) return cam.Nodes.Features.ContainsKey(name);
            string rest = name.Substring("EnumEntry_".Length);
            int cut = rest.IndexOf('_');
            Feature f;
            return cut > 0 && cam.Nodes.Features.TryGetValue(rest.Substring(0, cut), out f)
                && f.Entries != null && Array.IndexOf(f.Entries, rest.Substring(cut + 1)) >= 0;
        }

        /// <summary>
        /// The implemented, available and readable queries all give the same answer in this stub:
        /// whether the node, or the "EnumEntry_Feature_Entry" entry, exists. Pylon can report a
        /// feature as implemented but not available or not readable in the current camera state.
        /// </summary>
        public static bool DeviceFeatureIsImplemented(PYLON_DEVICE_HANDLE hDev, string name) { return EntryExists(OpenCamera(hDev), name); }
        public static bool DeviceFeatureIsAvailable(PYLON_DEVICE_HANDLE hDev, string name) { return EntryExists(OpenCamera(hDev), name); }
        public static bool DeviceFeatureIsReadable(PYLON_DEVICE_HANDLE hDev, string name) { return EntryExists(OpenCamera(hDev), name); }

        public static bool DeviceFeatureIsWritable(PYLON_DEVICE_HANDLE hDev, string name)
        {
            Feature f;
            return OpenCamera(hDev).Nodes.Features.TryGetValue(name, out f) && f.Writable;
        }

        public static void DeviceFeatureFromString(PYLON_DEVICE_HANDLE hDev, string name, string value) { Node(hDev, name).FromString(value); }
        public static string DeviceFeatureToString(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).ToText(); }
        public static void DeviceSetIntegerFeature(PYLON_DEVICE_HANDLE hDev, string name, long value) { Node(hDev, name).SetInt(value); }
        public static long DeviceGetIntegerFeature(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).GetInt(); }
        public static long DeviceGetIntegerFeatureMin(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).IntMin(); }
        public static long DeviceGetIntegerFeatureMax(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).IntMax(); }
        public static long DeviceGetIntegerFeatureInc(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).Inc; }
        public static void DeviceSetFloatFeature(PYLON_DEVICE_HANDLE hDev, string name, double value) { Node(hDev, name).SetFloat(value); }
        public static double DeviceGetFloatFeature(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).GetFloat(); }
        public static double DeviceGetFloatFeatureMin(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).FloatMin(); }
        public static double DeviceGetFloatFeatureMax(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).FloatMax(); }
        public static void DeviceSetBooleanFeature(PYLON_DEVICE_HANDLE hDev, string name, bool value) { Node(hDev, name).SetBool(value); }
        public static bool DeviceGetBooleanFeature(PYLON_DEVICE_HANDLE hDev, string name) { return Node(hDev, name).GetBool(); }
        public static void DeviceExecuteCommandFeature(PYLON_DEVICE_HANDLE hDev, string name) { Node(hDev, name).Execute(); }

        public static NODEMAP_HANDLE DeviceGetNodeMap(PYLON_DEVICE_HANDLE hDev)
        {
            NODEMAP_HANDLE hMap = new NODEMAP_HANDLE();
            hMap.Target = OpenCamera(hDev).Nodes;
            return hMap;
        }

        public static NODEMAP_HANDLE DeviceGetTLNodeMap(PYLON_DEVICE_HANDLE hDev)
        {
            NODEMAP_HANDLE hMap = new NODEMAP_HANDLE();
            hMap.Target = OpenCamera(hDev).TLNodes;
            return hMap;
        }

        public static PYLON_DEVICE_INFO_HANDLE DeviceGetDeviceInfoHandle(PYLON_DEVICE_HANDLE hDev)
        {
            PYLON_DEVICE_INFO_HANDLE hInfo = new PYLON_DEVICE_INFO_HANDLE();
            hInfo.Target = Get<Device>(hDev).Camera;
            return hInfo;
        }

        /// <summary>
        /// This stub answers only SerialNumber, ModelName and FriendlyName. Any other name throws,
        /// including properties that pylon's device info does carry, such as VendorName.
        /// </summary>
        public static string DeviceInfoGetPropertyValueByName(PYLON_DEVICE_INFO_HANDLE hInfo, string name)
        {
            SimCamera cam = Get<SimCamera>(hInfo);
            switch (name)
            {
                case "SerialNumber": return SimCamera.Serial;
                case "ModelName": return SimCamera.Model;
                case "FriendlyName": return SimCamera.Model + " (" + SimCamera.Serial + ")";
                default: throw Error("PylonC error #c0000008 'Property not found.'", "No device info property '" + name + "'.");
            }
        }

        public static PYLON_DEVICECALLBACK_HANDLE DeviceRegisterRemovalCallback(PYLON_DEVICE_HANDLE hDev, DeviceCallbackHandler handler)
        {
            SimCamera cam = OpenCamera(hDev);
            cam.Removal = handler;
            PYLON_DEVICECALLBACK_HANDLE hCb = new PYLON_DEVICECALLBACK_HANDLE();
            hCb.Target = handler;
            return hCb;
        }

        public static void DeviceDeregisterRemovalCallback(PYLON_DEVICE_HANDLE hDev, PYLON_DEVICECALLBACK_HANDLE hCb)
        {
            SimCamera cam = OpenCamera(hDev);
            if (cam.Removal != Get<DeviceCallbackHandler>(hCb)) throw Error("PylonC error #c0000009 'Callback not registered.'");
            cam.Removal = null;
            hCb.SetInvalid();
        }

        public static uint DeviceGetNumStreamGrabberChannels(PYLON_DEVICE_HANDLE hDev) { OpenCamera(hDev); return 1; }

        public static PYLON_STREAMGRABBER_HANDLE DeviceGetStreamGrabber(PYLON_DEVICE_HANDLE hDev, uint channel)
        {
            SimCamera cam = OpenCamera(hDev);
            if (channel != 0) throw Error("PylonC error #c000000a 'Invalid stream channel.'");
            PYLON_STREAMGRABBER_HANDLE hGrabber = new PYLON_STREAMGRABBER_HANDLE();
            hGrabber.Target = cam.Grabber;
            return hGrabber;
        }

        private static Grabber OpenGrabber(PYLON_STREAMGRABBER_HANDLE h)
        {
            Grabber g = Get<Grabber>(h);
            if (!g.Opened) throw Error("PylonC error #c000000b 'Stream grabber is not open.'");
            return g;
        }

        public static void StreamGrabberOpen(PYLON_STREAMGRABBER_HANDLE hGrabber) { Get<Grabber>(hGrabber).Opened = true; }

        public static void StreamGrabberClose(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            Grabber g = OpenGrabber(hGrabber);
            if (g.Prepared) throw Error("PylonC error #c000000c 'Grab not finished.'", "Call FinishGrab before closing the stream grabber.");
            g.Opened = false;
        }

        public static PYLON_WAITOBJECT_HANDLE StreamGrabberGetWaitObject(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            PYLON_WAITOBJECT_HANDLE hWait = new PYLON_WAITOBJECT_HANDLE();
            hWait.Target = OpenGrabber(hGrabber);
            return hWait;
        }

        public static NODEMAP_HANDLE StreamGrabberGetNodeMap(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            NODEMAP_HANDLE hMap = new NODEMAP_HANDLE();
            hMap.Target = OpenGrabber(hGrabber).Nodes;
            return hMap;
        }

        public static void StreamGrabberSetMaxNumBuffer(PYLON_STREAMGRABBER_HANDLE hGrabber, uint count) { OpenGrabber(hGrabber).Nodes.Features["MaxNumBuffer"].SetInt(count); }
        public static void StreamGrabberSetMaxBufferSize(PYLON_STREAMGRABBER_HANDLE hGrabber, uint size) { OpenGrabber(hGrabber).Nodes.Features["MaxBufferSize"].SetInt(size); }

        public static void StreamGrabberPrepareGrab(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            Grabber g = OpenGrabber(hGrabber);
            if (g.Prepared) throw Error("PylonC error #c000000d 'Grab already prepared.'");
            g.Prepared = true;
        }

        public static void StreamGrabberFinishGrab(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            Grabber g = OpenGrabber(hGrabber);
            if (g.Registered.Count > 0) throw Error("PylonC error #c000000e 'Buffers still registered.'");
            g.Prepared = false;
        }

        /// <summary>
        /// Only PylonBuffer&lt;byte&gt; is accepted here; any other element type throws. The pylon
        /// wrapper's generic buffer registration also takes buffers of other element types.
        /// MaxBufferSize is stored by StreamGrabberSetMaxBufferSize but never checked against the
        /// buffer in this stub.
        /// </summary>
        public static PYLON_STREAMBUFFER_HANDLE StreamGrabberRegisterBuffer<T>(PYLON_STREAMGRABBER_HANDLE hGrabber, ref PylonBuffer<T> buffer) where T : struct
        {
            Grabber g = OpenGrabber(hGrabber);
            if (!g.Prepared) throw Error("PylonC error #c000000f 'Grab not prepared.'");
            if (g.Registered.Count >= g.Nodes.Features["MaxNumBuffer"].GetInt()) throw Error("PylonC error #c0000010 'Too many buffers.'", "MaxNumBuffer is " + g.Nodes.Features["MaxNumBuffer"].GetInt() + ".");
            PylonBuffer<byte> bytes = buffer as PylonBuffer<byte>;
            if (bytes == null) throw Error("PylonC error #c0000011 'Buffer type not supported.'");
            StreamBuffer sb = new StreamBuffer();
            sb.Buffer = bytes;
            lock (g) g.Registered.Add(sb);
            PYLON_STREAMBUFFER_HANDLE hBuffer = new PYLON_STREAMBUFFER_HANDLE();
            hBuffer.Target = sb;
            return hBuffer;
        }

        public static void StreamGrabberDeregisterBuffer(PYLON_STREAMGRABBER_HANDLE hGrabber, PYLON_STREAMBUFFER_HANDLE hBuffer)
        {
            Grabber g = OpenGrabber(hGrabber);
            StreamBuffer sb = Get<StreamBuffer>(hBuffer);
            lock (g)
            {
                bool queued = g.Input.Contains(sb);
                foreach (PylonGrabResult_t r in g.Output)
                    if (r.hBuffer.Target == sb) queued = true;
                if (queued) throw Error("PylonC error #c0000012 'Buffer still queued.'");
                g.Registered.Remove(sb);
            }
        }

        public static void StreamGrabberQueueBuffer(PYLON_STREAMGRABBER_HANDLE hGrabber, PYLON_STREAMBUFFER_HANDLE hBuffer, int context)
        {
            Grabber g = OpenGrabber(hGrabber);
            StreamBuffer sb = Get<StreamBuffer>(hBuffer);
            lock (g)
            {
                if (!g.Registered.Contains(sb)) throw Error("PylonC error #c0000013 'Buffer not registered.'");
                if (g.Input.Contains(sb)) throw Error("PylonC error #c0000014 'Buffer already queued.'");
                sb.Context = context;
                g.Input.Enqueue(sb);
            }
        }

        public static bool StreamGrabberRetrieveResult(PYLON_STREAMGRABBER_HANDLE hGrabber, out PylonGrabResult_t result)
        {
            Grabber g = OpenGrabber(hGrabber);
            lock (g)
            {
                result = new PylonGrabResult_t();
                if (g.Output.Count == 0) return false;
                result = g.Output[0];
                g.Output.RemoveAt(0);
                return true;
            }
        }

        /// <summary>Moves every queued buffer to the output queue with status Canceled.</summary>
        public static void StreamGrabberCancelGrab(PYLON_STREAMGRABBER_HANDLE hGrabber)
        {
            Grabber g = OpenGrabber(hGrabber);
            lock (g)
            {
                while (g.Input.Count > 0)
                {
                    StreamBuffer sb = g.Input.Dequeue();
                    PylonGrabResult_t result = new PylonGrabResult_t();
                    result.Status = EPylonGrabStatus.Canceled;
                    result.hBuffer = new PYLON_STREAMBUFFER_HANDLE();
                    result.hBuffer.Target = sb;
                    result.Context = sb.Context;
                    g.Output.Add(result);
                }
                Monitor.PulseAll(g);
            }
        }

        /// <summary>True as soon as a result waits in the output queue, false after timeoutMs.</summary>
        public static bool WaitObjectWait(PYLON_WAITOBJECT_HANDLE hWait, uint timeoutMs)
        {
            Grabber g = Get<Grabber>(hWait);
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (g)
            {
                while (g.Output.Count == 0)
                {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !Monitor.Wait(g, left) && g.Output.Count == 0) return false;
                }
                return true;
            }
        }

        public static bool IsMono(EPixelType t) { return t == EPixelType.Mono8 || t == EPixelType.Mono12 || t == EPixelType.Mono16; }
        // The simulated sensor has no colour filter, so no pixel type of it is a Bayer pattern.
        public static bool IsBayer(EPixelType t) { return !IsMono(t); }

        /// <summary>Converter to Mono8 with rows packed to outAlignment bytes.</summary>
        public static PYLON_FORMAT_CONVERTER_HANDLE PixelFormatConverterCreate(PYLON_DEVICE_HANDLE hDev, int outAlignment)
        {
            OpenCamera(hDev);
            if (outAlignment < 1) throw Error("PylonC error #c0000015 'Invalid alignment.'");
            Converter c = new Converter();
            c.Alignment = outAlignment;
            PYLON_FORMAT_CONVERTER_HANDLE hConv = new PYLON_FORMAT_CONVERTER_HANDLE();
            hConv.Target = c;
            return hConv;
        }

        /// <summary>
        /// Converts the frame in inBuffer to Mono8 (the upper 8 of the significant bits),
        /// allocating outBuffer when it is null or too small.
        /// </summary>
        public static void PixelFormatConverterConvert<TOut, TIn>(PYLON_FORMAT_CONVERTER_HANDLE hConv, ref PylonBuffer<TOut> outBuffer, PylonBuffer<TIn> inBuffer)
            where TOut : struct where TIn : struct
        {
            Converter c = Get<Converter>(hConv);
            PylonBuffer<byte> src = inBuffer as PylonBuffer<byte>;
            if (src == null || typeof(TOut) != typeof(byte)) throw Error("PylonC error #c0000011 'Buffer type not supported.'");
            int w = src.SizeX, h = src.SizeY;
            int stride = (w + c.Alignment - 1) / c.Alignment * c.Alignment;
            PylonBuffer<byte> dst = outBuffer as PylonBuffer<byte>;
            if (dst == null || dst.Array.Length < stride * h)
            {
                if (dst != null) dst.Dispose();
                dst = new PylonBuffer<byte>((uint)(stride * h), true);
            }
            byte[] s = src.Array, d = dst.Array;
            int shift = src.PixelType == EPixelType.Mono12 ? 4 : 8;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    d[y * stride + x] = src.PixelType == EPixelType.Mono8 ? s[i] : (byte)((s[2 * i] | s[2 * i + 1] << 8) >> shift);
                }
            }
            dst.PixelType = EPixelType.Mono8;
            dst.SizeX = w;
            dst.SizeY = h;
            outBuffer = (PylonBuffer<TOut>)(object)dst;
        }

        public static void PixelFormatConverterDestroy(PYLON_FORMAT_CONVERTER_HANDLE hConv)
        {
            Get<Converter>(hConv);
            hConv.SetInvalid();
        }

        /// <summary>One "Name=value" line per writable, non-command feature of the map.</summary>
        public static string FeaturePersistenceSaveToString(NODEMAP_HANDLE hMap)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Feature f in Get<NodeMap>(hMap).Features.Values)
            {
                if (f.Writable && f.Type != EGenApiNodeType.CommandNode) sb.Append(f.Name).Append('=').Append(f.ToText()).Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes back the values of a saved string. With validate, an unknown feature or a
        /// malformed line is an error; without, such lines are skipped.
        /// </summary>
        public static void FeaturePersistenceLoadFromString(NODEMAP_HANDLE hMap, string config, bool validate)
        {
            NodeMap map = Get<NodeMap>(hMap);
            foreach (string line in config.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                Feature f = null;
                if (eq < 0 || !map.Features.TryGetValue(line.Substring(0, eq), out f))
                {
                    if (validate) throw Error("PylonC error #c0000016 'Invalid feature file.'", "Cannot apply line '" + line + "'.");
                    continue;
                }
                f.FromString(line.Substring(eq + 1));
            }
        }
    }

    internal class Device
    {
        public SimCamera Camera;
        public bool Open;
    }

    internal class StreamBuffer
    {
        public PylonBuffer<byte> Buffer;
        public int Context;
    }

    internal class Converter
    {
        public int Alignment;
    }

    internal class Grabber
    {
        public bool Opened, Prepared;
        public readonly List<StreamBuffer> Registered = new List<StreamBuffer>();
        public readonly Queue<StreamBuffer> Input = new Queue<StreamBuffer>();
        public readonly List<PylonGrabResult_t> Output = new List<PylonGrabResult_t>();
        public readonly NodeMap Nodes = new NodeMap();

        public Grabber()
        {
            Feature f = Nodes.Add(new Feature("MaxNumBuffer", EGenApiNodeType.IntegerNode));
            f.Min = 1;
            f.Max = 256;
            f.Value = 16;
            f = Nodes.Add(new Feature("MaxBufferSize", EGenApiNodeType.IntegerNode));
            f.Min = 1;
            f.Max = int.MaxValue;
            f.Value = 1;
        }
    }

    internal class NodeMap
    {
        public readonly Dictionary<string, Feature> Features = new Dictionary<string, Feature>();
        public Feature Add(Feature f) { Features.Add(f.Name, f); return f; }
    }

    /// <summary>
    /// One node of a node map. Integer and float nodes check their limits (and integer ones their
    /// increment); limits may be computed from other nodes; Locked makes a node read-only while
    /// the camera acquires.
    /// </summary>
    internal class Feature
    {
        public readonly string Name;
        public readonly EGenApiNodeType Type;
        public double Value;
        public double Min, Max;
        public long Inc = 1;
        public Func<double> MinOf, MaxOf, ValueOf;
        public string[] Entries;
        public string Text;
        public bool ReadOnly;
        public Func<bool> Locked;
        public Action Changed;

        public Feature(string name, EGenApiNodeType type) { Name = name; Type = type; }

        public bool Writable { get { return !ReadOnly && (Locked == null || !Locked()); } }
        public long IntMin() { Expect(EGenApiNodeType.IntegerNode); return (long)(MinOf != null ? MinOf() : Min); }
        public long IntMax() { Expect(EGenApiNodeType.IntegerNode); return (long)(MaxOf != null ? MaxOf() : Max); }
        public double FloatMin() { Expect(EGenApiNodeType.FloatNode); return MinOf != null ? MinOf() : Min; }
        public double FloatMax() { Expect(EGenApiNodeType.FloatNode); return MaxOf != null ? MaxOf() : Max; }
        public double Current { get { return ValueOf != null ? ValueOf() : Value; } }
        public long GetInt() { Expect(EGenApiNodeType.IntegerNode); return (long)Current; }
        public double GetFloat() { Expect(EGenApiNodeType.FloatNode); return Current; }
        public bool GetBool() { Expect(EGenApiNodeType.BooleanNode); return Value != 0; }

        private void Expect(EGenApiNodeType type)
        {
            if (Type != type) throw Pylon.Error("PylonC error #c0000017 'Wrong node type.'", "'" + Name + "' is not a " + type + ".");
        }

        private void Write(double v)
        {
            if (!Writable) throw Pylon.Error("PylonC error #c0000018 'Node is not writable.'", "'" + Name + "' cannot be written now.");
            Value = v;
            if (Changed != null) Changed();
        }

        public void SetInt(long v)
        {
            Expect(EGenApiNodeType.IntegerNode);
            long min = IntMin();
            if (v < min || v > IntMax() || (v - min) % Inc != 0)
                throw Pylon.Error("PylonC error #c0000019 'Value out of range.'", "Value " + v + " for '" + Name + "' must be in [" + min + ", " + IntMax() + "] with increment " + Inc + ".");
            Write(v);
        }

        public void SetFloat(double v)
        {
            Expect(EGenApiNodeType.FloatNode);
            if (v < FloatMin() || v > FloatMax())
                throw Pylon.Error("PylonC error #c0000019 'Value out of range.'", "Value " + v + " for '" + Name + "' must be in [" + FloatMin() + ", " + FloatMax() + "].");
            Write(v);
        }

        public void SetBool(bool v) { Expect(EGenApiNodeType.BooleanNode); Write(v ? 1 : 0); }

        public void Execute()
        {
            Expect(EGenApiNodeType.CommandNode);
            Write(0);
        }

        public string ToText()
        {
            switch (Type)
            {
                case EGenApiNodeType.IntegerNode: return GetInt().ToString(CultureInfo.InvariantCulture);
                case EGenApiNodeType.FloatNode: return Current.ToString("R", CultureInfo.InvariantCulture);
                case EGenApiNodeType.BooleanNode: return Value != 0 ? "1" : "0";
                case EGenApiNodeType.EnumerationNode: return Entries[(int)Value];
                case EGenApiNodeType.StringNode: return Text;
                default: throw Pylon.Error("PylonC error #c0000017 'Wrong node type.'", "'" + Name + "' has no value.");
            }
        }

        public void FromString(string s)
        {
            switch (Type)
            {
                case EGenApiNodeType.IntegerNode: SetInt(long.Parse(s, CultureInfo.InvariantCulture)); break;
                case EGenApiNodeType.FloatNode: SetFloat(double.Parse(s, CultureInfo.InvariantCulture)); break;
                case EGenApiNodeType.BooleanNode: SetBool(s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                case EGenApiNodeType.EnumerationNode:
                    int i = Array.IndexOf(Entries, s);
                    if (i < 0) throw Pylon.Error("PylonC error #c000001a 'Enumeration entry not found.'", "'" + Name + "' has no entry '" + s + "'.");
                    Write(i);
                    break;
                default: throw Pylon.Error("PylonC error #c0000018 'Node is not writable.'", "'" + Name + "' cannot be set from a string.");
            }
        }
    }
}
