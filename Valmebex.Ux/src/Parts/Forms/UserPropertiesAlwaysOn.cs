/*
 * Shows the AlwaysOn node name configured for a SQL workload on a property page and lets the user
 * switch its use on or off. On activation it queries computer information, locally or through the
 * scope node's name and credential, to learn the cluster name. It then submits a background task
 * that reads configuration items, keeps the ALWAYSONNode and USEALWAYSONnode values, and falls
 * back to the cluster name when no node name is set. On leaving the page, a checkbox state that
 * differs from the loaded value is written by a second background task, and a successful save
 * makes it the new baseline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;

using Capability.Contracts.Common;
using Capability.Contracts.Mmc;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Mmc;
using Capability.Manager.Sql;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Parts.Forms
{
    public class UserPropertiesAlwaysOn : FcmPropertiesUserControl
    {
        /// <summary>
        /// Set just before the load task is submitted and cleared in
        /// PopulateDisplayBackgroundWorkComplete; while set, SetActiveAsync does not reload and the
        /// Apply button is held disabled.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Node name from the configuration, or the cluster name when that is empty; an empty value
        /// makes the page disable the checkbox and show a not-supported message.
        /// </summary>
        private string _alwaysonNodeName = string.Empty;
        /// <summary>
        /// Last loaded or saved USEALWAYSONnode value, the baseline that the checkbox's YES/NO
        /// string is compared against, ignoring case.
        /// </summary>
        private string _useAlwaysonNode = string.Empty;
        /// <summary>
        /// Empty when the computer information reports the cluster name "None" in any letter case.
        /// </summary>
        private string _clusterName = string.Empty;
        /// <summary>
        /// Rebuilt by IndentifyChange with at most one USEALWAYSONnode item; handed to the save
        /// context as its option list and read back by ApplyChange after a successful save.
        /// </summary>
        private List<ISqlCfgItem> _setOptList = new List<ISqlCfgItem>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.BindingSource availabilityReplicaPropertiesBindingSource;
        private System.Windows.Forms.BindingSource availabilityDatabasePropertiesBindingSource;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxAlwaysOnNodename;
        private System.Windows.Forms.Label labelAlwaysOnNodename;
        private System.Windows.Forms.CheckBox checkBoxUseAlwaysOnNode;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;

        public UserPropertiesAlwaysOn(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reading has a side effect: it recomputes dirtiness with SettingsChanged and stores it on
        /// the page. Writing also sets the Apply button, which stays disabled while a load is
        /// running even if the page is dirty.
        /// </summary>
        private bool PageIsDirty
        {
            get
            {
                FmPropertyPage.IsDirty = SettingsChanged();
                return FmPropertyPage.IsDirty;
            }

            set
            {
                FmPropertyPage.IsDirty = value;
                FmPropertySheet.ApplyButtonEnabled = value && !_refreshIsInProgress;
            }
        }

        /// <summary>
        /// Does nothing but adjust controls while a load is running, so reactivating the page
        /// during a load submits no second task.
        /// </summary>
        public async override Task SetActiveAsync()
        {
            if (!_refreshIsInProgress)
            {
                // servers and cred stay null when there is no scope node or it is the local
                // computer, and those nulls go to the computer-information query.
                List<string> servers = null;
                PSCredential cred = null;
                IFcmMmcComputerInformation computerInfo = null;

                FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.AlwaysOn);
                // Get scope node data if any
                if (this.FmPropertySheet.MyComputerScopeNode != null && !this.FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    cred = ScopeNodeManager.GetCredential(this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    servers = new List<string>() { ScopeNodeManager.GetComputerName(this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId) };
                }
                ICapabilityManagerMmc mMc = new CapabilityManagerMmcPS();
                mMc.TraceMMC = new Action<object>(this.TraceCallback);
                computerInfo = await mMc.GetFcmMmcComputerInformationAsync(servers, cred);
                FmPropertySheet.EndAsyncOperation();

                // For example, ClusterName "none" gives isClustered false and an empty
                // _clusterName; any other value is kept as the cluster name.
                bool isClustered = (string.Compare(computerInfo.ClusterName, "None", true) == 0) ? false : true;
                _clusterName = isClustered ? computerInfo.ClusterName : string.Empty;
                Tm.TraceInformation(Tm.TraceFm, "_clusterName is {0}", _clusterName);

                // Runs after _clusterName is set, because the background load reads it for the
                // node-name fallback.
                InitializePage();
            }

            // InitializePage has just set the flag, so on a fresh load this disables Apply until
            // the task finishes.
            FmPropertySheet.ApplyButtonEnabled = !_refreshIsInProgress;
            textBoxMessage.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Builds an empty context for the current scope node and submits the load task with its
        /// three callbacks. The flag is raised before submission so that overlapping activations
        /// are blocked, and IsInitialized lets IsOkayToContinue save later. A failure here is only
        /// traced.
        /// </summary>
        private void InitializePage()
        {
            try
            {
                // Populate SqlContext with values.
                ISqlContext context = new SqlContext()
                {
                    CommandList = new List<string[]>(),
                };

                SqlData sqlData = new SqlData()
                {
                    Context = context,
                    NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>(),
                };

                // Setup the background task for loading the page config data.
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "LoadPageCfgData",
                    MyData = sqlData,
                    Description = FmString.LoadPageCfgData,
                    BackgroundWork = PopulateDisplayBackgroundWork,
                    UpdateUI = PopulateDisplayUpdateUI,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete,
                };

                // Start background task.
                _refreshIsInProgress = true;
                FmPropertySheet.SubmitTask(task);

                FmPropertyPage.IsInitialized = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #region Task

        /// <summary>
        /// Runs as the load task's background work; any exception from LoadPageCfgData is traced,
        /// and the task is returned either way so the completion handler still runs.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData sqlData = task.MyData as SqlData;

                LoadPageCfgData(sqlData, task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return task;
        }

        /// <summary>
        /// Background work of the save task. It picks the target the same way LoadPageCfgData does,
        /// remote name and credential or the local configuration file, and writes the context's
        /// option list.
        /// </summary>
        public WorkloadTask SaveConfigBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData sqlData = task.MyData as SqlData;
                ISqlContext context = sqlData.Context;

                ICapabilityManagerSql capMgr = CapabilityManagerSqlFactory.Create();
                capMgr.TraceMMC = new Action<object>(this.TraceCallback);

                // Standard prep for all task background work
                if (context.commonStatusDelegate == null)
                    context.commonStatusDelegate = task.CallbackFromUnmanaged;

                if (context.TsmPwdCallbackFunc == null)
                    context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;

                // Check if we are Remote or Local mode
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    // MyComputerScopeNode is null to indicate local mode or non-null to indicate remote mode.
                    // Remote mode takes computername and credentials
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    // Local mode takes dp.ini file path as a configFile setting
                    context.ConfigFile = Files.DpSqlCfgFile;
                }

                // Only a return of 0 updates the baseline; on any other value _useAlwaysonNode
                // keeps the old setting, so the page still compares against it.
                int ret = capMgr.SetSqlCfgDataToCfgFile(context);
                if (ret == 0)
                {
                    ApplyChange();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return task;
        }

        /// <summary>
        /// Shared by the load and save tasks. It reports status, recomputes dirtiness, and then
        /// clears the in-progress flag.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Get messages from the background task.
                UpdateTaskStatusFields(task);

                PageIsDirty = SettingsChanged();
                _refreshIsInProgress = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        /// <summary>
        /// Copies the values gathered by the load into the controls, using the fields written by
        /// LoadPageCfgData.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // get updated data and update the UI
                textBoxAlwaysOnNodename.Text = _alwaysonNodeName;
                // No node name and no cluster fallback means the checkbox cannot be used, so it is
                // disabled and an information icon and message are shown.
                if (string.IsNullOrEmpty(_alwaysonNodeName))
                {
                    // does not installed on Always On Node
                    checkBoxUseAlwaysOnNode.Enabled = false;
                    textBoxMessage.Text = FmString.NotSupportAlwaysOnNode;
                    pictureBoxMessage.Image = FmImage.Info.ToBitmap();
                }
                else
                {
                    // Checked only for the YES string, ignoring case: "yes" checks the box, while
                    // the NO string or an empty value leave it unchecked. A change to Checked
                    // raises CheckedChanged, which recomputes dirtiness.
                    bool check = (!string.IsNullOrEmpty(_useAlwaysonNode) && _useAlwaysonNode.Equals(SqlSettingConstants.YES, StringComparison.CurrentCultureIgnoreCase));
                    Tm.TraceInformation(Tm.TraceFm, "_useAlwaysonNode is {0}, enable is {1}.", _useAlwaysonNode, check);
                    checkBoxUseAlwaysOnNode.Checked = check;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Turns the context status into task result text and page messages.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            // sets status and messages.

            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Starts at -1 so that a missing context or status is treated as a failure and
                // shows the error image.
                int rc = -1;
                List<string> messageList = null;

                SqlData sqlData = task.MyData as SqlData;
                ISqlContext context = sqlData.Context;
                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;
                    rc = status.RC;
                    messageList = status.Messages;
                }

                if (rc == 0)
                {
                    task.Result = FmString.Succeeded;
                }
                else
                {
                    task.Result = FmString.Failed;
                    pictureBoxMessage.Image = FmImage.Error.ToBitmap();
                }

                // An empty message list leaves textBoxMessage as it was.
                if (messageList == null || messageList.Count == 0)
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // For example, messages "a\n" and "b" join to "a\n, b"; Trim leaves it, since
                    // the newline is not at an end, and Replace gives "a , b".
                    task.Messages = string.Join(", ", messageList.ToArray()).Trim().Replace("\n", " ");
                    textBoxMessage.Text = task.Messages;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Reads all configuration items and keeps the two AlwaysOn values. The fields are not
        /// cleared first, so an item missing from this read keeps whatever the field already held.
        /// </summary>
        private void LoadPageCfgData(SqlData sqlData, WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                ICapabilityManagerSql capMgr = CapabilityManagerSqlFactory.Create();
                capMgr.TraceMMC = new Action<object>(this.TraceCallback);

                ISqlContext context = sqlData.Context;

                // Standard prep for all task background work
                if (context.commonStatusDelegate == null)
                    context.commonStatusDelegate = task.CallbackFromUnmanaged;

                if (context.TsmPwdCallbackFunc == null)
                    context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;

                // Check if we are Remote or Local mode
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    // MyComputerScopeNode is null to indicate local mode or non-null to indicate remote mode.
                    // Remote mode takes computername and credentials
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    // Local mode takes dp.ini file path as a configFile setting
                    context.ConfigFile = Files.DpSqlCfgFile;
                }

                List<ISqlCfgItem> resultSqlCfgItemList = capMgr.GetSqlCfgDataFromCfgFile(context);

                // If Status is null, this access throws and the exception is traced by the catch
                // below.
                if (context.Status.RC == 0)
                {
                    // When a name appears more than once, the last matching item wins.
                    foreach (ISqlCfgItem sci in resultSqlCfgItemList)
                    {
                        if (SqlSettingConstants.IsSameValue(sci.ConfigName, "ALWAYSONNode"))
                        {
                            this._alwaysonNodeName = sci.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(sci.ConfigName, "USEALWAYSONnode"))
                        {
                            this._useAlwaysonNode = sci.ConfigValue;
                        }
                    }
                    Tm.TraceInformation(Tm.TraceFm, "_alwaysonNodeName is {0}, _useAlwaysonNode is {1}.", _alwaysonNodeName, _useAlwaysonNode);
                    // The cluster name is used only when the configuration gave no node name and
                    // the machine reported a cluster.
                    if (string.IsNullOrEmpty(_alwaysonNodeName) && !string.IsNullOrEmpty(_clusterName))
                    {
                        _alwaysonNodeName = _clusterName;
                        Tm.TraceInformation(Tm.TraceFm, "_alwaysonNodeName used _clusterName {0}", _alwaysonNodeName);
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetSqlCfgDataFromCfgFile failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// A message that is not a string reaches the trace as null.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }
        #endregion

        /// <summary>
        /// Clears old error indicators, then validates and saves only once the page has been
        /// initialized. ret starts true, so an exception still lets the sheet continue.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            bool ret = true;

            try
            {
                ClearErrorIndicators();

                if (FmPropertyPage.IsInitialized)
                {
                    ret = ValidateParameters();
                    if (ret)
                    {
                        ExitPage();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return ret;
        }

        /// <summary>
        /// Submits a save only when IndentifyChange found a difference. UpdateUI is null because
        /// nothing needs redrawing, and the completion handler is the one used by the load.
        /// </summary>
        private void ExitPage()
        {
            IndentifyChange();

            if (_setOptList.Count > 0)
            {
                // Populate SqlContext with values.
                ISqlContext context = new SqlContext()
                {
                    CfgOptionList = _setOptList,
                    CommandList = new List<string[]>(),
                };

                SqlData sqlData = new SqlData()
                {
                    Context = context,
                    NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>(),
                };

                // Setup the background task for saving the page config data.
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "SavePageCfgData",
                    MyData = sqlData,
                    Description = FmString.SavePageCfgData,
                    BackgroundWork = SaveConfigBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete,
                };

                // Start background task.
                FmPropertySheet.SubmitTask(task);
            }
        }

        /// <summary>
        /// Rebuilds _setOptList from the checkbox. For example, loaded "YES" with the box unchecked
        /// gives the NO string; the case-insensitive compare differs, so one USEALWAYSONnode item
        /// is added.
        /// </summary>
        private void IndentifyChange()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (_setOptList != null)
                {
                    _setOptList.Clear();

                    string setStr = string.Empty;
                    if (checkBoxUseAlwaysOnNode.Checked)
                    {
                        setStr = SqlSettingConstants.YES;
                    }
                    else
                    {
                        setStr = SqlSettingConstants.NO;
                    }

                    if (string.Compare(_useAlwaysonNode, setStr, true) != 0)
                    {
                        _setOptList.Add(new SqlCfgItem() { ConfigName = "USEALWAYSONnode", ConfigValue = setStr });
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Uses the same comparison as IndentifyChange, but only reports whether it differs and
        /// builds no list.
        /// </summary>
        private bool SettingsChanged()
        {
            string setStr = string.Empty;
            if (checkBoxUseAlwaysOnNode.Checked)
            {
                setStr = SqlSettingConstants.YES;
            }
            else
            {
                setStr = SqlSettingConstants.NO;
            }

            if(string.Compare(_useAlwaysonNode, setStr, true) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs after a successful save and copies the saved value into the baseline, so
        /// SettingsChanged reports no change for it afterwards.
        /// </summary>
        private void ApplyChange()
        {
            foreach (ISqlCfgItem sci in _setOptList)
            {
                if (SqlSettingConstants.IsSameValue(sci.ConfigName, "USEALWAYSONnode"))
                {
                    _useAlwaysonNode = sci.ConfigValue;
                }
            }
        }

        /// <summary>
        /// Always returns true, so an initialized page always goes on to ExitPage.
        /// </summary>
        private bool ValidateParameters()
        {
            bool ret = true;

            return ret;
        }

        /// <summary>
        /// Resets the error provider and the message area before each continue check.
        /// </summary>
        private void ClearErrorIndicators()
        {
            errorProvider1.Clear();
            textBoxMessage.Text = string.Empty;
            pictureBoxMessage.Image = null;
        }

        /// <summary>
        /// Wired to CheckedChanged in InitializeComponent; it is also raised when
        /// PopulateDisplayUpdateUI changes Checked.
        /// </summary>
        private void checkBoxUseAlwaysOnNode_CheckedChanged(object sender, EventArgs e)
        {
            PageIsDirty = SettingsChanged();
        }

        /// <summary>
        /// Disposes the designer container, which owns the error provider and binding sources,
        /// before the base disposal.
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
        /// Designer layout: text and placement come from the control's resources, both text boxes
        /// are read-only, and the binding sources are typed to the availability replica and
        /// database property classes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesAlwaysOn));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.availabilityReplicaPropertiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.availabilityDatabasePropertiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelAlwaysOnNodename = new System.Windows.Forms.Label();
            this.textBoxAlwaysOnNodename = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxUseAlwaysOnNode = new System.Windows.Forms.CheckBox();
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityReplicaPropertiesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityDatabasePropertiesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // availabilityReplicaPropertiesBindingSource
            // 
            this.availabilityReplicaPropertiesBindingSource.DataSource = typeof(Valmebex.Ux.Workloads.SQL.Objects.AvailabilityReplicaProperties);
            // 
            // availabilityDatabasePropertiesBindingSource
            // 
            this.availabilityDatabasePropertiesBindingSource.DataSource = typeof(Valmebex.Ux.Workloads.SQL.Objects.AvailabilityDatabaseProperties);
            // 
            // labelAlwaysOnNodename
            // 
            resources.ApplyResources(this.labelAlwaysOnNodename, "labelAlwaysOnNodename");
            this.labelAlwaysOnNodename.Name = "labelAlwaysOnNodename";
            // 
            // textBoxAlwaysOnNodename
            // 
            this.textBoxAlwaysOnNodename.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxAlwaysOnNodename, "textBoxAlwaysOnNodename");
            this.textBoxAlwaysOnNodename.Name = "textBoxAlwaysOnNodename";
            this.textBoxAlwaysOnNodename.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxUseAlwaysOnNode
            // 
            resources.ApplyResources(this.checkBoxUseAlwaysOnNode, "checkBoxUseAlwaysOnNode");
            this.checkBoxUseAlwaysOnNode.Name = "checkBoxUseAlwaysOnNode";
            this.checkBoxUseAlwaysOnNode.UseVisualStyleBackColor = true;
            this.checkBoxUseAlwaysOnNode.CheckedChanged += new System.EventHandler(this.checkBoxUseAlwaysOnNode_CheckedChanged);
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // UserPropertiesAlwaysOn
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.checkBoxUseAlwaysOnNode);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxAlwaysOnNodename);
            this.Controls.Add(this.labelAlwaysOnNodename);
            this.Name = "UserPropertiesAlwaysOn";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityReplicaPropertiesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityDatabasePropertiesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
