/*
 * Lets the user edit the VSS policy bindings of an Exchange, SQL or file system workload in a
 * grid, one row per binding with server, component, backup type, backup destination and policy.
 * Activation loads the bindings through a PowerShell command, then submits background tasks to the
 * property sheet that fetch the workload's components and its policy list. The policy task's UI
 * step checks the loaded rows against those lists and binds them to the grid. Two in-progress
 * flags are set before each submit and cleared by the matching completion callback, and while
 * either is set a new activation does nothing. Saving turns every grid row, plus any held-back SQL
 * rows, into VSSPOLICY lines sent back through a second PowerShell command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Valmebex.Ux.Parts.Forms;
using fm.PowerShellSupport;
using Valmebex.Tasks;
using Capability.Contracts.Common;
using Valmebex.Resources.Messages;
using Capability.Implementations.Common;
using System.Collections.Generic;
using Valmebex.Ux.Workloads.Common.Objects;
using Capability.Contracts.Exchange;
using Capability.Manager.Exchange;
using Capability.Contracts.Sql;
using Capability.Manager.Sql;
using Capability.Implementations.Exchange;
using Capability.Implementations.Sql;
using Capability.Manager.FileSystem;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Implementations.ManagedCapacity;
using Valmebex.Ux.Properties;
using System.Threading.Tasks;
using Dp.Client;
using System.Management.Automation;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserPropertiesPolicyBinding : FcmPropertiesUserControl
    {
        #region Local Vars
        /// <summary>
        /// Rows shown in the grid and the list the toolbar buttons edit in place. It stays null
        /// until LoadVssBindingAsync succeeds, and null is the signal both to retry the load on the
        /// next activation and to skip saving in IsOkayToContinueAsync.
        /// </summary>
        List<ITsmFcmVssBindingInfo>     _vssBindingInfo;
        /// <summary>
        /// Full policy records from the last policy query. ProcessPolicyDetail searches them by
        /// name to fill the read-only detail boxes, so until that query has run the boxes are left
        /// alone.
        /// </summary>
        List<ITsmFcmPolicyInfo>         _polInfoList;
        /// <summary>
        /// Backup type choices for the current workload, assigned in BuildPolicyListUpdateUI; null
        /// before that method first runs.
        /// </summary>
        public List<string>             _backupType; // used by children
        /// <summary>
        /// Always starts with "*", followed by upper-cased component names from the constructor
        /// argument and from the background component query. It is the item list of the component
        /// combo column, and BuildPolicyListUpdateUI resets any row whose component is not in it to
        /// "*".
        /// </summary>
        List<string>                    _componentList                  = new List<string>();
        /// <summary>
        /// Policy names from the last policy query, with STANDARD moved to the front when present.
        /// An empty list makes SetActiveAsync initialize the page again on the next activation.
        /// </summary>
        List<string>                    _policyList                     = new List<string>();
        /// <summary>
        /// Choices for the destination column. Entry 0, "*", is the destination given to every row
        /// this control creates.
        /// </summary>
        public List<string>             _backupDestination              = new List<string>() { "*",
                                                                                                "LOCAL",
                                                                                                "TSM" };
        /// <summary>
        /// SQL bindings whose server is neither "*" nor this sheet's instance. They are kept out of
        /// the grid so the user cannot edit them, and SaveVssBindingAsync appends them after the
        /// grid rows so the save does not drop them.
        /// </summary>
        List<ITsmFcmVssBindingInfo>     _reservedBinding;
        /// <summary>
        /// Runs the Get-FcmMmcPrivateInfo commands used to load and save the bindings, locally or
        /// on the remote computer.
        /// </summary>
        PoSh                            _ps                             = new PoSh();
        /// <summary>
        /// True from the submit of the component query until its completion callback runs;
        /// SetActiveAsync returns early while it is set.
        /// </summary>
        private bool _refreshIsInProgressGetComponent;
        /// <summary>
        /// True from the submit of the policy query until its completion callback runs;
        /// SetActiveAsync returns early while it is set.
        /// </summary>
        private bool _refreshIsInProgressPopulateDisplay;
        /// <summary>
        /// True when the sheet's computer node exists and is not the local computer. It decides
        /// whether contexts get a computer name and credential or local config and option file
        /// paths.
        /// </summary>
        private bool _isRemoteComputer = false;
        /// <summary>
        /// Name of the remote computer, set only when _isRemoteComputer is true; it is also the
        /// single target of the PowerShell commands.
        /// </summary>
        private string _computer;
        /// <summary>
        /// Credential for the remote computer; it stays null for the local computer and is passed
        /// to the PowerShell calls either way.
        /// </summary>
        private System.Management.Automation.PSCredential _credential;
        /// <summary>
        /// Built in the constructor for either the remote or the local computer. Its Visibility and
        /// IsConnectedToFcmServer values decide whether the destination column and detail panel are
        /// shown and whether activation reloads the page.
        /// </summary>
        Dp.Client.OemLayer oem;
        /// <summary>
        /// Used only for a remote computer, so that oem.RefreshAsync runs once on the first
        /// activation instead of on every one.
        /// </summary>
        private bool _oemInitialized = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The components list may be empty; the component list then holds just "*" and
        /// InitializePageAsync starts a background query to fill it.
        /// </summary>
        public UserPropertiesPolicyBinding(FormProperties sheet, List<string> components)
            : base(sheet)
        {
            // The designer controls must exist before NlsAdjustments changes a column on them.
            InitializeComponent();
            NlsAdjustments();
            // "*" goes first so it is always a valid choice; each later name is upper-cased so
            // that comparisons with the upper-cased names from the background query line up.
            _componentList.Add("*");
            foreach (string component in components)
            {
                _componentList.Add(component.ToUpper());
            }

            // A null scope node counts as local, so the local branch below builds the OemLayer
            // with no computer.
            _isRemoteComputer = FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;
            if (_isRemoteComputer)
            {
                // The credential, computer name and OemLayer all come from the scope node manager
                // by the same node instance id, so they describe the same remote computer.
                _credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computer = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                oem = new OemLayer(Valmebex.Ux.Parts.Root.ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode));
            }
            else
            {
                oem = new OemLayer();
            }
        }

        /// <summary>
        /// Changes width of some columns based on language requirements
        /// </summary>
        private void NlsAdjustments()
        {
            // The UI language is lower-cased before the comparison, so "JPN" and "jpn" match
            // alike.
            string language = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            if (language.Equals("jpn"))
            {
                // MinimumWidth is in pixels; other languages keep the width set by the designer
                // and resources.
                serverDataGridViewTextBoxColumn.MinimumWidth = 83;
            }
        }
        #endregion

        /// <summary>
        /// Set active section, populate fields if refresh is not in progress.
        /// </summary>
        public async override Task SetActiveAsync()
        {
            // The remote OemLayer is refreshed before its Visibility and IsConnectedToFcmServer
            // values are read below and in InitializePageAsync.
            if(_isRemoteComputer && _oemInitialized == false)
            {
                await oem.RefreshAsync();
                _oemInitialized = true;
            }


            // Initialization runs when no policies have been loaded yet, or on every activation
            // while connected to the FCM server; otherwise the data already shown is kept.
            if(_policyList.Count == 0 || oem.IsConnectedToFcmServer)
            {
                // Both background tasks must finish before another initialization may start, so
                // that two tasks never append to the same component and policy lists at once.
                if (_refreshIsInProgressGetComponent || _refreshIsInProgressPopulateDisplay)
                {
                    return;
                }
                else
                {
                    // Returns once the background tasks are submitted, not when they finish; the
                    // grid is filled later by BuildPolicyListUpdateUI.
                    await InitializePageAsync();
                }
            }
        }

        /// <summary>
        /// Populates and builds display for Vss Policy bindings
        /// </summary>
        private async Task InitializePageAsync()
        {
            // Apply, Save, Add, Delete and the grid stay disabled until BuildPolicyListUpdateUI
            // has bound at least one row. If loading fails they stay disabled for this activation.
            // Save is also hidden and nothing in this class shows it again.
            FmPropertySheet.ApplyButtonEnabled      = false;
            this.buttonSave.Enabled                 = false;
            this.buttonSave.Visible                 = false;
            this.toolStripButtonAdd.Enabled         = false;
            this.toolStripButtonDelete.Enabled      = false;
            this.dataGridView_polBindingLocal.Enabled   = false;


            // With Enable or Read visibility the destination column and detail panel are hidden
            // only when connected to the FCM server; with Hide visibility only when not connected.
            // Other combinations leave both as they were.
            if (oem.Visibility == OemLayer.OemVisibility.Enable || oem.Visibility == OemLayer.OemVisibility.Read)
            {
                if (oem.IsConnectedToFcmServer)
                {
                    this.dataGridView_polBindingLocal.Columns["BackupDestinationDataGridViewComboBox"].Visible = false;
                    this.panelDetail.Visible = false;
                }
            }
            else if (oem.Visibility == OemLayer.OemVisibility.Hide)
            {
                if (!oem.IsConnectedToFcmServer)
                {
                    this.dataGridView_polBindingLocal.Columns["BackupDestinationDataGridViewComboBox"].Visible = false;
                    this.panelDetail.Visible = false;
                }
            }

            // Bindings are loaded only once; a reactivation reuses the list, including any rows
            // the user has edited but not saved.
            if (this._vssBindingInfo == null)
            {
                // On failure nothing else is submitted, and the reset to null makes the next
                // activation try to load again.
                if (!await LoadVssBindingAsync())
                {
                    this._vssBindingInfo = null;
                    return;
                }
            }

            // A count of 1 means the list holds only the "*" entry added in the constructor, so no
            // components have been gathered yet.
            if (_componentList.Count <= 1)
            {
                GetComponents();
            }

            // This is submitted whether or not the component query above was submitted, and
            // nothing here waits for the component query before the policy task runs.
            BuildPolicyList();
        }

        /// <summary>
        /// Saves the policy bindings and indicates whether the proposed action can continue.
        /// </summary>
        /// <returns>TRUE if the bindings were saved, FALSE otherwise.</returns>
        public async override Task<bool> IsOkayToContinueAsync()
        {
            // Any exception while saving is traced and reported as false, so the sheet does not
            // continue. Bindings that failed to load are not written back.
            bool okay = false;
            try
            {
                okay = this._vssBindingInfo == null || await SaveVssBindingAsync();
            }
            catch(Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
                
            return okay;
        }

        /// <summary>
        /// Retrieve the list of components
        /// </summary>
        private void GetComponents()
        {
            // Each case builds a context for its workload, wraps it in TsmData with the node id,
            // and submits a task whose background step is GetComponentBackgroundWork; the task
            // name is what that step uses to pick the query. Other workload types submit nothing
            // and leave the flag unset.
            try
            {
                switch (FmPropertySheet.WorkloadType)
                {
                    default:
                        break;

                    #region Exchange
                    case DpCommon.WorkloadType.Exchange:
                        // Trace file and flags are set only when tracing is enabled in the
                        // Exchange settings; otherwise both stay null.
                        IExcContext excContext = new ExcContext()
                        {
                            TraceFile = Properties.Settings.Default.ExcTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileExc) : null,
                            TraceFlags = Properties.Settings.Default.ExcTraceEnableDp ? Properties.Settings.Default.ExcTraceFlags : null
                        };

                        if (_isRemoteComputer)
                        {
                            excContext.ComputerName = _computer;
                            excContext.Credential = _credential;
                        }

                        TsmData myExcData = new TsmData()
                        {
                            Context = excContext,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };

                        WorkloadTask excTask = new WorkloadTask()
                        {
                            Name = "GetExcComponent",
                            MyData = myExcData,
                            Description = FmString.GetFsComponentDescription,
                            BackgroundWork = GetComponentBackgroundWork,
                            UpdateUI = null,
                            BackgroundWorkComplete = GetComponentBackgroundWorkComplete
                        };

                        // The flag is set before the submit so that an activation arriving while
                        // the task runs returns early in SetActiveAsync.
                        _refreshIsInProgressGetComponent = true;
                        FmPropertySheet.SubmitTask(excTask);

                        break;
                    #endregion

                    #region Sql
                    case DpCommon.WorkloadType.SQL:
                        // "*" asks for every component of the SQL instance named by the sheet.
                        string searchPattern = "*";

                        ISqlContext sqlContext = new SqlContext();
                        sqlContext.searchPattern = searchPattern;
                        sqlContext.SqlInstanceName = FmPropertySheet.InstanceName;
                        if (_isRemoteComputer)
                        {
                            sqlContext.ComputerName = _computer;
                            sqlContext.Credential = _credential;
                        }
                        TsmData mySqlData = new TsmData()
                        {
                            Context = sqlContext,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };

                        WorkloadTask sqlTask = new WorkloadTask()
                        {
                            Name = "GetSqlComponent",
                            MyData = mySqlData,
                            Description = FmString.ObtainListOfSqlComponents,
                            BackgroundWork = GetComponentBackgroundWork,
                            UpdateUI = null,
                            BackgroundWorkComplete = GetComponentBackgroundWorkComplete
                        };

                        _refreshIsInProgressGetComponent = true;
                        FmPropertySheet.SubmitTask(sqlTask);
                        break;
                    #endregion

                    #region FileSystem
                    case DpCommon.WorkloadType.FileSystem:
                        // Trace file and flags are set only when tracing is enabled in the file
                        // system settings; otherwise both stay null.
                        IFsContext fsContext = new FsContext()
                        {
                            TraceFile = Properties.Settings.Default.FsTraceEnableDp ? Valmebex.Common.StringUtils.Quoted(Valmebex.Common.Files.TraceFileFs) : null,
                            TraceFlags = Properties.Settings.Default.FsTraceEnableDp ? Properties.Settings.Default.FsTraceFlags : null
                        };

                        if (_isRemoteComputer)
                        {
                            fsContext.ComputerName = _computer;
                            fsContext.Credential = _credential;
                        }

                        TsmData myData = new TsmData()
                        {
                            Context = fsContext,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };

                        WorkloadTask task = new WorkloadTask()
                        {
                            Name = "GetFsComponent",
                            MyData = myData,
                            Description = FmString.GetFsComponentDescription,
                            BackgroundWork = GetComponentBackgroundWork,
                            UpdateUI = null,
                            BackgroundWorkComplete = GetComponentBackgroundWorkComplete
                        };

                        _refreshIsInProgressGetComponent = true;
                        FmPropertySheet.SubmitTask(task);
                        break;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
                
        }

        /// <summary>
        /// GetComponent - Background Work
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private WorkloadTask GetComponentBackgroundWork(WorkloadTask task)
        {
            // Task.Name chooses the query; a name matching none of the three blocks adds nothing.
            // Each block wires the status and password callbacks only if none are set yet, then
            // points the context at the remote computer or at the local config and option files.
            // Any exception is traced and the task is returned anyway, with the component list
            // left as far as it got.
            try
            {
                // EXCHANGE
                if (task.Name.Equals("GetExcComponent"))
                {
                    // The factory is given null and its trace output goes to TraceCallback.
                    ICapabilityManagerExc objExcMgr = CapabilityManagerExcFactory.Create(null);
                    objExcMgr.TraceMMC = TraceCallback;

                    TsmData tsmData = task.MyData as TsmData;
                    IExcContext ExcContext = tsmData.Context as IExcContext;
                    if (ExcContext.commonStatusDelegate == null)
                    {
                        ExcContext.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (ExcContext.TsmPwdCallbackFunc == null)
                    {
                        ExcContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }
                    if (_isRemoteComputer)
                    {
                        // Credential and computer name are read again from the scope node manager
                        // here, replacing what GetComponents put in the context.
                        ExcContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        ExcContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        ExcContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                        ExcContext.TsmOptFile = Valmebex.Common.Files.DpExchangeOptFile;
                    }
                    List<IExcBackupItem> dbinfo = objExcMgr.GetAllExcDbInfo(ExcContext, FmPropertySheet.InstanceName);
                    foreach (IExcBackupItem item in dbinfo)
                    {
                        // Names are upper-cased and appended as returned, with no check against
                        // names already in the list, such as those passed to the constructor.
                        _componentList.Add(item.DbName.ToUpperInvariant());
                    }
                }

                // SQL
                if (task.Name.Equals("GetSqlComponent"))
                {
                    ICapabilityManagerSql objSqlMgr = CapabilityManagerSqlFactory.Create(null);
                    objSqlMgr.TraceMMC = TraceCallback;

                    TsmData tsmData = task.MyData as TsmData;
                    ISqlContext sqlContext = tsmData.Context as ISqlContext;
                    if (sqlContext.commonStatusDelegate == null)
                    {
                        sqlContext.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (sqlContext.TsmPwdCallbackFunc == null)
                    {
                        sqlContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }
                    if (_isRemoteComputer)
                    {
                        sqlContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        sqlContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        sqlContext.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                        sqlContext.TsmOptFile = Valmebex.Common.Files.DpSqlOptFile;
                    }
                    // The SQL query takes the context alone; the instance name and "*" search
                    // pattern were set on it in GetComponents.
                    List<ISqlBackupItem> dbinfo = objSqlMgr.GetSqlBackupItemInfo(sqlContext);
                    foreach (ISqlBackupItem item in dbinfo)
                    {
                        _componentList.Add(item.DbName.ToUpperInvariant());
                    }
                }

                // FILESYSTEM
                if (task.Name.Equals("GetFsComponent"))
                {
                    ICapabilityManagerFileSystem objFsMgr = CapabilityManagerFileSystemFactory.Create(null);
                    objFsMgr.TraceMMC = TraceCallback;

                    // Make a request for status information
                    TsmData tsmData = task.MyData as TsmData;
                    IFsContext fsContext = tsmData.Context as IFsContext;
                    if (fsContext.CommonStatusDelegate == null)
                    {
                        fsContext.CommonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (fsContext.TsmPwdCallbackFunc == null)
                    {
                        fsContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }

                    if (_isRemoteComputer)
                    {
                        fsContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        fsContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        fsContext.ConfigFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                        fsContext.TsmOptFile = Valmebex.Common.Files.DpFileSystemOptFile;
                    }
                    // The file system query returns nothing; its results are read from
                    // fsContext.ComponentList after the call, and each volume name becomes a
                    // component.
                    objFsMgr.GetFsComponent(fsContext);
                    foreach (IFsComponent item in fsContext.ComponentList)
                    {
                        _componentList.Add(item.VolumeName.ToUpperInvariant());
                    }
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            return task;
        }


        /// <summary>
        /// GetComponent - Background Work Complete
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private WorkloadTask GetComponentBackgroundWorkComplete(WorkloadTask task)
        {
            // Runs after the background step. The status update is guarded separately so that the
            // in-progress flag below is cleared even when it throws.
            Valmebex.Diagnostics.Tracing.Tm.TraceEnter(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }

            // Clearing this flag lets SetActiveAsync start a new initialization once the policy
            // task has also completed.
            _refreshIsInProgressGetComponent = false;
            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Prepares data objects for the task
        /// </summary>
        /// <returns>The objects' data in a TsmData container object</returns>
        private TsmData PopulateData()
        {
            // The context is created with a "*" policy filter. When remote, the computer name and
            // credential are set; otherwise the local config and option files.
            // HandleBuildPolicyListAction sets these again before it queries.
            TsmData tsmData = new TsmData()
            {
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            tsmData.WorkloadType = this.FmPropertySheet.WorkloadType;
            ITsmFcmPolicyInfo policy = new TsmFcmPolicyInfo()
            {
                PolicyName = "*"
            };

            // what workload are we dealing with here?
            switch(FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    IFsContext fsContext = new FsContext()
                    {
                        Policy = policy
                    };

                    if (_isRemoteComputer)
                    {
                        fsContext.ComputerName = _computer;
                        fsContext.Credential = _credential;
                    }
                    else
                    {
                        fsContext.ConfigFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                        fsContext.TsmOptFile = Valmebex.Common.Files.DpFileSystemOptFile;
                    }
                    tsmData.Context = fsContext;
                    break;
                case DpCommon.WorkloadType.Exchange:
                    IExcContext excContext = new ExcContext()
                    {
                        Policy = policy
                    };

                    if (_isRemoteComputer)
                    {
                        excContext.ComputerName = _computer;
                        excContext.Credential = _credential;
                    }
                    else
                    {
                        excContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                        excContext.TsmOptFile = Valmebex.Common.Files.DpExchangeOptFile;
                    }

                    tsmData.Context = excContext;
                    break;
                case DpCommon.WorkloadType.SQL:
                    ISqlContext sqlContext = new SqlContext()
                    {
                        Policy = policy
                    };

                    if (_isRemoteComputer)
                    {
                        sqlContext.ComputerName = _computer;
                        sqlContext.Credential = _credential;
                    }
                    else
                    {
                        sqlContext.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                        sqlContext.TsmOptFile = Valmebex.Common.Files.DpSqlOptFile;
                    }
                    tsmData.Context = sqlContext;
                    break;
                // A null return tells BuildPolicyList the workload type is not supported, and no
                // policy task is submitted.
                default:
                    return null;
            }

            return tsmData;
        }

        /// <summary>
        /// Build list of policies
        /// </summary>
        /// <param name="tsmData"></param>
        /// <param name="task"></param>
        private void HandleBuildPolicyListAction(TsmData tsmData, WorkloadTask task)
        {
            // The list is cleared before querying, so a failing query leaves it empty and the next
            // SetActiveAsync initializes the page again.
            _policyList.Clear();

            // what workload are we dealing with here?
            switch(FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    ICapabilityManagerFileSystem objFsMgr = CapabilityManagerFileSystemFactory.Create(null);
                    objFsMgr.TraceMMC = TraceCallback;

                    IFsContext fsContext = tsmData.Context as IFsContext;
                    if ( fsContext.CommonStatusDelegate == null )
                    {
                        fsContext.CommonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (fsContext.TsmPwdCallbackFunc == null)
                    {
                        fsContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }

                    if (_isRemoteComputer)
                    {
                        fsContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        fsContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        fsContext.ConfigFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                        fsContext.TsmOptFile = Valmebex.Common.Files.DpFileSystemOptFile;
                    }

                    // _polInfoList keeps the full records for the detail panel, while _policyList
                    // gets only the names for the policy combo column.
                    _polInfoList = objFsMgr.GetFcmTsmPolicyInfo(fsContext);
                    foreach(ITsmFcmPolicyInfo item in this._polInfoList)
                    {
                        _policyList.Add(item.PolicyName);
                    }

                    // The context is stored back on tsmData so UpdateTaskStatusFields can read its
                    // status in the completion step.
                    tsmData.Context = fsContext;
                    break;

                case DpCommon.WorkloadType.Exchange:
                    ICapabilityManagerExc objExcMgr = CapabilityManagerExcFactory.Create(null);
                    objExcMgr.TraceMMC = TraceCallback;

                    IExcContext excContext = tsmData.Context as IExcContext;
                    if (excContext.commonStatusDelegate == null)
                    {
                        excContext.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (excContext.TsmPwdCallbackFunc == null)
                    {
                        excContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }


                    if (_isRemoteComputer)
                    {
                        excContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        excContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        excContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                        excContext.TsmOptFile = Valmebex.Common.Files.DpExchangeOptFile;
                    }

                    _polInfoList = objExcMgr.GetFcmTsmPolicyInfo(excContext);
                    foreach(ITsmFcmPolicyInfo item in this._polInfoList)
                    {
                        _policyList.Add(item.PolicyName);
                    }

                    tsmData.Context = excContext;
                    break;
                case DpCommon.WorkloadType.SQL:
                    ICapabilityManagerSql objSqlMgr = CapabilityManagerSqlFactory.Create(null);
                    objSqlMgr.TraceMMC = TraceCallback;

                    ISqlContext sqlContext = tsmData.Context as ISqlContext;
                    if (sqlContext.commonStatusDelegate == null)
                    {
                        sqlContext.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (sqlContext.TsmPwdCallbackFunc == null)
                    {
                        sqlContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }

                    if (_isRemoteComputer)
                    {
                        sqlContext.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        sqlContext.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    }
                    else
                    {
                        sqlContext.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                        sqlContext.TsmOptFile = Valmebex.Common.Files.DpSqlOptFile;
                    }

                    _polInfoList = objSqlMgr.GetFcmTsmPolicyInfo(sqlContext);
                    foreach(ITsmFcmPolicyInfo item in this._polInfoList)
                    {
                        _policyList.Add(item.PolicyName);
                    }

                    tsmData.Context = sqlContext;
                    break;
            }

            // STANDARD is moved to index 0 so new rows and the policy list open with it first.
            // Example: GOLD, STANDARD, SILVER becomes STANDARD, GOLD, SILVER. If STANDARD is
            // absent the order is unchanged.
            if (_policyList.Contains("STANDARD"))
            {
                _policyList.Remove("STANDARD");
                _policyList.Insert(0, "STANDARD");
            }
        }

        /// <summary>
        /// Updates the Result and Messages on the task based on the executed results.
        /// This leverages the updated RC and Messages from the already executed commands in the provider layer.
        /// </summary>
        /// <param name="task"></param>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceEnter(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            try
            {
                // What workload are we dealing with here?
                TsmData tsmData = task.MyData as TsmData;
                // rc starts at -1, so a missing context or a context with no Status reports Failed
                // instead of Succeeded.
                int rc = -1;
                List<string> messages = null;
                switch (this.FmPropertySheet.WorkloadType)
                {
                    case DpCommon.WorkloadType.FileSystem:
                        IFsContext fsContext = tsmData.Context as IFsContext;
                        if (fsContext != null && fsContext.Status != null)
                        {
                            IFsStatus status = fsContext.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    case DpCommon.WorkloadType.Exchange:
                        IExcContext excContext = tsmData.Context as IExcContext;
                        if (excContext != null && excContext.Status != null)
                        {
                            IExcStatus status = excContext.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    case DpCommon.WorkloadType.SQL:
                        ISqlContext sqlContext = tsmData.Context as ISqlContext;
                        if (sqlContext != null && sqlContext.Status != null)
                        {
                            ISqlStatus status = sqlContext.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    // For an unknown workload type the task's Result and Messages are left
                    // unchanged.
                    default:
                        return;
                }
                // Only an RC of exactly 0 is success; every other value, negative ones included,
                // marks the task Failed.
                switch (rc)
                {
                    case 0: // RC GOOD!
                        task.Result = FmString.Succeeded;
                        break;
                    default: // Any other value is considered a failure
                        task.Result = FmString.Failed;
                        break;
                }
                if (messages == null || messages.Count == 0)
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // Messages are joined with ", ", trimmed, then each newline becomes a space.
                    // Example: "line1\nline2" and "ok" give "line1\nline2, ok" and then "line1
                    // line2, ok".
                    task.Messages = String.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch(Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
        }

        /// <summary>
        /// Builds list of policies
        /// </summary>
        private void BuildPolicyList()
        {
            List<string> drives = new List<string>();
            drives.Add("*");

            // PopulateData picks the context for the current workload and returns null for types
            // this class does not handle.
            TsmData tsmData = PopulateData();
            if (tsmData == null)
            {
                // Invalid workload type.  
                return;
            }

            WorkloadTask task = new WorkloadTask()
            {
                Name = "GetPolicyInfo",
                MyData = tsmData,
                Description = FmString.ObtainPolicyInformation,
                BackgroundWork = this.BuildPolicyListBackgroundWork,
                UpdateUI = this.BuildPolicyListUpdateUI,
                BackgroundWorkComplete = this.BuildPolicyListBackgroundWorkComplete
            };

            // The flag is set before the submit and cleared only in
            // BuildPolicyListBackgroundWorkComplete, so SetActiveAsync ignores activations while
            // the policy task is pending.
            _refreshIsInProgressPopulateDisplay = true;
            this.FmPropertySheet.SubmitTask(task);
        }

        /// <summary>
        /// BuildPolicyList - Background Work
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private WorkloadTask BuildPolicyListBackgroundWork(WorkloadTask task)
        {
            // Exceptions are traced and the task is returned in either case, so the UI and
            // completion steps still get it, with an empty or partial policy list after a failure.
            try
            {
                TsmData tsmData = task.MyData as TsmData;

                HandleBuildPolicyListAction(tsmData, task);

                // Pass the results to UpdateUI and BackgroundWorkComplete via task.MyData
                task.MyData = tsmData;
            }
            catch(Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            return task;
        }

        /// <summary>
        /// BuildPolicyList - Update UI
        /// </summary>
        /// <param name="task"></param>
        private void BuildPolicyListUpdateUI(WorkloadTask task)
        {
            // Runs as the task's UpdateUI step. It picks the backup type choices for the workload,
            // checks each loaded row against the current lists, binds everything to the grid and
            // enables editing when there is at least one row.
            switch (this.FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.Exchange:
                    _backupType = new List<string>() { 
                                                       "*", 
                                                       "FULL",
                                                       "INCREMENTAL",
                                                       "DIFFERENTIAL",
                                                       "COPY"
                                                     };
                    break;
                case DpCommon.WorkloadType.SQL:
                    _backupType = new List<string>() { 
                                                       "*", 
                                                       "FULL",
                                                       "COPYFULL"
                                                     };

                    // Remove other server's entries
                    List<ITsmFcmVssBindingInfo> _temp = new List<ITsmFcmVssBindingInfo>();
                    // Rows are appended to any earlier reserved list; after the first pass
                    // _vssBindingInfo holds only matching rows, so later passes add nothing new.
                    _reservedBinding = _reservedBinding ?? new List<ITsmFcmVssBindingInfo>();

                    foreach (ITsmFcmVssBindingInfo _vssBindingInfoItem in _vssBindingInfo)
                    {
                        // A row stays in the grid when its server is exactly "*" or equals the
                        // instance name, ignoring case. Example: with instance SQL01, servers "*"
                        // and "sql01" stay and "SQL02" is reserved.
                        if (_vssBindingInfoItem.Server.Equals("*") || _vssBindingInfoItem.Server.Equals(FmPropertySheet.InstanceName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _temp.Add(_vssBindingInfoItem);
                        }
                        else
                        {
                            _reservedBinding.Add(_vssBindingInfoItem);
                        }
                    }
                    _vssBindingInfo = _temp;
                    
                    break;
                case DpCommon.WorkloadType.FileSystem:
                    _backupType = new List<string>() { 
                                                       "*", 
                                                       "FULL"
                                                     };
                    break;
                default:
                    break;
            }

            // Values missing from a column's list are replaced so every grid cell holds an allowed
            // item: component, backup type and destination fall back to "*" and policy falls back
            // to STANDARD. Example: a component that is neither "*" nor returned by the component
            // query becomes "*".
            foreach(ITsmFcmVssBindingInfo _vssBindingInfoItem in _vssBindingInfo)
            {
                if(!_componentList.Contains(_vssBindingInfoItem.Component))
                {
                    _vssBindingInfoItem.Component = "*";
                }
                if (!_backupType.Contains(_vssBindingInfoItem.BackupType))
                {
                    _vssBindingInfoItem.BackupType = "*";
                }
                if (!_backupDestination.Contains(_vssBindingInfoItem.BackupDestination))
                {
                    _vssBindingInfoItem.BackupDestination = "*";
                }
                if (!_policyList.Contains(_vssBindingInfoItem.Policy))
                {
                    _vssBindingInfoItem.Policy = "STANDARD";
                }
            }
            {
                // An empty binding list gets one catch-all row when policies exist: "*" for
                // server, component, type and destination, and STANDARD if present, otherwise the
                // first policy. With no policies the grid stays empty and editing stays disabled.
                if(_vssBindingInfo.Count == 0 && _policyList.Count > 0)
                {
                    string policy;
                    if (_policyList.Contains("STANDARD"))
                    {
                        policy = "STANDARD";
                    }
                    else
                    {
                        policy = _policyList[0];
                    }
                    _vssBindingInfo.Add(new TsmFcmVssBindingInfo()
                        {
                            Server = "*", 
                            Component = "*",
                            BackupType = "*",
                            Policy = policy,
                            BackupDestination = _backupDestination[0]
                        });
                }
                // Both sources are cleared first so that rows are bound only after each combo
                // column has its new item list; a cell value missing from its column's items
                // raises the grid's DataError event.
                ComponentDatGridViewComboBoxColumn.DataSource = null;
                dataGridView_polBindingLocal.DataSource = null;

                policyDataGridViewComboBoxColumn.DataSource = _policyList;
                ComponentDatGridViewComboBoxColumn.DataSource = _componentList;
                backupTypeDataGridViewComboBoxColumn.DataSource = _backupType;

                // The destination column receives its items here only with Read visibility and no
                // FCM server connection; in other cases toolStripButtonAdd_Click sets them when
                // the list goes from empty to one row.
                if (oem.Visibility == OemLayer.OemVisibility.Read)
                { 
                    if(!oem .IsConnectedToFcmServer)
                    {
                        BackupDestinationDataGridViewComboBox.DataSource = _backupDestination;
                    }
                }
                // The grid is bound to the plain list itself, so edits in the grid change the
                // binding objects that SaveVssBindingAsync and the toolbar handlers work with.
                this.dataGridView_polBindingLocal.DataSource = _vssBindingInfo;
                this.dataGridView_polBindingLocal.Refresh();

                if (_vssBindingInfo.Count > 0)
                {
                    FmPropertySheet.ApplyButtonEnabled      = true;
                    this.buttonSave.Enabled                 = true;
                    this.toolStripButtonAdd.Enabled         = true;
                    this.toolStripButtonDelete.Enabled      = true;
                    this.dataGridView_polBindingLocal.Enabled   = true;
                }
            }
        }

        /// <summary>
        /// BuildPolicyList - Background Worker Complete
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private WorkloadTask BuildPolicyListBackgroundWorkComplete(WorkloadTask task)
        {
            // Runs after the background and UI steps. The status update is guarded separately so
            // the in-progress flag below is always cleared.
            Valmebex.Diagnostics.Tracing.Tm.TraceEnter(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
            }
            catch(Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }

            _refreshIsInProgressPopulateDisplay = false;
            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Load powershell command to retrieve vss bindings
        /// </summary>
        private async Task<bool> LoadVssBindingAsync()
        {
            // Returns true only when the command reports no error records; every exception is
            // traced and gives false. The list is recreated first, so a failed load leaves it
            // empty until InitializePageAsync sets it to null.
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Enter LoadVssBindingAsync()");
            bool bSuccess = false;
            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainPolicyInformation);

                _vssBindingInfo = new List<ITsmFcmVssBindingInfo>();

                // An empty computer list is passed for the local computer; otherwise it holds just
                // the remote name.
                List<string> computers = new List<string>();
                if (_isRemoteComputer)
                {
                    computers.Add(_computer);
                }
                string cfgFile = string.Empty;

                DpCommon.WorkloadType workloadType;
                // The workload is parsed back from its own string, ignoring case, and picks the
                // config file path. Another workload type leaves the path empty.
                if(Enum.TryParse<DpCommon.WorkloadType>(FmPropertySheet.WorkloadType.ToString(), true, out workloadType))
                {
                    if (workloadType == DpCommon.WorkloadType.Exchange)
                    {
                        cfgFile = Valmebex.Common.Files.DpExchangeCfgFile;
                    }

                    else if (workloadType == DpCommon.WorkloadType.SQL)
                    {
                        cfgFile = Valmebex.Common.Files.DpSqlCfgFile;
                    }

                    else if (workloadType == DpCommon.WorkloadType.FileSystem)
                    {
                        cfgFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                    }
                }
                // get private information selectively.
                string parameters = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamWorkload", QuoteForPowerShell(FmPropertySheet.WorkloadType.ToString()),
                                                                                                "piParamFileName", QuoteForPowerShell(_isRemoteComputer ? string.Empty : cfgFile));

                // Gives, for example, Get-FcmMmcPrivateInfo -Name PiGetVssBinding -Parameters
                // @{...}, where the hashtable is the one built above.
                string command = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetVssBinding", parameters);
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, command, computers, _credential);

                Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Command to invoke: [{0}]", command);

                // Item1 holds the returned objects and Item2 the error records.
                List<ErrorRecord> errors = results.Item2;

                // Any error record discards every returned object. InitializePageAsync then
                // discards the list, so a later activation loads it again.
                if (errors.Count == 0)
                {
                    // Each returned object's base object is read as a TsmFcmVssBindingInfo and
                    // appended in the order returned.
                    List<TsmFcmVssBindingInfo> item = _ps.GetBaseObjectList<TsmFcmVssBindingInfo>(results.Item1);
                    _vssBindingInfo.AddRange(item);
                    bSuccess = true;
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "{0} policy bindings loaded", item.Count);
                }
                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Return LoadVssBindingAsync()");
            return bSuccess;
        }


        /// <summary>
        /// Save changes of vss bindings
        /// </summary>
        private async Task<bool> SaveVssBindingAsync()
        {
            // Returns true only when the set command reports no error records; any exception, such
            // as a null grid cell value whose ToString is called, is traced and gives false.
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Enter SaveVssBindingAsync()");
            bool bSuccess = false;
            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);

                List<string> computers = new List<string>();
                if (_isRemoteComputer)
                {
                    computers.Add(_computer);
                }

                List<string> _resolution = new List<string>();
                // Cells 0 to 4 follow the designer's column order: server, component, backup type,
                // destination, policy. Hidden columns are still read. A value containing a space
                // is wrapped in double quotes, so a component "MY DB" with the other fields *,
                // FULL, LOCAL, STANDARD gives: VSSPOLICY * "MY DB" FULL LOCAL STANDARD.
                foreach (DataGridViewRow row in this.dataGridView_polBindingLocal.Rows)
                {
                    _resolution.Add("VSSPOLICY "
                        + (row.Cells[0].Value.ToString().Contains(" ") ? "\"" + row.Cells[0].Value.ToString() + "\"" : row.Cells[0].Value.ToString())
                        + " " + (row.Cells[1].Value.ToString().Contains(" ") ? "\"" + row.Cells[1].Value.ToString() + "\"" : row.Cells[1].Value.ToString())
                        + " " + (row.Cells[2].Value.ToString().Contains(" ") ? "\"" + row.Cells[2].Value.ToString() + "\"" : row.Cells[2].Value.ToString())
                        + " " + (row.Cells[3].Value.ToString().Contains(" ") ? "\"" + row.Cells[3].Value.ToString() + "\"" : row.Cells[3].Value.ToString())
                        + " " + (row.Cells[4].Value.ToString().Contains(" ") ? "\"" + row.Cells[4].Value.ToString() + "\"" : row.Cells[4].Value.ToString()));
                }

                // preserve the reserved entries
                if (_reservedBinding != null)
                {
                    // Reserved SQL rows are written after the grid rows, in the same field order
                    // and with the same quoting.
                    foreach (var row in _reservedBinding)
                    {
                        _resolution.Add(String.Format("VSSPOLICY {0} {1} {2} {3} {4}",
                            row.Server.Contains(' ') ? String.Format("\"{0}\"", row.Server) : row.Server,
                            row.Component.Contains(' ') ? String.Format("\"{0}\"", row.Component) : row.Component,
                            row.BackupType.Contains(' ') ? String.Format("\"{0}\"", row.BackupType) : row.BackupType,
                            row.BackupDestination.Contains(' ') ? String.Format("\"{0}\"", row.BackupDestination) : row.BackupDestination,
                            row.Policy.Contains(' ') ? String.Format("\"{0}\"", row.Policy) : row.Policy));
                    }
                }

                // delete and save file
                string cfgFile = string.Empty;

                DpCommon.WorkloadType workloadType;
                // The config path is chosen as in LoadVssBindingAsync: Exchange, SQL or file
                // system, otherwise empty.
                if (Enum.TryParse<DpCommon.WorkloadType>(FmPropertySheet.WorkloadType.ToString(), true, out workloadType))
                {
                    if (workloadType == DpCommon.WorkloadType.Exchange)
                    {
                        cfgFile = Valmebex.Common.Files.DpExchangeCfgFile;
                    }

                    else if (workloadType == DpCommon.WorkloadType.SQL)
                    {
                        cfgFile = Valmebex.Common.Files.DpSqlCfgFile;
                    }

                    else if (workloadType == DpCommon.WorkloadType.FileSystem)
                    {
                        cfgFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                    }
                }

                // get private information selectively.
                string parameters = string.Format("@{{{0}='{1}';{2}='{3}';{4}='{5}'}}", 
                    "PiParamWorkload",          QuoteForPowerShell(FmPropertySheet.WorkloadType.ToString()),
                    "PiParamVssBindingList",    QuoteForPowerShell(String.Join("\n", _resolution)),
                    "piParamFileName",          QuoteForPowerShell(_isRemoteComputer ? string.Empty : cfgFile));

                string command = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiSetVssBinding", parameters);
                Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Command to invoke: [{0}]", command);
                // Nothing is rebuilt or reloaded after the save; the grid keeps showing the rows
                // that were sent.
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, command, computers, _credential);

                List<ErrorRecord> errors = results.Item2;

                if(errors.Count == 0)
                {
                    bSuccess = true;
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Save vss policy binding succeed");
                }
                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "Return SaveVssBindingAsync()");
            return bSuccess;
        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted PowerShell string
        /// </summary>
        private static string QuoteForPowerShell(string value)
        {
            // A null value becomes an empty string, so the hashtable entry becomes ''.
            if (value == null)
            {
                return string.Empty;
            }
            // Escaping single quotes keeps a value from ending its quoted string early; for
            // example O'Brien becomes O''Brien.
            return System.Management.Automation.Language.CodeGeneration.EscapeSingleQuotedStringContent(value);
        }

        private void dataGridView_polBindingLocal_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Invalid cell values, such as an item missing from a combo column's list, are traced
            // instead of shown in the grid's default error dialog.
            e.ThrowException = false;
            Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, e.Exception);
        }

        /// <summary>
        /// Builds a catch-all row, appends it to _vssBindingInfo and rebinds the grid. The grid is
        /// bound to a plain list, which sends no change notices, so it is rebound to show the new
        /// row.
        /// </summary>
        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            // handle dataGridView rows
            string policy;
            // _policyList[0] is read only when STANDARD is absent and the list is not empty.
            if (_policyList.Contains("STANDARD") || _policyList.Count == 0)
            {
                // STANDARD is also used when no policies are loaded, so the new row's policy may
                // be missing from the combo items.
                policy = "STANDARD";
            }
            else
            {
                policy = _policyList[0];
            }
            var newRow = new TsmFcmVssBindingInfo()
            {
                Server = "*",
                Component = "*",
                BackupType = "*",
                Policy = policy,
                BackupDestination = _backupDestination[0]
            };

            _vssBindingInfo.Add(newRow);

            this.dataGridView_polBindingLocal.DataSource = null;
            // When this is the first row, all four combo columns get their item lists, including
            // the destination column, which BuildPolicyListUpdateUI may have left without one.
            if (_vssBindingInfo.Count == 1)
            {
                policyDataGridViewComboBoxColumn.DataSource = _policyList;
                BackupDestinationDataGridViewComboBox.DataSource = _backupDestination;
                ComponentDatGridViewComboBoxColumn.DataSource = _componentList;
                backupTypeDataGridViewComboBoxColumn.DataSource = _backupType;
            }

            this.dataGridView_polBindingLocal.DataSource = _vssBindingInfo;
            this.dataGridView_polBindingLocal.Refresh();

        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            // The index of the first selected grid row is used as the list index; -1 means no row
            // is selected and nothing is removed.
            int index = dataGridView_polBindingLocal.Rows.GetFirstRow(DataGridViewElementStates.Selected);
            if (index >= 0)
            {
                _vssBindingInfo.RemoveAt(index);
                // The plain list sends no change notices, so the grid is rebound to drop the
                // removed row.
                referesh_DataGrid();
            }
        }

        private void toolStripButtonUp_Click(object sender, EventArgs e)
        {
            int index = dataGridView_polBindingLocal.Rows.GetFirstRow(DataGridViewElementStates.Selected);
            // The first row cannot move up. Reverse over two items swaps them: with index 3 the
            // items at 2 and 3 change places and row 2 is selected.
            if (index > 0)
            {
                _vssBindingInfo.Reverse(index - 1, 2);
                referesh_DataGrid(index - 1);
            }
        }

        private void toolStripButtonDown_Click(object sender, EventArgs e)
        {
            int index = dataGridView_polBindingLocal.Rows.GetFirstRow(DataGridViewElementStates.Selected);
            // The bound against RowCount - 1 ensures a row below exists. With index 2 the items at
            // 2 and 3 swap and row 3 is selected.
            if (index >= 0 && index < dataGridView_polBindingLocal.RowCount - 1)
            {
                _vssBindingInfo.Reverse(index, 2);
                referesh_DataGrid(index + 1);
            }
        }

        /// <summary>
        /// Rebinding moves the selection, so the moved row is selected again afterwards; index must
        /// be a valid row of the rebound grid.
        /// </summary>
        private void referesh_DataGrid(int index)
        {
            this.dataGridView_polBindingLocal.DataSource = null;
            this.dataGridView_polBindingLocal.DataSource = _vssBindingInfo;
            this.dataGridView_polBindingLocal.Rows[index].Selected = true;
            this.dataGridView_polBindingLocal.Refresh();
        }

        private void referesh_DataGrid()
        {
            this.dataGridView_polBindingLocal.DataSource = null;
            this.dataGridView_polBindingLocal.DataSource = _vssBindingInfo;
            this.dataGridView_polBindingLocal.Refresh();
        }

        /// <summary>
        /// Shares SaveVssBindingAsync with IsOkayToContinueAsync; the true or false result is not
        /// used here.
        /// </summary>
        private async void buttonSave_Click(object sender, EventArgs e)
        {
            await SaveVssBindingAsync();
        }

        private void dataGridView_polBindingLocal_SelectionChanged(object sender, EventArgs e)
        {
            // Shows the detail values for the selected row's policy only while the detail panel is
            // visible. An exception, such as a row with no bound binding, is traced.
            try
            {
                if (panelDetail.Visible && dataGridView_polBindingLocal.SelectedRows.Count > 0)
                {
                    ITsmFcmVssBindingInfo vss = dataGridView_polBindingLocal.SelectedRows[0].DataBoundItem as ITsmFcmVssBindingInfo;
                    ProcessPolicyDetail(vss.Policy);
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
        }

        private void dataGridView_polBindingLocal_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Same refresh as on selection change, so editing the selected row's policy updates
            // the detail boxes at once.
            try
            {
                if (panelDetail.Visible && dataGridView_polBindingLocal.SelectedRows.Count > 0)
                {
                    ITsmFcmVssBindingInfo vss = dataGridView_polBindingLocal.SelectedRows[0].DataBoundItem as ITsmFcmVssBindingInfo;
                    ProcessPolicyDetail(vss.Policy);
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
        }

        private void ProcessPolicyDetail(string policy)
        {
            try
            {
                // The boxes take the values of the first record whose name equals the policy by
                // the culture-sensitive CompareTo. When no record matches, the boxes keep their
                // previous values.
                if (panelDetail.Visible && _polInfoList != null)
                {
                    foreach (ITsmFcmPolicyInfo iProPol in _polInfoList)
                    {
                        if (iProPol.PolicyName.CompareTo(policy) == 0)
                        {
                            textBoxVerExists.Text = iProPol.PolicyVersions;
                            textBoxRetExtra.Text = iProPol.PolicyDays;
                            textBoxRetOnly.Text = iProPol.PolicyRetOnly;
                            textBoxVerDeleted.Text = iProPol.PolicyVerDeleted;

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
        }
        #region MMC callback trace function

        /// <summary>
        /// Trace hook given to every capability manager. A message that is not a string is passed
        /// on as null.
        /// </summary>
        private void TraceCallback(Object message)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, message as string);
        }
        #endregion

    }
}
