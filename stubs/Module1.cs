// Stand-in for the native module functions of the real-time system's client layer (the native side
// of the mixed assembly), which cannot be had here: the host interface manager calls (DsHIM_...) and
// the inventory calls, on the system that SimulatedSystem simulates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using static SimulatedSystem;

internal static unsafe class Module1
{
    #region Handles

    internal static int DsHIM_createDeviceHandle(DsCErrorListPool* errList, void** cnHandle)
    {
        *cnHandle = Register(Connections, new Connection(), HandleSize);
        return 0;
    }

    internal static int DsHIM_deleteDeviceHandle(DsCErrorListPool* errList, void* cnHandle)
    {
        return Release(errList, Connections, cnHandle);
    }

    internal static int DsHIM_createAccessRestrictionHandle(DsCErrorListPool* errList, void* cnHandle, void** restrictionHandle)
    {
        Connection connection = Lookup(Connections, cnHandle);
        if (connection == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid device handle.");
        }
        *restrictionHandle = Register(Restrictions, new Restriction { Device = connection }, HandleSize);
        return 0;
    }

    internal static int DsHIM_deleteAccessRestrictionHandle(DsCErrorListPool* errList, void* restrictionHandle)
    {
        return Release(errList, Restrictions, restrictionHandle);
    }

    /// <summary>
    /// The level must be one of the five access constants; it is kept for the application.
    /// </summary>
    internal static int DsHIM_requestAccessRestrictionLevel(DsCErrorListPool* errList, void* restrictionHandle,
                                                            uint applicationId, int accessLevel)
    {
        Restriction restriction = Lookup(Restrictions, restrictionHandle);
        if (restriction == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid access restriction handle.");
        }
        if (!AccessLevels.Contains(accessLevel))
        {
            return Fail(errList, DS_ERR_INVALID_ACCESS_LEVEL, $"Unknown access level 0x{accessLevel:X8}.");
        }
        restriction.Levels[applicationId] = accessLevel;
        return 0;
    }

    #endregion

    #region Events

