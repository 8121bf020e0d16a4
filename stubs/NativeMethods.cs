// Stand-in for the native client libraries of the real-time system (the native side of the mixed
// assembly), which cannot be had here: error lists, the allocator, the C++ runtime pieces and the
// application manager calls, on the system that SimulatedSystem simulates.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.FeatureClientWrapper;
using static SimulatedSystem;

internal static unsafe class NativeMethods
{
    #region Error lists

    internal static void* GetDefaultAllocator()
    {
        return Allocator;
    }

    /// <summary>
    /// The pool sizes are not used by the stand-in; a list grows as entries come.
    /// </summary>
    internal static DsCErrorListPool* AllocateErrorList(void* allocator, uint A_1, uint A_2, uint A_3, uint A_4, uint A_5)
    {
        return (DsCErrorListPool*)Register(ErrorLists, new List<string>(), sizeof(DsCErrorListPool));
    }

    internal static void ClearErrorList(DsCErrorList* errorList)
    {
        Lookup(ErrorLists, errorList)?.Clear();
    }

    internal static void FreeErrorList(void* allocator, DsCErrorListPool* errorList)
    {
        Release(null, ErrorLists, errorList);
    }

    internal static int GetErrorCount(DsCErrorListPool* errorList)
    {
        return Lookup(ErrorLists, errorList).Count;
    }

    /// <summary>
    /// The entry's code and text, oldest first.
    /// </summary>
    internal static string GetErrorText(DsCErrorListPool* errorList, int index)
    {
        return Lookup(ErrorLists, errorList)[index];
    }

    #endregion

    #region C++ runtime pieces

    /// <summary>
    /// The native body of a std.PrimalString: its bytes, ended by two zero bytes, and their count.
    /// </summary>
    private struct PrimalBody
    {
        internal byte* Data;
        internal int Count;
    }

    internal static void CreatePrimalString(std.PrimalString* target)
    {
        PrimalBody* body = (PrimalBody*)Marshal.AllocHGlobal(sizeof(PrimalBody));
        body->Data = null;
        AssignPrimalString(body, null, 0);
        *(PrimalBody**)target = body;
    }

    /// <summary>
    /// Replaces the bytes of the body at the given address.
    /// </summary>
    internal static void AssignPrimalString(void* primalBody, byte* bytes, int count)
    {
        PrimalBody* body = (PrimalBody*)primalBody;
        Marshal.FreeHGlobal((IntPtr)body->Data);
        body->Data = (byte*)Marshal.AllocHGlobal(count + 2);
        Buffer.MemoryCopy(bytes, body->Data, count, count);
        *(short*)(body->Data + count) = 0;
        body->Count = count;
    }

    internal static sbyte* GetPrimalStringData(std.PrimalString* source)
    {
        return (sbyte*)(*(PrimalBody**)source)->Data;
    }

    internal static void CopyPrimalString(std.PrimalString* target, std.PrimalString* source)
    {
        PrimalBody* body = *(PrimalBody**)source;
        CreatePrimalString(target);
        AssignPrimalString(*(PrimalBody**)target, body->Data, body->Count);
    }

    internal static void DestroyPrimalString(std.PrimalString* target)
    {
        PrimalBody* body = *(PrimalBody**)target;
        if (body != null)
        {
            Marshal.FreeHGlobal((IntPtr)body->Data);
            Marshal.FreeHGlobal((IntPtr)body);
        }
        new Span<byte>(target, sizeof(std.PrimalString)).Clear();
    }

