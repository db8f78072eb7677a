/*
 * Implements Get-DpSqlPolicy. The Name parameter is placed in the context as the requested policy
 * name, and the SQL capability manager returns the matching policies. Private mode writes the raw
 * ITsmFcmPolicyInfo items; otherwise each is mapped to a DpSqlPolicy. Error reporting comes after
 * output, so items already written remain in the pipeline even when it fires.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Dp.Client;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Get, "DpSqlPolicy")]
    public class GetDpSqlPolicy : CmdletBaseG1G2
   {
        /// <summary>
        /// Name starts as "*" so it has a value when the parameter is omitted;
        /// ValidateNotNullOrEmpty rejects an explicit null or empty argument.
        /// </summary>
        public GetDpSqlPolicy()
        {
            Name = "*";
        }

        #region Overrideables

        //
        // Commandlet Paramaters.
        //
    
        [Parameter(Mandatory = false, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name;
        
        #endregion

        internal ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());

            // The requested name travels to the manager inside context.Policy as its PolicyName.
            context.Policy = new TsmFcmPolicyInfo
            {
                PolicyName = Name
            };

            return context;
        }

        #region Overrides

        protected override void ProcessRecord()
        {
            string cmdletName = "Get-DpSqlPolicy";

            try
            {
                base.ProcessRecord();

                ISqlContext context = GetContext();
                //
                // We need to set the Progress Bar here...
                //
                context.commonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                mgr.TraceMMC = TraceCallback;

                List<ITsmFcmPolicyInfo> policyInfoList;

                policyInfoList = mgr.GetFcmTsmPolicyInfo(context);

                if (context.Private)
                {
                    // Passing true enumerates the list, so each policy becomes a separate pipeline
                    // object.
                    WriteObject(policyInfoList, true);
                }
                else
                {
                    foreach (ITsmFcmPolicyInfo info in policyInfoList)
                    {
                        DpSqlPolicy policyInfo = new DpSqlPolicy();
                        policyInfo.PolicyName = info.PolicyName;
                        // PolicyVersions maps to NumberOfSnapshotsToKeep and PolicyDays maps to
                        // NumberOfDaysToRetainSnapshot, the same mapping Copy-DpSqlPolicy uses.
                        policyInfo.NumberOfSnapshotsToKeep = info.PolicyVersions;
                        policyInfo.NumberOfDaysToRetainSnapshot = info.PolicyDays;

                        WriteObject(policyInfo, false);
                    }
                }

                // An empty list is reported like a failure even when RC is zero, so a name that
                // matches no policy produces an error.
                if (context.Status.RC != 0 || policyInfoList.Count == 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception exception)
            {
                WriteError(new ErrorRecord(exception, cmdletName, ErrorCategory.ReadError, string.Empty));
            }
        }

        #endregion
    }
}
