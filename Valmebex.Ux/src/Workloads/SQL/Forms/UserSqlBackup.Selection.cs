/*
 * Builds and reacts to the actions pane of a SQL backup control that shows either a database grid
 * or a group/file grid, whichever panel is visible. Selection is read from the visible grid:
 * helper predicates scan the selected, visible rows of the database grid for master, secondary,
 * bad, disabled or truncate-log-on-checkpoint databases, and AddActionMenuItems uses some of them
 * to enable or disable backup actions. The string tags given to the menu actions come back through
 * HandleAction, which either runs a backup handler or updates the shared _backupMethod and
 * _backupDestination fields and then refreshes menus and options. Select-all and clear-all detach
 * the grid's SelectionChanged handler while looping and call HandleSelectionChanged once at the
 * end. The full-backup path routes on the method and destination pair, and the local snapshot
 * handler packs the selected database names into options, a context and a WorkloadTask that it
 * submits.
 */
using System;
using Microsoft.ManagementConsole;
using System.ComponentModel;
using Valmebex.Ux.Common;
using Valmebex.Ux.Properties;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Common;
using Valmebex.Ux.Views;
using Valmebex.Tasks;
using Valmebex.Wmi;
using Capability.Contracts.Sql;
using Dp.Client;
using Valmebex.Ux.BaseClasses;
using Valmebex.Resources.Messages;
using Valmebex.Resources.Images;
using Capability.Implementations.Sql;
using Capability.Contracts.Common;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using Valmebex.Ux.Workloads.SQL.Objects;
using Capability.Implementations.Exchange;
using Valmebex.Oem;


namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlBackup : UserControl
    {

        #region Methods
        /// <summary>
        /// Returns the selected rows of whichever grid is visible, each as its ToString text
        /// followed by a newline; the database grid skips hidden rows, while the group/file grid
        /// skips rows painted with _noneSelectableRowBackColor instead. If neither panel is visible
        /// or no row qualifies, the result is an empty string. AddActionMenuItems only tests this
        /// text for the no-information placeholder.
        /// </summary>
        private string GetSelectedItemsforBackup()
        {
            StringBuilder strSqlBackupObjects = new StringBuilder();
            // The database panel is tested first, so if both panels report visible, only the
            // database grid is read.
            if (this.panelDbView.Visible)
            {
                foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
                {
                    if (selectedRow.Visible == true)
                    {
                        strSqlBackupObjects.Append(selectedRow.ToString() + "\n");
                    }
                }
            }
            else if (this.panelFileView.Visible)
            {
                foreach (DataGridViewRow selectedRow in sqlBackupItemGroupFileDataGridView.SelectedRows)
                {
                    // In the file view, non-selectable rows are marked only by their background
                    // colour, so that colour comparison is the filter; row visibility is not
                    // tested here.
                    if (selectedRow.DefaultCellStyle.BackColor != _noneSelectableRowBackColor)
                    {
                        strSqlBackupObjects.Append(selectedRow.ToString() + "\n");
                    }
                }
                
            }
            return strSqlBackupObjects.ToString();
        }

        /// <summary>
        /// Reports whether any visible selected row of the database grid is bound to an item whose
        /// DbName equals MASTERDBNAME, compared case-insensitively with the invariant culture. Only
        /// the database grid is scanned, whichever panel is showing.
        /// </summary>
        private bool MasterDbSelected()
        {
            bool isMasterDb = false;
            ISqlBackupItem sqlBackupItem = null;
            foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
            {
                if (selectedRow.Visible == true)
                {
                    // A failure while reading one row is caught and traced, so the scan goes on
                    // with the next row instead of aborting.
                    try
                    {
                        // Rows whose bound object is not an ISqlBackupItem give null here and are
                        // skipped rather than counted.
                        sqlBackupItem = selectedRow.DataBoundItem as ISqlBackupItem;
                        if (sqlBackupItem != null && string.Compare(sqlBackupItem.DbName, MASTERDBNAME, true, CultureInfo.InvariantCulture) == 0)
                        {
                            isMasterDb = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    // Stop at the first match, because further rows cannot change a true result.
                    if (isMasterDb)
                    {
                        break;
                    }
                }
            }

            return isMasterDb;

        }

        /// <summary>
        /// Same scan as MasterDbSelected; true as soon as one visible selected item has
        /// DbIsSecondary set.
        /// </summary>
        private bool SecondaryDbSelected()
        {
            bool isSecondaryDb = false;
            ISqlBackupItem sqlBackupItem = null;
            foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
            {
                if (selectedRow.Visible == true)
                {
                    try
                    {
                        sqlBackupItem = selectedRow.DataBoundItem as ISqlBackupItem;
                        if (sqlBackupItem != null && sqlBackupItem.DbIsSecondary)
                        {
                            isSecondaryDb = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    if (isSecondaryDb)
                    {
                        break;
                    }
                }
            }
            return isSecondaryDb;


        }

        /// <summary>
        /// True when a visible selected item has DbHasBadName set or a SqlReturnCode other than
        /// zero; for example, an item with a good name but return code 1 still counts as bad.
        /// </summary>
        private bool BadDbSelected()
        {
            bool isBadDb = false;
            ISqlBackupItem sqlBackupItem = null;
            foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
            {
                if (selectedRow.Visible == true)
                {
                    try
                    {
                        sqlBackupItem = selectedRow.DataBoundItem as ISqlBackupItem;
                        if (sqlBackupItem != null)
                        {
                            if (sqlBackupItem.DbHasBadName || sqlBackupItem.SqlReturnCode != 0)
                            {
                                isBadDb = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    if (isBadDb)
                    {
                        break;
                    }
                }
            }
            return isBadDb;


        }

        /// <summary>
        /// Same scan pattern; true when any visible selected item has DbIsDisabled set.
        /// </summary>
        private bool DisabledDbSelected()
        {
            bool isDisabledDB = false;
            ISqlBackupItem sqlBackupItem = null;
            foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
            {
                if (selectedRow.Visible == true)
                {
                    try
                    {
                        sqlBackupItem = selectedRow.DataBoundItem as ISqlBackupItem;
                        if (sqlBackupItem != null && sqlBackupItem.DbIsDisabled)
                        {
                            isDisabledDB = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    if (isDisabledDB)
                    {
                        break;
                    }
                }
            }
            return isDisabledDB;
        }


        /// <summary>
        /// Same scan pattern; true when any visible selected item has DbIsTruncateLogOnCheckpoint
        /// set. AddActionMenuItems uses the result to disable log backup.
        /// </summary>
        private bool DbWithTruncateLogOnCheckpointSelected()
        {
            bool isDbWithTruncateLogOnCheckpoint = false;
            ISqlBackupItem sqlBackupItem = null;
            foreach (DataGridViewRow selectedRow in sqlBackupItemDataGridView.SelectedRows)
            {
                if (selectedRow.Visible == true)
                {
                    try
                    {
                        sqlBackupItem = selectedRow.DataBoundItem as ISqlBackupItem;
                        if (sqlBackupItem != null && sqlBackupItem.DbIsTruncateLogOnCheckpoint)
                        {
                            isDbWithTruncateLogOnCheckpoint = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    if (isDbWithTruncateLogOnCheckpoint)
                    {
                        break;
                    }
                }
            }
            return isDbWithTruncateLogOnCheckpoint;


        }

        /// <summary>
        /// Treats the visible grid as still loading when it has no current row or when the first
        /// cell of its current row reads FmString.InProgress2. With neither panel visible it
        /// returns false. Select-all moves the current cell to the first visible row, so after it
        /// this test reads that row.
        /// </summary>
        private bool RefreshInProgress()
        {
            bool isInRefresh = false;
            if (this.panelDbView.Visible)
            {
                DataGridViewRow currentRow = sqlBackupItemDataGridView.CurrentRow;
                if (currentRow == null || currentRow.Cells[0].Value.ToString() == FmString.InProgress2)
                {
                    isInRefresh = true;
                }
            }
            else if (this.panelFileView.Visible)
            {
                DataGridViewRow currentRow = sqlBackupItemGroupFileDataGridView.CurrentRow;
                if (currentRow == null || currentRow.Cells[0].Value.ToString() == FmString.InProgress2)
                {
                    isInRefresh = true;
                }
            }
            return isInRefresh;
        }

        /// <summary>
        /// Rebuilds the actions pane for the current selection from scratch. Actions are added only
        /// when the selection is not the no-information placeholder, no refresh is in progress, and
        /// the database or file panel is visible; the help topic is set in every case. It can also
        /// rewrite _backupMethod and _backupDestination when the options they name are unavailable,
        /// so building the menu changes state that the backup handlers read later.
        /// </summary>
        private void AddActionMenuItems(bool multipleSelected)
        {
            // Starts true; the placeholder and refresh checks below can only turn it off.
            bool enabled = true;
            // Clear the action pane collection
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Clear();

            //Tasks should not be allowed if no check boxes selected/checked or no objects.
            string strSqlBackupObjects = GetSelectedItemsforBackup();            

            // Empty text means no qualifying row, which leaves enabled unchanged at this step.
            if (!string.IsNullOrEmpty(strSqlBackupObjects))
            {
                // Both sides are trimmed and lower-cased with the invariant culture, so the
                // placeholder match ignores case and surrounding whitespace.
                string strSqlBackupObjectsTrim = strSqlBackupObjects.Trim().ToLowerInvariant();

                string noInformation = FmString.NoInformationToDisplay.Trim().ToLowerInvariant();

                if (strSqlBackupObjectsTrim.Contains(noInformation))
                {
                    enabled = false;
                }
            }

            // A grid with no current row or with an in-progress first cell also disables all
            // actions, so nothing is offered while data is still loading.
            if (this.RefreshInProgress())
            {
                enabled = false;
            }

            // Called on every rebuild, before _isTsmConfigured is read below, whether or not
            // actions end up enabled.
            CheckServerConfig();

            // Database-view actions; the three selection predicates are evaluated once here and
            // reused by the enable rules below.
            if (enabled && this.panelDbView.Visible)
            {
                //check whether selected db has an truncateLogOnCheckpoint flag set
                bool isDbWithTruncateLogOnCheckpoint = DbWithTruncateLogOnCheckpointSelected();                

                //... check whether there is a Master Db selected
                bool isMasterDbSelected = MasterDbSelected();

                //... check whether there is a secondary database selected
                bool isSecondaryDbSelected = SecondaryDbSelected();

                
                Microsoft.ManagementConsole.Action action = null;


                // The backup method and destination groups appear only when _isTsmConfigured is
                // true; each item's command string is one of the tags handled in HandleAction.
                if (_isTsmConfigured)
                {
                    // The group caption places the current _backupMethod value after
                    // FmString.BackupMethod and a colon, so the pane shows the active choice
                    // without opening the group.
                    string backupMethodMenu = string.Format(FmString.BackupMethod + ": {0}", _backupMethod);
                    ActionGroup actionGroupBackupMethod = new ActionGroup(backupMethodMenu, FmString.BackupMethodHelp, 30);
                    Microsoft.ManagementConsole.Action actionConfigManBackupMethod;

                    // VSS is offered only when the VSS requestor is installed and a local agent
                    // name is known; it is then checked when the stored method is VSS, ignoring
                    // case.
                    if (_vssRequestorManager.IsInstalled && !string.IsNullOrEmpty(_localDsmAgentName))
                    {
                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("VSS", "VSS", 19, "BACKUPMETHOD_VSS");
                        actionConfigManBackupMethod.Enabled = true;
                        actionConfigManBackupMethod.Checked = _backupMethod.Equals("VSS", StringComparison.InvariantCultureIgnoreCase);

                    }
                    else
                    {
                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("VSS", "VSS", 19, "BACKUPMETHOD_VSS");
                        actionConfigManBackupMethod.Enabled = false;
                        actionConfigManBackupMethod.Checked = false;
                        // Forcing Legacy keeps the stored method consistent with the disabled VSS
                        // item, so the Legacy entry below becomes the checked one and the
                        // differential and log rules see Legacy. Example: a stored method of VSS
                        // on a machine without the requestor becomes Legacy on the next rebuild.
                        _backupMethod = "Legacy";
                    }
                    actionGroupBackupMethod.Items.Add(actionConfigManBackupMethod);

                    // The Legacy item gets no Enabled setting here, so it keeps the Action
                    // default; it is checked only when the method equals Legacy.
                    actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("Legacy", "Legacy", 19, "BACKUPMETHOD_LEGACY");
                    actionConfigManBackupMethod.Checked = _backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase);
                    actionGroupBackupMethod.Items.Add(actionConfigManBackupMethod);

                    this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(actionGroupBackupMethod);

                    // The destination caption is built the same way from _backupDestination.
                    string backupDestinationMenu = string.Format(FmString.BackupDestination + ": {0}", _backupDestination);
                    ActionGroup actionGroupBackupDestination = new ActionGroup(backupDestinationMenu, FmString.BackupDestinationHelp, 30);

                    // Local and Both need the license flag as well as the two VSS conditions; all
                    // three must hold for them to be enabled.
                    if (_oem.FcmLicenseInstalled && _vssRequestorManager.IsInstalled && !string.IsNullOrEmpty(_localDsmAgentName))
                    {
                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL");
                        actionConfigManBackupMethod.Enabled = true;
                        actionConfigManBackupMethod.Checked = _backupDestination.Equals("Local", StringComparison.InvariantCultureIgnoreCase);
                        actionGroupBackupDestination.Items.Add(actionConfigManBackupMethod);

                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH");
                        actionConfigManBackupMethod.Enabled = true;
                        actionConfigManBackupMethod.Checked = _backupDestination.Equals("Both", StringComparison.InvariantCultureIgnoreCase);
                        actionGroupBackupDestination.Items.Add(actionConfigManBackupMethod);
                    }
                    else
                    {
                        // Otherwise both items are still listed, but disabled and unchecked.
                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL");
                        actionConfigManBackupMethod.Enabled = false;
                        actionConfigManBackupMethod.Checked = false;
                        actionGroupBackupDestination.Items.Add(actionConfigManBackupMethod);

                        actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH");
                        actionConfigManBackupMethod.Enabled = false;
                        actionConfigManBackupMethod.Checked = false;
                        actionGroupBackupDestination.Items.Add(actionConfigManBackupMethod);

                        // The stored destination falls back to TSM so it no longer names a
                        // destination whose item is disabled; the TSM item below then shows as
                        // checked.
                        _backupDestination = "TSM";
                    }

                    // The TSM destination is listed whenever TSM is configured and is checked only
                    // when it matches the stored destination.
                    actionConfigManBackupMethod = new Microsoft.ManagementConsole.Action("TSM", "TSM", 19, "BACKUPDESTINATION_TSM");
                    actionConfigManBackupMethod.Checked = _backupDestination.Equals("TSM", StringComparison.InvariantCultureIgnoreCase);
                    actionGroupBackupDestination.Items.Add(actionConfigManBackupMethod);

                    this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(actionGroupBackupDestination);

                    // A separator divides the configuration groups from the backup commands.
                    this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.ActionSeparator());
                }


                //Full backup below
                action = new Microsoft.ManagementConsole.Action(FmString.FullBackup, FmString.FullBackup, 19, "FullBackup");
                // Full and copy-full backups are added whenever actions are enabled in the
                // database view, regardless of TSM configuration or which databases are selected.
                this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(action);

                action = new Microsoft.ManagementConsole.Action(FmString.CopyFullBackup, FmString.CopyFullBackup, 19, "CopyFullBackup");
                action.Enabled = true;
                this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(action);

                // Differential and log backups are offered only when TSM is configured.
                if (_isTsmConfigured)
                {
                    // Differential backup 
                    action = new Microsoft.ManagementConsole.Action(string.Format(FmString.DifferentialBackupToTsm, "TSM"), string.Format(FmString.DifferentialBackupToTsm, "TSM"), 19, "DifferentialBackupToTsm");
                    // Differential is enabled only when no master and no secondary database is
                    // selected and the method is Legacy; for example, selecting master plus one
                    // user database disables it, and so does choosing VSS.
                    action.Enabled = (!isMasterDbSelected && !isSecondaryDbSelected && _backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase));
                    this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(action);

                    // Log backup 
                    action = new Microsoft.ManagementConsole.Action(string.Format(FmString.LogBackupToTsm, "TSM"), string.Format(FmString.LogBackupToTsm, "TSM"), 19, "LogBackupToTsm");
                    // Log backup is enabled only when no selected database has
                    // truncate-log-on-checkpoint set, master is not selected, and the method is
                    // Legacy; secondary databases do not block it.
                    action.Enabled = (!isDbWithTruncateLogOnCheckpoint && !isMasterDbSelected && _backupMethod.Equals("Legacy", StringComparison.InvariantCultureIgnoreCase));
                    this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(action);
                }
            }
            else if (enabled && this.panelFileView.Visible && _isTsmConfigured)
            {
                // File view: the group, file and set backup actions are added only when TSM is
                // configured, with no conditions on individual rows.
                this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(string.Format(FmString.GroupBackupToTsm, "TSM"), string.Format(FmString.GroupBackupToTsm, "TSM"), 19, "GroupBackupToTsm"));
                this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(string.Format(FmString.FileBackupToTsm, "TSM"), string.Format(FmString.FileBackupToTsm, "TSM"), 19, "FileBackupToTsm"));

                this._selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(string.Format(FmString.SetBackupToTsm, "TSM"), string.Format(FmString.SetBackupToTsm, "TSM"), 19, "SetBackupToTsm"));
            }

            // The help topic is assigned even when no actions were added, joining the help file
            // name and the page with '::/'.
            this._selectableItemsFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename()
            + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.sqlFileBackup);
        }


        /// <summary>
        /// Selects every visible row of the visible grid in one pass. The SelectionChanged handler
        /// is detached first so it does not run once per row, then it is reattached and
        /// HandleSelectionChanged is called once to refresh state for the whole selection.
        /// </summary>
        private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.panelDbView.Visible)
                {
                    bool first = false;
                    sqlBackupItemDataGridView.SelectionChanged -= new System.EventHandler(this.sqlBackupItemDataGridView_SelectionChanged);
                    for (int i = 0; i < sqlBackupItemDataGridView.Rows.Count; i++)
                    {
                        if (sqlBackupItemDataGridView.Rows[i].Visible == true)
                        {
                            sqlBackupItemDataGridView.Rows[i].Selected = true;
                            if (!first)
                            {
                                first = true;
                                // The first visible row becomes the current row, which
                                // RefreshInProgress inspects.
                                sqlBackupItemDataGridView.CurrentCell = sqlBackupItemDataGridView.Rows[i].Cells[0];
                            }
                            // The status label is updated when the row index is a multiple of
                            // 100000, so at index 0 and then 100000, 200000 and so on; the index
                            // counts hidden rows too, and a hidden row at such an index gives no
                            // update.
                            if (i % 100000 == 0)
                            {
                                toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                            }
                        }
                    }
                    // The same handler method removed above is reattached before the single
                    // follow-up call.
                    sqlBackupItemDataGridView.SelectionChanged += new System.EventHandler(this.sqlBackupItemDataGridView_SelectionChanged);
                    HandleSelectionChanged();
                }
                else if (this.panelFileView.Visible)
                {
                    bool first = false;
                    sqlBackupItemGroupFileDataGridView.SelectionChanged -= new System.EventHandler(this.sqlBackupItemGroupFileDataGridView_SelectionChanged);
                    for (int i = 0; i < sqlBackupItemGroupFileDataGridView.Rows.Count; i++)
                    {
                        if (sqlBackupItemGroupFileDataGridView.Rows[i].Visible == true)
                        {
                            sqlBackupItemGroupFileDataGridView.Rows[i].Selected = true;
                            if (!first)
                            {
                                first = true;
                                sqlBackupItemGroupFileDataGridView.CurrentCell = sqlBackupItemGroupFileDataGridView.Rows[i].Cells[0];
                            }
                            if (i % 100000 == 0)
                            {
                                toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                            }
                        }
                    }
                    sqlBackupItemGroupFileDataGridView.SelectionChanged += new System.EventHandler(this.sqlBackupItemGroupFileDataGridView_SelectionChanged);
                    HandleSelectionChanged();
                }
            }
            catch (Exception ex)
            {
                // A failure in either branch is caught and traced, so the click handler does not
                // throw.
                Tm.TraceException(Tm.TraceFm, ex);
            }


        }

        /// <summary>
        /// Deselects every row of the visible grid, hidden ones included, with the same detach,
        /// loop, reattach and single HandleSelectionChanged sequence as select-all.
        /// </summary>
        private void toolStripButtonClearAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.panelDbView.Visible)
                {
                    sqlBackupItemDataGridView.SelectionChanged -= new System.EventHandler(this.sqlBackupItemDataGridView_SelectionChanged);
                    for (int i = 0; i < sqlBackupItemDataGridView.Rows.Count; i++)
                    {
                        sqlBackupItemDataGridView.Rows[i].Selected = false;
                        // Unlike select-all, progress here is reported at every multiple-of-100000
                        // index regardless of row visibility.
                        if (i % 100000 == 0)
                        {
                            toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                        }
                    }
                    sqlBackupItemDataGridView.SelectionChanged += new System.EventHandler(this.sqlBackupItemDataGridView_SelectionChanged);
                    HandleSelectionChanged();
                }
                else if (this.panelFileView.Visible)
                {
                    sqlBackupItemGroupFileDataGridView.SelectionChanged -= new System.EventHandler(this.sqlBackupItemGroupFileDataGridView_SelectionChanged);
                    for (int i = 0; i < sqlBackupItemGroupFileDataGridView.Rows.Count; i++)
                    {
                        sqlBackupItemGroupFileDataGridView.Rows[i].Selected = false;
                        if (i % 100000 == 0)
                        {
                            toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                        }
                    }
                    sqlBackupItemGroupFileDataGridView.SelectionChanged += new System.EventHandler(this.sqlBackupItemGroupFileDataGridView_SelectionChanged);
                    HandleSelectionChanged();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }


        }

        /// <summary>
        /// Returns the bound items of visible selected rows in the database grid, in the order of
        /// the grid's SelectedRows collection; rows bound to something other than ISqlBackupItem
        /// are left out, and an empty list means no row qualifies. The local snapshot handler reads
        /// database names from this list.
        /// </summary>
        public List<ISqlBackupItem> GetDbViewSeletedRowsInfo()
        {
            List<ISqlBackupItem> seletedRowsList = new List<ISqlBackupItem>();

            ISqlBackupItem row = null;
            foreach (DataGridViewRow drow in this.sqlBackupItemDataGridView.SelectedRows)
            {
                try
                {
                    if (drow.Visible == true)
                    {
                        row = drow.DataBoundItem as ISqlBackupItem;
                        if (row != null)
                        {
                            seletedRowsList.Add(row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

            }
            return seletedRowsList;

        }


        /// <summary>
        /// File-grid counterpart: a row must be visible and not painted with
        /// _noneSelectableRowBackColor, and its bound item must be an ISqlBackupItemGroupFile.
        /// </summary>
        public List<ISqlBackupItemGroupFile> GetFileViewSeletedRowsInfo()
        {
            List<ISqlBackupItemGroupFile> seletedRowsList = new List<ISqlBackupItemGroupFile>();

            ISqlBackupItemGroupFile row = null;
            foreach (DataGridViewRow drow in this.sqlBackupItemGroupFileDataGridView.SelectedRows)
            {
                if (drow.Visible == true && drow.DefaultCellStyle.BackColor != _noneSelectableRowBackColor)
                {
                    try
                    {
                        row = drow.DataBoundItem as ISqlBackupItemGroupFile;
                        if (row != null)
                        {
                            seletedRowsList.Add(row);
                        }
                    }
                    catch (Exception ex)
                    {
                    Tm.TraceException(Tm.TraceFm, ex);
                    }
                }

            }
            return seletedRowsList;

        }

        /// <summary>
        /// Handles the PropertiesRefreshed action by calling UpdateOptions only; the action menus
        /// are not rebuilt here.
        /// </summary>
        private void HandlePropertiesRefreshed()
        {
            // Requeue the items
            UpdateOptions();
        }

        /// <summary>
        /// Dispatches an action tag to its handler; the backup tags are the command strings given
        /// to the actions pane items. Method and destination tags update the shared fields so the
        /// pair stays consistent, then call UpdateActionMenus and UpdateOptions to redraw the check
        /// marks and apply the choice. Unknown tags are only traced, and an exception from any
        /// handler is caught so the trace-return call still runs.
        /// </summary>
        internal void HandleAction(string action)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                switch (action)
                {
                    case "Refresh":
                        this.PopulateDisplay(true);
                        break;
                    case "PropertiesRefreshed":
                        this.HandlePropertiesRefreshed();
                        break;

                    case "FullBackup":
                        this.HandleFullBackup();
                        break;
                    case "CopyFullBackup":
                        this.HandleCopyFullBackup();
                        break;
                    case "DifferentialBackupToTsm":
                        this.HandleDifferentilaBackupToTsm();
                        break;
                    case "LogBackupToTsm":
                        this.HandleLogBackupToTsm();
                        break;
                    // Group and file backups share one handler, which receives the tag to tell
                    // them apart.
                    case "GroupBackupToTsm":
                    case "FileBackupToTsm":
                        this.HandleGroupFileBackupToTsm(action);
                        break;
                    case "SetBackupToTsm":
                        this.HandleSetBackupToTsm();
                        break;
                 
                    case "BACKUPMETHOD_VSS":
                        _backupMethod = "VSS";
                        this.UpdateActionMenus();
                        this.UpdateOptions();
                        break;
                    // Choosing Legacy also resets the destination to TSM, since Local and Both are
                    // only reached through VSS in HandleFullBackup.
                    case "BACKUPMETHOD_LEGACY":
                        _backupMethod = "Legacy";
                        _backupDestination = "TSM";
                        this.UpdateActionMenus();
                        this.UpdateOptions();
                        break;
                    // Selecting TSM leaves the method unchanged, so both VSS to TSM and Legacy to
                    // TSM stay reachable.
                    case "BACKUPDESTINATION_TSM":
                        _backupDestination = "TSM";
                        this.UpdateActionMenus();
                        this.UpdateOptions();
                        break;
                    // Choosing Local or Both also switches the method to VSS; for example, Legacy
                    // with TSM followed by BACKUPDESTINATION_LOCAL yields VSS with Local.
                    case "BACKUPDESTINATION_LOCAL":
                        _backupDestination = "Local";
                        _backupMethod = "VSS";
                        this.UpdateActionMenus();
                        this.UpdateOptions();
                        break;
                    case "BACKUPDESTINATION_BOTH":
                        _backupDestination = "Both";
                        _backupMethod = "VSS";
                        this.UpdateActionMenus();
                        this.UpdateOptions();
                        break;

                    default:
                        Tm.TraceInformation(Tm.TraceFm, "Error: Unknown action selected!!!");
                        break;
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Routes the FullBackup action by the stored pair: VSS with Local takes the local snapshot
        /// path, VSS with Both the both path, VSS with any other destination the snapshot-to-TSM
        /// path, and any method other than VSS the legacy full backup to TSM. All comparisons
        /// ignore case.
        /// </summary>
        private void HandleFullBackup()
        {
            if (_backupMethod.Equals("VSS", StringComparison.InvariantCultureIgnoreCase))
            {
                if (_backupDestination.Equals("Local", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleFullSnapshotToLocal();
                }
                else if (_backupDestination.Equals("Both", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleFullSnapshotToBoth();
                }
                else
                {
                    HandleFullSnapshotToTsm();
                }
            }
            else
            {
                HandleFullBackupToTsm();
            }
        }

        /// <summary>
        /// Submits a VSS full snapshot of the selected databases to local storage. It gathers
        /// database names from the database grid, stops with a message if there are none, asks for
        /// confirmation at or above the database limit, then builds backup options, a SQL context
        /// and a WorkloadTask and hands the task to SubmitTaskToTaskManager.
        /// </summary>
        private void HandleFullSnapshotToLocal()
        {
            Tm.TraceEnter(Tm.TraceFm);
            string dbLinkEmcDisplayNames = string.Empty;

            List<string> dbList = new List<string>();

            // Names come only from the database grid; when the file view is showing, the list
            // stays empty and the selection message below is shown.
            if (this.panelDbView.Visible)
            {
                List<ISqlBackupItem> selectedRows = GetDbViewSeletedRowsInfo();
                foreach (ISqlBackupItem row in selectedRows)
                {
                    dbList.Add(row.DbName);
                }
            }


            //Verify selection
            if (dbList == null || dbList.Count == 0)
            {
                MessageHandler.DisplayInformation(FmString.SelectSqlItemToBackup, FmString.Backup);
                return;
            }

            // The warning appears once the count reaches VSSBACKUPMAXDBNUM, not only when it
            // exceeds it; OK continues with the full list and Cancel abandons the backup.
            if (dbList.Count >= VSSBACKUPMAXDBNUM)
            {
                string maxNumberOfDatabases = string.Format(FmString.VssBackupLimit, VSSBACKUPMAXDBNUM);
                DialogResult actionConfirmationPressed = MessageHandler.DisplayWarningOkCancel(maxNumberOfDatabases, FmString.Backup);
                if (actionConfirmationPressed == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Components starts empty and is filled with the database names right after
            // construction; the type, destination and method constants make this a full VSS backup
            // to local storage.
            ISqlBackupOptionsInfo sqlBackupOptionsInfo = new SqlBackupOptionsInfo()
            {
                SqlInstance = _sqlInstance,
                Port = GetPortByInstance(_sqlInstance),
                Components = new List<string>(),
                BackupType = SqlSettingConstants.BackupType.FULL,
                BackupDestination = SqlSettingConstants.LOCAL,
                BackupMethod = SqlSettingConstants.VSS
            };

            sqlBackupOptionsInfo.Components.AddRange(dbList);

            // Add SQL authentication options
            PopulateSqlInstanceUserIdPwd();
            // Instance credentials are populated first, then the options are passed by reference
            // to AddSqlAuthOptions to receive the authentication settings.
            AddSqlAuthOptions(ref sqlBackupOptionsInfo);

            // The options go into the context as a single-element list, and CommandList is an
            // empty list. Trace file and flags are quoted only when SqlTraceEnableDp is on and are
            // null otherwise; config and option files are empty strings when IsARemoteComputer is
            // true.
            ISqlContext dataObject = new SqlContext()
            {
                SqlInstanceName = _sqlInstance,
                // SQL Client context -  pass an empty list ;
                CommandList = new List<string[]>(),
                BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>() { sqlBackupOptionsInfo },

                TraceFile = Settings.Default.SqlTraceEnableDp ? StringUtils.Quoted(Files.TraceFileSql) : null,
                TraceFlags = Settings.Default.SqlTraceEnableDp ? StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
            };

            // Wraps the context with the computer scope node's instance id; ArgsList is set to an
            // empty list after construction.
            SqlData myData = new SqlData()
            {
                Context = dataObject,
                NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };
            //No NMS right now
            myData.ArgsList = new List<string>();

            // The task goes through the schedule wizard when _runScheduled is set, and its
            // description appends dbLinkEmcDisplayNames after the localized label.
            WorkloadTask runCommandTask = new WorkloadTask()
            {
                Name = "BackupSqlFullSnapshotToLocal",
                MyData = myData,
                Description = FmString.FullSnapshotToLocal + ": " + dbLinkEmcDisplayNames,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };
            // The operation and status types, then the background work and completion callbacks,
            // are all set before submission so the task is complete when it is handed over.
            runCommandTask.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupLocal;
            runCommandTask.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Sql;
            runCommandTask.BackgroundWork = BackupSqlBackgroundWork;
            runCommandTask.BackgroundWorkComplete = BackupSqlBackgroundWorkComplete;

            SubmitTaskToTaskManager(runCommandTask);

            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion
    }
}