    /// <summary>
    /// An exception_ptr holds a GCHandle to the captured exception, or 0.
    /// </summary>
    internal static void __ExceptionPtrCopy(std.exception_ptr* target, std.exception_ptr* source)
    {
        IntPtr handle = *(IntPtr*)source;
        *(IntPtr*)target = handle == IntPtr.Zero
            ? IntPtr.Zero
            : GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(handle).Target));
    }

    internal static void __ExceptionPtrDestroy(std.exception_ptr* target)
    {
        IntPtr handle = *(IntPtr*)target;
        if (handle != IntPtr.Zero)
        {
            GCHandle.FromIntPtr(handle).Free();
        }
        *(IntPtr*)target = IntPtr.Zero;
    }

    #endregion

    #region Application manager

    internal static int DsApplMan_startAppl(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, uint applicationId)
    {
        Connection connection;
        int result = CheckAccess(errList, cnHandle, restrictionHandle, applicationId, out connection);
        if (result == 0)
        {
            connection.Loaded.Add(applicationId);
            connection.Running.Add(applicationId);
            RaiseEvent(connection, AppMgrConst.FCW_EventID_ApplStart, applicationId);
        }
        return result;
    }

    internal static int DsApplMan_stopAppl(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, uint applicationId)
    {
        Connection connection;
        int result = CheckAccess(errList, cnHandle, restrictionHandle, applicationId, out connection);
        if (result != 0)
        {
            return result;
        }
        if (!connection.Running.Remove(applicationId))
        {
            return Fail(errList, DS_ERR_APPL_NOT_RUNNING, $"Application {applicationId} is not running.");
        }
        RaiseEvent(connection, AppMgrConst.FCW_EventID_ApplStopp, applicationId);
        return 0;
    }

    internal static int DsApplMan_unloadAppl(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, uint applicationId)
    {
        Connection connection;
        int result = CheckAccess(errList, cnHandle, restrictionHandle, applicationId, out connection);
        if (result != 0)
        {
            return result;
        }
        if (connection.Running.Contains(applicationId))
        {
            return Fail(errList, DS_ERR_APPL_RUNNING, $"Application {applicationId} is running.");
        }
        if (!connection.Loaded.Remove(applicationId))
        {
            return Fail(errList, DS_ERR_APPL_UNKNOWN, $"Application {applicationId} is not loaded.");
        }
        RaiseEvent(connection, AppMgrConst.FCW_EventID_ApplUnload, applicationId);
        return 0;
    }

    internal static int DsApplMan_loadFlashAppl(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, ulong applGroupId)
    {
        Connection connection;
        int result = CheckAccess(errList, cnHandle, restrictionHandle, null, out connection);
        if (result == 0)
        {
            connection.Flash.Add(applGroupId);
        }
        return result;
    }

    internal static int DsApplMan_clearFlashAppl(DsCErrorListPool* errList, void* cnHandle, void* restrictionHandle, ulong applGroupId)
    {
        Connection connection;
        int result = CheckAccess(errList, cnHandle, restrictionHandle, null, out connection);
        if (result == 0 && !connection.Flash.Remove(applGroupId))
        {
            return Fail(errList, DS_ERR_NOT_IN_FLASH, $"Application group {applGroupId} is not in flash.");
        }
        return result;
    }

    internal static int DsApplMan_createApplGroupHandle(DsCErrorListPool* errList, DsSApplGroupHandle** groupHandle)
    {
        *groupHandle = (DsSApplGroupHandle*)Register(ApplGroupHandles, null, sizeof(DsSApplGroupHandle));
        return 0;
    }

    internal static int DsApplMan_deleteApplGroupHandle(DsCErrorListPool* errList, DsSApplGroupHandle* groupHandle)
    {
        return Release(errList, ApplGroupHandles, groupHandle);
    }

    #endregion
}

/// <summary>
/// Native handle of an application group; its contents are only known to the native side.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = SimulatedSystem.HandleSize)]
internal struct DsSApplGroupHandle {}

/// <summary>
/// Native device info, filled by the caller: one fixed-size field for each device field that the
/// FCW_HANDLE_PARAM_ID_* constants name, names as C strings. Public because a public wrapper method
/// takes it.
/// </summary>
public unsafe struct DsHIMSDeviceInfo
{
    public fixed sbyte systemName[HifMgrConst.FCW_HANDLE_PARAM_SIZE_SYSTEM_NAME];
    public uint systemId;
    public fixed sbyte boardName[HifMgrConst.FCW_HANDLE_PARAM_SIZE_BOARD_NAME];
    public uint serialNumber;
    public uint dsNumber;
    public uint ipAddress;
    public uint subnetMask;
    public int interfaceType;
    public int protocolType;
    public fixed sbyte aliasName[HifMgrConst.FCW_HANDLE_PARAM_SIZE_ALIAS_NAME];
    public uint dsCnHimVersion;
    public uint accessId;
    public fixed sbyte boardType[HifMgrConst.FCW_HANDLE_PARAM_SIZE_BOARD_TYPE];
    public fixed sbyte macAddress[HifMgrConst.FCW_HANDLE_PARAM_SIZE_MAC_ADDRESS];
}
