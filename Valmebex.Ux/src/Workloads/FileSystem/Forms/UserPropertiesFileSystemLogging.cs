/*
 * Shows and edits the logging settings of a file-system configuration (log file name, how many
 * days of entries to keep, and the last prune date) for the local or a remote computer node on a
 * property sheet. Load, or the first successful activation, runs InitializePageAsync: it reads the
 * configuration on a worker thread into the string fields, fetches the node's UTC offset, and then
 * copies those fields into the controls. When the user leaves the sheet, IsOkayToContinueAsync
 * validates the controls, checking or creating the log folder on the target computer, and writes
 * only if the name or retention differs from the loaded values. The prune button checks that the
 * log file exists, prunes it, and then reloads the configuration to show the new prune date. The
 * _refreshIsInProgress flag stops activation and save from running while a load is underway.
 */
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Capability.Manager.Mmc;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    public partial class UserPropertiesFileSystemLogging : FcmPropertiesUserControl 
    {
        /// <summary>
        /// Given to each capability manager as its TraceMMC delegate, so their messages go to this
        /// page's trace source; a message that is not a string becomes null through the as cast.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// True while InitializePageAsync is awaited from Load or SetActiveAsync; SetActiveAsync
        /// and IsOkayToContinueAsync skip their work while it is set.
        /// </summary>
        bool _refreshIsInProgress = false;
        /// <summary>
        /// _logFileName and _logPrune hold the values last read from or successfully written to the
        /// configuration; SavePageCfgDataAsync compares the controls against them to decide whether
        /// a write is needed.
        /// </summary>
        string _logFileName = String.Empty;
        string _logPrune = String.Empty;
        /// <summary>
        /// Set by GetUtcOffset; stays null until that call succeeds, and is appended to the last
        /// prune date shown.
        /// </summary>
        string _utcOffset = null;
        /// <summary>
        /// Replaced with "N/A" by LoadPageCfgDataAsync when the configuration has no prune date.
        /// </summary>
        string _lastPruneDate = String.Empty;
        string _dateFormat = String.Empty;
        /// <summary>
        /// _computerName and _psCredential stay null for the local node; buttonBrowse_Click uses a
        /// null name to choose the local file dialog, and both are passed to every _dcr call and
        /// remote context.
        /// </summary>
        string _computerName = null;
        PSCredential _psCredential = null;
        /// <summary>
        /// Full log path resolved by ValidatePruneNowParameters and read by PruneLogEntriesAsync,
        /// so validation must run before each prune.
        /// </summary>
        string _fullName = String.Empty;

        /// <summary>
        /// Shared helper for path tests, folder creation and registry reads on the target computer.
        /// </summary>
        DpCommonRemote _dcr = new DpCommonRemote();

        // ***************************************************************************
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sheet"></param>
        // ***************************************************************************
        public UserPropertiesFileSystemLogging(FormProperties sheet)
            : base(sheet)
        {
            // Controls must exist before any handler or the load path touches them.
            InitializeComponent();

            // Credentials and computer name are looked up only for a remote node; for the local
            // node, or when there is no node, both stay null.
            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
                _psCredential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        // ***************************************************************************
        /// <summary>
        /// Load event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ***************************************************************************
        async private void UserPropertiesFileSystemLogging_Load(object sender, EventArgs e)
        {
            // ***************************************************************************
            // Clear the Properties Applybutton to force Tsm Password Callback to be called
            // ***************************************************************************
            FmPropertySheet.ApplyButtonEnabled = false;

            // The flag is set before the await, so an activation that fires during the load does
            // not start a second initialization.
            _refreshIsInProgress = true;
            FmPropertyPageInfo page = FmPropertyPage;
            // IsInitialized is cleared first and then takes the result of the load, so a failed
            // read leaves it false and lets SetActiveAsync try again later.
            page.IsInitialized = false;
            page.IsInitialized = await InitializePageAsync();
            _refreshIsInProgress = false;

            // Apply is re-enabled whether or not the load succeeded.
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        // ***************************************************************************
        /// <summary>
        /// Called when the page is activated.
        /// Initializes the page if it has not been initialized yet.
        /// </summary>
        // ***************************************************************************
        async public override Task SetActiveAsync()
        {
            // ***************************************************************************
            // Clear the Properties Applybutton to force Tsm Password Callback to be called
            // ***************************************************************************
            FmPropertySheet.ApplyButtonEnabled = false;

            // Runs only when no load is underway and no earlier attempt has succeeded, so a failed
            // read is retried on each activation.
            if (_refreshIsInProgress == false && !FmPropertyPage.IsInitialized)
            {
                _refreshIsInProgress = true;
                FmPropertyPageInfo page = FmPropertyPage;
                page.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }

            // Apply comes back on even when initialization was skipped.
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        // ***************************************************************************
        /// <summary>
        /// InitializePage
        /// </summary>
        // ***************************************************************************
        async private Task<bool> InitializePageAsync()
        {
            bool b = false;

            // A new context is made for each load, and the Tsm password callback is attached
            // before the configuration is read.
            FsContext context = new FsContext();
            TsmData tsmData = new TsmData() { Context = context, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId };
            if (context.TsmPwdCallbackFunc == null)
                context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(CallbackTSMPwdCheck);

            // The UTC offset is fetched only after a successful read; on failure _utcOffset keeps
            // its earlier value, which is null on the first load.
            b = await LoadPageCfgDataAsync(tsmData);

            if (b == true)
                await GetUtcOffset();

            // Controls are filled even after a failed read, so defaults such as "fcm.log" appear.
            PopulateDisplayUpdateUI();

            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Return the utcOffset for the computer node.
        /// </summary>
        /// <returns></returns>
        // ***************************************************************************
        async private Task<bool> GetUtcOffset()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Returns true only when a non-empty offset came back; InitializePageAsync ignores
            // this result and relies on _utcOffset.
            bool b = false;

            try
            {
                // StartAsyncOperation is paired with EndAsyncOperation on both the normal and the
                // exception path.
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                CapabilityManagerMmcPS cmpsps = new CapabilityManagerMmcPS() { TraceMMC = TraceCallback };
                // For the local node both arguments are null.
                _utcOffset = await cmpsps.GetUtcOffsetAsync(_computerName, _psCredential);
                if (!String.IsNullOrEmpty(_utcOffset))
                {
                    b = true;
                    Tm.TraceInformation(Tm.TraceFm, "_utcOffset is {0}", _utcOffset);
                }

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Load the page cfg data into the ui.
        /// </summary>
        /// <param name="tsmData"></param>
        /// <returns></returns>
        // ***************************************************************************
        async private Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool b = false;

            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                // Callers always pass an FsContext in tsmData.Context, so this cast yields the
                // same object.
                IFsContext context = tsmData.Context as IFsContext;

                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;

                // A remote node gets the credential and computer name; the local node instead gets
                // the local configuration file path set through IContext.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                    ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;   

                // GetFsConfig runs on a thread-pool thread so the sheet stays responsive; the
                // await resumes on the UI thread, so the control updates below are made from that
                // thread.
                var task = Task.Run(() =>
                {
                    IFsConfigFile config = cmfs.GetFsConfig(context);
                    return config;
                });

                IFsConfigFile cfgFile = await task;
                string message = String.Empty;
                // Success is judged by context.Status.RC and not by cfgFile; only RC 0 copies the
                // four values into the fields.
                if (context.Status.RC == 0)
                {
                    b = true;
                    _logFileName = cfgFile.LogFile;
                    _logPrune = cfgFile.LogPrune;
                    _dateFormat = cfgFile.DateFormat;
                    _lastPruneDate = cfgFile.LastPruneDate;

                    // An empty or whitespace prune date is shown as "N/A".
                    if (String.IsNullOrWhiteSpace(_lastPruneDate))
                        _lastPruneDate = "N/A";

                    Tm.TraceInformation(Tm.TraceFm, "_logFileName is {0}", _logFileName);
                    Tm.TraceInformation(Tm.TraceFm, "_logPrune is {0}", _logPrune);
                    Tm.TraceInformation(Tm.TraceFm, "_dateFormat is {0}", _dateFormat);
                    Tm.TraceInformation(Tm.TraceFm, "_lastPruneDate is {0}", _lastPruneDate);
                }
                else
                {
                    // On failure the status messages are joined with newlines and shown in the red
                    // read-only message box, and the fields keep their earlier values.
                    message = String.Join("\n", context.Status.Messages);
                    Tm.TraceError(Tm.TraceFm, context.Status.RC, "GetFsConfig failed RC={0}: {1}", context.Status.RC, message);
                }

                // On success message is empty, so this also clears any earlier error text.
                textBoxMessage.Text = message;
                textBoxMessage.Refresh();

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                // An exception is traced and the busy state ended; the method returns false, and
                // the message box keeps its earlier text.
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Populate the ui with the data.
        /// </summary>
        // ***************************************************************************
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                // An empty stored name is shown as "fcm.log".
                textBoxFileName.Text = String.IsNullOrEmpty(_logFileName)?"fcm.log":_logFileName;
                // The box is checked unless _logPrune is empty or "No" (case-insensitive): "30"
                // checks it, while "no" or "" clear it. Because the designer starts it checked,
                // clearing it raises CheckedChanged, which writes the days box and disables the
                // prune controls through HandleControls; the assignments below then overwrite the
                // days text.
                checkBoxPruneFiles.Checked = !String.IsNullOrEmpty(_logPrune) && !_logPrune.Equals("No", StringComparison.CurrentCultureIgnoreCase);
                if (checkBoxPruneFiles.Checked)
                {
                    int n;
                    // A checked value that is not an integer, such as "Yes", is shown as 60 days.
                    if (Int32.TryParse(_logPrune, out n))
                        textBoxDaysKeep.Text = _logPrune;
                    else
                        textBoxDaysKeep.Text = "60";

                    // For example, "N/A" with offset "+01:00" shows "N/A (UTC+01:00)"; with a null
                    // offset it shows "N/A (UTC)".
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }
                else
                {
                    // "No" in the days box matches what the checkbox handler writes and what
                    // SavePageCfgDataAsync compares against.
                    textBoxDaysKeep.Text = "No";
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        // ***************************************************************************
        /// <summary>
        /// Determine whether or not it is okay to allow the user to exit the sheet.
        /// </summary>
        /// <returns></returns>
        // ***************************************************************************
        async public override Task<bool> IsOkayToContinueAsync()
        {
            // Stays false while a load is underway or the page never initialized, so the caller is
            // told not to continue in those cases.
            bool b = false;

            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;

                if (_refreshIsInProgress == false && FmPropertyPage.IsInitialized)
                {
                    // Validation may prompt the user to create a missing log folder before
                    // anything is saved.
                    b = ValidateParameters();

                    if (b == true)
                    { 
                        // A fresh context is built for the save; SavePageCfgDataAsync fills in its
                        // configuration and connection details.
                        FsContext context = new FsContext();
                        TsmData tsmData = new TsmData() { Context = context, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId };

                        b = await SavePageCfgDataAsync(tsmData);
                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", b);
                    }
                }

                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch (Exception ex)
            {
                // An exception leaves b false and skips re-enabling Apply.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Check that the directory exists.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        // ***************************************************************************
        bool ValidateDirectoryExists(string folder)
        {
            bool b = false;
            List<string> parms = new List<string>();
            parms.Add(folder);
            // The existence result comes back through the out argument b; the call runs against
            // _computerName with _psCredential.
            IStatus status = _dcr.TestPathCmdlet(out b, ref parms, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, "Checking if folder '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'", folder, _computerName, b, status.RC, status.Messages.ToArray());

            // A missing folder triggers a Yes/No prompt; Yes creates it as a directory and returns
            // true only if the create call returns RC 0, while No returns false.
            if (b == false)
            {
                DialogResult result = (DialogResult)MessageHandler.DisplayQuestionYesNo(String.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine));
                if (DialogResult.Yes == result)
                {
                    parms = new List<string>();
                    parms.Add(folder);
                    parms.Add("-Type directory");
                    status = _dcr.NewItemCmdlet(ref parms, _computerName, _psCredential);
                    Tm.TraceInformation(Tm.TraceFm, "Creating new folder '{0}' on computer '{1}'. RC: '{2}' Message: '{3}'", folder, _computerName, status.RC, status.Messages.ToArray());
                    if (status.RC == 0)
                        b = true;
                }
            }
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Check that a file exists.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        // ***************************************************************************
        bool ValidateFileExists(string file)
        {
            bool b = false;
            List<string> parms = new List<string>();
            parms.Add(file);
            // "-PathType Leaf" limits the test to files, so a folder with the same name counts as
            // missing.
            parms.Add("-PathType Leaf");
            IStatus status = _dcr.TestPathCmdlet(out b, ref parms, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, "Checking if file '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'", file, _computerName, b, status.RC, status.Messages.ToArray());

            // Only the existence flag is returned; the status RC is traced but not checked.
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Validate the input parameters.
        /// </summary>
        /// <returns></returns>
        // ***************************************************************************
        bool ValidateParameters()
        {
            bool b = false;

            var value = new ErrorHandler();

            // Stays true when pruning is unchecked, so the days box is not validated in that case.
            bool bValidTimeOut = true;
            
            // The file name box must not be empty before its folder is checked.
            bool bValidParameter = value.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);
            FsContext context = new FsContext();
            TsmData tsmData = new TsmData() { Context = context, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId };
            if (bValidParameter)
            {
                // Only the directory part is checked: "C:\logs\fcm.log" tests "C:\logs" on the
                // target computer, while a bare "fcm.log" yields an empty directory and passes
                // without a check.
                string s = Path.GetDirectoryName(textBoxFileName.Text.Trim());
                if (!String.IsNullOrEmpty(s))
                {
                    bValidParameter = ValidateDirectoryExists(s);
                }
                    
                // The file name error is set or cleared based on the folder check.
                if (bValidParameter == false)
                {
                    string msg = String.Format(FmString.InvalidFilename, textBoxFileName.Text.Trim());
                    errorProvider1.SetError(textBoxFileName, msg);
                }
                else
                {
                    errorProvider1.SetError(textBoxFileName, String.Empty);
                }
            }

            if (checkBoxPruneFiles.Checked)
            {
                // The days box must be non-empty and parse as Int32; any integer passes, including
                // 0 or a negative value, while "abc" or "No" gets the OutOfRange error.
                if (value.ValidateNotNullOrEmpty(errorProvider1, textBoxDaysKeep) == true)
                {
                    int retentionDays = 0;
                    if (Int32.TryParse(textBoxDaysKeep.Text, out retentionDays) == false)
                    {
                        errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                        bValidTimeOut = false;
                    }
                    else
                    {
                        errorProvider1.SetError(textBoxDaysKeep, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                    bValidTimeOut = false;
                }
            }

            // True only when both the file name and the days value are valid.
            b = (!bValidParameter ? false : bValidTimeOut);

            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Save the page cfg data.
        /// </summary>
        /// <param name="tsmData"></param>
        /// <returns></returns>
        // ***************************************************************************
        async private Task<bool> SavePageCfgDataAsync(TsmData tsmData)
        {
            bool b = false;

            try
            {
                // Both trimmed control values are compared case-insensitively with the loaded
                // values; with pruning unchecked the days box holds "No", which matches a stored
                // "No". Nothing is written, and the early return skips the busy indicator.
                if ((String.Compare(_logFileName, textBoxFileName.Text.Trim(), true) == 0)
                    && (String.Compare(_logPrune, textBoxDaysKeep.Text.Trim(), true) == 0))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
                    Tm.TraceReturn(Tm.TraceFm);
                    return true;
                }

                IFsContext context = tsmData.Context as IFsContext;
                // The configuration object is built from scratch, and only LogFile and LogPrune
                // are set on it.
                FsConfigFile cfgFile = new FsConfigFile() as FsConfigFile; 
                if (cfgFile != null)
                {
                    // An empty name is written as two double-quote characters.
                    cfgFile.LogFile = (!String.IsNullOrEmpty(textBoxFileName.Text.Trim()) ? textBoxFileName.Text.Trim() : "\"\"");
                    // Unchecked pruning is saved as "No"; an empty days value is saved as two
                    // double-quote characters.
                    cfgFile.LogPrune = (checkBoxPruneFiles.Checked) ? textBoxDaysKeep.Text.Trim() : "No";
                    cfgFile.LogPrune = (!String.IsNullOrEmpty(cfgFile.LogPrune) ? cfgFile.LogPrune : "\"\"");
                    context.CfgFile = cfgFile;

                    ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                    cmfs.TraceMMC = TraceCallback;

                    // Connection setup matches LoadPageCfgDataAsync: credentials for a remote
                    // node, the local configuration file otherwise.
                    if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                    {
                        context.Credential = _psCredential;
                        context.ComputerName = _computerName;
                    }
                    else
                        ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;   

                    FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);

                    // SetFsConfig runs on a worker thread; the await resumes on the UI thread.
                    var task = Task.Run(() =>
                    {
                        IFsStatus status=cmfs.SetFsConfig(context);
                        return status;
                    });

                    IFsStatus fsStatus = await task;

                    string message = String.Empty;
                    // On success the loaded-value fields are updated, so a second save with no
                    // edits is skipped.
                    if (fsStatus.RC == 0)
                    {
                        b = true;
                        _logFileName = textBoxFileName.Text.Trim();
                        _logPrune = (checkBoxPruneFiles.Checked) ? textBoxDaysKeep.Text.Trim() : "No";
                    }
                    else
                    {
                        // On failure the joined status messages are shown and traced, and the
                        // method returns false.
                        message = String.Join("\n", fsStatus.Messages);
                        Tm.TraceError(Tm.TraceFm, fsStatus.RC, "SetFsConfig failed RC={0}: {1}", fsStatus.RC, message);
                    }
                    textBoxMessage.Text = message;
                    textBoxMessage.Refresh();

                    FmPropertySheet.EndAsyncOperation();
                }
            }
            catch (Exception ex)
            {
                // An exception is traced and the busy state ended; b stays false.
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Open a file dialog to determine the logFileName to be used.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ***************************************************************************
        void buttonBrowse_Click(object sender, EventArgs e)
        {
            // An empty computer name means the local node, which uses the standard open dialog
            // starting in Folders.DpFileSystemFolder.
            if (String.IsNullOrEmpty(_computerName))
            {
                OpenFileDialog fl = new OpenFileDialog();
                fl.InitialDirectory = Folders.DpFileSystemFolder;
                fl.Title = FmString.BrowseLogEntry;
                fl.DefaultExt = "log";
                fl.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
                fl.FilterIndex = 0;
                fl.RestoreDirectory = true;
                // With existence checks off, the user can name a log file that does not exist yet.
                fl.CheckFileExists = false;
                fl.CheckPathExists = false;

                if (fl.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path replaces the text without checks; validation happens on
                    // Validated or on save.
                    textBoxFileName.Text = fl.FileName;
                }
            }
            else
            {
                // A remote node uses FormPSFileBrowser with the node's computer name and
                // credential.
                FormPSFileBrowser fl = new FormPSFileBrowser();
                fl.Computer = _computerName;
                fl.Credential = _psCredential;

                fl.Title = FmString.BrowseLogEntry;
                fl.DefaultExt = "log";
                fl.Filter = "Log files (*.log)|.log|All files (*.*)|ALL";
                fl.FilterIndex = 0;

                if (fl.ShowDialog() == DialogResult.OK)
                {
                    textBoxFileName.Text = fl.FileName;
                }
            }
        }

        // ***************************************************************************
        /// <summary>
        /// Prune log entries.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ***************************************************************************
        async void buttonPruneFilesNow_ClickAsync(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Validation also sets _fullName, which PruneLogEntriesAsync uses next.
                bool b = ValidatePruneNowParameters();

                if (b == true)
                {
                    b = await PruneLogEntriesAsync();

                    if (b == true)
                    {
                        // After a successful prune the configuration is reloaded to refresh
                        // _lastPruneDate; the reload also replaces _logFileName and _logPrune with
                        // the stored values, which later saves compare against.
                        FsContext context = new FsContext();
                        TsmData tsmData = new TsmData() { Context = context, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId };
                        if (context.TsmPwdCallbackFunc == null)
                            context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(CallbackTSMPwdCheck);
                        
                        await LoadPageCfgDataAsync(tsmData);

                        // The offset is appended only when known; otherwise the bare date is
                        // shown.
                        if (!String.IsNullOrEmpty(_utcOffset))
                            textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                        else 
                            textBoxLastPruneDate.Text = _lastPruneDate;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        // ***************************************************************************
        /// <summary>
        /// Validate the input parameters for pruning now.
        /// </summary>
        /// <returns></returns>
        // ***************************************************************************
        bool ValidatePruneNowParameters()
        {
            var value = new ErrorHandler();

            bool bValidParameter = value.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);
            if (bValidParameter)
            {
                // _fullName is updated even if the checks below fail.
                _fullName = textBoxFileName.Text.Trim();

                // A name with no folder, such as "fcm.log", is placed under the folder read from
                // the registry "path" value on the target computer, for example "C:\x\fcm.log"
                // when that value is "C:\x".
                if (String.IsNullOrEmpty(Path.GetDirectoryName(_fullName)))
                {
                    string folder = GetFolderPath("HKLM:\\software\\ibm\\flashcopymanager\\currentversion\\mmc",
                                                  "path",
                                                  ".");
                    // If no folder comes back, the error is traced and the name is invalid.
                    if (!String.IsNullOrEmpty(folder))
                        _fullName = Files.PathCombine(folder, _fullName);
                    else
                    {
                        Tm.TraceError(Tm.TraceFm, -1, "GetFolderPath failed to get FCM installation directory from Registry key {0} Value Name {1}.", "hkey_local_machine\\software\\ibm\\flashcopymanager\\currentversion\\mmc", "path");
                        bValidParameter = false;
                    }
                }

                // The file must exist as a file on the target computer before pruning.
                if (bValidParameter)
                    bValidParameter = ValidateFileExists(_fullName);

                // Sets or clears the TheFileDoesNotExist error on the file name box.
                string msg = (bValidParameter) ? String.Empty : FmString.TheFileDoesNotExist;
                errorProvider1.SetError(textBoxFileName, msg);
            }

            return bValidParameter;
        }

        // ***************************************************************************
        /// <summary>
        /// OnPrune checkbox changed, need to update the number of days.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ***************************************************************************
        void checkBoxPruneFiles_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking writes "No"; checking restores _logPrune unless it is "No", in which case
            // 60 is shown. An empty _logPrune is restored as an empty string, which
            // ValidateParameters then flags.
            if (!checkBoxPruneFiles.Checked)
            {
                textBoxDaysKeep.Text = "No";
            }
            else
            {
                if (String.Compare(_logPrune, "No", true) != 0)
                    textBoxDaysKeep.Text = _logPrune;
                else
                    textBoxDaysKeep.Text = "60";
            }

            // The dependent controls follow the new state.
            HandleControls();
        }

        // ***************************************************************************
        /// <summary>
        /// Handle control state according to the settings in the file.
        /// </summary>
        // ***************************************************************************
        void HandleControls()
        {
            // These five prune-related controls are enabled only while pruning is checked; this
            // runs only from the checkbox handler.
            labelNumberDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            textBoxDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            buttonPruneFilesNow.Enabled = checkBoxPruneFiles.Checked;

            textBoxLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
            labelLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
        }

        // ***************************************************************************
        /// <summary>
        /// Prune Log Entries
        /// </summary>
        /// <returns></returns>
        // ***************************************************************************
        async private Task<bool> PruneLogEntriesAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool b = false;

            try
            {
                int retentionDays = 0;
                // A days value that is not an integer falls back to 60.
                if (!Int32.TryParse(textBoxDaysKeep.Text.ToString(), out retentionDays))
                    retentionDays = 60;

                // Trace file (quoted) and trace flags are passed only when
                // Settings.Default.FsTraceEnableDp is on, otherwise both are null.
                FsContext context = new FsContext() { LogFile = _fullName, 
                                                      LogRetentionDays = retentionDays, 
                                                      TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null, 
                                                      TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null };
                ICapabilityManagerFileSystem cmfs = CapabilityManagerFileSystemFactory.Create(null);
                cmfs.TraceMMC = TraceCallback;

                // A remote node gets the credential and computer name; unlike load and save, the
                // local path sets no configuration file.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }

                FmPropertySheet.StartAsyncOperation(FmString.PruneLogEntries);

                // PruneLogFile runs on a worker thread; the await resumes on the UI thread.
                var task = Task.Run(() =>
                {
                    IFsStatus status=cmfs.PruneLogFile(context);
                    return status;
                });

                IFsStatus fsStatus = await task;

                string message = String.Empty;
                // On success the prune date box is cleared; the caller then reloads the
                // configuration to fill it.
                if (fsStatus.RC == 0)
                {
                    b = true;
                    textBoxLastPruneDate.Text = String.Empty;
                    textBoxLastPruneDate.Refresh();
                }
                else
                {
                    message = String.Join("\n", fsStatus.Messages);
                    Tm.TraceError(Tm.TraceFm, fsStatus.RC, "PruneLogFile failed RC={0}: {1}", fsStatus.RC, message);
                }
                // The message box shows the joined error text on failure and is cleared on
                // success.
                textBoxMessage.Text = message;
                textBoxMessage.Refresh();

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception ex)
            {
                // An exception is traced and false is returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return b;
        }

        // ***************************************************************************
        /// <summary>
        /// Check if textbox data has been validated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ***************************************************************************
        void textBoxes_Validated(object sender, EventArgs e)
        {
            // Wired to the days box's Validated event; the full validation runs, including the
            // folder check and possible create prompt, and only its error marks remain, since the
            // result is discarded.
            ValidateParameters();
        }

        // ***************************************************************************
        /// <summary>
        /// Get the folder path.
        /// </summary>
        /// <param name="regKeyName"></param>
        /// <param name="regValueName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        // ***************************************************************************
        private string GetFolderPath(string regKeyName, string regValueName, string defaultValue)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Because folder is passed as an out argument, GetRegistryValue must assign it, so
            // defaultValue never survives the call and the returned value is whatever that call
            // sets.
            string folder = defaultValue;

            List<string> parms = new List<string>();
            parms.Add(regKeyName);
            parms.Add(regValueName);
            // The key and value name are read on the target computer with its credential.
            IStatus status = _dcr.GetRegistryValue(out folder, ref parms, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, "Got the folder path '{0}' from computer '{1}'. RC: '{2}' Message: '{3}'", folder, _computerName, status.RC, status.Messages.ToArray());

            Tm.TraceReturn(Tm.TraceFm);
            return folder;
        }
    }
}
