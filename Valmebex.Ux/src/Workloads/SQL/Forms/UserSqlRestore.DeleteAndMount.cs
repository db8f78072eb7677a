/*
 * Handles the delete, alternate-location restore and mount actions of the SQL restore view, and
 * decides when the Unmount and Explore actions are offered. Delete and mount each follow the same
 * path. Selected grid rows become an ISqlContext, which is wrapped in SqlData and a WorkloadTask
 * and handed to WorkloadTaskManager; the task's BackgroundWork delegate then calls the capability
 * manager. When _runScheduled is set, the context is flagged GetCommandOnly, the user prompt is
 * skipped, and the task is marked for the schedule wizard. RestoreAlternativeLocation records the
 * chosen per-item relocation options in _sqlRestoreMap before starting a restore. The mount-state
 * predicates all read the current SelectedRows of sqlRestoreItemDataGridView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.ManagementConsole;

#region Product
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Views;
using Valmebex.Ux.Workloads.SQL.Objects;

#endregion

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    /// <summary>
    /// Summary description for UserControl_SqlRestore control.
    /// </summary>
    public partial class UserSqlRestore : UserControl
    {
        /// <summary>
        /// Deletes the backup.
        /// </summary>
        private void DeleteBackup()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Defaults to No so that a scheduled run, which never shows the question, still
                // reaches the check below only through _runScheduled.
                DialogResult delBackupResultAnswer = DialogResult.No;
                if (!_runScheduled) // Don't show warning message when generating the command to be scheduled
                {
                    delBackupResultAnswer = MessageHandler.DisplayQuestionYesNo(FmString.DoYouReallyWishToDeleteTheseItems,
                        FmString.DeleteBackup);
                }

                // Proceeds either because a command is being generated for the scheduler, with no
                // prompt, or because the user answered Yes.
                if ( _runScheduled || DialogResult.Yes == delBackupResultAnswer)
                {
                    // Trace file and flags are set only when the SqlTraceEnableDp setting is on,
                    // and both are quoted. Config and option files are left empty for a remote
                    // computer. GetCommandOnly follows _runScheduled, so a scheduled run builds
                    // the command rather than running it.
                    ISqlContext sqlContext = new SqlContext
                    {
                        DeleteBackupOptionlst = new List<ISqlDeletBackupOption>(),
                        CommandList = new List<string[]>(),
                        GetCommandOnly = _runScheduled,
                        TraceFile = Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null,
                        TraceFlags = Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null,
                        ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                        TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
                    };

                    // Adds one delete option per selected row. Rows whose bound item is not a
                    // SqlRestoreItem are skipped. If no row qualifies, the list stays empty and
                    // SubmitDeleteBackupCmd later sends nothing.
                    foreach (DataGridViewRow r in sqlRestoreItemDataGridView.SelectedRows)
                    {
                        SqlRestoreItem sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                        if (sqlRestoreItem != null)
                        {
                            // Each option carries exactly one component and one object id from its
                            // row. A Backuplocation of Local maps to LOCAL, and every other value
                            // maps to TSM.
                            ISqlDeletBackupOption sqlBackup = new SqlDeletBackupOption
                            {
                                Components = new List<string>() { sqlRestoreItem.Name }, // selected db name
                                BackupType = sqlRestoreItem.BackupType,
                                BackupDestination = (sqlRestoreItem.Backuplocation == TDPBackupLocation.Local) ? SqlSettingConstants.LOCAL : SqlSettingConstants.TSM, // local/tsm
                                FromSQLServer = sqlRestoreItem.SqlServerName,
                                ObjectNames = new List<string>() { sqlRestoreItem.ObjectId },
                                QueryNodeType = _tsmNodeType,
                            };

                            sqlContext.DeleteBackupOptionlst.Add(sqlBackup);
                        }
                    }

                    // The SqlData wrapper is how the context and node id reach the task handlers,
                    // which read it back through task.MyData.
                    SqlData mydata = new SqlData
                    {
                        Context = sqlContext,
                        NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                        ArgsList = new List<string>()
                    };

                    // DeleteBackupBackgroundWork is the task's work step and
                    // InactivateBackgroundWorkComplete its completion step. SubmitToScheduleWizard
                    // mirrors _runScheduled.
                    WorkloadTask task = new WorkloadTask
                    {
                        Name = "Remove-SqlBackupViaDelete",
                        MyData = mydata,
                        Description = "DeleteBackup",
                        SubmitToScheduleWizard = _runScheduled,
                        BackgroundWork = DeleteBackupBackgroundWork,
                        BackgroundWorkComplete = InactivateBackgroundWorkComplete,
                    };
                    
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupDelete;
                    task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
                    
                    // In scheduled mode, the delete call is made right away on the GetCommandOnly
                    // context, with the unmanaged status callback left unwired, before the task is
                    // submitted to the scheduler path.
                    if (_runScheduled)
                    {
                        SubmitDeleteBackupCmd(task, false);
                        WorkloadTaskManager.SubmitTask(task);
                    }
                    else
                    {
                        // In interactive mode, the task is submitted and the display is
                        // repopulated at once, without waiting for the task to finish.
                        WorkloadTaskManager.SubmitTask(task);
                        PopulateDisplay(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building or submitting the task is traced and swallowed, so
                // the caller sees no error.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Shared by the scheduled path, which passes false, and the background step, which passes
        /// true. It completes the context with callbacks and remote credentials and then asks a new
        /// capability manager to delete the backups.
        /// </summary>
        void SubmitDeleteBackupCmd(WorkloadTask task, bool callbackfromUnmanaged)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SqlData myData = task.MyData as SqlData;
                ISqlContext sqlContext = myData.Context;

                // A null or empty option list means no row qualified, and no manager call is made.
                if (sqlContext.DeleteBackupOptionlst != null && sqlContext.DeleteBackupOptionlst.Count > 0)
                {
                    // The task's unmanaged status delegate is wired only on the background path.
                    // In scheduled mode the context never receives it.
                    if (callbackfromUnmanaged)
                    {
                        sqlContext.commonStatusDelegate = task.CallbackFromUnmanaged;
                    }

                    // Assigned only when absent, so a password callback already on the context is
                    // kept.
                    if (sqlContext.TsmPwdCallbackFunc == null)
                    {
                        sqlContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                    }
                    
                    // For a remote node, the credential and computer name are looked up by the
                    // node's instance id. For the local node, both are left unset.
                    if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                    {
                        sqlContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                        sqlContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                    }
                
                    // A fresh manager is created per call. Its TraceMMC callback is set before
                    // DeleteSqlBackups runs so that the call's tracing reaches this view.
                    ICapabilityManagerSql sqlManager = CapabilityManagerSqlFactory.Create();
                    sqlManager.TraceMMC = TraceCallback;
                    sqlManager.DeleteSqlBackups(sqlContext);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Assigned as BackgroundWork for delete tasks. It returns the same task it was given,
        /// after running the delete with the unmanaged status callback enabled.
        /// </summary>
        public WorkloadTask DeleteBackupBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SubmitDeleteBackupCmd(task, true);

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        /// <summary>
        /// Shows the relocate dialog for the selected rows and stores the resulting relocation
        /// option for every selected item in _sqlRestoreMap. If the user asked to restore, it then
        /// starts the matching restore workflow.
        /// </summary>
        private void RestoreAlternativeLocation()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                IDataWorkload workload = _selectableItemsFormsView.ScopeNode.Tag as IDataWorkload;
                string name = workload.Name;

                // The grid depends on which panel is shown: the database grid when
                // panelDatabaseView is visible, otherwise the file grid.
                DataGridView dataGridView = null;
                if (panelDatabaseView.Visible)
                    dataGridView = sqlRestoreItemDataGridView;
                else
                    dataGridView = sqlRestoreItemFileMasterDataGridView;

                // These flags collect what kind of backups are selected. The dialog mode is
                // derived from them after the loop.
                bool selectedVSSDatabases = false;
                bool selectedLegacyFiles = false;
                bool isFirstSelectedMasterDatabase = true;

                ISqlContext sqlContext = null;
                List<SqlFileLoc> fileLoclst = null;
                // VssFull rows only set the VSS flag. Every other row sets the legacy flag, but
                // only the first such row supplies either its file locations or a query context to
                // the dialog.
                foreach (DataGridViewRow r in dataGridView.SelectedRows)
                {
                    SqlRestoreItem sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    if (sqlRestoreItem != null)
                    {
                        if (TDPBackupMethod.VssFull == sqlRestoreItem.BackupMethod)
                        {
                            selectedVSSDatabases = true;
                            String sqlInstanceName = sqlRestoreItem.SqlServerName;
                        }
                        else
                        {
                            selectedLegacyFiles = true;
                            if (isFirstSelectedMasterDatabase)
                            {
                                // When the row already carries BackupFileLoc, that list is passed
                                // straight to the dialog and no query context is built.
                                if (sqlRestoreItem.BackupFileLoc != null)
                                {
                                    fileLoclst = sqlRestoreItem.BackupFileLoc;
                                }
                                else
                                {
                                    // Without known file locations, the dialog gets a context set
                                    // up to request file information (bFileInfo) for this one
                                    // item. BackupType is found by indexing BACKUPTYPSTRING with
                                    // the enum's integer value.
                                    sqlContext = new SqlContext
                                    {
                                        All = _showAllObjects,
                                        SqlInstanceName = _sqlInstance,
                                        QueryNodeType = _tsmNodeType,
                                        RefreshFilterName = sqlRestoreItem.Name,
                                        Object = sqlRestoreItem.ObjectId,
                                        bFileInfo = true,
                                        bFileInfoMountWait = _sqlRestoreOptions.WaitForTapeMountsFileInformation,
                                        RestoreItems = new List<ISqlRestoreItem>() { sqlRestoreItem },
                                        FromServer = sqlRestoreItem.SqlServerName,
                                        Components = new List<string>() { sqlRestoreItem.Name },
                                        BackupType = RestoreCommonSTRING.BACKUPTYPSTRING[(int)sqlRestoreItem.BackupType],
                                        CommandList = new List<string[]>(),
                                        ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                                        TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
                                    };
                                    
                                    // Remote credentials are attached here as well, so a query the
                                    // dialog runs with this context targets the right machine.
                                    if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                                    {
                                        sqlContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                                        sqlContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                                    }
                                }

                                // Cleared after the first legacy row, so later legacy rows
                                // contribute neither file locations nor a context.
                                isFirstSelectedMasterDatabase = false;
                            }
                        }
                    }
                }
               
                // Mode trace: VSS and legacy rows together give VSSLegacy, VSS rows alone give
                // VSSOnly, and only legacy rows give LegacyOnly. LegacyOnly is also the result
                // when no selected row is a SqlRestoreItem.
                RelocateRestoreIntoOpt.Settingtype settingtype = RelocateRestoreIntoOpt.Settingtype.LegacyOnly;
                if (selectedVSSDatabases && (selectedLegacyFiles == true))
                    settingtype = RelocateRestoreIntoOpt.Settingtype.VSSLegacy;
                else if (selectedVSSDatabases)
                    settingtype = RelocateRestoreIntoOpt.Settingtype.VSSOnly;

                // fileLoclst and sqlContext can both still be null here, for example when only VSS
                // rows are selected.
                bool enablePIT = CheckRestorePITSupport(dataGridView);
                RelocateRestoreIntoOpt form = new RelocateRestoreIntoOpt(settingtype, _sqlInstance, enablePIT, fileLoclst, sqlContext, MyComputerScopeNode.NodeInstanceId);
                form.StartPosition = FormStartPosition.CenterParent;
                // Options are recorded only when the dialog closes with OK. Any other result
                // leaves _sqlRestoreMap untouched.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    SqlRestoreItem sqlRestoreItem;
                    // Every selected row receives a new entry, whatever its backup method.
                    foreach (DataGridViewRow r in dataGridView.SelectedRows)
                    {
                        sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                        if (sqlRestoreItem != null)
                        {
                            // Remove any previous "alt-loc" option for this object
                            if (_sqlRestoreMap.ContainsKey(sqlRestoreItem))
                            {
                                // Removing the old entry first means the Add calls below never
                                // meet an existing key for this item.
                                _sqlRestoreMap.Remove(sqlRestoreItem);
                            }

                            // If NoRelocate or Relocate or Relocate to Subdir then simply apply
                            // the option as is.
                            if (form.RestoreAlterLoc.RelocateFileOpt.RelocateType <= SqlRelocateType.NoRelocateToVss)
                            { 
                                // RelocateType is compared by enum order. Values up to and
                                // including NoRelocateToVss count as non-mixed, and the same
                                // RestoreAlterLoc instance is stored for every such item.
                                _sqlRestoreMap.Add(sqlRestoreItem, form.RestoreAlterLoc);
                            }
                            else // If mixed mode then peel off matching modes and apply independently.
                            {
                                // Mixed modes get a per-item option built from the dialog's
                                // option. Its RelocateFileOpt is then reduced to the single-mode
                                // form that fits this item's backup method.
                                SqlRestoreAlternativeLocation myLocation = new SqlRestoreAlternativeLocation(form.RestoreAlterLoc);

                                // For VssFull rows, the legacy file location list is cleared.
                                // MixedModeNoRelocateToVss keeps its type but turns off
                                // IsRelocateFileLoc. The other three mixed types map to
                                // NoRelocate, RelocateLocal and RelocateCopyLocal. Any other type
                                // is left as it is.
                                if (sqlRestoreItem.BackupMethod == TDPBackupMethod.VssFull)
                                {
                                    myLocation.RelocateFileOpt.FilesLoclst = null;
                                    switch (myLocation.RelocateFileOpt.RelocateType)
                                    {
                                        case SqlRelocateType.MixedModeNoRelocateToVss:
                                            myLocation.RelocateFileOpt.IsRelocateFileLoc = false;
                                            break;
                                        case SqlRelocateType.MixedModeRelocateVssFilesOnly:
                                            myLocation.RelocateFileOpt.RelocateType = SqlRelocateType.NoRelocate;
                                            break;
                                        case SqlRelocateType.MixedModeRelocateVssFilesToSubDir:
                                            myLocation.RelocateFileOpt.RelocateType = SqlRelocateType.RelocateLocal;
                                            break;
                                        case SqlRelocateType.MixedModeCopyRelocateVssFilesOnly:
                                            myLocation.RelocateFileOpt.RelocateType = SqlRelocateType.RelocateCopyLocal;
                                            break;
                                    }
                                }
                                else
                                {
                                    // Non-VSS rows in a mixed selection always get
                                    // NoRelocateToVss.
                                    myLocation.RelocateFileOpt.RelocateType = SqlRelocateType.NoRelocateToVss;
                                }

                                _sqlRestoreMap.Add(sqlRestoreItem, myLocation);
                            }
                        }
                    }

                    // Bring up the Restore Gui only if user clicked on Restore button
                    if (form.SubmitRestore)
                    {
                        // On the database panel, a point-in-time option from the dialog leads to
                        // the PIT restore workflow, and otherwise to the plain restore. On the
                        // file panel, _restoreType is set to FullItem before the group file
                        // restore is called.
                        if (panelDatabaseView.Visible)
                        {
                            if (form.RestorePITOpt != null)
                            {
                                // A PIT was selected, go thru PIT Restore DB workflow
                                HandleDatabaseRestore("Restore-SqlBackupPIT",
                                                      form.RestorePITOpt);
                            }
                            else
                            {
                                Restore("Restore-SqlBackup");
                            }
                        }
                        else
                        {
                            _restoreType = RestoreType.FullItem;
                            RestoreGroupFiles("Restore");
                        }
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
        /// Starts from true and turns false at the first row that fails a check. An empty selection
        /// therefore returns true.
        /// </summary>
        private bool AllSelectedItemsAreMounted()
        {
            bool result = true;

            SqlRestoreItem sqlRestoreItem = null;
            foreach (DataGridViewRow r in sqlRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    // A row fails if it is not a SqlRestoreItem, has no MountedAs text, or is
                    // still mounting or unmounting. During a mount, MountedAs holds the Mounting
                    // placeholder, so only the progress flag keeps such a row from counting as
                    // mounted.
                    if ( (null == sqlRestoreItem) ||
                        (null == sqlRestoreItem.MountedAs) ||
                        (0 >= sqlRestoreItem.MountedAs.Length) ||
                        (sqlRestoreItem.MountOrUnmountInProgress == true) )
                    {
                        result = false;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A row that throws is traced and skipped, leaving the result unchanged for
                    // that row.
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true at the first selected row with non-empty MountedAs. An empty selection
        /// gives false. The progress flag is not checked, so a row showing the Mounting placeholder
        /// also counts.
        /// </summary>
        private bool OneOrMoreSelectedItemsAreMounted()
        {
            bool result = false;

            SqlRestoreItem sqlRestoreItem = null;
            foreach (DataGridViewRow r in sqlRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    if ((null != sqlRestoreItem) &&
                        (null != sqlRestoreItem.MountedAs) &&
                        (0 < sqlRestoreItem.MountedAs.Length) )
                    {
                        result = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }

            return result;
        }

        /// <summary>
        /// Reports mounted only when exactly one row is selected. With zero or several rows
        /// selected, it returns false.
        /// </summary>
        private bool SelectedItemIsMounted()
        {
            bool result = false;
            
            // Only careful if one item is selected
            if (1 == sqlRestoreItemDataGridView.SelectedRows.Count)
            {
                result = OneOrMoreSelectedItemsAreMounted();
            }

            return result;
        }

        /// <summary>
        /// Like SelectedItemIsMounted, it answers only for a single selection. It returns that
        /// row's MountOrUnmountInProgress flag, and false otherwise.
        /// </summary>
        private bool SelectedItemIsMountingOrUnmounting()
        {
            bool result = false;

            SqlRestoreItem sqlRestoreItem = null;

            // Only careful if one item is selected
            if (1 == sqlRestoreItemDataGridView.SelectedRows.Count)
            {
                try
                {
                    DataGridViewRow r = sqlRestoreItemDataGridView.SelectedRows[0];
                   
                    sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    if (null != sqlRestoreItem)
                    {
                        result = sqlRestoreItem.MountOrUnmountInProgress;
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }

            return result;
        }

        /// <summary>
        /// Looks at the selected rows in order and stops at the first one with non-empty MountedAs.
        /// The result is true only if that value starts with a backslash.
        /// </summary>
        private bool OneOrMoreSelectedItemsAreMountedOnUNCPath()
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            SqlRestoreItem sqlRestoreItem = null;
            foreach (DataGridViewRow r in sqlRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    if ((null != sqlRestoreItem) &&
                        (null != sqlRestoreItem.MountedAs) &&
                        (0 < sqlRestoreItem.MountedAs.Length) )
                    {
                        // Check if mount point is UNC path
                        if (sqlRestoreItem.MountedAs[0] == '\\')
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Mount point {0} is a UNC path",
                                sqlRestoreItem.MountedAs);
                            result = true;
                        }

                        // The loop ends at the first mounted row whatever its path. Example: if
                        // the first mounted row shows "X:" and a later one a path starting with
                        // "\\", the result is false.
                        break;
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Offers Unmount only when AllSelectedItemsAreMounted passes and the first mounted
        /// selected row is not on a backslash-prefixed path. With no rows selected, both checks
        /// pass and the result is true.
        /// </summary>
        private bool ShowUnmountAction()
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            // Check if an item is selected
            if (AllSelectedItemsAreMounted())
            {
                Tm.TraceInformation(Tm.TraceFm, "Check if all selected Items are mounted -> Good");
                result = true;
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "All selected items are not mounted, " +
                    "will not enable Unmount action button");
            }

            // Do not offer unmount when one of the drives is a UNC path
            if (result == true &&
                !OneOrMoreSelectedItemsAreMountedOnUNCPath())
            {
                Tm.TraceInformation(Tm.TraceFm, "Check if any selected item is mounting " +
                    "or unmounting -> Good");
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "At least 1 selected item is mounted to " +
                    "a UNC path, will not enable Unmount action button");
                result = false;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Explore needs four checks in turn. There must be exactly one selected row, that row must
        /// be mounted and not mounting or unmounting, and its mount point must not start with a
        /// backslash. Each later check runs only while the result is still true.
        /// </summary>
        private bool ShowExploreAction()
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            // Check if only 1 item is selected
            if (1 == sqlRestoreItemDataGridView.SelectedRows.Count)
            {
                Tm.TraceInformation(Tm.TraceFm, "Check for only 1 row selected -> Good");
                result = true;
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "More than 1 row selected, " +
                    "will not enable Explore action button");
            }

            // Check if an item is mounted
            if (result == true &&
                SelectedItemIsMounted())
            {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item is mounted -> Good");
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is not mounted, " +
                    "will not enable Explore action button");
                result = false;
            }

            // Check if an item is not mounting or unmounting
            if (result == true &&
                !SelectedItemIsMountingOrUnmounting())
            {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item is " +
                    "mounting or unmounting -> Good");
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is mounting or unmounting, " +
                    "will not enable Explore action button");
                result = false;
            }

            //If mount point is a UNC path, Disable explore action button.
            if (result == true &&
                !OneOrMoreSelectedItemsAreMountedOnUNCPath())
            {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item mounted to " +
                    "a UNC path -> Good");
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is to a UNC path, " +
                    "will not enable Explore action button");
                result = false;
            }


            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Collects the bound ISqlRestoreItem of each selected row, in SelectedRows order. Rows
        /// bound to anything else are skipped, and a row that throws is traced and left out rather
        /// than ending the whole collection.
        /// </summary>
        private List<ISqlRestoreItem> GetSelectedBackups()
        {
            List<ISqlRestoreItem> result = new List<ISqlRestoreItem>();

            try
            {
                ISqlRestoreItem sqlRestoreItem = null;
                foreach (DataGridViewRow r in sqlRestoreItemDataGridView.SelectedRows)
                {
                    try
                    {
                        sqlRestoreItem = r.DataBoundItem as ISqlRestoreItem;

                        if (null != sqlRestoreItem)
                        {
                            result.Add(sqlRestoreItem);
                        }
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return result;
        }

        /// <summary>
        /// Builds a single-item mount request, where the backup name becomes the MountItem name,
        /// the target becomes its value and the object id is carried along. PIT date and time are
        /// cleared. The request is then submitted as a Mount-DpSqlBackup task.
        /// </summary>
        private void Mount(string backup, string mountAs, string objectId, string serverName)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                ISqlContext sqlContext = new SqlContext
                                            {
                                                QueryNodeType = _tsmNodeType,
                                                FromServer = serverName,
                                                PITDate = null,
                                                PITTime = null,
                                                TraceFile = Settings.Default.SqlTraceEnableDp ? Files.TraceFileSql.Quoted() : null,
                                                TraceFlags = Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags.Quoted() : null,
                                                MountItemList = new List<IMountItem>() { new MountItem() { Name = backup, Value = mountAs, ObjectId = objectId } },
                                                ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                                                TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
                                            };

                // Credentials are set on the context here, and MountBackgroundWork sets them again
                // when the task runs.
                if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                {
                    sqlContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                    sqlContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                }

                SqlData myData = new SqlData
                {
                    Context = sqlContext,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>()
                };

                // MountBackgroundWork performs the mount, MountUpdateUI rebinds the grid, and
                // MountBackgroundWorkComplete clears the progress state. SubmitToScheduleWizard
                // mirrors _runScheduled.
                WorkloadTask task = new WorkloadTask
                                        {
                                            Name = "Mount-DpSqlBackup",
                                            MyData = myData,
                                            Description = FmString.MountBackup,
                                            BackgroundWork = MountBackgroundWork,
                                            UpdateUI = MountUpdateUI,
                                            BackgroundWorkComplete = MountBackgroundWorkComplete,
                                            SubmitToScheduleWizard = _runScheduled
                                        };

                // In scheduled mode, the manager is called right away with GetCommandOnly set to
                // true. In interactive mode, GetCommandOnly stays at its default and the mount
                // happens only in the background step.
                if (_runScheduled)
                {
                    ICapabilityManagerSql sqlManager = CapabilityManagerSqlFactory.Create();
                    sqlManager.TraceMMC = TraceCallback;
                    sqlContext.GetCommandOnly = true;
                    sqlManager.MountSqlBackup(sqlContext);
                }

                // The task is submitted in both modes, and the display is repopulated right after
                // submission.
                WorkloadTaskManager.SubmitTask(task);
                PopulateDisplay(false);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Shows FormMount with the mount points already in use and, for a remote node, its
        /// credential and computer name. On OK, it mounts the first selected row to the chosen
        /// target.
        /// </summary>
        private void MountBackup()
        {
            try
            {
                FormMount formMount = new FormMount();
                formMount.MountPointsInUse = GetMountPointsInUse();

                if (MyComputerScopeNode != null
                    && !MyComputerScopeNode.IsLocalComputerNode)
                {
                    formMount.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);

                    formMount.Computer = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                }

                DialogResult shouldMount = formMount.ShowDialog();
                // Only SelectedRows[0] is used, even when several rows are selected.
                if ((DialogResult.OK == shouldMount) &&
                    sqlRestoreItemDataGridView.SelectedRows.Count > 0)
                {
                    DataGridViewRow r = sqlRestoreItemDataGridView.SelectedRows[0];

                    SqlRestoreItem sqlRestoreItem = r.DataBoundItem as SqlRestoreItem;

                    // Nothing happens unless the row is a SqlRestoreItem with a name and the
                    // dialog returned a non-empty mount target.
                    if (sqlRestoreItem != null &&
                        (false == string.IsNullOrEmpty(sqlRestoreItem.Name)) &&
                        (false == string.IsNullOrEmpty(formMount.MountAsItem)))
                    {
                        string mountAs = formMount.MountAsItem;
                        // The placeholder text and progress flag make AllSelectedItemsAreMounted
                        // fail and SelectedItemIsMountingOrUnmounting return true. Unmount and
                        // Explore therefore stay off until MountBackgroundWorkComplete clears the
                        // flag.
                        sqlRestoreItem.MountedAs = FmString.Mounting;
                        sqlRestoreItem.MountOrUnmountInProgress = true;

                        //explicitly call UpdateActionMenus() and dataGridview.Refresh() because next function will return before updating DGV.
                        UpdateActionMenus();
                        sqlRestoreItemDataGridView.Refresh();
                        // The row's SqlServerName becomes the FromServer of the mount context.
                        Mount(sqlRestoreItem.Name, mountAs, sqlRestoreItem.ObjectId, sqlRestoreItem.SqlServerName);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Assigned as BackgroundWork for mount tasks. It reads the context back from task.MyData,
        /// fills in a missing password callback and remote credentials, and calls MountSqlBackup.
        /// Failures are traced, and the same task is returned.
        /// </summary>
        public WorkloadTask MountBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            
            try
            {
                // Create the DP Capability Manager
                ICapabilityManagerSql sqlManager = CapabilityManagerSqlFactory.Create();
                sqlManager.TraceMMC = TraceCallback;

                SqlData myData = task.MyData as SqlData;
                ISqlContext sqlContext = myData.Context;

                if (sqlContext.TsmPwdCallbackFunc == null)
                {
                    sqlContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                }

                if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                {
                    sqlContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                    sqlContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                }

                sqlManager.MountSqlBackup(sqlContext);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            
            Tm.TraceReturn(Tm.TraceFm);
            
            return task;
        }

        /// <summary>
        /// Assigned as the mount task's UpdateUI step. It points the grid's binding source at
        /// _restoreItems when QueryDpNode returns true, and at _alwaysonRestoreItems otherwise.
        /// </summary>
        public void MountUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (QueryDpNode())
                {
                    sqlRestoreItemBindingSource.DataSource = _restoreItems;
                }
                else
                {
                    sqlRestoreItemBindingSource.DataSource = _alwaysonRestoreItems;
                }                
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Completion order matters: the progress flag is cleared and status fields updated before
        /// UpdateActionMenus. This lets the menu predicates see the row's final mount state.
        /// </summary>
        public WorkloadTask MountBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                ClearMountOrUnmountInProgress(task);
                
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
        /// Scans every grid row, not just the selection, and returns each non-empty MountedAs value
        /// in invariant lower case. Rows that are still mounting contribute the placeholder text,
        /// and duplicate values are kept.
        /// </summary>
        private List<string> GetMountPointsInUse()
        {
            List<string> result = new List<string>();

            try
            {
                ISqlRestoreItem sqlRestoreItem = null;
                foreach (DataGridViewRow r in sqlRestoreItemDataGridView.Rows)
                {
                    try
                    {
                        sqlRestoreItem = r.DataBoundItem as ISqlRestoreItem;

                        if ((null != sqlRestoreItem) &&
                            (null != sqlRestoreItem.MountedAs) &&
                            (0 < sqlRestoreItem.MountedAs.Length) )
                        {
                            // For proper comparison, set to lower case
                            result.Add(sqlRestoreItem.MountedAs.ToLowerInvariant());
                        }
                    }
                    catch (Exception e)
                    {
                        // A row that throws is traced and skipped, so the returned list may be
                        // partial.
                        Tm.TraceException(Tm.TraceFm, e);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return result;
        }
    }
}
