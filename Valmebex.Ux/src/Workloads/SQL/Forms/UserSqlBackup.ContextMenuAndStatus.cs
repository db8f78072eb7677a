/*
 * Builds the right-click menu for the SQL backup control's database and file grids, turns menu
 * clicks into HandleAction command strings, and turns a finished task's SQL status into result and
 * message text. It also adds trace options to backup arguments, locks or unlocks backup options to
 * match the chosen method and destination, and drives the task status labels from a progress
 * observer. The menu builder and UpdateOptions share _backupMethod and _backupDestination, and the
 * menu builder can overwrite both fields. _cmsCancel is set by EnableCancel and cleared by
 * DisableCancel, and CancelTaskHandler cancels through whatever it holds at that moment. The
 * right-click MouseUp handlers select the clicked row before rebuilding the menu, so the menu
 * reflects the new selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Models;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Properties;
using Valmebex.Tasks;
using Capability.Contracts;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Sql;
using Capability.Implementations.FileSystem;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.SQL.Forms;
using Valmebex.Ux.Workloads.SQL.Objects;

using Dp.Client;
using Valmebex.Ux;


namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlBackup : UserControl
    {
        /// <summary>
        /// Rebuilds the whole menu on every opening. Its content depends on which panel is visible,
        /// how many rows are selected, the method and destination fields, and the TSM flag. Any
        /// exception is passed to Tm.TraceException and is not rethrown, so the menu can end up
        /// with only the items added before the failure.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Clearing first keeps items and Click subscriptions from earlier openings, or
                // from the other panel, from piling up, because every item below is created fresh.
                contextMenuStrip1.Items.Clear();

                ToolStripMenuItem item = null;

                // While a refresh is running nothing is added and e.Cancel is left as it arrived.
                if (!RefreshInProgress())
                {
                    CheckServerConfig();
                    if (panelDbView.Visible)
                    {
                        // These selection flags are computed once per opening and only affect the
                        // Enabled state of the differential and log items.
                        List<ISqlBackupItem> seletedRows = GetDbViewSeletedRowsInfo();
                        bool dbWithTruncateLogOnCheckpointSelected = DbWithTruncateLogOnCheckpointSelected();
                        bool masterDbSelected = MasterDbSelected();
                        bool secondaryDbSelected = SecondaryDbSelected();
                        int count = seletedRows.Count;

                        // This is read before the requestor check below can reset _backupMethod.
                        // On that opening the differential and log items therefore use the method
                        // as it stood when the menu began to open.
                        bool isLegacyMethod = _backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase);

                        if (count > 0)
                        {
                            #region backup method & backup destination
                            // The method and destination parents are always built when rows are
                            // selected, but they are added to the menu only in the branch below.
                            string backupMethodText = string.Format(FmString.BackupMethod + ": {0}", _backupMethod);
                            ToolStripMenuItem backupMethodMenuItem = new ToolStripMenuItem(backupMethodText);

                            string backupDestinationText = string.Format(FmString.BackupDestination + ": {0}", _backupDestination);
                            ToolStripMenuItem backupDestinationMenuItem = new ToolStripMenuItem(backupDestinationText);

                            // The method and destination submenus are offered only when not
                            // connected to the Fcm server. Otherwise the two parent items are
                            // discarded, and _backupMethod and _backupDestination are not touched
                            // here.
                            if (!_oem.IsConnectedToFcmServer)
                            {
                                // For VSS
                                ToolStripMenuItem vssItem = new ToolStripMenuItem("VSS");
                                // Each check mark is derived from the current field by a
                                // case-insensitive comparison, so a field holding any other value
                                // leaves every choice in that group unchecked.
                                vssItem.CheckOnClick = true;
                                vssItem.Checked = _backupMethod.Equals("VSS", StringComparison.InvariantCultureIgnoreCase);
                                vssItem.Click += vssItem_Click;

                                ToolStripMenuItem legacyItem = new ToolStripMenuItem("Legacy");
                                legacyItem.CheckOnClick = true;
                                legacyItem.Checked = _backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase);
                                legacyItem.Click += legacyItem_Click;

                                backupMethodMenuItem.DropDownItems.Add(vssItem);
                                backupMethodMenuItem.DropDownItems.Add(legacyItem);

                                // For Backup Destination  Local
                                ToolStripMenuItem localItem = new ToolStripMenuItem("Local");
                                localItem.CheckOnClick = true;
                                localItem.Checked = _backupDestination.Equals("Local", StringComparison.InvariantCultureIgnoreCase);
                                localItem.Click += localItem_Click;

                                ToolStripMenuItem tsmItem = new ToolStripMenuItem("TSM");
                                tsmItem.CheckOnClick = true;
                                tsmItem.Checked = _backupDestination.Equals("TSM", StringComparison.InvariantCultureIgnoreCase);
                                tsmItem.Click += tsmItem_Click;

                                ToolStripMenuItem bothItem = new ToolStripMenuItem("Both");
                                bothItem.CheckOnClick = true;
                                bothItem.Checked = _backupDestination.Equals("Both", StringComparison.InvariantCultureIgnoreCase);
                                bothItem.Click += bothItem_Click;

                                backupDestinationMenuItem.DropDownItems.Add(localItem);
                                backupDestinationMenuItem.DropDownItems.Add(tsmItem);
                                backupDestinationMenuItem.DropDownItems.Add(bothItem);

                                // Without the VSS requestor only "Legacy" and "TSM" stay enabled,
                                // and the fields are forced to those values so UpdateOptions and
                                // later openings see them. legacyItem.Checked was set above from
                                // the old value, so it may show unchecked on this opening.
                                if (!_vssRequestorManager.IsInstalled)
                                {
                                    vssItem.Enabled = false;
                                    vssItem.Checked = false;

                                    localItem.Enabled = false;
                                    localItem.Checked = false;

                                    bothItem.Enabled = false;
                                    bothItem.Checked = false;

                                    _backupMethod = "Legacy";
                                    _backupDestination = "TSM";
                                }
                                else if (!_oem.FcmLicenseInstalled)
                                {
                                    localItem.Enabled = false;
                                    localItem.Checked = false;

                                    bothItem.Enabled = false;
                                    bothItem.Checked = false;
                                }
                                contextMenuStrip1.Items.Add(backupMethodMenuItem);
                                contextMenuStrip1.Items.Add(backupDestinationMenuItem);
                            }
                            #endregion backup method & backup destination


                            #region FullBackup
                            // Full backup and copy full backup are added for any non-empty
                            // selection, whatever the method, destination or selected databases.
                            item = new ToolStripMenuItem();
                            item.Name = "fullBackupToolStripMenuItem";
                            item.Text = FmString.FullBackup;
                            item.Click += fullBackupToolStripMenuItem_Click;

                            contextMenuStrip1.Items.Add(item);
                            #endregion FullBackup


                            #region CopyFullBackup
                            item = new ToolStripMenuItem();
                            item.Name = "copyFullBackupToolStripMenuItem";
                            item.Text = FmString.CopyFullBackup;
                            item.Click +=  copyFullBackupToolStripMenuItem_Click;
                            item.Enabled = true;

                            contextMenuStrip1.Items.Add(item);
                            #endregion CopyFullBackup


                            #region DifferentialBackupToTSM
                            // The differential item is enabled only under the Legacy method with
                            // neither master nor a secondary database in the selection. For
                            // example, Legacy with master and one user database selected leaves it
                            // disabled.
                            if (_isTsmConfigured)
                            {
                                item = new ToolStripMenuItem();
                                item.Name = "differentialBackupToTsmToolStripMenuItem";
                                item.Text = string.Format(FmString.DifferentialBackupToTsm, "TSM");
                                item.Click += differentialBackupToTsmToolStripMenuItem_Click;
                                item.Enabled = (isLegacyMethod && !masterDbSelected && !secondaryDbSelected);

                                contextMenuStrip1.Items.Add(item);
                            }
                            #endregion DifferentialBackupToTSM


                            #region LogBackupToTSM
                            // The log item also needs the Legacy method and no master, but it
                            // checks for a truncate-log-on-checkpoint database instead of a
                            // secondary one.
                            if (_isTsmConfigured)
                            {
                                item = new ToolStripMenuItem();
                                item.Name = "logBackupToTsmToolStripMenuItem";
                                item.Text = string.Format(FmString.LogBackupToTsm, "TSM");
                                item.Click += logBackupToTsmToolStripMenuItem_Click;
                                item.Enabled = (isLegacyMethod && !masterDbSelected && !dbWithTruncateLogOnCheckpointSelected);

                                contextMenuStrip1.Items.Add(item);
                            }
                            #endregion LogBackupToTSM
                        }
                        else
                        {
                            // With nothing selected, the only item is this disabled placeholder.
                            item = new ToolStripMenuItem();
                            item.Name = "NoItemSelectedToolStripMenuItem";
                            item.Text = FmString.NoItemSelected;
                            item.Enabled = false;

                            contextMenuStrip1.Items.Add(item);
                        }
                    }
                    else
                        if (panelFileView.Visible)
                        {
                            // In the file view the three TSM items need both a configured TSM and
                            // at least one selected row.
                            List<ISqlBackupItemGroupFile> seletedRows = GetFileViewSeletedRowsInfo();
                            int count = seletedRows.Count;

                            if (_isTsmConfigured && count > 0)
                            {
                                #region GroupBackupToTSM
                                item = new ToolStripMenuItem();
                                item.Name = "groupBackupToTsmToolStripMenuItem";
                                item.Text = string.Format(FmString.GroupBackupToTsm, "TSM");
                                item.Click += groupBackupToTsmToolStripMenuItem_Click;
                                item.Enabled = true;

                                contextMenuStrip1.Items.Add(item);

                                #endregion GroupBackupToTSM


                                #region FileBackupToTSM
                                item = new ToolStripMenuItem();
                                item.Name = "fileBackupToTsmToolStripMenuItem";
                                item.Text = string.Format(FmString.FileBackupToTsm, "TSM");
                                item.Click += fileBackupToTsmToolStripMenuItem_Click;
                                item.Enabled = true;

                                contextMenuStrip1.Items.Add(item);
                                #endregion FileBackupToTSM


                                #region SetBackupToTSM
                                item = new ToolStripMenuItem();
                                item.Name = "setBackupToTsmToolStripMenuItem";
                                item.Text = string.Format(FmString.SetBackupToTsm, "TSM");
                                item.Click += setBackupToTsmToolStripMenuItem_Click;
                                item.Enabled = true;

                                contextMenuStrip1.Items.Add(item);
                                #endregion SetBackupToTSM
                            }
                            else
                            {
                                // This placeholder also appears when rows are selected but TSM is
                                // not configured, so its text does not always match the cause.
                                item = new ToolStripMenuItem();
                                item.Name = "NoItemSelectedToolStripMenuItem";
                                item.Text = FmString.NoItemSelected;
                                item.Enabled = false;

                                contextMenuStrip1.Items.Add(item);
                            }
                        }

                    // This is reached even when neither panel is visible, so the menu may open
                    // empty. When the call comes from a MouseUp handler, this sets a freshly made
                    // args object that no menu reads.
                    e.Cancel = false;
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Each click handler differs only in the command string it passes to HandleAction, so
        /// renaming an action means changing the matching string here.
        /// </summary>
        private void differentialBackupToTsmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("DifferentialBackupToTsm");
        }

        private void logBackupToTsmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("LogBackupToTsm");
        }

        private void groupBackupToTsmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("GroupBackupToTsm");
        }

        private void fileBackupToTsmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("FileBackupToTsm");
        }

        private void setBackupToTsmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("SetBackupToTsm");
        }

        private void fullBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("FullBackup");
        }

        private void copyFullBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("CopyFullBackup");
        }

        /// <summary>
        /// Writes the tree down to three levels below root into a message box. Root text goes on
        /// the first line, then one line per child: the child text plus "|", and for each
        /// grandchild its text plus "||", each great-grandchild text followed by "$", then "||".
        /// For example, child A with grandchild B holding C and D gives "A|B||C$D$||". Deeper
        /// levels are ignored.
        /// </summary>
        private void ShowSelectedItems(TreeNode root)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(root.Text);
            sb.AppendLine();

            for (int i = 0; i < root.Nodes.Count; i++)
            {
                sb.Append(root.Nodes[i].Text);
                sb.Append("|");
                for (int j = 0; j < root.Nodes[i].Nodes.Count; j++)
                {
                    sb.Append(root.Nodes[i].Nodes[j].Text);
                    sb.Append("||");
                    for (int k = 0; k < root.Nodes[i].Nodes[j].Nodes.Count; k++)
                    {
                        sb.Append(root.Nodes[i].Nodes[j].Nodes[k].Text);
                        sb.Append("$");
                    }
                    sb.Append("||");
                }
                sb.AppendLine();
            }

            MessageBox.Show(sb.ToString());
        }

        /// <summary>
        /// called when SQL backup background task completes
        /// </summary>
        /// <returns>WorkloadTask</returns>
        public WorkloadTask BackupSqlBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Expects task.MyData to be SqlData. Any other type gives a null md, and the exception
        /// from reading its Context is caught below, leaving Result and Messages unchanged. A null
        /// context or status also leaves both fields untouched.
        /// </summary>
        private static void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {

                SqlData md = task.MyData as SqlData;
                ISqlContext context = md.Context;

                bool isErrMsg = false;
                bool hasWarnMsg = false;
                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;

                    // The result comes from RC first: 0 maps to Succeeded, 415 to Canceled, and
                    // every other value to Failed. Message scanning below may still change it.
                    switch (status.RC)
                    {
                        case 0:
                            task.Result = FmString.Succeeded;
                            break;
                        case 415:
                            task.Result = FmString.Canceled;
                            break;
                        default:
                            task.Result = FmString.Failed;
                            break;
                    }

                    // Messages are scanned only for runs that were not cancelled. Each message is
                    // first tested against the error pattern, and the first error match ends the
                    // scan and keeps the RC-based result. Otherwise a warning match anywhere turns
                    // the result into Warnings, even when RC was non-zero. For example, RC 8 with
                    // one warning-matching message and no error match gives Warnings rather than
                    // Failed.
                    if (415 != status.RC && status.Messages != null)
                    {
                        for (int i = 0; i < status.Messages.Count; ++i)
                        {
                            if (!isErrMsg)
                            {
                                isErrMsg = _regexMatchErrorMessages.IsMatch(status.Messages[i]);
                                if (isErrMsg)
                                {
                                    break;
                                }
                            }
                            if (!hasWarnMsg)
                            {
                                hasWarnMsg = _regexMatchWarningMessages.IsMatch(status.Messages[i]);
                            }
                        }
                        if (!isErrMsg)
                        {
                            if (hasWarnMsg)
                            {
                                task.Result = FmString.Warnings;
                            }
                        }
                    }

                    // A null list, an empty list, or a single empty string counts as no messages.
                    // The task then gets the stopped text for a 415 cancel and an empty string in
                    // every other case.
                    if (status.Messages == null || status.Messages.Count == 0 || (1 == status.Messages.Count && String.IsNullOrEmpty(status.Messages[0])))
                    {
                        task.Messages = (415 == status.RC) ? FmString.TheTaskWasStopped : String.Empty;
                    }
                    else
                    {
                        // Messages are joined with ", ", the ends are trimmed, and newlines become
                        // spaces. For example, ["a\n", "b"] becomes "a\n, b" and then "a , b"; a
                        // carriage return would be kept.
                        task.Messages = String.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        
        /// <summary>
        /// Add options /TRACEFILE & /TRACEFLAG to arguments list
        /// </summary>
        private void AddSqlTraceOptions(ref List<string> argsList)
        {
            ISqlBackupOptionsInfo optionsInfo = null;
            AddSqlTraceOptions(ref argsList, ref optionsInfo);
        }

        /// <summary>
        /// Add options /TRACEFILE & /TRACEFLAG to SqlBackupOptionsInfo
        /// </summary>
        private void AddSqlTraceOptions(ref ISqlBackupOptionsInfo optionInfo)
        {
            List<string> argsList = null;
            AddSqlTraceOptions(ref argsList, ref optionInfo);
        }

        /// <summary>
        /// Add options /TRACEFILE & /TRACEFLAG to arguments list and SqlBackupOptionsInfo
        /// </summary>
        private void AddSqlTraceOptions(ref List<string> argsList, ref ISqlBackupOptionsInfo optionInfo)
        {
            string traceFile = Settings.Default.SqlTraceEnableDp ?
                StringUtils.Quoted(Files.TraceFileSql) : null;
            string traceFlags = Settings.Default.SqlTraceEnableDp ?
                StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null;

            if (!String.IsNullOrEmpty(traceFile) && !String.IsNullOrWhiteSpace(traceFile))
            {
                if (null != argsList)
                {
                    argsList.Add("/TRACEFILE=" + traceFile);
                }

                if (null != optionInfo)
                {
                    optionInfo.TraceFile = traceFile;
                }
            }
            if (!String.IsNullOrEmpty(traceFlags) && !String.IsNullOrWhiteSpace(traceFlags))
            {
                if (null != argsList)
                {
                    argsList.Add("/TRACEFLAG=" + traceFlags);
                }
                if (null != optionInfo)
                {
                    optionInfo.TraceFlag = traceFlags;
                }
            }

        }

        /// <summary>
        /// Names the columns that are shown blank while a row's state reads as in progress.
        /// </summary>
        private void sqlBackupItemDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            string name1 = "spaceUsedInMBDataGridViewTextBoxColumn";
            string name2 = "logUsedInMBDataGridViewTextBoxColumn";
            string name3 = "compatibilityDataGridViewTextBoxColumn";
            List<string> cellNames = new List<string>(){ name1, name2, name3 };
            ClearCellsDuringProgressMessage(e, cellNames);
        }

        /// <summary>
        /// For the group-file grid only the space-used column is blanked.
        /// </summary>
        private void sqlBackupItemGroupFileDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            string name1 = "spaceUsedInMBDataGridViewTextBoxColumn";
            List<string> cellNames = new List<string>(){ name1 };
            ClearCellsDuringProgressMessage(e, cellNames);
        }

        /// <summary>
        /// Header cells report negative indices and are skipped. Only the displayed value is
        /// replaced; the bound data stays unchanged.
        /// </summary>
        private void ClearCellsDuringProgressMessage(DataGridViewCellFormattingEventArgs e, List<string> cellNames)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            try
            {
                string stateStr = null;
                foreach (string name in cellNames)
                {
                    if (sqlBackupItemDataGridView.Columns[e.ColumnIndex].Name == name)
                    {
                        // The state is read from the first column of the same row. A null cell
                        // value makes ToString throw, which is caught and traced, and the cell
                        // then keeps its value.
                        stateStr = sqlBackupItemDataGridView[0, e.RowIndex].Value.ToString();
                        if (!String.IsNullOrEmpty(stateStr) &&
                            stateStr.Equals(FmString.InProgress2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            e.Value = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Setting ThrowException to false keeps the grid from throwing the data error after it has
        /// been traced.
        /// </summary>
        private void sqlBackupItemDataGridView_DataError(object sender,
           DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            e.ThrowException = false;
        }

        private void sqlBackupItemGroupFileDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            e.ThrowException = false;
        }

        /// <summary>
        /// Mouse Up
        /// </summary>
        private void sqlBackupItemDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                try 
                {
                    DataGridView.HitTestInfo hitInfo = sqlBackupItemDataGridView.HitTest(e.X, e.Y);
                    if (0 <= hitInfo.RowIndex)
                    {
                        if (!sqlBackupItemDataGridView.Rows[hitInfo.RowIndex].Selected)
                        {
                            sqlBackupItemDataGridView.ClearSelection();
                            sqlBackupItemDataGridView.Rows[hitInfo.RowIndex].Selected = true;
                            
                            contextMenuStrip1_Opening(sender, new System.ComponentModel.CancelEventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Works the same way as the database grid handler, but for the group-file grid.
        /// </summary>
        private void sqlBackupItemGroupFileDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                try 
                {
                    DataGridView.HitTestInfo hitInfo = sqlBackupItemGroupFileDataGridView.HitTest(e.X, e.Y);
                    if (0 <= hitInfo.RowIndex)
                    {
                        if (!sqlBackupItemGroupFileDataGridView.Rows[hitInfo.RowIndex].Selected)
                        {
                            sqlBackupItemGroupFileDataGridView.ClearSelection();
                            sqlBackupItemGroupFileDataGridView.Rows[hitInfo.RowIndex].Selected = true;

                            contextMenuStrip1_Opening(sender, new System.ComponentModel.CancelEventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// F5 on key-down or system key-down triggers a refresh. The base method is still called
        /// and its result returned, so F5 is not marked handled here.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_KEYDOWN) || (msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_SYSKEYDOWN))
            {
                // Handle only the F5 key. Others are handled elsewhere.
                if (keyData == Keys.F5)
                {
                    // refresh the current view
                    HandleAction("Refresh");
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        
        /// <summary>
        /// cancel task
        /// </summary>
        public WorkloadTask CancelTaskHandler(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (null != _cmsCancel)
                {
                    _cmsCancel.Cancel();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Only one manager is held. A later call replaces the earlier one, so a cancel reaches
        /// only the most recently enabled run.
        /// </summary>
        private void EnableCancel(ICapabilityManagerSql cms)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmsCancel = cms;
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void DisableCancel()
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmsCancel = null;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// With VSS, five options become read-only and OffLoad depends on the remote node setting
        /// and the destination. With Legacy, those five are unlocked and OffLoad is locked but its
        /// value is not reset. Any other method value changes nothing here, although the grid is
        /// still refreshed.
        /// </summary>
        private void UpdateOptions()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (_backupMethod.Equals("VSS", StringComparison.InvariantCultureIgnoreCase))
            {
                _sqlBackupOptions.setReadonly("Stripes", true);
                _sqlBackupOptions.setReadonly("DiffEstimate", true);
                _sqlBackupOptions.setReadonly("LogEstimate", true);
                _sqlBackupOptions.setReadonly("Truncate", true);
                _sqlBackupOptions.setReadonly("SqlChecksum", true);

                // offload works only if REMOTEDSMAGENTNODE is set in the SQL configuration file
                string remoteHost =
                    DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.REMOTEDSMAGENTNODE);

                // With no remote node configured, offload is switched off and locked, whatever the
                // destination.
                if (string.IsNullOrEmpty(remoteHost))
                {
                    _sqlBackupOptions.OffLoad = false;
                    _sqlBackupOptions.setReadonly("OffLoad", true);
                }
                else
                {
                    // For example, with the destination "Both", OffLoad is editable when the OS
                    // major version is 6 or higher, and is switched off and locked when it is 5.
                    // With "TSM" it is editable whatever the version.
                    bool copyOnly = (Environment.OSVersion.Version.Major >= 6);
                    // offload is only supported when backup destination is TSM, or Both on OS version 6 and later
                    if (_backupDestination.Equals("TSM", StringComparison.InvariantCultureIgnoreCase) ||
                            (copyOnly && _backupDestination.Equals("Both", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _sqlBackupOptions.setReadonly("OffLoad", false);
                    }
                    else
                    {
                        _sqlBackupOptions.OffLoad = false;
                        _sqlBackupOptions.setReadonly("OffLoad", true);
                    }
                }

            }
            else
            {
                if (_backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase))
                {
                    _sqlBackupOptions.setReadonly("Stripes", false);
                    _sqlBackupOptions.setReadonly("DiffEstimate", false);
                    _sqlBackupOptions.setReadonly("LogEstimate", false);
                    _sqlBackupOptions.setReadonly("Truncate", false);
                    _sqlBackupOptions.setReadonly("OffLoad", true);
                    _sqlBackupOptions.setReadonly("SqlChecksum", false);
                }
            }

            // Refreshing makes the property grid redraw the changed read-only states and values.
            propertyGridSqlBackupOptions.Refresh();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Creates a new observer each time it is called and wires its completion, next and error
        /// callbacks to the handlers below. It must run before IncomingStatusObserver is used.
        /// </summary>
        private void SetupStatusHandler()
        {
            // setup incoming observable
            IncomingStatusObserver = new FmObserver<WorkloadTaskProgressInformation>();
            IncomingStatusObserver.OnCompletionHandler = StatusOnCompletionHandler;
            IncomingStatusObserver.OnNextHandler = StatusOnNextHandler;
            IncomingStatusObserver.OnErrorHandler = StatusOnErrorActionHandler;
        }

        /// <summary>
        /// Each assignment raises the matching TextChanged handler below, which updates borders and
        /// the progress bar.
        /// </summary>
        private void StatusOnNextHandler(WorkloadTaskProgressInformation value)
        {
            try
            {
                toolStripTaskStatusLabelName.Text = value.Name;
                toolStripTaskStatusLabelState.Text = value.State;
                toolStripTaskStatusLabelMessages.Text = value.Messages;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Shows or hides all three labels together. The name label's VisibleChanged handler then
        /// updates the progress bar.
        /// </summary>
        public void HandleStatusLabelVisibility(bool value)
        {
            try
            {
                toolStripTaskStatusLabelName.Visible = value;
                toolStripTaskStatusLabelState.Visible = value;
                toolStripTaskStatusLabelMessages.Visible = value;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Clearing the texts makes the TextChanged handlers flatten the borders and hide the
        /// progress bar.
        /// </summary>
        private void StatusOnCompletionHandler()
        {
            try
            {
                toolStripTaskStatusLabelName.Text = String.Empty;
                toolStripTaskStatusLabelState.Text = String.Empty;
                toolStripTaskStatusLabelMessages.Text = String.Empty;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Only the messages label changes, to the full exception text; name and state keep their
        /// last values. Unlike the other handlers, this one has no try block.
        /// </summary>
        private void StatusOnErrorActionHandler(Exception ex)
        {
            if (null != ex)
            {
                toolStripTaskStatusLabelMessages.Text = ex.ToString();
            }
        }

        /// <summary>
        /// The progress bar is shown only while the name label is visible and has non-blank text.
        /// The name label gets a border only when both it and toolStripStatusLabel have text. For
        /// example, a name of "Backup" with an empty status label stays flat.
        /// </summary>
        private void toolStripTaskStatusLabelName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (toolStripTaskStatusLabelName.Visible)
                {
                    if (String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
                    {
                        toolStripTaskProgressBar.Visible = false;
                    }
                    else
                    {
                        toolStripTaskProgressBar.Visible = true;
                    }
                }
                else
                {
                    toolStripTaskProgressBar.Visible = false;
                }

                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
                {
                    if (!String.IsNullOrWhiteSpace(toolStripStatusLabel.Text))
                    {
                        toolStripTaskStatusLabelName.BorderStyle = _borderStyle;
                        toolStripTaskStatusLabelName.BorderSides = _borderSides;
                    }
                    else
                    {
                        toolStripTaskStatusLabelName.BorderStyle = _borderStyleFlat;
                        toolStripTaskStatusLabelName.BorderSides = _borderSidesNone;
                    }
                }
                else
                {
                    toolStripTaskStatusLabelName.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelName.BorderSides = _borderSidesNone;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Applies the same progress-bar rule as the name TextChanged handler, because visibility
        /// is the other condition it depends on.
        /// </summary>
        private void toolStripTaskStatusLabelName_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (toolStripTaskStatusLabelName.Visible)
                {
                    if (String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
                    {
                        toolStripTaskProgressBar.Visible = false;
                    }
                    else
                    {
                        toolStripTaskProgressBar.Visible = true;
                    }
                }
                else
                {
                    toolStripTaskProgressBar.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// The state label gets a border only while it holds non-whitespace text.
        /// </summary>
        private void toolStripTaskStatusLabelState_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelState.Text))
                {
                    toolStripTaskStatusLabelState.BorderStyle = _borderStyle;
                    toolStripTaskStatusLabelState.BorderSides = _borderSides;
                }
                else
                {
                    toolStripTaskStatusLabelState.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelState.BorderSides = _borderSidesNone;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// The messages label uses the same rule: a border only while it holds non-whitespace text.
        /// </summary>
        private void toolStripTaskStatusLabelMessages_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelMessages.Text))
                {
                    toolStripTaskStatusLabelMessages.BorderStyle = _borderStyle;
                    toolStripTaskStatusLabelMessages.BorderSides = _borderSides;
                }
                else
                {
                    toolStripTaskStatusLabelMessages.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelMessages.BorderSides = _borderSidesNone;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns the first entry whose Components contains the key, in list order. A null or
        /// empty list, or no match, gives null, so callers must handle null.
        /// </summary>
        private ISqlBackupOptionsInfo FindSqlBackupOptionsInfo(List<ISqlBackupOptionsInfo> backupOptlst, string key)
        {
            if (null == backupOptlst || 0 == backupOptlst.Count)
            {
                return null;
            }
            foreach (ISqlBackupOptionsInfo sqlOptInfo in backupOptlst)
            {
                if (sqlOptInfo.Components.Contains(key))
                {
                    return sqlOptInfo;
                }
            }

            return null;
        }

        #region SpliterBoxLogic
        /// <summary>
        /// Focuses the owning tool strip first and then the hosted TextBox, so the text box ends up
        /// with keyboard focus.
        /// </summary>
        private void toolStripTextBoxSearch_Click(object sender, EventArgs e)
        {
            toolStripTextBoxSearch.GetCurrentParent().Focus();
            toolStripTextBoxSearch.TextBox.Focus();
        }
        #endregion SpliterBoxLogic
    }
}
