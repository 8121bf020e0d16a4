/*
 * AppMgrConst gathers the numeric ids shared with the native application calls: event ids, info
 * ids, configuration ids, state values and core-selection values. AppMgrSvc forwards each call to
 * one NativeMethods function and wraps the returned value in a FeatureCallResult. Each method
 * turns its IntPtr arguments into raw pointers with ToPointer. errorList is cast to
 * DsCErrorListPool*, the same cast ErrorListSvc.DeleteErrorList applies to a list from
 * ErrorListSvc.CreateErrorList. No argument is checked here, so IntPtr.Zero reaches native code as
 * a null pointer.
 */
using System;

using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    /// <summary>
    /// This service class provides constants for the AppMgrFeatureWrapper
    /// </summary>
    public abstract class AppMgrConst
    {
        /// <summary>
        /// Declaration order is not value order here: ApplTerminate ends in 6 and is declared
        /// before ApplUnload, which ends in 5, and ApplReady, ending in 2, is declared apart below.
        /// </summary>
        public const uint FCW_EventID_ApplRegistered = 0x11e00001;       // Base File
        public const uint FCW_EventID_ApplStart = 0x11e00003;            // Base File
        public const uint FCW_EventID_ApplStopp = 0x11e00004;            // Base File
        public const uint FCW_EventID_ApplTerminate = 0x11e00006;        // Base File
        public const uint FCW_EventID_ApplUnload = 0x11e00005;           // Base File
        public const uint FCW_EventID_SysManChanged = 0x11e00800;        // System File

        public const uint FCW_EventID_ApplReady = 0x11e00002;            // Base File

        /// <summary>
        /// These info ids are not contiguous (0, 2 to 5, 19, 20). More info ids (8 to 11, 15, 16,
        /// 21) sit at the end of the class, so check both blocks before choosing a new number.
        /// </summary>
        public const uint FCW_INFO_ID_STATE = 0;        // Base File
        public const uint FCW_INFO_ID_NAME = 2;             // Base File
        public const uint FCW_INFO_ID_PATH = 3;             // Base File
        public const uint FCW_INFO_ID_BUILD_TIME = 4;       // Base File
        public const uint FCW_INFO_ID_LOAD_TIME = 5;        // Base File
        public const uint FCW_INFO_VERSION = 19;        // Base File
        public const uint FCW_INFO_VERSION_VECU = 20;       // Base File

        /// <summary>
        /// Configuration ids start at 1001. 1005 is taken by FCW_CONFIG_APPL_CPU_CORE_MAP further
        /// down, and GLOBAL_ID (1007) is declared after 1008 and 1009.
        /// </summary>
        public const uint FCW_CONFIG_RESOURCE_MAP = 1001;   // File Collection
        public const uint FCW_CONFIG_APPL_GLOBAL_PATH = 1002;   // File Collection
        public const uint FCW_CONFIG_APPL_GLOBAL_NAME = 1003;   // File Collection
        public const uint FCW_CONFIG_APPL_GLOBAL_BUILD_TIME = 1004;   // File Collection
        public const uint FCW_CONFIG_APPL_FIU_USED = 1008;    // File Collection
        public const uint FCW_CONFIG_APPL_FIU_ALLOWED = 1009;  // File Collection
        public const uint FCW_CONFIG_APPL_GLOBAL_ID = 1007;     // File Collection
        public const uint FCW_CONFIG_APPL_VECU_SUPPORT = 1010;  // File Collection

        /* constants for DsApplMan_state_t */
        public const uint FCW_STATE_ALL = 0;        // Base File
        /// <summary>
        /// 0 selects all states, as FCW_ALL_CORES selects all cores; each reported state has a
        /// value of its own.
        /// </summary>
        public const uint FCW_STATE_REGISTERED = 1;     // Base File
        /// <summary>
        /// State values run from 1 to 5 in declaration order.
        /// </summary>
        public const uint FCW_STATE_READY = 2;     // Base File
        public const uint FCW_STATE_RUNNING = 3;    // Base File
        public const uint FCW_STATE_STOPPED = 4;    // Base File
        public const uint FCW_STATE_TERMINATED = 5; // Base File

        /* constants for FCW_AdditionalFiles_t */
        public const uint FCW_AdditionalFiles_Replacing_Enable = 0; // File Collection

        /* constants for DsApplMan_dataSetSupport_t */
        public const uint FCW_DataSetSupport_NotSupported = 0x0; // Base File
        /// <summary>
        /// NotSupported is 0; the two support values are distinct nonzero values.
        /// </summary>
        public const uint FCW_DataSetSupport_ScSupport = 0x1;    // Base File
        public const uint FCW_DataSetSupport_McMpSupport = 0x2;  // Base File

        /* constants FCW_getCoreMask() */
        public const uint FCW_ALL_CORES = 0; // MultiProcessor File                         
        /// <summary>
        /// FCW_ALL_CORES shares the value 0 with FCW_STATE_ALL and
        /// FCW_AdditionalFiles_Replacing_Enable. These are separate value sets, so a 0 only has
        /// meaning together with the call it is passed to.
        /// </summary>
        public const uint FCW_FREE_CORES = 1; // MultiProcessor File

        /* configuration id numbers */
        public const uint FCW_CONFIG_APPL_CPU_CORE_MAP = 1005; // MultiProcessor File

        /* application information id numbers */
        public const uint FCW_INFO_ID_APPL_GROUP_ID = 8; // Base File
        /// <summary>
        /// These ids continue the info ids from the top of the class; 8 to 11 fill part of the gap
        /// between 5 and 19.
        /// </summary>
        public const uint FCW_INFO_ID_APPL_NUM = 9; // Base File
        public const uint FCW_INFO_ID_APPL_COUNT = 10; // Base File
        public const uint FCW_INFO_ID_CPU_CORES = 11;   // MultiProcessor File                        
        public const uint FCW_INFO_ID_NODE_IDS = 15;            // RemoteProcessor File                        
        public const uint FCW_INFO_ID_IP_ADDRESSES = 16;        // RemoteProcessor File                        
        public const uint FCW_INFO_ID_DATA_SET_SUPPORT = 21;    // Base File
    }

    /// <summary>
    /// This service class provides methods for startApplication and dispose GroupHandle
    /// </summary>
    public class AppMgrSvc
    {
        /// <summary>
        /// The application is named by a 32-bit id, while the flash methods below take a 64-bit
        /// group id.
        /// </summary>
        public unsafe static FeatureCallResult StartAppl(IntPtr errorList,
                                                        IntPtr cnHandle,
                                                        IntPtr restrictionHandle,
                                                        UInt32 applicationId)
        {
            // The connection and restriction handles go to native code as untyped pointers; only
            // the error list gets a typed cast.
            return new FeatureCallResult(NativeMethods.DsApplMan_startAppl((DsCErrorListPool*)errorList.ToPointer(),
                                                             cnHandle.ToPointer(),
                                                             restrictionHandle.ToPointer(),
                                                             applicationId));
        }

        public unsafe static FeatureCallResult StopAppl(IntPtr errorList,
                                                         IntPtr cnHandle,
                                                         IntPtr restrictionHandle,
                                                         UInt32 applicationId)
        {
            return new FeatureCallResult(NativeMethods.DsApplMan_stopAppl((DsCErrorListPool*)errorList.ToPointer(),
                                                            cnHandle.ToPointer(),
                                                            restrictionHandle.ToPointer(),
                                                            applicationId));
        }

        /// <summary>
        /// Takes the same arguments as StartAppl and StopAppl.
        /// </summary>
        public unsafe static FeatureCallResult UnloadAppl(IntPtr errorList,
                                                           IntPtr cnHandle,
                                                           IntPtr restrictionHandle,
                                                           UInt32 applicationId)
        {
            return new FeatureCallResult(NativeMethods.DsApplMan_unloadAppl((DsCErrorListPool*)errorList.ToPointer(),
                                                              cnHandle.ToPointer(),
                                                              restrictionHandle.ToPointer(),
                                                              applicationId));
        }

        /// <summary>
        /// This call takes the address of a group handle instead of a connection and a restriction
        /// handle. The caller's IntPtr keeps the same value after the call.
        /// </summary>
        public unsafe static FeatureCallResult DeleteApplGroupHandle(IntPtr errorList,
                                                                      IntPtr globalApplHandle)
        {
            return new FeatureCallResult(NativeMethods.DsApplMan_deleteApplGroupHandle((DsCErrorListPool*)errorList.ToPointer(),
                                                                         (DsSApplGroupHandle*)globalApplHandle.ToPointer()));
        }
        /// <summary>
        /// The application group is named by a 64-bit id. ClearFlashAppl below takes the same four
        /// arguments.
        /// </summary>
        public unsafe static FeatureCallResult LoadFlashAppl(IntPtr errorList,
                                                              IntPtr cnHandle,
                                                               IntPtr restrictionHandle,
                                                               UInt64 applGroupId)
        {
            return new FeatureCallResult(NativeMethods.DsApplMan_loadFlashAppl((DsCErrorListPool*)errorList.ToPointer(),
                                         cnHandle.ToPointer(),
                                         restrictionHandle.ToPointer(),
                                         applGroupId));
        }
        public unsafe static FeatureCallResult ClearFlashAppl(IntPtr errorList,
                                                              IntPtr cnHandle,
                                                               IntPtr restrictionHandle,
                                                               UInt64 applGroupId)
        {
            return new FeatureCallResult(NativeMethods.DsApplMan_clearFlashAppl((DsCErrorListPool*)errorList.ToPointer(),
                                         cnHandle.ToPointer(),
                                         restrictionHandle.ToPointer(),
                                         applGroupId));
        }
    }
}
