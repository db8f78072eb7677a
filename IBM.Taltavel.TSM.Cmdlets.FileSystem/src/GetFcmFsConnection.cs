using System;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    ///     <para type="synopsis">
    ///     The Get-FcmFsConnection cmdlet retrieves configuration information for a specified Taltavel Storage Manager for File
    ///     Servers.
    ///     </para>
    ///     <para type="description">
    ///     The Get-FcmFsConnection cmdlet retrieves Domain, Policy, Server, Node,
    ///     MgmtClass, Compression, Password, ClientDeduplication, and
    ///     PasswordDir information for a specified Taltavel Storage Manager server.
    ///     </para>
    ///     <example>
    ///         <code>C:\Program Files\Taltavel\TSM\FcmFs&gt; Get-FcmFsConnection</code>
    ///         <para>
    ///         Retrieves configuration information for a specified Taltavel Storage Manager for File Servers (ConfigFile
    ///         parameter defaulted to Fs.ini). The connected TSM server is determined by the configuration information
    ///         in dsm.sys.
    ///         </para>
    ///     </example>
    ///     <example>
    ///         <code>C:\Program Files\Taltavel\TSM\FcmFs&gt; Get-FcmFsConnection -ConfigFile fs1.ini</code>
    ///         <para>Retrieves configuration information for file system data from fs1.ini.</para>
    ///     </example>
    ///     <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123472)"></para>
    ///     <para type="link" uri="(http://go.microsoft.com/fwlink/?LinkID=123474)">Set-FcmFsConnection</para>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsConnection")]
    public class GetFcmFsConnection : CmdletBaseG1G2
    {
        /// <summary>
        /// Wraps the base cmdlet context in a file-system context so the capability manager
        /// receives the shared parameters, including ConfigFile, as an IFsContext.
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
            string cmdletName = "Get-FcmFsConnection";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                // Callbacks must be wired before the capability call, or status and messages from
                // the unmanaged layer are not routed back to this cmdlet.
                context.CommonStatusDelegate = CallbackFromUnmanaged;
                capMgr.TraceMMC = TraceCallback;
                // This call fills context.Status as a side effect, and the branches below read
                // that status rather than a return code.
                ITsmConnectionInfo tsmConnectionInfo = capMgr.GetFcmTsmConnectionInformation(context);

                // With Private set, the raw connection object is written unchanged and the return
                // code is not checked here.
                if (context.Private)
                {
                    base.WriteObject((object) tsmConnectionInfo, false);
                }
                else
                {
                    // check status and return object
                    if (context.Status.RC == 0)
                    {
                        FcmFsConnection fcmFsConnection = new FcmFsConnection();
                        // A null result with RC 0 still yields an FcmFsConnection, but one with
                        // every property left null.
                        if (tsmConnectionInfo != null)
                        {
                            fcmFsConnection.ActivePolicySet = tsmConnectionInfo.ActivePolicySet;
                            fcmFsConnection.CompressionMode = tsmConnectionInfo.CompressionMode;
                            fcmFsConnection.DefaultManagementClass = tsmConnectionInfo.DefaultMgmtClass;
                            fcmFsConnection.DomainName = tsmConnectionInfo.DomainName;
                            fcmFsConnection.NodeName = tsmConnectionInfo.Nodename;
                            fcmFsConnection.NetworkHostNameofServer = tsmConnectionInfo.ServerNetworkHostName;
                            fcmFsConnection.TSMAPIVersion = tsmConnectionInfo.TsmApiVersion;
                            fcmFsConnection.TSMServerName = tsmConnectionInfo.ServerName;
                            fcmFsConnection.TSMServerType = tsmConnectionInfo.ServerType;
                            fcmFsConnection.TSMServerVersion = tsmConnectionInfo.ServerVersion;
                        }
                        base.WriteObject((object) fcmFsConnection, false);
                    }
                    else
                    {
                        // A non-zero RC is reported through the shared error handler and nothing
                        // is written to the pipeline.
                        HandleErrorReporting(context, ErrorCategory.NotSpecified);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from base.ProcessRecord, is traced and written as a
                // non-terminating error tagged with ConfigFile.
                Tm.TraceException(Tm.TraceFm, e);
                base.WriteError(new ErrorRecord(e,
                    cmdletName,
                    ErrorCategory.InvalidArgument,
                    ConfigFile));
            }
        }
    }
}
