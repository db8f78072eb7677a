/*
 * Turns the user's choices in the SQL restore view into background workload tasks that restore or
 * inactivate SQL Server backups. HandleDatabaseRestore gathers VSS and legacy items, lets each
 * database keep only its newest item for point-in-time purposes, and builds one restore option per
 * item. RestoreGroupFiles does the same for full, filegroup or file restores. Both overloads of
 * GenerateWorkLoadTaskForRestore wrap the items in an SqlContext inside SqlData. They hand the
 * task to WorkloadTaskManager, and when _runScheduled is set they first run SubmitRestoreCmd
 * directly so the command is only produced. RestoreBackgroundWork and InactivateBackgroundWork
 * later call the Submit*Cmd methods with status callbacks wired up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.SQL.Objects;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlRestore : UserControl
    {
        /// <summary>
        /// Returns 0 when a task was submitted or nothing needed doing, -1 when the user declined
        /// the VSS prompt, and otherwise the last non-zero code from a helper. An exception is
        /// traced and the current rt is returned. restorePitOpt is null for a plain restore and
        /// carries the dialog's settings for a point-in-time restore.
        /// </summary>
        int HandleDatabaseRestore(string p, SqlRestorePITOption restorePitOpt)
        {
            Tm.TraceEnter(Tm.TraceFm);
            int rt = 0;
            try
            {
                List<ISqlRestoreItem> restoreItems = new List<ISqlRestoreItem>();
                List<ISqlRestoreItem> legacyRestoreItems = null;
                WorkloadTaskStatusOperation legacyStatusOp = WorkloadTaskStatusOperation.Normal;

                List<ISqlRestoreItem> vssOutItems = null;
                List<ISqlRestoreItem> vssOutMultiItems = null;
                List<ISqlRestoreItem> vssInItems = new List<ISqlRestoreItem>();

                // Auto-selected restores take the VSS items from one of two ordered collections,
                // chosen by QueryDpNode(). Otherwise only selected grid rows whose backup method
                // is VSSIFADMIN are taken, sorted by backup date.
                if (_sqlRestoreOptions.AutoSelected)
                {
                    if (QueryDpNode())
                    {
                        vssInItems = _orderRestoreItems.GetVssOutItem();
                    }
                    else
                    {
                        vssInItems = _alwaysonOrderRestoreItems.GetVssOutItem();
                    }
                }
                else
                {
                    foreach (DataGridViewRow item in sqlRestoreItemDataGridView.SelectedRows)
                    {
                        // The row must be bound to a SqlRestoreItem. Rows bound to anything else,
                        // and legacy rows, are left for the legacy path further down.
                        if ((item.DataBoundItem as SqlRestoreItem) != null && (item.DataBoundItem as SqlRestoreItem).BackupMethod == TDPBackupMethod.VSSIFADMIN)
                        {
                            vssInItems.Add(item.DataBoundItem as SqlRestoreItem);
                        }
                    }
                    vssInItems.Sort(new SortBackupDate());
                }

                // The VSS confirmation is asked only when at least one VSS item exists. Answering
                // No sets rt to -1, so every later step is skipped and nothing is submitted.
                if (rt == 0 && vssInItems.Count > 0)
                {
                    DialogResult result = new DialogResult();
                    result = MessageHandler.DisplayQuestionYesNo(FmString.MSG_SQL_VSS_RESTORE_PROMPT_MMC);
                    if (result == DialogResult.No)
                    {
                        rt = -1;
                    }
                }

                if (rt == 0 && vssInItems.Count > 0)
                {
                    // Splits the VSS items into a multi-database list and a single-item list. Only
                    // the single-item list is restored as VSS here. The multi-database list is
                    // used below to drop those items from the legacy list.
                    rt = combineRestoreVSSMultiDBCmd(vssInItems, out vssOutMultiItems, out vssOutItems);

                    if (rt == 0)
                    {
                        if (vssOutItems.Count > 0)
                        {
                            restoreItems.AddRange(vssOutItems);
                        }
                    }
                }
                if (rt == 0)
                {
                    if (_sqlRestoreOptions.AutoSelected)
                    {
                        if (QueryDpNode())
                        {
                            legacyRestoreItems = _orderRestoreItems.GetLegacyOutItem();
                        }
                        else
                        {
                            legacyRestoreItems = _alwaysonOrderRestoreItems.GetLegacyOutItem();
                        }
                        // Items already placed in the VSS multi-database output are removed from
                        // the legacy list so the same backup is not restored twice.
                        if (vssOutMultiItems != null)
                        {
                            foreach (var vssitem in vssOutMultiItems)
                            {
                                legacyRestoreItems.Remove(vssitem);
                            }
                        }
                    }
                    else
                    {
                        // Manual selection reads the legacy items from the grid and passes the VSS
                        // multi-database items along. A non-zero return stops the remaining steps.
                        rt = GetOutRestoreItems(sqlRestoreItemDataGridView, vssOutMultiItems, out legacyRestoreItems);
                    }
                }


                if (rt == 0 && legacyRestoreItems != null && legacyRestoreItems.Count > 0)
                {
                    restoreItems.AddRange(legacyRestoreItems);
                }

                if (rt == 0 && restoreItems.Count > 0)
                {
                    // Sorting happens before the per-database map is built, so the map and the
                    // option loop below both walk the items in the combined order.
                    OrderSqlRestoreItems.SortCombines(ref restoreItems);

                    // Maps each database name to the item holding its newest backup. An item's
                    // Name may cover several databases, and GetDBListFromRestoreName splits it
                    // into their names.
                    Dictionary<string, ISqlRestoreItem> dictDBlst = new Dictionary<string, ISqlRestoreItem>();
                    foreach (var item in restoreItems)
                    {
                        List<string> dbItems = new List<string>();
                        dbItems = GetDBListFromRestoreName(item.Name);
                        foreach (var dbItem in dbItems)
                        {
                            if (!dictDBlst.ContainsKey(dbItem))
                                dictDBlst.Add(dbItem, item);
                            else
                            {
                                ISqlRestoreItem restoreItem = null;
                                if (dictDBlst.TryGetValue(dbItem, out restoreItem))
                                {
                                    // Dates are compared as strings, so a later date wins only if
                                    // its text sorts after the earlier one. If two items both
                                    // cover db1 and item B's date string sorts after item A's, db1
                                    // ends up mapped to B.
                                    if ((string.Compare(OrderSqlRestoreItems.getBackupDate(item), OrderSqlRestoreItems.getBackupDate(restoreItem)) > 0))
                                    {
                                        dictDBlst.Remove(dbItem);
                                        dictDBlst.Add(dbItem, item);
                                    }
                                }
                                else
                                {
                                    Tm.TraceError(Tm.TraceFm, 9999, "Internal error: cannot find datetime for db %s", dbItem);
                                }
                            }
                        }
                    }

                    // The option list is built in step with restoreItems. A failed item adds no
                    // option and is removed from restoreItems, so index k of one list still
                    // matches index k of the other.
                    List<ISqlRestoreBackupOption> restorePitBackupOptionlst = new List<ISqlRestoreBackupOption>();
                    // The loop runs over a copy because restoreItems.Remove below would otherwise
                    // change the list being enumerated.
                    foreach (var item in new List<ISqlRestoreItem>(restoreItems))
                    {

                        List<string> dbItems = new List<string>();
                        dbItems = GetDBListFromRestoreName(item.Name);

                        // pitRestore stays true only if this item is the newest entry for every
                        // database it names. For example, item A covers db1 and db2, and item B
                        // covers db1 with a later date. The map then holds db1 to B and db2 to A,
                        // so A gets false and B gets true.
                        bool pitRestore = true;
                        foreach (var dbItem in dbItems)
                        {
                            ISqlRestoreItem restoreItem = null;
                            bool found = false;
                            if (dictDBlst.TryGetValue(dbItem, out restoreItem))
                            {
                                if (restoreItem == item)
                                    found = true;
                                else
                                    found = false;

                                pitRestore = pitRestore ? found : false;
                            }
                            else
                            {
                                Tm.TraceError(Tm.TraceFm, 9999, "Internal error: cannot find datetime for db %s", dbItem);
                            }
                        }

                        bool validEntry = false;
                        ISqlRestoreBackupOption restoreBackupOption = new SqlRestoreBackupOption();
                        // Builds the per-item restore option and passes the point-in-time settings
                        // and the pitRestore flag. The two nulls are the filegroup and file lists
                        // that RestoreGroupFiles fills in.
                        rt = combineSqlRestoreContext(item, null, null, restorePitOpt, pitRestore, out restoreBackupOption);
                        if (rt == 0)
                        {
                            if (!validEntry)
                            {
                                // The status operation depends on the item's backup method. Legacy
                                // items get LegacyRestore, or LegacyRestoreVerifyOnly when
                                // _isRestoreVerifyOnly is set. Any other method gets VssRestore.
                                if (item.BackupMethod == TDPBackupMethod.LEGACY)
                                {
                                    if (_isRestoreVerifyOnly == false)
                                    {
                                        legacyStatusOp = WorkloadTaskStatusOperation.LegacyRestore;
                                    }
                                    else
                                    {
                                        legacyStatusOp = WorkloadTaskStatusOperation.LegacyRestoreVerifyOnly;
                                    }
                                }
                                else
                                {
                                    legacyStatusOp = WorkloadTaskStatusOperation.VssRestore;
                                }
                                validEntry = true;
                            }
                            restorePitBackupOptionlst.Add(restoreBackupOption);
                        }
                        else
                        {
                            // A failed item is dropped rather than stopping the loop. rt still
                            // holds the failure code unless the later submit overwrites it.
                            restoreItems.Remove(item);
                        }
                    }

                    // Items whose context could not be built were removed above, so a task is
                    // submitted for whatever items remain.
                    if (restoreItems.Count > 0)
                        rt = GenerateWorkLoadTaskForRestore(p, restoreItems, restorePitBackupOptionlst, legacyStatusOp);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rt;
        }

        /// <summary>
        /// A plain restore with no point-in-time options. The result code of HandleDatabaseRestore
        /// is not used here.
        /// </summary>
        void Restore(string p)
        {
            Tm.TraceEnter(Tm.TraceFm);

            HandleDatabaseRestore(p, null);
            
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Restores the items selected in the file-view master grid as full databases, filegroups
        /// or files, according to _restoreType. Failures are traced and nothing is returned.
        /// </summary>
        void RestoreGroupFiles(string taskName)
        {
            Tm.TraceEnter(Tm.TraceFm);
            int rt = 0;
            try
            {
                List<ISqlRestoreItem> restoreItems = new List<ISqlRestoreItem>();
                List<ISqlRestoreBackupOption> restoreBackupOptionlst = new List<ISqlRestoreBackupOption>();
                List<ISqlRestoreItem> masterItems = null;
                rt = GetOutRestoreItems(sqlRestoreItemFileMasterDataGridView, ref masterItems);
                if (rt == 0)
                {
                    // An empty master selection sets rt to -1. The loop then has nothing to do,
                    // and no task is submitted because restoreItems stays empty.
                    if (masterItems.Count <= 0)
                    {
                        rt = -1;
                    }
                    int i = 0;
                    foreach (var item in masterItems)
                    {
                        ISqlRestoreBackupOption restoreBackupOption = new SqlRestoreBackupOption();
                        // The flag from CheckLastItemOfSameDB(masterItems, i) is passed in the
                        // same position where HandleDatabaseRestore passes its point-in-time flag.
                        // i must match the item's index in masterItems, which is why it is
                        // incremented at the end of every pass.
                        bool lastitem = CheckLastItemOfSameDB(masterItems, i);
                        switch (_restoreType)
                        {
                            case RestoreType.FullItem:
                                rt = combineSqlRestoreContext(item, null, null, null, lastitem, out restoreBackupOption);
                                break;
                            
                            // A filegroup restore sends the logical name of every selected
                            // filegroup row along with the item.
                            case RestoreType.GroupItem:
                            {
                                List<string> groups = new List<string>();
                                foreach (DataGridViewRow item1 in sqlRestoreItemGroupDetailDataGridView.SelectedRows)
                                {
                                    SqlGroupInfo groupInfo = item1.DataBoundItem as SqlGroupInfo;
                                    groups.Add(groupInfo.GroupLogicName);
                                }
                                rt = combineSqlRestoreContext(item, groups, null, null, lastitem, out restoreBackupOption);
                                break;
                            }

                            // A file restore needs exactly one selected filegroup. Any other count
                            // sets rt to -1, so this item gets no task entry.
                            case RestoreType.FileItem:
                            {
                                List<string> groups = new List<string>();
                                if (sqlRestoreItemGroupDetailDataGridView.SelectedRows.Count != 1)
                                {
                                    rt = -1;
                                    break;
                                }
                                else
                                {
                                    SqlGroupInfo groupInfo = sqlRestoreItemGroupDetailDataGridView.SelectedRows[0].DataBoundItem as SqlGroupInfo;
                                    groups.Add(groupInfo.GroupLogicName); 
                                    
                                    List<string> files = new List<string>();
                                    // Every selected row in the file detail grid adds its logical
                                    // file name. The single filegroup and these files are passed
                                    // together.
                                    foreach (DataGridViewRow item1 in sqlRestoreItemFileDetailDataGridView.SelectedRows)
                                    {
                                        SqlFileLoc groupInfo1 = item1.DataBoundItem as SqlFileLoc;
                                        files.Add(groupInfo1.LogicName);
                                    }
                                rt = combineSqlRestoreContext(item, groups, files, null, lastitem, out restoreBackupOption);
                                break;
                                }
                            }
                        }
                
                        // An item whose context could not be built is left out; a task is
                        // submitted below for whatever items remain.
                        if (rt == 0)
                        {
                            restoreItems.Add(item);
                            restoreBackupOptionlst.Add(restoreBackupOption);
                        }
                        i++;
                    }

                    if (restoreItems.Count > 0)
                    {
                        // Verify-only mode labels the task LegacyRestoreVerifyOnly. Every other
                        // run is labeled VssRestore, whatever the items' backup methods.
                        rt = GenerateWorkLoadTaskForRestore(taskName, restoreItems, restoreBackupOptionlst, _isRestoreVerifyOnly ? WorkloadTaskStatusOperation.LegacyRestoreVerifyOnly : WorkloadTaskStatusOperation.VssRestore);
                    }
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Opens the point-in-time dialog centered over panel1. It restores only when the dialog
        /// returns OK, using the option the dialog built.
        /// </summary>
        void RestorePIT(string p)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SqlRestorePIT restorepit = new SqlRestorePIT();
                restorepit.StartPosition = FormStartPosition.CenterParent;
                if (restorepit.ShowDialog(panel1) == DialogResult.OK)
                {
                    HandleDatabaseRestore(p, restorepit.getRestorePITOption());
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

		/// <summary>
		/// The overload for prebuilt command lines. Each string array is joined with single spaces
		/// into one entry of ArgsList. For example, the array "/a", "/b" becomes "/a /b". It
		/// returns -1 only for an empty item list, and 0 otherwise, even when an exception was
		/// traced.
		/// </summary>
		int GenerateWorkLoadTaskForRestore(string taskName,  List<ISqlRestoreItem> restoreItemlst, List<string[]> commandlst, WorkloadTaskStatusOperation statusOp)
		{
            Tm.TraceEnter(Tm.TraceFm);
            if (restoreItemlst.Count <= 0)
            {
                return -1;
            }

			int rt = 0;
			SqlData sdata = new SqlData();
			sdata.NodeInstanceId = MyComputerScopeNode.NodeInstanceId;
			ISqlContext context = new SqlContext();
			try
			{
				context.RestoreItems = restoreItemlst;
				context.CommandList = commandlst;
				// In scheduled mode the context is marked to produce the command only, and the
				// task goes to the schedule wizard.
				context.GetCommandOnly = _runScheduled;


				sdata.Context = context;
				sdata.ArgsList = new List<string>();

				foreach (var command in context.CommandList)
				{
					sdata.ArgsList.Add(String.Join(" ", command));
				}

				WorkloadTask task = new WorkloadTask()
				{
					Name = taskName,
					MyData = sdata,
					Description = taskName,
					SubmitToScheduleWizard = _runScheduled,
					BackgroundWork = RestoreBackgroundWork,
					BackgroundWorkComplete = RestoreBackgroundWorkComplete,
					CancelTask = CancelTaskHandler,
				};

				task.ProgressInformationDetails.OperationType = statusOp;
				task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;

                // Only verify-only tasks get their own progress message. Every other task uses the
                // status fields set just above.
                if (statusOp == WorkloadTaskStatusOperation.LegacyRestoreVerifyOnly)
                {
                    task.ProgressInformationDetails.MsgString = FmString.RestoreVerifyOnlyOperation;
                }

				// submit command to scheduler
				if (_runScheduled)
				{
					SubmitRestoreCmd(task, false);
				}

				// execute command now
				WorkloadTaskManager.SubmitTask(task);
			}
			catch (Exception e)
			{
				Tm.TraceException(Tm.TraceFm, e);
			}
            Tm.TraceReturn(Tm.TraceFm);

            return rt;
		}

		/// <summary>
		/// The overload for per-item restore options. Items and options must line up by index, as
		/// built by the callers above. Remote computers get empty config and options file paths, so
		/// the local DP files are not sent to them.
		/// </summary>
		int GenerateWorkLoadTaskForRestore(string taskName, List<ISqlRestoreItem> restoreItemlst, List<ISqlRestoreBackupOption> restoreContextlst, WorkloadTaskStatusOperation statusOp)
		{
            Tm.TraceEnter(Tm.TraceFm);
            if (restoreItemlst.Count <= 0)
            {
                return -1;
            }
            int rt = 0; 

            try
            {
                ISqlContext context = new SqlContext()
                {
                    RestoreItems = restoreItemlst,
                    RestoreBackupOptionlst = restoreContextlst,
                    GetCommandOnly = _runScheduled,
                    ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                    TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile,
                };

                SqlData sdata = new SqlData();
                sdata.Context = context;
                sdata.NodeInstanceId = MyComputerScopeNode.NodeInstanceId;
                sdata.ArgsList = new List<string>();

                WorkloadTask task = new WorkloadTask()
                {
                    Name = taskName,
                    MyData = sdata,
                    Description = taskName,
                    SubmitToScheduleWizard = _runScheduled,
                    BackgroundWork = RestoreBackgroundWork,
                    BackgroundWorkComplete = RestoreBackgroundWorkComplete,
                    CancelTask = CancelTaskHandler
                };

                task.ProgressInformationDetails.OperationType = statusOp;
                task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;

                if (statusOp == WorkloadTaskStatusOperation.LegacyRestoreVerifyOnly)
                {
                    task.ProgressInformationDetails.MsgString = FmString.RestoreVerifyOnlyOperation;
                }
                // submit command to scheduler
                if (_runScheduled)
                {
                    SubmitRestoreCmd(task, false);
                }

                // execute command now
                WorkloadTaskManager.SubmitTask(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return rt;
		}

		/// <summary>
		/// Used in two ways. The scheduled path calls it directly with false before the task is
		/// submitted, and RestoreBackgroundWork calls it with true. It does nothing unless the
		/// context holds at least one restore backup option.
		/// </summary>
		void SubmitRestoreCmd(WorkloadTask task, bool callbackfromUnmanaged)
		{
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                SqlData data = task.MyData as SqlData;
                ISqlContext context = data.Context;
                List<ISqlRestoreItem> restoreItems = context.RestoreItems;

                if (context.RestoreBackupOptionlst != null && context.RestoreBackupOptionlst.Count > 0)
                {
                    if (callbackfromUnmanaged)
                    {
                        context.commonStatusDelegate = task.CallbackFromUnmanaged;
                    }
                    // The password callback is set only when none is present yet. If this runs
                    // twice on the same context, the first callback is kept.
                    if (context.TsmPwdCallbackFunc == null)
                    {
                        context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                    }


                    // For a remote scope node, the credential and computer name come from
                    // ScopeNodeManager, keyed by the node's instance id.
                    if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                    {
                        context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                        context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                    }

                    Capability.Contracts.Sql.ICapabilityManagerSql cap = CapabilityManagerSqlFactory.Create(null);
                    cap.TraceMMC = TraceCallback;

					// Cancel is enabled only around non-VSS restores. A VSS task is flagged on the
					// task, and the restore runs without the cancel hook.
					bool isvssCmd = IsVssCommand(restoreItems);
					task.IsVssTask = isvssCmd;
					if (isvssCmd != true)
					{
						EnableCancel(cap);
					}

					cap.RestoreSqlDbItems(context);

					if (isvssCmd != true)
					{
						DisableCancel();
					}

                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
		}

		/// <summary>
		/// Returns true as soon as any item has a VSS or app-restore backup type. Legacy database,
		/// log, group and file types leave it false. An unknown type is traced and treated as
		/// non-VSS.
		/// </summary>
		private bool IsVssCommand(List<ISqlRestoreItem> restoreItems)
		{
			Tm.TraceEnter(Tm.TraceFm);

			bool isVssCommand = false;

			try
			{
				foreach (var item in restoreItems)
				{
					switch (item.BackupType)
					{
						case TDPBackupType.VSS_RESTORE:
						case TDPBackupType.VSS_RESTORE_DIFF:
						case TDPBackupType.VSS_RESTORE_INC:
						case TDPBackupType.APPRESTORE_DIFF:
						case TDPBackupType.APPRESTORE_INC:
						case TDPBackupType.APPRESTORE_INCDB:
							isVssCommand = true;
							break;

						case TDPBackupType.DB_BACKUP:
						case TDPBackupType.DB_BACKUP_COPY:
						case TDPBackupType.DB_BACKUP_TXLOG:
						case TDPBackupType.DB_GROUPS:
						case TDPBackupType.FILE_BACKUP:
						case TDPBackupType.FILE_BACKUP_FROMDP:
						case TDPBackupType.FILE_BACKUP_FROMTSM:
						case TDPBackupType.DELETE_OFFLOADED_TXLOGS:
							break;

						default:
							Tm.TraceError(Tm.TraceFm, -1, "Unknown backuptype passed to IsVssCommand.");
							break;
					}
					if (isVssCommand) break;
				}
			}
			catch (Exception e)
			{
				Tm.TraceException(Tm.TraceFm, e);
			}

			Tm.TraceReturn(Tm.TraceFm);

			return isVssCommand;
		}

		/// <summary>
		/// Background entry point for a restore task. It runs the restore with the unmanaged status
		/// callback wired in and returns the same task.
		/// </summary>
		public WorkloadTask RestoreBackgroundWork(WorkloadTask task)
		{
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                SubmitRestoreCmd(task, true);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Runs after the background work ends. It refreshes the task's status fields and the
        /// action menus and traces any exception.
        /// </summary>
        public WorkloadTask RestoreBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
                UpdateActionMenus();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        /// <summary>
        /// Inactivates the selected backups in whichever grid is visible, the database view or the
        /// file view. Interactive runs ask for confirmation first. Scheduled runs skip the prompt
        /// and go ahead.
        /// </summary>
        void Inactivate()
		{
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                DialogResult answer = DialogResult.No;

                // Scheduler does not prompt
                if (!_runScheduled)
                {
                    answer = MessageHandler.DisplayQuestionYesNo(FmString.DoYouReallyWishToInactivateTheseItems, FmString.Inactivate);
                }

                DataGridView selectedGrid = null;

                if (panelDatabaseView.Visible)
                {
                    selectedGrid = sqlRestoreItemDataGridView;
                }
                else if (panelFileView.Visible)
                {
                    selectedGrid = sqlRestoreItemFileMasterDataGridView;
                }

                if (_runScheduled || answer == DialogResult.Yes)
                {
                    ISqlContext context = new SqlContext()
                    {
                        InactivateBackupOptionlst = new List<ISqlInactivateBackupOption>(),
                        CommandList = new List<string[]>(),                        
                        GetCommandOnly = _runScheduled,
						TraceFile = Settings.Default.SqlTraceEnableDp ? StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
						TraceFlags = Settings.Default.SqlTraceEnableDp ? StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
						ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
						TsmOptFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlOptFile,
					};

                    foreach (DataGridViewRow item in selectedGrid.SelectedRows)
                    {
                        SqlRestoreItem sqlRestoreItem = item.DataBoundItem as SqlRestoreItem;

                        if (sqlRestoreItem != null)
                        {
                            // Each selected restore item becomes its own option, with one
                            // component and one object id, tagged with the item's backup type,
                            // source server and the current node type.
                            ISqlInactivateBackupOption inactiveteBackupOption = new SqlInactivateBackupOption()
                            {
                                Components = new List<string>() { sqlRestoreItem.Name },
                                BackupType = sqlRestoreItem.BackupType,
                                FromSQLServer = sqlRestoreItem.SqlServerName,
                                ObjectNames = new List<string>() { sqlRestoreItem.ObjectId },
                                QueryNodeType = _tsmNodeType
                            };
                            context.InactivateBackupOptionlst.Add(inactiveteBackupOption);
                        }
                    }

                    SqlData sdata = new SqlData();
                    sdata.Context = context;
				    sdata.NodeInstanceId = MyComputerScopeNode.NodeInstanceId;
				    sdata.ArgsList = new List<string>();

                    WorkloadTask task = new WorkloadTask()
                    {
                        Name = "Remove-SqlBackupViaInactivate",
                        MyData = sdata,
                        Description = "Inactivate",
                        SubmitToScheduleWizard = _runScheduled,
                        BackgroundWork = InactivateBackgroundWork,
                        BackgroundWorkComplete = InactivateBackgroundWorkComplete,
                        CancelTask = CancelTaskHandler
                    };

                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.LegacyInactivate;
                    task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;

                    // submit command to scheduler
                    if (_runScheduled)
                    {
                        SubmitInactivateCmd(task, false);
                    }

                    // execute command now
                    WorkloadTaskManager.SubmitTask(task);

                    // The display is repopulated right after submission, without waiting for the
                    // background inactivation to finish.
                    PopulateDisplay(false);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
		}

		/// <summary>
		/// Mirrors SubmitRestoreCmd for inactivation. It runs only when there is at least one
		/// inactivate option, and it always enables cancel around the call because there is no VSS
		/// distinction here.
		/// </summary>
		void SubmitInactivateCmd(WorkloadTask task, bool callbackfromUnmanaged)
		{
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                SqlData data = task.MyData as SqlData;
                ISqlContext context = data.Context;

                if (context.InactivateBackupOptionlst != null && context.InactivateBackupOptionlst.Count > 0)
                {
                    if (callbackfromUnmanaged)
                    {
                        context.commonStatusDelegate = task.CallbackFromUnmanaged;
                    }
                    if(context.TsmPwdCallbackFunc == null)
                    {
                        context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                    }
                    if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                    {
						context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
						context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                    }

                    Capability.Contracts.Sql.ICapabilityManagerSql cap = CapabilityManagerSqlFactory.Create(null);
                    cap.TraceMMC = TraceCallback;

					EnableCancel(cap);

                    cap.InactivateSqlBackups(context);

					DisableCancel();
				}
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
		}

        /// <summary>
        /// Background entry point for inactivation. Unlike RestoreBackgroundWork it has no try
        /// block here, and relies on the one inside SubmitInactivateCmd.
        /// </summary>
        public WorkloadTask InactivateBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SubmitInactivateCmd(task, true);

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public WorkloadTask InactivateBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
                UpdateActionMenus();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }
	}
}
