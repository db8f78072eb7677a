/*
 * Detects the local Exchange server from the file version of the information store service image
 * named in the registry, maps that version to a product and a level, and caches the result in
 * ExchangeInstances until Refresh re-probes. The precheck methods branch on that level: it sets
 * the MAPI DLL build minimum, adds a role to the required role list, gates the public folder retry
 * in dismountDB and decides whether GetDAGName applies. Mailbox presence is checked in Active
 * Directory by LDAP. The search starts in the default naming context, then tries the forest root
 * domain, then the domains of the forest one by one. Most PowerShell work goes through
 * createRunspace and CloseRunspace, which hand out a single static runspace and read static option
 * flags taken once per process from an environment variable; each caller here opens with
 * createRunspace and releases with CloseRunspace in a finally block. Script text built for
 * PoSh_exchangeServer passes every inserted value through PsQuoteValue first.
 */
using Valmebex.Model;
using fm.PowerShellSupport;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Microsoft.Win32;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Exchange;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;
namespace Dp.Client
{
    ///<Summary>
    /// ExchangeManagerBase class: contains all the methods and checks to support Exchange Application selection page 
    ///<Summary>

    public class ExchangeManagerBase : IApplication
    {
        #region Class internal constants for Exchange product version detection

        // Exchange product registry keys and values
        const string _exc2003VersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Exchange\Setup";
        const string _exc2003VersionValue = "ServicePackBuild";

        const string _exc2007VersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Exchange\v8.0\MailboxRole";
        const string _exc2007VersionValue = "ConfiguredVersion";

        const string _exc2010VersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v14\MailboxRole";
        const string _exc2010VersionValue = "ConfiguredVersion";

        const string _exc2013VersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\MailboxRole";
        const string _exc2013VersionValue = "ConfiguredVersion";

        /// <summary>
        /// Service key of the information store; GetExcServerInstanceInfo reads its ImagePath value
        /// and takes the file version of that executable as the basis of all Exchange version
        /// detection.
        /// </summary>
        const string _ExchangeImageKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MSExchangeIS";
        const string _ExchangeImageValue = @"ImagePath";

        // Exchange management PowerShell snap-in
        const string _PSHELL_EX_MGMT_ADMIN_2010 = "Microsoft.Exchange.Management.PowerShell.E2010";
        #endregion

        // Return codes
        public const int RC_OK = 0;
        /// <summary>
        /// Negative values are failures. RC_NOT_FOUND is not a failure: HasMailbox returns it when
        /// the account or its mailNickname is absent, and CheckForMailbox uses it as the signal to
        /// widen the search to the next domain scope.
        /// </summary>
        public const int ERROR_OBJECT_NULL = -1;
        public const int ERROR_EXCEPTION = -2;
        public const int RC_NOT_FOUND = -10;

        #region Exchange Product Version Detection
        /// <summary>
        /// Specific Exchange product version in use
        /// Only Supported SP versions will be included in this Enum
        /// If the specific SP is not supported, the vendor exchange name will be
        /// used for selection in the Exchange server selection page.
        /// </summary>
        public enum ExchangeProductInUse
        {
            /// <summary>
            /// Ordered product list filled in by GetExchangeProduct and collapsed to an
            /// ExchangeLevel by GetExchangeLevel; GetExchangeProduct returns no plain Exchange2013
            /// value, since major 15 minor 0 maps only to CU2, SP1 or Plus.
            /// </summary>
            Unknown = 0,
            Exchange2010,
            Exchange2010SP1,
            Exchange2010SP2,
            Exchange2010SP3,
            Exchange2010SP3Plus,
            Exchange2013,
            Exchange2013CU2,  // Cumulative update 
            Exchange2013SP1,
            Exchange2013Plus,
            Exchange2016,
            Exchange2016Plus
        };

        #endregion

        public bool IsModel { get; set; }
        public string ModelFilename { get; set; }
        public string Name { get; set; }
        // Version contains the Exchange file version
        public string Version
        {
            // Reading this goes through ExchangeInstances, so the first access probes the
            // registry; the result is the store executable's file version text, empty when
            // detection found nothing.
            get
            {
            if (ExchangeInstances != null)
                return ExchangeInstances.Version;
            return string.Empty;
            }
            // The setter discards the value; Version is always derived from the detected instance.
            set { }
        }

        public bool IsInstalled 
        {
            get
            {
            // InstanceName is set to the machine name only after the store ImagePath was found and
            // its version read, so a non-blank name means Exchange was detected on this machine.
            if ((ExchangeInstances != null) && (!string.IsNullOrWhiteSpace(ExchangeInstances.InstanceName)))
                return true;
            return false;
            }
            set { }
        }

        // Supported exchange version, instances
        protected ExcServerInstanceInfo _instance;

        public ExcServerInstanceInfo ExchangeInstances
        {
            get
            {
            // Detection runs once and the result is cached in _instance, including an all-Unknown
            // result from a failed probe; call Refresh to probe the registry again.
            if (_instance == null)
                _instance = GetExcServerInstanceInfo();
            return _instance;
            }
            // Assignments are ignored; only Refresh replaces the cached instance.
            set { }
        }

        /// <summary>
        /// Starts as a fresh ExcConfigFile from the constructor and is replaced by Refresh with the
        /// configuration read through the capability manager, which is null when that read throws.
        /// </summary>
        public IExcConfigFile ExcConfigFile;

