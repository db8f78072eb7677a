/*
 * Wraps a caller's script so it runs with Exchange cmdlets available. Generated text opens a
 * Kerberos PSSession to the Microsoft.Exchange endpoint named from COMPUTERNAME and imports that
 * session. The combined script then goes through GetPowerShellResults with only the third flag
 * set.
 */
using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace fm.PowerShellSupport
{
    /// <summary>
    /// Support for running PowerShell against Exchange 2010 SP2 objects
    /// </summary>
    public class PoSh_exchangeServer: PoSh
    {
        public Tuple<List<PSObject>, List<ErrorRecord>> GetPowerShellItems(string script, List<string> computerList = null, PSCredential credential = null, PSSession session = null)
        {
            StringBuilder sbScript = new StringBuilder();

            sbScript.Append("$excServerSession = New-PSSession -ConfigurationName Microsoft.Exchange -ConnectionUri (\"http://\" + (get-childitem env:COMPUTERNAME).value + \"/PowerShell/\") -Authentication Kerberos;");
            sbScript.Append("Import-PSSession $excServerSession | out-null;");
            // The caller's script is appended with no separator, so it follows directly after the
            // semicolon that ends the import.
            sbScript.Append(script);

            string newScriptBlock = sbScript.ToString();

            return GetPowerShellResults(false, false, true, false, newScriptBlock, computerList, credential, session, null, null);
        }
    }

}
