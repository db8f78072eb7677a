/*
 * Shows and edits the logging settings of a configuration (log file name and how many days of log
 * entries to keep), and can prune the log at once. UserPropertiesExchangeLogging_Load and
 * SetActiveAsync call InitializePageAsync, which reads the configuration through a capability
 * manager on a worker task, then fetches the target computer's UTC offset, and then
 * PopulateDisplayUpdateUI copies the cached fields into the controls. When the sheet asks
 * IsOkayToContinueAsync, ValidateParameters checks the inputs and SavePageCfgDataAsync writes them
 * back only if they differ from the cached values. For a remote scope node, the credential and
 * computer name looked up in the constructor go to the configuration, file, registry and prune
 * calls; for the local node the config file path is set instead. _refreshIsInProgress and the
 * page's IsInitialized flag keep loading and saving from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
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

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    public partial class UserPropertiesExchangeLogging : FcmPropertiesUserControl
    {
        // The properties
        string _logFileName = string.Empty;
        /// <summary>
        /// Raw prune setting as read: a day count or "No". SavePageCfgDataAsync compares it with
        /// the days box to decide whether anything changed.
        /// </summary>
        string _logPrune = string.Empty;
        /// <summary>
        /// Set to "N/A" when the configuration has no last prune date.
        /// </summary>
        string _lastPruneDate = string.Empty;
        string _dateFormat = string.Empty;
        /// <summary>
        /// Set by GetUtcOffset and shown as a "(UTC...)" suffix after the last prune date; it is
        /// still null if the display is filled before the offset is fetched.
        /// </summary>
        private string _utcOffset;
        /// <summary>
        /// Runs path tests, folder creation and registry reads on _computerName with _psCredential.
        /// </summary>
        DpCommonRemote _dcr = new DpCommonRemote();
        /// <summary>
        /// Stays null for the local node; buttonBrowse_Click picks the local or the remote file
        /// dialog by whether this is empty.
        /// </summary>
        string _computerName;
        /// <summary>
        /// True while a page load runs, so SetActiveAsync does not start a second load and
        /// IsOkayToContinueAsync does not validate or save half-loaded values.
        /// </summary>
        private bool _refreshIsInProgress;

        // The user interface instance variables
        string _fullName = string.Empty;

        /// <summary>
        /// Stays null for the local node and is passed as is to the remote helpers.
        /// </summary>
        PSCredential _psCredential;

        #region Public user interface management methods

        /// <summary>
        /// InitializeComponent runs first so that the controls exist; the credential and computer
        /// name are looked up by node instance id only for a node that is not the local computer.
        /// </summary>
        public UserPropertiesExchangeLogging(FormProperties sheet)
            : base(sheet)
		{
			InitializeComponent();

            if ((FmPropertySheet.MyComputerScopeNode != null) && (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
            {
                _psCredential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        /// <summary>
        /// Apply stays disabled while loading. IsInitialized ends up holding the load result, so
        /// after a failed load it stays false and the next SetActiveAsync tries again.
        /// </summary>
        async void UserPropertiesExchangeLogging_Load(object sender, EventArgs e)
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            _refreshIsInProgress = true;

            FmPropertyPage.IsInitialized = false;
            // The page reference is taken before the await, so the result is written to the same
            // page object that started the load.
            var tmp = FmPropertyPage;
            tmp.IsInitialized = await InitializePageAsync();

            _refreshIsInProgress = false;
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Loads only when no load is running and the page is not yet initialized; for example,
        /// after a failed first load, activating the page again retries it. Apply is re-enabled on
        /// both paths.
        /// </summary>
        public async override Task SetActiveAsync()
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            if (!(_refreshIsInProgress || FmPropertyPage.IsInitialized))
            {
                _refreshIsInProgress = true;
                var tmp = FmPropertyPage;
                tmp.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }

            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Returns true only when both the configuration read and the UTC offset read succeed; the
        /// offset is fetched only after a successful configuration read. The display is filled
        /// either way, from whatever the fields hold, so a failed read shows the default values.
        /// </summary>
        private async Task<bool> InitializePageAsync()
        {
            bool success = false;

            var context = new ExcContext();
            var tsmData = new TsmData
                {
                    Context = context,
                    NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                };

            // A fresh context gets CallbackTSMPwdCheck as its password callback before the
            // configuration read.
            if (context.TsmPwdCallbackFunc == null)
            {
                context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(CallbackTSMPwdCheck);
            }

            success = await LoadPageCfgDataAsync(tsmData);

            if (success)
            {
                success = await GetUtcOffset();
            }

            PopulateDisplayUpdateUI();

            return success;
        }

        /// <summary>
        /// On success the LogFile, LogPrune, DateFormat and LastPruneDate values are cached in
        /// fields. On failure the joined status messages are shown in red in textBoxMessage.
        /// Exceptions are traced and the method returns false.
        /// </summary>
        private async Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool success = false;

            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                var context = (tsmData.Context as IExcContext);

                var cme = CapabilityManagerExcFactory.Create(null);
                cme.TraceMMC = TraceCallback;
                
                // A remote node is reached with the stored credential and computer name; the local
                // node reads the config file at the known path.
                if ((FmPropertySheet.MyComputerScopeNode != null) && (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                {
                    context.ConfigFile = Files.DpExchangeCfgFile;
                }

                // GetTdpConfig runs on a thread-pool thread to keep the UI responsive; its outcome
                // is then read from context.Status, not from the returned object.
                var cfgFile = await Task.Run(() => cme.GetTdpConfig(context));
                string lastResult = string.Empty;
                if (context.Status.RC == (int) DpCommon.ReturnCode.Success)
                {
                    success = true;

                    _logFileName = cfgFile.LogFile;
                    _logPrune = cfgFile.LogPrune;
                    _dateFormat = cfgFile.DateFormat;
                    _lastPruneDate = cfgFile.LastPruneDate;
                    // A blank or whitespace-only date is shown as "N/A".
                    if (String.IsNullOrWhiteSpace(_lastPruneDate))
                    {
                        _lastPruneDate = "N/A";
                    }

                    Tm.TraceInformation(Tm.TraceFm, "_logFileName is {0}", _logFileName);
                    Tm.TraceInformation(Tm.TraceFm, "_logPrune is {0}", _logPrune);
                    Tm.TraceInformation(Tm.TraceFm, "_dateFormat is {0}", _dateFormat);
                    Tm.TraceInformation(Tm.TraceFm, "_lastPruneDate is {0}", _lastPruneDate);

                }
                else
                {
                    lastResult = string.Join("\n", context.Status.Messages);
                    Tm.TraceError(Tm.TraceFm, context.Status.RC,
                        "GetTdpConfig failed RC={0}: {1}", context.Status.RC, lastResult);
                }

                // On success lastResult is empty, so this clears any earlier error message.
                textBoxMessage.Text = lastResult;
                textBoxMessage.Refresh();

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return success;
        }

        /// <summary>
        /// The file box falls back to a default name when none is cached. The prune box is checked
        /// when _logPrune is non-empty and not "No" in any letter case. For example, "30" gives
        /// checked with 30 days, "no" gives unchecked with "No", and "abc" gives checked with 60
        /// days. Changing Checked raises checkBoxPruneFiles_CheckedChanged, which rewrites the days
        /// box and enables or disables controls; the assignments below then overwrite the days
        /// text.
        /// </summary>
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                // Items in Tab 1.
                textBoxFileName.Text = (String.IsNullOrEmpty(_logFileName)) ? "fcm.log" : _logFileName;
                checkBoxPruneFiles.Checked = ((!String.IsNullOrEmpty(_logPrune))
                              && (!_logPrune.Equals("No", StringComparison.CurrentCultureIgnoreCase)));

                if (checkBoxPruneFiles.Checked)
                {
                    int prune;
                    if (Int32.TryParse(_logPrune, out prune)) { textBoxDaysKeep.Text = _logPrune; }
                    else { textBoxDaysKeep.Text = "60"; }

                    // Both branches show the last prune date with the UTC suffix.
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }
                else
                {
                    textBoxDaysKeep.Text = "No";
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        /// <summary>
        /// Returns false while a load is running or if the page never loaded, so nothing is saved
        /// then. Otherwise it validates and then saves with a fresh context. An exception is traced
        /// and gives false, and Apply stays disabled in that case.
        /// </summary>
        public async override Task<bool> IsOkayToContinueAsync()
        {
            bool canContinue = false;

            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;

                if (!_refreshIsInProgress && FmPropertyPage.IsInitialized)
                {
                    canContinue = ValidateParameters();
                    if (canContinue)
                    {
                        canContinue = await SavePageCfgDataAsync(new TsmData
                        {
                            Context = new ExcContext(),
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        });
                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", canContinue);
                    }
                }

                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            return canContinue;
        }


        /// <summary>
        /// Runs a path test on the target computer. If the folder is missing, asks the user whether
        /// to create it and, on Yes, creates it as a directory. Returns true only if the folder
        /// existed or the creation returned RC 0; answering No gives false.
        /// </summary>
        bool ValidateDirectoryExists(string folder)
        {
            var found = false;

            var folderArgs = new List<string> {folder};
            var status = _dcr.TestPathCmdlet(out found, ref folderArgs, _computerName, _psCredential);

            Tm.TraceInformation(Tm.TraceFm, "Checking if folder '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'",
                folder, _computerName, found, status.RC, status.Messages.ToArray());

            if (!found)
            {
                // Ask user to create the folder
                var response =
                    MessageHandler.DisplayQuestionYesNo(string.Format(Valmebex.Resources.Messages.FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine), null);
                if (DialogResult.Yes == response)
                {
                    List<string> newFolderArgs = new List<string> {folder, "-Type directory"};
                    status = _dcr.NewItemCmdlet(ref newFolderArgs, _computerName, _psCredential);

                    Tm.TraceInformation(Tm.TraceFm, "Creating new folder '{0}' on computer '{1}'. RC: '{2}' Message: '{3}'",
                        folder, _computerName, status.RC, status.Messages.ToArray());

                    if (status.RC == 0)
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// "-PathType Leaf" makes only files count, so a directory with the given name is not
        /// accepted.
        /// </summary>
        bool ValidateFileExists(string file)
        {
            var found = false;

            var parameterList = new List<string> {file, "-PathType Leaf"};
            var status = _dcr.TestPathCmdlet(out found, ref parameterList, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, "Checking if file '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'",
                file, _computerName, found, status.RC, status.Messages.ToArray());

            return found;
        }


        /// <summary>
        /// Returns true only if the file name and the prune days are both valid, and sets or clears
        /// the error icons as it goes. It also runs from textBoxes_Validated, so leaving the days
        /// box can bring up the create-folder question.
        /// </summary>
        bool ValidateParameters()
        {
            var valid = false;

            var errorHandler = new ErrorHandler();
            var processPruneDays = true;

            // The Log-File
            var validFileName = errorHandler.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);
            var noDateFormatCausePwdPromot = new ExcContext();

            var inputTsmData = new TsmData
            {
                Context = noDateFormatCausePwdPromot,
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            if (validFileName)
            {
                // A path such as C:\logs\a.log yields C:\logs, which is then checked; a bare name
                // such as a.log yields an empty string, so no directory check is made.
                var directoryName = Path.GetDirectoryName(textBoxFileName.Text.Trim());

                // Only check for existence if the directory is part of the full name.
                if (!String.IsNullOrEmpty(directoryName))
                {
                    validFileName = ValidateDirectoryExists(directoryName);
                }

                if (!validFileName)
                {
                    var causeText = string.Format(Valmebex.Resources.Messages.FmString.InvalidFilename,
                        textBoxFileName.Text.Trim());
                    errorProvider1.SetError(textBoxFileName, causeText);
                    validFileName = false;
                }
                else
                {
                    errorProvider1.SetError(textBoxFileName, string.Empty);
                }
            }

            // Days are checked only while pruning is on, and must parse as an integer: "30"
            // passes, while "thirty" or an empty box gets the OutOfRange error.
            if (checkBoxPruneFiles.Checked)
            {
                // The Pruning Days
                if (errorHandler.ValidateNotNullOrEmpty(errorProvider1, textBoxDaysKeep))
                {
                    var number = 0;
                    if (!Int32.TryParse(textBoxDaysKeep.Text, out number))
                    {
                        errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                        processPruneDays = false;
                    }
                    else
                    {
                        errorProvider1.SetError(textBoxDaysKeep, string.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                    processPruneDays = false;
                }
            }

            valid = ((validFileName) && (processPruneDays));

            return valid;
        }

        /// <summary>
        /// Compares the trimmed text with the cached values, ignoring case. When pruning is off the
        /// days box holds "No", so a cached "No" still counts as unchanged. Otherwise it builds an
        /// ExcConfigFile and writes it on a worker task. Exceptions are traced and give false.
        /// </summary>
        private async Task<bool> SavePageCfgDataAsync(TsmData tsmData)
        {
            bool success = false;

            try
            {
                // Check dirty
                if ((String.Compare(_logFileName, textBoxFileName.Text.Trim(), true) == 0) &&
                    (String.Compare(_logPrune, textBoxDaysKeep.Text.Trim(), true) == 0))
                {
                    // Not dirty.
                    Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
                    success = true;
                }
                else
                {
                    var context = (tsmData.Context as IExcContext);
                    var cfgFile = new ExcConfigFile();

                    if (String.IsNullOrEmpty(textBoxFileName.Text.Trim()))
                    {
                        // An empty file name is written as a pair of double quotes, not as an
                        // empty value.
                        cfgFile.LogFile = "\"\"";
                    }
                    else
                    {
                        cfgFile.LogFile = textBoxFileName.Text.Trim();
                    }

                    if (checkBoxPruneFiles.Checked)
                    {
                        cfgFile.LogPrune = textBoxDaysKeep.Text.Trim();
                    }
                    else
                    {
                        cfgFile.LogPrune = "No";
                    }

                    // This only applies when pruning is on and the days box is empty; the value is
                    // then written as a pair of double quotes.
                    if (String.IsNullOrEmpty(cfgFile.LogPrune))
                    {
                        cfgFile.LogPrune = "\"\"";
                    }

                    var cme = CapabilityManagerExcFactory.Create(null);
                    cme.TraceMMC = TraceCallback;
                    
                    if ((FmPropertySheet.MyComputerScopeNode != null) && (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
                    {
                        context.Credential = _psCredential;
                        context.ComputerName = _computerName;
                    }
                    else
                    {
                        context.ConfigFile = Files.DpExchangeCfgFile;
                    }

                    FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);

                    // The worker returns context.Status right after SetTdpConfig, so the result
                    // can be checked back on the UI thread.
                    var status = await Task.Run(() =>
                    {
                        cme.SetTdpConfig(context, cfgFile);
                        return context.Status;
                    });

                    string lastResult = string.Empty;
                    if (status.RC == (int) DpCommon.ReturnCode.Success)
                    {
                        success = true;
                    }
                    else
                    {
                        lastResult = string.Join("\n", status.Messages);
                        Tm.TraceError(Tm.TraceFm, status.RC,
                            "SetTdpConfig failed RC={0}: {1}", status.RC, lastResult);
                    }

                    textBoxMessage.Text = lastResult;
                    textBoxMessage.Refresh();

                    FmPropertySheet.EndAsyncOperation();
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return success;
        }
        #endregion Public user interface management methods
        /// <summary>
        /// With no remote computer, uses the standard open-file dialog starting in the DP file
        /// system folder; existence checks are off so a new log name can be typed. For a remote
        /// computer, FormPSFileBrowser browses with the stored credential, and its filter string is
        /// in a different form from the local one.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(_computerName))
            {
                OpenFileDialog dlgBrowseFile = new OpenFileDialog();

                dlgBrowseFile.InitialDirectory = Folders.DpFileSystemFolder;

                dlgBrowseFile.Title = Valmebex.Resources.Messages.FmString.BrowseLogEntry;
                dlgBrowseFile.DefaultExt = "log";
                dlgBrowseFile.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
                dlgBrowseFile.FilterIndex = 0;
                dlgBrowseFile.RestoreDirectory = true;
                dlgBrowseFile.CheckFileExists = false;
                dlgBrowseFile.CheckPathExists = false;

                if (dlgBrowseFile.ShowDialog() == DialogResult.OK)
                {
                    textBoxFileName.Text = dlgBrowseFile.FileName;
                }
            }
            else
            {
                FormPSFileBrowser browseFile = new FormPSFileBrowser();
                browseFile.Computer = _computerName;
                browseFile.Credential = _psCredential;
                browseFile.Title = Valmebex.Resources.Messages.FmString.BrowseLogEntry;
                browseFile.DefaultExt = "log";
                browseFile.Filter = "Log files (*.log)|.log|All files (*.*)|ALL";
                browseFile.FilterIndex = 0;

                if (browseFile.ShowDialog() == DialogResult.OK)
                {
                    textBoxFileName.Text = browseFile.FileName;
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; stops before pruning if validation fails; ValidatePruneNowParameters also
        /// sets _fullName, which PruneLogEntriesAsync then uses. After a successful prune the
        /// configuration is read again to pick up the new last prune date, and the UTC suffix is
        /// added only if an offset is known.
        /// </summary>
        private async void buttonPruneFilesNow_ClickAsync(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (ValidatePruneNowParameters() && await PruneLogEntriesAsync())
                {
                    var context = new ExcContext();
                    var tsmData = new TsmData
                        {
                            Context = context,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };

                    if (context.TsmPwdCallbackFunc == null)
                    {
                        context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(CallbackTSMPwdCheck);
                    }

                    await LoadPageCfgDataAsync(tsmData);

                    if (!String.IsNullOrEmpty(_utcOffset))
                    {
                        textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                    }
                    else
                    {
                        textBoxLastPruneDate.Text = _lastPruneDate;
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Resolves the log path into _fullName. A name with no folder is joined with the folder
        /// read from a registry value on the target computer, for example x.log becomes that folder
        /// plus x.log. The check fails if that value is empty. It then requires the path to exist
        /// as a file and shows or clears the error icon.
        /// </summary>
        bool ValidatePruneNowParameters()
        {
            var errorHandler = new ErrorHandler();
            var valid = errorHandler.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);

            if (valid)
            {
                _fullName = textBoxFileName.Text.Trim();
                if (String.IsNullOrEmpty(Path.GetDirectoryName(_fullName)))
                {
                    // Default to where the DP is installed.
                    var dpFolder = GetFolderPath("HKLM:\\software\\ibm\\adsm\\currentversion\\tdpexchange",
                        "path", ".");

                    if (!String.IsNullOrEmpty(dpFolder))
                    {
                        _fullName = Files.PathCombine(dpFolder, _fullName);
                    }
                    else
                    {
                        Tm.TraceError(Tm.TraceFm, -1,
                            "GetFolderPath failed to get the DP for Exchange installation directory from Registry key {0} Value Name {1}.",
                                "HKLM:\\software\\ibm\\adsm\\currentversion\\tdpexchange", "path");
                        valid = false;
                    }
                }

                if (valid)
                {
                    valid = ValidateFileExists(_fullName);
                }

                // This is reached only when the box is non-empty; an empty box already got its
                // error from ValidateNotNullOrEmpty.
                var inputText = valid ? string.Empty : FmString.TheFileDoesNotExist;

                errorProvider1.SetError(textBoxFileName, inputText);
            }

            return valid;
        }

        /// <summary>
        /// Unchecking shows "No". Checking brings back the cached day count unless it was "No" in
        /// any letter case, in which case it uses 60. Then the dependent controls are enabled or
        /// disabled to match.
        /// </summary>
        private void checkBoxPruneFiles_CheckedChanged(object sender, EventArgs e)
        {
            if (!checkBoxPruneFiles.Checked)
            {
                textBoxDaysKeep.Text = "No";
            }
            else if (String.Compare(_logPrune, "No", true) != 0)
            {
                textBoxDaysKeep.Text = _logPrune;
            }
            else
            {
                textBoxDaysKeep.Text = "60";
            }

            HandleControls();
        }

        /// <summary>
        /// The days, prune-now and last-prune-date controls follow the check box; the file name box
        /// and the browse button are not affected.
        /// </summary>
        private void HandleControls()
        {
            // Mark items in Tab 1 as enabled/disabled.
            labelNumberDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            textBoxDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            buttonPruneFilesNow.Enabled = checkBoxPruneFiles.Checked;
            textBoxLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
            labelLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
        }

        /// <summary>
        /// A days text that does not parse, such as "No", gives 60; "45" gives 45. Tracing options
        /// are passed only when the trace setting is on. A remote node gets the credential and
        /// computer name; the local node sets no ConfigFile here.
        /// </summary>
        private async Task<bool> PruneLogEntriesAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool success = false;

            try
            {
                int sessionLogPrune;
                if (!Int32.TryParse(textBoxDaysKeep.Text.ToString(), out sessionLogPrune))
                {
                    sessionLogPrune = 60;
                }

                var context = new ExcContext
                {
                    LogFile = _fullName,
                    LogRetentionDays = sessionLogPrune,
                    TraceFile = Settings.Default.FsTraceEnableDp ? Files.TraceFileFs.Quoted() : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null
                };

                var cme = CapabilityManagerExcFactory.Create(null);
                cme.TraceMMC = TraceCallback;
                
                if ((FmPropertySheet.MyComputerScopeNode != null) && (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }

                FmPropertySheet.StartAsyncOperation(FmString.PruneLogEntries);

                // pruneLogFile returns an integer code; on failure the messages are read from
                // context.Status.
                var result = await Task.Run(() => cme.pruneLogFile(context));
                string lastResult = string.Empty;
                if (result == (int) DpCommon.ReturnCode.Success)
                {
                    success = true;
                    // Clears the old date; the caller fills it again after reloading the
                    // configuration.
                    textBoxLastPruneDate.Text = string.Empty;
                    textBoxLastPruneDate.Refresh();
                }
                else
                {
                    lastResult = string.Join("\n", context.Status.Messages);
                    Tm.TraceError(Tm.TraceFm, context.Status.RC,
                        "pruneLogFile failed RC={0}: {1}", context.Status.RC, lastResult);
                }

                textBoxMessage.Text = lastResult;
                textBoxMessage.Refresh();

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return success;
        }


        private void textBoxes_Validated(object sender, EventArgs e)
        {
            // The result is not used; what counts is the error icons that ValidateParameters sets,
            // and it runs the full checks, including the directory test.
            ValidateParameters();
        }

        /// <summary>
        ///   Allows us to trace the messages handed back from the DsmCapabilityManagerPS in the configuration file management class.
        /// </summary>
        /// <param name="message"></param>
        public void TraceCallback(object message)
        {
            // A message that is not a string is cast to null.
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Reads a registry value on the target computer through _dcr and returns what
        /// GetRegistryValue puts in its out parameter; the caller treats an empty result as a
        /// failure.
        /// </summary>
        private string GetFolderPath(string regKeyName, string regValueName, string defaultValue)
        {
            Tm.TraceEnter(Tm.TraceFm);

            var folderPath = defaultValue;

            var args = new List<string> {regKeyName, regValueName};
            var status = _dcr.GetRegistryValue(out folderPath, ref args, _computerName, _psCredential);

            Tm.TraceInformation(Tm.TraceFm, "Got the folder path '{0}' from computer '{1}'. RC: '{2}' Message: '{3}'",
                folderPath, _computerName, status.RC, status.Messages.ToArray());

            Tm.TraceReturn(Tm.TraceFm);
            return folderPath;
        }

        /// <summary>
        /// Asks the target computer, or the local one when _computerName is null, for its UTC
        /// offset and keeps it in _utcOffset for display. Returns true only if it is non-empty;
        /// exceptions are traced and give false.
        /// </summary>
        private async Task<bool> GetUtcOffset()
        {
            Tm.TraceEnter(Tm.TraceFm);

            var success = false;

            try
            {               
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                var capMgrMmcPS = new CapabilityManagerMmcPS();
                capMgrMmcPS.TraceMMC = TraceCallback;
                _utcOffset = await capMgrMmcPS.GetUtcOffsetAsync(_computerName, _psCredential);

                if (!String.IsNullOrEmpty(_utcOffset))
                {
                    success = true;
                    Tm.TraceInformation(Tm.TraceFm, "_utcOffset is {0}", _utcOffset);
                }

                FmPropertySheet.EndAsyncOperation();
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return success;
        }


    }
}