        /// <summary>
        /// Exchange default constructor
        /// </summary>
        public ExchangeManagerBase()
        {
            Tm.TraceEnter(Tm.TraceFm);
            IsModel = false;
            ModelFilename = string.Empty;
            Name = "Microsoft Exchange Server";
            // The constructor does not touch the registry; the first read of ExchangeInstances, or
            // a Refresh, does the detection.
            ExcConfigFile = new Capability.Implementations.Exchange.ExcConfigFile();
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Refresh method to refresh exchange instance version and configuration
        /// </summary>
        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
            // Re-probes unconditionally, overwriting the cached instance, then reloads the
            // configuration; both helpers catch their own exceptions, so the outer catch is a last
            // resort.
            _instance = GetExcServerInstanceInfo();
            ExcConfigFile = GetExcConfigInfo();
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        #region IApplication implementation
        /// <summary>
        /// Method: GetWorkloads
        /// Get exchange work load (Exchange DB instance
        /// </summary>
        public List<IDataWorkload> GetWorkloads()
        {
            Tm.TraceEnter(Tm.TraceFm);
            List<IDataWorkload> workloads = new List<IDataWorkload>();

            DataWorkload workload = null;

            // At most one workload is returned, the local server as an ExchangeServer workload
            // when detection found Exchange; otherwise the list is empty, never null.
            if (!(string.IsNullOrEmpty(ExchangeInstances.InstanceName)))
            {
                // IsClustered comes from the instance's ClusterName, so it is true only when a
                // cluster name was assigned; Filename is left empty here.
                workload = new DataWorkload { Type = DataWorkLoadType.ExchangeServer, Name = ExchangeInstances.InstanceName, IsClustered = ExchangeInstances.IsClustered, Filename = string.Empty };
                workloads.Add(workload);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return workloads;
        }
        #endregion

        #region Precheck methods
        /// <summary>
        /// Check for valid CdoMapi file
        /// </summary>
        public bool CheckForValidCdoMapiFile()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;
            string filenamespec = null;
            string prodVersion = null;

            // With no local Exchange the check passes so selection is not blocked; in every other
            // branch rc starts false and only a version meeting the thresholds below sets it true.
            if (IsInstalled == false)
            {
            rc = true;
            Tm.TraceInformation(Tm.TraceFm, "Exchange is not installed. Skipping MAPI / CDO check");
            }
            else
            {
            RegistryUtils regUtils = new RegistryUtils();
            // The DLL path comes from RegistryUtils; an empty name, a missing file or absent
            // version information each leave rc false and are only traced.
            filenamespec = regUtils.Mapi32DllName;
            if (String.IsNullOrEmpty(filenamespec))
            {
                Tm.TraceInformation(Tm.TraceFm, "Invalid mapi32.dll filename");
            }
            else
            {
                if (File.Exists(filenamespec) == false)
                {
                Tm.TraceInformation(Tm.TraceFm, string.Format("Mapi32.dll filename {0} does not exist", filenamespec));
                }
                else
                {
                Tm.TraceInformation(Tm.TraceFm, "Mapi32.dll filename: {0}", filenamespec);
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filenamespec);
                if (fileVersionInfo == null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "The mapi32.dll is missing its version information");
                }
                else
                {
                    prodVersion = string.Format("{0}.{1}.{2}.{3}",
                    fileVersionInfo.ProductMajorPart,
                    fileVersionInfo.ProductMinorPart,
                    fileVersionInfo.ProductBuildPart,
                    fileVersionInfo.ProductPrivatePart);
                    Tm.TraceInformation(Tm.TraceFm, "Mapi32.dll product version: {0}", string.IsNullOrEmpty(prodVersion) ? "null" : prodVersion);

                    // Thresholds use the product version parts, not the file version parts; 8244
                    // applies to 2010 levels and 8320 to 2013 and later.
                    const int MAPI_MIN_MAJOR_VERSION = 6;
                    const int MAPI_MIN_MINOR_VERSION = 5;
                    const int MAPI_2010_MIN_BUILD_VERSION = 8244;
                    const int MAPI_2013_MIN_BUILD_VERSION = 8320;

                    // The major and minor parts are each compared with their minimum, then the
                    // build threshold is chosen by Exchange level; e.g. product version 6.5.8300
                    // passes on a 2010 or 2010SP3 server but fails on 2013 or 2016, and levels
                    // below Exchange2010 never pass.
                    if (fileVersionInfo.ProductMajorPart >= MAPI_MIN_MAJOR_VERSION && fileVersionInfo.ProductMinorPart >= MAPI_MIN_MINOR_VERSION)
                    {
                    if (ExchangeInstances.ExchangeVersion >= ExchangeLevel.Exchange2013)
                    {
                        if (fileVersionInfo.ProductBuildPart >= MAPI_2013_MIN_BUILD_VERSION)
                        {
                        rc = true;
                        }
                    }
                    else if (ExchangeInstances.ExchangeVersion >= ExchangeLevel.Exchange2010)
                    {
                        if (fileVersionInfo.ProductBuildPart >= MAPI_2010_MIN_BUILD_VERSION)
                        {
                        rc = true;
                        }
                    }
                    }
                }
                }
            }

            Tm.TraceInformation(Tm.TraceFm, "A valid Mapi32.dll file {0}", rc ? "exists" : "does not exist");
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// CheckForMailbox method
        /// Check if current user has mailbox
        /// </summary>
        public bool CheckForMailbox()
        {
            // Looks for the current user's account in up to three scopes, stopping at the first
            // hit: the default naming context from rootDSE, then the forest root domain, then the
            // domains of the current forest in turn. A later stage runs only when the earlier one
            // left rc at RC_NOT_FOUND, so an error code stops the widening, and the method returns
            // hasMailbox, which stays false unless a search set it.
            Tm.TraceEnter(Tm.TraceFm);
            int rc = 0;
            DirectoryEntry RootDSEEntry = null;
            bool hasMailbox = false;
            try
            {
            // check current domain
            RootDSEEntry = new DirectoryEntry("LDAP://rootDSE");
            // Binding to rootDSE throws when no domain controller is reachable; the outer catch
            // then traces it and false is returned.
            String defaultNamingContext = RootDSEEntry.Properties["defaultNamingContext"][0].ToString();
            String ldPath = "LDAP://" + defaultNamingContext;
            String userName = Environment.UserName;
            rc = HasMailbox(userName, ldPath, ref hasMailbox);

            // rc is reset to 0 so the chain of checks below proceeds; each step only runs while rc
            // is still 0.
            if (rc == RC_NOT_FOUND)
            {
                rc = 0;
                // check parent domain
                string ldDN = null;
                DirectoryContext context = null;
                System.DirectoryServices.ActiveDirectory.Domain dom = null;
                // A Domain context with no name targets the domain of the current user.
                context = new DirectoryContext(DirectoryContextType.Domain);
                try
                {
                dom = System.DirectoryServices.ActiveDirectory.Domain.GetDomain(context);

                // Climbs to the top of the domain tree; ldDN keeps the name of the last child
                // passed on the way, so it stays null when the current domain has no parent.
                while (dom.Parent != null)
                {
                    ldDN = dom.Name;
                    dom = dom.Parent;
                }

                // The forest root domain wins when it is available, which also gives ldDN a value
                // for a domain that has no parent.
                if (dom.Forest != null)
                {
                    if (dom.Forest.RootDomain != null)
                    {
                        dom = dom.Forest.RootDomain;
                        ldDN = dom.Name;
                    }
                }

                if (ldDN != null)
                {
                    // Converts a DNS domain name to a distinguished name, e.g. a.b.c becomes
                    // DC=a,DC=b,DC=c.
                    ldDN = ldDN.Replace(".", ",DC=");
                    ldDN = "DC=" + ldDN;
                    rc = 0;
                }
                else
                {
                    rc = ERROR_OBJECT_NULL;
                }

                if (rc == 0)
                {
                    ldDN = "LDAP://" + ldDN;
                    if (ldDN == null) rc = ERROR_OBJECT_NULL;
                }

                if (rc == 0)
                {
                    rc = HasMailbox(userName, ldDN, ref hasMailbox);
                }
                }
                catch (Exception e)
                {
                Tm.TraceException(Tm.TraceFm, e);
                rc = ERROR_EXCEPTION;
                }
            }

            // Runs only when the forest root search also missed; an exception in that stage sets
            // ERROR_EXCEPTION and skips the forest-wide search.
            if (rc == RC_NOT_FOUND)
            {
                rc = 0;
                // check other domains
                Forest frs = null;
                DomainCollection doms = null;

                try
                {
                frs = System.DirectoryServices.ActiveDirectory.Forest.GetCurrentForest();
                }
                catch (Exception e)
                {
                Tm.TraceException(Tm.TraceFm, e);
                rc = ERROR_EXCEPTION;
                }

                if (rc == 0)
                {
                doms = frs.Domains;
                if (doms == null) rc = ERROR_OBJECT_NULL;
                }

                if (rc == 0)
                {
                // rc is primed to RC_NOT_FOUND so domains are searched one after another. A hit
                // sets rc to 0 and the next iteration breaks; any error code leaves the remaining
                // iterations doing nothing, so no further domain is searched.
                rc = RC_NOT_FOUND;
                foreach (System.DirectoryServices.ActiveDirectory.Domain dom in doms)
                {
                    if (rc == RC_NOT_FOUND)
                    {
                    string ldDN = dom.Name;
                    ldDN = ldDN.Replace(".", ",DC=");
                    ldDN = "DC=" + ldDN;
                    ldDN = "LDAP://" + ldDN;
                    rc = HasMailbox(userName, ldDN, ref hasMailbox);
                    }
                    else if (rc == 0)
                    {
                    // we already found a match
                    break;
                    }
                }
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return hasMailbox;
        }

        /// <summary>
        /// Check if current instance has Outlook
        /// Method exits if at least one Oultook email client type is found.
        /// Check may not work if outlook is not installed due to Windows permissions
        /// when attempting to access registry.
        /// </summary>
        public bool CheckForOutlook()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
            // Detection rests only on the App Paths registry entry for OUTLOOK.EXE; when the entry
            // cannot be read the empty catch leaves rc false.
            string OutlookName = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE", null, null).ToString();
            if (OutlookName != null) rc = true;
            }
            catch (Exception)
            {
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// CheckForUserRoles 
        /// check mailbox role for current user
        /// </summary>
        public List<string> CheckForUserRoles()
        {
            // Returns the required management roles not directly assigned to the current user: an
            // empty list when all are held, and null when no runspace could be created, the cmdlet
            // reported errors or an exception occurred, so callers must tell null apart from
            // empty.
            Tm.TraceEnter(Tm.TraceFm);
            Runspace runspace = null;
            List<string> checkrole = new List<string>();
            List<string> roleName = new List<string>();

            List<string> rolesNeeded = new List<string>();

            // get the roles needed to create a new user
            // update this list as needed if new roles are needed.
            checkrole.Add("Mailbox Import Export");
            // Six roles are always required and Public Folders is added for Exchange 2013 and
            // later; AddUserRoles builds the same list, so both must be changed together.
            checkrole.Add("Active Directory Permissions");
            checkrole.Add("Databases");
            checkrole.Add("Disaster Recovery");
            checkrole.Add("View-Only Configuration");
            checkrole.Add("View-Only Recipients");

            if (ExchangeInstances.ExchangeVersion >= ExchangeLevel.Exchange2013)
            {
            checkrole.Add("Public Folders");
            }
            try
            {
            createRunspace(ref runspace);
            if (runspace == null)
            {
                Tm.TraceInformation(Tm.TraceFm, "Failed to create powershell runspace");
                return null;
            }

            Pipeline pipeline = runspace.CreatePipeline();
            Command arg = new Command(@"Get-ManagementRoleAssignment");
            string roleAssignee = String.Format("{0}\\{1}",Environment.UserDomainName,Environment.UserName);
            CommandParameter arg0 = new CommandParameter("RoleAssignee", roleAssignee);
            CommandParameter arg1 = new CommandParameter("Delegating", false);
            arg.Parameters.Add(arg0);
            arg.Parameters.Add(arg1);
            pipeline.Commands.Add(arg);
            Tm.TraceInformation(Tm.TraceFm, "run Get-ManagementRoleAssignment");
            Collection<PSObject> out_var = pipeline.Invoke();
            if (pipeline.Error != null && pipeline.Error.Count > 0)
            {
                Tm.TraceInformation(Tm.TraceFm, "error when running Get-ManagementRoleAssignment");
                Collection<ErrorRecord> errorRecords = pipeline.Error.Read() as Collection<ErrorRecord>;
                if (errorRecords != null)
                {
                foreach (ErrorRecord record in errorRecords)
                {
                    Tm.TraceInformation(Tm.TraceFm,string.Format("Error String: {0}",record.ToString()));
                }
                }
                rolesNeeded = null;
            }
            else
            {
                // Each assignment's Role is collected as text; one role assigned several times
                // simply appears more than once, which is harmless because only presence matters.
                foreach (PSObject ps_var in out_var)
                {
                string role_name = null;
                if (ps_var.Properties["Role"] != null && ps_var.Properties["Role"].Value != null)
                {
                    role_name = ps_var.Properties["Role"].Value.ToString();
                }
                roleName.Add(role_name);
                }

                // Determine which ones we need to create
                int ver_num;
                // Each required role is compared case-insensitively with every assigned name, e.g.
                // an assignment of databases satisfies Databases; unmatched roles are returned in
                // checkrole order.
                for (ver_num = 0;ver_num < checkrole.Count;ver_num++)
                {
                bool foundMatch = false;
                foreach (string rolename in roleName)
                {
                    if (rolename.ToLower().CompareTo(checkrole.ElementAt(ver_num).ToLower()) == 0)
                    {
                    foundMatch = true;
                    break;
                    }
                }
                if (foundMatch == false)
                {
                    rolesNeeded.Add(checkrole.ElementAt(ver_num));
                }
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            rolesNeeded = null;
            }
            finally
            {
            CloseRunspace(ref runspace);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rolesNeeded;
        }

        /// <summary>
        /// AddUserRoles method used to add mailbox rolesmissing for current user to
        /// create a new user as current user.
        /// </summary>
        /// <returns>list of mailbox roles that failed to be added to current user</returns>
        public List<string> AddUserRoles()
        {
            // Builds one script statement per required role that keeps an existing direct
            // assignment or creates one, and emits $true or $false. The outputs are matched back
            // to roles by position. Returns the roles whose output was anything other than true;
            // on an exception, whatever had been gathered so far is returned, empty if it failed
            // before the outputs were read.
            Tm.TraceEnter(Tm.TraceFm);
            bool TstRC;
            List<string> cmds = new List<string>();
            string cmd_string = string.Join(" ", cmds.ToArray());
            PoSh_exchangeServer testScript = new PoSh_exchangeServer();
            List<string> errors = new List<string>();
            List<string> roleName = new List<string>();
            List<string> rolesNeeded = new List<string>();

            try
            {
            cmds.Clear();
            rolesNeeded.Clear();
            errors.Clear();

            // get the roles needed to create a new user
            // update this list as needed if new roles are needed.
            roleName.Add("Mailbox Import Export");
            roleName.Add("Active Directory Permissions");
            roleName.Add("Databases");
            roleName.Add("Disaster Recovery");
            roleName.Add("View-Only Configuration");
            roleName.Add("View-Only Recipients");

            if (ExchangeInstances.ExchangeVersion >= ExchangeLevel.Exchange2013)
            {
                roleName.Add("Public Folders");
            }
            int ver_num;
            for (ver_num = 0;ver_num < roleName.Count;ver_num++)
            {
                // Values are placed inside single-quoted PowerShell strings, so each goes through
                // PsQuoteValue first. The @() wrappers force arrays so .count works for zero or
                // one result; a role counts as held if an assignment already existed or
                // New-ManagementRoleAssignment returned at least one object.
                cmds.Add(string.Format(@"$hasrole = $false; $out=@(Get-ManagementRoleAssignment -RoleAssignee '{0}\{1}' -role '{2}' -delegating $false);if($out.count -eq 0){{$out2 = @(New-ManagementRoleAssignment -role '{2}' -user '{0}\{1}'); if($out2.count -gt 0){{$hasrole = $true}}else{{$hasrole = $false}}}}else{{$hasrole=$true}};$hasrole;"
                                        , PsQuoteValue(Environment.UserDomainName), PsQuoteValue(Environment.UserName), PsQuoteValue(roleName[ver_num])));
            }

            // The statements are joined with newlines and run as one script, so the outputs arrive
            // in the same order as roleName.
            cmd_string = string.Join("\n", cmds.ToArray());
            var rc = testScript.GetPowerShellItems(cmd_string, null, null, null);
            List<PSObject> psObjs = rc.Item1;
            List<ErrorRecord> errorRcds = rc.Item2;
            // Output position maps to roleName position; e.g. if the third value is False,
            // Databases is reported as still needed. Comparison is case-insensitive against true,
            // so any other text counts as a failure.
            if (psObjs.Count > 0)
            {
                    for (int index = 0; index < psObjs.Count; index++)
                    {
                        if (psObjs.ElementAt(index) == null)  // If we don't have output at this cycle just skip it
                            break;
                    var rolecreated = psObjs.ElementAt(index).ToString();
                    if (rolecreated.ToLower().CompareTo("true") == 0)
                    {
                        TstRC = true;
                    }
                    else
                    {
                        TstRC = false;
                    }
                    if (TstRC == false)
                    {
                        rolesNeeded.Add(roleName.ElementAt(index));
                    }
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rolesNeeded;
        }

        /// <summary>
        /// Quote a value for use inside a single-quoted PowerShell string
        /// </summary>
        private static string PsQuoteValue(string value)
        {
            // Null becomes empty text so it can still be formatted into a script.
            if (value == null)
                return string.Empty;
            // Inside a single-quoted PowerShell string a quote is written by doubling it, and
            // PowerShell also treats the typographic single quotes U+2018 to U+201B as quotes, so
            // each is doubled; e.g. O'Neil becomes O''Neil.
            foreach (string quote in new[] { "'", "\u2018", "\u2019", "\u201A", "\u201B" })
            {
                value = value.Replace(quote, quote + quote);
            }
            return value;
        }

        /// <summary>
        /// Escape a value for use inside an LDAP search filter
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null)
                return null;
            // Replaces the LDAP filter special characters with backslash hex escapes; the
            // backslash is replaced first so escapes added afterwards are not escaped again, e.g.
            // a*b becomes a\2ab. Null stays null.
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Check whether a user has a mailbox in the given LDAP path
        /// </summary>

        private int HasMailbox(string mailboxAlias, string hstrLdapPath, ref bool hasMailbox)
        {
            // Looks up the account by sAMAccountName under the given LDAP path and sets hasMailbox
            // true only when the account has a mailNickname value. Returns 0 on a hit,
            // RC_NOT_FOUND when the account or its mailNickname is absent, and an error code when
            // binding or searching fails; hasMailbox is never set back to false here.
            int rc = 0;
            SearchResult oRes = null;
            DirectorySearcher oSearch = null;
            DirectoryEntry oEntry = null;

            try
            {
            oEntry = new DirectoryEntry(hstrLdapPath);
            if (oEntry == null) rc = ERROR_OBJECT_NULL;
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            rc = ERROR_EXCEPTION;
            }

            if (rc == 0)
            {
            oSearch = new DirectorySearcher(oEntry);
            if (oSearch == null) rc = ERROR_OBJECT_NULL;
            }

            if (rc == 0)
            {
            // Only mailNickname is requested; with PropertiesToLoad set, other attributes are not
            // returned by FindOne.
            oSearch.Filter = String.Format(" (&(objectClass=user)(sAMAccountName={0})) ", EscapeLdapFilterValue(mailboxAlias));
            if (oSearch.Filter == null) rc = ERROR_OBJECT_NULL;
            oSearch.PropertiesToLoad.Add("mailNickname");

            try
            {
                oRes = oSearch.FindOne();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = ERROR_EXCEPTION;
            }
            }

            // Having a mailNickname is taken as having a mailbox; an account found without one
            // counts the same as no account.
            if (rc == 0)
            {
            if (oRes != null)
            {
                if (oRes.Properties["mailNickname"] != null)
                {
                if (oRes.Properties["mailNickname"].Count > 0)
                {
                    hasMailbox = true;
                }
                if (!hasMailbox)
                {
                    rc = RC_NOT_FOUND;
                }
                }
                else
                {
                rc = RC_NOT_FOUND;
                }
            }
            else
            {
                rc = RC_NOT_FOUND;
            }
            }

            oEntry.Close();
            return rc;
        }

        // Checks whether there exists a Recovery Storage Group mounted on a server
        //
        // Returns - bool

        public bool RecoveryStorageGroupExists(ref string rdb, List<string> messages)
        {
            // Queries only the local instance's databases and reports the first one that is both a
            // recovery database and mounted, writing its name to rdb; rdb keeps the caller's value
            // when none is found.
            Tm.TraceEnter(Tm.TraceFm);
            bool rc = false;

            try
            {
            string serverName = ExchangeInstances.InstanceName;

            Tm.TraceInformation(Tm.TraceFm, string.Format("Looking for RDB on Server: {0}", serverName));

            List<Tuple<string, string, string>> dbs = new List<Tuple<string, string, string>>();

            List<string> servers = new List<string>(new string[] { serverName });

            int status = GetmailboxDataBase(dbs, messages, servers);

            // A non-zero status discards the collected list even if some databases were read.
            if (status == 0) {
                foreach (var db in dbs)
                {
                // GetmailboxDataBase stores the flags as text, so they are compared
                // case-insensitively with True.
                if (String.Compare(db.Item2, "True", true) == 0 && String.Compare(db.Item3, "True", true) == 0)
                {
                    rc = true;
                    rdb = db.Item1;
                    Tm.TraceInformation(Tm.TraceFm, string.Format("Found RDB: {0} on Server: {1}", rdb, serverName));
                    break;
                }
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// GetmailboxDataBase method gets the Mounted and Recovery status for databases
        /// into a list of tuples of the form (dbName,Recovery,Mounted)
        /// </summary>

        public int GetmailboxDataBase(List<Tuple<string,string,string>> dbs, List<string> messages, List<string> servers)
        {
            // Runs Get-MailboxDatabase -Status once per server, opening and closing the runspace
            // around each call. Returns 1 at once when a runspace cannot be created, without
            // querying the remaining servers, or after the loop when any server's cmdlet reported
            // errors; exceptions are only traced and leave rc unchanged.
            int rc = 0;
            Runspace runspace = null;

            Tm.TraceEnter(Tm.TraceFm);

            foreach (var server in servers)
            {
            try
            {
                createRunspace(ref runspace);
                if (runspace == null)
                {
                Tm.TraceInformation(Tm.TraceFm, "Failed to create powershell runspace");
                messages.Add("Failed to create powershell runspace");
                return 1;
                }

                System.Management.Automation.PowerShell powershell =
                System.Management.Automation.PowerShell.Create();
                powershell.Runspace = runspace;

                powershell.AddCommand("get-mailboxdatabase");
                powershell.AddParameter("Server", server);
                // Status is a switch with no value; it is needed for the Mounted value read below.
                powershell.AddParameter("Status");

                Tm.TraceInformation(Tm.TraceFm, string.Format("Executing PS cmdlet: {0}", powershell.Commands));

                Collection<PSObject> psObjectCollection = powershell.Invoke();

                if (powershell.Streams.Error.Count > 0)
                {

                Tm.TraceInformation(Tm.TraceFm, string.Format("Error getting DBs for Server: {0}", server));
                messages.Add(string.Format("Error getting DBs for Server: {0}", server));

                Tm.TraceInformation(Tm.TraceFm, string.Format("Error Invoking PS cmdlet: {0}", powershell.Commands));
                messages.Add(string.Format("Error Invoking PS cmdlet: {0}", powershell.Commands));

                rc = 1;

                foreach (ErrorRecord errorRecord in powershell.Streams.Error)
                {
                    Tm.TraceInformation(Tm.TraceFm, string.Format("Error String: {0}", errorRecord.ToString()));
                }
                // continue still passes through the finally block, so the runspace is closed
                // before the next server is queried.
                continue;
                }

                Tm.TraceInformation(Tm.TraceFm, string.Format("Successfully retrieved DBs for Server: {0}", server));

                foreach (PSObject ps_var in psObjectCollection)
                {
                string dbName = string.Empty;
                string dbRecovery = string.Empty;
                string dbMounted = string.Empty;

                // Get the name of this database
                PSPropertyInfo location_var = ps_var.Properties["Name"];
                if (location_var != null && location_var.Value != null)
                {
                    Tm.TraceInformation(Tm.TraceFm, string.Format("Found DB {0}", location_var.Value.ToString()));
                    dbName = location_var.Value.ToString();
                }

                // Get the recovery flag of this database
                location_var = ps_var.Properties["Recovery"];
                // Recovery and Mounted are read only once a name is known, and a tuple is added
                // only when all three are non-empty, so dbs never holds partial entries.
                if (location_var != null && location_var.Value != null && !string.IsNullOrEmpty(dbName))
                {
                    dbRecovery = location_var.Value.ToString();
                }

                // Get the status of this database
                location_var = ps_var.Properties["Mounted"];
                if (location_var != null && location_var.Value != null && !string.IsNullOrEmpty(dbName))
                {
                    dbMounted = location_var.Value.ToString();
                }

                if (!string.IsNullOrEmpty(dbName) && !string.IsNullOrEmpty(dbRecovery) && !string.IsNullOrEmpty(dbMounted))
                {
                    var item = new Tuple<string, string, string>(dbName, dbRecovery, dbMounted);
                    dbs.Add(item);
                }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
                CloseRunspace(ref runspace);
            }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }


        /// <summary>
        /// dismountDB method
        /// </summary>

        public int dismountDB(string db, string server, List<string> messages, IExcContext context)
        {
            // Checks the database's mount state and dismounts it only when it reports Mounted as
            // true. If the status query errors on a server below Exchange 2013, the same name is
            // retried as a public folder database, and success there withdraws the recorded error.
            // Returns context.Status.RC, which this method sets to -1 on a failed query or
            // dismount and to 0 after a successful retry; otherwise the caller's value comes back
            // unchanged.
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
            bool mounted = true;
            List<string> cmds = new List<string>();

            cmds.Add("Get-MailboxDatabase");
            // The identity is single-quoted in the script text, so the name is passed through
            // PsQuoteValue.
            cmds.Add(string.Format("-identity '{0}'", PsQuoteValue(db)));
            cmds.Add("-Status");

            Tm.TraceInformation(Tm.TraceFm, "Constructed cmdlet: {0}", string.Join(" ", cmds.ToArray()));

            string cmd_string = string.Join(" ", cmds.ToArray());

            PoSh_exchangeServer script = new PoSh_exchangeServer();

            List<string> argumentlist = new List<string>();
            // The target computer is passed as the only script argument when the context names
            // one; the context's credential is passed as well.
            if (!string.IsNullOrWhiteSpace(context.ComputerName))
            {
                argumentlist.Add(context.ComputerName);
            }

            var rc = script.GetPowerShellItems(cmd_string, argumentlist, context.Credential, null);
            List<PSObject> psObjs = rc.Item1;
            List<ErrorRecord> errorRcds = rc.Item2;
            if (errorRcds.Count > 0)
            {
                context.Status.Messages = script.GetErrorMessages(FmString.Error, errorRcds);
                context.Status.RC = -1;
                Tm.TraceInformation(Tm.TraceFm, "Get-MailboxDatabase command returned error: {0}", context.Status.Messages.ToArray());
                messages.AddRange(context.Status.Messages);
                // The level is read through ExchangeInstances, which probes the registry on first
                // use.
                if (ExchangeInstances.ExchangeVersion < ExchangeLevel.Exchange2013)
                {
                    cmds = new List<string>();

                    cmds.Add("Get-PublicFolderDatabase");
                    cmds.Add(string.Format("-identity '{0}'", PsQuoteValue(db)));
                    cmds.Add("-Status");

                    Tm.TraceInformation(Tm.TraceFm, "Constructed cmdlet: {0}", string.Join(" ", cmds.ToArray()));

                    cmd_string = string.Join(" ", cmds.ToArray());
                    script = new PoSh_exchangeServer();
                    rc = script.GetPowerShellItems(cmd_string, argumentlist, context.Credential, null);
                    psObjs = rc.Item1;
                    errorRcds = rc.Item2;
                    // A successful public folder lookup means the name is a public folder
                    // database, so status and messages are reset to success.
                    if (errorRcds.Count == 0)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Get-PublicFolderDatabase success. Reset status to success");
                        context.Status.Messages = new List<string>();
                        context.Status.RC = 0;
                        messages.Clear();
                    }
                }
            }

            // If the query still failed, mounted is forced false and no dismount is attempted;
            // otherwise the first result carrying a Mounted value decides, cast directly to bool.
            if (psObjs != null && errorRcds.Count == 0)
            {
                foreach (PSObject ps_var in psObjs)
                {
                var location_var = ps_var.Properties["Mounted"];
                if( location_var != null && location_var.Value != null)
                {
                    if ((bool)location_var.Value)
                    {
                    Tm.TraceInformation(Tm.TraceFm, "Database {0} is mounted.  Will be dismounted.", db);
                    mounted = true;
                    }
                    else
                    {
                    Tm.TraceInformation(Tm.TraceFm, "Database {0} is already dismounted", db);
                    mounted = false;
                    }
                    break;
                }
                }
            }
            else
            {
                mounted = false;
            }

            // e.g. for database X the command run is Dismount-Database -identity 'X'
            // -confirm:$False; cmds is cleared first so no status-query parts remain.
            if (mounted == true)
            {
                cmds.Clear();

                cmds.Add("Dismount-Database");
                cmds.Add(string.Format("-identity '{0}'", PsQuoteValue(db)));

                // Suppress the PowerShell confirmation prompt
                cmds.Add("-confirm:$False");

                cmd_string = string.Join(" ", cmds.ToArray());

                script = new PoSh_exchangeServer();

                // The argument list is rebuilt the same way as for the status query, so the
                // dismount goes to the same computer with the same credential.
                argumentlist = new List<string>();
                if (!string.IsNullOrWhiteSpace(context.ComputerName))
                {
                    argumentlist.Add(context.ComputerName);
                }

                rc = script.GetPowerShellItems(cmd_string, argumentlist, context.Credential, null);
                psObjs = rc.Item1;
                errorRcds = rc.Item2;
                if (errorRcds.Count > 0)
                {
                    context.Status.Messages = script.GetErrorMessages(FmString.Error, errorRcds);
                    context.Status.RC = -1;
                    Tm.TraceInformation(Tm.TraceFm, "Dismount-Database command returned error: {0}", context.Status.Messages.ToArray());
                    messages.AddRange(context.Status.Messages);
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            // The result is read from the context, so an exception after a status change returns
            // that change rather than a separate error code.
            return context.Status.RC;
        }

        /// <summary>
        /// GetCASServer method
        /// this method returns the name of a exchange client access server
        /// that can be added to the command line for the -Cas cmd line parameter.
        /// if the server is a cas, it will take precedence over the <user's mailbox server> on
        /// which it will use the cas on the <user's mailbox server>.
        /// It can return a null string if it cannot determine which Exchange server to return
        /// </summary>

        public string GetCASServer()
        {
            // Chooses a client access server in priority order: the CLIENTAC option in the
            // Exchange config file, then the local server if Get-ExchangeServer marks it as a
            // client access server, then the RpcClientAccessServer of the current user's mailbox
            // database. Each later step runs only while none is found and a runspace exists; null
            // is returned when every step fails or an exception cuts them short.
            Tm.TraceEnter(Tm.TraceFm);
            bool foundCAS = false;
            string username = Environment.UserName;
            string CASserver = null;
            Runspace runspace = null;

            try
            {

                CASserver = DpCommon.GetOption(Valmebex.Common.Files.DpExchangeCfgFile, "CLIENTAC");

                // Null, empty or whitespace all count as not configured.
                if (!((CASserver == null) || string.IsNullOrEmpty(CASserver) || string.IsNullOrWhiteSpace(CASserver)))
                {
                Tm.TraceInformation(Tm.TraceFm, "Client Access Server defined in config file: {0}", CASserver);
                foundCAS = true;
                }

                string serverName = ExchangeInstances.InstanceName;
                // The runspace is created even when the config file already supplied a server; the
                // finally block closes it in every case.
                createRunspace(ref runspace);
                if (runspace == null)
                {
                Tm.TraceInformation(Tm.TraceFm, "Failed to create powershell runspace");
                }

                if (!foundCAS && runspace != null)
                {
                // If the local server is a CAS then select it
                var pipeline = runspace.CreatePipeline();
                pipeline.Commands.Add("Get-ExchangeServer");
                var results = pipeline.Invoke();

                if (results.Count > 0)
                {
                    foreach (PSObject result in results)
                    {
                    // Names are compared case-insensitively with the detected instance name, which
                    // is the machine name.
                    string tempname = result.Properties["Name"].Value.ToString();
                    if (string.Compare(tempname, serverName, true) == 0)
                    {
                        var isCas = result.Properties["IsClientAccessServer"].Value.ToString();
                        if (String.Compare(isCas, "True", true) == 0)
                        {
                        foundCAS = true;
                        CASserver = serverName;
                        Tm.TraceInformation(Tm.TraceFm, "Local server is a Client Access Server");
                        break;
                        }
                    }
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Unable to detect Exchange server roles");
                }
                }

                if (!foundCAS && runspace != null)
                {
                // Otherwise determine the user's mailbox database and then
                // the database's Client Access Server.
                // Get the user's mailbox database
                string usermailboxserver = null;
                var pipeline = runspace.CreatePipeline();
                Command arg = new Command("Get-Mailbox");
                CommandParameter arg0 = new CommandParameter("Identity", username);
                arg.Parameters.Add(arg0);
                pipeline.Commands.Add(arg);

                Collection<PSObject> out_var = pipeline.Invoke();
                if (out_var.Count > 0)
                {
                    foreach (PSObject ps_var in out_var)
                    {
                    // Only the first Get-Mailbox result is used; its Database value becomes the
                    // identity for the Get-MailboxDatabase query.
                    usermailboxserver = ps_var.Properties["Database"].Value.ToString();
                    break;
                    }
                }

                if (usermailboxserver == null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Unable to execute Get-Mailbox");
                }
                else
                {
                    // Now find the database using the exchange server's name
                    pipeline.Dispose();

                    // A pipeline can be invoked only once, so a fresh one is created for the
                    // database query.
                    pipeline = runspace.CreatePipeline();
                    pipeline.Commands.Clear();
                    arg = new Command("Get-MailboxDatabase");
                    arg0 = new CommandParameter("Identity", usermailboxserver);
                    arg.Parameters.Add(arg0);
                    pipeline.Commands.Add(arg);

                    out_var = pipeline.Invoke();
                    if (out_var.Count > 0)
                    {
                    foreach (PSObject ps_var in out_var)
                    {
                        // The first database result with a non-empty RpcClientAccessServer is
                        // taken.
                        CASserver = ps_var.Properties["RpcClientAccessServer"].Value.ToString();
                        if (!String.IsNullOrEmpty(CASserver))
                        {
                        foundCAS = true;
                        Tm.TraceInformation(Tm.TraceFm, "Current user's database: {0}, Client Access Server is {1}", usermailboxserver, CASserver);
                        break;
                        }
                    }
                    }
                }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
            CloseRunspace(ref runspace);
            }

            Tm.TraceReturn(Tm.TraceFm);

            // Any leftover value, such as an empty RpcClientAccessServer, is dropped, so callers
            // see either null or a chosen server.
            if (!foundCAS)
            {
                CASserver = null;
                
            }
            return CASserver;
        }

        /// <summary>
        /// Get the local servers ExchangeLegacyDN 
        /// needed for certain backup options
        /// </summary>
        public string GetLocalServerLegacyDN()
        {
            // Returns the ExchangeLegacyDN of the local server, or empty text when no runspace
            // could be created, nothing came back or an exception occurred.
            string legacyDN = string.Empty;
            Runspace runspace = null;

            Tm.TraceEnter(Tm.TraceFm);

            try
            {
            string serverName = ExchangeInstances.InstanceName;
            createRunspace(ref runspace);
            if (runspace == null)
            {
                Tm.TraceInformation(Tm.TraceFm, "Failed to create powershell runspace");
                return legacyDN;
            }

            Pipeline pipeline = runspace.CreatePipeline();
            Command arg = new Command("Get-ExchangeServer");

            CommandParameter arg0;
            // With an empty instance name no Identity is passed, so Get-ExchangeServer lists every
            // server and the loop below keeps the last one's value.
            if (serverName != string.Empty)
            {
                arg0 = new CommandParameter("Identity", serverName);
                arg.Parameters.Add(arg0);
            }

            pipeline.Commands.Add(arg);

            Collection<PSObject> out_var = pipeline.Invoke();
            if (out_var.Count > 0)
            {
                foreach (PSObject ps_var in out_var)
                {
                legacyDN = ps_var.Properties["ExchangeLegacyDN"].Value.ToString();
                Tm.TraceInformation(Tm.TraceFm, legacyDN);
                }
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
            CloseRunspace(ref runspace);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return legacyDN;
        }

        /// <summary>
        /// Get the local server's Exchange level
        /// </summary>
        public string GetExchangeVersion()
        {
            // Probes the registry again instead of reading the cached ExchangeInstances, and
            // returns the ExchangeLevel name, e.g. Exchange2013CU2, or Unknown.
            return GetExcServerInstanceInfo().ExchangeVersion.ToString();
        }

        /// <summary>
        /// Check whether the local server is a member of a DAG.
        /// Returns null if it is not.
        /// </summary>
        public string GetDAGName()
        {
            // Applies only from level Exchange2010 upward. Lists all DAGs and returns the
            // upper-cased name of the first whose servers list contains the local instance name,
            // compared case-insensitively; null when none matches, the level is lower or an
            // exception occurs.
            Tm.TraceEnter(Tm.TraceFm);
            string DAG = null;
            Runspace runspace = null;

            if (ExchangeInstances.ExchangeVersion >= ExchangeLevel.Exchange2010)
            {
                try
                {
                    string localServer = ExchangeInstances.InstanceName;

                    createRunspace(ref runspace);
                    Pipeline pipeline = runspace.CreatePipeline();

                    pipeline.Commands.Add("Get-DatabaseAvailabilityGroup");
                    Collection<PSObject> results = pipeline.Invoke();
                    if (results.Count > 0)
                    {
                        foreach (PSObject result in results)
                        {
                            // The member list is read from the servers property; a DAG without it
                            // is skipped.
                            PSPropertyInfo servers = result.Properties["servers"];
                            if ((servers != null) && (servers.Value != null))
                            {
                                IEnumerable list = null;
                                if (servers.Value is IEnumerable)
                                {
                                    list = (IEnumerable)servers.Value;
                                }
                                else if (servers.Value is PSObject)
                                {
                                    // We have seen cases where the value was of type PSObject but the
                                    // BaseObject was of type enumerable (like an arraylist)
                                    // This section was added in case that could happen.
                                    PSObject psobOut = (PSObject)servers.Value;

                                    if ((psobOut.BaseObject != null) && (psobOut.BaseObject is IEnumerable))
                                    {
                                        list = (IEnumerable)psobOut.BaseObject;
                                    }
                                }
                                // Both accepted forms end up as an IEnumerable; any other shape
                                // leaves list null and is traced.
                                if (list != null)
                                {
                                    foreach (object o in list)
                                    {
                                        // Matching value of GetExchangeServer().InstanceName and
                                        // an entry in the Exchange2010's server list
                                        // allow us to determine it
                                        Tm.TraceInformation(Tm.TraceFm, "current server to compare is {0}", o);
                                        if (String.Compare(o.ToString().ToUpper(), localServer.ToUpper()) == 0)
                                        {
                                            // The name of the DAG holding the matched member
                                            // server is returned.
                                            DAG = result.Properties["Name"].Value.ToString().ToUpper();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    Tm.TraceInformation(Tm.TraceFm, "Unable to get dag server names");
                                }

                                // Stops scanning further DAGs once a match has set DAG.
                                if (DAG != null) break;
                            }
                        }
                        if (DAG == null)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "{0} is not in any Exchange DAG", localServer);
                        }
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Unable to detect Exchange DAG name");
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
                finally
                {
                    CloseRunspace(ref runspace);
                }
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "Exchange level is less than Exchange 2010.  GetDAGName() does not apply");
            }

            Tm.TraceReturn(Tm.TraceFm);
            return DAG;
        }

        /// <summary>
        /// psCreate2010Runspace
        /// Create powershell runspace to run exchange script
        /// </summary>
        private void psCreate2010Runspace(ref Runspace runspace)
        {
            // Points runspace at the static _runspace and opens a new one only when none exists or
            // its availability is None; otherwise the existing one is reused as it is. A new
            // runspace is prepared by adding the Exchange management snap-in when
            // isEnableAddSnapinMethod allows, or else by importing a remote Exchange session from
            // the local server over Kerberos. Errors are traced rather than thrown, so the caller
            // gets whatever _runspace holds and must check for null.
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
            if (_runspace != null && _runspace.RunspaceAvailability != RunspaceAvailability.None)
            {
                Tm.TraceInformation(Tm.TraceFm, "Runspace is already loaded");
            }
            else
            {
                // _hRS is created once and kept in a static, so later runspaces reuse the same
                // configuration, including any snap-in added to it.
                if (_hRS == null)
                {
                    _hRS = RunspaceConfiguration.Create();
                    _runspace = RunspaceFactory.CreateRunspace(_hRS);
                    _runspace.Open();
                }
                else
                {
                    _runspace = RunspaceFactory.CreateRunspace(_hRS);
                    _runspace.Open();
                }

                // only if module is enabled to use AddPSSnapin method
                // otherwise use Implicit Remoting (default method)
                if (isEnableAddSnapinMethod())
                {
                    PSSnapInException warning = null;

                    Tm.TraceInformation(Tm.TraceFm, "Use AddPSSnapin to initialize Powershell");
                    // The snap-in is added to the shared configuration only once per process; a
                    // set _SnapInInfo skips this on later calls.
                    if (_SnapInInfo == null)
                    {
                        _SnapInInfo = _hRS.AddPSSnapIn(_PSHELL_EX_MGMT_ADMIN_2010, out warning);
                        if (warning != null)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "AddPSSnapin return warning message: {0}", warning.Message);
                        }

                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Name            : {0}", _SnapInInfo.Name);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Description     : {0}", _SnapInInfo.Description);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Version         : {0}", _SnapInInfo.Version);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - ModuleName      : {0}", _SnapInInfo.ModuleName);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - PSVersion       : {0}", _SnapInInfo.PSVersion);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Vendor          : {0}", _SnapInInfo.Vendor);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - ApplicationBase : {0}", _SnapInInfo.ApplicationBase);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - AssemblyName    : {0}", _SnapInInfo.AssemblyName);
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Formats         : {0}", string.Join(",", _SnapInInfo.Formats.ToArray()));
                            Tm.TraceInformation(Tm.TraceFm, "PSSnapin - Types           : {0}", string.Join(",", _SnapInInfo.Types.ToArray()));
                            Tm.TraceReturn(Tm.TraceFm);
                        }
                    }
                }
                else
                {
                    // Use implicit remoting to initial powershell (default method)
                    Tm.TraceInformation(Tm.TraceFm, "Use Implicit Remoting method to initialize Powershell");

                    System.Management.Automation.PowerShell powershell = System.Management.Automation.PowerShell.Create();
                    PSCommand psCommands = new PSCommand();

                    // get the servername for ConnectionUri, the format is:
                    // SERVERNAME.DOMAIN.COM
                    //
                    string serverNameToInitialize = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
                    // COMPUTERNAME plus the DNS domain from the IP global properties gives the
                    // name for the connection URI; the suffix is appended only when missing, e.g.
                    // SRV with domain a.b gives SRV.a.b, and SRV.a.b stays unchanged.
                    string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                    domainName = "." + domainName;
                    if (!serverNameToInitialize.EndsWith(domainName))
                    {
                        serverNameToInitialize += domainName;
                    }
                    Tm.TraceInformation(Tm.TraceFm, "ServerName to initialize Powershell: {0}", serverNameToInitialize);

                    string psCmdline = "";
                    // Both scripts run in the same runspace, so Import-PSSession sees the $Session
                    // made by the first one and brings the Exchange cmdlets into _runspace for
                    // later pipelines.
                    psCmdline += "$Session = New-PSSession -ConfigurationName Microsoft.Exchange -ConnectionUri http://" +
                                 serverNameToInitialize + "/PowerShell?serializationLevel=Full -Authentication Kerberos";

                    psCommands.AddScript(psCmdline);

                    psCmdline = "Import-PSSession -Session $Session";
                    psCommands.AddScript(psCmdline);

                    powershell.Commands = psCommands;
                    powershell.Runspace = _runspace;

                    // Errors reported in the error stream are only traced, so the runspace is
                    // still handed back even when the import did not succeed.
                    powershell.Invoke();
                    if (powershell.Streams.Error.Count > 0)
                    {
                        Collection<ErrorRecord> errorRecords = powershell.Streams.Error.ReadAll();
                        if (errorRecords != null || errorRecords.Count > 0)
                        {
                            foreach (ErrorRecord errRecord in errorRecords)
                            {
                                Tm.TraceInformation(Tm.TraceFm, string.Format("Cannot initilize Exchange Powershell session.PS Error: {0}", errRecord.ToString()));
                            }
                        }
                    }
                }
            }
            }

            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);

            // Dropping the configuration makes the next call build a new one.
            _hRS = null;
            }

            runspace = _runspace;

            Tm.TraceReturn(Tm.TraceFm);

            return;
        }

        /// <summary>
        /// createRunspace
        /// </summary>
        private void createRunspace(ref Runspace runspace)
        {
            // Single way to obtain the shared runspace; each caller in this class pairs it with
            // CloseRunspace in a finally block.
            psCreate2010Runspace(ref runspace);
        }

        /// <summary>
        /// isUserInOrganizationManagementGroup
        /// check if current user is in "Organization Management" group
        /// </summary>
        public bool isUserInOrganizationManagementGroup()
        {
            // The answer is cached in statics for the process once a check succeeds; if the check
            // throws, the cache stays unset, false is returned and the next call tries again.
            Tm.TraceEnter(Tm.TraceFm);
            if (!_hasCheckedUserForOrganizationManagementGroup)
            {
                try
                {
                    // Membership is tested for the identity of the current process.
                    WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                    // There is a good chance that the group name will be localized
                    _isUserInOrganizationManagementGroup = principal.IsInRole("Organization Management");
                    _hasCheckedUserForOrganizationManagementGroup = true;
                }
                catch (Exception error)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Error when check organization management privileges: {0}", error.Message);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return _isUserInOrganizationManagementGroup;
        }

        /// <summary>
        /// CloseRunspace
        /// close the powershell runspace
        /// </summary>
        public void CloseRunspace(ref Runspace runspace)
        {
            // The shared runspace is closed unless all three hold: the snap-in method is off,
            // keepExchangePowershellSession(true) was called, and the global session is enabled;
            // in that case the imported session stays open for the next createRunspace. The
            // caller's reference is cleared either way.
            Tm.TraceEnter(Tm.TraceFm);

            // Based on implicit Powershell connection initialisation, need to unload it here correctly
            if (isEnableAddSnapinMethod() || !_keepExchangePowershellSession || !isEnablePowershellGlobalSession())
            {
                unloadExchangePowershell();
            }
            runspace = null;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// unloadExchangePowershell
        /// Unload the runspace session , this is the only way to unload powershell implicit remoting session.
        /// </summary>
        public static void unloadExchangePowershell()
        {
            // Static so the shared runspace can be closed without an instance; afterwards the next
            // createRunspace builds and initializes a new one.
            Tm.TraceEnter(Tm.TraceFm);
            if (_runspace != null)
            {
            Tm.TraceInformation(Tm.TraceFm, "unloadExchangePowershell: unload Exchange Powershell");
            _runspace.Close();
            _runspace = null;
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// keepExchangePowershellSession
        /// Control whether powershell session will keep open
        /// </summary>
        public static void keepExchangePowershellSession(bool keepSession = false)
        {
            // Process-wide switch read by CloseRunspace; it starts false, so until this is called
            // with true every CloseRunspace closes the session.
            Tm.TraceEnter(Tm.TraceFm);
            _keepExchangePowershellSession = keepSession;
            Tm.TraceInformation(Tm.TraceFm, string.Format("set keepExchangePowershellSession to {0}", keepSession ? "True" : "False"));
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// isEnableAddSnapinMethod
        /// check if certain Exchange Powershell initialisation method is user spefified
        /// Supported options:
        ///   1. Admin user high privilege needed - EnablePowershellSnapin
        ///   2. Disable Powershell Global session - DisablePowershellGlobalSession
        ///   3. Default Implicit Remoting
        /// </summary>
        public bool isEnableAddSnapinMethod()
        {
            // Reads TSM_POWERSHELL_INITIALIZATION once per process and compares it
            // case-insensitively. DisablePowershellGlobalSession turns the global session off.
            // EnablePowershellSnapin turns the snap-in method on only when the user is in
            // Organization Management. Any other value or none keeps implicit remoting with the
            // global session.
            Tm.TraceEnter(Tm.TraceFm);
            string valStr = null;

            if (!_hasCheckedPowershellMethod)
            {
                valStr = System.Environment.GetEnvironmentVariable("TSM_POWERSHELL_INITIALIZATION");
                if (valStr != null)
                {
                    if (string.Compare(valStr, "DisablePowershellGlobalSession", true) == 0)
                    {
                        _enablePowershellGlobalSession = false;
                        Tm.TraceInformation(Tm.TraceFm, "TSM_POWERSHELL_INITIALIZATION=DisablePowershellGlobalSession is set. Disable Exchange Powershell global session.");
                    }
                    else if (string.Compare(valStr, "EnablePowershellSnapin", true) == 0 &&
                             isUserInOrganizationManagementGroup())
                    {
                        _enableAddSnapinMethod = true;
                        Tm.TraceInformation(Tm.TraceFm, "TSM_POWERSHELL_INITIALIZATION=EnablePowershellSnapin is set and user is in Organization Management group. Try to use AddPSSnapin to initialize Exchange Powershell.");
                    }
                }
                _hasCheckedPowershellMethod = true;
            }

            Tm.TraceReturn(Tm.TraceFm);
            return _enableAddSnapinMethod;
        }

        /// <summary>
        /// isEnablePowershellGlobalSession
        /// check if PowershellGlobalSession is Disabled by user
        /// </summary>
        public bool isEnablePowershellGlobalSession()
        {
            // Same one-time parsing as isEnableAddSnapinMethod, sharing
            // _hasCheckedPowershellMethod, so whichever of the two is called first sets both
            // flags; the two copies must be kept in step.
            Tm.TraceEnter(Tm.TraceFm);
            string valStr = null;

            if (!_hasCheckedPowershellMethod)
            {
                valStr = System.Environment.GetEnvironmentVariable("TSM_POWERSHELL_INITIALIZATION");
                if (valStr != null)
                {
                    if (string.Compare(valStr, "DisablePowershellGlobalSession", true) == 0)
                    {
                        _enablePowershellGlobalSession = false;
                        Tm.TraceInformation(Tm.TraceFm, "TSM_POWERSHELL_INITIALIZATION=DisablePowershellGlobalSession is set. Disable Exchange Powershell global session.");
                    }
                    else if (string.Compare(valStr, "EnablePowershellSnapin", true) == 0 &&
                             isUserInOrganizationManagementGroup())
                    {
                        _enableAddSnapinMethod = true;
                        Tm.TraceInformation(Tm.TraceFm, "TSM_POWERSHELL_INITIALIZATION=EnablePowershellSnapin is set and user is in Organization Management group. Try to use AddPSSnapin to initialize Exchange Powershell.");
                    }
                }
                _hasCheckedPowershellMethod = true;
            }

            Tm.TraceReturn(Tm.TraceFm);
            return _enablePowershellGlobalSession;
        }

        /// <summary>
        /// Powershell initialisation related options.
        /// </summary>
        protected static RunspaceConfiguration _hRS = null;
        /// <summary>
        /// These fields are static, so the configuration, the snap-in record, the runspace and the
        /// option flags are shared by every ExchangeManagerBase in the process.
        /// </summary>
        protected static PSSnapInInfo _SnapInInfo = null;
        /// <summary>
        /// Handed out by psCreate2010Runspace and closed and cleared by unloadExchangePowershell.
        /// </summary>
        protected static Runspace _runspace = null;
        /// <summary>
        /// Holds a meaningful answer only once _hasCheckedUserForOrganizationManagementGroup is
        /// true; until then it reads false.
        /// </summary>
        private static bool _isUserInOrganizationManagementGroup = false;
        private static bool _hasCheckedUserForOrganizationManagementGroup = false;
        /// <summary>
        /// Set by whichever option reader runs first, so the environment variable is read at most
        /// once per process.
        /// </summary>
        private static bool _hasCheckedPowershellMethod = false;
        private static bool _enableAddSnapinMethod = false;
        private static bool _enablePowershellGlobalSession = true;
        /// <summary>
        /// Set only through keepExchangePowershellSession and read by CloseRunspace.
        /// </summary>
        private static bool _keepExchangePowershellSession = false;
        #endregion

        #region Exchange instance model
        /// <summary>
        /// Exchange instance model
        /// Exchange instance includes: 
        ///  IsSupportedVersion - Exchange 2010 SP3, or Exchange 2013 CU2 and later
        ///  IsClustered  - Is the Exchange Server in cluster
        ///  ExchangeVersion - Exchange level (2010, 2013, 2016)
        ///  ClusterName - Cluster where Exchange is clustered 
        /// </summary>
        public class ExcServerInstanceInfo
        {
            public string ClusterName { get; set; }
            /// <summary>
            /// True exactly when ClusterName is non-empty.
            /// </summary>
            public bool IsClustered { get { return !(string.IsNullOrEmpty(ClusterName)); } }
            public string InstanceName { get; set; }
            public bool IsSupportedVersion { get; set; }
            public ExchangeProductInUse ExchangeProduct { get; set; }
            public string Version { get; set; }   //  Capture the non readable version discover from registry
            public ExchangeLevel ExchangeVersion { get; set; }
        }

        /// <summary>
        /// Declaration order matters because levels are compared with &gt;= and &lt;; e.g.
        /// Exchange2010SP3 counts as at least Exchange2010 but below Exchange2013, so new values
        /// must be placed in release order.
        /// </summary>
        public enum ExchangeLevel
        {
            Unknown,
            Exchange2007,
            Exchange2010,
            Exchange2010SP3,
            Exchange2013,
            Exchange2013CU2,
            Exchange2016
        }
        #endregion

         #region private methods
        /// <summary>
        /// Method: GetExcServerInstanceInfo
        /// </summary>
        protected ExcServerInstanceInfo GetExcServerInstanceInfo()
        {
            // Always returns an object whose defaults are empty text and Unknown values. The store
            // ImagePath is trimmed and unquoted, its file version read, and product, level and
            // support flag are derived from that version in sequence; the instance name is the
            // machine name. An exception leaves fields not yet assigned at their defaults.
            Tm.TraceEnter(Tm.TraceFm);

            ExcServerInstanceInfo excInstInfo = new ExcServerInstanceInfo
            {
            InstanceName = string.Empty,
            ExchangeProduct = ExchangeProductInUse.Unknown,
            IsSupportedVersion = false,
            ExchangeVersion = ExchangeLevel.Unknown,
            Version = string.Empty
            };

            try
            {
                // Get information from MSExchangeIS key, this key always exists for Exchange 2010 in any Exchange configuration
                var valueobj = Microsoft.Win32.Registry.GetValue(_ExchangeImageKey, _ExchangeImageValue, null);
                // A missing value means no information store service is registered here, so the
                // defaults with an empty InstanceName are returned and IsInstalled reads false.
                if (valueobj == null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "No MSExchangeIS reg found in Registery");
                }
                else
                {
                    string exFilePath = (String)valueobj;
                    if (!String.IsNullOrEmpty(exFilePath))
                    {
                        // Trimmed and unquoted so a path stored with surrounding quotes can still
                        // be opened by GetVersionInfo.
                        string unquotedPath = StringUtils.UnQuote(exFilePath.Trim());
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(unquotedPath);

                        excInstInfo.Version = fileVersionInfo.FileVersion;
                        excInstInfo.InstanceName = Environment.MachineName;
                        excInstInfo.ExchangeProduct = GetExchangeProduct(fileVersionInfo);
                        excInstInfo.ExchangeVersion = GetExchangeLevel(excInstInfo.ExchangeProduct);
                        excInstInfo.IsSupportedVersion = IsSupportedExchangeVersion(excInstInfo.ExchangeVersion);
                    }

                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return excInstInfo;
        }

        protected IExcConfigFile GetExcConfigInfo()
        {
            // Reads the Exchange configuration through the capability manager, passing a quoted
            // config file path only when the command-line options name one and null otherwise;
            // returns null if creating the manager or the read throws.
            IExcConfigFile excConfigFile = null;
            try
            {
            IExcContext context = new ExcContext()
            {
                ConfigFile = string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeCfgFile) ? null : StringUtils.Quoted(Files.DpExchangeCfgFile)
            };
            ICapabilityManagerExc capability = CapabilityManagerExcFactory.Create(null);
            excConfigFile = capability.GetTdpConfig(context);
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }
            return excConfigFile;
        }

        /// <summary>
        /// GetExchangeProduct
        /// retrieve supported product with specific exchange service version
        /// </summary>
        private ExchangeProductInUse GetExchangeProduct(FileVersionInfo fvi)
        {
            // Maps file major, minor and build parts to a product. Major 14 uses the minor part: 0
            // to 3 are 2010 through SP3, and above 3 is SP3Plus. Major 15 minor 0 uses the exact
            // builds 712 and 847 or anything above 847, and major 15 minor 1 uses build 225 or
            // above. Anything else stays Unknown and is only traced, e.g. 15.0.800 or 15.2.x.
            Tm.TraceEnter(Tm.TraceFm);
            ExchangeProductInUse exProduct = ExchangeProductInUse.Unknown;
            try
            {
            int majorVer = fvi.FileMajorPart;
            int minorVer = fvi.FileMinorPart;
            int buildVer = fvi.FileBuildPart;

            // Exchange 2010
            if (majorVer == 14)
            {
                // Find the Exchange 2010 version exact thing i.e. 2010, 2010SP1, 2010SP2, 2010SP3
                if (minorVer == 0)
                {
                    // Exchange 2010
                    exProduct = ExchangeProductInUse.Exchange2010;
                }
                else if (minorVer == 1)
                {
                    // Exchange 2010 SP1
                    exProduct = ExchangeProductInUse.Exchange2010SP1;
                }
                else if (minorVer == 2)
                {
                    // Exchange 2010 SP2
                    exProduct = ExchangeProductInUse.Exchange2010SP2;
                }
                else if (minorVer == 3)
                {
                    // Exchange 2010 SP3
                    exProduct = ExchangeProductInUse.Exchange2010SP3;
                }
                else if (minorVer > 3)
                {
                    exProduct = ExchangeProductInUse.Exchange2010SP3Plus;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Not supported Exchange Version: {0}", fvi);
                }
            }

            // Exchange 2013
            else if (majorVer == 15)
            {
                // Builds below 712, and those between 712 and 847, match no branch and stay
                // Unknown.
                if (minorVer == 0)
                {
                    // buildversion == 712, Exchange 2013 CU2
                    // buildversion == 847, Exchange 2013 SP1
                    if (buildVer == 712)
                    {
                        exProduct = ExchangeProductInUse.Exchange2013CU2;
                    }
                    else if (buildVer == 847)
                    {
                        exProduct = ExchangeProductInUse.Exchange2013SP1;
                    }
                    else if (buildVer > 847)
                    {
                        exProduct = ExchangeProductInUse.Exchange2013Plus;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Not supported Exchange Version: {0}", fvi);
                    }
                }
                else if (minorVer == 1)
                {
                    // Build 225 is Exchange2016 and any later build is Exchange2016Plus; earlier
                    // builds stay Unknown.
                    if (buildVer == 225)
                    {
                        exProduct = ExchangeProductInUse.Exchange2016;
                    }
                    else if (buildVer > 225)
                    {
                        exProduct = ExchangeProductInUse.Exchange2016Plus;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Not supported Exchange Version: {0}", fvi);
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Not supported Exchange Version: {0}", fvi);
                }
            }
            else
            {
                // Exchange version retrieved is neither 14 (Exchange 2010) nor 15 (Exchange 2013 / 2016)
                Tm.TraceInformation(Tm.TraceFm, "Not supported Exchange Version: {0}", fvi);
            }
            }
            catch (Exception e)
            {
            Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return exProduct;
        }

        /// <summary>
        /// IsSupportedExchangeVersion
        /// Check if found Exchange Server is supported for restore, 2010SP3, or 2013CU2 and higher
        /// </summary>
        private bool IsSupportedExchangeVersion(ExchangeLevel exversion)
        {
            // Relies on the ExchangeLevel order: Exchange2010SP3, Exchange2013CU2 and Exchange2016
            // are supported; plain Exchange2010, Exchange2013 and Unknown are not. E.g. a file
            // version of 14.3.x gives Exchange2010SP3 and is supported, while 14.2.x is not.
            if (exversion == ExchangeLevel.Exchange2010SP3 || exversion >= ExchangeLevel.Exchange2013CU2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetExchangeLevel (Exchange 2010 | 2010SP1 | 2010SP2 = Exchange Server 14, Exchange 2013 | 2013CU2 = Exchange Server 15)
        /// </summary>
        private ExchangeLevel GetExchangeLevel(ExchangeProductInUse productInUse)
        {
            // Collapses products to levels: 2010 releases before SP3 are Exchange2010, SP3 and
            // later 2010 are Exchange2010SP3, CU2, SP1 and later 2013 are Exchange2013CU2, and
            // both 2016 products are Exchange2016. Unknown and anything unlisted give Unknown, and
            // this mapping never yields Exchange2007.
            ExchangeLevel exchangeLevel = ExchangeLevel.Unknown;

            switch (productInUse)
            {
            case ExchangeProductInUse.Exchange2010:
            case ExchangeProductInUse.Exchange2010SP1:
            case ExchangeProductInUse.Exchange2010SP2:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: 2010");
                exchangeLevel = ExchangeLevel.Exchange2010;
                break;
            // SP3Plus shares the SP3 level, so later 2010 releases are treated as supported like
            // SP3.
            case ExchangeProductInUse.Exchange2010SP3:
            case ExchangeProductInUse.Exchange2010SP3Plus:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: 2010SP2");
                exchangeLevel = ExchangeLevel.Exchange2010SP3;
                break;

            case ExchangeProductInUse.Exchange2013:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: 2013");
                exchangeLevel = ExchangeLevel.Exchange2013;
                break;

            case ExchangeProductInUse.Exchange2013CU2:
            case ExchangeProductInUse.Exchange2013SP1:
            case ExchangeProductInUse.Exchange2013Plus:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: 2013 cu2 ");
                exchangeLevel = ExchangeLevel.Exchange2013CU2;
                break;

            case ExchangeProductInUse.Exchange2016:
            case ExchangeProductInUse.Exchange2016Plus:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: 2016 ");
                exchangeLevel = ExchangeLevel.Exchange2016;
                break;


            default:
                Tm.TraceInformation(Tm.TraceFm, "Exchange Level: Unknown");
                exchangeLevel = ExchangeLevel.Unknown;
                break;
            }

            return exchangeLevel;
        }

        #endregion
    }
  }
