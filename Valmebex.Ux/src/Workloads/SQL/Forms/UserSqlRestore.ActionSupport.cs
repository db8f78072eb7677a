/*
 * Prepares SQL restore items for display and decides which restore actions the UserSqlRestore
 * control offers for the rows currently selected in its grids. FilterRestoreItemsForUI and
 * FilterFileInfoForUI write localized FmString display text onto the items themselves, and
 * FilterRestoreItemsForUI also returns the filtered list. Selection changes, including those made
 * by select all and clear all, go through HandleSelectionChanged, which refreshes the menus, the
 * option grid and the status label. The context menu is rebuilt from scratch each time it opens.
 * Most of its entries are enabled by a Check...Support method that reads the selected rows' bound
 * SqlRestoreItem objects. The remaining handlers show or hide the options, filter and refresh
 * panes and record the chosen run mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using Valmebex;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Smtp;
using Dp.Client;

using Tsm.Commands;
using System.Management.Automation.Runspaces;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlRestore : UserControl
    {
        /// <summary>
        /// For certain filetype, sqlrestoreitem has its ability order, change its string to show in UI
        /// </summary>
        /// <param name="restoreItems">all restore items listed in UI</param>
        private void FilterFileInfoForUI(ref List<ISqlRestoreItem> restoreItems)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Any exception is traced and swallowed, for example from a null BackupFileLoc or
            // BackupGroupInfo collection, which foreach cannot enumerate. Entries processed before
            // it keep their new text, and later entries keep their old text.
            try
            {

                // The display strings are written straight onto each file and group entry of the
                // existing items, so the caller sees them through its own list; no item is added
                // or removed.
                foreach (ISqlRestoreItem item in restoreItems)
                {
                    foreach (SqlFileLoc file in item.BackupFileLoc)
                    {
                        // A file type other than Data, Log or Other matches no case and keeps
                        // whatever filetypeUI it already had.
                        switch (file.filetype)
                        {
                            case SqlFileType.Data:
                                file.filetypeUI = FmString.DataFile;
                                break;
                            case SqlFileType.Log:
                                file.filetypeUI = FmString.LogFile;
                                break;
                            case SqlFileType.Other:
                                file.filetypeUI = FmString.OtherFile;
                                break;
                        }
                    }
                    foreach (SqlGroupInfo group in item.BackupGroupInfo)
                    {
                        // The primary-group flag is shown as the localized True or False text
                        // rather than as the raw bool value.
                        if (group.bGroupIsPrimary)
                        {
                            group.bGroupIsPrimaryUI = FmString.True;
                        }
                        else
                        {
                            group.bGroupIsPrimaryUI = FmString.False;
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
        /// Filter out the restoreItems according to User selection
        /// </summary>
        /// <param name="restoreItems"> List of all Restore Backup items</param>
        /// <param name="typefilterlist">List of items UI wants to filter</param>
        /// <param name="allTypes">UI option</param>
        private List<ISqlRestoreItem> FilterRestoreItemsForUI(List<ISqlRestoreItem> restoreItems, List<TDPBackupType> typefilterlist, bool allTypes)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Only items that pass the filter are added to this new list. The input list keeps all
            // its items, but every kept item has its display properties rewritten in place.
            List<ISqlRestoreItem> listItemForUI = new List<ISqlRestoreItem>();

            try
            {
                bool bAppendItem;

                foreach (ISqlRestoreItem item in restoreItems)
                {
                    // Each item starts as kept. When allTypes is false, an item whose BackupType
                    // appears anywhere in typefilterlist is dropped, so the list names types to
                    // hide rather than types to show. Example: with typefilterlist = {Log} and
                    // allTypes false, a Log item is skipped while Full and Diff items are kept.
                    bAppendItem = true;
                    // When allTypes is true, typefilterlist is never read, so its contents do not
                    // matter in that case.
                    if (!allTypes)
                    {
                        foreach (TDPBackupType backupType in typefilterlist)
                        {
                            if (item.BackupType == backupType)
                            {
                                bAppendItem = false;
                                break;
                            }
                        }
                    }
					
					

                    // Display text is computed only for kept items; dropped items are left
                    // untouched.
                    if (bAppendItem)
                    {
                        // we want to change the displayed string in UI
                        switch (item.Backuplocation)
                        {
                            // For TSM, we use TDPBackupLocation.TSM 
                            case TDPBackupLocation.TSM:
                                item.BackuplocationUI = FmString.TSM;
                                break;
                            // For TD/P, we use TDPBackupLocation.Local 
                            case TDPBackupLocation.Local:
                                item.BackuplocationUI = FmString.Local;
                                break;
                            // For both TSM and FCM
                            // Examples include:
                            // Local, SQL_BACKUPS (FCM)
                            // Local, SQL_FULL    (FCM)
                            // Local, SQL_DIFF    (FCM)
                            // Local, SQL_LOG     (FCM)
                            // Since we use TDPBackupLocation.Both we can
                            // show this also when it is TSM
                            // Example:
                            // Local, SQL_BACKUPS (TSM)
                            case TDPBackupLocation.Both:
                                item.BackuplocationUI = String.Format(FmString.TSMLocalBoth, "TSM");
                                break;
                        }

                        // updating backup method texts for both TSM and FCM
                        switch (item.BackupMethod)
                        {
                            // A method other than Legacy, VSS or VMVSS matches no case and keeps
                            // its earlier BackupMethodUI text; the same holds for unmatched
                            // locations in the switch above.
                            case TDPBackupMethod.TDPMethod_Legacy:
                                item.BackupMethodUI = FmString.BackupMethodLegacy;
                                break;
                            case TDPBackupMethod.TDPMethod_VSS:
                                item.BackupMethodUI = FmString.BackupMethodVSS;
                                break;
                            case TDPBackupMethod.TDPMethod_VMVSS:
                                item.BackupMethodUI = FmString.BackupMethodVMVSS;
                                break;
                        }

                        // updating backup type texts for both TSM and FCM
                        switch (item.BackupType)
                        {
                            // Several types share one label: Full and fc7 get BackupTypeFull, fc11
                            // and CopyFull get BackupTypeCopyFull, fc9 and Diff get
                            // BackupTypeDiff, and fc12 and Log get BackupTypeLog. fc8 alone maps
                            // to BackupTypeIncre. Types without a case keep their previous
                            // BackupTypeUI.
                            case TDPBackupType.Full:
                            case TDPBackupType.fc7:
                                item.BackupTypeUI = FmString.BackupTypeFull;
                                break;
                            case TDPBackupType.fc11:
                            case TDPBackupType.CopyFull:
                                item.BackupTypeUI = FmString.BackupTypeCopyFull;
                                break;
							case TDPBackupType.fc9:
                            case TDPBackupType.Diff:
                                item.BackupTypeUI = FmString.BackupTypeDiff;
                                break;
							case TDPBackupType.fc12:
                            case TDPBackupType.Log:
                                item.BackupTypeUI = FmString.BackupTypeLog;
                                break;
                            case TDPBackupType.Group:
                                item.BackupTypeUI = FmString.BackupTypeGroup;
                                break;
                            case TDPBackupType.File:
                                item.BackupTypeUI = FmString.BackupTypeFile;
                                break;
                            case TDPBackupType.ForceFULLBackupSET:
                                item.BackupTypeUI = FmString.BackupTypeSet;
                                break;
							case TDPBackupType.fc8:
                                item.BackupTypeUI = FmString.BackupTypeIncre;
                                break;
                        }

                        // Version strings are filled only for Legacy items. VSS and VMVSS items
                        // keep whatever SqlServerVersionUI and DpVersionUI they already carried.
                        if (item.BackupMethod == TDPBackupMethod.TDPMethod_Legacy)
                        {
                            //Legacy only gives us this information.

                            //Update Server version UI
                            if (item.SqlServerVersion != null)
                            {
                                // Major, minor and build are passed as the three arguments of the
                                // SqlServerVersion template. A null version gives an empty string
                                // instead of a null dereference.
                                item.SqlServerVersionUI = String.Format(FmString.SqlServerVersion, item.SqlServerVersion.sqlVersionMajor, item.SqlServerVersion.sqlVersionMinor, item.SqlServerVersion.sqlVersionBuild);
                            }
                            else
                            {
                                item.SqlServerVersionUI = String.Empty;
                            }

                            //Update DP version UI
                            if (item.DpVersion != null)
                            {
                                // The agent version, release, level and sublevel fill the four
                                // arguments of the TDPAgentVesion template. A null DpVersion gives
                                // an empty string.
                                item.DpVersionUI = String.Format(FmString.TDPAgentVesion, item.DpVersion.agentVersion, item.DpVersion.agentRelease, item.DpVersion.agentLevel, item.DpVersion.agentSubLevel);
                            }
                            else
                            {
                                item.DpVersionUI = String.Empty;
                            }
                        }

                        listItemForUI.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // After an exception, the items already added are still returned, so the caller
                // gets a partial list rather than none.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return listItemForUI;
        }

        /// <summary>
        /// The menu, option grid and status label updates in HandleSelectionChanged touch the
        /// controls, so they run on the UI thread.
        /// </summary>
        private void sqlRestoreItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // The grid event goes through HandleSelectionChanged so the same refresh also runs
            // after a bulk select or clear, during which this handler is detached from the grid.
            HandleSelectionChanged();
        }

        /// <summary>
        /// The select-all and clear-all handlers and SelectionChanged call this on the UI thread.
        /// </summary>
        private void HandleSelectionChanged()
        {
            // There is no try/catch here. An exception from any of the three refreshes reaches the
            // caller; the select-all and clear-all handlers trace it in their own catch blocks.
            Tm.TraceEnter(Tm.TraceFm);

            UpdateActionMenus();
            UpdatepropertyGridRestoreOptions();
            // The status label is written last, after the menus and the option grid have been
            // updated for the same selection.
            toolStripStatusLabel.Text = GetStatusMessage();

            Tm.TraceReturn(Tm.TraceFm);
        }


        /// <summary>
        /// Determine the support of DeleteBackup
        /// </summary>
        /// <returns>Support of DeleteBackup</returns>
        private bool CheckDeleteBackupSupport()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // The result starts true and turns false on the first bound row whose method is not
            // VSS. With no selected rows, or only rows without a SqlRestoreItem, it stays true.
            // Example: selecting a VSS and a Legacy backup gives false.
            bool bSupport = true;
            foreach (DataGridViewRow dr in sqlRestoreItemDataGridView.SelectedRows)
            {
                // A per-row exception is ignored without tracing, and the loop moves on to the
                // next row.
                try
                {
                    SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                    if (bi != null)
                    {
                        // only VSS backups can be deleted
                        if (bi.BackupMethod != TDPBackupMethod.TDPMethod_VSS)
                        {
                            bSupport = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return bSupport;
        }

        /// <summary>
        /// Determine the support of MountBackup
        /// </summary>
        /// <returns>Support of MountBackup</returns>
        private bool CheckMountBackupSupport()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Every bound selected row must be a VSS backup stored locally, so a VSS backup with
            // location TSM or Both gives false. An empty selection returns true, which is why the
            // menu code also requires exactly one selected row.
            bool bSupport = true;
            foreach (DataGridViewRow dr in sqlRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    // Rows whose bound object is not a SqlRestoreItem are skipped and do not
                    // affect the result.
                    SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                    if (bi != null)
                    {
                        // we only support local VSS backup
                        if (bi.BackupMethod != TDPBackupMethod.TDPMethod_VSS || bi.Backuplocation != TDPBackupLocation.Local)
                        {
                            bSupport = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return bSupport;
        }

        /// <summary>
        /// Determine the support of RestorePIT
        /// </summary>
        /// <returns>Support of RestorePIT</returns>
        private bool CheckRestorePITSupport(DataGridView dgv)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The result starts false, so every early exit, every exception, and any setup with
            // TSM visibility or an FCM server connection returns false.
            bool bSupport = false;
            try
            {
                // only support database dgv
                if (dgv != sqlRestoreItemDataGridView)
                {
                    return false;
                }

                // verify only does not support
                if (_sqlRestoreOptions.VerifyOnly)
                {
                    return false;
                }

                // for TDP for FCM only.
                OemLayer oem = new OemLayer();
                // Point-in-time support is evaluated only when the OEM visibility is not TSM and
                // no FCM server connection is reported. In every other configuration the result
                // stays false.
                if (oem.Visibility != OemLayer.OemVisibility.TSM && oem.IsConnectedToFcmServer == false) // Server side
                {
                    // dbList collects the distinct server-and-database keys of the bound selected
                    // rows, compared without regard to case. logDbList gets one entry per Log row,
                    // duplicates included.
                    List<string> dbList = new System.Collections.Generic.List<string>();
                    List<string> logDbList = new System.Collections.Generic.List<string>();
                    foreach (DataGridViewRow dr in dgv.SelectedRows)
                    {
                        SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                        if (bi != null)
                        {
                            // The key joins the server and database names with a backslash, so the
                            // same database name on two servers counts as two databases.
                            string dbName = bi.SqlServerName + "\\" + bi.Name;
                            string fdbItem = dbList.Find(delegate(string x) { return string.Compare(x, dbName, true) == 0; });
                            if (fdbItem == null)
                            {
                                dbList.Add(dbName);
                            }

                            if (bi.BackupType == TDPBackupType.Log)
                            {
                                logDbList.Add(dbName);
                            }
                        }
                    }

                    // Support requires each distinct database to have at least one selected Log
                    // backup. Example: a Full row and a Log row of SRV\Sales give true; adding a
                    // Full row of SRV\HR with no HR log row gives false. An empty selection leaves
                    // dbList empty and returns true.
                    bSupport = true;
                    foreach (string dbNameItem in dbList)
                    {
                        string fldbItem = logDbList.Find(delegate(string x) { return string.Compare(x, dbNameItem, true) == 0; });
                        if (fldbItem == null)
                        {
                            bSupport = false;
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
            return bSupport;
        }

        /// <summary>
        /// Determine the support of restore to alternative location. That is, the selected backup images
        /// are for a same database.
        /// </summary>
        /// <returns>Support of restore to alternative location</returns>
        private bool CheckRestoreToAlternativeLocationSupport(DataGridView dgv)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The result starts true. The blocks below can return false early, and the final loop
            // can only clear it.
            bool bSupport = true;
            try
            {
                string dbName = null;
                string sqlServerName = null;

                // only support database dgv
                // NOTE : File and group restores are left out on purpose. Take care if you modify code to make file, group support
                // restore to alternative location.

                if (dgv == null || dgv == sqlRestoreItemFileDetailDataGridView || dgv == sqlRestoreItemGroupDetailDataGridView)
                {
                    return false;
                }

                // An empty selection returns false.
                if (dgv.SelectedRows.Count <= 0)
                {
                    return false;
                }
                else
                {
                    // The first selected row sets the reference database and server. If that row
                    // has no bound SqlRestoreItem, both stay null and any bound row then fails the
                    // comparison below.
                    SqlRestoreItem bii = dgv.SelectedRows[0].DataBoundItem as SqlRestoreItem;
                    if (bii != null)
                    {
                        dbName = bii.Name;
                        sqlServerName = bii.SqlServerName;
                    }

                    foreach (DataGridViewRow dr in dgv.SelectedRows)
                    {
                        SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                        if (bi != null)
                        {
                            // This pass compares names ordinally, so rows that differ only in
                            // letter case already return false here, before the case-insensitive
                            // checks below run.
                            if (!String.Equals(dbName, bi.Name, StringComparison.Ordinal) || !String.Equals(sqlServerName, bi.SqlServerName, StringComparison.Ordinal) )
                            {
                                return false;
                            }
                        }
                        
                    }
                }

                // Second pass: a VMVSS row rejects the whole selection, and the name checks are
                // repeated without regard to case.
                foreach (DataGridViewRow dr in dgv.SelectedRows)
                {
                    SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                    if (bi != null)
                    {
                        // for VMVSS backups, we do not support
                        if (bi.BackupMethod == TDPBackupMethod.TDPMethod_VMVSS)
                        {
                            bSupport = false;
                            break;
                        }

                        if (String.Compare(dbName, bi.Name, true) != 0)
                        {
                            bSupport = false;
                            break;
                        }

                        if (String.Compare(sqlServerName, bi.SqlServerName, true) != 0)
                        {
                            bSupport = false;
                            break;
                        }
                        // for FCM image backup, we do not support restore image on a different sql node if it is
                        // in different node with selected sql server instance node
                        if (bi.BackupMethod == TDPBackupMethod.TDPMethod_VSS)
                        {
                            // retrieve sql instance list
                            getUpperInstanceList();
                            // check for agent connecting case
                            if (QueryDpNode() && String.Compare(_sqlInstance, bi.SqlServerName, true) != 0)
                            {
                                // getUpperInstanceList is called first. The result then becomes
                                // false only when QueryDpNode returns true and _sqlInstance
                                // differs from this row's server name, ignoring case.
                                bSupport = false;
                            }
                            // The loop ends at the first bound VSS row, whatever the outcome, so
                            // rows after it are not checked for VMVSS.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception is traced, and the value reached so far, which may still be true,
                // is returned.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return bSupport;
        }

        /// <summary>
        /// Determine the support of inactivate backup image
        /// </summary>
        /// <returns>Support of inactivate backup image</returns>
        private bool CheckInactivateBackupSupport(DataGridView dgv)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool bSupport = true;
            try
            {
                // No row is examined unless IsTSMServerSupport returns true; otherwise the result
                // is false.
                bool bIsTSMServerAccessible = IsTSMServerSupport();
                if (bIsTSMServerAccessible != true)
                {
                    bSupport = false;
                }
                else
                {
                    // Once the server check passes, an empty selection returns true.
                    foreach (DataGridViewRow dr in dgv.SelectedRows)
                    {
                        SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                        if (bi != null)
                        {
                            // Any bound row that is VSS or VMVSS, or whose State reads Inactive
                            // after trimming and ignoring case, disables inactivation for the
                            // whole selection.
                            if (bi.BackupMethod == TDPBackupMethod.TDPMethod_VSS || bi.BackupMethod == TDPBackupMethod.TDPMethod_VMVSS || bi.State.Trim().Equals("Inactive", StringComparison.OrdinalIgnoreCase) == true)
                            {
                                bSupport = false;
                                break;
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
            return bSupport;
        }

        /// <summary>
        /// Determine the restore operation as verification only operation
        /// </summary>
        /// <returns>restore operation as verification operation</returns>
        private bool CheckRestoreVerifyOnlySupport(DataGridView dgv)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // True only when the VerifyOnly option is set, at least one selected row is bound, and
            // every bound row is Legacy. The first non-Legacy row forces false and stops the loop.
            // Example: Legacy then VSS gives false, Legacy alone gives true, and VerifyOnly off
            // always gives false.
            bool bSupport = false;
            try
            {
                if (_sqlRestoreOptions.VerifyOnly)
                {
                    // A null grid throws here; the exception is traced and false is returned.
                    foreach (DataGridViewRow dr in dgv.SelectedRows)
                    {
                        SqlRestoreItem bi = dr.DataBoundItem as SqlRestoreItem;
                        if (bi != null)
                        {
                            if (bi.BackupMethod != TDPBackupMethod.TDPMethod_Legacy)
                            {
                                bSupport = false;
                                break;
                            }
                            else
                            {
                                bSupport = true;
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
            return bSupport;
        }

        /// <summary>
        /// Return the restore backup selected items
        /// </summary>
        /// <returns>restore backup selected items</returns>
        private string GetSelectedItemsforRestore(DataGridView activeDataGridView)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Builds one line per selected row from that row object's ToString, each ending in a
            // newline, in SelectedRows order. A null grid or an empty selection returns an empty
            // string.
            StringBuilder sb = new StringBuilder();
            try
            {
                if (activeDataGridView != null)
                {
                    foreach (object dr in activeDataGridView.SelectedRows)
                    {
                        sb.Append((dr.ToString() + "\n"));
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the context menu each time it opens, so each entry's text and enabled state
        /// follow the selection at that moment. Every handler is attached to a newly created item,
        /// so handlers never pile up on reused items.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Clearing first means entries from the previous opening never reappear.
            contextMenuStrip1.Items.Clear();
            DataGridView dgv = null;
            try
            {
                // The grid is taken from whichever panel is visible, checked in the order
                // database, file, VE restore. If none is visible, dgv stays null.
                if (this.panelDatabaseView.Visible)
                    dgv = sqlRestoreItemDataGridView;
                else if (this.panelFileView.Visible)
                    dgv = _activeDataGridView;
                else if (this.panelVeRestoreView.Visible)
                    dgv = this.dataGridViewVeBackupDatabases;
                
                // The verify-only result is kept in _isRestoreVerifyOnly and also chooses the text
                // of the restore and alternate-location entries.
                _isRestoreVerifyOnly = CheckRestoreVerifyOnlySupport(dgv);

                // The plain Restore entry is always enabled. Its click handler is attached later
                // because it differs by view.
                ToolStripMenuItem toolStripMenuItemRestore = new ToolStripMenuItem();
                (toolStripMenuItemRestore as ToolStripMenuItem).Name = "toolStripMenuItemRestore";
                if (_isRestoreVerifyOnly)
                {
                    (toolStripMenuItemRestore as ToolStripMenuItem).Text = FmString.RestoreVerifyOnly;
                }
                else
                {
                    (toolStripMenuItemRestore as ToolStripMenuItem).Text = FmString.Restore;
                }
                (toolStripMenuItemRestore as ToolStripMenuItem).Enabled = true;

                // Its enabled state is computed here for every view, but the entry is added only
                // in the database, file master and VE views.
                ToolStripMenuItem toolStripMenuItemRtoAlterLoc = new ToolStripMenuItem();
                (toolStripMenuItemRtoAlterLoc as ToolStripMenuItem).Name = "toolStripMenuItemRtoAlterLoc";
                if (_isRestoreVerifyOnly)
                {
                    (toolStripMenuItemRtoAlterLoc as ToolStripMenuItem).Text = FmString.RestoreVerifyOnlyToAlternativeLoc;
                }
                else
                {
                    (toolStripMenuItemRtoAlterLoc as ToolStripMenuItem).Text = FmString.RestoreToAlternativeLoc;
                }
                (toolStripMenuItemRtoAlterLoc as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRtoAlterLoc_Click);
                (toolStripMenuItemRtoAlterLoc as ToolStripMenuItem).Enabled = CheckRestoreToAlternativeLocationSupport(dgv);

                // Inactivate is added only in the database view and the file master view.
                ToolStripMenuItem toolStripMenuItemInactivate = new ToolStripMenuItem();
                (toolStripMenuItemInactivate as ToolStripMenuItem).Name = "toolStripMenuItemInactivate";
                (toolStripMenuItemInactivate as ToolStripMenuItem).Text = FmString.Inactivate;
                (toolStripMenuItemInactivate as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemInactivate_Click);
                (toolStripMenuItemInactivate as ToolStripMenuItem).Enabled = CheckInactivateBackupSupport(dgv);


                // Disable all Sql Restore Option Controls when refresh in progress
                if (false == this.RefreshInProgress(dgv))
                {
                    // This is reached only when no refresh is running for dgv. Otherwise no entry
                    // is added and e.Cancel is left as it was passed in.
                    if (this.panelDatabaseView.Visible)
                    {
                        (toolStripMenuItemRestore as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestore_Click);
                        contextMenuStrip1.Items.Add(toolStripMenuItemRestore);

                        // Point-in-time restore is offered only in the database view.
                        ToolStripMenuItem toolStripMenuItemRestorePIT = new ToolStripMenuItem();
                        (toolStripMenuItemRestorePIT as ToolStripMenuItem).Name = "toolStripMenuItemRestorePIT";
                        (toolStripMenuItemRestorePIT as ToolStripMenuItem).Text = FmString.RestorePIT;
                        (toolStripMenuItemRestorePIT as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestorePIT_Click);
                        (toolStripMenuItemRestorePIT as ToolStripMenuItem).Enabled = CheckRestorePITSupport(dgv);
                        contextMenuStrip1.Items.Add(toolStripMenuItemRestorePIT);

                        contextMenuStrip1.Items.Add(toolStripMenuItemRtoAlterLoc);
                        contextMenuStrip1.Items.Add(toolStripMenuItemInactivate);

                        ToolStripMenuItem toolStripMenuItemDeleteBackup = new ToolStripMenuItem();
                        (toolStripMenuItemDeleteBackup as ToolStripMenuItem).Name = "toolStripMenuItemDeleteBackup";
                        (toolStripMenuItemDeleteBackup as ToolStripMenuItem).Text = FmString.DeleteBackup;
                        (toolStripMenuItemDeleteBackup as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemDeleteBackup_Click);
                        (toolStripMenuItemDeleteBackup as ToolStripMenuItem).Enabled = CheckDeleteBackupSupport();
                        contextMenuStrip1.Items.Add(toolStripMenuItemDeleteBackup);

                        // Mount requires exactly one selected row that CheckMountBackupSupport
                        // accepts and that is neither mounted nor mounting or unmounting. The
                        // count check rules out the empty selection that CheckMountBackupSupport
                        // alone would accept.
                        ToolStripMenuItem toolStripMenuItemMountDBBackup = new ToolStripMenuItem();
                        (toolStripMenuItemMountDBBackup as ToolStripMenuItem).Name = "toolStripMenuItemMountDBBackup";
                        (toolStripMenuItemMountDBBackup as ToolStripMenuItem).Text = FmString.MountBackup;
                        (toolStripMenuItemMountDBBackup as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemMountBackup_Click);
                        (toolStripMenuItemMountDBBackup as ToolStripMenuItem).Enabled = (1 == this.sqlRestoreItemDataGridView.SelectedRows.Count && CheckMountBackupSupport() == true && SelectedItemIsMounted() == false && SelectedItemIsMountingOrUnmounting() == false);
                        contextMenuStrip1.Items.Add(toolStripMenuItemMountDBBackup);

                        ToolStripMenuItem toolStripMenuItemUnmountDBBackup = new ToolStripMenuItem();
                        (toolStripMenuItemUnmountDBBackup as ToolStripMenuItem).Name = "toolStripMenuItemUnmountDBBackup";
                        (toolStripMenuItemUnmountDBBackup as ToolStripMenuItem).Text = FmString.UnmountBackup;
                        (toolStripMenuItemUnmountDBBackup as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemUnmountBackup_Click);
                        (toolStripMenuItemUnmountDBBackup as ToolStripMenuItem).Enabled = ShowUnmountAction();
                        contextMenuStrip1.Items.Add(toolStripMenuItemUnmountDBBackup);

                        ToolStripMenuItem toolStripMenuItemExploreDBBackup = new ToolStripMenuItem();
                        (toolStripMenuItemExploreDBBackup as ToolStripMenuItem).Name = "toolStripMenuItemExploreDBBackup";
                        (toolStripMenuItemExploreDBBackup as ToolStripMenuItem).Text = FmString.Explore;
                        (toolStripMenuItemExploreDBBackup as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemExploreMountedBackup_Click);
                        (toolStripMenuItemExploreDBBackup as ToolStripMenuItem).Enabled = ShowExploreAction();
                        contextMenuStrip1.Items.Add(toolStripMenuItemExploreDBBackup);
                    }
                    else if (this.panelFileDetailView.Visible)
                    {
                        // In the file detail panel, the entries depend on the active grid. The
                        // master grid gets restore, alternate location and inactivate; the group
                        // and file grids each get a single entry checked by its own support
                        // method.
                        if (_activeDataGridView == sqlRestoreItemFileMasterDataGridView)
                        {
                            (toolStripMenuItemRestore as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestoreFileGroup_Click);
                            // The master grid's Restore entry uses the file/group restore handler
                            // rather than the database one.
                            contextMenuStrip1.Items.Add(toolStripMenuItemRestore);
                            contextMenuStrip1.Items.Add(toolStripMenuItemRtoAlterLoc);
                            contextMenuStrip1.Items.Add(toolStripMenuItemInactivate);
                        }
                        else if (_activeDataGridView == sqlRestoreItemGroupDetailDataGridView)
                        {
                            ToolStripMenuItem toolStripMenuItemRestoreGroup = new ToolStripMenuItem();
                            (toolStripMenuItemRestoreGroup as ToolStripMenuItem).Name = "toolStripMenuItemRestoreGroup";
                            (toolStripMenuItemRestoreGroup as ToolStripMenuItem).Text = FmString.RestoreGroup;

                            (toolStripMenuItemRestoreGroup as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestoreGroup_Click);
                            (toolStripMenuItemRestoreGroup as ToolStripMenuItem).Enabled = CheckRestoreGroupSupported(sqlRestoreItemGroupDetailDataGridView);
                            contextMenuStrip1.Items.Add(toolStripMenuItemRestoreGroup);
                        }
                        else if (_activeDataGridView == sqlRestoreItemFileDetailDataGridView)
                        {
                            ToolStripMenuItem toolStripMenuItemRestoreFile = new ToolStripMenuItem();
                            (toolStripMenuItemRestoreFile as ToolStripMenuItem).Name = "toolStripMenuItemRestoreFile";
                            (toolStripMenuItemRestoreFile as ToolStripMenuItem).Text = FmString.RestoreFile;

                            (toolStripMenuItemRestoreFile as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestoreFile_Click);
                            (toolStripMenuItemRestoreFile as ToolStripMenuItem).Enabled = CheckRestoreFileSupported(sqlRestoreItemFileDetailDataGridView);
                            contextMenuStrip1.Items.Add(toolStripMenuItemRestoreFile);
                        }
                    }
                    else if (this.panelVeRestoreView.Visible)
                    {
                        // The VE view gets Restore and restore to alternate location, with Restore
                        // using the file/group restore handler.
                        if (dgv == this.dataGridViewVeBackupDatabases)
                        {
                            (toolStripMenuItemRestore as ToolStripMenuItem).Click += new EventHandler(toolStripMenuItemRestoreFileGroup_Click);
                            contextMenuStrip1.Items.Add(toolStripMenuItemRestore);
                            contextMenuStrip1.Items.Add(toolStripMenuItemRtoAlterLoc);
                        }
                    }

                    // Lets the menu open now that it has been filled after being emptied at the
                    // start of this method.
                    e.Cancel = false;
                }
            }
            catch (Exception catchException)
            {
                // Entries added before an exception stay in the menu.
                Tm.TraceException(Tm.TraceFm, catchException);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Uses the database grid or the active file grid. In any other view dgv stays
                // null, the next access throws, and the catch below traces it.
                DataGridView dgv = null;
                if (this.panelDatabaseView.Visible)
                    dgv = sqlRestoreItemDataGridView;
                else if (this.panelFileView.Visible)
                    dgv = _activeDataGridView;

                // Remove and reattach the event handler to prevent repeated events while settings selection
                dgv.SelectionChanged -= new EventHandler(sqlRestoreItemDataGridView_SelectionChanged);

                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    dgv.Rows[i].Selected = true;
                    // Display status message after every 100th row
                    if ((i % 100) == 0)
                    {
                        // The progress text is updated at rows 0, 100, 200 and so on, showing that
                        // row's index. With 250 rows the last message shows 200, and
                        // HandleSelectionChanged then replaces the label.
                        this.toolStripStatusLabel.Text = String.Format(FmString.ProcessedItems, i);
                    }
                }

                // Reattaching before the single HandleSelectionChanged call restores normal
                // per-click updates. That call then refreshes the menus, option grid and status
                // text once for the whole new selection instead of once per row.
                dgv.SelectionChanged += new EventHandler(sqlRestoreItemDataGridView_SelectionChanged);
                HandleSelectionChanged();
            }
            catch (Exception catchException)
            {
                Tm.TraceException(Tm.TraceFm, catchException);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonClearAll_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Uses the same grid choice and detach-and-reattach pattern as select all, but
                // deselects each row.
                DataGridView dgv = null;
                if (this.panelDatabaseView.Visible)
                    dgv = sqlRestoreItemDataGridView;
                else if (this.panelFileView.Visible)
                    dgv = _activeDataGridView;
                // Remove and reattach the event handler to prevent repeated events while settings selection
                dgv.SelectionChanged -= new EventHandler(sqlRestoreItemDataGridView_SelectionChanged);

                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    dgv.Rows[i].Selected = false;
                    // Display status message after every 100th row
                    if ((i % 100) == 0)
                    {
                        // Progress again appears at every hundredth index and is overwritten by
                        // the final HandleSelectionChanged call.
                        this.toolStripStatusLabel.Text = String.Format(FmString.ProcessedItems, i);
                    }

                }

                dgv.SelectionChanged += new EventHandler(sqlRestoreItemDataGridView_SelectionChanged);
                HandleSelectionChanged();

            }
            catch (Exception catchException)
            {
                Tm.TraceException(Tm.TraceFm, catchException);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonShowRestoreOptions_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The options pane toggles only while its split container is visible. The button text
            // then names the opposite action, so collapsing the pane sets ShowRestoreOptions and
            // expanding it sets HideRestoreOptions.
            if (this.splitContainerSqlRestoreOptions.Visible != false)
            {
                if (this.splitContainerSqlRestoreOptions.Panel2Collapsed == true)
                {
                    this.toolStripButtonShowRestoreOptions.Text = FmString.HideRestoreOptions;
                    this.splitContainerSqlRestoreOptions.Panel2Collapsed = false;
                }
                else
                {
                    this.toolStripButtonShowRestoreOptions.Text = FmString.ShowRestoreOptions;
                    this.splitContainerSqlRestoreOptions.Panel2Collapsed = true;
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonFilterOptions_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The filter pane toggles through Panel1Collapsed with no visibility precondition, and
            // the button text flips to offer the reverse action.
            if (this.splitContainerSqlRestoreFilter.Panel1Collapsed == true)
            {
                this.toolStripButtonFilterOptions.Text = FmString.HideFilterOptions;
                this.splitContainerSqlRestoreFilter.Panel1Collapsed = false;
            }
            else
            {
                this.toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
                this.splitContainerSqlRestoreFilter.Panel1Collapsed = true;
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonRefreshOptions_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The refresh toolbar is toggled through its Visible property, and the button text
            // offers the reverse action.
            if (this.toolStripRefreshOptions.Visible == true)
            {
                this.toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;
                this.toolStripRefreshOptions.Visible = false;
            }
            else
            {
                this.toolStripButtonRefreshOptions.Text = FmString.HideRefreshOptions;
                this.toolStripRefreshOptions.Visible = true;
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripSplitButtonRunMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            (sender as ToolStripDropDownButton).Text = e.ClickedItem.Text;
            // The clicked item's text is shown on the sender, and its Tag is copied to
            // toolStripDropDownButtonRunMode, so the chosen item's Tag stays on the run-mode
            // button after the drop-down closes.
            this.toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
