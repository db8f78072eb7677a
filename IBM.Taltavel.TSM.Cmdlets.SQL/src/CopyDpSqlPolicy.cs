/*
 * Runs Copy-DpSqlPolicy. After the inherited ProcessRecord, it wraps the base context in an
 * SqlContext, attaches the status and trace callbacks, and asks the SQL capability manager to copy
 * a policy. A nonzero return code goes to HandleErrorReporting. On success, output is written only
 * when PassThru is set: the raw new policy when Private is set, otherwise a DpSqlPolicy built from
 * it. Any exception becomes one non-terminating error record.
 */
using System;
using System.Diagnostics.CodeAnalysis;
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
    [Cmdlet(VerbsCommon.Copy, "DpSqlPolicy")]
    //
    // Ignoring Build Recommendations because we have a better override...
    //
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules",
                     "SA1300:ElementMustBeginWithUpperCaseLetter",
                     Justification = "New Rule")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules",
                     "SA1633:File must have header",
                     Justification = "New Rule")]
    public class CopyDpSqlPolicy : CmdletBase_CommonCopyPolicy
    {
        internal ISqlContext GetContext()
        {
            // Wraps the base context so the SQL manager calls receive an ISqlContext; each call
            // returns a new wrapper with nothing added.
            ISqlContext context = new SqlContext(base.GetContext());

            return context;
        }

        #region Overrides

        protected override void ProcessRecord()
        {
             const string cmdletName = "Copy-DpSqlPolicy";

            try
            {
                base.ProcessRecord();

                ISqlContext context = GetContext();

                context.commonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                mgr.TraceMMC = TraceCallback;

                // Success is judged from the status object this call returns, not from
                // context.Status as the Get and Set policy cmdlets do.
                ISqlStatus status = mgr.CopyFcmPolicyInfo(context);

                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
                else
                {
                    // PassThru and Private are switches declared outside this class; without
                    // PassThru a successful copy writes nothing.
                    if (PassThru.IsPresent)
                    {
                        if (Private.IsPresent)
                        {
                            WriteObject(context.newPolicy);
                        }
                        else
                        {
                            // Values are copied as they are: PolicyVersions becomes
                            // NumberOfSnapshotsToKeep and PolicyDays becomes
                            // NumberOfDaysToRetainSnapshot, so versions 3 and days 30 show as 3
                            // snapshots kept for 30 days.
                            DpSqlPolicy policyInfo = new DpSqlPolicy();
                            policyInfo.PolicyName = context.newPolicy.PolicyName;
                            policyInfo.NumberOfSnapshotsToKeep = context.newPolicy.PolicyVersions;
                            policyInfo.NumberOfDaysToRetainSnapshot = context.newPolicy.PolicyDays;
                            WriteObject(policyInfo);                           
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Every exception, whichever step threw it, gets the cmdlet name as its error id
                // and ReadError as its category.
                WriteError(new ErrorRecord(exception, cmdletName, ErrorCategory.ReadError, string.Empty));
            }
        }

        #endregion
    }
}
