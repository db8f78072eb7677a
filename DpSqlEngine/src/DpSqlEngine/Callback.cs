/*
 * Holds a pointer to the native TdpSqlApi, the status, password and cmdlet callback delegates, and
 * GC handles with flags that track what is installed. Dispose(true) runs _delete_managed_callback,
 * then suppresses finalization.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Implementations.Common;

namespace DpSqlEngine
{
    public partial class Callback : IDisposable
    {
        private unsafe TdpSqlApi* _tdpApi_ptr;
        private CommonTaskStatus _statusManagedFP;
        // this is done to get a FP in unmanaged format, but store it and prevent the GC from collecting it
        private StatusEventHandler_new _statusUnmanagedFP;
        private bool _unmanagedCallbackInstalled;
        private bool _managedCallbackInstalled;
        private GCHandle _gchStatusUnmanaged;
        private GCHandle _gchStatusManaged;
        private GCHandle _gchPwdManaged;
        private bool _managedPwdCallbackInstalled;
        private bool _managedCmdletCallbackInstalled;
        private GCHandle _gchCmdletManaged;

        /// <summary>
        /// Work happens only when disposing is true; a call with false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                unsafe
                {
                    this._delete_managed_callback();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run in Dispose(true), so the runtime no longer needs to finalize
            // this object.
            System.GC.SuppressFinalize(this);
        }
    }
}
