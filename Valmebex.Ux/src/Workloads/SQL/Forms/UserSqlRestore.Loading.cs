/*
 * Sets up the SQL restore control when it loads and keeps its server information current.
 * HandleLoadTask sets the starting toolbar, panel and status-bar state, then awaits OnShow. It
 * then builds the restore options from defaults, the config file and the license state, and
 * records whether the instance runs SQL 2012 or later. Last, it reopens the view named in
 * settings. RefreshConfigurationAsync does work only during load or once HandleLoadTask has set
 * _loaded; it refreshes the OEM layer and copies OEM and SQL results onto the computer object. The
 * three RefreshSelection methods wait briefly, then rerun selection handling for whichever panel
 * is visible.
 */
#pragma warning disable 1591

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Drawing.Printing;
    using System.IO;
    using System.Windows.Forms;
    using Diagnostics = System.Diagnostics;
    using System.Threading.Tasks;

    using Capability.Contracts.FileSystem;
    using Capability.Contracts.Sql;
    using Capability.Implementations.FileSystem;
    using Capability.Implementations.Sql;
    
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Model;
    using Valmebex.Resources.Messages;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Ux.Workloads.SQL.Objects;
    using Valmebex.Ux.Workloads.FileSystem;
    using Dp.Client;
    using Valmebex.ProcessUtils;
    using Valmebex.Mapi;
    using Task = System.Threading.Tasks.Task;

    public partial class UserSqlRestore : UserControl
    {
        public delegate void HandleMouseRightClickPrivFunc(bool bUpdateActionMenu);

        private enum RestoreType
        {
            FullItem,
            GroupItem,
            FileItem
        }

        /// <summary>
        /// The SQL manager is created and refreshed only on the first call, while the OEM layer,
        /// also created once, is refreshed on every call so its license, connection and visibility
        /// values stay current.
        /// </summary>
        private async Task RefreshConfigurationAsync(bool loading = false)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if(loading || _loaded)
            {
                IComputer myComputer = ScopeNodeManager.GetIComputer(this.MyComputerScopeNode);

                if(_sqlMgr == null)
                {
                    _sqlMgr = new SqlServerManager(myComputer);
                    await _sqlMgr.RefreshAsync();
                }

                if(_oem == null)
                {
                    _oem = new Dp.Client.OemLayer(myComputer);
                }

                await _oem.RefreshAsync();

                // These values are stored on the computer object and registered through
                // ComputerManager before the action menus are updated, so the menus are built
                // after the new state is in place.
                myComputer.OemDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;
                myComputer.OemIsConnectedToFcmServer = _oem.IsConnectedToFcmServer;
                myComputer.OemVisibility = _oem.Visibility.ToString();
                myComputer.SPIU = _sqlMgr.GetSqlProductInUse().ToString();

                ComputerManager.AddIComputer(myComputer);

                this.UpdateActionMenus();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This is async void, so the caller never waits for it or sees its exceptions; the catch
        /// traces any failure, and _loaded is set to true even when setup stops part-way.
        /// </summary>
        private async void HandleLoadTask()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Starts with the filter and restore-options panes collapsed and the database view
                // filling the control; the file and VE panels stay hidden until the user picks
                // them.
                this.splitContainerSqlRestoreFilter.Panel1Collapsed = true;
                this.splitContainerSqlRestoreOptions.Panel2Collapsed = true;

                this.toolStripButtonShowRestoreOptions.Text = FmString.ShowRestoreOptions;
                this.toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
                this.toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;

                this.toolStripRefreshOptions.Visible = false;

                this.toolStripDropDownButtonRunMode.Text = _runScheduled ? FmString.RunScheduled : FmString.RunInteractively;
                this.toolStripDropDownButtonRunMode.Tag = 0; // 0 means currently Interactive.

                this.toolStripButtonRefreshOptions.Visible = Valmebex.Ux.Properties.Settings.Default.SqlDisplayRefreshOptions;
                this.toolStripSeparatorRefreshOptions.Visible = Valmebex.Ux.Properties.Settings.Default.SqlDisplayRefreshOptions;
                this.toolStripDropDownButtonRefresh.Text = (Valmebex.Ux.Properties.Settings.Default.SqlDisableAutoRefresh) ?
                                                            FmString.ManualRefreshShortcut : 
                                                            FmString.AutomaticRefreshShortcut;

                this.toolStripTaskStatusLabelName.Visible = false;
                this.toolStripTaskStatusLabelMessages.Visible = false;
                this.toolStripTaskStatusLabelState.Visible = false;

                this.toolStripTaskProgressBar.Visible = false;
                // Marquee style animates without a known amount of progress, so the Step value
                // only matters if the style is later changed to Blocks or Continuous.
                this.toolStripTaskProgressBar.Style = ProgressBarStyle.Marquee;

                this.toolStripTaskProgressBar.Step = 10;

                this.panelDatabaseView.Dock = DockStyle.Fill;
                this.panelDatabaseView.Visible = true;

                this.panelFileView.Visible = false;
                this.panelVeRestoreView.Visible = false;

                _bRefresh = false;

                await OnShow(true);

                // _oem must exist once OnShow returns; if it is still null, reading it throws, the
                // catch traces the error and none of the setup below runs.
                bool bConnectedToFcmServer = _oem.IsConnectedToFcmServer;
                OemLayer.OemVisibility fmNodeType = _oem.Visibility;
                bool bFcmLicenseInstalled = _oem.FcmLicenseInstalled;
                bool bDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;

                // Defaults are instant restore and recovery on, auto-selection off, and "*" as the
                // source server; GetRestoreOptionFromCfgFile runs after them, so anything it sets
                // replaces these values.
                _sqlRestoreOptions = new SqlRestoreOptions();
                _sqlRestoreOptions.InstantRestore = true;
                _sqlRestoreOptions.RunRecovery = true;
                _sqlRestoreOptions.AutoSelected = false;
                _sqlRestoreOptions.WaitForTapeMountsFileInformation = false;
                _sqlRestoreOptions.FromSqlServer = "*";

                this.GetRestoreOptionFromCfgFile();

                // View switching is locked only when connected to the server and the node is not
                // TSM.
                if ((fmNodeType != OemLayer.OemVisibility.TSM) &&
                    bConnectedToFcmServer)
                {
                    // For a node connected to an Inform server that is not a SQL File-mode node, disable view navigation.
                    //
                    this.toolStripDropDownButtonView.Enabled = false;
                }
                else
                {
                    this.toolStripDropDownButtonView.Enabled = true;
                }
                
                // This runs after the config file is read, so without the license a saved setting
                // cannot turn instant restore back on; it is also made read-only in the grid.
                if(false == bFcmLicenseInstalled)
                {
                    this._sqlRestoreOptions.InstantRestore = false;
                    this._sqlRestoreOptions.setReadonly("InstantRestore", true);
                }

                HandleColumnDisplayBasedOnConfig();

                // The grid is bound only after every option change, so it shows the final values
                // and read-only state.
                this.propertyGridRestoreOptions.SelectedObject = _sqlRestoreOptions;

                _sqlInstance = this._workloadHostControl._workload.Name;

                // The greater-than test treats every enum value after SQL2012 as a newer version,
                // so SQL2012 and anything later set _sqlVersion2012 and show the Backups button.
                SqlServerManager.SqlProductInUse spiu = _sqlMgr.GetSqlProductInUse(_sqlInstance);

                if ((spiu == SqlServerManager.SqlProductInUse.SQL2012) || (spiu > SqlServerManager.SqlProductInUse.SQL2012))
                {
                    // SQL 2012 or greater
                    //

                    _sqlVersion2012 = true;
                    toolStripButtonBackups.Visible = true;
                    toolStripButtonBackups.Text = FmString.DpBackups;
                }
                else
                {
                    // SQL 2008 or 2008 R2
                    //

                    _sqlVersion2012 = false;
                    toolStripButtonBackups.Visible = false;
                    toolStripButtonBackups.Text = FmString.DpBackups;
                }
                
                if (toolStripButtonBackups.Text == FmString.DpBackups)
                {
                    _tsmNodeType = RestoreCommonSTRING.DPNODE;
                }
                else
                {
                    _tsmNodeType = RestoreCommonSTRING.ALWAYSONNODE;
                }

                // Both temporary filter files are deleted before the database-view filter settings
                // are initialized.
                this.userFilterControl1.DeleteFile("tmpSqlDbRecoverFilter.xml");
                this.userFilterControl1.DeleteFile("tmpSqlFileRecoverFilter.xml");

                this.InitializeFilterSettingsDatabaseView();

                this._defaultSelectableRowBackColor = this.sqlRestoreItemFileMasterDataGridView.DefaultCellStyle.SelectionBackColor;

                // The timer ticks every 500 ms into textEntryTimer_Tick.
                _textEntryTimer.Interval = 500;//500 miliseconds or 1/2 second
                _textEntryTimer.Tick += new EventHandler(textEntryTimer_Tick); 
                

                // The saved state holds a menu item name. The files and VE views are reopened by
                // clicking their menu item only when not connected to the FCM server, in line with
                // the locked view switch. In every other case, including an unknown or empty name,
                // the database view is populated instead.
                String stateOfRestoreWindow = Valmebex.Ux.Properties.Settings.Default.SqlRestoreState;
                switch (stateOfRestoreWindow)
                { 
                    case "filesToolStripMenuItem1": 
                        if(bConnectedToFcmServer == false) 
                        { 
                            this.filesToolStripMenuItem1.PerformClick();
                        }
                        else
                        {
                            this.PopulateDisplay(true);
                        }
                        break; 
                    case "databasesToolStripMenuItem1": 
                        this.PopulateDisplay(true); 
                        break; 
                    case "veDatabasesToolStripMenuItem":
                        if (bConnectedToFcmServer == false) 
                        { 
                            this.veDatabasesToolStripMenuItem.PerformClick();
                        }
                        else
                        {
                            this.PopulateDisplay(true);
                        }
                        break;
                    default:
                        this.PopulateDisplay(true);
                        break; 
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            _loaded = true;

            Tm.TraceReturn(Tm.TraceFm);
        }

        #region Handle Selection Change

        /// <summary>
        /// The visibility check runs before the 200 ms wait, not after it; since the method is
        /// async void, callers go on at once and HandleSelectionChanged runs later on the UI
        /// context.
        /// </summary>
        private async void RefreshSelectionForDatabaseView()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (this.panelDatabaseView.Visible)
            {
                await Task.Delay(200);

                this.HandleSelectionChanged();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// The check is the reverse of the database-view version: it acts whenever the database
        /// panel is hidden, so it covers both the file and VE panels.
        /// </summary>
        private async void RefreshSelectionForOtherViews()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (!this.panelDatabaseView.Visible)
            {
                await Task.Delay(200);

                this.HandleSelectionChanged();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Same delayed pattern, limited to the file panel, which HandleLoadTask hides at start.
        /// </summary>
        private async void RefreshSelectionForFileView()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (this.panelFileView.Visible)
            {
                await Task.Delay(200);

                this.HandleSelectionChanged();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion
    }

}

#pragma warning restore 1591
