/*
 * Two fixed-size structs stand in for native objects. StructLayout gives them 16 and 24 bytes,
 * though each declares only one 8-byte field. Their static helpers only forward the target and
 * source pointers to native copy and destroy calls.
 */
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct exception_ptr
    {
        private long handle;

        public static unsafe void CopyHandle(exception_ptr* target, exception_ptr* source)
        {
            NativeMethods.__ExceptionPtrCopy(target, source);
        }

        public static unsafe void ReleaseHandle(exception_ptr* target)
        {
            NativeMethods.__ExceptionPtrDestroy(target);
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct PrimalString
    {
        private long storage;

        public static unsafe void CopyPrimal(PrimalString* target, PrimalString* source)
        {
            NativeMethods.CopyPrimalString(target, source);
        }

        public static unsafe void DestroyPrimal(PrimalString* target)
        {
            NativeMethods.DestroyPrimalString(target);
        }
    }
}
