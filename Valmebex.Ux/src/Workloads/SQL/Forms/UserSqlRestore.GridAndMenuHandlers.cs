/*
 * Handles selection, keyboard, mouse and menu events for the SQL restore control, and builds
 * restore and trace options from the current grid selection. Three linked grids (file master,
 * group detail, file detail) share one highlight scheme: the grid the user works in shows its
 * normal selection colour, and the others show their selection in gray. _activeDataGridView
 * records which grid that is. Later steps such as the undo-file checks and the auto-select logic
 * read it. Menu items only pass an action name to HandleAction. The cancel helpers keep a
 * capability manager in _cmsCancel so a running task can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Models;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Workloads;
using Valmebex.Ux.Workloads.SQL.Forms;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlRestore : UserControl
    {
        #region private

        /// <summary>
        /// Windows message ids for key-down and system key-down (keys pressed with Alt, or F10).
        /// ProcessCmdKey compares against them so that F5 acts on the press and not again on the
        /// release.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        #region Methods

        /// <summary>
        /// Sets the standby undo file name on the restore context, but only when the selected
        /// backups allow it and the user has entered a name. If the condition fails, the context is
        /// left as it was.
        /// </summary>
        private void AddUndoFileNameOption(ref Capability.Contracts.Sql.ISqlRestoreBackupOption restoreContext)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The database grid is used whenever its panel is visible. Otherwise the grid the
                // user last worked in is used, and that can be null before any grid has been
                // clicked.
                DataGridView currentview = null;
                if (panelDatabaseView.Visible)
                {
                    currentview = sqlRestoreItemDataGridView;
                }
                else
                {
                    currentview = _activeDataGridView;
                }

                // Both conditions must hold. For example, a host-based Full backup selected with
                // an empty Undofilename sets nothing, and so does a name entered while only detail
                // grid rows are selected.
                if ((checkStandbyUndoFile(currentview)) &&
                        (false == String.IsNullOrEmpty(_sqlRestoreOptions.Undofilename)))
                {
                    restoreContext.StandbyUndofileName = _sqlRestoreOptions.Undofilename;
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Adds command-line arguments for SQL tracing when tracing is enabled in the settings. The
        /// trace file argument comes before the trace flag argument. Nothing is added when tracing
        /// is off.
        /// </summary>
        private void AddSqlTraceOptions(ref List<string> argsList)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // When this setting is false, the list is returned unchanged.
                if (Properties.Settings.Default.SqlTraceEnableDp)
                {
                    string fmSqlTraceFileValue = StringUtils.Quoted(Files.TraceFileSql);  
                    string fmSqlTraceFlagValue = StringUtils.Quoted(Properties.Settings.Default.SqlTraceFlags);  
                    if (!String.IsNullOrWhiteSpace(fmSqlTraceFileValue))
                    {
                        // For example, if the trace file path is C:\t.log, the argument looks like
                        // /TRACEFILE= followed by that path as StringUtils.Quoted returns it.
                        argsList.Add(string.Format("/TRACEFILE={0}", StringUtils.Quoted(Files.TraceFileSql)));
                    }   

                    if (!String.IsNullOrWhiteSpace(fmSqlTraceFlagValue))
                    {
                        argsList.Add(string.Format("/TRACEFLAG={0}", fmSqlTraceFlagValue));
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
        /// Does the same work as the list overload, but writes the quoted trace file and flags into
        /// context properties instead of argument strings. A property is left unset when its value
        /// is blank or tracing is disabled.
        /// </summary>
        private void AddSqlTraceOptions(ref Capability.Contracts.Sql.ISqlContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (Properties.Settings.Default.SqlTraceEnableDp)
                {
                    string fmSqlTraceFileValue = StringUtils.Quoted(Files.TraceFileSql);  
                    string fmSqlTraceFlagValue = StringUtils.Quoted(Properties.Settings.Default.SqlTraceFlags);  
                    if (!String.IsNullOrWhiteSpace(fmSqlTraceFileValue))
                    {
                        context.TraceFile = (StringUtils.Quoted(Files.TraceFileSql));
                    }

                    if (!String.IsNullOrWhiteSpace(fmSqlTraceFlagValue))
                    {
                        context.TraceFlags = (fmSqlTraceFlagValue);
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
        /// Makes the file master grid the active grid. Its rows get the normal selection colour,
        /// the previously active grid is grayed, and the file info is reloaded when exactly one row
        /// is selected. Any exception is caught here and not rethrown.
        /// </summary>
        private void selectedItem_sqlRestoreItemFileMasterDataGridView(bool bUpdateActionMenus)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SetDefaultSelectedItemColor(sqlRestoreItemFileMasterDataGridView);

                // The objects are compared as references, so a grid is never grayed right after
                // its own colour has been reset. This happens, for example, when the master grid
                // is clicked twice in a row.
                if ((null != _activeDataGridView) &&
                        ((object)_activeDataGridView != (object)sqlRestoreItemFileMasterDataGridView))
                {
                    GrayDataGridViewSelectedItem(_activeDataGridView);
                }

                // With zero rows selected, or with several, PopulateFileInfo is not called and the
                // info shown earlier stays.
                if (1 == sqlRestoreItemFileMasterDataGridView.SelectedRows.Count)
                {
                    PopulateFileInfo(sqlRestoreItemFileMasterDataGridView.SelectedRows[0].DataBoundItem as ISqlRestoreItem);
                }

                // This must happen after the graying above, which still reads the old active grid.
                _activeDataGridView = sqlRestoreItemFileMasterDataGridView;

                if (bUpdateActionMenus)
                {
                    UpdateActionMenus();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Makes the group detail grid the active grid. The master grid is grayed, and the file
        /// detail view is repopulated for the new group selection.
        /// </summary>
        private void selectedItem_sqlRestoreItemGroupDetailDataGridView(bool bUpdateActionMenus)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SetDefaultSelectedItemColor(sqlRestoreItemGroupDetailDataGridView);
                // The master grid is always grayed here, not just the previous active grid,
                // because the group grid is the child of the master selection.
                GrayDataGridViewSelectedItem(sqlRestoreItemFileMasterDataGridView);

                // Runs before _activeDataGridView changes, so while the file detail view is
                // filled, the old grid is still recorded as active.
                populateFileDetailView();

                _activeDataGridView = sqlRestoreItemGroupDetailDataGridView;

                if (bUpdateActionMenus)
                {
                    UpdateActionMenus();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Makes the file detail grid, the deepest level, the active grid. Both parent grids are
        /// grayed. No other view is reloaded, because no grid depends on this one.
        /// </summary>
        private void selectedItem_sqlRestoreItemFileDetailDataGridView(bool bUpdateActionMenus)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SetDefaultSelectedItemColor(sqlRestoreItemFileDetailDataGridView);

                // Both ancestors are grayed, so that only the grid the user is working in shows a
                // full-colour selection.
                GrayDataGridViewSelectedItem(sqlRestoreItemFileMasterDataGridView);
                GrayDataGridViewSelectedItem(sqlRestoreItemGroupDetailDataGridView);

                _activeDataGridView = sqlRestoreItemFileDetailDataGridView;

                if (bUpdateActionMenus)
                {
                    UpdateActionMenus();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// A cell click also refreshes the action menus (true is passed). Key events below pass
        /// false, so arrow-key movement updates highlighting and file info without rebuilding the
        /// menus.
        /// </summary>
        private void sqlRestoreItemFileMasterDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileMasterDataGridView(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileMasterDataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileMasterDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This is handled on both KeyDown and KeyUp, so the highlight is correct whether or not
        /// the selection moves during the key press.
        /// </summary>
        private void sqlRestoreItemFileMasterDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileMasterDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemGroupDetailDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemGroupDetailDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemGroupDetailDataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemGroupDetailDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemGroupDetailDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemGroupDetailDataGridView(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileDetailDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileDetailDataGridView(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileDetailDataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileDetailDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileDetailDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            selectedItem_sqlRestoreItemFileDetailDataGridView(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Gives each selected row of the grid a gray selection background, so the grid still shows
        /// what is selected while it looks inactive. Unselected rows are not touched. A null grid
        /// is ignored.
        /// </summary>
        private void GrayDataGridViewSelectedItem(DataGridView control)
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (null != control)
            {
                foreach (DataGridViewRow row in control.SelectedRows)
                {
                    row.DefaultCellStyle.SelectionBackColor = Color.Gray;
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Resets the selection colour on every row, not only the selected ones. A row grayed
        /// earlier may no longer be selected, and resetting all rows means it cannot show gray
        /// again when it is selected later.
        /// </summary>
        private void SetDefaultSelectedItemColor(DataGridView control)
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (null != control)
            {
                foreach (DataGridViewRow row in control.Rows)
                {
                    row.DefaultCellStyle.SelectionBackColor = _defaultSelectableRowBackColor;
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// After a grid is rebound, its new selection starts out grayed. It gets the normal colour
        /// only when the user works in that grid through a selectedItem_ method. For a sender that
        /// is not a DataGridView, the cast gives null, which is ignored.
        /// </summary>
        private void sqlRestoreItemFileMasterDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            GrayDataGridViewSelectedItem(sender as DataGridView);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemGroupDetailDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            GrayDataGridViewSelectedItem(sender as DataGridView);
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileDetailDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            GrayDataGridViewSelectedItem(sender as DataGridView);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Both context menu handlers delegate directly, with no check of the selection here.
        /// </summary>
        private void toolStripMenuItemInactivate_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            Inactivate();
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemDeleteBackup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            DeleteBackup();
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Docks the file panel to fill its parent only while it is visible. A hidden panel keeps
        /// its docking until its size next changes while visible.
        /// </summary>
        private void panelFileView_SizeChanged(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (panelFileView.Visible)
            {
                panelFileView.Dock = DockStyle.Fill;
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// These two menu items only record how the next run should happen. No action is started
        /// here.
        /// </summary>
        private void runInteractivelyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _runScheduled = false;
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void runScheduledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _runScheduled = true;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Returns true only for two or more selected rows. For example, 0 or 1 selected rows give
        /// false. There is no null check, unlike the checks below.
        /// </summary>
        private bool CheckMultiItemSelected(DataGridView activeGridView)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool bItem = false;
            if (1 < activeGridView.SelectedRows.Count)
            {
                bItem = true;
            }
            else
            {
                bItem = false;
            }
            Tm.TraceReturn(Tm.TraceFm);

            return bItem;
        }

        /// <summary>
        /// Reports whether the selected groups can be restored as groups. A null grid gives false,
        /// and an empty selection gives true. The first selected group named TRANSACTION LOG,
        /// compared without regard to case, makes it false.
        /// </summary>
        private bool CheckRestoreGroupSupported(DataGridView gridView)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool bRestoreGroupSupported = true;

            // This early return skips the closing trace call made on the normal path.
            if (null == gridView)
            {
                return false;
            }

            try
            {
                string transactionLog = "TRANSACTION LOG";

                // Rows that are not bound to SqlGroupInfo are skipped, so they never make the
                // result false.
                foreach (DataGridViewRow row in gridView.SelectedRows)
                {
                    SqlGroupInfo sqlGroupInfo = row.DataBoundItem as SqlGroupInfo;

                    if (null != sqlGroupInfo)
                    {
                        // string.Compare with ignoreCase true returns 0 for "Transaction Log" as
                        // well as for "TRANSACTION LOG".
                        if (0 == string.Compare(sqlGroupInfo.GroupLogicName, transactionLog, true))
                        {
                            bRestoreGroupSupported = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return bRestoreGroupSupported;
        }

        /// <summary>
        /// Reports whether the selected files can be restored one at a time. A null grid gives
        /// false, and an empty selection or a selection with no log files gives true.
        /// </summary>
        private bool CheckRestoreFileSupported(DataGridView gridView)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (null == gridView)
            {
                return false;
            }

            bool bRestoreFileSupported = true;

            try
            {
                foreach (DataGridViewRow row in gridView.SelectedRows)
                {
                    SqlFileLoc fileLocation = row.DataBoundItem as SqlFileLoc;

                    if (null != fileLocation)
                    {
                        // A single log file in the selection rules out file restore for the whole
                        // selection, so the loop stops at the first one found.
                        if (SqlFileType.Log == fileLocation.filetype)
                        {
                            bRestoreFileSupported = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return bRestoreFileSupported;
        }

        /// <summary>
        /// Each restore menu item is identified to HandleAction only by this literal, so the
        /// strings must stay exactly as they are.
        /// </summary>
        private void toolStripMenuItemRestore_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("Restore");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestorePIT_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("RestorePIT");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRtoAlterLoc_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("RestoreToAlternativeLocation");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemMountBackup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("MountBackup");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemUnmountBackup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("UnmountBackup");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemExploreMountedBackup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("Explore");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestoreFile_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("RestoreFile");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestoreGroup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("RestoreGroup");
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestoreFileGroup_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAction("RestoreFileGroup");
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// In the database grid, auto-selection is applied to the clicked selection. Here
        /// _activeDataGridView is left unchanged.
        /// </summary>
        private void sqlRestoreItemDataGridView_MouseClick(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HandleAutoSelectedOnMouseClick(sqlRestoreItemDataGridView);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// The master grid sets itself as active before auto-selection, so later checks that read
        /// _activeDataGridView see this grid.
        /// </summary>
        private void sqlRestoreItemFileMasterDataGridView_MouseClick(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _activeDataGridView = sqlRestoreItemFileMasterDataGridView;
            HandleAutoSelectedOnMouseClick(sqlRestoreItemFileMasterDataGridView);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// When the AutoSelected option is on, it passes the user's selected items to one of two
        /// ordering objects and gets back the items that policy picks. It then replaces the grid
        /// selection with exactly those rows. When the option is off, only the list is built and
        /// the selection is left as the user made it.
        /// </summary>
        private void HandleAutoSelectedOnMouseClick(DataGridView currentview)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                List<ISqlRestoreItem> autoSelectItems = null;
                List<ISqlRestoreItem> selectItems = new List<ISqlRestoreItem>();
                foreach (DataGridViewRow row in currentview.SelectedRows)
                {
                    // If a row's bound item is not an ISqlRestoreItem, a null entry is added here,
                    // so the list keeps one entry per selected row.
                    selectItems.Add(row.DataBoundItem as ISqlRestoreItem);
                }
                if (_sqlRestoreOptions.AutoSelected)
                {
                    // The outcome of QueryDpNode decides which ordering object is used,
                    // _orderRestoreItems or _alwaysonOrderRestoreItems. Both are used the same
                    // way: AutoSelected first, then GetAutoPolicyItems.
                    if (QueryDpNode())
                    {
                        _orderRestoreItems.AutoSelected(selectItems);
                        _orderRestoreItems.GetAutoPolicyItems(out autoSelectItems);
                    }
                    else
                    {
                        _alwaysonOrderRestoreItems.AutoSelected(selectItems);
                        _alwaysonOrderRestoreItems.GetAutoPolicyItems(out autoSelectItems);
                    }

                    // All rows are deselected before the policy items are applied. If the policy
                    // returns null or an empty list, the grid ends up with nothing selected.
                    foreach (DataGridViewRow row in currentview.SelectedRows)
                    {
                        row.Selected = false;
                    }

                    if (null != autoSelectItems)
                    {
                        foreach (ISqlRestoreItem autoSelectItem in autoSelectItems)
                        {
                            foreach (DataGridViewRow row in currentview.Rows)
                            {
                                ISqlRestoreItem rowSelectItem = row.DataBoundItem as ISqlRestoreItem;
                                // Interfaces cannot overload ==, so this is a reference
                                // comparison. A returned item is selected only if it is the same
                                // object bound to a row, and an item with no matching row is
                                // skipped.
                                if (rowSelectItem == autoSelectItem)
                                {
                                    row.Selected = true;
                                    break;
                                }
                            }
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
        /// Returns true when an undo file may be given. The grid must not be one of the two detail
        /// grids, and at least one selected row must be a host-based backup of type Full, Diff,
        /// Incr or Copy. A null grid and an empty selection give false.
        /// </summary>
        private bool checkStandbyUndoFile(DataGridView currentview)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool bret = false;
            try
            {
                if (null == currentview)
                {
                    return bret;
                }

                // Selections in the group and file detail grids never allow an undo file, whatever
                // backup rows they hold.
                if (((object)currentview == (object)sqlRestoreItemGroupDetailDataGridView)
                    || ((object)currentview == (object)sqlRestoreItemFileDetailDataGridView))
                {
                    return bret;
                }

                foreach (DataGridViewRow row in currentview.SelectedRows)
                {
                    if (null != row.DataBoundItem)
                    {
                        SqlRestoreItem sqlRestoreItem = row.DataBoundItem as SqlRestoreItem;
                        if (null != sqlRestoreItem)
                        {
                            // Only the first qualifying row matters. For example, a selection of
                            // one Log row and one host-based Full row gives true.
                            if (sqlRestoreItem.BackupMethod == TDPBackupMethod.HostBased)
                            {
                                if ((TDPBackupType.Full == sqlRestoreItem.BackupType)
                                    || (TDPBackupType.Diff == sqlRestoreItem.BackupType)
                                    || (TDPBackupType.Incr == sqlRestoreItem.BackupType)
                                    || (TDPBackupType.Copy == sqlRestoreItem.BackupType))
                                {
                                    bret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return bret;
        }

        /// <summary>
        /// Makes the Undofilename option editable only when checkStandbyUndoFile allows it for the
        /// current grid, and read-only otherwise. It uses the same grid choice as
        /// AddUndoFileNameOption, so the editable state matches what will be applied.
        /// </summary>
        private void UpdatepropertyGridRestoreOptions()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                DataGridView currentview = null;
                if (panelDatabaseView.Visible)
                {
                    currentview = sqlRestoreItemDataGridView;
                }
                else
                {
                    currentview = _activeDataGridView;
                }

                if (checkStandbyUndoFile(currentview))
                {
                    _sqlRestoreOptions.setReadonly("Undofilename", false);
                }
                else
                {
                    _sqlRestoreOptions.setReadonly("Undofilename", true);
                }

                // The property grid is refreshed so that the read-only change shows at once.
                propertyGridRestoreOptions.Refresh();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

        }

        /// <summary>
        /// When the smart-select option changes, it clears the current grid selection and both
        /// ordering objects, so items picked under the old setting do not carry over. The menus are
        /// updated after any property change.
        /// </summary>
        private void propertyGridRestoreOptions_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The property is identified by its displayed label, compared with the FmString
                // text.
                if (String.Equals(e.ChangedItem.Label, FmString.SmartSelectDefName))
                {
                    DataGridView currentview = null;
                    if (panelDatabaseView.Visible)
                    {
                        currentview = sqlRestoreItemDataGridView;
                    }
                    else
                    {
                        currentview = _activeDataGridView;
                        // If no grid has been used yet, the master grid is cleared instead, so
                        // currentview is never null when the loop below runs.
                        if (null == currentview)
                        {
                            currentview = sqlRestoreItemFileMasterDataGridView;
                        }
                    }
                    foreach (DataGridViewRow row in currentview.SelectedRows)
                    {
                        row.Selected = false;
                    }
                    // Both ordering objects are cleared, whichever one the current node would use.
                    _orderRestoreItems.ClearSelected(true);
                    _alwaysonOrderRestoreItems.ClearSelected(true);
                }
                // This runs for every changed property, not only for smart-select.
                UpdateActionMenus();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Catches F5 before child controls see it and runs the Refresh action. Only plain F5
        /// matches, because keyData includes modifier flags: Shift+F5 and Alt+F5 are not equal to
        /// Keys.F5.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            if ((msg.Msg == WM_KEYDOWN) || (msg.Msg == WM_SYSKEYDOWN))
            {
                //Refresh[F5]
                if (keyData == Keys.F5)
                {
                    HandleAction("Refresh");
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            // The key is still passed to the base class, and the base's result decides whether the
            // key counts as handled.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Cancels the operation held in _cmsCancel, if there is one, and returns the same task
        /// unchanged. When nothing is stored, the call only traces and returns.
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
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        /// <summary>
        /// Cancellation reaches an operation only while this stored manager is in place. It stays
        /// until DisableCancel clears it.
        /// </summary>
        private void EnableCancel(ICapabilityManagerSql cms)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmsCancel = cms;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// After this call, CancelTaskHandler finds null and does nothing.
        /// </summary>
        private void DisableCancel()
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmsCancel = null;
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #endregion
    }
}
