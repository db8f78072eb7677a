using System;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="synopsis">
    /// The Get-FcmFsPolicy cmdlet retrieves policy information for a specified Taltavel Storage Manager for FileSystem
    /// </para>
    /// <para type="description">
    /// The Get-FcmFsPolicy cmdlet retrieves policy information for a specified Taltavel Storage Manager for FileSystem
    /// </para>
    /// <example>
    ///     <code>C:\Program Files\Taltavel\TSM\FcmFs&gt; Get-FcmFsPolicy * </code>
    ///     <para>
    ///         Shows information about all management policies.
    ///     </para>
    /// </example>
    /// <example>
    ///     <code>C:\Program Files\Taltavel\TSM\FcmFs&gt; Get-FcmFsPolicy -Name mypolicyname</code> 
    ///     <para>
    ///         Shows information about the management policy named mypolicyname.
    ///     </para>
    /// </example>
    /// 
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123473)"></para>
    /// </summary>
    
    [Cmdlet(VerbsCommon.Get, "FcmFsPolicy")]
    public class GetFcmFsPolicy : CmdletBaseG1G2
    {
        /// <summary>
        /// <para type="description">
        /// The name of the management policy.
        /// </para>
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GetFcmFsPolicy()
        {
            // The default "*" asks for all policies when no Name is given.
            Name = "*";
        }


        /// <summary>
        /// This context carries a policy filter holding only the name; the capability manager
        /// matches it against the server's policies.
        /// </summary>
        private IFsContext GetContext()
        {
            IFsContext retVal = new FsContext(base.GetContext());
            // The callback is assigned here and again in ProcessRecord; both assignments set the
            // same delegate.
            retVal.CommonStatusDelegate = CallbackFromUnmanaged;
            retVal.Policy = new TsmFcmPolicyInfo()
            {
                PolicyName = Name
            };

            return retVal;
        }

        /// <summary>
        ///     ProcessRecord()
        /// </summary>
        protected override void ProcessRecord()
        {
            string cmdletName = "Get-FcmFsPolicy";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                context.CommonStatusDelegate = CallbackFromUnmanaged;
                capMgr.TraceMMC = TraceCallback;
                var tsmFcmPolicyInfoList = capMgr.GetFcmTsmPolicyInfo(context);

                if (context.Private)
                {
                    // The Private list is enumerated into the pipeline, so each policy is written
                    // as a separate item.
                    WriteObject(tsmFcmPolicyInfoList, true);
                }
                else
                {
                    if (tsmFcmPolicyInfoList != null)
                    {
                        FcmFsPolicy returnFcmFsPolicy;

                        // Versions and days are copied as the strings the capability layer
                        // returns, with no conversion.
                        foreach (ITsmFcmPolicyInfo tsmPolicy in tsmFcmPolicyInfoList)
                        {
                            returnFcmFsPolicy = new FcmFsPolicy();
                            returnFcmFsPolicy.PolicyName = tsmPolicy.PolicyName;
                            returnFcmFsPolicy.NumberOfSnapshotsToKeep = tsmPolicy.PolicyVersions;
                            returnFcmFsPolicy.NumberOfDaysToRetainSnapshot = tsmPolicy.PolicyDays;
                            WriteObject(returnFcmFsPolicy, false);
                        }
                    }
                }


                // The status is checked after output, so policies already written stay in the
                // pipeline even when an error is reported.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.NotSpecified);
                }


            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // Exceptions are tagged with the requested Name as the error target.
                WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.ParserError,
                    Name));
            }
        }
    }
}
