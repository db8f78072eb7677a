/*
 * Lists the SQL Server databases, or their filegroups and files, that can be backed up on the
 * computer behind the current scope node, and turns the grid selection into the context-menu items
 * of the workload tab. InitializeOptionsAsync restores the saved backup options and the last SQL
 * user, works out from the OEM layer whether TSM is a usable destination, and then calls
 * PopulateDisplay. PopulateDisplay shows an in-progress placeholder row, builds a SqlContext for
 * the chosen instance and submits a WorkloadTask. The task's BackgroundWork step rebuilds
 * _listDataBases or _listFileGroupAndFiles, and its UpdateUI step binds both lists to the grids
 * and refreshes the status text. Which list is rebuilt depends on which panel is visible, and the
 * database list is used when neither panel is visible. Initialize has to supply the host and the
 * form view first, because the scope-node properties, the menu updates and every refresh depend on
 * _selectableItemsFormsView.
 */
namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using Valmebex.Common;
    using Microsoft.ManagementConsole;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Capability.Contracts.Common;
    using Valmebex.Ux.BaseClasses;
    using Dp.Client;
    using Capability.Contracts.Sql;
    using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
    using Valmebex.Ux.Properties;
    using Capability.Implementations.Sql;
    using Valmebex.Ux.Workloads.Common.Forms;
    using Valmebex.Ux.Workloads.SQL.Objects;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Tasks;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Ux.Views;
    using Valmebex.Resources.Messages;
    using System.Linq;

    public partial class UserSqlBackup : UserControl
    {
        /// <summary>
        /// Scope node of the form view this control sits in. It is null until Initialize has stored
        /// the view, and also null when the view's ScopeNode is not an FmScopeNode, because the
        /// "as" cast yields null rather than throwing.
        /// </summary>
        public FmScopeNode MyScopeNode
        {
            get
            {
                if (_selectableItemsFormsView != null)
                {
                    return _selectableItemsFormsView.ScopeNode as FmScopeNode;
                }
                return null;
            }
        }

        /// <summary>
        /// Computer node that owns MyScopeNode, looked up through ScopeNodeManager. PopulateDisplay
        /// reads its NodeInstanceId, and the background work uses it to choose between local and
        /// remote credentials.
        /// </summary>
        public FmScopeNode MyComputerScopeNode
        {
            get
            {
                if (MyScopeNode != null)
                {
                    return ScopeNodeManager.GetComputerScopeNode(MyScopeNode);
                }
                return null;
            }
        }

        /// <summary>
        /// Stores the host control and the form view that IsThisControlSelected and the menu
        /// updates rely on. The direct cast throws InvalidCastException if the view is not a
        /// SelectableItemsFormView.
        /// </summary>
        public void Initialize(Ux.Parts.DataWorkloadSelectableItems.WorkloadHostControl host, FormView view)
        {
            _workloadHostControl = host;
            _selectableItemsFormsView = (SelectableItemsFormView)view;
        }

        /// <summary>
        /// With loading set, the full form initialization is awaited. Otherwise the lists are
        /// refreshed in place, without first replacing the grid contents with the in-progress row.
        /// </summary>
        public async Task OnShow(bool loading = false)
        {
            if (loading)
                await this.InitializeForm();
            else
                this.PopulateDisplay(false);
        }

        private SelectableItemsFormView _selectableItemsFormsView;
        private WorkloadHostControl _workloadHostControl;

        /// <summary>
        /// Database rows bound to the database grid. PopulateDisplayBackgroundWork replaces this
        /// instance on each refresh, so code that captured the old reference keeps reading stale
        /// rows.
        /// </summary>
        private FmBindingList<ISqlBackupItem> _listDataBases = new FmBindingList<ISqlBackupItem>();
        /// <summary>
        /// Filegroup and file rows bound to the file grid. It is rebuilt only when the file view is
        /// the active one.
        /// </summary>
        private FmBindingList<ISqlBackupItemGroupFile> _listFileGroupAndFiles = new FmBindingList<ISqlBackupItemGroupFile>();
        private SqlBackupOptions _sqlBackupOptions;
        private string _sqlInstance = string.Empty;
        private string _sqlUserId;
        private string _sqlPassword;
        private bool _windowsAuthentication = true;
        private Timer _textEntryTimer = new Timer();

        /// <summary>
        /// Set by CheckServerConfig from the OEM visibility mode and the FCM connection state. It
        /// stays false if that check throws.
        /// </summary>
        private bool _isTsmConfigured = false;
        private bool _runScheduled = false;
        private string _backupDestination = "";
        private string _backupMethod = "";
        /// <summary>
        /// Chooses the database list when neither view panel is visible. It starts true and is not
        /// changed anywhere in this code.
        /// </summary>
        private bool _bPreDatabaseActive = true;

        /// <summary>
        /// Any capability call held here is cancelled when the selection changes in either grid.
        /// </summary>
        private ICapabilityManagerSql _cmsCancel = null;
        
        private OemLayer _oem;
        private SqlServerManager _sqlMgr;
        private string _localDsmAgentName = "";
        private VssRequestorManager _vssRequestorManager;
        private bool _loaded;
        
        public FmObserver<WorkloadTaskProgressInformation> IncomingStatusObserver;

        ToolStripStatusLabelBorderSides _borderSides = ToolStripStatusLabelBorderSides.Left;

        Border3DStyle _borderStyle = Border3DStyle.SunkenOuter;

        Border3DStyle _borderStyleFlat = Border3DStyle.Flat;

        ToolStripStatusLabelBorderSides _borderSidesNone = ToolStripStatusLabelBorderSides.None;

        bool _sqlVersion2012 = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource sqlBackupItemBindingSource;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDbView;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileView;
        private System.Windows.Forms.BindingSource sqlBackupItemGroupFileBindingSource;
        private System.Windows.Forms.ToolStripButton toolStripButtonFilterOptions;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowBackupOptions;
        private System.Windows.Forms.SplitContainer splitContainerSqlBackupFilter;
        private UserFilterControl userFilterControl1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.SplitContainer splitContainerSqlBackupOptions;
        private System.Windows.Forms.PropertyGrid propertyGridSqlBackupOptions;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButtonSelectAll;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRunMode;
        private System.Windows.Forms.ToolStripMenuItem runInteractivelyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runScheduledToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSearch;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panelDbView;
        private System.Windows.Forms.DataGridView sqlBackupItemDataGridView;
        private System.Windows.Forms.Panel panelFileView;
        private System.Windows.Forms.DataGridView sqlBackupItemGroupFileDataGridView;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelMessages;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelState;
        private System.Windows.Forms.ToolStripProgressBar toolStripTaskProgressBar;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowDbs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbNameDataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn GroupName;
        private System.Windows.Forms.DataGridViewTextBoxColumn LogicalName;
        private System.Windows.Forms.DataGridViewTextBoxColumn spaceUsedInMBDataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn physicalNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SqlAagName;
        private System.Windows.Forms.DataGridViewTextBoxColumn SqlReplicaRole;
        private System.Windows.Forms.DataGridViewTextBoxColumn DbSyncStateDesc;
        private System.Windows.Forms.DataGridViewTextBoxColumn spaceUsedInMBDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn logUsedInMBDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn compatibilityDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn attributesDataGridViewTextBoxColumn;

        #region events

        /// <summary>
        /// Starts in database view: the database panel fills the control and the file panel is
        /// hidden. The file grid refuses user-added rows, so only rows from the bound list appear
        /// in it.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand)]
        public UserSqlBackup()
        {
            InitializeComponent();

            //  Default view is Database View
            panelDbView.Visible = true;
            panelDbView.Dock = DockStyle.Fill;
            panelFileView.Visible = false;
            userFilterControl1.DisplayFilterFileOptions = true;

            // deny adding rows manually to SqlBackupItemGroupFileDataGridView
            sqlBackupItemGroupFileDataGridView.AllowUserToAddRows = false;

            SetupStatusHandler();

        }

        /// <summary>
        /// The message is cast with "as", so a value that is not a string is traced as null.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Skips all work in the designer. It also skips work once InitializeOptionsAsync has set
        /// _loaded, so a repeated Load event does not re-query the server. Any exception is traced
        /// and not rethrown, because this is an async void handler.
        /// </summary>
        private async void UserSqlBackup_Load(object sender, EventArgs e)
        {
            try
            {
                if (DesignMode == true)
                {
                    return;
                }

                if (_loaded)
                    return;

                OnInitializedAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Initialization order matters here. Instance and credentials come first, then the saved
        /// options, then CheckServerConfig, so that _isTsmConfigured is set before PopulateDisplay
        /// builds the first query.
        /// </summary>
        private async Task InitializeOptionsAsync()
        {
            try
            {
                // Update the instances and ports on the UI
                PopulateSqlInstanceUserIdPwd();

                //  Defaults
                _sqlBackupOptions = SqlBackupOptions.FromString(Settings.Default.SqlDpBackupOptions);
                // Method and destination are copied out of the options string parsed from
                // Settings.SqlDpBackupOptions.
                _backupMethod = _sqlBackupOptions.Method;
                _backupDestination = _sqlBackupOptions.Destination;

                _sqlUserId = Settings.Default.SqlLastUserName;
                // The last SQL user name and its stored token are restored, but Windows
                // authentication is still forced on below.
                _sqlPassword = Settings.Default.SqlLastUserToken; 

                _windowsAuthentication = true;

                // create property grid and populate widgets
                propertyGridSqlBackupOptions.DataBindings.Add("SelectedObject", Settings.Default, "SqlDpBackupOptions", false,
                    DataSourceUpdateMode.OnPropertyChanged, Settings.Default);

                // When CopyOnly is not set, CheckOnly is cleared and ExpireDays is reset to 0. For
                // example, saved options with CopyOnly false and ExpireDays 30 are shown here with
                // ExpireDays 0.
                if (!_sqlBackupOptions.CopyOnly)
                {
                    _sqlBackupOptions.CheckOnly = false;
                    _sqlBackupOptions.ExpireDays = 0;
                }

                // The placeholder row is shown before the slower server checks and the query run.
                await DisplayInitializing();

                CheckServerConfig();

                PopulateDisplay(true);

                // Set only after every step above has succeeded. After an exception _loaded stays
                // false, so the next Load event runs the initialization again.
                _loaded = true;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Replaces the visible grid's data with a single row whose DbName is the in-progress text,
        /// then refreshes the menus for that row. If neither panel is visible, nothing changes.
        /// </summary>
        private async Task DisplayInitializing()
        {
            try
            {
                // Display break message
                if (panelDbView.Visible)
                {
                    // setup the database view
                    sqlBackupItemBindingSource.DataSource = new List<ISqlBackupItem>
                    {
                        new SqlBackupItem
                        {
                            DbName = FmString.InProgress2
                        }
                    };

                    UpdateActionMenus();
                }
                else if (panelFileView.Visible)
                {
                    // setup the filegroup and files view
                    sqlBackupItemGroupFileBindingSource.DataSource = new List<ISqlBackupItemGroupFile>
                    {
                        new SqlBackupItemGroupFile
                        {
                            DbName = FmString.InProgress2
                        }
                    };

                    UpdateActionMenus();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Sets up the shared filter control for the database grid. Each type's full name maps to
        /// the operators the control offers for columns of that type.
        /// </summary>
        private void InitializeFilterSettingsDatabaseView(string filterIdentifier)
        {
            var stringType = typeof(String).FullName;
            var boolType = typeof(Boolean).FullName;
            // In this view the operator set named uintOps is keyed on the full name of ulong.
            var uintType = typeof(ulong).FullName;

            //  allow type based filtering for the task items

            List<string> stringOps = new List<string>
            {
                "<",
                ">",
                "=",
                "<>",
                "Contains",
                "NotContains"
            };

            List<string> boolOps = new List<string>
            {
                "=",
                "<>"
            };

            List<string> uintOps = new List<string>
            {
                "<",
                ">",
                "=",
                "<>"
            };

            // The control is reset and its type table is cleared before the new entries are added,
            // so operators from the file view do not carry over.
            userFilterControl1.Initialize();
            userFilterControl1.FilterIdentifier = filterIdentifier;
            userFilterControl1.FilterVersion = "1.0";

            userFilterControl1.TypeOperators.Clear();

            // filter rules on types
            userFilterControl1.TypeOperators.Add(stringType, stringOps);
            userFilterControl1.TypeOperators.Add(boolType, boolOps);
            userFilterControl1.TypeOperators.Add(uintType, uintOps);
            userFilterControl1.SetOperatorChoices();
            // The columns offered for filtering are taken from the database grid together with the
            // SqlBackupItem type.
            userFilterControl1.ColumnChoices = userFilterControl1.GetColumnChoiceListFromDataGridView(
                this.sqlBackupItemDataGridView,
                typeof(SqlBackupItem));

            // The lambda reads the _listDataBases field each time it is called, so rules still
            // reach the list after a refresh has replaced it. A null list is skipped.
            userFilterControl1.ApplyFilterCallback = (FilterRuleList ruleList) =>
            {
                if (_listDataBases != null)
                {
                    _listDataBases.FilterRules = ruleList;
                }
            };

            // Setting FilterRules to null removes the filter, so every row is shown again.
            userFilterControl1.ClearFilterCallback = (FilterRuleList _) =>
            {
                if (_listDataBases != null)
                {
                    _listDataBases.FilterRules = null;
                }
            };
        }

        /// <summary>
        /// Same setup as the database view, but bound to the file grid and the
        /// SqlBackupItemGroupFile type.
        /// </summary>
        private void InitializeFilterSettingsFilesView(string filterIdentifier)
        {
            //  Define supported operator sets based upon column types, the control will use these to
            //  populate the choices UI based upon the actual types of data displayed in the data grid view

            var stringType = typeof(String).FullName;
            var boolType = typeof(Boolean).FullName;
            // In this view the operator set named uintOps is keyed on the full name of int, not
            // ulong.
            var uintType = typeof(int).FullName;

            //  allow type based filtering for the task items

            List<string> stringOps = new List<string>
            {
                "<",
                ">",
                "=",
                "<>",
                "Contains",
                "NotContains"
            };

            List<string> boolOps = new List<string>
            {
                "=",
                "<>"
            };

            List<string> uintOps = new List<string>
            {
                "<",
                ">",
                "=",
                "<>"
            };

            userFilterControl1.Initialize();
            userFilterControl1.FilterIdentifier = filterIdentifier;
            userFilterControl1.FilterVersion = "1.0";

            userFilterControl1.TypeOperators.Clear();

            // filter rules on types
            userFilterControl1.TypeOperators.Add(stringType, stringOps);
            userFilterControl1.TypeOperators.Add(boolType, boolOps);
            userFilterControl1.TypeOperators.Add(uintType, uintOps);
            userFilterControl1.SetOperatorChoices();
            userFilterControl1.ColumnChoices = userFilterControl1.GetColumnChoiceListFromDataGridView(
                this.sqlBackupItemGroupFileDataGridView, typeof(SqlBackupItemGroupFile));

            // Unlike the database view, this callback has no null check on the list.
            userFilterControl1.ApplyFilterCallback = (FilterRuleList ruleList) =>
            {
                _listFileGroupAndFiles.FilterRules = ruleList;
            };

            userFilterControl1.ClearFilterCallback = (FilterRuleList _) =>
            {
                _listFileGroupAndFiles.FilterRules = null;
            };
        }

        /// <summary>
        /// Maps the OEM mode to _isTsmConfigured. FCMTSM gives true only when there is no FCM
        /// server connection, TSM always gives true, and FCM or any other mode gives false. If
        /// reading _oem throws, the previous value is kept.
        /// </summary>
        private void CheckServerConfig()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                OemLayerBase.OemVisibility oemVisibility = _oem.Visibility;
                bool isConnectedToFcmServer = _oem.IsConnectedToFcmServer;

                // See if each task should be configured, and set the member variables for each one.
                if (oemVisibility == Dp.Client.OemLayerBase.OemVisibility.FCMTSM)
                {
                    // In GUI mode, we're not configured unless we are NOT a FCM client
                    if (isConnectedToFcmServer)
                    {
                        // we are connected to FCM server - this is used to hide/show the UX fields TSM as destination.
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        // we are not connected to FCM server
                        _isTsmConfigured = true;
                    }
                }
                else if (oemVisibility == Dp.Client.OemLayerBase.OemVisibility.TSM)
                {
                    // In TSM mode, we're configured if we are a DP/FCM client
                    _isTsmConfigured = true;
                }
                else if (oemVisibility == Dp.Client.OemLayerBase.OemVisibility.FCM)
                {
                    // Both branches of this check set the same value, so in FCM mode the flag is
                    // false whether or not an FCM server is connected.
                    if (isConnectedToFcmServer)
                    {
                        // we are connected to FCM server
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        // we are not connected to FCM server
                        _isTsmConfigured = false;
                    }
                }
                else
                {
                    _isTsmConfigured = false;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// displayInProgress is true when not to display content until scans are complete
        /// displayInProgress is false when we have data to show
        /// </summary>
        /// <param name="displayInProgress"></param>
        private void PopulateDisplay(bool displayInProgress)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (displayInProgress)
                {
                    if (panelDbView.Visible)
                    {
                        // setup the database view
                        sqlBackupItemBindingSource.DataSource = new List<ISqlBackupItem>
                    {
                        new SqlBackupItem
                        {
                            DbName = FmString.InProgress2
                        }
                    };
                        UpdateActionMenus();
                    }
                    else if (panelFileView.Visible)
                    {
                        // setup the filegroup and files view
                        sqlBackupItemGroupFileBindingSource.DataSource = new List<ISqlBackupItemGroupFile>
                    {
                        new SqlBackupItemGroupFile
                        {
                            DbName = FmString.InProgress2
                        }
                    };

                        UpdateActionMenus();
                    }
                }

                // clear statusStrip text for database and fileset transitions
                toolStripStatusLabel.Text = string.Empty;

                // The wildcard search pattern and the "*" component entry ask for every database
                // on the instance.
                string searchPattern = "*";

                // populate database objects
                ISqlBackupOptionsInfo _sqlBackupOptionsInfo = new SqlBackupOptionsInfo();

                // Assume our user name is the same with sql server when populating the UI
                PopulateSqlInstanceUserIdPwd();
                // AddSqlAuthOptions fills the options object passed by ref. The context then
                // copies its authentication mode, user and password.
                AddSqlAuthOptions(ref _sqlBackupOptionsInfo);

                // The port is null when the instance does not match any known server instance.
                // Trace file and flags are quoted and passed only when SqlTraceEnableDp is set.
                // The local configuration file is used only for a local computer, and a remote
                // computer gets an empty string.
                var sqlContext = new SqlContext
                {
                    searchPattern = searchPattern,
                    Components = new List<string>() { "*" },
                    SqlInstanceName = _sqlInstance,
                    Port = GetPortByInstance(_sqlInstance),
                    BackupComponentOptionlst = new List<ISqlBackupOptionsInfo>() { _sqlBackupOptionsInfo },
                    SqlAuthentication = _sqlBackupOptionsInfo.SqlAuthentication,
                    SqlUser = _sqlBackupOptionsInfo.SqlUser,
                    SqlPassword = _sqlBackupOptionsInfo.SqlPassword,
                    TraceFile = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileSql) : null,
                    TraceFlags = Settings.Default.SqlTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Settings.Default.SqlTraceFlags) : null,
                    bCOMPATibilityinfo = true,
                    CommandList = new List<string[]>(),
                    ConfigFile = IsARemoteComputer() ? string.Empty : Valmebex.Common.Files.DpSqlCfgFile,
                };

                var data = new SqlData
                {
                    Context = sqlContext,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };

                data.ArgsList = new List<string>();

                // BackgroundWork stores the rebuilt list in a field, UpdateUI binds that field to
                // the grid, and BackgroundWorkComplete refreshes the task status fields.
                var task = new WorkloadTask
                {
                    Name = "GetSqlComponent",
                    MyData = data,
                    Description = FmString.ObtainListOfSqlComponents,
                    BackgroundWork = PopulateDisplayBackgroundWork,
                    UpdateUI = PopulateDisplayUpdateUI,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                };

                WorkloadTaskManager.SubmitTask(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Returns the TCP port of the first server instance whose FullInstanceName equals the
        /// given name exactly, using the ordinal, case-sensitive string.Equals. It returns null
        /// when there is no match or when reading ServerInstances throws.
        /// </summary>
        private string GetPortByInstance(string sqlInstance)
        {
            string ret = null;
            
            try
            {
                var listServerInstance = _sqlMgr.ServerInstances;
                foreach (SqlServerManagerBase.SqlServerInstanceInfo instanceInfo in listServerInstance)
                {
                    if (instanceInfo.FullInstanceName.Equals(sqlInstance))
                    {
                        ret = instanceInfo.InstanceTcpPort;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return ret;
        }
        
        /// <summary>
        /// Runs the SQL query for the active view and replaces the matching list field. If the
        /// query throws, the old list stays in place, and the list for the other view is never
        /// touched.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            var data = task.MyData as SqlData;
            var sqlContext = data.Context;

            // set either remote credential or local
            if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
            {
                // get credential
                sqlContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);

                // get remote computer name
                sqlContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
            }

            try
            {
                // populate our internal structure data, based upon view
                if (panelDbView.Visible || (!panelDbView.Visible && !panelFileView.Visible && _bPreDatabaseActive))
                {
                    List<ISqlBackupItem> listDatabases = GetDbInfoByDbNames(sqlContext);
                    _listDataBases = new FmBindingList<ISqlBackupItem>(listDatabases);
                    _listDataBases.SearchProperty = "DbName";
                    // An empty search filter puts no search restriction on the new list, so every
                    // row it holds is shown.
                    _listDataBases.SearchFilter = String.Empty;
                }
                else
                {
                    List<ISqlBackupItemGroupFile> listFileGroupFiles = GetDbGroupFileInfoByDbNames(sqlContext);

                    _listFileGroupAndFiles = new FmBindingList<ISqlBackupItemGroupFile>(listFileGroupFiles);
                    _listFileGroupAndFiles.SearchProperty = "DbName";
                    _listFileGroupAndFiles.SearchFilter = String.Empty;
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
        /// Both binding sources are rebound, including the one whose list was not rebuilt, so each
        /// grid always shows the current field instance.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // bind database and fileset controls to list object
                sqlBackupItemBindingSource.DataSource = _listDataBases;

                sqlBackupItemGroupFileBindingSource.DataSource = _listFileGroupAndFiles;

                // AAG items are shown only when the ShowDbs button is visible and its text is
                // currently the AAG label. In every other case the non-AAG items are shown.
                if (toolStripButtonShowDbs.Visible)
                {
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                        this.DisplayAAGBackupItems();
                    else
                        this.DisplayNoneAAGBackupItems();
                }
                else
                {
                    this.DisplayNoneAAGBackupItems();
                }

                // update the status to reflect the total number of databases or filesets
                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Builds the status text from three counts: visible rows, all rows, and visible selected
        /// rows. For example, 3 visible rows out of 5 with 1 selected are passed as "3", "5", "1"
        /// to DisplayedAndSelected, and "n0" adds group separators to larger numbers. The result is
        /// an empty string when the list or the grid is missing, or when counting throws.
        /// </summary>
        private string GetStatusMessage()
        {
            string ret = String.Empty;

            try
            {
                int displayedCount;
                int selectedCount;

                // count the displayed and selected rows
                if (panelDbView.Visible || (!panelDbView.Visible && !panelFileView.Visible && _bPreDatabaseActive))
                {
                    if ((_listDataBases != null) && (_listDataBases.SourceList != null) && (sqlBackupItemDataGridView != null))
                    {
                        displayedCount = 0;
                        selectedCount = 0;
                        DataGridView datagrid = sqlBackupItemDataGridView;

                        foreach (DataGridViewRow row in datagrid.Rows)
                        {
                            if (row.Visible)
                                displayedCount++;
                        }

                        foreach (DataGridViewRow row in datagrid.SelectedRows)
                        {
                            if (row.Visible)
                                selectedCount++;
                        }

                        ret = string.Format(FmString.DisplayedAndSelected, displayedCount.ToString("n0"),
                            datagrid.Rows.Count.ToString("n0"), selectedCount.ToString("n0"));
                    }
                }
                else
                {
                    if ((_listFileGroupAndFiles != null) && (_listFileGroupAndFiles.SourceList != null) && (sqlBackupItemGroupFileDataGridView != null))
                    {
                        // Its return value is not used here.
                        GetFileViewSeletedRowsInfo();
                        displayedCount = 0;
                        selectedCount = 0;
                        DataGridView datagrid = sqlBackupItemGroupFileDataGridView;

                        foreach (DataGridViewRow row in datagrid.Rows)
                        {
                            if (row.Visible)
                                displayedCount++;
                        }

                        foreach (DataGridViewRow row in datagrid.SelectedRows)
                        {
                            if (row.Visible)
                                selectedCount++;
                        }

                        ret = string.Format(FmString.DisplayedAndSelected, displayedCount.ToString("n0"),
                        datagrid.Rows.Count.ToString("n0"), selectedCount.ToString("n0"));
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return ret;
        }

        /// <summary>
        /// Only passes the finished task to UpdateTaskStatusFields, tracing any failure, and
        /// returns the same task object.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }
        #endregion events

        #region Databases

        /// <summary>
        /// Returns the DbName of each item in the current database list. When the list is empty, a
        /// refresh is requested first. Each item is cast to SqlBackupItem, so an item of any other
        /// type ends the loop with a traced exception, and only the names collected up to that
        /// point are returned.
        /// </summary>
        public List<string> GetDatabaseList()
        {
            List<string> retList = new List<string>();
            try
            {
                if (_listDataBases != null)
                {
                    if (_listDataBases.Count == 0)
                    {
                        PopulateDisplay(false);
                    }
                    foreach (SqlBackupItem dbItem in _listDataBases)
                    {
                        retList.Add(dbItem.DbName);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return retList;
        }

        /// <summary>
        /// A pending capability call is cancelled before the menus and the status text are updated
        /// for the new selection.
        /// </summary>
        private async void sqlBackupItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // try to cancel any in process UI task. task may run at completion with no effect to dgv panel
            if (_cmsCancel != null)
                _cmsCancel.Cancel();

            HandleSelectionChanged();
        }

        /// <summary>
        /// Shared by both grids. The menus follow the visible panel, and the status counts follow
        /// the same panel test used by the background work.
        /// </summary>
        private void HandleSelectionChanged()
        {
            UpdateActionMenus();
            toolStripStatusLabel.Text = GetStatusMessage();
        }
        #endregion Databases

        #region Filesets

        private async void sqlBackupItemGroupFileDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // try to cancel any in process UI task. task may run at completion with no effect to dgv panel
            if (_cmsCancel != null)
                _cmsCancel.Cancel();

            HandleSelectionChanged();
        }
        #endregion Filesets

        #region UpdateMenus

        /// <summary>
        /// Menus are updated only while the host node's selected tab is the backup tab of this
        /// workload, and only for the panel that is currently visible.
        /// </summary>
        public void UpdateActionMenus()
        {
            try
            {
                // if this surface was selected
                if (IsThisControlSelected())
                {
                    if (panelDbView.Visible)
                    {
                        UpdateActionMenusForDatabaseView();
                    }
                    else if (panelFileView.Visible)
                    {
                        UpdateActionMenusForFileSetGroupView();
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Determine if the FCM node selected and our selected workload tab is shown.
        /// </summary>
        /// <returns></returns>
        private bool IsThisControlSelected()
        {
            // Returns false when there is no scope node yet. Otherwise the workload names are
            // compared case-insensitively, and the selected tab index must equal tabBackup.
            bool retval = false;

            if (MyScopeNode != null)
            {
                // Any scope events come from the FCM namespace, and we execute them. However, we don't 
                // have any UI objects on the FCM namespace, only associated node/akin on computer scope tree.

                // Is the scope node we see in the UI on the namespaces selected tab (nested computer node)
                WorkloadHostControl selectedTabHost = MyScopeNode.MyWorkloadHostControl;

                // have to check both selected node and this workload, since all tabs are *not* instantiated 
                // when the node is selected, and hence the UX member variables are null.
                if (selectedTabHost._workload.Name.Equals(_workloadHostControl._workload.Name, StringComparison.CurrentCultureIgnoreCase) &&
                    selectedTabHost.getSelectedIndex() == WorkloadHostControl.tabBackup)
                {
                    retval = true;
                }
            }

            return retval;
        }

        /// <summary>
        /// Update the right click context menu based upon the SqlBackupItem database rows selected.
        /// </summary>
        private void UpdateActionMenusForDatabaseView()
        {
            // Zero selected rows clears the selection data and returns without adding menu items.
            // One row uses the text of its first cell as the display name, or an empty string when
            // that cell is null. Two or more rows use the generic selected-objects label.
            int count = sqlBackupItemDataGridView.SelectedRows.Count;

            if ((_selectableItemsFormsView != null) && (_selectableItemsFormsView.SelectionData != null))
            {
                if (count == 0)
                {
                    // if no selections, don't display any right context menu items
                    _selectableItemsFormsView.SelectionData.Clear();
                    return;
                }

                bool isMultipleSelect = (count > 1);

                _selectableItemsFormsView.SelectionData.Update(GetSelectedItemsforBackup(),
                    isMultipleSelect, null, null);

                // set display name for the right context menu coming from the workload tab
                string rename = string.Empty;
                if (1 == count)
                {
                    var name = sqlBackupItemDataGridView.SelectedRows[0].Cells[0].Value;
                    if (name != null)
                    {
                        rename = name.ToString();
                    }
                }

                _selectableItemsFormsView.SelectionData.DisplayName = ((1 == count) ? rename :
                    FmString.SelectedObjects);


                AddActionMenuItems(isMultipleSelect);
            }
        }

        /// <summary>
        /// Update the right click context menu based upon the SqlBackupItemGroupFile file set group and file rows selected.
        /// </summary>
        private void UpdateActionMenusForFileSetGroupView()
        {
            // Here the count comes from GetFileViewSeletedRowsInfo, not from the grid's
            // SelectedRows. With exactly one entry, its DbName becomes the menu display name.
            List<ISqlBackupItemGroupFile> rows = GetFileViewSeletedRowsInfo();
            int count = rows.Count;

            if ((_selectableItemsFormsView != null) && (_selectableItemsFormsView.SelectionData != null))
            {
                if (count == 0)
                {
                    // if no selections, don't display any right context menu items
                    _selectableItemsFormsView.SelectionData.Clear();
                    return;
                }

                bool isMultipleSelect = (count > 1);

                _selectableItemsFormsView.SelectionData.Update(GetSelectedItemsforBackup(),
                    isMultipleSelect, null, null);

                // set display name for the right context menu coming from the workload tab
                _selectableItemsFormsView.SelectionData.DisplayName = ((1 == count) ? rows[0].DbName :
                    FmString.SelectedObjects);


                AddActionMenuItems(isMultipleSelect);
            }
        }
        #endregion UpdateMenus
    }
}
