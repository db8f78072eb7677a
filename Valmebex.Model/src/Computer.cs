/*
 * Holds what is known about one computer: its identity, account, PowerShell credential and
 * session, product versions, data workloads and collected details. The constructor fills in the
 * local machine's name and account, so a new instance describes the local computer until Name is
 * changed. UpdateDataWorkloads rebuilds the workload list from three source lists. The static
 * GetIComputersByCredential groups computers so that each group can share one credential. Access
 * is a plain object that callers can lock on while updating a computer.
 */
using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Valmebex.Model
{
    public class Computer : IComputer
    {
        /// <summary>
        /// Reserved group keys that GetIComputersByCredential uses for local computers and for
        /// remote computers with no explicit credential.
        /// </summary>
        public const string LocalComputer = "LocalComputer";
        public const string CurrentUser = "CurrentUser";

        /// <summary>
        /// Constructor for Computer
        /// </summary>
        public Computer()
        {
            Access = new object();
            Name = System.Environment.MachineName;
            Account = string.Format(@"{0}\{1}", System.Environment.UserDomainName, System.Environment.UserName);
            // DataWorkloads starts as an empty list so UpdateDataWorkloads can Clear it directly;
            // Volumes, Roles, Applications and DpCapabilityProviders are not set here and stay
            // null.
            DataWorkloads = new List<IDataWorkload>();
            IsConnectedRemotely = false;
            ConnectionErrors = string.Empty;
            ConnectionInProgress = false;
        }

        /// <summary>
        /// Synchronization lock for server updates
        /// </summary>
        public object Access { get; set; }

        /// <summary>
        /// Name or IP address of the computer.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of account to use to connect to the computer remotely
        /// </summary>
        public string Account { get; set; }

        public string ConnectionErrors { get; set; }

        /// <summary>
        /// Property to determine if the computer is the local computer.
        /// </summary>
        public bool IsLocalComputer
        {
            get
            {
                bool isLocal = false;

                // A null or blank Name reads as not local. The compare ignores case, so Name
                // "server01" on a machine named SERVER01 is local, but an IP address or a fully
                // qualified name never equals the bare machine name and reads as remote.
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    isLocal = (System.Environment.MachineName.Equals(Name, StringComparison.OrdinalIgnoreCase));
                }

                return isLocal;
            }
        }

        public bool ConnectionInProgress { get; set; }
        public bool IsConnectedRemotely { get; set; }
        public PSCredential Credential { get; set; }
        public PSSession Session { get; set; }

        public Version FcmVersion { get; set; }

        public Version DpSqlVersion { get; set; }

        public Version DpExcVersion { get; set; }

        public Version BaVersion { get; set; }

        public Guid NodeInstanceId { get; set; }

        public string WindowsDomainName { get; set; }

        public List<IDataWorkload> DataWorkloads { get; set; }

        public bool OemDpVmwLicenseInstalled { get; set; }

        public bool OemIsConnectedToFcmServer { get; set; }

        public string OemVisibility { get; set; }

        public string SPIU { get; set; }

        public bool IsExchangeMRIsConfig { get; set; }

        public IComputerDetails Details { get; set; }

        public string EnvMachineName { get; set; }

        public IOsInfo OsInfo { get; set; }
        public IHwInfo Hardware { get; set; }
        public List<IVolume> Volumes { get; set; }
        public List<IRole> Roles { get; set; }
        public List<IApplication> Applications { get; set; }
        public List<IDpCapabilityProvider> DpCapabilityProviders { get; set; }

        /// <summary>
        /// Empties the list first, then appends in the order SQL, Exchange, file system, skipping
        /// any null or empty source. Passing three nulls leaves DataWorkloads empty. The items are
        /// added as they are, not cloned.
        /// </summary>
        public void UpdateDataWorkloads(List<IDataWorkload> sqlInstances, List<IDataWorkload> excInstances, List<IDataWorkload> fsInstances)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this.DataWorkloads.Clear();

            if (sqlInstances != null && sqlInstances.Count > 0)
            {
                this.DataWorkloads.AddRange(sqlInstances);
            }

            if (excInstances != null && excInstances.Count > 0)
            {
                this.DataWorkloads.AddRange(excInstances);
            }

            if (fsInstances != null && fsInstances.Count > 0)
            {
                this.DataWorkloads.AddRange(fsInstances);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Groups computers by the connection they need. A null entry or the local computer goes
        /// under LocalComputer, a remote one without a credential under CurrentUser, and one with a
        /// credential under its UserName. For [local, A with no credential, B and C both with
        /// user1] the result is LocalComputer→(null,[local]), CurrentUser→(null,[A]), user1→(B's
        /// credential,[B,C]). The stored credential is the first one seen for that user name. Keys
        /// compare case-sensitively, so DOMAIN\Admin and domain\admin form separate groups.
        /// </summary>
        public static Dictionary<string, Tuple<PSCredential, List<IComputer>>> GetIComputersByCredential(List<IComputer> iComputerList)
        {
            PSCredential credential = null;
            var computers = new Dictionary<string, Tuple<PSCredential, List<IComputer>>>();
            var key = string.Empty;
            try
            {
                foreach (var comp in iComputerList)
                {
                    if (comp == null || comp.IsLocalComputer == true)
                    {
                        key = LocalComputer;
                        credential = null;
                    }
                    else
                    {
                        if (comp.Credential == null)
                        {
                            key = CurrentUser;
                            credential = null;
                        }
                        else
                        {
                            key = comp.Credential.UserName;
                            credential = comp.Credential;
                        }
                    }
                    if (computers.ContainsKey(key) == false)
                    {
                        Tuple<System.Management.Automation.PSCredential, System.Collections.Generic.List<IComputer>> addComps = new Tuple<PSCredential, List<IComputer>>(credential, new List<IComputer>() { comp });
                        computers.Add(key, addComps);
                    }
                    else
                    {
                        computers[key].Item2.Add(comp);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null input list, ends the loop. It is
                // traced, and the groups built so far are returned, possibly none.
                Tm.TraceException(Tm.TraceFm, e);
            }
            return computers;
        }
    }
}
