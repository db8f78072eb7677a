/*
 * Reads the file-system configuration in one of two ways, chosen by the Private switch. With
 * Private, the configuration file is loaded directly through FsConfigFileUtils from ConfigFile, or
 * from the default path when ConfigFile is blank, and the loaded object is written as is. Without
 * it, a context carrying the status and trace callbacks is passed to the capability manager. When
 * the context's return code is 0, the returned file's fields are copied into an
 * FcmFsConfiguration; otherwise the failure goes to HandleErrorReporting. Any exception is traced
 * and reported as a non-terminating InvalidArgument error whose target is ConfigFile.
 */
using System;
using System.Management.Automation;
using Valmebex.Cmdlets.Base;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    ///     <para type="synopsis">
    ///         The Get-FcmFsConfig cmdlet retrieves configuration information for IBM Spectrum Protect for File Systems.
    ///     </para>
    ///     <para type="description">
    ///         Get-FcmFsConfig cmdlet retrieves information about the configuration of IBM Spectrum Protect for FileSystems.
    ///     </para>
    ///     <example>
    ///         <code>C:\Program Files\Taltavel\FcmFs&gt; Get-FcmFsConfig</code>
    ///         <para>
    ///             Show configuration information for IBM Spectrum Protect for FileSystems
    ///         </para>
    ///     </example>
    ///     <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123475)"></para>
    ///     <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123477)">Set-FcmFsConfig</para>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsConfig")]
    public class GetFcmFsConfig : CmdletBaseG1
    {
        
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
            const string cmdletName = "Get-FcmFsConfig";
            // This call sits outside the try, so an exception it throws is not caught by the
            // handler below.
            base.ProcessRecord();
            IFsConfigFile cfgFile = null;
            try
            {
                if (Private.IsPresent)
                {
                    // A null, empty or whitespace-only ConfigFile selects Files.FsConfigFile; for
                    // example, "  " loads the default file.
                    string fileSystemCfgFilePath = string.IsNullOrWhiteSpace(ConfigFile) ? Files.FsConfigFile : ConfigFile;
                    FsConfigFileUtils util = new FsConfigFileUtils();
                    cfgFile = util.Load(fileSystemCfgFilePath);
                    // Passing false writes the loaded object as a single item without enumerating
                    // it.
                    WriteObject(cfgFile, false);
                }
                else
                {
                    ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                    IFsContext context = GetContext();
                    context.CommonStatusDelegate = CallbackFromUnmanaged;
                    capMgr.TraceMMC = TraceCallback;
                    // Success is judged afterwards from context.Status, not from the returned
                    // object.
                    cfgFile = capMgr.GetFsConfig(context);

                    // check status and return object
                    if (context.Status.RC == 0)
                    {
                        // Built only when RC is 0, so a failed call produces no configuration
                        // output.
                        FcmFsConfiguration fcmFsConfiguration = new FcmFsConfiguration();
                        fcmFsConfiguration.BACKUPDESTination = cfgFile.BackupDestination;
                        fcmFsConfiguration.CAPACITYINFOINTerval = cfgFile.CapacityInfoInterval;
                        fcmFsConfiguration.CAPACITYINFOLOCation = cfgFile.CapacityInfoLocation;
                        // CONFIGfile reports Files.DpFileSystemCfgFile, not the ConfigFile
                        // parameter or any value read from cfgFile.
                        fcmFsConfiguration.CONFIGfile = Files.DpFileSystemCfgFile;
                        fcmFsConfiguration.DATEformat = cfgFile.DateFormat;
                        // A null or empty JITEnabled is shown as "No"; any other value, such as
                        // "Yes", is passed through unchanged.
                        fcmFsConfiguration.IMPORTVSSSNAPSHOTSONLYWhenneeded = string.IsNullOrEmpty(cfgFile.JITEnabled) ? "No" : cfgFile.JITEnabled;
                        fcmFsConfiguration.LANGuage = cfgFile.Language;
                        fcmFsConfiguration.LOCALDSMAgentnode = cfgFile.LocalDsmAgentNode;
                        fcmFsConfiguration.LOGFile = cfgFile.LogFile;
                        fcmFsConfiguration.LOGPrune = cfgFile.LogPrune;
                        fcmFsConfiguration.NUMBERformat = cfgFile.NumberFormat;
                        fcmFsConfiguration.POSTSNapshotcmd = cfgFile.PostSnapshotCmd;
                        fcmFsConfiguration.PRESNapshotcmd = cfgFile.PreSnapshotCmd;
                        fcmFsConfiguration.REMOTEDSMAgentnode = cfgFile.RemoteDsmAgentNode;
                        fcmFsConfiguration.TIMEformat = cfgFile.TimeFormat;
                        WriteObject(fcmFsConfiguration, false);
                    }
                    else
                    {
                        // A nonzero RC sends the whole context to HandleErrorReporting, so its
                        // status can be turned into error records.
                        HandleErrorReporting(context, ErrorCategory.NotSpecified);
                    }
                }


            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // ConfigFile is used as the error target, and it may be null when the default path
                // was used.
                WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.InvalidArgument,
                    ConfigFile));
            }
        }
        
    }
}
