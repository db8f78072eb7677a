/*
 * Lists databases as pipeline objects. A context built from the base parameters goes to the
 * capability manager's GetAllExcDbInfo together with the server name. When the context is Private,
 * each returned item is written as it is; otherwise it is mapped to a database object carrying
 * name, online status, DAG status, circular logging and recovery flag. A nonzero status code is
 * reported after output.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Get, "DpExcComponent")]
    public class GetDpExcComponent : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        #region Constructors

        public GetDpExcComponent()
        {
            // Starts as an empty string rather than null, so the query receives "" when
            // -FromExcServer is not given. Validation applies only to values bound from the
            // command line.
            FromExcServer = string.Empty;
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Adds nothing to the base context; it only wraps it in the context type the manager
        /// expects.
        /// </summary>
        private IExcContext GetContext()
        {
            IExcContext ctx = new ExcContext(base.GetContext());

            return ctx;
        }

        #endregion Protected Methods

        #region Private Methods

        protected override void ProcessRecord()
        {
            string ThisCommandName = "Get-DpExcComponent";

            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                IExcContext c = GetContext();
                c.commonStatusDelegate = CallbackFromUnmanaged;

                List<IExcBackupItem> cmp = icm.GetAllExcDbInfo(c, FromExcServer);

                // Writing with enumeration emits each item separately instead of the list as one
                // object.
                if (c.Private == true)
                {
                    WriteObject (cmp, true);
                }
                else
                {
                    foreach (IExcBackupItem comp in cmp)
                    {
                        FcmExcDatabase cmp1 = new FcmExcDatabase
                        {
                            CircularLogging = comp.CircularLogging,
                            DAGStatus = comp.Replica,
                            Name = comp.DbName,
                            OnlineStatus = comp.Status,
                            Recovery = comp.Recovery
                        };

                        WriteObject(cmp1);
                    }

                }

                if (c.Status.RC != 0)
                {
                    HandleErrorReporting (c, ErrorCategory.NotInstalled);
                }
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, ThisCommandName, ErrorCategory.NotInstalled, null));
            }
        }

        #endregion Private Methods

        #region Parameters

        [Parameter (Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string FromExcServer { get; set; }

        #endregion Parameters
    }
}
