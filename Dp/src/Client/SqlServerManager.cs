/*
 * Loads SQL Server state for a computer. A local or unset computer uses the inherited Refresh. For
 * a remote computer, a PowerShell command runs with the computer's name and credential, and the
 * returned manager's fields and server instances are copied onto this object. The remote path
 * reads two kinds of object from one result set, the manager and its instance entries. Exceptions
 * are traced and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using fm.PowerShellSupport;

namespace Dp.Client
{
    public class SqlServerManager : SqlServerManagerBase, Valmebex.Model.IApplication
    {
        public List<ErrorRecord> Errors { get; set; }
        public Valmebex.Model.IComputer Computer { get; set; }
        private PoSh _ps = new PoSh();

        /// <summary>
        /// Loads state at construction through the inherited Refresh; Computer stays null.
        /// </summary>
        public SqlServerManager()
        {
            this.Refresh();
        }

        /// <summary>
        /// Only stores the target computer; nothing is loaded until RefreshAsync is awaited.
        /// </summary>
        public SqlServerManager(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer is handled like the local machine.
                if (this.Computer == null || this.Computer.IsLocalComputer)
                {
                    this.Refresh();
                }
                else
                {
                    SqlServerManager o = await this.RefreshAsyncHelper(this.Computer.Credential, this.Computer.Name);
                    this.IsModel = o.IsModel;
                    this.ModelFilename = o.ModelFilename;
                    this.Name = o.Name;
                    string version = o.Version;
                    // The list is replaced, not cleared, so instances from an earlier refresh
                    // never carry over.
                    this.ServerInstances = new SqlServerInstanceInfoList();

                    if (o.ServerInstances != null)
                    {
                        this.ServerInstances.AddRange(o.ServerInstances);
                    }

                    // IsInstalled and Version come from the copied instances, not from the remote
                    // manager's own values. With instances [A, B], Version becomes A's version;
                    // with none, IsInstalled is false and Version is empty.
                    this.IsInstalled = this.ServerInstances.Count > 0;

                    if (this.IsInstalled)
                    {
                        this.Version = this.ServerInstances[0].Version;
                    }
                    else
                    {
                        this.Version = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, e);
            }
        }

        private async Task<SqlServerManager> RefreshAsyncHelper(System.Management.Automation.PSCredential credential, string computerName)
        {
            SqlServerManager sqlServerManager = null;

            try
            {
                var args = new List<string>();
                args.Add(computerName);

                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiSqlServerManager");
                var results = await this._ps.GetPowerShellResultsAsync(false, false, false, true, script, args, credential, null, null, null);
                // Error records of the last remote run are stored before the results are parsed.
                this.Errors = results.Item2;

                var sqlServerManagers = this._ps.GetBaseObjectList<SqlServerManager>(results.Item1);

                if( sqlServerManagers.Count > 0 )
                {
                    sqlServerManager = sqlServerManagers[0];
                    // Instances embedded in the returned manager are dropped, and the list is
                    // refilled from the separate instance entries read from the same results
                    // below.
                    sqlServerManager.ServerInstances.Clear();
                }

                var serverInstances= this._ps.GetBaseObjectList<SqlServerManagerBase.SqlServerInstanceInfo>(results.Item1);

                //Add the the results to the sqlServerManager
                if (sqlServerManager != null && serverInstances.Count > 0)
                {
                    sqlServerManager.ServerInstances.AddRange(serverInstances);
                }
            }
            catch(Exception e)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, e);
            }

            // Null when the results held no manager or when an exception was traced.
            return sqlServerManager;
        }
    }
}
