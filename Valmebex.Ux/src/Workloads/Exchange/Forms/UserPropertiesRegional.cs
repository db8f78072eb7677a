/*
 * Shows and edits the language, date, time and number format settings of the file system, Exchange
 * or SQL workload, locally or on a remote computer reached through PowerShell. Loading and saving
 * each run as a WorkloadTask on the property sheet: a background step reads or writes the
 * configuration through the private fields, a UI step copies those fields into the combo box and
 * radio panels, and a completion step clears the refresh flag and re-enables Apply. CheckedChanged
 * handlers copy each radio button's Tag into its field, so the fields are what gets saved. The
 * combo box lists languages in _installedLanguages order, and saves map the selected index back
 * through that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;


using fm.PowerShellSupport;

using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;

using Dp.Client;
using static Dp.Client.DpCommon;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Capability.Implementations.FileSystem;

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    public partial class UserPropertiesRegional : FcmPropertiesUserControl
    {
        #region fields

        /// <summary>
        /// Set when the load task is submitted and cleared only in the completion callback; while
        /// set, SetActive will not start another load and IsOkayToContinue returns true without
        /// saving.
        /// </summary>
        private bool _refreshInProgress;
        /// <summary>
        /// Fixed once in the constructor; every load and save checks it to choose between sending
        /// credentials and a computer name or pointing the context at the local configuration file.
        /// </summary>
        private bool _isRemoteComputer;
        /// <summary>
        /// These hold the Tag strings of the selected radio buttons, for example "3" for the third
        /// date format. They are filled by the background load, then rewritten by the
        /// CheckedChanged handlers, and read by the save methods.
        /// </summary>
        private string _dateformat = String.Empty;
        private string _timeformat = String.Empty;
        private string _numberformat = String.Empty;
        /// <summary>
        /// Language abbreviation read from the configuration; used only to pick the initial combo
        /// box entry through SelectLanguage.
        /// </summary>
        private string _language = String.Empty;
        /// <summary>
        /// Index i of this list and index i of the combo box data source describe the same
        /// language, because the data source is projected from this list in order. Replacing the
        /// list without rebinding the combo box breaks that pairing.
        /// </summary>
        private List<LanguagePack> _installedLanguages = new List<LanguagePack>();

        /// <summary>
        /// One PowerShell helper shared by the remote language-pack query and the remote Windows UI
        /// language query.
        /// </summary>
        fm.PowerShellSupport.PoSh _ps = new fm.PowerShellSupport.PoSh();


        #endregion fields

        #region constructor

        /// <summary>
        /// Builds the controls first so the remote check below can disable them.
        /// </summary>
        public UserPropertiesRegional(FormProperties sheet) : base(sheet)
        {
            InitializeComponent();
            // A null scope node counts as local, so remote handling needs a node that exists and
            // is not the local computer node.
            _isRemoteComputer = FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;
            if (_isRemoteComputer)
            {
                // The button starts intl.cpl through Process.Start, which always opens on this
                // machine, so it has no meaning for a remote computer; the label next to it is
                // greyed out with it.
                buttonMmcSystemRegionalSettings.Enabled = false;
                label2.Enabled = false;
            }
        }

        #endregion constructor

        #region event handlers

        private void UserPropertiesRegional_Load(object sender, EventArgs e)
        {
            // Load starts the read without the guard SetActive uses, so the first display of the
            // page always submits a load task.
            InitializePage();
        }

        #endregion event handlers

        #region methods
        public override  void SetActive()
        {
            // Skips the load while one is still running or after a completion callback has already
            // marked the page initialized, so switching back to this tab does not re-read the
            // configuration.
            if (_refreshInProgress || FmPropertyPage.IsInitialized)
            {
                return;
            }
                
            InitializePage();
            
        }


        /// <summary>
        /// Submits the read of the workload configuration as a background task. The completion
        /// callback, not this method, clears _refreshInProgress and re-enables Apply.
        /// </summary>
        private void InitializePage()
        {
            // A null page means the workload type is not file system, Exchange or SQL; in that
            // case nothing is submitted and the flags stay as they are.
            TsmData page = PopulateData();
            if (page == null)
            {
                return;
            }


            // The sheet runs BackgroundWork off the UI thread, UpdateUI on the UI thread to copy
            // the loaded fields into the controls, and BackgroundWorkComplete at the end whether
            // or not the work succeeded.
            WorkloadTask task = new WorkloadTask()
            {
                Name = "GetCfgData",
                MyData = (object)page,
                Description = FmString.LoadPageCfgData,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Set before submitting so that a SetActive or Apply arriving while the task runs sees
            // the refresh as in progress.
            _refreshInProgress = true;
            FmPropertySheet.ApplyButtonEnabled = false;
            FmPropertySheet.SubmitTask(task);
        }


        /// <summary>
        /// Called when the MMC is closing and/or Apply button is being pressed.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            // Starts true so that an exception before ValidateParameters still lets the sheet
            // continue.
            bool canContinue = true;
            try
            {
                // While a load is running the fields may be half filled, so nothing is saved and
                // the sheet may go on.
                if (_refreshInProgress) return true;
                // A page that never finished loading has nothing to save.
                if (!FmPropertyPage.IsInitialized) return true;

                canContinue = ValidateParameters();
                if (canContinue)
                {
                    // The save is only submitted here and runs later; the value returned below
                    // does not reflect whether the save succeeded.
                    ExitPage();
                }
                Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", canContinue);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Returns the validation result, or true when the method left early or an exception
            // was traced.
            return canContinue;
        }

        /// <summary>
        /// Submits the save as a background task with no UI step. Completion reuses the load's
        /// callback, so it also sets IsInitialized, clears the refresh flag, re-enables Apply and
        /// fills in the task's result and messages.
        /// </summary>
        private void ExitPage()
        {
            TsmData page = PopulateData();
            if (page == null)
            {
                return;
            }

            WorkloadTask task = new WorkloadTask()
            {
                Name = "SavePageCfgData",
                MyData = (object)page,
                Description = FmString.SavePageCfgData,
                BackgroundWork = SaveConfigBackgroundWork,
                UpdateUI = null,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Apply stays disabled until the completion callback re-enables it, which keeps a
            // second save from starting while this one runs.
            FmPropertySheet.ApplyButtonEnabled = false;
            FmPropertySheet.SubmitTask(task);
        }


        /// <summary>
        /// Creates the per-call data holder with an empty context of the type matching the sheet's
        /// workload; the background work later fills the context's status, which
        /// UpdateTaskStatusFields reads.
        /// </summary>
        private TsmData PopulateData()
        {
            TsmData page = new TsmData();
            // Assumes the scope node exists; a null node throws here before any task is built.
            page.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;

            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                {
                    IFsContext context = new FsContext();
                    page.Context = context;
                    break;
                }
                case WorkloadType.Exchange:
                {
                    IExcContext context = new Capability.Implementations.Exchange.ExcContext();
                    page.Context = context;
                    break;
                }
                case WorkloadType.SQL:
                {
                    Capability.Contracts.Sql.ISqlContext context = new Capability.Implementations.Sql.SqlContext();
                    page.Context = context;
                    break;
                }
                default:
                {
                    // Any other workload type yields null, which both callers treat as "do
                    // nothing".
                    return null;
                }
            }
            return page;
        }
    

        /// <summary>
        /// Extract and update Result and Message based on results from the Task.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            // Reads RC and Messages from the workload-specific status object in the task's context
            // and turns them into the task's Result and Messages text.
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                TsmData page = task.MyData as TsmData;
                // Stays -1 when the context or its status is missing, which is then reported as
                // Failed.
                int rc = -1;
                List<String> messages = null;

                switch (FmPropertySheet.WorkloadType)
                {
                   
                    case WorkloadType.FileSystem:
                    {
                        IFsContext context = page.Context as IFsContext;
                        if (context != null && context.Status != null)
                        {
                            IFsStatus status = context.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    }
                    case WorkloadType.Exchange:
                    {
                        IExcContext context = page.Context as IExcContext;
                        if (context != null && context.Status != null)
                        {
                            IExcStatus status = context.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    }
                    case WorkloadType.SQL:
                    {
                        Capability.Contracts.Sql.ISqlContext context = page.Context as Capability.Contracts.Sql.ISqlContext;
                        if (context != null && context.Status != null)
                        {
                            Capability.Contracts.Sql.ISqlStatus status = context.Status;
                            rc = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    }
                    default:
                    {
                        // An unknown workload type returns without touching task.Result or
                        // task.Messages.
                        return;
                    }
                }

                // Only the exact Success code counts; any other value, including the -1 default,
                // gives Failed.
                if (rc == (int)ReturnCode.Success)
                {
                    task.Result = FmString.Succeeded;
                }
                else
                {
                    task.Result = FmString.Failed;
                }

                // A null or empty message list gives an empty string rather than null.
                if (messages == null || messages.Count==0)
                {
                    task.Messages = String.Empty;
                }
                else
                {
                    // Example: messages "a\n" and "b" join to "a\n, b", Trim leaves it as is since
                    // the newline is not at either end, and Replace gives "a , b" on one line.
                    task.Messages = String.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }




        /// <summary>
        /// This is always called after the task is completed successfully or not.
        /// </summary>
        private WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Reset before the status is read so that an exception in UpdateTaskStatusFields
                // cannot leave the page stuck in the refresh state.
                _refreshInProgress = false;
                FmPropertySheet.ApplyButtonEnabled = true;
                // Marks the page loaded even when the background work failed, so SetActive will
                // not retry and IsOkayToContinue will try to save.
                FmPropertyPage.IsInitialized = true;
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }


        /// <summary>
        /// This gets called in the main UI thread to update UI while the task is running in background.
        /// </summary>
        private void PopulateDisplayUpdateUI(WorkloadTask obj)
        {
            try
            {
                // Binds the translated names in _installedLanguages order, which is what lets
                // SelectLanguage and the save methods share one index for both.
                comboBoxLanguage.DataSource = _installedLanguages.
                                    Select(lang => lang.langNameTranslated).
                                    ToList();
                // Must come after the DataSource assignment, because SelectLanguage sets
                // SelectedIndex on the newly bound list.
                SelectLanguage(_language);

                // Checking a button raises its CheckedChanged handler, so this also rewrites
                // _dateformat from the checked button's Tag; a value that matches no Tag leaves
                // the panel and the field as they were.
                SetRadioButton(panelDateFormat, _dateformat);
                SetRadioButton(panelTimeFormat, _timeformat);
                SetRadioButton(panelNumberFormat, _numberformat);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }


        /// <summary>
        /// This is done in background. Do not access UI or any GUI/AxMMC/Interop object.
        /// </summary>
        private WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                // MyData is the TsmData built by PopulateData, whose context type matches the
                // sheet's workload.
                TsmData page = task.MyData as TsmData;
                // The bool result is dropped; success or failure reaches the user through the
                // context status that UpdateTaskStatusFields reads on completion.
                LoadPageCfgData(page.Context);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }

        private WorkloadTask SaveConfigBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData page = task.MyData as TsmData;
                // As with loading, the returned bool is not used; exceptions are traced and the
                // task is still returned so the completion step runs.
                SavePageCfgData(page.Context);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }

        /// <summary>
        /// Called by IsOkayToContinue, so fm properties can be saved without
        /// going thru the whole task use flow. Returns true if validation is ok.
        /// </summary>
        private bool ValidateParameters()
        {
            // No checks are made, so validation always passes and every Apply on a loaded page
            // leads to a save.
            bool ok = true;

            return ok;
        }

        /// <summary>
        /// Routes the save to the workload's writer; an unknown workload type matches no case and
        /// returns false.
        /// </summary>
        private bool SavePageCfgData(object context)
        {
            bool rc = false;
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                {
                    rc = SavePageCfgDataFileSystemc(context as IFsContext);
                    break;
                }
                case WorkloadType.Exchange:
                {
                    rc = SavePageCfgDataExchange(context as IExcContext);
                    break;
                }
                case WorkloadType.SQL:
                {
                    rc = SavePageCfgDataSql(context as Capability.Contracts.Sql.ISqlContext);
                    break;
                }
            }
            return rc;
        }


        /// <summary>
        /// Builds a config file object from the current fields and the selected language
        /// abbreviation, then writes it through the file system capability manager.
        /// </summary>
        private bool SavePageCfgDataFileSystemc(IFsContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                FsConfigFile cfg = new FsConfigFile();
                // SelectedIndex indexes _installedLanguages directly, which relies on the combo
                // box being bound in that list's order.
                cfg.Language = _installedLanguages[comboBoxLanguage.SelectedIndex].langAbbrev;
                cfg.DateFormat = _dateformat;
                cfg.TimeFormat = _timeformat;
                cfg.NumberFormat = _numberformat;
                context.CfgFile = cfg;

                Capability.Contracts.FileSystem.ICapabilityManagerFileSystem manager =
                   Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create();

                // Routes the manager's trace text into this page's trace channel.
                manager.TraceMMC = TraceCallback;

                // A remote save sends the node's credential and computer name; a local save names
                // the local configuration file instead.
                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                }

                // Here success is read from the status the call returns, not from context.Status.
                Capability.Contracts.FileSystem.IFsStatus capstatus = manager.SetFsConfig(context);
                if (capstatus.RC == (int)ReturnCode.Success)
                {
                    rc = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetFsConfig failed RC={0}", capstatus.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Same as the file system writer, but the config object is passed separately to
        /// SetTdpConfig and success is read from context.Status afterwards.
        /// </summary>
        private bool SavePageCfgDataExchange(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                ICapabilityManagerExc manager = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();

                IExcConfigFile cfg = new Capability.Implementations.Exchange.ExcConfigFile();
                cfg.Language = _installedLanguages[comboBoxLanguage.SelectedIndex].langAbbrev;
                cfg.DateFormat = _dateformat;
                cfg.TimeFormat = _timeformat;
                cfg.NumberFormat = _numberformat;
                manager.TraceMMC = TraceCallback;

                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                     context.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                }
                
                manager.SetTdpConfig(context, cfg);
                // RC is compared with ReturnCode.Success; anything else is traced and the method
                // returns false.
                if (context.Status.RC == (int)ReturnCode.Success)
                {
                    rc = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetTdpConfig failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// SQL takes the settings as a list of name/value items instead of a config object; four
        /// items are built, one per setting.
        /// </summary>
        private bool SavePageCfgDataSql(Capability.Contracts.Sql.ISqlContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;
          
            try
            {
                List<Capability.Contracts.Sql.ISqlCfgItem> cfgItems =
                    new List<Capability.Contracts.Sql.ISqlCfgItem>();

                cfgItems.Add(new Capability.Implementations.Sql.SqlCfgItem()
                {
                    ConfigName = Capability.Contracts.Sql.SqlSettingConstants.LANGUAGE,
                    ConfigValue = _installedLanguages[comboBoxLanguage.SelectedIndex].langAbbrev
                });

                cfgItems.Add(new Capability.Implementations.Sql.SqlCfgItem()
                {
                    ConfigName = Capability.Contracts.Sql.SqlSettingConstants.DATEFORMAT,
                    ConfigValue = _dateformat
                });

                // The time format item uses a literal name, and the SQL loader looks it up by the
                // same literal, so the two must stay equal.
                cfgItems.Add(new Capability.Implementations.Sql.SqlCfgItem()
                {
                    ConfigName = "TIMEFORMAT",
                    ConfigValue = _timeformat
                });

                cfgItems.Add(new Capability.Implementations.Sql.SqlCfgItem()
                {
                    ConfigName = Capability.Contracts.Sql.SqlSettingConstants.NUMBERFORMAT,
                    ConfigValue = _numberformat
                });

                // The item list travels in the context, which is the only argument
                // SetSqlCfgDataToCfgFile receives.
                context.CfgOptionList = cfgItems;

                Capability.Contracts.Sql.ICapabilityManagerSql manager = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create();

                manager.TraceMMC = TraceCallback;

                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                }

                int result = manager.SetSqlCfgDataToCfgFile(context);

                // Success is the raw value 0 here rather than a comparison with
                // ReturnCode.Success.
                if (result == 0)
                {
                    rc = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetFsConfig failed RC={0}", result);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Reads the workload configuration into the private fields, then loads the installed
        /// language packs, picking the registry key path each workload uses for its language packs.
        /// </summary>
        private bool LoadPageCfgData(object context)
        {
            bool rc = false;
            String langRegKey = String.Empty;

            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                {
                    rc = LoadPageCfgDataFileSystem(context as IFsContext);
                    langRegKey = @"software\ibm\flashcopymanager\currentversion\mmc";
                    break;
                }
                case WorkloadType.Exchange:
                {
                    rc = LoadPageCfgDataExchange(context as IExcContext);
                    langRegKey = @"software\ibm\adsm\currentversion\tdpexchange";
                    break;
                }
                case WorkloadType.SQL:
                {
                    rc = LoadPageCfgDataSql(context as Capability.Contracts.Sql.ISqlContext);
                    langRegKey = @"software\ibm\adsm\currentversion\tdpsql";
                    break;
                }
                default:
                {
                    // An unknown workload type gets no key and false, so no language list is
                    // loaded.
                    langRegKey = String.Empty;
                    rc = false;
                    break;
                }
            }

            // the installed languages must come from the same computer as the cfg file
            if (rc)
            {
                // The language list is only fetched after the configuration read succeeded; on
                // failure _installedLanguages keeps its earlier contents.
                if (_isRemoteComputer)
                {
                    // Remotely, rc becomes the result of the PowerShell query, so a failed query
                    // makes the whole load report false.
                    rc = LoadInstalledLanguage(langRegKey);
                }
                else
                {
                    // Locally, the list is replaced without affecting rc.
                    DpCommon dpcommon = new DpCommon();
                    _installedLanguages = dpcommon.GetTsmLanguagePacksEx(langRegKey);
                }
            }

            return rc;
        }

        /// <summary>
        /// Runs a PowerShell command on the remote node with its stored credential and converts the
        /// returned objects into LanguagePack entries.
        /// </summary>
        private bool LoadInstalledLanguage(String langRegKey)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                List<string> computers = new List<String>();
                computers.Add(Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                    FmPropertySheet.MyComputerScopeNode.NodeInstanceId));
                PSCredential credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                    FmPropertySheet.MyComputerScopeNode.NodeInstanceId);

                // Doubled braces are String.Format escapes; for a key K the result is the
                // PowerShell hashtable literal @{PiParamWorkload='K'}.
                string paramdict = String.Format("@{{{0}='{1}'}}", "PiParamWorkload", langRegKey);
                string script = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTsmLanguagePack", paramdict);

                // Item1 holds the output objects and Item2 the error records of the run.
                var pstuple = _ps.GetPowerShellResults(false, false, false, true, script, computers, credential, null, null, null);
                var errorRecords = pstuple.Item2;
                // Any error record leaves rc false and _installedLanguages unchanged.
                if (errorRecords.Count == 0)
                {
                    rc = true;
                    _installedLanguages = _ps.GetBaseObjectList<LanguagePack>(pstuple.Item1);

                    Tm.TraceInformation(Tm.TraceFm, "installed language:[{0}]",
                        string.Join("|", _installedLanguages.Select(
                            lang => lang.langName).ToList()));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Reads the file system configuration through its capability manager and copies the four
        /// values into the fields on success.
        /// </summary>
        private bool LoadPageCfgDataFileSystem(IFsContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                Capability.Contracts.FileSystem.ICapabilityManagerFileSystem manager =
                    Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create();
       
                manager.TraceMMC = TraceCallback;

                // Only the remote case adjusts the context before the call; the local case uses
                // the context as PopulateData created it.
                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);

                    context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                // Success is judged from context.Status after the call, not from the returned
                // object.
                IFsConfigFile cfg = manager.GetFsConfig(context);
                if (context.Status.RC == (int)ReturnCode.Success)
                {
                    rc = true;
                    _dateformat = cfg.DateFormat;
                    _numberformat = cfg.NumberFormat;
                    _timeformat = cfg.TimeFormat;
                    _language = cfg.Language;
                    Tm.TraceInformation(Tm.TraceFm, "_dateformat is {0}", _dateformat);
                    Tm.TraceInformation(Tm.TraceFm, "_numberformat is {0}", _numberformat);
                    Tm.TraceInformation(Tm.TraceFm, "_timeformat is {0}", _timeformat);
                    Tm.TraceInformation(Tm.TraceFm, "_language is {0}", _language);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetFsConfig failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Exchange counterpart of the file system reader; locally it points the context at the
        /// Exchange configuration file first.
        /// </summary>
        private bool LoadPageCfgDataExchange(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                ICapabilityManagerExc manager = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();
                manager.TraceMMC = TraceCallback;

                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);

                    context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile; 
                }

                IExcConfigFile cfg = manager.GetTdpConfig(context);

                // Fields change only on success, so on failure they keep their previous values,
                // empty strings on the first load.
                if (context.Status.RC == (int)ReturnCode.Success)
                {
                    rc = true;
                    _dateformat = cfg.DateFormat;
                    _numberformat = cfg.NumberFormat;
                    _timeformat = cfg.TimeFormat;
                    _language = cfg.Language;
                    Tm.TraceInformation(Tm.TraceFm, "_dateformat is {0}", _dateformat);
                    Tm.TraceInformation(Tm.TraceFm, "_numberformat is {0}", _numberformat);
                    Tm.TraceInformation(Tm.TraceFm, "_timeformat is {0}", _timeformat);
                    Tm.TraceInformation(Tm.TraceFm, "_language is {0}", _language);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetExchangeConfig failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Reads the SQL configuration as name/value items and picks out the four settings by name,
        /// ignoring case.
        /// </summary>
        private bool LoadPageCfgDataSql(Capability.Contracts.Sql.ISqlContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
                Capability.Contracts.Sql.ICapabilityManagerSql manager = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create();

                manager.TraceMMC = TraceCallback;

                if (_isRemoteComputer)
                {
                    context.Credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);

              context.ComputerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                     FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                }
                
                // The items are returned directly while the outcome is read from context.Status
                // below.
                var cfgItems  = manager.GetSqlCfgDataFromCfgFile(context);

                if (context.Status.RC != (int)Dp.Client.DpCommon.ReturnCode.Success)
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetSqlConfig failed RC={0}", context.Status.RC);
                }

                if (context.Status.RC == (int)Dp.Client.DpCommon.ReturnCode.Success)
                {
                    rc = true;
                   
                    // Find returns the first item whose name matches; each lookup expects exactly
                    // that setting to be present in the list.
                    _dateformat = cfgItems.Find(
                        (Capability.Contracts.Sql.ISqlCfgItem cfg) =>
                        {
                            return cfg.ConfigName.Equals(Capability.Contracts.Sql.SqlSettingConstants.DATEFORMAT,
                             StringComparison.InvariantCultureIgnoreCase);
                        }).ConfigValue;

                    _numberformat = cfgItems.Find(
                        (Capability.Contracts.Sql.ISqlCfgItem cfg) =>
                        {
                            return cfg.ConfigName.Equals(Capability.Contracts.Sql.SqlSettingConstants.NUMBERFORMAT,
                             StringComparison.InvariantCultureIgnoreCase);
                        }).ConfigValue;


                    _timeformat = cfgItems.Find(
                        (Capability.Contracts.Sql.ISqlCfgItem cfg) =>
                        {
                            return cfg.ConfigName.Equals("TIMEFORMAT",
                             StringComparison.InvariantCultureIgnoreCase);
                        }).ConfigValue;


                    _language = cfgItems.Find(
                        (Capability.Contracts.Sql.ISqlCfgItem cfg) =>
                        {
                            return cfg.ConfigName.Equals(Capability.Contracts.Sql.SqlSettingConstants.LANGUAGE,
                             StringComparison.InvariantCultureIgnoreCase);
                        }).ConfigValue;


                    Tm.TraceInformation(Tm.TraceFm, "_dateformat is {0}", _dateformat);
                    Tm.TraceInformation(Tm.TraceFm, "_numberformat is {0}", _numberformat);
                    Tm.TraceInformation(Tm.TraceFm, "_timeformat is {0}", _timeformat);
                    Tm.TraceInformation(Tm.TraceFm, "_language is {0}", _language);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetSqlConfig failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Asks the remote node for its three-letter Windows UI language name over PowerShell and
        /// returns "enu" when no answer arrives.
        /// </summary>
        private async Task<string> GetThreeLetterUILanguageName()
        {
            Tm.TraceEnter(Tm.TraceFm);
            string lang = "enu"; // default

            try
            {
                List<string> computers = new List<string>();
                computers.Add(Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(
                    FmPropertySheet.MyComputerScopeNode.NodeInstanceId));
                PSCredential credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(
                    FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
              
                string script = String.Format("Get-FcmMmcPrivateInfo -Name {0}",
                    "PiThreeLetterWindowsUILanguage");

                // Awaited from the button's click handler, so the code after the await runs back
                // on the UI thread and can update errorTextBox.
                var pstuple = await _ps.GetPowerShellResultsAsync(false, 
                    false, false, true, script, computers, credential, 
                    null, null, null);
                var errorRecords = pstuple.Item2;
                // Takes the first output object's string form only when there were no errors and
                // at least one result.
                if (errorRecords.Count == 0 && pstuple.Item1.Count > 0)
                {
                    lang = pstuple.Item1[0].ToString();
                    errorTextBox.Visible = false;
                    Tm.TraceInformation(Tm.TraceFm, "Windows language name:[{0}]", lang);
                }
                else if (errorRecords.Count > 0)
                {
                    errorTextBox.Text = _ps.GetErrorMessage(FmString.Error, errorRecords);
                    errorTextBox.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return lang;
        }

        /// <summary>
        /// Checks the first radio button in the panel whose Tag equals value, compared by
        /// upper-casing both sides, so "3" checks the button tagged "3" whatever the case.
        /// </summary>
        private void SetRadioButton(Panel panel, String value)
        {
            foreach (Control c in panel.Controls)
            {
                if (c is RadioButton && value.ToUpperInvariant().Equals(c.Tag.ToString().ToUpperInvariant()))
                {
                    (c as RadioButton).Checked = true;
                    // Stops at the first match; the group's auto-check clears the other buttons in
                    // the same panel.
                    break;
                }
            }
        }

        /// <summary>
        /// Runs both for the button being checked and for the one being cleared, and stores the
        /// sender's Tag without looking at Checked.
        /// </summary>
        private void DateFormat_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            _dateformat = rb.Tag.ToString();
        }

        /// <summary>
        /// Same pattern as the date handler, writing the Tag into _timeformat.
        /// </summary>
        private void TimeFormat_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            _timeformat = rb.Tag.ToString();
        }

        /// <summary>
        /// Same pattern as the date handler, writing the Tag into _numberformat.
        /// </summary>
        private void NumberFormat_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            _numberformat = rb.Tag.ToString();
        }

        /// <summary>
        /// Starts the regional settings applet on the local machine; the button is disabled for
        /// remote nodes in the constructor.
        /// </summary>
        private void buttonMmcSystemRegionalSettings_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("intl.cpl");
        }

        /// <summary>
        /// Resets the page to the defaults for the node's Windows UI language: it picks the
        /// matching language pack and the default date, time and number formats for that language.
        /// </summary>
        private async void buttonMatchMMCSystemSettings_Click(object sender, EventArgs e)
        {
            String windowsLanguage = String.Empty;
            // Disabled during the remote query so a second click cannot start an overlapping run;
            // it is enabled again at the end.
            buttonMatchMMCSystemSettings.Enabled = false;

            if (_isRemoteComputer)
            {
                windowsLanguage = await GetThreeLetterUILanguageName();
            }
            else
            {
                windowsLanguage = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI();
            }


            // Falls back to the ENU entry, or the first entry, when no installed pack matches the
            // Windows language.
            SelectLanguage(windowsLanguage);
            string dateformat = Dp.Client.DpCommon.GetDefaultDateFormat(windowsLanguage);
            string timeformat = Dp.Client.DpCommon.GetDefaultTimeFormat(windowsLanguage);
            string numberformat = Dp.Client.DpCommon.GetDefaultNumberFormat(windowsLanguage);

            // The default format strings go through the same Tag matching as a load, and the
            // CheckedChanged handlers update the fields that are saved.
            SetRadioButton(panelDateFormat, dateformat);
            SetRadioButton(panelTimeFormat, timeformat);
            SetRadioButton(panelNumberFormat, numberformat);

            buttonMatchMMCSystemSettings.Enabled = true;
        }

        /// <summary>
        /// Selects the combo box entry whose langAbbrev equals the upper-cased language; langAbbrev
        /// is compared as stored, so it must already be upper case to match.
        /// </summary>
        public void SelectLanguage(String language)
        {
            int defaultIndex = 0;
            int selectedIndex = -1;
            string defaultlangabbrev = "ENU";
            for (int i = 0; i < _installedLanguages.Count; i++)
            {
                // Records the index of an ENU entry seen before the loop stops; when the requested
                // language is found first, this value is not used.
                if (defaultlangabbrev.ToUpperInvariant().Equals(_installedLanguages[i].langAbbrev))
                {
                    defaultIndex = i;
                }

                // Example: with [DEU, ENU, FRA] and language "fra", the loop stops at index 2;
                // with "xyz" it finishes with selectedIndex -1 and defaultIndex 1.
                if (language.ToUpperInvariant().Equals(_installedLanguages[i].langAbbrev))
                {
                    selectedIndex = i;
                    break;
                }
            }
            // if there is no selection, select the default
            if (selectedIndex == -1)
            {
                // With no ENU entry either, defaultIndex stays 0 and the first language is chosen.
                selectedIndex = defaultIndex;
            }

            // Because the combo box is bound in _installedLanguages order, this index also
            // identifies the LanguagePack that the save methods read.
            comboBoxLanguage.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Passed to each capability manager as its TraceMMC callback; a message that is not a
        /// string is passed on as null through the as cast.
        /// </summary>
        private void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }


        #endregion methods

    }
}
