namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.ManagementConsole;
    using Capability.Contracts.Common;
    using Capability.Contracts.Sql;
    using Capability.Implementations.Sql;
    using Capability.Manager.Sql;
    using Dp.Client;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Resources.Messages;
    using Valmebex.Tasks;
    using Valmebex.Ux.BaseClasses;
    using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Ux.Views;
    using Valmebex.Ux.Workloads.Common.Forms;
    using Valmebex.Ux.Workloads.SQL.Objects;

    /// <summary>
    /// The main piece of the SQL recover tab: its controls, state, construction and the members
    /// the host control and the sibling pieces call.
    /// </summary>
    public partial class UserSqlRestore : UserControl
    {
        private SelectableItemsFormView _selectableItemsFormsView;
        private WorkloadHostControl _workloadHostControl;

        private SqlRestoreOptions _sqlRestoreOptions;
        private FmBindingList<ISqlRestoreItem> _restoreItems;
        private FmBindingList<ISqlRestoreItem> _alwaysonRestoreItems;
        private List<ISqlRestoreItem> _restoreDBItemsCache;
        private List<ISqlRestoreItem> _restoreFileItemsCache;
        private List<ISqlRestoreItem> _alwaysonRestoreDBItemsCache;
        private List<ISqlRestoreItem> _alwaysonRestoreFileItemsCache;
        private OrderSqlRestoreItems _orderRestoreItems = new OrderSqlRestoreItems();
        private OrderSqlRestoreItems _alwaysonOrderRestoreItems = new OrderSqlRestoreItems();
        private Dictionary<ISqlRestoreItem, SqlRestoreAlternativeLocation> _sqlRestoreMap = new Dictionary<ISqlRestoreItem, SqlRestoreAlternativeLocation>();
        private DataGridView _activeDataGridView;
        private RestoreType _restoreType = RestoreType.FullItem;

        private string _sqlInstance = string.Empty;
        private string _sqlUserId;
        private string _sqlPassword;
        private bool _windowsAuthentication = true;
        private string _tsmNodeType = RestoreCommonSTRING.DPNODE;
        private bool _sqlVersion2012 = false;
        private bool _runScheduled = false;
        private bool _showAllObjects = false;
        private bool _showAlwaysonAllObjects = false;
        private bool _backupQueryAllCached = false;
        private bool _alwaysonBackupQueryAllCached = false;
        private bool _bPreDatabaseActive = true;
        private bool _bRefresh = false;
        private bool _isRestoreVerifyOnly = false;
        private bool _loaded;
        private Color _defaultSelectableRowBackColor;
        private Timer _textEntryTimer = new Timer();

        private ICapabilityManagerSql _cmsCancel = null;
        private Dp.Client.OemLayer _oem;
        private SqlServerManager _sqlMgr;

        public FmObserver<WorkloadTaskProgressInformation> IncomingStatusObserver;

        ToolStripStatusLabelBorderSides _borderSides = ToolStripStatusLabelBorderSides.Left;
        Border3DStyle _borderStyle = Border3DStyle.SunkenOuter;
        Border3DStyle _borderStyleFlat = Border3DStyle.Flat;
        ToolStripStatusLabelBorderSides _borderSidesNone = ToolStripStatusLabelBorderSides.None;

        private System.ComponentModel.IContainer components;
        private BindingSource sqlRestoreItemBindingSource;
        private BindingSource sqlGroupInfoBindingSource;
        private BindingSource sqlFileLocBindingSource;
        private ToolStrip toolStrip1;
        private ToolStripDropDownButton toolStripDropDownButtonView;
        private ToolStripMenuItem databasesToolStripMenuItem1;
        private ToolStripMenuItem filesToolStripMenuItem1;
        private ToolStripMenuItem veDatabasesToolStripMenuItem;
        private ToolStripButton toolStripButtonShowBackups;
        private ToolStripButton toolStripButtonBackups;
        private ToolStripButton toolStripButtonShowRestoreOptions;
        private ToolStripButton toolStripButtonFilterOptions;
        private ToolStripSeparator toolStripSeparatorRefreshOptions;
        private ToolStripButton toolStripButtonRefreshOptions;
        private ToolStripDropDownButton toolStripDropDownButtonRunMode;
        private ToolStripMenuItem runInteractivelyToolStripMenuItem;
        private ToolStripMenuItem runScheduledToolStripMenuItem;
        private ToolStripLabel toolStripLabelSearch;
        private ToolStripTextBox toolStripTextBoxSearch;
        private ToolStrip toolStripRefreshOptions;
        private ToolStripTextBox toolStripTextBoxFrom;
        private ToolStripButton toolStripButtonFrom;
        private ToolStripTextBox toolStripTextBoxTo;
        private ToolStripButton toolStripButtonTo;
        private ToolStripDropDownButton toolStripDropDownButtonRefresh;
        private ToolStripMenuItem automaticRefreshToolStripMenuItem;
        private ToolStripMenuItem manualRefreshToolStripMenuItem;
        private ToolStripButton toolStripButtonRefresh;
        private ToolStrip toolStrip2;
        private ToolStripButton toolStripButtonSelectAll;
        private ToolStripButton toolStripButtonClearAll;
        private SplitContainer splitContainerSqlRestoreFilter;
        private UserFilterControl userFilterControl1;
        private SplitContainer splitContainerSqlRestoreOptions;
        private PropertyGrid propertyGridRestoreOptions;
        private Panel panel1;
        private Panel panelDatabaseView;
        private DataGridView sqlRestoreItemDataGridView;
        private Panel panelFileView;
        private DataGridView sqlRestoreItemFileMasterDataGridView;
        private Panel panelFileDetailView;
        private DataGridView sqlRestoreItemGroupDetailDataGridView;
        private DataGridView sqlRestoreItemFileDetailDataGridView;
        private Panel panelVeRestoreView;
        private DataGridView dataGridViewVeBackup;
        private DataGridView dataGridViewVeBackupDatabases;
        private ContextMenuStrip contextMenuStrip1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripStatusLabel toolStripTaskStatusLabelName;
        private ToolStripStatusLabel toolStripTaskStatusLabelState;
        private ToolStripStatusLabel toolStripTaskStatusLabelMessages;
        private ToolStripProgressBar toolStripTaskProgressBar;

        public UserSqlRestore()
        {
            InitializeComponent();

            sqlRestoreItemGroupDetailDataGridView.AllowUserToAddRows = false;
            sqlRestoreItemFileDetailDataGridView.AllowUserToAddRows = false;

            SetupStatusHandler();
        }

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

        public void Initialize(WorkloadHostControl host, FormView view)
        {
            _workloadHostControl = host;
            // The cast throws when the view is not a SelectableItemsFormView.
            _selectableItemsFormsView = (SelectableItemsFormView)view;
        }

        private void UserSqlRestore_Load(object sender, EventArgs e)
        {
            // Nothing runs in the designer, because the SQL and OEM objects cannot be created there.
            if (DesignMode || _loaded)
            {
                return;
            }
            HandleLoadTask();
        }

        /// <summary>
        /// The first show reads the configuration; later shows refresh it and the display.
        /// </summary>
        public async Task OnShow(bool loading)
        {
            await RefreshConfigurationAsync(loading);

            if (!loading && _loaded && CheckPopulate())
            {
                PopulateDisplay(false);
            }
        }

        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        private bool IsARemoteComputer()
        {
            // A missing scope node counts as local.
            return (null != MyComputerScopeNode) && (true != MyComputerScopeNode.IsLocalComputerNode);
        }

        /// <summary>
        /// Inactivate needs the backup server; a node connected to the FCM server only has local
        /// backups.
        /// </summary>
        private bool IsTSMServerSupport()
        {
            return _oem == null || !_oem.IsConnectedToFcmServer;
        }

        internal void HandlePropertiesRefreshed()
        {
            GetRestoreOptionFromCfgFile();
            UpdatepropertyGridRestoreOptions();
        }

        /// <summary>
        /// Dispatches the action tags of the console and the context menu; an unknown tag is only
        /// traced.
        /// </summary>
        internal void HandleAction(string action)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                switch (action)
                {
                    case "Refresh":
                        _bRefresh = true;
                        PopulateDisplay(true);
                        break;
                    case "PropertiesRefreshed":
                        HandlePropertiesRefreshed();
                        break;
                    case "Restore":
                        if (panelDatabaseView.Visible)
                            Restore(action);
                        else
                            RestoreGroupFiles(action);
                        break;
                    case "RestoreGroup":
                        _restoreType = RestoreType.GroupItem;
                        RestoreGroupFiles(action);
                        break;
                    case "RestoreFile":
                    case "RestoreFileGroup":
                        _restoreType = RestoreType.FileItem;
                        RestoreGroupFiles(action);
                        break;
                    case "RestorePIT":
                        RestorePIT(action);
                        break;
                    case "RestoreToAlternativeLocation":
                        RestoreAlternativeLocation();
                        break;
                    case "Inactivate":
                        Inactivate();
                        break;
                    case "DeleteBackup":
                        DeleteBackup();
                        break;
                    case "MountBackup":
                        MountBackup();
                        break;
                    default:
                        Tm.TraceInformation(Tm.TraceFm, "Error: Unknown action selected!!!");
                        break;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Reads the restore defaults of the local configuration file into the restore options; a
        /// remote computer keeps the defaults.
        /// </summary>
        private void GetRestoreOptionFromCfgFile()
        {
            try
            {
                if (IsARemoteComputer() || _sqlRestoreOptions == null)
                {
                    return;
                }

                int stripes;
                if (int.TryParse(DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.STRIPES), out stripes))
                {
                    _sqlRestoreOptions.Stripes = stripes;
                }

                string mountWait = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.MOUNTWAITFORDATA);
                if (!string.IsNullOrEmpty(mountWait))
                {
                    _sqlRestoreOptions.WaitForTapeMountsRestore = mountWait.Equals(SqlSettingConstants.YES, StringComparison.OrdinalIgnoreCase);
                }

                string fromServer = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.FROMSERVER);
                if (!string.IsNullOrEmpty(fromServer))
                {
                    _sqlRestoreOptions.FromSqlServer = fromServer;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// The instant-restore option only applies to a licensed FCM node; the others hide it.
        /// </summary>
        private void HandleColumnDisplayBasedOnConfig()
        {
            if (_oem != null && !_oem.FcmLicenseInstalled)
            {
                _sqlRestoreOptions.setReadonly("InstantRestore", true);
            }
        }

        private void InitializeFilterSettingsDatabaseView()
        {
            InitializeFilterSettings("SqlRestoreDatabaseView", sqlRestoreItemDataGridView);
        }

        private void InitializeFilterSettingsFilesView()
        {
            InitializeFilterSettings("SqlRestoreFilesView", sqlRestoreItemFileMasterDataGridView);
        }

        private void InitializeFilterSettings(string filterIdentifier, DataGridView dataGridView)
        {
            List<string> stringOps = new List<string> { "<", ">", "=", "<>", "Contains", "NotContains" };
            List<string> boolOps = new List<string> { "=", "<>" };

            userFilterControl1.Initialize();
            userFilterControl1.FilterIdentifier = filterIdentifier;
            userFilterControl1.FilterVersion = "1.0";
            userFilterControl1.TypeOperators.Clear();
            userFilterControl1.TypeOperators.Add(typeof(String).FullName, stringOps);
            userFilterControl1.TypeOperators.Add(typeof(Boolean).FullName, boolOps);
            userFilterControl1.SetOperatorChoices();
            userFilterControl1.ColumnChoices = userFilterControl1.GetColumnChoiceListFromDataGridView(dataGridView, typeof(SqlRestoreItem));

            // The callbacks apply to whichever list is bound when they run.
            userFilterControl1.ApplyFilterCallback = (FilterRuleList ruleList) =>
            {
                FmBindingList<ISqlRestoreItem> list = QueryDpNode() ? _restoreItems : _alwaysonRestoreItems;
                if (list != null)
                {
                    list.FilterRules = ruleList;
                }
            };
            userFilterControl1.ClearFilterCallback = (FilterRuleList _) =>
            {
                FmBindingList<ISqlRestoreItem> list = QueryDpNode() ? _restoreItems : _alwaysonRestoreItems;
                if (list != null)
                {
                    list.FilterRules = null;
                }
            };
        }

        /// <summary>
        /// displayInProgress shows the placeholder row until the query of the backups is done.
        /// </summary>
        private void PopulateDisplay(bool displayInProgress)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (displayInProgress)
                {
                    // Mono, unlike Windows, keeps the list position when a shorter list is bound, so the first row is made current first.
                    sqlRestoreItemBindingSource.Position = 0;
                    sqlRestoreItemBindingSource.DataSource = new List<ISqlRestoreItem> { new SqlRestoreItem { Name = FmString.InProgress2 } };
                    UpdateActionMenus();
                }

                toolStripStatusLabel.Text = string.Empty;
                PopulateSqlInstanceUserIdPwd();

                bool all = QueryDpNode() ? _showAllObjects : _showAlwaysonAllObjects;
                ISqlContext context = new SqlContext
                {
                    All = all,
                    SqlInstanceName = _sqlInstance,
                    Port = GetPortByInstance(_sqlInstance),
                    QueryNodeType = _tsmNodeType,
                    FromServer = _sqlRestoreOptions.FromSqlServer,
                    Components = new List<string> { "*" },
                    bFileInfoMountWait = _sqlRestoreOptions.WaitForTapeMountsFileInformation,
                    CommandList = new List<string[]>(),
                    ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpSqlCfgFile,
                    TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpSqlOptFile
                };
                AddSqlTraceOptions(ref context);

                var data = new SqlData
                {
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>()
                };

                var task = new WorkloadTask
                {
                    Name = "Get-SqlBackup",
                    MyData = data,
                    Description = FmString.GetFsBackupDescription,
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

        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var context = (task.MyData as SqlData).Context;
                context.bSql2012OrHigher = _sqlVersion2012;
                context.commonStatusDelegate = task.CallbackFromUnmanaged;
                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                }

                if (IsARemoteComputer())
                {
                    context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                }

                List<ISqlRestoreItem> items = null;
                if (CheckPopulate())
                {
                    ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.Create();
                    mgr.TraceMMC = TraceCallback;
                    EnableCancel(mgr);
                    items = FilterRestoreItemsForUI(mgr.GetSqlRestoreItems(context), null, true);
                    DisableCancel();
                }
                GetBindingItems(items);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                sqlRestoreItemBindingSource.Position = 0;
                sqlRestoreItemBindingSource.DataSource = QueryDpNode() ? _restoreItems : _alwaysonRestoreItems;
                HandleDisplayActiveOrAll();
                toolStripStatusLabel.Text = GetStatusMessage();
                UpdateActionMenus();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            UpdateTaskStatusFields(task);
            return task;
        }

        /// <summary>
        /// A grid whose current row holds the in-progress text, or has no current row, is still
        /// loading. The group and file grids hold it in their logical name columns.
        /// </summary>
        private bool RefreshInProgress(DataGridView dgv)
        {
            DataGridViewRow currentRow = (dgv != null) ? dgv.CurrentRow : null;
            string nameColumn = (dgv == sqlRestoreItemGroupDetailDataGridView) ? "GroupLogicName" : (dgv == sqlRestoreItemFileDetailDataGridView) ? "LogicName" : "Name";
            return currentRow == null || currentRow.Cells[nameColumn].Value == null || currentRow.Cells[nameColumn].Value.ToString() == FmString.InProgress2;
        }

        private string GetStatusMessage()
        {
            string ret = string.Empty;
            try
            {
                DataGridView datagrid = panelFileView.Visible ? sqlRestoreItemFileMasterDataGridView : sqlRestoreItemDataGridView;
                if (datagrid != null && !RefreshInProgress(datagrid))
                {
                    int displayedCount = 0;
                    int selectedCount = 0;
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
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ret;
        }

        /// <summary>
        /// Sets the task's result from the SQL status: 0 succeeded, 415 canceled, else failed.
        /// </summary>
        private static void UpdateTaskStatusFields(WorkloadTask task)
        {
            try
            {
                SqlData md = task.MyData as SqlData;
                ISqlContext context = md.Context;
                if (context != null && context.Status != null)
                {
                    switch (context.Status.RC)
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
                    task.Messages = String.Join(", ", context.Status.Messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        private void ClearMountOrUnmountInProgress(WorkloadTask task)
        {
            foreach (SqlRestoreItem item in GetSelectedBackups())
            {
                item.MountOrUnmountInProgress = false;
            }
        }

        /// <summary>
        /// True when no later item in the list restores the same database from the same server.
        /// </summary>
        private bool CheckLastItemOfSameDB(List<ISqlRestoreItem> items, int index)
        {
            for (int i = index + 1; i < items.Count; i++)
            {
                if (string.Equals(items[i].Name, items[index].Name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(items[i].SqlServerName, items[index].SqlServerName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private int GetOutRestoreItems(DataGridView dgv, ref List<ISqlRestoreItem> outItems)
        {
            outItems = new List<ISqlRestoreItem>();
            foreach (DataGridViewRow row in dgv.SelectedRows)
            {
                ISqlRestoreItem item = row.DataBoundItem as ISqlRestoreItem;
                if (item != null)
                {
                    outItems.Add(item);
                }
            }
            outItems.Sort(new SortBackupDate());
            return 0;
        }

        /// <summary>
        /// The selected legacy backups, less those a combined VSS command already restores.
        /// </summary>
        private int GetOutRestoreItems(DataGridView dgv, List<ISqlRestoreItem> vssOutMultiItems, out List<ISqlRestoreItem> legacyItems)
        {
            legacyItems = new List<ISqlRestoreItem>();
            foreach (DataGridViewRow row in dgv.SelectedRows)
            {
                ISqlRestoreItem item = row.DataBoundItem as ISqlRestoreItem;
                if (item != null && item.BackupMethod != TDPBackupMethod.VSSIFADMIN &&
                    (vssOutMultiItems == null || !vssOutMultiItems.Contains(item)))
                {
                    legacyItems.Add(item);
                }
            }
            legacyItems.Sort(new SortBackupDate());
            return 0;
        }

        public void UpdateActionMenus()
        {
            try
            {
                DataGridView dgv = panelFileView.Visible ? sqlRestoreItemFileMasterDataGridView : sqlRestoreItemDataGridView;
                if ((_selectableItemsFormsView == null) || (_selectableItemsFormsView.SelectionData == null))
                {
                    return;
                }

                int count = dgv.SelectedRows.Count;
                if (count == 0 || RefreshInProgress(dgv))
                {
                    _selectableItemsFormsView.SelectionData.Clear();
                    return;
                }

                _selectableItemsFormsView.SelectionData.Update(GetSelectedItemsforRestore(dgv), count > 1, null, null);
                _selectableItemsFormsView.SelectionData.DisplayName = (1 == count) ? Convert.ToString(dgv.SelectedRows[0].Cells["Name"].Value) : FmString.SelectedObjects;

                ActionsPaneItemCollection items = _selectableItemsFormsView.SelectionData.ActionsPaneItems;
                items.Clear();
                items.Add(new Microsoft.ManagementConsole.Action(FmString.Restore, FmString.Restore, -1, "Restore"));
                if (panelDatabaseView.Visible)
                {
                    items.Add(new Microsoft.ManagementConsole.Action(FmString.RestorePIT, FmString.RestorePIT, -1, "RestorePIT") { Enabled = CheckRestorePITSupport(dgv) });
                    items.Add(new Microsoft.ManagementConsole.Action(FmString.Inactivate, FmString.Inactivate, -1, "Inactivate") { Enabled = CheckInactivateBackupSupport(dgv) });
                    items.Add(new Microsoft.ManagementConsole.Action(FmString.DeleteBackup, FmString.DeleteBackup, -1, "DeleteBackup") { Enabled = CheckDeleteBackupSupport() });
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sqlRestoreItemBindingSource = new BindingSource(this.components);
            this.sqlRestoreItemBindingSource.DataSource = typeof(SqlRestoreItem);
            this.sqlGroupInfoBindingSource = new BindingSource(this.components);
            this.sqlGroupInfoBindingSource.DataSource = typeof(SqlGroupInfo);
            this.sqlFileLocBindingSource = new BindingSource(this.components);
            this.sqlFileLocBindingSource.DataSource = typeof(SqlFileLoc);
            this.toolStrip1 = new ToolStrip();
            this.toolStripDropDownButtonView = new ToolStripDropDownButton();
            this.databasesToolStripMenuItem1 = new ToolStripMenuItem();
            this.filesToolStripMenuItem1 = new ToolStripMenuItem();
            this.veDatabasesToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripButtonShowBackups = new ToolStripButton();
            this.toolStripButtonBackups = new ToolStripButton();
            this.toolStripButtonShowRestoreOptions = new ToolStripButton();
            this.toolStripButtonFilterOptions = new ToolStripButton();
            this.toolStripSeparatorRefreshOptions = new ToolStripSeparator();
            this.toolStripButtonRefreshOptions = new ToolStripButton();
            this.toolStripDropDownButtonRunMode = new ToolStripDropDownButton();
            this.runInteractivelyToolStripMenuItem = new ToolStripMenuItem();
            this.runScheduledToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripLabelSearch = new ToolStripLabel();
            this.toolStripTextBoxSearch = new ToolStripTextBox();
            this.toolStripRefreshOptions = new ToolStrip();
            this.toolStripTextBoxFrom = new ToolStripTextBox();
            this.toolStripButtonFrom = new ToolStripButton();
            this.toolStripTextBoxTo = new ToolStripTextBox();
            this.toolStripButtonTo = new ToolStripButton();
            this.toolStripDropDownButtonRefresh = new ToolStripDropDownButton();
            this.automaticRefreshToolStripMenuItem = new ToolStripMenuItem();
            this.manualRefreshToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripButtonRefresh = new ToolStripButton();
            this.toolStrip2 = new ToolStrip();
            this.toolStripButtonSelectAll = new ToolStripButton();
            this.toolStripButtonClearAll = new ToolStripButton();
            this.splitContainerSqlRestoreFilter = new SplitContainer();
            this.userFilterControl1 = new UserFilterControl();
            this.splitContainerSqlRestoreOptions = new SplitContainer();
            this.propertyGridRestoreOptions = new PropertyGrid();
            this.panel1 = new Panel();
            this.panelDatabaseView = new Panel();
            this.sqlRestoreItemDataGridView = new DataGridView();
            this.panelFileView = new Panel();
            this.sqlRestoreItemFileMasterDataGridView = new DataGridView();
            this.panelFileDetailView = new Panel();
            this.sqlRestoreItemGroupDetailDataGridView = new DataGridView();
            this.sqlRestoreItemFileDetailDataGridView = new DataGridView();
            this.panelVeRestoreView = new Panel();
            this.dataGridViewVeBackup = new DataGridView();
            this.dataGridViewVeBackupDatabases = new DataGridView();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelName = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelState = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelMessages = new ToolStripStatusLabel();
            this.toolStripTaskProgressBar = new ToolStripProgressBar();
            this.SuspendLayout();

            this.databasesToolStripMenuItem1.Name = "databasesToolStripMenuItem1";
            this.databasesToolStripMenuItem1.Click += new EventHandler(this.databasesToolStripMenuItem_Click);
            this.filesToolStripMenuItem1.Name = "filesToolStripMenuItem1";
            this.filesToolStripMenuItem1.Click += new EventHandler(this.filesToolStripMenuItem_Click);
            this.veDatabasesToolStripMenuItem.Name = "veDatabasesToolStripMenuItem";
            this.veDatabasesToolStripMenuItem.Click += new EventHandler(this.veDatabasesToolStripMenuItem_Click);
            this.toolStripDropDownButtonView.Name = "toolStripDropDownButtonView";
            this.toolStripDropDownButtonView.DropDownItems.AddRange(new ToolStripItem[] { this.databasesToolStripMenuItem1, this.filesToolStripMenuItem1, this.veDatabasesToolStripMenuItem });
            this.toolStripDropDownButtonView.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.toolStripDropDownButtonView_DropDownItemClicked);
            this.toolStripButtonShowBackups.Name = "toolStripButtonShowBackups";
            this.toolStripButtonShowBackups.Click += new EventHandler(this.toolStripButtonShowBackups_Click);
            this.toolStripButtonBackups.Name = "toolStripButtonBackups";
            this.toolStripButtonBackups.Click += new EventHandler(this.toolStripButtonBackups_Click);
            this.toolStripButtonShowRestoreOptions.Name = "toolStripButtonShowRestoreOptions";
            this.toolStripButtonShowRestoreOptions.Click += new EventHandler(this.toolStripButtonShowRestoreOptions_Click);
            this.toolStripButtonFilterOptions.Name = "toolStripButtonFilterOptions";
            this.toolStripButtonFilterOptions.Click += new EventHandler(this.toolStripButtonFilterOptions_Click);
            this.toolStripButtonRefreshOptions.Name = "toolStripButtonRefreshOptions";
            this.toolStripButtonRefreshOptions.Click += new EventHandler(this.toolStripButtonRefreshOptions_Click);
            this.runInteractivelyToolStripMenuItem.Name = "runInteractivelyToolStripMenuItem";
            this.runInteractivelyToolStripMenuItem.Click += new EventHandler(this.runInteractivelyToolStripMenuItem_Click);
            this.runScheduledToolStripMenuItem.Name = "runScheduledToolStripMenuItem";
            this.runScheduledToolStripMenuItem.Click += new EventHandler(this.runScheduledToolStripMenuItem_Click);
            this.toolStripDropDownButtonRunMode.Name = "toolStripDropDownButtonRunMode";
            this.toolStripDropDownButtonRunMode.DropDownItems.AddRange(new ToolStripItem[] { this.runInteractivelyToolStripMenuItem, this.runScheduledToolStripMenuItem });
            this.toolStripDropDownButtonRunMode.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.toolStripSplitButtonRunMode_DropDownItemClicked);
            this.toolStripLabelSearch.Name = "toolStripLabelSearch";
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            this.toolStripTextBoxSearch.TextChanged += new EventHandler(this.toolStripTextBoxSearch_TextChanged);
            this.toolStripTextBoxSearch.Click += new EventHandler(this.toolStripTextBoxSearch_Click);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripDropDownButtonView, this.toolStripButtonShowBackups, this.toolStripButtonBackups,
                this.toolStripButtonShowRestoreOptions, this.toolStripButtonFilterOptions, this.toolStripSeparatorRefreshOptions,
                this.toolStripButtonRefreshOptions, this.toolStripDropDownButtonRunMode, this.toolStripLabelSearch, this.toolStripTextBoxSearch });

            this.toolStripTextBoxFrom.Name = "toolStripTextBoxFrom";
            this.toolStripButtonFrom.Name = "toolStripButtonFrom";
            this.toolStripButtonFrom.Click += new EventHandler(this.toolStripButtonFrom_Click);
            this.toolStripTextBoxTo.Name = "toolStripTextBoxTo";
            this.toolStripButtonTo.Name = "toolStripButtonTo";
            this.toolStripButtonTo.Click += new EventHandler(this.toolStripButtonTo_Click);
            this.automaticRefreshToolStripMenuItem.Name = "automaticRefreshToolStripMenuItem";
            this.automaticRefreshToolStripMenuItem.Click += new EventHandler(this.automaticRefreshToolStripMenuItem_Click);
            this.manualRefreshToolStripMenuItem.Name = "manualRefreshToolStripMenuItem";
            this.manualRefreshToolStripMenuItem.Click += new EventHandler(this.manualRefreshToolStripMenuItem_Click);
            this.toolStripDropDownButtonRefresh.Name = "toolStripDropDownButtonRefresh";
            this.toolStripDropDownButtonRefresh.DropDownItems.AddRange(new ToolStripItem[] { this.automaticRefreshToolStripMenuItem, this.manualRefreshToolStripMenuItem });
            this.toolStripDropDownButtonRefresh.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.toolStripSplitButtonRefresh_DropDownItemClicked);
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new EventHandler(this.toolStripButtonRefresh_Click);
            this.toolStripRefreshOptions.Name = "toolStripRefreshOptions";
            this.toolStripRefreshOptions.Items.AddRange(new ToolStripItem[] {
                this.toolStripTextBoxFrom, this.toolStripButtonFrom, this.toolStripTextBoxTo, this.toolStripButtonTo,
                this.toolStripDropDownButtonRefresh, this.toolStripButtonRefresh });

            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Click += new EventHandler(this.toolStripButtonSelectAll_Click);
            this.toolStripButtonClearAll.Name = "toolStripButtonClearAll";
            this.toolStripButtonClearAll.Click += new EventHandler(this.toolStripButtonClearAll_Click);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Dock = DockStyle.Bottom;
            this.toolStrip2.Items.AddRange(new ToolStripItem[] { this.toolStripButtonSelectAll, this.toolStripButtonClearAll });

            SetupGrid(this.sqlRestoreItemDataGridView, "sqlRestoreItemDataGridView", this.sqlRestoreItemBindingSource);
            this.sqlRestoreItemDataGridView.SelectionChanged += new EventHandler(this.sqlRestoreItemDataGridView_SelectionChanged);
            this.sqlRestoreItemDataGridView.MouseClick += new MouseEventHandler(this.sqlRestoreItemDataGridView_MouseClick);
            this.sqlRestoreItemDataGridView.MouseUp += new MouseEventHandler(this.sqlRestoreItemDataGridView_MouseUp);
            this.sqlRestoreItemDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlRestoreItemDataGridView_DataError);
            this.panelDatabaseView.Name = "panelDatabaseView";
            this.panelDatabaseView.Dock = DockStyle.Fill;
            this.panelDatabaseView.Controls.Add(this.sqlRestoreItemDataGridView);

            SetupGrid(this.sqlRestoreItemFileMasterDataGridView, "sqlRestoreItemFileMasterDataGridView", this.sqlRestoreItemBindingSource);
            this.sqlRestoreItemFileMasterDataGridView.CellClick += new DataGridViewCellEventHandler(this.sqlRestoreItemFileMasterDataGridView_CellClick);
            this.sqlRestoreItemFileMasterDataGridView.KeyUp += new KeyEventHandler(this.sqlRestoreItemFileMasterDataGridView_KeyUp);
            this.sqlRestoreItemFileMasterDataGridView.KeyDown += new KeyEventHandler(this.sqlRestoreItemFileMasterDataGridView_KeyDown);
            this.sqlRestoreItemFileMasterDataGridView.MouseClick += new MouseEventHandler(this.sqlRestoreItemFileMasterDataGridView_MouseClick);
            this.sqlRestoreItemFileMasterDataGridView.MouseUp += new MouseEventHandler(this.sqlRestoreItemFileMasterDataGridView_MouseUp);
            this.sqlRestoreItemFileMasterDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.sqlRestoreItemFileMasterDataGridView_DataBindingComplete);
            this.sqlRestoreItemFileMasterDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlRestoreItemFileMasterDataGridView_DataError);
            SetupGrid(this.sqlRestoreItemGroupDetailDataGridView, "sqlRestoreItemGroupDetailDataGridView", this.sqlGroupInfoBindingSource);
            this.sqlRestoreItemGroupDetailDataGridView.Dock = DockStyle.Top;
            this.sqlRestoreItemGroupDetailDataGridView.CellClick += new DataGridViewCellEventHandler(this.sqlRestoreItemGroupDetailDataGridView_CellClick);
            this.sqlRestoreItemGroupDetailDataGridView.KeyUp += new KeyEventHandler(this.sqlRestoreItemGroupDetailDataGridView_KeyUp);
            this.sqlRestoreItemGroupDetailDataGridView.KeyDown += new KeyEventHandler(this.sqlRestoreItemGroupDetailDataGridView_KeyDown);
            this.sqlRestoreItemGroupDetailDataGridView.MouseUp += new MouseEventHandler(this.sqlRestoreItemGroupDetailDataGridView_MouseUp);
            this.sqlRestoreItemGroupDetailDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.sqlRestoreItemGroupDetailDataGridView_DataBindingComplete);
            this.sqlRestoreItemGroupDetailDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlRestoreItemGroupDetailDataGridView_DataError);
            SetupGrid(this.sqlRestoreItemFileDetailDataGridView, "sqlRestoreItemFileDetailDataGridView", this.sqlFileLocBindingSource);
            this.sqlRestoreItemFileDetailDataGridView.CellClick += new DataGridViewCellEventHandler(this.sqlRestoreItemFileDetailDataGridView_CellClick);
            this.sqlRestoreItemFileDetailDataGridView.KeyUp += new KeyEventHandler(this.sqlRestoreItemFileDetailDataGridView_KeyUp);
            this.sqlRestoreItemFileDetailDataGridView.KeyDown += new KeyEventHandler(this.sqlRestoreItemFileDetailDataGridView_KeyDown);
            this.sqlRestoreItemFileDetailDataGridView.MouseUp += new MouseEventHandler(this.sqlRestoreItemFileDetailDataGridView_MouseUp);
            this.sqlRestoreItemFileDetailDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.sqlRestoreItemFileDetailDataGridView_DataBindingComplete);
            this.sqlRestoreItemFileDetailDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlRestoreItemFileDetailDataGridView_DataError);
            this.panelFileDetailView.Name = "panelFileDetailView";
            this.panelFileDetailView.Dock = DockStyle.Bottom;
            this.panelFileDetailView.Controls.Add(this.sqlRestoreItemFileDetailDataGridView);
            this.panelFileDetailView.Controls.Add(this.sqlRestoreItemGroupDetailDataGridView);
            this.panelFileView.Name = "panelFileView";
            this.panelFileView.Visible = false;
            this.panelFileView.Controls.Add(this.sqlRestoreItemFileMasterDataGridView);
            this.panelFileView.Controls.Add(this.panelFileDetailView);
            this.panelFileView.SizeChanged += new EventHandler(this.panelFileView_SizeChanged);

            SetupGrid(this.dataGridViewVeBackup, "dataGridViewVeBackup", null);
            this.dataGridViewVeBackup.SelectionChanged += new EventHandler(this.dataGridViewVeBackup_SelectionChanged);
            SetupGrid(this.dataGridViewVeBackupDatabases, "dataGridViewVeBackupDatabases", null);
            this.dataGridViewVeBackupDatabases.Dock = DockStyle.Bottom;
            this.dataGridViewVeBackupDatabases.SelectionChanged += new EventHandler(this.dataGridViewVeBackupDatabases_SelectionChanged);
            this.panelVeRestoreView.Name = "panelVeRestoreView";
            this.panelVeRestoreView.Visible = false;
            this.panelVeRestoreView.Controls.Add(this.dataGridViewVeBackup);
            this.panelVeRestoreView.Controls.Add(this.dataGridViewVeBackupDatabases);

            this.panel1.Name = "panel1";
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Controls.Add(this.panelDatabaseView);
            this.panel1.Controls.Add(this.panelFileView);
            this.panel1.Controls.Add(this.panelVeRestoreView);

            this.propertyGridRestoreOptions.Name = "propertyGridRestoreOptions";
            this.propertyGridRestoreOptions.Dock = DockStyle.Fill;
            this.propertyGridRestoreOptions.ToolbarVisible = false;
            this.propertyGridRestoreOptions.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyGridRestoreOptions_PropertyValueChanged);
            this.splitContainerSqlRestoreOptions.Name = "splitContainerSqlRestoreOptions";
            this.splitContainerSqlRestoreOptions.Dock = DockStyle.Fill;
            this.splitContainerSqlRestoreOptions.Panel1.Controls.Add(this.panel1);
            this.splitContainerSqlRestoreOptions.Panel2.Controls.Add(this.propertyGridRestoreOptions);
            this.splitContainerSqlRestoreOptions.Panel2Collapsed = true;

            this.userFilterControl1.Name = "userFilterControl1";
            this.userFilterControl1.Dock = DockStyle.Fill;
            this.splitContainerSqlRestoreFilter.Name = "splitContainerSqlRestoreFilter";
            this.splitContainerSqlRestoreFilter.Dock = DockStyle.Fill;
            this.splitContainerSqlRestoreFilter.Orientation = Orientation.Horizontal;
            this.splitContainerSqlRestoreFilter.Panel1.Controls.Add(this.userFilterControl1);
            this.splitContainerSqlRestoreFilter.Panel2.Controls.Add(this.splitContainerSqlRestoreOptions);
            this.splitContainerSqlRestoreFilter.Panel1Collapsed = true;

            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);

            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.toolStripTaskStatusLabelName.Name = "toolStripTaskStatusLabelName";
            this.toolStripTaskStatusLabelName.TextChanged += new EventHandler(this.toolStripTaskStatusLabelName_TextChanged);
            this.toolStripTaskStatusLabelName.VisibleChanged += new EventHandler(this.toolStripTaskStatusLabelName_VisibleChanged);
            this.toolStripTaskStatusLabelState.Name = "toolStripTaskStatusLabelState";
            this.toolStripTaskStatusLabelState.TextChanged += new EventHandler(this.toolStripTaskStatusLabelState_TextChanged);
            this.toolStripTaskStatusLabelMessages.Name = "toolStripTaskStatusLabelMessages";
            this.toolStripTaskStatusLabelMessages.TextChanged += new EventHandler(this.toolStripTaskStatusLabelMessages_TextChanged);
            this.toolStripTaskProgressBar.Name = "toolStripTaskProgressBar";
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripStatusLabel, this.toolStripTaskStatusLabelName, this.toolStripTaskStatusLabelState,
                this.toolStripTaskStatusLabelMessages, this.toolStripTaskProgressBar });

            this.Name = "UserSqlRestore";
            this.Controls.Add(this.splitContainerSqlRestoreFilter);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.toolStripRefreshOptions);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Load += new EventHandler(this.UserSqlRestore_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SetupGrid(DataGridView grid, string name, BindingSource source)
        {
            grid.Name = name;
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.AutoGenerateColumns = true;
            grid.ContextMenuStrip = this.contextMenuStrip1;
            if (source != null)
            {
                grid.DataSource = source;
            }
        }
    }
}
