/*
 * Adds optional remote computer, user and password parameters and applies them to the context that
 * the base class builds. GetContext gets the base context first, then sets each remote field only
 * when its parameter holds a non-empty string, so any parameter left out keeps whatever value the
 * base supplied. A failure while copying is written as a non-terminating ReadError record tied to
 * ConfigFile, and the context is still returned.
 */
using Valmebex.Diagnostics.Tracing;
using System;
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonMountAndUnmountBackup : CmdletBaseG1G2
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string RemoteComputer { get; set; }
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string RemoteComputerUser { get; set; }
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string RemoteComputerPassword { get; set; }

        /// <summary>
        /// Subclasses hide this method with new and call it as base.GetContext, so the remote
        /// settings go on before their own values.
        /// </summary>
        protected new Capability.Contracts.Common.IContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);

            var context = base.GetContext();
            try
            {
                if (!string.IsNullOrEmpty(RemoteComputer))
                {
                    context.RemoteComputer = RemoteComputer;
                }
                if (!string.IsNullOrEmpty(RemoteComputerUser))
                {
                    context.RemoteComputerUser = RemoteComputerUser;
                }
                if (!string.IsNullOrEmpty(RemoteComputerPassword))
                {
                    context.RemoteComputerPwd = RemoteComputerPassword;
                }
            }
            catch (Exception exception)
            {
                WriteError(new ErrorRecord(exception, "GetContext", ErrorCategory.ReadError, ConfigFile));
            }

            // Only the computer and user names are traced; the password is kept out of the log.
            Tm.TraceInformation(Tm.TraceFm, String.Format("context.RemoteComputer:{0} context.RemoteComputerUser:{1}", context.RemoteComputer, context.RemoteComputerUser));
            Tm.TraceReturn(Tm.TraceFm);
            return context;
        }
    }
}
