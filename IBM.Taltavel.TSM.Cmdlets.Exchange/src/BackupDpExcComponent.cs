/*
 * Implements the Backup-DpExcComponent PowerShell cmdlet, which backs up one or more named
 * Exchange components. Bound parameters are copied into an IExcContext by GetContext, and
 * ProcessRecord hands that context to the Exchange capability manager's BackupExcComponent call.
 * The manager reports its outcome through context.Status. A non-zero return code goes to
 * HandleErrorReporting, and any exception becomes a non-terminating PowerShell error.
 */
using System;
using System.Management.Automation;
using System.Linq;

using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using FmCommon = Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    /// <summary>
    /// Each backup-type switch sits in its own parameter set, so at most one can be given. When
    /// none is given, PowerShell resolves to the "Full" set, and GetContext likewise defaults to
    /// Full.
    /// </summary>
    [Cmdlet(VerbsData.Backup, "DpExcComponent", DefaultParameterSetName = "Full")]
    public class BackupDpExcComponent : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        /// <summary>
        /// Mandatory and positional, and ValidateCount(1, ...) rejects an empty array. GetContext
        /// therefore always has at least one component name.
        /// </summary>
        [ParameterAttribute(Position = 0, Mandatory = true)]
        [ValidateCount(1, Int32.MaxValue)]
        public string[] Name
        {
            get;
            set;
        }

        [ParameterAttribute(ParameterSetName = "Full")]
        public SwitchParameter Full
        {
            get;
            set;
        }

        [ParameterAttribute(ParameterSetName = "Copy")]
        public SwitchParameter Copy
        {
            get;
            set;
        }

        [ParameterAttribute(ParameterSetName = "Incremental")]
        public SwitchParameter Incremental
        {
            get;
            set;
        }

        [ParameterAttribute(ParameterSetName = "Differential")]
        public SwitchParameter Differential
        {
            get;
            set;
        }

        [ValidateSet("TSM", "Local", "BOTH")]
        [ParameterAttribute]
        public string BackupDestination
        {
            get;
            set;
        }

        [ParameterAttribute]
        [ValidateSet("Yes", "No")]
        public string MountWait
        {
            get;
            set;
        }

        [ParameterAttribute]
        [ValidateNotNullOrEmpty]
        public string DAGNode
        {
            get;
            set;
        }

        [ParameterAttribute]
        public string[] ExcludeDB
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter ExcludeNonDAGDbs
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter ExcludeDAGActive
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter ExcludeDAGPassive
        {
            get;
            set;
        }

        /// <summary>
        /// ValidateRange only checks values that are actually bound. The -1 set in the constructor
        /// therefore survives when the parameter is omitted, and GetContext reads it as "not
        /// given".
        /// </summary>
        [ValidateRange(1, 9999)]
        [ParameterAttribute]
        public int MinimumBackupInterval
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter Offload
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter PreferDAGPassive
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter UpdateMailboxInfoOnly
        {
            get;
            set;
        }

        [ParameterAttribute]
        [ValidateSet("Yes", "No", "SKIPDBANDLOGCHECKIFHEALTHY", "SKIPDBCHECKIFHEALTHY")]
        public string SkipIntegrityCheck
        {
            get;
            set;
        }

        public BackupDpExcComponent()
            : base()
        {
            // A value of -1 is outside the accepted range 1-9999, so it can only mean "not
            // supplied". GetContext then skips MinimunBackupInterval and leaves the context
            // default in place.
            this.MinimumBackupInterval = -1;
        }

        /// <summary>
        /// Translates the bound parameters into a fresh ExcContext built on the base context.
        /// Optional string parameters are only copied when non-empty, so the context keeps its own
        /// defaults for anything the user left out.
        /// </summary>
        protected IExcContext GetContext()
        {
            IExcContext impl = new ExcContext(base.GetContext());

            try
            {
                impl.Components = this.Name.ToList<string>();
                // Full is set first so the result is Full even when no type switch is present. The
                // branches below can only replace it.
                impl.BackupType = "Full";
                if ((bool)this.Full)
                {
                    impl.BackupType = "Full";
                }
                else if ((bool)this.Differential)
                {
                    impl.BackupType = "Differential";
                }
                else if ((bool)this.Copy)
                {
                    impl.BackupType = "Copy";
                }
                else if ((bool)this.Incremental)
                {
                    impl.BackupType = "Incremental";
                }
                if (!String.IsNullOrEmpty(this.BackupDestination))
                {
                    impl.BackupDestination = BackupDestination;
                }
                if (!String.IsNullOrEmpty(this.DAGNode))
                {
                    impl.DAGNode = this.DAGNode;
                }
                if (!String.IsNullOrEmpty(this.MountWait))
                {
                    // The comparison ignores case, so "yes" counts as "Yes", and any other
                    // accepted value ("No") gives false. When MountWait is omitted the context's
                    // MountWait is never touched.
                    if (String.Compare(this.MountWait, "Yes", true) == 0)
                    {
                        impl.MountWait = true;
                    }
                    else
                    {
                        impl.MountWait = false;
                    }
                }
                if (this.ExcludeDB != null)
                {
                    // Database names are passed as one comma-separated string, for example
                    // {"DB1","DB2"} becomes "DB1,DB2".
                    impl.ExcludeDB = String.Join(",", this.ExcludeDB);
                }
                impl.ExcludeNonDAGDbs = (bool)this.ExcludeNonDAGDbs;
                impl.ExcludeDAGActive = (bool)this.ExcludeDAGActive;
                impl.ExcludeDAGPassive = (bool)this.ExcludeDAGPassive;
                impl.Offload = (bool)this.Offload;
                // Passed through unconverted, including null when the parameter was not given.
                impl.SkipIntegrityCheck = this.SkipIntegrityCheck;
                // Only positive values are copied, which skips the -1 sentinel. Because the value
                // is known to be above 0 here, the cast to uint keeps it unchanged, for example 60
                // becomes 60u.
                if (MinimumBackupInterval > 0)
                {
                    impl.MinimunBackupInterval = (uint)MinimumBackupInterval;
                }
                impl.PreferDAGPassive = (bool)this.PreferDAGPassive;
                impl.UpdateMailboxInfoOnly = (bool)this.UpdateMailboxInfoOnly;
            }
            catch (Exception e)
            {
                // The error is written but the partly filled context is still returned.
                // ProcessRecord then goes on to run the backup with it.
                base.WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.InvalidArgument, this.ConfigFile));
            }

            return impl;
        }
        protected override void ProcessRecord()
        {
            const String CmdAlias = "Backup-DpExcComponent";

            try
            {
                base.ProcessRecord();
                ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
                IExcContext context = this.GetContext();
                // The status callback is attached before the backup call so that progress from the
                // unmanaged side reaches the base class's CallbackFromUnmanaged.
                context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);
                capMgr.BackupExcComponent(context);
                // The manager signals failure through context.Status.RC rather than by throwing,
                // so the return code has to be checked explicitly.
                if (context.Status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.WriteError);
                }

            }
            catch (Exception e)
            {
                base.WriteError(new ErrorRecord(e, CmdAlias, ErrorCategory.WriteError, null));
            }
        }

    }
}
