/*
 * Initialization half of the SQL backup control: it prepares the managers for the selected
 * computer, sets up the toolbar and grids, and resolves the backup method and destination.
 * InitializeAsync creates the SQL server manager, OEM layer and VSS requestor manager, refreshes
 * them, and copies OEM and SQL product values onto the computer record before registering it.
 * OnInitializedAsync calls _sqlMgr and _oem directly, so they must already be set when it runs. It
 * then configures the UI, restores the saved view, loads the default backup options and finally
 * sets _loaded. InitializeForm runs InitializeAsync(true) and then reads and normalizes the
 * configured backup method and destination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Xml;
using Capability.Contracts;
using Capability.Contracts.Common;
using Capability.Contracts.Mmc;
using Capability.Contracts.Sql;
using Capability.Contracts.Exchange;
using Capability.Implementations;
using Capability.Implementations.Sql;
using Capability.Implementations.Exchange;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlBackup : UserControl
    {
        /// <summary>
        /// Unanchored, case-insensitive pattern: one of six three-letter prefixes, then exactly
        /// four word characters (letters, digits or underscore), then E, so "xxANS1234Exx" contains
        /// a match.
        /// </summary>
        private static string pattern = @"(ANS\w{4}E|ACN\w{4}E|ACO\w{4}E|FMX\w{4}E|FMY\w{4}E|FMV\w{4}E)";
        static Regex _regexMatchErrorMessages = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Same shape as the error pattern but ending in W, so a text can match one pattern and not
        /// the other depending only on the final letter.
        /// </summary>
        private static string pattern2 = @"(ANS\w{4}W|ACN\w{4}W|ACO\w{4}W|FMX\w{4}W|FMY\w{4}W|FMV\w{4}W)";
        static Regex _regexMatchWarningMessages = new Regex(pattern2, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Color _noneSelectableRowBackColor = Color.LightGray;

        private static string MASTERDBNAME = "master";
        private static int VSSBACKUPMAXDBNUM = 100;

        /// <summary>
        /// Does its work only when loading is true or the control has not finished loading; a call
        /// with false after _loaded is set only traces enter and return.
        /// </summary>
        private async Task InitializeAsync(bool loading)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (loading || !_loaded)
            {
                // CR653
                Valmebex.Model.IComputer icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);

                // The SQL manager is created and refreshed once, while the OEM layer and VSS
                // requestor manager are created once but refreshed on every pass.
                if (_sqlMgr == null)
                {
                    _sqlMgr = new SqlServerManager(icomputer);
                    await _sqlMgr.RefreshAsync();
                }

                if (_oem == null)
                {
                    _oem = new OemLayer(icomputer);
                }

                await _oem.RefreshAsync();

                // Needed for vss backup web feature
                if (_vssRequestorManager == null)
                {
                    _vssRequestorManager = new VssRequestorManager(icomputer);
                }

                await _vssRequestorManager.RefreshAsync();

                // Update FmComputerCache with OEM values
                icomputer.OemDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;
                icomputer.OemIsConnectedToFcmServer = _oem.IsConnectedToFcmServer;
                icomputer.OemVisibility = _oem.Visibility.ToString();

                // Reads the product in use for the whole computer, unlike OnInitializedAsync,
                // which asks for the product of a single instance.
                icomputer.SPIU = _sqlMgr.GetSqlProductInUse().ToString();

                // Registered only after all OEM and SQL values are copied, so the stored computer
                // carries the refreshed values.
                ComputerManager.AddIComputer(icomputer);

                UpdateActionMenus();
            } // CR653

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Being async void, the caller resumes at the first await and cannot await completion;
        /// _loaded becomes true only at the very end.
        /// </summary>
        private async void OnInitializedAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Initially hide these panels
            splitContainerSqlBackupFilter.Panel1Collapsed = true;
            splitContainerSqlBackupOptions.Panel2Collapsed = true;

            // Set backup options and filter button texts
            toolStripButtonShowBackupOptions.Text = FmString.ShowBackupOptions;
            toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;

            // Initialize run mode 
            this.toolStripDropDownButtonRunMode.Text = (_runScheduled) ? FmString.RunScheduled : FmString.RunInteractively;
            this.toolStripDropDownButtonRunMode.Tag = 0;

            // Initialize tool strip status label
            toolStripTaskStatusLabelName.Visible = false;
            toolStripTaskStatusLabelMessages.Visible = false;
            toolStripTaskStatusLabelState.Visible = false;
            toolStripTaskProgressBar.Visible = false;
            toolStripTaskProgressBar.Style = ProgressBarStyle.Marquee;
            toolStripTaskProgressBar.Step = 10;

            // The workload name is the SQL instance name used for the version check and the trace
            // message below.
            _sqlInstance = _workloadHostControl._workload.Name;

            await DisplayInitializing();

            await OnShow(true);

            //CR648634 - Detect SQL version and show the correct UI options
            SqlServerManagerBase.SqlProductInUse sqlProductInUse = _sqlMgr.GetSqlProductInUse(_sqlInstance);
            // Relies on the enum order: any value declared after SQL2012 counts as 2012 or newer;
            // both branches set the same button text, and only visibility and _sqlVersion2012
            // differ.
            if ((sqlProductInUse == SqlServerManagerBase.SqlProductInUse.SQL2012) || (sqlProductInUse > SqlServerManagerBase.SqlProductInUse.SQL2012)) 
            {
                _sqlVersion2012 = true;
                toolStripButtonShowDbs.Visible = true;
                toolStripSeparator3.Visible = true;
                toolStripButtonShowDbs.Text = FmString.StandardBackupItems;
            }
            else
            {
                _sqlVersion2012 = false;
                toolStripButtonShowDbs.Visible = false;
                toolStripSeparator3.Visible = false;
                toolStripButtonShowDbs.Text = FmString.StandardBackupItems;
            }

            //Hide extra datagridview columns
            sqlBackupItemDataGridView.Columns[1].Visible = false;
            sqlBackupItemDataGridView.Columns[2].Visible = false;
            sqlBackupItemDataGridView.Columns[3].Visible = false;

            sqlBackupItemGroupFileDataGridView.Columns[1].Visible = false;
            sqlBackupItemGroupFileDataGridView.Columns[2].Visible = false;
            sqlBackupItemGroupFileDataGridView.Columns[3].Visible = false;

            CheckServerConfig();

            // The drop-down's enabled state mirrors _isTsmConfigured as it stands after
            // CheckServerConfig.
            if (this._isTsmConfigured)
            {
                this.toolStripDropDownButton1.Enabled = true;
            }
            else
            {
                this.toolStripDropDownButton1.Enabled = false;
            }

            // Delete Filter Files
            this.userFilterControl1.DeleteFile("tmpSqlDbProtectFilter.xml");
            // Clears the four temporary filter files for database and file views, plain and
            // availability, before the filter settings are initialized.
            this.userFilterControl1.DeleteFile("tmpSqlFileProtectFilter.xml");
            this.userFilterControl1.DeleteFile("tmpSqlAvailabilityDbProtectFilter.xml");
            this.userFilterControl1.DeleteFile("tmpSqlAvailabilityDbFileProtectFilter.xml");

            // Initialize Database view DataGridView column filter settings
            InitializeFilterSettingsDatabaseView("SQLDatabaseViewProtect");

            // Load Database/File View
            _textEntryTimer.Interval = 500;
            _textEntryTimer.Tick += textEntryTimer_Tick;
            // The saved SqlBackupState picks the view: file view is opened by simulating the menu
            // click only when not connected to an FCM server; that case otherwise, the database
            // view, and any unknown value all call PopulateDisplay(true).
            string viewToLoad = Valmebex.Ux.Properties.Settings.Default.SqlBackupState;
            switch (viewToLoad)
            {
                case "toolStripMenuItemDbView":
                    PopulateDisplay(true);
                    break;
                case "toolStripMenuItemFileView":
                    if (!_oem.IsConnectedToFcmServer)
                    {
                        toolStripMenuItemFileView.PerformClick();
                    }
                    else
                    {
                        PopulateDisplay(true);
                    }
                    break;
                default:
                    PopulateDisplay(true);
                    break;
            }

            // Options are initialized before the defaults are fetched, and the property grid edits
            // the same object stored in _sqlBackupOptions.
            await InitializeOptionsAsync();
            // Load default backup options and update UI
            this._sqlBackupOptions = await GetDefaultSqlBackupOptions();
            this.propertyGridSqlBackupOptions.SelectedObject = _sqlBackupOptions;
            UpdateOptions();
            this._loaded = true;

            Tm.TraceInformation(Tm.TraceFm, string.Format("Loaded sqlInstance {0}", _sqlInstance));

            Tm.TraceReturn(Tm.TraceFm);
        }

        private async Task InitializeForm()
        {
            await InitializeAsync(true);

            Valmebex.Model.IComputer icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);

            #region Get Backup Config File Values
            // A null computer also takes the local branch, reading the configuration file
            // directly; a remote computer is queried through the capability manager with its
            // credentials.
            if (icomputer == null || icomputer.IsLocalComputer)
            {
                _backupMethod = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.BACKUPMETHOD).ToUpperInvariant();
                _backupDestination = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.BACKUPDESTINATION).ToUpperInvariant();
                _localDsmAgentName = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOCALDSMAGENTNODE).ToUpperInvariant();
            }
            else
            {
                // Runs on a worker thread; with ConfigureAwait(false) the normalization below may
                // also continue off the UI thread, and it touches only fields and _oem.
                await Task.Run(() =>
                {
                    ICapabilityManagerSql capabilityManagerSql = CapabilityManagerSqlFactory.Create();
                    capabilityManagerSql.TraceMMC = this.TraceCallback;

                    SqlContext sqlContext = new SqlContext();
                    sqlContext.Credential = icomputer.Credential;
                    sqlContext.ComputerName = icomputer.Name;

                    List<ISqlCfgItem> items = capabilityManagerSql.GetSqlCfgDataFromCfgFile(sqlContext);

                    // A missing setting yields an empty string, which the checks below replace
                    // with a default.
                    ISqlCfgItem backupMethodCfgItem = items.Find(cfg => cfg.ConfigName.Equals(SqlSettingConstants.BACKUPMETHOD, StringComparison.InvariantCultureIgnoreCase));
                    _backupMethod = (backupMethodCfgItem != null) ? backupMethodCfgItem.ConfigValue.ToUpperInvariant() : string.Empty;

                    ISqlCfgItem backupDestinationCfgItem = items.Find(cfg => cfg.ConfigName.Equals(SqlSettingConstants.BACKUPDESTINATION, StringComparison.InvariantCultureIgnoreCase));
                    _backupDestination = (backupDestinationCfgItem != null) ? backupDestinationCfgItem.ConfigValue.ToUpperInvariant() : string.Empty;

                    ISqlCfgItem localSqlAgentNodeItem = items.Find(cfg => cfg.ConfigName.Equals(SqlSettingConstants.LOCALDSMAGENTNODE, StringComparison.InvariantCultureIgnoreCase));
                    _localDsmAgentName = (localSqlAgentNodeItem != null) ? localSqlAgentNodeItem.ConfigValue.ToUpperInvariant() : string.Empty;
                }).ConfigureAwait(false);
            }

            // Any value other than Legacy or VSS (case-insensitive), for example "" or "XYZ",
            // becomes "Legacy".
            if (!_backupMethod.Equals("Legacy",StringComparison.InvariantCultureIgnoreCase) && 
                !_backupMethod.Equals("VSS", StringComparison.InvariantCultureIgnoreCase))
            {
                _backupMethod = "Legacy";
            }
            // An unrecognized destination defaults to Local when connected to an FCM server and to
            // TSM otherwise.
            if (!_backupDestination.Equals("Local", StringComparison.InvariantCultureIgnoreCase) && 
                !_backupDestination.Equals("Both", StringComparison.InvariantCultureIgnoreCase) && 
                !_backupDestination.Equals("TSM", StringComparison.InvariantCultureIgnoreCase))
            {
                if (_oem.IsConnectedToFcmServer)
                {
                    _backupDestination = "Local";
                }
                else
                {
                    _backupDestination = "TSM";
                }
            }
            // Unless visibility is FCMTSM, a connection to an FCM server overrides whatever was
            // configured, forcing the VSS method and local destination.
            if (_oem.Visibility != OemLayer.OemVisibility.FCMTSM)
            {
                if (_oem.IsConnectedToFcmServer)
                {
                    _backupMethod = SqlSettingConstants.VSS;
                    _backupDestination = SqlSettingConstants.LOCAL;
                }
            }
            #endregion
        }

        private async void PauseForChart()
        {
            // give some time for the chart to get drawn first before you start populating display
            // the amount of delay needed varies on your system (from 100ms to 200ms)
            await Task.Delay(200);
            // Because the method is async void, its caller returns at once and selection handling
            // runs 200 ms later on the captured context.
            this.HandleSelectionChanged();
        }

        private async void PauseForChart2()
        {
            // give some time for the chart to get drawn first before you start populating display
            // the amount of delay needed varies on your system (from 100ms to 200ms)
            await Task.Delay(200);
            // Identical to PauseForChart: a 200 ms delay followed by HandleSelectionChanged.
            this.HandleSelectionChanged();
        }
    }

}
