/*
 * Implements Set-DpExcConfig. It loads the Exchange configuration file, optionally merges or
 * replaces it with a piped object, copies each explicitly bound setting onto it and saves it back
 * to the same path. The path is ConfigFile when given, otherwise Files.DpExchangeCfgFile. A piped
 * FcmExcConfiguration is copied field by field onto the loaded file by
 * AddFcmExcConfigurationToExcConfigFile, while any other piped value is used as the whole
 * ExcConfigFile. Bound parameters are applied afterwards, so they override piped values, and
 * -Passthru writes the saved object.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Dp.Client;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Set, "DpExcConfig")]
    public class SetDpExcConfig : CmdletBase_CommonSetConfig
    {
        /// <summary>
        /// Accepts pipeline input; because ProcessRecord reloads the file for each piped object,
        /// several objects are applied and saved one after another.
        /// </summary>
        [ValidateNotNull]
        [Parameter(ValueFromPipeline = true)]
        public object InputObject { get; set; }

        #region Exchange Config Parameters

        [ValidateSet("TSM", "Local", "Both")]
        [Parameter]
        public string BackupDestination { get; set; }

        [Parameter]
        public string ClientAccessServer { get; set; }

        [Parameter]
        public string DAGNode { get; set; }

        [Parameter]
        [ValidateRange(1, 7)]
        public int DateFormat { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string ImportVSSSnapshotsOnlyWhenNeeded { get; set; }

        [Parameter]
        [ValidateSet("ENU", "PTB", "CHS", "CHT", "FRA", "DEU", "ITA", "JPN", "KOR", "ESP")]
        public string Language { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter]
        public string LocalDSMAgentNode { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string MountWait { get; set; }

        [Parameter]
        [ValidateRange(1, 6)]
        public int NumberFormat { get; set; }

        [Parameter]
        public string RemoteDSMAgentNode { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string StoreMailboxInfo { get; set; }

        /// <summary>
        /// Holds the raw argument, and the getter passes it through GetResolvedPathFromPS on every
        /// read, so what reaches the config is that method's result rather than the text as typed.
        /// </summary>
        private string _tempDBRestorePath;
        [Parameter]
        public string TempDBRestorePath
        {
            get { return GetResolvedPathFromPS(_tempDBRestorePath); }
            set { _tempDBRestorePath = value; }
        }

        /// <summary>
        /// Same pattern as TempDBRestorePath: the raw value is stored and passed through
        /// GetResolvedPathFromPS when read.
        /// </summary>
        private string _tempLogRestorePath;
        [Parameter]
        public string TempLogRestorePath
        {
            get { return GetResolvedPathFromPS(_tempLogRestorePath); }
            set { _tempLogRestorePath = value; }
        }

        [Parameter]
        public string TempMailboxAlias { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string MailboxRestoreUnread { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string UseExistingRDB { get; set; }

        [Parameter]
        [ValidateSet("Yes", "No")]
        public string KeepRDB { get; set; }

        [Parameter]
        [ValidateRange(1, 4)]
        public int TimeFormat { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string StopServicesOnIr { get; set; }

        [Parameter]
        public SwitchParameter Passthru { get; set; }

        [Parameter]
        public string VEBACKUPNode { get; set; }

        [Parameter]
        public string VMCHost { get; set; }

        [Parameter]
        public string VMCUser { get; set; }

        [Parameter]
        public string VMCPassword { get; set; }
        #endregion

        protected override void ProcessRecord()
        {
            string cmdName = "Set-DpExcConfig";
            // base.ProcessRecord runs outside the try, so an exception it throws is not turned
            // into the ReadError record written by the catch below.
            base.ProcessRecord();
            IExcConfigFile configFile = null;
            ExcConfigFileUtils excConfigUtitlity = new ExcConfigFileUtils();

            try
            {
                // A null or empty ConfigFile falls back to Files.DpExchangeCfgFile, and the same
                // path is used for both Load and Save.
                string confFilePath = string.IsNullOrEmpty(ConfigFile) ? Files.DpExchangeCfgFile : ConfigFile;

                configFile = excConfigUtitlity.Load(confFilePath);
                // A null result from Load starts from an empty ExcConfigFile, so the bound
                // settings are written into a fresh object.
                if (configFile == null)
                {
                    configFile = new ExcConfigFile();
                }

                if (InputObject != null)
                {
                    PSObject pso = InputObject as PSObject;
                    object baseObject = pso.ImmediateBaseObject;
                    // An FcmExcConfiguration is merged onto the loaded file, and only the fields
                    // the helper copies are taken from it.
                    if (baseObject is FcmExcConfiguration)
                    {
                        configFile = AddFcmExcConfigurationToExcConfigFile(baseObject as FcmExcConfiguration, configFile);
                    }
                    else
                    {
                        // Any other piped value replaces the loaded file entirely; if it is not an
                        // ExcConfigFile, the as-cast yields null and the check below stops the
                        // command.
                        configFile = baseObject as ExcConfigFile;
                    }

                }

                // Reached only when the piped object was neither an FcmExcConfiguration nor an
                // ExcConfigFile, because a null Load result has already been replaced and the
                // helper returns the object it was given.
                if (configFile == null)
                {
                    string errString = string.Format("Could not process {0}", confFilePath);
                    Exception ex = new Exception(errString);

                    ThrowTerminatingError(new ErrorRecord(ex, cmdName, ErrorCategory.ReadError, ConfigFile));
                }

                // BoundParameters holds only the parameters actually supplied, keyed by parameter
                // name. Copying it with a case-insensitive comparer lets mixed-case keys such as
                // "BACKUPDESTination" match "BackupDestination".
                var bp = new Dictionary<string, object>(MyInvocation.BoundParameters, StringComparer.InvariantCultureIgnoreCase);

                #region set parameters
                // Each check writes a setting only when its parameter was bound, so unspecified
                // settings keep their loaded or piped values, while a bound empty string is
                // written as given.
                if (bp.ContainsKey("BACKUPDESTination"))
                {
                    configFile.BackupDestination = BackupDestination;
                }

                if (bp.ContainsKey("CAPACITYINFOINTerval"))
                {
                    // CapacityInfoInterval, CapacityInfoLocation, LogFile and LogPrune are read
                    // from base-class members rather than from parameters declared here.
                    configFile.CapacityInfoInterval = base.CapacityInfoInterval;
                }

                if (bp.ContainsKey("CAPACITYINFOLOCATION"))
                {
                    configFile.CapacityInfoLocation = base.CapacityInfoLocation;
                }

                if (bp.ContainsKey("CLIENTACcessserver"))
                {
                    configFile.ClientAcessServer = ClientAccessServer;
                }

                if (bp.ContainsKey("DAGNODe"))
                {
                    configFile.DagNode = DAGNode;
                }

                if (bp.ContainsKey("DateFormat"))
                {
                    // The key check matters for integers: without it an unbound DateFormat would
                    // be 0 and stored as "0", while bound as 3 it is stored as "3".
                    configFile.DateFormat = DateFormat.ToString();
                }

                if (bp.ContainsKey("IMPORTVSSSNAPSHOTSONLYWhenneeded"))
                {
                    configFile.ImportVssSnapshotOnlyWhenNeeded = ImportVSSSnapshotsOnlyWhenNeeded;
                }

                if (bp.ContainsKey("Language"))
                {
                    configFile.Language = Language;
                }

                if (bp.ContainsKey("LOCALDSMAgentnode"))
                {
                    configFile.LocalDsmAgentNode = LocalDSMAgentNode;
                }

                if (bp.ContainsKey("LOGFile"))
                {
                    configFile.LogFile = base.LogFile;
                }

                if (bp.ContainsKey("LOGPrune"))
                {
                    configFile.LogPrune = base.LogPrune;
                }

                if (bp.ContainsKey("MOUNTWait"))
                {
                    configFile.MountWait = MountWait;
                }

                if (bp.ContainsKey("NUMBERformat"))
                {
                    configFile.NumberFormat = NumberFormat.ToString();
                }

                if (bp.ContainsKey("REMOTEDSMAgentnode"))
                {
                    configFile.RemoteDsmAgentNode = RemoteDSMAgentNode;
                }

                if (bp.ContainsKey("STOREMAILBOXInfo"))
                {
                    configFile.StoreMailboxInfo = StoreMailboxInfo;
                }

                if (bp.ContainsKey("TEMPDBRESTorepath"))
                {
                    // Reading TempDBRestorePath here triggers the path resolution in its getter.
                    configFile.TempDbRestorePath = TempDBRestorePath;
                }

                if (bp.ContainsKey("TEMPLOGRESTorepath"))
                {
                    configFile.TempLogRestorePath = TempLogRestorePath;
                }

                if (bp.ContainsKey("TIMEformat"))
                {
                    configFile.TimeFormat = TimeFormat.ToString();
                }

                if (bp.ContainsKey("TEMPMAILBOXAlias"))
                {
                    configFile.TempMailboxAlias = TempMailboxAlias;
                }

                if (bp.ContainsKey("MAILBOXRestoreunread"))
                {
                    configFile.MailboxRestoreUnread = MailboxRestoreUnread;
                }

                if (bp.ContainsKey("STOPservicesonir"))
                {
                    configFile.StopServicesOnIr = StopServicesOnIr;
                }

                // Unlike its neighbours, this setting is matched through the
                // ExchangeSettingConstants.VEBACKUPNODENAME key rather than a literal.
                if (bp.ContainsKey(ExchangeSettingConstants.VEBACKUPNODENAME))
                {
                    configFile.VEBACKUPNode = VEBACKUPNode;
                }
                if (bp.ContainsKey("VMCHost"))
                {
                    configFile.VMCHost = VMCHost;
                }
                if (bp.ContainsKey("VMCUser"))
                {
                    configFile.VMCUser = VMCUser;
                }
                if (bp.ContainsKey("VMCPassword"))
                {
                    configFile.VMCPassword = VMCPassword;
                }
                #endregion

                // Saved to confFilePath even when the whole file object came from the pipeline.
                excConfigUtitlity.Save(confFilePath, configFile);

                // Runs only after Save returns; if Save throws, the catch writes an error and no
                // object is output.
                if (Passthru.IsPresent)
                {
                    WriteObject(configFile);
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including Save, is reported as a non-terminating
                // ReadError.
                this.WriteError(new ErrorRecord(ex, cmdName, ErrorCategory.ReadError, null));
            }
        }
        /// <summary>
        /// Copies 18 fields from the piped FcmExcConfiguration onto cfgFile in place and returns
        /// that same object, passing nulls through as well. STOPservicesonir, VEBACKUPNode,
        /// VMCHost, VMCUser and VMCPassword are not copied and keep their loaded values.
        /// </summary>
        private IExcConfigFile AddFcmExcConfigurationToExcConfigFile(FcmExcConfiguration ConfigFileObject, IExcConfigFile cfgFile)
        {
            cfgFile.BackupDestination = ConfigFileObject.BACKUPDESTination;
            cfgFile.CapacityInfoInterval = ConfigFileObject.CAPACITYINFOINTerval;
            cfgFile.CapacityInfoLocation = ConfigFileObject.CAPACITYINFOLOCation;
            cfgFile.ClientAcessServer = ConfigFileObject.CLIENTAccessserver;
            cfgFile.DagNode = ConfigFileObject.DAGNODe;
            // DATEformat, NUMberformat and TIMEformat are strings here and go across unchanged,
            // without the 1-7, 1-6 and 1-4 range checks that apply to the bound parameters.
            cfgFile.DateFormat = ConfigFileObject.DATEformat;
            cfgFile.ImportVssSnapshotOnlyWhenNeeded = ConfigFileObject.IMPORTVSSSNAPSHOTSONLYWhenneeded;
            cfgFile.Language = ConfigFileObject.LANGuage;
            cfgFile.LocalDsmAgentNode = ConfigFileObject.LOCALDSMAgentnode;
            cfgFile.LogFile = ConfigFileObject.LOGFile;
            cfgFile.LogPrune = ConfigFileObject.LOGPrune;
            cfgFile.MountWait = ConfigFileObject.MOUNTWait;
            cfgFile.NumberFormat = ConfigFileObject.NUMberformat;
            cfgFile.RemoteDsmAgentNode = ConfigFileObject.REMOTEDSMAgentnode;
            cfgFile.TempDbRestorePath = ConfigFileObject.TEMPDBRestorepath;
            cfgFile.TempLogRestorePath = ConfigFileObject.TEMPLOGRestorepath;
            cfgFile.TimeFormat = ConfigFileObject.TIMEformat;
            cfgFile.StoreMailboxInfo = ConfigFileObject.STOREMAILBOXInfo;
            return cfgFile;
        }
    }
}
