using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace fm.PowerShellSupport
{
    /// <summary>
    /// Only the first flag is set in the call below; the other three stay false.
    /// </summary>
    public class PoSh_fs : PoSh
    {
        /// <summary>
        /// Get PowerShell Items result after executing set of PoSh commands.
        /// </summary>
        /// <param name="script">Script to run.</param>
        /// <param name="computerList">List of computers where the script will be run (default: null).</param>
        /// <param name="session">Session executing the script.(default: null)</param>
        /// <param name="credential">Credentials to run script as a different user (default: null).</param>
        /// <returns>Tuple of PowerShell objects and error schema.</returns>
        public Tuple<List<PSObject>, List<ErrorRecord>> GetPowerShellItems(string script, List<string> computerList = null, PSCredential credential = null, PSSession session = null)
        {
            // The flags and trailing nulls are passed positionally, so their order must match the
            // base method's parameters.
            return GetPowerShellResults(true, false, false, false, script, computerList, credential, session, null, null);
        }
    }

}
