/*
 * Handles the restore view's toggle between active and all backups, right-click selection in its
 * grids, the SQL login lookup for restore commands, the binding list with its item caches, and the
 * task status bar. Two parallel sets of state exist: when QueryDpNode returns true, _restoreItems,
 * _showAllObjects and the plain caches are used, otherwise their alwayson counterparts. Data
 * enters through GetBindingItems, which either takes a fresh list and caches each item's Clone
 * result for the database or file view, or rebuilds the binding list from that cache.
 * HandleDisplayActiveOrAll hides inactive rows and the toggle handler makes them visible again.
 * Task progress arrives through the observer built in SetupStatusHandler, and the label
 * TextChanged handlers keep borders and the progress bar in step.
 */
#region using
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Forms;

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Models;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Tasks;
using Valmebex.Ux;
using Valmebex.Ux.Common;
using Valmebex.Xml;
using Microsoft.ManagementConsole;

using Valmebex.ProcessUtils;
#endregion

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlRestore : UserControl
    {
        #region Menu, Button Handlers
        /// <summary>
        /// Toggles between showing only active backups and showing all of them. The button text
        /// names the mode now shown, so text equal to AllBackups means all are shown and the click
        /// switches to active only. The outer if and else run the same steps on the two state sets
        /// chosen by QueryDpNode.
        /// </summary>
        private void toolStripButtonShowBackups_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (QueryDpNode())
                {
                    if (toolStripButtonShowBackups.Text == FmString.AllBackups)
                    {
                        toolStripButtonShowBackups.Text = FmString.ActiveBackups;

                        // Clearing the flag first makes HandleDisplayActiveOrAll hide the rows
                        // whose State starts with Constants.Inactive.
                        _showAllObjects = false;
                        toolStripStatusLabel.Text = String.Empty;

                        HandleDisplayActiveOrAll();
                        toolStripStatusLabel.Text = GetStatusMessage();
                    }
                    else
                    {
                        toolStripStatusLabel.Text = String.Empty;

                        _showAllObjects = true;

                        // The first switch to all backups in this set runs the Refresh action to
                        // load the full list. The flag is set even when SqlDisableAutoRefresh
                        // suppresses that refresh, so later clicks take the cached branch instead.
                        if (!_backupQueryAllCached)
                        {
                            if (!Properties.Settings.Default.SqlDisableAutoRefresh) HandleAction("Refresh");
                            _backupQueryAllCached = true;
                        }
                        else
                        {
                            // Cached path: rows hidden earlier are made visible again in whichever
                            // grid panel is shown. The database view first reapplies the current
                            // search text through RefreshDataGridViewBindingItems; the file view
                            // keeps its rows as bound.
                            DataGridView dataGridView = null;

                            if (panelDatabaseView.Visible)
                            {
                                this.RefreshDataGridViewBindingItems(toolStripTextBoxSearch.Text);
                                dataGridView = this.sqlRestoreItemDataGridView;
                            }
                            else if (panelFileView.Visible)
                            {
                                dataGridView = this.sqlRestoreItemFileMasterDataGridView;
                            }

                            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                            {
                                dataGridViewRow.Visible = true;
                            }

                            toolStripStatusLabel.Text = GetStatusMessage();
                        }
                        // The text now reads AllBackups, so the next click takes the active-only
                        // branch.
                        toolStripButtonShowBackups.Text = FmString.AllBackups;
                    }
                }
                else
                {
                    // Same toggle for the alwayson state. _showAlwaysonAllObjects and
                    // _alwaysonBackupQueryAllCached take the place of the fields used above, while
                    // the grids, panels and button are shared.
                    if (toolStripButtonShowBackups.Text == FmString.AllBackups)
                    {
                        toolStripButtonShowBackups.Text = FmString.ActiveBackups;

                        _showAlwaysonAllObjects = false;
                        toolStripStatusLabel.Text = String.Empty;

                        HandleDisplayActiveOrAll();
                        toolStripStatusLabel.Text = GetStatusMessage();
                    }
                    else
                    {
                        toolStripStatusLabel.Text = String.Empty;

                        _showAlwaysonAllObjects = true;

                        if (!_alwaysonBackupQueryAllCached)
                        {
                            if (!Properties.Settings.Default.SqlDisableAutoRefresh) HandleAction("Refresh");
                            _alwaysonBackupQueryAllCached = true;
                        }
                        else
                        {
                            DataGridView dataGridView = null;

                            if (panelDatabaseView.Visible)
                            {
                                this.RefreshDataGridViewBindingItems(toolStripTextBoxSearch.Text);
                                dataGridView = this.sqlRestoreItemDataGridView;
                            }
                            else if (panelFileView.Visible)
                            {
                                dataGridView = this.sqlRestoreItemFileMasterDataGridView;
                            }

                            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                            {
                                dataGridViewRow.Visible = true;
                            }

                            toolStripStatusLabel.Text = GetStatusMessage();
                        }
                        toolStripButtonShowBackups.Text = FmString.AllBackups;
                    }
                }
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Attaching a handler to DataError stops the DataGridView from showing its default error
        /// dialog; the exception is only traced. The three handlers below do the same for the other
        /// grids.
        /// </summary>
        void sqlRestoreItemFileMasterDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // It is ok to ignore the specific dataError event.
            Tm.TraceException(Tm.TraceFm, e.Exception);
            Tm.TraceReturn(Tm.TraceFm);
        }

        void sqlRestoreItemDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // It is ok to ignore the specific dataError event.
            Tm.TraceException(Tm.TraceFm, e.Exception);
            Tm.TraceReturn(Tm.TraceFm);
        }

        void sqlRestoreItemGroupDetailDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // It is ok to ignore the specific dataError event.
            Tm.TraceException(Tm.TraceFm, e.Exception);
            Tm.TraceReturn(Tm.TraceFm);
        }

        void sqlRestoreItemFileDetailDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // It is ok to ignore the specific dataError event.
            Tm.TraceException(Tm.TraceFm, e.Exception);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Appends the authentication command-line switches for the current instance after
        /// refreshing the login fields from the saved settings. Integrated gives one switch; a SQL
        /// login gives three, including the user and the unprotected password. If no saved login
        /// matches, the fields keep whatever values they held before. Unlike the overload below,
        /// this one adds the user and password even when _runScheduled is set.
        /// </summary>
        private void AddSqlAuthOptions(ref List<String> argsList)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                PopulateSqlInstanceUserIdPwd();
                if (_windowsAuthentication)
                {
                    argsList.Add(String.Format("/SQLAUTHentication={0}", SqlSettingConstants.INTEGRATED));
                }
                else
                {
                    argsList.Add(String.Format("/SQLAUTHentication={0}", SqlSettingConstants.SQLUSERID));
                    argsList.Add(String.Format("/SQLUSER={0}", _sqlUserId));
                    argsList.Add(String.Format("/SQLPassword={0}", _sqlPassword));
                }
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Makes the same choice as the list overload but writes it onto the restore option object.
        /// For a SQL login with _runScheduled set, only SqlAuthentication is assigned, and SqlUser
        /// and SqlPassword on the object are left as they were.
        /// </summary>
        private void AddSqlAuthOptions(ref ISqlRestoreBackupOption RestoreContext)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                PopulateSqlInstanceUserIdPwd();
                if (_windowsAuthentication)
                {
                    RestoreContext.SqlAuthentication = SqlSettingConstants.INTEGRATED;
                }
                else
                {
                    RestoreContext.SqlAuthentication = SqlSettingConstants.SQLUSERID;
                    if (_runScheduled)
                    {
                        // Skip adding SqlUser and SqlPassword for a scheduled command.
                        // The command shall use a scheduled login.
                        Tm.TraceInformation(Tm.TraceFm, "Skip SqlUser and SqlPassword for a scheduled command.");
                    }
                    else
                    {
                        RestoreContext.SqlUser = _sqlUserId;
                        RestoreContext.SqlPassword = _sqlPassword;
                    }
                }
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }


        /// <summary>
        /// Loads SqlLoginSettings.xml from the snap-in folder and copies the entry whose Instance
        /// equals _sqlInstance, ignoring case, into _windowsAuthentication, _sqlUserId and
        /// _sqlPassword; the stored Pw2 value goes through DataProtection.Unprotect. A missing
        /// file, an empty list or no match leaves the three fields untouched. Any exception is
        /// traced and ends the search; since the fields are assigned one by one, one thrown by
        /// Unprotect leaves the first two already updated.
        /// </summary>
        private void PopulateSqlInstanceUserIdPwd()
        {
            Tm.TraceEnter(Tm.TraceFm);
            DataProtection dataProtection = new DataProtection();
            SqlLoginList sqlLoginList = null;
            var xmlUtils = new XmlUtils();
            var name = Files.PathCombine(Folders.FmSnapinFolder, "SqlLoginSettings.xml");

            if (File.Exists(name))
            {
                try
                {
                    sqlLoginList = xmlUtils.Deserialize<SqlLoginList>(name);
                    if (sqlLoginList != null)
                    {
                        foreach (var login in sqlLoginList)
                        {
                            if (login != null && login.Instance.Equals(_sqlInstance, StringComparison.OrdinalIgnoreCase))
                            {
                                _windowsAuthentication = login.WindowsAuthentication;
                                _sqlUserId = login.Name;
                                // The break makes only the first matching entry count; later
                                // entries for the same instance are ignored.
                                _sqlPassword = dataProtection.Unprotect(login.Pw2);
                                break;
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    Tm.TraceException(Tm.TraceFm, error);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Decides whether GetBindingItems takes the incoming list or reuses its caches: true when
        /// _bRefresh is set, otherwise true unless SqlDisableAutoRefresh is on. For example,
        /// _bRefresh false with auto-refresh disabled gives false, so cached items are shown.
        /// </summary>
        private Boolean CheckPopulate()
        {
            Tm.TraceEnter(Tm.TraceFm);
            Boolean calculate = false;

            if (_bRefresh)
            {
                calculate = true;
            }
            else
            {
                if (Properties.Settings.Default.SqlDisableAutoRefresh)
                {
                    calculate = false;
                }
                else
                {
                    calculate = true;
                }
            }
            Tm.TraceReturn(Tm.TraceFm);

            return calculate;
        }

        /// <summary>
        /// Builds the binding list that the grid shows. When CheckPopulate is true, items become
        /// the new list and each item's Clone result is stored in the database or file cache;
        /// otherwise items is ignored and the list is rebuilt from the cache for the current view.
        /// Either way _bRefresh is reset and the search is set to the Name property with an empty
        /// filter, so a forced refresh lasts for one call only.
        /// </summary>
        private void GetBindingItems(List<ISqlRestoreItem> items)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (CheckPopulate())
                {
                    if (QueryDpNode())
                    {
                        _restoreItems = new FmBindingList<ISqlRestoreItem>(items);

                        // The database cache is chosen when the database panel is shown, or when
                        // neither panel is shown and _bPreDatabaseActive is set; every other case
                        // uses the file cache. The same test picks the cache in each branch below,
                        // so a store and a later read agree.
                        if (panelDatabaseView.Visible ||
                            !panelDatabaseView.Visible && !panelFileView.Visible && _bPreDatabaseActive
                           )
                        {
                            // The old cache is cleared before being replaced; with null items it
                            // stays cleared and empty rather than rebuilt.
                            if (_restoreDBItemsCache != null) _restoreDBItemsCache.Clear();
                            if (items != null)
                            {
                                _restoreDBItemsCache = new List<ISqlRestoreItem>();
                                foreach (var item in items)
                                {
                                    // The as cast stores null for any Clone result that is not an
                                    // ISqlRestoreItem.
                                    _restoreDBItemsCache.Add(item.Clone() as ISqlRestoreItem);
                                }
                            }
                        }
                        else
                        {
                            if (_restoreFileItemsCache != null) _restoreFileItemsCache.Clear();
                            if (items != null)
                            {
                                _restoreFileItemsCache = new List<ISqlRestoreItem>();
                                foreach (var item in items)
                                {
                                    _restoreFileItemsCache.Add(item.Clone() as ISqlRestoreItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Alwayson counterpart of the branch above, with its own binding list and
                        // its own two caches.
                        _alwaysonRestoreItems = new FmBindingList<ISqlRestoreItem>(items);

                        if (panelDatabaseView.Visible ||
                            !panelDatabaseView.Visible && !panelFileView.Visible && _bPreDatabaseActive
                           )
                        {
                            if (_alwaysonRestoreDBItemsCache != null) _alwaysonRestoreDBItemsCache.Clear();
                            if (items != null)
                            {
                                _alwaysonRestoreDBItemsCache = new List<ISqlRestoreItem>();
                                foreach (var item in items)
                                {
                                    _alwaysonRestoreDBItemsCache.Add(item.Clone() as ISqlRestoreItem);
                                }
                            }
                        }
                        else
                        {
                            if (_alwaysonRestoreFileItemsCache != null) _alwaysonRestoreFileItemsCache.Clear();
                            if (items != null)
                            {
                                _alwaysonRestoreFileItemsCache = new List<ISqlRestoreItem>();
                                foreach (var item in items)
                                {
                                    _alwaysonRestoreFileItemsCache.Add(item.Clone() as ISqlRestoreItem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No new data: the binding list is rebuilt from the cache the view test
                    // selects, so switching panels shows the items cached for that panel.
                    if (QueryDpNode())
                    {
                        if (panelDatabaseView.Visible ||
                            !panelDatabaseView.Visible && !panelFileView.Visible && _bPreDatabaseActive
                           )
                        {
                            _restoreItems = new FmBindingList<ISqlRestoreItem>(_restoreDBItemsCache);
                        }
                        else
                        {
                            _restoreItems = new FmBindingList<ISqlRestoreItem>(_restoreFileItemsCache);
                        }
                    }
                    else
                    {
                        if (panelDatabaseView.Visible ||
                            !panelDatabaseView.Visible && !panelFileView.Visible && _bPreDatabaseActive
                           )
                        {
                            _alwaysonRestoreItems = new FmBindingList<ISqlRestoreItem>(_alwaysonRestoreDBItemsCache);
                        }
                        else
                        {
                            _alwaysonRestoreItems = new FmBindingList<ISqlRestoreItem>(_alwaysonRestoreFileItemsCache);
                        }
                    }
                }

                if (QueryDpNode())
                {
                    _bRefresh = false;
                    _restoreItems.SearchProperty = "Name";
                    _restoreItems.SearchFilter = string.Empty;
                }
                else
                {
                    _bRefresh = false;
                    _alwaysonRestoreItems.SearchProperty = "Name";
                    _alwaysonRestoreItems.SearchFilter = string.Empty;
                }
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Hides rows whose bound SqlRestoreItem has a State starting with Constants.Inactive, in
        /// whichever of the database or file master grids is visible. It does nothing when the
        /// show-all flag of the current set is true, and it never shows rows again; the toggle
        /// handler does that. Rows bound to other types, or with a null State, stay visible.
        /// </summary>
        private void HandleDisplayActiveOrAll()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (QueryDpNode())
                {
                    if (!_showAllObjects)
                    {
                        if (panelDatabaseView.Visible)
                        {
                            // The current cell is cleared first because a DataGridView refuses to
                            // hide the row that holds it.
                            sqlRestoreItemDataGridView.CurrentCell = null;
                            foreach (DataGridViewRow dataGridViewRow in sqlRestoreItemDataGridView.Rows)
                            {
                                SqlRestoreItem sqlRestoreItem = dataGridViewRow.DataBoundItem as SqlRestoreItem;
                                if (sqlRestoreItem != null && sqlRestoreItem.State != null && sqlRestoreItem.State.StartsWith(Constants.Inactive))
                                {
                                    dataGridViewRow.Visible = false;
                                }
                            }
                        }
                        else if (panelFileView.Visible)
                        {
                            sqlRestoreItemFileMasterDataGridView.CurrentCell = null;
                            foreach (DataGridViewRow dataGridViewRow in sqlRestoreItemFileMasterDataGridView.Rows)
                            {
                                SqlRestoreItem sqlRestoreItem = dataGridViewRow.DataBoundItem as SqlRestoreItem;
                                if (sqlRestoreItem != null && sqlRestoreItem.State != null && sqlRestoreItem.State.StartsWith(Constants.Inactive))
                                {
                                    dataGridViewRow.Visible = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!_showAlwaysonAllObjects)
                    {
                        if (panelDatabaseView.Visible)
                        {
                            sqlRestoreItemDataGridView.CurrentCell = null;
                            foreach (DataGridViewRow dataGridViewRow in sqlRestoreItemDataGridView.Rows)
                            {
                                SqlRestoreItem sqlRestoreItem = dataGridViewRow.DataBoundItem as SqlRestoreItem;
                                // Only set invisible if the state is valid and it starts with 'Inactive'.
                                if (sqlRestoreItem != null && sqlRestoreItem.State != null && sqlRestoreItem.State.StartsWith(Constants.Inactive))
                                {
                                    dataGridViewRow.Visible = false;
                                }
                            }
                        }
                        else if (panelFileView.Visible)
                        {
                            sqlRestoreItemFileMasterDataGridView.CurrentCell = null;
                            foreach (DataGridViewRow dataGridViewRow in sqlRestoreItemFileMasterDataGridView.Rows)
                            {
                                SqlRestoreItem sqlRestoreItem = dataGridViewRow.DataBoundItem as SqlRestoreItem;
                                if (sqlRestoreItem != null && sqlRestoreItem.State != null && sqlRestoreItem.State.StartsWith(Constants.Inactive))
                                {
                                    dataGridViewRow.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        async private void sqlRestoreItemFileMasterDataGridView_SelectionChanged_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A right-click on a row that isn't selected replaces the selection with that row, calls
        /// HandleAutoSelectedOnMouseClick and then runs the context menu's Opening handler; a
        /// right-click on a selected row keeps a multi-row selection. Unlike the shared handler
        /// below, it does not compare against _activeDataGridView.
        /// </summary>
        private void sqlRestoreItemDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            DataGridView currentGridView = this.sqlRestoreItemDataGridView;

            if (e.Button == MouseButtons.Right)
            {
                try
                {
                    var hitTest = currentGridView.HitTest(e.X, e.Y);

                    // HitTest gives a RowIndex of -1 outside any row, such as over a header or
                    // empty space, so the test accepts only real rows.
                    if (hitTest.RowIndex == 0 || hitTest.RowIndex > 0)
                    {
                        // If the current row is NOT selected
                        if (!currentGridView.Rows[hitTest.RowIndex].Selected)
                        {
                            currentGridView.ClearSelection();
                            currentGridView.Rows[hitTest.RowIndex].Selected = true;

                            HandleAutoSelectedOnMouseClick(currentGridView);

                            // A fresh CancelEventArgs is passed, so a Cancel set by the Opening
                            // handler has no effect here.
                            contextMenuStrip1_Opening(sender, new CancelEventArgs());
                        }
                    }
                }
                catch (Exception error)
                {
                    Tm.TraceException(Tm.TraceFm, error);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Shared right-click handler for the file master, group detail and file detail grids. It
        /// reselects the clicked row when that row isn't selected or when the grid differs from
        /// _activeDataGridView, so the first right-click after moving to another grid reselects
        /// even if a row there was already selected. privFunc receives bUpdateActionMenu unchanged;
        /// each caller shown passes false.
        /// </summary>
        private void HandleMouseRightClick(object sender, MouseEventArgs e, DataGridView gridView, HandleMouseRightClickPrivFunc privFunc, Boolean bUpdateActionMenu)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (e.Button == MouseButtons.Right)
            {
                try
                {
                    var hitTest = gridView.HitTest(e.X, e.Y);

                    if (hitTest.RowIndex == 0 || hitTest.RowIndex > 0)
                    {
                        // If the current row is NOT selected
                        if (!gridView.Rows[hitTest.RowIndex].Selected || _activeDataGridView != gridView)
                        {
                            gridView.ClearSelection();
                            gridView.Rows[hitTest.RowIndex].Selected = true;

                            // The callback runs after the clicked row is selected and before the
                            // Opening handler.
                            privFunc(bUpdateActionMenu);

                            contextMenuStrip1_Opening(sender, new CancelEventArgs());
                        }
                    }
                }
                catch (Exception error)
                {
                    Tm.TraceException(Tm.TraceFm, error);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileMasterDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this.HandleMouseRightClick(
                    sender,
                    e,
                    this.sqlRestoreItemFileMasterDataGridView,
                    new HandleMouseRightClickPrivFunc(selectedItem_sqlRestoreItemFileMasterDataGridView),
                    false
            );

            // The active grid is set after the shared handler runs: the handler compares against
            // the grid active before the click, to tell a switch from another grid.
            _activeDataGridView = this.sqlRestoreItemFileMasterDataGridView;

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemGroupDetailDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this.HandleMouseRightClick(
                    sender,
                    e,
                    this.sqlRestoreItemGroupDetailDataGridView,
                    new HandleMouseRightClickPrivFunc(selectedItem_sqlRestoreItemGroupDetailDataGridView),
                    false
            );

            // Recorded after the shared handler for the same reason as in the file master handler
            // above.
            _activeDataGridView = this.sqlRestoreItemGroupDetailDataGridView;

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void sqlRestoreItemFileDetailDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this.HandleMouseRightClick(
                    sender,
                    e,
                    this.sqlRestoreItemFileDetailDataGridView,
                    new HandleMouseRightClickPrivFunc(selectedItem_sqlRestoreItemFileDetailDataGridView),
                    false
            );

            _activeDataGridView = this.sqlRestoreItemFileDetailDataGridView;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Creates the observer that receives WorkloadTaskProgressInformation and routes its next,
        /// completion and error callbacks to the label handlers below. Each call assigns a new
        /// instance to IncomingStatusObserver.
        /// </summary>
        private void SetupStatusHandler()
        {
            IncomingStatusObserver = new FmObserver<WorkloadTaskProgressInformation>();
            IncomingStatusObserver.OnCompletionHandler = StatusOnCompletionHandler;
            IncomingStatusObserver.OnNextHandler = StatusOnNextHandler;
            IncomingStatusObserver.OnErrorHandler = StatusOnErrorActionHandler;
        }

        /// <summary>
        /// Each progress update overwrites the three task labels; their TextChanged handlers then
        /// set the borders and the progress bar.
        /// </summary>
        private void StatusOnNextHandler(WorkloadTaskProgressInformation value)
        {
            // Display the status name, state and messages
            try
            {
                toolStripTaskStatusLabelName.Text = value.Name;
                toolStripTaskStatusLabelState.Text = value.State;
                toolStripTaskStatusLabelMessages.Text = value.Messages;
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        /// <summary>
        /// Shows or hides the three task labels together; hiding the name label also hides the
        /// progress bar through its VisibleChanged handler.
        /// </summary>
        public void HandleStatusLabelVisibility(Boolean value)
        {
            // Display the status name, state and messages
            try
            {
                toolStripTaskStatusLabelName.Visible = value;
                toolStripTaskStatusLabelState.Visible = value;
                toolStripTaskStatusLabelMessages.Visible = value;
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        /// <summary>
        /// Blanking the labels on completion, through the TextChanged handlers, hides the progress
        /// bar and drops the borders.
        /// </summary>
        private void StatusOnCompletionHandler()
        {
            try
            {
                toolStripTaskStatusLabelName.Text = String.Empty;
                toolStripTaskStatusLabelState.Text = String.Empty;
                toolStripTaskStatusLabelMessages.Text = String.Empty;
            }
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        /// <summary>
        /// Only the messages label changes on error; name and state keep their last values, so the
        /// progress bar stays as it was. A null exception changes nothing.
        /// </summary>
        private void StatusOnErrorActionHandler(Exception ex)
        {
            if (ex != null) toolStripTaskStatusLabelMessages.Text = ex.ToString();
        }

        /// <summary>
        /// The progress bar shows only while the name label is visible and has non-blank text. The
        /// name label gets a border only when it and the general status label both have text, and
        /// is flat otherwise. Example: a task name with toolStripStatusLabel empty gives a visible
        /// bar and a flat name label. The general label is checked only when the name text changes.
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
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        /// <summary>
        /// Repeats the progress bar rule from the TextChanged handler so that a visibility change
        /// alone, such as one from HandleStatusLabelVisibility, also updates the bar.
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
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        /// <summary>
        /// The state label gets the bordered style while it holds non-blank text and the flat style
        /// otherwise; whitespace-only text counts as blank. The messages handler below applies the
        /// same rule.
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
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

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
            catch (Exception error)
            {
                Tm.TraceException(Tm.TraceFm, error);
            }
        }

        #endregion

        #region Control/Menu Event Handling
        /// <summary>
        /// Focuses the tool strip that holds the search box and then the inner TextBox, so the text
        /// box ends up with keyboard focus after the click.
        /// </summary>
        void toolStripTextBoxSearch_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            toolStripTextBoxSearch.GetCurrentParent().Focus();
            toolStripTextBoxSearch.TextBox.Focus();
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion
    }
}
