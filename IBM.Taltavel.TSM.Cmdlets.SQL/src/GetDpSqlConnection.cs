/*
 * Reports the storage-manager connection settings of the SQL data-protection component as a
 * PowerShell cmdlet. ProcessRecord wraps the base context as a SQL context and asks a capability
 * manager for the connection information. It then writes the raw result for a private context,
 * reports an error on a nonzero status code, or writes a flattened DpSqlConnection object.
 */
using System;
using System.Management.Automation;
using Valmebex.Cmdlets.Base;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Common;
using Valmebex.Cmdlets;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

#pragma warning disable 618, 1591
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Get, "DpSqlConnection")]
    public class GetDpSqlConnection : CmdletBaseG1G2
    {

        /// <summary>
        /// Hides the base GetContext instead of overriding it, so only calls made through this
        /// class get the SQL wrapper.
        /// </summary>
        internal new ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());
            return context;
        }

        protected override void ProcessRecord()
        {
            string m = "Get-DpSqlConnection";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerSql capability = CapabilityManagerSqlFactory.CreatePosh();
                capability.TraceMMC = base.TraceCallback;
                ISqlContext context = GetContext();
                // Set before the capability call so that status reported from unmanaged code
                // during that call reaches this cmdlet.
                context.commonStatusDelegate = CallbackFromUnmanaged;
                ITsmConnectionInfo connectionInformation = capability.GetFcmTsmConnectionInformation(context);
                // The private check runs before the return-code check, so a private context gets
                // the raw result even when the status code is nonzero. Passing true lets
                // PowerShell enumerate the result if it is a collection.
                if (((IContext)context).Private)
                {
                    WriteObject(connectionInformation, true);
                }
                else if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                    return;
                }
                else // Results not exposed for IBM.Taltavel.FCM.Internal.IContext
                {
                    DpSqlConnection sqlInfo = new DpSqlConnection();
                    // A null result still writes one empty DpSqlConnection, so this path always
                    // emits exactly one object.
                    if (connectionInformation != null)
                    {
                        sqlInfo.ActivePolicySet = connectionInformation.ActivePolicySet;
                        sqlInfo.CompressionMode = connectionInformation.CompressionMode;
                        sqlInfo.DefaultManagementClass = connectionInformation.DefaultMgmtClass;
                        sqlInfo.DomainName = connectionInformation.DomainName;
                        sqlInfo.NetWorkHostNameofServer = connectionInformation.ServerNetworkHostName;
                        sqlInfo.Nodename = connectionInformation.Nodename;
                        sqlInfo.TSMAPIVersion = connectionInformation.TsmApiVersion;
                        sqlInfo.TSMServerName = connectionInformation.ServerName;
                        sqlInfo.TSMServerType = connectionInformation.ServerType;
                        sqlInfo.TSMServerVersion = connectionInformation.ServerVersion;
                    }
                    WriteObject(sqlInfo, false);
                }
            }
            catch (Exception e)
            {
                // Any exception becomes a non-terminating error whose identifier is the cmdlet
                // name.
                WriteError(new ErrorRecord(e, m, ErrorCategory.ReadError, ""));
            }
        }
    }
}
#pragma warning restore 618, 1591
