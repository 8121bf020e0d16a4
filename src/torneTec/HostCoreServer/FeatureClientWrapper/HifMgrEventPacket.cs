using System;
using System.Runtime.ExceptionServices;

using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    /// <summary>
    /// IDs of the parameters read from a received event packet, numbered 1 to 7.
    /// </summary>
    public abstract class HifMgrEventPacketConst
    {
        #region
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
        internal unsafe DsCHIMEventPacket* RawEventPacket;
        private object disposeLock;
        private bool disposed;

        /// <summary>
        /// The true path runs from Dispose; the false path runs from the finalizer.
        /// </summary>
        private void DestroyManaged()
        {
            Destroy(true);
            return;
        }

        private void DestroyUnmanaged()
        {
            Destroy(false);
            return;
        }

        /// <summary>
        /// On .NET Framework this attribute lets the method observe corrupted-state exceptions,
        /// such as access violations raised by native code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // base.Dispose runs in finally, so the base packet is released even if native
                // destruction throws.
                try
                {
                    DestroyManaged();
                }
                finally
                {
                    base.Dispose();
                }
            }
            else
            {
                // The finalizer path destroys only the native part and leaves the base object
                // alone.
                DestroyUnmanaged();
            }
        }

        public void Dispose()
        {
            // Suppressing finalization stops the native packet from being destroyed a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
