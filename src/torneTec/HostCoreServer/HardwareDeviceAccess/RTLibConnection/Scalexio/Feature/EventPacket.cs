using System;

namespace torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature
{
    /// <summary>
    /// Base of a received event packet. Its parameters are read as raw bytes by their ID and
    /// decoded by the caller, for example with HifMgrSvc.ConvertToClrType.
    /// </summary>
    public abstract class EventPacket : IDisposable
    {
        /// <summary>
        /// Returns the bytes of the parameter, or null when the packet does not carry it.
        /// </summary>
        public abstract byte[] GetParameter(uint parameterId);

        /// <summary>
        /// The base packet holds nothing to release; a derived packet releases its own part and
        /// then calls this.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
