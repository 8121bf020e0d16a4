/*
 * Creates, clears and frees the native error list whose IntPtr the other wrappers take as
 * errorList. Creation and freeing both go through the default allocator.
 */
using System;

using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{   
    /// <summary>
    /// This service class provides methods for errorList
    /// </summary>
    public class ErrorListSvc
    {
        public unsafe static IntPtr CreateErrorList()
        {
            return new IntPtr(NativeMethods.AllocateErrorList(NativeMethods.GetDefaultAllocator(),
                0u,
                1u,
                20u,
                5u,
                300u));
        }
        public unsafe static void ResetErrorList(IntPtr errorList)
        {
            NativeMethods.ClearErrorList((DsCErrorList*)errorList.ToPointer());
        }

        public unsafe static void DeleteErrorList(IntPtr errorList)
        {
            // IntPtr.Zero is skipped, so deleting a list that was never created does nothing.
            // ResetErrorList has no such check.
            if (errorList != IntPtr.Zero)
            {
                NativeMethods.FreeErrorList(NativeMethods.GetDefaultAllocator(), (DsCErrorListPool*)errorList.ToPointer());
            }
        }
    }
}
