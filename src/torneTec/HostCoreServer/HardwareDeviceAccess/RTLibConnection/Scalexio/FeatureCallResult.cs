using System;

namespace torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio
{
    /// <summary>
    /// Outcome of a feature call: the native return code, where 0 is success, or the exception
    /// that stopped the call.
    /// </summary>
    public class FeatureCallResult
    {
        public FeatureCallResult() : this(0)
        {
        }

        public FeatureCallResult(int returnCode)
        {
            ReturnCode = returnCode;
        }

        public FeatureCallResult(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// The native return code; 0 also when the call failed with an exception.
        /// </summary>
        public int ReturnCode { get; private set; }

        public Exception Exception { get; private set; }

        public bool Succeeded
        {
            get
            {
                return ReturnCode == 0 && Exception == null;
            }
        }
    }
}
