/*
 * Exposes a PowerShell cmdlet, Get-FcmMmcPrivateInfo, whose mandatory Name picks one of many
 * operations and whose optional Parameters hashtable carries string arguments under fixed keys.
 * ProcessRecord runs one large switch on Name: many branches build a client-side manager or helper
 * object and write it, or one of its collections, to the pipeline, while others change
 * configuration files, services, scheduler files or trace settings. Wizard validation, wizard
 * configuration, logging retention and trace settings are handed to private handlers that read the
 * same hashtable. Exceptions reaching ProcessRecord become error records, but several branches and
 * both wizard handlers catch their own exceptions and pass them to Tm.TraceException, so the
 * caller sees no error. A nested serialization binder limits which types may be rebuilt from the
 * base64 payload of the property-settings branch.
 */
namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.Reflection;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Globalization;
    using CapCommon = Capability.Contracts.Common;
    using CapSql = Capability.Contracts.Sql;
    using fs = Capability.Implementations.FileSystem;
    using mmc = Capability.Implementations.Mmc;
    using DpClient = Dp.Client;
    using DpComm = Dp.Common;
    using Valmebex.Common;
    using static Valmebex.Common.Constants;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.ManagedCapacity;
    using Valmebex.Model;
    using Valmebex.Resources.Messages;
    using Valmebex.Scheduler;
    using Valmebex.Vss;
    using Valmebex.Wmi;

    using fm.PowerShellSupport;

    /// <summary>
    /// Gets IBM Taltavel Storage Manager for Copy Data Management Microsoft Management Console data
    /// </summary>
    [System.Management.Automation.CmdletAttribute("Get", "FcmMmcPrivateInfo")]
    public class GetFcmMmcPrivateInfo : IBM.Taltavel.TSM.Cmdlets.FileSystem.MMCBaseCmdlet
    {  
        /// <summary>
        /// Gets/sets the function that was called
        /// </summary>
        [System.Management.Automation.ValidateNotNullOrEmptyAttribute]
        [System.Management.Automation.ParameterAttribute(Position = 0, Mandatory = true)]
        public string Name
        {
            // Name is compared with each case label of the switch in ProcessRecord by an ordinary
            // case-sensitive string comparison, so 'pisqlservermanager' matches nothing. A value
            // that matches no label writes no output and raises no error, which makes a misspelt
            // name look like an empty result.
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the parameters associated with the function
        /// </summary>
        [System.Management.Automation.ValidateNotNull]
        [System.Management.Automation.Parameter(Position = 1, Mandatory = false)]
        public System.Collections.Hashtable Parameters
        {
            // Parameters is optional, yet nearly every branch other than the plain getters indexes
            // it directly; if it is omitted, the indexer call throws a NullReferenceException that
            // ends the branch, and where no local catch exists ProcessRecord turns it into an
            // error record. Values are read with 'as string', so a non-string value stored under a
            // key is seen as null.
            get;
            set;
        }
    
        /// <summary>
        /// Processes the request 
        /// </summary>
        protected async override void ProcessRecord()
        {
            // Used as the error identifier of every ErrorRecord this method writes, both from the
            // outer catch and from the system-information command branch.
            string myFunctionName = "GetFcmMmcPrivateInfo";

            try
            {
                // The base cmdlet's ProcessRecord runs before any branch; an exception from it
                // skips the whole switch and is reported in the same way as a branch failure.
                base.ProcessRecord();

                // Name is mandatory and validated as non-empty, so this test only matters when the
                // property is set directly instead of through parameter binding.
                if (this.Name != null)
                {
  #pragma warning disable 0162
                    // Each case has its own braces so the same local names, such as workload,
                    // fileName or dpVssDiagnostics, can be reused in several cases without
                    // clashing.
                    switch (this.Name)
                    {
                        case "PiComputerDetails":
                            {
                                // GetComputerDetails catches everything itself and returns a
                                // partly filled object when a section fails, so this branch does
                                // not reach the outer catch through that call.
                                ComputerDetails computerDetails = this.GetComputerDetails();
                                // Passing false writes the object as one pipeline item; branches
                                // that pass true let PowerShell enumerate a collection so each
                                // element arrives as its own item, while a non-enumerable object
                                // is still written once.
                                base.WriteObject(computerDetails, false);
                                break;
                            }

                        case "PiWizardTask":
                            {
                                // The wizard handler writes its own output and swallows its own
                                // exceptions, so a failing validation step produces neither output
                                // nor an error record here.
                                this.HandleWizardTask();
                                break;
                            }

                        case "PiGetTracingConfiguration":
                            {
                                // Reading the trace configuration needs only construction; the
                                // matching write path is HandleSetTracingConfigurationAction,
                                // which ends by calling SetTraceProps on a separate TraceSettings
                                // instance.
                                DpClient.TraceSettings tracingConfig = new DpClient.TraceSettings();
                                base.WriteObject(tracingConfig, true);
                                break;
                            }

                        case "PiSetTracingConfiguration":
                            {
                                // This handler has no catch of its own, so an unknown workload or
                                // mode name, or a failing option-file change, reaches the outer
                                // catch as an error record.
                                this.HandleSetTracingConfigurationAction();
                                break;
                            }

                        case "PiGetMmcLoggingConfiguration":
                            {
                                // ActivityHistory is written as constructed; its retention
                                // settings are changed through the PiSetMmcLoggingConfiguration
                                // branch, which writes no output.
                                ActivityHistory activityHistory = new ActivityHistory();
                                base.WriteObject(activityHistory, false);
                                break;
                            }

                        case "PiSetMmcLoggingConfiguration":
                            {
                                // Writes nothing on success; a caller only sees a result from this
                                // branch when a conversion or folder creation fails and the outer
                                // catch writes an error record.
                                this.HandleSetMmcLoggingConfigurationAction();
                                break;
                            }

                        case "PiWizardConfigurationAction":
                            {
                                // Output and error handling mirror PiWizardTask: the handler
                                // writes the task and then its issues, and swallows its own
                                // exceptions.
                                this.HandleWizardConfigurationAction();
                                break;
                            }

                        case "PiOemLayer":
                            {
                                // The OEM layer object is written with enumeration on, so if the
                                // type is enumerable its elements, not the object, reach the
                                // pipeline.
                                DpClient.OemLayer oemLayer = new DpClient.OemLayer();
                                base.WriteObject(oemLayer, true);
                                break;
                            }

                        case "PiCheckLicense":
                            {
                                DpClient.OemLayer oemLayer = new DpClient.OemLayer();
                                // Both values come from Parameters; a missing key yields null,
                                // which is passed unchanged to CheckLicenseAsync.
                                string fromLicFile = this.Parameters["PiParamLicenseFile"] as string;
                                string fromLicFileHash = this.Parameters["PiParamHash"] as string;
                                // The license comparison is awaited and its Boolean result written
                                // as one item once the returned task completes.
                                bool isLicenseMatch = await oemLayer.CheckLicenseAsync(fromLicFile, fromLicFileHash);
                                base.WriteObject(isLicenseMatch, false);
                                break;
                            }

                        case "PiSqlServerManager":
                            {
                                DpClient.SqlServerManager sqlServerManager = new DpClient.SqlServerManager();
                                base.WriteObject(sqlServerManager, false);
                                // The manager goes out first as one object, then its
                                // ServerInstances collection is enumerated so each instance
                                // follows as a separate item; a caller must expect this order. The
                                // DpSql, DpExchange, DpFs and VssRequestor manager branches follow
                                // the same pattern with LanguagePacks.
                                base.WriteObject(sqlServerManager.ServerInstances, true);
                                break;
                            }

                        case "PiDpSqlServerManager":
                            {
                                DpClient.DpSqlServerManager dpSqlServerManager = new DpClient.DpSqlServerManager();
                                base.WriteObject(dpSqlServerManager, false);
                                base.WriteObject(dpSqlServerManager.LanguagePacks, true);
                                break;
                            }

                        case "PiDpSqlServerManagerHelper":
                            {
                                DpClient.DpSqlServerManagerHelper dpSqlServerManagerHelper = new DpClient.DpSqlServerManagerHelper();
                                // SerializeConfigurationStatus is called before the helper is
                                // written; the Exchange and file-system helper branches below use
                                // the same order of call then write.
                                dpSqlServerManagerHelper.SerializeConfigurationStatus();
                                base.WriteObject(dpSqlServerManagerHelper, false);
                                break;
                            }

                        case "PiExchangeManager":
                            {
                                // The whole Exchange manager is written as one object, unlike the
                                // next branch, which writes only its ExchangeInstances value.
                                DpClient.ExchangeManager excManager = new DpClient.ExchangeManager();
                                base.WriteObject(excManager, false);
                                break;
                            }

                        case "PiExcServerInstanceInfo":
                            {
                                DpClient.ExchangeManager excManager = new DpClient.ExchangeManager();
                                // Only the ExchangeInstances value is written, as one object, so
                                // the caller receives the nested ExcServerInstanceInfo type rather
                                // than the manager.
                                DpClient.ExchangeManager.ExcServerInstanceInfo serverInstanceInfo = excManager.ExchangeInstances;
                                base.WriteObject(serverInstanceInfo, false);
                                break;
                            }

                        case "PiDpExchangeManager":
                            {
                                DpClient.DpExchangeManager dpExcManager = new DpClient.DpExchangeManager();
                                base.WriteObject(dpExcManager, false);
                                base.WriteObject(dpExcManager.LanguagePacks, true);
                                break;
                            }

                        case "PiDpExchangeManagerHelper":
                            {
                                DpClient.DpExchangeManagerHelper dpExcManagerHelper = new DpClient.DpExchangeManagerHelper();
                                dpExcManagerHelper.SerializeConfigurationStatus();
                                base.WriteObject(dpExcManagerHelper, false);
                                break;
                            }

                        case "PiFsManager":
                            {
                                // The file-system manager is written alone; the DpFs branch below
                                // adds its language packs as separate items after the manager.
                                DpClient.FsManager fsManager = new DpClient.FsManager();
                                base.WriteObject(fsManager, false);
                                break;
                            }

                        case "PiDpFsManager":
                            {
                                DpClient.DpFsManager dpFsManager = new DpClient.DpFsManager();
                                base.WriteObject(dpFsManager, false);
                                base.WriteObject(dpFsManager.LanguagePacks, true);
                                break;
                            }

                        case "PiDpFsManagerHelper":
                            {
                                DpClient.DpFsManagerHelper dpFsManagerHelper = new DpClient.DpFsManagerHelper();
                                dpFsManagerHelper.SerializeConfigurationStatus();
                                base.WriteObject(dpFsManagerHelper, false);
                                break;
                            }

                        case "PiVssRequestorManager":
                            {
                                // Like the other Dp managers, the VSS requestor manager is
                                // followed by each of its language packs as separate pipeline
                                // items.
                                DpClient.VssRequestorManager vssRequestorManager = new DpClient.VssRequestorManager();
                                base.WriteObject(vssRequestorManager, false);
                                base.WriteObject(vssRequestorManager.LanguagePacks, true);
                                break;
                            }

                        case "PiLogAndTrace":
                            {
                                // PiParamNodeType selects which node DpTracesAndLogsCommon works
                                // for; Refresh is called before DpFileItems is read, and each file
                                // item is written separately. The same key and class also back the
                                // PiDeleteFile branch.
                                string nodeType = this.Parameters["PiParamNodeType"] as string;
                                DpClient.DpTracesAndLogsCommon dpLog = new DpClient.DpTracesAndLogsCommon(nodeType);
                                dpLog.Refresh();
                                base.WriteObject(dpLog.DpFileItems, true);
                                break;
                            }

                        case "PiDiagnosticsGetFiles":
                            {
                                // The existing diagnostic files are listed without a workload,
                                // using the parameterless DpProblemDetermination, and written one
                                // file info per item.
                                DpClient.DpProblemDetermination dpProblemDetermination = new DpClient.DpProblemDetermination();
                                List<DpClient.DiagnosticFileInfo> diagnosticFiles = dpProblemDetermination.GetFiles();
                                base.WriteObject(diagnosticFiles, true);
                                break;
                            }

                        case "PiDiagnosticsGenerateFiles":
                            {
                                // This branch catches its own exceptions: a bad workload name, an
                                // unparsable flag or a failure while generating files is passed to
                                // Tm.TraceException and nothing is written, with no error record.
                                try
                                {
                                    string workload = this.Parameters["PiParamWorkload"] as string;
                                    string removeOldFiles = this.Parameters["PiParamRemoveOldFiles"] as string;
                                    DpClient.DpCommon.WorkloadType workloadType;
                                    // Parsing ignores case, so 'sql' and 'SQL' both select
                                    // WorkloadType.SQL; an unknown or null name throws and lands
                                    // in the local catch before any files are generated.
                                    workloadType = (DpClient.DpCommon.WorkloadType)Enum.Parse(typeof(DpClient.DpCommon.WorkloadType), workload, true);
                                    // Convert.ToBoolean on a string accepts 'True' or 'False' in
                                    // any case and returns false for null; any other text throws
                                    // FormatException, caught locally.
                                    bool removeOldFilesBool = Convert.ToBoolean(removeOldFiles);
                                    DpClient.DpProblemDetermination dpProblemDetermination = new DpClient.DpProblemDetermination(workloadType);
                                    dpProblemDetermination.GenerateFiles(removeOldFilesBool);

                                    // After the generic files, workload-specific event logs are
                                    // saved; for SQL the instance name from PiParamSqlInstanceName
                                    // also selects a SQL log file to save. Any other workload
                                    // value saves nothing extra but still writes the list.
                                    switch (workloadType)
                                    {
                                        case DpClient.DpCommon.WorkloadType.Exchange:
                                            DpClient.DpProblemDetermination.SaveEventlogExc();
                                            break;

                                        case DpClient.DpCommon.WorkloadType.SQL:
                                            DpClient.DpProblemDetermination.SaveEventlogSql();
                                            string instName = this.Parameters["PiParamSqlInstanceName"] as string;
                                            DpClient.DpProblemDetermination.SaveSqlLogFile(instName);
                                            break;

                                        case DpClient.DpCommon.WorkloadType.FileSystem:
                                            DpClient.DpProblemDetermination.SaveEventlogFs();
                                            break;
                                    }

                                    // Written only when every earlier step succeeded; the list is
                                    // enumerated so each element is its own pipeline item.
                                    base.WriteObject(dpProblemDetermination.DiagnosticFileInfoList, true);
                                }
                                catch (System.Exception ex)
                                {
                                    Tm.TraceException(Tm.TraceFm, ex);
                                }

                                break;
                            }

                        case "PiDiagnosticsRemoveFiles":
                            {
                                try
                                {
                                    // PiParamFilesToRemove is a comma-separated list, e.g.
                                    // 'a.txt,b.txt' becomes two names; empty entries from doubled
                                    // commas are kept and passed on. A missing key makes Split
                                    // throw, which the local catch swallows.
                                    string filesToRemove = this.Parameters["PiParamFilesToRemove"] as string;
                                    char[] separators = {','};
                                    string[] files = filesToRemove.Split(separators);
                                    DpClient.DpProblemDetermination.RemoveFiles(files);
                                }
                                catch (System.Exception ex)
                                {
                                    Tm.TraceException(Tm.TraceFm, ex);
                                }

                                break;
                            }

                        case "PiGetProblemDeterminationFolder":
                            {
                                // The folder is created when missing so the caller can use the
                                // returned path straight away; a null or empty value skips
                                // creation and is written as it is.
                                string folder = Folders.FmSnapinProblemDeterminationFolder;
                                if (String.IsNullOrEmpty(folder) == false)
                                {
                                    if (System.IO.Directory.Exists(folder) == false)
                                    {
                                        System.IO.Directory.CreateDirectory(folder);
                                    }
                                }

                                base.WriteObject(folder, false);
                                break;
                            }

                        case "PiDiagnosticsProcessCustomDiagnosticScript":
                            {
                                DpClient.DpProblemDetermination dpProblemDetermination = new DpClient.DpProblemDetermination();
                                // Nothing is written for this branch; only an exception, through
                                // the outer catch, tells the caller that processing the custom
                                // script failed.
                                dpProblemDetermination.ProcessCustomDiagnosticScript();
                                break;
                            }

                        case "PiGetAndSaveSqlDbInfo":
                            {
                                // Any exception in this branch is swallowed by the local catch, so
                                // callers receive no output whether the database information was
                                // saved or not.
                                try
                                {
                                    DpClient.DpProblemDetermination dpProblemDetermination = new DpClient.DpProblemDetermination();
                                    string instName = this.Parameters["PiParamSqlInstanceName"] as string;
                                    string dbName = this.Parameters["PiParamSqlDatabaseName"] as string;
                                    dpProblemDetermination.GetAndSaveSqlDbInfo(instName, dbName);
                                }
                                catch (System.Exception ex)
                                {
                                    Tm.TraceException(Tm.TraceFm, ex);
                                }

                                break;
                            }

                        case "PiIbmVss":
                            {
                                Ibm.Vss.IbmVss ibmVss = new Ibm.Vss.IbmVss();
                                base.WriteObject(ibmVss, false);
                                break;
                            }

                        case "PiIbmXivVss":
                            {
                                // Each VSS provider wrapper in these two branches is written as
                                // one object directly after construction.
                                Ibm.Vss.IbmXivVss ibmXivVss = new Ibm.Vss.IbmXivVss();
                                base.WriteObject(ibmXivVss, false);
                                break;
                            }

                        case "PiRemoveConfig":
                            {
                                string workload = this.Parameters["PiParamWorkload"] as string;
                                string fileName = this.Parameters["PiParamConfigFile"] as string;
                                string configItem = this.Parameters["PiParamConfigItem"] as string;
                                // Both the workload and the item list must be present; without
                                // either, nothing is removed and no error is raised. The file name
                                // is optional and defaults per workload below.
                                if (workload != null && configItem != null)
                                {
                                    // remove config item from given config file
                                    string[] configItems = configItem.Split(new char[] { ',', ';', ' ', '|' });
                                    // The item text is split on comma, semicolon, space and pipe,
                                    // so 'A,B C|D' yields four names; consecutive separators
                                    // produce empty names that are also passed on. Workload values
                                    // other than the three labels below remove nothing.
                                    switch (workload)
                                    {
                                        case "DpSql":
                                            if (fileName == null)
                                            {
                                                // The DpSql and DpExchange paths differ only in
                                                // their default file; each name is removed with
                                                // DpCommon.RemoveOption, one call per item.
                                                fileName = Files.DpSqlCfgFile;
                                            }

                                            foreach (string item in configItems)
                                            {
                                                DpClient.DpCommon.RemoveOption(fileName, item);
                                            }

                                            break;

                                        case "DpExchange":
                                            if (fileName == null)
                                            {
                                                fileName = Files.DpExchangeCfgFile;
                                            }

                                            foreach (string item in configItems)
                                            {
                                                DpClient.DpCommon.RemoveOption(fileName, item);
                                            }

                                            break;

                                        case "FcmFs":
                                            if (fileName == null)
                                            {
                                                // The file-system workload defaults to
                                                // Files.FsConfigFile and clears each item with
                                                // FsConfigFileUtils.ResetConfig instead of
                                                // DpCommon.RemoveOption.
                                                fileName = Files.FsConfigFile;
                                            }

                                            DpClient.FsConfigFileUtils fsConfigurator = new DpClient.FsConfigFileUtils();
                                            foreach (string item in configItems)
                                            {
                                                fsConfigurator.ResetConfig(fileName, item);
                                            }

                                            break;
                                    }
                                }

                                break;
                            }

                        case "PiTsmLanguagePack":
                            {
                                string workload = this.Parameters["PiParamWorkload"] as string;
                                // Without a workload name nothing is written; otherwise each
                                // language pack in the returned list is written separately.
                                if (workload != null)
                                {
                                    DpClient.DpCommon dpCommon = new DpClient.DpCommon();
                                    List<DpClient.DpCommon.LanguagePack> languagePacks = dpCommon.GetTsmLanguagePacksEx(workload);
                                    base.WriteObject(languagePacks, true);
                                }

                                break;
                            }

                        case "PiThreeLetterWindowsUILanguage":
                            {
                                string threeLetterWindowsLanguageName = I18N.GetThreeLetterWindowsLanguageNameForUI();
                                base.WriteObject(threeLetterWindowsLanguageName);
                                break;
                            }

                        case "PiGetTsmServices":
                            {
                                string tsmServiceTypeReq = this.Parameters["PiRequestedServiceType"] as string;
                                // Enum.Parse here is case-sensitive, unlike the workload parses
                                // elsewhere in this cmdlet; a wrong-case, unknown or missing
                                // PiRequestedServiceType throws and becomes an error record.
                                TsmServiceType tsmServiceType = (TsmServiceType)Enum.Parse(typeof(TsmServiceType), tsmServiceTypeReq);
                                List<TsmServiceInfo> tsmServices = TsmServiceUtils.GetTsmServices(tsmServiceType);
                                base.WriteObject(tsmServices, true);
                                break;
                            }

                        case "PiRemoveBaService":
                            {
                                DpClient.WizardConfigurationActions dpWizardActions = new DpClient.WizardConfigurationActions();
                                string serviceName = this.Parameters["PiParamServiceName"] as string;
                                // The string returned by RemoveBaService is written unchanged for
                                // the caller to interpret.
                                string result = dpWizardActions.RemoveBaService(serviceName);
                                base.WriteObject(result, false);
                                break;
                            }

                        case "PiServiceManager":
                            {
                                string serviceTypeReq = this.Parameters["PiRequestedServiceType"] as string;
                                string serviceAction = this.Parameters["PiServiceAction"] as string;
                                DpClient.ServiceManager serviceMan = new DpClient.ServiceManager();
                                DpClient.ServiceManagerSqlWriter sqlWriterService = new DpClient.ServiceManagerSqlWriter();
                                // The base ServiceManager is the fallback and 'Cad', 'Agent' or
                                // 'SqlWriter', in any case, replace it; the three checks are
                                // separate ifs but the values are distinct, so at most one
                                // applies. A missing service type makes Equals throw on null,
                                // reported by the outer catch.
                                if (serviceTypeReq.Equals("Cad", StringComparison.OrdinalIgnoreCase))
                                {
                                    serviceMan = new DpClient.ServiceManagerCAD(null);
                                }

                                if (serviceTypeReq.Equals("Agent", StringComparison.OrdinalIgnoreCase))
                                {
                                    serviceMan = new DpClient.ServiceManagerAgent(null);
                                }

                                if (serviceTypeReq.Equals("SqlWriter", StringComparison.OrdinalIgnoreCase))
                                {
                                    serviceMan = new DpClient.ServiceManagerSqlWriter();
                                }

                                // With no action the branch only describes the service: for
                                // SqlWriter the separately created sqlWriterService is written,
                                // otherwise the chosen manager.
                                if (string.IsNullOrEmpty(serviceAction))
                                {
                                    if (serviceTypeReq.Equals("SqlWriter", StringComparison.OrdinalIgnoreCase))
                                    {
                                        base.WriteObject(sqlWriterService, false);
                                    }
                                    else
                                    {
                                        base.WriteObject(serviceMan, false);
                                    }
                                }
                                else if (serviceAction.Equals("Start", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Start, Stop and Restart, matched in any case, write the
                                    // manager's return value with enumeration on; ReStart is
                                    // always called with false.
                                    base.WriteObject(serviceMan.Start(), true);
                                }
                                else if (serviceAction.Equals("Stop", StringComparison.OrdinalIgnoreCase))
                                {
                                    base.WriteObject(serviceMan.Stop(), true);
                                }
                                else if (serviceAction.Equals("Restart", StringComparison.OrdinalIgnoreCase))
                                {
                                    base.WriteObject(serviceMan.ReStart(false), true);
                                }
                                else if (serviceAction.Equals("SetAutomatic", StringComparison.OrdinalIgnoreCase) && serviceTypeReq.Equals("SqlWriter", StringComparison.OrdinalIgnoreCase))
                                {
                                    // SetAutomatic applies only to the SqlWriter type and uses a
                                    // fresh ServiceManagerSqlWriter. The start type is set to 2,
                                    // re-read through Refresh and compared with the same value 2,
                                    // so the Boolean written reports whether the change is visible
                                    // after reloading. Any other action, or SetAutomatic for
                                    // another type, writes nothing.
                                    DpClient.ServiceManagerSqlWriter sqlWriter = new DpClient.ServiceManagerSqlWriter();
                                    sqlWriter.SetServiceStartType(2);
                                    sqlWriter.Refresh();
                                    bool isAutomatic = ((uint)2 == sqlWriter.StartType);
                                    base.WriteObject(isAutomatic, false);
                                }

                                break;
                            }

                        case "PiTsmNodeNameInformation":
                            {
                                // Values from several configuration and option files are gathered
                                // into one node-name object, which is written as a single item.
                                DpClient.TsmNodeNameInformation tsmNodeNameInformation = new DpClient.TsmNodeNameInformation();
                                DpClient.DpCommon dpCommon = new DpClient.DpCommon();

                                // Node names for SQL, Exchange, file system and VSS requestor come
                                // from DpCommon.GetTsmNodeName per application type, while the
                                // remaining values are single options read directly from named
                                // files.
                                tsmNodeNameInformation.DpSqlNodeName = dpCommon.GetTsmNodeName(DpClient.DpCommon.DpAppType.Sql);
                                tsmNodeNameInformation.DpExcNodeName = dpCommon.GetTsmNodeName(DpClient.DpCommon.DpAppType.Exchange);
                                tsmNodeNameInformation.DpExcCommonNode = DpClient.DpCommon.GetOption(Files.DpExchangeCfgFile, "DAGNODe");
                                tsmNodeNameInformation.DpFsNodeName = dpCommon.GetTsmNodeName(DpClient.DpCommon.DpAppType.FileSystem);
                                tsmNodeNameInformation.VssNodeName = dpCommon.GetTsmNodeName(DpClient.DpCommon.DpAppType.VssRequestor);
                                tsmNodeNameInformation.AlwaysOnNodeName = DpClient.DpCommon.GetOption(Files.DpSqlCfgFile, "ALWAYSONNode");
                                tsmNodeNameInformation.DpExcPasswordAccess = DpClient.DpCommon.GetOption(Files.DpExchangeOptFile, "PASSWORDAccess");
                                tsmNodeNameInformation.DpSqlPasswordAccess = DpClient.DpCommon.GetOption(Files.DpSqlOptFile, "PASSWORDAccess");
                                tsmNodeNameInformation.DpFsPasswordAccess = DpClient.DpCommon.GetOption(Files.DpFileSystemOptFile, "PASSWORDAccess");
                                tsmNodeNameInformation.VeBackupNodeName = DpClient.DpCommon.GetOption(Files.DpSqlCfgFile, CapSql.SqlSettingConstants.VEBACKUPNODENAME);
                                // VeBackupNodeName is taken from the SQL configuration file first;
                                // only when that value is null, empty or whitespace is the
                                // Exchange configuration file consulted, so a SQL value always
                                // wins.
                                if (string.IsNullOrEmpty(tsmNodeNameInformation.VeBackupNodeName) || string.IsNullOrWhiteSpace(tsmNodeNameInformation.VeBackupNodeName))
                                {
                                    tsmNodeNameInformation.VeBackupNodeName = DpClient.DpCommon.GetOption(Files.DpExchangeCfgFile, CapSql.SqlSettingConstants.VEBACKUPNODENAME);
                                }

                                base.WriteObject(tsmNodeNameInformation, false);
                                break;
                            }

                        case "PiGetVssBinding":
                            {
                                string fileName = string.Empty;
                                string workload = this.Parameters["PiParamWorkload"] as string;

                                // The optional file-name key starts with lower-case 'p' unlike
                                // most keys; Contains and the indexer use the hashtable's own
                                // comparer, so whether 'PiParamFileName' also matches depends on
                                // how the caller built the table. When absent or empty, each
                                // workload's default configuration file is used.
                                if (this.Parameters.Contains("piParamFileName"))
                                {
                                    fileName = this.Parameters["piParamFileName"] as string;
                                }

                                DpClient.DpCommon.WorkloadType workloadType;
                                // TryParse ignores case; an unknown or null workload ends the
                                // branch with no output and no error.
                                if (Enum.TryParse<DpClient.DpCommon.WorkloadType>(workload, true, out workloadType) == false)
                                {
                                    break;
                                }

                                if (workloadType == DpClient.DpCommon.WorkloadType.Exchange)
                                {
                                    // Exchange and SQL read their VSS bindings through
                                    // DpCommon.GetVSSPolicy and write each binding info as its own
                                    // item.
                                    List<CapCommon.ITsmFcmVssBindingInfo> vssBindingList = DpClient.DpCommon.GetVSSPolicy(string.IsNullOrEmpty(fileName) ? Files.DpExchangeCfgFile : fileName);
                                    base.WriteObject(vssBindingList, true);
                                }
                                else if (workloadType == DpClient.DpCommon.WorkloadType.SQL)
                                {
                                    List<CapCommon.ITsmFcmVssBindingInfo> vssBindingList = DpClient.DpCommon.GetVSSPolicy(string.IsNullOrEmpty(fileName) ? Files.DpSqlCfgFile : fileName);
                                    base.WriteObject(vssBindingList, true);
                                }
                                else if (workloadType == DpClient.DpCommon.WorkloadType.FileSystem)
                                {
                                    DpClient.FsConfigFileUtils utils = new DpClient.FsConfigFileUtils();
                                    // The file-system workload loads its configuration through
                                    // FsConfigFileUtils.Load; a null result or a null
                                    // VssPolicyList ends the branch with nothing written.
                                    fs.FsConfigFile fsConfigFile = utils.Load(string.IsNullOrEmpty(fileName) ? Files.DpFileSystemCfgFile : fileName);
                                    if (fsConfigFile == null || fsConfigFile.VssPolicyList == null)
                                    {
                                        break;
                                    }

                                    base.WriteObject(fsConfigFile.VssPolicyList, true);
                                }

                                break;
                            }

                        case "PiSetVssBinding":
                            {
                                string fileName = string.Empty;
                                string workload = this.Parameters["PiParamWorkload"] as string;

                                string vssList = this.Parameters["PiParamVssBindingList"] as string;
                                // The bindings arrive as one string, one binding per line, split
                                // on '\n' only, so 'a\r\nb' leaves a trailing '\r' on 'a'. A
                                // missing key makes Split throw before any file is touched,
                                // reported through the outer catch.
                                string[] vssBindingList = vssList.Split(new char[] { '\n' });

                                if (this.Parameters.Contains("piParamFileName"))
                                {
                                    fileName = this.Parameters["piParamFileName"] as string;
                                }

                                if (vssBindingList.Length <= 0)
                                {
                                    break;
                                }

                                DpClient.DpCommon.WorkloadType workloadType;
                                // An unparsable workload stops the branch before anything is
                                // saved, so a bad name never changes a file.
                                if (Enum.TryParse<DpClient.DpCommon.WorkloadType>(workload, true, out workloadType) == false)
                                {
                                    break;
                                }

                                if (workloadType == DpClient.DpCommon.WorkloadType.Exchange)
                                {
                                    // WriteAllVSSPolicy receives the whole list; the Exchange and
                                    // SQL paths share this call and differ only in the default
                                    // file, while the file-system path saves through
                                    // FsConfigFileUtils.SaveVssPolicy with the file first and the
                                    // list second.
                                    DpClient.DpCommon.WriteAllVSSPolicy(new List<string>(vssBindingList), string.IsNullOrEmpty(fileName) ? Files.DpExchangeCfgFile : fileName);
                                }
                                else if (workloadType == DpClient.DpCommon.WorkloadType.SQL)
                                {
                                    DpClient.DpCommon.WriteAllVSSPolicy(new List<string>(vssBindingList), string.IsNullOrEmpty(fileName) ? Files.DpSqlCfgFile : fileName);
                                }
                                else if (workloadType == DpClient.DpCommon.WorkloadType.FileSystem)
                                {
                                    DpClient.FsConfigFileUtils utils = new DpClient.FsConfigFileUtils();
                                    utils.SaveVssPolicy(string.IsNullOrEmpty(fileName) ? Files.DpFileSystemCfgFile : fileName, new List<string>(vssBindingList));
                                }

                                break;
                            }

                        case "PiVeRecoveryAgentManager":
                            {
                                DpClient.VeRecoveryAgentManager mgr = new DpClient.VeRecoveryAgentManager();
                                base.WriteObject(mgr, false);
                                break;
                            }

                        case "PiVeVmcHost":
                            {
                                // Both VMC values in these two branches are read from the VSS
                                // requestor option file and each written as one string.
                                string vmcHost = DpClient.DpCommon.GetOption(Files.VssRequestorOptFile, "VMCHost");
                                base.WriteObject(vmcHost, false);
                                break;
                            }

                        case "PiVeVmcUser":
                            {
                                string vmcUser = DpClient.DpCommon.GetOption(Files.VssRequestorOptFile, "VMCUser");
                                base.WriteObject(vmcUser, false);
                                break;
                            }

                        case "PiAppPropertySetting":
                            {
                                Valmebex.Xml.AppSettingsXml appSettingsXml = new Valmebex.Xml.AppSettingsXml();
                                // The current property settings are loaded and written as one
                                // object; PiSetAppPropertySetting is the matching write path and
                                // receives the same type in serialized form.
                                Valmebex.Xml.PropertiesSettingsXml propertiesSettingsXml = appSettingsXml.GetPropertiesSettings();
                                base.WriteObject(propertiesSettingsXml, false);
                                break;
                            }

                        case "PiSetAppPropertySetting":
                            {
                                string propertySetting = this.Parameters["PiParamAppPropertySetting"] as string;
                                // The payload is base64 text; invalid base64 throws
                                // FormatException before any deserialization and is reported by
                                // the outer catch.
                                byte[] bytes = Convert.FromBase64String(propertySetting);
                                Valmebex.Xml.PropertiesSettingsXml propertiesSettingsXml = null;
                                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                {
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    // The binder must be set before Deserialize: every type named
                                    // in the stream passes through
                                    // PropertiesSettingsBinder.BindToType, which throws for a type
                                    // it does not allow, so such a stream yields no object and the
                                    // outer catch reports it.
                                    formatter.Binder = new PropertiesSettingsBinder();
                                    propertiesSettingsXml = formatter.Deserialize(stream) as Valmebex.Xml.PropertiesSettingsXml;
                                }

                                // A stream whose root is some other allowed type makes the 'as'
                                // cast yield null, and the branch ends without saving or writing
                                // anything.
                                if (propertiesSettingsXml == null)
                                {
                                    break;
                                }

                                Valmebex.Xml.AppSettingsXml appSettingsXml = new Valmebex.Xml.AppSettingsXml();
                                // The deserialized settings are handed to a new AppSettingsXml;
                                // nothing is written back, so only an exception tells the caller
                                // the save failed.
                                appSettingsXml.SetPropertiesSettingsXml(propertiesSettingsXml);
                                break;
                            }

                        case "PiCopyFcmLicenseFile":
                            {
                                string filePath = this.Parameters["PiParamLicenseFilePath"] as string;
                                // File.Copy in this overload does not overwrite; if the license
                                // file already exists at the destination, an IOException is
                                // reported through the outer catch and the existing file stays.
                                File.Copy(filePath, Files.FcmLicenseFile);
                                break;
                            }

                        case "PiUpdateMediaPath":
                            {
                                string mediaPath = this.Parameters["PiParamMediaPath"] as string;
                                // Only the Folders.FmMediaFolder property is assigned; nothing is
                                // written back to the caller.
                                Folders.FmMediaFolder = mediaPath;
                                break;
                            }

                        case "PiGetVolumeList":
                            {
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                // Each VSS diagnostics listing uses a new DpVssDiagnostics and is
                                // written with enumeration on; the provider, snapshot and writer
                                // branches below repeat this shape.
                                VssVolumeList volumeList = dpVssDiagnostics.GetVolumeList();
                                base.WriteObject(volumeList, true);
                                break;
                            }

                        case "PiGetProviderList":
                            {
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                VssProviderList providerList = dpVssDiagnostics.GetProviderList();
                                base.WriteObject(providerList, true);
                                break;
                            }

                        case "PiGetSnapshotList":
                            {
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                VssSnapshotList snapshotList = dpVssDiagnostics.GetSnapshotList();
                                base.WriteObject(snapshotList, true);
                                break;
                            }

                        case "PiGetWriterList":
                            {
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                VssWriterList writerList = dpVssDiagnostics.GetWriterList();
                                base.WriteObject(writerList, true);
                                break;
                            }

                        case "PiTestPersistentSnapshot":
                            {
                                string volume = this.Parameters["PiParamVolume"] as string;
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                // The three snapshot tests take a volume from PiParamVolume and
                                // write the IssueInfo returned by the matching DpVssDiagnostics
                                // method; a missing volume is passed on as null.
                                DpComm.IssueInfo result = dpVssDiagnostics.TestPersistentSnapshot(volume);
                                base.WriteObject(result, true);
                                break;
                            }

                        case "PiTestNonPersistentSnapshot":
                            {
                                string volume = this.Parameters["PiParamVolume"] as string;
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                DpComm.IssueInfo result = dpVssDiagnostics.TestNonPersistentSnapshot(volume);
                                base.WriteObject(result, true);
                                break;
                            }

                        case "PiTestResyncSnapshot":
                            {
                                string volume = this.Parameters["PiParamVolume"] as string;
                                DpClient.DpVssDiagnostics dpVssDiagnostics = new DpClient.DpVssDiagnostics();
                                DpComm.IssueInfo result = dpVssDiagnostics.TestResyncSnapshot(volume);
                                base.WriteObject(result, true);
                                break;
                            }

                        case "PiSystemInformationUtils":
                            {
                                // A second key, PiParamSystemInformationFunc, picks the
                                // sub-operation; a switch on a null or unknown value matches no
                                // label and writes nothing. These labels start with lower-case
                                // 'pi' and the match is case-sensitive.
                                string systemInformationFunc = this.Parameters["PiParamSystemInformationFunc"] as string;
                                switch (systemInformationFunc)
                                {
                                    case "piParamExecuteSystemInformationCommand":
                                        {
                                            string queryItemType = this.Parameters["piQueryItemType"] as string;
                                            string queryItemName = this.Parameters["piQueryItemName"] as string;
                                            string queryItemGroup = this.Parameters["piQueryItemGroup"] as string;
                                            string queryFilename = this.Parameters["piQueryFilename"] as string;
                                            string queryItemDescription = this.Parameters["piQueryItemDescription"] as string;
                                            string commandText = null;
                                            // The command text is optional; when present it is
                                            // base64 decoded and turned into a string with
                                            // Encoding.Default, so the caller's byte encoding must
                                            // match that encoding.
                                            if (string.IsNullOrEmpty(this.Parameters["picommandText"] as string) == false)
                                            {
                                                commandText = System.Text.Encoding.Default.GetString(Convert.FromBase64String(this.Parameters["picommandText"] as string));
                                            }

                                            // The five query fields are copied one to one from
                                            // their keys, each null when its key is absent.
                                            DpClient.SystemInformation.QueryItem queryItem = new DpClient.SystemInformation.QueryItem();
                                            queryItem.Name = queryItemName;
                                            queryItem.Type = queryItemType;
                                            queryItem.Group = queryItemGroup;
                                            queryItem.Filename = queryFilename;
                                            queryItem.Description = queryItemDescription;
                                            string exceptionError = string.Empty;
                                            // exceptionError is passed by reference and starts
                                            // empty; the results are always written first, and an
                                            // error record follows only when the call changed
                                            // exceptionError, so a caller can receive both.
                                            string results = DpClient.SystemInformation.SystemInformationUtils.ExecuteSystemInformationCommandEx(queryItem, commandText, ref exceptionError);
                                            base.WriteObject(results, true);
                                            if (exceptionError != string.Empty)
                                            {
                                                this.WriteError(new ErrorRecord(new Exception(exceptionError), myFunctionName, ErrorCategory.WriteError, null));
                                            }

                                            break;
                                        }

                                    case "piParamGetQueryItemsAndGroupsDir":
                                        {
                                            bool shouldProcessTsmFiles = Convert.ToBoolean(this.Parameters["pishouldProcessTsmFiles"] as string);
                                            IEnumerable<DpClient.SystemInformation.QueryItem> queryItemsAndGroupsDir = null;
                                            // The sequence comes back through a ref argument that
                                            // starts null and is then enumerated item by item;
                                            // Convert.ToBoolean turns a missing flag into false.
                                            DpClient.SystemInformation.SystemInformationUtils.GetQueryItemsAndGroupsDir(ref queryItemsAndGroupsDir, shouldProcessTsmFiles);
                                            base.WriteObject(queryItemsAndGroupsDir, true);
                                            break;
                                        }

                                    case "piParamRemoveSysInfoFile":
                                        {
                                            string filesToRemove = this.Parameters["PiParamFilesToRemove"] as string;
                                            // The name is combined with the scripts folder and the
                                            // resolved path must stay inside that folder, e.g.
                                            // '..\x.cmd' resolves into the parent folder and is
                                            // rejected with an ArgumentException before any
                                            // deletion; the outer catch reports it.
                                            string path = Files.PathCombine(Folders.FmSnapinScriptsFolder, filesToRemove);
                                            if (IsWithinFolder(Folders.FmSnapinScriptsFolder, path) == false)
                                            {
                                                throw new ArgumentException(string.Format("File {0} is not located in the scripts folder.", filesToRemove));
                                            }

                                            System.IO.File.Delete(path);
                                            break;
                                        }

                                    case "piParamLoadSysInfoFile":
                                        {
                                            string fileName = this.Parameters["piParamFileName"] as string;
                                            // The same containment check as for removal guards the
                                            // read; a missing file still yields a SysfileInfo with
                                            // Path set and content left unset.
                                            string filePath = Files.PathCombine(Folders.FmSnapinScriptsFolder, fileName);
                                            if (IsWithinFolder(Folders.FmSnapinScriptsFolder, filePath) == false)
                                            {
                                                throw new ArgumentException(string.Format("File {0} is not located in the scripts folder.", fileName));
                                            }

                                            DpClient.SystemInformation.SysfileInfo fileInfo = new DpClient.SystemInformation.SysfileInfo();
                                            fileInfo.Path = filePath;
                                            if (File.Exists(filePath))
                                            {
                                                byte[] content = System.IO.File.ReadAllBytes(filePath);
                                                // The bytes are sent base64-encoded, so both binary
                                                // and text scripts pass through the pipeline as one
                                                // string.
                                                fileInfo.content = Convert.ToBase64String(content);
                                            }

                                            base.WriteObject(fileInfo);
                                            break;
                                        }

                                    case "piParamSaveFile":
                                        {
                                            string fileName = this.Parameters["piParamFileName"] as string;
                                            string fileContent = this.Parameters["piParamFileContent"] as string;
                                            byte[] content = Convert.FromBase64String(fileContent);
                                            string path = fileName;
                                            // A bare name with no backslash or slash is placed in
                                            // the scripts folder; a name with either separator is
                                            // used as the path as given. The decoded content
                                            // replaces any existing file at that path.
                                            if ((fileName.Contains("\\") == false) && (fileName.Contains("/") == false))
                                            {
                                                path = Files.PathCombine(Folders.FmSnapinScriptsFolder, fileName);
                                            }

                                            System.IO.File.WriteAllBytes(path, content);
                                            break;
                                        }

                                    case "piParamNewSysFileName":
                                        {
                                            string fileName = this.Parameters["piParamFileName"] as string;
                                            string extension = this.Parameters["piParamExt"] as string;
                                            string nameWithExt = fileName + extension;
                                            string path = Files.PathCombine(Folders.FmSnapinScriptsFolder, nameWithExt);
                                            // If the plain name exists, numbers 1 to 1023 are
                                            // tried before the extension, e.g. 'Query' and '.txt'
                                            // give Query1.txt, Query2.txt and so on until one is
                                            // missing. If all of them exist, path keeps the last
                                            // candidate tried.
                                            if (System.IO.File.Exists(path))
                                            {
                                                for (int i = 1; i < 1024; i++)
                                                {
                                                    string number = i.ToString();
                                                    nameWithExt = string.Format("{0}{1}{2}", fileName, number, extension);
                                                    path = Files.PathCombine(Folders.FmSnapinScriptsFolder, nameWithExt);
                                                    if (System.IO.File.Exists(path) == false)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }

                                            DpClient.SystemInformation.SysfileInfo fileInfo = new DpClient.SystemInformation.SysfileInfo();
                                            // Only the chosen path is returned inside a
                                            // SysfileInfo; no file is created, so a later save may
                                            // still find the name taken.
                                            fileInfo.Path = path;
                                            base.WriteObject(fileInfo);
                                            break;
                                        }
                                }

                                break;
                            }

                        case "CustomConfiguration":
                            {
                                // The configuration object is written first, then its Settings as
                                // a second single item, so callers receive two objects in that
                                // order.
                                CustomConfiguration cc = new CustomConfiguration();
                                base.WriteObject(cc, false);
                                base.WriteObject(cc.Settings, false);
                                break;
                            }

                        case "CustomConfigurationSaveSettings":
                            {
                                bool saved = false;
                                // All five settings are taken from Parameters as strings; absent
                                // keys give null properties, which reach SaveSettingsAsync
                                // unchanged.
                                CustomConfigurationSettings settings = new CustomConfigurationSettings()
                                {
                                    ClientNodeName = this.Parameters["PiParamClientNodeName"] as string,
                                    ClientOptFilename = this.Parameters["PiParamClientOptFilename"] as string,
                                    ClientAcceptorServiceName = this.Parameters["PiParamClientAcceptorServiceName"] as string,
                                    ClientAcceptorHttpPort = this.Parameters["PiParamClientAcceptorHttpPort"] as string,
                                    ClientAgentServiceName = this.Parameters["PiParamClientAgentServiceName"] as string
                                };

                                // The asynchronous save runs on a pool thread and Wait blocks
                                // until it ends, so saved holds the final result before it is
                                // written; a failure surfaces from Wait as an AggregateException
                                // and goes to the outer catch.
                                System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(async () =>
                                {
                                    CustomConfiguration cc = new CustomConfiguration();
                                    saved = await cc.SaveSettingsAsync(settings);
                                });
                                task.Wait();

                                base.WriteObject(saved, false);
                                break;
                            }

                        case "PiGetFcmMmcScheduleCmdFilename":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                // Each schedule branch builds its own ScheduleManager and passes
                                // PiParamTaskName unchanged; the three file-name getters write one
                                // string each, while the two delete branches write nothing.
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                string ScheduleCmdFilename = scheduleManager.GetCmdFilename(taskName);
                                base.WriteObject(ScheduleCmdFilename, false);
                                break;
                            }

                        case "PiGetFcmMmcScheduleTaskCmdFilename":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                string ScheduleTaskCmdFilename = scheduleManager.GetTaskCmdFilename(taskName);
                                base.WriteObject(ScheduleTaskCmdFilename, false);
                                break;
                            }

                        case "PiGetFcmMmcScheduleTaskPsFilename":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                string ScheduleTaskPsFilename = scheduleManager.GetTaskPsFilename(taskName);
                                base.WriteObject(ScheduleTaskPsFilename, false);
                                break;
                            }

                        case "PiDeleteScheduleFiles":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                scheduleManager.DeleteScheduleFiles(taskName);
                                break;
                            }

                        case "PiDeleteScheduleActivityEntries":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                scheduleManager.DeleteScheduleActivityEntries(taskName);
                                break;
                            }

                        case "PiDeleteScheduleActivity":
                            {
                                string taskName = this.Parameters["PiParamTaskName"] as string;
                                string taskTimeStamp = this.Parameters["PiParamTaskTimeStamp"] as string;
                                string taskExecutionTime = this.Parameters["PiParamTaskExecutionTime"] as string;
                                string taskResultsFileName = this.Parameters["PiParamTaskResultsFileName"] as string;

                                Valmebex.Xml.XmlUtils xmlUtils = new Valmebex.Xml.XmlUtils();
                                // The timestamp and execution time are parsed with the current
                                // culture; text that does not parse throws FormatException before
                                // the history item is touched.
                                xmlUtils.DeleteScheduledTaskHistoryItem(taskName, DateTime.Parse(taskTimeStamp), TimeSpan.Parse(taskExecutionTime), taskResultsFileName);
                                break;
                            }

                        case "PiGetUtcOffset":
                            {
                                // GetUtcOffset returns an empty string if formatting fails, and
                                // that empty string is still written as the result.
                                string myUtcOffset = this.GetUtcOffset();
                                base.WriteObject(myUtcOffset, false);
                                break;
                            }
                        case "PiDeleteFile":
                            {
                                string nodeType = this.Parameters["PiParamNodeType"] as string;
                                string filePath = this.Parameters["PiParamConfigFile"] as string;
                                DpClient.DpTracesAndLogsCommon dpLog = new DpClient.DpTracesAndLogsCommon(nodeType);
                                // The path to delete is read from the PiParamConfigFile key and
                                // handed to DeleteFile on an object built for PiParamNodeType, the
                                // same pairing used by PiLogAndTrace.
                                dpLog.DeleteFile(filePath);
                                break;
                            }
                        case "PiGetCliScriptHeader":
                            {
                                string workload = this.Parameters["PiParamWorkload"] as string;
                                Valmebex.Model.DataWorkLoadType workloadType;
                                // The TryParse result is ignored: an unknown or missing workload
                                // leaves workloadType at its default value, and the header is
                                // still built for it.
                                Enum.TryParse(workload, true, out workloadType);
                                Valmebex.Scheduler.ScheduleManager scheduleManager = new Valmebex.Scheduler.ScheduleManager();
                                StringBuilder stringBuilder = new StringBuilder();
                                // The builder is passed in and the awaited call returns a builder;
                                // the returned one is what gets written, as a single string.
                                stringBuilder = await scheduleManager.GetScheduleCliScriptHeader(stringBuilder, workloadType);

                                base.WriteObject(stringBuilder.ToString());
                                break;
                            }
                    }

  #pragma warning restore 0162
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from any branch without a local catch end here and are written as a
                // non-terminating error with category WriteError and no target object, so the
                // pipeline continues with later input.
                this.WriteError(new ErrorRecord(ex, myFunctionName, ErrorCategory.WriteError, null));
            }
        }

        /// <summary>
        /// Checks that path, once made absolute, lies under folder. The root gets exactly one
        /// trailing separator so 'C:\Scripts' does not accept 'C:\ScriptsOld\a.txt', and
        /// GetFullPath resolves '..' first, so 'C:\Scripts\..\a.txt' becomes 'C:\a.txt' and fails.
        /// The match ignores case, a null or empty folder means the current directory, and the
        /// folder itself, lacking the separator, is rejected.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds the local offset from UTC at this moment as sign, two-digit hours, the current
        /// culture's time separator and two-digit minutes. Custom TimeSpan formats print no sign,
        /// so the sign is added as a literal: minus 5 hours 30 gives '-05:30' with a colon
        /// separator, plus one hour '+01:00', and zero takes the plus branch, '+00:00'. Any
        /// exception goes to Tm.TraceException and an empty string is returned.
        /// </summary>
        private string GetUtcOffset()
        {
            string offset = String.Empty;

            try
            {
                TimeZone tz = TimeZone.CurrentTimeZone;
                TimeSpan tp = tz.GetUtcOffset(DateTime.Now);
                if (tp < TimeSpan.Zero)
                {
                    offset = tp.ToString("'-'hh") + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + tp.ToString("mm");
                }
                else
                {
                    offset = tp.ToString("'+'hh") + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + tp.ToString("mm");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return offset;
        }

        /// <summary>
        /// Gets the computer details
        /// </summary>
        /// <returns> a computer details object </returns>
        private ComputerDetails GetComputerDetails()
        {
            // The result object exists before any query so it can be returned partly filled: the
            // operating-system, SQL Server, Exchange, file-system and VSS requestor sections each
            // have their own catch, so one failing section leaves only its own fields unset.
            ComputerDetails computerDetails = new ComputerDetails();

            try
            {
                // Get operating system and memory information
                Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                // The stopwatch spans all sections and its elapsed time is stored in
                // ProcessingTime at the end; if an exception escapes to the outer catch,
                // ProcessingTime stays unset.
                stopwatch.Start();
                PoSh poShHandler = new PoSh();
                System.Collections.Generic.List<ErrorRecord> myErrors = new List<ErrorRecord>();
                string myTotalPhysicalMemory = string.Empty;
                string osName = string.Empty;
                string osArchitecture = string.Empty;
                string osVersion = string.Empty;
                string freeMemory = string.Empty;
                string freeVirtualMemory = string.Empty;
                string clusterName;
                Conversions conversions = new Conversions();
                FmWmi fmWmi = new FmWmi();
                DpClient.OemLayer dpOemLayer = new DpClient.OemLayer();

                // These three fields are set to empty strings up front and are not filled anywhere
                // later in this method.
                computerDetails.CredSSP = string.Empty;
                computerDetails.WinRMDetails = string.Empty;
                computerDetails.PowerShellVersionDetails = string.Empty;

                try
                {
                    // GetOsInfo fills several out values in one call; if it, the memory query or
                    // the cluster lookup throws, none of the assignments below run because they
                    // follow these calls in the same try.
                    fmWmi.GetOsInfo(out osName, out freeMemory, out freeVirtualMemory, out osArchitecture, out osVersion);
                    fmWmi.GetTotalPhysicalMemory(out myTotalPhysicalMemory);
                    clusterName = fmWmi.GetClusterName();

                    computerDetails.OnWindowsClient = dpOemLayer.IsWindowsClientOS;
                    computerDetails.AvailablePysicalMemory = conversions.GetMbStringFromKbString(freeMemory);
                    computerDetails.ClusterName = clusterName;
                    computerDetails.MachineName = System.Environment.MachineName;
                    computerDetails.UserDomainName = System.Environment.UserDomainName;
                    computerDetails.CurrentUser = string.Format("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName);
                    computerDetails.FreePhysicalMemory = freeMemory;
                    computerDetails.FreeVirtualMemory = freeVirtualMemory;
                    computerDetails.OsArchitecture = osArchitecture;
                    computerDetails.OsName = osName;
                    computerDetails.OsVersion = osVersion;
                    // A major version of 6 or more counts as Windows Server 2008 level or later;
                    // the value comes from Environment.OSVersion, not from the WMI data above.
                    computerDetails.OnW2008Plus = (Environment.OSVersion.Version.Major >= 6);
                    computerDetails.ProcessorCount = System.Environment.ProcessorCount.ToString();
                    // An empty service-pack string is replaced with FmString.None so the field is
                    // never left empty.
                    computerDetails.ServicePackVersion = System.Environment.OSVersion.ServicePack.Length == 0 ? FmString.None : System.Environment.OSVersion.ServicePack;
                    // ExpandEnvironmentVariables leaves an undefined variable reference unchanged,
                    // so the literal '%PROCESSOR_IDENTIFIER%' would be stored if the variable were
                    // missing.
                    computerDetails.SystemType = System.Environment.ExpandEnvironmentVariables("%PROCESSOR_IDENTIFIER%");
                    computerDetails.TotalPhysicalMemory = conversions.GetMbStringFromString(myTotalPhysicalMemory);
                    computerDetails.Platform = StringUtils.GetPlatform();
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                /*
                 * SQL Server details
                 */
                try
                {
                    // Each product section reads two objects: the product manager gives installed
                    // flag, version and name, and the data-protection manager gives component
                    // name, installed flag, version, node, server and media path. Installed flags
                    // are stored as their ToString text, 'True' or 'False'.
                    DpClient.SqlServerManager sqlInfo = new DpClient.SqlServerManager();
                    DpClient.DpSqlServerManager dpSqlInfo = new DpClient.DpSqlServerManager();

                    computerDetails.CompSqlInstalled = sqlInfo.IsInstalled.ToString();
                    computerDetails.CompSqlVersion = sqlInfo.Version;
                    computerDetails.CompSqlName = sqlInfo.Name;
                    computerDetails.CompDpSqlName = dpSqlInfo.FcmComponentName;
                    computerDetails.CompDpSqlInstalled = dpSqlInfo.IsInstalled.ToString();
                    computerDetails.CompDpSqlVersion = dpSqlInfo.Version;
                    computerDetails.CompDpSqlNodeName = dpSqlInfo.NodeName;
                    computerDetails.CompDpSqlServerName = dpSqlInfo.ServerName;
                    computerDetails.CompDpSqlMediaPath = dpSqlInfo.MediaPath;
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                /*
                 * Exchange server details
                 */
                try
                {
                    // Exchange details are filled in the same layout as the SQL section, using
                    // ExchangeManager and DpExchangeManager.
                    DpClient.ExchangeManager excManager = new DpClient.ExchangeManager();
                    DpClient.DpExchangeManager dpExcManager = new DpClient.DpExchangeManager();
                    computerDetails.CompExcInstalled = excManager.IsInstalled.ToString();
                    computerDetails.CompExcVersion = excManager.Version;
                    computerDetails.CompExcName = excManager.Name;
                    computerDetails.CompDpExcName = dpExcManager.FcmComponentName;
                    computerDetails.CompDpExcInstalled = dpExcManager.IsInstalled.ToString();
                    computerDetails.CompDpExcVersion = dpExcManager.Version;
                    computerDetails.CompDpExcNodeName = dpExcManager.NodeName;
                    computerDetails.CompDpExcServerName = dpExcManager.ServerName;
                    computerDetails.CompDpExcMediaPath = dpExcManager.MediaPath;
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                /*
                 * FS client details
                 */
                try
                {
                    DpClient.FsManager fcmFsManager = new DpClient.FsManager();
                    DpClient.DpFsManager dpFsManager = new DpClient.DpFsManager();
                    computerDetails.CompFcmFsInstalled = fcmFsManager.IsInstalled.ToString();
                    computerDetails.CompFcmFsVersion = fcmFsManager.Version;
                    computerDetails.CompFcmFsName = fcmFsManager.Name;
                    computerDetails.CompFcmFsInstalled = dpFsManager.IsInstalled.ToString();
                    computerDetails.CompFcmFsVersion = dpFsManager.Version;
                    computerDetails.CompFcmFsNodeName = dpFsManager.NodeName;
                    computerDetails.CompFcmFsServerName = dpFsManager.ServerName;
                    computerDetails.CompFcmFsMediaPath = dpFsManager.MediaPath;
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                /*
                 * VSS Requestor details
                 */
                try
                {
                    // The VSS requestor has a single manager object, so all of its fields come
                    // from VssRequestorManager.
                    DpClient.VssRequestorManager vssRequestorManager = new DpClient.VssRequestorManager();
                    computerDetails.CompVssRequestorName = vssRequestorManager.FcmComponentName;
                    computerDetails.CompVssRequestorInstalled = vssRequestorManager.IsInstalled.ToString();
                    computerDetails.CompVssRequestorVersion = vssRequestorManager.Version;
                    computerDetails.CompVssRequestorNodeName = vssRequestorManager.NodeName;
                    computerDetails.CompVssRequestorServerName = vssRequestorManager.ServerName;
                    computerDetails.CompVssRequestorMediaPath = vssRequestorManager.MediaPath;
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                stopwatch.Stop();
                computerDetails.ProcessingTime = stopwatch.Elapsed;
            }
            catch (System.Exception ex)
            {
                // Any exception outside the section catches, such as from setting up the helper
                // objects, is passed to Tm.TraceException and the object is returned as far as it
                // was filled.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return computerDetails;
        }

        /// <summary>
        /// Runs one wizard validation step chosen by PiParamWizardTaskOp and writes a WizardTask
        /// with the resulting State, followed by each of its issues. Description and three ids are
        /// copied from Parameters after the step. Exceptions from the step, such as bool.Parse on a
        /// missing flag, reach the outer catch and are passed to Tm.TraceException, so nothing is
        /// written; an unknown op still writes the task with its initial State.
        /// </summary>
        private void HandleWizardTask()
        {
            try
            {
                DpComm.WizardTask wizardTask = new DpComm.WizardTask();
                DpComm.WizardTaskHandler wizardTaskHandler = new DpComm.WizardTaskHandler();
                // All five identifying values are read before the switch so they are available
                // whichever op runs.
                string wizardTaskOp = this.Parameters["PiParamWizardTaskOp"] as string;
                string wizardTaskId = this.Parameters["PiParamWizardTaskId"] as string;
                string wizardTaskId2 = this.Parameters["PiParamWizardTaskId2"] as string;
                string wizardTaskId3 = this.Parameters["PiParamWizardTaskId3"] as string;
                string wizardTaskDesc = this.Parameters["PiParamWizardTaskDesc"] as string;

                switch (wizardTaskOp)
                {
                    case "PiParamValidateOsLevel":
                        // bool.Parse accepts only 'True' or 'False', ignoring case; null throws
                        // ArgumentNullException, which skips the output entirely.
                        bool configureExchange = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                        wizardTask.State = wizardTaskHandler.ValidateOsLevel(wizardTask, configureExchange);
                        break;

                    case "PiParamValidateRestartRequired":
                        wizardTask.State = wizardTaskHandler.ValidateRestartRequired(wizardTask);
                        break;

                    case "PiParamValidateRequiredHotFixes":
                        wizardTask.State = wizardTaskHandler.ValidateRequiredHotFixes(wizardTask);
                        break;

                    case "PiParamValidateWmiService":
                        wizardTask.State = wizardTaskHandler.ValidateWmiService(wizardTask);
                        break;

                    case "PiParamValidateCluster":
                        // The cluster check needs five flags; any of them missing or malformed
                        // aborts the step, and the staging directory is passed on as null when
                        // absent.
                        bool isClustered = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                        bool isTsmConfiguration = bool.Parse(this.Parameters["PiParamIsTsmConfiguration"] as string);
                        bool sqlOrSqlVss = bool.Parse(this.Parameters["PiParamConfigureSql"] as string);
                        bool excOrExcVss = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                        bool fsOrFsVss = bool.Parse(this.Parameters["PiParamConfigureFs"] as string);
                        string altStagingDir = this.Parameters["PiParamVssAltStagingDir"] as string;
                        wizardTask.State = wizardTaskHandler.ValidateCluster(wizardTask, isClustered, isTsmConfiguration, sqlOrSqlVss, excOrExcVss, fsOrFsVss, altStagingDir);
                        break;

                    case "PiParamValidateDag":
                        // DAG and cluster names are passed as received, null where a key is
                        // absent.
                        string dagName = this.Parameters["PiParamDAGName"] as string;
                        string clusterName = this.Parameters["PiParamClusterName"] as string;
                        wizardTask.State = wizardTaskHandler.ValidateDag(wizardTask, dagName, clusterName);
                        break;

                    case "PiParamValidatePowerShell":
                        wizardTask.State = wizardTaskHandler.ValidatePowerShell(wizardTask);
                        break;

                    case "PiParamValidateVssProviders":
                        wizardTask.State = wizardTaskHandler.ValidateVssProviders(wizardTask);
                        break;

                    case "PiParamValidateVssRequestorLevel":
                        bool isExcCfg = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                        wizardTask.State = wizardTaskHandler.ValidateVssRequestorLevel(wizardTask, isExcCfg);
                        break;

                    case "PiParamValidateCdoMapiClient":
                        wizardTask.State = wizardTaskHandler.ValidateCdoMapiClient(wizardTask);
                        break;

                    case "PiParamValidateMailboxRestorePrereqs":
                        wizardTask.State = wizardTaskHandler.ValidateMailboxRestorePrereqs(wizardTask);
                        break;

                    case "PiParamValidateSqlLevel":
                        wizardTask.State = wizardTaskHandler.ValidateSqlLevel(wizardTask);
                        break;

                    case "PiParamValidateSqlWriter":
                        wizardTask.State = wizardTaskHandler.ValidateSqlWriter(wizardTask);
                        break;

                    case "PiParamValidateExchangeLevel":
                        wizardTask.State = wizardTaskHandler.ValidateExchangeLevel(wizardTask);
                        break;

                    case "PiParamValidateSqlLicense":
                        DpClient.OemLayer sqlLayer = new DpClient.OemLayer();
                        // A SQL license counts as available when installed or, failing that, when
                        // present on the setup media; the Exchange check below follows the same
                        // rule, while the FCM license check accepts only an installed license.
                        bool isSqlLicAvail = sqlLayer.DpSqlLicenseInstalled ? true : sqlLayer.DpSqlLicenseOnMedia;
                        wizardTask.State = wizardTaskHandler.ValidateSqlLicense(wizardTask, isSqlLicAvail);
                        break;

                    case "PiParamValidateExcLicense":
                        DpClient.OemLayer excLayer = new DpClient.OemLayer();
                        bool isExcLicAvail = excLayer.DpExchangeLicenseInstalled ? true : excLayer.DpExchangeLicenseOnMedia;
                        wizardTask.State = wizardTaskHandler.ValidateExcLicense(wizardTask, isExcLicAvail);
                        break;

                    case "PiParamValidateFcmLicense":
                        DpClient.OemLayer fcmLayer = new DpClient.OemLayer();
                        bool isFcmLicAvail = fcmLayer.FcmLicenseInstalled;
                        wizardTask.State = wizardTaskHandler.ValidateFcmLicense(wizardTask, isFcmLicAvail);
                        break;

                    case "PiParamValidateUserRoles":
                        wizardTask.State = wizardTaskHandler.ValidateUserRoles(wizardTask);
                        break;

                    case "PiParamAddUserRoles":
                        wizardTask.State = wizardTaskHandler.AddUserRoles(wizardTask);
                        break;

                    case "PiParamValidateSetupMedia":
                        DpClient.OemLayer layer = new DpClient.OemLayer();
                        bool configSqlTarget = bool.Parse(this.Parameters["PiParamConfigureSql"] as string);
                        bool configExcTarget = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                        bool configFsTarget = bool.Parse(this.Parameters["PiParamConfigureFs"] as string);
                        string mediaPath = this.Parameters["PiParamMediaPath"] as string;
                        bool licenseAvail = layer.FcmLicenseInstalled;
                        // Setup-media validation combines the three workload flags, whether the
                        // FCM license is installed and the media path from Parameters.
                        wizardTask.State = wizardTaskHandler.ValidateSetupMedia(wizardTask, configSqlTarget, configExcTarget, configFsTarget, licenseAvail, mediaPath);
                        break;

                    case "PiParamValidateResyncLunRequirement":
                        DpClient.OemLayer layer1 = new DpClient.OemLayer();
                        bool licenseAvail1 = layer1.FcmLicenseInstalled;
                        // The resync LUN check uses the installed FCM license state and the
                        // clustered flag, parsed with bool.Parse like the others.
                        bool isClustered1 = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                        wizardTask.State = wizardTaskHandler.ValidateResyncLunRequirement(wizardTask, licenseAvail1, isClustered1);
                        break;

                    default:
                        break;
                }

                // Parsing the ids in a separate try keeps a bad or missing id from discarding the
                // validation result: the exception goes to Tm.TraceException and the task is still
                // written, keeping whatever was assigned before the failure. Enum.Parse here is
                // case-sensitive and also accepts numeric text.
                try
                {
                    wizardTask.Description = wizardTaskDesc;
                    wizardTask.Id = (DpComm.TaskId)Enum.Parse(typeof(DpComm.TaskId), wizardTaskId);
                    wizardTask.Id2 = (DpComm.TaskId2)Enum.Parse(typeof(DpComm.TaskId2), wizardTaskId2);
                    wizardTask.Id3 = (DpComm.TaskId3)Enum.Parse(typeof(DpComm.TaskId3), wizardTaskId3);
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                // The task goes out as one object and its Issues are then enumerated, so a caller
                // reading the output sees the task first, then one item per issue.
                base.WriteObject(wizardTask, false);
                base.WriteObject(wizardTask.Issues, true);
            }
            catch (System.Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Runs one wizard configuration step and reports it like HandleWizardTask: a WizardTask
        /// with State from the step, description and ids from Parameters, then its issues.
        /// EnsureSubFoldersExist runs before the op is examined, so even an unknown op creates the
        /// sub-folders and still writes the task. Exceptions are swallowed by the outer catch and
        /// then nothing is written.
        /// </summary>
        private void HandleWizardConfigurationAction()
        {
            try
            {
                DpComm.WizardTask wizardTask = new DpComm.WizardTask();
                DpClient.WizardConfigurationActions wizardConfigurationActions = new DpClient.WizardConfigurationActions();
                string wizardTaskOp = this.Parameters["PiParamWizardTaskOp"] as string;
                string wizardTaskId = this.Parameters["PiParamWizardTaskId"] as string;
                string wizardTaskId2 = this.Parameters["PiParamWizardTaskId2"] as string;
                string wizardTaskId3 = this.Parameters["PiParamWizardTaskId3"] as string;
                string wizardTaskDesc = this.Parameters["PiParamWizardTaskDesc"] as string;

                // ensure all configuration files sub-folders exist
                wizardConfigurationActions.EnsureSubFoldersExist();

                switch (wizardTaskOp)
                {

                    case "PiProvisionDpSql":
                        {
                            string platform = this.Parameters["PiParamPlatform"] as string;
                            string licenseFilePath = this.Parameters["PiParamLicenseFilePath"] as string;
                            // The SQL, recovery agent and Exchange provisioning ops pass
                            // PiParamPlatform and a license file path; the VSS requestor op takes
                            // only the platform.
                            wizardTask.State = wizardConfigurationActions.ProvisionDpSql(wizardTask, platform, licenseFilePath);
                            break;
                        }

                    case "PiProvisionRecoveryAgent":
                        {
                            string platform = this.Parameters["PiParamPlatform"] as string;
                            string licenseFilePath = this.Parameters["PiParamLicenseFilePath"] as string;
                            wizardTask.State = wizardConfigurationActions.ProvisionRecoveryAgent(wizardTask, platform, licenseFilePath);
                            break;
                        }

                    case "PiProvisionDpExchange":
                        {
                            string platform = this.Parameters["PiParamPlatform"] as string;
                            string licenseFilePath = this.Parameters["PiParamLicenseFilePath"] as string;
                            wizardTask.State = wizardConfigurationActions.ProvisionDpExchange(wizardTask, platform, licenseFilePath);
                            break;
                        }

                    case "PiProvisionVssRequestor":
                        {
                            string platform = this.Parameters["PiParamPlatform"] as string;
                            wizardTask.State = wizardConfigurationActions.ProvisionVssRequestor(wizardTask, platform);
                            break;
                        }

                    case "PiConfigureVssRequestorOpt":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamNodeName"] as string;
                            // The option-file ops for the VSS requestor, DpSql, DpExchange and
                            // DpFs read the same six keys; PiParamIsClustered must be 'True' or
                            // 'False' in some case or the whole step is dropped by the outer
                            // catch.
                            bool isClustered = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                            string altStagingDir = this.Parameters["PiParamVssAltStagingDir"] as string;
                            string tsmServerAddress = this.Parameters["PiParamTsmServerAddress"] as string;
                            string tsmServerPort = this.Parameters["PiParamTsmServerPort"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureVssRequestorOpt(wizardTask, wizardType, nodeName, isClustered, altStagingDir, tsmServerAddress, tsmServerPort);
                            break;
                        }

                    case "PiConfigureDpSqlOpt":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamNodeName"] as string;
                            bool isClustered = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                            string altStagingDir = this.Parameters["PiParamVssAltStagingDir"] as string;
                            string tsmServerAddress = this.Parameters["PiParamTsmServerAddress"] as string;
                            string tsmServerPort = this.Parameters["PiParamTsmServerPort"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureDpSqlOpt(wizardTask, wizardType, nodeName, isClustered, altStagingDir, tsmServerAddress, tsmServerPort);
                            break;
                        }

                    case "PiConfigureDpSqlCfg":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string alwaysOnNode = this.Parameters["PiParamNodeNameAlwaysOn"] as string;
                            string isNotConfigSqlVss = this.Parameters["PiParamIsNotConfigSqlVSS"] as string;
                            bool isNotConfigSqlVssBool = false;
                            // String.Compare without options is case-sensitive, so only 'True'
                            // sets the flag; 'true', null or any other text leave it false, unlike
                            // the bool.Parse used elsewhere, which accepts any case.
                            if (String.Compare(isNotConfigSqlVss, Boolean.TrueString) == 0)
                            {
                                isNotConfigSqlVssBool = true;
                            }

                            wizardTask.State = wizardConfigurationActions.ConfigureDpSqlCfg(wizardTask, wizardType, alwaysOnNode, isNotConfigSqlVssBool);
                            break;
                        }

                    case "PiConfigureDpExchangeOpt":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamNodeName"] as string;
                            bool isClustered = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                            string altStagingDir = this.Parameters["PiParamVssAltStagingDir"] as string;
                            string tsmServerAddress = this.Parameters["PiParamTsmServerAddress"] as string;
                            string tsmServerPort = this.Parameters["PiParamTsmServerPort"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureDpExchangeOpt(wizardTask, wizardType, nodeName, isClustered, altStagingDir, tsmServerAddress, tsmServerPort);
                            break;
                        }

                    case "PiConfigureDpExchangeCfg":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            // The Exchange configuration op takes its node name from
                            // PiParamNodeNameCommon rather than PiParamNodeName.
                            string nodeName = this.Parameters["PiParamNodeNameCommon"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureDpExchangeCfg(wizardTask, wizardType, nodeName);
                            break;
                        }

                    case "PiConfigureDpFsOpt":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamNodeName"] as string;
                            bool isClustered = bool.Parse(this.Parameters["PiParamIsClustered"] as string);
                            string altStagingDir = this.Parameters["PiParamVssAltStagingDir"] as string;
                            string tsmServerAddress = this.Parameters["PiParamTsmServerAddress"] as string;
                            string tsmServerPort = this.Parameters["PiParamTsmServerPort"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureDpFsOpt(wizardTask, wizardType, nodeName, isClustered, altStagingDir, tsmServerAddress, tsmServerPort);
                            break;
                        }

                    case "PiConfigureDpFsCfg":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            // The file-system configuration op needs only the wizard type.
                            wizardTask.State = wizardConfigurationActions.ConfigureDpFsCfg(wizardTask, wizardType);
                            break;
                        }

                    case "PiConfigureRecoveryAgent":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamVeBackupNode"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureRecoveryAgentCfg(wizardTask, wizardType, nodeName);
                            break;
                        }

                    case "PiConfigureRecoveryAgentExc":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string nodeName = this.Parameters["PiParamVeBackupNode"] as string;
                            string vmcHost = this.Parameters["PiParamVeVmcHost"] as string;
                            string vmcUser = this.Parameters["PiParamVeVmcUser"] as string;
                            string vmcPassword = this.Parameters["PiParamVeVmcPassword"] as string;
                            // VMC host, user and password come from Parameters as strings and go
                            // straight to ConfigureRecoveryAgentCfgExc together with the backup
                            // node name.
                            wizardTask.State = wizardConfigurationActions.ConfigureRecoveryAgentCfgExc(wizardTask, wizardType, nodeName, vmcHost, vmcUser, vmcPassword);
                            break;
                        }

                    case "PiUpdateCadPassword":
                        {
                            // PiUpdateCadPassword and PiRegisterServiceCad both call
                            // RegisterServiceCad, so the two ops act alike.
                            wizardTask.State = wizardConfigurationActions.RegisterServiceCad(wizardTask);
                            break;
                        }

                    case "PiUpdateDpSqlPassword":
                        {
                            string wizardType = this.Parameters["PiParamWizardType"] as string;
                            string alwaysOnNode = this.Parameters["PiParamNodeNameAlwaysOn"] as string;
                            wizardTask.State = wizardConfigurationActions.ConfigureRecoveryAgentCfg(wizardTask, wizardType, alwaysOnNode);
                            break;
                        }

                    case "PiUpdateDpExchangePassword":
                        {
                            wizardTask.State = wizardConfigurationActions.UpdateDpExcPassword(wizardTask);
                            break;
                        }

                    case "PiUpdateFsPassword":
                        {
                            wizardTask.State = wizardConfigurationActions.UpdateFsPassword(wizardTask);
                            break;
                        }

                    case "PiRegisterServiceAgent":
                        {
                            wizardTask.State = wizardConfigurationActions.RegisterServiceAgent(wizardTask);
                            break;
                        }

                    case "PiRegisterServiceCad":
                        {
                            wizardTask.State = wizardConfigurationActions.RegisterServiceCad(wizardTask);
                            break;
                        }

                    case "PiConfigureServices":
                        {
                            // The rerun flag is parsed with bool.Parse and passed through; a
                            // missing value drops the step as for the other Boolean keys.
                            bool rerunInProgress = bool.Parse(this.Parameters["PiParamRerunInProgress"] as string);
                            wizardTask.State = wizardConfigurationActions.ConfigureServices(wizardTask, rerunInProgress);
                            break;
                        }

                    case "PiScheduleHistoricalCapacity":
                        {
                            bool sqlOrSqlVss = bool.Parse(this.Parameters["PiParamConfigureSql"] as string);
                            bool excOrExcVss = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                            bool fsOrFsVss = bool.Parse(this.Parameters["PiParamConfigureFs"] as string);
                            // The historical capacity schedule is driven by the same three
                            // workload flags used by the cluster and credential steps.
                            wizardTask.State = wizardConfigurationActions.ScheduleHistoricalCapacity(wizardTask, sqlOrSqlVss, excOrExcVss, fsOrFsVss);
                            break;
                        }

                    case "PiConfigureTsmServer":
                        {
                            string tsmMacroFilePath = this.Parameters["PiParamTsmMacro"] as string;
                            // The macro file path is passed as received; a missing key arrives as
                            // null.
                            wizardTask.State = wizardConfigurationActions.ConfigureTsmServer(wizardTask, tsmMacroFilePath);
                            break;
                        }

                    case "PiConfigureNodeCredentials":
                        {
                            bool sqlOrSqlVss = bool.Parse(this.Parameters["PiParamConfigureSql"] as string);
                            bool excOrExcVss = bool.Parse(this.Parameters["PiParamConfigureExchange"] as string);
                            bool fsOrFsVss = bool.Parse(this.Parameters["PiParamConfigureFs"] as string);
                            string tsmServerName = this.Parameters["PiParamTsmServerName"] as string;
                            string nodeNameVss = this.Parameters["PiParamNodeNameVss"] as string;
                            string nodeNameSql = this.Parameters["PiParamNodeNameSql"] as string;
                            string nodeNameSqlSql = this.Parameters["PiParamNodeNameAlwaysOn"] as string;
                            string nodeNameExc = this.Parameters["PiParamNodeNameExchange"] as string;
                            string nodeNameFs = this.Parameters["PiParamNodeNameFs"] as string;
                            // The AlwaysOn node name travels from PiParamNodeNameAlwaysOn into the
                            // argument named nodeNameSqlSql; the server name and five node names
                            // are passed as received, null where a key is absent.
                            wizardTask.State = wizardConfigurationActions.ConfigureNodeCredentials(wizardTask, sqlOrSqlVss, excOrExcVss, fsOrFsVss, tsmServerName, nodeNameVss, nodeNameSql, nodeNameSqlSql, nodeNameExc, nodeNameFs);
                            break;
                        }
                }

                // Same id handling as in HandleWizardTask: description first, then the three ids,
                // with a parse failure keeping the earlier assignments.
                try
                {
                    wizardTask.Description = wizardTaskDesc;
                    wizardTask.Id = (DpComm.TaskId)Enum.Parse(typeof(DpComm.TaskId), wizardTaskId);
                    wizardTask.Id2 = (DpComm.TaskId2)Enum.Parse(typeof(DpComm.TaskId2), wizardTaskId2);
                    wizardTask.Id3 = (DpComm.TaskId3)Enum.Parse(typeof(DpComm.TaskId3), wizardTaskId3);
                }
                catch (System.Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                // As with validation steps, the task is written first and its issues follow one
                // per item.
                base.WriteObject(wizardTask, false);
                base.WriteObject(wizardTask.Issues, true);
            }
            catch (System.Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Stores automatic-pruning flags and retention days for two histories, managed capacity
        /// and scheduled activity, from four Parameters keys. It writes no output and has no catch,
        /// so a conversion failure reaches ProcessRecord's catch as an error record. Convert maps a
        /// missing key to false or 0, 'True' or 'false' in any case to a Boolean, and '30' to 30
        /// days.
        /// </summary>
        private void HandleSetMmcLoggingConfigurationAction()
        {
            // Create activity history folders if they dont exist, this is necessary when running a X86 snapin on a 64 bit OS
            // because fm.cmdlets.dll depends on the local snapin folders existing even thought those folders may not exist
            // because this folder is present on the 64-bit OS.
            if (System.IO.Directory.Exists(Folders.FmSnapinManagedCapacityFolder) == false)
            {
                System.IO.Directory.CreateDirectory(Folders.FmSnapinManagedCapacityFolder);
            }

            // The scheduler folder is ensured the same way, so both folders exist before any
            // retention value is stored.
            if (System.IO.Directory.Exists(Folders.FmSnapinSchedulerFolder) == false)
            {
                System.IO.Directory.CreateDirectory(Folders.FmSnapinSchedulerFolder);
            }

            string pruneActivityRRegEntryManagedCapacityHistory = this.Parameters["PiAutomaticPruningManagedCapacityHistory"] as string;
            string retentionDaysRegEntryManagedCapacityHistory = this.Parameters["PiRetentionDaysManagedCapacityHistory"] as string;
            string pruneActivityRRegEntryScheduledActivityHistory = this.Parameters["PiAutomaticPruningScheduledActivityHistory"] as string;
            string retentionDaysRegEntryScheduledActivityHistory = this.Parameters["PiRetentionDaysScheduledActivityHistory"] as string;
            RegistryUtils ru = new RegistryUtils();
            // The four assignments run in order, so a failure partway leaves earlier ones in
            // place: with a bad scheduled-history day count, the three values before it are
            // already set.
            ru.PruningEnabledManagedCapacityHistory = System.Convert.ToBoolean(pruneActivityRRegEntryManagedCapacityHistory);
            ru.DaysToKeepManagedCapacityHistory = System.Convert.ToInt32(retentionDaysRegEntryManagedCapacityHistory);
            ru.PruningEnabledScheduledTaskHistory = System.Convert.ToBoolean(pruneActivityRRegEntryScheduledActivityHistory);
            ru.DaysToKeepScheduledHistory = System.Convert.ToInt32(retentionDaysRegEntryScheduledActivityHistory);
        }

        /// <summary>
        /// Applies a diagnostics mode to one workload: it calls Tm.SetTraceLevel and adds or
        /// removes the TRACEFIle and TRACEFLags options in the workload's option file and in the
        /// VSS requestor option file, then passes everything to TraceSettings.SetTraceProps.
        /// Workload and mode names are parsed ignoring case; a bad name throws before any change
        /// and ProcessRecord reports it.
        /// </summary>
        private void HandleSetTracingConfigurationAction()
        {
            string wl = this.Parameters["PiParamWorkload"] as string;

            DpClient.DpCommon.WorkloadType workload = (DpClient.DpCommon.WorkloadType)Enum.Parse(typeof(DpClient.DpCommon.WorkloadType), wl, true);
            string mode = this.Parameters["PiParamDiagnosticsMode"] as string;

            FmDiagnosticMode diagMode = (FmDiagnosticMode)Enum.Parse(typeof(FmDiagnosticMode), mode, true);
            // The PiParamDpTracingFlags value is used only by SetTraceProps at the end; the api
            // flags go to the workload's option file and the agent flags to the VSS requestor
            // option file.
            string dp = this.Parameters["PiParamDpTracingFlags"] as string;
            string api = this.Parameters["PiParamApiTracingFlags"] as string;
            string agent = this.Parameters["PiParamAgentTracingFlags"] as string;

            // Every file-backed workload follows one pattern: Off removes both options from both
            // files; Standard sets the workload file's trace file and api flags and removes the
            // VSS requestor's options; Enhanced sets both files; Custom sets each file only when
            // its flags are non-empty and otherwise removes its options. Other modes change no
            // files.
            switch (workload)
            {
              #pragma warning disable 0162
                case DpClient.DpCommon.WorkloadType.Exchange:
                    switch (diagMode)
                    {
                        case FmDiagnosticMode.Off:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.Off);
                            DpClient.DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFLags");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Standard:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            // The trace file path is wrapped by StringUtils.Quoted before storing,
                            // while the flags string is stored as received.
                            DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileExcAPI));
                            DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Enhanced:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileExcAPI));
                            DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            break;

                        // Example: Exchange in Custom mode with api 'flagA' and an empty agent
                        // writes TRACEFIle and TRACEFLags 'flagA' to the Exchange option file and
                        // removes both options from the VSS requestor option file.
                        case FmDiagnosticMode.Custom:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);

                            if (!string.IsNullOrEmpty(api))
                            {
                                DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileExcAPI));
                                DpClient.DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFLags", api);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFLags");
                            }

                            if (!string.IsNullOrEmpty(agent))
                            {
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            }

                            break;
                    }

                    break;

                case DpClient.DpCommon.WorkloadType.SQL:
                    switch (diagMode)
                    {
                        case FmDiagnosticMode.Off:
                            // The SQL workload repeats the Exchange pattern with the SQL option
                            // file and the SQL API trace file.
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.Off);
                            DpClient.DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFLags");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Standard:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileSqlAPI));
                            DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Enhanced:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileSqlAPI));
                            DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            break;

                        case FmDiagnosticMode.Custom:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);

                            if (!string.IsNullOrEmpty(api))
                            {
                                DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileSqlAPI));
                                DpClient.DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFLags", api);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFLags");
                            }

                            if (!string.IsNullOrEmpty(agent))
                            {
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            }

                            break;
                    }

                    break;

                case DpClient.DpCommon.WorkloadType.FileSystem:
                    switch (diagMode)
                    {
                        case FmDiagnosticMode.Off:
                            // The file-system workload repeats the same pattern with the
                            // file-system option file and its API trace file.
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.Off);
                            DpClient.DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFLags");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Standard:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileFsAPI));
                            DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                            DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            break;

                        case FmDiagnosticMode.Enhanced:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileFsAPI));
                            DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFLags", api);
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                            DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            break;

                        case FmDiagnosticMode.Custom:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);

                            if (!string.IsNullOrEmpty(api))
                            {
                                DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileFsAPI));
                                DpClient.DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFLags", api);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFLags");
                            }

                            if (!string.IsNullOrEmpty(agent))
                            {
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
                                DpClient.DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agent);
                            }
                            else
                            {
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
                                DpClient.DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
                            }

                            break;
                    }

                    break;

                // For the VSS requestor workload only the trace level changes, for Off and
                // Standard; no option file is edited, and Enhanced or Custom leave everything
                // except SetTraceProps untouched.
                case DpClient.DpCommon.WorkloadType.VssRequestor:
                    switch (diagMode)
                    {
                        case FmDiagnosticMode.Off:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.Off);
                            break;

                        case FmDiagnosticMode.Standard:
                            Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                            break;
                    }

                    break;
              #pragma warning restore 0162
            }

            // SetTraceProps runs for every workload and mode that parsed, including combinations
            // that changed nothing above, and receives the raw flag strings as read.
            DpClient.TraceSettings ts = new DpClient.TraceSettings();
            ts.SetTraceProps(workload, diagMode, dp, api, agent);
        }

        /// <summary>
        /// Restricts deserialization of property settings to known data types
        /// </summary>
        private sealed class PropertiesSettingsBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name built from the two parts with Type.GetType,
            /// which here returns null instead of throwing for an unknown type. A type that cannot
            /// be found, or that IsAllowed rejects, makes BindToType throw SerializationException
            /// naming the type, which aborts the whole Deserialize call in PiSetAppPropertySetting.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
                if (type == null || IsAllowed(type) == false)
                {
                    throw new System.Runtime.Serialization.SerializationException(string.Format("Type {0} is not permitted.", typeName));
                }

                return type;
            }

            /// <summary>
            /// Decides recursively. An array passes when its element type does, so string[][]
            /// reduces to string. Primitives, any enum, string, decimal, DateTime, TimeSpan and
            /// Guid pass, as does any type from the assembly defining PropertiesSettingsXml. A
            /// generic from System.Collections.Generic in the assembly defining List&lt;&gt; passes
            /// only when every type argument does, so List&lt;string&gt; passes and
            /// List&lt;object&gt; fails, because object matches no rule. Everything else is
            /// rejected.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                {
                    return true;
                }

                if (type.Assembly == typeof(Valmebex.Xml.PropertiesSettingsXml).Assembly)
                {
                    return true;
                }

                // Both the assembly and the namespace are checked, so a generic type from another
                // assembly using the same namespace name is rejected; nested arguments such as
                // List<List<int>> are checked level by level through the recursive call.
                if (type.IsGenericType && type.Assembly == typeof(List<>).Assembly && type.Namespace == "System.Collections.Generic")
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (IsAllowed(argument) == false)
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }
        }
    }
}
