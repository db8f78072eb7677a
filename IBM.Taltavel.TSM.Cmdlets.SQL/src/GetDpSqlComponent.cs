/*
 * Lists the databases available for backup. It builds a context whose component names default to
 * "*", asks the SQL capability manager for backup item information, and writes the results. In
 * Private mode the raw items are written; otherwise each item is copied into a DpSqlComponent.
 * Afterwards a non-zero engine return code is reported as an error.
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
    /// <summary>    
    /// The Get-DpSqlComponent command returns the objects that can be included in a SQL Server backup. 
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DpSqlComponent")]
    public class GetDpSqlComponent : BaseCmdletSQLG1G2
    {
        /// <summary>
        /// Database names or patterns. A null or empty array becomes "*".
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string[] Name { get; set; }

        /// <summary>
        /// When set, each output object also carries the database compatibility level.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter CompatibilityInfo;

        protected override void ProcessRecord()
        {
            string LocalCommandId = "Get-DpSqlComponent";
            try
            {
                // The base processing runs before the manager and context are created.
                base.ProcessRecord();
                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.CreatePosh();
                manager.TraceMMC = TraceCallback;

                // The status delegate is attached before the query so that engine messages reach
                // the cmdlet.
                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;

                context.Components = new List<string>();
                if ( (Name == null) || (Name.Count() == 0) )
                {
                    context.Components.Add("*");   //case insensitive
                }
                else
                {
                    context.Components.AddRange(Name);
                }

                // The flag goes into the context so the engine knows to supply compatibility data,
                // and it is checked again in the output loop.
                context.bCOMPATibilityinfo = CompatibilityInfo.IsPresent;

                var items = manager.GetSqlBackupItemInfo(context);

                // Private mode writes the raw item collection with enumeration, so each item goes
                // down the pipeline separately.
                if (context.Private)
                {
                    WriteObject(items, true);
                }

                else
                {
                    DpSqlComponent item;
                    foreach (ISqlBackupItem serverItem in items)
                    {
                        item = new DpSqlComponent();
                        item.SQLDatabaseAAGName = serverItem.SqlAagName;
                        // Without the switch the compatibility level stays unset on the output
                        // object.
                        if (context.bCOMPATibilityinfo)
                        {
                            item.SQLDatabaseCompatibilitylevel = serverItem.Compatibility.ToString();
                        }
                        item.SQLDatabaseDataSpaceAllocated = serverItem.SpaceAllocated;
                        item.SQLDatabaseDataSpaceUsed = serverItem.SpaceUsed;
                        item.SQLDatabaseLogSpaceAllocated = serverItem.LogAllocated;
                        item.SQLDatabaseLogSpaceUsed = serverItem.LogUsed;
                        item.SQLDatabaseName = serverItem.DbName;
                        item.SQLDatabaseOptions = serverItem.SqlDatabaseOptions;
                        item.SQLDatabaseReplicaRole = serverItem.SqlReplicaRole;
                        item.SQLDatabaseSyncStateDescription = serverItem.DbSyncStateDesc;
                        item.SQLDatabaseStatus = serverItem.SqlDatabaseStatus;
                        WriteObject(item);
                    }
                }
                // The return code is checked after output, so items already written stay in the
                // pipeline even when an error is reported.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                // The requested names are attached to the error as its target object.
                WriteError(new ErrorRecord(ex, LocalCommandId, ErrorCategory.ReadError, Name));
            }
       }
   }

}
