using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.Cmdlets.Base;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Diagnostics.Tracing;

/// <summary>
/// Remove backups from the TSM Server.
/// </summary>
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// The Remove-DpSqlBackup cmdlet removes a Full, Differential, Log or CopyFull backup from portal for the specified SQL Server. 
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "DpSqlBackup", DefaultParameterSetName = "AllLegacyTypes")]
    public class RemoveDpSqlBackup : CmdletBaseG1G2
    {
        /// <summary>
        /// Specifies integrated VSS (a Microsoft requirement) remove operation for the Microsoft SQL (software executing the backup-archive client can back up and restore SQL data) Server database. Used with TSM Data Protection for Microsoft SQL Server backup/copy remove operations. 
        /// </summary>
        [Parameter(ParameterSetName = "VSSFull", Position = 1, Mandatory = false)]
        public SwitchParameter VSSFull;
        /// <summary>
        /// Specifies integrated VSS (a Microsoft requirement) remove operation for the Microsoft SQL (software executing the backup-archive client can back up and restore SQL data) Server database. Used with TSM Data Protection for Microsoft SQL Server backup/copy remove operations. 
        /// </summary>
        [Parameter(ParameterSetName = "VSSCopyFull", Position = 1, Mandatory = false)]
        public SwitchParameter VSSCopyFull;
        /// <summary>
        /// Specifies legacy full remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "LegacyFull", Position = 1, Mandatory = false)]
        public SwitchParameter LegacyFull;
        /// <summary>
        /// Specifies legacy copy full remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only.
        /// </summary>
        [Parameter(ParameterSetName = "LegacyCopyFull", Position = 1, Mandatory = false)]
        public SwitchParameter LegacyCopyFull;
        /// <summary>
        /// Specifies legacy differential remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "DiffFull", Position = 1, Mandatory = false)]
        public SwitchParameter DiffFull;
        /// <summary>
        /// Specifies legacy log remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "Log", Position = 1, Mandatory = false)]
        public SwitchParameter Log;
        /// <summary>
        /// Specifies legacy file remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "File", Position = 1, Mandatory = false)]
        public SwitchParameter File;
        /// <summary>
        /// Specifies legacy group remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "Group", Position = 1, Mandatory = false)]
        public SwitchParameter Group;
        /// <summary>
        /// Specifies legacy set remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "Set", Position = 1, Mandatory = false)]
        public SwitchParameter Set;
        /// <summary>
        /// Specifies legacy remove operations for all legacy instance/database remove operations, runs TSM Data Protection for Microsoft SQL Server, Windows legacy API support only
        /// </summary>
        [Parameter(ParameterSetName = "AllLegacyTypes", Position = 1, Mandatory = false)]
        public SwitchParameter AllLegacyTypes;
        /// <summary>
        /// Specifies one or more logical file names in string array format, does a legacy file remove operation for one or more file(s), used with remove-dpsqlbackup.
        /// </summary>
        [Parameter(ParameterSetName = "File", Position = 2, Mandatory = false)]
        public string[] LogicalFileName;

        /// <summary>
        /// Specifies a list of file group names in string array format, does a legacy group remove operation for a group, used with remove-dpsqlbackup.
        /// </summary>
        [Parameter(ParameterSetName = "Group", Position = 2, Mandatory = false)]
        public string[] GroupName;

        /// <summary>
        /// Specifies a list of log object name(s) in string array format, does a legacy log backup based on log object name(s), used with remove-dpsqlbackup.
        /// </summary>
        [Parameter(ParameterSetName = "Log", Position = 2, Mandatory = false)]
        public string[] LogObjectName;

        /// <summary>
        /// Specifies a list of set object name(s) in string array format, does a legacy filegroup, differential, original(or full) or partial backup history remove operations based on set object name(s), used with remove-dpsqlbackup.
        /// </summary>
        [Parameter(ParameterSetName = "Set", Position = 2, Mandatory = false)]
        public string[] SetObjectName;
        /// <summary>
        /// Specifies one or more component names in string array format.
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string[] Name { get; set; }

        /// <summary>
        /// Specifies on which location of the backup is/was stored.
        /// </summary>
        [Parameter(ParameterSetName = "VSSFull", Mandatory = false)]
        [Parameter(ParameterSetName = "VSSCopyFull", Mandatory = false)]
        [ValidateSet("TSM", "Local")]
        [ValidateNotNullOrEmpty]
        public string BackupDestination { get; set; }

        /// <summary>
        /// If specifed, this value will be used by Remove-DpSqlBackup to break through the FIXED/FLOATING server relationship. Instead of using
        /// the value in DSMOPT.INI for NODENAME, this value will be used by Remove-DpSqlBackup
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string FromSQLServer { get; set; }

        /// <summary>
        /// Can be used optionally with parameter name Olderthan to specify the age of objects in number of days.
        /// </summary>
        [Parameter(ParameterSetName = "AllLegacyTypes", Mandatory = false)]
        [Parameter(ParameterSetName = "LegacyCopyFull", Mandatory = false)]
        [Parameter(ParameterSetName = "LegacyFull", Mandatory = false)]
        [Parameter(ParameterSetName = "DiffFull", Mandatory = false)]
        [Parameter(ParameterSetName = "Log", Mandatory = false)]
        [Parameter(ParameterSetName = "File", Mandatory = false)]
        [Parameter(ParameterSetName = "Group", Mandatory = false)]
        [Parameter(ParameterSetName = "Set", Mandatory = false)]
        [ValidateRange(0, 9999)]
        public string Olderthan;

        /// <summary>
        /// Specifies the object type to query for remove. Default is DP. Note that AlwaysOn is not supported and "Dp" must be specified for AlwaysOn databases.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateSet("Dp", "AlwaysOn")]
        [ValidateNotNullOrEmpty]
        public string QueryNode;

        /// <summary>
        /// Specifies a list of object names in string array format, can be used with Remove-DpSqlBackup.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string[] ObjectNames { get; set; }
        /// <summary>
        /// The ProcessRecord method for the RemoveDpSqlBackup class
        /// </summary>
        protected override void ProcessRecord()
        {
            // Tag used both as the error identifier and as the target object of any ErrorRecord
            // written from the catch block below.
            string m = "Remove-DpSqlBackup";
            try
            {
                // The base processing runs first so that the connection context read by GetContext
                // is in place before the capability is created.
                base.ProcessRecord();
                ICapabilityManagerSql capability = CapabilityManagerSqlFactory.CreatePosh();
                capability.TraceMMC = base.TraceCallback;
                
                // The context is wrapped anew on each record, so lists added below begin from
                // whatever the base context already holds.
                ISqlContext context = new SqlContext(GetContext());
                context.commonStatusDelegate = CallbackFromUnmanaged;
                if (context.Components == null)
                {
                    context.Components = new List<string>();
                }

                // With no Name given, the single wildcard "*" selects every component; the
                // ValidateNotNullOrEmpty attribute keeps an empty array from reaching this point.
                if (Name != null && Name.Count() > 0)
                {
                    context.Components.AddRange(Name);
                }
                else
                {
                    context.Components.Add("*");
                }

                // The parameter set, not the switch value, picks the backup type, so passing
                // -VSSFull:$false still selects the VSSFull set and deletes Full backups.
                switch (ParameterSetName)
                {
                    case "VSSFull":
                    case "LegacyFull":
                        context.BackupType = "Full";
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.FullDb;
                        break;
                    case "VSSCopyFull":
                    case "LegacyCopyFull":
                        context.BackupType = "CopyFull";
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.CopyFullDb;
                        break;
                    // AllLegacyTypes is the default set, so a call with no type switch clears
                    // every legacy type; BackupTypeConstant is left untouched here.
                    case "AllLegacyTypes":
                        context.BackupType = "*";
                        break;
                    // DiffFull sets only the type name and leaves BackupTypeConstant unchanged.
                    case "DiffFull":
                        context.BackupType = ParameterSetName;
                        break;
                    case "File":
                        context.BackupType = ParameterSetName;
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.File;
                        // Object name lists are appended only when given, so an empty or absent
                        // list leaves any existing list, or null, in the context.
                        if (LogicalFileName != null && LogicalFileName.Count() > 0)
                        {
                            if (context.FileList == null)
                            {
                                context.FileList = new List<string>();

                            }
                            context.FileList.AddRange(LogicalFileName);
                        }
                        break;
                    case "Group":
                        context.BackupType = ParameterSetName;
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.FileGroup;
                        if (GroupName != null && GroupName.Count() > 0)
                        {
                            if (context.GroupList == null)
                            {
                                context.GroupList = new List<string>();
                            }
                            context.GroupList.AddRange(GroupName);
                        }
                        break;
                    case "Log":
                        context.BackupType = ParameterSetName;
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.Log;                      
                        if (LogObjectName != null && LogObjectName.Count() > 0)
                        {
                            if (context.LogObjectNames == null)
                            {
                                context.LogObjectNames = new List<string>();
                            }
                            context.LogObjectNames.AddRange(LogObjectName);
                        }
                        break;
                    case "Set":
                        context.BackupType = ParameterSetName;
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.Set;
                        if (SetObjectName != null && SetObjectName.Count() > 0)
                        {
                            
                            if (context.SetObjectNames == null)
                            {
                                context.SetObjectNames = new List<string>();
                            }
                            context.SetObjectNames.AddRange(SetObjectName);
                        }
                        break;
                    default:
                        break;
                }

                // Destination only applies to the VSS sets; in the other sets it is never bound
                // and stays null.
                if (!String.IsNullOrEmpty(BackupDestination))
                {
                    context.BackupDestination = BackupDestination;
                }

                // Overrides the node name normally taken from DSMOPT.INI, per the parameter's
                // documentation.
                if (!String.IsNullOrEmpty(FromSQLServer))
                {
                    context.FromServer = FromSQLServer;
                }

                if (ObjectNames != null && ObjectNames.Count() > 0)
                {
                    if (context.ObjectNames == null)
                    {
                        context.ObjectNames = new List<string>();
                    }
                    context.ObjectNames.AddRange(ObjectNames);
                }

                if (!String.IsNullOrEmpty(QueryNode))
                {
                    context.QueryNodeType = QueryNode;
                }

                // Olderthan is a string, yet ValidateRange(0, 9999) compares it as a number, so
                // only digits in that range reach this point. For example, "30" becomes 30 days.
                // ToUInt16 would throw for anything outside 0..65535, and the catch below reports
                // that as a ReadError.
                if (!String.IsNullOrEmpty(Olderthan))
                {
                    context.OlderthanDays = (int) Convert.ToUInt16(Olderthan);
                }

                // Quiet mode is turned off only when -Verbose is passed explicitly; otherwise
                // bQuiet keeps the value from the context.
                if (MyInvocation.BoundParameters.ContainsKey("Verbose"))
                {
                    context.bQuiet = false;    
                }

                // Only the VSS sets delete backups; every legacy set inactivates them instead,
                // leaving expiry to the server's policy.
                if ((String.Compare(ParameterSetName, "VSSFull", true) == 0) ||
                    (String.Compare(ParameterSetName, "VSSCopyFull", true) == 0))
                {
                    capability.DeleteSqlBackups(context);
                }
                else
                {
                    capability.InactivateSqlBackups(context);
                }

                // A nonzero return code is reported as a non-terminating error, so the pipeline
                // carries on.
                if (context.Status.RC != 0)
                {
                    base.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }

            }
            catch (Exception e)
            {
                // Any exception, including a failed Olderthan conversion, is turned into a
                // non-terminating ReadError.
                WriteError(new ErrorRecord(e,m, ErrorCategory.ReadError, m));
            }
        }
    }
}
