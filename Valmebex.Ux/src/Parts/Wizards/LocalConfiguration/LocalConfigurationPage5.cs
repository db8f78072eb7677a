/*
 * Wizard page where the user picks a default or a custom client configuration for the computer
 * behind WizardForm.MyComputerScopeNode, edits the custom settings and removes services listed in
 * a grid. SetActiveAsync rebuilds the three helper objects on every activation. It fills the
 * controls from saved settings only the first time; later activations just reload the grid. Each
 * text box handler checks its field through _cc, sets an error icon and lets validateTextboxValues
 * switch the wizard's Next button. IsOkayToContinueAsync saves either the default or the checked
 * custom settings, and each selected service is removed through a PowerShell command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading.Tasks;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using fm.PowerShellSupport;
using Valmebex.Ux.Common;
using Valmebex.Ux.Wizards;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Valmebex.Ux.Parts.Wizards.LocalConfiguration
{
    /// <summary>
    /// The helper objects are replaced on each activation, while the controls keep their contents
    /// across activations because InitializePage runs only once.
    /// </summary>
    public class LocalConfigurationPage5 : WizardPageBase
    {
        /// <summary>
        /// Set after the first InitializePage call returns, even if that call caught an exception,
        /// so later activations never reset the user's edits.
        /// </summary>
        private bool _pageIsInitialized;
        /// <summary>
        /// True only when the context value "wizardType" is exactly "tsm" (ordinal,
        /// case-sensitive). In that case the node name box is disabled and its value comes from the
        /// context key "nodeNameVss".
        /// </summary>
        private bool _isTsmConfiguration;
        /// <summary>
        /// Source of IsDefaultConfiguration, the saved Settings and every field validator. The text
        /// box handlers call it directly, so it must be set before they run.
        /// </summary>
        private CustomConfiguration _cc;
        private Dp.Client.VssRequestorManager _vssMgr;
        private Dp.Client.OemLayer _oem;
        /// <summary>
        /// Passed to every helper and to the service lookups; its Name and Credential target the
        /// remote PowerShell call in RemoveBaService.
        /// </summary>
        private Valmebex.Model.IComputer _icomputer;

        private IContainer components;
        private TextBox textBoxAgentServiceName;
        private Panel panelCustomConfiguration;
        private TextBox textBoxCadHttpPort;
        private Label labelCadHttpPort;
        private Label labelCadServiceName;
        private TextBox textBoxCadServiceName;
        private Label labelAgentServiceName;
        private RadioButton radioButtonUseDefaultConfiguration;
        private Label labelMessage;
        private ErrorProvider errorProvider1;
        private RadioButton radioButtonUseCustomConfiguration;
        private ImageList imageList;
        private Label label1;
        private DataGridView dataGridViewExistingServices;
        private BindingSource tsmServiceInfoBindingSource;
        private Label labelClientOptionsFilename;
        private TextBox textBoxClientOptionsFilename;
        private Button buttonRemove;
        private Label label2;
        private TextBox textBoxClientNodeName;
        private DataGridViewTextBoxColumn serviceNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn serviceDescriptionDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn HttpPort;
        private DataGridViewTextBoxColumn servicePathDataGridViewTextBoxColumn;
        private Label labelBaClientWarning2;

        public LocalConfigurationPage5()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The three RefreshAsync calls sit outside the try, so their exceptions reach the caller.
        /// They must finish before InitializePage, which reads _cc.IsDefaultConfiguration,
        /// _vssMgr.IsInstalled and _oem.FcmLicenseInstalled.
        /// </summary>
        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            _icomputer = Root.ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
            _vssMgr = new Dp.Client.VssRequestorManager(_icomputer);
            await _vssMgr.RefreshAsync();
            _oem = new Dp.Client.OemLayer(_icomputer);
            await _oem.RefreshAsync();
            _cc = new CustomConfiguration(_icomputer);
            await _cc.RefreshAsync();
            try
            {
                if (!_pageIsInitialized)
                {
                    InitializePage();
                    _pageIsInitialized = true;
                }
                else
                {
                    RefreshServiceList();
                }

                //Set button state
                var doDpSqlVssConfig = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
                var doDpExchangeVssConfig = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
                var doDpFsVssConfig = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);
                var doNotConfigureSqlVss = false;

                // The SQL skip applies only when the flag equals "True" and SQL is the only
                // selected component. For example, configureDpSql=True with Fs and Exchange False
                // disables both radio buttons, but adding configureDpFs=True leaves them enabled.
                // Convert.ToBoolean turns a missing (null) value into false.
                if (String.Compare(WizardForm.Context["doNotConfigureSqlVss"], true.ToString()) == 0)
                {
                    if (doDpSqlVssConfig && !doDpFsVssConfig && !doDpExchangeVssConfig)
                    {
                        doNotConfigureSqlVss = true;
                    }
                }

                // Fills the {0} placeholder in the resource text with "TSM". After the first
                // activation the placeholder is already replaced, so this runs on text that is
                // already formatted.
                radioButtonUseCustomConfiguration.Text = string.Format(radioButtonUseCustomConfiguration.Text, "TSM");
                // Both choices are locked unless a VSS requestor or an FCM license is present, and
                // never when the SQL-only skip applies.
                radioButtonUseDefaultConfiguration.Enabled = (_vssMgr.IsInstalled || _oem.FcmLicenseInstalled) && !doNotConfigureSqlVss;
                radioButtonUseCustomConfiguration.Enabled = (_vssMgr.IsInstalled || _oem.FcmLicenseInstalled) && !doNotConfigureSqlVss;

                // Recomputed on every activation, so it overwrites any earlier edit to the node
                // name. A changed value raises that box's TextChanged handler, which refreshes its
                // error icon and the Next button.
                textBoxClientNodeName.Text = GetNodeName(_isTsmConfiguration, _cc.IsDefaultConfiguration);
            }
            catch (Exception ex)
            {
                // Any failure while filling controls is caught here, leaving the page in whatever
                // state it had reached.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// This returns false when the custom values fail validation. An exception while
        /// saving is traced, and the wizard stays on this page. If the page was never initialized,
        /// nothing is saved.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> IsOkayToContinueAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var isOkayToContinue = true;
            try
            {
                if (_pageIsInitialized)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Page is initialized");

                    if (radioButtonUseDefaultConfiguration.Checked)
                    {
                        // The default path saves without any validation and without awaiting.
                        _cc.SaveDefaultConfiguration();
                        Tm.TraceInformation(Tm.TraceFm, "Saved default configuration");
                    }
                    else
                    {
                        var ccs = new CustomConfigurationSettings
                                      {
                                          ClientNodeName = textBoxClientNodeName.Text,
                                          ClientOptFilename = textBoxClientOptionsFilename.Text,
                                          ClientAcceptorServiceName = textBoxCadServiceName.Text,
                                          ClientAcceptorHttpPort = textBoxCadHttpPort.Text,
                                          ClientAgentServiceName = textBoxAgentServiceName.Text
                                      };
                        Tm.TraceInformation(Tm.TraceFm, "Validating...");

                        // Besides returning the result, this sets an error icon on every bad
                        // field, so the user sees all problems at once before the wizard stays on
                        // the page.
                        isOkayToContinue = ParametersAreValid(ccs);
                        if (!isOkayToContinue)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Invalid parameters detected");
                            Tm.TraceReturn(Tm.TraceFm);
                            return isOkayToContinue;
                        }

                        // Reached only after validation passed. An exception here goes to the
                        // catch below and returns false.
                        await _cc.SaveSettingsAsync(ccs);
                        Tm.TraceInformation(Tm.TraceFm, "Validated and saved configuration");
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                isOkayToContinue = false;
            }
            Tm.TraceReturn(Tm.TraceFm);
            return isOkayToContinue;
        }

        /// <summary>
        /// Each fallback literal is used when the matching saved value is null or empty; for
        /// example, an empty ClientAcceptorHttpPort shows "1582". In the default branch these
        /// values are only placeholders, because the panel stays hidden.
        /// </summary>
        private void InitializePage()
        {
            try
            {
                _isTsmConfiguration = "tsm".Equals(WizardForm.Context["wizardType"]);

                // Initialize with existing configuration
                if (_cc.IsDefaultConfiguration)
                {
                    textBoxClientOptionsFilename.Text = "custom.opt";
                    textBoxCadServiceName.Text = "Custom Client Acceptor";
                    textBoxCadHttpPort.Text = "1582";
                    textBoxAgentServiceName.Text = "Custom Remote Client Agent";
                    // The designer already checks this button, so no CheckedChanged fires here.
                    radioButtonUseDefaultConfiguration.Checked = true;
                    panelCustomConfiguration.Visible = false;
                    textBoxClientNodeName.Enabled = !_isTsmConfiguration;
                }
                else
                {
                    textBoxClientOptionsFilename.Text = (string.IsNullOrEmpty(_cc.Settings.ClientOptFilename))
                                                            ? "custom.opt"
                                                            : _cc.Settings.ClientOptFilename;
                    textBoxCadServiceName.Text = (string.IsNullOrEmpty(_cc.Settings.ClientAcceptorServiceName))
                                                     ? "Custom Client Acceptor"
                                                     : _cc.Settings.ClientAcceptorServiceName;
                    textBoxAgentServiceName.Text = (string.IsNullOrEmpty(_cc.Settings.ClientAgentServiceName))
                                                       ? "Custom Remote Client Agent"
                                                       : _cc.Settings.ClientAgentServiceName;
                    textBoxCadHttpPort.Text = (string.IsNullOrEmpty(_cc.Settings.ClientAcceptorHttpPort))
                                                  ? "1582"
                                                  : _cc.Settings.ClientAcceptorHttpPort;
                    // Checking this button unchecks the default one, so radioButton_CheckedChanged
                    // runs for both buttons. It shows the panel, reloads the grid and evaluates
                    // the Next button before the code below runs.
                    radioButtonUseCustomConfiguration.Checked = true;
                    panelCustomConfiguration.Visible = true;
                    textBoxClientNodeName.Enabled = !_isTsmConfiguration;
                }
                labelBaClientWarning2.Text = string.Format(labelBaClientWarning2.Text, "TSM");
                // Warns under the same installation test that, in SetActiveAsync, keeps both radio
                // buttons disabled.
                labelBaClientWarning2.Visible = !_vssMgr.IsInstalled && !_oem.FcmLicenseInstalled;

                // Runs last so the grid and the Remove button reflect the computer once the fields
                // are filled.
                RefreshServiceList();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Precedence: the context value "nodeNameVss" for the "tsm" wizard type, then machine name
        /// plus "_FCM" for the default configuration, then the saved node name. For example, with
        /// machineName "HOST1" and no saved node name, the result is "HOST1_FCM".
        /// </summary>
        private string GetNodeName(bool tsmConfiguration, bool defaultConfiguration)
        {
            string nodeName = null;
            if (tsmConfiguration)
            {
                nodeName = WizardForm.Context["nodeNameVss"];
            }
            else if (defaultConfiguration)
            {
                nodeName = WizardForm.Context["machineName"] + "_FCM";
            }
            else
            {
                nodeName = (String.IsNullOrEmpty(_cc.Settings.ClientNodeName))
                               ? WizardForm.Context["machineName"] + "_FCM"
                               : _cc.Settings.ClientNodeName;
            }
            return nodeName;
        }

        /// <summary>
        /// Builds a fresh list each time, with DirectoryAgent services first and BackupArchiveAgent
        /// services after them; null or empty lookups add nothing. Clearing the selection before
        /// HandleControls leaves Remove disabled until the user picks a row.
        /// </summary>
        private void RefreshServiceList()
        {
            var serviceItems = new List<TsmServiceInfo>();
            var daServiceItems = TsmServiceUtils.GetTsmServices(TsmServiceType.DirectoryAgent, _icomputer);
            if (daServiceItems != null && daServiceItems.Count > 0)
            {
                serviceItems.AddRange(daServiceItems);
            }
            var baServiceItems = TsmServiceUtils.GetTsmServices(TsmServiceType.BackupArchiveAgent, _icomputer);
            if (baServiceItems != null && baServiceItems.Count > 0)
            {
                serviceItems.AddRange(baServiceItems);
            }
            tsmServiceInfoBindingSource.DataSource = serviceItems;
            dataGridViewExistingServices.ClearSelection();
            HandleControls();
        }

        /// <summary>
        /// Unlike validateTextboxValues, every field is checked here with no short-circuit, and an
        /// empty message clears that box's icon. The return value comes only from
        /// ConfigurationSettingsIsValid, not from the per-field results. It is false if anything
        /// throws.
        /// </summary>
        private bool ParametersAreValid(CustomConfigurationSettings ccs)
        {
            Tm.TraceEnter(Tm.TraceFm);
            var isValid = false;
            try
            {
                // Clean error provider (icons) and check all
                string msg;
                msg = _cc.ClientNodeNameIsValid(ccs.ClientNodeName) ? string.Empty : FmString.AValidClientNodeNameIsRequired;
                errorProvider1.SetError(textBoxClientNodeName, msg);
                msg = _cc.ClientOptFilenameIsValid(ccs.ClientOptFilename) ? string.Empty : FmString.AValidClientOptionsFileNameIsRequired;
                errorProvider1.SetError(textBoxClientOptionsFilename, msg);
                msg = _cc.ClientAcceptorServiceNameIsValid(ccs.ClientAcceptorServiceName) ? string.Empty : FmString.AValidClientAcceptorServiceNameIsRequired;
                errorProvider1.SetError(textBoxCadServiceName, msg);
                // The port check takes the acceptor service name as well, and it returns its
                // message through the out parameter instead of a boolean test here.
                _cc.ClientAcceptorHttpPortIsValid(ccs.ClientAcceptorHttpPort, ccs.ClientAcceptorServiceName, out msg);
                errorProvider1.SetError(textBoxCadHttpPort, msg);
                msg = _cc.ClientAgentServiceNameIsValid(ccs.ClientAgentServiceName) ? string.Empty : FmString.AValidClientAgentServiceNameIsRequired;
                errorProvider1.SetError(textBoxAgentServiceName, msg);

                isValid = _cc.ConfigurationSettingsIsValid(ccs);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceInformation(Tm.TraceFm, string.Format("isValid: {0}", isValid));
            Tm.TraceReturn(Tm.TraceFm);
            return isValid;
        }

        /// <summary>
        /// Wired to both radio buttons, so one switch runs this twice, once for the button losing
        /// its check and once for the one gaining it. The panel then follows the custom button and
        /// Next is re-evaluated for the new mode.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            panelCustomConfiguration.Visible = radioButtonUseCustomConfiguration.Checked;
            RefreshServiceList();
            validateTextboxValues();
        }

        private void dataGridViewExistingServices_SelectionChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        /// <summary>
        /// Handles the selected rows one at a time and stops at the first failed removal, so later
        /// rows are not attempted. The grid is reloaded afterwards whatever the outcome. Each
        /// failure has already been shown by ValidateServiceRemovalResults.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            string results = null;
            foreach (DataGridViewRow rowEntry in dataGridViewExistingServices.SelectedRows)
            {
                var serviceInfo = rowEntry.DataBoundItem as TsmServiceInfo;
                results = RemoveBaService(serviceInfo.ServiceName);
                var serviceRemoved = ValidateServiceRemovalResults(serviceInfo.ServiceName, results);
                // Unable to undeploy and remove client.
                if (!serviceRemoved)
                {
                    break;
                }
            }
            RefreshServiceList();
        }

        /// <summary>
        /// Builds a PowerShell hashtable argument; the doubled braces in the format become literal
        /// braces. For service "X" the script reads Get-FcmMmcPrivateInfo -Name PiRemoveBaService
        /// -Parameters @{'PiParamServiceName'='X'}. With no computer set, the target list and
        /// credential are null. Returns the first output object as a string, or null when there is
        /// no output or an exception is caught.
        /// </summary>
        private string RemoveBaService(string serviceName)
        {
            string results = null;
            try
            {
                var credential = (_icomputer == null) ? null : _icomputer.Credential;
                var computers = (_icomputer == null) ? null : new List<string> { _icomputer.Name };
                var parameters = string.Format(@"@{{'{0}'='{1}'}}", "PiParamServiceName", serviceName);
                var script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiRemoveBaService", parameters);
                var poSh = new PoSh();
                var results1 = poSh.GetPowerShellResults(
                    false, false, false, true,
                    script,
                    computers,
                    credential,
                    (PSSession)null,
                    (string)null,
                    (PSCredential)null);
                // Item2 holds the error records; each one is traced, but they do not change the
                // returned text.
                var errorRecords = results1.Item2;
                if (errorRecords.Count > 0)
                {
                    foreach (var errorRecord in errorRecords)
                        Tm.TraceError(Tm.TraceFm, 0, @"Error getting TSM Services: {0}", errorRecord.ToString());
                }

                if (results1.Item1 != null && results1.Item1.Count > 0)
                    results = results1.Item1[0].ToString();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return results;
        }

        /// <summary>
        /// Success means the lowercased output contains "service was successfully removed".
        /// Otherwise, if the output contains "Removing TSM Client", the text from that point to the
        /// end becomes the details of the error dialog. Null or empty output counts as failure with
        /// only the generic message. A dialog appears on every failure, and the return value tells
        /// the caller whether to continue.
        /// </summary>
        private bool ValidateServiceRemovalResults(string serviceName, string results)
        {
            var result = false;
            try
            {
                string diagnosticErrorMessage = null;
                if (!string.IsNullOrEmpty(results))
                {
                    if (results.ToLowerInvariant().Contains("service was successfully removed"))
                    {
                        result = true;
                    }
                    else
                    {
                        var errorIndex = results.IndexOf("Removing TSM Client");
                        if (-1 != errorIndex)
                        {
                            diagnosticErrorMessage = results.Substring(errorIndex);
                        }
                    }
                }
                if (!result)
                {
                    var errorMessage = string.Format(FmString.UnableToRemoveService, serviceName);
                    if (!string.IsNullOrEmpty(diagnosticErrorMessage))
                    {
                        errorMessage += System.Environment.NewLine;
                        errorMessage += System.Environment.NewLine;
                        errorMessage += string.Format(FmString.Details, System.Environment.NewLine, diagnosticErrorMessage);
                    }
                    MessageHandler.DisplayError(
                        errorMessage,
                        FmString.CustomConfigurationServiceRemovalTitle);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return result;
        }

        /// <summary>
        /// Remove is usable only while at least one grid row is selected.
        /// </summary>
        private void HandleControls()
        {
            buttonRemove.Enabled = dataGridViewExistingServices.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Next is enabled or disabled in custom mode. In default mode Next is
        /// enabled. The checks short-circuit, so a failing field skips the later checks. The
        /// port message is discarded here because the text box handlers already show it.
        /// </summary>
        private void validateTextboxValues()
        {
            var valuesOK = false;
            var trash = "";

            try
            {
                if (radioButtonUseCustomConfiguration.Checked)
                {
                    valuesOK = (_cc.ClientNodeNameIsValid(textBoxClientNodeName.Text)
                        && _cc.ClientOptFilenameIsValid(textBoxClientOptionsFilename.Text)
                        && _cc.ClientAcceptorServiceNameIsValid(textBoxCadServiceName.Text)
                        && _cc.ClientAcceptorHttpPortIsValid(textBoxCadHttpPort.Text,textBoxCadServiceName.Text,out trash)
                        && _cc.ClientAgentServiceNameIsValid(textBoxAgentServiceName.Text));

                    // The wizard buttons are left alone while WizardForm is null.
                    if (WizardForm != null)
                    {
                        if (!valuesOK)
                        {
                            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddleNoNext);
                        }
                        else
                        {
                            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Middle);
                        }
                    }
                }
                else if (WizardForm != null)
                {
                    WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Middle);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // Event Handlers

        private void textBoxClientNodeName_TextChanged(object sender, EventArgs e)
        {
            // Refreshes this box's icon, then re-evaluates all fields so Next matches the whole
            // form.
            string msg = _cc.ClientNodeNameIsValid(textBoxClientNodeName.Text) ? string.Empty : FmString.AValidClientNodeNameIsRequired;
            errorProvider1.SetError(textBoxClientNodeName, msg);
            validateTextboxValues();
        }

        private void textBoxClientOptionsFilename_TextChanged(object sender, EventArgs e)
        {
            string msg = _cc.ClientOptFilenameIsValid(textBoxClientOptionsFilename.Text) ? string.Empty : FmString.AValidClientOptionsFileNameIsRequired;
            errorProvider1.SetError(textBoxClientOptionsFilename, msg);
            validateTextboxValues();
        }

        private void textBoxCadServiceName_TextChanged(object sender, EventArgs e)
        {
            // The port message is refreshed as well, because the port check also depends on the
            // acceptor service name.
            string msg = _cc.ClientAcceptorServiceNameIsValid(textBoxCadServiceName.Text) ? string.Empty : FmString.AValidClientAcceptorServiceNameIsRequired;
            errorProvider1.SetError(textBoxCadServiceName, msg);
            _cc.ClientAcceptorHttpPortIsValid(textBoxCadHttpPort.Text, textBoxCadServiceName.Text, out msg);
            errorProvider1.SetError(textBoxCadHttpPort, msg);
            validateTextboxValues();
        }

        private void textBoxCadHttpPort_TextChanged(object sender, EventArgs e)
        {
            // Only the port icon is updated here; the service name box keeps its own icon.
            string msg = string.Empty;
            _cc.ClientAcceptorHttpPortIsValid(textBoxCadHttpPort.Text, textBoxCadServiceName.Text, out msg);
            errorProvider1.SetError(textBoxCadHttpPort, msg);
            validateTextboxValues();
        }

        private void textBoxAgentServiceName_TextChanged(object sender, EventArgs e)
        {
            // Same pattern as the other boxes: the icon follows this field, and Next follows all
            // fields.
            string msg = _cc.ClientAgentServiceNameIsValid(textBoxAgentServiceName.Text) ? string.Empty : FmString.AValidClientAgentServiceNameIsRequired;
            errorProvider1.SetError(textBoxAgentServiceName, msg);
            validateTextboxValues();
        }

        /// <summary>
        /// The components container owns the binding source, error provider and image list, which
        /// were created with it in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Grid columns are bound to the TsmServiceInfo properties ServiceName, ServiceDescription,
        /// HttpPort and ImagePath, with column generation off. Each TextChanged handler is attached
        /// after ApplyResources, so loading resource text does not trigger validation before _cc
        /// exists. The default radio button starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(LocalConfigurationPage5));
            this.textBoxAgentServiceName = new TextBox();
            this.panelCustomConfiguration = new Panel();
            this.label2 = new Label();
            this.buttonRemove = new Button();
            this.textBoxClientNodeName = new TextBox();
            this.label1 = new Label();
            this.dataGridViewExistingServices = new DataGridView();
            this.tsmServiceInfoBindingSource = new BindingSource(this.components);
            this.textBoxCadHttpPort = new TextBox();
            this.labelCadHttpPort = new Label();
            this.labelClientOptionsFilename = new Label();
            this.labelCadServiceName = new Label();
            this.textBoxClientOptionsFilename = new TextBox();
            this.textBoxCadServiceName = new TextBox();
            this.labelAgentServiceName = new Label();
            this.radioButtonUseDefaultConfiguration = new RadioButton();
            this.labelMessage = new Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.radioButtonUseCustomConfiguration = new RadioButton();
            this.imageList = new ImageList(this.components);
            this.serviceNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.serviceDescriptionDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.HttpPort = new DataGridViewTextBoxColumn();
            this.servicePathDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.labelBaClientWarning2 = new Label();
            this.panelCustomConfiguration.SuspendLayout();
            ((ISupportInitialize)(this.dataGridViewExistingServices)).BeginInit();
            ((ISupportInitialize)(this.tsmServiceInfoBindingSource)).BeginInit();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxAgentServiceName
            // 
            resources.ApplyResources(this.textBoxAgentServiceName, "textBoxAgentServiceName");
            this.textBoxAgentServiceName.Name = "textBoxAgentServiceName";
            this.textBoxAgentServiceName.TextChanged += new EventHandler(this.textBoxAgentServiceName_TextChanged);
            // 
            // panelCustomConfiguration
            // 
            this.panelCustomConfiguration.Controls.Add(this.label2);
            this.panelCustomConfiguration.Controls.Add(this.buttonRemove);
            this.panelCustomConfiguration.Controls.Add(this.textBoxClientNodeName);
            this.panelCustomConfiguration.Controls.Add(this.label1);
            this.panelCustomConfiguration.Controls.Add(this.dataGridViewExistingServices);
            this.panelCustomConfiguration.Controls.Add(this.textBoxCadHttpPort);
            this.panelCustomConfiguration.Controls.Add(this.labelCadHttpPort);
            this.panelCustomConfiguration.Controls.Add(this.textBoxAgentServiceName);
            this.panelCustomConfiguration.Controls.Add(this.labelClientOptionsFilename);
            this.panelCustomConfiguration.Controls.Add(this.labelCadServiceName);
            this.panelCustomConfiguration.Controls.Add(this.textBoxClientOptionsFilename);
            this.panelCustomConfiguration.Controls.Add(this.textBoxCadServiceName);
            this.panelCustomConfiguration.Controls.Add(this.labelAgentServiceName);
            resources.ApplyResources(this.panelCustomConfiguration, "panelCustomConfiguration");
            this.panelCustomConfiguration.Name = "panelCustomConfiguration";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            // 
            // textBoxClientNodeName
            // 
            resources.ApplyResources(this.textBoxClientNodeName, "textBoxClientNodeName");
            this.textBoxClientNodeName.Name = "textBoxClientNodeName";
            this.textBoxClientNodeName.TextChanged += new EventHandler(this.textBoxClientNodeName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataGridViewExistingServices
            // 
            this.dataGridViewExistingServices.AllowUserToAddRows = false;
            this.dataGridViewExistingServices.AllowUserToDeleteRows = false;
            this.dataGridViewExistingServices.AllowUserToResizeRows = false;
            this.dataGridViewExistingServices.AutoGenerateColumns = false;
            this.dataGridViewExistingServices.BackgroundColor = SystemColors.Window;
            this.dataGridViewExistingServices.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dataGridViewExistingServices.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewExistingServices.Columns.AddRange(new DataGridViewColumn[] {
                this.serviceNameDataGridViewTextBoxColumn,
                this.serviceDescriptionDataGridViewTextBoxColumn,
                this.HttpPort,
                this.servicePathDataGridViewTextBoxColumn});
            this.dataGridViewExistingServices.DataSource = this.tsmServiceInfoBindingSource;
            resources.ApplyResources(this.dataGridViewExistingServices, "dataGridViewExistingServices");
            this.dataGridViewExistingServices.Name = "dataGridViewExistingServices";
            this.dataGridViewExistingServices.ReadOnly = true;
            this.dataGridViewExistingServices.RowHeadersVisible = false;
            this.dataGridViewExistingServices.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewExistingServices.SelectionChanged += new EventHandler(this.dataGridViewExistingServices_SelectionChanged);
            // 
            // tsmServiceInfoBindingSource
            // 
            this.tsmServiceInfoBindingSource.DataSource = typeof(TsmServiceInfo);
            // 
            // textBoxCadHttpPort
            // 
            resources.ApplyResources(this.textBoxCadHttpPort, "textBoxCadHttpPort");
            this.textBoxCadHttpPort.Name = "textBoxCadHttpPort";
            this.textBoxCadHttpPort.TextChanged += new EventHandler(this.textBoxCadHttpPort_TextChanged);
            // 
            // labelCadHttpPort
            // 
            resources.ApplyResources(this.labelCadHttpPort, "labelCadHttpPort");
            this.labelCadHttpPort.Name = "labelCadHttpPort";
            // 
            // labelClientOptionsFilename
            // 
            resources.ApplyResources(this.labelClientOptionsFilename, "labelClientOptionsFilename");
            this.labelClientOptionsFilename.Name = "labelClientOptionsFilename";
            // 
            // labelCadServiceName
            // 
            resources.ApplyResources(this.labelCadServiceName, "labelCadServiceName");
            this.labelCadServiceName.Name = "labelCadServiceName";
            // 
            // textBoxClientOptionsFilename
            // 
            resources.ApplyResources(this.textBoxClientOptionsFilename, "textBoxClientOptionsFilename");
            this.textBoxClientOptionsFilename.Name = "textBoxClientOptionsFilename";
            this.textBoxClientOptionsFilename.TextChanged += new EventHandler(this.textBoxClientOptionsFilename_TextChanged);
            // 
            // textBoxCadServiceName
            // 
            resources.ApplyResources(this.textBoxCadServiceName, "textBoxCadServiceName");
            this.textBoxCadServiceName.Name = "textBoxCadServiceName";
            this.textBoxCadServiceName.TextChanged += new EventHandler(this.textBoxCadServiceName_TextChanged);
            // 
            // labelAgentServiceName
            // 
            resources.ApplyResources(this.labelAgentServiceName, "labelAgentServiceName");
            this.labelAgentServiceName.Name = "labelAgentServiceName";
            // 
            // radioButtonUseDefaultConfiguration
            // 
            resources.ApplyResources(this.radioButtonUseDefaultConfiguration, "radioButtonUseDefaultConfiguration");
            this.radioButtonUseDefaultConfiguration.Checked = true;
            this.radioButtonUseDefaultConfiguration.Name = "radioButtonUseDefaultConfiguration";
            this.radioButtonUseDefaultConfiguration.TabStop = true;
            this.radioButtonUseDefaultConfiguration.UseVisualStyleBackColor = true;
            this.radioButtonUseDefaultConfiguration.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.Name = "labelMessage";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // radioButtonUseCustomConfiguration
            // 
            resources.ApplyResources(this.radioButtonUseCustomConfiguration, "radioButtonUseCustomConfiguration");
            this.radioButtonUseCustomConfiguration.Name = "radioButtonUseCustomConfiguration";
            this.radioButtonUseCustomConfiguration.UseVisualStyleBackColor = true;
            this.radioButtonUseCustomConfiguration.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelBaClientWarning2
            // 
            resources.ApplyResources(this.labelBaClientWarning2, "labelBaClientWarning2");
            this.labelBaClientWarning2.Name = "labelBaClientWarning2";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = Color.Transparent;
            this.imageList.Images.SetKeyName(0, "CompleteOk.ico");
            this.imageList.Images.SetKeyName(1, "Info.ico");
            this.imageList.Images.SetKeyName(2, "Warning.ico");
            this.imageList.Images.SetKeyName(3, "Error.ico");
            // 
            // serviceNameDataGridViewTextBoxColumn
            // 
            this.serviceNameDataGridViewTextBoxColumn.DataPropertyName = "ServiceName";
            resources.ApplyResources(this.serviceNameDataGridViewTextBoxColumn, "serviceNameDataGridViewTextBoxColumn");
            this.serviceNameDataGridViewTextBoxColumn.Name = "serviceNameDataGridViewTextBoxColumn";
            this.serviceNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // serviceDescriptionDataGridViewTextBoxColumn
            // 
            this.serviceDescriptionDataGridViewTextBoxColumn.DataPropertyName = "ServiceDescription";
            resources.ApplyResources(this.serviceDescriptionDataGridViewTextBoxColumn, "serviceDescriptionDataGridViewTextBoxColumn");
            this.serviceDescriptionDataGridViewTextBoxColumn.Name = "serviceDescriptionDataGridViewTextBoxColumn";
            this.serviceDescriptionDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // HttpPort
            // 
            this.HttpPort.DataPropertyName = "HttpPort";
            resources.ApplyResources(this.HttpPort, "HttpPort");
            this.HttpPort.Name = "HttpPort";
            this.HttpPort.ReadOnly = true;
            // 
            // servicePathDataGridViewTextBoxColumn
            // 
            this.servicePathDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.servicePathDataGridViewTextBoxColumn.DataPropertyName = "ImagePath";
            resources.ApplyResources(this.servicePathDataGridViewTextBoxColumn, "servicePathDataGridViewTextBoxColumn");
            this.servicePathDataGridViewTextBoxColumn.Name = "servicePathDataGridViewTextBoxColumn";
            this.servicePathDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // LocalConfigurationPage5
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelCustomConfiguration);
            this.Controls.Add(this.radioButtonUseDefaultConfiguration);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.radioButtonUseCustomConfiguration);
            this.Controls.Add(this.labelBaClientWarning2);
            this.Name = "LocalConfigurationPage5";
            this.panelCustomConfiguration.ResumeLayout(false);
            this.panelCustomConfiguration.PerformLayout();
            ((ISupportInitialize)(this.dataGridViewExistingServices)).EndInit();
            ((ISupportInitialize)(this.tsmServiceInfoBindingSource)).EndInit();
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
