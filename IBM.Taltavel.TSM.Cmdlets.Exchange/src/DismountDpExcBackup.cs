/*
 * Unmounts a backup. After the base class processes its record, the base context is wrapped into a
 * context whose status messages go back through the cmdlet's callback, and the capability manager
 * is asked to unmount it. A nonzero return code is reported through HandleErrorReporting, and any
 * exception becomes a non-terminating error record.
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
    [Cmdlet(VerbsData.Dismount, "DpExcBackup")]
    public class DismountDpExcBackup : CmdletBase_CommonUnmountBackup
    {
        #region Constructors

        public DismountDpExcBackup ()
        {
        }

        #endregion Constructors

        #region Private Methods

        protected override void ProcessRecord()
        {
            string ThisCommandName = "Dismount-DpExcBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                IExcContext c = new ExcContext(base.GetContext());
                c.commonStatusDelegate = CallbackFromUnmanaged;

                IExcStatus status = icm.UnmountExcBackup(c);

                // The code comes from the status returned by the call, and only a nonzero value is
                // treated as failure.
                if (status.RC != 0)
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
    }
}