    /// <summary>
    /// A new event client starts the background threads again.
    /// </summary>
    internal static int DsHIM_createEventClientHandle(DsCErrorListPool* errList, void* cnHandle, void** eventHandle)
    {
        lock (Sync)
        {
            Connection connection = Lookup(Connections, cnHandle);
            if (connection == null)
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid device handle.");
            }
            *eventHandle = Register(EventClients, new EventClient { Device = connection }, HandleSize);
            EventThreadsRunning = true;
            return 0;
        }
    }

    internal static int DsHIM_deleteEventClientHandle(DsCErrorListPool* errList, void* eventHandle)
    {
        lock (Sync)
        {
            return Release(errList, EventClients, eventHandle);
        }
    }

    /// <summary>
    /// No event is queued or received until a new event client handle is created.
    /// </summary>
    internal static int DsHIM_stopBackgroundThreads()
    {
        lock (Sync)
        {
            EventThreadsRunning = false;
            foreach (EventClient client in EventClients.Values)
            {
                client.Events.Clear();
            }
            return 0;
        }
    }

    internal static int DsHIM_createFilter(DsCErrorListPool* errList, void* eventHandle, void** filterHandle)
    {
        lock (Sync)
        {
            EventClient client = Lookup(EventClients, eventHandle);
            if (client == null)
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid event client handle.");
            }
            *filterHandle = Register(Filters, new Filter { Client = client }, HandleSize);
            return 0;
        }
    }

    /// <summary>
    /// Sets a filter parameter by its FCW_FILTER_ID_* to the value's bytes.
    /// </summary>
    internal static int DsHIM_setFilterParameter(DsCErrorListPool* errList, void* filterHandle, int filterId, byte* value, uint size)
    {
        lock (Sync)
        {
            Filter filter = Lookup(Filters, filterHandle);
            if (filter == null)
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid filter handle.");
            }
            filter.Values[filterId] = new ReadOnlySpan<byte>(value, (int)size).ToArray();
            return 0;
        }
    }

    internal static int DsHIM_applyFilter(DsCErrorListPool* errList, void* filterHandle)
    {
        lock (Sync)
        {
            Filter filter = Lookup(Filters, filterHandle);
            if (filter == null)
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid filter handle.");
            }
            if (!filter.Client.AppliedFilters.Contains(filter))
            {
                filter.Client.AppliedFilters.Add(filter);
            }
            return 0;
        }
    }

    internal static int DsHIM_deleteFilter(DsCErrorListPool* errList, void* filterHandle)
    {
        lock (Sync)
        {
            Filter filter = Lookup(Filters, filterHandle);
            filter?.Client.AppliedFilters.Remove(filter);
            return Release(errList, Filters, filterHandle);
        }
    }

    /// <summary>
    /// Moves the oldest event of the client into the packet, waiting up to the timeout in ms.
    /// </summary>
    internal static int DsHIM_receiveEvent(DsCErrorListPool* errList, void* eventHandle, DsCHIMEventPacket* packet, uint timeout)
    {
        lock (Sync)
        {
            EventClient client = Lookup(EventClients, eventHandle);
            if (client == null || !EventPackets.ContainsKey((IntPtr)packet))
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid event client handle or event packet.");
            }
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (!EventThreadsRunning || client.Events.Count == 0)
            {
                TimeSpan left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    return Fail(errList, DS_ERR_TIMEOUT, $"No event within {timeout} ms.");
                }
                Monitor.Wait(Sync, left);
            }
            EventPackets[(IntPtr)packet] = client.Events.Dequeue();
            return 0;
        }
    }

    internal static int DsHIM_createEventPacket(DsCErrorListPool* errList, DsCHIMEventPacket** packet)
    {
        lock (Sync)
        {
            *packet = (DsCHIMEventPacket*)Register(EventPackets, new Dictionary<uint, byte[]>(), sizeof(DsCHIMEventPacket));
            return 0;
        }
    }

    internal static int DsHIM_destroyEventPacket(DsCErrorListPool* errList, DsCHIMEventPacket* packet)
    {
        lock (Sync)
        {
            return Release(errList, EventPackets, packet);
        }
    }

    /// <summary>
    /// Copies the parameter's bytes into the buffer; size holds the buffer's size and then the
    /// parameter's.
    /// </summary>
    internal static int DsHIM_getEventParameter(DsCErrorListPool* errList, DsCHIMEventPacket* packet, uint parameterId,
                                                byte* value, uint* size)
    {
        lock (Sync)
        {
            Dictionary<uint, byte[]> parameters = Lookup(EventPackets, packet);
            byte[] bytes;
            if (parameters == null)
            {
                return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid event packet.");
            }
            if (!parameters.TryGetValue(parameterId, out bytes))
            {
                return Fail(errList, DS_ERR_UNKNOWN_PARAMETER, $"The event packet carries no parameter {parameterId}.");
            }
            if (bytes.Length > *size)
            {
                return Fail(errList, DS_ERR_BUFFER_TOO_SMALL, $"Parameter {parameterId} needs {bytes.Length} bytes.");
            }
            Marshal.Copy(bytes, 0, (IntPtr)value, bytes.Length);
            *size = (uint)bytes.Length;
            return 0;
        }
    }

    #endregion

    #region Inventory

    /// <summary>
    /// The default allocator.
    /// </summary>
    internal static void* cvh()
    {
        return Allocator;
    }

    internal static int DsInv_createRootHandle(DsCErrorListPool* errList, void* cnHandle, DsCInventoryRootHandle** rootHandle)
    {
        Connection connection = Lookup(Connections, cnHandle);
        if (connection == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid device handle.");
        }
        *rootHandle = (DsCInventoryRootHandle*)Register(InventoryRootHandles, connection, sizeof(DsCInventoryRootHandle));
        return 0;
    }

    /// <summary>
    /// Releases an inventory root handle.
    /// </summary>
    internal static int cvg(void* allocator, DsCErrorListPool* errList, DsCInventoryRootHandle* rootHandle)
    {
        return Release(errList, InventoryRootHandles, rootHandle);
    }

    /// <summary>
    /// Creates an item, as a child of the parent unless that is null.
    /// </summary>
    internal static int DsInv_createItem(DsCErrorListPool* errList, DsCInventoryItem* parent, string name, DsCInventoryItem** item)
    {
        InventoryItem parentItem = Lookup(InventoryItems, parent);
        if (parent != null && parentItem == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid inventory item.");
        }
        InventoryItem newItem = new InventoryItem();
        newItem.Name = newItem.AddText(name);
        *item = (DsCInventoryItem*)Register(InventoryItems, newItem, sizeof(DsCInventoryItem));
        parentItem?.Children.Add((IntPtr)(*item));
        return 0;
    }

    internal static int DsInv_addParameter(DsCErrorListPool* errList, DsCInventoryItem* item, string name, uint index,
                                           bool isModifiable, string unit, int type, string typeName, string value,
                                           string description, int relevance)
    {
        InventoryItem record = Lookup(InventoryItems, item);
        if (record == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid inventory item.");
        }
        record.Parameters.Add(new InventoryParameter
        {
            Name = record.AddText(name), Index = index, IsModifiable = isModifiable ? 1 : 0, Unit = record.AddText(unit),
            Type = type, TypeName = record.AddText(typeName), Value = record.AddText(value),
            Description = record.AddText(description), Relevance = relevance
        });
        return 0;
    }

    internal static int DsInv_getItem(DsCErrorListPool* errList, DsCInventoryItem* item, sbyte** name,
                                      uint* parameterCount, uint* childCount)
    {
        InventoryItem record = Lookup(InventoryItems, item);
        if (record == null)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid inventory item.");
        }
        *name = (sbyte*)record.Name;
        *parameterCount = (uint)record.Parameters.Count;
        *childCount = (uint)record.Children.Count;
        return 0;
    }

    internal static int DsInv_getParameter(DsCErrorListPool* errList, DsCInventoryItem* item, uint position, sbyte** name,
                                           uint* index, int* isModifiable, sbyte** unit, int* type, sbyte** typeName,
                                           sbyte** value, sbyte** description, int* relevance)
    {
        InventoryItem record = Lookup(InventoryItems, item);
        if (record == null || position >= record.Parameters.Count)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid inventory item or parameter position.");
        }
        InventoryParameter parameter = record.Parameters[(int)position];
        *name = (sbyte*)parameter.Name;
        *index = parameter.Index;
        *isModifiable = parameter.IsModifiable;
        *unit = (sbyte*)parameter.Unit;
        *type = parameter.Type;
        *typeName = (sbyte*)parameter.TypeName;
        *value = (sbyte*)parameter.Value;
        *description = (sbyte*)parameter.Description;
        *relevance = parameter.Relevance;
        return 0;
    }

    internal static int DsInv_getChild(DsCErrorListPool* errList, DsCInventoryItem* item, uint position, DsCInventoryItem** child)
    {
        InventoryItem record = Lookup(InventoryItems, item);
        if (record == null || position >= record.Children.Count)
        {
            return Fail(errList, DS_ERR_INVALID_HANDLE, "Invalid inventory item or child position.");
        }
        *child = (DsCInventoryItem*)record.Children[(int)position];
        return 0;
    }

    /// <summary>
    /// Frees an item with all its parameters and children.
    /// </summary>
    internal static void cvf(void* allocator, DsCInventoryItem* item)
    {
        InventoryItem record;
        if (InventoryItems.Remove((IntPtr)item, out record))
        {
            record.Texts.ForEach(Marshal.FreeCoTaskMem);
            foreach (IntPtr child in record.Children)
            {
                cvf(allocator, (DsCInventoryItem*)child);
            }
            Marshal.FreeHGlobal((IntPtr)item);
        }
    }

    internal static int DsInv_createAddress(DsCErrorListPool* errList, string path, DsCInventoryAddress** address)
    {
        *address = (DsCInventoryAddress*)Register(InventoryAddresses, path, sizeof(DsCInventoryAddress));
        return 0;
    }

    /// <summary>
    /// Copies the path of the source address into the target; a source that is no address, such as
    /// a freed one, is an access violation.
    /// </summary>
    internal static void cvk(DsCInventoryAddress* target, DsCInventoryAddress* source)
    {
        string path;
        if (!InventoryAddresses.TryGetValue((IntPtr)source, out path))
        {
            throw new AccessViolationException("The source is no inventory address.");
        }
        InventoryAddresses[(IntPtr)target] = path;
    }

    /// <summary>
    /// Releases what the address holds; the address itself stays.
    /// </summary>
    internal static void cwh(DsCInventoryAddress* address)
    {
        if (InventoryAddresses.ContainsKey((IntPtr)address))
        {
            InventoryAddresses[(IntPtr)address] = null;
        }
    }

    /// <summary>
    /// Releases what the address holds, frees its block when flags has bit 0 set, and returns it.
    /// </summary>
    internal static void* crr(DsCInventoryAddress* address, uint flags)
    {
        cwh(address);
        if ((flags & 1) != 0 && InventoryAddresses.Remove((IntPtr)address))
        {
            Marshal.FreeHGlobal((IntPtr)address);
        }
        return address;
    }

    #endregion
}
