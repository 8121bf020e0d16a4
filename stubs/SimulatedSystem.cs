// Stand-in for the real-time system behind the native client layer, which cannot be had here: one
// simulated system in memory, shared by the NativeMethods and Module1 stand-ins. Native objects are
// blocks from Marshal.AllocHGlobal; what the stand-in knows of them it keeps in tables keyed by address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using torneTec.HostCoreServer.FeatureClientWrapper;

internal static unsafe class SimulatedSystem
{
    #region Return codes

    internal const int DS_ERR_INVALID_HANDLE = 0x1001;
    internal const int DS_ERR_ACCESS_DENIED = 0x1002;
    internal const int DS_ERR_INVALID_ACCESS_LEVEL = 0x1003;
    internal const int DS_ERR_APPL_NOT_RUNNING = 0x1004;
    internal const int DS_ERR_APPL_RUNNING = 0x1005;
    internal const int DS_ERR_APPL_UNKNOWN = 0x1006;
    internal const int DS_ERR_NOT_IN_FLASH = 0x1007;
    internal const int DS_ERR_TIMEOUT = 0x1008;
    internal const int DS_ERR_UNKNOWN_PARAMETER = 0x1009;
    internal const int DS_ERR_BUFFER_TOO_SMALL = 0x100A;

    #endregion

    #region State

    /// <summary>
    /// Size of the blocks that stand for handles the native types of which have no size here.
    /// </summary>
    internal const int HandleSize = 8;

    /// <summary>
    /// The module and dispatcher node that the application manager's events name.
    /// </summary>
    private const uint ApplManModuleId = 0x11e;
    private const uint DispatcherNodeId = 1;

    internal static readonly int[] AccessLevels =
    {
        HifMgrConst.FCW_BASIC_ACCESS,
        HifMgrConst.FCW_CN_SHARED_APPL_BASIC_ACCESS,
        HifMgrConst.FCW_CN_SHARED_APPL_SHARED_ACCESS,
        HifMgrConst.FCW_CN_SHARED_APPL_EXCLUSIVE_ACCESS,
        HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS
    };

    /// <summary>
    /// The filter IDs that select events, with the event parameter each one compares.
    /// </summary>
    private static readonly Dictionary<int, uint> EventFilterParameters = new Dictionary<int, uint>
    {
        { HifMgrConst.FCW_FILTER_ID_EVENT_TYPE, HifMgrEventPacketConst.FCW_ParameterID_EventType },
        { HifMgrConst.FCW_FILTER_ID_MODULE_ID, HifMgrEventPacketConst.FCW_ParameterID_ModulID },
        { HifMgrConst.FCW_FILTER_ID_APPLICATION_ID, HifMgrEventPacketConst.FCW_ParameterID_RtApplicationID },
        { HifMgrConst.FCW_FILTER_ID_EVENT_ID, HifMgrEventPacketConst.FCW_ParameterID_EventID }
    };

    /// <summary>
    /// Guards the event queues; a receive call waits on it.
    /// </summary>
    internal static readonly object Sync = new object();

    internal static readonly void* Allocator = (void*)Marshal.AllocHGlobal(HandleSize);
    internal static readonly Dictionary<IntPtr, List<string>> ErrorLists = new Dictionary<IntPtr, List<string>>();
    internal static readonly Dictionary<IntPtr, Connection> Connections = new Dictionary<IntPtr, Connection>();
    internal static readonly Dictionary<IntPtr, Restriction> Restrictions = new Dictionary<IntPtr, Restriction>();
    internal static readonly Dictionary<IntPtr, EventClient> EventClients = new Dictionary<IntPtr, EventClient>();
    internal static readonly Dictionary<IntPtr, Filter> Filters = new Dictionary<IntPtr, Filter>();
    internal static readonly Dictionary<IntPtr, Dictionary<uint, byte[]>> EventPackets = new Dictionary<IntPtr, Dictionary<uint, byte[]>>();
    internal static readonly Dictionary<IntPtr, object> ApplGroupHandles = new Dictionary<IntPtr, object>();
    internal static readonly Dictionary<IntPtr, Connection> InventoryRootHandles = new Dictionary<IntPtr, Connection>();
    internal static readonly Dictionary<IntPtr, InventoryItem> InventoryItems = new Dictionary<IntPtr, InventoryItem>();
    internal static readonly Dictionary<IntPtr, string> InventoryAddresses = new Dictionary<IntPtr, string>();

    /// <summary>
    /// False once the background threads are stopped, until a new event client handle starts them.
    /// </summary>
    internal static bool EventThreadsRunning = true;
    private static uint eventCounter;

    internal class Connection
    {
        internal readonly HashSet<uint> Loaded = new HashSet<uint>();
        internal readonly HashSet<uint> Running = new HashSet<uint>();
        internal readonly HashSet<ulong> Flash = new HashSet<ulong>();
    }

    internal class Restriction
    {
        internal Connection Device;
        internal readonly Dictionary<uint, int> Levels = new Dictionary<uint, int>();
    }

