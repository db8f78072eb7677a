/*
 * Shows the current user's Exchange mailbox details and lets the user view and edit the
 * RPC-over-HTTP proxy map string kept in a registry value, on the local computer or on a remote
 * one. On activation, SetActiveAsync runs InitializePageAsync once. That method reads the registry
 * value, parses it with DecomposeRpcHttpProxyMapInfo, fills the edit controls, and submits a
 * workload task that queries the mailbox and then displays it. The raw text box, the domain box
 * and the https check box keep each other in step through their change handlers, and
 * _nowIntextBoxRpcHttpProxyMap stops them from echoing back. IsOkayToContinueAsync writes the
 * edited text back when editing is on and the text parses, and _textBoxRpcHttpProxyMapValid
 * decides whether Apply is enabled.
 */
namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    using Capability.Contracts.Common;
    using Capability.Contracts.Exchange;
    using Capability.Implementations.Exchange;
    using Capability.Manager.Exchange;
    using Common.Objects;
    using Valmebex.Diagnostics.Tracing;
    using Dp.Client;
    using Valmebex.Common;
    using Valmebex.Resources.Messages;
    using Parts.Forms;
    using Parts.Root;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Management.Automation;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Tasks;

    public class UserPropertiesExchangeMapiDiagnosis : FcmPropertiesUserControl
    {
        /// <summary>
        /// Registry key path in PowerShell drive form, passed as the first parameter to the
        /// registry read and write calls.
        /// </summary>
        private const string REG_KEY = @"HKCU:\Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem";
        private const string REG_VALUE = "RpcHttpProxyMap_TSM";

        /// <summary>
        /// Set by SetActiveAsync around InitializePageAsync and cleared again by the task's
        /// completion step; IsOkayToContinueAsync writes nothing while it is set.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Fixed in the constructor; chooses between sending credential and computer name and using
        /// the local config file.
        /// </summary>
        private bool _isRemoteComputer;

        /// <summary>
        /// Starts true and is replaced by every parse; it gates Apply and whether the domain box
        /// and https check box are enabled.
        /// </summary>
        private bool _textBoxRpcHttpProxyMapValid = true;
        /// <summary>
        /// Set only while textBoxRpcHttpProxyMap_TextChanged pushes parsed values into the domain
        /// box and https check box, so their handlers do not rebuild the raw text from half-updated
        /// parts.
        /// </summary>
        private bool _nowIntextBoxRpcHttpProxyMap;

        /// <summary>
        /// Both stay null for a local computer and are passed to the registry calls unchanged.
        /// </summary>
        private string _computerName;
        private PSCredential _psCredential;

        private IContainer components;
        private CheckBox checkBoxEdit;
        private CheckBox checkBoxHttps;
        private TextBox textBoxDomain;
        private RichTextBox textBoxRpcHttpProxyMap;
        private Label labelDomain;
        private Label labelRpcHttpProxyMap;
        private GroupBox groupBox1;
        private Label DbNameStatusLabel;
        private Button buttonTestConn;
        private Label ResultLabel;
        private Label ExchangeProfileServerLabel;
        private Label MailboxAliasLabel;
        private Label label8;
        private Label label7;
        private Label label6;
        /// <summary>
        /// These three are filled by the background step and read by the UI step; _online keeps its
        /// placeholder until a query returns RC 0.
        /// </summary>
        private string _mailboxAlias = string.Empty;
        private string _profileServerName = string.Empty;
        private string _online = "dbName: dbStatus";

        private DpCommonRemote _dcr = new DpCommonRemote();
        /// <summary>
        /// Last value read from or written to the registry; the save compares the trimmed text box
        /// content against it to skip unchanged writes.
        /// </summary>
        private string _rpcHttpProxyMap = string.Empty;
        /// <summary>
        /// Parts of the current text, replaced by each parse, so after an invalid parse it is a
        /// fresh instance with default fields.
        /// </summary>
        private RpcHttpProxyMapInfo _rpcHttpProxyMapDetailInfo = new RpcHttpProxyMapInfo();
        private Panel panelRpcHttpProxyMap;

        #region GUI designer generated code

        public UserPropertiesExchangeMapiDiagnosis(FormProperties sheet)
            : base(sheet)
        {
            // Controls must exist before the remote settings below are read and used by later
            // steps.
            this.InitializeComponent();

            // A missing scope node counts as local, so no credential or computer name is looked
            // up.
            this._isRemoteComputer = FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;

            if (this._isRemoteComputer)
            {
                this._psCredential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                this._computerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        #endregion GUI designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Page initialization

        // This page's form load - the form is not supplied at instantiation time.
        private void UserPropertiesExchangeMapiDiagnosis_Load(object sender, EventArgs e)
        {
            // Clearing IsInitialized on load makes the next SetActiveAsync call load the page.
            this.FmPropertySheet.ApplyButtonEnabled = false;
            this.FmPropertyPage.IsInitialized = false;
        }

        // Called when the Property Sheet thinks we are ready to show
        public override async Task SetActiveAsync()
        {
            this.FmPropertySheet.ApplyButtonEnabled = false;

            // Prevents a second load while one is running and skips reloading once the page is
            // initialized.
            if (!this._refreshIsInProgress && !this.FmPropertyPage.IsInitialized)
            {
                this._refreshIsInProgress = true;

                FmPropertyPageInfo pageInfo = this.FmPropertyPage;
                // Takes the registry read result; the task's completion step later sets
                // IsInitialized to true whatever this was.
                pageInfo.IsInitialized = await this.InitializePageAsync();

                this._refreshIsInProgress = false;
            }

            this.FmPropertySheet.ApplyButtonEnabled = this._textBoxRpcHttpProxyMapValid;
        }

        private async Task<bool> InitializePageAsync()
        {
            bool result = false;

            this.SetHelpTopicId(this, FmHelpTopics.ConfigurationExcMapiDiagnosis);

            try
            {
                // Get the Exchange information from the server.
                IExcContext context = new ExcContext();
                // The background and completion steps get the context back from task.MyData, so it
                // must be stored here.
                var workloadData = new TsmData
                {
                    Context = context,
                    NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                };

                // Installs the password check callback only when the context has none.
                if (context.TsmPwdCallbackFunc == null)
                {
                    // Set the callback function.
                    context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(this.CallbackTSMPwdCheck);
                }

                // Get the mailbox information
                var displayOnlineBackupWorkloadInfoTask = new WorkloadTask
                {
                    Name = "GetTestMAPIInfo",
                    MyData = workloadData,
                    Description = "GetTestMAPIInfo",
                    BackgroundWork = this.PopulateDisplayTestMAPIBackgroundWork,
                    UpdateUI = this.PopulateDisplayTestMAPIUI,
                    BackgroundWorkComplete = this.PopulateDisplayTestMAPIBackgroundWorkComplete
                };

                // The registry value has to be read before it is parsed and shown; this read's
                // success becomes the method's return value.
                result = await this.GetRpcHttpProxyMapFromRegistry(REG_KEY, REG_VALUE);

                // An empty value parses as valid with empty parts.
                this._textBoxRpcHttpProxyMapValid = this.DecomposeRpcHttpProxyMapInfo(this._rpcHttpProxyMap, out this._rpcHttpProxyMapDetailInfo);

                // Update screen
                // This statement is correct, since the textbox text is updated after verification.
                this.PopulateDisplayUpdateUI();

                // PopulateDisplayUpdateUI may have enabled Apply; it stays disabled until the
                // task's completion step restores it from the validity flag.
                this.FmPropertySheet.ApplyButtonEnabled = false;
                // The sheet runs the task's background, UI and completion callbacks set above.
                this.FmPropertySheet.SubmitTask(displayOnlineBackupWorkloadInfoTask);
            }
            catch (System.Exception exception)
            {
                // On an exception the method returns whatever result held at that point, false if
                // the registry read was not reached.
                Tm.TraceException(Tm.TraceFm, exception);
            }

            return result;
        }

        // Background work for settings display.
        private WorkloadTask PopulateDisplayTestMAPIBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // The context is taken from the task data, so its Status carries the RC that
                // UpdateTaskStatusFields reads later.
                TsmData workloadData = task.MyData as TsmData;
                IExcContext context = workloadData.Context as IExcContext;
                ICapabilityManagerExc exchangeCapabilityManager = CapabilityManagerExcFactory.CreatePosh();
                // A remote query sends the stored credential and computer name, while a local
                // query uses the configuration file instead.
                if (this._isRemoteComputer)
                {
                    context.Credential = this._psCredential;
                    context.ComputerName = this._computerName;
                }
                else
                {
                    context.ConfigFile = Files.DpExchangeCfgFile;
                }

                string profileServerName = string.Empty;
                string alias = string.Empty;
                string dbName = string.Empty;
                string dbStatus = string.Empty;
                // The four ref strings are filled by the call, which reports success through
                // context.Status.RC.
                exchangeCapabilityManager.getCurUserMailbox(ref profileServerName, ref alias, ref dbName, ref dbStatus, context);
                // Only RC 0 copies the results into the fields; otherwise the previous values stay
                // and the failure is only traced.
                if (context.Status.RC == 0)
                {
                    this._mailboxAlias = alias;
                    this._profileServerName = profileServerName;
                    // For example dbName "DB01" and dbStatus "Mounted" give "DB01: Mounted", which
                    // the UI step shows as "(DB01: Mounted)".
                    this._online = dbName + ": " + dbStatus;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "getCurUserMailbox failed RC={0}", context.Status.RC);
                }
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        // Display settings information
        public void PopulateDisplayTestMAPIUI(WorkloadTask task)
        {
            try
            {
                // Only copies the fields filled by the background step into the labels.
                this.MailboxAliasLabel.Text = this._mailboxAlias;
                this.DbNameStatusLabel.Text = "(" + this._online + ")";
                this.ExchangeProfileServerLabel.Text = this._profileServerName;
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        // Work the backgroud work competion.
        private WorkloadTask PopulateDisplayTestMAPIBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Ends the load: the refresh flag is cleared, Apply follows the validity flag and
                // the page counts as initialized.
                this._refreshIsInProgress = false;

                this.FmPropertySheet.ApplyButtonEnabled = this._textBoxRpcHttpProxyMapValid;
                this.FmPropertyPage.IsInitialized = true;

                // Update the general tasks result area.
                this.UpdateTaskStatusFields(task);
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public void PopulateDisplayUpdateUI()
        {
            try
            {
                // Assigning Text raises the raw text box's change handler before the branches
                // below run.
                this.textBoxRpcHttpProxyMap.Text = this._rpcHttpProxyMap;

                if (this._textBoxRpcHttpProxyMapValid)
                {
                    this.panelRpcHttpProxyMap.BackColor = SystemColors.Window;
                    this.textBoxDomain.Enabled = this.checkBoxEdit.Checked;
                    this.checkBoxHttps.Enabled = this.checkBoxEdit.Checked;
                    this.FmPropertySheet.ApplyButtonEnabled = true;
                }
                else
                {
                    this.panelRpcHttpProxyMap.BackColor = Color.Red;
                    this.textBoxDomain.Enabled = false;
                    this.checkBoxHttps.Enabled = false;
                    this.FmPropertySheet.ApplyButtonEnabled = false;
                }

                // The domain and https state are pushed only for a non-empty, valid value.
                if (!String.IsNullOrEmpty(this._rpcHttpProxyMap) && this._textBoxRpcHttpProxyMapValid)
                {
                    this.textBoxDomain.Text = this._rpcHttpProxyMapDetailInfo.domain;
                    // The check box is ticked only when the prefix is "https", ignoring case.
                    this.checkBoxHttps.Checked = string.Compare(this._rpcHttpProxyMapDetailInfo.predix, "https", true) == 0;
                }
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        /// <summary>
        /// Points F1 on the control at the page's topic in the console's help file.
        /// </summary>
        private void SetHelpTopicId(Control control, FmHelpTopics topic)
        {
            // F1 on the control opens the named topic in the help file that FmHelp returns.
            var helpProvider = new HelpProvider { HelpNamespace = Valmebex.Oem.FmHelp.GetHelpFilename() };
            helpProvider.SetHelpNavigator(control, HelpNavigator.Topic);
            helpProvider.SetHelpKeyword(control, topic.ToString());
        }

        #endregion Page initialization

        #region Policy information

        // Reads the RPC over HTTP proxy map from the registry
        private async Task<bool> GetRpcHttpProxyMapFromRegistry(string regKeyName, string regValueName)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Brackets the read with Start/EndAsyncOperation on the property sheet.
            this.FmPropertySheet.StartAsyncOperation("GetRpcHttpProxyMapFromRegistry");
            bool result = false;

            List<string> parameters = new List<string>();
            parameters.Add(regKeyName);
            parameters.Add(regValueName);
            // The read runs on the thread pool and writes the value straight into _rpcHttpProxyMap
            // through the out parameter; the parameter list holds the key then the value name.
            IStatus status = await Task<IStatus>.Run(() => this._dcr.GetRegistryValue(out this._rpcHttpProxyMap, ref parameters, this._computerName, this._psCredential));
            Tm.TraceInformation(
                Tm.TraceFm, "Got the folder path '{0}' from computer '{1}'. RC: '{2}' Message: '{3}'", this._rpcHttpProxyMap, this._computerName, status.RC, status.Messages.ToArray());
            Tm.TraceReturn(Tm.TraceFm);
            // Success means RC 0 only.
            if (status.RC == 0)
            {
                result = true;
            }

            this.FmPropertySheet.EndAsyncOperation();
            return result;
        }

        // Decompose the 'domain=(csa)://CSAServer:443,authMode' format info
        private bool DecomposeRpcHttpProxyMapInfo(string rpcHttpProxyMap, out RpcHttpProxyMapInfo rpcHttpProxyMapDetailInfo)
        {
            // The out value is always a fresh instance, so on every false return its fields keep
            // their defaults.
            rpcHttpProxyMapDetailInfo = new RpcHttpProxyMapInfo();

            // Null or empty input skips parsing and counts as valid.
            if (rpcHttpProxyMap != null && rpcHttpProxyMap.Length > 0)
            {
                // 'domain=(csa)://CSAServer:443,authMode'
                int equal = rpcHttpProxyMap.IndexOf('=');
                if (equal < 0)
                {
                    return false;
                }

                // Searches for "://" after the '='; a missing "://" gives -1, so the difference is
                // negative, and a difference of 1 means an empty prefix.
                int server = rpcHttpProxyMap.IndexOf("://", equal);
                if (server - equal <= 1)
                {
                    return false;
                }

                // The comma must follow "://" with at least one server character in between; a
                // missing comma gives -1 and fails.
                int authMode = rpcHttpProxyMap.IndexOf(',', server);
                if (authMode - server <= 3)
                {
                    return false;
                }

                int prefixLen = server - equal - 1;
                int serverLen = authMode - server - 3;

                string prefix = rpcHttpProxyMap.Substring(equal + 1, prefixLen);
                // Only "http" or "https" is accepted as the prefix, in any letter case.
                if ((string.Compare(prefix, "http", true) != 0) && string.Compare(prefix, "https", true) != 0)
                {
                    return false;
                }

                // The domain may be empty when '=' comes first, and authMode may be empty when the
                // comma is the last character.
                rpcHttpProxyMapDetailInfo.domain = rpcHttpProxyMap.Substring(0, equal);
                rpcHttpProxyMapDetailInfo.predix = prefix;
                rpcHttpProxyMapDetailInfo.csaserver = rpcHttpProxyMap.Substring(server + 3, serverLen);
                rpcHttpProxyMapDetailInfo.authMode = rpcHttpProxyMap.Substring(authMode + 1);
            }

            return true;
        }

        // Write the RPC over HTTP proxy map to the registry
        private async Task<bool> SetRpcHttpProxyMapToRegistry(string regKeyName, string regValueName)
        {
            bool result = false;

            // Save the new proxy map here.
            string newString = this.textBoxRpcHttpProxyMap.Text.Trim();
            // A case-sensitive compare against the last known value; equal text writes nothing and
            // counts as success.
            if (String.Compare(this._rpcHttpProxyMap, newString) == 0)
            {
                Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
                result = true;
            }
            else
            {
                Tm.TraceEnter(Tm.TraceFm);
                List<string> parameters = new List<string>();
                parameters.Add(regKeyName);
                parameters.Add(regValueName);
                parameters.Add(newString);
                // The write runs on the thread pool; its success comes back through result, and
                // the list holds the key, the value name and the new text.
                IStatus status = await Task<IStatus>.Run(() => this._dcr.SetRegistryValue(out result, ref parameters, this._computerName, this._psCredential));
                Tm.TraceInformation(
                    Tm.TraceFm, "Set the folder path '{0}' to computer '{1}'. RC: '{2}' Message: '{3}'", result, this._computerName, status.RC, status.Messages.ToArray());
                // The stored value changes only after a successful write, so a failed write is
                // retried on the next save.
                if (result)
                {
                    this._rpcHttpProxyMap = newString;
                }

                Tm.TraceReturn(Tm.TraceFm);
            }

            return result;
        }

        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Get status information, if available.
                int rc = -1;
                List<string> messages = null;
                TsmData workloadData = task.MyData as TsmData;
                IExcContext thisObject = workloadData.Context as IExcContext;
                IExcStatus thisStatus = (thisObject == null) ? null : thisObject.Status;

                if (thisStatus != null)
                {
                    rc = thisStatus.RC;
                    messages = thisStatus.Messages;
                }

                switch (rc)
                {
                    case 0: // RC 0 indicates success.
                        task.Result = FmString.Succeeded;
                        break;

                    default: // Nonzero RC indicates failure.
                        task.Result = FmString.Failed;
                        break;
                }

                // Display messages if present.
                if ((messages == null) || (messages.Count == 0))
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // For the messages "a\n" and "b", the join gives "a\n, b" and the newline
                    // replacement gives "a , b".
                    task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void checkBoxEdit_CheckedChanged(object sender, EventArgs e)
        {
            // The raw text box and its label follow Edit alone, while the domain box and https
            // check box also need valid text, and so does Apply.
            this.textBoxRpcHttpProxyMap.Enabled = this.checkBoxEdit.Checked;
            this.labelRpcHttpProxyMap.Enabled = this.checkBoxEdit.Checked;

            this.textBoxDomain.Enabled = this._textBoxRpcHttpProxyMapValid && this.checkBoxEdit.Checked;
            this.labelDomain.Enabled = this.checkBoxEdit.Checked;
            this.checkBoxHttps.Enabled = this._textBoxRpcHttpProxyMapValid && this.checkBoxEdit.Checked;

            this.FmPropertySheet.ApplyButtonEnabled = this.checkBoxEdit.Checked && this._textBoxRpcHttpProxyMapValid;
        }

        // Only update the RpcHttpProxyMap, when then domain is updated.
        private void textBoxDomain_TextChanged(object sender, EventArgs e)
        {
            // Skipped while the raw text handler is syncing; otherwise a domain edit rebuilds the
            // raw text, which fires that handler and parses it again.
            if (!this._nowIntextBoxRpcHttpProxyMap)
            {
                this._rpcHttpProxyMapDetailInfo.domain = this.textBoxDomain.Text;
                this.textBoxRpcHttpProxyMap.Text = this._rpcHttpProxyMapDetailInfo.ToString();
            }
        }

        // Update the RpcHttpProxyMap, when then 'Use https' checkbox is updated.
        private void checkBoxHttps_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._nowIntextBoxRpcHttpProxyMap)
            {
                // The check box chooses the prefix, and the raw text is rebuilt from the parts.
                this._rpcHttpProxyMapDetailInfo.predix = this.checkBoxHttps.Checked == true ? "https" : "http";
                this.textBoxRpcHttpProxyMap.Text = this._rpcHttpProxyMapDetailInfo.ToString();
            }
        }

        #endregion Policy information

        #region Event processing

        // This is called when Apply, OK, or any other button event occurs
        public override async Task<bool> IsOkayToContinueAsync()
        {
            bool result = false;
            try
            {
                // Do it even if text field is invalid. It will only hightlight the text box.
                result = this._textBoxRpcHttpProxyMapValid;

                try
                {
                    // Apply stays disabled on the early returns and is enabled again only after a
                    // write attempt.
                    this.FmPropertySheet.ApplyButtonEnabled = false;

                    // Nothing is saved while the page is loading or before it has finished
                    // loading.
                    if (this._refreshIsInProgress || !this.FmPropertyPage.IsInitialized)
                    {
                        return result;
                    }

                    IExcContext context = new ExcContext();
                    var workloadData = new TsmData
                    {
                        Context = context,
                        NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                    };

                    // The field is not changed.
                    if (!this._textBoxRpcHttpProxyMapValid || this.checkBoxEdit.Checked == false)
                    {
                        return result;
                    }

                    // The save result replaces the validity result.
                    result = await this.SetRpcHttpProxyMapToRegistry(REG_KEY, REG_VALUE);
                    this.FmPropertySheet.ApplyButtonEnabled = true;
                }
                catch (System.Exception exception)
                {
                    Tm.TraceException(Tm.TraceFm, exception);
                }
            }
            catch
            {
            }

            return result;
        }

        #endregion Event processing

        private void buttonTestConn_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Parses on every change, so the validity flag and the parsed parts always follow the
        /// current text.
        /// </summary>
        private void textBoxRpcHttpProxyMap_TextChanged(object sender, EventArgs e)
        {
            string rpcHttpProxyMap = this.textBoxRpcHttpProxyMap.Text;
            this._textBoxRpcHttpProxyMapValid = this.DecomposeRpcHttpProxyMapInfo(rpcHttpProxyMap, out this._rpcHttpProxyMapDetailInfo);

            if (this._textBoxRpcHttpProxyMapValid)
            {
                this.panelRpcHttpProxyMap.BackColor = SystemColors.Window;
                this.FmPropertySheet.ApplyButtonEnabled = true;
                this.textBoxDomain.Enabled = this.checkBoxEdit.Checked;
                this.checkBoxHttps.Enabled = this.checkBoxEdit.Checked;

                // Set before touching the domain box and https check box so their handlers do not
                // write the raw text back while it is being edited.
                this._nowIntextBoxRpcHttpProxyMap = true;

                if (String.IsNullOrEmpty(rpcHttpProxyMap))
                {
                    this.textBoxDomain.Text = String.Empty;
                }
                else if (string.Compare(this.textBoxDomain.Text, this._rpcHttpProxyMapDetailInfo.domain, true) != 0)
                {
                    this.textBoxDomain.Text = this._rpcHttpProxyMapDetailInfo.domain;
                }

                bool checkBoxHttpsFlag = string.Compare(this._rpcHttpProxyMapDetailInfo.predix, "https", true) == 0;
                // Only a real change is assigned, which avoids raising the check box event
                // needlessly.
                if (this.checkBoxHttps.Checked != checkBoxHttpsFlag)
                {
                    this.checkBoxHttps.Checked = checkBoxHttpsFlag;
                }

                this._nowIntextBoxRpcHttpProxyMap = false;
            }
            else
            {
                // The red panel behind the rich text box is what marks invalid text.
                this.panelRpcHttpProxyMap.BackColor = Color.Red;
                this.textBoxDomain.Enabled = false;
                this.checkBoxHttps.Enabled = false;
                this.FmPropertySheet.ApplyButtonEnabled = false;
            }
        }

        /// <summary>
        /// Builds the controls from the resources and wires the Load, TextChanged and
        /// CheckedChanged handlers; the rich text box sits inside panelRpcHttpProxyMap, whose back
        /// colour turns red on invalid text.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesExchangeMapiDiagnosis));
            this.checkBoxEdit = new System.Windows.Forms.CheckBox();
            this.checkBoxHttps = new System.Windows.Forms.CheckBox();
            this.textBoxDomain = new System.Windows.Forms.TextBox();
            this.textBoxRpcHttpProxyMap = new System.Windows.Forms.RichTextBox();
            this.labelDomain = new System.Windows.Forms.Label();
            this.labelRpcHttpProxyMap = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelRpcHttpProxyMap = new System.Windows.Forms.Panel();
            this.DbNameStatusLabel = new System.Windows.Forms.Label();
            this.buttonTestConn = new System.Windows.Forms.Button();
            this.ResultLabel = new System.Windows.Forms.Label();
            this.ExchangeProfileServerLabel = new System.Windows.Forms.Label();
            this.MailboxAliasLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.panelRpcHttpProxyMap.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxEdit
            // 
            resources.ApplyResources(this.checkBoxEdit, "checkBoxEdit");
            this.checkBoxEdit.Name = "checkBoxEdit";
            this.checkBoxEdit.UseVisualStyleBackColor = true;
            this.checkBoxEdit.CheckedChanged += new System.EventHandler(this.checkBoxEdit_CheckedChanged);
            // 
            // checkBoxHttps
            // 
            resources.ApplyResources(this.checkBoxHttps, "checkBoxHttps");
            this.checkBoxHttps.Name = "checkBoxHttps";
            this.checkBoxHttps.UseVisualStyleBackColor = true;
            this.checkBoxHttps.CheckedChanged += new System.EventHandler(this.checkBoxHttps_CheckedChanged);
            // 
            // textBoxDomain
            // 
            resources.ApplyResources(this.textBoxDomain, "textBoxDomain");
            this.textBoxDomain.Name = "textBoxDomain";
            this.textBoxDomain.TextChanged += new System.EventHandler(this.textBoxDomain_TextChanged);
            // 
            // textBoxRpcHttpProxyMap
            // 
            this.textBoxRpcHttpProxyMap.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.textBoxRpcHttpProxyMap, "textBoxRpcHttpProxyMap");
            this.textBoxRpcHttpProxyMap.ForeColor = System.Drawing.SystemColors.WindowText;
            this.textBoxRpcHttpProxyMap.Name = "textBoxRpcHttpProxyMap";
            this.textBoxRpcHttpProxyMap.TextChanged += new System.EventHandler(this.textBoxRpcHttpProxyMap_TextChanged);
            // 
            // labelDomain
            // 
            resources.ApplyResources(this.labelDomain, "labelDomain");
            this.labelDomain.Name = "labelDomain";
            // 
            // labelRpcHttpProxyMap
            // 
            resources.ApplyResources(this.labelRpcHttpProxyMap, "labelRpcHttpProxyMap");
            this.labelRpcHttpProxyMap.Name = "labelRpcHttpProxyMap";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panelRpcHttpProxyMap);
            this.groupBox1.Controls.Add(this.checkBoxEdit);
            this.groupBox1.Controls.Add(this.checkBoxHttps);
            this.groupBox1.Controls.Add(this.textBoxDomain);
            this.groupBox1.Controls.Add(this.labelDomain);
            this.groupBox1.Controls.Add(this.labelRpcHttpProxyMap);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelRpcHttpProxyMap
            // 
            this.panelRpcHttpProxyMap.Controls.Add(this.textBoxRpcHttpProxyMap);
            resources.ApplyResources(this.panelRpcHttpProxyMap, "panelRpcHttpProxyMap");
            this.panelRpcHttpProxyMap.Name = "panelRpcHttpProxyMap";
            // 
            // DbNameStatusLabel
            // 
            resources.ApplyResources(this.DbNameStatusLabel, "DbNameStatusLabel");
            this.DbNameStatusLabel.Name = "DbNameStatusLabel";
            // 
            // buttonTestConn
            // 
            resources.ApplyResources(this.buttonTestConn, "buttonTestConn");
            this.buttonTestConn.Name = "buttonTestConn";
            this.buttonTestConn.UseVisualStyleBackColor = true;
            // 
            // ResultLabel
            // 
            resources.ApplyResources(this.ResultLabel, "ResultLabel");
            this.ResultLabel.Name = "ResultLabel";
            // 
            // ExchangeProfileServerLabel
            // 
            resources.ApplyResources(this.ExchangeProfileServerLabel, "ExchangeProfileServerLabel");
            this.ExchangeProfileServerLabel.Name = "ExchangeProfileServerLabel";
            // 
            // MailboxAliasLabel
            // 
            resources.ApplyResources(this.MailboxAliasLabel, "MailboxAliasLabel");
            this.MailboxAliasLabel.Name = "MailboxAliasLabel";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // UserPropertiesExchangeMapiDiagnosis
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DbNameStatusLabel);
            this.Controls.Add(this.buttonTestConn);
            this.Controls.Add(this.ResultLabel);
            this.Controls.Add(this.ExchangeProfileServerLabel);
            this.Controls.Add(this.MailboxAliasLabel);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.groupBox1);
            this.Name = "UserPropertiesExchangeMapiDiagnosis";
            this.Load += new System.EventHandler(this.UserPropertiesExchangeMapiDiagnosis_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelRpcHttpProxyMap.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
