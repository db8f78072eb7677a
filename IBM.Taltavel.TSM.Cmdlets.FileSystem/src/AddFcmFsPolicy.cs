/*
 * Adds a file-system policy through the capability manager and, on request, writes the result to
 * the pipeline. ProcessRecord first runs the base step, then wraps the base context in an
 * FsContext, attaches the status and trace callbacks, and asks the manager to add the policy. A
 * nonzero return code is passed to HandleErrorReporting. On success, output appears only when
 * PassThru is set, either as the raw policy or as a FcmFsPolicy.
 */
using System;
using System.Management.Automation;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem

{
    /// <summary>
    /// <para type="synopsis">
    /// The Add-FcmFsPolicy cmdlet adds a new IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <para type="description">
    /// The Add-FcmFsPolicy cmdlet adds new IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <example>
    /// <code>C:\Program Files\Taltavel\FcmFs&gt; Add-FcmFsPolicy -NAME mypolicy</code> 
    /// <para>
    /// Add a new policy named "mypolicy"
    /// 
    /// 
    /// </para>
    /// </example>
    /// 
    /// 
    /// 
    /// 
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123473)"></para>
    /// </summary>
    
    [Cmdlet(VerbsCommon.Add, "FcmFsPolicy")]
    public class AddFcmFsPolicy : CmdletBase_CommonAddPolicy
    {

        /// <summary>
        /// A new FsContext wrapping the base context is built on every call, so callers must set
        /// callbacks on the instance they keep.
        /// </summary>
        private IFsContext GetContext()
        {
            IFsContext retVal = new FsContext(base.GetContext());
            return retVal;
        }

        /// <summary>
        ///     ProcessRecord()
        /// </summary>
        protected override void ProcessRecord()
        {
            string cmdletName = "Add-FcmFsPolicy";
            try
            {
                base.ProcessRecord();

                IFsContext context = GetContext();
                // Set before the manager call so status messages raised during the add reach this
                // cmdlet.
                context.CommonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();

                capMgr.TraceMMC = TraceCallback;
                IFsStatus status = capMgr.AddFcmPolicyInfo(context);

                // Only an RC of 0 counts as success; any other value skips all output.
                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.NotSpecified);
                }
                else
                {
                    if (PassThru.IsPresent)
                    {
                        // Private writes the library's own policy object unchanged.
                        if (Private.IsPresent)
                        {
                            WriteObject(context.Policy);
                        }
                        else
                        {
                            // Copies into the display type, renaming PolicyVersions to
                            // NumberOfSnapshotsToKeep and PolicyDays to
                            // NumberOfDaysToRetainSnapshot.
                            FcmFsPolicy policy = new FcmFsPolicy();
                            policy.PolicyName = context.Policy.PolicyName;
                            policy.NumberOfSnapshotsToKeep = context.Policy.PolicyVersions;
                            policy.NumberOfDaysToRetainSnapshot = context.Policy.PolicyDays;
                            WriteObject(policy);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is traced and then written as a non-terminating error, so the
                // pipeline keeps running.
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.ParserError,
                    ""));
            }
        }
    }
}
