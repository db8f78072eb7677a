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
    /// The Remove-FcmFsPolicy cmdlet removes IBM Spectrum Protect for File Systems policy information.
    /// </para>
    /// <para type="description">
    /// The Remove-FcmFsPolicy cmdlet specified above removes IBM Spectrum Protect for File Systems policy information.
    /// </para>
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Remove-FcmFsPolicy mypolicy</code> 
    ///    <para>
    /// Removes the management policy mypolicy.  Throws an exception if the policy is in use or is the sole management policy defined.
    ///    </para>
    /// </example>
    /// 
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123473)"></para>
    /// </summary>
    
    [Cmdlet(VerbsCommon.Remove, "FcmFsPolicy")]
    public class RemoveFcmFsPolicy : CmdletBase_CommonRemovePolicy
    {

        /// <summary>
        /// Wraps the base context as an IFsContext holding the policy to remove.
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
            string cmdletName = "Remove-FcmFsPolicy";
            try
            {
                base.ProcessRecord();

                IFsContext context = GetContext();
                context.CommonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                capMgr.TraceMMC = TraceCallback;
                // Only RC decides failure here, so messages returned with RC 0 are not reported.
                IFsStatus status = capMgr.RemoveFcmPolicyInfo(context);

                if (status.RC != 0)
                {
                    // The shared handler reports the context status; the cmdlet writes no output
                    // on success or failure.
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
