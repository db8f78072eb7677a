/*
 * Reports how much storage the SQL data-protection component manages, as a PowerShell cmdlet.
 * ProcessRecord wraps the base context as a SQL context and asks the capability manager for a
 * capacity result. It writes that result raw for a private context, reports an error on a nonzero
 * status code, or otherwise emits formatted objects chosen by the Detailed switch.
 */
using System;
using System.Management.Automation;
using Valmebex.Cmdlets.Base;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Get, "DpSqlManagedCapacity")]
    public class GetDpSqlManagedCapacity : CmdletBase_CommonGetManagedCapacity
    {
        /// <summary>
        /// Hides the base GetContext, so the call in ProcessRecord, made through this class, gets
        /// the SQL wrapper.
        /// </summary>
        internal new ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());
            return context;
        }

        /// <summary>
        /// The ProcessRecord method for the GetDpSqlManagedCapacity class
        /// </summary>
        protected override void ProcessRecord()
        {
            string m = "Get-DpSqlManagedCapacity";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerSql capability = CapabilityManagerSqlFactory.CreatePosh();
                capability.TraceMMC = base.TraceCallback;
                ISqlContext context = GetContext();
                // Must be set before the capability call so that status from unmanaged code
                // reaches this cmdlet.
                context.commonStatusDelegate = CallbackFromUnmanaged;
                // Execute Common method of the capability
                ICommonManagedCapacity commonManagedCapacity = capability.GetSqlManagedCapacity(context);

                if (((IContext)context).Private) // IBM.Taltavel.FCM.Internal.IContext processing
                {
                    // A private caller receives the whole result object first, then each capacity
                    // item as a separate pipeline object.
                    base.WriteObject(commonManagedCapacity, false);
                    base.WriteObject(commonManagedCapacity.ManagedCapacity, true);
                }
                else if (context.Status.RC != 0)
                {
                    base.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
                else // Results not exposed for IBM.Taltavel.FCM.Internal.IContext
                {
                    // Without Detailed, one object carries only the total as a string. With
                    // Detailed, each capacity item yields one object pairing its byte count with
                    // its name, so three items give three output objects.
                    if (!Detailed.IsPresent)
                    {
                        DpSqlManagedCapacity sqlManagedCapacity = new DpSqlManagedCapacity
                        {
                            TotalManagedCapacity = commonManagedCapacity.Total.ToString()
                        };
                        base.WriteObject(sqlManagedCapacity, false);
                    }
                    else
                    {
                        foreach (ICommonManagedCapacityItem item in commonManagedCapacity.ManagedCapacity)
                        {
                            DpSqlCapacityDetails sqlCapacityDetails = new DpSqlCapacityDetails
                            {
                                ManagedCapacity = item.Bytes.ToString(),
                                Volume = item.Name
                            };
                            base.WriteObject(sqlCapacityDetails, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, including any thrown by the capability call, become a
                // non-terminating error named after the cmdlet, with no target object.
                WriteError(new ErrorRecord(e, m, ErrorCategory.ReadError, null));
            }
        }
    }
}
