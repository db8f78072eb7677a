/*
 * Adds TSM node, option file, password and Force parameters, filling them into the context after
 * the config and log values from CmdletBaseG1. Unless -Private is given it also installs the
 * interactive TSM password callback from CmdletBase, passing -Force so forced runs report a
 * security error instead of prompting. The trace records node and option file but not the
 * password.
 */
using Valmebex.Common;

using System;
using System.Management.Automation;

using Capability.Contracts.Common;

using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBaseG1G2 : CmdletBaseG1
    {
        [Parameter(Mandatory = false)]
        public SwitchParameter Force;

        /// <summary>
        /// The node name used by TSM
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TsmNode { get; set; }

        /// <summary>
        /// Raw value; the TsmOptFile getter resolves it through the provider on each read.
        /// </summary>
        private string _tsmOptFile = null;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TsmOptFile
        {
            get
            {
                return GetResolvedPathFromPS(_tsmOptFile);
            }
            set
            {
                _tsmOptFile = value;
            }
        }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmPassword { get; set; }

        /// <summary>
        /// Create context for initialize module from cmdlets
        /// </summary>
        /// <returns>Prepared context</returns>
        protected IContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);
            IContext context = base.GetContext();
            try
            {
                // Set Nodename & OptFile
                if (TsmNode != null && TsmNode.Length > 0)
                {
                    context.TsmNodename = TsmNode;
                }

                if (TsmOptFile != null && TsmOptFile.Length > 0)
                {
                    context.TsmOptFile = TsmOptFile;
                }

                // A supplied password is stored so the callback can return it for an
                // existing-password check without prompting.
                if (TsmPassword != null && TsmPassword.Length > 0)
                {
                    context.TsmPassword = TsmPassword;
                }

                // With -Private no callback is installed here, so the context keeps whatever
                // callback it already had.
                if (!Private.IsPresent)
                {
                    TsmPasswordCheck(context, Force.IsPresent);
                }
            }
            catch (Exception e)
            {
                // If an earlier step throws, later ones, including the callback setup, are skipped
                // and the error is written as non-terminating.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, context));
            }
            Tm.TraceInformation(Tm.TraceFm, String.Format("context.TsmNodename:{0} context.TsmOptFile:{1}", context.TsmNodename, context.TsmOptFile));
            Tm.TraceReturn(Tm.TraceFm);

            return context;
        }
    }
}
