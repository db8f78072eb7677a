/*
 * Shows the databases of an Exchange server in a grid and lets the user start full, incremental,
 * differential or copy backups of the selected rows, either right away or handed to a schedule
 * wizard. On Load the control refreshes the Exchange, VssRequestorManager and OemLayer state
 * through OnShow, resolves the backup destination, and submits a WorkloadTask whose BackgroundWork
 * fetches the database list off the UI thread into _dbInfoList, which its UpdateUI step then binds
 * to the grid. Selection changes rebuild the MMC actions pane and the right-click menu, and their
 * choices go through HandleAction, which either stores a destination or calls performBackupAction.
 * A backup is another WorkloadTask whose context carries the selected database names, the
 * destination and the options edited in the property grid. Its outcome comes back through
 * UpdateTaskStatusFields, and progress arrives through the IncomingStatusObserver handlers that
 * drive the status strip.
 */
#region using

using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Common;
using Valmebex.Tasks;
using Microsoft.ManagementConsole;
using Capability.Contracts.Exchange;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using System.Threading.Tasks;
using Capability.Contracts.Common;
using Dp.Client;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Views;
using System.Security.Permissions;
using Valmebex.Model;
using Valmebex.Ux.Workloads.Exchange.Objects;
using Valmebex.Resources.Messages;
using Action = Microsoft.ManagementConsole.Action;
using FmHelp = Valmebex.Oem.FmHelp;

