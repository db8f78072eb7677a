/*
 * Shows and edits an Exchange restore configuration as one page of a property sheet, for either
 * the local computer or a remote one reached with stored credentials. When the page first becomes
 * active, a background task reads the configuration into private cached fields, a UI step copies
 * those into the controls, and a completion step marks the page initialized and re-enables Apply.
 * When the sheet asks to continue, the two restore paths are validated and a second background
 * task writes the values back, unless nothing differs from the cache. The cached fields are the
 * only state shared between the load, display and save steps, and they also serve as the baseline
 * for detecting changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management.Automation;
using System.Windows.Forms;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Tasks;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// Property page built on FcmPropertiesUserControl, whose FmPropertySheet and FmPropertyPage
    /// supply the scope node, the Apply button, task submission and the per-page IsInitialized flag
    /// used throughout.
    /// </summary>
    public class UserPropertiesExchangeGeneral : FcmPropertiesUserControl
    {
        // control info
        string _dbRestorePath = string.Empty;
        /// <summary>
        /// Cached copies of the last values read from the configuration; SavePageCfgData compares
        /// the controls against these to decide whether anything needs writing.
        /// </summary>
        string _logRestorePath = string.Empty;
        string _tempMailboxAlias = string.Empty;
        string _clientAccessServer = string.Empty;
        /// <summary>
        /// Null until LoadPageCfgData succeeds; afterwards true only when the stored text equals
        /// "Yes" ignoring case.
        /// </summary>
        bool? _mailboxRestoreUnread = null;
        bool? _storeMailboxInfo = null;
        string _commonBackupNode = string.Empty;

        /// <summary>
        /// Created in InitializeErrorProvider rather than in the designer code, so it exists only
        /// after the constructor has run.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;

        // page control members
        bool _refreshIsInProgress = false;

        // remote computer members
        bool _isRemoteComputer = false;
        /// <summary>
        /// Set only for a remote node and passed to every remote call, path check and folder
        /// browser; it stays null for the local computer.
        /// </summary>
        string _computer = null;
        // remote credential
        PSCredential _credential = null;

        // Exchange MR & DBA mode
        bool _isExchangeMRIsConfig = false;

        /// <summary>
        /// general property page constructor 
        /// </summary>
        /// <param name="sheet"></param>
        public UserPropertiesExchangeGeneral(FormProperties sheet)
            : base(sheet)
        {
            // Controls must exist before the error provider is attached and before NlsAdjustments
            // resizes and moves them.
            InitializeComponent();
            this.InitializeErrorProvider();
            this.NlsAdjustments();

            // A missing scope node counts as local, so the page then reads the local configuration
            // file.
            _isRemoteComputer =
                null != this.FmPropertySheet.MyComputerScopeNode &&
                !this.FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;

            // The application setting is the default; for a remote computer the value reported by
            // that computer replaces it when one is found.
            _isExchangeMRIsConfig = Settings.Default.ExchangeMRIsConfig;
            if (_isRemoteComputer)
            {
                _credential = ScopeNodeManager.GetCredential(this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computer = ScopeNodeManager.GetComputerName(this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                IComputer computer = ScopeNodeManager.GetIComputer(this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                if(null != computer)
                     _isExchangeMRIsConfig = computer.IsExchangeMRIsConfig;
            }
        }

        /// <summary>
        /// initializes error providers with settings
        /// </summary>
        private void InitializeErrorProvider()
        {
            // error provider
            this.errorProvider1 = new ErrorProvider();
            // With BlinkIfDifferentError the icon blinks, every 250 ms, only when the message on a
            // control changes, not when the same error is set again.
            this.errorProvider1.BlinkRate = 250;
            this.errorProvider1.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
            this.errorProvider1.ContainerControl = this;
        }
        /// <summary>
        /// called when the page becomes active
        /// </summary>
        public override void SetActive()
        {
            // Loads only once: skipped while a load is already running and after the completion
            // step has set IsInitialized.
            if (!_refreshIsInProgress && !this.FmPropertyPage.IsInitialized)
            {
                InitializePage();
            }
            // Runs on every activation, so the backup-node field and the store-mailbox checkbox
            // stay hidden in this mode even after a reload.
            if (_isExchangeMRIsConfig)
            {
                labelCommonBackupNode.Visible = false;
                textBoxCommonBackupNode.Visible = false;
                checkBoxStoreMailboxInfo.Visible = false;
            }
        }
        /// <summary>
        /// Adjusts the designer layout at run time, once, from the constructor.
        /// </summary>
        private void NlsAdjustments()
        {
            // Compares lowercase three-letter UI language codes, so "FRA" and "fra" are treated
            // alike.
            string lang = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            if (lang.Equals("fra") ||
                lang.Equals("ptb") ||
                lang.Equals("ita"))
            {
                // For these languages the checkbox stops growing with its text and gets a fixed
                // 282 by 30 box instead.
                this.checkBoxStoreMailboxInfo.AutoSize = false;
                this.checkBoxStoreMailboxInfo.Width = 282;
                this.checkBoxStoreMailboxInfo.Height = 30;
            }
            // Both browse buttons move 14 pixels to the right for every language, not only the
            // three above.
            Button_LogRestorePath.Location = new Point(Button_LogRestorePath.Location.X + 14, Button_LogRestorePath.Location.Y);
            button_DBRestorePath.Location = new Point(button_DBRestorePath.Location.X + 14, button_DBRestorePath.Location.Y);
            
        }
        /// <summary>
        /// Builds and submits the asynchronous load; the background step fills the cached fields
        /// that the UI step then copies into the controls.
        /// </summary>
        private void InitializePage()
        {
            // The node id travels with the task; it is left unset when there is no scope node.
            TsmData myTask = new TsmData();
            if (null != this.FmPropertySheet.MyComputerScopeNode)
                myTask.NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId;
           
            // A fresh context per task, so status codes and messages from an earlier load or save
            // are not carried over.
            IExcContext context = new ExcContext();
            myTask.Context = context;
            WorkloadTask task = new WorkloadTask()
            {
                Name = "LoadPageCfgData",
                MyData = myTask,
                Description = FmString.LoadPageCfgData,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.PopulateDisplayBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.PopulateDisplayUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.PopulateDisplayBackgroundWorkComplete)
            };

            // Set before submitting so a second SetActive does not queue another load;
            // PopulateDisplayBackgroundWorkComplete clears it and re-enables Apply.
            _refreshIsInProgress = true;
            this.FmPropertySheet.ApplyButtonEnabled = false;
            this.FmPropertySheet.SubmitTask(task);
        }
        /// <summary>
        /// Completion handler shared by the load and save tasks; it ends the refresh guard,
        /// re-enables Apply and marks the page initialized whether or not the work succeeded.
        /// </summary>
        private WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                _refreshIsInProgress = false;
                FmPropertySheet.ApplyButtonEnabled = true;
                FmPropertyPage.IsInitialized = true;

                // Turns the context status left by the background work into the task's result and
                // message text.
                this.UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        /// <summary>
        /// Copies the cached fields into the controls; it reads nothing from the configuration
        /// itself.
        /// </summary>
        private void PopulateDisplayUpdateUI(WorkloadTask obj)
        {
            try
            {
                this.textBoxDBRestorePath.Text = _dbRestorePath;
                this.textBoxLogRestorePath.Text = _logRestorePath;
                this.textBoxTempMailboxAlias.Text = _tempMailboxAlias;
                // The alias box becomes read-only when the application setting for the temporary
                // mailbox is on, whatever value was loaded.
                this.textBoxTempMailboxAlias.ReadOnly = Settings.Default.ExcTempMailboxInUsed;
                this.textBoxClientAccessServer.Text = _clientAccessServer;
                this.checkBoxMailboxRestoreUnread.Checked = (bool)_mailboxRestoreUnread;
                this.checkBoxStoreMailboxInfo.Checked = (bool)_storeMailboxInfo;
                this.textBoxCommonBackupNode.Text = _commonBackupNode;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        /// <summary>
        /// Background step of the load task; a failure is traced and the task is still returned, so
        /// the completion step runs and reports the status found in the context.
        /// </summary>
        private WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData dataValue = task.MyData as TsmData;
                this.LoadPageCfgData(dataValue.Context as IExcContext);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }
        /// <summary>
        /// Reads the configuration into the cached fields and returns true only when the manager
        /// reports RC 0; the load and save paths here ignore the returned value.
        /// </summary>
        private bool LoadPageCfgData(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool bReturnValue = false;
            
            try
            {
                // The manager's trace output is routed to this page's trace through TraceCallback.
                ICapabilityManagerExc mgr = CapabilityManagerExcFactory.Create(null);
                mgr.TraceMMC = this.TraceCallback;
                if (_isRemoteComputer)
                {
                    // Remote targets are addressed by computer name and credential; the local
                    // target is addressed by the configuration file path instead.
                    context.Credential = _credential;
                    context.ComputerName = _computer;
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                }

                IExcConfigFile config = mgr.GetTdpConfig(context);
                // The cached fields change only on success, so after a failure they keep their
                // previous values, which are empty strings and null flags if no load has succeeded
                // yet.
                if (context.Status.RC == 0)
                {
                    bReturnValue = true;
                    _dbRestorePath = config.TempDbRestorePath;
                    _logRestorePath = config.TempLogRestorePath;
                    _tempMailboxAlias = config.TempMailboxAlias;
                    _clientAccessServer = config.ClientAcessServer;
                    // Text flags become booleans: "Yes" or "YES" gives true, while "No", "yes "
                    // with a trailing space, or any other text gives false.
                    _mailboxRestoreUnread = config.MailboxRestoreUnread.Equals("Yes", StringComparison.OrdinalIgnoreCase);
                    _storeMailboxInfo = config.StoreMailboxInfo.Equals("Yes", StringComparison.OrdinalIgnoreCase);
                    _commonBackupNode = config.DagNode;

                    Tm.TraceInformation(Tm.TraceFm, "_dbRestorePath is {0}", _dbRestorePath);
                    Tm.TraceInformation(Tm.TraceFm, "_logRestorePath is {0}", _logRestorePath);
                    Tm.TraceInformation(Tm.TraceFm, "_tempMailboxAlias is {0}", _tempMailboxAlias);
                    Tm.TraceInformation(Tm.TraceFm, "_clientAccessServer is {0}", _clientAccessServer);
                    Tm.TraceInformation(Tm.TraceFm, "_mailboxRestoreUnread is {0}", _mailboxRestoreUnread);
                    Tm.TraceInformation(Tm.TraceFm, "_storeMailboxInfo is {0}", _storeMailboxInfo);
                    Tm.TraceInformation(Tm.TraceFm, "_commonBackupNode is {0}", _commonBackupNode);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetTdpConfig failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return bReturnValue;
        }
        /// <summary>
        /// Sets task.Result and task.Messages from the context status so the sheet can show the
        /// outcome of either task.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Starts at -1 so a missing context or status is reported as Failed rather than
                // Succeeded.
                Int32 rc = -1;
                List<String> messages = null;

                TsmData dataValue = task.MyData as TsmData;
                IExcContext context = dataValue.Context as IExcContext;
                if (null != context && null != context.Status)
                {
                    IExcStatus status = context.Status;
                    rc = status.RC;
                    messages = status.Messages;
                }

                // overall task state
                switch (rc)
                {
                    // Only RC 0 counts as success; every other code, including positive ones, maps
                    // to Failed.
                    case 0:
                        task.Result = FmString.Succeeded;
                        break;

                    default:
                        task.Result = FmString.Failed;
                        break;
                }

                // overall messages
                if (null == messages || messages.Count == 0)
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // Joins the messages into one line; for example ["Disk full\n", "Retry"] gives
                    // "Disk full\n, Retry", Trim leaves it unchanged because the newline is
                    // inside, and Replace yields "Disk full , Retry".
                    task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// Called by the sheet before it proceeds; returning false keeps the user on the page with
        /// the error icons showing.
        /// </summary>
        public override Boolean IsOkayToContinue()
        {
            Boolean bResult = true;
            try
            {
                // if page has not been visited, bypass validation
                if (this.FmPropertyPage.IsInitialized)
                {
                    // The save is queued only after both paths pass; ExitPage returns at once, so
                    // true here means the save was submitted, not that it finished.
                    bResult = this.ValidateParameters();
                    if (bResult)
                    {
                        this.ExitPage();
                    }
                }
            }
            catch (Exception ex)
            {
                // If something throws, the trace records it and the current bResult is returned,
                // which is still true when the exception came before validation set a value.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return bResult;
        }
        /// <summary>
        /// Checks the log restore path first and the database path only when the log path passes,
        /// so at most one new error icon appears per attempt.
        /// </summary>
        private bool ValidateParameters()
        {
            bool result = false;

            ErrorHandler eHandler = new ErrorHandler();
            // Clears earlier messages so an icon left from a previous failed attempt does not
            // remain after the user corrects the path.
            this.errorProvider1.SetError(this.textBoxDBRestorePath, string.Empty);
            this.errorProvider1.SetError(this.textBoxLogRestorePath, string.Empty);


            // The same check runs in both branches; the local branch passes null computer and
            // credential, the remote branch passes the stored ones.
            if (!_isRemoteComputer)
            {
                result = eHandler.
                    ValidatePathExistsForRemote(
                        this.errorProvider1, this.textBoxLogRestorePath, true, null, null);
                if (result)
                {
                    result = eHandler.
                        ValidatePathExistsForRemote(
                            this.errorProvider1, this.textBoxDBRestorePath, true, null, null);
                }
            }
            else
            {
                result = eHandler.
                    ValidatePathExistsForRemote(
                        this.errorProvider1, this.textBoxLogRestorePath, true, _computer, _credential);
                if (result)
                {
                    result = eHandler.
                        ValidatePathExistsForRemote(
                            this.errorProvider1, this.textBoxDBRestorePath, true, _computer, _credential);
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the save task like InitializePage but with no UI step, because the controls
        /// already hold the values being saved.
        /// </summary>
        private void ExitPage()
        {
            TsmData myTask = new TsmData();
            if (null != this.FmPropertySheet.MyComputerScopeNode)
                myTask.NodeInstanceId = this.FmPropertySheet.MyComputerScopeNode.NodeInstanceId;

            IExcContext context = new ExcContext();
            myTask.Context = context;

            WorkloadTask task = new WorkloadTask()
            {
                Name = "SavePageCfgData",
                MyData = myTask,
                Description = FmString.SavePageCfgData,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.SaveConfigBackgroundWork),
                UpdateUI = null,
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.PopulateDisplayBackgroundWorkComplete)
            };

            // Apply stays disabled until the shared completion handler runs for this task.
            this.FmPropertySheet.ApplyButtonEnabled = false;
            this.FmPropertySheet.SubmitTask(task);
        }
        /// <summary>
        /// Background step of the save task; like the load step it traces failures and still
        /// returns the task so the completion step runs.
        /// </summary>
        private WorkloadTask SaveConfigBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData dataValue = task.MyData as TsmData;
                this.SavePageCfgData(dataValue.Context as IExcContext);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }
        /// <summary>
        /// Writes the controls' values back to the configuration and returns true when nothing
        /// changed or the write reports RC 0.
        /// </summary>
        private bool SavePageCfgData(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool bReturnValue = false;

            try
            {
                // Every field must match its cached value for the write to be skipped. The flag
                // comparisons use nullable equality, so when a flag is still null after a failed
                // load they are false and the write goes ahead.
                if (this.textBoxDBRestorePath.Text.Equals(_dbRestorePath) &&
                    this.textBoxLogRestorePath.Text.Equals(_logRestorePath) &&
                    this.textBoxTempMailboxAlias.Text.Equals(_tempMailboxAlias) &&
                    this.textBoxClientAccessServer.Text.Equals(_clientAccessServer) &&
                    this.checkBoxMailboxRestoreUnread.Checked == _mailboxRestoreUnread &&
                    this.checkBoxStoreMailboxInfo.Checked == _storeMailboxInfo &&
                    this.textBoxCommonBackupNode.Text.Equals(_commonBackupNode))
                {
                    bReturnValue = true;
                    Tm.TraceInformation(Tm.TraceFm, "No change find, ignore");
                }
                else
                {
                    ICapabilityManagerExc mgr = CapabilityManagerExcFactory.Create(null);
                    mgr.TraceMMC = this.TraceCallback;
                    if (_isRemoteComputer)
                    {
                        context.Credential = _credential;
                        context.ComputerName = _computer;
                    }
                    else
                    {
                        context.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                    }
                    // A new object holds every field from the controls, so the whole configuration
                    // section is written, not only the changed values.
                    IExcConfigFile config = new ExcConfigFile();
                    config.TempDbRestorePath = this.textBoxDBRestorePath.Text;
                    config.TempLogRestorePath = this.textBoxLogRestorePath.Text;
                    config.TempMailboxAlias = this.textBoxTempMailboxAlias.Text;
                    config.ClientAcessServer = this.textBoxClientAccessServer.Text;
                    // Booleans are stored as "Yes" or "No", the form LoadPageCfgData turns back
                    // into booleans.
                    config.MailboxRestoreUnread = this.checkBoxMailboxRestoreUnread.Checked ? "Yes" : "No";
                    config.StoreMailboxInfo = this.checkBoxStoreMailboxInfo.Checked ? "Yes" : "No";
                    config.DagNode = this.textBoxCommonBackupNode.Text;
                    mgr.SetTdpConfig(context, config);
                    if (context.Status.RC == 0)
                    {
                        bReturnValue = true;
                        // Reloads through the same context so the cached fields match what was
                        // written and the next save compares against the new baseline.
                        LoadPageCfgData(context);
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "SetTdpConfig failed RC={0}", context.Status.RC);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return bReturnValue;
        }

        /// <summary>
        /// Local targets use the standard folder dialog; remote targets use a browser that lists
        /// folders on the remote computer with the stored credential and can create new folders
        /// there.
        /// </summary>
        private void Button_LogRestorePath_Click(object sender, EventArgs e)
        {
            if (!_isRemoteComputer)
            {
                FolderBrowserDialog form = new FolderBrowserDialog();
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Only an OK result replaces the text; cancelling leaves the typed path
                    // unchanged.
                    this.textBoxLogRestorePath.Text = form.SelectedPath;
                }
            }
            else
            {
                FormPSFolderBrowser form = new FormPSFolderBrowser();
                form.Computer = _computer;
                form.Credential = _credential;
                form.ShowNewFolderButton = true;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.textBoxLogRestorePath.Text = form.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Same flow as the log path button, but it fills the database restore path box.
        /// </summary>
        private void button_DBRestorePath_Click(object sender, EventArgs e)
        {
            if (!_isRemoteComputer)
            {
                FolderBrowserDialog form = new FolderBrowserDialog();
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.textBoxDBRestorePath.Text = form.SelectedPath;
                }
            }
            else
            {
                FormPSFolderBrowser form = new FormPSFolderBrowser();
                form.Computer = _computer;
                form.Credential = _credential;
                form.ShowNewFolderButton = true;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.textBoxDBRestorePath.Text = form.SelectedPath;
                }
            }
        }
        /// <summary>
        /// Passed to the manager as its trace callback; a message that is not a string reaches the
        /// trace as null.
        /// </summary>
        private void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(
        System.Boolean disposing)
        {
            // components is null unless the designer code adds components to it, so it is disposed
            // only when present.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesExchangeGeneral));
            this.button_DBRestorePath = new System.Windows.Forms.Button();
            this.Button_LogRestorePath = new System.Windows.Forms.Button();
            this.label_TempMailboxAlias = new System.Windows.Forms.Label();
            this.label_DBRestorePath = new System.Windows.Forms.Label();
            this.label_LogRestorePath = new System.Windows.Forms.Label();
            this.textBoxTempMailboxAlias = new System.Windows.Forms.TextBox();
            this.textBoxDBRestorePath = new System.Windows.Forms.TextBox();
            this.textBoxLogRestorePath = new System.Windows.Forms.TextBox();
            this.textBoxClientAccessServer = new System.Windows.Forms.TextBox();
            this.label_ClientAccessServer = new System.Windows.Forms.Label();
            this.checkBoxMailboxRestoreUnread = new System.Windows.Forms.CheckBox();
            this.checkBoxStoreMailboxInfo = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCommonBackupNode = new System.Windows.Forms.Label();
            this.textBoxCommonBackupNode = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_DBRestorePath
            // 
            resources.ApplyResources(this.button_DBRestorePath, "button_DBRestorePath");
            this.button_DBRestorePath.Name = "button_DBRestorePath";
            this.button_DBRestorePath.UseVisualStyleBackColor = true;
            this.button_DBRestorePath.Click += new System.EventHandler(this.button_DBRestorePath_Click);
            // 
            // Button_LogRestorePath
            // 
            resources.ApplyResources(this.Button_LogRestorePath, "Button_LogRestorePath");
            this.Button_LogRestorePath.Name = "Button_LogRestorePath";
            this.Button_LogRestorePath.UseVisualStyleBackColor = true;
            this.Button_LogRestorePath.Click += new System.EventHandler(this.Button_LogRestorePath_Click);
            // 
            // label_TempMailboxAlias
            // 
            resources.ApplyResources(this.label_TempMailboxAlias, "label_TempMailboxAlias");
            this.label_TempMailboxAlias.Name = "label_TempMailboxAlias";
            // 
            // label_DBRestorePath
            // 
            resources.ApplyResources(this.label_DBRestorePath, "label_DBRestorePath");
            this.label_DBRestorePath.Name = "label_DBRestorePath";
            // 
            // label_LogRestorePath
            // 
            resources.ApplyResources(this.label_LogRestorePath, "label_LogRestorePath");
            this.label_LogRestorePath.Name = "label_LogRestorePath";
            // 
            // textBoxTempMailboxAlias
            // 
            resources.ApplyResources(this.textBoxTempMailboxAlias, "textBoxTempMailboxAlias");
            this.textBoxTempMailboxAlias.Name = "textBoxTempMailboxAlias";
            // 
            // textBoxDBRestorePath
            // 
            resources.ApplyResources(this.textBoxDBRestorePath, "textBoxDBRestorePath");
            this.textBoxDBRestorePath.Name = "textBoxDBRestorePath";
            // 
            // textBoxLogRestorePath
            // 
            resources.ApplyResources(this.textBoxLogRestorePath, "textBoxLogRestorePath");
            this.textBoxLogRestorePath.Name = "textBoxLogRestorePath";
            // 
            // textBoxClientAccessServer
            // 
            resources.ApplyResources(this.textBoxClientAccessServer, "textBoxClientAccessServer");
            this.textBoxClientAccessServer.Name = "textBoxClientAccessServer";
            // 
            // label_ClientAccessServer
            // 
            resources.ApplyResources(this.label_ClientAccessServer, "label_ClientAccessServer");
            this.label_ClientAccessServer.Name = "label_ClientAccessServer";
            // 
            // checkBoxMailboxRestoreUnread
            // 
            resources.ApplyResources(this.checkBoxMailboxRestoreUnread, "checkBoxMailboxRestoreUnread");
            this.checkBoxMailboxRestoreUnread.Checked = true;
            this.checkBoxMailboxRestoreUnread.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMailboxRestoreUnread.Name = "checkBoxMailboxRestoreUnread";
            this.checkBoxMailboxRestoreUnread.UseVisualStyleBackColor = true;
            // 
            // checkBoxStoreMailboxInfo
            // 
            resources.ApplyResources(this.checkBoxStoreMailboxInfo, "checkBoxStoreMailboxInfo");
            this.checkBoxStoreMailboxInfo.Checked = true;
            this.checkBoxStoreMailboxInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxStoreMailboxInfo.Name = "checkBoxStoreMailboxInfo";
            this.checkBoxStoreMailboxInfo.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelCommonBackupNode
            // 
            resources.ApplyResources(this.labelCommonBackupNode, "labelCommonBackupNode");
            this.labelCommonBackupNode.Name = "labelCommonBackupNode";
            // 
            // textBoxCommonBackupNode
            // 
            resources.ApplyResources(this.textBoxCommonBackupNode, "textBoxCommonBackupNode");
            this.textBoxCommonBackupNode.Name = "textBoxCommonBackupNode";
            // 
            // UserPropertiesExchangeGeneral
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelCommonBackupNode);
            this.Controls.Add(this.textBoxCommonBackupNode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxStoreMailboxInfo);
            this.Controls.Add(this.checkBoxMailboxRestoreUnread);
            this.Controls.Add(this.button_DBRestorePath);
            this.Controls.Add(this.Button_LogRestorePath);
            this.Controls.Add(this.label_ClientAccessServer);
            this.Controls.Add(this.label_TempMailboxAlias);
            this.Controls.Add(this.label_DBRestorePath);
            this.Controls.Add(this.textBoxClientAccessServer);
            this.Controls.Add(this.label_LogRestorePath);
            this.Controls.Add(this.textBoxTempMailboxAlias);
            this.Controls.Add(this.textBoxDBRestorePath);
            this.Controls.Add(this.textBoxLogRestorePath);
            this.Name = "UserPropertiesExchangeGeneral";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Container for designer-created components; InitializeComponent here never assigns it, so
        /// it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBoxLogRestorePath;
        private System.Windows.Forms.TextBox textBoxDBRestorePath;
        private System.Windows.Forms.Label label_LogRestorePath;
        private System.Windows.Forms.Label label_DBRestorePath;
        private System.Windows.Forms.Button Button_LogRestorePath;
        private System.Windows.Forms.Button button_DBRestorePath;
        private System.Windows.Forms.TextBox textBoxTempMailboxAlias;
        private System.Windows.Forms.Label label_TempMailboxAlias;
        private System.Windows.Forms.TextBox textBoxClientAccessServer;
        private System.Windows.Forms.Label label_ClientAccessServer;
        private System.Windows.Forms.CheckBox checkBoxMailboxRestoreUnread;
        private System.Windows.Forms.CheckBox checkBoxStoreMailboxInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelCommonBackupNode;
        private System.Windows.Forms.TextBox textBoxCommonBackupNode;

    }
}
