using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;

using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;

using Dp.Client;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Ux.Workloads.FileSystem.Objects;
using Valmebex.Ux.Views;
using Valmebex.Oem;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
   /// <summary>
   /// Inherits UserControl. The host calls Initialize with the workload host and the form view, and
   /// calls HandleAction when the user picks an action-pane item. Until Initialize has supplied the
   /// view, every scope-node lookup in this class returns null.
   /// </summary>
   public class UserFileSystemBackup : UserControl
   {
      /// <summary>
      /// The form view that owns this control. It supplies the scope node and the SelectionData
      /// whose action-pane items UpdateActionMenus rebuilds.
      /// </summary>
      private SelectableItemsFormView _selectableItemsFormsView;
      private WorkloadHostControl _workloadHostControl;
      /// <summary>
      /// The volumes from the last refresh that returned a list. It stays null until then, and a
      /// refresh whose ComponentList is null leaves the previous list in place. The grid's filter
      /// rules and search text are applied to this list, not to the grid.
      /// </summary>
      private FmBindingList<IFsComponent> _listComponents;
      /// <summary>
      /// Built by InitializeOptionsAsync and shown in the property grid. FullSnapshotToLocal reads
      /// the pre and post snapshot commands and Offload from it, so it is null until the options
      /// have loaded.
      /// </summary>
      private FsBackupOptions _fsBackupOptions;
      /// <summary>
      /// Set only by the Run Interactively and Run Scheduled menu items. When true, a backup
      /// context is first passed once with GetCommandOnly set, and the task is flagged for the
      /// schedule wizard.
      /// </summary>
      private bool _runScheduled;

      /// <summary>
      /// Returns null until Initialize has supplied the form view. Otherwise it casts the view's
      /// scope node to FmScopeNode.
      /// </summary>
      public FmScopeNode MyScopeNode
      {
         get { 
            if (null != _selectableItemsFormsView)
            {
               return (FmScopeNode)_selectableItemsFormsView.ScopeNode;
            }
            return null;
         }
      }
      /// <summary>
      /// The computer-level scope node above this view's node. It is null whenever MyScopeNode is
      /// null, and IsARemoteComputer treats a null node as the local computer.
      /// </summary>
      public FmScopeNode MyComputerScopeNode
      {
         get {
            if (null != MyScopeNode)
            {
               return ScopeNodeManager.GetComputerScopeNode(MyScopeNode);
            }
            return null;
         }            
      }

      /// <summary>
      /// The cast throws InvalidCastException if the view is not a SelectableItemsFormView. Call
      /// this before the control loads, because Load reaches OnShow, which needs the computer scope
      /// node.
      /// </summary>
      public void Initialize(WorkloadHostControl host, FormView view)
      {
         _workloadHostControl = host;
         _selectableItemsFormsView = (SelectableItemsFormView)view;
      }

      /// <summary>
      /// Does nothing unless it is called with loading set or after Load has set _loaded. An
      /// external call made before the first load therefore has no effect.
      /// </summary>
      public async Task OnShow(bool loading = false)
      {
         Tm.TraceEnter(Tm.TraceFm);

         if ((true == loading) || (true == _loaded))
         {
            IComputer icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
            if (null == _oem)
            {
               // The OEM layer is created once, with the first computer found, and is reused on
               // every later show. RefreshAsync below still runs each time.
               _oem = new OemLayer(icomputer);
            }
            await _oem.RefreshAsync();
            // Copies the refreshed OEM flags onto the IComputer and registers it again with
            // ComputerManager. Action menus are rebuilt afterwards so they reflect the new FCM
            // connection and licence state.
            icomputer.OemDpVmwLicenseInstalled = _oem.DpVmwLicenseInstalled;
            icomputer.OemIsConnectedToFcmServer = _oem.IsConnectedToFcmServer;
            icomputer.OemVisibility = _oem.Visibility.ToString();
            ComputerManager.AddIComputer(icomputer);
            UpdateActionMenus();
         }

         Tm.TraceReturn(Tm.TraceFm);
      }

      /// <summary>
      /// Delays the search. Each keystroke restarts it, and only its first tick, 500 ms after
      /// typing stops, applies the search text.
      /// </summary>
      private Timer _textEntryTimer = new Timer();
      /// <summary>
      /// Holds "TSM", "Local" or "Both" in any letter case, for example "LOCAL" from
      /// InitializeOptionsAsync or "Local" from the click handlers. Every comparison against it
      /// ignores case, so both forms match.
      /// </summary>
      private string _backupDestination = "";
      /// <summary>
      /// Every assignment in this class sets it to "VSS". It is shown as the backup-method group
      /// title and check mark.
      /// </summary>
      private string _backupMethod = "";
      /// <summary>
      /// The status-label handlers give a label this sunken left border when it has text, and
      /// switch to the flat style with no sides when its text is empty.
      /// </summary>
      ToolStripStatusLabelBorderSides _borderSides = ToolStripStatusLabelBorderSides.Left;
      private System.Windows.Forms.Border3DStyle _borderStyle = Border3DStyle.SunkenOuter;
      private System.Windows.Forms.Border3DStyle _borderStyleFlat = Border3DStyle.Flat;

      /// <summary>
      /// InitializeComponent must run first, because it creates userFilterControl1 and every other
      /// control used here. SetupStatusHandler then makes IncomingStatusObserver non-null from
      /// construction onward.
      /// </summary>
      [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
      public UserFileSystemBackup()
      {
         InitializeComponent();

         userFilterControl1.DisplayFilterFileOptions = true;

         SetupStatusHandler();
      }

      /// <summary>
      /// Because this handler is async void, an exception it does not catch is raised on the UI
      /// synchronization context rather than returned to a caller.
      /// </summary>
      private async void UserFileSystemBackup_Load(object sender, EventArgs e)
      {
         // Both side panels start hidden: the filter panel and the backup-options property grid.
         // Their toolbar buttons start with the "show" captions.
         splitContainerFsBackupFilter.Panel1Collapsed = true;
         splitContainerFsBackupOptions.Panel2Collapsed = true;
         toolStripButtonShowBackupOptions.Text = FmString.ShowBackupOptions;
         toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
         toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;
         toolStripRefreshOptions.Visible = false;

         toolStripDropDownButtonRunMode.Text = _runScheduled ? FmString.RunScheduled : FmString.RunInteractively;
         toolStripDropDownButtonRunMode.Tag = 0;

         // The refresh drop-down caption reflects the saved setting. Changing that setting later
         // has no effect on this load, because the setting is read only here.
         toolStripDropDownButtonRefresh.Text = Settings.Default.FsDisableAutoRefresh ? FmString.ManualRefreshShortcut : FmString.AutomaticRefreshShortcut;

         toolStripTaskStatusLabelName.Visible = false;
         toolStripTaskStatusLabelMessages.Visible = false;
         toolStripTaskStatusLabelState.Visible = false;
         // The task labels and the marquee bar stay hidden until status events arrive. The
         // name-label handlers below then keep the bar visible only while a task name is shown.
         toolStripTaskProgressBar.Visible = false;
         toolStripTaskProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
         toolStripTaskProgressBar.Step = 10;

         toolStripButtonRefreshOptions.Visible = false;
         toolStripSeparatorRefreshOptions.Visible = false;

         // OnShow runs with loading set, because _loaded is still false at this point. It creates
         // _oem, which AddActionMenuItems, InStandaloneMode and the context menu all read.
         await this.OnShow(true);

         // The filter callbacks are installed before the first refresh. A filter applied once the
         // list arrives therefore reaches _listComponents.
         InitializeFilterSettings();

         // With automatic refresh off, the grid stays empty until the user clicks Refresh or
         // presses F5.
         if (!Settings.Default.FsDisableAutoRefresh)
         {
            PopulateDisplay(true);
         }

         _textEntryTimer.Interval = 500;
         _textEntryTimer.Tick += textEntryTimer_Tick;
         // _loaded is set here, so any OnShow call made from now on refreshes the OEM state.
         _loaded = true;

         // The property grid is bound only after the options have loaded, so _fsBackupOptions is
         // never shown as null.
         await InitializeOptionsAsync();

         propertyGridFsBackupOptions.SelectedObject = _fsBackupOptions;
      }
      /// <summary>
      /// Reads the backup settings and stores them in the destination and method fields and in
      /// _fsBackupOptions. A local or unknown computer loads the config file directly. A remote one
      /// is queried on a thread-pool thread with the computer's credential. Any exception from that
      /// query is traced, and processing continues as if no config existed.
      /// </summary>
      private async Task InitializeOptionsAsync()
      {
         IComputer icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);
         IFsConfigFile fsConfigFile = null;
         Func<IFsConfigFile> func = null;

         // A null IComputer takes the local branch, so the local config file is read.
         if ((null == icomputer) || icomputer.IsLocalComputer)
         {
            FsConfigFileUtils utils = new FsConfigFileUtils();
            fsConfigFile = utils.Load(Files.DpFileSystemCfgFile);
         }
         else
         {
            func = delegate ()
            {
               FsContext fsContext = new FsContext();
               ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
               cmfs.TraceMMC = delegate (object message) { TraceCallback(message); };

               fsContext.Credential = icomputer.Credential;
               fsContext.ComputerName = icomputer.Name;
               IFsConfigFile configFile = cmfs.GetFsConfig(fsContext);

               return configFile;
            };

            IFsConfigFile file = null;
            try
            {
               // ConfigureAwait(false) lets the rest of this method resume on a pool thread. It
               // only assigns fields; the property grid is bound by the caller after the await.
               file = await Task.Run(func).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
               Tm.TraceException(Tm.TraceFm, e);
            }
            fsConfigFile = file;
         }

         _backupMethod = "VSS";
         // Resolves the destination. Standalone mode always gives "LOCAL". Otherwise a config
         // value of TSM, Local or Both in any case is upper-cased, and anything else gives
         // "LOCAL". For example, "both" becomes "BOTH", and "Disk" or an empty string becomes
         // "LOCAL". With no config at all, _backupDestination keeps its previous value.
         if (null != fsConfigFile)
         {
            if (InStandaloneMode())
            {
               _backupDestination = ("Local").ToUpper();
            }
            else
            {
               _backupDestination = fsConfigFile.BackupDestination;
               if (
                   (0 == String.Compare(_backupDestination, "TSM", true)) ||
                   (0 == String.Compare(_backupDestination, "Local", true)) ||
                   (0 == String.Compare(_backupDestination, "Both", true))
                  )
               {
                  _backupDestination = _backupDestination.ToUpper();
               }
               else
               {
                  _backupDestination = ("Local").ToUpper();
               }
            }
         }
         else
         {
            Tm.TraceInformation(Tm.TraceFm, "fsConfigFile is NULL");
         }

         Tm.TraceInformation(Tm.TraceFm, "_backupDestination is {0}", _backupDestination);

         // The pre and post snapshot commands come from the config when one was loaded, and are
         // null otherwise. Offload always starts false.
         _fsBackupOptions = new FsBackupOptions
         {
            PreSnapshotCmd = (null == fsConfigFile) ? null : fsConfigFile.PreSnapshotCmd,
            PostSnapshotCmd = (null == fsConfigFile) ? null : fsConfigFile.PostSnapshotCmd,
            Offload = false
         };
      }

      /// <summary>
      /// Configures the filter panel. Only string columns get operators, and the column list is
      /// read from the grid's columns for FsComponent. The apply and clear callbacks check
      /// _listComponents for null because the user can use the filter before any refresh has
      /// returned a list.
      /// </summary>
      private void InitializeFilterSettings()
      {
         userFilterControl1.Initialize();
         userFilterControl1.FilterIdentifier = "FileSystemProtect";
         userFilterControl1.FilterVersion = "1.0";
         userFilterControl1.TypeOperators.Clear();
         userFilterControl1.TypeOperators.Add(typeof(System.String).FullName, new List<string> { "<", ">", "=", "<>", "Contains", "NotContains" });

         userFilterControl1.SetOperatorChoices();
         userFilterControl1.ColumnChoices = userFilterControl1.GetColumnChoiceListFromDataGridView(fileSystemBackupItemDataGridView, typeof(FsComponent));

         userFilterControl1.ApplyFilterCallback = delegate (FilterRuleList ruleListTemp) { if (null != _listComponents) { _listComponents.FilterRules = ruleListTemp; } };
         userFilterControl1.ClearFilterCallback = delegate (FilterRuleList ruleListTemp) { if (null != _listComponents) { _listComponents.FilterRules = null; } };
      }
      /// <summary>
      /// Starts a volume refresh. With displayInProgress set, the grid first shows a single
      /// placeholder row marked InProgress. That makes RefreshInProgress true, so backup actions
      /// are hidden until the real list is bound. The context asks for a trace file and flags only
      /// when tracing is enabled. Any exception while building or submitting the task is traced,
      /// and no task runs.
      /// </summary>
      private void PopulateDisplay(bool displayInProgress)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            if (displayInProgress)
            {
               fileSystemBackupItemBindingSource.DataSource = new List<IFsComponent>() { new FsComponent() { InProgress = true, VolumeName = FmString.InProgress2 } };
               toolStripStatusLabel.Text = string.Empty;
            }

            FsContext fsContext = new FsContext()
            {
               TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null,
               TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null,
               ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpFileSystemCfgFile
            };

            FsData fsData = new FsData()
            {
               Context = fsContext,
               NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };

            // WorkloadTaskManager runs the three callbacks: the background step fills
            // _listComponents, the UI step binds it, and the completion step records the result.
            WorkloadTask task = new WorkloadTask()
            {
               Name = "GetFsComponent",
               MyData = fsData,
               Description = FmString.GetFsComponentDescription,
               BackgroundWork = PopulateDisplayBackgroundWork,
               UpdateUI = PopulateDisplayUpdateUI,
               BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            WorkloadTaskManager.SubmitTask(task);
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
      }
      /// <summary>
      /// The message is traced as a string. A message of any other type arrives as null through the
      /// as-cast.
      /// </summary>
      public void TraceCallback(object message)
      {
         Tm.TraceInformation(Tm.TraceFm, message as string);
      }
      /// <summary>
      /// Creates a fresh capability manager for each refresh. It adds the password callback and,
      /// for a remote node, the credential and computer name. GetFsComponent then fills
      /// fsContext.ComponentList, which is wrapped in a new list that searches VolumeName with an
      /// empty filter. The search box's text is therefore not reapplied until it changes. The
      /// method always returns the same task object, and any exception is traced.
      /// </summary>
      public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
            cmfs.TraceMMC = TraceCallback;

            FsData fsData = task.MyData as FsData;
            IFsContext fsContext = fsData.Context;

            // Callbacks are assigned only when the context has none, so a caller's own password
            // handler is kept.
            if (null == fsContext.TsmPwdCallbackFunc)
            {
               fsContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
            }

            if ((false == (null == MyComputerScopeNode)) && 
                (false == MyComputerScopeNode.IsLocalComputerNode))
            {
               fsContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
               fsContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
            }

            cmfs.GetFsComponent(fsContext);

            if (null != fsContext.ComponentList)
            {
               _listComponents = new FmBindingList<IFsComponent>(fsContext.ComponentList);
               _listComponents.SearchProperty = "VolumeName";
               _listComponents.SearchFilter = string.Empty;
            }

            // Called after the list is built. In standalone mode it forces Offload off in the
            // options.
            UpdateOptions();
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }
      /// <summary>
      /// Replaces the placeholder row with the fetched list. If no list has ever been fetched, the
      /// binding source receives null and the grid empties.
      /// </summary>
      public void PopulateDisplayUpdateUI(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            fileSystemBackupItemBindingSource.DataSource = _listComponents;

            toolStripStatusLabel.Text = GetStatusMessage();
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
      }
      /// <summary>
      /// Formats three counts with "n0", which adds group separators: for example 12345 becomes
      /// "12,345" under en-US. They are the rows left after filter and search (Count), all fetched
      /// rows (SourceList.Count) and the selected grid rows. The result is empty while no list
      /// exists, and also when formatting throws.
      /// </summary>
      private string GetStatusMessage()
      {
         string statusMessage = string.Empty;

         try
         {
            if ((null != _listComponents) &&
                (null != _listComponents.SourceList) &&
                (null != fileSystemBackupItemDataGridView))
            {
               statusMessage = string.Format(FmString.DisplayedAndSelected,
                                             _listComponents.Count.ToString("n0"),
                                             _listComponents.SourceList.Count.ToString("n0"),
                                             fileSystemBackupItemDataGridView.SelectedRows.Count.ToString("n0"));
            }
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         return statusMessage;
      }
      /// <summary>
      /// Completion step of the refresh task. It records success or failure and the messages on the
      /// task.
      /// </summary>
      public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            UpdateTaskStatusFields(task);
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }

      /// <summary>
      /// Starts a backup of the selected grid rows. Despite the method's name, the destination is
      /// whatever _backupDestination holds. The context carries the volume names, the destination,
      /// the snapshot commands, Offload, and the local config and option file paths (both empty for
      /// a remote computer). If _fsBackupOptions is still null, the exception is traced and no task
      /// is submitted.
      /// </summary>
      private void FullSnapshotToLocal()
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            FsContext fsContext = new FsContext()
            {
               ComponentList = GetSelectedVolumes(),
               BackupDestination = _backupDestination,
               PostSnapshotCmd = _fsBackupOptions.PostSnapshotCmd,
               PreSnapshotCmd = _fsBackupOptions.PreSnapshotCmd,
               Offload = _fsBackupOptions.Offload,
               TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null,
               TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null,
               ConfigFile = IsARemoteComputer() ? string.Empty : Files.DpFileSystemCfgFile,
               TsmOptFile = IsARemoteComputer() ? string.Empty : Files.DpFileSystemOptFile
            };

            FsData fsData = new FsData()
            {
               Context = fsContext,
               NodeInstanceId = MyComputerScopeNode.NodeInstanceId
            };

            WorkloadTask task = new WorkloadTask()
            {
               Name = "BackupFsComponent",
               MyData = fsData,
               Description = FmString.BackupFsComponentDescription,
               BackgroundWork = BackupBackgroundWork,
               UpdateUI = null,
               BackgroundWorkComplete = BackupBackgroundWorkComplete,
               SubmitToScheduleWizard = _runScheduled,
               CancelTask = CancelTaskHandler
            };

            // Only "Local", in any case, is reported as a local VSS backup. "TSM" and "Both" are
            // both reported as VssBackup.
            if (_backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase))
            {
               task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackupLocal;
            }
            else
            {
               task.ProgressInformationDetails.OperationType = WorkloadTaskStatusOperation.VssBackup;
            }
            task.ProgressInformationDetails.StatusType = WorkloadTaskStatusType.Filesystem;

            // For a scheduled run, this same context is passed once to BackupFsComponent with
            // GetCommandOnly set, on the calling thread. Only then is the task submitted with
            // SubmitToScheduleWizard true.
            if (_runScheduled)
            {
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;
                fsContext.GetCommandOnly = true;
                cmfs.BackupFsComponent(fsContext);
            }
            
            WorkloadTaskManager.SubmitTask(task);
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
      }
      /// <summary>
      /// Runs the backup on the task's background step. The status callback and the password
      /// callback are attached only if missing, and a remote node's credential and name are added.
      /// The manager is published through EnableCancel for the duration of BackupFsComponent, so
      /// CancelTaskHandler can cancel that call. The result is read from the context later by
      /// UpdateTaskStatusFields.
      /// </summary>
      public WorkloadTask BackupBackgroundWork(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
            cmfs.TraceMMC = TraceCallback;

            FsData fsData = task.MyData as FsData;
            IFsContext fsContext = fsData.Context;

            if (null == fsContext.CommonStatusDelegate)
            {
               fsContext.CommonStatusDelegate = task.CallbackFromUnmanaged;
            }

            if (null == fsContext.TsmPwdCallbackFunc)
            {
               fsContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
            }

            if ((false == (null == MyComputerScopeNode)) &&
                (false == MyComputerScopeNode.IsLocalComputerNode))
            {
               fsContext.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
               fsContext.ComputerName = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
            }

            EnableCancel(cmfs);
            cmfs.BackupFsComponent(fsContext);
            DisableCancel();
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);

         return task;
      }
      /// <summary>
      /// Completion step of the backup task. Like the refresh completion, it copies the return code
      /// and messages onto the task.
      /// </summary>
      public WorkloadTask BackupBackgroundWorkComplete(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            UpdateTaskStatusFields(task);
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }

      /// <summary>
      /// True only when a computer scope node exists and is not the local one. A missing node
      /// counts as local, so the local config paths are used.
      /// </summary>
      private bool IsARemoteComputer()
      {
         if ((false == (null == MyComputerScopeNode)) &&
             (false == MyComputerScopeNode.IsLocalComputerNode))
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// Maps the context's status onto the task. An RC of 0 gives Succeeded, and any other value
      /// gives Failed. The messages are joined with ", ", trimmed, and their newlines turned into
      /// spaces. For example, ["A\n", "B"] joins to "A\n, B" and ends as "A , B". If the context or
      /// its status is null, the task's Result and Messages are left as they were.
      /// </summary>
      private static void UpdateTaskStatusFields(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            FsData fsData = task.MyData as FsData;
            IFsContext fsContext = fsData.Context;
            if ((null != fsContext) &&
                (null != fsContext.Status))
            {
               Capability.Contracts.FileSystem.IFsStatus status = fsContext.Status;
               int rc = status.RC;
               if (0 == rc)
               {
                  task.Result = FmString.Succeeded;
               }
               else
               {
                  task.Result = FmString.Failed;
               }

               if ((null == status.Messages) || (0 == status.Messages.Count))
               {
                  task.Messages = string.Empty;
               }
               else
               {
                  task.Messages = (string.Join(", ", status.Messages.ToArray())).Trim().Replace("\n", " ");
               }
            }
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
      }

      /// <summary>
      /// Returns the volume names of the current list, in list order. The result is empty while no
      /// list exists. When the list is empty, a refresh is submitted, but this loop still reads the
      /// empty list, so the call returns no names. The foreach casts each item to FsComponent, and
      /// a cast failure is traced and returns the names collected so far.
      /// </summary>
      public List<string> GetComponentList()
      {
         List<string> componentList = new List<string>();
         try
         {
            if (null != _listComponents)
            {
               if (0 == _listComponents.Count)
               {
                  PopulateDisplay(true);
               }
               foreach (FsComponent component in _listComponents)
               {
                  componentList.Add(component.VolumeName);
               }
            }
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }
         return componentList;
      }

      private async void fileSystemBackupItemDataGridView_SelectionChanged(object sender, EventArgs e)
      {
         // Default Windows Forms behavior is NOT to refresh the selection display until the mouse or keyboard is used.  This behavior is making which buttons
         // show as selected on a OnSelect/OnUse cycle.  To work around this issue a delay is needed to make sure the .SelectionChanged event has been posted to the
         // message pump so that the correct data is presented on the action pane.
         await Task.Delay(200);

         UpdateActionMenus();

         toolStripStatusLabel.Text = GetStatusMessage();
      }
      /// <summary>
      /// Rebuilds the action pane only while this control's workload is the one shown in its host
      /// at index 0. With no rows selected, it clears the selection data and adds no actions. One
      /// selected row supplies the display name from its first cell, which is VolumeName; two or
      /// more rows use the generic selected-objects text.
      /// </summary>
      public void UpdateActionMenus()
      {
         if (IsThisControlSelected())
         {
            int selectedNodeCount = fileSystemBackupItemDataGridView.SelectedRows.Count;
            if ((null != _selectableItemsFormsView) && (null != _selectableItemsFormsView.SelectionData))
            {
               if (0 == selectedNodeCount)
               {
                  _selectableItemsFormsView.SelectionData.Clear();
                  return;
               }

               bool multipleSelected = (1 < selectedNodeCount) ? true : false;
               _selectableItemsFormsView.SelectionData.Update(null,
                                                              multipleSelected,
                                                              null,
                                                              null);

               _selectableItemsFormsView.SelectionData.DisplayName =
                  ((1 == selectedNodeCount) ? fileSystemBackupItemDataGridView.SelectedRows[0].Cells[0].Value.ToString() : FmString.SelectedObjects);

               AddActionMenuItems(multipleSelected);
            }
         }
      }
      /// <summary>
      /// Compares this view's workload name with the host's workload name, ignoring case. The
      /// result is true only if they match and the host's selected index is 0. With no scope node,
      /// it is false.
      /// </summary>
      private bool IsThisControlSelected()
      {
         bool isThisControlSelected = false;

         if (null != MyScopeNode)
         {
            WorkloadHostControl myWorkloadHostControl = MyScopeNode.MyWorkloadHostControl;
            string myWorkloadName = myWorkloadHostControl._workload.Name;
            string passedWorkloadName = _workloadHostControl._workload.Name;
            if ((myWorkloadName.Equals(passedWorkloadName, StringComparison.CurrentCultureIgnoreCase)) &&
                (0 == myWorkloadHostControl.getSelectedIndex()))
            {
               isThisControlSelected = true;
            }
         }

         return isThisControlSelected;
      }
      /// <summary>
      /// Checks only the grid's current row, not the whole selection. It is true when that row is
      /// the placeholder added by PopulateDisplay. With no current row it is false.
      /// </summary>
      private bool RefreshInProgress()
      {
         bool inProgress = false;
         DataGridViewRow row = fileSystemBackupItemDataGridView.CurrentRow;
         if (null != row)
         {
            FsComponent component = row.DataBoundItem as FsComponent;
            if (null != component)
            {
               inProgress = component.InProgress;
            }
         }
         return inProgress;
      }
      /// <summary>
      /// Rebuilds the action-pane items. While the placeholder row is current, only the help topic
      /// is set, so no backup can start during a refresh. The method and destination groups appear
      /// only when not connected to an FCM server, and the Full Backup action appears in both
      /// cases. The strings given as the fourth Action argument are the keys that HandleAction
      /// receives.
      /// </summary>
      private void AddActionMenuItems(bool multipleSelected)
      {
         bool IsComponentSelected = (false == RefreshInProgress());

         _selectableItemsFormsView.SelectionData.ActionsPaneItems.Clear();

         //FullSnapshot
         if (IsComponentSelected)
         {
            if (false == _oem.IsConnectedToFcmServer)
            {
               string backupMethodGroup = String.Format(FmString.BackupMethod + ": {0}", _backupMethod);
               ActionGroup backupMethodOption = new ActionGroup(backupMethodGroup, FmString.BackupMethodHelp, 30);
               backupMethodOption.Items.Add(new Action("VSS", "VSS", 19, "BACKUPMETHOD_VSS")
               {
                  Checked = _backupMethod.Equals("VSS", StringComparison.CurrentCultureIgnoreCase)
               });
               _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(backupMethodOption);

               string backupDestinationGroup = String.Format(FmString.BackupDestination + ": {0}", _backupDestination);
               ActionGroup backupDestinationOption = new ActionGroup(backupDestinationGroup, FmString.BackupDestinationHelp, 30);
               // Without an FCM licence, Local and Both are added disabled and unchecked.
               // _backupDestination is also forced to "TSM", so merely showing the pane changes
               // the destination that the next backup uses.
               if (_oem.FcmLicenseInstalled)
               {
                  backupDestinationOption.Items.Add(new Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL")
                  {
                     Checked = _backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase)
                  });
                  backupDestinationOption.Items.Add(new Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH")
                  {
                     Enabled = true,
                     Checked = _backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase)
                  });
               }
               else
               {
                  backupDestinationOption.Items.Add(new Action("Local", "Local", 19, "BACKUPDESTINATION_LOCAL") { Enabled = false, Checked = false });
                  backupDestinationOption.Items.Add(new Action("Both", "Both", 19, "BACKUPDESTINATION_BOTH") { Enabled = false, Checked = false });
                  _backupDestination = ("TSM");
               }
               // TSM is always offered. Its check mark reflects the destination after any forced
               // change above.
               backupDestinationOption.Items.Add(new Action("TSM", "TSM", 19, "BACKUPDESTINATION_TSM")
               {
                  Checked = _backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase)
               });
               
               _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(backupDestinationOption);
               _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new ActionSeparator());
            }
            _selectableItemsFormsView.SelectionData.ActionsPaneItems.Add(new Action(FmString.FullBackup, FmString.FullBackup, 19, "FullBackup"));
         }

         //HelpTopics
         _selectableItemsFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.fsBackup);
      }

      /// <summary>
      /// Unhooks SelectionChanged while selecting. Otherwise every row would run the delayed menu
      /// update. The status text is updated at rows 0, 100000, 200000 and so on, then the handler
      /// is reattached and the counts and menus are refreshed once.
      /// </summary>
      private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
      {
         fileSystemBackupItemDataGridView.SelectionChanged -= fileSystemBackupItemDataGridView_SelectionChanged;

         for (int i = 0; i < fileSystemBackupItemDataGridView.Rows.Count; ++i)
         {
            fileSystemBackupItemDataGridView.Rows[i].Selected = true;
            if ((0 == i % 100000))
            {
               toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
            }
         }

         fileSystemBackupItemDataGridView.SelectionChanged += fileSystemBackupItemDataGridView_SelectionChanged;

         toolStripStatusLabel.Text = GetStatusMessage();
         UpdateActionMenus();
      }

      /// <summary>
      /// Mirror of Select All. It deselects every row with SelectionChanged detached, then updates
      /// the status text and action pane once.
      /// </summary>
      private void toolStripButtonClearAll_Click(object sender, EventArgs e)
      {
         fileSystemBackupItemDataGridView.SelectionChanged -= fileSystemBackupItemDataGridView_SelectionChanged;

         for (int i = 0; i < fileSystemBackupItemDataGridView.Rows.Count; ++i)
         {
            fileSystemBackupItemDataGridView.Rows[i].Selected = false;
            if ((0 == i % 100000))
            {
               toolStripStatusLabel.Text = string.Format(FmString.ProcessedItems, i);
            }
         }

         fileSystemBackupItemDataGridView.SelectionChanged += fileSystemBackupItemDataGridView_SelectionChanged;

         toolStripStatusLabel.Text = GetStatusMessage();
         UpdateActionMenus();
      }

      /// <summary>
      /// Dispatches the keys from the action pane, from the context menu's Full Backup item and
      /// from F5. Unknown keys, including "BACKUPMETHOD_VSS", are ignored.
      /// </summary>
      internal void HandleAction(string p)
      {
         switch (p)
         {
            case "PropertiesRefreshed":
               HandlePropertiesRefreshed();
               break;
            case "FullBackup":
               FullSnapshotToLocal();
               break;
            case "BACKUPDESTINATION_TSM":
               _backupDestination = "TSM";
               break;
            case "BACKUPDESTINATION_LOCAL":
               _backupDestination = "Local";
               break;
            case "BACKUPDESTINATION_BOTH":
               _backupDestination = "Both";
               break;
            case "Refresh":
               PopulateDisplay(true);
               break;
            default:
               break;
         }

         // A destination change rebuilds the action pane, so the group title and check marks
         // follow the new value.
         switch (p)
         {
            case "BACKUPDESTINATION_TSM":
            case "BACKUPDESTINATION_LOCAL":
            case "BACKUPDESTINATION_BOTH":
               UpdateActionMenus();
               break;
            default:
               break;
         }
      }

      private void HandlePropertiesRefreshed()
      {
      }

      /// <summary>
      /// Builds new FsComponent objects that carry only VolumeName, so the backup context gets
      /// names and no other column data. Rows whose bound item is not an IFsComponent are skipped,
      /// and an exception on one row is traced without stopping the others.
      /// </summary>
      private List<IFsComponent> GetSelectedVolumes()
      {
         IFsComponent component = null;
         List<IFsComponent> selectedVolumes = new List<IFsComponent>();

         foreach (DataGridViewRow row in fileSystemBackupItemDataGridView.SelectedRows)
         {
            try
            {
               component = row.DataBoundItem as IFsComponent;
               if (null != component)
               {
                  selectedVolumes.Add(new FsComponent() { VolumeName = component.VolumeName });
               }
            }
            catch (System.Exception e)
            {
               Tm.TraceException(Tm.TraceFm, e);
            }
         }

         return selectedVolumes;
      }

      /// <summary>
      /// Reads the flag from _oem, so it needs the OemLayer that the first OnShow call creates.
      /// </summary>
      private bool InStandaloneMode()
      {
         bool inStandaloneMode = _oem.InStandaloneMode;

         return inStandaloneMode;
      }

      /// <summary>
      /// In standalone mode, turns Offload off and redraws the property grid so the change shows.
      /// It runs from the refresh background step and from the two toolbar option buttons.
      /// </summary>
      private void UpdateOptions()
      {
         if (InStandaloneMode())
         {
            _fsBackupOptions.Offload = false;
            propertyGridFsBackupOptions.Refresh();
         }
         else
         {
            FsConfigFileUtils utils = new FsConfigFileUtils();
            FsConfigFile fsConfigFile = utils.Load(Files.DpFileSystemCfgFile);
            if (null != fsConfigFile)
            {
               bool remoteDSMAgent = !string.IsNullOrEmpty(fsConfigFile.RemoteDsmAgentNode);
            }
         }
      }

      /// <summary>
      /// A manual refresh always shows the placeholder first. It also hides the refresh-options
      /// button and its separator.
      /// </summary>
      private void toolStripButtonRefresh_Click(object sender, EventArgs e)
      {
         PopulateDisplay(true);
         toolStripButtonRefreshOptions.Visible = false;
         toolStripSeparatorRefreshOptions.Visible = false;
      }

      /// <summary>
      /// Options are updated before the panel is shown, so the grid reflects the current standalone
      /// state. The button caption and the panel's collapsed state toggle together.
      /// </summary>
      private void toolStripButtonShowBackupOptions_Click(object sender, EventArgs e)
      {
         UpdateOptions();
         if (splitContainerFsBackupOptions.Panel2Collapsed)
         {
            toolStripButtonShowBackupOptions.Text = FmString.HideBackupOptions;
            splitContainerFsBackupOptions.Panel2Collapsed = false;
         }
         else
         {
            toolStripButtonShowBackupOptions.Text = FmString.ShowBackupOptions;
            splitContainerFsBackupOptions.Panel2Collapsed = true;
         }
      }

      /// <summary>
      /// Toggles the filter panel, which is the first panel of the filter split container, and
      /// swaps the button caption to match.
      /// </summary>
      private void toolStripButtonFilterOptions_Click(object sender, EventArgs e)
      {
         if (splitContainerFsBackupFilter.Panel1Collapsed)
         {
            toolStripButtonFilterOptions.Text = FmString.HideFilterOptions;
            splitContainerFsBackupFilter.Panel1Collapsed = false;
         }
         else
         {
            toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
            splitContainerFsBackupFilter.Panel1Collapsed = true;
         }
      }

      /// <summary>
      /// Toggles the refresh-options toolbar, which holds the automatic and manual refresh
      /// drop-down.
      /// </summary>
      private void toolStripButtonRefreshOptions_Click(object sender, EventArgs e)
      {
         UpdateOptions();
         if (toolStripRefreshOptions.Visible)
         {
            toolStripButtonRefreshOptions.Text = FmString.ShowRefreshOptions;
            toolStripRefreshOptions.Visible = false;
         }
         else
         {
            toolStripButtonRefreshOptions.Text = FmString.HideRefreshOptions;
            toolStripRefreshOptions.Visible = true;
         }
      }

      /// <summary>
      /// Copies the clicked item's text and Tag onto the drop-down button. _runScheduled itself is
      /// set by each item's own Click handler.
      /// </summary>
      private void toolStripSplitButtonRunMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         ToolStripDropDownButton button = (ToolStripDropDownButton)sender;
         button.Text = e.ClickedItem.Text;
         toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
      }
      /// <summary>
      /// Brings this control to the front and repaints it when the drop-down opens.
      /// </summary>
      private void toolStripSplitButtonRunMode_DropDownOpened(object sender, EventArgs e)
      {
         this.BringToFront();
         this.Invalidate();
      }

      /// <summary>
      /// Hands the host control and the clicked button to ToolbarUtils.GetDateTime.
      /// </summary>
      private void toolStripButtonFrom_Click(object sender, EventArgs e)
      {
         ToolbarUtils utils = new ToolbarUtils();
         utils.GetDateTime(_workloadHostControl, sender);
      }

      private void toolStripButtonTo_Click(object sender, EventArgs e)
      {
         ToolbarUtils utils = new ToolbarUtils();
         utils.GetDateTime(_workloadHostControl, sender);
      }

      /// <summary>
      /// Shows the chosen refresh mode as the button text and keeps its Tag. The saved setting is
      /// changed by the menu items' own Click handlers.
      /// </summary>
      private void toolStripDropDownButtonRefresh_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         ToolStripDropDownButton button = (ToolStripDropDownButton)sender;
         button.Text = e.ClickedItem.Text;
         toolStripDropDownButtonRefresh.Tag = e.ClickedItem.Tag;
      }
      private void toolStripDropDownButtonRefresh_DropDownOpened(object sender, EventArgs e)
      {
         this.BringToFront();
         this.Invalidate();
      }

      #region UserClassific_misc
      /// <summary>
      /// Stop then Start restarts the 500 ms interval, so rapid typing runs the search only once.
      /// </summary>
      private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
      {
         try
         {
            _textEntryTimer.Stop();
            _textEntryTimer.Start();
         }
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }

      /// <summary>
      /// Stopping first makes each tick fire once per pause in typing. The search text is applied
      /// to the list's SearchFilter on VolumeName, and the counts are then shown. Nothing happens
      /// while no list exists.
      /// </summary>
      private void textEntryTimer_Tick(object sender, EventArgs e)
      {
         try
         {
            _textEntryTimer.Stop();

            if (null != _listComponents)
            {
               toolStripStatusLabel.Text = FmString.Searching;
               _listComponents.SearchFilter = toolStripTextBoxSearch.Text;
               toolStripStatusLabel.Text = GetStatusMessage();
            }
         }
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }
      #endregion UserClassific_misc

      /// <summary>
      /// Persists automatic refresh. Load reads the setting, so it takes effect the next time the
      /// control loads.
      /// </summary>
      private void automaticRefreshToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Settings.Default.FsDisableAutoRefresh = false;
         Settings.Default.Save();
      }

      /// <summary>
      /// Persists manual refresh. On the next load the grid is not filled until the user clicks
      /// Refresh or presses F5.
      /// </summary>
      private void manualRefreshToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Settings.Default.FsDisableAutoRefresh = true;
         Settings.Default.Save();
      }

      private void runInteractivelyToolStripMenuItem_Click(object sender, EventArgs e)
      {
         _runScheduled = false;
      }

      private void runScheduledToolStripMenuItem_Click(object sender, EventArgs e)
      {
         _runScheduled = true;
      }

      /// <summary>
      /// The context menu's Full Backup item takes the same path as the action-pane action.
      /// </summary>
      private void fullSnapshotToLocalToolStripMenuItem_Click(object sender, EventArgs e)
      {
         HandleAction("FullBackup");
      }

      /// <summary>
      /// Also resets the method to VSS, as bothItem_Click does; tsmItem_Click leaves the method
      /// unchanged. Each of the three rebuilds the action pane afterwards.
      /// </summary>
      private void localItem_Click(object sender, EventArgs e)
      {
         _backupDestination = "Local";
         _backupMethod = "VSS";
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
         _backupMethod = "VSS";
         UpdateActionMenus();
      }

      /// <summary>
      /// Rebuilds the context menu from scratch each time it opens. With no current row, or with
      /// the placeholder row current, no items are added. When connected to an FCM server, the
      /// method and destination entries still appear, but without sub-items. The Full Backup item
      /// is always added whenever the menu has content.
      /// </summary>
      private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
      {
         try
         {
            bool IsComponentSelected = (false == RefreshInProgress());
            contextMenuStrip1.Items.Clear();

            if(null==fileSystemBackupItemDataGridView.CurrentRow)
            {
               IsComponentSelected = false;
            }

            if (IsComponentSelected)
            {
               string backupMethodGroup = String.Format(FmString.BackupMethod+": {0}", _backupMethod);
               ToolStripMenuItem backupMethodOption = new ToolStripMenuItem(backupMethodGroup);

               string backupDestinationGroup = String.Format(FmString.BackupDestination + ": {0}", _backupDestination);
               ToolStripMenuItem backupMethodOptions = new ToolStripMenuItem(backupDestinationGroup);


               if (!_oem.IsConnectedToFcmServer)
               {
                  ToolStripMenuItem backupMethodOptionVss = new ToolStripMenuItem("VSS");
                  backupMethodOptionVss.CheckOnClick = true;
                  backupMethodOptionVss.Checked = _backupMethod.Equals("VSS", StringComparison.CurrentCultureIgnoreCase);
                  backupMethodOption.DropDownItems.Add(backupMethodOptionVss);
                  
                  ToolStripMenuItem backupMethodOptionDestinationLocal = new ToolStripMenuItem("Local");
                  backupMethodOptionDestinationLocal.CheckOnClick = true;
                  backupMethodOptionDestinationLocal.Checked = _backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase);
                  backupMethodOptions.DropDownItems.Add(backupMethodOptionDestinationLocal);
                  backupMethodOptionDestinationLocal.Click += localItem_Click;

                  ToolStripMenuItem backupMethodOptionDestinationTSM = new ToolStripMenuItem("TSM");
                  backupMethodOptionDestinationTSM.CheckOnClick = true;
                  backupMethodOptionDestinationTSM.Checked = _backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase);
                  backupMethodOptions.DropDownItems.Add(backupMethodOptionDestinationTSM);
                  backupMethodOptionDestinationTSM.Click += tsmItem_Click;

                  ToolStripMenuItem backupMethodOptionDestinationBoth = new ToolStripMenuItem("Both");
                  backupMethodOptionDestinationBoth.CheckOnClick = true;
                  backupMethodOptionDestinationBoth.Checked = _backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase);
                  backupMethodOptions.DropDownItems.Add(backupMethodOptionDestinationBoth);
                  backupMethodOptionDestinationBoth.Click += bothItem_Click;
               }

               contextMenuStrip1.Items.Add(backupMethodOption);
               contextMenuStrip1.Items.Add(backupMethodOptions);
               ToolStripMenuItem fullSnapshotToLocalToolStripMenuItemMenu = new ToolStripMenuItem();
               fullSnapshotToLocalToolStripMenuItemMenu.Name = "fullSnapshotToLocalToolStripMenuItem";
               fullSnapshotToLocalToolStripMenuItemMenu.Text = FmString.FullBackup;
               fullSnapshotToLocalToolStripMenuItemMenu.Click += fullSnapshotToLocalToolStripMenuItem_Click;
               fullSnapshotToLocalToolStripMenuItemMenu.Enabled = true;
               contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fullSnapshotToLocalToolStripMenuItemMenu });
               e.Cancel = false;
            }
         }
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }

      /// <summary>
      /// Traces a grid binding error and suppresses the framework's error dialog.
      /// </summary>
      private void fileSystemBackupItemDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
      {
         Tm.TraceException(Tm.TraceFm, e.Exception);
         e.ThrowException = false;
      }

      /// <summary>
      /// On a key-down or system key-down message for F5, it runs the same refresh as the Refresh
      /// action. The base handler is still called, and its result is returned, so the key continues
      /// through normal processing.
      /// </summary>
      [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
         if (msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_KEYDOWN || msg.Msg == BaseClasses.FmKeyProcessingConstants.WM_SYSKEYDOWN)
         {
            if (keyData == Keys.F5)
            {
               HandleAction("Refresh");
            }
         }

         return base.ProcessCmdKey(ref msg, keyData);
      }

      /// <summary>
      /// A right-click on an unselected row makes that row the only selection and rebuilds the
      /// context menu by calling the Opening handler directly. HitTest reports -1 when no row is
      /// under the cursor, so clicks on headers or empty space are ignored. Right-clicking an
      /// already-selected row keeps a multi-row selection.
      /// </summary>
      private void fileSystemBackupItemDataGridView_MouseUp(object sender, MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Right)
         {
            try
            {
               DataGridView.HitTestInfo info = fileSystemBackupItemDataGridView.HitTest(e.X, e.Y);
               bool gridViewRowSelected = info.RowIndex == 0 || info.RowIndex > 0;
               if (gridViewRowSelected)
               {
                  if (!fileSystemBackupItemDataGridView.Rows[info.RowIndex].Selected)
                  {
                     fileSystemBackupItemDataGridView.ClearSelection();
                     fileSystemBackupItemDataGridView.Rows[info.RowIndex].Selected = true;
                     contextMenuStrip1_Opening(sender, new System.ComponentModel.CancelEventArgs());
                  }
               }
            }
            catch (System.Exception ex)
            {
               Tm.TraceException(Tm.TraceFm, ex);
            }
         }
      }

      /// <summary>
      /// Calls Cancel on the manager that BackupBackgroundWork published. It does nothing when no
      /// backup call is in progress.
      /// </summary>
      public WorkloadTask CancelTaskHandler(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);

         try
         {
            if (null != _cmfsCancel)
            {
               _cmfsCancel.Cancel();
            }
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }

         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }

      /// <summary>
      /// Publishes the running manager for CancelTaskHandler. DisableCancel sets the field back to
      /// null after the backup call returns.
      /// </summary>
      private void EnableCancel(ICapabilityManagerFileSystem cmfs)
      {
         Tm.TraceEnter(Tm.TraceFm);
         _cmfsCancel = cmfs;
         Tm.TraceReturn(Tm.TraceFm);
      }
      private void DisableCancel()
      {
         Tm.TraceEnter(Tm.TraceFm);
         _cmfsCancel = null;
         Tm.TraceReturn(Tm.TraceFm);
      }

      /// <summary>
      /// The capability manager of the backup currently running, or null. It is written by
      /// EnableCancel and DisableCancel and read by CancelTaskHandler.
      /// </summary>
      private ICapabilityManagerFileSystem _cmfsCancel = null;

      /// <summary>
      /// Created on the first OnShow call. It is then read by the action pane, the context menu and
      /// the standalone check.
      /// </summary>
      private OemLayer _oem = null;
      /// <summary>
      /// Set at the end of Load's first phase, before the options load. From then on, OnShow
      /// refreshes even when it is called without loading.
      /// </summary>
      private bool _loaded = false;

      #region Event Stream
      // Status = stream of status events.
      public FmObserver<WorkloadTaskProgressInformation> IncomingStatusObserver;

      /// <summary>
      /// Never assigned, so it holds the enum's default value, None. Labels with empty text
      /// therefore get no border sides.
      /// </summary>
      private ToolStripStatusLabelBorderSides _borderSidesNone;

      // This is the action run when the observer is called with a new element.
      private void StatusOnNextHandler(WorkloadTaskProgressInformation value)
      {
         // Setting these texts fires the TextChanged handlers below. They show or hide the
         // progress bar and switch the borders.
         try
         {
            toolStripTaskStatusLabelName.Text = value.Name;
            toolStripTaskStatusLabelState.Text = value.State;
            toolStripTaskStatusLabelMessages.Text = value.Messages;
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }
      }
      /// <summary>
      /// Shows or hides the three task labels. The progress bar follows through the name label's
      /// VisibleChanged handler, not here.
      /// </summary>
      public void HandleStatusLabelVisibility(bool value)
      {
         try
         {
            toolStripTaskStatusLabelName.Visible = value;
            toolStripTaskStatusLabelState.Visible = value;
            toolStripTaskStatusLabelMessages.Visible = value;
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }
      }
      /// <summary>
      /// Clearing the texts fires the TextChanged handlers. The borders turn flat and the progress
      /// bar hides.
      /// </summary>
      private void StatusOnCompletionHandler()
      {
         try
         {
            toolStripTaskStatusLabelName.Text = string.Empty;
            toolStripTaskStatusLabelState.Text = string.Empty;
            toolStripTaskStatusLabelMessages.Text = string.Empty;
         }
         catch (System.Exception e)
         {
            Tm.TraceException(Tm.TraceFm, e);
         }
      }
      /// <summary>
      /// Puts the full exception text, stack trace included, into the messages label. A null
      /// exception is ignored.
      /// </summary>
      private void StatusOnErrorActionHandler(System.Exception ex)
      {
         if (null != ex)
         {
            toolStripTaskStatusLabelMessages.Text = ex.ToString();
         }
      }
      /// <summary>
      /// Wires the observer's next, completion and error actions to the label handlers. Whatever
      /// publishes task progress must be given this observer.
      /// </summary>
      private void SetupStatusHandler()
      {
         IncomingStatusObserver = new FmObserver<WorkloadTaskProgressInformation>();
         IncomingStatusObserver.OnCompletionHandler = StatusOnCompletionHandler;
         IncomingStatusObserver.OnNextHandler = StatusOnNextHandler;
         IncomingStatusObserver.OnErrorHandler = StatusOnErrorActionHandler;
      }

      #region StatusUpdates
      /// <summary>
      /// The progress bar is visible only while this label is visible and has non-blank text. The
      /// sunken border is used only when both this label and the general status label have text; in
      /// every other case the border is flat.
      /// </summary>
      private void toolStripTaskStatusLabelName_TextChanged(object sender, EventArgs e)
      {
         try
         {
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

            if (!string.IsNullOrWhiteSpace(toolStripTaskStatusLabelName.Text))
            {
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
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }
      /// <summary>
      /// Applies the same progress-bar rule as the text handler above, so the bar follows whichever
      /// of the name label's text or visibility changed last.
      /// </summary>
      private void toolStripTaskStatusLabelName_VisibleChanged(object sender, EventArgs e)
      {
         try
         {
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
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }
      /// <summary>
      /// The sunken left border appears only while the state label has non-blank text.
      /// </summary>
      private void toolStripTaskStatusLabelState_TextChanged(object sender, EventArgs e)
      {
         try
         {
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
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }
      /// <summary>
      /// Same border rule for the messages label, which fills the remaining width of the status
      /// strip.
      /// </summary>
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
         catch (System.Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
      }
      #endregion StatusUpdates
      #endregion Event Stream

      /// <summary>
      /// Disposes the container that holds the context menu and the binding source, then the base
      /// control, which disposes the child controls.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// Builds the layout. The options split has the filter split on the left and the property
      /// grid on the right. The filter split has the filter control on top, and below it the grid
      /// panel under two toolbars. The grid is read-only, selects full rows, and has four columns
      /// bound to the properties of FsComponent, with VolumeName first.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserFileSystemBackup));
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
         this.toolStrip2 = new System.Windows.Forms.ToolStrip();
         this.toolStripButtonFilterOptions = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripButtonShowBackupOptions = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripDropDownButtonRunMode = new System.Windows.Forms.ToolStripDropDownButton();
         this.runInteractivelyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.runScheduledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.panel1 = new System.Windows.Forms.Panel();
         this.splitContainerFsBackupOptions = new System.Windows.Forms.SplitContainer();
         this.splitContainerFsBackupFilter = new System.Windows.Forms.SplitContainer();
         this.userFilterControl1 = new Valmebex.Ux.Workloads.Common.Forms.UserFilterControl();
         this.panel2 = new System.Windows.Forms.Panel();
         this.fileSystemBackupItemDataGridView = new System.Windows.Forms.DataGridView();
         this.volumeNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.VolumeSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.VolumeSizeUsed = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.ServerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.fileSystemBackupItemBindingSource = new System.Windows.Forms.BindingSource(this.components);
         this.statusStrip1 = new System.Windows.Forms.StatusStrip();
         this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
         this.toolStripTaskStatusLabelMessages = new System.Windows.Forms.ToolStripStatusLabel();
         this.toolStripRefreshOptions = new System.Windows.Forms.ToolStrip();
         this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
         this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
         this.toolStripDropDownButtonRefresh = new System.Windows.Forms.ToolStripDropDownButton();
         this.automaticRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.manualRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSelectAndRefresh = new System.Windows.Forms.ToolStrip();
         this.toolStripButtonSelectAll = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonClearAll = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripButtonRefreshOptions = new System.Windows.Forms.ToolStripButton();
         this.toolStripSeparatorRefreshOptions = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripLabelSearch = new System.Windows.Forms.ToolStripLabel();
         this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
         this.propertyGridFsBackupOptions = new System.Windows.Forms.PropertyGrid();
         this.toolStripTaskStatusLabelName = new System.Windows.Forms.ToolStripStatusLabel();
         this.toolStripTaskStatusLabelState = new System.Windows.Forms.ToolStripStatusLabel();
         this.toolStripTaskProgressBar = new System.Windows.Forms.ToolStripProgressBar();
         this.toolStrip2.SuspendLayout();
         this.panel1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsBackupOptions)).BeginInit();
         this.splitContainerFsBackupOptions.Panel1.SuspendLayout();
         this.splitContainerFsBackupOptions.Panel2.SuspendLayout();
         this.splitContainerFsBackupOptions.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsBackupFilter)).BeginInit();
         this.splitContainerFsBackupFilter.Panel1.SuspendLayout();
         this.splitContainerFsBackupFilter.Panel2.SuspendLayout();
         this.splitContainerFsBackupFilter.SuspendLayout();
         this.panel2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.fileSystemBackupItemDataGridView)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.fileSystemBackupItemBindingSource)).BeginInit();
         this.statusStrip1.SuspendLayout();
         this.toolStripRefreshOptions.SuspendLayout();
         this.toolStripSelectAndRefresh.SuspendLayout();
         this.SuspendLayout();
         // 
         // toolStrip2
         // 
         this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFilterOptions,
            this.toolStripSeparator4,
            this.toolStripButtonShowBackupOptions,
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
         // toolStripButtonShowBackupOptions
         // 
         resources.ApplyResources(this.toolStripButtonShowBackupOptions, "toolStripButtonShowBackupOptions");
         this.toolStripButtonShowBackupOptions.Name = "toolStripButtonShowBackupOptions";
         this.toolStripButtonShowBackupOptions.Click += new System.EventHandler(this.toolStripButtonShowBackupOptions_Click);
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
         this.toolStripDropDownButtonRunMode.DropDownOpened += new System.EventHandler(this.toolStripSplitButtonRunMode_DropDownOpened);
         this.toolStripDropDownButtonRunMode.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripSplitButtonRunMode_DropDownItemClicked);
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
         // panel1
         // 
         this.panel1.Controls.Add(this.splitContainerFsBackupOptions);
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.Name = "panel1";
         // 
         // splitContainerFsBackupOptions
         // 
         resources.ApplyResources(this.splitContainerFsBackupOptions, "splitContainerFsBackupOptions");
         this.splitContainerFsBackupOptions.Name = "splitContainerFsBackupOptions";
         // 
         // splitContainerFsBackupOptions.Panel1
         // 
         this.splitContainerFsBackupOptions.Panel1.Controls.Add(this.splitContainerFsBackupFilter);
         // 
         // splitContainerFsBackupOptions.Panel2
         // 
         this.splitContainerFsBackupOptions.Panel2.Controls.Add(this.propertyGridFsBackupOptions);
         // 
         // splitContainerFsBackupFilter
         // 
         resources.ApplyResources(this.splitContainerFsBackupFilter, "splitContainerFsBackupFilter");
         this.splitContainerFsBackupFilter.Name = "splitContainerFsBackupFilter";
         // 
         // splitContainerFsBackupFilter.Panel1
         // 
         this.splitContainerFsBackupFilter.Panel1.Controls.Add(this.userFilterControl1);
         // 
         // splitContainerFsBackupFilter.Panel2
         // 
         this.splitContainerFsBackupFilter.Panel2.Controls.Add(this.panel2);
         this.splitContainerFsBackupFilter.Panel2.Controls.Add(this.toolStripRefreshOptions);
         this.splitContainerFsBackupFilter.Panel2.Controls.Add(this.toolStripSelectAndRefresh);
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
         // panel2
         // 
         this.panel2.Controls.Add(this.fileSystemBackupItemDataGridView);
         this.panel2.Controls.Add(this.statusStrip1);
         resources.ApplyResources(this.panel2, "panel2");
         this.panel2.Name = "panel2";
         // 
         // fileSystemBackupItemDataGridView
         // 
         this.fileSystemBackupItemDataGridView.AllowUserToAddRows = false;
         this.fileSystemBackupItemDataGridView.AllowUserToDeleteRows = false;
         this.fileSystemBackupItemDataGridView.AllowUserToResizeRows = false;
         this.fileSystemBackupItemDataGridView.AutoGenerateColumns = false;
         this.fileSystemBackupItemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
         this.fileSystemBackupItemDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
         dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
         dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
         dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
         this.fileSystemBackupItemDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
         this.fileSystemBackupItemDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.fileSystemBackupItemDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.volumeNameDataGridViewTextBoxColumn,
            this.VolumeSize,
            this.VolumeSizeUsed,
            this.ServerName});
         this.fileSystemBackupItemDataGridView.ContextMenuStrip = this.contextMenuStrip1;
         this.fileSystemBackupItemDataGridView.DataSource = this.fileSystemBackupItemBindingSource;
         dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
         dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
         dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
         this.fileSystemBackupItemDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
         resources.ApplyResources(this.fileSystemBackupItemDataGridView, "fileSystemBackupItemDataGridView");
         this.fileSystemBackupItemDataGridView.Name = "fileSystemBackupItemDataGridView";
         this.fileSystemBackupItemDataGridView.ReadOnly = true;
         dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
         dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
         dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
         this.fileSystemBackupItemDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
         this.fileSystemBackupItemDataGridView.RowHeadersVisible = false;
         this.fileSystemBackupItemDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
         this.fileSystemBackupItemDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this.fileSystemBackupItemDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.fileSystemBackupItemDataGridView_DataError);
         this.fileSystemBackupItemDataGridView.SelectionChanged += new System.EventHandler(this.fileSystemBackupItemDataGridView_SelectionChanged);
         this.fileSystemBackupItemDataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.fileSystemBackupItemDataGridView_MouseUp);
         // 
         // volumeNameDataGridViewTextBoxColumn
         // 
         this.volumeNameDataGridViewTextBoxColumn.DataPropertyName = "VolumeName";
         resources.ApplyResources(this.volumeNameDataGridViewTextBoxColumn, "volumeNameDataGridViewTextBoxColumn");
         this.volumeNameDataGridViewTextBoxColumn.Name = "volumeNameDataGridViewTextBoxColumn";
         this.volumeNameDataGridViewTextBoxColumn.ReadOnly = true;
         // 
         // VolumeSize
         // 
         this.VolumeSize.DataPropertyName = "VolumeSize";
         resources.ApplyResources(this.VolumeSize, "VolumeSize");
         this.VolumeSize.Name = "VolumeSize";
         this.VolumeSize.ReadOnly = true;
         // 
         // VolumeSizeUsed
         // 
         this.VolumeSizeUsed.DataPropertyName = "VolumeSizeUsed";
         resources.ApplyResources(this.VolumeSizeUsed, "VolumeSizeUsed");
         this.VolumeSizeUsed.Name = "VolumeSizeUsed";
         this.VolumeSizeUsed.ReadOnly = true;
         // 
         // ServerName
         // 
         this.ServerName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
         this.ServerName.DataPropertyName = "ServerName";
         resources.ApplyResources(this.ServerName, "ServerName");
         this.ServerName.Name = "ServerName";
         this.ServerName.ReadOnly = true;
         // 
         // contextMenuStrip1
         // 
         this.contextMenuStrip1.Name = "contextMenuStrip1";
         resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
         this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
         // 
         // fileSystemBackupItemBindingSource
         // 
         this.fileSystemBackupItemBindingSource.DataSource = typeof(Capability.Implementations.FileSystem.FsComponent);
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
         // toolStripTaskStatusLabelMessages
         // 
         this.toolStripTaskStatusLabelMessages.Name = "toolStripTaskStatusLabelMessages";
         resources.ApplyResources(this.toolStripTaskStatusLabelMessages, "toolStripTaskStatusLabelMessages");
         this.toolStripTaskStatusLabelMessages.Spring = true;
         this.toolStripTaskStatusLabelMessages.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelMessages_TextChanged);
         // 
         // toolStripRefreshOptions
         // 
         this.toolStripRefreshOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripTextBox1,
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
         // toolStripSelectAndRefresh
         // 
         this.toolStripSelectAndRefresh.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSelectAll,
            this.toolStripButtonClearAll,
            this.toolStripSeparator1,
            this.toolStripButtonRefresh,
            this.toolStripSeparator5,
            this.toolStripButtonRefreshOptions,
            this.toolStripSeparatorRefreshOptions,
            this.toolStripLabelSearch,
            this.toolStripTextBoxSearch});
         resources.ApplyResources(this.toolStripSelectAndRefresh, "toolStripSelectAndRefresh");
         this.toolStripSelectAndRefresh.Name = "toolStripSelectAndRefresh";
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
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
         // 
         // toolStripButtonRefresh
         // 
         resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
         this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
         this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
         // 
         // toolStripSeparator5
         // 
         this.toolStripSeparator5.Name = "toolStripSeparator5";
         resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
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
         // propertyGridFsBackupOptions
         // 
         resources.ApplyResources(this.propertyGridFsBackupOptions, "propertyGridFsBackupOptions");
         this.propertyGridFsBackupOptions.Name = "propertyGridFsBackupOptions";
         this.propertyGridFsBackupOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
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
         // toolStripTaskProgressBar
         // 
         this.toolStripTaskProgressBar.Name = "toolStripTaskProgressBar";
         resources.ApplyResources(this.toolStripTaskProgressBar, "toolStripTaskProgressBar");
         // 
         // UserFileSystemBackup
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.toolStrip2);
         this.Name = "UserFileSystemBackup";
         this.Load += new System.EventHandler(this.UserFileSystemBackup_Load);
         this.toolStrip2.ResumeLayout(false);
         this.toolStrip2.PerformLayout();
         this.panel1.ResumeLayout(false);
         this.splitContainerFsBackupOptions.Panel1.ResumeLayout(false);
         this.splitContainerFsBackupOptions.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsBackupOptions)).EndInit();
         this.splitContainerFsBackupOptions.ResumeLayout(false);
         this.splitContainerFsBackupFilter.Panel1.ResumeLayout(false);
         this.splitContainerFsBackupFilter.Panel2.ResumeLayout(false);
         this.splitContainerFsBackupFilter.Panel2.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerFsBackupFilter)).EndInit();
         this.splitContainerFsBackupFilter.ResumeLayout(false);
         this.panel2.ResumeLayout(false);
         this.panel2.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.fileSystemBackupItemDataGridView)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.fileSystemBackupItemBindingSource)).EndInit();
         this.statusStrip1.ResumeLayout(false);
         this.statusStrip1.PerformLayout();
         this.toolStripRefreshOptions.ResumeLayout(false);
         this.toolStripRefreshOptions.PerformLayout();
         this.toolStripSelectAndRefresh.ResumeLayout(false);
         this.toolStripSelectAndRefresh.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      /// <summary>
      /// Owns the context menu and the binding source, and is disposed in Dispose.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      /// <summary>
      /// Typed to FsComponent at design time. PopulateDisplay and the refresh UI step later replace
      /// its DataSource with the placeholder list and then the fetched list.
      /// </summary>
      private System.Windows.Forms.BindingSource fileSystemBackupItemBindingSource;
      private System.Windows.Forms.ToolStrip toolStrip2;
      private System.Windows.Forms.ToolStripButton toolStripButtonShowBackupOptions;
      private System.Windows.Forms.ToolStripButton toolStripButtonFilterOptions;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRunMode;
      private System.Windows.Forms.ToolStripMenuItem runInteractivelyToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem runScheduledToolStripMenuItem;
      private System.Windows.Forms.SplitContainer splitContainerFsBackupOptions;
      private System.Windows.Forms.SplitContainer splitContainerFsBackupFilter;
      private Valmebex.Ux.Workloads.Common.Forms.UserFilterControl userFilterControl1;
      private System.Windows.Forms.ToolStrip toolStripSelectAndRefresh;
      private System.Windows.Forms.ToolStripButton toolStripButtonSelectAll;
      private System.Windows.Forms.ToolStripButton toolStripButtonClearAll;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
      private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
      private System.Windows.Forms.ToolStripButton toolStripButtonRefreshOptions;
      private System.Windows.Forms.PropertyGrid propertyGridFsBackupOptions;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.ToolStrip toolStripRefreshOptions;
      private System.Windows.Forms.ToolStripLabel toolStripLabel1;
      private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
      private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRefresh;
      private System.Windows.Forms.ToolStripMenuItem automaticRefreshToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem manualRefreshToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparatorRefreshOptions;
      private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
      private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
      private System.Windows.Forms.ToolStripLabel toolStripLabelSearch;
      private System.Windows.Forms.StatusStrip statusStrip1;
      private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
      /// <summary>
      /// Its SelectedRows drive the status counts, the action pane and the volumes sent to a
      /// backup. CurrentRow decides whether a refresh is in progress.
      /// </summary>
      private System.Windows.Forms.DataGridView fileSystemBackupItemDataGridView;
      private System.Windows.Forms.DataGridViewTextBoxColumn volumeNameDataGridViewTextBoxColumn;
      private System.Windows.Forms.DataGridViewTextBoxColumn VolumeSize;
      private System.Windows.Forms.DataGridViewTextBoxColumn VolumeSizeUsed;
      private System.Windows.Forms.DataGridViewTextBoxColumn ServerName;
      private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelMessages;
      private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelName;
      private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelState;
      /// <summary>
      /// Marquee-style progress bar. It is shown only while a task name is visible in the status
      /// strip.
      /// </summary>
      private System.Windows.Forms.ToolStripProgressBar toolStripTaskProgressBar;
   }
}
