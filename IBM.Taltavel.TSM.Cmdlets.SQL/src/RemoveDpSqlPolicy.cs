/*
 * Deletes a retention policy through the SQL capability manager. ProcessRecord runs the base step,
 * wraps the base context in an SqlContext, attaches progress and trace callbacks, and calls
 * RemoveFcmPolicyInfo. A nonzero RC goes to the shared error handler. Nothing is written to the
 * pipeline on success, and an exception thrown in the body becomes a ReadError record.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Dp.Client;

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// Remove-DpSqlPolicy deletes a retention policy chosen through the common remove-policy
    /// parameters.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "DpSqlPolicy")]
    //
    // Ignoring Build Recommendations because we have a better override...
    //
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules",
                     "SA1300:ElementMustBeginWithUpperCaseLetter",
                     Justification = "New Rule")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules",
                     "SA1633:File must have header",
                     Justification = "New Rule")]
    public class RemoveDpSqlPolicy : CmdletBase_CommonRemovePolicy
    {
        /// <summary>
        /// Each call builds a new wrapper around the base context, so ProcessRecord calls it once
        /// and keeps that object.
        /// </summary>
        internal ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());

            return context;
        }

        #region Overrides

        protected override void ProcessRecord()
        {
            const string cmdletName = "Remove-DpSqlPolicy";

            try
            {
                base.ProcessRecord();

                ISqlContext context = GetContext();

                // The progress callback is attached before the manager call so that status from
                // the remove can reach the cmdlet.
                context.commonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                mgr.TraceMMC = TraceCallback;

                // This checks the returned status rather than context.Status, unlike Set and Get.
                // Error reporting still receives the context.
                ISqlStatus status = mgr.RemoveFcmPolicyInfo(context);

                // A zero RC ends the call quietly, with no output.
                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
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