#endregion using

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    public partial class UserExchangeBackup : UserControl
    {
        #region private

        // Explicit declarations of all actions
        // Instead of having backup type as text, all actions are made explicit options to the user.
        private Action _fullBackup;
        /// <summary>
        /// Together with _fullBackup, these four actions are built once by InitializeActionButton
        /// and then reused: AddActionMenuItems only rewrites their Enabled flags and re-adds them
        /// to the actions pane on each refresh. Their fourth constructor argument, such as
        /// "Incremental Backup", is the same string HandleAction switches on.
        /// </summary>
        private Action _incrBackup;
        private Action _diffBackup;
        private Action _copyBackup;

        /// <summary>
        /// _selectableItemsFormsView and _workloadHostControl are set only by Initialize.
        /// MyScopeNode, IsThisControlSelected, the actions pane and both background tasks, which
        /// read _workloadHostControl._workload.Name as the server, all go through them.
        /// </summary>
        private SelectableItemsFormView _selectableItemsFormsView;
        private WorkloadHostControl _workloadHostControl;
        /// <summary>
        /// Debounces the search box. Each keystroke restarts it, and textEntryTimer_Tick applies
        /// the filter once 500 ms pass without typing. Being a Windows Forms timer, its Tick runs
        /// on the UI thread, so it can touch _dbInfoList and the status label directly.
        /// </summary>
        private Timer _textEntryTimer = new Timer(); // Create a Timer for the search text box
        /// <summary>
        /// Holds "TSM", "Local" or "Both" in any letter case, and every comparison against it
        /// ignores case. InitializeOptionsAsync seeds it from the config, upper-cased, so a
        /// configured "local" is kept as "LOCAL". The destination actions and context-menu items
        /// overwrite it, and AddActionMenuItems or the context menu set it to "TSM" when local
        /// backup is not offered.
        /// </summary>
        private string _backupDestination = String.Empty;
        /// <summary>
        /// Bound to propertyGridExchangeBackup as its SelectedObject, so edits in the grid write
        /// straight into this instance, and performBackupAction reads it at backup time.
        /// </summary>
        private ExchangeBackupOptions2010plus _exchangeBackupOptions2010plus; // Other backup options introduced in 2010 and later exchange
        /// <summary>
        /// Written by PopulateDisplayBackgroundWork on a non-UI thread and bound by
        /// PopulateDisplayUpdateUI. Each refresh builds a new list with SearchProperty "DbName" and
        /// an empty SearchFilter, so text typed earlier is not reapplied until the search box
        /// changes again. The filter and search callbacks do nothing while it is still null.
        /// </summary>
        private FmBindingList<IExcBackupItem> _dbInfoList;
        /// <summary>
        /// Set by the run-mode menu items. When true, performBackupAction builds the command only
        /// and flags the task with SubmitToScheduleWizard.
        /// </summary>
        private bool _runScheduled;

        /// <summary>
        /// Holds the capability manager of the backup currently inside BackupExcComponent so that
        /// CancelTaskHandler can reach it. There is a single slot, so it refers only to the most
        /// recently started backup.
        /// </summary>
        private ICapabilityManagerExc _cmeCancel = null;

        /// <summary>
        /// Public so progress can be pushed into this control from outside; SetupStatusHandler
        /// creates it in the constructor, before Load runs.
        /// </summary>
        public FmObserver<WorkloadTaskProgressInformation> IncomingStatusObserver;

        /// <summary>
        /// _vssRequestorManager and _oem are created by the first OnShow and refreshed on every
        /// later one. InStandaloneMode, AddActionMenuItems and the context menu read them, so they
        /// are null until OnShow has run.
        /// </summary>
        private VssRequestorManager _vssRequestorManager;
        private OemLayer _oem;
        /// <summary>
        /// Gate for OnShow. It stays false until UserExchangeBackup_Load has finished, so outside
        /// calls to OnShow before then return at once.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// _exchangeManager is created and refreshed only once. _exchangeLevel caches the version
        /// it reported, and propertyGridExchangeBackup_PropertyValueChanged checks that version.
        /// </summary>
        private ExchangeManager _exchangeManager;
        private ExchangeManagerBase.ExchangeLevel _exchangeLevel;

        // Provide properties to get together the different nodes in this scope
        public FmScopeNode MyScopeNode
        {
            get
            {
                // Null until Initialize has supplied the form view; otherwise it is the view's
                // scope node cast to FmScopeNode.
                if (_selectableItemsFormsView != null)
                {
                    return (FmScopeNode)(_selectableItemsFormsView.ScopeNode);
                }
                return null;
            }
        }

        public FmScopeNode MyComputerScopeNode
        {
            get
            {
                // Resolves the computer node above this workload's node through ScopeNodeManager.
                // SetDefaultContextValue, PopulateDisplay and performBackupAction read
                // NodeInstanceId from it without a null check.
                if (MyScopeNode != null)
                {
                    return ScopeNodeManager.GetComputerScopeNode(MyScopeNode);
                }
                return null;
            }
        }

        private ExchangeManagerBase.ExchangeLevel GetExchangeManagerLevel()
        {
            // Returns the version cached by OnShow. It stays at the enum's default value until the
            // first OnShow has refreshed the ExchangeManager.
            return _exchangeLevel;
        }


        #endregion private

        #region public

        #region UserControl Overrides

        /// <summary>
        /// InitializeComponent must run first because it creates userFilterControl2 before the
        /// filter option is set on it. SetupStatusHandler runs here so that IncomingStatusObserver
        /// exists as soon as the control does, well before Load.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        public UserExchangeBackup()
        {
            Tm.TraceEnter(Tm.TraceFm);
            InitializeComponent();

            // tell the filter 
            // to show filter file options
            this.userFilterControl2.DisplayFilterFileOptions = true;

            // Create status handler for the status bar of the search button
            SetupStatusHandler();

            Tm.TraceReturn(Tm.TraceFm);
        }

        // Called by the workload host control to allow the user control to
        // store any of this enclosing objects for use later.
        public void Initialize(WorkloadHostControl host, FormView view)
        {
            // Must run before Load, because every later step that resolves scope nodes or the
            // server name dereferences these two fields. The cast throws InvalidCastException if
            // the view is not a SelectableItemsFormView.
            _workloadHostControl = host;
            _selectableItemsFormsView = (SelectableItemsFormView)view;
        }

        //Called to set the default context value
        private void SetDefaultContextValue(ref IExcContext context)
        {
            // Set common task to debug
            context.TraceFile = Properties.Settings.Default.ExcTraceEnableDp
                                ? StringUtils.Quoted(Files.TraceFileExc)
                                : null;
            // Tracing is all-or-nothing. With ExcTraceEnableDp off, TraceFile and TraceFlags are
            // both null; with it on, the quoted trace file path and the configured flags are both
            // passed.
            context.TraceFlags = Properties.Settings.Default.ExcTraceEnableDp
                                 ? Properties.Settings.Default.ExcTraceFlags
                                 : null;

            // A remote computer node supplies the credential and computer name. The local node, or
            // no node at all, gets the config and option files instead. Each of those is set to
            // the quoted path from Files only when its command-line option is non-empty, and is
            // otherwise left null.
            if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
            {
                context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                
            }
            else
            {
                // Command Line Configurable Options can be changed
                context.ConfigFile = string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeCfgFile) ? null : StringUtils.Quoted(Files.DpExchangeCfgFile);
                context.TsmOptFile = string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeOptFile) ? null : StringUtils.Quoted(Files.DpExchangeOptFile);

            }
        }

        /// <summary>
        /// Refreshes the host state this control depends on, then rebuilds the actions pane. Load
        /// calls it with loading set to true before _loaded is set, and any other call is ignored
        /// until Load has finished. Exceptions are traced and swallowed, so a failed refresh leaves
        /// the managers in whatever state they had reached.
        /// </summary>
        public async Task OnShow(bool loading = false)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (!loading && !_loaded)
                {
                    Tm.TraceReturn(Tm.TraceFm);
                    return;
                }

                // Every manager below is built for this same computer object.
                var computer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);

                // Only the first call creates and refreshes the ExchangeManager. The version it
                // reports is cached in _exchangeLevel and never read again.
                if (_exchangeManager == null)
                {
                    _exchangeManager = new ExchangeManager(computer);
                    await _exchangeManager.RefreshAsync();
                    _exchangeLevel = _exchangeManager.ExchangeInstances.ExchangeVersion;
                }


                // Unlike the Exchange manager, the VssRequestorManager and OemLayer are refreshed
                // on every call, so IsInstalled, FcmLicenseInstalled and IsConnectedToFcmServer
                // reflect the latest refresh.
                if (_vssRequestorManager == null)
                    _vssRequestorManager = new VssRequestorManager(computer);

                await _vssRequestorManager.RefreshAsync();


                if (_oem == null)
                    _oem = new OemLayer(computer);

                await _oem.RefreshAsync();

                // The OEM values are copied onto the computer object first, and then the
                // computer's properties are refreshed with PropertySetting.
                computer.OemDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;
                computer.OemIsConnectedToFcmServer = _oem.IsConnectedToFcmServer;
                computer.OemVisibility = _oem.Visibility.ToString();

                await ComputerManager.RefreshComputerProperty(computer, IComputerRefreshOptions.PropertySetting);

                // When the user clicks on this workload, do whatever actions are required.
                UpdateActionMenus();


            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs the startup sequence in order. It collapses both side panels and sets the toolbar
        /// texts, hides the task status labels, creates the backup options and refreshes through
        /// OnShow. It then binds the options to the property grid, configures filtering, builds the
        /// actions, starts the first database load and resolves the destination. The search timer
        /// is wired and _loaded is set only at the end, so neither a search tick nor an outside
        /// OnShow runs before the rest is done.
        /// </summary>
        private async void UserExchangeBackup_Load(object sender, EventArgs e)
        {
            splitContainerExchangeBackupFilter.Panel1Collapsed = true;
            splitContainerExchangeBackupOptions.Panel2Collapsed = true;
            toolStripButtonShowBackupOptions.Text = FmString.ShowBackupOptions;
            toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
            toolStripDropDownButtonRunMode.Text = _runScheduled ? FmString.RunScheduled : FmString.RunInteractively;
            // Tag 0 is only a starting value; toolStripSplitButtonRunMode_DropDownItemClicked
            // replaces it with the clicked item's Tag.
            toolStripDropDownButtonRunMode.Tag = 0;

            // Ensure task status labels are all invisible
            toolStripTaskStatusLabelName.Visible = false;
            toolStripTaskStatusLabelMessages.Visible = false;
            toolStripTaskStatusLabelState.Visible = false;
            // From here on, the progress bar's visibility follows the name label through that
            // label's TextChanged and VisibleChanged handlers.
            toolStripTaskProgressBar.Visible = false;

            // Define the style of progress bar
            toolStripTaskProgressBar.Style = ProgressBarStyle.Marquee;
            toolStripTaskProgressBar.Step = 10;

            // Update column header text according to target exchange version
            Replica.HeaderText = FmString.ExchangeDAGStatus;
            // These two headers are set in code and override the text the designer loaded from
            // resources.
            dbNameDataGridViewTextBoxColumn.HeaderText = FmString.Database;

            // Instantiate the backup options
            _exchangeBackupOptions2010plus = new ExchangeBackupOptions2010plus
            {
                Offload = false,
                PreferDAGPassive = false,
                MinimumBackupInterval = 0,
                SkipIntegrityCheck = FmString.No
            };

            // Must come before InitializeOptionsAsync, which calls InStandaloneMode and so needs
            // the _oem that OnShow creates.
            await OnShow(loading: true);

            // Assigned after OnShow, so the grid shows the defaults set above: no offload,
            // PreferDAGPassive false, an interval of 0, and FmString.No for skipping the integrity
            // check.
            propertyGridExchangeBackup.SelectedObject = _exchangeBackupOptions2010plus;

            // Initialize more stuff
            InitializeFilterSettings();
            // Creates the four backup actions that AddActionMenuItems adds to the pane on each
            // menu rebuild.
            InitializeActionButton();
            // PopulateDisplay only submits a task and returns. The grid shows the in-progress
            // placeholder until the task's UpdateUI step binds the real list.
            PopulateDisplay();
            await InitializeOptionsAsync();

            // 500 ms is the quiet period after the last keystroke before the search runs.
            _textEntryTimer.Interval = 500;
            _textEntryTimer.Tick += textEntryTimer_Tick;
            _loaded = true;
        }

        /// <summary>
        /// Works out _backupDestination. For a remote computer, the config is read through the
        /// capability on a pool thread and used only when the status RC is 0. For the local
        /// computer, the BACKUPDESTination option is read from the local config file. Any value
        /// other than Local, Both or TSM (ignoring case) falls back to Local in standalone mode and
        /// to TSM otherwise; this includes an empty value or a failed remote read.
        /// </summary>
        private async Task InitializeOptionsAsync()
        {
            var icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
            if (icomputer != null && !icomputer.IsLocalComputer)
            {
                // Because of ConfigureAwait(false), the lines after this await may run on a pool
                // thread. They only assign the string field and read _oem; they do not touch any
                // control.
                await Task.Run(() =>
                {
                    var context = new ExcContext
                    {
                        // Set common task to debug
                        TraceFile = Properties.Settings.Default.ExcTraceEnableDp
                            ? StringUtils.Quoted(Files.TraceFileExc)
                            : null,
                        TraceFlags = Properties.Settings.Default.ExcTraceEnableDp
                            ? Properties.Settings.Default.ExcTraceFlags
                            : null

                    };

                    var capabilityManagerExc = CapabilityManagerExcFactory.Create();
                    capabilityManagerExc.TraceMMC = TraceCallback;
                    context.Credential = icomputer.Credential;
                    context.ComputerName = icomputer.Name;

                    var excConfigFile = capabilityManagerExc.GetTdpConfig(context);
                    // With a non-zero RC the returned config is ignored, and _backupDestination
                    // keeps its current value, the empty string at Load, which the fallback below
                    // then replaces.
                    if (context.Status.RC == 0)
                    {
                        _backupDestination = excConfigFile.BackupDestination.ToUpper();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                // Reads the value from Files.DpExchangeCfgFile and upper-cases it. For example,
                // "tsm" becomes "TSM" and passes the check below.
                _backupDestination = DpCommon.GetOption(Files.DpExchangeCfgFile, "BACKUPDESTination").ToUpper();
            }

            // Example: "LOCAL" equals "Local" when case is ignored, so it is kept as "LOCAL". A
            // value such as "DISK" matches none of the three and is replaced.
            if (_backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase) ||
                _backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase) ||
                _backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase))
                return;

            // Needs the _oem that OnShow creates.
            if (InStandaloneMode())
                _backupDestination = "Local";
            else
                _backupDestination = "TSM";
        }

        // Setup exchangeBackupItemBindingSource filtering
        private void InitializeFilterSettings()
        {
            // The string type is not a System.Type, so don't use the FmTypeResolver.
            const string TypeString = "System.String";

            // Define what operators to use.
            List<string> operators = new List<string> { "<", ">", "=", "<>", "Contains", "NotContains" };

            // Clear followed by Add leaves exactly one operator entry: System.String with the six
            // operators listed above.
            userFilterControl2.Initialize();
            userFilterControl2.FilterIdentifier = "ExchangeProtect";
            userFilterControl2.FilterVersion = "1.0";
            userFilterControl2.TypeOperators.Clear();
            userFilterControl2.TypeOperators.Add(TypeString, operators);
            userFilterControl2.SetOperatorChoices();
            // The column choices are built from the grid's columns together with the ExcBackupItem
            // type.
            userFilterControl2.ColumnChoices = userFilterControl2.GetColumnChoiceListFromDataGridView(exchangeBackupItemDataGridView, typeof(ExcBackupItem));
            // Both callbacks act on whichever _dbInfoList exists when they run. Before the first
            // load finishes they do nothing, and a later refresh replaces the list the rules were
            // applied to.
            userFilterControl2.ApplyFilterCallback = ruleList =>
            {
                if (_dbInfoList != null)
                {
                    _dbInfoList.FilterRules = ruleList;
                }
            };
            userFilterControl2.ClearFilterCallback = e =>
            {
                if (_dbInfoList != null)
                {
                    _dbInfoList.FilterRules = null;
                }
            };
        }

        #endregion UserControl Overrides

        // Whether in standalone mode or integrated mode
        private bool InStandaloneMode()
        {
            // Throws NullReferenceException if it is called before OnShow has created _oem.
            var visible = _oem.InStandaloneMode;

            return visible;
        }

        // Populate the display
        private void PopulateDisplay()
        {
            
            // Get ready to populate a list of the items to display
            // This list will be stored after the conversion to a
            // displayable object in the exchangeBackupItemBindingSource.

            // Define a context object in which we'll gather status values
            // back from the Manager to see if any errors were encountered.
            IExcContext context = new ExcContext();

            // Set default value
            SetDefaultContextValue(ref context);

            // Prepare as on online population using the workload task

            ExcData excData = new ExcData { Context = context, NodeInstanceId = MyComputerScopeNode.NodeInstanceId };

            //add an in progress entry to exchange display
            exchangeBackupItemBindingSource.DataSource = new List<IExcBackupItem>()
            {
                new ExcBackupItem()

                {
                    // Placeholder row shown while loading. RefreshInProgress recognizes it by this
                    // DbName and then keeps the backup actions and context-menu items out.
                    DbName = FmString.InProgress2
                }
            };

            // Cleared here; PopulateDisplayUpdateUI writes the displayed, total and selected
            // counts once the list arrives.
            toolStripStatusLabel.Text = string.Empty;

            // WorkloadTaskManager runs the task in three steps. PopulateDisplayBackgroundWork
            // fills _dbInfoList off the UI thread, PopulateDisplayUpdateUI binds it, and
            // PopulateDisplayBackgroundWorkComplete copies the status into the task. The task
            // carries only ExcData; the list itself travels through the shared field.
            WorkloadTask task = new WorkloadTask
            {
                Name = "GetExcComponent",
                MyData = excData,
                Description = FmString.GetFsComponentDescription,
                // When the WorkloadTaskManager is asked to execute this
                // task, it will first call this method on a non-UI thread.
                BackgroundWork = PopulateDisplayBackgroundWork,

                // When the WorkloadTaskManager receives results from any task
                // that it manages, it will look to see if there is an UpdateUI
                // method. If so, it will invoke it before performing any
                // further actions for this task, such as BackgroundWork
                // completion.
                UpdateUI = PopulateDisplayUpdateUI,

                // After the BackgroundWork, the WorkloadTaskManager will
                // call this method.
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Submit the task
            WorkloadTaskManager.SubmitTask(task);
        }

        // Callback delegate for capability implementation to
        // push its debug messages to the trace
        // Dynamic Context Data Callback
        public void TraceCallback(Object message)
        {
            // A message that is not a string is traced as null.
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        // Background work for populating with actual DP data
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            // Runs on a non-UI thread. Queries every database of the server named by the host's
            // workload, normalizes each Recovery value, and publishes the result to _dbInfoList.
            // If the capability returns null, _dbInfoList keeps its previous value, so UpdateUI
            // rebinds the old list or null. Exceptions are traced, and the task is returned in
            // either case.
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Instantiate the CapabilityManager

                ICapabilityManagerExc capabilityManager = CapabilityManagerExcFactory.Create();

                // Set a callback for trace messages
                capabilityManager.TraceMMC = TraceCallback;

                // Query the capability for a list of exchange databases
                ExcData excData = task.MyData as ExcData;
                // The context passed to the capability here is the one UpdateTaskStatusFields
                // later reads Status from.
                IExcContext context = excData.Context;

                string excServer = _workloadHostControl._workload.Name;

                List<IExcBackupItem> dbInfo = capabilityManager.GetAllExcDbInfo(context, excServer);
                if (dbInfo != null)
                {
                    foreach (var i in dbInfo)
                    {
                        // Recovery arrives as text. Exactly "True" becomes FmString.True, and
                        // anything else, including "true" or "False", becomes FmString.False.
                        // SelectedItemIsRecovery compares against FmString.True, so both places
                        // depend on this mapping. A null Recovery throws here; the catch traces it
                        // and _dbInfoList is not replaced.
                        i.Recovery = i.Recovery.CompareTo("True") == 0 ? FmString.True : FmString.False;
                    }

                    // A new FmBindingList is built for each refresh, and search matches on the
                    // DbName property.
                    _dbInfoList = new FmBindingList<IExcBackupItem>(dbInfo) {SearchProperty = "DbName", SearchFilter = string.Empty};
                  
                }


                // Set the context just to remember the trace level setting.
                excData.Context = context;
                task.MyData = excData;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // Update the UI display
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Runs on the UI thread. It replaces the placeholder list with _dbInfoList,
                // updates the counts, and rebuilds the actions pane.
                exchangeBackupItemBindingSource.DataSource = _dbInfoList;
                toolStripStatusLabel.Text = GetStatusMessage();
                UpdateActionMenus();

                // Set last item as selected. Use when list is populated dynamically
                if (exchangeBackupItemDataGridView.RowCount > 0) //if there is dbs find, then automatically select the first row
                {
                    // Marking CurrentRow as selected can raise SelectionChanged, which schedules
                    // another delayed UpdateActionMenus.
                    exchangeBackupItemDataGridView.CurrentRow.Selected = true;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        // Update the search status message in lower left-hand side
        private string GetStatusMessage()
        {
            // Formats FmString.DisplayedAndSelected with three counts, each using the "n0" format:
            // rows left after filtering and search (_dbInfoList.Count), all rows
            // (SourceList.Count), and selected rows. Example in an en-US culture: "1,234", "5,000"
            // and "2". Returns the empty string when the list is not loaded, or on any exception.
            string statusMessage = string.Empty;
            try
            {
                if ((_dbInfoList != null) && (_dbInfoList.SourceList != null) && (exchangeBackupItemDataGridView != null))
                {
                    // bug: when we scope from another workload to this, exchangeBackupItemDataGridView is null since it hasn't finished loading into the gui;
                    statusMessage = string.Format(FmString.DisplayedAndSelected,
                    _dbInfoList.Count.ToString("n0"),
                    _dbInfoList.SourceList.Count.ToString("n0"),
                    exchangeBackupItemDataGridView.SelectedRows.Count.ToString("n0"));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return statusMessage;
        }

        // Background completion method
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            // Only copies status into the task; UpdateUI has already bound the grid.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Transfer the status results from the task to the UI
                UpdateTaskStatusFields(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Waits 200 ms before refreshing. The await resumes on the UI thread, so the code after it
        /// can touch controls. Each change schedules its own update, so a quick burst of changes
        /// produces several delayed refreshes, each reading the selection as it stands when it
        /// runs.
        /// </summary>
        private async void exchangeBackupItemGridView_SelectionChanged(object sender, EventArgs e)
        {
            await Task.Delay(200);
            UpdateActionMenus();
            toolStripStatusLabel.Text = GetStatusMessage();
        }

        //Create Backup Actions. Do not have to do it over and over again.
        internal void InitializeActionButton()
        {
            // All four actions share image index 19 and start enabled. The last argument is the
            // tag that HandleAction matches; for example, "Copy Backup" becomes backup type COPY.
            _fullBackup = new Action(FmString.FullBackup, FmString.FullBackup, 19, "Full Backup");
            _incrBackup = new Action(FmString.IncrementalBackup, FmString.IncrementalBackup, 19, "Incremental Backup");
            _diffBackup = new Action(FmString.DifferentialBackup, FmString.DifferentialBackup, 19, "Differential Backup");
            _copyBackup = new Action(FmString.CopyBackup, FmString.CopyBackup, 19, "Copy Backup");
        }

        /// <summary>
        /// Rebuilds this view's selection data in the MMC actions pane, and does nothing unless
        /// IsThisControlSelected is true. With nothing selected, the selection data is cleared.
        /// Otherwise it is updated with a newline-joined description of the selected rows and
        /// flagged as a multiselection when more than one row is selected. It is named after the
        /// single row, or FmString.SelectedObjects, before the actions are rebuilt.
        /// </summary>
        internal void UpdateActionMenus()
        {
            // check if we are at the right place
            if (!IsThisControlSelected())
                return;

            // get to know what nodes are selected
            int selectedCount = exchangeBackupItemDataGridView.SelectedRows.Count;

            // clear any actions
            // clear the action pane items of any action defined by this view.
            if (_selectableItemsFormsView != null && _selectableItemsFormsView.SelectionData != null)
            {
                if (selectedCount == 0)
                {
                    _selectableItemsFormsView.SelectionData.Clear();
                    return;
                }

                bool isMultiselection = selectedCount > 1;
                _selectableItemsFormsView.SelectionData.Update(GetSelectedItemsforBackup(), isMultiselection, null, null);
                // Cells[0] is the DbName column, the first column added in InitializeComponent.
                _selectableItemsFormsView.SelectionData.DisplayName = 1 == selectedCount
                    ? exchangeBackupItemDataGridView.SelectedRows[0].Cells[0].Value.ToString()
                    : FmString.SelectedObjects;

                AddActionMenuItems(isMultiselection);
            }
        }

        /// <summary>
        /// True only when the scope node currently shown belongs to a host control with the same
        /// workload name (ignoring case) and that host reports selected index 0. Menu updates and
        /// the status handlers use it to ignore events when that is not the case. It dereferences
        /// _selectableItemsFormsView, so Initialize must have run.
        /// </summary>
        private bool IsThisControlSelected()
        {
            bool isThisControlSelected = false;
            FmScopeNode currentTopScopeNode = (FmScopeNode)(_selectableItemsFormsView.ScopeNode);
            WorkloadHostControl currentWhc = currentTopScopeNode.MyWorkloadHostControl;
            if (currentWhc._workload.Name.Equals(_workloadHostControl._workload.Name, StringComparison.CurrentCultureIgnoreCase)
                        && (currentWhc.getSelectedIndex().Equals(0)))
            {
                isThisControlSelected = true;
            }
            return isThisControlSelected;
        }

        /// <summary>
        /// Appends each selected row's ToString() followed by a newline, so two rows give two lines
        /// plus a trailing newline. The result feeds the SelectionData description, not the backup
        /// itself.
        /// </summary>
        private string GetSelectedItemsforBackup()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var o in exchangeBackupItemDataGridView.SelectedRows)
            {
                builder.Append(o + "\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Collects the DbName of every selected row bound to an IExcBackupItem, in SelectedRows
        /// order; this list becomes the Components of the backup context. Rows bound to another
        /// type are skipped, and an exception on one row is traced without stopping the loop.
        /// Returns an empty list when nothing is selected.
        /// </summary>
        private List<string> GetSelectedDatabasese()
        {
            IExcBackupItem item = null;
            List<string> list = new List<string>();
            if (exchangeBackupItemDataGridView.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in exchangeBackupItemDataGridView.SelectedRows)
                {
                    try
                    {
                        item = (row.DataBoundItem as IExcBackupItem);
                        if (item != null)
                        {
                            list.Add(item.DbName);
                        }
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }
                }
            }
            return list;
        }

        // This API is to be used by AssetExchangeHost.cs UserUpdateMonitoring Control to populate DB List
        public List<string> GetDatabaseList()
        {
            // Returns the names in the current _dbInfoList, or an empty list while it is null.
            // When the list exists but is empty, PopulateDisplay only submits a refresh, so this
            // call still returns nothing and later calls see the new list. An item that is not an
            // ExcBackupItem makes the cast in the loop throw, which is traced, and the names
            // gathered so far are returned.
            List<string> dbList = new List<string>();
            try
            {
                if (_dbInfoList != null)
                {
                    if (_dbInfoList.Count == 0)
                    {
                        //If not populated, then populate it.
                        PopulateDisplay();
                    }
                    foreach (ExcBackupItem i in _dbInfoList)
                    {
                        dbList.Add(i.DbName);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return dbList;
        }

        /// <summary>
        /// Reports whether the grid still holds the PopulateDisplay placeholder, by comparing the
        /// current row's DbName with FmString.InProgress2. No current row gives false. Any
        /// exception, such as a row not bound to ExcBackupItem, is traced and also gives false.
        /// </summary>
        private bool RefreshInProgress()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var show = false;

            try
            {
                DataGridViewRow row = exchangeBackupItemDataGridView.CurrentRow;
                if (row != null)
                {
                    var i = (row.DataBoundItem as ExcBackupItem);
                    if (i.DbName.Equals(FmString.InProgress2))
                    {
                        show = true;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return show;
        }


        /// <summary>
        /// True as soon as any selected row's Recovery equals FmString.True, the value
        /// PopulateDisplayBackgroundWork maps "True" to. With no rows selected it is false. One
        /// recovery database in a multiselection therefore disables all four backup types.
        /// </summary>
        private bool SelectedItemIsRecovery()
        {
            IExcBackupItem item;

            foreach (DataGridViewRow row in exchangeBackupItemDataGridView.SelectedRows)
            {
                item = (row.DataBoundItem as IExcBackupItem);

                if (item.Recovery.CompareTo(FmString.True) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears and refills this view's actions pane. While the placeholder row is current, only
        /// the help topic is set. Otherwise a destination group and a separator come first, unless
        /// the control is connected to the FCM server, and the four backup actions follow when rows
        /// are selected. The help topic is set on every call.
        /// </summary>
        private void AddActionMenuItems(bool multipleSelected)
        {
            var showActions = true;
            //Rules on whether to show the action items
            if (RefreshInProgress())
            {
                showActions = false;
            }
            // clear the action pane items of any action defined by this view.
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Clear();

            Tm.TraceReturn(Tm.TraceFm);

            if (showActions)
            {
                // new action option of either backup locally via FCM or TSM
                if (!_oem.IsConnectedToFcmServer)
                {
                    // we are not managed by FCMDesigner
                    string title = string.Format(FmString.BackupDestination + ": {0}", _backupDestination);
                    // The group title embeds the current destination, as the
                    // FmString.BackupDestination text followed by ": TSM". Its items carry the
                    // BACKUPDESTINATION_* tags that HandleAction turns back into
                    // _backupDestination.
                    ActionGroup backupDestinationOptionGroup = new ActionGroup(title,
                                                                               FmString.BackupDestinationHelp,
                                                                               30);
                    
                    // Radio Button for TSM
                    backupDestinationOptionGroup.Items.Add(new Action("TSM", "TSM", 19, "BACKUPDESTINATION_TSM")
                    {
                        Checked = _backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase)
                    });

                    // Local and Both are enabled only when the OEM layer reports an FCM license
                    // and the VSS requestor is installed. Otherwise they appear disabled, and the
                    // destination is set to TSM.
                    if (_oem.FcmLicenseInstalled && _vssRequestorManager.IsInstalled)
                    {
                        // Radio Button for Local
                        backupDestinationOptionGroup.Items.Add(new Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL")
                        {
                            Enabled = true,
                            Checked = _backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase)
                        });

                        // Radio Button for Local+TSM
                        backupDestinationOptionGroup.Items.Add(new Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH")
                        {
                            Enabled = true,
                            Checked = _backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase)
                        });
                    }
                    else
                    {
                        // Radio Button for Local
                        backupDestinationOptionGroup.Items.Add(new Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL")
                        {
                            Enabled = false,
                            Checked = false
                        });

                        // Radio Button for Local+TSM
                        backupDestinationOptionGroup.Items.Add(new Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH")
                        {
                            Enabled = false,
                            Checked = false
                        });

                        // Setting the field here means a later performBackupAction sends TSM even
                        // if the config asked for Local or Both. The group title above was built
                        // before this assignment.
                        _backupDestination = "TSM";
                    }

                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(backupDestinationOptionGroup);
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new ActionSeparator());
                }

                // Let the user know what kind of item is selected.
                if (0<exchangeBackupItemDataGridView.SelectedRows.Count)
                {
                    // SelectedItemIsRecovery is evaluated once per action, and a single recovery
                    // database in the selection disables all four.
                    _fullBackup.Enabled = !SelectedItemIsRecovery();
                    _incrBackup.Enabled = !SelectedItemIsRecovery();
                    _diffBackup.Enabled = !SelectedItemIsRecovery();
                    _copyBackup.Enabled = !SelectedItemIsRecovery();
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(_fullBackup);
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(_incrBackup);
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(_diffBackup);
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(_copyBackup);
                }
                
            }

            // Builds a path of the form helpfile::/page that points at the exchange backup help
            // page.
            _selectableItemsFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.exchangeBackup);
        }

        /// <summary>
        /// Builds a backup context from the current selection and options and submits it as a
        /// WorkloadTask. backType is FULL, INCREMENTAL, DIFFERENTIAL or COPY, as mapped by
        /// HandleAction.
        /// </summary>
        internal void performBackupAction(string backType)
        {
            if (InStandaloneMode())
            {
                // In standalone mode Offload is cleared in the options object itself, so the
                // change persists, and the property grid is refreshed to show it.
                _exchangeBackupOptions2010plus.Offload = false; // there is no Offload option for the Drive based standalone mode
                propertyGridExchangeBackup.Refresh();
            }

            // Values are captured now, so edits made in the property grid after submission do not
            // reach this task. SkipIntegrityCheckOptionConverter converts SkipIntegrityCheck from
            // its display text.
            IExcContext context = new ExcContext
            {
                Components = GetSelectedDatabasese(),
                BackupType = backType,
                ExcServer = _workloadHostControl._workload.Name,
                Offload = _exchangeBackupOptions2010plus.Offload,
                SkipIntegrityCheck = SkipIntegrityCheckOptionConverter.ConvertDpOption(_exchangeBackupOptions2010plus.SkipIntegrityCheck),
                BackupDestination = _backupDestination,
                MinimunBackupInterval = _exchangeBackupOptions2010plus.MinimumBackupInterval,
                PreferDAGPassive = _exchangeBackupOptions2010plus.PreferDAGPassive
            };

            //set default value
            SetDefaultContextValue(ref context);
            // Requires MyComputerScopeNode. SetDefaultContextValue above has already added the
            // trace, credential or file settings to this same context.
            ExcData excData = new ExcData { Context = context, NodeInstanceId = MyComputerScopeNode.NodeInstanceId };

            // Launch a backup asynchronously
            var task = new WorkloadTask
            {
                Name = "BackupExcComponent",
                MyData = excData,
                Description = FmString.BackupAnExchangeComponent,
                // When the WorkloadTaskManager is asked to execute this
                // task, it will first call this method on a non-UI thread.
                BackgroundWork = BackupBackgroundWork,
                //if needed, this will be called to update the UI at intervals.
                UpdateUI = null,
                //After the BackgroundWork, the WorkloadTaskManager will
                //call this method.
                BackgroundWorkComplete = BackupBackgroundWorkComplete,
                SubmitToScheduleWizard = _runScheduled,
                CancelTask = CancelTaskHandler
            };


            // Set the task to send status information as FM.
            if (_backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only an exact Local (ignoring case) selects VssBackupLocal; Both and TSM are
                // reported as VssBackup.
                task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupLocal;
            }
            else
            {
                task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            }
            task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Exchange;

            // For a scheduled run, the same context object inside excData is changed before
            // submission. In standalone mode the destination is cleared, GetCommandOnly is set,
            // and BackupExcComponent is called once here on a separate capability manager. The
            // task is then submitted with SubmitToScheduleWizard set.
            if (_runScheduled)
            {
                // For scheduled backup, we cannot be setting real time status callback at backup execution time
                if (InStandaloneMode())
                {
                    context.BackupDestination = null; //set to null, will be determined on the actual run
                }
                var capabilityManager = CapabilityManagerExcFactory.Create();
                context.GetCommandOnly = true;
                capabilityManager.BackupExcComponent(context);
            }

            // Submit the task
            WorkloadTaskManager.SubmitTask(task);
        }

        // A central location to process actions
        internal void HandleAction(string action)
        {
            // Dispatches action tags from the actions pane, the context menu and F5, in two
            // passes. The first pass maps the tag to a destination, a backup type or a no-op;
            // unknown tags are traced as errors and dropped. The second pass turns off the backup
            // for destination tags and rebuilds the menus so that the checked item follows the
            // change. Example: "Differential Backup" leaves kickOffBackup true and calls
            // performBackupAction("DIFFERENTIAL"), while "BACKUPDESTINATION_BOTH" sets "Both" and
            // only refreshes the menus.
            try
            {
                bool kickOffBackup = true;
                bool handledAction = true;
                string backupType = "";
                switch (action)
                {
                    // The activity toggles are accepted here but change nothing in this control.
                    case "HideActivity":
                    case "ShowActivity":
                        // show or hide trace events to various forms of output
                        kickOffBackup = false;
                        break;
                    //quick refresh
                    case "Refresh":
                        kickOffBackup = false;
                        // Reloads the list; F5 handled in ProcessCmdKey also arrives here.
                        PopulateDisplay();
                        break;

                    case "PropertiesRefreshed":
                        kickOffBackup = false;
                        break;
                    //backup destinations
                    case "BACKUPDESTINATION_TSM":
                        _backupDestination = "TSM";
                        break;
                    case "BACKUPDESTINATION_LOCAL":
                        _backupDestination = "Local";
                        break;
                    case "BACKUPDESTINATION_BOTH":
                        _backupDestination = "Both";
                        break;
                    case "Full Backup":
                        backupType = "FULL";
                        break;
                    case "Incremental Backup":
                        backupType = "INCREMENTAL";
                        break;
                    case "Differential Backup":
                        backupType = "DIFFERENTIAL";
                        break;
                    case "Copy Backup":
                        backupType = "COPY";
                        break;
                    default:
                        handledAction = false;
                        break;
                }

                //you need to report an error if the action isn't handled.
                if (!handledAction)
                {
                    Tm.TraceError(Tm.TraceFm, -1, string.Format("An invalid action was specified - {0}", action));
                    return;
                }

                // Update DB Selection menu
                switch (action)
                {
                    case "BACKUPDESTINATION_TSM":
                    case "BACKUPDESTINATION_LOCAL":
                    case "BACKUPDESTINATION_BOTH":
                        kickOffBackup = false;
                        UpdateActionMenus();
                        break;
                }

                // Handle Backups if called
                if (kickOffBackup)
                {
                    performBackupAction(backupType);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Runs on a non-UI thread and performs the backup synchronously through a new capability
        /// manager. Callbacks are filled in only when unset, so a context that already carries them
        /// keeps its own. _cmeCancel points at this manager while BackupExcComponent runs, and that
        /// is when CancelTaskHandler can act on it.
        /// </summary>
        public WorkloadTask BackupBackgroundWork(WorkloadTask task)
        {
            // Instantiate the CapabilityManager
            ICapabilityManagerExc capabilityManager = CapabilityManagerExcFactory.Create();

            // Set a callback for trace messages
            capabilityManager.TraceMMC = TraceCallback;

            // Get the backup context
            ExcData excData = task.MyData as ExcData;
            ExcContext context = excData.Context as ExcContext;

            if (context.commonStatusDelegate == null)
            {
                // Routes status callbacks to the task's CallbackFromUnmanaged and password checks
                // to CallbackTSMPwdCheck.
                context.commonStatusDelegate = task.CallbackFromUnmanaged;
            }

            if (context.TsmPwdCallbackFunc == null)
            {
                context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
            }

            EnableCancel(capabilityManager);

            capabilityManager.BackupExcComponent(context);

            DisableCancel();

            // Set the context just to remember the trace level setting.
            excData.Context = context;
            task.MyData = excData;

            return task;
        }

        /// <summary>
        /// Performs the same status transfer as PopulateDisplayBackgroundWorkComplete, here for the
        /// backup task.
        /// </summary>
        public WorkloadTask BackupBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Transfer the status results from the task to the UI
                UpdateTaskStatusFields(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // Set the status fields based on what the task returned the attribute of context
        private static void UpdateTaskStatusFields(WorkloadTask task)
        {
            // Static because it works only through the task. RC 0 maps to FmString.Succeeded and
            // any other code, negative ones included, maps to FmString.Failed; the messages are
            // flattened into one line. When the context or its Status is null, Result and Messages
            // are left as they were.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Collect the extra data from the task
                ExcData excData = task.MyData as ExcData;
                ExcContext context = excData.Context as ExcContext;

                // Access the encapsulated context
                if (context != null && context.Status != null)
                {
                    IExcStatus status = context.Status;
                    Int64 rc = status.RC;

                    // This could actually show up as an important status line or ignored.
                    if (rc == 0)
                    {
                        task.Result = FmString.Succeeded;
                    }
                    else
                    {
                        task.Result = FmString.Failed;
                    }

                    // Provide any messages from the Manager to the user
                    if (status.Messages == null || status.Messages.Count == 0)
                    {
                        task.Messages = string.Empty;
                    }
                    else
                    {
                        // Joins the messages with ", ", trims the ends, then turns the remaining
                        // newlines into spaces. Example: ["Started\n", "Done"] gives "Started\n,
                        // Done", which trimming leaves as it is, and the result becomes "Started ,
                        // Done".
                        task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
        {
            // Suspend the event handler during the select operation.
            // while selecting 63,000 items, the actual select operation took 10 second.  The GetStatusMessage call within
            // the exchangeBackupItemGridView_SelectionChanged() event filter takes 2 minutes on my dev box, 
            // doing this does not make sense and hang the UI.
            // By disabling the event handler, we eliminate the performance min-mined.
            exchangeBackupItemDataGridView.SelectionChanged -= exchangeBackupItemGridView_SelectionChanged;
            // Loops over every grid row; with the handler detached, no per-row status or menu work
            // happens. The label shows progress whenever i is a multiple of 100000, so for 250,000
            // rows it shows 0, 100000 and 200000 before the final summary replaces it.
            for (int i = 0; i < exchangeBackupItemDataGridView.Rows.Count; i++)
            {
                exchangeBackupItemDataGridView.Rows[i].Selected = true;
                //update status with the progress every 100000 items
                if (i % 100000 == 0)
                {
                    toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                }
            }
            // Restore the event handler
            exchangeBackupItemDataGridView.SelectionChanged += exchangeBackupItemGridView_SelectionChanged;
            // The handler is reattached first, and these two lines then do once what
            // SelectionChanged would have done for every row.
            toolStripStatusLabel.Text = GetStatusMessage();
            UpdateActionMenus();
        }

        /// <summary>
        /// Mirrors the select-all handler with Selected set to false, under the same detached
        /// SelectionChanged handler and the same progress label every 100000 rows.
        /// </summary>
        private void toolStripButtonClearAll_Click(object sender, EventArgs e)
        {
            // Suspend the event handler during the select operation.
            exchangeBackupItemDataGridView.SelectionChanged -= exchangeBackupItemGridView_SelectionChanged;
            //clear if backup item has been selected
            for (int i = 0; i < exchangeBackupItemDataGridView.Rows.Count; i++)
            {
                exchangeBackupItemDataGridView.Rows[i].Selected = false;
                //update status with the progress every 100000 items
                if (i % 100000 == 0)
                {
                    toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
                }
            }
            // Restore the event handler
            exchangeBackupItemDataGridView.SelectionChanged += exchangeBackupItemGridView_SelectionChanged;
            toolStripStatusLabel.Text = GetStatusMessage();
            UpdateActionMenus();
        }

        /// <summary>
        /// Toggles the property-grid panel. The button text names the next action: Hide while the
        /// panel is open, Show while it is collapsed.
        /// </summary>
        private void toolStripButtonShowBackupOptions_Click(object sender, EventArgs e)
        {
            if (splitContainerExchangeBackupOptions.Panel2Collapsed)
            {
                toolStripButtonShowBackupOptions.Text = FmString.HideBackupOptions;
                splitContainerExchangeBackupOptions.Panel2Collapsed = false;
            }
            else
            {
                toolStripButtonShowBackupOptions.Text = FmString.ShowBackupOptions;
                splitContainerExchangeBackupOptions.Panel2Collapsed = true;
            }
        }

        /// <summary>
        /// Applies the same toggle to the filter panel, which Load collapses at start.
        /// </summary>
        private void toolStripButtonFilterOptions_Click(object sender, EventArgs e)
        {
            if (splitContainerExchangeBackupFilter.Panel1Collapsed)
            {
                toolStripButtonFilterOptions.Text = FmString.HideFilterOptions;
                splitContainerExchangeBackupFilter.Panel1Collapsed = false;
            }
            else
            {
                toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
                splitContainerExchangeBackupFilter.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Updates only the button's caption and Tag; _runScheduled is changed by the item Click
        /// handlers, which also fire for the same click.
        /// </summary>
        private void toolStripSplitButtonRunMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
        }

        /// <summary>
        /// Brings this control to the front of its parent's z-order and repaints it while the
        /// drop-down is open.
        /// </summary>
        private void toolStripSplitButtonRunMode_DropDownOpened(object sender, EventArgs e)
        {
            BringToFront();
            Invalidate();
        }

        /// <summary>
        /// Passes the host control and the clicked item to ToolbarUtils.GetDateTime;
        /// toolStripButtonTo_Click does the same.
        /// </summary>
        private void toolStripButtonFrom_Click(object sender, EventArgs e)
        {
            ToolbarUtils orderUtils = new ToolbarUtils();

            orderUtils.GetDateTime(_workloadHostControl, sender);
        }

        private void toolStripButtonTo_Click(object sender, EventArgs e)
        {
            ToolbarUtils orderUtils = new ToolbarUtils();

            orderUtils.GetDateTime(_workloadHostControl, sender);
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            PopulateDisplay();
        }

        private void toolStripSplitButtonRefresh_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
        }

        /// <summary>
        /// Does the same as toolStripSplitButtonRunMode_DropDownOpened.
        /// </summary>
        private void toolStripSplitButtonRefresh_DropDownOpened(object sender, EventArgs e)
        {
            BringToFront();
            Invalidate();
        }

        // fire off an event within the provided time intervals.
        // The logic within _textEntryTimer_Tick ensures that the search is only executed when the user has completed typing
        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Stop followed by Start resets the 500 ms countdown, so each keystroke postpones
                // the search.
                _textEntryTimer.Stop();
                _textEntryTimer.Start();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // _textEntryTimer time event handler
        private void textEntryTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stops first, so the search runs once per pause in typing. If the list is still
                // null, the typed text is dropped and is applied only after the next change to the
                // box. Setting SearchFilter applies the text against DbName, and the counts
                // replace the Searching label once filtering returns.
                _textEntryTimer.Stop();

                // Bail out if the list is populated yet
                if (_dbInfoList != null)
                {
                    toolStripStatusLabel.Text = FmString.Searching;
                    _dbInfoList.SearchFilter = toolStripTextBoxSearch.Text;
                    toolStripStatusLabel.Text = GetStatusMessage();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void runInteractivelyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Run mode affects only the next performBackupAction, which copies it into
            // SubmitToScheduleWizard.
            _runScheduled = false;
        }

        private void runScheduledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _runScheduled = true;
        }

        private void exchangeBackupItemDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            // Setting ThrowException to false keeps the grid from throwing the data error after it
            // has been traced.
            e.ThrowException = false;
        }

        private void fullBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // These four context-menu handlers go through HandleAction with the same tags the
            // actions pane uses, so both paths share one mapping to backup types.
            HandleAction("Full Backup");
        }

        private void incrementalBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("Incremental Backup");
        }

        private void diffBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("Differential Backup");
        }

        private void copyBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleAction("Copy Backup");
        }

        private void localItem_Click(object sender, EventArgs e)
        {
            // The context-menu destination items set the field directly rather than through
            // HandleAction, then rebuild the actions pane so that its items match.
            _backupDestination = "Local";
            UpdateActionMenus();
        }

        private void tsmItem_Click(object sender, EventArgs e)
        {
            _backupDestination = "TSM";
            UpdateActionMenus();
        }

        private void bothItem_Click(object sender, EventArgs e)
        {
            _backupDestination = "Both";
            UpdateActionMenus();
        }

        //on opening, update menu
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Rebuilds the context menu from scratch on each opening. It holds the four backup
            // items, disabled when any selected row is a recovery database, preceded by a
            // destination submenu unless the control is connected to the FCM server. While the
            // placeholder row is current, the menu is left empty.
            contextMenuStrip1.Items.Clear();

            //add new backup destination drop down options
            ToolStripMenuItem _backupDestinationItem;
            ToolStripMenuItem _localItem;
            ToolStripMenuItem _tsmItem;
            ToolStripMenuItem _bothItem;

            //Enable all four options, then disable accordingly if things are not enabled
            ToolStripMenuItem _fullBackupItem = new ToolStripMenuItem()
            {
                Name = "fullBackupToolStripMenuItem",
                Text = FmString.FullBackup
            };
            _fullBackupItem.Click += fullBackupToolStripMenuItem_Click;
            _fullBackupItem.Enabled = !SelectedItemIsRecovery();

            ToolStripMenuItem _incrementalBackupItem = new ToolStripMenuItem()
            {
                Name = "incrementalBackupToolStripMenuItem",
                Text = FmString.IncrementalBackup
            };
            _incrementalBackupItem.Click += incrementalBackupToolStripMenuItem_Click;
            _incrementalBackupItem.Enabled = !SelectedItemIsRecovery();

            ToolStripMenuItem _diffBackupItem = new ToolStripMenuItem()
            {
                Name = "diffBackupToolStripMenuItem",
                Text = FmString.DifferentialBackup
            };
            _diffBackupItem.Click += diffBackupToolStripMenuItem_Click;
            _diffBackupItem.Enabled = !SelectedItemIsRecovery();

            ToolStripMenuItem _copyBackupItem = new ToolStripMenuItem()
            {
                Name = "copyBackupToolStripMenuItem",
                Text = FmString.CopyBackup
            };
            _copyBackupItem.Click += copyBackupToolStripMenuItem_Click;
            _copyBackupItem.Enabled = !SelectedItemIsRecovery();

            //backup destination item
            string title = string.Format(FmString.BackupDestination + ": {0}", _backupDestination);
            _backupDestinationItem = new ToolStripMenuItem(title);

            //if not connected to fcm server
            if (!_oem.IsConnectedToFcmServer)
            {
                // Each of the three destination items checks itself against the current field,
                // ignoring case, so a "LOCAL" read from the config checks Local.
                _localItem = new ToolStripMenuItem("Local")
                {
                    CheckOnClick = true,
                    Checked = _backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase)
                };
                _localItem.Click += localItem_Click;

                _tsmItem = new ToolStripMenuItem("TSM")
                {
                    CheckOnClick = true,
                    Checked = _backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase)
                };
                _tsmItem.Click += tsmItem_Click;

                _bothItem = new ToolStripMenuItem("Both")
                {
                    CheckOnClick = true,
                    Checked = _backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase)
                };
                _bothItem.Click += bothItem_Click;


                _backupDestinationItem.DropDownItems.Add(_localItem);
                _backupDestinationItem.DropDownItems.Add(_tsmItem);
                _backupDestinationItem.DropDownItems.Add(_bothItem);

                // Without the VSS requestor, Local and Both are disabled and the destination is
                // set to TSM. When only the FCM license is missing, they are disabled but the
                // field is left as it is, so a Local or Both value read from the config is still
                // sent.
                if (!_vssRequestorManager.IsInstalled)
                {
                    _localItem.Enabled = false;
                    _localItem.Checked = false;
                    _bothItem.Enabled = false;
                    _bothItem.Checked = false;
                    _backupDestination = "TSM";
                }
                else if (!_oem.FcmLicenseInstalled)
                {
                    _localItem.Enabled = false;
                    _localItem.Checked = false;
                    _bothItem.Enabled = false;
                    _bothItem.Checked = false;
                }
            }

            //action items
            //Rules on whether to show the action items
            if (!RefreshInProgress())
            {
                // insert backup destination to be the first menu item
                if (!_oem.IsConnectedToFcmServer)
                {
                    // The destination submenu comes first, then the four backup types in a fixed
                    // order.
                    contextMenuStrip1.Items.Add(_backupDestinationItem);
                }
                contextMenuStrip1.Items.AddRange(new ToolStripItem[] {_fullBackupItem, _incrementalBackupItem, _diffBackupItem, _copyBackupItem});

                // ok to bring up menu
                e.Cancel = false;
            }
        }

        #region Key Handler

        [SecurityPermission(SecurityAction.Demand)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handles only key-down messages, and F5 triggers the same refresh as the toolbar
            // button. Base processing still runs and its result is returned, so this method does
            // not mark the key as handled.
            if (msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_KEYDOWN || msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.F5:
                        HandleAction("Refresh");
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion Key Handler

        /// <summary>
        /// A right click on an unselected row replaces the selection with that row and rebuilds the
        /// context menu for it. A right click inside an existing multiselection keeps that
        /// selection, and a click on a header or empty space (RowIndex -1) changes nothing.
        /// </summary>
        private void exchangeBackupItemDataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // handle mouse right click for the context menu
                if (e.Button == MouseButtons.Right)
                {
                    DataGridView.HitTestInfo hitTestInfo;
                    hitTestInfo = exchangeBackupItemDataGridView.HitTest(e.X, e.Y);

                    // Handle Grid view selection
                    if (hitTestInfo.RowIndex >= 0 && !exchangeBackupItemDataGridView.Rows[hitTestInfo.RowIndex].Selected)
                    {
                        exchangeBackupItemDataGridView.ClearSelection();
                        exchangeBackupItemDataGridView.Rows[hitTestInfo.RowIndex].Selected = true;
                        // Called directly with a fresh CancelEventArgs so that the menu items
                        // reflect the new single-row selection.
                        contextMenuStrip1_Opening(sender, new System.ComponentModel.CancelEventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        //Hook up UI element with this delegate
        public WorkloadTask CancelTaskHandler(WorkloadTask task)
        {
            // Asks the running backup's capability manager to cancel. When no backup is inside
            // BackupExcComponent, _cmeCancel is null and the call only traces.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (_cmeCancel != null)
                {
                    _cmeCancel.Cancel();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        private void EnableCancel(ICapabilityManagerExc cme)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmeCancel = cme;
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void DisableCancel()
        {
            Tm.TraceEnter(Tm.TraceFm);
            _cmeCancel = null;
            Tm.TraceReturn(Tm.TraceFm);
        }

        #region Show Status
        //Hook up the last two status column to the counters
        private void SetupStatusHandler()
        {
            // Creates the observer and wires its three callbacks: next, completion and error.
            IncomingStatusObserver = new FmObserver<WorkloadTaskProgressInformation>();

            IncomingStatusObserver.OnCompletionHandler = StatusOnCompletionHandler;
            IncomingStatusObserver.OnNextHandler = StatusOnNextHandler;
            IncomingStatusObserver.OnErrorHandler = StatusOnErrorActionHandler;
        }

        // Update value
        private void StatusOnNextHandler(WorkloadTaskProgressInformation value)
        {
            // Copies the name, state and messages of each progress update into the task labels,
            // but only while IsThisControlSelected is true. The labels' TextChanged handlers then
            // adjust the borders and the progress bar.
            try
            {
                // Only to be updated if this tab is actually selected, we cannot infinitely update
                // it whenever there are updates
                if (IsThisControlSelected())
                {
                    toolStripTaskStatusLabelName.Text = value.Name;
                    toolStripTaskStatusLabelState.Text = value.State;
                    toolStripTaskStatusLabelMessages.Text = value.Messages;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // Called to increment search status
        public void HandleStatusLabelVisibility(bool value)
        {
            // Shows or hides the three task labels together while this control is selected; the
            // progress bar follows through toolStripTaskStatusLabelName_VisibleChanged.
            try
            {
                if (IsThisControlSelected())
                {
                    toolStripTaskStatusLabelName.Visible = value;
                    toolStripTaskStatusLabelState.Visible = value;
                    toolStripTaskStatusLabelMessages.Visible = value;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // Completion handler
        private void StatusOnCompletionHandler()
        {
            // Blanks the labels on completion. Through TextChanged, this hides the progress bar
            // and flattens the borders.
            try
            {
                if (IsThisControlSelected())
                {
                    toolStripTaskStatusLabelName.Text = String.Empty;
                    toolStripTaskStatusLabelState.Text = String.Empty;
                    toolStripTaskStatusLabelMessages.Text = String.Empty;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // Error Handler
        private void StatusOnErrorActionHandler(Exception ex)
        {
            // Unlike the other handlers, it does not check IsThisControlSelected. A null exception
            // leaves the label untouched.
            if (ex != null)
            {
                toolStripTaskStatusLabelMessages.Text = ex.ToString();
            }
        }

        // Update the styles and visibility of the ToolStripStatusLabels
        private void toolStripTaskStatusLabelName_TextChanged(object sender, EventArgs e)
        {
            // Make sure we show the correct UI elements
            try
            {
                // The progress bar is visible only while the name label is both visible and
                // non-blank.
                if (toolStripTaskStatusLabelName.Visible)
                {
                    if (string.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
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

                // Update borders
                if (!string.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
                {
                    // The name label gets a sunken left border only when both it and the main
                    // status label have text, which separates the two. Otherwise it is flat with
                    // no sides.
                    if (!string.IsNullOrWhiteSpace(toolStripStatusLabel.Text))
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

        // Visiblity changed action
        private void toolStripTaskStatusLabelName_VisibleChanged(object sender, EventArgs e)
        {
            // Make sure we show the correct UI elements
            try
            {
                // Reapplies the visibility rule of the TextChanged handler whenever the label is
                // shown or hidden.
                if (toolStripTaskStatusLabelName.Visible)
                {
                    if (string.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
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

        // Status message
        private void toolStripTaskStatusLabelState_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Non-blank text gets the sunken left border, and blank text is flat with no
                // sides. The messages label below follows the same rule.
                if (!string.IsNullOrWhiteSpace(toolStripTaskStatusLabelState.Text))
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

        // Status message
        private void toolStripTaskStatusLabelMessages_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(toolStripTaskStatusLabelMessages.Text))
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

        #endregion Show Status

        // To fix tool strip too big at 125%
        private void toolStripTextBoxSearch_Click(object sender, EventArgs e)
        {
            // Focuses the parent tool strip before the inner TextBox.
            toolStripTextBoxSearch.GetCurrentParent().Focus();
            toolStripTextBoxSearch.TextBox.Focus();
        }

        /// <summary>
        /// For Exchange 2010 or later, a MinimumBackupInterval above 9999 is reset to 0 in the
        /// options object, so 9999 is kept and 10000 becomes 0. Edits to other properties, and any
        /// version below 2010, pass through unchanged.
        /// </summary>
        private void propertyGridExchangeBackup_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // Compares the enum's numeric values, so this relies on later versions having
                // larger values than Exchange2010.
                if ((int)GetExchangeManagerLevel() >= (int)ExchangeManagerBase.ExchangeLevel.Exchange2010) //2010 or higher variations
                {
                    var _ExchangeBackupOptions2010Plus = propertyGridExchangeBackup.SelectedObject as ExchangeBackupOptions2010plus;

                    // The changed item is identified by its displayed label, compared with
                    // FmString.MinimumBackupInterval.
                    if (String.Equals(e.ChangedItem.Label, FmString.MinimumBackupInterval))
                    {
                        // The unboxing cast expects a uint, the type declared in
                        // ExchangeBackupOptions2010plus; any other type would throw, and the catch
                        // would trace it.
                        uint minimumBackupInterval = (uint)e.ChangedItem.Value;
                        if (minimumBackupInterval > 9999) // max of 9999
                        {
                            _ExchangeBackupOptions2010Plus.MinimumBackupInterval = 0;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // Create ToolStripStatusLabelBorderSides styles for the task status labels and make them accessible
        // For some reason designer 32bits build doesn't like ToolStripStatusLabelBorderSides.Left | ToolStripStatusLabelBorderSides.Right, so I have to do it at runtime
        private ToolStripStatusLabelBorderSides _borderSidesNone = ToolStripStatusLabelBorderSides.None;
        /// <summary>
        /// _borderSides with _borderStyle gives the sunken left edge for labels that have text;
        /// _borderStyleFlat with _borderSidesNone removes it. Field initializers run before the
        /// constructor body, so these are set before any TextChanged handler fires.
        /// </summary>
        private ToolStripStatusLabelBorderSides _borderSides = ToolStripStatusLabelBorderSides.Left;
        private Border3DStyle _borderStyle = Border3DStyle.SunkenOuter;
        private Border3DStyle _borderStyleFlat = Border3DStyle.Flat;

        /// <summary>
        /// Property-grid model for the backup options. Each property's category, display name and
        /// description come from FmString keys through the Fm* attributes, and performBackupAction
        /// copies all four values into the backup context.
        /// </summary>
        public class ExchangeBackupOptions2010plus
        {
            /// <summary>
            /// Shown through FmBooleanConverter; performBackupAction sets it to false in standalone
            /// mode.
            /// </summary>
            [TypeConverter(typeof(FmBooleanConverter))]
            [FmCategory("FmString.Configuration")]
            [ReadOnly(false)]
            [DefaultValue(false)]
            [FmDescription("FmString.OffLoadDescription")]
            [FmDisplayName("FmString.OffloadDefName")]
            public bool Offload
            {
                get;
                set;
            }

            /// <summary>
            /// Held as display text. SkipIntegrityCheckOptionConverter drives the grid's choices,
            /// and performBackupAction uses it to convert the text for the context.
            /// </summary>
            [FmDescription("FmString.SkipIntegrityCheckDescription")]
            [FmDisplayName("FmString.SkipIntegrityCheckDefName")]
            [FmCategory("FmString.Configuration")]
            [TypeConverter(typeof(SkipIntegrityCheckOptionConverter))]
            [DefaultValue("No")]
            public string SkipIntegrityCheck
            {
                get;
                set;
            }

            /// <summary>
            /// Unsigned, so the grid's conversion rejects negative entries. Values above 9999 are
            /// reset to 0 by propertyGridExchangeBackup_PropertyValueChanged on Exchange 2010 or
            /// later.
            /// </summary>
            [FmDisplayName("FmString.MinimumBackupInterval")]
            [FmCategory("FmString.Configuration")]
            [DefaultValue(0)]
            [FmDescription("FmString.MinimumBackupIntervalDescription")]
            public uint MinimumBackupInterval
            {
                get;
                set;
            }

            /// <summary>
            /// Copied into the context's PreferDAGPassive at backup time.
            /// </summary>
            [TypeConverter(typeof(FmBooleanConverter))]
            [DefaultValue(false)]
            [FmDescription("FmString.PreferDAGPassiveDescription")]
            [FmDisplayName("FmString.PreferDAGPassiveDefName")]
            [FmCategory("FmString.Configuration")]
            public bool PreferDAGPassive
            {
                get;
                set;
            }
        }


        #endregion public
    }
}
