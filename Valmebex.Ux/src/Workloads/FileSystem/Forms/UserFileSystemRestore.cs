/*
 * Shows the file-system backups of one computer node in a grid, and runs restore, restore into,
 * point-in-time restore, delete, mount, explore and unmount on the selected rows. Initialize must
 * supply the host and view first. Load then awaits OnShow, which creates the OEM layer that
 * queries and most task builders read, sets up the restore options and filters, and may start the
 * first query. Most operations build an FsContext from the selected rows plus trace and
 * configuration settings, wrap it in FsData and a WorkloadTask whose delegates are this class's
 * background, UI and completion methods, and submit it to WorkloadTaskManager. The backup query
 * fills _listBackups on the background side, and a UI callback binds it in place of a one-row
 * placeholder that keeps the menus empty meanwhile. _runScheduled, _showAllObjects and the restore
 * options are shared across the actions, and both the action pane and the context menu are rebuilt
 * from the current selection.
 */
using System.Security.Permissions;
using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Ux.Properties;
using Dp.Client;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Views;
using Valmebex.Common;
using Valmebex.Model;
using Valmebex.Ux.Common;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Valmebex.Tasks;
using Valmebex.ProcessUtils;
using Capability.Manager.FileSystem;
using Valmebex.Ux.Workloads.FileSystem.Objects;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Oem;
using Valmebex.Ux.Workloads.SQL.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms {
    /// <summary>
    /// The restore tab of the file-system workload host. Initialize has to run before the control
    /// loads, because Load calls OnShow, which finds the computer through the scope node, and every
    /// task builder reads NodeInstanceId from that node. Backup queries and operations run in the
    /// task delegates. In scheduled mode a command-only call is first made directly on the UI side.
    /// </summary>
    public class UserFileSystemRestore : UserControl {
        #region Properties
        /// <summary>
        /// Set only by Initialize and null until then. It provides the scope node, from which the
        /// computer node and remote credentials are found, and the SelectionData into which
        /// UpdateActionMenus writes action items.
        /// </summary>
        private SelectableItemsFormView _selectableItemsFormsView;
        /// <summary>
        /// Host set by Initialize. Its selected tab index decides whether menus are rebuilt, its
        /// backup control supplies the Restore Into component list, its own view gives the snap-in
        /// console for the point-in-time dialog, and it is passed to the date picker helper.
        /// </summary>
        private WorkloadHostControl _workloadHostControl;
        /// <summary>
        /// The current query result. PopulateDisplayBackgroundWork replaces it, the UI callbacks
        /// bind it to the grid, and the search timer and filter callbacks change its filter
        /// settings. It stays null until a query succeeds, and the search tick, filter callbacks
        /// and status message skip it while it is null.
        /// </summary>
        private FmBindingList<IFsBackup> _listBackups;
        /// <summary>
        /// Created in Load and edited through the property grid, which holds this same object.
        /// Queries read FromServer from it, and restore and point-in-time restore read
        /// InstantRestore.
        /// </summary>
        private FsRestoreOptions _fsRestoreOptions;
        /// <summary>
        /// False runs actions interactively and true hands tasks to the schedule wizard. The two
        /// run-mode menu items set it, and each action reads it when its task is built, so a change
        /// does not alter the SubmitToScheduleWizard value of tasks already built.
        /// </summary>
        private bool _runScheduled = false;
        /// <summary>
        /// Capability manager that CancelTaskHandler cancels. EnableCancel sets it and
        /// DisableCancel clears it, so at most one is held at a time.
        /// </summary>
        private ICapabilityManagerFileSystem _cmfsCancel;
        /// <summary>
        /// False means only active backups are shown. It is sent as All in query and restore
        /// contexts and toggled by the show-backups button.
        /// </summary>
        private bool _showAllObjects = false;
        /// <summary>
        /// Becomes true once an all-backups query has been requested. PopulateDisplay sets it back
        /// to false whenever it runs in active-only mode.
        /// </summary>
        private bool _backupQueryAllCached = false;
        /// <summary>
        /// Windows Forms timer that holds the search back until typing pauses. Load sets its
        /// interval and Tick handler.
        /// </summary>
        Timer _textEntryTimer = new Timer();
        /// <summary>
        /// NLS settings of the file-system workload, read when the point-in-time date and time are
        /// turned into strings.
        /// </summary>
        NlsSettings _nls = DpCommon.GetNLSInfoForWorkload(DpCommon.WorkloadType.FileSystem);
        /// <summary>
        /// Created in the constructor by SetupStatusHandler, so it exists before any task is
        /// submitted. Its handlers write to the task status labels.
        /// </summary>
        public FmObserver<Valmebex.Tasks.WorkloadTaskProgressInformation> IncomingStatusObserver;
        /// <summary>
        /// Components for the Restore Into dialog when the backup control's list is empty. It
        /// starts empty, and the dialog writes its choices back into it.
        /// </summary>
        private List<string> _components = new List<string>();
        /// <summary>
        /// Set to true by GetSelectedBackupItems when a selected row is a TSM backup. Restore and
        /// RestoreToPointInTime read it afterwards to choose the logged operation type.
        /// </summary>
        private bool _tsmBackupSelectedForRestore;
        /// <summary>
        /// False until the end of Load. OnShow uses it to ignore show requests that come before the
        /// control is ready.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// The four border fields below form two pairs. A task status label with text gets the Left
        /// side in SunkenOuter style, and an empty one gets no sides in Flat style.
        /// </summary>
        private ToolStripStatusLabelBorderSides _borderSidesNone = ToolStripStatusLabelBorderSides.None;
        
        private ToolStripStatusLabelBorderSides _borderSides = ToolStripStatusLabelBorderSides.Left;
        private Border3DStyle _borderStyle = Border3DStyle.SunkenOuter;
        private Border3DStyle _borderStyleFlat = Border3DStyle.Flat;
        /// <summary>
        /// OEM state of this computer, created by the first OnShow and refreshed by each later one.
        /// Queries and the restore, delete, mount and unmount builders read InStandaloneMode from
        /// it. Before OnShow they therefore throw inside their own try blocks, and the exception is
        /// only traced.
        /// </summary>
        private OemLayer _oem;
        #endregion

        #region Initialization
        /// <summary>
        /// Creates the designer controls, links each date button to its text box, turns on the
        /// filter control's file options and creates the status observer. Nothing here reads the
        /// scope node or the OEM layer, which come later through Initialize and Load.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public UserFileSystemRestore() {
            // Creates and wires every designer control. The lines after it use those controls, so
            // it must come first.
            InitializeComponent();
            // Each date button holds its paired read-only text box in Tag. The click handlers pass
            // the button itself as sender.
            toolStripButtonFrom.Tag = toolStripTextBoxFrom;
            toolStripButtonTo.Tag = toolStripTextBoxTo;
            // InitializeComponent has just set this to false, so this line turns the filter file
            // options back on.
            userFilterControl1.DisplayFilterFileOptions = true;
            SetupStatusHandler();
            
        }
        /// <summary>
        /// Must run before anything that reads the scope node. Until then MyScopeNode and
        /// MyComputerScopeNode return null.
        /// </summary>
        public void Initialize(WorkloadHostControl host, FormView view) {
            _workloadHostControl = host;
            // The host is stored before the cast. If the view is not a SelectableItemsFormView,
            // the cast throws with the host already set and the view still null.
            _selectableItemsFormsView = (SelectableItemsFormView)view;
        }

        /// <summary>
        /// Casts the view's scope node to FmScopeNode, so a node of another type makes the getter
        /// throw.
        /// </summary>
        public FmScopeNode MyScopeNode {
            get {
                if (_selectableItemsFormsView != null) {
                    return (FmScopeNode)_selectableItemsFormsView.ScopeNode;
                }
                else return null;
            }
        }

        /// <summary>
        /// Looks up the computer node through ScopeNodeManager on every read, so callers that read
        /// it several times repeat the lookup.
        /// </summary>
        public FmScopeNode MyComputerScopeNode {
            get {
                if (MyScopeNode != null) {
                    return ScopeNodeManager.GetComputerScopeNode(MyScopeNode);
                }
                else return null;
            }
        }

        /// <summary>
        /// Refreshes the OEM state for this computer, copies it onto the computer record, registers
        /// the record and rebuilds the menus.
        /// </summary>
        public async Task OnShow(bool loading = false)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Calls made before Load has run are ignored. Load calls with loading set to true, and
            // later calls go through once _loaded is set.
            if ((loading == false) && (_loaded == false)) {
                Tm.TraceReturn(Tm.TraceFm);
                return;
            }

            // Before Initialize, MyComputerScopeNode is null, and GetIComputer receives null.
            IComputer computer = ScopeNodeManager.GetIComputer(
                MyComputerScopeNode);
            // One OemLayer is kept per control, but it is refreshed on every show. Its values are
            // copied onto the computer record before that record is registered again.
            if (_oem == null) {
                _oem = new OemLayer(computer);
            }
            // Because this is awaited, OnShow yields here, and the three copies below see the
            // refreshed values.
            await _oem.RefreshAsync();

            computer.OemDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;
            computer.OemIsConnectedToFcmServer = _oem.IsConnectedToFcmServer;
            // Visibility is stored as its ToString text.
            computer.OemVisibility = _oem.Visibility.ToString();
            ComputerManager.AddIComputer(computer);
            // Menus are rebuilt only after the record is registered. UpdateActionMenus does
            // nothing unless this control and its restore tab are selected.
            UpdateActionMenus();
            Tm.TraceReturn(Tm.TraceFm);
        }

        private async void UserFileSystemRestore_Load(object sender, EventArgs e) {
            // The filter panel and the options panel start collapsed, and the captions below say
            // Show to match. Each toggle handler flips the panel and its caption together.
            splitContainerFsRestoreFilter.Panel1Collapsed = true;
            splitContainerFsRestoreOptions.Panel2Collapsed = true;
            toolStripButtonShowRestoreOptions.Text = FmString.ShowRestoreOptions;
            toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
            toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;
            // The refresh options strip starts hidden. Its toggle button and separator are also
            // hidden further down, so nothing visible can open it.
            toolStripRefreshOptions.Visible = false;
            // On the first load _runScheduled still has its initial false, which gives the
            // interactive caption.
            toolStripDropDownButtonRunMode.Text = _runScheduled 
                ? FmString.RunScheduled : FmString.RunInteractively;
            // The run mode's Tag starts at 0. Whether tasks run scheduled depends only on
            // _runScheduled, which the two menu items set.
            toolStripDropDownButtonRunMode.Tag = 0;
            // The caption reflects the saved auto-refresh setting, which also decides below
            // whether the first query runs.
            toolStripDropDownButtonRefresh.Text = (Settings.Default.FsDisableAutoRefresh)
                 ? FmString.ManualRefreshShortcut : FmString.AutomaticRefreshShortcut;
            // The three task labels and the progress bar start hidden. HandleStatusLabelVisibility
            // shows the labels, and the name label's handlers then decide whether the bar shows.
            toolStripTaskStatusLabelName.Visible = false;
            toolStripTaskStatusLabelMessages.Visible = false;
            toolStripTaskStatusLabelState.Visible = false;
            toolStripTaskProgressBar.Visible = false;
            // Marquee style animates on its own, so no progress values have to be fed to the bar.
            toolStripTaskProgressBar.Style = ProgressBarStyle.Marquee;
            toolStripTaskProgressBar.Step = 10;
            toolStripButtonRefreshOptions.Visible = false;
            toolStripSeparatorRefreshOptions.Visible = false;
            // OnShow must finish before PopulateDisplay, because PopulateDisplay and every action
            // read _oem.InStandaloneMode and _oem is created in OnShow.
            await OnShow(true);
            FsConfigFileUtils fcu = new FsConfigFileUtils();
            fcu.Load(Files.DpFileSystemCfgFile);

            // New restore options default to instant restore from any server ("*"), and the
            // property grid edits this same object.
            FsRestoreOptions options = new FsRestoreOptions();
            options.InstantRestore = true;
            options.FromServer = "*";
            _fsRestoreOptions = options;
            propertyGridFsRestoreOptions.SelectedObject = _fsRestoreOptions;
            // Filter settings are set up before the first query, so the apply and clear callbacks
            // exist when the list is bound.
            InitializeFilterSettings();
            // With auto-refresh off, the grid keeps its designer binding to the FsBackup type and
            // shows no rows. _listBackups stays null until Refresh or F5 is used.
            if (!Settings.Default.FsDisableAutoRefresh) {
                PopulateDisplay(true);
            }
            // The interval and the Tick handler are set only here, at the end of Load.
            _textEntryTimer.Interval = 500;
            _textEntryTimer.Tick += textEntryTimer_Tick;
            // Set last, so a show request that arrives during the awaited OnShow above is still
            // ignored.
            _loaded = true;
        }
        #endregion

        #region Browser Action Menu Callbacks
        /// <summary>
        /// Unknown action ids are ignored. Exceptions from an action are traced and not rethrown,
        /// so a failed action leaves the UI as it was.
        /// </summary>
        internal void HandleAction(string actionId) {
            // The ids are the same strings as the Tag values of the action pane items built in
            // AddActionMenuItems. The context menu handlers, F5 and the show-backups button also
            // pass them in.
            try {
                switch (actionId) {
                    case "PropertiesRefreshed":
                    HandlePropertiesRefreshed();
                    break;
                    case "Restore":
                    Restore();
                    break;
                    case "RestoreInto":
                    RestoreIntoDialog();
                    break;
                    case "RestorePIT":
                    RestoreToPointInTime();
                    break;
                    case "DeleteBackup":
                    DeleteBackup();
                    break;
                    case "Explore":
                    ExploreMountedBackup();
                    break;
                    case "MountBackup":
                    MountBackup();
                    break;
                    case "UnmountBackup":
                    UnMount();
                    break;
                    case "Refresh":
                    // Refresh shows the placeholder row while the query runs.
                    PopulateDisplay(true);
                    break;
                    default:
                    break;
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void HandlePropertiesRefreshed() {

        }

        /// <summary>
        /// Does nothing unless this control and its tab are selected. No selection clears the
        /// selection data, and any selection rebuilds the action pane.
        /// </summary>
        public void UpdateActionMenus() {
            try {
                if (IsThisControlSelected()) {
                    // The count is read first and decides between clearing the selection data and
                    // rebuilding it.
                    int count = fileSystemRestoreItemDataGridView.SelectedRows.Count;
                    // Index 1 is the host's restore tab. Menus are rebuilt only while that tab is
                    // showing and the view has selection data.
                    if (_workloadHostControl.getSelectedIndex() == WorkloadHostControl.tabRestore && _selectableItemsFormsView != null && _selectableItemsFormsView.SelectionData != null) {
                        if (count == 0) {
                            _selectableItemsFormsView.SelectionData.Clear();
                        } else {
                            bool multipleSelected = (count > 1);
                            _selectableItemsFormsView.SelectionData.Update(null, multipleSelected, null, null);
                            // Cells[0] is the VolumeName column, the first in the designer's
                            // column list, so one selected row shows its volume name. A null value
                            // there throws, and the exception is traced.
                            _selectableItemsFormsView.SelectionData.DisplayName =
                                (1 == count) ? fileSystemRestoreItemDataGridView.SelectedRows[0].Cells[0].Value.ToString() : FmString.SelectedObjects;
                            AddActionMenuItems(multipleSelected);
                        }
                    }
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Reads the host control stored on the scope node, which can belong to a different
        /// workload from this control's host. Before Initialize the view is null and this throws,
        /// which UpdateActionMenus catches.
        /// </summary>
        private bool IsThisControlSelected() {
            bool selected = false;
            FmScopeNode snode = (FmScopeNode)_selectableItemsFormsView.ScopeNode;
            WorkloadHostControl selectedHostControl = snode.MyWorkloadHostControl;
            // Workload names are compared ignoring case. The selected host must also be showing
            // tab 1.
            if (selectedHostControl._workload.Name.Equals(_workloadHostControl._workload.Name,
                StringComparison.CurrentCultureIgnoreCase) && selectedHostControl.getSelectedIndex() == WorkloadHostControl.tabRestore) {
                    selected = true; //this workload and FileSystemRestore User Control is selected
            }
            return selected;
        }

        /// <summary>
        /// Looks only at the current row. While a refresh runs the placeholder is the only row, so
        /// it is the current one.
        /// </summary>
        private bool RefreshInProgress() {
            bool rc = false;
            DataGridViewRow row = fileSystemRestoreItemDataGridView.CurrentRow;
            if (row != null) {
                // A current row bound to something other than FsBackup, or no current row at all,
                // counts as no refresh.
                FsBackup backup = row.DataBoundItem as FsBackup;
                if (backup != null) {
                    rc = backup.InProgress;
                }
            }
            return rc;
        }
		
        private void AddActionMenuItems(bool multipleSelected) {
            // Cleared first, so each rebuild starts from an empty list and items from the previous
            // selection never remain.
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Clear();

            // Despite its name, this is true when the current row is not the in-progress
            // placeholder. Actions are added only then. The help topic below is set in both cases.
            bool refreshInProgress = !RefreshInProgress();
            if (refreshInProgress) {
                // Enable rules: Restore and point-in-time restore need at least one row and one
                // shared server. Restore Into needs one TSM row. Mount needs one Local row that is
                // neither mounted nor mounting. Explore needs one mounted row and Unmount needs
                // all selected rows mounted, both off UNC paths. Delete needs any selection.
                ActionsPaneItemCollection actions = _selectableItemsFormsView.SelectionData.ActionsPaneItems;

                //  Restore
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.Restore,
                    Description = FmString.Restore,
                    ImageIndex = 19,
                    Tag = "Restore",
                    Enabled = (fileSystemRestoreItemDataGridView.SelectedRows.Count > 0 && SelectedItemsAreFromSameServer())
                });

                //  Restore Into...
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.RestoreInto,
                    Description = FmString.RestoreInto,
                    ImageIndex = 19,
                    Tag = "RestoreInto",
                    Enabled = ShowRestoreIntoAction()
                });

                //  Restore PIT
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.RestorePIT,
                    Description = FmString.RestorePIT,
                    ImageIndex = 19,
                    Tag = "RestorePIT",
                    Enabled = (fileSystemRestoreItemDataGridView.SelectedRows.Count > 0 && SelectedItemsAreFromSameServer())
                });

                //  Mount Backup
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.MountBackup,
                    Description = FmString.MountBackup,
                    ImageIndex = 19,
                    Tag = "MountBackup",
                    Enabled = (fileSystemRestoreItemDataGridView.SelectedRows.Count == 1)
                        && CheckMountBackupSupport() 
                        && !SelectedItemIsMounted()
                        && !SelectedItemIsMountingOrUnmounting()
                });

                //  Explore Backup
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.Explore,
                    Description = FmString.ExploreTheFileSystem,
                    ImageIndex = 19,
                    Tag = "Explore",
                    Enabled = enableActionButton_Explore()
                });

                //  Unmount Backup
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.UnmountBackup,
                    Description = FmString.UnmountBackup,
                    ImageIndex = 19,
                    Tag = "UnmountBackup",
                    Enabled = enableActionButton_Unmount()
                });

                // Delete Backup
                actions.Add(new Microsoft.ManagementConsole.Action() {
                    DisplayName = FmString.DeleteBackup,
                    Description = FmString.DeleteBackup,
                    ImageIndex = 19,
                    Tag = "DeleteBackup",
                    Enabled = fileSystemRestoreItemDataGridView.SelectedRows.Count > 0
                });
            }
            // Built as the help file name, then ::/, then the page, which is how compiled HTML
            // Help addresses a page inside a help file.
            _selectableItemsFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.fsRestore);
        }

        /// <summary>
        /// For rows from a query, BackupLocation holds only TSM or Local, so this becomes false as
        /// soon as a TSM row is selected. For example, selecting a Local row and then a TSM row
        /// gives false at the TSM row. The comparison ignores case.
        /// </summary>
        private bool CheckMountBackupSupport() {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = true;
            FsBackup fsBackup = null;
            // With no selected rows the result stays true. Rows not bound to an FsBackup are
            // skipped.
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                try {
                    if (row != null) {
                        fsBackup = row.DataBoundItem as FsBackup;
						//  Mount is only supported on local backup versions
                        if ((fsBackup != null) && (String.Compare(fsBackup.BackupLocation, "Local", true) != 0)) {
                            rc = false;
                            break;
                        }
                    }
                }
                catch (Exception ex) {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Used only by enableActionButton_Unmount. The in-progress test matters because
        /// MountBackup writes the Mounting text into MountedAs, and that text alone would pass the
        /// length tests.
        /// </summary>
        private bool AllSelectedItemsAreMounted() {
            bool allSelectedAreMounted = true;
            FsBackup fsBackup = null;
            List<string> mountPoints = new List<string>();
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                try {
                    fsBackup = row.DataBoundItem as FsBackup;
                    // Any selected row that is unbound, has an empty MountedAs, or is still
                    // mounting or unmounting makes the result false. With no selected rows the
                    // result stays true.
                    if ((fsBackup == null) ||
                        (fsBackup.MountedAs == null) ||
                        (fsBackup.MountedAs.Length <= 0) ||
						(fsBackup.MountOrUnmountInProgress == true)
                        ) {
                        allSelectedAreMounted = false;
                        break;
                    }
                }
                catch (Exception ex) {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            return allSelectedAreMounted;
        }

        /// <summary>
        /// A null computer node counts as local, so the local configuration and option file paths
        /// are then passed.
        /// </summary>
        private bool IsARemoteComputer() {
            if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
                return true;
            }
            return false;
        }
		
		/// <summary>
		/// Also called after the task's background work has finished. A MyData that is not FsData
		/// ends in an exception that is traced and not rethrown.
		/// </summary>
		private static void UpdateTaskStatusFields(WorkloadTask task) {
			Tm.TraceReturn(Tm.TraceFm);
			Tm.TraceEnter(Tm.TraceFm);
            try {
				FsData fsData = task.MyData as FsData;
				Capability.Contracts.FileSystem.IFsContext context = fsData.Context;
				if ((context != null) && (context.Status != null)) {
					Capability.Contracts.FileSystem.IFsStatus status = context.Status;
					int rc = status.RC;
					// An RC of 0 counts as success and any other value as failure. A null context
					// or null status leaves Result and Messages as they were.
					if (rc == 0) {
						task.Result = FmString.Succeeded;
					}
					else {
						task.Result = FmString.Failed;
					}
					// A null or empty message list sets Messages to an empty string instead of
					// leaving the earlier text.
					if ((status.Messages == null) || (status.Messages.Count == 0)) {
						task.Messages = String.Empty;
					}
					else {
						// For example, the messages "a\n" and "b" join to "a\n, b". Trim removes
						// only outer whitespace, and replacing newlines then gives "a , b".
						task.Messages = String.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
					}
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
			Tm.TraceReturn(Tm.TraceFm);
		}
        #endregion

        #region Restore Action
        private async void fileSystemRestoreItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Each selection change waits 200 ms and then reads whatever selection exists at that
            // point. A burst of changes therefore gives one update per change, and each update
            // sees the latest selection.
            await Task.Delay(200);
            UpdateActionMenus();
            // Set after the same delay, so the counts match the menus just rebuilt.
            toolStripStatusLabel.Text = GetStatusMessage();
        }

        /// <summary>
        /// One line per selected row, in SelectedRows order, each ending with a newline. No
        /// selection gives an empty string.
        /// </summary>
        private string GetSelectedItemsforRestore() {
            StringBuilder sb = new StringBuilder();
            foreach (var row in fileSystemRestoreItemDataGridView.SelectedRows) {
                sb.Append(row.ToString() + "\n");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Unlike AllSelectedItemsAreMounted, this casts to IFsBackup and ignores the in-progress
        /// flag, so a row showing the Mounting text counts here. It turns true at the first
        /// selected row with any mount text.
        /// </summary>
        private bool OneOrMoreSelectedItemsAreMounted() {
            bool oneOrMoreAreMounted = false;
            IFsBackup fsBackup = null;
            List<string> mountPoints = new List<string>();
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                try {
                    fsBackup = row.DataBoundItem as IFsBackup;
                    if ((fsBackup != null) &&
                        (fsBackup.MountedAs != null) &&
                        (fsBackup.MountedAs.Length > 0)
                        ) {
                        oneOrMoreAreMounted = true;
                        break;
                    }
                }
                catch (Exception ex) {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            return oneOrMoreAreMounted;
        }

        /// <summary>
        /// Only the first selected row with a mount point decides the result, because the loop
        /// stops there whether or not that row is on a UNC path. A drive path such as X:\ gives
        /// false, and a path starting with a backslash gives true.
        /// </summary>
        private bool OneOrMoreSelectedItemsAreMountedOnUNCPath()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool oneOrMoreAreMountedOnUNCPath = false;
            IFsBackup fsBackup = null;
            List<string> mountPoints = new List<string>();
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    fsBackup = row.DataBoundItem as IFsBackup;
                    if ((fsBackup != null) &&
                        (fsBackup.MountedAs != null) &&
                        (fsBackup.MountedAs.Length > 0)
                        )
                    {
                        // A mount point that starts with a backslash is treated as a UNC path.
                        // Checking the first character needs no extra guard because the length was
                        // checked above.
                        if (fsBackup.MountedAs[0] == '\\') {
                            Tm.TraceInformation(Tm.TraceFm, "Mount point {0} is a UNC path", fsBackup.MountedAs);
                            oneOrMoreAreMountedOnUNCPath = true;
                        }
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return oneOrMoreAreMountedOnUNCPath;
        }

        /// <summary>
        /// Exactly one selected row is required. With two or more it returns false even if they are
        /// mounted.
        /// </summary>
        private bool SelectedItemIsMounted() {
            bool selectedItemIsMounted = false;
            if (fileSystemRestoreItemDataGridView.SelectedRows.Count == 1) {
                selectedItemIsMounted = OneOrMoreSelectedItemsAreMounted();
            }
            return selectedItemIsMounted;
        }
		
        /// <summary>
        /// Reads the flag that MountBackup sets before mounting. With zero or several selected rows
        /// the result is false.
        /// </summary>
        private bool SelectedItemIsMountingOrUnmounting() {
            bool rc = false;
			FsBackup fsBackup = null;
			List<string> mountPoints = new List<string>();
            if (fileSystemRestoreItemDataGridView.SelectedRows.Count == 1) {
				try {
					DataGridViewRow row = fileSystemRestoreItemDataGridView.SelectedRows[0];
					fsBackup = row.DataBoundItem as FsBackup;
					if (fsBackup != null) {
						rc = fsBackup.MountOrUnmountInProgress;
					}
				}
				catch (Exception ex) {
					Tm.TraceException(Tm.TraceFm, ex);
				}    
            }
            return rc;
        }

        private bool SelectedItemsAreFromSameServer() {
            bool rc = true;
            try {
                // Only rows bound to FsBackup are gathered, so other rows add no server name.
                List<FsBackup> backupItems = new List<FsBackup>();
                FsBackup backup;
                foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                    if (row != null) {
                        backup = row.DataBoundItem as FsBackup;
                        if (backup != null) {
                            backupItems.Add(backup);
                        }
                    }
                }
                // True only when the bound rows have exactly one distinct ServerName. No bound
                // rows gives a count of 0 and so false, and a null ServerName counts as a value of
                // its own. If an exception is thrown, the result stays true.
                rc = (1 == backupItems.Select(x => x.ServerName).Distinct().Count());
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return rc;
        }

        /// <summary>
        /// Two checks run in order. Every selected row must be mounted and not in progress, and
        /// then the UNC test must be false. For example, one row mounted at X:\ enables Unmount,
        /// and one mounted at a path starting with a backslash disables it.
        /// </summary>
        private bool enableActionButton_Unmount() {
            Tm.TraceEnter(Tm.TraceFm);
            bool enableAction = false;

            if (AllSelectedItemsAreMounted()) {
                Tm.TraceInformation(Tm.TraceFm, "Check if all selected Items are mounted -> Good");
                enableAction = true;
            } else {
                Tm.TraceInformation(Tm.TraceFm, "All selected items are not mounted, will not enable Unmount action button");
            }

            if (enableAction == true && !OneOrMoreSelectedItemsAreMountedOnUNCPath()) {
                Tm.TraceInformation(Tm.TraceFm, "Check if any selected item is mounting or unmounting -> Good");
            } else {
                Tm.TraceInformation(Tm.TraceFm,
                    "At least 1 selected item is mounted to a UNC path, will not enable Unmount action button");
                enableAction = false;
            }

            Tm.TraceReturn(Tm.TraceFm);
            return enableAction;
        }

        /// <summary>
        /// Four checks run in order, and each counts only while all earlier ones passed: exactly
        /// one row, that row mounted, not mounting or unmounting, and not on a UNC path. A failure
        /// message is traced for the first failed check and for every check after it.
        /// </summary>
        private bool enableActionButton_Explore()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool enableAction = false;
            if (fileSystemRestoreItemDataGridView.SelectedRows.Count == 1) {
                Tm.TraceInformation(Tm.TraceFm, "Check for only 1 row selected -> Good");
                enableAction = true;
            } else {
                Tm.TraceInformation(Tm.TraceFm, "More than 1 row selected, will not enable Explore action button");
            }
            if (enableAction == true && SelectedItemIsMounted()) {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item is mounted -> Good");
            } else {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is not mounted, will not enable Explore action button");
                enableAction = false;
            }
            if (enableAction == true && !SelectedItemIsMountingOrUnmounting()) {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item is mounting or unmounting -> Good");
            } else {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is mounting or unmounting, will not enable Explore action button");
                enableAction = false;
            }
            if (enableAction == true  && !OneOrMoreSelectedItemsAreMountedOnUNCPath()) {
                Tm.TraceInformation(Tm.TraceFm, "Check for if selected item mounted to a UNC path -> Good");
            } else {
                Tm.TraceInformation(Tm.TraceFm, "Selected item is to a UNC path, will not enable Explore action button");
                enableAction = false;
            }
            Tm.TraceReturn(Tm.TraceFm);
            return enableAction;
        }

        private void toolStripButtonSelectAll_Click(object sender, EventArgs e) {
            // The handler is detached while rows are selected one by one. Otherwise each row would
            // start its own delayed menu update. Menus and status are updated once at the end
            // instead.
            fileSystemRestoreItemDataGridView.SelectionChanged -= fileSystemRestoreItemDataGridView_SelectionChanged;
            for (int i = 0; i < fileSystemRestoreItemDataGridView.Rows.Count; i++) {
                fileSystemRestoreItemDataGridView.Rows[i].Selected = true;
                // The progress text is updated on row 0 and then every 100,000 rows, for example
                // at 0, 100000 and 200000.
                if (i % 100000 == 0) {
                    toolStripStatusLabel.Text = String.Format(FmString.ProcessedItems, i);
                }
            }
            // Adding a new EventHandler for the same method undoes the removal above, so one
            // handler is attached again afterwards.
            fileSystemRestoreItemDataGridView.SelectionChanged += new EventHandler(fileSystemRestoreItemDataGridView_SelectionChanged);
            toolStripStatusLabel.Text = GetStatusMessage();
            UpdateActionMenus();
        }

        /// <summary>
        /// Same detach, loop and single update as toolStripButtonSelectAll_Click, except that each
        /// row is cleared instead of selected.
        /// </summary>
        private void toolStripButtonClearAll_Click(object sender, EventArgs e) {
            fileSystemRestoreItemDataGridView.SelectionChanged -= fileSystemRestoreItemDataGridView_SelectionChanged;
            for (int i = 0; i < fileSystemRestoreItemDataGridView.Rows.Count; i++) {
                fileSystemRestoreItemDataGridView.Rows[i].Selected = false;
                // The progress text appears at row 0 and then every 100,000 rows, as in select
                // all.
                if (i % 100000 == 0) {
                    toolStripStatusLabel.Text = String.Format(FmString.ProcessedItems, i);
                }
            }
            fileSystemRestoreItemDataGridView.SelectionChanged += new EventHandler(fileSystemRestoreItemDataGridView_SelectionChanged);
            toolStripStatusLabel.Text = GetStatusMessage();
            UpdateActionMenus();
        }

        /// <summary>
        /// Builds one restore item per selected bound row. A null RestoreInto becomes an empty
        /// string, and the location decides between TSM and local restore.
        /// </summary>
        private List<IFsBackupItem> GetSelectedBackupItems(bool isPITRestore = false) {
            IFsBackup fsBackup = null;
            List<IFsBackupItem> backupItems = new List<IFsBackupItem>();
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                try {
                    fsBackup = row.DataBoundItem as IFsBackup;
                    if (fsBackup != null) {
                        // A new FsBackupItem is built for each row. The bound backup object itself
                        // is not handed to the restore.
                        FsBackupItem item = new FsBackupItem();
                        item.VolumeName = fsBackup.VolumeName;
                        // For point-in-time restore the item has no ObjectName. The volume name
                        // then goes together with the PITDate and PITTime set on the context.
                        item.ObjectName = isPITRestore ? null : fsBackup.ObjectName;
                        if (fsBackup.RestoreInto != null) {
							item.RestoreInto = fsBackup.RestoreInto;
						} else {
							item.RestoreInto = String.Empty;
						}
                        // The location test ignores case. A TSM backup sets
                        // _tsmBackupSelectedForRestore, and Restore and RestoreToPointInTime use
                        // that flag to choose the activity-log operation type.
                        if (String.Compare(fsBackup.BackupLocation, "TSM", true) == 0) {
                            item.BackupDestination = "TSM";  //  Restore from TSM
                            _tsmBackupSelectedForRestore = true;
                        }
                        else {
                            item.BackupDestination = "Local";  //  Restore from local using VSS framework
                        }
                        backupItems.Add(item);
                    }
                }
                catch (Exception ex) {
                    // A failing row is traced and skipped, and the rows after it are still
                    // gathered.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            return backupItems;
        }

        /// <summary>
        /// Returns the bound objects themselves, so UnMount's change to MountedAs on them shows in
        /// the grid. The outer try covers errors while enumerating SelectedRows, and the inner one
        /// covers errors for a single row.
        /// </summary>
        private List<IFsBackup> GetSelectedBackups() {
            List<IFsBackup> backupItems = new List<IFsBackup>();
            try {
                IFsBackup fsBackup = null;
                foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                    try {
                        fsBackup = row.DataBoundItem as IFsBackup;
                        if (fsBackup != null) {
                            backupItems.Add(fsBackup);
                        }
                    }
                    catch (Exception ex) {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return backupItems;
        }

        /// <summary>
        /// Uses only the first selected row. Restore and point-in-time restore are enabled only
        /// when all selected rows share one server, so that row's server applies to all. With no
        /// selection, or an unbound row, the exception is traced and an empty string is returned.
        /// </summary>
        private string GetSelectedBackupServer() {
            string backupServer = string.Empty;
            try {
                DataGridViewRow row = fileSystemRestoreItemDataGridView.SelectedRows[0];
                if (row != null) {
                    IFsBackup fsBackup = row.DataBoundItem as IFsBackup;
                    // An unbound first row makes fsBackup null, so this throws and the empty
                    // default is returned.
                    backupServer = fsBackup.ServerName;
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return backupServer;
        }

        /// <summary>
        /// Passes true, so the placeholder row replaces the grid until the query's result is bound.
        /// </summary>
        private void toolStripButtonRefresh_Click(object sender, EventArgs e) {
            PopulateDisplay(true);
        }

        /// <summary>
        /// Panel2 of the options splitter holds the property grid. The caption always offers the
        /// opposite of the current state.
        /// </summary>
        private void toolStripButtonShowRestoreOptions_Click(object sender, EventArgs e) {
            if (splitContainerFsRestoreOptions.Panel2Collapsed == true) {
                toolStripButtonShowRestoreOptions.Text = FmString.HideRestoreOptions;
                splitContainerFsRestoreOptions.Panel2Collapsed = false;
            } else {
                toolStripButtonShowRestoreOptions.Text = FmString.ShowRestoreOptions;
                splitContainerFsRestoreOptions.Panel2Collapsed = true;
            }
        }

        /// <summary>
        /// Panel1 of the filter splitter holds the filter control. A collapsed panel shows the Show
        /// caption, and an expanded one shows the Hide caption.
        /// </summary>
        private void toolStripButtonFilterOptions_Click(object sender, EventArgs e) {
            if (splitContainerFsRestoreFilter.Panel1Collapsed == true) {
                toolStripButtonFilterOptions.Text = FmString.HideFilterOptions;
                splitContainerFsRestoreFilter.Panel1Collapsed = false;
            } else {
                toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
                splitContainerFsRestoreFilter.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Toggles the refresh options strip, and the caption always offers the opposite state.
        /// </summary>
        private void toolStripButtonRefreshOptions_Click(object sender, EventArgs e) {
            if (toolStripRefreshOptions.Visible == true) {
                toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;
                toolStripRefreshOptions.Visible = false;
            } else {
                toolStripButtonRefreshOptions.Text = FmString.HideRefreshOptions;
                toolStripRefreshOptions.Visible = true;
            }
        }

        private void toolStripSplitButtonRunMode_DropDownOpened(object sender, EventArgs e) {
            this.BringToFront();
            this.Invalidate();
        }

        /// <summary>
        /// The clicked button is passed as sender, and its Tag, set in the constructor, holds the
        /// paired read-only text box. A new ToolbarUtils is created for each click.
        /// </summary>
        private void toolStripButtonFrom_Click(object sender, EventArgs e) {
            ToolbarUtils toolbarUtils = new ToolbarUtils();
            toolbarUtils.GetDateTime(_workloadHostControl, sender);
        }

        private void toolStripButtonTo_Click(object sender, EventArgs e) {
            ToolbarUtils toolbarUtils = new ToolbarUtils();
            toolbarUtils.GetDateTime(_workloadHostControl, sender);
        }

        /// <summary>
        /// Only the caption and Tag change here. The saved refresh setting is written by each
        /// item's own Click handler.
        /// </summary>
        private void toolStripDropDownButtonRefresh_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            ToolStripDropDownButton btn = (ToolStripDropDownButton)sender;
            btn.Text = e.ClickedItem.Text;
            toolStripDropDownButtonRefresh.Tag = e.ClickedItem.Tag;
        }

        private void toolStripDropDownButtonRefresh_DropDownOpened(object sender, EventArgs e) {
            this.BringToFront();
            this.Invalidate();
        }

        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e) {
            try {
                // Restarting the timer on each keystroke delays the search until 500 ms after the
                // last keystroke.
                _textEntryTimer.Stop();
                _textEntryTimer.Start();
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void textEntryTimer_Tick(object sender, EventArgs e) {
            try {
                // The timer is stopped first, so one pause in typing runs the search only once.
                // The tick runs on the UI thread, which lets it touch the grid and labels
                // directly.
                _textEntryTimer.Stop();
                if (_listBackups != null) {
                    toolStripStatusLabel.Text = FmString.Searching;
                    // The filter is matched against VolumeName, the search property set when the
                    // list was built.
                    _listBackups.SearchFilter = toolStripTextBoxSearch.Text;
                    // Runs after the filter is applied, so in active-only mode inactive rows among
                    // the search results are hidden.
                    HandleDisplayActiveOrAll();
                    toolStripStatusLabel.Text = GetStatusMessage();
                }

            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Rows are only hidden here, never shown again, and in all-backups mode nothing changes. A
        /// row is hidden when its BackupState starts with the localized FmString.Inactive text.
        /// </summary>
        private void HandleDisplayActiveOrAll() {
            if (!_showAllObjects) {
                // The DataGridView throws when the row holding the current cell is made invisible.
                // Clearing CurrentCell first lets any row be hidden.
                fileSystemRestoreItemDataGridView.CurrentCell = null;
                foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
                    FsBackup fsBackup = row.DataBoundItem as FsBackup;
                    if ((fsBackup != null) && (fsBackup.BackupState != null) && (fsBackup.BackupState.StartsWith(FmString.Inactive))) {
                        row.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the flag changes here. The caption and Tag are set by the drop-down's
        /// DropDownItemClicked handler.
        /// </summary>
        private void runInteractivelyToolStripMenuItem_Click(object sender, EventArgs e) {
            _runScheduled = false;
        }

        private void runScheduledToolStripMenuItem_Click(object sender, EventArgs e) {
            _runScheduled = true;
        }

        private void toolStripDropDownButtonRunMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            ToolStripDropDownButton btn = (ToolStripDropDownButton)sender;
            btn.Text = e.ClickedItem.Text;
            toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
        }

        private void automaticRefreshToolStripMenuItem_Click(object sender, EventArgs e) {
            // The choice is saved at once. In this class it is read only in Load, so it affects
            // the next load.
            Settings.Default.FsDisableAutoRefresh = false;
            Settings.Default.Save();
        }

        /// <summary>
        /// Same as the automatic item but saves the opposite value. The current grid is not
        /// touched.
        /// </summary>
        private void manualRefreshToolStripMenuItem_Click(object sender, EventArgs e) {
            Settings.Default.FsDisableAutoRefresh = true;
            Settings.Default.Save();
        }
        #endregion

        #region Filter Actions
        /// <summary>
        /// Sets up the filter control for FsBackup columns and connects it to the bound list. The
        /// callbacks read _listBackups each time they run, so they act on whichever list is
        /// current.
        /// </summary>
        private void InitializeFilterSettings() {
            string stringTypeName = typeof(String).FullName;
            // Strings allow ordering, equality and contains tests. Dates allow only ordering and
            // equality, and booleans allow only equality.
            List<string> operatorsForString = new List<string>() { "<", ">", "=", "<>", "Contains", "NotContains" };
            string dateTypeName = typeof(DateTime).FullName;
            List<string> operatorsForDate = new List<string>() { "<", ">", "=", "<>"};
            string boolTypeName = typeof(Boolean).FullName;
            List<string> operatorsForBool = new List<string>() { "=", "<>" };
            userFilterControl1.Initialize();
            userFilterControl1.FilterIdentifier = "FileSystemRecover";
            userFilterControl1.FilterVersion = "1.0";
            // Cleared before adding, so the three type entries are added fresh each time this
            // runs.
            userFilterControl1.TypeOperators.Clear();
            userFilterControl1.TypeOperators.Add(stringTypeName, operatorsForString);
            userFilterControl1.TypeOperators.Add(dateTypeName, operatorsForDate);
            userFilterControl1.TypeOperators.Add(boolTypeName, operatorsForBool);
            userFilterControl1.SetOperatorChoices();
            // Filter columns come from the grid columns bound to FsBackup properties.
            userFilterControl1.ColumnChoices = userFilterControl1.GetColumnChoiceListFromDataGridView(
                this.fileSystemRestoreItemDataGridView, typeof(FsBackup));
				
            // Applying sets the rule list on the bound list. Clearing sets it to null. Both do
            // nothing before the first query has built the list.
            userFilterControl1.ApplyFilterCallback = (FilterRuleList ruleList) => {
                if (_listBackups != null) {
                    _listBackups.FilterRules = ruleList;
                }
            };
            // The rule list argument is ignored, and clearing always sets FilterRules to null.
            userFilterControl1.ClearFilterCallback = (FilterRuleList ruleList) => {
                if (_listBackups != null) {
                    _listBackups.FilterRules = null;
                }
            };
        }
        #endregion

        #region Rebuild Display
        /// <summary>
        /// Builds a query for all volumes, limited by the FromServer option, and submits it as a
        /// GetFsBackup task whose delegates are this class's query handlers. It returns right after
        /// submission, and the grid changes again only when PopulateDisplayUpdateUI binds the
        /// result.
        /// </summary>
        private void PopulateDisplay(bool displayInProgress) {

            Tm.TraceEnter(Tm.TraceFm);

            try {

                if (displayInProgress) {
                    // While the query runs, the grid is bound to a single placeholder row with
                    // InProgress set. RefreshInProgress reads that flag, so action menus and the
                    // context menu stay empty until real rows are bound.
                    List<IFsBackup> inProgressItems = new List<IFsBackup>() {
                        new FsBackup(){
                            InProgress = true,
                            VolumeName = Valmebex.Resources.Messages.FmString.InProgress2
                        }
                    };
                    // Mono, unlike Windows, keeps the list position when a shorter list is bound,
                    // so the first row is made current first.
                    fileSystemRestoreItemBindingSource.Position = 0;
                    fileSystemRestoreItemBindingSource.DataSource = inProgressItems;
                    toolStripStatusLabel.Text = String.Empty;
                }

                if (_showAllObjects == false) {
                    // Any query made while only active backups are shown drops the cached
                    // all-backups result. The next switch to all backups then queries again.
                    _backupQueryAllCached = false;
                }
				
				// An empty FromServer falls back to "*". The local configuration and option file
				// paths are passed only for the local computer, and remote runs get empty strings.
				IFsContext context = new FsContext() {
					All = _showAllObjects,
					StandaloneMode = _oem.InStandaloneMode,
					FromServer = (String.IsNullOrEmpty(_fsRestoreOptions.FromServer)) ? "*" : _fsRestoreOptions.FromServer,
					ComponentList = new List<IFsComponent>() {
						new FsComponent() {
							// The single component uses * as its volume name, the same wildcard
							// form as the * default for FromServer.
							VolumeName = "*"
						}
					},
					TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null,
					TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null,
					ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
					TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
				};

                // Before Initialize, MyComputerScopeNode is null and this throws. The catch traces
                // it, no task is submitted, and any placeholder bound above stays in the grid.
                FsData fsData = new FsData() { 
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };
                WorkloadTask task = new WorkloadTask() {
                    Name = "GetFsBackup",
                    MyData = fsData,
                    Description = Valmebex.Resources.Messages.FmString.GetFsBackupDescription,
                    BackgroundWork = PopulateDisplayBackgroundWork,
                    UpdateUI = PopulateDisplayUpdateUI,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                };
                WorkloadTaskManager.SubmitTask(task);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// A message that is not a string becomes null through the as cast and is traced as null.
        /// </summary>
        public void TraceCallback(Object message) {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Runs the query through a new capability manager and replaces _listBackups with the
        /// result. Remote credentials and the computer name are looked up by NodeInstanceId, as in
        /// the other background methods.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                // Capability-manager trace messages go to TraceCallback and so into this control's
                // trace.
                cmfs.TraceMMC = TraceCallback;
                // A MyData that is not FsData gives null here, and the next line throws. The catch
                // traces it, and the task is returned unchanged.
                FsData fsData = task.MyData as FsData;
                IFsContext context = fsData.Context;
                // A password callback is attached only when the context has none, so one set by
                // the caller is kept.
                if (context.TsmPwdCallbackFunc == null) {
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
				// Credentials and computer name are added only for a remote node. A null scope
				// node is treated as local.
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}
                // Fills context.BackupList, which the lines below rewrite and wrap.
                cmfs.GetFsBackup(context);
                // Every BackupLocation is rewritten here. An exact, case-sensitive "Srv" becomes
                // "TSM" and any other value, null included, becomes "Local". The later checks for
                // "TSM" and "Local" rely on only these two values existing.
                context.BackupList.ForEach(backup => { if (string.Compare(backup.BackupLocation, "Srv") == 0) { backup.BackupLocation = "TSM"; } else { backup.BackupLocation = "Local"; } });
                // The list is built on the background thread and bound only in
                // PopulateDisplayUpdateUI. If the query throws, _listBackups keeps its previous
                // value, which may be null.
                _listBackups = new FmBindingList<IFsBackup>(context.BackupList);
                // The search box matches only the VolumeName property.
                _listBackups.SearchProperty = "VolumeName";
                // A new list starts unfiltered. The search box text is applied again only when the
                // search timer next fires.
                _listBackups.SearchFilter = String.Empty;
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public void PopulateDisplayUpdateUI(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // Binding replaces the placeholder row. After a failed query this rebinds the
                // previous list, or null, which leaves the grid empty. The first row is made current
                // first, as for the placeholder.
                fileSystemRestoreItemBindingSource.Position = 0;
                fileSystemRestoreItemBindingSource.DataSource = _listBackups;
                // The counts are taken after the new rows are bound.
                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Returns an empty string before any list exists or when formatting throws. Otherwise it
        /// fills FmString.DisplayedAndSelected with the visible, total and selected counts, in that
        /// order.
        /// </summary>
        private string GetStatusMessage() {
            string statusMessage = string.Empty;
            try {
                if (_listBackups != null && _listBackups.SourceList != null && fileSystemRestoreItemDataGridView != null) {
                    int count = 0;
                    // Counts only visible rows, so rows hidden as inactive are left out of the
                    // displayed total.
                    foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
                        if (row.Visible) {
                            count++;
                        }
                    }
                    // Counts are formatted with "n0", which under en-US gives 12345 as "12,345".
                    // The middle number is the full source list and ignores search, filters and
                    // hiding.
                    statusMessage = String.Format(FmString.DisplayedAndSelected,
                        count.ToString("n0"),
                        _listBackups.SourceList.Count.ToString("n0"),
                        fileSystemRestoreItemDataGridView.SelectedRows.Count.ToString("n0"));
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return statusMessage;
        }

        /// <summary>
        /// Sets Result and Messages only. Unlike the restore and delete completions, it does not
        /// rebuild the menus.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region Restore Volume
        /// <summary>
        /// Restores the selected rows from the server of the first selected row, using the current
        /// instant-restore option and show mode. The actions that call it are enabled only when all
        /// selected rows share one server.
        /// </summary>
        private void Restore() {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                IFsContext context = new FsContext() { 
                    BackupItemList = GetSelectedBackupItems(),
                    StandaloneMode = _oem.InStandaloneMode,
                    All = _showAllObjects,
                    FromServer = GetSelectedBackupServer(),
                    InstantRestore = _fsRestoreOptions.InstantRestore,
                    TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null,
                    ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
                    TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
                };
                // Reading NodeInstanceId needs Initialize to have run. If it has not, the
                // exception is traced and no task is submitted.
                FsData fsData = new FsData() { 
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };
                WorkloadTask task = new WorkloadTask() {
                    Name = "Restore",
                    MyData = fsData,
                    Description = Valmebex.Resources.Messages.FmString.RestoreVolume,
                    BackgroundWork = RestoreBackgroundWork,
                    UpdateUI = null, //async
                    BackgroundWorkComplete = RestoreBackgroundWorkComplete,
                    SubmitToScheduleWizard = _runScheduled
                };
                // set types for activity logging..
                if (_tsmBackupSelectedForRestore) {
                    // The flag is read after the context initializer above has called
                    // GetSelectedBackupItems, so it already reflects the TSM rows of this
                    // selection.
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssRestore;
                } else {
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssRestoreLocal;
                }
                task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Filesystem;
                // In scheduled mode the context is first passed to RestoreFsBackup with
                // GetCommandOnly set. The task is then submitted with SubmitToScheduleWizard set,
                // and no confirmation is asked.
                if (_runScheduled == true) {
					// The task is submitted with GetCommandOnly still set on this same context, so
					// the background work later passes that marked context again.
					ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
					cmfs.TraceMMC = TraceCallback;
					context.GetCommandOnly = true;
					cmfs.RestoreFsBackup(context);
                    WorkloadTaskManager.SubmitTask(task);
                    task = null;
                } else {
                    // In interactive mode, a restore that is not instant is submitted without
                    // asking. An instant restore asks first, and answering No submits nothing.
                    if (_fsRestoreOptions.InstantRestore == false) {
                        // A restore that is not instant is submitted straight away, with no
                        // dialog.
                        WorkloadTaskManager.SubmitTask(task);
                        task = null;
                    } else {
                        //IR restore, some data will restore immediately, other, task to verify restore..
                        DialogResult dgresult = MessageHandler.DisplayQuestionYesNo(FmString.RestoreVolumeWarning);
                        if (DialogResult.Yes == dgresult) {
                            WorkloadTaskManager.SubmitTask(task);
                            task = null;
                        }
                    }
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        // Returns true only when exactly one row is selected and it is a TSM backup
        private bool ShowRestoreIntoAction() {
            Tm.TraceEnter(Tm.TraceFm);
            // Starts true, so a single selected row that is not bound to an FsBackup keeps the
            // result true.
            bool rc = true;
            if (1 != fileSystemRestoreItemDataGridView.SelectedRows.Count) {
                rc = false;
            } else {
                FsBackup fsBackup = null;
                foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                    try {
                        if (row != null) {
                            fsBackup = row.DataBoundItem as FsBackup;
                            if ((fsBackup != null) && (String.Compare(fsBackup.BackupLocation, "TSM", true) != 0)) {
                                rc = false;
                                break;
                            }
                        }
                    }
                    catch (Exception ex) {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Lets the user pick a restore location and writes it into the RestoreInto cell of the
        /// selected rows. Nothing is restored here; the value is used by the next restore.
        /// </summary>
        private void RestoreIntoDialog() {
            Tm.TraceEnter(Tm.TraceFm);
            try {
				bool useComponentList = false;
				// Without a host control the local component list is used.
				if (_workloadHostControl != null)
				{
					// GetComponentList is called here and again below, and the second call's list
					// is the one passed to the dialog.
					List<string> controlsComponentList = _workloadHostControl.
						UserFileSystemBackupControl.GetComponentList();
					if (controlsComponentList.Count != 0)
					{
						useComponentList = true;
					}
				}
				// The component list from the backup control is used when it is not empty.
				// Otherwise this control's own _components list is used.
				List<string> components = useComponentList
					? _workloadHostControl.UserFileSystemBackupControl.GetComponentList()
					: _components;
				// MyScopeNode, not the computer node, supplies NodeInstanceId here. A null node
				// throws, and the exception is traced.
				FormRestoreInto dialog = new FormRestoreInto(
					components, MyScopeNode.NodeInstanceId);
				dialog.StartPosition = FormStartPosition.CenterParent;

                if (dialog.ShowDialog() == DialogResult.OK) {
                    // Every selected row gets the same location, although the action is enabled
                    // only for a single TSM row.
                    string restoreIntoLocation = dialog.getRestoreIntoLocation();
                    foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows) {
                        if (row != null) {
                            // Setting the value of a bound cell writes RestoreInto on the backup
                            // object. GetSelectedBackupItems later copies that value into each
                            // restore item. The grid's ReadOnly setting stops only user edits, not
                            // code.
                            row.Cells["RestoreInto"].Value = restoreIntoLocation;
                        }
                    }
                }
				
				// When the local list was used, the dialog writes its components back into
				// _components, whether or not OK was pressed, so the next dialog starts with them.
				if (!useComponentList)
				{
					dialog.getFSComponents(_components);
				}
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Asks for a date and time, then restores the selected volumes as of that point, in
        /// interactive or scheduled mode.
        /// </summary>
        private void RestoreToPointInTime() { 
            Tm.TraceEnter(Tm.TraceFm);
            try {
                FormSelectDateTimePIT dialog = new FormSelectDateTimePIT();
                // The dialog is shown through the snap-in's console, reached from the host's view.
                // A snap-in of another type makes the cast throw, which is traced.
                DialogResult dgresult = ((ExtensibleComputerSnapIn)_workloadHostControl._selectableItemsFormsView.ScopeNode.SnapIn).Console.ShowDialog(dialog);
                // Any answer other than OK ends the action with nothing built or submitted.
                if (dgresult != DialogResult.OK) {
                    return;
                }
                // Takes the calendar date from the Date picker and the hour, minute and second
                // from the Time picker. Milliseconds are dropped. For example, a date of day 5
                // with a time of 14:30:15.250 gives day 5 at 14:30:15.
                DateTime date = new DateTime(dialog.Date.Value.Year, dialog.Date.Value.Month, dialog.Date.Value.Day,
                   dialog.Time.Value.Hour, dialog.Time.Value.Minute, dialog.Time.Value.Second);
                string strTime = "";
                // Scheduled tasks get the time in the short NLS time format and interactive runs
                // get the long one. The date always uses the short date format.
                if (_runScheduled) {
                    // Only a combined value equal to DateTime.MinValue, meaning the minimum date
                    // at 00:00:00, gives null for both PITDate and PITTime.
                    strTime = DateTime.MinValue == date ? null : I18N.GetNlsShortTimeFormat(_nls, date);
                } else {
                    strTime = DateTime.MinValue == date ? null : I18N.GetNlsLongTimeFormat(_nls, date);
                }
                // Unlike Restore, this context sets no All flag, and its items carry no
                // ObjectName, so the volume name with the PIT date and time describes what to
                // restore.
                IFsContext context = new FsContext() { 
                    BackupItemList = GetSelectedBackupItems(true),
                    StandaloneMode = _oem.InStandaloneMode,
                    FromServer = GetSelectedBackupServer(),
                    PITDate = DateTime.MinValue == date ? null : I18N.GetNlsShortDateFormat(_nls, date),
                    PITTime = strTime,
                    InstantRestore = _fsRestoreOptions.InstantRestore,
                    TraceFile = Settings.Default.FsTraceEnableDp ?
                        StringUtils.Quoted(Files.TraceFileFs) : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ?
                        Settings.Default.FsTraceFlags : null,
                    ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
                    TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
                };
                FsData fsData = new FsData() { 
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };
                WorkloadTask task = new WorkloadTask() {
                    Name = "RestorePIT",
                    MyData = fsData,
                    Description = FmString.RestoreVolume,
                    BackgroundWork = RestoreBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = RestoreBackgroundWorkComplete,
                    SubmitToScheduleWizard = _runScheduled
                };
                // set types for activity logging..
                if (_tsmBackupSelectedForRestore) {
                    // Chosen as in Restore, from the flag that GetSelectedBackupItems set while
                    // the context was built.
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssRestore;
                }
                else {
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssRestoreLocal;
                }
                task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Filesystem;
                if (_runScheduled == true) {
					ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
					cmfs.TraceMMC = TraceCallback;
					context.GetCommandOnly = true;
					cmfs.RestoreFsBackup(context);
                    WorkloadTaskManager.SubmitTask(task);
                    task = null;
                } else {
                    // Interactive point-in-time restores always ask first, whatever the
                    // instant-restore option. Only Yes submits the task.
                    DialogResult result = MessageHandler.DisplayQuestionYesNo(FmString.RestoreVolumeWarning);
                    if (DialogResult.Yes == result) {
                        WorkloadTaskManager.SubmitTask(task);
                        task = null;
                    }
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

		// Background Work, runs in different thread
        public WorkloadTask RestoreBackgroundWork(WorkloadTask task) {
            // Attaches the status and password callbacks only when the context has none, adds
            // remote credentials, and calls RestoreFsBackup with the context built on the UI side.
            Tm.TraceEnter(Tm.TraceFm);
            try {
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;
                FsData fsData = task.MyData as FsData;
                IFsContext context = fsData.Context;
                // Only restore and delete attach the status delegate. Mount and unmount attach
                // only the password callback.
                if (context.CommonStatusDelegate == null) {
                    // Progress from the capability manager then reaches the task through
                    // CallbackFromUnmanaged.
                    context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                }
                if (context.TsmPwdCallbackFunc == null) {
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
				// The computer node is read from this background method. A null node is treated as
				// local, and no credentials are added.
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}
                cmfs.RestoreFsBackup(context);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // Background Work Completed,
        public WorkloadTask RestoreBackgroundWorkComplete(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // Menus are rebuilt after a restore completes, so they reflect the state at the
                // end of the task.
                UpdateTaskStatusFields(task);
				UpdateActionMenus();
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region Delete Backup
        private void DeleteBackup() {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                DialogResult result = DialogResult.No;
                // Scheduled deletes skip the confirmation. Interactive deletes go ahead only on
                // Yes, because the default answer is No.
                if (_runScheduled == false) { 
                    result = MessageHandler.DisplayQuestionYesNo(FmString.DoYouReallyWishToDeleteTheseItems, FmString.DeleteBackup);
                }
                if (_runScheduled || (DialogResult.Yes == result)) {
					// Only the items and the trace and configuration settings are set. No server
					// or show mode is passed for a delete.
					IFsContext context = new FsContext() { 
						BackupItemList = GetSelectedBackupItems(),
						StandaloneMode = _oem.InStandaloneMode,
						TraceFile = Settings.Default.FsTraceEnableDp ?
                            StringUtils.Quoted(Files.TraceFileFs) : null,
						TraceFlags = Settings.Default.FsTraceEnableDp ?
                            Settings.Default.FsTraceFlags : null,
						ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
						TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
					};
                    FsData fsData = new FsData() { 
                        Context = context,
                        NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                    };
                    WorkloadTask task = new WorkloadTask() {
                        Name = "RemoveFsBackup",
                        MyData = fsData,
                        Description = FmString.DeletedSelectedBackups,
                        BackgroundWork = DeleteBackgroundWork,
                        UpdateUI = null, //async
                        BackgroundWorkComplete = DeleteBackgroundWorkComplete,
                        SubmitToScheduleWizard = _runScheduled
                    };
                    // Deletes are logged with one operation type, whatever their location.
                    task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupDelete;
                    task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Filesystem;
                    if (_runScheduled == true) {
						ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
						cmfs.TraceMMC = TraceCallback;
						context.GetCommandOnly = true;
						// As for restore, the command-only call runs first, and the same context,
						// still marked, goes into the submitted task.
						cmfs.DeleteFsBackup(context);
                    }
                    // Submitted in both modes. The re-query below is submitted right after it, not
                    // from the delete's completion handler.
                    WorkloadTaskManager.SubmitTask(task);
                    // Passing false keeps the current rows visible instead of the placeholder
                    // while the list is queried again.
                    PopulateDisplay(false);
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        // Background Work, runs in different thread
        public WorkloadTask DeleteBackgroundWork(WorkloadTask task) {
            // Same steps as RestoreBackgroundWork, ending in DeleteFsBackup.
            Tm.TraceEnter(Tm.TraceFm);
            try {
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;
                FsData fsData = task.MyData as FsData;
                IFsContext context = fsData.Context;
                if (context.CommonStatusDelegate == null) {
                    context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                }
                if (context.TsmPwdCallbackFunc == null) {
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}
                cmfs.DeleteFsBackup(context);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // Background Work Completed,
        public WorkloadTask DeleteBackgroundWorkComplete(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                UpdateTaskStatusFields(task);
				UpdateActionMenus();
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region Mount / Unmount Volume
        /// <summary>
        /// Opens every selected row that is mounted. A local or unknown computer uses Explorer on
        /// the mount point. A remote one uses a file browser with the node's stored credentials.
        /// </summary>
        private void ExploreMountedBackup()
        {
            IFsBackup fsBackup = null;
            foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.SelectedRows)
            {
                try
                {
                    fsBackup = row.DataBoundItem as IFsBackup;
                    if ((fsBackup != null) &&
                        (fsBackup.MountedAs != null) &&
                        (fsBackup.MountedAs.Length > 0)
                        ) 
                        {
							// A null scope node is treated as the local computer.
							if (MyComputerScopeNode == null ||
								MyComputerScopeNode.IsLocalComputerNode) {
								// Explorer is started with the mount path as its argument.
								Launcher.Launch("explorer.exe", fsBackup.MountedAs, null, false);
							}
							else {
								// One modal browser opens for each mounted row in turn, each with
								// the node's computer name and credentials.
								new FormPSFileBrowser() {
									Computer = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId),
									Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId),
									Title = Valmebex.Resources.Messages.FmString.BrowseDestination,
									SelectedPath = fsBackup.MountedAs,
									DefaultExt = "",
									Filter = "All files (*.*)|ALL",
									FilterIndex = 0
								}.ShowDialog();
							}
						}
                }
                catch (Exception ex)
                {
                    // A failure on one row is traced, and the remaining rows are still opened.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Always reads _runScheduled. In scheduled mode the context is first passed with
        /// GetCommandOnly set. The list is queried again without the placeholder afterwards.
        /// </summary>
        private void Mount(string backup, string mountAs, string objectId, string serverName) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // FromServer is the row's own server, and PITDate and PITTime are null, so no
                // point in time is given.
                IFsContext context = new FsContext() {
                    FromServer = serverName,
                    StandaloneMode = _oem.InStandaloneMode,
                    PITDate = null,
                    PITTime = null,
                    TraceFile = Settings.Default.FsTraceEnableDp ?
                        StringUtils.Quoted(Files.TraceFileFs) : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ?
                        Settings.Default.FsTraceFlags : null,
                    MountItemList = new List<Capability.Contracts.Common.IMountItem>() {
                        new Capability.Implementations.Common.MountItem {
                            // In a mount request, Name carries the volume name and Value carries
                            // the chosen mount point. Unmount items carry them the other way
                            // round: Name is the current mount point and Value is the volume.
                            Name = backup,
                            Value = mountAs,
                            ObjectId = objectId
                        }
                    },
                    ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
                    TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
                };
                FsData fsData = new FsData() { 
                    Context = context,
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };
                WorkloadTask task = new WorkloadTask() {
                    Name = "MountFcmFsBackup",
                    MyData = fsData,
                    Description = Valmebex.Resources.Messages.FmString.MountBackup,
                    BackgroundWork = MountBackgroundWork,
                    UpdateUI = MountUpdateUI,
                    BackgroundWorkComplete = MountBackgroundWorkComplete,
                    SubmitToScheduleWizard = _runScheduled
                };
                if (_runScheduled == true) {
					ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
					cmfs.TraceMMC = TraceCallback;
					context.GetCommandOnly = true;
					cmfs.MountFsBackup(context);
                }
                WorkloadTaskManager.SubmitTask(task);
                // PopulateDisplay(false) keeps the rows showing the Mounting text while the list
                // is queried again.
                PopulateDisplay(false);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        // Background Work, runs in different thread
        public WorkloadTask MountBackgroundWork(WorkloadTask task) {
            // Same as the restore background method except that no status delegate is attached. It
            // ends in MountFsBackup.
            Tm.TraceEnter(Tm.TraceFm);
            try {
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;
                FsData fsData = task.MyData as FsData;
                IFsContext context = fsData.Context;
                if (context.TsmPwdCallbackFunc == null) {
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}

                cmfs.MountFsBackup(context);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // User Interface Update for Mount
        public void MountUpdateUI(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // Rebinds the current list without first resetting Position, unlike
                // PopulateDisplayUpdateUI.
                fileSystemRestoreItemBindingSource.DataSource = _listBackups;
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        // Background Work Completed,
        public WorkloadTask MountBackgroundWorkComplete(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
				// The in-progress flags are cleared before UpdateActionMenus runs, so the rebuilt
				// menus see the cleared state.
				ClearMountOrUnmountInProgress(task);
                UpdateTaskStatusFields(task);
				UpdateActionMenus();
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
		
        /// <summary>
        /// Does nothing unless the task's Data holds a List of IMountItem.
        /// </summary>
        private void ClearMountOrUnmountInProgress(WorkloadTask task) {
        	// Matches rows whose FsBackup.ObjectName equals the item's ObjectId, using an ordinal,
        	// case-sensitive comparison, and clears the in-progress flag on every match. All grid
        	// rows are walked once for each mount item.
        	FsData fsData = task.MyData as FsData;
 			if ((fsData != null) && (fsData.Data != null)) {
				List<Capability.Contracts.Common.IMountItem> mountItemList = fsData.Data as List<Capability.Contracts.Common.IMountItem>;
				if (mountItemList != null) {
					FsBackup fsBackup = null;
					foreach (Capability.Contracts.Common.IMountItem mountItem in mountItemList) {
						foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
							try {
								fsBackup = row.DataBoundItem as FsBackup;
								if ((fsBackup != null) && (String.Equals(fsBackup.ObjectName, mountItem.ObjectId))) {
									fsBackup.MountOrUnmountInProgress = false;
								}
							} catch (Exception ex) {
								// A failing row is traced, and the walk goes on with the next row.
								Tm.TraceException(Tm.TraceFm, ex);
							}                    
						}
					}
				}
			}
		}

        /// <summary>
        /// The mount item list is built before the task is created, and building it marks the
        /// selected rows as unmounting right away.
        /// </summary>
        private void UnMount() {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                IFsContext context = new FsContext() { 
                    StandaloneMode = _oem.InStandaloneMode,
                    TraceFile = Settings.Default.FsTraceEnableDp ?
                        StringUtils.Quoted(Files.TraceFileFs) : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ?
                        Settings.Default.FsTraceFlags : null,
                    MountItemList = GetSelectedMountItemListAndMarkItemsAsUnmounting(),
                    ConfigFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemCfgFile,
                    TsmOptFile = IsARemoteComputer() ? String.Empty : Files.DpFileSystemOptFile
                };
                FsData fsData = new FsData() { 
                    Context = context,  
                    NodeInstanceId = MyComputerScopeNode.NodeInstanceId
                };
                WorkloadTask task = new WorkloadTask() {
                    Name = "DismountFsBackup",
                    MyData = fsData,
                    Description = Valmebex.Resources.Messages.FmString.DismountBackupDescription,
                    BackgroundWork = UnMountBackgroundWork,
                    UpdateUI = UnMountUpdateUI,
                    BackgroundWorkComplete = UnMountBackgroundWorkComplete,
                    SubmitToScheduleWizard = _runScheduled
                };
                // As in Mount, scheduled mode makes the command-only call before the task is
                // submitted.
                if (_runScheduled == true) {
					ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
					cmfs.TraceMMC = TraceCallback;
					context.GetCommandOnly = true;
					cmfs.UnmountFsBackup(context);
                }
                WorkloadTaskManager.SubmitTask(task);
                PopulateDisplay(false);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Builds one mount item per selected bound row and marks each row as unmounting. The grid
        /// is then refreshed so the new text shows at once.
        /// </summary>
        private List<Capability.Contracts.Common.IMountItem> GetSelectedMountItemListAndMarkItemsAsUnmounting ()
        {
            List<Capability.Contracts.Common.IMountItem> mountItemList = new List<Capability.Contracts.Common.IMountItem>();
            try {
                List<IFsBackup> backupItems = GetSelectedBackups();
                foreach (IFsBackup fsBackup in backupItems) {
                    Capability.Implementations.Common.MountItem item = new Capability.Implementations.Common.MountItem();
                    item.Name = fsBackup.MountedAs;
                    item.Value = fsBackup.VolumeName;
                    item.ObjectId = fsBackup.ObjectName;
                    mountItemList.Add(item);
					// MountedAs is overwritten with the Unmounting text only after item.Name has
					// copied the real mount point, so the unmount request still carries the
					// original path. Swapping these two steps would send the display text instead.
					fsBackup.MountedAs = Valmebex.Resources.Messages.FmString.Unmounting;
				}
                fileSystemRestoreItemDataGridView.Refresh();
            }
            catch (Exception ex) {
                // If reading the selection throws, the items built so far are returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return mountItemList;
        }

        // Background Work, runs in different thread
        public WorkloadTask UnMountBackgroundWork(WorkloadTask task) {
            // Same shape as MountBackgroundWork, ending in UnmountFsBackup.
            Tm.TraceEnter(Tm.TraceFm);
            try {
                ICapabilityManagerFileSystem cmfs =
                    CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;
                FsData fsData = task.MyData as FsData;
                IFsContext context = fsData.Context;
                if (context.TsmPwdCallbackFunc == null) {
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					context.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}
                cmfs.UnmountFsBackup(context);
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // User Interface Update for UnMount
        public void UnMountUpdateUI(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // Rebinds without resetting Position, as MountUpdateUI does.
                fileSystemRestoreItemBindingSource.DataSource = _listBackups;
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceReturn(Tm.TraceFm);
        }

        // Background Work Completed,
        public WorkloadTask UnMountBackgroundWorkComplete(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                // Clears the in-progress flags before the menus are rebuilt, as the mount
                // completion does.
                ClearMountOrUnmountInProgress(task);
                UpdateTaskStatusFields(task);
				UpdateActionMenus();
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region ContextStripMenus
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e) {
            try {
                bool showMenu = !RefreshInProgress();
                // With no current row nothing is added and Cancel is left as it came, so the
                // emptied menu does not open.
                if (fileSystemRestoreItemDataGridView.CurrentRow == null) {
                    showMenu = false;
                }
                // Cleared on every opening, so items from the previous selection never remain.
                contextMenuStrip1.Items.Clear();
                if (showMenu) {
                    ToolStripMenuItem restoreItem = new ToolStripMenuItem();
                    ToolStripMenuItem restoreIntoItem = new ToolStripMenuItem();
                    ToolStripMenuItem restorePitItem = new ToolStripMenuItem();
                    ToolStripMenuItem exploreItem = new ToolStripMenuItem();
                    ToolStripMenuItem deleteBackupItem = new ToolStripMenuItem();
                    ToolStripMenuItem mountBackupItem = new ToolStripMenuItem();
                    ToolStripMenuItem unmountBackupItem = new ToolStripMenuItem();

                    // Restore Into is added first, with a separator below it. The other items are
                    // added together after it.
                    restoreIntoItem.Name = "restoreIntoToolStripMenuItem";
                    restoreIntoItem.Text = FmString.RestoreInto;
                    restoreIntoItem.Click += new EventHandler(restoreIntoToolStripMenuItem_Click);
                    restoreIntoItem.Enabled = ShowRestoreIntoAction();
                    contextMenuStrip1.Items.Add(restoreIntoItem);
                    contextMenuStrip1.Items.Add(new ToolStripSeparator());

                    restoreItem.Name = "restoreToolStripMenuItem";
                    restoreItem.Text = FmString.Restore;
                    restoreItem.Click += new EventHandler(restoreToolStripMenuItem_Click);
                    // The enable rules match those of the action pane built in AddActionMenuItems.
                    restoreItem.Enabled = fileSystemRestoreItemDataGridView.SelectedRows.Count > 0 && SelectedItemsAreFromSameServer();

                    restorePitItem.Name = "restorePitToolStripMenuItem";
                    restorePitItem.Text = FmString.RestorePIT;
                    restorePitItem.Click += new EventHandler(restorePitToolStripMenuItem_Click);
                    restorePitItem.Enabled = fileSystemRestoreItemDataGridView.SelectedRows.Count > 0 && SelectedItemsAreFromSameServer();

                    exploreItem.Name = "exploreToolStripMenuItem";
                    exploreItem.Text = FmString.Explore;
                    exploreItem.Click += new EventHandler(exploreToolStripMenuItem_Click);
                    exploreItem.Enabled = enableActionButton_Explore();

                    deleteBackupItem.Name = "deleteBackupToolStripMenuItem";
                    deleteBackupItem.Text = FmString.DeleteBackup;
                    deleteBackupItem.Click += new EventHandler(deleteBackupToolStripMenuItem_Click);
                    deleteBackupItem.Enabled = fileSystemRestoreItemDataGridView.SelectedRows.Count > 0;

                    mountBackupItem.Name = "mountBackupToolStripMenuItem";
                    mountBackupItem.Text = FmString.MountBackup;
                    mountBackupItem.Click += new EventHandler(mountBackupToolStripMenuItem_Click);
                    mountBackupItem.Enabled = (fileSystemRestoreItemDataGridView.SelectedRows.Count == 1)
                        && CheckMountBackupSupport()
                        && !SelectedItemIsMounted()
                        && !SelectedItemIsMountingOrUnmounting();

                    unmountBackupItem.Name = "unmountBackupToolStripMenuItem";
                    unmountBackupItem.Text = FmString.UnmountBackup;
                    unmountBackupItem.Click += new EventHandler(unmountBackupToolStripMenuItem_Click);
                    unmountBackupItem.Enabled = enableActionButton_Unmount();

                    // Final menu order: Restore Into, separator, then Restore, point-in-time
                    // restore, Explore, Delete, Mount and Unmount.
                    contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                        restoreItem, restorePitItem, exploreItem, deleteBackupItem, mountBackupItem, unmountBackupItem });
                    // A ContextMenuStrip with no items opens with Cancel already true. The items
                    // were cleared above and only then refilled, so Cancel is reset here or the
                    // menu would not show.
                    e.Cancel = false;
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Each of these menu handlers goes through HandleAction, so an exception in the action is
        /// traced there.
        /// </summary>
        private void restoreToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("Restore");
        }

        private void restoreIntoToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("RestoreInto");
        }

        private void restorePitToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("RestorePIT");
        }

        private void deleteBackupToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("DeleteBackup");
        }

        private void exploreToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("Explore");
        }

        private void mountBackupToolStripMenuItem_Click(object sender, EventArgs e) {
            HandleAction("MountBackup");
        }

        /// <summary>
        /// Asks for a mount point and mounts the first selected row there. The row is marked as
        /// mounting before the task is built.
        /// </summary>
        private void MountBackup() {
            try {
                FormMount dialog = new FormMount();
                // Every mount text in the grid, lowercased, is handed to the dialog as a point
                // already in use.
                dialog.MountPointsInUse = GetMountPointsInUse();
				// For a remote node the dialog gets the node's credentials and computer name.
				if (MyComputerScopeNode != null && MyComputerScopeNode.IsLocalComputerNode == false) {
					dialog.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
					dialog.Computer = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
				}
                var result = dialog.ShowDialog();
                if ((DialogResult.OK == result) && (fileSystemRestoreItemDataGridView.SelectedRows.Count > 0)) {
                    // Only the first selected row is mounted. The Mount action is enabled only
                    // when exactly one row is selected.
                    DataGridViewRow row = fileSystemRestoreItemDataGridView.SelectedRows[0];
                    FsBackup backup = row.DataBoundItem as FsBackup;
                    // Nothing is mounted unless the row has a volume name and the dialog returned
                    // a mount point.
                    if ((backup != null) && (!string.IsNullOrEmpty(backup.VolumeName)) && (!string.IsNullOrEmpty(dialog.MountAsItem))) {
                        string mounting = dialog.MountAsItem;
                        // The row is marked as mounting before UpdateActionMenus runs. Mount is
                        // then disabled for this row because the in-progress flag is set, and
                        // Explore and Unmount stay disabled for the same reason.
                        backup.MountedAs = FmString.Mounting;
                        backup.MountOrUnmountInProgress = true;
						UpdateActionMenus();
                        // The arguments become the mount item's Name, Value and ObjectId and the
                        // context's FromServer: volume name, chosen mount point, object name and
                        // server.
                        Mount(backup.VolumeName, mounting, backup.ObjectName, backup.ServerName);
                    }
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Rows showing the Mounting or Unmounting text are included too, because that text is not
        /// empty.
        /// </summary>
        private List<string> GetMountPointsInUse() {
            List<string> mountPointList = new List<string>();
            try {
                IFsBackup fsBackup = null;
                foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
                    try {
                        fsBackup = row.DataBoundItem as IFsBackup;
                        if ((fsBackup != null) &&
                            (fsBackup.MountedAs != null) &&
                            (fsBackup.MountedAs.Length > 0)
                            ) {
                            // All rows are checked, hidden ones included. Mount points are
                            // lowercased, so "X:\" and "x:\" appear as the same entry.
                            mountPointList.Add(fsBackup.MountedAs.ToLowerInvariant());
                        }
                    }
                    catch (Exception ex) {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return mountPointList;
        }

        /// <summary>
        /// Calls UnMount directly, not through HandleAction. UnMount traces its own exceptions.
        /// </summary>
        private void unmountBackupToolStripMenuItem_Click(object sender, EventArgs e) {
            UnMount();
        }

        private void fileSystemRestoreItemDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            // Binding errors are traced, and the default error dialog is suppressed.
            e.ThrowException = false;
        }

        private void fileSystemRestoreItemDataGridView_MouseUp(object sender, MouseEventArgs e) {
            try {
                if (e.Button == MouseButtons.Right) {
                    // HitTest gives a RowIndex of -1 over headers or empty space, so such clicks
                    // change nothing.
                    DataGridView.HitTestInfo hitTest = this.fileSystemRestoreItemDataGridView.HitTest(e.X, e.Y);
                    // Right-clicking a row that is not selected makes it the only selection, so
                    // the menu acts on that row. Right-clicking inside an existing selection keeps
                    // it.
                    if (hitTest.RowIndex >= 0 && !fileSystemRestoreItemDataGridView.Rows[hitTest.RowIndex].Selected) {
                        fileSystemRestoreItemDataGridView.ClearSelection();
                        fileSystemRestoreItemDataGridView.Rows[hitTest.RowIndex].Selected = true;
                        // The menu items are rebuilt for the new selection.
                        contextMenuStrip1_Opening(sender, new System.ComponentModel.CancelEventArgs());
                    }
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        #endregion

        #region Keyboard Handler
        /// <summary>
        /// Runs for command keys while focus is in this control or a child. Only key-down messages
        /// are checked, so holding F5 repeats the refresh with each key-down message.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if ((msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_KEYDOWN) || (msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_SYSKEYDOWN))
            {
                // Only a plain F5 matches. With a modifier, keyData differs. The key is still
                // passed on to the base class.
                if (keyData == Keys.F5)
                {
                    HandleAction("Refresh");
                }
            }
            // This method does not mark F5 as handled itself; the base class decides the return
            // value.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Cancel Handling
        /// <summary>
        /// Cancels only the manager last registered through EnableCancel. With none registered it
        /// does nothing.
        /// </summary>
        public WorkloadTask CancelTaskHandler(WorkloadTask task) {
            Tm.TraceEnter(Tm.TraceFm);
            try {
                if (_cmfsCancel != null) {
                    _cmfsCancel.Cancel();
                }
            }
            catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Replaces any manager registered before.
        /// </summary>
        private void EnableCancel(ICapabilityManagerFileSystem cmfs) {
            Tm.TraceEnter(Tm.TraceFm);
            _cmfsCancel = cmfs;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// After this, CancelTaskHandler does nothing until EnableCancel runs again.
        /// </summary>
        private void DisableCancel() {
            Tm.TraceEnter(Tm.TraceFm);
            _cmfsCancel = null;
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #region Active Backups and All Backups
        /// <summary>
        /// The button text shows the current mode. Clicking while it reads all backups switches to
        /// active backups, and clicking in any other state switches to all.
        /// </summary>
        private void toolStripButtonShowBackups_Click(object sender, EventArgs e) {
            if (toolStripButtonShowBackups.Text == Valmebex.Resources.Messages.FmString.AllBackups) {
                try {
                    // Clearing CurrentCell first for the same reason as in
                    // HandleDisplayActiveOrAll: the row that holds the current cell cannot be
                    // hidden.
                    fileSystemRestoreItemDataGridView.CurrentCell = null;
                    foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
                        // Convert.ToString turns a null cell value into an empty string, so the
                        // null test passes and such rows stay visible. This compares with the
                        // literal Inactive, while HandleDisplayActiveOrAll uses FmString.Inactive.
                        string backupState = Convert.ToString(row.Cells["BackupState"].Value);
                        if ((backupState != null) && (backupState.StartsWith("Inactive"))) {
                            row.Visible = false;
                        }
                    }
                }
                catch (Exception ex) {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                // The caption and mode switch even if hiding threw part way through.
                toolStripButtonShowBackups.Text = FmString.ActiveBackups;
                toolStripStatusLabel.Text = GetStatusMessage();
                _showAllObjects = false;
            } else {
                // Set before the refresh, so PopulateDisplay puts All = true into the query.
                _showAllObjects = true;
                // The first switch to all backups re-queries with All set. After that, the rows
                // from that query are reused and only made visible again. Switching back to active
                // rows hides inactive ones on the client without a new query.
                if (!_backupQueryAllCached) {
                    HandleAction("Refresh");
                    // Set once the query has been submitted, not when it finishes.
                    _backupQueryAllCached = true;
                } else {
                    foreach (DataGridViewRow row in fileSystemRestoreItemDataGridView.Rows) {
                        // Shows every row again, including rows hidden by the active-only pass.
                        row.Visible = true;
                    }
                }
                toolStripButtonShowBackups.Text = FmString.AllBackups;
                toolStripStatusLabel.Text = GetStatusMessage();
            }
        }
        #endregion Active Cache and All Cache

        #region Workload Status Handler
        /// <summary>
        /// The task manager reports progress through this observer. Name, state and messages go to
        /// the three task labels, and completion blanks them.
        /// </summary>
        void SetupStatusHandler() {
            IncomingStatusObserver = new FmObserver<Valmebex.Tasks.WorkloadTaskProgressInformation>();
            IncomingStatusObserver.OnCompletionHandler = StatusOnCompletionHandler;
            IncomingStatusObserver.OnNextHandler = StatusOnNextHandler;
            IncomingStatusObserver.OnErrorHandler = StatusOnErrorActionHandler;
        }       
        /// <summary>
        /// Each label change fires that label's TextChanged handler, which sets its border and, for
        /// the name label, the progress bar.
        /// </summary>
        void StatusOnNextHandler(Valmebex.Tasks.WorkloadTaskProgressInformation value) {
            try {
                toolStripTaskStatusLabelName.Text = value.Name;
                toolStripTaskStatusLabelState.Text = value.State;
                toolStripTaskStatusLabelMessages.Text = value.Messages;
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Sets the three task labels together. The progress bar follows through the name label's
        /// VisibleChanged handler.
        /// </summary>
        public void HandleStatusLabelVisibility(bool value) {
            try {
				toolStripTaskStatusLabelName.Visible = value;
				toolStripTaskStatusLabelState.Visible = value;
				toolStripTaskStatusLabelMessages.Visible = value;
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        /// <summary>
        /// Blanking the name label hides the progress bar through its TextChanged handler.
        /// </summary>
        void StatusOnCompletionHandler() {
            try {
                toolStripTaskStatusLabelName.Text = string.Empty;
                toolStripTaskStatusLabelState.Text = string.Empty;
                toolStripTaskStatusLabelMessages.Text = string.Empty;
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        /// <summary>
        /// Shows the full exception text. A null exception leaves the label unchanged.
        /// </summary>
        void StatusOnErrorActionHandler(Exception ex) {
            if (ex != null) {
                toolStripTaskStatusLabelMessages.Text = ex.ToString();
            }
        }

        private void toolStripTaskStatusLabelName_TextChanged(object sender, EventArgs e) {
            try {
                // The progress bar shows only while the task name label is both visible and
                // non-blank.
                if (toolStripTaskStatusLabelName.Visible) {
                    if (String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text)) {
                        toolStripTaskProgressBar.Visible = false;
                    } else {
                        toolStripTaskProgressBar.Visible = true;
                    }
                } else {
                    toolStripTaskProgressBar.Visible = false;
                }
                // The name label gets a left sunken border only when the main status label also
                // has text, which sets the two apart. Otherwise it is drawn flat.
                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text)) {
                    if (!String.IsNullOrWhiteSpace(toolStripStatusLabel.Text)) {
                        toolStripTaskStatusLabelName.BorderStyle = _borderStyle;
                        toolStripTaskStatusLabelName.BorderSides = _borderSides;
                    } else {
                        toolStripTaskStatusLabelName.BorderStyle = _borderStyleFlat;
                        toolStripTaskStatusLabelName.BorderSides = _borderSidesNone;
                    }
                } else {
                    toolStripTaskStatusLabelName.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelName.BorderSides = _borderSidesNone;
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Same progress bar rule as the TextChanged handler, so showing or hiding the name label
        /// also updates the bar.
        /// </summary>
        private void toolStripTaskStatusLabelName_VisibleChanged(object sender, EventArgs e) {
            try {
                if (toolStripTaskStatusLabelName.Visible) {
                    if (String.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text)) {
                        toolStripTaskProgressBar.Visible = false;
                    } else {
                        toolStripTaskProgressBar.Visible = true;
                    }
                } else {
                    toolStripTaskProgressBar.Visible = false;
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Sets the border only: a sunken left border when there is text, and flat with no sides
        /// when there is none.
        /// </summary>
        private void toolStripTaskStatusLabelState_TextChanged(object sender, EventArgs e) {
            try {
                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelState.Text)) {
                    toolStripTaskStatusLabelState.BorderStyle = _borderStyle;
                    toolStripTaskStatusLabelState.BorderSides = _borderSides;
               } else {
                    toolStripTaskStatusLabelState.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelState.BorderSides = _borderSidesNone;
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Same border rule as the state label, applied to the messages label.
        /// </summary>
        private void toolStripTaskStatusLabelMessages_TextChanged(object sender, EventArgs e) {
            try {
                if (!String.IsNullOrWhiteSpace(toolStripTaskStatusLabelMessages.Text)) {
                    toolStripTaskStatusLabelMessages.BorderStyle = _borderStyle;
                    toolStripTaskStatusLabelMessages.BorderSides = _borderSides;
                } else {
                    toolStripTaskStatusLabelMessages.BorderStyle = _borderStyleFlat;
                    toolStripTaskStatusLabelMessages.BorderSides = _borderSidesNone;
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Container that owns the binding source and the context menu, which are created with it.
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// The designer binds it to the FsBackup type, which gives the grid an empty typed list.
        /// Code later sets DataSource to the placeholder or query lists.
        /// </summary>
        private System.Windows.Forms.BindingSource fileSystemRestoreItemBindingSource;
        private System.Windows.Forms.SplitContainer splitContainerFsRestoreFilter;
        private UserFilterControl userFilterControl1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButtonFilterOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowRestoreOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.SplitContainer splitContainerFsRestoreOptions;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolStrip toolStripRefreshOptions;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        /// <summary>
        /// Read-only, so users cannot type into it. The paired From button carries it in its Tag.
        /// </summary>
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxFrom;
        private System.Windows.Forms.ToolStripButton toolStripButtonFrom;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxTo;
        private System.Windows.Forms.ToolStripButton toolStripButtonTo;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonSelectAll;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefreshOptions;
        private System.Windows.Forms.PropertyGrid propertyGridFsRestoreOptions;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRefresh;
        private System.Windows.Forms.ToolStripMenuItem automaticRefreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualRefreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorRefreshOptions;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRunMode;
        private System.Windows.Forms.ToolStripMenuItem runInteractivelyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runScheduledToolStripMenuItem;
        /// <summary>
        /// Set as this control's ContextMenuStrip. Its Opening handler rebuilds the items every
        /// time it opens.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSearch;
        /// <summary>
        /// Read-only with full-row selection, no user-added or user-deleted rows, and
        /// AutoGenerateColumns off, so only the designer's thirteen columns show.
        /// </summary>
        private System.Windows.Forms.DataGridView fileSystemRestoreItemDataGridView;
        private System.Windows.Forms.StatusStrip statusStrip1;
        /// <summary>
        /// Holds the displayed, total and selected counts, and texts such as Searching.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowBackups;
        /// <summary>
        /// Springs to fill the free width of the status strip.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelMessages;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelState;
        private System.Windows.Forms.ToolStripProgressBar toolStripTaskProgressBar;
        /// <summary>
        /// The first column, which is why Cells[0] reads the volume name.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn VolumeName;
        /// <summary>
        /// Its column Name lets Cells["RestoreInto"] find it when Restore Into writes the chosen
        /// location.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn RestoreInto;
        /// <summary>
        /// Bound to MgmtClass.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn MountedAs;
        /// <summary>
        /// Looked up by name as Cells["BackupState"] in the show-backups handler.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn BackupState;
        private System.Windows.Forms.DataGridViewTextBoxColumn BackupLocation;
        private System.Windows.Forms.DataGridViewTextBoxColumn BackupDate;
        /// <summary>
        /// Bound to BackupSize.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn InstantRestorable;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServerName;
        private System.Windows.Forms.DataGridViewTextBoxColumn CompressionStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn EncryptionStatus;
        /// <summary>
        /// Fills the remaining width of the grid.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn DeduplicationStatus;

        /// <summary>
        /// Disposes the container holding the binding source and context menu, then lets the base
        /// class dispose the control and its children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, suspends layout while nesting them, applies the localized
        /// resources for this type, wires their events and then resumes layout. panel1 holds
        /// toolStrip2 and panel2, and panel2 holds the options splitter, whose first panel is the
        /// filter splitter and whose second is the property grid. The filter splitter holds the
        /// filter control in its first panel, and panel3, the refresh options strip and toolStrip1
        /// in its second. panel3 holds the grid and the status strip.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserFileSystemRestore));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainerFsRestoreOptions = new System.Windows.Forms.SplitContainer();
            this.splitContainerFsRestoreFilter = new System.Windows.Forms.SplitContainer();
            this.userFilterControl1 = new Valmebex.Ux.Workloads.Common.Forms.UserFilterControl();
            this.panel3 = new System.Windows.Forms.Panel();
            this.fileSystemRestoreItemDataGridView = new System.Windows.Forms.DataGridView();
            this.fileSystemRestoreItemBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelName = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelMessages = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripRefreshOptions = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxFrom = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonFrom = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxTo = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonTo = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButtonRefresh = new System.Windows.Forms.ToolStripDropDownButton();
            this.automaticRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonClearAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowBackups = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRefreshOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorRefreshOptions = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelSearch = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            this.propertyGridFsRestoreOptions = new System.Windows.Forms.PropertyGrid();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonFilterOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonShowRestoreOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButtonRunMode = new System.Windows.Forms.ToolStripDropDownButton();
            this.runInteractivelyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runScheduledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.VolumeName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RestoreInto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MountedAs = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BackupState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BackupLocation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BackupDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.InstantRestorable = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ServerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CompressionStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EncryptionStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DeduplicationStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsRestoreOptions)).BeginInit();
            this.splitContainerFsRestoreOptions.Panel1.SuspendLayout();
            this.splitContainerFsRestoreOptions.Panel2.SuspendLayout();
            this.splitContainerFsRestoreOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsRestoreFilter)).BeginInit();
            this.splitContainerFsRestoreFilter.Panel1.SuspendLayout();
            this.splitContainerFsRestoreFilter.Panel2.SuspendLayout();
            this.splitContainerFsRestoreFilter.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemRestoreItemDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemRestoreItemBindingSource)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.toolStripRefreshOptions.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.toolStrip2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.splitContainerFsRestoreOptions);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // splitContainerFsRestoreOptions
            // 
            resources.ApplyResources(this.splitContainerFsRestoreOptions, "splitContainerFsRestoreOptions");
            this.splitContainerFsRestoreOptions.Name = "splitContainerFsRestoreOptions";
            this.splitContainerFsRestoreOptions.Panel1.Controls.Add(this.splitContainerFsRestoreFilter);
            this.splitContainerFsRestoreOptions.Panel2.Controls.Add(this.propertyGridFsRestoreOptions);
            // 
            // splitContainerFsRestoreFilter
            // 
            resources.ApplyResources(this.splitContainerFsRestoreFilter, "splitContainerFsRestoreFilter");
            this.splitContainerFsRestoreFilter.Name = "splitContainerFsRestoreFilter";
            this.splitContainerFsRestoreFilter.Panel1.Controls.Add(this.userFilterControl1);
            this.splitContainerFsRestoreFilter.Panel2.Controls.Add(this.panel3);
            this.splitContainerFsRestoreFilter.Panel2.Controls.Add(this.toolStripRefreshOptions);
            this.splitContainerFsRestoreFilter.Panel2.Controls.Add(this.toolStrip1);
            // 
            // userFilterControl1
            // 
            this.userFilterControl1.ApplyFilterCallback = null;
            this.userFilterControl1.ClearFilterCallback = null;
            this.userFilterControl1.ColumnChoices = null;
            this.userFilterControl1.DisplayFilterFileOptions = false;
            resources.ApplyResources(this.userFilterControl1, "userFilterControl1");
            this.userFilterControl1.FilterIdentifier = null;
            this.userFilterControl1.FilterRules = null;
            this.userFilterControl1.FilterVersion = null;
            this.userFilterControl1.Name = "userFilterControl1";
            this.userFilterControl1.TypeOperators = null;
            this.userFilterControl1.ValidateFilterCallback = null;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.fileSystemRestoreItemDataGridView);
            this.panel3.Controls.Add(this.statusStrip1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // fileSystemRestoreItemDataGridView
            // 
            this.fileSystemRestoreItemDataGridView.AllowUserToAddRows = false;
            this.fileSystemRestoreItemDataGridView.AllowUserToDeleteRows = false;
            this.fileSystemRestoreItemDataGridView.AllowUserToResizeRows = false;
            this.fileSystemRestoreItemDataGridView.AutoGenerateColumns = false;
            this.fileSystemRestoreItemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.fileSystemRestoreItemDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.fileSystemRestoreItemDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.fileSystemRestoreItemDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.VolumeName,
            this.RestoreInto,
            this.dataGridViewTextBoxColumn6,
            this.MountedAs,
            this.BackupState,
            this.BackupLocation,
            this.BackupDate,
            this.dataGridViewTextBoxColumn10,
            this.InstantRestorable,
            this.ServerName,
            this.CompressionStatus,
            this.EncryptionStatus,
            this.DeduplicationStatus});
            this.fileSystemRestoreItemDataGridView.DataSource = this.fileSystemRestoreItemBindingSource;
            resources.ApplyResources(this.fileSystemRestoreItemDataGridView, "fileSystemRestoreItemDataGridView");
            this.fileSystemRestoreItemDataGridView.Name = "fileSystemRestoreItemDataGridView";
            this.fileSystemRestoreItemDataGridView.ReadOnly = true;
            this.fileSystemRestoreItemDataGridView.RowHeadersVisible = false;
            this.fileSystemRestoreItemDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.fileSystemRestoreItemDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fileSystemRestoreItemDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.fileSystemRestoreItemDataGridView_DataError);
            this.fileSystemRestoreItemDataGridView.SelectionChanged += new System.EventHandler(this.fileSystemRestoreItemDataGridView_SelectionChanged);
            this.fileSystemRestoreItemDataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.fileSystemRestoreItemDataGridView_MouseUp);
            // 
            // fileSystemRestoreItemBindingSource
            // 
            this.fileSystemRestoreItemBindingSource.DataSource = typeof(Capability.Implementations.FileSystem.FsBackup);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripTaskStatusLabelName,
            this.toolStripTaskStatusLabelState,
            this.toolStripTaskStatusLabelMessages,
            this.toolStripTaskProgressBar});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // toolStripTaskStatusLabelName
            // 
            this.toolStripTaskStatusLabelName.Name = "toolStripTaskStatusLabelName";
            resources.ApplyResources(this.toolStripTaskStatusLabelName, "toolStripTaskStatusLabelName");
            this.toolStripTaskStatusLabelName.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelName_TextChanged);
            this.toolStripTaskStatusLabelName.VisibleChanged += new System.EventHandler(this.toolStripTaskStatusLabelName_VisibleChanged);
            // 
            // toolStripTaskStatusLabelState
            // 
            this.toolStripTaskStatusLabelState.Name = "toolStripTaskStatusLabelState";
            resources.ApplyResources(this.toolStripTaskStatusLabelState, "toolStripTaskStatusLabelState");
            this.toolStripTaskStatusLabelState.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelState_TextChanged);
            // 
            // toolStripTaskStatusLabelMessages
            // 
            this.toolStripTaskStatusLabelMessages.Name = "toolStripTaskStatusLabelMessages";
            resources.ApplyResources(this.toolStripTaskStatusLabelMessages, "toolStripTaskStatusLabelMessages");
            this.toolStripTaskStatusLabelMessages.Spring = true;
            this.toolStripTaskStatusLabelMessages.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelMessages_TextChanged);
            // 
            // toolStripTaskProgressBar
            // 
            this.toolStripTaskProgressBar.Name = "toolStripTaskProgressBar";
            resources.ApplyResources(this.toolStripTaskProgressBar, "toolStripTaskProgressBar");
            // 
            // toolStripRefreshOptions
            // 
            this.toolStripRefreshOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripTextBox1,
            this.toolStripLabel2,
            this.toolStripTextBoxFrom,
            this.toolStripButtonFrom,
            this.toolStripLabel3,
            this.toolStripTextBoxTo,
            this.toolStripButtonTo,
            this.toolStripDropDownButtonRefresh});
            resources.ApplyResources(this.toolStripRefreshOptions, "toolStripRefreshOptions");
            this.toolStripRefreshOptions.Name = "toolStripRefreshOptions";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripTextBox1
            // 
            resources.ApplyResources(this.toolStripTextBox1, "toolStripTextBox1");
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            // 
            // toolStripTextBoxFrom
            // 
            this.toolStripTextBoxFrom.Name = "toolStripTextBoxFrom";
            this.toolStripTextBoxFrom.ReadOnly = true;
            resources.ApplyResources(this.toolStripTextBoxFrom, "toolStripTextBoxFrom");
            // 
            // toolStripButtonFrom
            // 
            this.toolStripButtonFrom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonFrom, "toolStripButtonFrom");
            this.toolStripButtonFrom.Name = "toolStripButtonFrom";
            this.toolStripButtonFrom.Click += new System.EventHandler(this.toolStripButtonFrom_Click);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            resources.ApplyResources(this.toolStripLabel3, "toolStripLabel3");
            // 
            // toolStripTextBoxTo
            // 
            this.toolStripTextBoxTo.Name = "toolStripTextBoxTo";
            this.toolStripTextBoxTo.ReadOnly = true;
            resources.ApplyResources(this.toolStripTextBoxTo, "toolStripTextBoxTo");
            // 
            // toolStripButtonTo
            // 
            this.toolStripButtonTo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonTo, "toolStripButtonTo");
            this.toolStripButtonTo.Name = "toolStripButtonTo";
            this.toolStripButtonTo.Click += new System.EventHandler(this.toolStripButtonTo_Click);
            // 
            // toolStripDropDownButtonRefresh
            // 
            this.toolStripDropDownButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonRefresh.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.automaticRefreshToolStripMenuItem,
            this.manualRefreshToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButtonRefresh, "toolStripDropDownButtonRefresh");
            this.toolStripDropDownButtonRefresh.Name = "toolStripDropDownButtonRefresh";
            this.toolStripDropDownButtonRefresh.DropDownOpened += new System.EventHandler(this.toolStripDropDownButtonRefresh_DropDownOpened);
            this.toolStripDropDownButtonRefresh.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButtonRefresh_DropDownItemClicked);
            // 
            // automaticRefreshToolStripMenuItem
            // 
            this.automaticRefreshToolStripMenuItem.Name = "automaticRefreshToolStripMenuItem";
            resources.ApplyResources(this.automaticRefreshToolStripMenuItem, "automaticRefreshToolStripMenuItem");
            this.automaticRefreshToolStripMenuItem.Click += new System.EventHandler(this.automaticRefreshToolStripMenuItem_Click);
            // 
            // manualRefreshToolStripMenuItem
            // 
            this.manualRefreshToolStripMenuItem.Name = "manualRefreshToolStripMenuItem";
            resources.ApplyResources(this.manualRefreshToolStripMenuItem, "manualRefreshToolStripMenuItem");
            this.manualRefreshToolStripMenuItem.Click += new System.EventHandler(this.manualRefreshToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSelectAll,
            this.toolStripButtonClearAll,
            this.toolStripSeparator5,
            this.toolStripButtonRefresh,
            this.toolStripButtonShowBackups,
            this.toolStripButtonRefreshOptions,
            this.toolStripSeparatorRefreshOptions,
            this.toolStripSeparator1,
            this.toolStripLabelSearch,
            this.toolStripTextBoxSearch});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonSelectAll
            // 
            resources.ApplyResources(this.toolStripButtonSelectAll, "toolStripButtonSelectAll");
            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Click += new System.EventHandler(this.toolStripButtonSelectAll_Click);
            // 
            // toolStripButtonClearAll
            // 
            resources.ApplyResources(this.toolStripButtonClearAll, "toolStripButtonClearAll");
            this.toolStripButtonClearAll.Name = "toolStripButtonClearAll";
            this.toolStripButtonClearAll.Click += new System.EventHandler(this.toolStripButtonClearAll_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripButtonRefresh
            // 
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // toolStripButtonShowBackups
            // 
            resources.ApplyResources(this.toolStripButtonShowBackups, "toolStripButtonShowBackups");
            this.toolStripButtonShowBackups.Name = "toolStripButtonShowBackups";
            this.toolStripButtonShowBackups.Click += new System.EventHandler(this.toolStripButtonShowBackups_Click);
            // 
            // toolStripButtonRefreshOptions
            // 
            resources.ApplyResources(this.toolStripButtonRefreshOptions, "toolStripButtonRefreshOptions");
            this.toolStripButtonRefreshOptions.Name = "toolStripButtonRefreshOptions";
            this.toolStripButtonRefreshOptions.Click += new System.EventHandler(this.toolStripButtonRefreshOptions_Click);
            // 
            // toolStripSeparatorRefreshOptions
            // 
            this.toolStripSeparatorRefreshOptions.Name = "toolStripSeparatorRefreshOptions";
            resources.ApplyResources(this.toolStripSeparatorRefreshOptions, "toolStripSeparatorRefreshOptions");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripLabelSearch
            // 
            this.toolStripLabelSearch.Name = "toolStripLabelSearch";
            resources.ApplyResources(this.toolStripLabelSearch, "toolStripLabelSearch");
            // 
            // toolStripTextBoxSearch
            // 
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            resources.ApplyResources(this.toolStripTextBoxSearch, "toolStripTextBoxSearch");
            this.toolStripTextBoxSearch.TextChanged += new System.EventHandler(this.toolStripTextBoxSearch_TextChanged);
            // 
            // propertyGridFsRestoreOptions
            // 
            resources.ApplyResources(this.propertyGridFsRestoreOptions, "propertyGridFsRestoreOptions");
            this.propertyGridFsRestoreOptions.Name = "propertyGridFsRestoreOptions";
            this.propertyGridFsRestoreOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFilterOptions,
            this.toolStripSeparator4,
            this.toolStripButtonShowRestoreOptions,
            this.toolStripSeparator3,
            this.toolStripDropDownButtonRunMode});
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripButtonFilterOptions
            // 
            resources.ApplyResources(this.toolStripButtonFilterOptions, "toolStripButtonFilterOptions");
            this.toolStripButtonFilterOptions.Name = "toolStripButtonFilterOptions";
            this.toolStripButtonFilterOptions.Click += new System.EventHandler(this.toolStripButtonFilterOptions_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButtonShowRestoreOptions
            // 
            resources.ApplyResources(this.toolStripButtonShowRestoreOptions, "toolStripButtonShowRestoreOptions");
            this.toolStripButtonShowRestoreOptions.Name = "toolStripButtonShowRestoreOptions";
            this.toolStripButtonShowRestoreOptions.Click += new System.EventHandler(this.toolStripButtonShowRestoreOptions_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripDropDownButtonRunMode
            // 
            this.toolStripDropDownButtonRunMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonRunMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runInteractivelyToolStripMenuItem,
            this.runScheduledToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButtonRunMode, "toolStripDropDownButtonRunMode");
            this.toolStripDropDownButtonRunMode.Name = "toolStripDropDownButtonRunMode";
            this.toolStripDropDownButtonRunMode.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButtonRunMode_DropDownItemClicked);
            // 
            // runInteractivelyToolStripMenuItem
            // 
            this.runInteractivelyToolStripMenuItem.Name = "runInteractivelyToolStripMenuItem";
            resources.ApplyResources(this.runInteractivelyToolStripMenuItem, "runInteractivelyToolStripMenuItem");
            this.runInteractivelyToolStripMenuItem.Click += new System.EventHandler(this.runInteractivelyToolStripMenuItem_Click);
            // 
            // runScheduledToolStripMenuItem
            // 
            this.runScheduledToolStripMenuItem.Name = "runScheduledToolStripMenuItem";
            resources.ApplyResources(this.runScheduledToolStripMenuItem, "runScheduledToolStripMenuItem");
            this.runScheduledToolStripMenuItem.Click += new System.EventHandler(this.runScheduledToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // VolumeName
            // 
            this.VolumeName.DataPropertyName = "VolumeName";
            resources.ApplyResources(this.VolumeName, "VolumeName");
            this.VolumeName.Name = "VolumeName";
            this.VolumeName.ReadOnly = true;
            // 
            // RestoreInto
            // 
            this.RestoreInto.DataPropertyName = "RestoreInto";
            resources.ApplyResources(this.RestoreInto, "RestoreInto");
            this.RestoreInto.Name = "RestoreInto";
            this.RestoreInto.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.DataPropertyName = "MgmtClass";
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            // 
            // MountedAs
            // 
            this.MountedAs.DataPropertyName = "MountedAs";
            resources.ApplyResources(this.MountedAs, "MountedAs");
            this.MountedAs.Name = "MountedAs";
            this.MountedAs.ReadOnly = true;
            this.MountedAs.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.MountedAs.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BackupState
            // 
            this.BackupState.DataPropertyName = "BackupState";
            resources.ApplyResources(this.BackupState, "BackupState");
            this.BackupState.Name = "BackupState";
            this.BackupState.ReadOnly = true;
            // 
            // BackupLocation
            // 
            this.BackupLocation.DataPropertyName = "BackupLocation";
            resources.ApplyResources(this.BackupLocation, "BackupLocation");
            this.BackupLocation.Name = "BackupLocation";
            this.BackupLocation.ReadOnly = true;
            this.BackupLocation.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.BackupLocation.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BackupDate
            // 
            this.BackupDate.DataPropertyName = "BackupDate";
            resources.ApplyResources(this.BackupDate, "BackupDate");
            this.BackupDate.Name = "BackupDate";
            this.BackupDate.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn10
            // 
            this.dataGridViewTextBoxColumn10.DataPropertyName = "BackupSize";
            resources.ApplyResources(this.dataGridViewTextBoxColumn10, "dataGridViewTextBoxColumn10");
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            this.dataGridViewTextBoxColumn10.ReadOnly = true;
            // 
            // InstantRestorable
            // 
            this.InstantRestorable.DataPropertyName = "InstantRestorable";
            resources.ApplyResources(this.InstantRestorable, "InstantRestorable");
            this.InstantRestorable.Name = "InstantRestorable";
            this.InstantRestorable.ReadOnly = true;
            this.InstantRestorable.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.InstantRestorable.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ServerName
            // 
            this.ServerName.DataPropertyName = "ServerName";
            resources.ApplyResources(this.ServerName, "ServerName");
            this.ServerName.Name = "ServerName";
            this.ServerName.ReadOnly = true;
            // 
            // CompressionStatus
            // 
            this.CompressionStatus.DataPropertyName = "CompressionStatus";
            resources.ApplyResources(this.CompressionStatus, "CompressionStatus");
            this.CompressionStatus.Name = "CompressionStatus";
            this.CompressionStatus.ReadOnly = true;
            // 
            // EncryptionStatus
            // 
            this.EncryptionStatus.DataPropertyName = "EncryptionStatus";
            resources.ApplyResources(this.EncryptionStatus, "EncryptionStatus");
            this.EncryptionStatus.Name = "EncryptionStatus";
            this.EncryptionStatus.ReadOnly = true;
            // 
            // DeduplicationStatus
            // 
            this.DeduplicationStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DeduplicationStatus.DataPropertyName = "DeduplicationStatus";
            resources.ApplyResources(this.DeduplicationStatus, "DeduplicationStatus");
            this.DeduplicationStatus.Name = "DeduplicationStatus";
            this.DeduplicationStatus.ReadOnly = true;
            // 
            // UserFileSystemRestore
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.panel1);
            this.Name = "UserFileSystemRestore";
            this.Load += new System.EventHandler(this.UserFileSystemRestore_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.splitContainerFsRestoreOptions.Panel1.ResumeLayout(false);
            this.splitContainerFsRestoreOptions.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsRestoreOptions)).EndInit();
            this.splitContainerFsRestoreOptions.ResumeLayout(false);
            this.splitContainerFsRestoreFilter.Panel1.ResumeLayout(false);
            this.splitContainerFsRestoreFilter.Panel2.ResumeLayout(false);
            this.splitContainerFsRestoreFilter.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsRestoreFilter)).EndInit();
            this.splitContainerFsRestoreFilter.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemRestoreItemDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemRestoreItemBindingSource)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStripRefreshOptions.ResumeLayout(false);
            this.toolStripRefreshOptions.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
