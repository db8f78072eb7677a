/*
 * Builds its whole layout in code: two panels, each a grid beside a property grid of restore
 * options, switched by a drop-down and sharing one status strip. The first OnShow submits a task
 * that fetches backups and mailbox history in one pass and binds both lists when its UI update
 * runs. Each selection change pushes the selected names, with a single Restore action, into the
 * host view's SelectionData. HandleAction("Restore") then builds a context from the options and
 * submits a restore task, whose work picks a mailbox or database restore by whether mailboxList is
 * set. Initialize must run before OnShow, because building contexts and submitting tasks read the
 * host and view it stores.
 */
#region using

using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Ux.BaseClasses;
using Valmebex.Common;
using Valmebex.Tasks;
using Microsoft.ManagementConsole;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Views;
using Valmebex.Resources.Messages;
using Action = Microsoft.ManagementConsole.Action;

#endregion using

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// The Recover tab of an Exchange workload, in two panels chosen from the tool strip: the
    /// server's backups (GetAllExcBackUps), restored with the ExchangeRestoreOptions through
    /// RestoreExcBackup, and the mailboxes those backups hold (queryMailboxHistory), restored with
    /// the ExchangeBatchMailBoxRestoreOptions through BatchMailboxRestore; each as a WorkloadTask
    /// like the Protect tab's backups.
    /// </summary>
    public partial class UserExchangeRestore : UserControl
    {
        private SelectableItemsFormView _selectableItemsFormsView;
        private WorkloadHostControl _workloadHostControl;
        /// <summary>
        /// Null until the first fetch returns a list; while it is null, the database panel's status
        /// text is empty.
        /// </summary>
        private FmBindingList<IExcRestoreItem> _restoreItems;
        /// <summary>
        /// This same instance is the property grid's SelectedObject, so edits made in the grid are
        /// what PerformRestoreAction reads at click time.
        /// </summary>
        private ExchangeRestoreOptions _exchangeRestoreOptions = new ExchangeRestoreOptions();
        private FmBindingList<IExcMailBoxInfoItem> _mailboxes;
        /// <summary>
        /// Shown in propertyGridMailboxRestore. Its Mailbox is overwritten on every mailbox
        /// selection change, so typed edits last only until the selection changes again.
        /// </summary>
        private ExchangeBatchMailBoxRestoreOptions _batchMailBoxRestoreOptions = new ExchangeBatchMailBoxRestoreOptions();
        /// <summary>
        /// Decides which grid the selection, the status text and the Restore action work on. It
        /// starts on the database panel, matching the initial panel visibility.
        /// </summary>
        private ExcRestorePanelIndex _panel = ExcRestorePanelIndex.DBRESTORE;
        /// <summary>
        /// Holds the manager only while RestoreBackgroundWork runs a restore, so that CancelTask
        /// can reach it. It is null otherwise, and cancelling then does nothing.
        /// </summary>
        private ICapabilityManagerExc _cmeCancel;
        private Action _restore;
        /// <summary>
        /// Lets the initial fetch run only once per control; the Refresh action is the way to fetch
        /// again.
        /// </summary>
        private bool _loaded;

        private readonly DataGridView exchangeRestoreItemDataGridView = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly PropertyGrid propertyGridExchangeRestore = new PropertyGrid { Dock = DockStyle.Right, Width = 300, ToolbarVisible = false };
        private readonly DataGridView exchangeMailboxDataGridView = new DataGridView
        {
            Name = "exchangeMailboxDataGridView", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly PropertyGrid propertyGridMailboxRestore = new PropertyGrid { Name = "propertyGridMailboxRestore", Dock = DockStyle.Right, Width = 300, ToolbarVisible = false };
        private readonly Panel panelDbRestore = new Panel { Dock = DockStyle.Fill };
        private readonly Panel panelMailboxRestore = new Panel { Dock = DockStyle.Fill, Visible = false };
        private readonly ToolStrip toolStrip = new ToolStrip { Name = "toolStrip" };
        private readonly ToolStripDropDownButton toolStripDropDownButtonView = new ToolStripDropDownButton(FmString.BrowseDatabases) { Name = "toolStripDropDownButtonView" };
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel toolStripStatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ToolStripStatusLabel toolStripTaskStatusLabelName = new ToolStripStatusLabel { Visible = false };
        private readonly ToolStripStatusLabel toolStripTaskStatusLabelState = new ToolStripStatusLabel { Visible = false };
        private readonly ToolStripStatusLabel toolStripTaskStatusLabelMessages = new ToolStripStatusLabel { Visible = false };

        /// <summary>
        /// The handlers write task progress to the three task labels, but OnNext drops updates that
        /// arrive while this tab is not the one shown.
        /// </summary>
        public FmObserver<WorkloadTaskProgressInformation> IncomingStatusObserver;

        public FmScopeNode MyComputerScopeNode
        {
            // Null before Initialize; otherwise it resolves the computer node above the view's
            // scope node.
            get { return _selectableItemsFormsView != null ? ScopeNodeManager.GetComputerScopeNode((FmScopeNode)_selectableItemsFormsView.ScopeNode) : null; }
        }

        public UserExchangeRestore()
        {
            // AutoGenerateColumns is off, so each column is bound explicitly by DataPropertyName
            // to the row object's property of the same name.
            foreach (var property in new[] { "Name", "Type", "BackupMethod", "BackupLocation", "Date", "Size", "IsActive", "Server" })
                exchangeRestoreItemDataGridView.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = property, Name = property });
            exchangeRestoreItemDataGridView.SelectionChanged += (sender, e) => { UpdateActionMenus(); toolStripStatusLabel.Text = GetStatusMessage(); };
            // Setting ThrowException to false stops a bad cell value from raising the grid's
            // default error dialog; the error is traced instead.
            exchangeRestoreItemDataGridView.DataError += (sender, e) => { Tm.TraceException(Tm.TraceFm, e.Exception); e.ThrowException = false; };
            propertyGridExchangeRestore.SelectedObject = _exchangeRestoreOptions;
            foreach (var property in new[] { "mailboxAlias", "mailboxDisplayName", "databaseName", "serverName", "historyTimestamp" })
                exchangeMailboxDataGridView.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = property, Name = property });
            exchangeMailboxDataGridView.SelectionChanged += (sender, e) =>
            {
                // Distinct drops an alias repeated across history rows. For example, selecting
                // rows with aliases a, b and a gives "a,b". The grid is then refreshed, because
                // PropertyGrid does not notice changes made to its object in code.
                _batchMailBoxRestoreOptions.Mailbox = string.Join(",", GetSelectedMailboxes().Select(m => m.mailboxAlias).Distinct());
                propertyGridMailboxRestore.Refresh();
                UpdateActionMenus();
                toolStripStatusLabel.Text = GetStatusMessage();
            };
            exchangeMailboxDataGridView.DataError += (sender, e) => { Tm.TraceException(Tm.TraceFm, e.Exception); e.ThrowException = false; };
            propertyGridMailboxRestore.SelectedObject = _batchMailBoxRestoreOptions;
            toolStripDropDownButtonView.DropDownItems.Add(FmString.BrowseDatabases, null, (sender, e) => ShowPanel(ExcRestorePanelIndex.DBRESTORE));
            toolStripDropDownButtonView.DropDownItems.Add(FmString.BrowseMailboxes, null, (sender, e) => ShowPanel(ExcRestorePanelIndex.MRRESTORE));
            toolStrip.Items.Add(toolStripDropDownButtonView);
            statusStrip.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel, toolStripTaskStatusLabelName, toolStripTaskStatusLabelState, toolStripTaskStatusLabelMessages });
            panelDbRestore.Controls.Add(exchangeRestoreItemDataGridView);
            panelDbRestore.Controls.Add(propertyGridExchangeRestore);
            panelMailboxRestore.Controls.Add(exchangeMailboxDataGridView);
            panelMailboxRestore.Controls.Add(propertyGridMailboxRestore);
            // Fill-docked controls are added before the edge-docked strips and property grids.
            // WinForms docks from the end of the collection backward, so the strips take their
            // edges first and the panels fill the rest.
            Controls.Add(panelDbRestore);
            Controls.Add(panelMailboxRestore);
            Controls.Add(toolStrip);
            Controls.Add(statusStrip);

            IncomingStatusObserver = new FmObserver<WorkloadTaskProgressInformation>
            {
                OnNextHandler = value =>
                {
                    // Progress arriving while another workload or tab is shown is dropped, not
                    // queued.
                    if (!IsThisControlSelected()) return;
                    toolStripTaskStatusLabelName.Text = value.Name;
                    toolStripTaskStatusLabelState.Text = value.State;
                    toolStripTaskStatusLabelMessages.Text = value.Messages;
                },
                OnErrorHandler = ex => { if (ex != null) toolStripTaskStatusLabelMessages.Text = ex.ToString(); },
                OnCompletionHandler = () => { }
            };
            // Created once; UpdateActionMenus re-adds this same object to the actions pane on
            // every selection update.
            _restore = new Action(FmString.Restore, FmString.Restore, 19, "Restore");
        }

        // Called by the workload host control to store its enclosing objects for later use.
        public void Initialize(WorkloadHostControl host, FormView view)
        {
            _workloadHostControl = host;
            _selectableItemsFormsView = (SelectableItemsFormView)view;
        }

        /// <summary>
        /// The first show lists the server's backups; later shows only rebuild the actions.
        /// </summary>
        public async Task OnShow(bool loading = false)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The flag is set before the fetch. A fetch that throws is traced below and not
                // retried on later shows; only Refresh retries it.
                if (!_loaded)
                {
                    _loaded = true;
                    PopulateDisplay();
                }
                UpdateActionMenus();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Awaiting a completed task finishes synchronously; the method does no real
            // asynchronous work.
            await Task.FromResult(0);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Redraws both option grids after their objects were changed elsewhere.
        /// </summary>
        public void HandlePropertiesRefreshed()
        {
            propertyGridExchangeRestore.Refresh();
            propertyGridMailboxRestore.Refresh();
        }

        /// <summary>
        /// Shows the database or the mailbox panel, with the actions and status of its list.
        /// </summary>
        private void ShowPanel(ExcRestorePanelIndex panel)
        {
            _panel = panel;
            panelDbRestore.Visible = panel == ExcRestorePanelIndex.DBRESTORE;
            panelMailboxRestore.Visible = panel == ExcRestorePanelIndex.MRRESTORE;
            toolStripDropDownButtonView.Text = panel == ExcRestorePanelIndex.MRRESTORE ? FmString.BrowseMailboxes : FmString.BrowseDatabases;
            toolStripStatusLabel.Text = GetStatusMessage();
            UpdateActionMenus();
        }

        public void HandleStatusLabelVisibility(bool value)
        {
            if (!IsThisControlSelected()) return;
            toolStripTaskStatusLabelName.Visible = value;
            toolStripTaskStatusLabelState.Visible = value;
            toolStripTaskStatusLabelMessages.Visible = value;
        }

        internal void HandleAction(string action)
        {
            try
            {
                // ShowActivity, HideActivity and PropertiesRefreshed are accepted and ignored.
                // Unknown names are traced as errors rather than thrown.
                switch (action)
                {
                    case "HideActivity":
                    case "ShowActivity":
                    case "PropertiesRefreshed":
                        break;
                    case "Refresh":
                        PopulateDisplay();
                        break;
                    case "Restore":
                        // The restore kind follows the panel currently shown, not where the
                        // selection was last made.
                        if (_panel == ExcRestorePanelIndex.MRRESTORE)
                            PerformMailboxRestoreAction();
                        else
                            PerformRestoreAction();
                        break;
                    default:
                        Tm.TraceError(Tm.TraceFm, -1, string.Format("An invalid action was specified - {0}", action));
                        break;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        internal void UpdateActionMenus()
        {
            // Leaves the view's SelectionData alone before Initialize, or while another tab or
            // workload is shown, so this control does not overwrite their selection.
            if (_selectableItemsFormsView == null || _selectableItemsFormsView.SelectionData == null || !IsThisControlSelected())
                return;

            // Mailbox aliases are not de-duplicated here, unlike the Mailbox option, so one alias
            // selected in two rows counts twice.
            List<string> selected = _panel == ExcRestorePanelIndex.MRRESTORE ? GetSelectedMailboxes().Select(m => m.mailboxAlias).ToList()
                                                                              : GetSelectedItems().Select(i => i.Name).ToList();
            int selectedCount = selected.Count;
            // With nothing selected, the selection data is cleared and no Restore action is
            // offered.
            if (selectedCount == 0)
            {
                _selectableItemsFormsView.SelectionData.Clear();
                return;
            }
            // With backups DB1 and DB2 selected, the text is "DB1\nDB2", the second argument is
            // true because there are two, and the display name becomes SelectedObjects. A single
            // selection shows its own name.
            _selectableItemsFormsView.SelectionData.Update(string.Join("\n", selected), selectedCount > 1, null, null);
            _selectableItemsFormsView.SelectionData.DisplayName = 1 == selectedCount ? selected[0] : FmString.SelectedObjects;
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Clear();
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(_restore);
        }

        /// <summary>
        /// True only when the host's scope node shows this same workload on its Recover tab.
        /// </summary>
        private bool IsThisControlSelected()
        {
            // False before Initialize, which keeps every handler that checks this inert until
            // then.
            if (_selectableItemsFormsView == null) return false;
            WorkloadHostControl currentWhc = ((FmScopeNode)_selectableItemsFormsView.ScopeNode).MyWorkloadHostControl;
            // The same workload is recognized by name, ignoring case, and the tab must be the one
            // at index tabRestore.
            return currentWhc != null && currentWhc._workload.Name.Equals(_workloadHostControl._workload.Name, StringComparison.CurrentCultureIgnoreCase)
                   && currentWhc.getSelectedIndex() == WorkloadHostControl.tabRestore;
        }

        private List<IExcRestoreItem> GetSelectedItems()
        {
            // Rows whose bound object is not an IExcRestoreItem are dropped instead of yielding
            // nulls.
            return exchangeRestoreItemDataGridView.SelectedRows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem as IExcRestoreItem).Where(i => i != null).ToList();
        }

        private List<IExcMailBoxInfoItem> GetSelectedMailboxes()
        {
            return exchangeMailboxDataGridView.SelectedRows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem as IExcMailBoxInfoItem).Where(i => i != null).ToList();
        }

        private string GetStatusMessage()
        {
            if (_panel == ExcRestorePanelIndex.MRRESTORE)
                return _mailboxes == null ? string.Empty : string.Format(FmString.DisplayedAndSelected, _mailboxes.Count.ToString("n0"),
                    _mailboxes.SourceList.Count.ToString("n0"), exchangeMailboxDataGridView.SelectedRows.Count.ToString("n0"));
            if (_restoreItems == null) return string.Empty;
            return string.Format(FmString.DisplayedAndSelected, _restoreItems.Count.ToString("n0"), _restoreItems.SourceList.Count.ToString("n0"),
                exchangeRestoreItemDataGridView.SelectedRows.Count.ToString("n0"));
        }

        // Same context defaults as the Protect tab: trace settings, and the credential of a remote computer.
        private IExcContext NewContext()
        {
            // Trace file and flags are filled only when ExcTraceEnableDp is on; otherwise both are
            // null.
            IExcContext context = new ExcContext
            {
                TraceFile = Properties.Settings.Default.ExcTraceEnableDp ? StringUtils.Quoted(Files.TraceFileExc) : null,
                TraceFlags = Properties.Settings.Default.ExcTraceEnableDp ? Properties.Settings.Default.ExcTraceFlags : null,
                ExcServer = _workloadHostControl._workload.Name
            };
            // Credential and computer name are set only for a remote computer node; for the local
            // node they stay unset.
            if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
            {
                context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
            }
            return context;
        }

        private void PopulateDisplay()
        {
            toolStripStatusLabel.Text = FmString.InProgress;
            // Fetching and binding are split: the work method only fills _restoreItems and
            // _mailboxes, and UpdateUI binds them to the grids and refreshes the status and
            // actions. This needs a computer scope node; before Initialize it throws, and the
            // callers trace the exception.
            WorkloadTaskManager.SubmitTask(new WorkloadTask
            {
                Name = "GetExcBackups",
                MyData = new ExcData { Context = NewContext(), NodeInstanceId = MyComputerScopeNode.NodeInstanceId },
                Description = FmString.RefreshInProgress,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = task =>
                {
                    exchangeRestoreItemDataGridView.DataSource = _restoreItems;
                    exchangeMailboxDataGridView.DataSource = _mailboxes;
                    toolStripStatusLabel.Text = GetStatusMessage();
                    UpdateActionMenus();
                },
                BackgroundWorkComplete = BackgroundWorkComplete
            });
        }

        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            ICapabilityManagerExc capabilityManager = CapabilityManagerExcFactory.Create();
            capabilityManager.TraceMMC = message => Tm.TraceInformation(Tm.TraceFm, message as string);
            // A null result leaves the earlier list in place, so a failed fetch keeps the old rows
            // instead of clearing them. The same holds for the mailbox list below.
            List<IExcRestoreItem> backups = capabilityManager.GetAllExcBackUps(((ExcData)task.MyData).Context);
            if (backups != null)
                _restoreItems = new FmBindingList<IExcRestoreItem>(backups) { SearchProperty = "Name", SearchFilter = string.Empty };
            List<IExcMailBoxInfoItem> mailboxes = capabilityManager.queryMailboxHistory(((ExcData)task.MyData).Context);
            if (mailboxes != null)
                _mailboxes = new FmBindingList<IExcMailBoxInfoItem>(mailboxes) { SearchProperty = "mailboxAlias", SearchFilter = string.Empty };
            return task;
        }

        /// <summary>
        /// Restores the selected backups (widened by auto select to the sets a restore needs) with
        /// the options as they are at click time.
        /// </summary>
        private void PerformRestoreAction()
        {
            List<IExcRestoreItem> items = GetSelectedItems();
            if (_exchangeRestoreOptions.AutoSelected)
                items = OrderExcRestoreItems.performAutoSelectEx(items, _restoreItems.SourceList.ToList());

            // Either ReplayRestoredANDCurrentLogs or RunRecovery gives "APPLYALLlogs", which wins
            // even when ReplayRestoredLogsONLY is also set. ReplayRestoredLogsONLY alone gives
            // "APPLYRESToredlogs", and none of the three gives null.
            string recover = _exchangeRestoreOptions.ReplayRestoredANDCurrentLogs || _exchangeRestoreOptions.RunRecovery ? "APPLYALLlogs"
                           : _exchangeRestoreOptions.ReplayRestoredLogsONLY ? "APPLYRESToredlogs" : null;
            IExcContext context = NewContext();
            // One component per chosen item, all sharing the same option values read at click
            // time.
            context.RestoreComponents = items.Select(item => (IExcRestoreComponent)new ExcRestoreComponent
            {
                Component = item.DatabaseName,
                BackupType = item.Type,
                BackupDestination = item.BackupLocation,
                BackupMethod = item.BackupMethod,
                FromExcServer = string.IsNullOrEmpty(_exchangeRestoreOptions.FromExcServer) ? item.Server : _exchangeRestoreOptions.FromExcServer,
                Object = item.ObjectName,
                InstantRestore_NO = !_exchangeRestoreOptions.InstantRestore,
                MountDatabases = _exchangeRestoreOptions.MountDatabaseAfterRestore,
                Recover = recover
            }).ToList();

            SubmitRestoreTask("RestoreExcBackup", context, WorkloadTaskStatusOperation.VssRestore);
        }

        /// <summary>Submits a restore task of the given name and operation over the context.</summary>
        private void SubmitRestoreTask(string name, IExcContext context, WorkloadTaskStatusOperation operation)
        {
            var task = new WorkloadTask
            {
                Name = name,
                MyData = new ExcData { Context = context, NodeInstanceId = MyComputerScopeNode.NodeInstanceId },
                Description = FmString.RestoreExchangeBackups,
                BackgroundWork = RestoreBackgroundWork,
                BackgroundWorkComplete = BackgroundWorkComplete,
                CancelTask = t => { _cmeCancel?.Cancel(); return t; }
            };
            // Tells progress reporting which kind of restore this task is, since both restore
            // kinds share this method.
            task.ProgressInformationDetails.OperationType = operation;
            task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Exchange;
            WorkloadTaskManager.SubmitTask(task);
        }

        /// <summary>
        /// Restores the mailboxes the options name (the selected ones unless edited there) from
        /// their backups, with the options as they are at click time. An empty name is refused.
        /// </summary>
        private void PerformMailboxRestoreAction()
        {
            // A whitespace-only name is refused too, with a message box, and no task is submitted.
            if (string.IsNullOrWhiteSpace(_batchMailBoxRestoreOptions.Mailbox))
            {
                _workloadHostControl.ShowMessageBox(FmString.Error, FmString.EnterMailboxToRestore);
                return;
            }
            IExcContext context = NewContext();
            // A non-null mailboxList is what makes RestoreBackgroundWork call BatchMailboxRestore
            // instead of RestoreExcBackup. PerformRestoreAction never sets it.
            context.mailboxList = _batchMailBoxRestoreOptions.Mailbox;
            context.mailboxOrigLocation = _batchMailBoxRestoreOptions.OriginalLocation;
            context.MailboxRestoreUnread = _batchMailBoxRestoreOptions.MailboxRestoreUnread;
            context.UseExistingRDB = _batchMailBoxRestoreOptions.UseExistingRDB;
            context.KeepRDB = _batchMailBoxRestoreOptions.KeepRDB;
            context.ExcludeDumpster = _batchMailBoxRestoreOptions.ExcludeDumpster;

            SubmitRestoreTask("BatchMailboxRestore", context, WorkloadTaskStatusOperation.ImrBatchRestore);
        }

        public WorkloadTask RestoreBackgroundWork(WorkloadTask task)
        {
            ICapabilityManagerExc capabilityManager = CapabilityManagerExcFactory.Create();
            capabilityManager.TraceMMC = message => Tm.TraceInformation(Tm.TraceFm, message as string);
            // The cast works for contexts built by NewContext, since those are ExcContext
            // instances.
            ExcContext context = ((ExcData)task.MyData).Context as ExcContext;
            // Callbacks are wired to the task only when the context has none yet. They carry
            // status and password-check callbacks back into the task.
            if (context.commonStatusDelegate == null)
                context.commonStatusDelegate = task.CallbackFromUnmanaged;
            if (context.TsmPwdCallbackFunc == null)
                context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
            // Stored before the restore call so CancelTask can reach this manager while the call
            // runs, and cleared once it returns.
            _cmeCancel = capabilityManager;
            if (context.mailboxList != null)
                capabilityManager.BatchMailboxRestore(context);
            else
                capabilityManager.RestoreExcBackup(context);
            _cmeCancel = null;
            return task;
        }

        // Result and messages of the task from its context's status, as on the Protect tab.
        public WorkloadTask BackgroundWorkComplete(WorkloadTask task)
        {
            // A null status leaves Result and Messages as they were.
            IExcStatus status = ((ExcData)task.MyData).Context.Status;
            if (status != null)
            {
                // Only RC 0 counts as success; any other code, negative included, is a failure.
                task.Result = status.RC == 0 ? FmString.Succeeded : FmString.Failed;
                // Messages are joined with ", ", trimmed at the ends, and newlines become spaces.
                // For example, ["a\n", "b"] joins to "a\n, b" and ends as "a , b".
                task.Messages = status.Messages == null ? string.Empty : string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
            }
            return task;
        }
    }
}
