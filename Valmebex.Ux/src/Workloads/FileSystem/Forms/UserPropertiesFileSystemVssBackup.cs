/*
 * A property page that loads, shows, validates and saves a file-system backup configuration for
 * the selected computer node: backup destination, local and remote node names and a just-in-time
 * VSS flag. On first activation SetActiveAsync runs InitializePageAsync. That calls
 * LoadPageCfgDataAsync, which first runs CheckServerConfig to set the two configuration flags from
 * an OemLayer, then reads the settings on a worker task; PopulateDisplayUpdateUI then copies them
 * into the controls. IsOkayToContinueAsync validates the controls and calls SavePageCfgDataAsync,
 * which writes only when a control differs from the cached fields and refreshes the cache after a
 * successful write. The private fields hold the last loaded or saved values, and the two flags
 * decide which controls are enabled.
 */
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Mmc;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common;
using Valmebex.Ux.Workloads.Common.Objects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    public class UserPropertiesFileSystemVssBackup : FcmPropertiesUserControl
    {
        //flags for UI states
        private bool _refreshIsInProgress;
        /// <summary>
        /// Last loaded or saved backup destination; SavePageCfgDataAsync compares it, ignoring
        /// case, with the combo box selection to detect a change.
        /// </summary>
        private string _destination = "";
        /// <summary>
        /// Set by CheckServerConfig together with _isTsmConfigured; both stay false if that check
        /// throws on first load.
        /// </summary>
        private bool _isLocalConfigured;
        /// <summary>
        /// Enables the remote node name box, and when false together with a true
        /// _isLocalConfigured, locks the destination combo box.
        /// </summary>
        private bool _isTsmConfigured;
        private string _localNodeName = "";
        private string _remoteNodeName = "";
        /// <summary>
        /// Raw flag text from the configuration; the display matches it against Constants.YesValues
        /// and the save compares it with "Yes" or "No", ignoring case.
        /// </summary>
        private string _jitEnabled = "";

        private IContainer components;
        private ErrorProvider errorProvider1;
        private TextBox textBoxLocalNodeName;
        private Label localNodeNameLabel;
        private CheckBox JITVSScheckBox;
        private ComboBox comboBoxDestination;
        private Label backupDestinationLabel;
        private TextBox textBoxRemoteNodeName;
        private Label remoteNodeNameLabel;
        private PictureBox pictureBoxMessage;
        private TextBox textBoxMessage;

        /// <summary>
        /// Handed to the capability manager as its TraceMMC hook; a message that is not a string is
        /// traced as null because of the as cast.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        public UserPropertiesFileSystemVssBackup(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resetting IsInitialized makes the next SetActiveAsync load the page; Apply stays
        /// disabled until SetActiveAsync finishes.
        /// </summary>
        private void UserPropertiesFileSystemVssBackup_Load(object sender, EventArgs e)
        {
            //init UI state flags
            FmPropertyPage.IsInitialized = false;
            // disable the apply button throughout the initialization and only enable it at the end
            FmPropertySheet.ApplyButtonEnabled = false;
        }

        #region User control overrides

        /// <summary>
        /// Called by the UX when to set each page active in the property sheet.
        /// </summary>
        public async override Task SetActiveAsync()
        {
            // The in-progress flag blocks a second load while the first is awaiting, and
            // IsInitialized skips later loads; a failed load leaves IsInitialized false, so the
            // next activation tries again.
            if (!_refreshIsInProgress && !FmPropertyPage.IsInitialized)
            {
                _refreshIsInProgress = true;
                FmPropertyPageInfo page = FmPropertyPage;
                page.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }

            //enable apply button at the nd of the initialization
            FmPropertySheet.ApplyButtonEnabled = true;
        }
        private async Task<bool> InitializePageAsync()
        {
            bool rc = false;
            FsContext context = new FsContext();
            TsmData tsmData = new TsmData
            {
                Context = context,
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };
            // The context is created just above, so this normally installs CallbackTSMPwdCheck
            // before the load uses the context.
            if (context.TsmPwdCallbackFunc == null)
            {
                context.TsmPwdCallbackFunc = CallbackTSMPwdCheck;
            }

            rc = await LoadPageCfgDataAsync(tsmData);
            // Runs even when loading failed, so the controls then show the field defaults: Local
            // destination, empty node names and an unchecked box.
            PopulateDisplayUpdateUI();
            return rc;
        }

        private async Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;
            try
            {
                // Paired with EndAsyncOperation in both the success path and the catch block.
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);
                string message = string.Empty;
                //check if local and remote nodename is configured in the server
                await CheckServerConfig();

                IFsContext context = tsmData.Context as IFsContext;
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create();
                cmfs.TraceMMC = TraceCallback;
                // A remote node needs its credential and computer name in the context; a local or
                // missing node reads the local configuration file path instead.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Files.DpFileSystemCfgFile;
                }
                // GetFsConfig runs on a thread-pool thread so the UI thread is free while it
                // works; success is judged afterwards from context.Status, not from the returned
                // object.
                IFsConfigFile cf = await Task<IFsConfigFile>.Run(() =>
                {
                    IFsConfigFile cfgFile = cmfs.GetFsConfig(context);

                    return cfgFile;
                });
                // RC 0 copies the four values into the cache fields; any other RC leaves the
                // fields unchanged and joins the status messages with newlines for display.
                if (context.Status.RC == 0)
                {
                    rc = true;
                    _destination = cf.BackupDestination;
                    _localNodeName = cf.LocalDsmAgentNode;
                    _remoteNodeName = cf.RemoteDsmAgentNode;
                    _jitEnabled = cf.JITEnabled;
                    Tm.TraceInformation(Tm.TraceFm, "_destination is {0}", _destination);
                    Tm.TraceInformation(Tm.TraceFm, "_localNodeName is {0}", _localNodeName);
                    Tm.TraceInformation(Tm.TraceFm, "_remoteNodeName is {0}", _remoteNodeName);
                    Tm.TraceInformation(Tm.TraceFm, "_jitEnabled is {0}", _jitEnabled);
                }
                else
                {
                    message = String.Join("\n", context.Status.Messages);
                    Tm.TraceInformation(Tm.TraceFm, "GetFsConfig failed RC={0}", context.Status.RC);
                }
                // On success the message is empty, which clears any earlier error shown in the
                // box.
                textBoxMessage.Text = message;
                textBoxMessage.Refresh();

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                // An exception leaves rc false, so SetActiveAsync leaves the page uninitialized.
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        private async Task CheckServerConfig()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                IComputer iComputer = ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode);
                OemLayer oemLayer = new OemLayer(iComputer);
                await oemLayer.RefreshAsync();

                var fm4OemVisibility = oemLayer.Visibility;
                var isConnectedToFcmServer = oemLayer.IsConnectedToFcmServer;

                // Flag results by visibility: FCMTSM connected gives local only; FCMTSM not
                // connected gives both; TSM gives TSM only; FCM connected gives local only; FCM
                // not connected gives TSM only; any other value gives neither.
                if (fm4OemVisibility == OemLayerBase.OemVisibility.FCMTSM)
                {
                    if (isConnectedToFcmServer)
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = true;
                    }
                }
                else if (fm4OemVisibility == OemLayerBase.OemVisibility.TSM)
                {
                    _isLocalConfigured = false;
                    _isTsmConfigured = true;
                }
                else if (fm4OemVisibility == OemLayerBase.OemVisibility.FCM)
                {
                    if (isConnectedToFcmServer)
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        _isLocalConfigured = false;
                        _isTsmConfigured = true;
                    }
                }
                else
                {
                    _isLocalConfigured = false;
                    _isTsmConfigured = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the flags keep their previous values, which are false before any
                // successful check.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceInformation(Tm.TraceFm, "_isLocalConfigured is {0}", _isLocalConfigured);
            Tm.TraceInformation(Tm.TraceFm, "_isTsmConfigured is {0}", _isTsmConfigured);
            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion

        //This function populate the default setting from DP.cfg.xml and display them to page
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                //set default setting for backup destination
                if (string.Compare(_destination, "TSM", true) == 0)
                {
                    comboBoxDestination.Text = "TSM";
                    comboBoxDestination.SelectedIndex = 1;
                }
                else if (string.Compare(_destination, "Both", true) == 0)
                {
                    comboBoxDestination.Text = "Both";
                    comboBoxDestination.SelectedIndex = 2;
                }
                else
                {
                    comboBoxDestination.Text = "Local";
                    comboBoxDestination.SelectedIndex = 0;
                }
                // DropDownList stops free typing, so SelectedItem is always one of the three
                // items.
                comboBoxDestination.DropDownStyle = ComboBoxStyle.DropDownList;
                // With only local storage configured the destination cannot be changed;
                // ValidateParameters also requires Local in that case.
                if (_isLocalConfigured && !_isTsmConfigured)
                {
                    comboBoxDestination.Enabled = false;
                }
                else
                {
                    comboBoxDestination.Enabled = true;
                }
                comboBoxDestination.Visible = true;
                comboBoxDestination.BringToFront();
                comboBoxDestination.Focus();

                //display local node name
                textBoxLocalNodeName.Text = _localNodeName;
                textBoxLocalNodeName.Enabled = true;

                //display remote node name
                textBoxRemoteNodeName.Text = _remoteNodeName;
                // The remote name is editable only when TSM is configured, and
                // SavePageCfgDataAsync writes it only while this box is enabled.
                textBoxRemoteNodeName.Enabled = _isTsmConfigured;

                //update just in time VSS status
                if (_jitEnabled != null)
                {
                    // The value is upper-cased before lookup, so "yes" becomes "YES"; a null or
                    // unmatched value leaves the box unchecked.
                    if (StringUtils.ExistsInArray(Constants.YesValues, _jitEnabled.ToUpper()))
                    {
                        JITVSScheckBox.Checked = true;
                    }
                    else
                    {
                        JITVSScheckBox.Checked = false;
                    }
                }
                else
                {
                    JITVSScheckBox.Checked = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Validates on every text change so errorProvider1 shows or clears its indicator as the
        /// user types.
        /// </summary>
        private void textBoxLocalNodeName_TextChanged(object sender, EventArgs e)
        {
            ErrorHandler errorHandler = new ErrorHandler();
            errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);
        }

        private void textBoxRemoteNodeName_TextChanged(object sender, EventArgs e)
        {
            // A blank or whitespace-only remote name is not validated here or in
            // ValidateParameters.
            string backupDestination = textBoxRemoteNodeName.Text.Trim();
            //only validate when user enters something.
            //if textbox is empty it is the same as Local backup
            if (!string.IsNullOrEmpty(backupDestination))
            {
                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
            }
        }
        #region User control overrides
        public async override Task<bool> IsOkayToContinueAsync()
        {
            bool rc = false;

            try
            {
                
                FmPropertySheet.ApplyButtonEnabled = false;

                // Before a successful load, or while one is running, nothing is validated or saved
                // and the method returns false.
                if ((!_refreshIsInProgress) && (FmPropertyPage.IsInitialized))
                {
                    rc = ValidateParameters();

                    if (rc)
                    {
                        // A new context is built for the save, so nothing set on the load context
                        // carries over.
                        FsContext context = new FsContext();
                        TsmData tsmData = new TsmData
                        {
                            Context = context,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };
                        rc = await SavePageCfgDataAsync(tsmData);
                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", rc);
                    }
                }
                
                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return rc;
        }
        #endregion

        private bool ValidateParameters()
        {
            bool rc = true;
            ErrorHandler errorHandler = new ErrorHandler();

            // When only local storage is configured, the destination must be Local.
            if (_isLocalConfigured && (!_isTsmConfigured))
            {
                rc = rc && errorHandler.ValidateBackupDestination(errorProvider1, comboBoxDestination, "Local");
            }

            // The && short-circuits, so after a failed check later validators are not called and
            // their error indicators are not updated.
            rc = rc && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);
            string backupDestination = textBoxRemoteNodeName.Text.Trim();
            //only validate when user enters something.
            //if textbox is empty it is the same as Local backup
            if (!string.IsNullOrEmpty(backupDestination))
            {
                rc = rc && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
            }

            return rc;
        }

        private async Task<bool> SavePageCfgDataAsync(TsmData tsmData)
        {
            bool rc = false;

            try
            {
                //get changed values
                if ((string.Compare(_destination, comboBoxDestination.SelectedItem.ToString(), true) != 0) ||
                    (string.Compare(_localNodeName, textBoxLocalNodeName.Text, true) != 0) ||
                    (string.Compare(_remoteNodeName, textBoxRemoteNodeName.Text, true) != 0) ||
                    (string.Compare(_jitEnabled, JITVSScheckBox.Checked ? "Yes" : "No", true) != 0))
                {
                    IFsContext context = tsmData.Context as IFsContext;
                    FsConfigFile config = new FsConfigFile();
                    if (config != null)
                    {
                        string message = "";

                        //update dp settings
                        if (comboBoxDestination.SelectedItem != null)
                        {
                            // An empty value is written as two double-quote characters rather than
                            // an empty string; the node names below follow the same rule.
                            config.BackupDestination = comboBoxDestination.SelectedItem.ToString();
                            if (string.IsNullOrEmpty(config.BackupDestination))
                            {
                                config.BackupDestination = "\"\"";
                            }
                        }

                        config.LocalDsmAgentNode = textBoxLocalNodeName.Text;
                        if (string.IsNullOrEmpty(config.LocalDsmAgentNode))
                        {
                            config.LocalDsmAgentNode = "\"\"";
                        }

                        // When the remote box is disabled, RemoteDsmAgentNode is left as a new
                        // FsConfigFile sets it.
                        if (textBoxRemoteNodeName.Enabled)
                        {
                            config.RemoteDsmAgentNode = textBoxRemoteNodeName.Text;
                            if (string.IsNullOrEmpty(config.RemoteDsmAgentNode))
                            {
                                config.RemoteDsmAgentNode = "\"\"";
                            }
                        }

                        // The flag is always written as "Yes" or "No", whatever form the loaded
                        // value had.
                        if (JITVSScheckBox.Checked)
                        {
                            config.JITEnabled = "Yes";
                        }
                        else
                        {
                            config.JITEnabled = "No";
                        }
                        context.CfgFile = config;
                        ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create();
                        cmfs.TraceMMC = TraceCallback;
                        // Same remote-or-local target choice as in LoadPageCfgDataAsync, so the
                        // save goes to the node the page loaded from.
                        if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                        {
                            context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            context.ConfigFile = Files.DpFileSystemCfgFile;
                        }
                        FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);
                        try
                        {
                        // SetFsConfig runs on a thread-pool thread; the finally below ends the
                        // async operation even if it throws.
                        IFsStatus status = await Task<IFsStatus>.Run(() =>
                        {
                            IFsStatus stat = cmfs.SetFsConfig(context);

                            return stat;
                        });
                        if (status.RC == 0)
                        {
                            message = "";
                            rc = true;
                            // Refreshing the cache makes a second save without edits a no-op; the
                            // remote name is cached from the box even when it was disabled and not
                            // written.
                            _destination = comboBoxDestination.SelectedItem.ToString();
                            _localNodeName = textBoxLocalNodeName.Text;
                            _remoteNodeName = textBoxRemoteNodeName.Text;
                            _jitEnabled = config.JITEnabled;
                        }
                        else
                        {
                            // On failure the cache is kept, so the next save sees the same
                            // differences and tries again.
                            message = String.Join("\n", status.Messages);
                            Tm.TraceError(Tm.TraceFm, status.RC, "SetFsConfig failed RC={0}: {1}", status.RC, message);
                        }
                        textBoxMessage.Text = message;
                        textBoxMessage.Refresh();
                        }
                        finally
                        {
                            FmPropertySheet.EndAsyncOperation();
                        }
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
                    // No differences counts as success, so the sheet may continue without a write.
                    rc = true;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves rc false, which stops the sheet from continuing.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns errorProvider1.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls and loads their text and layout from resources; the combo items come
        /// from three resource strings whose order must match the indexes used in
        /// PopulateDisplayUpdateUI, and the Load handler is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserPropertiesFileSystemVssBackup));
            errorProvider1 = new ErrorProvider(components);
            textBoxLocalNodeName = new TextBox();
            localNodeNameLabel = new Label();
            JITVSScheckBox = new CheckBox();
            comboBoxDestination = new ComboBox();
            backupDestinationLabel = new Label();
            textBoxRemoteNodeName = new TextBox();
            remoteNodeNameLabel = new Label();
            pictureBoxMessage = new PictureBox();
            textBoxMessage = new TextBox();
            ((ISupportInitialize)(errorProvider1)).BeginInit();
            ((ISupportInitialize)(pictureBoxMessage)).BeginInit();
            SuspendLayout();
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // textBoxLocalNodeName
            // 
            resources.ApplyResources(textBoxLocalNodeName, "textBoxLocalNodeName");
            textBoxLocalNodeName.Name = "textBoxLocalNodeName";
            textBoxLocalNodeName.TextChanged += new EventHandler(textBoxLocalNodeName_TextChanged);
            // 
            // localNodeNameLabel
            // 
            resources.ApplyResources(localNodeNameLabel, "localNodeNameLabel");
            localNodeNameLabel.Name = "localNodeNameLabel";
            // 
            // JITVSScheckBox
            // 
            resources.ApplyResources(JITVSScheckBox, "JITVSScheckBox");
            JITVSScheckBox.Name = "JITVSScheckBox";
            JITVSScheckBox.UseVisualStyleBackColor = true;
            // 
            // comboBoxDestination
            // 
            comboBoxDestination.FormattingEnabled = true;
            comboBoxDestination.Items.AddRange(new object[] {
                resources.GetString("comboBoxDestination.Items"),
                resources.GetString("comboBoxDestination.Items1"),
                resources.GetString("comboBoxDestination.Items2")});
            resources.ApplyResources(comboBoxDestination, "comboBoxDestination");
            comboBoxDestination.Name = "comboBoxDestination";
            // 
            // backupDestinationLabel
            // 
            resources.ApplyResources(backupDestinationLabel, "backupDestinationLabel");
            backupDestinationLabel.Name = "backupDestinationLabel";
            // 
            // textBoxRemoteNodeName
            // 
            resources.ApplyResources(textBoxRemoteNodeName, "textBoxRemoteNodeName");
            textBoxRemoteNodeName.Name = "textBoxRemoteNodeName";
            textBoxRemoteNodeName.TextChanged += new EventHandler(textBoxRemoteNodeName_TextChanged);
            // 
            // remoteNodeNameLabel
            // 
            resources.ApplyResources(remoteNodeNameLabel, "remoteNodeNameLabel");
            remoteNodeNameLabel.Name = "remoteNodeNameLabel";
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(pictureBoxMessage, "pictureBoxMessage");
            pictureBoxMessage.Name = "pictureBoxMessage";
            pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            textBoxMessage.BorderStyle = BorderStyle.None;
            textBoxMessage.ForeColor = Color.Red;
            resources.ApplyResources(textBoxMessage, "textBoxMessage");
            textBoxMessage.Name = "textBoxMessage";
            textBoxMessage.ReadOnly = true;
            textBoxMessage.TabStop = false;
            // 
            // UserPropertiesFileSystemVssBackup
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pictureBoxMessage);
            Controls.Add(textBoxMessage);
            Controls.Add(textBoxRemoteNodeName);
            Controls.Add(remoteNodeNameLabel);
            Controls.Add(comboBoxDestination);
            Controls.Add(backupDestinationLabel);
            Controls.Add(JITVSScheckBox);
            Controls.Add(textBoxLocalNodeName);
            Controls.Add(localNodeNameLabel);
            Name = "UserPropertiesFileSystemVssBackup";
            Load += new EventHandler(UserPropertiesFileSystemVssBackup_Load);
            ((ISupportInitialize)(errorProvider1)).EndInit();
            ((ISupportInitialize)(pictureBoxMessage)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
