/*
 * Implements Get-DpExcConfig, which writes the Exchange data-protection configuration to the
 * pipeline. There are two paths. In private mode the configuration file is loaded directly and the
 * loaded object is written as is. Otherwise the capability manager's GetTdpConfig is called and,
 * on success, each setting is copied into an FcmExcConfiguration for output. In both cases a
 * non-zero context status is reported afterwards, and any exception becomes an InvalidArgument
 * error.
 */
using System;
using System.Management.Automation;

using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using FmCommon = Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using System.Management.Automation.Runspaces;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;
using Dp.Client;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Get, "DpExcConfig")]
    public class GetDpExcConfig : Valmebex.Cmdlets.Base.CmdletBaseG1
    {
        private IExcContext GetContext()
        {
            IExcContext impl = new ExcContext(base.GetContext());
            return impl;
        }

        protected override void ProcessRecord()
        {
            const string cmdAlias = "Get-DpExcConfig";

            base.ProcessRecord();
            IExcConfigFile config = null;

            try
            {
                base.ProcessRecord();

                IExcContext context = this.GetContext();
                // Private mode reads the file locally and never calls the capability manager.
                if (context.Private)
                {
                    // When no ConfigFile is given in the context, the default Exchange
                    // configuration file path from Valmebex.Common.Files is used.
                    string configFile = String.IsNullOrEmpty(context.ConfigFile) ? Valmebex.Common.Files.DpExchangeCfgFile : context.ConfigFile;
                    ExcConfigFileUtils configUtils = new ExcConfigFileUtils();
                    config = configUtils.Load(configFile);
                    base.WriteObject(config);
                }
                else
                {
                    context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);
                    ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
                    config = capMgr.GetTdpConfig(context);

                    // The mapped object is only built and written when the manager returned RC 0.
                    // On failure nothing is written here.
                    if (context.Status.RC == 0)
                    {
                        // Copies each manager setting one to one into the output object's property
                        // of matching meaning, including the VMC host, user and password values.
                        FcmExcConfiguration fcmExcConfig = new FcmExcConfiguration();
                        fcmExcConfig.BACKUPDESTination = config.BackupDestination;
                        fcmExcConfig.CAPACITYINFOINTerval = config.CapacityInfoInterval;
                        fcmExcConfig.CAPACITYINFOLOCation = config.CapacityInfoLocation;
                        fcmExcConfig.CLIENTAccessserver = config.ClientAcessServer;
                        fcmExcConfig.DAGNODe = config.DagNode;
                        fcmExcConfig.DATEformat = config.DateFormat;
                        fcmExcConfig.IMPORTVSSSNAPSHOTSONLYWhenneeded = config.ImportVssSnapshotOnlyWhenNeeded;
                        fcmExcConfig.LANGuage = config.Language;
                        fcmExcConfig.LOCALDSMAgentnode = config.LocalDsmAgentNode;
                        fcmExcConfig.LOGFile = config.LogFile;
                        fcmExcConfig.LOGPrune = config.LogPrune;
                        fcmExcConfig.MOUNTWait = config.MountWait;
                        fcmExcConfig.NUMberformat = config.NumberFormat;
                        fcmExcConfig.REMOTEDSMAgentnode = config.RemoteDsmAgentNode;
                        fcmExcConfig.TEMPDBRestorepath = config.TempDbRestorePath;
                        fcmExcConfig.TEMPLOGRestorepath = config.TempLogRestorePath;
                        fcmExcConfig.TIMEformat = config.TimeFormat;
                        fcmExcConfig.STOREMAILBOXInfo = config.StoreMailboxInfo;
                        fcmExcConfig.STOPservicesonir = config.StopServicesOnIr;
                        fcmExcConfig.VEBACKUPNode = config.VEBACKUPNode;
                        fcmExcConfig.VMCHost = config.VMCHost;
                        fcmExcConfig.VMCUser = config.VMCUser;
                        fcmExcConfig.VMCPassword = config.VMCPassword;

                        // Passing false writes the configuration as a single object instead of
                        // enumerating it.
                        base.WriteObject(fcmExcConfig, false);
                    }
                }

                // This check runs after either branch, so a failure status from the manager call
                // leads to error reporting.
                if (context.Status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.WriteError);
                }
            }
            catch (Exception e)
            {
                base.WriteError(new ErrorRecord(e, cmdAlias, ErrorCategory.InvalidArgument, null));
            }
        }
    }
}
