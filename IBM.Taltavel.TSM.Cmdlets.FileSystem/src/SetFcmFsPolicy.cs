using System;
using System.Management.Automation;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem

{
    /// <summary>
    /// <para type="synopsis">
    /// The Set-FcmFsPolicy cmdlet updates policy information for a specific IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <para type="description">
    /// The Set-FcmFsPolicy cmdlet specified above updates policy information for a specified IBM Spectrum Protect for File Systems policy.
    /// </para>
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsPolicy mypolicy -SNAPSNAME VSSAdd</code>
    ///    <para>
    /// Change the snapshot name for the mypolicy management policy.
    /// 
    ///    </para>
    /// </example>
    /// 
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123473)"></para>
    /// </summary>
    
    [Cmdlet(VerbsCommon.Set, "FcmFsPolicy")]
    public class SetFcmFsPolicy : CmdletBase_CommonSetPolicy
    {


        /// <summary>
        /// Wraps the base context as an IFsContext, which carries the policy fields bound by the
        /// base class.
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

            string cmdletName = "Set-FcmFsPolicy";
            try
            {
                base.ProcessRecord();

                IFsContext context = GetContext();
                context.CommonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                capMgr.TraceMMC = TraceCallback;

                // The update result comes back as a status object instead of through
                // context.Status alone.
                IFsStatus status = capMgr.UpdateFcmPolicyInfo(context);

                // Unlike Add, Copy and Remove, any message in the status is also treated as a
                // failure, even when RC is 0.
                if (status.RC != 0 || status.Messages.Count > 0)
                {
                    // The error is reported from the context, so it relies on the context and the
                    // returned status agreeing.
                    HandleErrorReporting(context, ErrorCategory.NotSpecified);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.ParserError,
                    Name));
            }
        }
    }
}
