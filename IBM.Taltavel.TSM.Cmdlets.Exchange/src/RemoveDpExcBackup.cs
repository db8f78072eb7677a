/*
 * Deletes backups that match the given names and backup type. GetContext packs the request into
 * one restore component (names, type, destination, server, object) on a context that may also
 * carry a DAG node and an age limit. ProcessRecord hands that context to the capability manager's
 * DeleteExcBackup and reports a nonzero status code afterwards.
 */
using System;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Remove, "DpExcBackup")]
    public class RemoveDpExcBackup : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        #region Constructors

        public RemoveDpExcBackup()
        {
            // -1 marks "not given". ValidateRange keeps bound values between 0 and 9999, so only a
            // supplied value passes the check in GetContext.
            OlderThan = -1;
        }

        #endregion Constructors

        #region Protected Methods

        protected IExcContext GetContext()
        {
            IExcContext ctx = new ExcContext(base.GetContext());

            if (string.IsNullOrEmpty(DAGNode) == false)
            {
                ctx.DAGNode = DAGNode;
            }

            // 0 is a valid age and is passed on; only the -1 default is skipped.
            if (OlderThan >= 0)
            {
                ctx.OlderThan = OlderThan;
            }

            ExcRestoreComponent comp = new ExcRestoreComponent ();

            // Names are joined with commas, so DB1 and DB2 become "DB1,DB2".
            comp.Component = string.Join(",", Name);
            // Each type switch is mandatory in its own parameter set, so the bound set's name is
            // the chosen type, for example Copy when -Copy is given.
            comp.BackupType = base.ParameterSetName;

            if (! string.IsNullOrEmpty (BackupDestination))
            {
                comp.BackupDestination = BackupDestination;
            }
            else
            {
                // Without -BackupDestination, the destination already on the base context is used.
                comp.BackupDestination = ctx.BackupDestination;
            }

            if (!string.IsNullOrEmpty (FromExcServer))
            {
                comp.FromExcServer = FromExcServer;
            }

            if (!string.IsNullOrEmpty (Object))
            {
                comp.Object = Object;
            }

            // Appends to the component list the context already holds instead of replacing it.
            ctx.RestoreComponents.Add (comp);

            return ctx;
        }

        #endregion Protected Methods

        #region Private Methods

        protected override void ProcessRecord()
        {
            string ThisCommandName = "Remove-DpExcBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                IExcContext c = GetContext();
                c.commonStatusDelegate = CallbackFromUnmanaged;

                icm.DeleteExcBackup(c);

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

        /// <summary>
        /// Required and positional; ValidateCount rejects an empty array.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        [ValidateCount(1, Int32.MaxValue)]
        public string[] Name { get; set; }

        [Parameter(ParameterSetName = "Full", Mandatory = true)]
        public SwitchParameter Full { get; set; }

        [Parameter(ParameterSetName = "Copy", Mandatory = true)]
        public SwitchParameter Copy { get; set; }

        [Parameter(ParameterSetName = "Incremental", Mandatory = true)]
        public SwitchParameter Incremental { get; set; }

        [Parameter(ParameterSetName = "Differential", Mandatory = true)]
        public SwitchParameter Differential { get; set; }

        [Parameter]
        [ValidateSet ("TSM", "Local")]
        public string BackupDestination { get; set; }

        [Parameter]
        [ValidateSet("VSS")]
        public string BackupMethod { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string DAGNode { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string FromExcServer { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string Object { get; set; }

        [Parameter]
        [ValidateRange (0, 9999)]
        public int OlderThan { get; set; }

        #endregion Parameters
    }
}
