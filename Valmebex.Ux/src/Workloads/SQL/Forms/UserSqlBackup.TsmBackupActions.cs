/*
 * Builds SQL Server backup tasks that go to TSM from the databases or files selected in this
 * control, and hands them to the task manager. Each handler reads the selected rows from the
 * database view or the file view, together with the SqlBackupOptions shown in the property grid.
 * It turns them into one or more ISqlBackupOptionsInfo entries, wraps these in a SqlContext inside
 * a SqlData, and builds a WorkloadTask carrying the shared BackupSqlBackgroundWork and
 * BackupSqlBackgroundWorkComplete callbacks. The handlers share _sqlInstance, _runScheduled and
 * the view panels, and each one stops with a prompt when nothing is selected.
 * SubmitTaskToTaskManager is the single exit point: for scheduled runs it first has the capability
 * manager generate commands only, then it submits the task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Models;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Common;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.SQL.Objects;

using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Capability.Contracts.ManagedCapacity;
using Capability.Implementations.ManagedCapacity;
using Valmebex.Tasks;


namespace Valmebex.Ux.Workloads.SQL.Forms
{
    /// <summary>
    /// Use to display Sql backup information.
    /// </summary>
    public partial class UserSqlBackup : UserControl
    {
        /// <summary>
        /// Copy full backup to Tsm
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private void HandleCopyFullBackupToTsm()
        {
            // Copy-type full backup: every selected database goes into one options entry, with TSM
            // as the destination and LEGACY as the method.
            Tm.TraceEnter(Tm.TraceFm);

            string text = string.Empty;
            List<string> groupList = new List<string>();

            // The grid's selected object must be a SqlBackupOptions, otherwise this cast throws.
            // It runs before the selection check, so it is evaluated even when nothing is
            // selected.
            SqlBackupOptions currentProp = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;                  
            // Only rows from the database view are collected. When that panel is hidden, groupList
            // stays empty and the prompt below is shown.
            if (panelDbView.Visible == true)
            {
                List<ISqlBackupItem> list = GetDbViewSeletedRowsInfo();
                foreach (ISqlBackupItem item in list)
                {
                    groupList.Add(item.DbName);
                }
            }

            // groupList is created above, so only the count matters here. An empty selection shows
            // the select-item message and submits nothing.
            if (groupList == null || groupList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // Port is looked up from the current instance name. The checksum flag is mapped to the
            // YES/NO setting constants rather than passed as a bool.
            ISqlBackupOptionsInfo optionInfo = new SqlBackupOptionsInfo()
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.COPY,
                BackupDestination = SqlSettingConstants.TSM,
                BackupMethod = SqlSettingConstants.LEGACY,
                Stripes = currentProp.Stripes,
                SqlChecksum = currentProp.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
            };

            // All selected databases share one entry, so selecting A and B gives Components [A, B]
            // in a single backup request.
            optionInfo.Components.AddRange(groupList);

            // save username and password for SQL authentication if one is required
            PopulateSqlInstanceUserIdPwd();

            // SQL authentication
            AddSqlAuthOptions(ref optionInfo);

            // Trace file and flags are quoted and set only when SqlTraceEnableDp is on, and are
            // null otherwise. Config and option files are empty strings when IsARemoteComputer
            // reports a remote target, and local file paths otherwise.
            ISqlContext context = new SqlContext()
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>() { optionInfo },
                TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile
            };

            // NodeInstanceId comes from the computer scope node the control belongs to.
            SqlData data = new SqlData()
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };

            // This handler passes no extra arguments; everything the backup needs travels in the
            // context.
            data.ArgsList = new List<string>();
            
            // SubmitToScheduleWizard mirrors _runScheduled, which also decides in
            // SubmitTaskToTaskManager whether commands are generated first.
            WorkloadTask newTask = new WorkloadTask()
            {
                Name = "BackupSqlCopyFullToTsm",
                MyData = data,
                Description = FmString.CopyFullBackup + ": " + text,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // Status metadata classifies the task as a legacy SQL backup for progress reporting.
            newTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            newTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            // The same background pair is attached in every handler here, so the work routine must
            // handle each backup type that these handlers build.
            newTask.BackgroundWork = BackupSqlBackgroundWork;
            newTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            // Any exception during submission is caught, traced and shown inside
            // SubmitTaskToTaskManager; it does not propagate to the caller.
            SubmitTaskToTaskManager(newTask);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Differential backup to Tsm
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private void HandleDifferentilaBackupToTsm()
        {
            // Differential backup: the same flow as the copy handler, with DIFFERENTIAL type and
            // an optional size estimate. BackupDestination and BackupMethod are not set on this
            // entry.
            Tm.TraceEnter(Tm.TraceFm);

            List<string> groupList = new List<string>();

            // Must be a SqlBackupOptions or the cast throws.
            SqlBackupOptions currentProp = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible == true)
            {
                List<ISqlBackupItem> list = GetDbViewSeletedRowsInfo();
                foreach (ISqlBackupItem item in list)
                {
                        groupList.Add(item.DbName);
                }
            }

            // An empty selection, including a hidden database view, ends here with the select-item
            // message.
            if (groupList == null || groupList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            ISqlBackupOptionsInfo optionInfo = new SqlBackupOptionsInfo()
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                BackupType = SqlSettingConstants.BackupType.DIFFERENTIAL,
                Stripes = currentProp.Stripes,
                Components = new List<string>(),
                SqlChecksum = currentProp.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
            };
            optionInfo.Components.AddRange(groupList);

            // The estimate is copied only when positive. For example, 20 is set on the entry,
            // while 0 or a negative value leaves the entry's own default.
            if (currentProp.DiffEstimate > 0)
            {
                optionInfo.DiffEstimate = currentProp.DiffEstimate;
            }

            // save username and password for SQL authentication if one is required
            PopulateSqlInstanceUserIdPwd();

            // SQL authentication
            AddSqlAuthOptions(ref optionInfo);

            // Built exactly as in the copy handler, so remote targets get empty config and option
            // file paths.
            ISqlContext context = new SqlContext()
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>() { optionInfo },
                TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile
            };

            SqlData data = new SqlData()
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };

            data.ArgsList = new List<string>();
            
            // The description lists the selected databases joined by commas, for example "A,B".
            WorkloadTask newTask = new WorkloadTask()
            {
                Name = "BackupSqlDifferentialToTsm",
                MyData = data,
                Description = string.Format(FmString.DifferentialBackupToTsm, "TSM") + ": " + string.Join(",", groupList.ToArray()),
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // The same status classification and background callbacks as the other handlers.
            newTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            newTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            newTask.BackgroundWork = BackupSqlBackgroundWork;
            newTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            SubmitTaskToTaskManager(newTask);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Log backup to tsm
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private void HandleLogBackupToTsm()
        {
            // Log backup. When tail-log backup is requested, databases recognized by isAAGDatabase
            // are split by replica role before the options entry is built.
            Tm.TraceEnter(Tm.TraceFm);

            string text = string.Empty;
            List<string> groupList = new List<string>();

            // backupListInAAG names primary availability-group databases that are still backed up;
            // backupListOnReplica names secondaries that are left out.
            List<string> backupListInAAG = new List<string>();
            List<string> backupListOnReplica = new List<string>();

            SqlBackupOptions currentProp = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            if (panelDbView.Visible == true)
            {
                List<ISqlBackupItem> list = GetDbViewSeletedRowsInfo();
                foreach (ISqlBackupItem item in list)
                {
                    // Splitting happens only with BackupTailLog on. Example: secondary X, primary
                    // Y and standalone Z give groupList [Y, Z], backupListOnReplica [X] and
                    // backupListInAAG [Y].
                    if (currentProp.BackupTailLog  && isAAGDatabase(item))
                    {
                        if (item.DbIsSecondary)
                        {
                            // Secondaries never reach groupList, so a tail-log run skips them
                            // whether or not the messages below are shown.
                            backupListOnReplica.Add(item.DbName);
                        }
                        else
                        {
                            backupListInAAG.Add(item.DbName);
                            groupList.Add(item.DbName);
                        }
                    }
                    else
                    {
                        groupList.Add(item.DbName);
                    }
                }
            }

            // The replica and AAG messages appear only when the toolbar button text equals the AAG
            // items string. Otherwise the split above still applies, but no message is shown.
            if(currentProp.BackupTailLog && toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
            {
                if (backupListOnReplica.Count > 0)
                {
                    string backupListOnReplicaMsg = string.Join(",", backupListOnReplica);
                    string message_Replica = string.Format(FmString.TailLogBackupReplicaNoSupport, backupListOnReplicaMsg);
                    MessageHandler.DisplayInformation(message_Replica, FmString.Backup);
                }

                if (backupListInAAG.Count > 0)
                {
                    string backupListInAAGMsg = string.Join(",", backupListInAAG);
                    string message_InAAG = string.Format(FmString.TailLogBackupNeedRemoveFromAAG, backupListInAAGMsg);
                    // Answering No abandons the whole request, including databases outside the
                    // group. Yes continues with groupList unchanged.
                    DialogResult dlgResult = MessageHandler.DisplayQuestionYesNo(message_InAAG, FmString.Backup);
                    if(dlgResult == DialogResult.No)
                    {
                        return;
                    }
                }
            }

            // If every selected database was a secondary, groupList is empty and this prompt
            // follows the replica message.
            if (groupList == null || groupList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // Truncate is mapped to YES/NO, while bBackupTailLog carries the raw bool from the
            // grid.
            ISqlBackupOptionsInfo optionInfo = new SqlBackupOptionsInfo()
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                BackupType = SqlSettingConstants.BackupType.LOG,
                Components = new List<string>(),
                Stripes = currentProp.Stripes,
                Truncate = currentProp.Truncate ? SqlSettingConstants.YES : SqlSettingConstants.NO,
                bBackupTailLog = currentProp.BackupTailLog,
                SqlChecksum = currentProp.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
            };
            optionInfo.Components.AddRange(groupList);

            // As with the differential estimate, only a positive value is copied onto the entry.
            if (currentProp.LogEstimate > 0)
            {
                optionInfo.LogEstimate = currentProp.LogEstimate;
            }

            // save username and password for SQL authentication if one is required
            PopulateSqlInstanceUserIdPwd();

            // SQL authentication
            AddSqlAuthOptions(ref optionInfo);

            // The same trace, config and option file rules as the other handlers.
            ISqlContext context = new SqlContext()
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>() { optionInfo },
                TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile
            };

            SqlData data = new SqlData()
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };
            
            data.ArgsList = new List<string>();
            
            // SubmitToScheduleWizard and CancelTask are wired as in the other handlers.
            WorkloadTask newTask = new WorkloadTask()
            {
                Name = "BackupSqlLogToTsm",
                MyData = data,
                Description = string.Format(FmString.LogBackupToTsm, "TSM") + ": " + text,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // The same status classification and background callbacks as the other handlers.
            newTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            newTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            newTask.BackgroundWork = BackupSqlBackgroundWork;
            newTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            SubmitTaskToTaskManager(newTask);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Group Backup ToTsm
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private void HandleGroupFileBackupToTsm(string action)
        {
            // Filegroup or file backup from the file view. action "GroupBackupToTsm" selects
            // GROUP, and any other value selects FILE for the type, task name and description.
            Tm.TraceEnter(Tm.TraceFm);

            // save username and password for SQL authentication if one is required
            PopulateSqlInstanceUserIdPwd();

            List<string> groupList = new List<string>();
            List<ISqlBackupOptionsInfo> backupOptions = new List<ISqlBackupOptionsInfo>();

            SqlBackupOptions currentProp = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;

            // Holds the entry for the current row's database, either reused from backupOptions or
            // newly created.
            ISqlBackupOptionsInfo backupOption = null;

            if (panelFileView.Visible == true)
            {
                List<ISqlBackupItemGroupFile> list = GetFileViewSeletedRowsInfo();
                foreach (ISqlBackupItemGroupFile item in list)
                {
                    //Check whether a DP SQL backup option object has been created for a particular database
                    backupOption = FindSqlBackupOptionsInfo(backupOptions, item.DbName);
                    if (backupOption == null)
                    {
                        backupOption = new SqlBackupOptionsInfo()
                        {
                            SqlInstance = _sqlInstance,
                            Port = GetPortByInstance(_sqlInstance),
                            BackupType = action.Equals("GroupBackupToTsm") ? SqlSettingConstants.BackupType.GROUP : SqlSettingConstants.BackupType.FILE,
                            Components = new List<string>() { item.DbName },
                            GroupList = new List<string>(),
                            FileList = new List<string>(),
                            Stripes = currentProp.Stripes,
                            SqlChecksum = currentProp.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
                        };
                        
                        // SQL authentication
                        AddSqlAuthOptions(ref backupOption);

                        // Added only when first created, so the list keeps first-seen database
                        // order.
                        backupOptions.Add(backupOption);
                    }

                    // The Contains checks here and below stop duplicates when several selected
                    // rows share a database, filegroup or file.
                    if (!groupList.Contains(item.DbName))
                    {
                        groupList.Add(item.DbName);
                    }

                    if (!backupOption.GroupList.Contains(item.GroupName))
                    {
                        backupOption.GroupList.Add(item.GroupName);
                    }

                    if (!backupOption.FileList.Contains(item.LogicalName))
                    {
                        backupOption.FileList.Add(item.LogicalName);
                    }
                }
            }

            // This exit also traces the return, unlike the early exits of the other handlers.
            if (groupList == null || groupList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                Tm.TraceReturn(Tm.TraceFm);
                return;
            }

            ISqlContext context = new SqlContext()
            {
                CommandList = new List<string[]>(),
                SqlInstanceName = _sqlInstance,
                BackupComponentOptionlst = backupOptions.Count > 0 ? backupOptions : null,
                TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile
            };

            SqlData data = new SqlData()
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };
            
            data.ArgsList = new List<string>();
            
            // The name and the description prefix follow the same action test as the backup type.
            // The description lists database names, not files.
            WorkloadTask newTask = new WorkloadTask()
            {
                Name = action.Equals("GroupBackupToTsm") ? "BackupSqlGroupToTsm" : "BackupSqlFileToTsm",
                MyData = data,
                Description = action.Equals("GroupBackupToTsm") ? string.Format(FmString.GroupBackupToTsm, "TSM") + ": " + string.Join(",", groupList.ToArray()): string.Format(FmString.FileBackupToTsm,"TSM") + ": " + string.Join(",", groupList.ToArray()),
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };

            // The same status classification and background callbacks as the other handlers.
            newTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            newTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            newTask.BackgroundWork = BackupSqlBackgroundWork;
            newTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            SubmitTaskToTaskManager(newTask);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Handles file set backup to Tsm
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private void HandleSetBackupToTsm()
        {
            // Set backup: selected file rows are first grouped into a database, filegroup and file
            // tree, then each database becomes one SET options entry.
            Tm.TraceEnter(Tm.TraceFm);

            // save username and password for SQL authentication if one is required
            PopulateSqlInstanceUserIdPwd();

            SqlBackupOptions currentProp = (SqlBackupOptions)propertyGridSqlBackupOptions.SelectedObject;
            List<string> groupList = new List<string>();
            List<string> filegroupNameList = new List<string>();
            List<string> fileNameList = new List<string>();

            // The root node stands for the instance. Children are keyed by their text, and
            // TreeNodeCollection key lookups ignore case, so names differing only in case merge.
            TreeNode sqlInstanceNode = new TreeNode(_sqlInstance);

            if (panelFileView.Visible == true)
            {
                List<ISqlBackupItemGroupFile> list = GetFileViewSeletedRowsInfo();
                foreach (ISqlBackupItemGroupFile item in list)
                {
                    // Find with false searches direct children only, so a database key is matched
                    // under the root and a filegroup key under its database.
                    if (sqlInstanceNode.Nodes.ContainsKey(item.DbName))
                    {
                        TreeNode[] nodes = sqlInstanceNode.Nodes.Find(item.DbName, false);
                        foreach (TreeNode node in nodes)
                        {
                            if (node.Nodes.ContainsKey(item.GroupName))
                            {
                                TreeNode[] fgNodes = node.Nodes.Find(item.GroupName, false);
                                foreach (TreeNode fgnode in fgNodes)
                                {
                                    // A file already under this filegroup is not added again.
                                    if (!fgnode.Nodes.ContainsKey(item.LogicalName))
                                    {
                                        fgnode.Nodes.Add(item.LogicalName, item.LogicalName);
                                    }
                                }
                            }
                            else
                            {
                                // A filegroup new to a known database is created, then looked up
                                // again to attach the row's file to it.
                                node.Nodes.Add(item.GroupName, item.GroupName);
                                TreeNode[] fgNodes = node.Nodes.Find(item.GroupName, false);
                                fgNodes[0].Nodes.Add(item.LogicalName, item.LogicalName);
                            }
                        }
                    }
                    else
                    {
                        // For a database not seen before, all three levels are created at once
                        // from the single row.
                        sqlInstanceNode.Nodes.Add(item.DbName, item.DbName);
                        TreeNode[] nodes = sqlInstanceNode.Nodes.Find(item.DbName, false);
                        nodes[0].Nodes.Add(item.GroupName, item.GroupName);
                        TreeNode[] fgNodes = nodes[0].Nodes.Find(item.GroupName, false);
                        fgNodes[0].Nodes.Add(item.LogicalName, item.LogicalName);
                    }

                    // groupList drives the empty-selection check below; the two name lists beside
                    // it are filled the same way.
                    if (!groupList.Contains(item.DbName))
                    {
                        groupList.Add(item.DbName);
                    }
                    if (!filegroupNameList.Contains(item.GroupName))
                    {
                        filegroupNameList.Add(item.GroupName);
                    }
                    if(!fileNameList.Contains(item.LogicalName))
                    {
                        fileNameList.Add(item.LogicalName);
                    }
               }
            }


            // An empty selection or a hidden file view shows the select-item message.
            if (groupList == null || groupList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // The options list starts empty and gets one entry per database node in the loop
            // below.
            ISqlContext context = new SqlContext()
            {
                SqlInstanceName = _sqlInstance,
                CommandList = new List<string[]>(),
                Components = new List<string>(),
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>(),
                TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile
            };

            //for each of the subnode from the root node, get the filegroups and
            //logical file names; put them in the right slot of the backup option
            foreach (TreeNode item in sqlInstanceNode.Nodes)
            {
                // The node text is the database name, since nodes were added with the same key and
                // text.
                string dbItemSrc = item.Text;

                // SqlServerName is set to the instance name as well, which no other handler here
                // does.
                ISqlBackupOptionsInfo backupOptionInfo = new SqlBackupOptionsInfo()
                {
                    SqlInstance = _sqlInstance,
                    SqlServerName = _sqlInstance,
                    Port = GetPortByInstance(_sqlInstance),
                    Components = new List<string>(),
                    GroupList = new List<string>(),
                    FileList = new List<string>(),
                    BackupType = SqlSettingConstants.BackupType.SET,
                    Stripes = currentProp.Stripes,
                    SqlChecksum = currentProp.SqlChecksum ? SqlSettingConstants.YES : SqlSettingConstants.NO
                };

                backupOptionInfo.Components.Add(dbItemSrc);

                // save username and password for SQL authentication if one is required
                PopulateSqlInstanceUserIdPwd();

                // SQL authentication
                AddSqlAuthOptions(ref backupOptionInfo);

                // Filegroups go into GroupList in tree order, and each filegroup's files are
                // appended to one flat FileList. Rows (A, PRIMARY, f1), (A, PRIMARY, f2), (A, FG2,
                // f3) give groups [PRIMARY, FG2] and files [f1, f2, f3].
                if (item.Nodes != null)
                {
                    for (int i = 0; i < item.Nodes.Count; i++)
                    {

                        backupOptionInfo.GroupList.Add(item.Nodes[i].Text);
                        foreach(TreeNode node in item.Nodes[i].Nodes)
                        {
                            backupOptionInfo.FileList.Add(node.Text);
                        }
                    }
                }

                // Each database contributes exactly one entry, so a selection spanning two
                // databases produces two SET entries in one context.
                context.BackupComponentOptionlst.Add(backupOptionInfo);
            }

            // NodeInstanceId comes from the computer scope node, as in the other handlers.
            SqlData data = new SqlData()
            {
                Context = context,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };
            
            data.ArgsList = new List<string>();
            
            WorkloadTask newTask = new WorkloadTask()
            {
                Name = "BackupSqlSetToTsm",
                MyData = data,
                Description = string.Format(FmString.SetBackupToTsm, "TSM") + ": " + string.Join(",", context.Components.ToArray()),
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };


            // The same status classification and background callbacks as the other handlers.
            newTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyBackup;
            newTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            newTask.BackgroundWork = BackupSqlBackgroundWork;
            newTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            SubmitTaskToTaskManager(newTask);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Submit task to task manager
        /// </summary>
        /// <param name="task"></param>
        private void SubmitTaskToTaskManager(WorkloadTask task)
        {
            // Command generation and submission share one try block, so a failure in either is
            // traced and shown instead of propagating.
            try
            {
                // Only scheduled runs go through the capability manager here; immediate runs skip
                // straight to submission.
                if (_runScheduled)
                {
                    // MyData must be a SqlData; every handler in this file sets one.
                    SqlData sqlData = task.MyData as SqlData;
                    // Marks the context so the capability manager only produces commands instead
                    // of running the backup.
                    sqlData.Context.GetCommandOnly = true;

                    // The trace callback is attached before any backup call so those calls can
                    // report through it.
                    ICapabilityManagerSql capabilityManager = CapabilityManagerSqlFactory.Create(null);
                    capabilityManager.TraceMMC = TraceCallback;

                    // Only the first entry is inspected. Every handler here gives all of its
                    // entries the same backup type, so the first one decides for the whole
                    // context.
                    SqlSettingConstants.BackupType token = sqlData.Context.BackupComponentOptionlst[0].BackupType;
                    if (token == SqlSettingConstants.BackupType.SET ||
                        token == SqlSettingConstants.BackupType.GROUP ||
                        token == SqlSettingConstants.BackupType.FILE)
                    {
                        // Group, file and set backups carry one options entry per database, each
                        // with its own filegroup and file lists, so they go through the group, file
                        // and set entry point. Every other type uses the database item call.
                        capabilityManager.BackupSqlDbGroupFileSetItems(sqlData.Context);
                    }
                    else
                    {
                        capabilityManager.BackupSqlDbItems(sqlData.Context);
                    }
                }

                // Reached only if command generation did not throw, so a failed scheduled
                // preparation never submits a task.
                WorkloadTaskManager.SubmitTask(task);
            }
            catch (Exception ex)
            {
                // After tracing, the message is shown to the user and the method returns normally.
                Tm.TraceException(Tm.TraceFm, ex);
                MessageHandler.DisplayError(ex.Message, FmString.Backup);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
