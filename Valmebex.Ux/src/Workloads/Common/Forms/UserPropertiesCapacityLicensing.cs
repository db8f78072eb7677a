/*
 * Loads two capacity settings, an interval and a location, for the selected computer's file
 * system, Exchange or SQL workload, shows them in a combo box and a text box, and writes edited
 * values back. On load, and again on activation until a load succeeds, InitializePage builds a
 * workload context with PopulateData, reads the settings through that workload's capability
 * manager in LoadPageCfgData, and copies them into the controls. On apply, IsOkayToContinue
 * validates the controls, which can check for or create the location's folder. It then builds a
 * fresh context, and SavePageCfgData sends it to the writer for that workload. The computer name
 * and credential are filled in by the constructor only for a remote computer and stay null when
 * local; they go into every read, every remote write and every folder check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Sql;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Sql;
using Capability.Manager.Exchange;
using Capability.Manager.FileSystem;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Resources.Messages;
using System.IO;
using System.Management.Automation;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserPropertiesCapacityLicensing : FcmPropertiesUserControl
    {
        /// <summary>
        /// Settings as last read from configuration; both stay empty until a read succeeds, and
        /// PopulateDisplayUpdateUI copies them into the controls.
        /// </summary>
        private string _capacityInfoLocation = string.Empty;
        private string _capacityInfoInterval = string.Empty;
        /// <summary>
        /// While true, SetActive skips loading and IsOkayToContinue skips validation and saving.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Helper that ValidateDirectoryExists uses to test for and create the location's folder;
        /// each call passes _computerName and _psCredential.
        /// </summary>
        private DpCommonRemote _dcr = new DpCommonRemote();
        /// <summary>
        /// Chooses the remote branch in each SavePageCfgData writer, which puts the credential and
        /// computer name on the context instead of the local config file path.
        /// </summary>
        private bool _isRemoteComputer;
        /// <summary>
        /// Null for the local computer; for a remote node they are looked up by the node's instance
        /// id in the constructor.
        /// </summary>
        private string _computerName;
        private PSCredential _psCredential;

        public UserPropertiesCapacityLicensing(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
            // A missing computer node counts as local, so only an existing node that is not the
            // local computer is treated as remote.
            _isRemoteComputer = FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;
            if (_isRemoteComputer) {
                // Only a remote node gets a credential and name; for the local computer both stay
                // null, and those nulls are later assigned to read contexts and passed to the
                // folder helpers.
                _psCredential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        /// <summary>
        /// Apply stays disabled while the page reads and fills its controls; IsInitialized is
        /// cleared first, so the page counts as uninitialized during the read and stays that way if
        /// the read fails, letting SetActive try again.
        /// </summary>
        private void UserPropertiesCapacityLicensing_Load(object sender, EventArgs e)
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            FmPropertyPage.IsInitialized = false;
            FmPropertyPage.IsInitialized = InitializePage();
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Repeats initialization each time the page becomes active until one load succeeds, for
        /// example after the configuration could not be read on the first load.
        /// </summary>
        public override void SetActive()
        {
            if (!_refreshIsInProgress && !FmPropertyPage.IsInitialized)
            {
                FmPropertyPage.IsInitialized = InitializePage();
            }
        }

        /// <summary>
        /// Returns false without touching the controls when the workload type is unsupported.
        /// Otherwise the controls are refreshed even if the read fails, and they then show whatever
        /// the fields held before, which is empty on a first failed load.
        /// </summary>
        private bool InitializePage()
        {
            bool isGood = false;
            TsmData tsmData = PopulateData();
            if (tsmData == null)
            {
                return false;
            }

            isGood = LoadPageCfgData(tsmData);
            PopulateDisplayUpdateUI();

            return isGood;
        }

        /// <summary>
        /// Runs when the sheet applies its changes. A page that never initialized returns true,
        /// because canContinue starts true, so it does not block the sheet. An initialized page is
        /// validated first and saved only if validation passes.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            bool canContinue = true;
            TsmData tsmData;

            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;
                if (!_refreshIsInProgress && FmPropertyPage.IsInitialized)
                {
                    canContinue = ValidateParameters();
                    if (canContinue)
                    {
                        // The save starts from a new context object rather than the one used for
                        // reading; WorkloadType is not set here because SavePageCfgData reads the
                        // workload type from the sheet.
                        tsmData = new TsmData();
                        tsmData.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;
                        switch (FmPropertySheet.WorkloadType)
                        {
                            case DpCommon.WorkloadType.FileSystem:
                                IFsContext fsContext = new FsContext() as IFsContext;
                                tsmData.Context = fsContext;
                                break;

                            case DpCommon.WorkloadType.Exchange:
                                IExcContext excContext = new ExcContext() as IExcContext;
                                tsmData.Context = excContext;
                                break;

                            case DpCommon.WorkloadType.SQL:
                                ISqlContext sqlContext = new SqlContext() as ISqlContext;
                                tsmData.Context = sqlContext;
                                break;
                            default:
                                // An unsupported workload returns false before any save is
                                // attempted.
                                return false;  // Don't bother trying to Undo
                        }

                        canContinue = SavePageCfgData(tsmData);
                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", canContinue);
                    }
                }
                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch (Exception ex)
            {
                // Any exception from validation, the folder prompt or saving is traced and turned
                // into a refusal, and Apply is enabled again.
                Tm.TraceException(Tm.TraceFm, ex);
                canContinue = false;
                FmPropertySheet.ApplyButtonEnabled = true;
            }

            return canContinue;
        }

        private void ExitPage()
        {
        }

        /// <summary>
        /// Given to each capability manager as TraceMMC so that its messages go to the Fm trace; a
        /// message that is not a string is traced as null.
        /// </summary>
        private void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Builds the holder used for reading: the node id, the workload type and an empty context
        /// of the matching kind. Any other workload returns null, which InitializePage treats as a
        /// failed load.
        /// </summary>
        private TsmData PopulateData()
        {
            TsmData tsmData = new TsmData();
            tsmData.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;
            tsmData.WorkloadType = FmPropertySheet.WorkloadType;
            switch (FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    IFsContext fsContext = new FsContext() as IFsContext;
                    tsmData.Context = fsContext;
                    break;

                case DpCommon.WorkloadType.Exchange:
                    IExcContext excContext = new ExcContext() as IExcContext;
                    tsmData.Context = excContext;
                    break;

                case DpCommon.WorkloadType.SQL:
                    ISqlContext sqlContext = new SqlContext() as ISqlContext;
                    tsmData.Context = sqlContext;
                    break;
                default:
                    return null;  // Don't bother trying to Undo
            }

            return tsmData;
        }

        /// <summary>
        /// Reads both settings through the workload's capability manager. Success is judged by the
        /// context's Status.RC after the call, where zero means success. On failure the status
        /// messages are joined with newlines and traced, and the fields keep their previous values.
        /// Credential and computer name are set on every read and are null for the local computer.
        /// </summary>
        private bool LoadPageCfgData(TsmData tsmData)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool isPageSaveOkay = false;
            String infoString = string.Empty;

            switch (FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    IFsContext fsContext = tsmData.Context as IFsContext;
                    ICapabilityManagerFileSystem fsCapMgr = CapabilityManagerFileSystemFactory.Create();
                    fsCapMgr.TraceMMC = TraceCallback;

                    // Get all values from the config file on disk.
                    ((IContext)fsContext).ConfigFile = Files.DpFileSystemCfgFile;
                    fsContext.Credential = _psCredential;
                    fsContext.ComputerName = _computerName;
                    IFsConfigFile fsCfg = fsCapMgr.GetFsConfig(fsContext);
                    // The result is judged from the status left on the context, not from the
                    // returned config object.
                    if (fsContext.Status.RC == 0)
                    {
                        isPageSaveOkay = true;
                        _capacityInfoInterval= fsCfg.CapacityInfoInterval;
                        _capacityInfoLocation= fsCfg.CapacityInfoLocation;
                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoInterval is {0}", _capacityInfoInterval);
                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoLocation is {0}", _capacityInfoLocation);
                    }
                    else
                    {
                        infoString = String.Join("\n", fsContext.Status.Messages);
                        Tm.TraceError(Tm.TraceFm, fsContext.Status.RC, "GetFsConfig failed RC={0}: {1}", fsContext.Status.RC, infoString);
                    }

                    break;
                case DpCommon.WorkloadType.Exchange:
                    IExcContext excContext = tsmData.Context as IExcContext;
                    ICapabilityManagerExc excCapMgr = CapabilityManagerExcFactory.Create();
                    excCapMgr.TraceMMC = TraceCallback;

                    // Get all values from the config file on disk.
                    ((IContext)excContext).ConfigFile = Files.DpExchangeCfgFile;
                    excContext.Credential = _psCredential;
                    excContext.ComputerName = _computerName;
                    IExcConfigFile excCfg = excCapMgr.GetTdpConfig(excContext);
                    if (excContext.Status.RC == 0)
                    {
                        isPageSaveOkay = true;
                        _capacityInfoInterval = excCfg.CapacityInfoInterval;
                        _capacityInfoLocation = excCfg.CapacityInfoLocation;
                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoInterval is {0}", _capacityInfoInterval);
                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoLocation is {0}", _capacityInfoLocation);
                    }
                    else
                    {
                        infoString = String.Join("\n", excContext.Status.Messages);
                        Tm.TraceError(Tm.TraceFm, excContext.Status.RC, "GetExcConfig failed RC={0}: {1}", excContext.Status.RC, infoString);
                    }

                    break;
                case DpCommon.WorkloadType.SQL:
                    ISqlContext sqlContext = tsmData.Context as ISqlContext;
                    ICapabilityManagerSql sqlCapMgr = CapabilityManagerSqlFactory.Create();
                    sqlCapMgr.TraceMMC = TraceCallback;

                    // Get all values from the config file on disk.
                    ((IContext)sqlContext).ConfigFile = Files.DpSqlCfgFile;
                    sqlContext.Credential = _psCredential;
                    sqlContext.ComputerName = _computerName;
                    List<ISqlCfgItem> sqlCfgList = sqlCapMgr.GetSqlCfgDataFromCfgFile(sqlContext);
                    if (sqlContext.Status.RC == 0)
                    {
                        isPageSaveOkay = true;

                        // SQL returns name/value items instead of a config object. Names are
                        // compared with SqlSettingConstants.IsSameValue, items with other names
                        // are ignored, and if a name appears twice the later value wins.
                        foreach (ISqlCfgItem sqlCfgItem in sqlCfgList)
                        {
                            if (SqlSettingConstants.IsSameValue(sqlCfgItem.ConfigName, SqlSettingConstants.CAPACITYINFOINTERVAL))
                            { _capacityInfoInterval = sqlCfgItem.ConfigValue; }
                            else if (SqlSettingConstants.IsSameValue(sqlCfgItem.ConfigName, SqlSettingConstants.CAPACITYINFOLOCATION))
                            { _capacityInfoLocation = sqlCfgItem.ConfigValue; }
                        }

                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoInterval is {0}", _capacityInfoInterval);
                        Tm.TraceInformation(Tm.TraceFm, "_capacityInfoLocation is {0}", _capacityInfoLocation);
                    }
                    else
                    {
                        infoString = String.Join("\n", sqlContext.Status.Messages);
                        Tm.TraceError(Tm.TraceFm, sqlContext.Status.RC, "GetSqlConfig failed RC={0}: {1}", sqlContext.Status.RC, infoString);
                    }
                    break;
            }

            // A workload type outside the three cases falls through the switch and returns false.
            return isPageSaveOkay;
        }

        /// <summary>
        /// Copies the loaded fields into the controls; any exception is traced and swallowed, so a
        /// display failure does not change the result of InitializePage.
        /// </summary>
        public void PopulateDisplayUpdateUI()
        {
            try
            {
                comboBoxCreationInterval.Text = _capacityInfoInterval;
                textBoxCreationLocation.Text = _capacityInfoLocation;
            } 
            catch (Exception ex) 
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns whether the folder exists on the target computer and offers to create it when it
        /// does not. Example: for D:\Cap, if the test reports it missing and the user answers Yes,
        /// the create call gets the folder plus "-Type directory", and true is returned only when
        /// that call's RC is 0. Answering No returns false, which fails validation.
        /// </summary>
        private bool ValidateDirectoryExists(string folder)
        {
            bool exists = false;
            List<string> parameters = new List<string>()
            {
                folder,
            };

            // Only the exists value drives the decision; the status returned here is traced but
            // not otherwise checked.
            IStatus status = _dcr.TestPathCmdlet(out exists, ref parameters, _computerName, _psCredential);
            Tm.TraceInformation(Tm.TraceFm, "Checking if folder '{0}' exists on computer '{1}'. Exists: '{2}' RC: '{3}' Message: '{4}'",
                folder, _computerName, exists, status.RC, status.Messages.ToArray());

            if (!exists)
            {
                var result = MessageHandler.DisplayQuestionYesNo(String.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine));
                if (DialogResult.Yes == result)
                {
                    parameters = new List<string>()
                    {
                        folder,
                        "-Type directory",
                    };

                    status = _dcr.NewItemCmdlet(ref parameters, _computerName, _psCredential);
                    Tm.TraceInformation(Tm.TraceFm, "Creating new folder '{0}' on computer '{1}'. RC: '{2}' Message: '{3}'",
                        folder, _computerName, status.RC, status.Messages.ToArray());
                    if (status.RC == 0)
                    {
                        exists = true;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Passes when the interval is blank or parses as an int, and the location is blank or its
        /// directory part exists or was created. Despite its name, isCapacityIntervalEmpty ends up
        /// meaning the interval is acceptable: "" keeps it true, "7" sets it true and "weekly" sets
        /// it false.
        /// </summary>
        private bool ValidateParameters()
        {
            bool validated = false;

            ErrorHandler errorHandler = new ErrorHandler();

            bool isCapacityIntervalEmpty = string.IsNullOrWhiteSpace(comboBoxCreationInterval.Text);
            bool isCapacityLocationValid = string.IsNullOrWhiteSpace(textBoxCreationLocation.Text);

            if (!isCapacityLocationValid)
            {
                // The location is treated as a file path, so only its parent directory is checked:
                // "C:\Cap\info.csv" checks "C:\Cap". A bare name such as "info.csv" gives an empty
                // directory and a root such as "C:\" gives null; both leave the location invalid.
                string folder = Path.GetDirectoryName(textBoxCreationLocation.Text.Trim());
                if (!string.IsNullOrEmpty(folder))
                {
                    isCapacityLocationValid = ValidateDirectoryExists(folder);
                }
            }            

            // Check if the capacity interval is valid
            if (!isCapacityIntervalEmpty)
            {
                int number = 0;
                if (!int.TryParse(comboBoxCreationInterval.Text, out number))
                {
                   isCapacityIntervalEmpty = false;
                } 
                else 
                {
                   isCapacityIntervalEmpty = true;
                }
            }

            validated = isCapacityIntervalEmpty && isCapacityLocationValid;
            
            return validated;
        }

        /// <summary>
        /// Dispatches on the sheet's workload type and casts the context to match; an unsupported
        /// type saves nothing and returns false.
        /// </summary>
        private bool SavePageCfgData(TsmData tsmData)
        {
            bool isGood = false;

            switch (FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    IFsContext fsContext = tsmData.Context as IFsContext;
                    isGood = SavePageCfgDataFileSystem(fsContext);
                    break;
                case DpCommon.WorkloadType.Exchange:
                    IExcContext excContext = tsmData.Context as IExcContext;
                    isGood = SavePageCfgDataExchange(excContext);
                    break;
                case DpCommon.WorkloadType.SQL:
                    ISqlContext sqlContext = tsmData.Context as ISqlContext;
                    isGood = SavePageCfgDataSql(sqlContext);
                    break;
                default:
                    isGood = false;  // Don't bother trying to Undo
                    break;
            }

            return isGood;
        }

        /// <summary>
        /// Writes both control values into a new FsConfigFile. An empty value is written as two
        /// double-quote characters; whitespace-only text is not empty and is written unchanged.
        /// Success is the RC of the status that SetFsConfig returns, and an exception is traced and
        /// counts as failure.
        /// </summary>
        private bool SavePageCfgDataFileSystem(IFsContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool isGood = false;
            try
            {
                FsConfigFile fsCfg = new FsConfigFile();
                fsCfg.CapacityInfoInterval = comboBoxCreationInterval.Text;
                if (String.IsNullOrEmpty(fsCfg.CapacityInfoInterval))
                {
                    fsCfg.CapacityInfoInterval = "\"\"";
                }

                fsCfg.CapacityInfoLocation = textBoxCreationLocation.Text;
                if (String.IsNullOrEmpty(fsCfg.CapacityInfoLocation))
                {
                    fsCfg.CapacityInfoLocation = "\"\"";
                }

                context.CfgFile = fsCfg;
                ICapabilityManagerFileSystem fsCapMgr = CapabilityManagerFileSystemFactory.Create();
                fsCapMgr.TraceMMC = TraceCallback;

                // Only allow remote for TDP Config, but not CFG.
                if (_isRemoteComputer)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                {
                    ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;    // Used by local SetFsConfig
                }

                IFsStatus status = fsCapMgr.SetFsConfig(context);
                if (status.RC == 0)
                {
                    isGood = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetFsConfig failsed RC={0}", status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return isGood;
        }

        /// <summary>
        /// Follows the same steps as the file system writer, including the quote substitution for
        /// empty values, but SetTdpConfig's outcome is read from context.Status.RC after the call
        /// instead of from a return value.
        /// </summary>
        private bool SavePageCfgDataExchange(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool isGood = false;

            try
            {
                IExcConfigFile excCfg = new ExcConfigFile();

                excCfg.CapacityInfoInterval = comboBoxCreationInterval.Text;
                if (String.IsNullOrEmpty(excCfg.CapacityInfoInterval))
                { excCfg.CapacityInfoInterval = "\"\""; }

                excCfg.CapacityInfoLocation = textBoxCreationLocation.Text;
                if (String.IsNullOrEmpty(excCfg.CapacityInfoLocation))
                { excCfg.CapacityInfoLocation = "\"\""; }
                
                ICapabilityManagerExc excCapMgr = CapabilityManagerExcFactory.Create();
                excCapMgr.TraceMMC = TraceCallback;

                // Only allow remote for TDP Config, but not CFG.
                if (_isRemoteComputer)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                {
                    ((IContext)context).ConfigFile = Files.DpExchangeCfgFile;
                }

                excCapMgr.SetTdpConfig(context, excCfg);
                if (context.Status.RC == 0)
                {
                    isGood = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetTdpConfig failsed RC={0}", context.Status.RC);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return isGood;
        }

        /// <summary>
        /// Sends both settings as named items in CfgOptionList. Unlike the other two writers, it
        /// passes empty values unchanged. Success is the integer RC that SetSqlCfgDataToCfgFile
        /// returns, and an exception is traced and counts as failure.
        /// </summary>
        private bool SavePageCfgDataSql(ISqlContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool isGood = false;

            try
            {
                // for SQL we don't use an ISQLCfgFile
                // we just use a list of config items and save those
                List<ISqlCfgItem> cfgItems = new List<ISqlCfgItem>();
                cfgItems.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.CAPACITYINFOINTERVAL, ConfigValue = comboBoxCreationInterval.Text });
                cfgItems.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.CAPACITYINFOLOCATION, ConfigValue = textBoxCreationLocation.Text});
                context.CfgOptionList = cfgItems;

                ICapabilityManagerSql sqlCapMgr = CapabilityManagerSqlFactory.Create();
                sqlCapMgr.TraceMMC = TraceCallback;

                // Only allow remote for TDP Config, but not CFG.
                if (_isRemoteComputer)
                {
                    context.Credential = _psCredential;
                    context.ComputerName = _computerName;
                }
                else
                {
                    ((IContext)context).ConfigFile = Files.DpSqlCfgFile;  
                }

                Int32 rc = sqlCapMgr.SetSqlCfgDataToCfgFile(context);
                if (rc == 0)
                {
                    isGood = true;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "SetTdpConfig failsed RC={0}", rc);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return isGood;
        }

        /// <summary>
        /// Fills the location box from a folder picker. With no computer name it uses the Windows
        /// folder dialog; otherwise it uses FormPSFolderBrowser. Cancelling leaves the text
        /// unchanged. The chosen folder itself becomes the location, so ValidateParameters later
        /// checks its parent: picking C:\Cap checks C:\.
        /// </summary>
        private void buttonCreationLocation_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_computerName))
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                OpenFileDialog openFileDialog = new OpenFileDialog();
                DialogResult result = folderBrowserDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The file dialog is never shown; it only passes the selected path on to the
                    // text box.
                    openFileDialog.FileName = folderBrowserDialog.SelectedPath;
                    textBoxCreationLocation.Text = openFileDialog.FileName;
                }
            }
            else
            {
                FormPSFolderBrowser folderBrowser = new FormPSFolderBrowser();
                FormPSFileBrowser fileBrowser = new FormPSFileBrowser();
                // Only the file browser receives the remote computer and credential; it is never
                // shown and only passes the path picked in folderBrowser on to the text box.
                fileBrowser.Computer = _computerName;
                fileBrowser.Credential = _psCredential;

                if (folderBrowser.ShowDialog() == DialogResult.OK)
                {
                    fileBrowser.FileName = folderBrowser.SelectedPath;
                    textBoxCreationLocation.Text = fileBrowser.FileName;
                }
            }
        }
    }
}
