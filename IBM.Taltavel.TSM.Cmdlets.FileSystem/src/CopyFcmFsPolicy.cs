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
    /// The Copy-FcmFsPolicy cmdlet copies information for a specific  IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <para type="description">
    /// The Copy-FcmFsPolicy cmdlet specified above copies policy information for a specified  IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Copy-FcmFsPolicy mypolicy mypolicyspare</code>
    ///    <para>Copies management policy named mypolicy to a new management policy named mypolicyspare.
    ///    </para>
    /// </example>
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123473)"></para>
    /// </summary>
    
    [Cmdlet(VerbsCommon.Copy, "FcmFsPolicy")]
    public class CopyFcmFsPolicy : CmdletBase_CommonCopyPolicy
    {

        /// <summary>
        /// Wraps the base context as an IFsContext carrying the source and target policy
        /// parameters.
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
            string cmdletName = "Copy-FcmFsPolicy";
            try
            {
                base.ProcessRecord();


                IFsContext context = GetContext();
                context.CommonStatusDelegate = CallbackFromUnmanaged;


                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                capMgr.TraceMMC = TraceCallback;
                // The copy result is read from context.newPolicy, the target policy, and not from
                // context.Policy.
                IFsStatus status = capMgr.CopyFcmPolicyInfo(context);

                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.NotSpecified);
                }
                else if (PassThru.IsPresent)
                {
                    if (Private.IsPresent)
                    {
                        WriteObject(context.newPolicy);
                    }
                    else
                    {
                        FcmFsPolicy policy = new FcmFsPolicy();
                        policy.PolicyName = context.newPolicy.PolicyName;
                        policy.NumberOfSnapshotsToKeep = context.newPolicy.PolicyVersions;
                        policy.NumberOfDaysToRetainSnapshot = context.newPolicy.PolicyDays;
                        WriteObject(policy);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // Unlike the other policy cmdlets, this error uses the NotSpecified category.
                WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.NotSpecified,
                    Name));
            }
        }
    }
}
