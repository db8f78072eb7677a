/*
 * Creates a retention policy through the SQL capability manager and, when asked, writes the result
 * to the pipeline. ProcessRecord runs the base step, wraps the base context in an SqlContext,
 * attaches the progress callback and passes it to AddFcmPolicyInfo. The status that call returns
 * decides between error reporting and output. An exception thrown in the body becomes a ReadError
 * record.
 */
using System;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// Add-DpSqlPolicy creates a retention policy from the common add-policy parameters held in
    /// context.Policy.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, "DpSqlPolicy")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "New Rule")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules.", "SA1633:File must have header", Justification = "New Rule")]
    public class AddDpSqlPolicy : CmdletBase_CommonAddPolicy
    {
        #region helper methods

        /// <summary>
        /// Each call builds a new SqlContext around the base context, so ProcessRecord calls it
        /// once and uses that one object for the manager call, the callback and the output.
        /// </summary>
        internal ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());

            return context;
        }
               
        #endregion

        #region Overrides

        protected override void ProcessRecord()
        {
            const string cmdletName = "Add-DpSqlPolicy";

            try
            {
                // The base step runs before GetContext, so the wrapped context is built after it.
                base.ProcessRecord();

                //
                // Call BAClient API...
                //
                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                // Trace messages from the manager are routed to this cmdlet's TraceCallback.
                mgr.TraceMMC = TraceCallback;

                ISqlContext context = GetContext();

                //
                // We need to set the Progress Bar here...
                //
                context.commonStatusDelegate = CallbackFromUnmanaged;

                // Success is judged by the status this call returns, not by context.Status.
                ISqlStatus status = mgr.AddFcmPolicyInfo(context);
                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
                else
                {
                    // Without -PassThru, success writes nothing.
                    if (PassThru.IsPresent)
                    {
                        if (Private.IsPresent)
                        {
                            // The raw policy object is written as it stands after the add call,
                            // without the DpSqlPolicy mapping.
                            WriteObject(context.Policy);
                        }
                        else
                        {
                            // Versions map to snapshots to keep and days map to retention days,
                            // the same as in Get-DpSqlPolicy.
                            DpSqlPolicy policyInfo = new DpSqlPolicy();
                            policyInfo.PolicyName = context.Policy.PolicyName;
                            policyInfo.NumberOfSnapshotsToKeep = context.Policy.PolicyVersions;
                            policyInfo.NumberOfDaysToRetainSnapshot = context.Policy.PolicyDays;
                            WriteObject(policyInfo);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is non-terminating, with an empty target object.
                WriteError(new ErrorRecord(exception, cmdletName, ErrorCategory.ReadError, string.Empty));
            }
        }

        #endregion
    }
}
