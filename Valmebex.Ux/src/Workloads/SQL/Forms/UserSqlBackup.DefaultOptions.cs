/*
 * Builds the default SQL backup options for this control. It starts from built-in defaults, then
 * overrides the stripe count, the differential and log estimates and the checksum flag with values
 * from the SQL configuration file. That file is read directly when the scope node's computer is
 * missing or local, and through the SQL capability manager on a worker thread otherwise. Each
 * value read is validated and falls back to its default when it is blank, unparsable or out of
 * range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;

using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;

using Dp.Client;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Workloads.SQL.Forms {

    public partial class UserSqlBackup : UserControl {

        /// <summary>
        /// Never throws for configuration problems: failures are traced and the affected settings
        /// keep their defaults, so a filled options object is always returned.
        /// </summary>
        private async Task<SqlBackupOptions> GetDefaultSqlBackupOptions() {

			SqlBackupOptions sqlBackupOptions = new SqlBackupOptions();

			// Defaults are assigned first so any setting missing from the configuration keeps
			// them; Truncate and OffLoad are fixed here and never read from configuration.
			sqlBackupOptions.Stripes = SqlSettingConstants.DEFAULTSTRIPENUM;
			sqlBackupOptions.DiffEstimate = SqlSettingConstants.DEFAULTDIFFESTIMATE;
			sqlBackupOptions.LogEstimate = SqlSettingConstants.DEFAULTLOGESTIMATE;
			sqlBackupOptions.Truncate = true;
			sqlBackupOptions.OffLoad = false;
			sqlBackupOptions.SqlChecksum = SqlSettingConstants.DEFAULTSQLCHECKSUM;

            // These stay null if the remote lookup throws before assigning them, which the checks
            // below treat as no override.
            string stripes = null;
            string diffEstimate = null;
            string logEstimate = null;
            string sqlChecksum = null;
            IComputer icomputer = ScopeNodeManager.GetIComputer(MyComputerScopeNode);

            // A null computer is handled like the local one, reading the configuration file on
            // this machine.
            if (icomputer == null || icomputer.IsLocalComputer) {
            
				stripes = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.STRIPES);
                
				diffEstimate = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.DIFFESTIMATE);
                
				logEstimate = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOGESTIMATE);
                
				sqlChecksum = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.SQLCHECKSUM);

			} else {

				// get sqlcfg from remote server
				try {
				// The remote lookup runs on a thread-pool thread, and because of
				// ConfigureAwait(false) the rest of the method may continue there too; it only
				// touches locals and the returned object.
				await Task.Run(delegate {

					SqlContext rtctx = new SqlContext();
					ICapabilityManagerSql capmgr = CapabilityManagerSqlFactory.Create(null);
					capmgr.TraceMMC = new Action<object>(TraceCallback);
					
					rtctx.Credential = icomputer.Credential;
					rtctx.ComputerName = icomputer.Name;

					List<ISqlCfgItem> cfglist = capmgr.GetSqlCfgDataFromCfgFile(rtctx);

					// Names match case-insensitively and Find returns the first match; a missing
					// item yields an empty string, which counts as no override.
					ISqlCfgItem sqlcfg = cfglist.Find(delegate(ISqlCfgItem cfg) {
						return cfg.ConfigName.Equals(SqlSettingConstants.STRIPES, StringComparison.InvariantCultureIgnoreCase);
					});
					stripes = sqlcfg != null ? sqlcfg.ConfigValue : String.Empty;

					sqlcfg = cfglist.Find(delegate(ISqlCfgItem cfg) {
						return cfg.ConfigName.Equals(SqlSettingConstants.DIFFESTIMATE, StringComparison.InvariantCultureIgnoreCase);
					});
					diffEstimate = sqlcfg != null ? sqlcfg.ConfigValue : String.Empty;

					sqlcfg = cfglist.Find(delegate(ISqlCfgItem cfg) {
						return cfg.ConfigName.Equals(SqlSettingConstants.LOGESTIMATE, StringComparison.InvariantCultureIgnoreCase);
					});
					logEstimate = sqlcfg != null ? sqlcfg.ConfigValue : String.Empty;

					sqlcfg = cfglist.Find(delegate(ISqlCfgItem cfg) {
						return cfg.ConfigName.Equals(SqlSettingConstants.SQLCHECKSUM, StringComparison.InvariantCultureIgnoreCase);
					});
					sqlChecksum = sqlcfg != null ? sqlcfg.ConfigValue : String.Empty;
				}).ConfigureAwait(false);
				} catch (Exception exc) {
					// A failure partway leaves the values assigned before it in place, while the
					// others stay null.
					Tm.TraceException(Tm.TraceFm, exc);
				}
			}

			try {

				// Whitespace-only text counts as absent; for example, a value that is in range is
				// used as-is, while "abc" makes Parse throw and the catch restores the default.
				if (!string.IsNullOrEmpty(stripes) && !string.IsNullOrWhiteSpace(stripes)) {
					try {
						int num = Int32.Parse(stripes);
						// Both bounds are inclusive, so exactly LOWSTRIPENUM or HIGHSTRIPENUM is
						// accepted.
						if (num < SqlSettingConstants.LOWSTRIPENUM || num > SqlSettingConstants.HIGHSTRIPENUM)
							sqlBackupOptions.Stripes = SqlSettingConstants.DEFAULTSTRIPENUM;
						else
							sqlBackupOptions.Stripes = num;
					} catch (Exception exc) {
						Tm.TraceException(Tm.TraceFm, exc);
						sqlBackupOptions.Stripes = SqlSettingConstants.DEFAULTSTRIPENUM;
					}

				}
				if (!string.IsNullOrEmpty(diffEstimate) && !string.IsNullOrWhiteSpace(diffEstimate)) {
					try {
						int num = Int32.Parse(diffEstimate);
						if (num < SqlSettingConstants.LOWDIFFESTIMATE || num > SqlSettingConstants.HIGHDIFFESTIMATE)
							sqlBackupOptions.DiffEstimate = SqlSettingConstants.DEFAULTDIFFESTIMATE;
						else
							sqlBackupOptions.DiffEstimate = num;
					} catch (Exception exc) {
						Tm.TraceException(Tm.TraceFm, exc);
						sqlBackupOptions.DiffEstimate = SqlSettingConstants.DEFAULTDIFFESTIMATE;
					}

				}
				if (!string.IsNullOrEmpty(logEstimate) && !string.IsNullOrWhiteSpace(logEstimate)) {
					try {
						int num = Int32.Parse(logEstimate);
						if (num < SqlSettingConstants.LOWLOGESTIMATE || num > SqlSettingConstants.HIGHLOGESTIMATE)
							sqlBackupOptions.LogEstimate = SqlSettingConstants.DEFAULTLOGESTIMATE;
						else
							sqlBackupOptions.LogEstimate = num;
					} catch (Exception exc) {
						Tm.TraceException(Tm.TraceFm, exc);
						sqlBackupOptions.LogEstimate = SqlSettingConstants.DEFAULTLOGESTIMATE;
					}

				}
				if (!string.IsNullOrEmpty(sqlChecksum) && !string.IsNullOrWhiteSpace(sqlChecksum)) {
					try {
						// Only "Yes" in any case gives true; any other non-blank text, such as
						// "true" or "1", gives false rather than the default.
						bool isTrue = sqlChecksum.Equals("Yes", StringComparison.InvariantCultureIgnoreCase);
						sqlBackupOptions.SqlChecksum = isTrue;
					} catch (Exception exc) {
						Tm.TraceException(Tm.TraceFm, exc);
						sqlBackupOptions.SqlChecksum = SqlSettingConstants.DEFAULTSQLCHECKSUM;
					}

				}
				
			} catch (Exception exc) {
					Tm.TraceException(Tm.TraceFm, exc);
			}

			return sqlBackupOptions;
        }

    }

}
