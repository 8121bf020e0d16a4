/*
 * Wraps one native event packet. The constructor creates the packet with the caller's error list.
 * GetParameter copies a parameter out by one of the HifMgrEventPacketConst ids, and disposal
 * destroys the packet. Dispose and the finalizer both reach Destroy, which runs the native destroy
 * under a lock at most once and nulls the raw pointer.
 */
using System;
using System.Runtime.ExceptionServices;

using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    public abstract class HifMgrEventPacketConst
    {
        #region
        /// <summary>
        /// Ids 1 to 7, which GetParameter passes to the native read.
        /// </summary>
        public const uint FCW_ParameterID_EventType = 0x00000001;
        public const uint FCW_ParameterID_DispatcherNodeID = 0x00000002;
        public const uint FCW_ParameterID_ModulID = 0x00000003;
        public const uint FCW_ParameterID_EventID = 0x00000004;
        public const uint FCW_ParameterID_EventCounter = 0x00000005;
        public const uint FCW_ParameterID_RtApplicationID = 0x00000006;
        public const uint FCW_ParameterID_TimeStamp = 0x00000007;
        #endregion
    }

    public partial class HifMgrEventPacket : EventPacket, IDisposable
    {
        /// <summary>
        /// Set by the constructor and set to null by Destroy.
        /// </summary>
        internal unsafe DsCHIMEventPacket* RawEventPacket;
        private object disposeLock;
        private bool disposed;
        /// <summary>
        /// The error list given at construction; nothing in this class frees it.
        /// </summary>
        private unsafe DsCErrorListPool* errorList;

        /// <summary>
        /// Creates the native packet that a receive call fills; the error list takes the errors of
        /// every later native call on the packet.
        /// </summary>
        internal unsafe HifMgrEventPacket(DsCErrorListPool* errList)
        {
            disposeLock = new object();
            errorList = errList;
            DsCHIMEventPacket* packet;
            // The native call returns the new packet through an out pointer.
            Module1.DsHIM_createEventPacket(errList, &packet);
            RawEventPacket = packet;
        }

        ~HifMgrEventPacket()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns the bytes of the parameter, or null when the native packet does not carry it.
        /// Every parameter fits into 8 bytes.
        /// </summary>
        public override unsafe byte[] GetParameter(uint parameterId)
        {
            byte[] value = new byte[8];
            uint size = (uint)value.Length;
            fixed (byte* p_value = value)
            {
                // A nonzero return means the read failed. size goes in as the capacity of 8 and
                // comes back as the byte count the resize below keeps.
                if (Module1.DsHIM_getEventParameter(errorList, RawEventPacket, parameterId, p_value, &size) != 0)
                {
                    return null;
                }
            }
            // Trims the buffer to the reported length; a parameter reported as 4 bytes yields a
            // 4-element array.
            Array.Resize(ref value, (int)size);
            return value;
        }

        /// <summary>
        /// Destroys the native packet once, whichever path comes first.
        /// </summary>
        private unsafe void Destroy(bool disposing)
        {
            lock (disposeLock)
            {
                if (!disposed)
                {
                    // The disposed flag is set under the same lock, so a second call does not
                    // destroy the packet again.
                    Module1.DsHIM_destroyEventPacket(errorList, RawEventPacket);
                    RawEventPacket = null;
                    disposed = true;
                }
            }
        }

        private void DestroyManaged()
        {
            Destroy(true);
        }

        private void DestroyUnmanaged()
        {
            Destroy(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyManaged();
                }
                finally
                {
                    // Runs in finally, so the base class is disposed even if the native destroy
                    // throws. The finalizer path never calls it.
                    base.Dispose();
                }
            }
            else
            {
                DestroyUnmanaged();
            }
        }

        /// <summary>
        /// SuppressFinalize follows Dispose, so the finalizer does not repeat the work.
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