    internal class EventClient
    {
        internal Connection Device;
        internal readonly List<Filter> AppliedFilters = new List<Filter>();
        internal readonly Queue<Dictionary<uint, byte[]>> Events = new Queue<Dictionary<uint, byte[]>>();
    }

    internal class Filter
    {
        internal EventClient Client;
        internal readonly Dictionary<int, byte[]> Values = new Dictionary<int, byte[]>();

        internal bool Matches(Dictionary<uint, byte[]> eventParameters)
        {
            uint parameterId;
            return Values.All(value => !EventFilterParameters.TryGetValue(value.Key, out parameterId)
                                       || eventParameters[parameterId].SequenceEqual(value.Value));
        }
    }

    /// <summary>
    /// An inventory item; its texts are UTF-8 C strings that are freed with it.
    /// </summary>
    internal class InventoryItem
    {
        internal IntPtr Name;
        internal readonly List<InventoryParameter> Parameters = new List<InventoryParameter>();
        internal readonly List<IntPtr> Children = new List<IntPtr>();
        internal readonly List<IntPtr> Texts = new List<IntPtr>();

        internal IntPtr AddText(string text)
        {
            IntPtr native = Marshal.StringToCoTaskMemUTF8(text);
            Texts.Add(native);
            return native;
        }
    }

    internal class InventoryParameter
    {
        internal IntPtr Name, Unit, TypeName, Value, Description;
        internal uint Index;
        internal int IsModifiable, Type, Relevance;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Adds an entry to the error list, if it is a live one, and returns the code.
    /// </summary>
    internal static int Fail(DsCErrorListPool* errList, int code, string text)
    {
        List<string> entries = Lookup(ErrorLists, errList);
        entries?.Add($"0x{code:X4}: {text}");
        return code;
    }

    internal static void* Register<T>(Dictionary<IntPtr, T> table, T value, int size)
    {
        IntPtr block = Marshal.AllocHGlobal(size);
        table.Add(block, value);
        return (void*)block;
    }

    internal static T Lookup<T>(Dictionary<IntPtr, T> table, void* handle) where T : class
    {
        T value;
        table.TryGetValue((IntPtr)handle, out value);
        return value;
    }

    internal static int Release<T>(DsCErrorListPool* errList, Dictionary<IntPtr, T> table, void* handle)
    {
        if (!table.Remove((IntPtr)handle))
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid handle.");
        }
        Marshal.FreeHGlobal((IntPtr)handle);
        return 0;
    }

    /// <summary>
    /// Both handles must be live and belong together; for an application the restriction handle
    /// must also hold a level above the two basic ones.
    /// </summary>
    internal static int CheckAccess(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, uint? applicationId,
                                    out Connection connection)
    {
        connection = Lookup(Connections, cnHandle);
        Restriction restriction = Lookup(Restrictions, restrictionHandle);
        if (connection == null || restriction == null || restriction.Device != connection)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid device or access restriction handle.");
        }
        int level;
        if (applicationId.HasValue
            && (!restriction.Levels.TryGetValue(applicationId.Value, out level)
                || level == HifMgrConst.FCW_BASIC_ACCESS || level == HifMgrConst.FCW_CN_SHARED_APPL_BASIC_ACCESS))
        {
            return Fail(errList, DS_ERR_ACCESS_DENIED, $"No access level granted to control application {applicationId}.");
        }
        return 0;
    }

    /// <summary>
    /// Queues the event for every event client of the connection whose applied filters it matches.
    /// </summary>
    internal static void RaiseEvent(Connection connection, uint eventId, uint applicationId)
    {
        lock (Sync)
        {
            if (!EventThreadsRunning)
            {
                return;
            }
            Dictionary<uint, byte[]> parameters = new Dictionary<uint, byte[]>
            {
                { HifMgrEventPacketConst.FCW_ParameterID_EventType, BitConverter.GetBytes(HifMgrConst.FCW_EVENT_TYPE_BASE_EVENTS) },
                { HifMgrEventPacketConst.FCW_ParameterID_DispatcherNodeID, BitConverter.GetBytes(DispatcherNodeId) },
                { HifMgrEventPacketConst.FCW_ParameterID_ModulID, BitConverter.GetBytes(ApplManModuleId) },
                { HifMgrEventPacketConst.FCW_ParameterID_EventID, BitConverter.GetBytes(eventId) },
                { HifMgrEventPacketConst.FCW_ParameterID_EventCounter, BitConverter.GetBytes(++eventCounter) },
                { HifMgrEventPacketConst.FCW_ParameterID_RtApplicationID, BitConverter.GetBytes(applicationId) },
                { HifMgrEventPacketConst.FCW_ParameterID_TimeStamp, BitConverter.GetBytes(DateTime.UtcNow.Ticks) }
            };
            foreach (EventClient client in EventClients.Values)
            {
                if (client.Device == connection && client.AppliedFilters.All(filter => filter.Matches(parameters)))
                {
                    client.Events.Enqueue(parameters);
                }
            }
            Monitor.PulseAll(Sync);
        }
    }

    #endregion
}
