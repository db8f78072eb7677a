/*
 * Prepares and runs native file-system engine commands. Initialize first installs the password
 * delegate: it pins the delegate with a GCHandle and stores it in Module1. It then copies the
 * arguments into an unmanaged argv array that lives until ClearArgv. GetFcmTsmPolicyInfo keeps a
 * disposable Callback around the whole operation, so the status delegate is wired to the native
 * API only while it runs. Inside that scope the method records the command, and unless
 * GetCommandOnly is set it runs Initialize, ProcessCommand and FillPolicies, each only after the
 * one before returns 0. EngineCleanup follows once the callback is removed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;

namespace FsEngine
{
    /// <summary>
    /// Native status callback shape: one status record from the native status object.
    /// </summary>
    public delegate int StatusEventHandler(statusData_s statusInfo);

    public partial class CapabilityManagerFileSystem
    {
        /// <summary>
        /// Installs the password callback, then hands the arguments to the native API as a native
        /// argv array that lives in m_argsNative until ClearArgv.
        /// </summary>
        public unsafe int Initialize(string[] argv, TSMLoginInfoCheck pwdCb)
        {
            this.ClearArgv();
            // Removes the previous password delegate before a new one is installed, so only the
            // latest one stays registered.
            this.UninstallPwdManagedCallback();
            if (pwdCb != null)
            {
                // The GCHandle keeps the delegate reachable while native code may still call it.
                // The flag records that a handle is held.
                this.m_gchPwdManaged = GCHandle.Alloc(pwdCb);
                this.m_managedPwdCallbackInstalled = true;
                Module1.TsmPwdCallback = pwdCb;
            }

            // Math.Max keeps the allocation non-empty, so the pointer stays non-null even for an
            // empty argv.
            IntPtr* args = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size * Math.Max(argv.Length, 1));
            this.m_argsNative = args;
            for (int i = 0; i < argv.Length; i++)
            {
                args[i] = Marshal.StringToHGlobalUni(argv[i]);
                // The count grows one slot at a time, so if a copy throws, ClearArgv frees only
                // the strings actually allocated.
                this.m_argsNativeCount = i + 1;
            }

            return Module1.SetArgs(this.m_api, this.m_argsNativeCount, args);
        }

        public unsafe void ClearArgv()
        {
            IntPtr* args = (IntPtr*)this.m_argsNative;
            if (args != null)
            {
                for (int i = 0; i < this.m_argsNativeCount; i++)
                {
                    Marshal.FreeHGlobal(args[i]);
                }
                Marshal.FreeHGlobal((IntPtr)args);
            }
            // Resetting both fields makes a second ClearArgv do nothing.
            this.m_argsNative = null;
            this.m_argsNativeCount = 0;
        }

        // ***************************************************************
        // Cancel - cancels the long running operation in progress, if any
        // ***************************************************************
        public virtual unsafe void Cancel()
        {
            // Sets the flag before the native request. The native cancel runs only when
            // m_apiCancel is set.
            this.m_cancel = true;
            if (this.m_apiCancel != null)
            {
                Module1.Cancel(this.m_apiCancel);
            }
        }

        /// <summary>
        /// Prunes context.LogFile to the last context.LogRetentionDays days through the log API.
        /// </summary>
        public virtual IFsStatus PruneLogFile(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "PruneLogFile"));
            IFsStatus status = new FsStatus();
            // Messages from PruneLog collect in the new status, which then replaces
            // context.Status.
            status.RC = Module1.PruneLog(context.LogFile, context.LogRetentionDays, status.Messages);
            context.Status = status;
            TraceMmc(string.Format("Exit={0} with rc = {1}", "PruneLogFile", status.RC));
            return status;
        }

        public virtual unsafe List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFcmTsmPolicyInfo"));
            List<ITsmFcmPolicyInfo> result = new List<ITsmFcmPolicyInfo>();
            IFsStatus status = new FsStatus();
            int rc = 0;
            // Dispose clears the native status callback when the block ends, even on an exception.
            // The password delegate reaches the native side through Initialize instead.
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    context.Status = status;
                    List<string> args = new List<string>();
                    args.Add("query");    // query policy
                    args.Add("policy");
                    args.Add((context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName)) ? context.Policy.PolicyName : "*");
                    args.AddRange(this.CommonGetParameters(context));
                    // The command is recorded even when only the command text is wanted.
                    // context.CommandList must already exist, because it is not created here.
                    context.CommandList.Add(AddQuote(args.ToArray()));
                    // With GetCommandOnly set, nothing runs and rc stays 0.
                    if (!(context.GetCommandOnly))
                    {
                        rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                        if (0 == rc)
                        {
                            // FillPolicies reads results only after ProcessCommand returns 0.
                            rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            if (0 == rc)
                            {
                                rc = Module1.FillPolicies(this.m_api, result);
                            }
                        }
                    }
                    status.RC = rc;
                    // Native messages are gathered whatever rc is, including when only the command
                    // text was built.
                    status.Messages.AddRange(Module1.GetMessages(this.m_api));
                }
                catch (Exception ex)
                {
                    status.RC = -1;
                    status.Messages.Add(ex.Message);
                }
            }
            // Runs after the status callback has been removed, and also after a caught exception.
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFcmTsmPolicyInfo", status.RC));
            return result;
        }
    }

    /// <summary>
    /// Wires the status delegate to the native API for the length of one operation.
    /// </summary>
    public unsafe class Callback : IDisposable
    {
        private FsFcmApi* _api;
        private CommonTaskStatus _statusManagedFP;

        internal Callback(CommonTaskStatus statusFP, TSMLoginInfoCheck pwdFP, FsFcmApi* api)
        {
            this._api = api;
            this._statusManagedFP = statusFP;
            Module1.SetCallbacks(api, statusFP);
        }

        public void Dispose()
        {
            // Passing null removes the delegate from the native API, so no status arrives after
            // the operation.
            Module1.SetCallbacks(this._api, null);
            this._statusManagedFP = null;
        }
    }
}
