/*
 * Lists the file groups and files of the selected databases. It builds a context whose component
 * names default to "*", asks the capability manager for group and file information, and writes the
 * results. In Private mode the raw entries are written; otherwise each is copied into a
 * DpSqlFileGroups object. A non-zero engine return code is then reported as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Management.Automation;
using Capability.Manager.Sql;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
     [Cmdlet(VerbsCommon.Get, "DpSqlFileGroups")]
    public class GetDpSqlFileGroups : BaseCmdletSQLG1G2
    {
        /// <summary>
        /// Database names or patterns. A null or empty array becomes "*".
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string[] Name { get; set; }

        /// <summary>
        /// Copied into the context's compatibility flag; it is not used when the output objects are
        /// built.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter CompatibilityInfo;

        protected override void ProcessRecord()
        {
            string LocalCommandId = "Get-DpSqlFileGroups";
            try
            {
                base.ProcessRecord();
                // The manager is created after the base processing and before the context.
                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.CreatePosh();

                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;

                // A new list replaces any components already in the context.
                context.Components = new List<string>();
                if ( (Name == null) || (Name.Count() == 0) )
                {
                    context.Components.Add("*");   //case insensitive
                }
                else
                {
                    context.Components.AddRange(Name);
                }

                context.bCOMPATibilityinfo = CompatibilityInfo.IsPresent;

                var items = manager.GetSqlBackupItemGroupFileInfo(context);

                // Private mode enumerates the raw entries into the pipeline one by one.
                if (context.Private)
                {
                    WriteObject(items, true);
                }

                else
                {
                    DpSqlFileGroups item;
                    foreach (ISqlBackupItemGroupFile serverItem in items)
                    {
                        item = new DpSqlFileGroups();
                        item.DbName = serverItem.DbName;
                        item.GroupName = serverItem.GroupName;
                        item.LogicalName = serverItem.LogicalName;
                        item.PhysicalName = serverItem.PhysicalName;
                        item.SpaceUsedInMB = serverItem.SpaceUsedInMB;
                        item.FileIsPrimary = serverItem.FileIsPrimary;
                        // The output property FileIsSelected takes its value from the engine's
                        // FileAllowBackup field.
                        item.FileIsSelected = serverItem.FileAllowBackup;
                        item.SqlAagName = serverItem.SqlAagName;
                        item.SqlReplicaRole = serverItem.SqlReplicaRole;
                        item.DbSyncStateDesc = serverItem.DbSyncStateDesc;
                        item.DbSyncState = serverItem.DbSyncState;
                        item.DbIsSecondary = serverItem.DbIsSecondary;
                        WriteObject(item);
                    }
                }
                // Checked after output, so entries already written remain even when an error is
                // reported.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                // The requested names are attached as the error's target object.
                WriteError(new ErrorRecord(ex, LocalCommandId, ErrorCategory.ReadError, Name));
            }
       }
   }
}
