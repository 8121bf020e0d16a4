// Does a host core server's part with the wrapper, on the stand-in of the native layer: it makes the
// handles that the native layer hands out, controls an application, receives its events, converts an
// inventory to XML, submits a message and releases all it made.
using System;
using System.IO;
using torneTec.Common.MessageHandler;
using torneTec.HostCoreServer.FeatureClientWrapper;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;

internal static unsafe class Program
{
    private const uint ApplicationId = 7;

    private static void Show(string step, FeatureCallResult result)
    {
        string outcome = result.Succeeded ? "ok"
            : result.Exception != null ? "failed: " + result.Exception.Message
            : $"failed with code 0x{result.ReturnCode:X4}";
        Console.WriteLine($"{step}: {outcome}");
    }

    private static void Main()
    {
        IntPtr errorList = ErrorListSvc.CreateErrorList();
        DsCErrorListPool* errList = (DsCErrorListPool*)errorList;
        void* device, restriction, eventClient;
        // The device handle is made first because the access restriction and event client handles
        // are each made from it; every handle comes back through an out pointer.
        Module1.DsHIM_createDeviceHandle(errList, &device);
        Module1.DsHIM_createAccessRestrictionHandle(errList, device, &restriction);
        Module1.DsHIM_createEventClientHandle(errList, device, &eventClient);

        // Exclusive access is requested for the same ApplicationId that the start and stop calls
        // below use, through the restriction handle those calls also get.
        Show("request exclusive access", HifMgrSvc.RequestAccessRestrictionLevel(errorList, (IntPtr)restriction,
            ApplicationId, HifMgrConst.FCW_CN_EXCLUSIVE_ACCESS));
        Show("start application", AppMgrSvc.StartAppl(errorList, (IntPtr)device, (IntPtr)restriction, ApplicationId));
        Show("stop application", AppMgrSvc.StopAppl(errorList, (IntPtr)device, (IntPtr)restriction, ApplicationId));
        Show("stop it again", AppMgrSvc.StopAppl(errorList, (IntPtr)device, (IntPtr)restriction, ApplicationId));
        // Index 0 is the oldest entry; with an empty list the indexing throws instead of giving
        // text.
        Console.WriteLine($"error list: {NativeMethods.GetErrorText(errList, 0)}");

        EventPacket packet = null;
        // The packet starts null and goes by ref to each receive; the loop ends at the first
        // receive that does not succeed, such as when no event comes within the 100 ms wait.
        while (HifMgrSvc.ReceiveEvent(errorList, (IntPtr)eventClient, ref packet, 100).Succeeded)
        {
            // Each parameter arrives as raw bytes looked up by its ID and is decoded here as a
            // uint.
            uint eventId = HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_EventID));
            uint applicationId = HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_RtApplicationID));
            uint counter = HifMgrSvc.ConvertToClrType<uint>(packet.GetParameter(HifMgrEventPacketConst.FCW_ParameterID_EventCounter));
            Console.WriteLine($"event #{counter}: 0x{eventId:X8} for application {applicationId}");
            // The packet is disposed only after all three parameters have been read from it.
            packet.Dispose();
        }

        DsCInventoryItem* system, board;
        // A null parent makes "System" the root; "Board" below is made as its child, so converting
        // "System" covers both.
        Module1.DsInv_createItem(errList, null, "System", &system);
        Module1.DsInv_addParameter(errList, system, "Name", 0, true, "", 1, "String", "Bench\u0007 1", "System name", 2);
        Module1.DsInv_createItem(errList, system, "Board", &board);
        Module1.DsInv_addParameter(errList, board, "Voltage", 1, false, "V", 2, "Double", "3.3", "Supply voltage", 1);
        Stream inventory = null;
        Show("convert inventory", InvMgrSvc.ConvertInventory(errorList, (IntPtr)system, ref inventory));
        // If the conversion leaves the stream null, the StreamReader constructor throws.
        Console.WriteLine(new StreamReader(inventory).ReadToEnd());

        Console.WriteLine("message: " + MessageConverterSvc.SubmitMessage(new BaseMessage(3, 1, "Example", "Application stopped.")));

        // Release runs in reverse order of creation: the event client and restriction handles are
        // deleted before the device they were made from, and the error list goes last because
        // every call up to here takes it.
        Show("delete inventory tree", InvMgrSvc.DeleteDsInvTree(errorList, (IntPtr)system));
        Show("delete event client", HifMgrSvc.DeleteEventClientHandle(errorList, (IntPtr)eventClient));
        Show("delete access restriction", HifMgrSvc.DeleteAccessRestrictionHandle(errorList, (IntPtr)restriction));
        Show("delete device handle", HifMgrSvc.DeleteDeviceHandle(errorList, (IntPtr)device));
        ErrorListSvc.DeleteErrorList(errorList);
    }
}
