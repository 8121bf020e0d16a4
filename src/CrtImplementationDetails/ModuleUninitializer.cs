/*
 * Keeps one process-wide stack of cleanup handlers and runs them when the application domain
 * unloads or the process exits. The static _ModuleUninitializer instance hooks
 * SingletonDomainUnload to both events as it is built. AddHandler pushes handlers under a static
 * lock. SingletonDomainUnload takes the same lock and calls every stored handler, newest first,
 * because a Stack enumerates from the top.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
using System.Collections;

namespace CrtImplementationDetails {
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception {
        #region Constructors and Destructors

        /// <summary>
        /// Deserialization constructor that the Serializable attribute relies on to rebuild the
        /// exception from stored data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(
          System.Runtime.Serialization.SerializationInfo info, 
          System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

        public OpenMPWithMultipleAppdomainsException() {}

        #endregion
    }

    class ModuleUninitializer : Stack {

        #region Fields

        private static object @lock = new object();

        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        #endregion

        #region Public Methods

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler) {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                // The ref flag tells the finally block whether the lock was really acquired, so
                // Exit runs only after a successful Enter.
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler ahead of time so it can be called later from the
                // constrained unload path.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(@lock);
                }
            }
        }

        #endregion

        #region Constructors and Destructors

        [SecuritySafeCritical]
        private ModuleUninitializer() {
            EventHandler handler = this.SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        #endregion

        #region Methods

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments) {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Nothing is ever popped, so if both events are raised, each handler runs once per
                // event.
                foreach (EventHandler current in this) {
                    current(source, arguments);
                }
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(@lock);
                }
            }
        }

        #endregion
    }
}
