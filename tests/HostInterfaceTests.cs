/*
 * Drives the wrapper services against the simulated system and checks return codes, error list
 * entries and queued events. Most tests open a SystemConnection, grant an access level for its
 * application where control calls need one, and read events back through NextEventId, which gives
 * null when nothing arrives. The simulated state is static, so each test releases what it creates.
 * RaiseEvent queues an event under the shared lock, and only for event clients of the same
 * connection whose applied filters all match it.
 */
using System;
using torneTec.HostCoreServer.FeatureClientWrapper;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;
using Xunit;

namespace FeatureClientWrapper.Tests
{
    /// <summary>
    /// Error lists, application control, access levels, handles and events.
    /// </summary>
    public unsafe class HostInterfaceTests
    {
        [Fact]
        public void ErrorList_RecordsAFailedCallUntilReset()
        {
            // The failed delete on a zero handle is expected to leave exactly one entry in the
            // live list, and ResetErrorList to clear it.
            IntPtr errorList = ErrorListSvc.CreateErrorList();
            Assert.NotEqual(IntPtr.Zero, errorList);

            Assert.False(HifMgrSvc.DeleteDeviceHandle(errorList, IntPtr.Zero).Succeeded);
            Assert.Equal(1, NativeMethods.GetErrorCount((DsCErrorListPool*)errorList));
            ErrorListSvc.ResetErrorList(errorList);
            Assert.Equal(0, NativeMethods.GetErrorCount((DsCErrorListPool*)errorList));

            ErrorListSvc.DeleteErrorList(errorList);
            // Deleting a zero error list is expected to pass without throwing.
            ErrorListSvc.DeleteErrorList(IntPtr.Zero);
        }

        [Fact]
        public void Application_StartsStopsAndUnloads_WithEvents()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                // Exclusive access is neither of the two basic levels, so CheckAccess lets the
                // start and stop calls through.
                Assert.True(connection.Grant(HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS).Succeeded);

                Assert.True(connection.Start().Succeeded);
                Assert.True(connection.Stop().Succeeded);
                Assert.True(AppMgrSvc.UnloadAppl(connection.ErrorList, connection.Device, connection.Restriction,
                    SystemConnection.ApplicationId).Succeeded);

