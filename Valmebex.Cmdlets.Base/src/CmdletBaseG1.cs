/*
 * Adds configuration and log parameters on top of CmdletBase and layers them into the context
 * built by the base GetContext. Paths are resolved through the PowerShell provider when read, each
 * value is copied only when present, and entry, the resulting values and return are recorded in
 * the Fm trace.
 */
using Valmebex.Common;

using System;
using System.Management.Automation;

using Capability.Contracts.Common;

using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBaseG1 : CmdletBase
    {
        /// <summary>
        /// Raw parameter values; the ConfigFile and LogFile getters resolve them on each read.
        /// </summary>
        private string _configFile = null;
        private string _logFile = null;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string ConfigFile
        {
            get
            {
                return GetResolvedPathFromPS(_configFile);
            }
            set
            {
                _configFile = value;
            }
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string LogFile
        {
            get
            {
                return GetResolvedPathFromPS(_logFile);
            }
            set
            {
                _logFile = value;
            }
        }

        /// <summary>
        /// Accepts one to four digits or the word No, e.g. "30" or "0007"; "12345" is rejected at
        /// binding.
        /// </summary>
        [ValidatePattern("(^[0-9]{1,4}$|^No$)")]
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string LogPrune { get; set; }

        /// <summary>
        /// Create context for initialize module from cmdlets
        /// </summary>
        /// <returns>Prepared context</returns>
        protected IContext GetContext()
        {
            // Declared without override, so it hides CmdletBase.GetContext; this version runs only
            // when called through a CmdletBaseG1 or derived static type.
            Tm.TraceEnter(Tm.TraceFm);
            IContext context = base.GetContext();
            try
            {
                if (ConfigFile != null && ConfigFile.Length > 0)
                {
                    context.ConfigFile = ConfigFile;
                }

                if (LogFile != null && LogFile.Length > 0)
                {
                    context.LogFile = LogFile;
                }

                if (LogPrune != null && LogPrune.Length > 0)
                {
                    context.LogPrune = LogPrune;
                }
            }
            catch (Exception e)
            {
                // Errors while resolving paths are reported without stopping; the trace line and
                // return still run with whatever was set.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, context));
            }
            Tm.TraceInformation(Tm.TraceFm, String.Format("context.ConfigFile:{0} context.LogFile:{1} context.LogPrune:{2}",
                context.ConfigFile, context.LogFile, context.LogPrune));
            Tm.TraceReturn(Tm.TraceFm);

            return context;
        }
    }
}
