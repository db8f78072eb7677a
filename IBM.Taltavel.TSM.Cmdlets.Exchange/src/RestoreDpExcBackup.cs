/*
 * Restores backups of the named databases. GetContext gathers the backup type, destination,
 * method, source server, object, and the log and mount options into one restore component. It
 * makes that component the only entry of a fresh list on the context, along with context-level
 * settings such as the temporary log path, mount wait and DAG node. ProcessRecord connects the
 * manager's trace and status callbacks, runs RestoreExcBackup and reports a nonzero status code.
 * If the context could not be built, it stops without calling the manager. Every exit path pairs
 * the trace enter with a trace return.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;

using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    /// <summary>
    /// With no type switch PowerShell binds the default Full set, but Full itself is then false, so
    /// GetContext assigns no BackupType.
    /// </summary>
    [Cmdlet(VerbsData.Restore, "DpExcBackup", DefaultParameterSetName = "Full")]
    public class RestoreDpExcBackup : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        protected IExcContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);

            IExcContext ctx = new ExcContext(base.GetContext());

            try
            {
                IExcRestoreComponent comp = new ExcRestoreComponent();
                // Names are joined with commas, so DB1 and DB2 become "DB1,DB2".
                comp.Component = string.Join(",", Name);

                // Only one type switch can be bound, because each belongs to its own parameter
                // set.
                if (Full == true)
                {
                    comp.BackupType = "Full";
                }
                else
                    if (Differential == true)
                    {
                        comp.BackupType = "Differential";
                    }
                    else
                        if (Copy == true)
                        {
                            comp.BackupType = "Copy";
                        }
                        else
                            if (Incremental == true)
                            {
                                comp.BackupType = "Incremental";
                            }

                if (!string.IsNullOrEmpty(BackupDestination))
                {
                    comp.BackupDestination = BackupDestination;
                }

                if (!string.IsNullOrEmpty(BackupMethod))
                {
                    comp.BackupMethod = BackupMethod;
                }

                if (!string.IsNullOrEmpty(FromExcServer))
                {
                    comp.FromExcServer = FromExcServer;
                }

                if (!string.IsNullOrEmpty(Object))
                {
                    comp.Object = Object;
                }

                // The switches are copied whether or not they were given, unlike the string
                // options around them, which are set only when non-empty.
                comp.EraseExistingLogs = EraseExistingLogs;

                comp.InstantRestore_NO = NoInstantRestore;

                comp.MountDatabases = MountDatabases;

                if (!string.IsNullOrEmpty (IntoDB))
                {
                    comp.IntoDB = IntoDB;
                }

                if (!string.IsNullOrEmpty(Recover))
                {
                    comp.Recover = Recover;
                }

                if (!string.IsNullOrEmpty(StopServicesOnIr))
                {
                    comp.StopServicesOnIr = StopServicesOnIr;
                }

                if (!string.IsNullOrEmpty(TempLogRestorePath))
                {
                    // The value is read through the property getter, so what is stored is the
                    // result of GetResolvedPathFromPS, not the text as typed.
                    ctx.TempLogRestorePath = this.TempLogRestorePath;
                }

                // A new list replaces any component list the base context held, so this restore
                // carries exactly one component.
                ctx.RestoreComponents = new List<IExcRestoreComponent>();

                ctx.RestoreComponents.Add(comp);

                // The comparison ignores case. "Yes" gives true and "No" gives false, and when the
                // option is absent MountWait keeps its base value.
                if (!string.IsNullOrEmpty(MountWait))
                {
                    if (string.Compare(MountWait, "Yes", true) == 0)
                    {
                        ctx.MountWait = true;
                    }
                    else
                    {
                        ctx.MountWait = false;
                    }
                }

                if (string.IsNullOrEmpty(DAGNode) == false)
                {
                    ctx.DAGNode = DAGNode;
                }
            }
            catch (System.Exception ex)
            {
                // Returning null tells ProcessRecord to stop before any restore is attempted.
                WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.InvalidArgument, ConfigFile));
                ctx = null;
            }

            // ctx may be null here, and string.Format renders a null argument as empty text.
            Tm.TraceInformation(Tm.TraceFm, string.Format("Context -> {0}", ctx));

            Tm.TraceReturn (Tm.TraceFm);

            return ctx;
        }

        protected override void ProcessRecord()
        {
            Tm.TraceEnter(Tm.TraceFm);

            string ThisCommandName = "Restore-DpExcBackup";

            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                // Manager trace output is routed to the cmdlet's TraceCallback before any manager
                // call runs.
                icm.TraceMMC = TraceCallback;

                IExcContext c = GetContext();
                if (c == null)
                {
                    // This early exit also needs its trace return to match the TraceEnter above.
                    Tm.TraceReturn(Tm.TraceFm);
                    return;
                }
                c.commonStatusDelegate = CallbackFromUnmanaged;

                icm.RestoreExcBackup(c);

                if (c.Status.RC != 0)
                {
                    HandleErrorReporting(c, ErrorCategory.NotInstalled);
                }
            }
            catch (System.Exception ex)
            {
                WriteError(new ErrorRecord(ex, ThisCommandName, ErrorCategory.NotInstalled, null));
            }

            Tm.TraceReturn (Tm.TraceFm);
        }

        #region Arguments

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

        [Alias ("Server")]
        [Parameter (ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FromExcServer { get; set; }

        [ValidateSet("TSM", "Local")]
        [Parameter]
        public string BackupDestination { get; set; }

        [Parameter]
        [ValidateSet ("VSS", "VMVSS")]
        public string BackupMethod { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string DAGNode { get; set; }

        [Parameter]
        public SwitchParameter NoInstantRestore { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string IntoDB { get; set; }

        /// <summary>
        /// Holds the value as given; the public property resolves it on every read.
        /// </summary>
        private string _tempLogRestorePath = null;

        [Parameter]
        public SwitchParameter MountDatabases { get; set; }

        /// <summary>
        /// GetContext turns this into a boolean on the context.
        /// </summary>
        [Parameter]
        [ValidateSet("Yes", "No")]
        public string MountWait { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string Object { get; set; }

        [Parameter]
        [ValidateSet("APPLYALLlogs", "APPLYRESToredlogs")]
        public string Recover { get; set; }

        /// <summary>
        /// The getter returns GetResolvedPathFromPS of the stored value, not the stored value
        /// itself.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public string TempLogRestorePath
        {
            get
            {
                return base.GetResolvedPathFromPS(_tempLogRestorePath);
            }

            set
            {
                _tempLogRestorePath = value;
            }
        }


        /// <summary>
        /// Declared only in the Full and Copy sets, so it cannot be combined with -Incremental or
        /// -Differential.
        /// </summary>
        [Parameter(ParameterSetName = "Full")]
        [Parameter(ParameterSetName = "Copy")]
        public SwitchParameter EraseExistingLogs { get; set; }

        [Parameter]
        [ValidateSet("Yes", "No")]
        public string StopServicesOnIr { get; set; }
        #endregion
    }

}
