using System;

using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{   
    /// <summary>
    /// This service class provides a method for submitting a message.  
    /// </summary>
    public class MessageConverterSvc
    {
        /// <summary>
        /// Returns the message text produced by the handler, or an empty string when nothing could
        /// be submitted.
        /// </summary>
        public static string SubmitMessage(BaseMessage message)
        {
            // Once finalizers are running for an AppDomain unload, nothing is submitted at all.
            if (AppDomain.CurrentDomain.IsFinalizingForUnload())
            {
                // Do not return any exception in this case.
                return string.Empty;
            }

            using (MessageWrapper objMessageWrapper = new MessageWrapper(message.MainModuleNumber, message.SubModuleNumber, message.ModuleName))
            {
                string retMsg = string.Empty;

                // Any failure while submitting is swallowed, so the caller sees the empty string
                // instead.
                try
                {
                    var retex = objMessageWrapper.SubmitException(message, typeof(Exception), null);
                    retMsg = retex.Message;
                }
                catch (Exception)
                {
                    // Don't report any errors.
                }

                return retMsg;
            }
        }
    }
}