                // RaiseEvent enqueues into a FIFO queue, one event per control call, so the events
                // come back as start, stop, unload.
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStart, connection.NextEventId(connection.EventClient));
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStopp, connection.NextEventId(connection.EventClient));
                Assert.Equal(AppMgrConst.FCW_EventID_ApplUnload, connection.NextEventId(connection.EventClient));
            }
        }

        [Fact]
        public void Application_ControlFails_WhenNotRunningOrWithoutAccessLevel()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                // No level has been granted for ApplicationId yet, so CheckAccess finds no entry
                // in the restriction's levels and fails with DS_ERR_ACCESS_DENIED.
                FeatureCallResult withoutLevel = connection.Start();
                Assert.False(withoutLevel.Succeeded);
                Assert.Equal(SimulatedSystem.DS_ERR_ACCESS_DENIED, withoutLevel.ReturnCode);

                connection.Grant(HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS);
                // With access granted but nothing started, stopping must fail with
                // DS_ERR_APPL_NOT_RUNNING as a return code, with no exception attached.
                FeatureCallResult notRunning = connection.Stop();
                Assert.False(notRunning.Succeeded);
                Assert.Equal(SimulatedSystem.DS_ERR_APPL_NOT_RUNNING, notRunning.ReturnCode);
                Assert.Null(notRunning.Exception);
            }
        }

        [Fact]
        public void FlashApplication_LoadedGroupClears_OnlyOnce()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                // The group ID lies above the 32-bit range, which checks that it is carried as a
                // 64-bit value; flash entries are kept as ulong.
                const ulong group = 0x100000001UL;
                Assert.True(AppMgrSvc.LoadFlashAppl(connection.ErrorList, connection.Device, connection.Restriction, group).Succeeded);
                Assert.True(AppMgrSvc.ClearFlashAppl(connection.ErrorList, connection.Device, connection.Restriction, group).Succeeded);
                // The group was already cleared, so a second clear finds nothing and gives
                // DS_ERR_NOT_IN_FLASH.
                Assert.Equal(SimulatedSystem.DS_ERR_NOT_IN_FLASH,
                    AppMgrSvc.ClearFlashAppl(connection.ErrorList, connection.Device, connection.Restriction, group).ReturnCode);
            }
        }

        [Fact]
        public void AccessLevel_ConstantsAreGranted_OtherValueFails()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                // Every listed constant must be grantable in turn; Start is then expected to
                // succeed, because the last level granted is neither of the two basic ones that
                // CheckAccess refuses.
                foreach (int level in new[] { HifMgrConst.FCW_BASIC_ACCESS, HifMgrConst.FCW_CN_SHARED_APPL_BASIC_ACCESS,
                                              HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS, HifMgrConst.FCW_CN_SHARED_APPL_EXCLUSIVE_ACCESS,
                                              HifMgrConst.FCW_CN_SHARED_APPL_SHARED_ACCESS })
                {
                    Assert.True(connection.Grant(level).Succeeded);
                }
                Assert.True(connection.Start().Succeeded);

                // A value that is none of the listed access-level constants is refused with
                // DS_ERR_INVALID_ACCESS_LEVEL.
                Assert.Equal(SimulatedSystem.DS_ERR_INVALID_ACCESS_LEVEL, connection.Grant(0x00040002).ReturnCode);
            }
        }

        [Fact]
        public void Handles_ReleaseOnce_ZeroFails()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                // These handles are made apart from the connection's own, so releasing them here
                // leaves alone what Dispose frees later.
                void* device, restriction, eventClient, filter;
                DsSApplGroupHandle* group;
                DsCInventoryRootHandle* root;
                Module1.DsHIM_createDeviceHandle(connection.ErrList, &device);
                Module1.DsHIM_createAccessRestrictionHandle(connection.ErrList, device, &restriction);
                Module1.DsHIM_createEventClientHandle(connection.ErrList, device, &eventClient);
                Module1.DsHIM_createFilter(connection.ErrList, eventClient, &filter);
                NativeMethods.DsApplMan_createApplGroupHandle(connection.ErrList, &group);
                Module1.DsInv_createRootHandle(connection.ErrList, device, &root);

                // Each handle is released before the one it was created on: filter before event
                // client, event client and restriction before the device.
                var releases = new (Func<IntPtr, IntPtr, FeatureCallResult> Release, IntPtr Handle)[]
                {
                    (HifMgrSvc.DeleteFilter, (IntPtr)filter),
                    (HifMgrSvc.DeleteEventClientHandle, (IntPtr)eventClient),
                    (HifMgrSvc.DeleteAccessRestrictionHandle, (IntPtr)restriction),
                    (AppMgrSvc.DeleteApplGroupHandle, (IntPtr)group),
                    (InvMgrSvc.DeleteRootHandle, (IntPtr)root),
                    (HifMgrSvc.DeleteDeviceHandle, (IntPtr)device)
                };
                foreach (var release in releases)
                {
                    Assert.True(release.Release(connection.ErrorList, release.Handle).Succeeded);
                    // A second release of the same handle must fail because it is no longer live,
                    // in the way the simulated Release frees a block only when it removes it from
                    // its table; a zero handle was never handed out.
                    Assert.Equal(SimulatedSystem.DS_ERR_INVALID_HANDLE, release.Release(connection.ErrorList, release.Handle).ReturnCode);
                    Assert.Equal(SimulatedSystem.DS_ERR_INVALID_HANDLE, release.Release(connection.ErrorList, IntPtr.Zero).ReturnCode);
                }
            }
        }

        [Fact]
        public void ReceiveEvent_PacketCarriesEventAndApplication_UntilDisposed()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                connection.Grant(HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS);
                connection.Start();

                EventPacket packet = null;
                // A timeout of 0 is enough because Start queued the event before the call.
                Assert.True(HifMgrSvc.ReceiveEvent(connection.ErrorList, connection.EventClient, ref packet, 0).Succeeded);
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStart,
                    HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_EventID)));
                Assert.Equal(SystemConnection.ApplicationId,
                    HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_RtApplicationID)));
                // An ID that the packet does not hold gives null.
                Assert.Null(packet.GetParameter(0x99));

                // After Dispose, GetParameter is expected to give null even for an ID the packet
                // held before.
                packet.Dispose();
                Assert.Null(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_EventID));
            }
        }

        [Fact]
        public void ReceiveEvent_NothingQueued_FailsAfterTimeout()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                EventPacket packet = null;
                DateTime start = DateTime.UtcNow;
                // Nothing is raised, so the call has to wait out the 50 ms and fail with
                // DS_ERR_TIMEOUT; the check allows 5 ms less than the timeout.
                FeatureCallResult result = HifMgrSvc.ReceiveEvent(connection.ErrorList, connection.EventClient, ref packet, 50);

                Assert.Equal(SimulatedSystem.DS_ERR_TIMEOUT, result.ReturnCode);
                Assert.True(DateTime.UtcNow - start >= TimeSpan.FromMilliseconds(45));
                // On failure the ref packet stays null.
                Assert.Null(packet);
            }
        }

        [Fact]
        public void EventFilter_PassesOnlyMatchingEvents_UntilDeleted()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                connection.Grant(HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS);
                void* filter;
                // The filter holds the 4-byte value of FCW_EventID_ApplStopp for the event ID;
                // Filter.Matches requires every value set to equal the event's bytes, so the start
                // event is held back and the stop event is queued.
                Module1.DsHIM_createFilter(connection.ErrList, (void*)connection.EventClient, &filter);
                fixed (byte* value = HifMgrSvc.ConvertToByteArray(AppMgrConst.FCW_EventID_ApplStopp))
                {
                    Module1.DsHIM_setFilterParameter(connection.ErrList, filter, HifMgrConst.FCW_FILTER_ID_EVENT_ID, value, 4);
                }
                Assert.True(HifMgrSvc.ApplyFilter(connection.ErrorList, (IntPtr)filter).Succeeded);

                connection.Start();
                connection.Stop();
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStopp, connection.NextEventId(connection.EventClient));
                // The start event was filtered out, so after the stop event the queue is empty.
                Assert.Null(connection.NextEventId(connection.EventClient));

                // Once the filter is deleted it is expected to stop holding events back; a client
                // with no applied filters matches every event, since All over an empty list is
                // true.
                Assert.True(HifMgrSvc.DeleteFilter(connection.ErrorList, (IntPtr)filter).Succeeded);
                connection.Start();
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStart, connection.NextEventId(connection.EventClient));
            }
        }

        [Fact]
        public void StopHimThreads_NoEventsUntilNewEventClient()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                connection.Grant(HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS);
                connection.Start();
                // Stopping the threads is expected to clear EventThreadsRunning, after which
                // RaiseEvent returns without queueing anything, so the stop event never arrives.
                Assert.True(HifMgrSvc.StopHimThreads().Succeeded);
                connection.Stop();
                Assert.Null(connection.NextEventId(connection.EventClient));

                void* eventClient;
                // A new event client handle starts the event threads again, so the next start
                // event reaches it; it is deleted here because Dispose frees only the connection's
                // own client.
                Module1.DsHIM_createEventClientHandle(connection.ErrList, (void*)connection.Device, &eventClient);
                connection.Start();
                Assert.Equal(AppMgrConst.FCW_EventID_ApplStart, connection.NextEventId((IntPtr)eventClient));
                HifMgrSvc.DeleteEventClientHandle(connection.ErrorList, (IntPtr)eventClient);
            }
        }
    }
}
