/*
 * Builds and queues full and copy-only SQL Server backup jobs for the databases selected in the
 * grid view. There is one handler for each pairing of backup method (VSS snapshot or legacy) and
 * destination (TSM, local or both). Each handler collects the selected database names and stops if
 * there are none; the VSS handlers also ask for confirmation once the count reaches
 * VSSBACKUPMAXDBNUM. The handler then fills one SqlBackupOptionsInfo, adds credentials, wraps it
 * in a SqlContext and a SqlData, and submits a WorkloadTask that uses the shared
 * BackupSqlBackgroundWork and BackupSqlBackgroundWorkComplete callbacks. HandleCopyFullBackup
 * picks a copy handler from the _backupMethod and _backupDestination strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Common;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlBackup : UserControl
    {
        #region Snapshots backup

        /// <summary>
        /// Invokes the VSS SQL backup to TSM.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void HandleFullSnapshotToTsm()
        {
            // Full VSS snapshot to TSM. The Offload choice from the options grid is copied
            // straight into the request, with none of the OS version check that the Both variants
            // apply.
            Tm.TraceEnter(Tm.TraceFm);
            string componentInfo = string.Empty;
            // Only database names are sent. If the database view panel is hidden, no rows are
            // read, the list stays empty and the method ends at the selection message below.
            List<string> components = new List<string>();
            // Explicit cast: any other object type in the property grid throws
            // InvalidCastException here. A null SelectedObject passes the cast and fails only
            // later, when OffLoad is read.
            var backupOptions = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();
                
                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // An empty selection shows an information message and returns before any options,
            // context or task is built, so nothing is queued.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }
            
            // The warning fires at the limit itself, not only above it: if the limit were 10,
            // selecting 10 databases prompts and 9 does not. OK continues with the whole
            // selection; only Cancel aborts.
            if(components.Count >= VSSBACKUPMAXDBNUM)
            {
                var msg = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                var result = MessageHandler.DisplayWarningOkCancel(msg, FmString.Backup);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                
            }

            // Components starts as a new list and AddRange fills it below, so the options object
            // holds its own list of names, separate from the local one.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.FULL,
                BackupDestination = SqlSettingConstants.TSM,
                BackupMethod = SqlSettingConstants.VSS,
                OffLoad = backupOptions.OffLoad
            };
            sqlBackupOptionsInfo.Components.AddRange(components);
            // Instance credentials are populated before AddSqlAuthOptions runs. Because the
            // options are passed by ref, AddSqlAuthOptions may alter or replace the instance, and
            // every later step uses the resulting reference.
            PopulateSqlInstanceUserIdPwd();
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);
            // The trace file and flags are passed quoted only when SQL tracing is enabled in
            // settings; otherwise they are null. For a remote computer, the config and option file
            // paths are empty strings instead of the local file paths.
            var context = new SqlContext
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptionsInfo },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };
            // NodeInstanceId ties the job to the current computer scope node, and ArgsList starts
            // empty.
            var data = new SqlData
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };
            // SubmitToScheduleWizard takes the current _runScheduled flag, and CancelTaskHandler
            // is attached so the task can be cancelled.
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlFullSnapshotToTsm",
                MyData = data,
                Description = string.Format(FmString.FullSnapshotToTsm,"TSM") + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // The VssBackup operation and the Sql status type classify this task for progress
            // reporting. Both callbacks are attached before SubmitTaskToTaskManager, so the task
            // manager receives a complete task.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Invokes the VSS SQL backup to Local and to TSM.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void HandleFullSnapshotToBoth()
        {
            // Full VSS snapshot to local storage and TSM together. The flow matches
            // HandleFullSnapshotToTsm except for the BOTH destination, the description text and
            // the conditional Offload rule below.
            Tm.TraceEnter(Tm.TraceFm);
           
            string componentInfo = string.Empty;
            // Names are collected only while the database view panel is visible; a hidden panel
            // leaves this list empty.
            List<string> components = new List<string>();
            var backupOptions = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();

                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // An empty selection stops here with an information message.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // Same rule as the other VSS handlers: reaching VSSBACKUPMAXDBNUM asks for
            // confirmation, and Cancel abandons the backup.
            if (components.Count >= VSSBACKUPMAXDBNUM)
            {
                var msg = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                var result = MessageHandler.DisplayWarningOkCancel(msg, FmString.Backup);
                if (result == DialogResult.Cancel)
                {
                    return;
                }

            }

            // OffLoad is left out of this initializer and is decided only after the authentication
            // options have been added.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.FULL,
                BackupDestination = SqlSettingConstants.BOTH,
                BackupMethod = SqlSettingConstants.VSS
            };
            // The names are copied into the options object's own list.
            sqlBackupOptionsInfo.Components.AddRange(components);
            PopulateSqlInstanceUserIdPwd();
            // Passed by ref, so the OffLoad check below writes to whatever instance
            // AddSqlAuthOptions leaves in the variable.
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);

            // Offload is requested only when the user ticked it and the OS major version is 6 or
            // higher. For example, major version 5 with Offload ticked leaves OffLoad at the value
            // the options object was created with.
            if(backupOptions.OffLoad)
            {
                if(System.Environment.OSVersion.Version.Major >= 6 )
                {
                    sqlBackupOptionsInfo.OffLoad = true;
                }
            }
            // Trace and file settings follow the same rules as the other handlers: quoted trace
            // values only when tracing is enabled, and empty file paths for a remote computer.
            var context = new SqlContext
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptionsInfo },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };
            var data = new SqlData
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };
            // The description uses FmString.FullSnapshotToBoth unformatted, unlike the TSM
            // variant, which formats its string with "TSM".
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlFullSnapshotToBoth",
                MyData = data,
                Description = FmString.FullSnapshotToBoth + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // VssBackup is reported here as well; the local copy handler is the only one in this
            // group that reports VssBackupLocal.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #region Legacy backup

        /// <summary>
        /// Invokes the legacy SQL backup to TSM.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void HandleFullBackupToTsm()
        {
            // Full legacy (non-VSS) backup to TSM. Unlike the VSS handlers, it has no
            // database-count confirmation, and it sends stripes and checksum settings instead of
            // Offload.
            Tm.TraceEnter(Tm.TraceFm);
            string componentInfo = string.Empty;
            List<string> components = new List<string>();
            // The grid options are needed for Stripes and SqlChecksum. A null or differently typed
            // SelectedObject fails when those values are read.
            var backupOptions = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();

                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // With no selected databases, the method shows a message and returns without building
            // a task.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }
            // Stripes is copied unchanged, while the boolean SqlChecksum option becomes the YES or
            // NO string constant the request expects.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.FULL,
                BackupDestination = SqlSettingConstants.TSM,
                BackupMethod = SqlSettingConstants.LEGACY,
                Stripes = backupOptions.Stripes,
                SqlChecksum = backupOptions.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
            };
            // The options receive a copy of the collected database names.
            sqlBackupOptionsInfo.Components.AddRange(components);
            PopulateSqlInstanceUserIdPwd();
            // Credentials are populated first because AddSqlAuthOptions runs on the options built
            // above and may replace them through the ref parameter.
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);
            // Tracing and file paths are chosen exactly as in the VSS handlers.
            var context = new SqlContext
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptionsInfo },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };
            var data = new SqlData
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };
            // The description formats FmString.FullBackupToTsm with "TSM", the same way the VSS
            // TSM handler does.
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlFullToTsm",
                MyData = data,
                Description = string.Format(FmString.FullBackupToTsm,"TSM") + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // LegacyBackup marks this as a non-VSS operation in progress reporting, while the
            // shared background callbacks run it.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #region Copy backup

        /// <summary>
        /// Routes a copy backup task to the appropriate handler
        /// </summary>
        private void HandleCopyFullBackup()
        {
            // The comparison ignores case, so "vss" or "Vss" also takes the snapshot path. Any
            // other method, whatever the destination, goes to HandleCopyFullBackupToTsm.
            if (_backupMethod.Equals("VSS", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Destinations are matched ignoring case against "Local" and then "Both".
                if (_backupDestination.Equals("Local", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleCopyFullSnapshotToLocal();
                }
                else if (_backupDestination.Equals("Both", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleCopyFullSnapshotToBoth();
                }
                else
                {
                    // Any destination other than Local or Both, including an unexpected value,
                    // falls through to the TSM snapshot handler.
                    HandleCopyFullSnapshotToTsm();
                }
            }
            else
            {
                HandleCopyFullBackupToTsm();
            }
        }

        /// <summary>
        /// Invokes the VSS SQL copy backup to Local.
        /// </summary>
        private void HandleCopyFullSnapshotToLocal()
        {
            // Copy-only VSS snapshot kept locally. It never reads the options grid, so Offload is
            // never set for this destination.
            Tm.TraceEnter(Tm.TraceFm);
            string componentInfo = string.Empty;
            List<string> components = new List<string>();
            // As in the other handlers, a hidden database view panel means no names are collected.
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();

                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // An empty selection shows an information message and nothing is queued.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // The VSS database-count confirmation applies to local copies too; Cancel returns
            // before anything is built.
            if (components.Count >= VSSBACKUPMAXDBNUM)
            {
                var msg = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                var result = MessageHandler.DisplayWarningOkCancel(msg, FmString.Backup);
                if (result == DialogResult.Cancel)
                {
                    return;
                }

            }

            // A COPY backup type with the LOCAL destination. OffLoad is never assigned for this
            // destination.
            ISqlBackupOptionsInfo sqlBackupOptions = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.COPY,
                BackupDestination = SqlSettingConstants.LOCAL,
                BackupMethod = SqlSettingConstants.VSS

            };
            // The options get their own copy of the selected database names.
            sqlBackupOptions.Components.AddRange(components);
            PopulateSqlInstanceUserIdPwd();
            // AddSqlAuthOptions may replace the options through ref, and sqlContext below uses the
            // resulting reference.
            AddSqlAuthOptions(ref sqlBackupOptions);
            // Same trace and file rules as elsewhere: quoted trace values when enabled, and empty
            // config and option paths on a remote computer.
            var sqlContext = new SqlContext
            {
                SqlInstanceName = _sqlInstance,
                CommandList = new List<string[]>(),
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptions },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };

            var sqlData = new SqlData
            {
                Context = sqlContext,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };

            // The copy handlers share one description, FmString.CopyFullBackup, so the task Name
            // is what tells the local, TSM and Both copy jobs apart.
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlCopyFullSnapshotToLocal",
                MyData = sqlData,
                Description = FmString.CopyFullBackup + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // VssBackupLocal is used only by this handler, so progress reporting can tell a local
            // snapshot from one sent to TSM.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupLocal;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// Invokes the VSS SQL copy backup to TSM.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void HandleCopyFullSnapshotToTsm()
        {
            // Copy-only counterpart of HandleFullSnapshotToTsm. Only the COPY backup type, the
            // task name and the description differ, and Offload is again copied without an OS
            // check.
            Tm.TraceEnter(Tm.TraceFm);
            string componentInfo = string.Empty;
            List<string> components = new List<string>();
            // This cast must yield a SqlBackupOptions for OffLoad to be read below; a null
            // SelectedObject fails at that read.
            var backupOptions = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();

                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // No selected databases means an information message and an early return.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // Reaching VSSBACKUPMAXDBNUM selected databases asks for confirmation; Cancel abandons
            // the copy backup.
            if (components.Count >= VSSBACKUPMAXDBNUM)
            {
                var msg = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                var result = MessageHandler.DisplayWarningOkCancel(msg, FmString.Backup);
                if (result == DialogResult.Cancel)
                {
                    return;
                }

            }

            // OffLoad comes straight from the grid in the initializer, unlike the Both handlers,
            // which set it conditionally after authentication.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.COPY,
                BackupDestination = SqlSettingConstants.TSM,
                BackupMethod = SqlSettingConstants.VSS,
                OffLoad = backupOptions.OffLoad
            };
            sqlBackupOptionsInfo.Components.AddRange(components);
            PopulateSqlInstanceUserIdPwd();
            // Credentials are gathered and merged into the options before the context captures
            // them.
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);
            // The context carries the single options object plus trace and file settings chosen by
            // the same rules as the other handlers.
            var context = new SqlContext
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptionsInfo },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };
            var data = new SqlData
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };
            // This task shares the CopyFullBackup description with the other copy handlers; the
            // Name "BackupSqlCopyFullSnapshotToTsm" identifies it.
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlCopyFullSnapshotToTsm",
                MyData = data,
                Description = FmString.CopyFullBackup + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // Reported as VssBackup and run by the same background and completion callbacks as the
            // full snapshot backups.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete =  BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);

        }

        /// <summary>
        /// Invokes the VSS SQL copy backup to Local and to TSM.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void HandleCopyFullSnapshotToBoth()
        {
            // Copy-only VSS snapshot to local storage and TSM together. It mirrors
            // HandleFullSnapshotToBoth with BackupType COPY.
            Tm.TraceEnter(Tm.TraceFm);

            string componentInfo = string.Empty;
            List<string> components = new List<string>();
            // The grid options are read only for the Offload choice applied after authentication.
            var backupOptions = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible)
            {
                var sqlBackupItemsSelected = GetDbViewSeletedRowsInfo();

                foreach (var sqlItem in sqlBackupItemsSelected)
                {
                    components.Add(sqlItem.DbName);
                }
            }
            // The method stops with an information message when nothing is selected.
            if (components == null || components.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // Same confirmation as the other VSS handlers once the selection reaches
            // VSSBACKUPMAXDBNUM.
            if (components.Count >= VSSBACKUPMAXDBNUM)
            {
                var msg = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                var result = MessageHandler.DisplayWarningOkCancel(msg, FmString.Backup);
                if (result == DialogResult.Cancel)
                {
                    return;
                }

            }

            // OffLoad is not set in this initializer; the check after AddSqlAuthOptions decides
            // it.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.COPY,
                BackupDestination = SqlSettingConstants.BOTH,
                BackupMethod = SqlSettingConstants.VSS
                
            };
            sqlBackupOptionsInfo.Components.AddRange(components);
            PopulateSqlInstanceUserIdPwd();
            // The ref call may swap the options instance, so the OffLoad assignment below targets
            // the instance left after authentication.
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);

            // Offload is set only when the user asked for it and the OS major version is at least
            // 6. On an older major version, OffLoad keeps the value the options object was created
            // with.
            if (backupOptions.OffLoad)
            {
                if (System.Environment.OSVersion.Version.Major >= 6)
                {
                    sqlBackupOptionsInfo.OffLoad = true;
                }
            }
            var context = new SqlContext
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo> { sqlBackupOptionsInfo },
                TraceFile = (Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null),
                TraceFlags = (Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null),
                ConfigFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile),
                TsmOptFile = (IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile)
            };
            var data = new SqlData
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };
            // The Name "BackupSqlCopyFullSnapshotToBoth" is what tells this task apart, since its
            // description matches the other copy handlers.
            var submitTask = new WorkloadTask
            {
                Name = "BackupSqlCopyFullSnapshotToBoth",
                MyData = data,
                Description = FmString.CopyFullBackup + ": " + componentInfo,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // VssBackup status type and the shared callbacks are set before submission, as in
            // every other handler.
            submitTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            submitTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            submitTask.BackgroundWork = BackupSqlBackgroundWork;
            submitTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;
            SubmitTaskToTaskManager(submitTask);
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

    }
}
