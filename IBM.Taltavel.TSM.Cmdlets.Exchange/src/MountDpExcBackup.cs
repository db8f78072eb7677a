/*
 * Mounts a backup. The mount parameters from the base context are wrapped into a context, and the
 * server from -FromExcServer is added when given. The capability manager then mounts it, with
 * status messages routed back through the cmdlet's callback. The outcome is read from the
 * context's Status, and a nonzero code is reported through HandleErrorReporting.
 */
using System.Management.Automation;
using System;
using Valmebex.Cmdlets.Base;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Capability.Contracts.Common;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsData.Mount, "DpExcBackup")]
    public class MountDpExcBackup : CmdletBase_CommonMountBackup
    {
        #region Constructors

        public MountDpExcBackup()
        {
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// An exception while filling the context is written as an InvalidArgument error naming
        /// ConfigFile. The context is still returned and used for the mount.
        /// </summary>
        protected IExcContext GetContext()
        {
            IExcContext ctx = new ExcContext(base.GetContext());

            try
            {
                if (!string.IsNullOrEmpty(FromExcServer))
                {
                    ctx.ExcServer = FromExcServer;
                }
            }
            catch (System.Exception ex)
            {
                WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.InvalidArgument, ConfigFile));
            }

            return ctx;
        }
        #endregion Protected Methods

        #region Private Methods

        protected override void ProcessRecord()
        {
            string ThisCommandName = "Mount-DpExcBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                IExcContext c = GetContext();
                c.commonStatusDelegate = CallbackFromUnmanaged;

                // The call's return value is not used; success or failure is taken from c.Status
                // below.
                icm.MountExcBackup(c);

                if (c.Status.RC != 0)
                {
                    HandleErrorReporting(c, ErrorCategory.NotInstalled);
                }
            }
            catch (System.Exception ex)
            {
                WriteError(new ErrorRecord(ex, ThisCommandName, ErrorCategory.NotInstalled, null));
            }
        }

        #endregion Private Methods

        #region Parameters

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string FromExcServer { get; set; }

        #endregion Parameters
    }
}
