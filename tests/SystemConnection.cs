/*
 * Holds one error list together with a device handle, an access restriction handle and an event
 * client handle created on that device, so each test starts from fresh handles and frees them in
 * Dispose. Grant, Start and Stop all act on ApplicationId through the same restriction, so a level
 * above the basic ones must be granted before Start or Stop can pass CheckAccess. NextEventId
 * reads a single queued event.
 */
using System;
using torneTec.HostCoreServer.FeatureClientWrapper;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;
using Xunit;

// The native stand-in keeps static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FeatureClientWrapper.Tests
{
    /// <summary>
    /// A caller's connection to the simulated system: an error list and the handles that the native
    /// layer hands out, released again at the end.
    /// </summary>
    internal sealed unsafe class SystemConnection : IDisposable
    {
        internal const uint ApplicationId = 7;

        /// <summary>
        /// Field initializers run before the constructor body, so the error list exists when the
        /// constructor creates the handles with it.
        /// </summary>
        internal readonly IntPtr ErrorList = ErrorListSvc.CreateErrorList();
        internal readonly IntPtr Device, Restriction, EventClient;

        internal SystemConnection()
        {
            void* device, restriction, eventClient;
            Module1.DsHIM_createDeviceHandle(ErrList, &device);
            // The restriction and event client are created on the same device, which CheckAccess
            // requires and which RaiseEvent uses to pick the clients that get events.
            Module1.DsHIM_createAccessRestrictionHandle(ErrList, device, &restriction);
            Module1.DsHIM_createEventClientHandle(ErrList, device, &eventClient);
            Device = (IntPtr)device;
            Restriction = (IntPtr)restriction;
            EventClient = (IntPtr)eventClient;
        }

        /// <summary>
        /// The same error list as a native pointer, for the calls that take it directly.
        /// </summary>
        internal DsCErrorListPool* ErrList
        {
            get { return (DsCErrorListPool*)ErrorList; }
        }

        internal FeatureCallResult Grant(int accessLevel)
        {
            return HifMgrSvc.RequestAccessRestrictionLevel(ErrorList, Restriction, ApplicationId, accessLevel);
        }

        internal FeatureCallResult Start()
        {
            return AppMgrSvc.StartAppl(ErrorList, Device, Restriction, ApplicationId);
        }

        internal FeatureCallResult Stop()
        {
            return AppMgrSvc.StopAppl(ErrorList, Device, Restriction, ApplicationId);
        }

        /// <summary>
        /// The event ID of the next event, or null when none comes.
        /// </summary>
        internal uint? NextEventId(IntPtr eventClient)
        {
            EventPacket packet = null;
            // A timeout of 0; any failure, including no event being queued, gives null, and the
            // return code is dropped.
            if (!HifMgrSvc.ReceiveEvent(ErrorList, eventClient, ref packet, 0).Succeeded)
            {
                return null;
            }
            // The packet is disposed only after its event ID is read, because a disposed packet
            // gives null for every parameter.
            using (packet)
            {
                return HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_EventID));
            }
        }

        public void Dispose()
        {
            // Handles are deleted in the reverse order of their creation with the device last, and
            // the error list goes last because every delete call reports into it.
            HifMgrSvc.DeleteEventClientHandle(ErrorList, EventClient);
            HifMgrSvc.DeleteAccessRestrictionHandle(ErrorList, Restriction);
            HifMgrSvc.DeleteDeviceHandle(ErrorList, Device);
            ErrorListSvc.DeleteErrorList(ErrorList);
        }
    }
}
