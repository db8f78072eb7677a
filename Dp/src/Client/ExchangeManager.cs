/*
 * Runs Exchange checks and queries either in this process or against a remote computer. Each
 * public operation tests Computer: when it is null or local, the call goes to the matching
 * ExchangeManagerBase method. Otherwise one Get-DpExcPrivateInfo command naming the operation is
 * built and sent through InvokePowerShell. That method runs it with the shared PoSh_exc helper on
 * Computer.Name, using Computer.Credential. Results come back as PSObjects, and most operations
 * read only the first one; a failure is traced and the operation returns its default value instead
 * of throwing. RefreshAsync reloads the server instance info and configuration file, calling the
 * base Refresh locally and two awaited helpers remotely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Model;
using System.Management.Automation;
using Capability.Implementations.Exchange;

namespace Dp.Client
{
    /// <summary>
    /// Provide Exchange management operations
    /// </summary>
    public class ExchangeManager : ExchangeManagerBase, IApplication
    {
        /// <summary>
        /// <para>List of PowerShell Errors from last executing of PowerShell</para>
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }
        /// <summary>
        /// Target machine for every operation. Null or IsLocalComputer selects the in-process base
        /// implementation. Any other value sends the operation through InvokePowerShell, which
        /// reads this object's Name and Credential.
        /// </summary>
        public IComputer Computer { get; set; }

        /// <summary>
        /// One PowerShell helper per manager, shared by every remote operation and by
        /// RefreshAsyncHelper. Its GetBaseObjectList and GetErrorMessages methods also convert
        /// results and format errors for tracing.
        /// </summary>
        PoSh_exc _ps = new PoSh_exc();

        /// <summary>
        /// Builds a manager for the local machine: it keeps an Exchange PowerShell session and
        /// loads state through the base Refresh before the constructor returns.
        /// </summary>
        public ExchangeManager()
        {
            // Computer has not been assigned at this point, so it is still null and this branch
            // runs for every instance created with this constructor.
            if (Computer == null || Computer.IsLocalComputer)
            {
                keepExchangePowershellSession(true);
            }

            // Refresh runs unconditionally here, so the base instance info and configuration are
            // loaded before any operation is called.
            Refresh();
        }

        /// <summary>
        /// Only stores the target computer. It opens no session and loads nothing, so RefreshAsync
        /// is the way to load the instance info and configuration for this computer.
        /// </summary>
        public ExchangeManager(IComputer Computer)
        {
            this.Computer = Computer;
        }

        /// <summary>
        /// Joins the command parts with single spaces, so ["Get-X", "-a 1"] becomes "Get-X -a 1".
        /// It is only reached from remote branches, where Computer is non-null. PowerShell errors
        /// are traced but neither thrown nor stored in Errors, so callers only ever see the
        /// returned item list.
        /// </summary>
        private List<PSObject> InvokePowerShell(List<string> parameters)
        {
            string cmd = string.Join(" ", parameters.ToArray());

            // Invoke the command with parameter 
            List<string> computerNames = new List<string>();
            // A blank Name leaves the list empty, and the command is handed to GetPowerShellItems
            // without a computer name.
            if (!string.IsNullOrWhiteSpace(Computer.Name))
            {
                computerNames.Add(Computer.Name);
            }
            // The result pairs the output objects (Item1) with the PowerShell error records
            // (Item2).
            var returns = _ps.GetPowerShellItems(cmd, computerNames, this.Computer.Credential);
            List<ErrorRecord> errors = returns.Item2;
            if (errors.Count > 0)
            {
                // Errors are only logged; the items in Item1 are still returned, so a partly
                // failed command can still yield results.
                Tm.TraceInformation(Tm.TraceFm, string.Format("{0} PowerShell Cmdlet returned error -> {1}", "InvokePowerShell", string.Join(",", _ps.GetErrorMessages(Valmebex.Resources.Messages.FmString.Error, errors).ToArray())));
            }
            return returns.Item1;
        }

        /// <summary>
        /// <para>Check for valid Cdo.dll file.</para>
        /// </summary>
        /// <returns>
        /// <para>Returns true if a valid Cdo.dll file is found, otherwise returns false.</para>
        /// </returns>
        public bool CheckForValidCdoMapiFile()
        {
            // Every public operation below follows this shape: trace entry, choose the local or
            // remote path, keep a default result when anything fails, trace the return. An
            // exception on the remote path is caught by the inner handler and traced as
            // information. An exception from a base call reaches the outer handler and is traced
            // as an exception.
            Tm.TraceEnter(Tm.TraceFm);

            // Default answer, returned when the remote command fails or returns no value.
            bool result = false;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    result = base.CheckForValidCdoMapiFile();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        // The doubled braces produce literal braces, so the command reads:
                        // Get-DpExcPrivateInfo -name exchangeManger -FunctionParams
                        // @{"functionName" = "CheckForValidCdoMapiFile"}. The remote side picks
                        // the operation by this function name.
                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "CheckForValidCdoMapiFile"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        // The output objects are converted to bools and only the first one is
                        // used. An empty list leaves result at false.
                        List<bool> ret = _ps.GetBaseObjectList<bool>(psresults);
                        if (ret.Count > 0)
                        {
                            result = ret[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        // A remote failure is logged as information rather than as an exception,
                        // and result stays at its default.
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "CheckForValidCdoMapiFile", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "CheckForValidCdoMapiFile", result));
                }
            }
            catch (Exception ex)
            {
                // Reached mainly when the base check throws on the local path; the exception is
                // traced and false is returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return result;
        }
        /// <summary>
        /// <para>Check for exchange mailbox (extended MAPI)</para>
        /// </summary>
        /// <returns>
        /// <para>Returns true if the check for mailbox are passed otherwise returns false.</para>
        /// </returns>
        public bool CheckForMailbox()
        {
            // Same local/remote pattern as CheckForValidCdoMapiFile. Remotely, the first bool
            // returned by the command decides the answer, and any failure gives false.
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    result = base.CheckForMailbox();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "CheckForMailbox"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        List<bool> ret = _ps.GetBaseObjectList<bool>(psresults);
                        // No returned value means the mailbox check reports false.
                        if (ret.Count > 0)
                        {
                            result = ret[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "CheckForMailbox", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "CheckForMailbox", result));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return result;
        }

        /// <summary>
        /// <para>Check for Outlook registered</para>
        /// </summary>
        /// <returns>
        /// <para>Returns true if the check for Outlook is successful. Otherwise returns false.</para>
        /// </returns>
        public bool CheckForOutlook()
        {
            // Same pattern as the other boolean checks: the base result locally, the first
            // returned bool remotely, and false on failure or empty output.
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    result = base.CheckForOutlook();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "CheckForOutlook"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        List<bool> ret = _ps.GetBaseObjectList<bool>(psresults);
                        if (ret.Count > 0)
                        {
                            result = ret[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "CheckForOutlook", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "CheckForOutlook", result));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return result;
        }

        /// <summary>
        /// <para>Check service user has an appropriate necessary roles for executing the check.</para>
        /// </summary>
        /// <returns>
        /// <para>List of roles for the service account if roles are found.</para>
        /// </returns>
        public List<string> CheckForUserRoles()
        {
            // Returns the role names as strings. The list is empty when nothing is found or a call
            // fails. It is null when the remote command's first output object is null, so callers
            // must handle both null and empty.
            Tm.TraceEnter(Tm.TraceFm);

            List<string> allRoles = new List<string>();
            allRoles.Clear();

            try
            {
                allRoles.Clear();
                if (Computer == null || Computer.IsLocalComputer)
                {
                    // The list from the base class replaces the local one instead of being merged
                    // into it.
                    allRoles = base.CheckForUserRoles();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "CheckForUserRoles"));


                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            // The first output object is null, which the code treats as a
                            // privilege problem on the remote side. The method returns null at
                            // once, skipping the final return trace.
                            if (psresults.First() == null)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "Incorrect result returned from Powershell. Probably the user doesn't have privilege.");
                                return null;
                            }
                        }
                        // The raw PSObjects are used as they are, without GetBaseObjectList. Each
                        // non-null item's ToString text becomes one role entry, and null items are
                        // skipped.
                        List<PSObject> ret = psresults;
                        if (ret.Count > 0)
                        {
                            for (int i = 0; i < ret.Count; i++)
                            {
                                var item = ret.ElementAt(i);
                                if (item != null)
                                {
                                    string roleinfo = (item.ToString());
                                    allRoles.Add(roleinfo);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "CheckForUserRoles", ex.ToString()));
                    }

                    // This trace only records that the remote call finished; the role names
                    // themselves are not logged.
                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result", "CheckForUserRoles"));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return allRoles;
        }

        /// <summary>
        /// <para>Check and Add user roles into the local Exchange's management scope.</para>
        /// </summary>
        /// <returns>
        /// <para>Returns the role(s) that were added.</para>
        /// </returns>
        public List<string> AddUserRoles()
        {
            // Same shape as CheckForUserRoles: the base list locally, and remotely the text of
            // each non-null returned object. It returns null when the first output object is null.
            Tm.TraceEnter(Tm.TraceFm);

            List<string> allRoles = new List<string>();

            try
            {
                allRoles.Clear();
                if (Computer == null || Computer.IsLocalComputer)
                {
                    allRoles = base.AddUserRoles();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "AddUserRoles"));


                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            if (psresults.First() == null)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "Incorrect result returned from Powershell. Probably the user doesn't have privilege.");
                                return null;
                            }
                        }
                        // Unlike CheckForUserRoles, the output first goes through
                        // GetBaseObjectList<PSObject>, and the roles are then taken from the
                        // converted items.
                        List<PSObject> ret = _ps.GetBaseObjectList<PSObject>(psresults);
                        if (ret.Count > 0)
                        {
                            for (int i = 0; i < ret.Count; i++)
                            {
                                var item = ret.ElementAt(i);
                                if (item != null)
                                {
                                    string roleinfo = (item.ToString());
                                    allRoles.Add(roleinfo);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here leaves whatever roles were already added in allRoles,
                        // so the caller can receive a partial list.
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "AddUserRoles", ex.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return allRoles;
        }

        /// <summary>
        /// <para>Check for recovery storage group (Recovery_<DatabaseName>) associated to the given Mailbox database</para>
        /// </summary>
        /// <param name="rsg">[OUT] Recovery storage group name, else empty</param>
        /// <returns>
        /// <para>Returns true if the recovery storage group is found, otherwise returns false.</para>
        /// </returns>
        public bool RecoveryStorageGroupExists(ref string rsg, List<string> messages)
        {
            // rsg is written only when a value is found: by the base method locally, or from the
            // first returned object remotely. messages is passed only to the base method; the
            // remote path neither reads nor fills it.
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    // The local path uses the base check; remotely, the return value follows
                    // whether rsg was filled in.
                    result = base.RecoveryStorageGroupExists(ref rsg, messages);
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "RecoveryStorageGroupExists"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            // Only the first output object is read. Its rsg property is fetched
                            // through dynamic binding on the PSObject, and the loop exits after
                            // one pass.
                            foreach (dynamic rsgInformation in psresults)
                            {
                                rsg = (string)rsgInformation.rsg;
                                // A null or empty rsg from the remote side gives false, and rsg is
                                // still overwritten with that value.
                                result = !string.IsNullOrEmpty(rsg);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a failure, rsg keeps its incoming value and result stays false.
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "RecoveryStorageGroupExists", ex.ToString()));
                    }

                    // The remote path sets result to true only when rsg was filled in.
                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "RecoveryStorageGroupExists", result));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return result;
        }

        /// <summary>
        /// <para>Get mailbox databases of the Exchange server.</para>
        /// </summary>
        /// <param name="dbs">[OUT] Mailbox database names and path</param>
        /// <param name="messages">[OUT] Information messages</param>
        /// <returns>
        /// <para>Returns the number of mailbox database of the exchange server, if mailbox database not found returns 0.</para>
        /// </returns>
        public int GetmailboxDataBase(List<Tuple<string, string, string>> dbs, List<string> messages, List<string> servers)
        {
            // Fills dbs with one (name, recovery, mounted) tuple per database, appended after any
            // entries the caller already put in the list. Locally, the base method fills dbs and
            // messages and provides the count. Remotely, only dbs is filled, from the properties
            // of each returned object.
            Tm.TraceEnter(Tm.TraceFm);

            int count = 0;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    count = base.GetmailboxDataBase(dbs, messages, servers);
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        // Server names are joined with commas and inserted into a single-quoted
                        // PowerShell string. Doubling each apostrophe keeps the quoting intact, so
                        // ["EX1", "EX'2"] is sent as 'EX1,EX''2'.
                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"; \"servers\" = '{1}'}}",
                            "GetmailboxDataBase", string.Join(",", servers.ToArray()).Replace("'", "''")));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            // Every returned object adds one tuple. Each of the name, recovery and
                            // mounted properties is read dynamically and cast to string in that
                            // order.
                            foreach (dynamic database in psresults)
                            {
                                string name = (string)(database.name);
                                string recovery = (string)(database.recovery);
                                string mounted = (string)(database.mounted);
                                dbs.Add(new Tuple<string, string, string>(name, recovery, mounted));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "GetmailboxDataBase", ex.ToString()));
                    }

                    // The traced value is count, not the number of tuples added to dbs.
                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "GetmailboxDataBase", count));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return count;
        }

        /// <summary>
        /// <para>Get the FQDN server name of CAS role</para>
        /// </summary>
        /// <returns>
        /// <para>If the FQDN CAS server name is found returns the CAS server name, otherwise returns string empty.</para>
        /// </returns>
        public string GetCASServer()
        {
            // Returns the base result locally. Remotely it returns the text of the first returned
            // object. It returns String.Empty when nothing is returned or a call fails.
            Tm.TraceEnter(Tm.TraceFm);

            string casserver = String.Empty;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    casserver = base.GetCASServer();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "GetCASServer"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            // Only the first output object counts; its ToString text is taken as
                            // the server name.
                            foreach (dynamic result in psresults)
                            {
                                casserver = result.ToString();
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "GetCASServer", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "GetCASServer", casserver));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return casserver;
        }

        /// <summary>
        /// Detects the version of Exchange Server installed on the computer
        /// </summary>
        /// <returns>The version level of the Exchange Server installed on the computer</returns>
        public string GetExchangeVersion()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Starts from the enum member's name, so "Unknown" is returned when neither path
            // produces a value.
            string exchangeVersionLevel = ExchangeLevel.Unknown.ToString();
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    exchangeVersionLevel = base.GetExchangeVersion();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "GetExchangeVersion"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            foreach (dynamic result in psresults)
                            {
                                // The remote value is taken as text from the first object,
                                // whatever string the remote side sends. It is not checked against
                                // ExchangeLevel.
                                exchangeVersionLevel = result.ToString();
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "GetExchangeVersion", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "GetExchangeVersion", exchangeVersionLevel));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return exchangeVersionLevel;
        }

        /// <summary>
        /// get local server, in order to delete the server's other mailbox.
        /// </summary>
        /// <returns>
        /// <para>Return directory path of the server</para>
        /// </returns>
        public string GetLocalServerLegacyDN()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // String.Empty is the fallback when the remote command returns nothing or fails.
            string dirPath = string.Empty;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    dirPath = base.GetLocalServerLegacyDN();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "GetLocalServerLegacyDN"));

                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            // Only the first returned object is used; later objects are ignored.
                            foreach (dynamic result in psresults)
                            {
                                dirPath = result.ToString();
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "GetLocalServerLegacyDN", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "GetLocalServerLegacyDN", dirPath));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return dirPath;
        }

        /// <summary>
        /// Gets the DAG name for the Exchange server
        /// </summary>
        /// <returns>The name of the DAG, or String.Empty if  not in a DAG or unable to determine DAG name</returns>
        public string GetDAGName()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Same pattern: the base value locally, the first returned object's text remotely, and
            // String.Empty when neither yields a value.
            string DAGName = string.Empty;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    DAGName = base.GetDAGName();
                }
                else
                {
                    try
                    {
                        List<string> cmdlist = new List<string>();

                        cmdlist.Add(string.Format("Get-DpExcPrivateInfo -name exchangeManger -FunctionParams @{{\"functionName\" = \"{0}\"}}",
                            "GetDAGName"));


                        Tm.TraceInformation(Tm.TraceFm, string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlist.ToArray())));
                        List<PSObject> psresults = InvokePowerShell(cmdlist);
                        if (psresults != null)
                        {
                            foreach (dynamic result in psresults)
                            {
                                DAGName = result.ToString();
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("{0} Exception caught while invoking powershell: {1}", "GetDAGName", ex.ToString()));
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Result:{1}", "GetDAGName", DAGName));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return DAGName;
        }

        // Refresh the instance information and the configuration file.
        public async Task RefreshAsync()
        {
            // Any exception from the local Refresh or either remote helper is traced here instead
            // of being propagated to the awaiting caller.
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    // The local path runs the synchronous base Refresh, so this branch completes
                    // before the returned task does.
                    Refresh();
                }
                else
                {
                    // The two loads run one after the other. Each helper catches its own failures
                    // and returns null, so _instance or ExcConfigFile can be set to null after a
                    // failed remote refresh.
                    _instance = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                    ExcConfigFile = await RefreshAsyncHelper1(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Queries the server instance info on one computer and keeps the first converted object.
        /// It returns null when nothing converts or the call throws.
        /// </summary>
        private async Task<ExcServerInstanceInfo> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            ExcServerInstanceInfo result = null;
            try
            {
                List<string> computerNames = new List<string>();
                computerNames.Add(computerName);
                // This query uses the Get-FcmMmcPrivateInfo command, not the Get-DpExcPrivateInfo
                // command used by the other operations.
                var functionName = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiExcServerInstanceInfo");
                var returns= await _ps.GetPowerShellResultsAsync(false, false, false, true, functionName, computerNames, credential);
                List<ErrorRecord> errors = returns.Item2;
                // Errors is replaced on every remote refresh, so it holds only the error records
                // from the latest instance-info query.
                Errors = errors;
                List<ExcServerInstanceInfo> serInsinfo = _ps.GetBaseObjectList<ExcServerInstanceInfo>(returns.Item1);
                // An empty conversion leaves result null, and RefreshAsync then stores that null.
                if (serInsinfo.Count > 0)
                {
                    result = serInsinfo[0];
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return result;
        }

        /// <summary>
        /// Loads the configuration file for the remote computer through the capability manager. It
        /// returns null if creating the manager or reading the configuration throws.
        /// </summary>
        private async Task<IExcConfigFile> RefreshAsyncHelper1(PSCredential credential, string computerName)
        {
            IExcConfigFile result = null;
            try
            {
                ExcContext context = new ExcContext
                {
                    ComputerName = computerName,
                    Credential = credential
                };

                // Task.Run moves the synchronous GetTdpConfig call onto a thread-pool thread, so
                // the caller's thread is not blocked while it runs.
                result = await System.Threading.Tasks.Task.Run(() =>
                {
                    // A new capability manager is created for each refresh. The remote computer
                    // and credential reach it only through the context built above.
                    var capabilityManager = CapabilityManagerExcFactory.Create(null);
                    IExcConfigFile excConfigFile = capabilityManager.GetTdpConfig(context);
                    return excConfigFile;
                });

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return result;
        }

    }
}
