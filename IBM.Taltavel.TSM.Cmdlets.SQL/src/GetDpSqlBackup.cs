/*
 * Implements a PowerShell cmdlet that lists SQL database backups and writes them to the pipeline.
 * ProcessRecord turns the bound parameters into a SqlContext: the active parameter set picks the
 * backup type, and Name plus the per-set name arrays fill Components and LogicName, falling back
 * to "*" when no names are given. It then passes the context to a capability manager's
 * GetSqlRestoreItems. Results are written raw when the context's Private flag is set, as
 * per-database backup counts for the Types set, or otherwise as DpSqlbackupInfo records, each
 * followed by its file and group rows. A nonzero status code left on the context is reported
 * through HandleErrorReporting, and any exception is written as a ReadError record.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Collections.Generic;

using Valmebex.Cmdlets.Base;

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Manager.Sql;
using Capability.Implementations.Sql;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// Because AllTypes is the default set, calling the cmdlet with no type switch binds to
    /// AllTypes, which ProcessRecord maps to the backup type "All". Each type switch below is in
    /// its own parameter set, so at most one can be given. The set's name, not the switch value, is
    /// what reaches the context.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DpSqlBackup", DefaultParameterSetName = "AllTypes")]
    public class GetDpSqlBackup : CmdletBaseG1G2
    {
        [Parameter(ParameterSetName = "AllTypes", Position = 1, Mandatory = false)]
        public SwitchParameter AllTypes;
        [Parameter(ParameterSetName = "Full", Position = 1, Mandatory = false)]
        public SwitchParameter Full;
        [Parameter(ParameterSetName = "DiffFull", Position = 1, Mandatory = false)]
        public SwitchParameter DiffFull;
        [Parameter(ParameterSetName = "CopyFull", Position = 1, Mandatory = false)]
        public SwitchParameter CopyFull;
        [Parameter(ParameterSetName = "Log", Position = 1, Mandatory = false)]
        public SwitchParameter Log;
        [Parameter(ParameterSetName = "File", Position = 1, Mandatory = false)]
        public SwitchParameter File;
        [Parameter(ParameterSetName = "Group", Position = 1, Mandatory = false)]
        public SwitchParameter Group;
        [Parameter(ParameterSetName = "Set", Position = 1, Mandatory = false)]
        public SwitchParameter Set;
        /// <summary>
        /// Types asks for a per-database summary of backup counts. In this set the
        /// CompatibilityInfo, FileInfo and MountWait settings are not copied to the context, and
        /// output uses DpSqlBackupTypesInfo instead of DpSqlbackupInfo.
        /// </summary>
        [Parameter(ParameterSetName = "Types", Position = 1, Mandatory = false)]
        public SwitchParameter Types;

        /// <summary>
        /// Name is in every parameter set at position 0. When it is omitted or empty, a single "*"
        /// is added to context.Components in its place.
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string[] Name { get; set; }

        /// <summary>
        /// These position-2 name arrays each belong to one parameter set only, so at most one can
        /// be bound. ProcessRecord reads only the array that matches the active set and leaves the
        /// others unread.
        /// </summary>
        [Parameter(ParameterSetName = "File", Position = 2, Mandatory = false)]
        public string[] LogicalFileName;
        [Parameter(ParameterSetName = "Log", Position = 2, Mandatory = false)]
        public string[] LogObjectName;
        [Parameter(ParameterSetName = "Group", Position = 2, Mandatory = false)]
        public string[] GroupName;
        [Parameter(ParameterSetName = "Set", Position = 2, Mandatory = false)]
        public string[] SetObjectName;

        /// <summary>
        /// All is in every parameter set and is copied to context.All as a plain boolean, whether
        /// or not it is present.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter All;

        /// <summary>
        /// CompatibilityInfo is accepted in every set except Types. When it is present, each output
        /// record also gets the server version, cluster, agent version, compatibility level, space
        /// and database option fields.
        /// </summary>
        [Parameter(ParameterSetName = "Log", Mandatory = false)]
        [Parameter(ParameterSetName = "Set", Mandatory = false)]
        [Parameter(ParameterSetName = "AllTypes", Mandatory = false)]
        [Parameter(ParameterSetName = "Full", Mandatory = false)]
        [Parameter(ParameterSetName = "DiffFull", Mandatory = false)]
        [Parameter(ParameterSetName = "CopyFull", Mandatory = false)]
        [Parameter(ParameterSetName = "File", Mandatory = false)]
        [Parameter(ParameterSetName = "Group", Mandatory = false)]
        public SwitchParameter CompatibilityInfo;

        /// <summary>
        /// FileInfo is not offered in AllTypes or Types. MountWait is only read when FileInfo is
        /// present.
        /// </summary>
        [Parameter(ParameterSetName = "Full", Mandatory = false)]
        [Parameter(ParameterSetName = "File", Mandatory = false)]
        [Parameter(ParameterSetName = "Group", Mandatory = false)]
        [Parameter(ParameterSetName = "Set", Mandatory = false)]
        [Parameter(ParameterSetName = "CopyFull", Mandatory = false)]
        [Parameter(ParameterSetName = "Log", Mandatory = false)]
        [Parameter(ParameterSetName = "DiffFull", Mandatory = false)]
        public SwitchParameter FileInfo;
        /// <summary>
        /// MountWait is compared case-insensitively with "Yes" and "No". If it is omitted, neither
        /// comparison matches and bFileInfoMountWait keeps whatever value the context already had.
        /// </summary>
        [ValidateSet("Yes", "No")]
        [Parameter(ParameterSetName = "Full", Mandatory = false)]
        [Parameter(ParameterSetName = "CopyFull", Mandatory = false)]
        [Parameter(ParameterSetName = "Log", Mandatory = false)]
        [Parameter(ParameterSetName = "File", Mandatory = false)]
        [Parameter(ParameterSetName = "DiffFull", Mandatory = false)]
        [Parameter(ParameterSetName = "Group", Mandatory = false)]
        [Parameter(ParameterSetName = "Set", Mandatory = false)]
        public string MountWait;

        /// <summary>
        /// A server name given here is copied into both FromServer and SqlInstanceName.
        /// ValidateNotNullOrEmpty rejects an explicit empty value, so the IsNullOrEmpty check in
        /// ProcessRecord only tells an omitted parameter apart.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string FromSqlServer;
        /// <summary>
        /// The Object values are joined into one comma-separated string before they reach the
        /// context.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string[] Object { get; set; }

        /// <summary>
        /// QueryNode allows only "Dp", "AlwaysOn" or "Both". It overrides context.QueryNodeType
        /// only when given.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateSet("Dp", "AlwaysOn", "Both")]
        [ValidateNotNullOrEmpty]
        public string QueryNode;

        /// <summary>
        /// Builds the query context, runs one query through the capability manager, writes the
        /// results, and then reports any status error. The steps must stay in this order because
        /// the status code is only meaningful after GetSqlRestoreItems has run.
        /// </summary>
        protected override void ProcessRecord()
        {
            // This name is used as the error identifier when an exception is caught below.
            string cmdName = "Get-DpSqlbackup";

            try
            {
                base.ProcessRecord();

                // A new capability manager is created on each call. Its trace output is routed to
                // the cmdlet's TraceCallback.
                ICapabilityManagerSql capMgr = CapabilityManagerSqlFactory.CreatePosh();
                capMgr.TraceMMC = TraceCallback;

                // The context starts from the base class's context. Its status delegate is wired
                // to CallbackFromUnmanaged so that status reported during the query reaches the
                // cmdlet.
                ISqlContext context = new SqlContext(base.GetContext());
                context.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);

                context.All = All.IsPresent;

                if (!String.IsNullOrEmpty(FromSqlServer))
                {
                    context.FromServer = FromSqlServer;
                    context.SqlInstanceName = FromSqlServer;
                }

                // For example, -Object a,b sets context.Object to "a,b". A null or empty array
                // leaves context.Object unchanged.
                if (Object != null && Object.Count() > 0)
                {
                    context.Object = String.Join(",", Object);
                }

                if (!String.IsNullOrEmpty(QueryNode))
                {
                    context.QueryNodeType = QueryNode;
                }

                // The flags are only copied outside the Types set. In Types these parameters
                // cannot be bound, and the context keeps its own values.
                if (!ParameterSetName.Equals("Types"))
                {
                    context.bCOMPATibilityinfo = CompatibilityInfo.IsPresent;
                    context.bFileInfo = FileInfo.IsPresent;
                    // For example, -FileInfo -MountWait no sets bFileInfoMountWait to false,
                    // because the comparison ignores case.
                    if (FileInfo.IsPresent)
                    {
                        if (String.Compare(MountWait, "Yes", true) == 0)
                        {
                            context.bFileInfoMountWait = true;
                        }
                        if (String.Compare(MountWait, "No", true) == 0)
                        {
                            context.bFileInfoMountWait = false;
                        }
                    }
                }

                // Components is only created when null. Entries already present from the base
                // context are kept, and the names below are appended after them.
                if (context.Components == null)
                {
                    context.Components = new List<string>();
                }

                // With no Name, Components gets "*". With -Name db1,db2, both names are appended
                // in order.
                if (Name == null || Name.Count() == 0)
                {
                    context.Components.Add("*");
                }
                else
                {
                    context.Components.AddRange(Name);
                }

                // The comparison ignores case. For example, -Log gives ParameterSetName "Log" and
                // BackupType "Log", while calling with no type switch gives "AllTypes", which
                // becomes "All".
                context.BackupType = String.Compare(ParameterSetName, "AllTypes", true) == 0 ? "All" : ParameterSetName;
                // LogicName is created if null. It stays empty for the AllTypes, Full, DiffFull,
                // CopyFull and Types sets, because only the four blocks below add to it.
                if (context.LogicName == null)
                {
                    context.LogicName = new List<string>();
                }

                // Each of the four blocks below handles one set. The matching name array fills
                // LogicName, or a single "*" is added when that array is omitted or empty. For
                // example, -Group -GroupName FG1 adds "FG1", and a bare -Group adds "*".
                if (ParameterSetName.Equals("File"))
                {
                    if (LogicalFileName == null || LogicalFileName.Count() == 0)
                    {
                        context.LogicName.Add("*");
                    }
                    else
                    {
                        context.LogicName.AddRange(LogicalFileName);
                    }
                }

                if (ParameterSetName.Equals("Log"))
                {
                    if (LogObjectName == null || LogObjectName.Count() == 0)
                    {
                        context.LogicName.Add("*");
                    }
                    else
                    {
                        context.LogicName.AddRange(LogObjectName);
                    }
                }

                if (ParameterSetName.Equals("Group"))
                {
                    if (GroupName == null || GroupName.Count() == 0)
                    {
                        context.LogicName.Add("*");
                    }
                    else
                    {
                        context.LogicName.AddRange(GroupName);
                    }
                }

                if (ParameterSetName.Equals("Set"))
                {
                    if (SetObjectName == null || SetObjectName.Count() == 0)
                    {
                        context.LogicName.Add("*");
                    }
                    else
                    {
                        context.LogicName.AddRange(SetObjectName);
                    }
                }

                // This single call runs the query. The context's Status, checked at the end, is
                // read after this call.
                List<ISqlRestoreItem> rstorIItems = capMgr.GetSqlRestoreItems(context);

                // In Private mode each item is written as is. Its BackupGroupInfo and
                // BackupFileLoc collections follow, and passing true to WriteObject enumerates
                // them so each element becomes its own pipeline object.
                if (context.Private)
                {
                    foreach (ISqlRestoreItem rstorIitem in rstorIItems)
                    {
                        WriteObject(rstorIitem);
                        if (rstorIitem.BackupGroupInfo != null)
                        {
                            WriteObject(rstorIitem.BackupGroupInfo, true);
                        }
                        if (rstorIitem.BackupFileLoc != null)
                        {
                            WriteObject(rstorIitem.BackupFileLoc, true);
                        }
                    }
                }
                else
                {
                    // When the query returns null, nothing is written, but the status check after
                    // this block still runs.
                    if (rstorIItems != null)
                    {
                        if (ParameterSetName.Equals("Types"))
                        {
                            // Each item becomes one summary object holding the database and server
                            // names plus one active and one inactive count for each backup kind.
                            foreach (ISqlRestoreItem restoreItem in rstorIItems)
                            {
                                DpSqlBackupTypesInfo objCmdlet = new DpSqlBackupTypesInfo();
                                objCmdlet.SQLDatabaseName = restoreItem.Name;
                                objCmdlet.SQLServerName = restoreItem.SqlServerName;
                                // A count greater than zero becomes its decimal string, for
                                // example 3 becomes "3". Zero or a negative count becomes null, so
                                // an absent kind shows as empty instead of 0.
                                objCmdlet.ActiveFullBackupCount = restoreItem.ActiveFullBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveFullBackupCount) : null;
                                objCmdlet.InactiveFullBackupCount = restoreItem.InactiveFullBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveFullBackupCount) : null;
                                objCmdlet.ActiveDiffBackupCount = restoreItem.ActiveDiffBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveDiffBackupCount) : null;
                                objCmdlet.InactiveDiffBackupCount = restoreItem.InactiveDiffBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveDiffBackupCount) : null;
                                objCmdlet.ActiveGroupBackupCount = restoreItem.ActiveGroupBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveGroupBackupCount) : null;
                                objCmdlet.InactiveGroupBackupCount = restoreItem.InactiveGroupBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveGroupBackupCount) : null;
                                objCmdlet.ActiveLogBackupCount = restoreItem.ActiveLogBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveLogBackupCount) : null;
                                objCmdlet.InactiveLogBackupCount = restoreItem.InactiveLogBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveLogBackupCount) : null;
                                objCmdlet.ActiveSetBackupCount = restoreItem.ActiveSetBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveSetBackupCount) : null;
                                objCmdlet.InactiveSetBackupCount = restoreItem.InactiveSetBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveSetBackupCount) : null;
                                objCmdlet.ActiveFileBackupCount = restoreItem.ActiveFileBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveFileBackupCount) : null;
                                objCmdlet.InactiveFileBackupCount = restoreItem.InactiveFileBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveFileBackupCount) : null;
                                objCmdlet.ActiveCopyFullBackupCount = restoreItem.ActiveCopyFullBackupCount > 0 ? string.Format("{0}", restoreItem.ActiveCopyFullBackupCount) : null;
                                objCmdlet.InactiveCopyFullBackupCount = restoreItem.InactiveCopyFullBackupCount > 0 ? string.Format("{0}", restoreItem.InactiveCopyFullBackupCount) : null;
                                WriteObject(objCmdlet);
                            }
                        }
                        else
                        {
                            foreach (ISqlRestoreItem restoreItem in rstorIItems)
                            {
                                // Each item is flattened into one DpSqlbackupInfo. Its enum fields
                                // are turned into display strings looked up by resource key.
                                DpSqlbackupInfo objCmdlet = new DpSqlbackupInfo();
                                objCmdlet.AssignedManagementClass = restoreItem.MgmtClass;
                                objCmdlet.BackupClientdeduplicated = restoreItem.DeduplicationStatus;
                                objCmdlet.BackupCompressed = restoreItem.CompressionStatus;
                                // The date uses a fixed month/day/year pattern with a 24-hour
                                // clock, for example 03/07/2024 14:05:09. The "/" in a .NET custom
                                // format is replaced by the current culture's date separator.
                                objCmdlet.BackupCreationDateTime = restoreItem.Date.ToString("MM/dd/yyyy HH:mm:ss");
                                objCmdlet.BackupEncryptionType = restoreItem.EncryptionStatus;
                                objCmdlet.BackupObjectState = restoreItem.State.Trim();
                                // Any location value other than these three cases leaves
                                // BackupLocation unset. The Both case inserts the literal "TSM"
                                // into a resource template.
                                switch (restoreItem.Backuplocation)
                                {
                                    case TDPBackupLocation.Server:
                                        objCmdlet.BackupLocation = Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletSrv");
                                        break;
                                    case TDPBackupLocation.Local:
                                        objCmdlet.BackupLocation = Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletLoc");
                                        break;
                                    case TDPBackupLocation.Both:
                                        objCmdlet.BackupLocation = string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.TSMLocalBoth"), "TSM");
                                        break;
                                }
                                // Only these three methods set BackupMethod; any other value
                                // leaves it unset. The Vss method also decides below whether the
                                // instant-restore and mount-point fields are filled.
                                switch (restoreItem.BackupMethod)
                                {
                                    case TDPBackupMethod.Legacy:
                                        objCmdlet.BackupMethod = Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletLgcy");
                                        break;
                                    case TDPBackupMethod.Vss:
                                        objCmdlet.BackupMethod = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupMethodVSS");
                                        break;
                                    case TDPBackupMethod.VMVss:
                                        objCmdlet.BackupMethod = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupMethodVMVSS");
                                        break;
                                }
                                // Pairs of enum values, such as Database and Database2K, map to
                                // the same label. Values not listed leave BackupObjectType unset.
                                switch (restoreItem.BackupType)
                                {
                                    case TDPBackupType.Database:
                                    case TDPBackupType.Database2K:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeFull");
                                        break;
                                    case TDPBackupType.CopyDatabase2k:
                                    case TDPBackupType.CopyDatabase:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeCopyFull");
                                        break;
                                    case TDPBackupType.DiffDatabase2K:
                                    case TDPBackupType.DiffDatabase:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeDiffFull");
                                        break;
                                    case TDPBackupType.Log2K:
                                    case TDPBackupType.Log:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeLog");
                                        break;
                                    case TDPBackupType.Group:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeGroup");
                                        break;
                                    case TDPBackupType.File:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeFile");
                                        break;
                                    case TDPBackupType.Set:
                                        objCmdlet.BackupObjectType = Valmebex.Common.I18N.NlsLookupFmString("FmString.BackupTypeSet");
                                        break;
                                }

                                // The value is trimmed only when it is not null; null passes
                                // through as null.
                                objCmdlet.BackuponSecondaryReplica = restoreItem.SecondaryReplicaStatus == null ? null : restoreItem.SecondaryReplicaStatus.Trim();
                                // Only leading space characters are removed. For example, "
                                // 12.50 MB" becomes "12.50 MB". Tabs and trailing spaces are kept.
                                var tmpString = restoreItem.BackupSizeKBMB.SkipWhile(c => c.CompareTo(' ') == 0);
                                objCmdlet.BackupSize = new string(tmpString.ToArray());
                                objCmdlet.SQLCompressed = restoreItem.SqlCompressionStatus;
                                objCmdlet.SqlChecksumProcessed = restoreItem.SqlChecksumStatus;
                                // The instant-restore status and the mount-point directory are
                                // only copied for the Vss method. Legacy and VMVss backups leave
                                // both fields unset.
                                if (restoreItem.BackupMethod == TDPBackupMethod.Vss)
                                {
                                    objCmdlet.BackupSupportsInstantRestore = restoreItem.IRSupportedStatus;
                                }
                                objCmdlet.DatabaseObjectName = restoreItem.ObjectId;
                                if (restoreItem.BackupMethod == TDPBackupMethod.Vss)
                                {
                                    objCmdlet.MountPointsRootDirectory = restoreItem.MountedAs;
                                }
                                objCmdlet.Numberofstripesinbackupobject = restoreItem.Stripes;
                                objCmdlet.SQLDatabaseName = restoreItem.Name;
                                objCmdlet.SQLServerName = restoreItem.SqlServerName;

                                // These fields are only filled when CompatibilityInfo was
                                // requested. Otherwise they keep their default values.
                                if (context.bCOMPATibilityinfo)
                                {
                                    // The version is shown as major.minor.build followed by the
                                    // product title in parentheses, for example 15.0.2000 (title).
                                    // It is null when no version object is present.
                                    objCmdlet.SQLServerVersion = restoreItem.SqlServerVersion != null ? string.Format("{0}.{1}.{2} ({3})", restoreItem.SqlServerVersion.sqlVersionMajor, restoreItem.SqlServerVersion.sqlVersionMinor, restoreItem.SqlServerVersion.sqlVersionBuild, restoreItem.SqlServerVersion.sqlProductTitle) : null;
                                    objCmdlet.MSCSCluster = restoreItem.MscsCluster == null ? null : restoreItem.MscsCluster.Trim();
                                    // The four agent version parts are inserted into a resource
                                    // format string. The result is null when DpVersion is absent.
                                    objCmdlet.DPVersion = restoreItem.DpVersion != null ? string.Format(Valmebex.Resources.Messages.FmString.TDPAgentVesion, restoreItem.DpVersion.agentVersion, restoreItem.DpVersion.agentRelease, restoreItem.DpVersion.agentLevel, restoreItem.DpVersion.agentSubLevel) : null;
                                    objCmdlet.SQLDatabaseCompatibilitylevel = restoreItem.SqlDbCompatLevel;
                                    objCmdlet.SQLDatabaseDataSpaceAllocated = restoreItem.DataSpaceAllocatedByte;
                                    objCmdlet.SQLDatabaseDataSpaceUsed = restoreItem.DataSpaceUsedByte;
                                    objCmdlet.SQLDatabaseLogSpaceAllocated = restoreItem.LogSpaceAllocatedByte;
                                    objCmdlet.SQLDatabaseLogSpaceUsed = restoreItem.LogSpaceUsedByte;
                                    objCmdlet.SQLDatabaseOptions = restoreItem.DatabaseOptions == null ? null : restoreItem.DatabaseOptions.Trim();
                                }
                                // Groups are joined to files by a case-insensitive match on
                                // GroupLogicName. Every matching file adds one row that carries
                                // the group's fields and the file's fields. A group with no
                                // matching file, or with BackupFileLoc null, still gets one row
                                // with only its group fields. Files whose group is not listed are
                                // left out. For example, PRIMARY with files a and b gives two
                                // rows, and FG2 with no files gives one.
                                objCmdlet.FileInfoList = new List<DpSqlbackupFileInfo>();
                                if (restoreItem.BackupGroupInfo != null)
                                {
                                    foreach (SqlGroupInfo groupInfo in restoreItem.BackupGroupInfo)
                                    {
                                        bool bFind = false;
                                        if (restoreItem.BackupFileLoc != null)
                                        {
                                            foreach (SqlFileLoc fileLoc in restoreItem.BackupFileLoc)
                                            {
                                                if (String.Compare(groupInfo.GroupLogicName, fileLoc.GroupLogicName, true) == 0)
                                                {
                                                    DpSqlbackupFileInfo tmpFileInfo = new DpSqlbackupFileInfo();
                                                    tmpFileInfo.SQLGroupLogicalName = groupInfo.GroupLogicName;
                                                    tmpFileInfo.SQLGroupSpaceAllocated = groupInfo.SpaceAllocatedByte;
                                                    tmpFileInfo.SQLGroupSpaceUsed = groupInfo.SpaceUsedByte;
                                                    tmpFileInfo.SQLFileLogicalName = fileLoc.LogicName;
                                                    // The full physical name is the path and the file
                                                    // name joined by a backslash.
                                                    tmpFileInfo.SQLFilePhysicalName = fileLoc.PhysicalPath + "\\" + fileLoc.PhysicalName;
                                                    tmpFileInfo.SQLFileSpaceAllocated = fileLoc.FileSpaceAllocatedByte;
                                                    tmpFileInfo.SQLFileSpaceUsed = fileLoc.FileSpaceUsedByte;
                                                    objCmdlet.FileInfoList.Add(tmpFileInfo);
                                                    bFind = true;
                                                }
                                            }
                                        }
                                        // bFind stays false only when no file matched this group,
                                        // which produces the group-only row.
                                        if (!bFind)
                                        {
                                            DpSqlbackupFileInfo tmpFileInfo = new DpSqlbackupFileInfo();
                                            tmpFileInfo.SQLGroupLogicalName = groupInfo.GroupLogicName;
                                            tmpFileInfo.SQLGroupSpaceAllocated = groupInfo.SpaceAllocatedByte;
                                            tmpFileInfo.SQLGroupSpaceUsed = groupInfo.SpaceUsedByte;
                                            objCmdlet.FileInfoList.Add(tmpFileInfo);
                                        }
                                    }
                                }
                                // The record is written first, then its file rows are enumerated
                                // one by one. Pipeline consumers therefore receive a mix of
                                // DpSqlbackupInfo and DpSqlbackupFileInfo objects.
                                WriteObject(objCmdlet);
                                if (objCmdlet.FileInfoList != null && objCmdlet.FileInfoList.Count > 0)
                                {
                                    WriteObject(objCmdlet.FileInfoList, true);
                                }
                            }
                        }
                    }
                }

                // The status is checked after all output, so results already written stay in the
                // pipeline when a nonzero RC is then reported with the InvalidResult category.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception exception)
            {
                // The exception is written as a non-terminating ReadError. This ends the current
                // record only, and objects already written remain in the pipeline.
                WriteError(new ErrorRecord(exception, cmdName, ErrorCategory.ReadError, ""));
            }
        }
    }
}
