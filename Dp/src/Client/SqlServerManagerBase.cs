/*
 * Finds the SQL Server instances installed on the local machine by reading the registry and the
 * file version of each instance's sqlservr.exe, and exposes them as SqlServerInstanceInfo records.
 * SqlServerManagerBase.Refresh builds a new SqlServerInstanceInfoList. That list's Refresh walks
 * the InstalledInstances names and resolves each instance's folder name, TCP port, cluster name,
 * setup path and edition. It ranks the version with the GetSql*Product helpers and then keeps or
 * drops the instance by Express edition and by the MMC command-line selection. The lookup methods
 * and GetWorkloads read the resulting list, so Refresh must run first. The remaining methods pass
 * a server or availability-group name to a new SmoUtils or ServerConnection and turn any exception
 * into a default result.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.ProcessUtils;
using Valmebex.Smo;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;

namespace Dp.Client
{
    /// <summary>
    /// Holds the discovered instances in ServerInstances together with the summary values
    /// IsInstalled, Name and Version. All of these keep their defaults, and ServerInstances stays
    /// null, until Refresh runs.
    /// </summary>
    public class SqlServerManagerBase : Valmebex.Model.IApplication
    {
        /// <summary>
        /// Refresh sets IsModel to false and ModelFilename to an empty string on every call, and
        /// nothing else in this class changes them.
        /// </summary>
        public bool IsModel { get; set; }

        public string ModelFilename { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds the trimmed file-version text of the kept instance, for example "11.0.2100.60", or
        /// an empty string when Refresh keeps no instance.
        /// </summary>
        public string Version { get; set; }

        public bool IsInstalled { get; set; }

        /// <summary>
        /// Refresh replaces this with a new list each time, so a reference taken from an earlier
        /// call keeps the old contents and the old command-line flags.
        /// </summary>
        public SqlServerInstanceInfoList ServerInstances { get; set; }

        /// <summary>
        /// Registry.GetValue takes the key as a full path that starts with the hive name, so both
        /// roots, and every path built on them, begin with HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string _sqlserverMainKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server";
        public const string _sqlserverMainWow64Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server";
        /// <summary>
        /// Value name of the multi-string list of instance names. GetSqlInstancesFromRegistry reads
        /// it directly under either root.
        /// </summary>
        public const string _sqlServerInstances = "InstalledInstances";
        /// <summary>
        /// Subkey and value name used for the per-instance edition read. The sqlpath read spells
        /// the same subkey "setup", and registry key names ignore case, so both reads open one key.
        /// </summary>
        public const string _sqlServerInstSetupSubKeyName = "Setup";
        public const string _sqlServerInstEditionKeyName = "Edition";

        /// <summary>
        /// Members are declared in ascending version order and the code compares them with &lt; and
        /// &gt;=, so keep that order when adding a product. Each "Plus" member means a build later
        /// than the named base build of that release.
        /// </summary>
        public enum SqlProductInUse
        {
            /// <summary>
            /// Unknown is the first member and therefore the default value. The version helpers
            /// return it whenever no rule matches.
            /// </summary>
            Unknown,
            SQL2000SP4,
            SQL2000SP4Plus,
            SQL2005SP2,
            SQL2005SP2Plus,
            /// <summary>
            /// SQL2008 is the lowest member that Refresh marks as supported. It is also the lower
            /// bound of the Enterprise-only compression rule.
            /// </summary>
            SQL2008,
            SQL2008Plus,
            SQL2008SP1,
            SQL2008SP1Plus,
            SQL2008SP2,
            SQL2008SP2Plus,
            SQL2008SP3,
            SQL2008SP3Plus,
            /// <summary>
            /// SQL2008R2 is the bound at or above which compression is enabled whatever the
            /// edition.
            /// </summary>
            SQL2008R2,
            SQL2008R2Plus,
            SQL2008R2SP1,
            SQL2008R2SP1Plus,
            SQL2008R2SP2,
            SQL2008R2SP2Plus,
            SQL2012,
            SQL2012Plus,
            SQL2012SP1,
            SQL2012SP1Plus,
            SQL2014,
            SQL2014Plus,
            SQL2016,
            SQL2016Plus
        };

        /// <summary>
        /// One record for each kept instance, built in SqlServerInstanceInfoList.Refresh from the
        /// registry values and the sqlservr.exe version.
        /// </summary>
        public class SqlServerInstanceInfo
        {
            public string FullLogFilename { get; set; }
            public string ClusterName { get; set; }
            /// <summary>
            /// True exactly when a non-empty cluster name was read from the instance's cluster key.
            /// A null or empty name counts as standalone.
            /// </summary>
            public bool IsClustered => !string.IsNullOrEmpty(ClusterName);

            public string InstanceName { get; set; }
            /// <summary>
            /// This is the name that GetInstanceLogName, GetSqlProductInUse and GetWorkloads match
            /// or publish. It has the form "H\SALES", or a bare host or cluster name for the
            /// default instance, and lookups compare it ignoring case.
            /// </summary>
            public string FullInstanceName { get; set; }
            public bool IsSupportedVersion { get; set; }
            public SqlProductInUse SqlProduct { get; set; }
            /// <summary>
            /// Holds the FileVersion text up to its first space. It is not the product version that
            /// the ranking reads.
            /// </summary>
            public string Version { get; set; }
            public bool IsSupportSqlCompress { get; set; }
            /// <summary>
            /// Holds the raw TcpPort string from the IPAll key. It is null when the marker file
            /// turns the lookup off, when the value is absent, or when the value is not a string.
            /// </summary>
            public string InstanceTcpPort { get; set; }
        }

        /// <summary>
        /// Holds the kept instances as list entries, plus side results of the last command-line
        /// match in the public fields.
        /// </summary>
        public class SqlServerInstanceInfoList : List<SqlServerInstanceInfo>
        {
            /// <summary>
            /// Full names of every instance that passed the Express filter. Names are recorded
            /// before the command-line selection, so this can hold instances that are not in the
            /// list itself.
            /// </summary>
            public List<string> AllSQLServerInstances;
            /// <summary>
            /// Set to true at the end of Refresh when at least one command-line name matched no
            /// kept instance. The unmatched names go to BadMMCCmdLineSQLServerInstances.
            /// </summary>
            public bool CmdLineInstanceNotFound;
            public List<string> BadMMCCmdLineSQLServerInstances;

            /// <summary>
            /// These fields are initialised only here, and Clear in Refresh empties only the list
            /// entries. Calling Refresh twice on one object therefore appends to both name lists
            /// again.
            /// </summary>
            public SqlServerInstanceInfoList()
            {
                AllSQLServerInstances = new List<string>();
                BadMMCCmdLineSQLServerInstances = new List<string>();
                CmdLineInstanceNotFound = false;
            }

			/// <summary>
			/// Rebuilds the list from the registry and the MMC command-line selection. Any
			/// exception is traced and swallowed, so the list may be left partly filled.
			/// </summary>
			public void Refresh()
			{
				Tm.TraceEnter(Tm.TraceFm);
				var instanceNames = new string[] { };
				var spiu = SqlProductInUse.Unknown;
				var fullInstanceName = string.Empty;

				// This read happens outside the try block, so an exception from it leaves this
				// Refresh and reaches the caller's handler. ToList makes a separate list, and the
				// RemoveAll calls below consume that copy as names are matched.
				var cmdLineInstanceNames = MmcCmdLineOptionsManager.SqlInstanceNames.ToList();
				// Fixed once at the start. No names means every instance is kept, while any name
				// switches to selection mode even if none of the names match.
				var isCmdLineRequest = cmdLineInstanceNames.Count > 0;

				try
				{
					// Drops entries from an earlier run. When InstalledInstances is missing from
					// both roots, the loop is skipped, the list stays empty, and every
					// command-line name ends up reported as not found.
					Clear();
					instanceNames = GetSqlInstancesFromRegistry();

					Tm.TraceInformation(Tm.TraceFm, "instance count {0}", instanceNames != null ? instanceNames.Count() : 0);

					if (instanceNames != null)
					{
						foreach (var instanceName in instanceNames)
						{
							// Every registry read tries the native key first and then falls back
							// to the Wow6432Node key, so an instance registered only in the 32-bit
							// view is still found. The name read here is the per-instance folder
							// name that the later paths are built on.
							string registryPath = $@"{_sqlserverMainKey}\instance names\sql";
							var value = GetValueHelper(registryPath, instanceName);
							if (value == null)
							{
								registryPath = $@"{_sqlserverMainWow64Key}\instance names\sql";
								value = GetValueHelper(registryPath, instanceName);
							}

							string sqlName = null;
							string tcpPort = null;
							string clusterName = null;
							string edition = null;
							bool ok = true;
							// Reset for each instance so the previous iteration's name cannot
							// carry over into this instance's record.
							fullInstanceName = null;

							// An instance without an entry under "instance names\sql" is skipped
							// entirely. It is not added to AllSQLServerInstances, so a
							// command-line name for it is reported as not found.
							if (value == null)
							{
								ok = false;
							}

							if (ok)
							{
								// If this marker file exists in the snap-in folder, the port
								// lookup is skipped and tcpPort then stays null.
								sqlName = value as string;
								// Only the existence of the file matters; its contents are never
								// read. Files.PathCombine joins FmSnapinFolder and the file name.
								var tcpPortChkFile = Files.PathCombine(Folders.FmSnapinFolder, "disableSqlTcpPortChecking.txt");
								var disableSqlTcpPortChecking = File.Exists(tcpPortChkFile);
								if (!disableSqlTcpPortChecking)
								{

									registryPath = $@"{_sqlserverMainKey}\{sqlName}\MSSQLServer\SuperSocketNetLib\Tcp\IPAll";
									const string registryPathKey = "TcpPort";
									value = GetValueHelper(registryPath, registryPathKey);

									if (value == null)
									{
										registryPath = $@"{_sqlserverMainWow64Key}\{sqlName}\MSSQLServer\SuperSocketNetLib\Tcp\IPAll";
										value = GetValueHelper(registryPath, registryPathKey);
									}

									// The as cast turns a value that is not a string into null,
									// just like a missing value.
									tcpPort = value == null ? null : (value as string);
								}
							}

							if (ok)
							{
								// A missing cluster key leaves clusterName null. The instance is
								// then treated as standalone and named after the machine below.
								registryPath = $@"{_sqlserverMainKey}\{sqlName}\cluster";
								const string regKeyName = "clustername";
								value = GetValueHelper(registryPath, regKeyName);
								if (value == null)
								{
									registryPath = $@"{_sqlserverMainWow64Key}\{sqlName}\cluster";
									value = GetValueHelper(registryPath, regKeyName);
								}

								clusterName = value == null ? null : (value as string);
							}

							if (ok)
							{
								registryPath = $@"{_sqlserverMainKey}\{sqlName}\setup";
								const string regKeyName = "sqlpath";
								value = GetValueHelper(registryPath, regKeyName);
								if (value == null)
								{
									registryPath = $@"{_sqlserverMainWow64Key}\{sqlName}\setup";
									value = GetValueHelper(registryPath, regKeyName);
								}

								// Without the setup path the sqlservr.exe version cannot be read,
								// so the instance is dropped.
								if (value == null)
								{
									ok = false;
								}
							}

							// At this point value holds the sqlpath result, or the instance-names
							// result when an earlier step failed.
							Tm.TraceInformation(Tm.TraceFm, "instance path found: {0}", null != value);
							if (ok)
							{
								registryPath = $@"{_sqlserverMainKey}\{sqlName}\{_sqlServerInstSetupSubKeyName}";
								// A separate variable is used so that value keeps the sqlpath
								// result, which the version step below appends binn\sqlservr.exe
								// to.
								var editionValue = GetValueHelper(registryPath, _sqlServerInstEditionKeyName);
								if (editionValue == null)
								{
									registryPath = $@"{_sqlserverMainWow64Key}\{sqlName}\{_sqlServerInstSetupSubKeyName}";
									editionValue = GetValueHelper(registryPath, _sqlServerInstEditionKeyName);
								}

								// A missing edition leaves edition null. That turns off both the
								// Enterprise compression rule and the Express filter, so such an
								// instance is always kept.
								if (editionValue != null)
									edition = editionValue as string;

								Tm.TraceInformation(Tm.TraceFm, "SQL Server Instance Edition is {0}",edition);
							}

							if (ok)
							{
								bool isSqlProductSupported = false;
								// The version is read from binn\sqlservr.exe under the registered
								// sqlpath. Trim removes surrounding whitespace from the combined
								// path.
								var fileName = (value as string);
								fileName += @"\binn\sqlservr.exe";
								FileVersionInfo info;
								try
								{
									info = FileVersionInfo.GetVersionInfo(fileName.Trim());
								}
								catch (Exception ex)
								{
									Tm.TraceException(Tm.TraceFm, ex);
									// Skips the instance when the version resource cannot be read.
									// It is then neither listed nor recorded in
									// AllSQLServerInstances.
									continue;
								}
								Tm.TraceInformation(Tm.TraceFm, "sqlservr version: fileversion is {0}, product version is {1}",	info.FileVersion, info.ProductVersion);

								spiu = GetSqlServerProduct(info);
								Tm.TraceInformation(Tm.TraceFm, "spiu is {0}", spiu);

								// Every member from SQL2008 through SQL2016Plus is marked
								// supported. The SQL2000 and SQL2005 members fall through to
								// default along with Unknown, so such an instance is still listed,
								// but with IsSupportedVersion false.
								switch (spiu)
								{
									case SqlProductInUse.SQL2008:
									case SqlProductInUse.SQL2008Plus:
									case SqlProductInUse.SQL2008SP1:
									case SqlProductInUse.SQL2008SP1Plus:
									case SqlProductInUse.SQL2008SP2:
									case SqlProductInUse.SQL2008SP2Plus:
									case SqlProductInUse.SQL2008SP3:
									case SqlProductInUse.SQL2008SP3Plus:
									case SqlProductInUse.SQL2008R2:
									case SqlProductInUse.SQL2008R2Plus:
									case SqlProductInUse.SQL2008R2SP1:
									case SqlProductInUse.SQL2008R2SP1Plus:
									case SqlProductInUse.SQL2008R2SP2:
									case SqlProductInUse.SQL2008R2SP2Plus:
									case SqlProductInUse.SQL2012:
									case SqlProductInUse.SQL2012Plus:
									case SqlProductInUse.SQL2012SP1:
									case SqlProductInUse.SQL2012SP1Plus:
									case SqlProductInUse.SQL2014:
									case SqlProductInUse.SQL2014Plus:
										isSqlProductSupported = true;
										break;

									case SqlProductInUse.SQL2016:
									case SqlProductInUse.SQL2016Plus:
										isSqlProductSupported = true;
										break;

									case SqlProductInUse.Unknown:
									default:
										isSqlProductSupported = false;
										break;
								}

								Tm.TraceInformation(Tm.TraceFm, "SQL Server is supported: {0}", (isSqlProductSupported ? "Yes" : "No"));

								// default to the raw file version
								string version = null;
								// FileVersion may carry text after the dotted number, so
								// everything from the first space onward is dropped. For example,
								// "11.0.2100.60 ((SQL11_RTM).120210-1917 )" gives "11.0.2100.60".
								var tempVersion = info.FileVersion.Trim();
								var space = tempVersion.IndexOf(' ');
								if (-1 == space)
								{
									version = tempVersion;
								}
								else
								{
									version = tempVersion.Substring(0, space);
								}

								// A clustered instance is addressed by its cluster name, and a
								// standalone one by the machine name. The default instance
								// "mssqlserver" gets no "\instance" suffix, so "MSSQLSERVER" on
								// host H gives "H" and "SALES" gives "H\SALES".
								if (!string.IsNullOrEmpty(clusterName))
								{
									fullInstanceName = clusterName;
									// The name is trimmed and lowercased before the comparison, so
									// " MSSQLServer " also counts as the default instance.
									if (!instanceName.ToLowerInvariant().Trim().Equals("mssqlserver"))
									{
										fullInstanceName = fullInstanceName + @"\" + instanceName;
									}
								}
								else
								{
									if (instanceName.ToLowerInvariant().Trim().Equals("mssqlserver"))
									{
										fullInstanceName = System.Environment.MachineName;
									}
									else
									{
										fullInstanceName = System.Environment.MachineName + @"\" + instanceName;
									}
								}

								Tm.TraceInformation(Tm.TraceFm, "cluster: {0}, instance: {1}, fullInstance: {2}", clusterName,	instanceName, fullInstanceName);

								var isSupportSqlCompress = false;
								// Compression is allowed for every product ranked at or above
								// SQL2008R2 in the enum, and for SQL2008 through SQL2008SP3Plus
								// only on Enterprise editions. This depends on the enum
								// declaration order, so a new member must be inserted in its
								// version position or these >= tests will misclassify it.
								if (spiu >= SqlProductInUse.SQL2008R2)
								{
									isSupportSqlCompress = true;
								}
								else if (spiu >= SqlProductInUse.SQL2008 &&	edition != null && edition.Contains("Enterprise"))
								{
									isSupportSqlCompress = true;
								}

								// Like the Enterprise test, this is a case-sensitive Contains on
								// the registry edition text, and a null edition counts as not
								// Express.
								var isExpressEdition = edition != null && edition.Contains("Express");

								var enableSqlExpressFile = Files.PathCombine(Folders.FmSnapinFolder, "enableSqlExpress.txt");
								var enableSqlExpress = File.Exists(enableSqlExpressFile);

								// Express editions are left out unless the enableSqlExpress.txt
								// marker file exists. Excluded instances are also left out of
								// AllSQLServerInstances.
								if (!isExpressEdition || enableSqlExpress)
								{
									// FullLogFilename is set to null here. GetInstanceLogName
									// returns a log file name to its caller and does not store it
									// in this record.
									var sqlServerInstanceInfo = new SqlServerInstanceInfo
									{
										ClusterName = clusterName,
										InstanceName = instanceName,
										FullInstanceName = fullInstanceName,
										SqlProduct = spiu,
										IsSupportedVersion = isSqlProductSupported,
										Version = version,
										IsSupportSqlCompress = isSupportSqlCompress,
										FullLogFilename = null,
										InstanceTcpPort = tcpPort
									};
									AllSQLServerInstances.Add(fullInstanceName);
									// With command-line names present, only matching instances are
									// kept. Each matched name is removed so that whatever remains
									// at the end is reported as not found. The default instance
									// also matches the machine name, "." or "(local)". The
									// machine-name and "." checks use a case-sensitive Contains,
									// although their removal ignores case.
									if (isCmdLineRequest)
									{
										Tm.TraceInformation(Tm.TraceFm, "Instance Name: {0} Full Instance name: {1} Instance Name List: {2}.",
											instanceName, fullInstanceName, string.Join(",", cmdLineInstanceNames.ToArray()));

										// The match ignores case, so a command-line "h\sales"
										// selects the instance "H\SALES".
										if (cmdLineInstanceNames.Contains(fullInstanceName, StringComparer.OrdinalIgnoreCase))
										{
											Tm.TraceInformation(Tm.TraceFm, "SQL instance is in the cmdline SQL instance list");
											Tm.TraceInformation(Tm.TraceFm, "Adding sql server instance to list. Instance specified in command line");
											Add(sqlServerInstanceInfo);
											// RemoveAll drops every copy of the name, so a name
											// given twice is satisfied by one instance and is not
											// reported as not found.
											cmdLineInstanceNames.RemoveAll(n => n.Equals(fullInstanceName, StringComparison.OrdinalIgnoreCase));
										}
										else if (instanceName.ToLowerInvariant().Trim().Equals("mssqlserver") && cmdLineInstanceNames.Contains(System.Environment.MachineName))
										{
											Tm.TraceInformation(Tm.TraceFm, "SQL instance is 'mssqlserver' and machine name is in the cmdline SQL instance list");
											Tm.TraceInformation(Tm.TraceFm, "Adding sql server instance to list. Instance specified in command line");
											Add(sqlServerInstanceInfo);
											cmdLineInstanceNames.RemoveAll(n => n.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase));
										}
										else if (instanceName.ToLowerInvariant().Trim().Equals("mssqlserver") && cmdLineInstanceNames.Contains("."))
										{
											Tm.TraceInformation(Tm.TraceFm, "SQL instance is 'mssqlserver' and '.' is in the cmdline SQL instance list");
											Tm.TraceInformation(Tm.TraceFm, "Adding sql server instance to list. Instance specified in command line");
											Add(sqlServerInstanceInfo);
											cmdLineInstanceNames.RemoveAll(n => n.Equals(".", StringComparison.OrdinalIgnoreCase));
										}
										else if (instanceName.ToLowerInvariant().Trim().Equals("mssqlserver") && cmdLineInstanceNames.Contains("(local)", StringComparer.OrdinalIgnoreCase))
										{
											Tm.TraceInformation(Tm.TraceFm, "SQL instance is 'mssqlserver' and '(local)' is in the cmdline SQL instance list");
											Tm.TraceInformation(Tm.TraceFm, "Adding sql server instance to list. Instance specified in command line");
											Add(sqlServerInstanceInfo);
											cmdLineInstanceNames.RemoveAll(n => n.Equals("(local)", StringComparison.OrdinalIgnoreCase));
										}
										else
										{
											Tm.TraceInformation(Tm.TraceFm, "NOT Adding sql server instance to list. Instance NOT specified in command line");
										}
									}
									else
									{
										Tm.TraceInformation(Tm.TraceFm, "Adding sql server instance to list");
										Add(sqlServerInstanceInfo);
									}
								}
							}
						}
					}

					// Names left over here matched no discovered instance. They are recorded on
					// the list rather than thrown, and callers check CmdLineInstanceNotFound.
					if (cmdLineInstanceNames.Count > 0)
					{
						Tm.TraceInformation(Tm.TraceFm, "MMC cmdline instances not found -> {0}", string.Join(",", cmdLineInstanceNames));
						CmdLineInstanceNotFound = true;
						// Leftover names keep the spelling they had on the command line, which is
						// what callers see in BadMMCCmdLineSQLServerInstances.
						BadMMCCmdLineSQLServerInstances.AddRange(cmdLineInstanceNames);
					}

				}
				catch (Exception ex)
				{
					// log the failure
					Tm.TraceException(Tm.TraceFm, ex);
				}
				Tm.TraceReturn(Tm.TraceFm);
			}

			/// <summary>
			/// SQL 2000 is recognised only from a file version whose major part is 2000. Minor part
			/// 8 with build 0 needs private part 2039 or later, while any higher build or minor
			/// part counts as SP4Plus.
			/// </summary>
			private SqlProductInUse GetSql2000Product(int fileMinorPart, int fileBuildPart,	int filePrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                // Worked cases: (8, 0, 2039) gives SQL2000SP4; (8, 0, 2100) and (8, 5, 0) give
                // SQL2000SP4Plus; (8, 0, 1000) and (7, 9, 9) give Unknown.
                switch (fileMinorPart)
                 {
                        case 8:
                            switch (fileBuildPart)
                            {
                                case 0:
                                    if (filePrivatePart == 2039)
                                    {
                                        product = SqlProductInUse.SQL2000SP4;
                                    }
                                    else if (filePrivatePart > 2039)
                                    {
                                        product = SqlProductInUse.SQL2000SP4Plus;
                                    }
                                    else
                                    {
                                        product = SqlProductInUse.Unknown;
                                    }
                                    break;
                                default:
                                    if (fileBuildPart > 0)
                                    {
                                        product = SqlProductInUse.SQL2000SP4Plus;
                                    }
                                    else
                                    {
                                        product = SqlProductInUse.Unknown;
                                    }
                                    break;
                            }
                            break;
                        default:
                            if (fileMinorPart > 8)
                            {
                                product = SqlProductInUse.SQL2000SP4Plus;
                            }
                            else
                            {
                                product = SqlProductInUse.Unknown;
                            }
                            break;
                 }

                return product;
            }

            /// <summary>
            /// Only build 3042 or later of minor 90, or a higher minor part, is recognised.
            /// Anything older is Unknown.
            /// </summary>
            private SqlProductInUse GetSql2005Product(int fileMinorPart, int fileBuildPart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                // Worked cases: (90, 3042) gives SQL2005SP2; (90, 3100) and (91, 0) give
                // SQL2005SP2Plus; (90, 1399) and (80, 5000) give Unknown.
                switch (fileMinorPart)
                {
                    case 90:
                        switch (fileBuildPart)
                        {
                            case 3042:
                                product = SqlProductInUse.SQL2005SP2;
                                break;
							default:
								if (fileBuildPart > 3042)
								{
									product = SqlProductInUse.SQL2005SP2Plus;
								}
								else
								{
									product = SqlProductInUse.Unknown;
								}
								break;
						}
                        break;
                    default:
                        if (fileMinorPart > 90)
                        {
                            product = SqlProductInUse.SQL2005SP2Plus;
                        }
                        else
                        {
                            product = SqlProductInUse.Unknown;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// Maps a 10.0 product build to a 2008 level. An exact baseline build with private part
            /// zero (22 for the RTM build 1600) gives the base member, and a higher private part
            /// gives the Plus member. Builds that fall between baselines give the Plus of the lower
            /// baseline, so 3000 gives SQL2008SP1Plus. Builds below 1600 stay Unknown.
            /// </summary>
            private SqlProductInUse GetSql2008Product(int productBuildPart, int productPrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                // The private part is compared only at the four exact baseline builds. Build 1600
                // with a private part below 22, such as 1600.10, passes neither test and stays
                // Unknown.
                switch (productBuildPart)
                {
                    case 1600:
                        if (productPrivatePart == 22)
                        {
                            product = SqlProductInUse.SQL2008;
                        }
                        else if (productPrivatePart > 22)
                        {
                            product = SqlProductInUse.SQL2008Plus;
                        }
                        break;
                    case 2531:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2008SP1;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2008SP1Plus;
                        }
                        break;
                    case 4000:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2008SP2;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2008SP2Plus;
                        }
                        break;
                    case 5500:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2008SP3;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2008SP3Plus;
                        }
                        break;
                    // For builds that are not baselines, only the build number counts: 5000 lies
                    // between 4000 and 5500 and gives SQL2008SP2Plus, while 1500 matches no range
                    // and stays Unknown.
                    default:
                        if ((productBuildPart > 1600) && (productBuildPart < 2531))
                        {
                            product = SqlProductInUse.SQL2008Plus;
                        }
                        else if ((productBuildPart > 2531) && (productBuildPart < 4000))
                        {
                            product = SqlProductInUse.SQL2008SP1Plus;
                        }
                        else if ((productBuildPart > 4000) && (productBuildPart < 5500))
                        {
                            product = SqlProductInUse.SQL2008SP2Plus;
                        }
                        else if (productBuildPart > 5500)
                        {
                            product = SqlProductInUse.SQL2008SP3Plus;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// Same scheme as 2008 but for product 10.50, with baselines 1600 (private part 1),
            /// 2500 and 4000. For example, build 2600 gives SQL2008R2SP1Plus.
            /// </summary>
            private SqlProductInUse GetSql2008R2Product(int productBuildPart, int productPrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                // Worked cases: 1600.0 stays Unknown, 2500.5 gives SQL2008R2SP1Plus, 4300 gives
                // SQL2008R2SP2Plus, and any build below 1600 stays Unknown.
                switch (productBuildPart)
                {
                    case 1600:
                        if (productPrivatePart == 1)
                        {
                            product = SqlProductInUse.SQL2008R2;
                        }
                        else if (productPrivatePart > 1)
                        {
                            product = SqlProductInUse.SQL2008R2Plus;
                        }
                        break;
                    case 2500:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2008R2SP1;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2008R2SP1Plus;
                        }
                        break;
                    case 4000:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2008R2SP2;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2008R2SP2Plus;
                        }
                        break;
                    default:
                        if ((productBuildPart > 1600) && (productBuildPart < 2500))
                        {
                            product = SqlProductInUse.SQL2008R2Plus;
                        }
                        else if ((productBuildPart > 2500) && (productBuildPart < 4000))
                        {
                            product = SqlProductInUse.SQL2008R2SP1Plus;
                        }
                        else if (productBuildPart > 4000)
                        {
                            product = SqlProductInUse.SQL2008R2SP2Plus;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// Maps an 11.0 product build. Build 2100 with private part 60 gives SQL2012 and a
            /// higher private part gives SQL2012Plus; the second baseline is 3000 with private part
            /// 0. Builds between baselines take the Plus member of the lower baseline, so 2500
            /// gives SQL2012Plus and 3100 gives SQL2012SP1Plus, while 2100.55 and any build below
            /// 2100 stay Unknown.
            /// </summary>
            private SqlProductInUse GetSql2012Product(int productBuildPart, int productPrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                switch (productBuildPart)
                {
                    case 2100:
                        if (productPrivatePart == 60)
                        {
                            product = SqlProductInUse.SQL2012;
                        }
                        else if (productPrivatePart > 60)
                        {
                            product = SqlProductInUse.SQL2012Plus;
                        }
                        break;
                    case 3000:
                        if (productPrivatePart == 0)
                        {
                            product = SqlProductInUse.SQL2012SP1;
                        }
                        else if (productPrivatePart > 0)
                        {
                            product = SqlProductInUse.SQL2012SP1Plus;
                        }
                        break;
                    default:
                        if ((productBuildPart > 2100) && (productBuildPart < 3000))
                        {
                            product = SqlProductInUse.SQL2012Plus;
                        }
                        else if (productBuildPart > 3000)
                        {
                            product = SqlProductInUse.SQL2012SP1Plus;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// Maps a 12.0 product build that has a single baseline, 2000 with private part 8.
            /// 2000.8 gives SQL2014, while 2000.9 and any build above 2000 give SQL2014Plus. 2000.5
            /// and any lower build stay Unknown.
            /// </summary>
            private SqlProductInUse GetSql2014Product(int productBuildPart, int productPrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                switch (productBuildPart)
                {
                    case 2000:
                        if (productPrivatePart == 8)
                        {
                            product = SqlProductInUse.SQL2014;
                        }
                        else if (productPrivatePart > 8)
                        {
                            product = SqlProductInUse.SQL2014Plus;
                        }
                        break;
                    default:
                        if (productBuildPart > 2000)
                        {
                            product = SqlProductInUse.SQL2014Plus;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// Maps a 13.0 product build whose baseline is 200 with private part 8. For example,
            /// 200.8 gives SQL2016, 1601 gives SQL2016Plus, and 200.3 or any build below 200 stays
            /// Unknown.
            /// </summary>
            private SqlProductInUse GetSql2016Product(int productBuildPart, int productPrivatePart)
            {
                SqlProductInUse product = SqlProductInUse.Unknown;

                switch (productBuildPart)
                {
                    case 200:
                        if (productPrivatePart == 8)
                        {
                            product = SqlProductInUse.SQL2016;
                        }
                        else if (productPrivatePart > 8)
                        {
                            product = SqlProductInUse.SQL2016Plus;
                        }
                        break;
                    default:
                        if (productBuildPart > 200)
                        {
                            product = SqlProductInUse.SQL2016Plus;
                        }
                        break;
                }

                return product;
            }

            /// <summary>
            /// The file version is tried first because the 2000 and 2005 mappings key on a file
            /// major part of 2000 or 2005. Only when that yields Unknown is the product version
            /// (major 10 to 13) used for 2008 and later. A build below every known baseline stays
            /// Unknown and is reported as unsupported.
            /// </summary>
            private SqlProductInUse GetSqlServerProduct(FileVersionInfo fileVersionInfo)
            {
                var product = SqlProductInUse.Unknown;

                int fileMajorPart = fileVersionInfo.FileMajorPart;
                int fileMinorPart = fileVersionInfo.FileMinorPart;
                int fileBuildPart = fileVersionInfo.FileBuildPart;
                int filePrivatePart = fileVersionInfo.FilePrivatePart;

                switch (fileMajorPart)
                {
                    case 2000:
                        product = GetSql2000Product(fileMinorPart, fileBuildPart, filePrivatePart);
                        break;
                    case 2005:
                        product = GetSql2005Product(fileMinorPart, fileBuildPart);
                        break;
                    default:
                        product = SqlProductInUse.Unknown;
                        break;
                }

                // This branch is reached when the file major part is neither 2000 nor 2005, and
                // also when a 2000 or 2005 file version matched no rule. In both cases the product
                // version decides.
                if (product == SqlProductInUse.Unknown)
                {
                    int productMajorPart = fileVersionInfo.ProductMajorPart;
                    int productMinorPart = fileVersionInfo.ProductMinorPart;
                    int productBuildPart = fileVersionInfo.ProductBuildPart;
                    int productPrivatePart = fileVersionInfo.ProductPrivatePart;

                    // For example, product version 10.50.2500.0 goes to GetSql2008R2Product(2500,
                    // 0) and gives SQL2008R2SP1. A major part of 10 with a minor other than 0 or
                    // 50, or a major part such as 14, yields Unknown and so an unsupported
                    // instance.
                    switch (productMajorPart)
                    {
                        case 10:
                            if (productMinorPart == 0)
                            {
                                product = GetSql2008Product(productBuildPart, productPrivatePart);
                            }
                            else if (productMinorPart == 50)
                            {
                                product = GetSql2008R2Product(productBuildPart, productPrivatePart);
                            }
                            break;
                        case 11:
                            if (productMinorPart == 0)
                            {
                                product = GetSql2012Product(productBuildPart, productPrivatePart);
                            }
                            break;
                        case 12:
                            if (productMinorPart == 0)
                            {
                                product = GetSql2014Product(productBuildPart, productPrivatePart);
                            }
                            break;
                        case 13:
                            if (productMinorPart == 0)
                            {
                                product = GetSql2016Product(productBuildPart, productPrivatePart);
                            }
                            break;
                        default:
                            product = SqlProductInUse.Unknown;
                            break;
                    }
                }

                return product;
            }

            /// <summary>
            /// Registry.GetValue returns null when the key or value is missing. Exceptions are also
            /// turned into null, so callers treat a failure as absent.
            /// </summary>
            private object GetValueHelper(string key, string subKey)
            {
                object keyValue = null;
                try
                {
                    // The result is the raw registry object, so each caller converts it with an as
                    // cast and treats a value of another type as absent.
                    keyValue = Registry.GetValue(key, subKey, null);
                }
                catch (Exception ex)
                {
                    // log the failure
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                return keyValue;
            }

            /// <summary>
            /// Returns null when InstalledInstances is missing from both registry views or is not a
            /// multi-string value.
            /// </summary>
            private string[] GetSqlInstancesFromRegistry()
            {
                string[] instanceNames = null;

                object value = GetValueHelper(_sqlserverMainKey, _sqlServerInstances);
                if (value == null)
                {
                    // The Wow6432Node root is read only when the native root has no value, so
                    // names listed under both views are never merged.
                    value = GetValueHelper(_sqlserverMainWow64Key, _sqlServerInstances);
                }

                if (value != null)
                {
                    instanceNames = value as string[];
                }

                return instanceNames;
            }
        }

        public SqlServerManagerBase()
        {
        }

        /// <summary>
        /// Rebuilds ServerInstances from the registry and derives IsInstalled and Version from it.
        /// An exception thrown by the command-line read in the list's Refresh is caught here. After
        /// a failure the list may be empty or only partly filled, and IsInstalled follows whatever
        /// it holds.
        /// </summary>
        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                IsModel = false;
                ModelFilename = string.Empty;
                Name = "Microsoft SQL Server";

                // A new list also resets CmdLineInstanceNotFound and both name lists from any
                // earlier run.
                ServerInstances = new SqlServerInstanceInfoList();
                ServerInstances.Refresh();

                // Version reflects only the first kept instance, which is the first in registry
                // order.
                IsInstalled = (ServerInstances.Count > 0);
                if (IsInstalled)
                {
                    Version = ServerInstances[0].Version;
                }
                else
                {
                    Version = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Refresh runs before the lookup so the name is checked against current registry state.
        /// The result is null when the instance is not found or on any error.
        /// </summary>
        public string GetInstanceLogName(string fullInstanceName)
        {
            string logFilename = null;

            try
            {
                Refresh();
                bool foundFullName = false;

                if (ServerInstances != null)
                {
                    foreach (SqlServerInstanceInfo sqlServerInfo in ServerInstances)
                    {
                        // The match ignores case under the current culture. The caller's string,
                        // not the stored FullInstanceName, is what goes to GetLogFilename, so the
                        // caller's spelling is kept.
                        if (sqlServerInfo.FullInstanceName.Equals(fullInstanceName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            foundFullName = true;
                            break;
                        }
                    }

                    // Only a name that survived the Express and command-line filters reaches
                    // SmoUtils. Any other name returns null without a SmoUtils call.
                    if (foundFullName)
                    {
                        var smoUtils = new SmoUtils();
                        logFilename = smoUtils.GetLogFilename(fullInstanceName);
                    }
                }
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return logFilename;
        }

        /// <summary>
        /// Reports only the first instance's product. The overload that takes a name should be used
        /// when there are several instances.
        /// </summary>
        public SqlProductInUse GetSqlProductInUse()
        {
            // This overload does not call Refresh, so it returns Unknown until Refresh has filled
            // ServerInstances. The instance it reports is the first one in registry order.
            SqlProductInUse productInUse = SqlProductInUse.Unknown;

            try
            {
                if ((ServerInstances != null) && (ServerInstances.Count > 0))
                {
                    productInUse = ServerInstances[0].SqlProduct;
                }
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return productInUse;
        }

        /// <summary>
        /// Returns the product of the first instance whose full name equals fullInstanceName
        /// ignoring case. It returns Unknown when no instance matches or when ServerInstances is
        /// still null, and like the other overload it does not refresh first.
        /// </summary>
        public SqlProductInUse GetSqlProductInUse(string fullInstanceName)
        {
            SqlProductInUse productInUse = SqlProductInUse.Unknown;

            try
            {
                if (ServerInstances != null)
                {
                    foreach (SqlServerInstanceInfo sqlServerInfo in ServerInstances)
                    {
                        if (sqlServerInfo.FullInstanceName.Equals(fullInstanceName,	StringComparison.CurrentCultureIgnoreCase))
                        {
                            productInUse = sqlServerInfo.SqlProduct;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return productInUse;
        }

        /// <summary>
        /// Builds one SqlServer DataWorkload per kept instance, named by its full instance name.
        /// ServerInstances is read without a null check, so Refresh must have run before this is
        /// called.
        /// </summary>
        public List<IDataWorkload> GetWorkloads()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // When the list is empty, an empty workload list is returned.
            var workloads = new List<IDataWorkload>();
            DataWorkload dataWorkload = null;

            // OpaqueData carries the compression flag as "True" or "False". Entries with no full
            // instance name are skipped.
            foreach (SqlServerInstanceInfo o in ServerInstances)
            {
                if (!string.IsNullOrEmpty(o.FullInstanceName))
                {
                    dataWorkload = new DataWorkload
                    {
                        Type = Valmebex.Model.DataWorkLoadType.SqlServer,
                        Name = o.FullInstanceName,
                        IsClustered = o.IsClustered,
                        Filename = String.Empty,
                        OpaqueData = o.IsSupportSqlCompress.ToString()
                    };
                    workloads.Add(dataWorkload);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return workloads;
        }

        /// <summary>
        /// Returns the list that SmoUtils gives, or an empty list when the call throws.
        /// </summary>
        public List<string> GetAvailabilityGroups(string sqlInstance)
        {
            var availabilityGroups = new List<string>();
            try
            {
                // Each wrapper below creates its own SmoUtils per call, so no SmoUtils state is
                // kept on this object between calls.
                var smo = new SmoUtils();
                availabilityGroups = smo.GetAvailabilityGroups(sqlInstance);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return availabilityGroups;
        }

        /// <summary>
        /// Returns null when SmoUtils throws; otherwise it returns what SmoUtils reports for that
        /// group.
        /// </summary>
        public string GetAutomatedBackupPreferenceName(string sqlInstance, string availabilityGroup)
        {
            string backupPreferenceName = null;
            try
            {
                var smo = new SmoUtils();
                backupPreferenceName = smo.GetAutomatedBackupPreferenceName(sqlInstance, availabilityGroup);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return backupPreferenceName;
        }

        /// <summary>
        /// Returns false when SmoUtils throws; otherwise it returns the flag SmoUtils gives for the
        /// change.
        /// </summary>
        public bool SetAutomatedBackupPreference(string sqlInstance, string availabilityGroup, string backupPreference)
        {
            bool ok = false;
            try
            {
                var smo = new SmoUtils();
                ok = smo.SetAutomatedBackupPreference(sqlInstance, availabilityGroup, backupPreference);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return ok;
        }

        /// <summary>
        /// The seven-element tuples are passed through unchanged. When SmoUtils throws, the result
        /// is an empty list.
        /// </summary>
        public List<Tuple<string, int, string, string, string, string, string>> GetAvailabilityReplicas(string serverInstanceName, string availabilityGroup)
        {
            var availabilityReplicas = new List<Tuple<string, int, string, string, string, string, string>>();
            try
            {
                var smo = new SmoUtils();
                availabilityReplicas = smo.GetAvailabilityReplicas(serverInstanceName, availabilityGroup);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return availabilityReplicas;
        }

        /// <summary>
        /// The four-element tuples are passed through unchanged. When SmoUtils throws, the result
        /// is an empty list.
        /// </summary>
        public List<Tuple<string, string, string, string>> GetAvailabilityDatabases(string serverInstanceName, string availabilityGroup)
        {
            var availabilityDatabases = new List<Tuple<string, string, string, string>>();
            try
            {
                var smo = new SmoUtils();
                availabilityDatabases = smo.GetAvailabilityDatabases(serverInstanceName, availabilityGroup);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return availabilityDatabases;
        }

        /// <summary>
        /// replicaList is handed to SmoUtils as given. Returns false when SmoUtils throws.
        /// </summary>
        public bool SetReplicaBackupPriorities(string sqlInstance, string availabilityGroup, List<Tuple<string, int>> replicaList)
        {
            bool ok = false;
            try
            {
                var smo = new SmoUtils();
                ok = smo.SetReplicaBackupPriorities(sqlInstance, availabilityGroup, replicaList);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return ok;
        }

        /// <summary>
        /// Returns false when SmoUtils throws; otherwise it returns the flag SmoUtils gives for the
        /// failover.
        /// </summary>
        public bool FailoverToReplica(string sqlInstance, string availabilityGroup, string replica)
        {
            bool ok = false;
            try
            {
                var smo = new SmoUtils();
                ok = smo.FailoverToReplica(sqlInstance, availabilityGroup, replica);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return ok;
        }

        /// <summary>
        /// Returns null when SmoUtils throws; otherwise it returns the replica name that SmoUtils
        /// reports.
        /// </summary>
        public string GetAvailabilityGroupPrimaryReplica(string sqlInstance, string availabilityGroup)
        {
            string primaryReplica = null;
            try
            {
                var smo = new SmoUtils();
                primaryReplica = smo.GetAvailabilityGroupPrimaryReplica(sqlInstance, availabilityGroup);
            }
            catch (Exception ex)
            {
                // log the failure
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return primaryReplica;
        }

		/// <summary>
		/// Runs selectStatement on the named server and returns the resulting DataSet, or null when
		/// anything throws. No explicit Connect call comes before the query, so the IsOpen check
		/// afterwards decides whether Disconnect runs.
		/// </summary>
		public DataSet ExecuteWithResults(string sqlServerName, string selectStatement)
		{
            DataSet result = null;

            try
            {
				// This constructor takes the server name and uses the default connection settings.
				// Both query helpers return null on failure, and SmoException is written to Trace
				// instead of the Fm log.
				var sqlServer = new ServerConnection(sqlServerName);

				// Execute a query and return a data set
				result = sqlServer.ExecuteWithResults(selectStatement);

				// Disconnect is skipped if the query throws, because it is not in a finally block.
				if ((null != sqlServer) && sqlServer.IsOpen)
				{
					// Disconnect
					sqlServer.Disconnect();
				}
			}
			catch (SmoException smoEx)
			{
				// Only the exception message is written. SmoException is caught before the general
				// handler because it derives from Exception.
				Trace.WriteLine("SMO Error:" + smoEx.Message);
			}
			catch (Exception ex)
			{
				// log the failure
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return result;
		}

		/// <summary>
		/// Runs selectStatement and returns the first column of the first row, or null when
		/// anything throws. Here Connect is called before the query, unlike in ExecuteWithResults.
		/// </summary>
		public object ExecuteScalar(string sqlServerName, string selectStatement)
		{
			object scalarResultValue = null;

			try
			{
				// A new connection is made on each call, and nothing about it is kept on this
				// object afterwards.
				var sqlServer = new ServerConnection(sqlServerName);

				// Execute a query and return a scalar value
				sqlServer.Connect();
				scalarResultValue = sqlServer.ExecuteScalar(selectStatement);

				// IsOpen decides whether Disconnect runs. When ExecuteScalar throws, this step is
				// skipped and control goes straight to a catch block.
				if ((null != sqlServer) && sqlServer.IsOpen)
				{
					// Disconnect
					sqlServer.Disconnect();
				}
			}
			catch (SmoException smoEx)
			{
				Trace.WriteLine("SMO Error:" + smoEx.Message);
			}
			catch (Exception ex)
			{
				// log the failure
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return scalarResultValue;
		}
    }
}
