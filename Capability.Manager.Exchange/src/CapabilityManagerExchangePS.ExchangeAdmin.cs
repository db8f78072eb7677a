/*
 * Builds PowerShell command lines for Exchange administration tasks and runs them. Each public
 * method collects string fragments into a list: a Get-DpExcPrivateInfo call that names an
 * operation, an optional -FunctionParams hashtable, and the shared parameters from
 * GetCmdletParameters_Common. It then traces the joined command and passes the list to
 * InvokePowerShell. Values placed inside double-quoted hashtable entries go through
 * EscapeDoubleQuoted, and configuration values become single-quoted literals through QuoteSingle.
 * Exceptions are caught and traced, never rethrown, and isUserInOrganizationManagementGroup is the
 * only method here that returns a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fm.PowerShellSupport;
using System.Management.Automation;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;



namespace Capability.Manager.Exchange
{
	public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
	{
        /// <summary>
        /// Used in this file only to pull boolean base objects out of the PowerShell results in
        /// isUserInOrganizationManagementGroup.
        /// </summary>
        private PoSh_exc _ps = new PoSh_exc();
		ICapabilityManagerExc _decorated_UseEngineInstead = new DpExcEngine.CapabilityManagerExc();

		/// <summary>
		/// Turns a configuration object into "-Name 'value'" fragments, followed by the common
		/// context parameters. Most string settings are emitted only when non-empty.
		/// ClientAcessServer, DagNode, RemoteDsmAgentNode, TempMailboxAlias and StopServicesOnIr
		/// are emitted whenever they are non-null, so an empty DagNode still yields -DAGNode ''. If
		/// both arguments are null the list comes back empty.
		/// </summary>
		private List<string> GetCmdletParameters_setconfig(IExcConfigFile config, IExcContext context)
		{
			var parameters = new List<string>();

			if (config != null)
			{
                //set the parameters
                // backupDestination
                if (!String.IsNullOrEmpty(config.BackupDestination))
                    parameters.Add(string.Format("-BackupDestination {0}", QuoteSingle(config.BackupDestination)));
                //CapacityInfoInterval
                if (!String.IsNullOrEmpty(config.CapacityInfoInterval))
                    parameters.Add(string.Format("-CapacityInfoInterval {0}", QuoteSingle(config.CapacityInfoInterval)));
                //capacityinfolocation
                if (!String.IsNullOrEmpty(config.CapacityInfoLocation))
                    parameters.Add(string.Format("-CapacityInfoLocation {0}", QuoteSingle(config.CapacityInfoLocation)));
                //ClientAcessServer
                if (config.ClientAcessServer != null)
                    parameters.Add(string.Format("-ClientAccessServer {0}", QuoteSingle(config.ClientAcessServer)));
                //DagNode
                if (config.DagNode != null)
                    parameters.Add(string.Format("-DAGNode {0}", QuoteSingle(config.DagNode)));
                //DateFormat
                if (!String.IsNullOrEmpty(config.DateFormat))
                    parameters.Add(string.Format("-DateFormat {0}", QuoteSingle(config.DateFormat)));
                //ImportVssSnapshotOnlyWhenNeeded
                if (!String.IsNullOrEmpty(config.ImportVssSnapshotOnlyWhenNeeded))
                    parameters.Add(string.Format("-ImportVSSSnapshotsOnlyWhenNeeded {0}", QuoteSingle(config.ImportVssSnapshotOnlyWhenNeeded)));
                //Language
                if (!String.IsNullOrEmpty(config.Language))
                    parameters.Add(string.Format("-Language {0}", QuoteSingle(config.Language)));
                //LocalDsmAgentNode
                if (!String.IsNullOrEmpty(config.LocalDsmAgentNode))
                    parameters.Add(string.Format("-LocalDSMAgentNode {0}", QuoteSingle(config.LocalDsmAgentNode)));
                //MountWait
                if (!String.IsNullOrEmpty(config.MountWait))
                    parameters.Add(string.Format("-MountWait {0}", QuoteSingle(config.MountWait)));
                //NumberFormat
                if (!String.IsNullOrEmpty(config.NumberFormat))
                    parameters.Add(string.Format("-NumberFormat {0}", QuoteSingle(config.NumberFormat)));
                //RemoteDsmAgentNode
                if (config.RemoteDsmAgentNode != null)
                    parameters.Add(string.Format("-RemoteDSMAgentNode {0}", QuoteSingle(config.RemoteDsmAgentNode)));
                //StoreMailboxInfo
                if (!String.IsNullOrEmpty(config.StoreMailboxInfo))
                    parameters.Add(string.Format("-StoreMailboxInfo {0}", QuoteSingle(config.StoreMailboxInfo)));
                //TempDbRestorePath
                if (config.TempDbRestorePath != null)
                {
                    // Null and empty mean different things here. Null leaves the parameter out
                    // entirely, while an empty string sends "-TempDBRestorePath $null", which lets
                    // a caller clear the setting. The same pattern covers TempLogRestorePath,
                    // VEBACKUPNode, VMCHost and VMCUser.
                    if (!String.IsNullOrEmpty(config.TempDbRestorePath))
                        parameters.Add(string.Format("-TempDBRestorePath {0}", QuoteSingle(config.TempDbRestorePath)));
                    else
                        parameters.Add("-TempDBRestorePath $null");
                }
                //TempLogRestorePath
                if (config.TempLogRestorePath != null)
                    if (!String.IsNullOrEmpty(config.TempLogRestorePath))
                        parameters.Add(string.Format("-TempLogRestorePath {0}", QuoteSingle(config.TempLogRestorePath)));
                    else
                        parameters.Add("-TempLogRestorePath $null");
                //TimeFormat
                if (!String.IsNullOrEmpty(config.TimeFormat))
                    parameters.Add(string.Format("-TimeFormat {0}", QuoteSingle(config.TimeFormat)));
                //MailboxRestoreUnread
                if (!String.IsNullOrEmpty(config.MailboxRestoreUnread))
                    parameters.Add(string.Format("-MailboxRestoreUnread {0}", QuoteSingle(config.MailboxRestoreUnread)));
                //TempMailboxAlias
                if (config.TempMailboxAlias != null)
                    parameters.Add(string.Format("-TempMailboxAlias {0}", QuoteSingle(config.TempMailboxAlias)));
                //StopServicesOnIr
                if (config.StopServicesOnIr != null)
                    parameters.Add(string.Format("-StopServicesOnIr {0}", QuoteSingle(config.StopServicesOnIr)));
                //LogFile
                if (!String.IsNullOrEmpty(config.LogFile))
                    parameters.Add(string.Format("-LogFile {0}", QuoteSingle(config.LogFile)));
                //LogPrune
                if (!String.IsNullOrEmpty(config.LogPrune))
                    parameters.Add(string.Format("-LogPrune {0}", QuoteSingle(config.LogPrune)));
                //VeBackupNode
                if (config.VEBACKUPNode != null)
                    if (!String.IsNullOrEmpty(config.VEBACKUPNode))
                        parameters.Add(string.Format("-VeBackupNode {0}", QuoteSingle(config.VEBACKUPNode)));
                    else
                        parameters.Add("-VeBackupNode $null");
                //VmcHost
                if (config.VMCHost != null)
                    if (!String.IsNullOrEmpty(config.VMCHost))
                        parameters.Add(string.Format("-VmcHost {0}", QuoteSingle(config.VMCHost)));
                    else
                        parameters.Add("-VmcHost $null");
                //VmcUser
                if (config.VMCUser != null)
                    if (!String.IsNullOrEmpty(config.VMCUser))
                        parameters.Add(string.Format("-VmcUser {0}", QuoteSingle(config.VMCUser)));
                    else
                        parameters.Add("-VmcUser $null");
                //VmcPassword
                if (!String.IsNullOrEmpty(config.VMCPassword))
                    parameters.Add(string.Format("-VmcPassword {0}", QuoteSingle(config.VMCPassword)));
			}

			// Common parameters always come after the configuration ones, and a null context
			// simply adds none.
			if (context != null)
				parameters.AddRange(this.GetCmdletParameters_Common(context));

			return parameters;
		}

		/// <summary>
		/// Wraps an argument in double quotes only when it contains a space, backslash-escaping any
		/// embedded double quotes. For example, a "b" becomes "a \"b\"". An argument without spaces
		/// comes back as an unchanged copy, even if it contains quotes. A null argument throws at
		/// Contains.
		/// </summary>
		private string AddQuotesToStringWithSpace(string arg)
		{
			string ret;
			if (arg.Contains(" "))
			{
				ret = string.Format(@"""{0}""", arg.Replace("\"", "\\\""));
			}
			else
			{
				ret = string.Copy(arg);
			}
			return ret;

		}

		/// <summary>
		/// Makes a value safe inside a PowerShell double-quoted string. Backticks are doubled
		/// first, so the escapes added afterwards for $ and " are not doubled again. For example,
		/// a$b"c becomes a`$b`"c. A null value becomes an empty string.
		/// </summary>
		private static string EscapeDoubleQuoted(object value)
		{
			string text = Convert.ToString(value) ?? string.Empty;
			return text.Replace("`", "``").Replace("$", "`$").Replace("\"", "`\"");
		}

		/// <summary>
		/// Produces a PowerShell single-quoted literal. Doubling each quote character, including
		/// the typographic single quotes that PowerShell also treats as quotes, keeps the value
		/// from ending the literal. For example, O'Brien becomes 'O''Brien', and null becomes ''.
		/// </summary>
		private static string QuoteSingle(object value)
		{
			string text = Convert.ToString(value) ?? string.Empty;
			foreach (char q in new[] { '\'', '\u2018', '\u2019', '\u201A', '\u201B' })
				text = text.Replace(q.ToString(), new string(q, 2));
			return "'" + text + "'";
		}

		/// <summary>
		/// Asks the PowerShell side to run its openMailEDBFile function with the EDB file path from
		/// the context. The ExcStatus filled by InvokePowerShell is not returned, so a caller can
		/// see a failure only in the trace.
		/// </summary>
		public void openMailEDBFile(IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "openMailEDBFile"));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                // The function name comes first, its hashtable parameters second and the shared
                // parameters last. The method relies on this order when it joins the list into one
                // command.
                cmd.Add("Get-DpExcPrivateInfo -name openMailEDBFile");
                //add function parameters
                cmd.Add(string.Format(@"-FunctionParams @{{""EDBFilePath"" = ""{0}""}}", EscapeDoubleQuoted(context.EDBFilePath)));
                // A null context has already thrown on context.EDBFilePath just above; the
                // exception is caught and only traced.
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                // The traced command contains every parameter value exactly as it will be sent.
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                this.InvokePowerShell(context, ref result, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "openMailEDBFile", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "openMailEDBFile"));
		}

		/// <summary>
		/// Same flow as openMailEDBFile, but the hashtable carries two entries separated by ';':
		/// the database path and the log folder path, both escaped for double quotes.
		/// </summary>
		public void recoverEDB(IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "recoverEDB"));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name recoverEDB");
                //add function parameters
                cmd.Add(string.Format(@"-FunctionParams @{{""EDBFilePath"" = ""{0}"";""EDBLogFilePath"" = ""{1}""}}", EscapeDoubleQuoted(context.EDBFilePath), EscapeDoubleQuoted(context.EDBLogFilePath)));
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                this.InvokePowerShell(context, ref result, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "recoverEDB", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "recoverEDB"));

		}

		/// <summary>
		/// Runs the repairEDB function with only the EDB file path; the flow and error handling
		/// match openMailEDBFile.
		/// </summary>
		public void repairEDB(IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "repairEDB"));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name repairEDB");
                //add function parameters
                cmd.Add(string.Format(@"-FunctionParams @{{""EDBFilePath"" = ""{0}""}}", EscapeDoubleQuoted(context.EDBFilePath)));
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                this.InvokePowerShell(context, ref result, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "repairEDB", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "repairEDB"));
		}

		/// <summary>
		/// Grants permissions through the addADPermissionToDB function for the given identity.
		/// inputIsMailbox tells the script whether that identity names a mailbox.
		/// </summary>
		public void addADPermissionToDB(string identity, bool inputIsMailbox, IExcContext context)
		{
            TraceMMC(string.Format("Enter={0} identity={1} inputIsMailbox={2}", "addADPermissionToDB", identity, inputIsMailbox));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                // The bool is formatted as True or False inside quotes, so the hashtable entry
                // holds a string, not a PowerShell boolean.
                cmd.Add(string.Format("Get-DpExcPrivateInfo -name addADPermissionToDB -FunctionParams @{{\"identity\" = \"{0}\";\"inputIsMailbox\" = \"{1}\"}}", EscapeDoubleQuoted(identity), inputIsMailbox));
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                // With GetCommandOnly set, the command is still built and traced but never run, so
                // the trace alone shows what would execute.
                if (!context.GetCommandOnly)
                {
                    this.InvokePowerShell(context, ref result, cmd);
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "addADPermissionToDB", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit.", "addADPermissionToDB"));

		}

		/// <summary>
		/// Mounts the identified database when mount is true and otherwise asks the script to
		/// dismount it; like addADPermissionToDB, it honours GetCommandOnly.
		/// </summary>
		public void mountDatabase(string identity, bool mount, IExcContext context)
		{
            TraceMMC(string.Format("Enter={0} identity={1} mount={2}", "mountDatabase()", identity, mount));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add(@"Get-DpExcPrivateInfo -name mountDatabase -FunctionParams");
                // The hashtable is a separate list entry right after the -FunctionParams switch,
                // so the two must stay adjacent and in this order.
                cmd.Add(string.Format(@"@{{""identity"" = ""{0}"";""mount"" = ""{1}""}}", EscapeDoubleQuoted(identity), mount));
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                if (!context.GetCommandOnly)
                {
                    this.InvokePowerShell(context, ref result, cmd);
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "mountDatabase()", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit.", "mountDatabase()"));
		}

		/// <summary>
		/// Returns whether the current user belongs to the organization-management group, as
		/// reported by the script. False is returned on a null result, an empty result or any
		/// exception, so false does not by itself mean "not a member".
		/// </summary>
		public bool isUserInOrganizationManagementGroup(IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "isUserInOrganizationManagementGroup"));
            // Starts as false so every path that does not find a boolean result ends with false.
            bool retval = false;
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add(@"Get-DpExcPrivateInfo -name isUserInOrganizationManagementGroup");
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                var results = this.InvokePowerShell(context, ref result, cmd);
                if (results != null)
                {
                    // Only the first boolean in the results counts; any further values are
                    // ignored.
                    var boollist = _ps.GetBaseObjectList<bool>(results);
                    if (boollist.Count > 0)
                        retval = boollist[0];
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "isUserInOrganizationManagementGroup", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. Result:{1}", "isUserInOrganizationManagementGroup", retval));
            return retval;
		}

		/// <summary>
		/// Asks the script to unload its Exchange PowerShell session. The command carries no
		/// function parameters, only the shared ones.
		/// </summary>
		public void unloadExchangePowershell(IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "unloadExchangePowershell"));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name unloadExchangePowershell");
                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                this.InvokePowerShell(context, ref result, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "unloadExchangePowershell", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "unloadExchangePowershell"));
		}

		/// <summary>
		/// Tells the script whether to keep its Exchange PowerShell session open between calls, for
		/// example to avoid reloading it for each operation.
		/// </summary>
		public void keepExchangePowershellSession(bool keepSession, IExcContext context)
		{
            TraceMMC(string.Format("Enter={0}", "keepExchangePowershellSession"));
            try
            {
                var result = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name keepExchangePowershellSession");
                // The flag is sent as the quoted text True or False, the same string form the
                // other methods use for bool values.
                if (keepSession)
                    cmd.Add(string.Format(@"-FunctionParams @{{""keepSession"" = ""True""}}"));
                else
                    cmd.Add(string.Format(@"-FunctionParams @{{""keepSession"" = ""False""}}"));

                var share_params = this.GetCmdletParameters_Common(context);
                cmd.AddRange(share_params);
                TraceMMC(string.Format("Constructed cmdlet: {0}", String.Join(" ", cmd.ToArray())));
                this.InvokePowerShell(context, ref result, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "keepExchangePowershellSession", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "keepExchangePowershellSession"));
		}
	}
}
