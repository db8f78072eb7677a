/*
 * Implements Set-DpSqlPolicy. After the inherited ProcessRecord, it builds an SqlContext from the
 * base context, attaches the status and trace callbacks, and asks the SQL capability manager to
 * update a policy. It writes no output on success. A nonzero context.Status.RC goes to
 * HandleErrorReporting, and any exception becomes a non-terminating error record.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Set, "DpSqlPolicy")]
    //
    // Ignoring Build Recommendations because we have a better override...
    //
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules",
                     "SA1300:ElementMustBeginWithUpperCaseLetter",
                     Justification = "New Rule")]
    public class SetDpSqlPolicy : CmdletBase_CommonSetPolicy
    {
        internal ISqlContext GetContext()
        {
            // No fields are added to the wrapped base context here.
            ISqlContext context = new SqlContext(base.GetContext());

            return context;
        }

        #region Overrides

        protected override void ProcessRecord()
        {
            const string cmdletName = "Set-DpSqlPolicy";

            try
            {
                base.ProcessRecord();

                //
                // Load Context with data and methods.
                //
                ISqlContext context = GetContext();

                context.commonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                mgr.TraceMMC = TraceCallback;

                // Any value this call returns is not used; success is judged only from
                // context.Status.RC afterwards.
                mgr.UpdateFcmPolicyInfo(context);

                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are reported with the cmdlet name as their error id and ReadError as
                // their category.
                WriteError(new ErrorRecord(exception, cmdletName, ErrorCategory.ReadError, string.Empty));
            }
        }

        #endregion
    }
}
