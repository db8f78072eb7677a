using Capability.Contracts.Common;

namespace DpSqlEngine
{
    public partial class Callback
    {
        /// <summary>
        /// Wires the status, password and interactive delegates to the native API for the calls
        /// that follow; the API keeps them until it is destroyed.
        /// </summary>
        internal unsafe Callback(CommonTaskStatus statusFP, TSMLoginInfoCheck pwdFP, InterativeWithEngine cmdletFP, TdpSqlApi* api)
        {
            this._tdpApi_ptr = api;
            this._statusManagedFP = statusFP;
            this._managedCallbackInstalled = statusFP != null;
            this._managedPwdCallbackInstalled = pwdFP != null;
            this._managedCmdletCallbackInstalled = cmdletFP != null;
            Module1.SetCallbacks(api, statusFP, pwdFP, cmdletFP);
        }

        private unsafe void _delete_managed_callback()
        {
            Module1.SetCallbacks(this._tdpApi_ptr, null, null, null);
            this._managedCallbackInstalled = false;
            this._managedPwdCallbackInstalled = false;
            this._managedCmdletCallbackInstalled = false;
        }
    }
}
