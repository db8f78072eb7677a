/*
 * A property page for viewing and editing the logging settings of the SQL data-protection client
 * on the selected computer: the log file name, whether old entries are pruned and after how many
 * days, and the last prune date. When the page loads, it reads the settings from the configuration
 * file off the UI thread, fetches the computer's UTC offset, and fills the controls. When the
 * sheet asks to continue, it validates the input and writes back only the settings that changed.
 * The Prune Now button prunes the log and then rereads the settings to show the new prune date.
 * The cached fields double as the baseline for detecting changes. For a remote node, the
 * credential and computer name captured in the constructor go with every remote call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Mmc;
using Capability.Manager.Sql;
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

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public class UserPropertiesSqlLogging : FcmPropertiesUserControl
    {
        /// <summary>
        /// Set while InitializePageAsync is running. SetActiveAsync and IsOkayToContinueAsync check
        /// it so they neither start a second load nor validate half-filled controls.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Log file name as last read from or written to the configuration file.
        /// SavePageCfgDataAsync compares the text box against it, case-insensitively, to decide
        /// whether a write is needed.
        /// </summary>
        private string _logFileName = string.Empty;
        /// <summary>
        /// Either the retention day count as text or "No". It is the baseline for the prune change
        /// check and the value restored when the box is checked again.
        /// </summary>
        private string _logPrune = string.Empty;
        /// <summary>
        /// Last prune date from the configuration, or "N/A" when the stored value is blank or
        /// whitespace.
        /// </summary>
        private string _lastPruneDate = string.Empty;
        /// <summary>
        /// Read from the configuration and traced during load.
        /// </summary>
        private string _dateFormat = string.Empty;
        private string _fullName = string.Empty;
        /// <summary>
        /// UTC offset text of the target computer, appended to the displayed last prune date. It
        /// stays null until GetUtcOffset stores a result.
        /// </summary>
        private string _utcOffset;
        /// <summary>
        /// Set in the constructor only for a remote node. For the local computer it and
        /// _psCredential stay null, and the remote helpers receive null.
        /// </summary>
        private string _computerName;
        private PSCredential _psCredential;
        /// <summary>
        /// Runs the path tests, folder creation and registry read against _computerName with
        /// _psCredential.
        /// </summary>
        DpCommonRemote _dcr = new DpCommonRemote();

        /// <summary>
        /// Passed to the capability managers as their trace sink. A message that is not a string is
        /// traced as null.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        public UserPropertiesSqlLogging(FormProperties sheet)
            : base(sheet)
        {
            // Remote nodes need a credential and computer name for every later remote call. The
            // local node needs neither, and the config file path is used instead.
            InitializeComponent();

            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
                _psCredential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        private async void UserPropertiesSqlLogging_Load(object sender, EventArgs e)
        {
            // The Apply button stays disabled until the load finishes. IsInitialized is reset
            // first, so the page does not count as initialized while the load is pending.
            FmPropertySheet.ApplyButtonEnabled = false;
            _refreshIsInProgress = true;
            FmPropertyPage.IsInitialized = false;
            FmPropertyPage.IsInitialized = await InitializePageAsync();
            _refreshIsInProgress = false;
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        public override async Task SetActiveAsync()
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            // Skips loading when the Load handler is already loading or the page already loaded.
            // Only a page whose earlier load returned false gets retried here.
            if (!_refreshIsInProgress && !FmPropertyPage.IsInitialized)
            {
                _refreshIsInProgress = true;
                FmPropertyPage.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }

            FmPropertySheet.ApplyButtonEnabled = true;
        }

        private async Task<bool> InitializePageAsync()
        {
            bool retVal = false;
            // The status delegate and password callback are attached before the read, because the
            // capability manager reports progress and password checks through this context.
            SqlContext context = new SqlContext();
            TsmData tsmData = new TsmData
            {
                Context = context,
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            if(context.commonStatusDelegate == null)
                context.commonStatusDelegate = _workloadTask.CallbackFromUnmanaged;

            if(context.TsmPwdCallbackFunc == null)
                context.TsmPwdCallbackFunc = CallbackTSMPwdCheck;

            // The UTC offset is fetched only after a successful read. The controls are filled
            // either way, so a failed read still shows the defaults, such as "fcm.log".
            retVal = await LoadPageCfgDataAsync(tsmData);
            if(true == retVal)
            {
                await GetUtcOffset();
            }

            PopulateDisplayUpdateUI();
            return retVal;
        }

        /// <summary>
        /// Reads the SQL client configuration and caches the four logging values. Returns true only
        /// when the read status RC is 0. Any exception is traced and yields false.
        /// </summary>
        private async Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool retVal = false;

            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                string msg = string.Empty;

                ISqlContext context = tsmData.Context as ISqlContext;
                ICapabilityManagerSql _cms = CapabilityManagerSqlFactory.Create();
                _cms.TraceMMC = TraceCallback;

                // A remote read needs the credential and computer name. A local read is pointed at
                // the local configuration file.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                {
                    context.ConfigFile = Files.DpSqlCfgFile;
                }

                // The blocking configuration read runs on a pool thread. The continuation resumes
                // on the UI thread, so touching textBoxMessage afterwards is allowed.
                List<ISqlCfgItem> listOfCfgItems = await Task.Run(() => _cms.GetSqlCfgDataFromCfgFile(context));

                if (context.Status.RC == 0)
                {
                    retVal = true;
                    // Names are matched through SqlSettingConstants.IsSameValue, and unrecognized
                    // items are ignored. If a name appears twice, the later item wins.
                    foreach (ISqlCfgItem cfgItem in listOfCfgItems)
                    {
                        if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOGFILE))
                        {
                            _logFileName = cfgItem.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOGPRUNE))
                        {
                            _logPrune = cfgItem.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.DATEFORMAT))
                        {
                            _dateFormat = cfgItem.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOGPRUNEDATE))
                        {
                            _lastPruneDate = string.IsNullOrWhiteSpace(cfgItem.ConfigValue) ? "N/A" : cfgItem.ConfigValue;
                        }
                    }
                    Tm.TraceInformation(Tm.TraceFm, "_logFileName is {0}", _logFileName);
                    Tm.TraceInformation(Tm.TraceFm, "_logPrune is {0}", _logPrune);
                    Tm.TraceInformation(Tm.TraceFm, "_dateFormat is {0}", _dateFormat);
                    Tm.TraceInformation(Tm.TraceFm, "_lastPruneDate is {0}", _lastPruneDate);
                }
                else
                {
                    // All status messages are joined with newlines and shown in the red message
                    // box. On success msg stays empty, which clears any earlier error.
                    msg = string.Join("\n", context.Status.Messages);
                    Tm.TraceError(Tm.TraceFm, context.Status.RC, "GetSqlCfgDataFromCfgFile failed RC={0}: {1}", context.Status.RC, msg);
                }

                textBoxMessage.Text = msg;
                textBoxMessage.Refresh();
                // Closes the progress indication opened by StartAsyncOperation, on both the
                // success path and the exception path.
                FmPropertySheet.EndAsyncOperation();
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return retVal;
        }

        /// <summary>
        /// Copies the cached values into the controls. With _logPrune "45" the box is checked and
        /// the days show "45". With "abc" it is checked and shows "60". With "" or "no" it is
        /// unchecked and shows "No".
        /// </summary>
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                textBoxFileName.Text = String.IsNullOrEmpty(_logFileName) ? "fcm.log" : _logFileName;

                // display the values we have obtained
                checkBoxPruneFiles.Checked = (!String.IsNullOrEmpty(_logPrune) && !_logPrune.Equals("No", StringComparison.CurrentCultureIgnoreCase));

                if (checkBoxPruneFiles.Checked == true)
                {
                    // make sure it contains a numeric value
                    if (Int32.TryParse(_logPrune, out int result))
                    {
                        textBoxDaysKeep.Text = _logPrune;
                    }
                    else
                    {
                        textBoxDaysKeep.Text = "60";
                    }

                    // update the last prune date
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }
                else
                {
                    textBoxDaysKeep.Text = "No";
                    // update the last prune date
                    textBoxLastPruneDate.Text = _lastPruneDate + " (UTC" + _utcOffset + ")";
                }

            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// The sheet's continue/apply check. It returns true only when the page is initialized, not
        /// refreshing, the input validates, and the save succeeds or has nothing to write.
        /// Otherwise it returns false.
        /// </summary>
        public override async Task<bool> IsOkayToContinueAsync()
        {
            bool retVal = false;

            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;
                if (_refreshIsInProgress == false && FmPropertyPage.IsInitialized == true)
                {
                    retVal = ValidateParameters();
                    if (retVal)
                    {
                        SqlContext context = new SqlContext();
                        TsmData tsmData = new TsmData
                        {
                            Context = context,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };
                        retVal = await SavePageCfgDataAsync(tsmData);

                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", retVal);
                    }
                }

                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Tests whether a folder exists on the target computer. If it does not, it asks the user
        /// whether to create it. Returns true when the folder exists or was created with RC 0, and
        /// false when the user says No or creation fails.
        /// </summary>
        private bool ValidateDirectoryExists(string folder)
        {
            bool retVal = false;
            List<string> parameters = new List<string>();
            parameters.Add(folder);
            // The parameter list is passed by ref, so a fresh list is built before the New-Item
            // call below rather than reusing this one.
            IStatus status = _dcr.TestPathCmdlet(out retVal, ref parameters, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, 
                "Checking if folder '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'",
                folder, _computerName, retVal, status.RC, status.Messages.ToArray());

            if(false == retVal)
            {
                DialogResult answer = MessageHandler.DisplayQuestionYesNo(
                    string.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine));
                if(DialogResult.Yes == answer)
                {
                    parameters = new List<string>();
                    parameters.Add(folder);
                    parameters.Add("-Type directory");
                    status = _dcr.NewItemCmdlet(ref parameters, _computerName, _psCredential);
                    Tm.TraceInformation(Tm.TraceFm, 
                        "Creating new folder '{0}' on computer '{1}'. RC: '{2}' Message: '{3}'",
                        folder, _computerName, status.RC, status.Messages.ToArray());

                    if(status.RC == 0)
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Test-Path with "-PathType Leaf" is true only for a file, so a folder with the same name
        /// counts as missing.
        /// </summary>
        private bool ValidateFileExists(string file)
        {
            bool retVal = false;
            List<string> parameters = new List<string>();
            parameters.Add(file);
            parameters.Add("-PathType Leaf");
            IStatus status = _dcr.TestPathCmdlet(out retVal, ref parameters, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, 
                "Checking if file '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'",
                file, _computerName, retVal, status.RC, status.Messages.ToArray());

            return retVal;
        }

        /// <summary>
        /// Sets or clears the error provider marks on both text boxes and returns true only when
        /// both pass. This can run from textBoxDaysKeep's Validated event as well as from Apply, so
        /// leaving that box may trigger a remote folder check and the create-folder prompt.
        /// </summary>
        private bool ValidateParameters()
        {
            bool retVal = false;
            ErrorHandler eh = new ErrorHandler();
            bool isValidated = true;

            bool filenameOrg = eh.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);

            SqlContext context = new SqlContext();
            TsmData tsmData = new TsmData
            {
                Context = context,
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            if (filenameOrg)
            {
                // For "C:\logs\sql.log" the folder "C:\logs" is checked. For a bare "sql.log" the
                // directory part is empty and no existence check is made.
                string dir = Path.GetDirectoryName(textBoxFileName.Text.Trim());
                if (!String.IsNullOrEmpty(dir))
                {
                    filenameOrg = ValidateDirectoryExists(dir);
                }

                if (filenameOrg == false)
                {
                    string errorMessage = String.Format(FmString.InvalidFilename, textBoxFileName.Text.Trim());
                    errorProvider1.SetError(textBoxFileName, errorMessage);
                    filenameOrg = false;
                }
                else
                {
                    errorProvider1.SetError(textBoxFileName, string.Empty);
                }
            }

            // verify days to keep is in range
            if (checkBoxPruneFiles.Checked == true)
            {
                if (eh.ValidateNotNullOrEmpty(errorProvider1, textBoxDaysKeep))
                {
                    int iValue = 0;

                    if (!Int32.TryParse(textBoxDaysKeep.Text, out iValue))
                    {
                        errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                        isValidated = false;
                    }
                    else
                    {
                        errorProvider1.SetError(textBoxDaysKeep, string.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(textBoxDaysKeep, FmString.OutOfRange);
                    isValidated = false;
                }
            }

            retVal = (filenameOrg && isValidated);

            return retVal;
        }

        /// <summary>
        /// Writes only the changed settings. Example: cached "sql.log"/"30" against boxes
        /// "sql.log"/"45" sends one LOGPRUNE item with value "45". Identical values, compared
        /// ignoring case, write nothing and return true.
        /// </summary>
        private async Task<bool> SavePageCfgDataAsync(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool retVal = false;

            try
            {
                if(string.Compare(_logFileName, textBoxFileName.Text.Trim(), true) == 0
                    && string.Compare(_logPrune, textBoxDaysKeep.Text.Trim(), true) == 0)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Nothing to update. RC = {0}", 0);
                    retVal = true;
                }
                else
                {
                    ISqlContext context = tsmData.Context as ISqlContext;

                    List<ISqlCfgItem> listOfCfgItems = new List<ISqlCfgItem>();
                    if(null != listOfCfgItems)
                    {
                        SqlCfgItem cfgItem = null;
                        if(string.Compare(_logFileName, textBoxFileName.Text.Trim(), true) != 0)
                        {
                            cfgItem = new SqlCfgItem();
                            cfgItem.ConfigName = SqlSettingConstants.LOGFILE;
                            cfgItem.ConfigValue = textBoxFileName.Text.Trim();
                            listOfCfgItems.Add(cfgItem);
                        }

                        if (string.Compare(_logPrune, textBoxDaysKeep.Text.Trim(), true) != 0)
                        {
                            cfgItem = new SqlCfgItem();
                            cfgItem.ConfigName = SqlSettingConstants.LOGPRUNE;
                            // With pruning off the stored value is "No". An empty cached _logPrune
                            // against the "No" in the box therefore counts as a change and writes
                            // "No".
                            cfgItem.ConfigValue = (checkBoxPruneFiles.Checked) ? textBoxDaysKeep.Text.Trim() : "No";
                            listOfCfgItems.Add(cfgItem);
                        }

                        if (listOfCfgItems.Count == 0)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Nothing to update. RC = {0}", 0);
                            retVal = true;
                        }
                        else
                        {
                            context.CfgOptionList = listOfCfgItems;

                            ICapabilityManagerSql cms = CapabilityManagerSqlFactory.Create();
                            cms.TraceMMC = TraceCallback;

                            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                            {
                                context.Credential = _psCredential;
                                context.ComputerName = _computerName;
                            }
                            else
                            {
                                context.ConfigFile = Files.DpSqlCfgFile;
                            }

                            FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);
                            // The write runs on a pool thread, and its return code, not
                            // context.Status.RC, decides success.
                            int rc = await Task.Run(() => cms.SetSqlCfgDataToCfgFile(context));

                            int iRC = rc;
                            string msg = string.Empty;

                            if (iRC == 0)
                            {
                                retVal = true;
                                // The cache is updated only after a successful write, so a second
                                // Apply without edits takes the nothing-to-update path.
                                _logFileName = textBoxFileName.Text.Trim();
                                _logPrune = (checkBoxPruneFiles.Checked) ? textBoxDaysKeep.Text.Trim() : "No";
                            }
                            else
                            {
                                msg = string.Join("\n", context.Status.Messages);
                                Tm.TraceInformation(Tm.TraceFm, "SetSqlCfgDataToCfgFile failed RC = {0}", iRC);
                            }

                            textBoxMessage.Text = msg;
                            textBoxMessage.Refresh();
                            FmPropertySheet.EndAsyncOperation();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return retVal;
        }

        /// <summary>
        /// A local node uses the standard file dialog with CheckFileExists off, so a new log name
        /// can be chosen. A remote node uses FormPSFileBrowser with its credential and that
        /// browser's own filter string format.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if(string.IsNullOrEmpty(_computerName))
            {
                OpenFileDialog browseFileDialog = new OpenFileDialog
                {
                    InitialDirectory = Folders.DpFileSystemFolder,
                    Title = FmString.BrowseLogEntry,
                    DefaultExt = "log",
                    Filter = @"Log files (*.log)|*.log|All files (*.*)|*.*",
                    FilterIndex = 0,
                    RestoreDirectory = true,
                    CheckFileExists = false,
                    CheckPathExists = false
                };

                if(browseFileDialog.ShowDialog() == DialogResult.OK)
                {
                    textBoxFileName.Text = browseFileDialog.FileName;
                }
            }
            else
            {
                FormPSFileBrowser fileBrowser = new FormPSFileBrowser
                {
                    Computer = _computerName,
                    Credential = _psCredential,
                    Title = FmString.BrowseLogEntry,
                    DefaultExt = "log",
                    Filter = @"Log files (*.log)|.log|All files (*.*)|ALL",
                    FilterIndex = 0
                };

                if(fileBrowser.ShowDialog() == DialogResult.OK)
                {
                    textBoxFileName.Text = fileBrowser.FileName;
                }
            }
        }

        /// <summary>
        /// Validation must run first, because it resolves and stores _fullName, which
        /// PruneLogEntriesAsync uses. After a successful prune the configuration is reread to pick
        /// up the new last prune date. This also refreshes the cached name and prune values used by
        /// the Apply change check.
        /// </summary>
        private async void buttonPruneFilesNow_ClickAsync(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if(ValidatePruneNowParameters())
                {
                    if (await PruneLogEntriesAsync())
                    {
                        SqlContext context = new SqlContext();
                        TsmData tsmData = new TsmData
                        {
                            Context = context,
                            NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
                        };
                        if(null == context.commonStatusDelegate)
                            context.commonStatusDelegate = _workloadTask.CallbackFromUnmanaged;

                        if(null == context.TsmPwdCallbackFunc)
                            context.TsmPwdCallbackFunc = CallbackTSMPwdCheck;

                        await LoadPageCfgDataAsync(tsmData);

                        // update the last prune date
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
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Resolves the log file's full path into _fullName and checks that the file exists on the
        /// target computer. A bare file name is joined to the install folder read from the
        /// registry. If that folder is empty, the check fails without a file test.
        /// </summary>
        private bool ValidatePruneNowParameters()
        {
            ErrorHandler eh = new ErrorHandler();
            bool retVal = eh.ValidateNotNullOrEmpty(errorProvider1, textBoxFileName);

            if (retVal)
            {
                _fullName = textBoxFileName.Text.Trim();

                if (String.IsNullOrEmpty(Path.GetDirectoryName(_fullName)))
                {
                    // "." is passed as the default, but GetFolderPath returns whatever
                    // GetRegistryValue writes to its out parameter.
                    string folder = GetFolderPath("HKLM:\\software\\ibm\\adsm\\currentversion\\tdpsql", "path", ".");
                    if (!String.IsNullOrEmpty(folder))
                    {
                        _fullName = Files.PathCombine(folder, _fullName);
                    }
                    else
                    {
                        Tm.TraceError(Tm.TraceFm, -1,
                            "GetFolderPath failed to get the DP for SQL installation directory from Registry key {0} Value Name {1}.",
                            "HKLM:\\software\\ibm\\adsm\\currentversion\\tdpsql", "path");
                        retVal = false;
                    }
                }

                if (retVal)
                {
                    retVal = ValidateFileExists(_fullName);
                }

                // A single error text covers both a missing file and an unresolved folder.
                string msg = (retVal) ? string.Empty : FmString.TheFileDoesNotExist;
                errorProvider1.SetError(textBoxFileName, msg);
            }

            return retVal;
        }

        /// <summary>
        /// Unchecking shows "No". Checking restores the cached count, or "60" when the cache holds
        /// "No" (any case). An empty cache restores empty text, which ValidateParameters later
        /// flags.
        /// </summary>
        private void checkBoxPruneFiles_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxPruneFiles.Checked == false)
            {
                textBoxDaysKeep.Text = "No";
            }
            else
            {
                if (string.Compare(_logPrune, "No", true) != 0)
                {
                    textBoxDaysKeep.Text = _logPrune;
                }
                else
                {
                    textBoxDaysKeep.Text = "60";
                }
            }

            HandleControls();
        }

        /// <summary>
        /// The days label and box, the Prune Now button, and the last prune date controls are
        /// enabled together only while pruning is on.
        /// </summary>
        private void HandleControls()
        {
            labelNumberDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            textBoxDaysKeep.Enabled = checkBoxPruneFiles.Checked;
            buttonPruneFilesNow.Enabled = checkBoxPruneFiles.Checked;
            textBoxLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
            labelLastPruneDate.Enabled = checkBoxPruneFiles.Checked;
        }

        /// <summary>
        /// Prunes _fullName, keeping the number of days in the box, or 60 when the text does not
        /// parse. Returns true only when PruneLogFile returns 0.
        /// </summary>
        private async Task<bool> PruneLogEntriesAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool retVal = false;

            try
            {
                int retentionDays = 0;

                if(!int.TryParse(textBoxDaysKeep.Text.ToString(), out retentionDays))
                {
                    retentionDays = 60;
                }

                // The trace file and flags are filled only when Dp tracing is enabled in the
                // settings. Otherwise both stay null.
                SqlContext context = new SqlContext
                                     {
                                         LogFile = _fullName,
                                         LogRetentionDays = retentionDays,
                                         TraceFile = Settings.Default.FsTraceEnableDp ? Files.TraceFileFs.Quoted() : null,
                                         TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null
                                     };

                ICapabilityManagerSql cms = CapabilityManagerSqlFactory.Create();
                cms.TraceMMC = TraceCallback;

                // Only a remote node sets the credential and computer. No configuration file is
                // set for the local case in this call.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }

                FmPropertySheet.StartAsyncOperation(FmString.PruneLogEntries);
                int rc = await Task.Run(() => cms.PruneLogFile(context));

                int iRC = rc;
                string msg = string.Empty;

                if (iRC == 0)
                {
                    retVal = true;
                    // The old prune date is cleared on success so the stale value is not shown
                    // before the caller's reread fills it in again.
                    textBoxLastPruneDate.Text = string.Empty;
                    textBoxLastPruneDate.Refresh();
                }
                else
                {
                    msg = string.Join("\n", context.Status.Messages);
                    Tm.TraceError(Tm.TraceFm, context.Status.RC, "PruneLogFile failed RC={0}: {1}", context.Status.RC, msg);
                }
                textBoxMessage.Text = msg;
                textBoxMessage.Refresh();
                FmPropertySheet.EndAsyncOperation();
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return retVal;
        }

        /// <summary>
        /// Wired to textBoxDaysKeep's Validated event, which runs the full ValidateParameters,
        /// including the file name and folder checks.
        /// </summary>
        private void textBoxes_Validated(object sender, EventArgs e)
        {
            ValidateParameters();
        }

        /// <summary>
        /// Reads one registry value on the target computer through _dcr. The status is only traced,
        /// not checked, so a failed read still returns whatever the out parameter received.
        /// </summary>
        private string GetFolderPath(string regKeyName, string regValueName, string defaultValue)
        {
            Tm.TraceEnter(Tm.TraceFm);
            string folder = defaultValue;
            List<string> parameters = new List<string>();
            parameters.Add(regKeyName);
            parameters.Add(regValueName);
            IStatus status = _dcr.GetRegistryValue(out folder, ref parameters, _computerName, _psCredential);

            Tm.TraceInformation(Tm.TraceFm, 
                "Got the folder path '{0}' from computer '{1}'. RC: '{2}' Message: '{3}'",
                folder, _computerName, status.RC, status.Messages.ToArray());
            Tm.TraceReturn(Tm.TraceFm);

            return folder;
        }

        /// <summary>
        /// Returns true only when a non-empty offset came back. Exceptions are traced, the progress
        /// indication is closed, and false is returned, leaving _utcOffset as it was.
        /// </summary>
        private async Task<bool> GetUtcOffset()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool retVal = false;

            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                CapabilityManagerMmcPS cms = new CapabilityManagerMmcPS();
                cms.TraceMMC = TraceCallback;
                _utcOffset = await cms.GetUtcOffsetAsync(_computerName, _psCredential);
                if (!String.IsNullOrEmpty(_utcOffset))
                {
                    retVal = true;
                    Tm.TraceInformation(Tm.TraceFm, "_utcOffset is {0}", _utcOffset);
                }
                FmPropertySheet.EndAsyncOperation();
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                FmPropertySheet.EndAsyncOperation();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return retVal;
        }

        #region Component Designer generated code

        /// <summary>
        /// Owns errorProvider1 and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Shows the per-control validation errors set by ValidateParameters and
        /// ValidatePruneNowParameters.
        /// </summary>
        private ErrorProvider errorProvider1;
        private Button buttonPruneFilesNow;
        private Label labelNumberDaysKeep;
        private CheckBox checkBoxPruneFiles;
        private Button buttonBrowse;
        private TextBox textBoxFileName;
        private Label labelLogName;
        private TextBox textBoxDaysKeep;
        private Label labelLastPruneDate;
        private TextBox textBoxLastPruneDate;
        private PictureBox pictureBoxMessage;
        /// <summary>
        /// Read-only red text that shows joined status messages from failed reads, writes and
        /// prunes. It is cleared by successful ones.
        /// </summary>
        private TextBox textBoxMessage;

        /// <summary>
        /// Disposes the designer container and then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from the resource file and wires the Prune Now, Browse, checkbox and
        /// days-box Validated handlers. The prune checkbox starts checked, and the last prune date
        /// and message boxes are read-only.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserPropertiesSqlLogging));
            this.errorProvider1 = new ErrorProvider(this.components);
            this.buttonPruneFilesNow = new Button();
            this.labelNumberDaysKeep = new Label();
            this.checkBoxPruneFiles = new CheckBox();
            this.buttonBrowse = new Button();
            this.textBoxFileName = new TextBox();
            this.labelLogName = new Label();
            this.textBoxDaysKeep = new TextBox();
            this.labelLastPruneDate = new Label();
            this.textBoxLastPruneDate = new TextBox();
            this.pictureBoxMessage = new PictureBox();
            this.textBoxMessage = new TextBox();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // buttonPruneFilesNow
            // 
            resources.ApplyResources(this.buttonPruneFilesNow, "buttonPruneFilesNow");
            this.buttonPruneFilesNow.Name = "buttonPruneFilesNow";
            this.buttonPruneFilesNow.UseVisualStyleBackColor = true;
            this.buttonPruneFilesNow.Click += new EventHandler(this.buttonPruneFilesNow_ClickAsync);
            this.buttonPruneFilesNow.AutoSize = true;
            // 
            // labelNumberDaysKeep
            // 
            resources.ApplyResources(this.labelNumberDaysKeep, "labelNumberDaysKeep");
            this.labelNumberDaysKeep.Name = "labelNumberDaysKeep";
            // 
            // checkBoxPruneFiles
            // 
            resources.ApplyResources(this.checkBoxPruneFiles, "checkBoxPruneFiles");
            this.checkBoxPruneFiles.Checked = true;
            this.checkBoxPruneFiles.CheckState = CheckState.Checked;
            this.checkBoxPruneFiles.Name = "checkBoxPruneFiles";
            this.checkBoxPruneFiles.UseVisualStyleBackColor = true;
            this.checkBoxPruneFiles.CheckedChanged += new EventHandler(this.checkBoxPruneFiles_CheckedChanged);
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxFileName
            // 
            resources.ApplyResources(this.textBoxFileName, "textBoxFileName");
            this.textBoxFileName.Name = "textBoxFileName";
            // 
            // labelLogName
            // 
            resources.ApplyResources(this.labelLogName, "labelLogName");
            this.labelLogName.Name = "labelLogName";
            // 
            // textBoxDaysKeep
            // 
            resources.ApplyResources(this.textBoxDaysKeep, "textBoxDaysKeep");
            this.textBoxDaysKeep.Name = "textBoxDaysKeep";
            this.textBoxDaysKeep.Validated += new EventHandler(this.textBoxes_Validated);
            // 
            // labelLastPruneDate
            // 
            resources.ApplyResources(this.labelLastPruneDate, "labelLastPruneDate");
            this.labelLastPruneDate.Name = "labelLastPruneDate";
            // 
            // textBoxLastPruneDate
            // 
            this.textBoxLastPruneDate.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxLastPruneDate.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(this.textBoxLastPruneDate, "textBoxLastPruneDate");
            this.textBoxLastPruneDate.Name = "textBoxLastPruneDate";
            this.textBoxLastPruneDate.ReadOnly = true;
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = BorderStyle.None;
            this.textBoxMessage.ForeColor = Color.Red;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // UserPropertiesSqlLogging
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.labelLastPruneDate);
            this.Controls.Add(this.textBoxLastPruneDate);
            this.Controls.Add(this.textBoxDaysKeep);
            this.Controls.Add(this.buttonPruneFilesNow);
            this.Controls.Add(this.labelNumberDaysKeep);
            this.Controls.Add(this.checkBoxPruneFiles);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelLogName);
            this.Name = "UserPropertiesSqlLogging";
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            ((ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
