/*
 * Hosts the Backup, Restore and Automate tabs for one data workload (Exchange, SQL or file system)
 * inside an MMC form view. MMC calls IFormViewControl.Initialize to link the view, the scope node
 * and the task manager. RefreshData then stores the workload, builds that workload's backup and
 * restore child controls, and places the control for the current tab. OnShow and the tab-change
 * handler show the active child, and HandleAction routes action strings by tab and then by
 * workload type. DisplayActivity collapses or expands the activity panel holding the task manager
 * and saves that choice for each workload and tab. For Exchange computers where
 * IsExchangeMRIsConfig is true, the Restore tab is always forced.
 */
using System;
using System.Windows.Forms;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Views;
using Valmebex.Ux.Workloads.Exchange.Forms;
using Valmebex.Ux.Workloads.FileSystem.Forms;
using Valmebex.Ux.Workloads.SQL.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Valmebex.Model;
using Valmebex.Common;
using Valmebex.Tasks;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using System.Threading.Tasks;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Ux.Common;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.DataWorkloadSelectableItems
{
    public sealed partial class WorkloadHostControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// These indices follow the order in which the designer adds the pages to tabControl1
        /// (Backup, Restore, Automate). Every switch on SelectedIndex relies on this order, so
        /// reordering the pages would send actions and content to the wrong tab.
        /// </summary>
        public const int tabBackup = 0;
        public const int tabRestore = 1;
        public const int tabAutomate = 2;

        /// <summary>
        /// Set only in IFormViewControl.Initialize. Most members dereference it without a null
        /// check, so Initialize must run before RefreshData, OnShow, HandleAction or
        /// DisplayActivity.
        /// </summary>
        public SelectableItemsFormView _selectableItemsFormsView;
        /// <summary>
        /// Alias for the designer's selectableItemsControl1, which sits on the Automate page. It is
        /// assigned in the constructor so it exists before Initialize.
        /// </summary>
        private SelectableItemsControl _selectableItemsControl;

        /// <summary>
        /// Null until Initialize has stored the form view; after that, the view's scope node cast
        /// to FmScopeNode.
        /// </summary>
        public FmScopeNode MyScopeNode
        {
            get { return _selectableItemsFormsView != null ? (FmScopeNode)_selectableItemsFormsView.ScopeNode : null; }
        }

        /// <summary>
        /// Resolved through ScopeNodeManager on every read, so it follows MyScopeNode and is null
        /// whenever that is null.
        /// </summary>
        public FmScopeNode MyComputerScopeNode
        {
            get { return MyScopeNode != null ? ScopeNodeManager.GetComputerScopeNode(MyScopeNode) : null; }
        }

        /// <summary>
        /// Assigned by RefreshData. Its Type picks which child controls are built and called, and
        /// its ViewType is read once by HandleViewType. OnShow, HandleAction and the tab handlers
        /// read Type, so they expect RefreshData to have run.
        /// </summary>
        public IDataWorkload _workload;

        //flags
        private bool _useLocalExchangePowershellSession = true;

        /// <summary>
        /// Only the pair for the current workload type is created by InitializeWorkload. Fields of
        /// other types stay null unless an earlier RefreshData built them, which is why
        /// HandleStatusLabelVisibility checks each one.
        /// </summary>
        private UserSqlRestore _userSqlRestoreControl;
        private UserSqlBackup _userSqlBackupControl;

        private UserExchangeRestore _userExchangeRestoreControl;
        private UserExchangeBackup _userExchangeBackupControl;

        private UserFileSystemBackup _userFileSystemBackupControl;
        private UserFileSystemRestore _userFileSystemRestoreControl;

        /// <summary>
        /// Null unless a SQL workload has been initialized.
        /// </summary>
        public UserSqlBackup UserSqlBackupControl
        {
            get { return _userSqlBackupControl; }
        }

        /// <summary>
        /// Null unless an Exchange workload has been initialized.
        /// </summary>
        public UserExchangeBackup UserExchangeBackupControl
        {
            get { return _userExchangeBackupControl; }
        }

        /// <summary>
        /// Null unless a file system workload has been initialized.
        /// </summary>
        public UserFileSystemBackup UserFileSystemBackupControl
        {
            get { return _userFileSystemBackupControl; }
        }

        public WorkloadHostControl()
        {
            // Builds the designer controls first, because the next lines use
            // selectableItemsControl1 and userWorkloadTaskManager1.
            InitializeComponent();
            _selectableItemsControl = selectableItemsControl1;
            // The task list is set up once, using WorkloadTaskManager.TasksDisplayedInUI.
            userWorkloadTaskManager1.InitializeWorkloadTasksUI(WorkloadTaskManager.TasksDisplayedInUI);
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Called by MMC when the form view is created. It stores the view, gives the task manager
        /// its parent view, and registers this control on the scope node so the node can reach it.
        /// </summary>
        void IFormViewControl.Initialize(FormView view)
        {
            _selectableItemsFormsView = (SelectableItemsFormView)view;
            userWorkloadTaskManager1.ParentFormsView = _selectableItemsFormsView;
            ((FmScopeNode)_selectableItemsFormsView.ScopeNode).MyWorkloadHostControl = this;

            // An Exchange computer with IsExchangeMRIsConfig opens on the Restore tab, matching
            // the forced Restore tab in OnShow and the tab-change handler.
            IComputer computer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
            if (computer != null && computer.IsExchangeMRIsConfig)
                tabControl1.SelectedIndex = tabRestore;
        }

        /// <summary>
        /// Shows the message through the console of the snap-in that owns the scope node, so it is
        /// an MMC dialog with only an OK button. The returned result is not used.
        /// </summary>
        public void ShowMessageBox(string caption, string text)
        {
            MessageBoxParameters mmcMessageBoxParameters = new MessageBoxParameters();
            mmcMessageBoxParameters.Caption = caption;
            mmcMessageBoxParameters.Buttons = MessageBoxButtons.OK;
            mmcMessageBoxParameters.Text = text;
            DialogResult result = ((ExtensibleComputerSnapIn)((Node)_selectableItemsFormsView.ScopeNode).SnapIn).Console.ShowDialog(mmcMessageBoxParameters);
        }

        /// <summary>
        /// The order matters. InitializeWorkload creates the child controls before HandleViewType
        /// may change the tab and before one of those children is placed on a page.
        /// </summary>
        internal void RefreshData(IDataWorkload workload)
        {
            _workload = workload;
            InitializeWorkload();

            HandleViewType();
            _selectableItemsControl.RefreshData(workload);
            ClearActionMenu();

            // Only the Backup and Restore pages get content here. The Automate page already holds
            // selectableItemsControl1 from the designer.
            switch (tabControl1.SelectedIndex)
            {
                case tabBackup:
                    HandleRefreshDataBackup();
                    break;
                case tabRestore:
                    HandleRefreshDataRestore();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates a new pair of child controls on every call, initializes each with this host and
        /// the view, and subscribes each one to WorkloadTaskManager.StatusObservable so task status
        /// reaches it.
        /// </summary>
        private void InitializeWorkload()
        {
            //Initialize _selectableItemsControl first
            _selectableItemsControl.Initialize(_selectableItemsFormsView);

            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    // When Exchange tracing is enabled, the previous trace file is deleted so the
                    // new session starts with an empty file.
                    if (Settings.Default.ExcTraceEnableDp) Tm.DeleteTraceFile(Valmebex.Common.Files.TraceFileExc);

                    // create the restore control (everything is delayed until OnShow is called)
                    _userExchangeRestoreControl = new UserExchangeRestore { Dock = DockStyle.Fill };
                    _userExchangeBackupControl = new UserExchangeBackup { Dock = DockStyle.Fill };

                    // Initialize runs before the status subscription, so the control is tied to
                    // its host before any status can arrive.
                    _userExchangeRestoreControl.Initialize(this, _selectableItemsFormsView);
                    _userExchangeRestoreControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);

                    _userExchangeBackupControl.Initialize(this, _selectableItemsFormsView);
                    _userExchangeBackupControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);


                    // _useLocalExchangePowershellSession indicates: local powershell session on the MMC machine

                    if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode)
                    {
                        // On the local computer node, the capability manager on this machine is
                        // asked to keep its Exchange PowerShell session. A failure is only traced,
                        // so the workload still initializes.
                        _useLocalExchangePowershellSession = true; // local powershell session on the MMC console machine

                        try
                        {
                            // The trace file is quoted and the trace flags are passed only when
                            // ExcTraceEnableDp is set; otherwise both are null.
                            IExcContext context = new ExcContext
                            {
                                TraceFile = Settings.Default.ExcTraceEnableDp ? Valmebex.Common.Files.TraceFileExc.Quoted() : null,
                                TraceFlags = Settings.Default.ExcTraceEnableDp ? Settings.Default.ExcTraceFlags : null
                            };

                            Tm.TraceInformation(Tm.TraceFm, "set keepExchangePowershellSession to true");
                            ICapabilityManagerExc exchangeManagerLocalhost = CapabilityManagerExcFactory.Create();
                            exchangeManagerLocalhost.keepExchangePowershellSession(true, context);
                        }
                        catch (Exception ex)
                        {
                            Tm.TraceException(Tm.TraceFm, ex);
                        }
                    }
                    else
                    {
                        // For a remote node the session lives on the target Exchange machine, and
                        // unload later depends on this flag being false.
                        _useLocalExchangePowershellSession = false; // local powershell session on the target exchange machine
                    }

                    break;

                case DataWorkLoadType.SqlServer:
                    // Clears the old SQL trace file when SQL tracing is on.
                    if (Settings.Default.SqlTraceEnableDp) Tm.DeleteTraceFile(Valmebex.Common.Files.TraceFileSql);

                    // create the restore control (everything is delayed until OnShow is called)
                    _userSqlBackupControl = new UserSqlBackup { Dock = DockStyle.Fill };
                    _userSqlRestoreControl = new UserSqlRestore { Dock = DockStyle.Fill };

                    _userSqlBackupControl.Initialize(this, _selectableItemsFormsView);
                    _userSqlBackupControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);

                    _userSqlRestoreControl.Initialize(this, _selectableItemsFormsView);
                    _userSqlRestoreControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);
                    break;

                case DataWorkLoadType.FileSystem:
                    // Clears the old file system trace file when file system tracing is on.
                    if (Settings.Default.FsTraceEnableDp) Tm.DeleteTraceFile(Valmebex.Common.Files.TraceFileFs);

                    // create the restore control (everything is delayed until OnShow is called)
                    _userFileSystemRestoreControl = new UserFileSystemRestore { Dock = DockStyle.Fill };
                    _userFileSystemBackupControl = new UserFileSystemBackup { Dock = DockStyle.Fill };

                    _userFileSystemBackupControl.Initialize(this, _selectableItemsFormsView);
                    _userFileSystemBackupControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);

                    _userFileSystemRestoreControl.Initialize(this, _selectableItemsFormsView);
                    _userFileSystemRestoreControl.IncomingStatusObserver.Subscribe(WorkloadTaskManager.StatusObservable);
                    break;

                default:
                    // For an unknown type no child controls are built, and only an error is
                    // traced.
                    Tm.TraceError(Tm.TraceFm, -1, "Invalid workload type submitted for initialization.");
                    break;
            }
        }

        /// <summary>
        /// Applies any pending ViewType and then awaits OnShow(false) on the child for the active
        /// tab, or OnShowAsync on selectableItemsControl1 for Automate.
        /// </summary>
        internal async Task OnShow()
        {
            IComputer computer;

            HandleViewType(); // sets floating tab selection
            int index = getSelectedIndex();
            ClearActionMenu();

            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    computer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
                    // Here only the local index is forced to Restore; tabControl1 is not changed.
                    // For example, an Exchange computer with IsExchangeMRIsConfig and tab 0
                    // selected gets index 1, so the restore control is shown.
                    if (computer != null && computer.IsExchangeMRIsConfig) index = tabRestore;

                    if (index == tabBackup) await _userExchangeBackupControl.OnShow(false);
                    else if (index == tabRestore) await _userExchangeRestoreControl.OnShow(false);
                    else if (index == tabAutomate) await _selectableItemsControl.OnShowAsync();
                    break;

                case DataWorkLoadType.SqlServer:
                    if (index == tabBackup) await _userSqlBackupControl.OnShow(false);
                    else if (index == tabRestore) await _userSqlRestoreControl.OnShow(false);
                    else if (index == tabAutomate) await _selectableItemsControl.OnShowAsync();
                    break;

                case DataWorkLoadType.FileSystem:
                    if (index == tabBackup) await _userFileSystemBackupControl.OnShow(false);
                    else if (index == tabRestore) await _userFileSystemRestoreControl.OnShow(false);
                    else if (index == tabAutomate) await _selectableItemsControl.OnShowAsync();
                    break;

                default:
                    Tm.TraceError(Tm.TraceFm, -1, "Invalid workload type in OnShow()");
                    break;
            }
        }

        /// <summary>
        /// Removes the actions pane items and selection data from the MMC view, so actions from the
        /// previously shown tab or child do not remain.
        /// </summary>
        void ClearActionMenu()
        {
            ((Microsoft.ManagementConsole.View)_selectableItemsFormsView).SelectionData.ActionsPaneItems.Clear();
            ((Microsoft.ManagementConsole.View)_selectableItemsFormsView).SelectionData.Clear();
        }

        /// <summary>
        /// Applies the requested view once. "protect" selects Backup, "recover" selects Restore,
        /// and any other value changes nothing. ViewType is then cleared, so later refreshes keep
        /// the user's tab.
        /// </summary>
        void HandleViewType()
        {
            if (!string.IsNullOrEmpty(_workload.ViewType))
            {
                switch (_workload.ViewType)
                {
                    case "protect":
                        // Setting SelectedIndex to a different value raises SelectedIndexChanged,
                        // which runs the tab-change handler.
                        tabControl1.SelectedIndex = tabBackup;
                        break;

                    case "recover":
                        tabControl1.SelectedIndex = tabRestore;
                        break;
                }

                _workload.ViewType = null;
            }
        }

        #region Backup

        /// <summary>
        /// Replaces the Backup page's content with the current workload's backup control. For an
        /// unknown type the page is left empty.
        /// </summary>
        void HandleRefreshDataBackup()
        {
            tabPageBackup.Controls.Clear();
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    tabPageBackup.Controls.Add(_userExchangeBackupControl);
                    break;

                case DataWorkLoadType.SqlServer:
                    tabPageBackup.Controls.Add(_userSqlBackupControl);
                    break;

                case DataWorkLoadType.FileSystem:
                    tabPageBackup.Controls.Add(_userFileSystemBackupControl);
                    break;
            }
        }

        #endregion

        #region Restore

        /// <summary>
        /// Replaces the Restore page's content with the current workload's restore control.
        /// Exchange and SQL controls are also told that properties were refreshed; the file system
        /// control is only added. Any exception is traced and not rethrown.
        /// </summary>
        void HandleRefreshDataRestore()
        {
            try
            {
                tabPageRestore.Controls.Clear();
                switch (_workload.Type)
                {
                    case DataWorkLoadType.ExchangeServer:
                        tabPageRestore.Controls.Add(_userExchangeRestoreControl);
                        _userExchangeRestoreControl.HandlePropertiesRefreshed();
                        break;
 
                    case DataWorkLoadType.SqlServer:
                        tabPageRestore.Controls.Add(_userSqlRestoreControl);
                        _userSqlRestoreControl.HandlePropertiesRefreshed();
                        break;

                    case DataWorkLoadType.FileSystem:
                        tabPageRestore.Controls.Add(_userFileSystemRestoreControl);
                        break;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        /// <summary>
        /// Routes an action string first by the selected tab and then by workload type. Exceptions
        /// are traced and swallowed, so a failing action does not reach the caller.
        /// </summary>
        internal void HandleAction(string p)
        {
            try
            {
                switch (tabControl1.SelectedIndex)
                {
                    case tabBackup:
                        HandleActionBackup(p);
                        break;
                    case tabRestore:
                        HandleActionRestore(p);
                        break;
                    case tabAutomate:
                        HandleActionAutomate(p);
                        break;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        void HandleActionBackup(string action)
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    _userExchangeBackupControl.HandleAction(action);
                    break;

                case DataWorkLoadType.SqlServer:
                    _userSqlBackupControl.HandleAction(action);
                    break;

                case DataWorkLoadType.FileSystem:
                    _userFileSystemBackupControl.HandleAction(action);
                    break;
            }
        }

        void HandleActionRestore(string action)
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    _userExchangeRestoreControl.HandleAction(action);
                    break;

                case DataWorkLoadType.SqlServer:
                    _userSqlRestoreControl.HandleAction(action);
                    break;

                case DataWorkLoadType.FileSystem:
                    _userFileSystemRestoreControl.HandleAction(action);
                    break;
            }
        }

        /// <summary>
        /// Automate actions go to the workload's restore child. The stored Automate activity
        /// setting is then applied again, which also writes it back and saves it through
        /// DisplayActivity.
        /// </summary>
        void HandleActionAutomate(string action)
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    _userExchangeRestoreControl.HandleAction(action);
                    DisplayActivity(Settings.Default.ExcAutomateDisplayActivity);
                    break;

                case DataWorkLoadType.SqlServer:
                    _userSqlRestoreControl.HandleAction(action);
                    DisplayActivity(Settings.Default.SqlAutomateDisplayActivity);
                    break;

                case DataWorkLoadType.FileSystem:
                    _userFileSystemRestoreControl.HandleAction(action);
                    DisplayActivity(Settings.Default.FsAutomateDisplayActivity);
                    break;
            }
        }

        #region ShowHideDetailsPane

        /// <summary>
        /// Called after a switch to the Backup tab to apply that workload's stored protect setting
        /// for the activity panel.
        /// </summary>
        void HandleDisplayActivityBackup()
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    DisplayActivity(Settings.Default.ExcProtectDisplayActivity);
                    break;

                case DataWorkLoadType.SqlServer:
                    DisplayActivity(Settings.Default.SqlProtectDisplayActivity);
                    break;

                case DataWorkLoadType.FileSystem:
                    DisplayActivity(Settings.Default.FsProtectDisplayActivity);
                    break;
            }
        }

        /// <summary>
        /// Applies the stored recover setting for the activity panel when the Restore tab becomes
        /// active.
        /// </summary>
        void HandleDisplayActivityRestore()
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    DisplayActivity(Settings.Default.ExcRecoverDisplayActivity);
                    break;

                case DataWorkLoadType.SqlServer:
                    DisplayActivity(Settings.Default.SqlRecoverDisplayActivity);
                    break;

                case DataWorkLoadType.FileSystem:
                    DisplayActivity(Settings.Default.FsRecoverDisplayActivity);
                    break;
            }
        }

        /// <summary>
        /// Applies the stored automate setting for the activity panel when the Automate tab becomes
        /// active.
        /// </summary>
        void HandleDisplayActivityAutomate()
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    DisplayActivity(Settings.Default.ExcAutomateDisplayActivity);
                    break;

                case DataWorkLoadType.SqlServer:
                    DisplayActivity(Settings.Default.SqlAutomateDisplayActivity);
                    break;

                case DataWorkLoadType.FileSystem:
                    DisplayActivity(Settings.Default.FsAutomateDisplayActivity);
                    break;
            }
        }


        /// <summary>
        /// Hides Panel2, which holds the task manager, when isDisplayed is false. It passes the
        /// flag to the DataWorkloadScopeNode and refreshes its action pane items, then saves the
        /// flag for the current tab. Child status labels are shown only while the panel is hidden:
        /// DisplayActivity(false) collapses Panel2 and calls HandleStatusLabelVisibility(true).
        /// </summary>
        public void DisplayActivity(bool isDisplayed)
        {
            splitContainer1.Panel2Collapsed = !isDisplayed;

            ((DataWorkloadScopeNode)_selectableItemsFormsView.ScopeNode).DisplayActivity = isDisplayed;
            ((DataWorkloadScopeNode)_selectableItemsFormsView.ScopeNode).UpdateActionPaneItems();

            UpdateDisplayActivitySettings(isDisplayed);

            if (splitContainer1.Panel2Collapsed)
            {
                HandleStatusLabelVisibility(true);
            }
            else
            {
                HandleStatusLabelVisibility(false);
            }
        }

        /// <summary>
        /// Each child is checked for null because only the controls of workload types already
        /// initialized exist.
        /// </summary>
        void HandleStatusLabelVisibility(bool value)
        {
            if (_userExchangeBackupControl != null)
            {
                _userExchangeBackupControl.HandleStatusLabelVisibility(value);
            }

            if (_userExchangeRestoreControl != null)
            {
                _userExchangeRestoreControl.HandleStatusLabelVisibility(value);
            }

            if (_userSqlBackupControl != null)
            {
                _userSqlBackupControl.HandleStatusLabelVisibility(value);
            }

            if (_userSqlRestoreControl != null)
            {
                _userSqlRestoreControl.HandleStatusLabelVisibility(value);
            }

            if (_userFileSystemBackupControl != null)
            {
                _userFileSystemBackupControl.HandleStatusLabelVisibility(value);
            }

            if (_userFileSystemRestoreControl != null)
            {
                _userFileSystemRestoreControl.HandleStatusLabelVisibility(value);
            }
        }

        /// <summary>
        /// Stores the flag in the setting that matches the workload type and the current tab, then
        /// saves. Only the Exchange backup and restore children have their action menus refreshed.
        /// For an unknown type nothing is stored, but Save still runs.
        /// </summary>
        private void UpdateDisplayActivitySettings(bool isDisplayed)
        {
            switch (_workload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    switch (tabControl1.SelectedIndex)
                    {
                        case tabBackup:
                            Settings.Default.ExcProtectDisplayActivity = isDisplayed;
                            _userExchangeBackupControl.UpdateActionMenus();
                            break;

                        case tabRestore:
                            Settings.Default.ExcRecoverDisplayActivity = isDisplayed;
                            _userExchangeRestoreControl.UpdateActionMenus();
                            break;

                        case tabAutomate:
                            Settings.Default.ExcAutomateDisplayActivity = isDisplayed;
                            break;
                    }
                    break;

                case DataWorkLoadType.SqlServer:
                    switch (tabControl1.SelectedIndex)
                    {
                        case tabBackup:
                            Settings.Default.SqlProtectDisplayActivity = isDisplayed;
                            break;

                        case tabRestore:
                            Settings.Default.SqlRecoverDisplayActivity = isDisplayed;
                            break;

                        case tabAutomate:
                            Settings.Default.SqlAutomateDisplayActivity = isDisplayed;
                            break;
                    }
                    break;

                case DataWorkLoadType.FileSystem:
                    switch (tabControl1.SelectedIndex)
                    {
                        case tabBackup:
                            Settings.Default.FsProtectDisplayActivity = isDisplayed;
                            break;

                        case tabRestore:
                            Settings.Default.FsRecoverDisplayActivity = isDisplayed;
                            break;

                        case tabAutomate:
                            Settings.Default.FsAutomateDisplayActivity = isDisplayed;
                            break;
                    }

                    break;
            }

            Settings.Default.Save();
        }

        #endregion ShowHideDetailsPane

        #region tab selection change handler (async)

        /// <summary>
        /// When IsExchangeMRIsConfig is set for an Exchange workload, any tab change is reverted to
        /// Restore. That assignment raises this event again, and the nested call finds Restore
        /// already selected, so the notice appears only when the user picked another tab. Otherwise
        /// the active child is shown first, and then the page content and the activity panel
        /// setting for the new tab are applied.
        /// </summary>
        private async void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            IComputer computer;
            int consoleSelectedIndex;

            computer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
            if (computer != null && computer.IsExchangeMRIsConfig && _workload.Type == DataWorkLoadType.ExchangeServer)
            {
                consoleSelectedIndex = tabControl1.SelectedIndex;
                tabControl1.SelectedIndex = tabRestore;
                if (consoleSelectedIndex != tabRestore)
                    MessageHandler.DisplayInformation(FmString.TabRestoreOnly, null);
            }
            else
            {
                ClearActionMenu();
                await OnShow();
                switch (tabControl1.SelectedIndex)
                {
                    case tabBackup:
                        HandleRefreshDataBackup();
                        HandleDisplayActivityBackup();
                        break;

                    case tabRestore:
                        HandleRefreshDataRestore();
                        HandleDisplayActivityRestore();
                        break;

                    case tabAutomate:
                        HandleDisplayActivityAutomate();
                        break;
                }
            }
        }

        /// <summary>
        /// Settings are saved each time a tab is about to be left. The change is never cancelled.
        /// </summary>
        private void tabControl1_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Returns the live tab index. OnShow may override this value locally for Exchange.
        /// </summary>
        public int getSelectedIndex()
        {
            return tabControl1.SelectedIndex;
        }

        /// <summary>
        /// Runs only if Exchange child controls were created. The shared Exchange PowerShell is
        /// unloaded first. The local capability manager's session is also unloaded and no longer
        /// kept when the node is local or _useLocalExchangePowershellSession is true. That flag
        /// starts true and is cleared only for a remote node in InitializeWorkload.
        /// </summary>
        public void unload()
        {
            if (_userExchangeBackupControl != null || _userExchangeRestoreControl != null)
            {
                Tm.TraceInformation(Tm.TraceFm, "unload(): unload Exchange Powershell");

                ExchangeManagerBase.unloadExchangePowershell();

                if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode ||
                    _useLocalExchangePowershellSession) // match session value on console load
                {
                    try
                    {
                        IExcContext context = new ExcContext
                        {
                            TraceFile = Settings.Default.ExcTraceEnableDp ? Valmebex.Common.Files.TraceFileExc.Quoted() : null,
                            TraceFlags = Settings.Default.ExcTraceEnableDp ? Settings.Default.ExcTraceFlags : null
                        };

                        ICapabilityManagerExc exchangeManagerLocalhost = CapabilityManagerExcFactory.Create();
                        exchangeManagerLocalhost.unloadExchangePowershell(context);
                        exchangeManagerLocalhost.keepExchangePowershellSession(false, context);
                    }
                    catch (Exception ex)
                    {
                        // Errors while releasing the local session are traced and not rethrown, so
                        // unloading finishes.
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
        }
    }
}
