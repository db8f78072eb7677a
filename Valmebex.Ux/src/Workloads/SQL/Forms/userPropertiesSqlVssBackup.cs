/*
 * Shows a SQL backup property page where the user picks a backup destination, local and remote
 * node names, and a snapshot checkbox, and writes the changes to the SQL configuration.
 * SetActiveAsync loads the page once through InitializePageAsync, which first sets the two
 * configured flags in CheckServerConfig, then reads the settings into the cached string fields,
 * then shows them in PopulateDisplayUpdateUI. IsOkayToContinueAsync runs on Apply: it checks the
 * input in ValidateParameters, then SavePageCfgDataAsync compares the controls with the cached
 * fields and writes only the settings that differ. The cached fields are updated after a
 * successful write, so they always hold the last values known to be in the file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Win32;

using Capability.Contracts.Sql;
using Capability.Implementations.Sql;

using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Common;
using Valmebex.Ux.Workloads.Common.Objects;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserPropertiesSqlVssBackup : FcmPropertiesUserControl
    {
        /// <summary>
        /// Setting name for the snapshot checkbox, used both to pick the value out of the loaded
        /// list and as the name of the item written back.
        /// </summary>
        private const string JitSnapshotsConfigName = "IMPORTVSSSNAPSHOTSONLYWhenneeded";

        /// <summary>
        /// Stops SetActiveAsync from starting a second load, and IsOkayToContinueAsync from saving,
        /// while a load is still being awaited.
        /// </summary>
        private bool _refreshIsInProgress = false;

        /// <summary>
        /// The last loaded or saved values, as strings. They start empty, so a setting missing from
        /// the file reads as "", and they are the baseline that SavePageCfgDataAsync compares the
        /// controls against.
        /// </summary>
        private String _destination = "";
        private String _localNodeName = "";
        private String _remoteNodeName = "";
        private String _jitEnabled = "";
        
        /// <summary>
        /// Set by CheckServerConfig. Together they choose which controls are shown, enabled and
        /// checked; both stay false if that check throws before setting them.
        /// </summary>
        private bool _isLocalConfigured = false;
        private bool _isTsmConfigured = false;

        /// <summary>
        /// Calls Tm.TraceInformation.
        /// This method corresponds to System.Action{object} delegate.
        /// </summary>
        /// <param name="message">Must be a string otherwise this method will do nothing.</param>
        public void TraceCallback(object message)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, message as string);
        }

        /// <summary>
        /// The designer controls exist once InitializeComponent has run; no settings are read until
        /// SetActiveAsync runs.
        /// </summary>
        public UserPropertiesSqlVssBackup(FormProperties sheet)
            :base(sheet)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing IsInitialized here makes the next SetActiveAsync call do a full load, and Apply
        /// stays off until that load finishes.
        /// </summary>
        private void UserPropertiesSqlVssBackup_Load(object sender, EventArgs e)
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            FmPropertyPage.IsInitialized = false;
        }

        // This method will be called when:
        // 1) The parent tab is selected
        // 2) The node is changed
        // 3) When the control is initially loaded
        //
        // This method must be thread safe.
        public override async Task SetActiveAsync()
        {
            // Apply stays off while a load may be running, so a save cannot start against
            // half-loaded fields.
            FmPropertySheet.ApplyButtonEnabled = false;

            // A page that loaded successfully is not reloaded on later activations. A failed load
            // leaves IsInitialized false, so the next tab switch or node change tries again.
            if (!_refreshIsInProgress && !FmPropertyPage.IsInitialized)
            {
                _refreshIsInProgress = true;
                FmPropertyPage.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }

            // Apply is turned back on whether or not the load succeeded; IsOkayToContinueAsync
            // then refuses to save while IsInitialized is false.
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        private async Task<bool> InitializePageAsync()
        {
            bool success = false;

            // 1.  Load the page values from the CFG file.
            // 2.  Update the UI.
            SqlContext context = new SqlContext();

            // A fresh context is built for each load, so a delegate, credential or path left from
            // an earlier load does not carry over.
            TsmData tsmData = new TsmData();
            tsmData.Context = context;
            tsmData.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;

            // The UI is filled in even when loading fails, using whatever the flags and cached
            // fields hold at that point.
            success = await LoadPageCfgDataAsync(tsmData);

            PopulateDisplayUpdateUI();

            return success;
        }

        /// <summary>
        /// Returns true only when the settings call reports RC 0. On failure the joined status
        /// messages appear in the red message box; on success that box is cleared. If an exception
        /// is thrown, false is returned and the box is left unchanged.
        /// </summary>
        private async Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceEnter(Valmebex.Diagnostics.Tracing.Tm.TraceFm);

            bool success = false;
            try
            {
                FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.ObtainingConfigurationInformation);

                String message = String.Empty;

                // This must finish before PopulateDisplayUpdateUI runs, because the two configured
                // flags it sets decide the layout.
                await CheckServerConfig();

                ICapabilityManagerSql sm = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create(null);
                sm.TraceMMC = TraceCallback;

                ISqlContext context = tsmData.Context as ISqlContext;
                

                // The callbacks are only attached when the context has none, so a caller's own
                // delegates are kept.
                if (context.commonStatusDelegate == null)
                    context.commonStatusDelegate =
                        new Capability.Contracts.Common.CommonTaskStatus(_workloadTask.CallbackFromUnmanaged);
                if (context.TsmPwdCallbackFunc == null)
                    context.TsmPwdCallbackFunc = new Capability.Contracts.Common.TSMLoginInfoCheck(CallbackTSMPwdCheck);

                // A remote scope node is reached with its stored credential and computer name. A
                // local node, or a missing scope node, reads the local configuration file path
                // instead.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                }

                // Success is judged by context.Status.RC and not by the returned list.
                List<ISqlCfgItem> sciList = sm.GetSqlCfgDataFromCfgFile(context);
                if (context.Status.RC == 0)
                {
                    success = true;
                    // Names are matched with IsSameValue and unknown names are ignored. If a name
                    // appears twice, the later item's value wins.
                    foreach (ISqlCfgItem sci in sciList)
                    {
                        if (SqlSettingConstants.IsSameValue(sci.ConfigName, SqlSettingConstants.BACKUPDESTINATION))
                            _destination = sci.ConfigValue;
                        else if (SqlSettingConstants.IsSameValue(sci.ConfigName, SqlSettingConstants.LOCALDSMAGENTNODE))
                            _localNodeName = sci.ConfigValue;
                        else if (SqlSettingConstants.IsSameValue(sci.ConfigName, SqlSettingConstants.REMOTEDSMAGENTNODE))
                            _remoteNodeName = sci.ConfigValue;
                        else if (SqlSettingConstants.IsSameValue(sci.ConfigName, JitSnapshotsConfigName))
                            _jitEnabled = sci.ConfigValue;
                    }

                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                        "_destination is {0}",
                        _destination);
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                        "_localNodeName is {0}",
                        _localNodeName);
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                        "_remoteNodeName is {0}",
                        _remoteNodeName);
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                        "_jitEnabled is {0}",
                        _jitEnabled);
                }
                else
                {
                    // Each status message goes on its own line in the message box.
                    message = String.Join("\n", context.Status.Messages);

                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                        "GetSqlCfgDataFromCfgFile failed RC={0}",
                        context.Status.RC);

                }
                // Runs on both branches, so an earlier error text is cleared when this load
                // succeeds.
                textBoxMessage.Text = message;
                textBoxMessage.Refresh();
                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                // EndAsyncOperation is called again here because the exception skipped the call in
                // the try block.
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            return success;
        }

        private async Task CheckServerConfig()
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceEnter(Valmebex.Diagnostics.Tracing.Tm.TraceFm);

            try
            {
                // Visibility and IsConnectedToFcmServer are read only after the awaited
                // RefreshAsync.
                var ic = ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode);
                var wlb = new Dp.Client.OemLayer(ic);

                await wlb.RefreshAsync();
                var vis = wlb.Visibility;
                var hasConnection = wlb.IsConnectedToFcmServer;
                
                // The flags come from visibility and server connection. FCMTSM with a
                // connection gives local only, and without one gives both. TSM gives TSM
                // only. FCM with a connection gives local only, and without one gives TSM only.
                // Any other value gives neither. If an exception is thrown, the flags keep their
                // earlier values, which start as false.
                if (vis == Dp.Client.OemLayerBase.OemVisibility.FCMTSM)
                {
                    if (hasConnection)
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
                else if (vis == Dp.Client.OemLayerBase.OemVisibility.TSM)
                {
                    _isLocalConfigured = false;
                    _isTsmConfigured = true;
                }
                else if (vis == Dp.Client.OemLayerBase.OemVisibility.FCM)
                {
                    if (hasConnection)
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
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }

            // The flags are traced even when an exception left them unchanged.
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "_isLocalConfigured is {0}", _isLocalConfigured);
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, "_isTsmConfigured is {0}", _isTsmConfigured);

            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
        }

        /// <summary>
        /// Cases, worked through: both flags true (FCMTSM without a connection) shows the stored
        /// destination in an enabled box. TSM only (TSM visibility, or FCM without a connection)
        /// hides the node fields and checkbox and offers TSM or BOTH. Local only (FCM or FCMTSM
        /// with a connection) locks the box to LOCAL. Neither flag shows the stored value in a
        /// disabled box.
        /// </summary>
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                // True only in the TSM-only case. It hides the node fields and checkbox and also
                // leaves their contents unchanged.
                bool hideUI = !_isLocalConfigured && _isTsmConfigured;
                // After each SelectedItem assignment the code sets SelectedIndex, so the final
                // selection depends on the resource items staying in the order TSM, LOCAL, BOTH at
                // indexes 0, 1, 2. A stored destination that matches none of the three leaves the
                // current selection as it is.
                if (_isTsmConfigured && _isLocalConfigured)
                {
                    if (SqlSettingConstants.IsSameValue(_destination, SqlSettingConstants.TSM))
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                        comboBoxDestination.SelectedIndex = 0;
                    }
                    else if (SqlSettingConstants.IsSameValue(_destination, SqlSettingConstants.LOCAL))
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                        comboBoxDestination.SelectedIndex = 1;
                    }
                    else if (SqlSettingConstants.IsSameValue(_destination, SqlSettingConstants.BOTH))
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.BOTH;
                        comboBoxDestination.SelectedIndex = 2;
                    }
                    comboBoxDestination.Enabled = true;
                }
                else if (_isTsmConfigured)
                {
                    // In TSM-only mode any stored destination other than BOTH, including an empty
                    // or LOCAL one, is shown as TSM.
                    if (SqlSettingConstants.IsSameValue(_destination, SqlSettingConstants.BOTH))
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.BOTH;
                        comboBoxDestination.SelectedIndex = 2;
                    }
                    else
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                        comboBoxDestination.SelectedIndex = 0;
                    }
                    comboBoxDestination.Enabled = true;
                }
                else if (_isLocalConfigured)
                {
                    // Local-only mode always shows LOCAL and disables the box, whatever
                    // _destination holds.
                    comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                    comboBoxDestination.SelectedIndex = 1;
                    comboBoxDestination.Enabled = false;
                }
                else
                {
                    // No index is set here, so the result depends on whether _destination matches
                    // one of the combo box items.
                    comboBoxDestination.SelectedItem = _destination;
                    comboBoxDestination.Enabled = false;
                }

                // Both node fields get their stored text whenever they are visible; the configured
                // flags decide only whether each one can be edited.
                if (!hideUI)
                {
                    if (_isLocalConfigured)
                    {
                        textBoxLocalNodeName.Text = _localNodeName;
                        textBoxLocalNodeName.Enabled = true;
                    }
                    else
                    {
                        textBoxLocalNodeName.Text = _localNodeName;
                        textBoxLocalNodeName.Enabled = false;
                    }
                }

                if (!hideUI)
                {
                    if (_isTsmConfigured)
                    {
                        textBoxRemoteNodeName.Text = _remoteNodeName;
                        textBoxRemoteNodeName.Enabled = true;
                    }
                    else
                    {
                        textBoxRemoteNodeName.Text = _remoteNodeName;
                        textBoxRemoteNodeName.Enabled = false;
                    }
                }

                if (!hideUI)
                {
                    if (!String.IsNullOrEmpty(_jitEnabled))
                    {
                        // The value is upper-cased before the lookup, so "yes" and "YES" are
                        // treated the same. Any value not found in YesValues, and an empty value,
                        // leaves the box unchecked.
                        if (Valmebex.Common.StringUtils.ExistsInArray(Valmebex.Common.Constants.YesValues, _jitEnabled.ToUpper()))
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

                // Visibility is set last and outside the value checks, so the TSM-only layout
                // hides these controls even if they were shown before.
                labelLocalNodeName.Visible = !hideUI;
                textBoxLocalNodeName.Visible = !hideUI;
                labelRemoteNodeName.Visible = !hideUI;
                textBoxRemoteNodeName.Visible = !hideUI;
                JITVSScheckBox.Visible = !hideUI;
            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Validates the local node name on every edit, including while the field is empty.
        /// </summary>
        private void textBoxLocalNodeName_TextChanged(object sender, EventArgs e)
        {
            ErrorHandler errorHandler = new ErrorHandler();
            errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);
        }

        /// <summary>
        /// An empty or all-blank remote node name is allowed and skips validation, matching the
        /// optional remote check in ValidateParameters.
        /// </summary>
        private void textBoxRemoteNodeName_TextChanged(object sender, EventArgs e)
        {
            string remoteNode = textBoxRemoteNodeName.Text.Trim();
            if (!String.IsNullOrEmpty(remoteNode))
            {
                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
            }
        }

        //
        // This method will be called when user presses the [Apply] button.
        //
        // This method must be thread safe.
        public override async Task<bool> IsOkayToContinueAsync()
        {
            // Returns false, and nothing is written, when a load is running, the page never
            // loaded, or validation fails.
            bool canContinue = false;
            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;

                // Saving against fields that were never loaded would compare the controls with
                // empty strings and could write settings the user never touched.
                if (!_refreshIsInProgress && FmPropertyPage.IsInitialized)
                {
                    if (ValidateParameters())
                    {
                        {
                            SqlContext context = new SqlContext();

                            TsmData tsmData = new TsmData();
                            tsmData.Context = context;
                            tsmData.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;

                            canContinue = await SavePageCfgDataAsync(tsmData);
                            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                                    "canContinue is {0}", canContinue);
                        }
                    }
                }

                FmPropertySheet.ApplyButtonEnabled = true;

            }
            catch (Exception ex)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }

            return canContinue;
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failure, so later checks are skipped and the
        /// error provider marks only the first bad control.
        /// </summary>
        private bool ValidateParameters()
        {
            bool success = true;
            ErrorHandler errorHandler = new ErrorHandler();

            // Only in local-only mode is the destination checked, against LOCAL.
            if (_isLocalConfigured && !_isTsmConfigured)
            {
                success = success
                   && errorHandler.ValidateBackupDestination(errorProvider1, comboBoxDestination, SqlSettingConstants.LOCAL);
            }

            // Same condition as hideUI in PopulateDisplayUpdateUI, so the node names are not
            // checked while their controls are hidden.
            bool localOnly = !_isLocalConfigured && _isTsmConfigured;
            if (!localOnly)
            {
                success = success
                    && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);

                // The remote name is checked only when it has text other than blanks, so leaving
                // it empty is accepted.
                string remoteNode = textBoxRemoteNodeName.Text.Trim();
                if (!String.IsNullOrEmpty(remoteNode))
                {
                    success = success
                        && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
                }
            }

            return success;
        }

        /// <summary>
        /// Returns true when nothing differs or the write returns 0. On any other return value, or
        /// an exception, it returns false and the cached fields keep their old values.
        /// </summary>
        private async Task<bool> SavePageCfgDataAsync(TsmData tsmData)
        {
            bool canContinue = false;
            try
            {
                // All comparisons ignore case and the text is not trimmed. For example, a stored
                // "NODE1" against a typed "node1" counts as unchanged, but "NODE1 " counts as
                // changed.
                if (String.Compare(_destination, comboBoxDestination.SelectedItem.ToString(), true) == 0
                    && String.Compare(_localNodeName, textBoxLocalNodeName.Text, true) == 0
                    && String.Compare(_remoteNodeName, textBoxRemoteNodeName.Text, true) == 0
                    && String.Compare(_jitEnabled, JITVSScheckBox.Checked ? "Yes" : "No", true) == 0)
                {
                    Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                            "Nothing to update");
                    canContinue = true;
                }
                else
                {
                    ISqlContext context = tsmData.Context as ISqlContext;

                    List<ISqlCfgItem> sciList = new List<ISqlCfgItem>();

                    SqlCfgItem sci = null;

                    // Only the settings that differ go into the list, so settings that were not
                    // changed are not sent.
                    if (String.Compare(_destination, comboBoxDestination.SelectedItem.ToString(), true) != 0)
                    {
                        sci = new SqlCfgItem();
                        sci.ConfigName = SqlSettingConstants.BACKUPDESTINATION;
                        sci.ConfigValue = comboBoxDestination.SelectedItem.ToString();
                        sciList.Add(sci);
                    }

                    // The value written is trimmed, even though the comparison above used the
                    // untrimmed text.
                    if (String.Compare(_localNodeName, textBoxLocalNodeName.Text, true) != 0)
                    {
                        sci = new SqlCfgItem();
                        sci.ConfigName = SqlSettingConstants.LOCALDSMAGENTNODE;
                        sci.ConfigValue = textBoxLocalNodeName.Text.Trim();
                        sciList.Add(sci);
                    }

                    // A disabled remote field is never written, even if its text differs from the
                    // stored value.
                    if (textBoxRemoteNodeName.Enabled &&
                         String.Compare(_remoteNodeName, textBoxRemoteNodeName.Text, true) != 0)
                    {
                        sci = new SqlCfgItem();
                        sci.ConfigName = SqlSettingConstants.REMOTEDSMAGENTNODE;
                        sci.ConfigValue = textBoxRemoteNodeName.Text.Trim();
                        sciList.Add(sci);
                    }

                    // The checkbox is always written as "Yes" or "No". For example, a file with no
                    // setting loads as "", and an unchecked box then produces "No", so that value
                    // is written on the first Apply.
                    string jitValue = JITVSScheckBox.Checked ? "Yes" : "No";
                    if (String.Compare(_jitEnabled, jitValue, true) != 0)
                    {
                        sci = new SqlCfgItem();
                        sci.ConfigName = JitSnapshotsConfigName;
                        sci.ConfigValue = jitValue;
                        sciList.Add(sci);
                    }

                    // The check above can pass while this list is still empty: differences in the
                    // remote field are ignored when that field is disabled.
                    if (sciList.Count == 0)
                    {
                        Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                            "Nothing to update. RC = {0}", 0);
                        canContinue = true;
                    }
                    else
                    {
                        int answer = 0;

                        String message = String.Empty;

                        // The changed items travel to SetSqlCfgDataToCfgFile on the context, which
                        // uses the same remote or local target choice as the load.
                        context.CfgOptionList = sciList;

                        ICapabilityManagerSql sm = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create(null);
                        sm.TraceMMC = TraceCallback;

                        
                        if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                        {
                            context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            context.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                        }

                        FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.SavingConfigurationInformation);
                        try
                        {

                        // The write runs on a thread-pool task. The await returns to this method
                        // before the controls are touched again.
                        answer = await Task.Run(() => sm.SetSqlCfgDataToCfgFile(context));
                        if (answer == 0)
                        {
                            canContinue = true;
                            // Updating the cache only after a zero return means a later Apply
                            // sends the same changes again if this write failed. The cache keeps
                            // the untrimmed text.
                            _destination = comboBoxDestination.SelectedItem.ToString();
                            _localNodeName = textBoxLocalNodeName.Text;
                            _remoteNodeName = textBoxRemoteNodeName.Text;
                            _jitEnabled = jitValue;
                        }
                        else
                        {
                            // The error text is shown in the message box; on success the empty
                            // message clears any earlier error.
                            message = String.Join("\n", context.Status.Messages);

                            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(Valmebex.Diagnostics.Tracing.Tm.TraceFm, 
                                "SetSqlCfgDataToCfgFile failed RC = {0}",
                                answer);

                        }
                        textBoxMessage.Text = message;
                        textBoxMessage.Refresh();
                        }
                        finally
                        {
                            // Runs on every path once the operation has started, including when
                            // the write throws.
                            FmPropertySheet.EndAsyncOperation();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced, not rethrown, so the caller only sees a false result.
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }

            Valmebex.Diagnostics.Tracing.Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
            return canContinue;
        }
    }
}
