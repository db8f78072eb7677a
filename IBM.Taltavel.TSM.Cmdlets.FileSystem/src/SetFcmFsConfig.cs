using System;
using System.Collections.Generic;
using System.Management.Automation;
using Valmebex.Cmdlets.Base;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="synopsis">
    /// The Set-FcmFsConfig cmdlet updates the configuration parameters ofIBM Spectrum Protect for File Systems.
    /// </para>
    /// <para type="description">
    /// The Set-FcmFsConfig cmdlet updates the configuration parameters of IBM Spectrum Protect for File Systems. This must
    /// be run locally on the server/client being configured the first time this cmdlet is used.
    /// 
    /// If the configuration file does not exist, it will create one.If InputObject is not specified, values will be taken
    /// from the the preferences file, otherwise it will load the values from the object passed in
    /// 
    /// If parameters are passed in, they  will be used to update the preferences.
    /// 
    /// On saving the configuration file, it will return the number of successfully completed operations (i.e. should equal
    /// two) if Passthru is set, otherwise, it will return the configuration object in the pipeline.
    /// 
    /// If no settings need to be modified, simply run the cmdlet with no parameters other than ConfigFile and Passthru if  you
    /// want the object back.
    /// </para>
    /// 
    /// <example>
    /// <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -LANGUAGE ENU</code>
    /// <para>
    /// Specify English-language messages.
    /// </para>
    /// </example>
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -LOGFile 'e:\sampleFile' -LOGPrune 3</code>
    ///    <para>
    /// Specify the fully qualified path and file name of the operations log file. Limits the size of the operations log file. When the
    /// limit is reached, the oldest entries are removed.
    /// </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -BACKUPDESTINATION TSM</code>
    ///    <para>
    /// Limits the storage destination of a snapshot to one selected destination, either locally or on the server. If
    /// LOCAL or BOTH is specified, the local destination also has to be added to the volume settings (snapdiff =
    /// yes) via add-FcmFsVolumeConfig -<see cref="IBM.Taltavel.TSM.Cmdlets.FileSystem.AddFcmFsVolumeConfig.SNAPDIFF"/> yes.The option is only valid for the management class that uses the name specified in the -ManagementClassName paramater and overrides the setting of the BACKUPDESTination option in the gui-ini file. The client can only inspect the destination of a snapshot, if the snapshot resides in a location allowed by the option specification. See also "Specifying a Management Class for a Volume" in the IBM Spectrum Protect for File Systems manual.
    ///</para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -CAPACITYINFOINTERVAL 600</code>
    ///    <para>
    /// Specify the interval, which is queried for the used volume capacity in minutes. The Default is 60
    ///    </para>
    /// </example>
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -CAPACITYINFOLOCation c:\ProgramData\Taltavel\tsm\FcmFs</code>
    ///    <para>
    /// Specify the path for a file used to store capacity information on the local machine. Because this command does not require
    /// administrative rights, make sure that the directory protects the credentials in FSinfo.txt from being read or modified by
    /// unauthorized users
    ///    </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -DATEFORMAT 1</code>
    ///    <para>
    /// Specify the format for displaying  dates.  See table at end of help topic.
    ///    </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -IMPORTVSSSNAPSHOTSONLYWhenneeded</code>
    ///    <para>
    /// To import snapshots, only if they are not already imported at backup time. With this option, an additional snapshot is created and imported under the name IMAGE-BACKUP-T2, if there is already a Taltavel Storage Manager IMAGE-BACKUP-T1 imported snapshot. The created snapshot is deleted after successful backup processing without any further option setting.
    ///    </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -NUMBERFORMAT 1 </code>
    ///    <para>
    /// Specify the format you want to use to display numbers. Specify one of the supported alternatives.  See table at end of help topic.
    ///    </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -REMOTEDSMAGentnode tsmserver_fcmfs</code>
    ///    <para>
    /// Specify the name of the Taltavel Storage Manager server backup or archive node for the remote agent.
    /// </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -LOCALDSMAGentnode tsmserver_fcmfs</code>
    ///    <para>
    /// Specify the name of the Taltavel Storage Manager server backup or archive node for the devolved agent.
    /// </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -PRESNAPSHOTCMD cmd</code>
    ///    <para>
    /// Specify the command used on shadow copy command execution.
    /// </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -POSTSNAPSHOTCMD cmd</code>
    ///    <para>
    /// Specify the command used on shadow copy command execution.
    /// </para>
    /// </example>
    /// 
    /// <example>
    ///    <code>C:\Program Files\Taltavel\FcmFs&gt; Set-FcmFsConfig -TIMEFORMAT 1 </code>
    ///    <para>
    /// Specify the format for displaying times. See table at end of help topic.
    /// </para> 
    /// </example>
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123477)"></para>
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123475)">Get-FcmFsConfig</para>
    /// <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123474)">Set-FcmFsConnection</para>
    ///
    /// <para>
    /// **DATEFORMAT ** 
    /// Shoud be one of the following valid entries:
    /// 
    ///  1: MM/DD/YYYY
    /// 
    /// 2: DD-MM-YYYY 
    /// 
    /// 3: YYYY-MM-DD 
    /// 
    /// 4: DD.MM.YYYY 
    /// 
    /// 5: YYYY.MM.DD 
    /// 
    /// 6: YYYY/MM/DD 
    /// 
    /// 7: DD/MM/YYYY 
    ///
    /// * * NUMBERFORMAT** 
    /// 
    /// Shoud be one of the following valid entries:
    ///  
    ///  1: 1,000.00
    ///  
    /// 2: 1,000,00 (European)
    /// 
    /// 3: 1000.00
    /// 
    /// 4: 1000,00 (European)
    /// 
    /// 5: 1.000,00
    /// 
    /// 6: 1 000,00
    /// 
    /// ** TIMEFORMAT** 
    /// 
    /// Shoud be one of the following valid entries:
    /// 
    /// 1:10:00:00
    /// 
    /// 2: 13:00:00
    /// </para>
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "FcmFsConfig")]
    public class SetFcmFsConfig : CmdletBase_CommonSetConfig
    {
        /// <summary>
        /// <para type="description">
        /// used to update configuration settings from a specific object rathethen from the default data directory.
        /// </para>
        /// </summary>
        [ValidateNotNull]
        [Parameter(ValueFromPipeline = true)]
        public Object InputObject { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>BACKUPDESTination (enum)</value>
        /// <value>BACKUPDESTination (enum)</value>
        [ValidateSet("TSM", "Local", "Both")]
        [Parameter]
        public string BACKUPDESTination { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>DATEformat</value>
        /// <value>DATEformat</value>
        [ValidateRange(1, 7)]
        [Parameter]
        public int DATEformat { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>IMPORTVSSSNAPSHOTSONLYWhenneeded</value>
        [Parameter]
        public SwitchParameter IMPORTVSSSNAPSHOTSONLYWhenneeded { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>LANGUAGE (enum)</value>
        /// <value>LANGUAGE (enum)</value>
        [Parameter]
        [ValidateSet("ENU", "PTB", "CHS", "CHT", "FRA", "DEU", "ITA", "JPN", "KOR", "ESP")]
        public string LANGUAGE { get; set; }

        /// <summary>
        /// <para type="description">
        /// Node name of the local DSM agent
        /// </para>
        /// </summary>
        [Parameter]
        public String LOCALDSMAgentnode { get; set; }

        /// <summary>
        /// <para type="description">
        /// Format used to display numbers
        /// </para>
        /// </summary>
        [ValidateRange(1, 6)]
        [Parameter]
        public int NUMBERformat { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>PRESNapshotcmd</value>
        [Parameter]
        public String PRESNapshotcmd { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>POSTSNapshotcmd</value>
        [Parameter]
        public String POSTSNapshotcmd { get; set; }

        /// <summary>
        /// <para type="description">
        /// Node name of the remote DSM agent
        /// </para>
        /// </summary>
        [Parameter]
        public String REMOTEDSMAgentnode { get; set; }

        /// <summary>
        /// If passed, returns an object
        /// </summary>
        [Parameter]
        public SwitchParameter Passthru { get; set; }

        /// <summary>
        /// parameters
        /// </summary>
        /// <value>TIMEformat</value>
        [ValidateRange(1, 4)]
        [Parameter]
        public int TIMEformat { get; set; }

        /// <summary>
        /// Wraps the base context as an IFsContext.
        /// </summary>
        private IFsContext GetContext()
        {
            IFsContext retVal = new FsContext(base.GetContext());
            return retVal;
        }

        /// <summary>
        ///     ProcessRecord()
        /// </summary>
        protected override void ProcessRecord()
        {
            string cmdletName = "Set-FcmFsConfig";
            // base.ProcessRecord runs outside the try block, so an exception from it is not caught
            // by the handler below.
            base.ProcessRecord();

            FsConfigFileUtils util = new FsConfigFileUtils();
            FsConfigFile cfgFile = null;
            try
            {
                // A blank or whitespace ConfigFile falls back to the default file-system
                // configuration path.
                string fileSystemCfgFilePath = string.IsNullOrWhiteSpace(ConfigFile) ? Files.DpFileSystemCfgFile : ConfigFile;
                if (InputObject == null)
                {
                    // This check always passes because cfgFile was just set to null; the
                    // load-or-create path is the only one used when no InputObject is piped.
                    if (cfgFile == null)
                    {
                        cfgFile = util.Load(fileSystemCfgFilePath);
                        if (cfgFile == null)
                        {
                            // When Load returns null the file is created, so an update against a
                            // missing file starts from a new configuration.
                            cfgFile = util.Create(fileSystemCfgFilePath);
                        }
                    }
                }
                else
                {
                    // Only pipeline input wrapped in a PSObject is accepted; a bare object leaves
                    // cfgFile null and ends in the terminating error below.
                    PSObject psObject = InputObject as PSObject;
                    if (psObject != null)
                    {
                        FcmFsConfiguration fcmFsConfigurationItem = psObject.ImmediateBaseObject as FcmFsConfiguration;
                        if (psObject.ImmediateBaseObject != null)
                        {
                            // The switch matches on the full runtime type name, so renaming or
                            // moving either class silently stops that case from matching.
                            string objectType = psObject.ImmediateBaseObject.GetType().ToString();
                            switch (objectType)
                            {
                                case "Capability.Implementations.FileSystem.FsConfigFile":
                                    // This casts the unwrapped base object, not the PSObject
                                    // wrapper.
                                    cfgFile = psObject.ImmediateBaseObject as FsConfigFile;
                                    break;
                                case "IBM.Taltavel.TSM.Cmdlets.FileSystem.FcmFsConfiguration":
                                    // A piped FcmFsConfiguration, such as Get-FcmFsConfig output,
                                    // is converted field by field into a new FsConfigFile.
                                    cfgFile = GetFsConfigFileFromFcmFsConfiguration(fcmFsConfigurationItem);
                                    break;
                            }
                        }
                    }
                }
                // No usable configuration, because none was loaded, created or converted, ends the
                // cmdlet with a terminating error naming the path.
                if (cfgFile == null)
                {
                    string message = string.Format(FmString.CouldNotProcess, fileSystemCfgFilePath);
                    Exception ex = new Exception(message);
                    ThrowTerminatingError(new ErrorRecord(ex, cmdletName, ErrorCategory.InvalidArgument, ConfigFile));
                }
                // BoundParameters holds only the parameters the user actually passed, so only
                // those fields change; all others keep their loaded values. Case-insensitive keys
                // let "DateFormat" and "Language" match the declared DATEformat and LANGUAGE.
                Dictionary<string, object> dict =
                    new Dictionary<string, object>(MyInvocation.BoundParameters, StringComparer.InvariantCultureIgnoreCase);
                if (dict.ContainsKey("BACKUPDESTination")) { cfgFile.BackupDestination = this.BACKUPDESTination; }
                // CapacityInfoInterval, CapacityInfoLocation, LogFile and LogPrune are inherited
                // from the base class and are not declared in this file.
                if (dict.ContainsKey("CAPACITYINFOINTerval")) { cfgFile.CapacityInfoInterval = this.CapacityInfoInterval; }
                if (dict.ContainsKey("CAPACITYINFOLOCation")) { cfgFile.CapacityInfoLocation = this.CapacityInfoLocation; }
                // The integer formats are stored as strings, so DATEformat 3 is saved as "3".
                if (dict.ContainsKey("DateFormat")) { cfgFile.DateFormat =  this.DATEformat.ToString(); }
                // Passing the switch as -IMPORTVSSSNAPSHOTSONLYWhenneeded:$false binds it while
                // not present, which writes "No".
                if (dict.ContainsKey("IMPORTVSSSNAPSHOTSONLYWhenneeded")) { cfgFile.JITEnabled = this.IMPORTVSSSNAPSHOTSONLYWhenneeded.IsPresent ? "Yes" : "No"; }
                if (dict.ContainsKey("Language")) { cfgFile.Language = this.LANGUAGE; }
                if (dict.ContainsKey("LOCALDSMAgentnode")) { cfgFile.LocalDsmAgentNode = this.LOCALDSMAgentnode; }
                if (dict.ContainsKey("LOGFile")) { cfgFile.LogFile = this.LogFile; }
                if (dict.ContainsKey("LOGPrune")) { cfgFile.LogPrune = this.LogPrune; }
                if (dict.ContainsKey("NUMBERformat")) { cfgFile.NumberFormat = this.NUMBERformat.ToString(); }
                if (dict.ContainsKey("PRESNapshotcmd")) { cfgFile.PreSnapshotCmd = this.PRESNapshotcmd; }
                if (dict.ContainsKey("POSTSNapshotcmd")) { cfgFile.PostSnapshotCmd = this.POSTSNapshotcmd; }
                if (dict.ContainsKey("REMOTEDSMAgentnode")) { cfgFile.RemoteDsmAgentNode = this.REMOTEDSMAgentnode; }
                if (dict.ContainsKey("TIMEformat")) { cfgFile.TimeFormat = this.TIMEformat.ToString(); }
                
                // The file is saved to the resolved path even when the configuration came from
                // piped input.
                bool bSaved = util.Save(fileSystemCfgFilePath, cfgFile);
                // A failed save is reported through verbose output and as a non-terminating
                // error.
                WriteVerbose(String.Format("Configuration {0} saved to config file: {1}", (bSaved) ? "Was" : "Was not", fileSystemCfgFilePath));
                if (!bSaved)
                {
                    Exception saveEx = new Exception(string.Format(FmString.CouldNotProcess, fileSystemCfgFilePath));
                    WriteError(new ErrorRecord(saveEx, cmdletName, ErrorCategory.WriteError, ConfigFile));
                }
                else if (Passthru.IsPresent)
                {
                    // With Passthru the written object is the FsConfigFile itself, not an
                    // FcmFsConfiguration.
                    WriteObject(cfgFile);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, cmdletName, ErrorCategory.InvalidArgument, ConfigFile));
            }
        }

        /// <summary>
        /// Copies each string field one to one; an exception is traced and the partly filled object
        /// is still returned.
        /// </summary>
        FsConfigFile GetFsConfigFileFromFcmFsConfiguration(FcmFsConfiguration inputObject)
        {
            FsConfigFile fsConfigFile = new FsConfigFile();
            try
            {
                    fsConfigFile.BackupDestination = inputObject.BACKUPDESTination;
                    fsConfigFile.CapacityInfoInterval = inputObject.CAPACITYINFOINTerval;
                    fsConfigFile.CapacityInfoLocation = inputObject.CAPACITYINFOLOCation;
                    fsConfigFile.DateFormat = inputObject.DATEformat;
                    fsConfigFile.JITEnabled = inputObject.IMPORTVSSSNAPSHOTSONLYWhenneeded;
                    fsConfigFile.Language = inputObject.LANGuage;
                    fsConfigFile.LocalDsmAgentNode = inputObject.LOCALDSMAgentnode;
                    fsConfigFile.LogFile = inputObject.LOGFile;
                    fsConfigFile.LogPrune = inputObject.LOGPrune;
                    fsConfigFile.NumberFormat = inputObject.NUMBERformat;
                    fsConfigFile.PostSnapshotCmd = inputObject.POSTSNapshotcmd;
                    fsConfigFile.PreSnapshotCmd = inputObject.PRESNapshotcmd;
                    fsConfigFile.RemoteDsmAgentNode = inputObject.REMOTEDSMAgentnode;
                    fsConfigFile.TimeFormat = inputObject.TIMEformat;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return fsConfigFile;
        }
    }
}
