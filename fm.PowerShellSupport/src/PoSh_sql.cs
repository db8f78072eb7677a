using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace fm.PowerShellSupport
{
    /// <summary>
    /// Support for running PowerShell against Microsoft SQL database objects.
    /// </summary>
    public class PoSh_sql : PoSh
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
            // Only the second flag is set, unlike the file-system and Exchange wrappers, which
            // each set a different one.
            return GetPowerShellResults(false, true, false, false, script, computerList, credential, session, null, null);
        }

    }

}
