/*
 * Loads backup file-location and filegroup details for one SQL restore item on demand through a
 * background workload task, and switches the restore list between Dp and AlwaysOn node backups.
 * PopulateFileInfo shows placeholder rows, builds a context for a single item and submits a task.
 * The task's background step queries the SQL capability manager and copies the matching group and
 * file data into the original item. The UI step redraws the group detail view, and the completion
 * step clears the item's in-progress flag. An item's IsPopulatingLocInfo flag, together with its
 * BackupFileLoc and BackupGroupInfo fields, is the shared state that stops a query from being
 * repeated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.ManagedCapacity;
using Capability.Contracts.Sql;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.ManagedCapacity;
using Capability.Implementations.Sql;
using Capability.Manager.Exchange;
using Capability.Manager.FileSystem;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Tasks;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Xml;
using Valmebex.Ux.Workloads.SQL.Objects;
using Valmebex.Resources.Messages;
using System.DirectoryServices;
using Microsoft.ManagementConsole;
using System.Management.Automation;
using static Valmebex.Diagnostics.Tracing.Tm;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
	/// <summary>
	///  form used to do sql restore
	/// </summary>
	 public partial class UserSqlRestore : UserControl
	{
        /// <summary>
        /// get File Info
        /// </summary>
        /// <param name="item"></param>
        private void PopulateFileInfo(ISqlRestoreItem item)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // A null item only traces an error and returns, so no task is submitted and no
                // flag is touched.
                if (item == null)
                {
                    Tm.TraceError(TraceFm, -1, "item is null");
                    return;
                }

                //have been populated, and just refresh display
                if (item.BackupFileLoc != null && item.BackupGroupInfo != null)
                {
                    // Both fields are non-null only after an earlier task's SetFileInfo found a
                    // match, so the cached data is redrawn and no new query is made.
                    populateGroupDetailView();
                    return;
                }

                //progress is in progress, don't do it again
                if (item.IsPopulatingLocInfo)
                {
                    // This flag is set after a task is submitted and cleared in
                    // PopulateFileInfoBackgroundWorkComplete, so a repeated call for the same item
                    // while its query runs does nothing.
                    Tm.TraceInformation(TraceFm, "population is in progress!");
                    return;
                }

                //In progress is displayed on filegroupview
                sqlGroupInfoBindingSource.DataSource = new List<SqlGroupInfo> { new SqlGroupInfo { GroupLogicName = FmString.InProgress2 } };
                sqlFileLocBindingSource.DataSource = new List<SqlFileLoc> { new SqlFileLoc { LogicName = FmString.InProgress2 } };

                // The context targets exactly one item: RestoreItems and Components each hold only
                // this item, and bFileInfo requests file information. BackupType is text taken
                // from BACKUPTYPSTRING at the enum's integer value, so the array order must match
                // the enum. The port is looked up from the form's _sqlInstance, not from the item,
                // and is null when no instance matches. Config and option file paths stay empty
                // for a remote computer.
                var context = new SqlContext
                {
                    All = _showAllObjects,
                    SqlInstanceName = item.SqlServerName,
                    Port = GetPortByInstance(_sqlInstance),
                    QueryNodeType = _tsmNodeType,
                    RefreshFilterName = item.Name,
                    Object = item.ObjectId,
                    bFileInfo = true,
                    bFileInfoMountWait = _sqlRestoreOptions.WaitForTapeMountsFileInformation,
                    RestoreItems = new List<ISqlRestoreItem> { item },
                    FromServer = item.SqlServerName,
                    Components = new List<string> { item.Name },
                    BackupType = RestoreCommonSTRING.BACKUPTYPSTRING[(int)item.BackupType],
                    CommandList = new List<string[]>(),
                    ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                    TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
                };

                
                var sqlData = new SqlData
                {
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>()
                };

                // The three delegates make up the pipeline: BackgroundWork runs the query and
                // fills the item, UpdateUI redraws, and BackgroundWorkComplete releases the
                // in-progress flag.
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "Get-SqlBackup",
                    MyData = sqlData,
                    Description = FmString.GetFsBackupDescription,
                    BackgroundWork = PopulateFileInfoBackgroundWork,
                    UpdateUI = PopulateFileInfoUpdateUI,
                    BackgroundWorkComplete = PopulateFileInfoBackgroundWorkComplete,
                };

                WorkloadTaskManager.SubmitTask(task);
                // The flag is set only after SubmitTask returns. If submission throws, the catch
                // skips this line, so the flag stays false and a later call can retry.
                item.IsPopulatingLocInfo = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
        }

        /// <summary>
        /// background job to do the population (for file info)
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public WorkloadTask PopulateFileInfoBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // If MyData is not a SqlData, the cast yields null and the resulting exception is
                // traced by the catch, which leaves the item unfilled.
                var sqlData = task.MyData as SqlData;
                var context = sqlData.Context;
                // The version flag is added here, at run time, rather than when PopulateFileInfo
                // builds the context.
                context.bSql2012OrHigher = _sqlVersion2012;

                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.Create();

                context.commonStatusDelegate = task.CallbackFromUnmanaged;
                // A password callback already present on the context is kept; the task's own check
                // is used only when none is set.
                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                }

                // For a remote scope node, the credential and computer name come from
                // ScopeNodeManager, keyed by the node instance id. For the local node, both stay
                // unset.
                if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                }

                List<ISqlRestoreItem> outItems = null;

                // With a null manager the item keeps its null fields. The completion step still
                // clears its flag, so the next PopulateFileInfo call queries again.
                if (mgr != null)
                {
                    mgr.TraceMMC = TraceCallback;
                    outItems = mgr.GetSqlRestoreItems(context);

                    // A count other than one is only traced. RestoreItems[0] is still used below
                    // and throws on an empty list, which the catch traces.
                    if (context.RestoreItems.Count != 1)
                    {
                        var msg = string.Format("the count of Restore item is {0}, but it should be 1", context.RestoreItems.Count);
                        Tm.TraceError(TraceFm, -1, msg);
                    }

                    // The list is passed by ref, so SetFileInfo matches against whatever list the
                    // filter leaves in outItems.
                    FilterFileInfoForUI(ref outItems);
                    // Results are copied into the item object that PopulateFileInfo received,
                    // which is what its cache check reads on later calls.
                    SetFileInfo(outItems, context.RestoreItems[0]);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
            return task;
        }
        
        /// <summary>
        /// update the status (for file info)
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public WorkloadTask PopulateFileInfoBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // The flag is cleared here rather than in the background step, so even a query
                // that threw releases the guard on the item.
                UpdateTaskStatusFields(task);
                var sqlData = task.MyData as SqlData;
                var context = sqlData.Context;
                context.RestoreItems[0].IsPopulatingLocInfo = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
            return task;
        }

        /// <summary>
        /// update UI (for file info)
        /// </summary>
        /// <param name="task"></param>
        public void PopulateFileInfoUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // Redraws from the fields that SetFileInfo set on the item during the background
                // step.
                populateGroupDetailView();
                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
        }

        /// <summary>
        /// set restore item
        /// </summary>
        /// <param name="outItems"></param>
        /// <param name="oriItem"></param>
        private void SetFileInfo(List<ISqlRestoreItem> outItems, ISqlRestoreItem oriItem)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // Invalid input is only traced and execution continues. A null list or item then
                // throws in the loop, and the catch traces it; an empty list matches nothing.
                if (oriItem == null || outItems == null || outItems.Count <= 0)
                {
                    var msg = string.Format("input parameter is invalid, oriItem is {0}, outItems is {1}", oriItem, outItems);
                    Tm.TraceError(TraceFm, -1, msg);
                }

                foreach (var item in outItems)
                {
                    // A match needs a case-insensitive ObjectId, an equal method and type, and a
                    // case-sensitive equal Name. The first match wins. With no match, the item
                    // keeps null fields and is queried again next time.
                    if (string.Compare(oriItem.ObjectId, item.ObjectId, true) == 0 &&
                        oriItem.BackupMethod == item.BackupMethod &&
                        oriItem.BackupType == item.BackupType &&
                        oriItem.Name == item.Name)
                    {
                        oriItem.BackupGroupInfo = item.BackupGroupInfo;
                        oriItem.BackupFileLoc = item.BackupFileLoc;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
        }

        /// <summary>
        /// toolStripButtonBackups click event, display Dp or ALWAYSON Nodes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButtonBackups_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(TraceFm);
            try
            {
                // The button text serves as the toggle state: showing the Dp text switches to
                // AlwaysOn nodes, and any other text switches back to Dp.
                if (toolStripButtonBackups.Text == FmString.DpBackups)
                {
                    //display ALWAYSON Nodes
                    toolStripButtonBackups.Text = FmString.AlwaysonBackups;
                    _tsmNodeType = RestoreCommonSTRING.ALWAYSONNODE;

                    // Filter settings are re-initialized for whichever panel is visible, because
                    // the node type has just changed.
                    if (panelDatabaseView.Visible)//database view
                    {
                        InitializeFilterSettingsDatabaseView();
                    }
                    else//file view
                    {
                        InitializeFilterSettingsFilesView();
                    }

                    //display inactive/active backup
                    if (toolStripButtonShowBackups.Text == FmString.AllBackups)
                    {
                        toolStripStatusLabel.Text = string.Empty;
                        _showAlwaysonAllObjects = true;
                        //see whether backup querying has cached or not
                        if (!_alwaysonBackupQueryAllCached)
                        {
                            if (!Properties.Settings.Default.SqlDisableAutoRefresh)
                            {
                                HandleAction("Refresh");
                            }
                            _alwaysonBackupQueryAllCached = true;
                        }
                    }
                    else
                    {
                        toolStripStatusLabel.Text = string.Empty;
                        _showAlwaysonAllObjects = false;
                        // In active-backups mode the cache flag is never set, so every switch
                        // refreshes until an all-backups query has been cached.
                        if (!_alwaysonBackupQueryAllCached && !Properties.Settings.Default.SqlDisableAutoRefresh)
                        {
                            HandleAction("Refresh");
                        }
                    }

                    // Rebinding happens after _tsmNodeType changes, so QueryDpNode selects the
                    // collection for the new node type.
                    RefreshDataGridViewBindingItems(toolStripTextBoxSearch.Text);
                    HandleDisplayActiveOrAll();
                    toolStripStatusLabel.Text = GetStatusMessage();
                }
                else
                {
                    //display Dp Nodes
                    toolStripButtonBackups.Text = FmString.DpBackups;
                    // This mirrors the AlwaysOn branch, using _showAllObjects and
                    // _backupQueryAllCached instead of the AlwaysOn flags.
                    _tsmNodeType = RestoreCommonSTRING.DPNODE;
                    if (panelDatabaseView.Visible)//database view
                    {
                        InitializeFilterSettingsDatabaseView();
                    }
                    else//file view
                    {
                        InitializeFilterSettingsFilesView();
                    }

                    //display inactive/active backup
                    if (toolStripButtonShowBackups.Text == FmString.AllBackups)
                    {
                        toolStripStatusLabel.Text = string.Empty;
                        _showAllObjects = true;
                        //see whether backup querying has cached or not
                        if (!_backupQueryAllCached)
                        {
                            if (!Properties.Settings.Default.SqlDisableAutoRefresh)
                            {
                                HandleAction("Refresh");
                            }
                            _backupQueryAllCached = true;
                        }
                    }
                    else
                    {
                        toolStripStatusLabel.Text = string.Empty;
                        _showAllObjects = false;
                        if (!_backupQueryAllCached && !Properties.Settings.Default.SqlDisableAutoRefresh)
                        {
                            HandleAction("Refresh");
                        }
                    }

                    RefreshDataGridViewBindingItems(toolStripTextBoxSearch.Text);
                    HandleDisplayActiveOrAll();
                    toolStripStatusLabel.Text = GetStatusMessage();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            Tm.TraceReturn(TraceFm);
        }

        /// <summary>
        /// whether current node is Dp node
        /// </summary>
        /// <returns></returns>
        private bool QueryDpNode()
        {
            // Without the 2012-or-higher flag, the Dp collection is always chosen, whatever
            // _tsmNodeType holds.
            if (!_sqlVersion2012 || _tsmNodeType == RestoreCommonSTRING.DPNODE)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Refresh DataGridView BindingItems,which matches filter
        /// </summary>
        private void RefreshDataGridViewBindingItems(string searchFilter)
        {
            if (QueryDpNode())//Dp Nodes
            {
                // Both collections are searched on Name with the same filter text; QueryDpNode
                // decides which one is bound to the grid.
                _restoreItems.SearchProperty = "Name";
                _restoreItems.SearchFilter = searchFilter;
                sqlRestoreItemBindingSource.DataSource = _restoreItems;
            }
            else//ALWAYSON Nodes
            {
                _alwaysonRestoreItems.SearchProperty = "Name";
                _alwaysonRestoreItems.SearchFilter = searchFilter;
                sqlRestoreItemBindingSource.DataSource = _alwaysonRestoreItems;
            }
        }

        /// <summary>
        /// Get dblist from Restore Restore name
        /// </summary>
        /// <param name="RestoreName"></param>
        /// <returns></returns>
        private List<string> GetDBListFromRestoreName(string RestoreName)
        {
            string name = RestoreName;
            List<string> dblist = new List<string>();
            // Splitting on commas and parentheses and keeping even positions turns "db1(a),db2(b)"
            // into db1, a, db2, b and keeps db1 and db2. "a,b" without parentheses yields only
            // "a". A name without a comma, such as "db1(a)", is returned whole.
            if (RestoreName.Contains(","))
            {
                string[] spliters = { ",", "(", ")" };
                var namelist = RestoreName.Split(spliters, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                foreach (string item in namelist)
                {
                    if (i % 2 == 0)
                    {
                        dblist.Add(item);
                    }
                    i++;
                }
            }
            else
            {
                dblist.Add(name);
            }
            return dblist;
        }

        /// <summary>
        /// selection changed event for databaseview listview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewVeBackup_SelectionChanged(object sender, EventArgs e)
        {
            Tm.TraceEnter(TraceFm);
            // Selection changes are ignored unless the VE restore panel is showing.
            if (panelVeRestoreView.Visible)
            {
                HandleSelectionChanged();
            }
            Tm.TraceReturn(TraceFm);
        }

        /// <summary>
        /// selection changed event for backupdatabaseview listview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewVeBackupDatabases_SelectionChanged(object sender, EventArgs e)
        {
            Tm.TraceEnter(TraceFm);
            // Uses the same rule as the backup grid: the shared HandleSelectionChanged runs only
            // while the VE restore panel is visible.
            if (panelVeRestoreView.Visible)
            {
                HandleSelectionChanged();
            }
            Tm.TraceReturn(TraceFm);
        }

        private void veDatabasesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Panels are swapped and the display repopulated only when the VE view is not already
            // showing. The setting below is saved either way.
            if (!panelVeRestoreView.Visible)
            {
                panelDatabaseView.Visible = false;
                panelFileView.Visible = false;
                panelVeRestoreView.Visible = true;
                panelVeRestoreView.Dock = DockStyle.Fill;
                PopulateDisplay(true);//update UI
            }

            // The clicked menu item's name is saved as SqlRestoreState, so this handler must be
            // attached to a ToolStripMenuItem; otherwise item is null and the next line throws.
            var item = sender as ToolStripMenuItem;
            Properties.Settings.Default.SqlRestoreState = item.Name;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// get upper case instance string
        /// </summary>
        /// <returns></returns>
        private List<string> getUpperInstanceList()
        {
            // Returns full instance names upper-cased, in the order the manager lists them.
            List<string> list = new List<string>();
            foreach (var i in _sqlMgr.ServerInstances)
            {
                var instance = i.FullInstanceName;
                list.Add(instance.ToUpper());
            }
            return list;
        }

        /// <summary>
        /// get port by sql instance
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <returns></returns>
        private string GetPortByInstance(string sqlInstance)
        {
            string result = null;
            try
            {
                foreach (var i in _sqlMgr.ServerInstances)
                {
                    // Equals is a case-sensitive exact match, unlike the upper-cased list above.
                    // No match, or an exception, returns null.
                    if (i.FullInstanceName.Equals(sqlInstance))
                    {
                        result = i.InstanceTcpPort;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return result;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, then lets
            // the base control release its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
