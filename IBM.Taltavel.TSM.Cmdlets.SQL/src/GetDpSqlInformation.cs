/*
 * Reports configuration, server version and node information for the SQL setup as a single object.
 * It passes a context, with an optional compatibility flag, to the capability manager. In Private
 * mode it writes the engine's information object and a status object; otherwise it builds one
 * DpSqlInformation.
 */
using System;

using Capability.Manager.Sql;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using System.Management.Automation;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary> 
    /// The Get-DpSqlInformation command returns information about the Data Protection for SQL and SQL configurations, the SQL Server version 
    /// and services, and the local and remote TSM API nodes.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DpSqlInformation")]
    public class GetDpSqlInformation : BaseCmdletSQLG1G2
    {
        /// <summary>
        /// Copied into the context's compatibility flag before the query.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter CompatibilityInfo;

        protected override void ProcessRecord()
        {
            string LocalCommandId = "Get-DpSqlInformation";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.CreatePosh();
                manager.TraceMMC = TraceCallback;

                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;
                context.bCOMPATibilityinfo = CompatibilityInfo.IsPresent;

                // One information object covers the whole query.
                ISqlInformation info = manager.GetSqlInformation(context);

                // Private mode writes two objects: the raw information first, then the return code
                // and messages.
                if (context.Private)
                {
                    var status = new SQLBaseCmdlet.FmCmdletStatus();
                    status.RC = context.Status.RC;
                    status.Messages = context.Status.Messages;
                    WriteObject(info);
                    WriteObject(status);
                }
                else
                {
                    DpSqlInformation item = new DpSqlInformation();
                    // If the engine returns null, an empty DpSqlInformation is still written.
                    if (info != null)
                    {
                        item.LocalDSMAgentNode = info.LocalDSMAgentNode;
                        item.MSCSCluster = info.SqlIsClustered;
                        item.RemoteDSMAgentNode = info.RemoteDSMAgentNode;
                        item.SelectableComponents = info.SqlVSSSelectedComponent;
                        item.SQLServerName = info.SqlServerName;
                        // The version parts and product title are joined into one string. For
                        // example, 15, 0, 2000 and a title T give "15.0.2000 (T)".
                        item.SQLServerVersion = String.Format("{0}.{1}.{2} ({3})",
                            info.SqlServerVersionMajor, info.SqlServerVersionMinor,
                            info.SqlServerVersionBuild, info.SqlProductTitle);
                        item.WriterName = info.SqlVSSWriterName;
                        item.WriterStatus = info.SqlVSSWriterStatus;
                    }
                    WriteObject(item);
                }
                // A non-zero return code is reported after the object has been written.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, LocalCommandId, ErrorCategory.ReadError, ""));
            }
       }
   }
}
