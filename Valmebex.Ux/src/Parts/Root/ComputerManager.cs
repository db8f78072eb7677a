/*
 * Keeps one registry of IComputer objects for the whole process, keyed by node instance id, and
 * offers static lookups, credential helpers and connection checks over it. Every public member is
 * static and works on the dictionary of the one private instance. Callers must register computers
 * with AddIComputer, directly or through UpdateSavedIComputer, before the name and id lookups can
 * find them. TestComputerConnectionAsync calls GetIComputerDetailsAsync, which runs a chain of
 * PowerShell probes through PoSh and sums them up as ConnectionErrors and ConnectionWarnings text
 * on a ComputerDetails. GetConnectionReportAsync later turns those stored details into a status
 * line and a formatted report. The save and refresh methods for property settings branch on
 * IsLocalComputer: they use the application Settings for the local computer and send a
 * PropertiesSettingsXml through CapabilityManagerMmcPS for a remote one.
 */
using Dp.Client;
using Valmebex;
using Valmebex.Common;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Xml;
using fm.PowerShellSupport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Threading.Tasks;
using Valmebex.Ux.Workloads.Common.Objects;

namespace Valmebex.Ux.Parts.Root
{
    /// <summary>
    /// Singleton holder whose only state is the computer dictionary. Nothing outside the class can
    /// construct it, and every public member is static, so the whole process shares one registry of
    /// computers.
    /// </summary>
    public sealed class ComputerManager : IDisposable
    {
        /// <summary>
        /// Created eagerly by the static initializer the first time the type is touched. Every
        /// static method below reads or writes this instance's dictionary.
        /// </summary>
        private static readonly ComputerManager _instance = new ComputerManager();

        /// <summary>
        /// Maps NodeInstanceId to the registered computer, so each id holds at most one entry.
        /// Names are not keys, so name lookups scan the values. Two computers may share a name, and
        /// the scan then returns whichever one is enumerated first.
        /// </summary>
        private Dictionary<Guid, IComputer> _computerDictionary = new Dictionary<Guid, IComputer>();

        #region constructors and destructors

        /// <summary>
        /// Private, so _instance is the only instance there is. The constructor does nothing beyond
        /// tracing its entry and exit.
        /// </summary>
        private ComputerManager()
        {
            Tm.TraceEnter(Tm.TraceFm);

            Tm.TraceReturn(Tm.TraceFm);
        }

        ~ComputerManager()
        {
        }

        public void Dispose()
        {
        }
        #endregion constructors and destructors

        /// <summary>
        /// Compares the name with the local machine name, ignoring case, so "myhost" and "MYHOST"
        /// both match a host named MyHost. Null, empty or whitespace input returns false without
        /// any comparison. Any exception is traced and reported as false.
        /// </summary>
        public static bool IsLocalComputer(string computerName)
        {
            bool rc = false;

            try
            {
                if (!string.IsNullOrWhiteSpace(computerName))
                {
                    rc = System.Environment.MachineName.Equals(computerName, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Looks up the registered computer whose Name equals Environment.MachineName.
        /// GetIComputer(string) compares case-sensitively, so a local computer registered under a
        /// differently cased name is not found here and null comes back, even though
        /// IsLocalComputer would accept that name.
        /// </summary>
        public static IComputer GetLocalComputerIComputer()
        {
            IComputer rc = GetIComputer(System.Environment.MachineName);

            return rc;
        }

        /// <summary>
        /// Returns Guid.Empty when the local computer is not registered, so "not registered" looks
        /// the same as an entry whose id is itself empty.
        /// </summary>
        public static Guid GetLocalComputerNodeInstanceId()
        {
            IComputer computer = GetLocalComputerIComputer();
            Guid rc = Guid.Empty;

            if (computer != null)
            {
                rc = computer.NodeInstanceId;
            }

            return rc;
        }

        /// <summary>
        /// Inserts or replaces by NodeInstanceId. Adding a second object with an existing id
        /// overwrites the first instead of throwing, so the last registration wins. The computer
        /// must not be null, because its id is read first.
        /// </summary>
        public static void AddIComputer(IComputer computer)
        {
            if (_instance._computerDictionary.ContainsKey(computer.NodeInstanceId))
            {
                _instance._computerDictionary[computer.NodeInstanceId] = computer;
            }
            else
            {
                _instance._computerDictionary.Add(computer.NodeInstanceId, computer);
            }
        }

        /// <summary>
        /// Removes by id only. An absent id is ignored, and the object passed in need not be the
        /// same reference as the stored one.
        /// </summary>
        public static void RemoveIComputer(IComputer computer)
        {
            if (_instance._computerDictionary.ContainsKey(computer.NodeInstanceId))
            {
                _instance._computerDictionary.Remove(computer.NodeInstanceId);
            }
        }

        /// <summary>
        /// Empties the registry. Until computers are added again, every lookup returns null,
        /// Guid.Empty or an empty list.
        /// </summary>
        public static void Clear()
        {
            _instance._computerDictionary.Clear();
        }

        /// <summary>
        /// Keyed lookup that returns null instead of throwing when the id is unknown.
        /// </summary>
        public static IComputer GetIComputer(Guid nodeInstanceId)
        {
            IComputer icomputer = null;

            if (_instance._computerDictionary.ContainsKey(nodeInstanceId))
            {
                icomputer = _instance._computerDictionary[nodeInstanceId];
            }

            return icomputer;
        }

        /// <summary>
        /// Scans all entries and returns the first whose Name equals computerName exactly, with
        /// culture-invariant, case-sensitive comparison, so "Server1" does not match "SERVER1". If
        /// the scan reaches an entry with a null Name before a match, the exception is traced and
        /// null is returned.
        /// </summary>
        public static IComputer GetIComputer(string computerName)
        {
            IComputer rc = null;

            try
            {
                foreach (Guid k in _instance._computerDictionary.Keys)
                {
                    IComputer fm = _instance._computerDictionary[k];

                    if (fm.Name.Equals(computerName, StringComparison.InvariantCulture))
                    {
                        rc = fm;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Resolves the computer through the case-sensitive name scan and returns its stored
        /// credential. Returns null when the name is not registered or no credential is set.
        /// </summary>
        public static PSCredential GetCredential(string computerName)
        {
            PSCredential rc = null;
            IComputer computer = GetIComputer(computerName);

            if (computer != null)
            {
                rc = computer.Credential;
            }

            return rc;
        }

        /// <summary>
        /// Same as the name overload but resolves by id, so the name scan and its case rules do not
        /// apply.
        /// </summary>
        public static PSCredential GetCredential(Guid nodeInstanceId)
        {
            PSCredential rc = null;
            IComputer computer = GetIComputer(nodeInstanceId);

            if (computer != null)
            {
                rc = computer.Credential;
            }

            return rc;
        }

        /// <summary>
        /// Builds a PSCredential from a plain password by copying it into a SecureString one
        /// character at a time; an empty password gives an empty SecureString. Any failure, such as
        /// a null password or a user name that PSCredential rejects, is traced and null is
        /// returned.
        /// </summary>
        public static PSCredential GetCredential(string UserName, string Password)
        {
            PSCredential rc = null;

            try
            {
                System.Security.SecureString SecPassword = new System.Security.SecureString();

                foreach (char ch in Password)
                {
                    SecPassword.AppendChar(ch);
                }

                rc = new PSCredential(UserName, SecPassword);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Loads a saved password for an account from a per-account file under the snap-in folder
        /// and pairs it with the account name. The accounts CurrentUser and Prompt (matched
        /// ignoring case) and blank names never read a file and return null. A missing file also
        /// returns null.
        /// </summary>
        public static PSCredential GetCredentialFromXml(string account)
        {
            PSCredential rc = null;

            if (!account.Equals("CurrentUser", StringComparison.OrdinalIgnoreCase)
                && !account.Equals("Prompt", StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(account))
            {
                DataProtection dataProtection = new DataProtection();
                string fileName = string.Format("cred-{0}.bin", account.Replace("\\", "-"));
                string filePath = Files.PathCombine(Folders.FmSnapinFolder, fileName);

                if (File.Exists(filePath))
                {
                    string secureText = File.ReadAllText(filePath);
                    // The file text goes through DataProtection.Unprotect. When that yields null,
                    // the method returns null at once instead of building a credential.
                    string unsecureText = dataProtection.Unprotect(secureText);

                    if (unsecureText == null)
                    {
                        return null;
                    }

                    System.Security.SecureString SecPassword = new System.Security.SecureString();

                    foreach (char ch in unsecureText)
                    {
                        SecPassword.AppendChar(ch);
                    }

                    // The credential's user name is the account string as given, with its
                    // backslash, not the hyphenated file-name form.
                    rc = new PSCredential(account, SecPassword);
                }
            }

            return rc;
        }

        /// <summary>
        /// Collects the Account of every registered computer in dictionary enumeration order,
        /// keeping duplicates and null accounts as they are. If anything throws mid-scan, the names
        /// gathered so far are returned.
        /// </summary>
        public static List<string> GetAccountNameList()
        {
            List<string> rc = new List<string>();

            try
            {
                foreach (Guid k in _instance._computerDictionary.Keys)
                {
                    IComputer icmp = _instance._computerDictionary[k];

                    rc.Add(icmp.Account);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Name-based lookup, so the case-sensitive matching of GetIComputer(string) applies. Null
        /// means the name is unregistered or has no account.
        /// </summary>
        public static string GetAccountNameByComputerName(string computerName)
        {
            string rc = null;
            IComputer computer = GetIComputer(computerName);

            if (computer != null)
            {
                rc = computer.Account;
            }

            return rc;
        }

        /// <summary>
        /// Id-based counterpart of GetAccountNameByComputerName; returns null when the id is
        /// unknown.
        /// </summary>
        public static string GetAccountNameByNodeInstanceId(Guid nodeInstanceId)
        {
            string rc = null;
            IComputer computer = GetIComputer(nodeInstanceId);

            if (computer != null)
            {
                rc = computer.Account;
            }

            return rc;
        }

        /// <summary>
        /// Returns Guid.Empty for an unknown name, like GetLocalComputerNodeInstanceId.
        /// </summary>
        internal static Guid GetNodeInstanceId(string computerName)
        {
            Guid rc = Guid.Empty;
            IComputer computer = GetIComputer(computerName);

            if (computer != null)
            {
                rc = computer.NodeInstanceId;
            }

            return rc;
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        internal static string GetComputerName(Guid nodeInstanceId)
        {
            string rc = null;
            IComputer computer = GetIComputer(nodeInstanceId);

            if (computer != null)
            {
                rc = computer.Name;
            }

            return rc;
        }

        /// <summary>
        /// Runs the expression $env:UserDomain through PoSh against the one named computer, using
        /// the given credential, and returns the first output object as text. The result starts as
        /// an empty string, so no output or an exception yields empty. Errors are only traced; they
        /// do not throw away an output value that did arrive.
        /// </summary>
        public static async Task<string> GetWindowsDomain(PSCredential credential, string computerName)
        {
            string rc = String.Empty;

            try
            {
                PoSh poSh = new PoSh();

                var computerNameArray =
                    new List<string>()
                    {
                        computerName
                    };

                string script =
                    "($env:UserDomain)";

                var results = await poSh.GetPowerShellResultsAsync(
                    false, false, false, false, script, computerNameArray, credential
                    );

                List<PSObject> powerShellResults = results.Item1;
                List<ErrorRecord> powerShellErrors = results.Item2;

                if (powerShellResults.Count > 0)
                {
                    rc = powerShellResults[0].ToString();
                }

                if (powerShellErrors.Count > 0)
                {
                    string errorMessage = poSh.GetErrorMessage(
                        FmString.Error, powerShellErrors);

                    Tm.TraceError(Tm.TraceFm, -1,
                        "Failed getting windows domain on computer -> {0} Message -> {1}",
                        computerName, errorMessage);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Formats each ErrorRecord as a block of lines, followed by a blank line. The lines hold
        /// the localized Error label with the part of FullyQualifiedErrorId before its first comma,
        /// the record text, the category name run together with the target type, and the position
        /// message. For example, an id of "PathNotFound,Get-Item" shows as PathNotFound. If a
        /// record throws while being formatted, the loop stops and the text built so far is
        /// returned.
        /// </summary>
        public static string GetErrorMessage(List<ErrorRecord> errorRecords)
        {
            var sb = new System.Text.StringBuilder();

            try
            {
                foreach (ErrorRecord record in errorRecords)
                {
                    sb.AppendFormat("{0}: {1}\n{2}\n{3}\n{4}\n" , FmString.Error,
                        record.FullyQualifiedErrorId.Split(',')[0], record.ToString(),
                        record.CategoryInfo.Category.ToString() + record.CategoryInfo.TargetType,
                        record.InvocationInfo.PositionMessage);

                    sb.AppendLine();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Refreshes only the groups whose flags are set in options; each flag is tested with a
        /// bitwise AND. Both groups run when both bits are set, and neither runs when none is.
        /// Returns true whenever no exception escaped, even if no flag was set. A failure in the
        /// OEM group stops the method before the property-setting group runs.
        /// </summary>
        public static async Task<bool> RefreshComputerProperty(IComputer computer, IComputerRefreshOptions options)
        {
            bool rc = false;

            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // OemLayer is refreshed first and its results are copied onto the computer
                // afterwards, so the computer's OEM fields change only after RefreshAsync
                // completes.
                if ((options & IComputerRefreshOptions.Oem) != 0)
                {
                    OemLayer oemLayer = new OemLayer(computer);
                    await oemLayer.RefreshAsync();

                    computer.OemDpVmwLicenseInstalled = oemLayer.DpVmwLicenseInstalled;
                    computer.OemIsConnectedToFcmServer = oemLayer.IsConnectedToFcmServer;
                    computer.OemVisibility = oemLayer.Visibility.ToString();
                }

                if ((options & IComputerRefreshOptions.PropertySetting) != 0)
                {
                    // The local computer's value comes from the application Settings. Any other
                    // computer's value comes from its remote settings, fetched with its own name
                    // and credential.
                    if (computer.IsLocalComputer)
                    {
                        computer.IsExchangeMRIsConfig = Valmebex.Ux.Properties.Settings.Default.ExchangeMRIsConfig;
                    }
                    else
                    {
                        var mmcPs = new Capability.Manager.Mmc.CapabilityManagerMmcPS();

                        PropertiesSettingsXml setting =
                            await mmcPs.GetAppPropertiesSettingsAsync(
                                computer.Name, computer.Credential
                            );

                        computer.IsExchangeMRIsConfig = setting.IsExchangeMRIsConfig;
                    }
                }

                rc = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Saves the computer's IsExchangeMRIsConfig value. Locally, it is written to Settings and
        /// saved. Remotely, the full PropertiesSettingsXml is fetched first, only that one field is
        /// overwritten, and the whole object is written back, so the other remote settings are
        /// kept. Returns true only for a local save or a remote status RC of 0. A non-zero RC
        /// traces its messages and returns false, and exceptions are traced and return false.
        /// </summary>
        public static async Task<bool> SavePropertySettingAsync(Valmebex.Model.IComputer computer)
        {
            bool rc = false;

            Tm.TraceInformation(Tm.TraceFm, "Enter SavePropertySettingAsync()");

            try
            {
                if (computer.IsLocalComputer)
                {
                    ApplyLocalPropertySetting(computer);

                    rc = true;
                }
                else
                {
                    var mmcPs = new Capability.Manager.Mmc.CapabilityManagerMmcPS();

                    // ConfigureAwait(false) means code after these awaits may run on a different
                    // thread than the caller's; RefreshComputerProperty awaits without it.
                    var setting =
                        await mmcPs.GetAppPropertiesSettingsAsync(
                            computer.Name, computer.Credential
                        ).ConfigureAwait(false);

                    ApplyRemotePropertySetting(computer, setting);

                    Capability.Contracts.Common.IStatus status =
                        await mmcPs.SetAppPropertiesSettingsAsync(setting,
                            computer.Name, computer.Credential)
                        .ConfigureAwait(false);

                    // An RC of 0 is the only value treated as success; the status messages are
                    // joined with newlines for the trace.
                    if (status.RC == 0)
                    {
                        rc = true;
                    }
                    else
                    {
                        Tm.TraceError(Tm.TraceFm, -1,
                            "SetAppPropertiesSettingsAsync failed: {0}",
                            String.Join("\n", status.Messages));
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceInformation(Tm.TraceFm, "Return SavePropertySettingAsync()");

            return rc;
        }

        /// <summary>
        /// Blocking twin of SavePropertySettingAsync, with the same branches and return values,
        /// using the synchronous Get and Set calls of CapabilityManagerMmcPS. Both share
        /// ApplyLocalPropertySetting and ApplyRemotePropertySetting, so the copied field is defined
        /// in one place.
        /// </summary>
        public static bool SavePropertySetting(Valmebex.Model.IComputer computer)
        {
            bool rc = false;

            Tm.TraceInformation(Tm.TraceFm, "Enter SavePropertySetting()");

            try
            {
                if (computer.IsLocalComputer)
                {
                    ApplyLocalPropertySetting(computer);

                    rc = true;
                }
                else
                {
                    var mmcPs = new Capability.Manager.Mmc.CapabilityManagerMmcPS();

                    var setting =
                        mmcPs.GetAppPropertiesSettings(
                            computer.Name, computer.Credential
                        );

                    ApplyRemotePropertySetting(computer, setting);

                    Capability.Contracts.Common.IStatus status =
                        mmcPs.SetAppPropertiesSettings(setting,
                            computer.Name, computer.Credential);

                    if (status.RC == 0)
                    {
                        rc = true;
                    }
                    else
                    {
                        Tm.TraceError(Tm.TraceFm, -1,
                            "SetAppPropertiesSettings failed: {0}",
                            String.Join("\n", status.Messages));
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceInformation(Tm.TraceFm, "Return SavePropertySetting()");

            return rc;
        }

        /// <summary>
        /// Builds an unregistered Computer from a tree node for short-lived use. EnvMachineName is
        /// set to the marker "Temporary", which UpdateSavedIComputer checks to keep such objects
        /// out of the registry. A null node yields a Computer that carries only that marker.
        /// </summary>
        public static IComputer GetTempIComputer(TvComputerNode node)
        {
            Computer computer = new Computer();
            computer.EnvMachineName = "Temporary";

            try
            {
                if (node != null)
                {
                    computer.Name = node.ComputerName;
                    computer.Account = node.ComputerAccount;
                    // The credential is loaded from the saved file for the node's account, so the
                    // accounts CurrentUser and Prompt, or an account with no saved file, leave
                    // Credential null.
                    computer.Credential = ComputerManager.GetCredentialFromXml(node.ComputerAccount);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return computer;
        }

        /// <summary>
        /// Registers or replaces the computer through AddIComputer unless EnvMachineName exactly
        /// equals "Temporary" (case-sensitive), the marker set by GetTempIComputer. A null
        /// EnvMachineName counts as not temporary.
        /// </summary>
        public static void UpdateSavedIComputer(IComputer icomputer)
        {
            bool isTempComputer = icomputer.EnvMachineName != null
                && icomputer.EnvMachineName.Equals("Temporary");

            if (!isTempComputer)
            {
                AddIComputer(icomputer);
            }
        }

        /// <summary>
        /// Probes the computer and records the outcome on the same object it returns.
        /// ConnectionErrors is cleared first. If a probe is already running for this object, the
        /// call returns at once with the flag still set and the errors empty; otherwise
        /// ConnectionInProgress is set around the call to GetIComputerDetailsAsync. A null argument
        /// is returned as null.
        /// </summary>
        public static async Task<IComputer> TestComputerConnectionAsync(IComputer icomputer)
        {
            IComputer iComputer = icomputer;

            try
            {
                if (iComputer != null)
                {
                    iComputer.ConnectionErrors = string.Empty;

                    if (!iComputer.ConnectionInProgress)
                    {
                        iComputer.ConnectionInProgress = true;

                        // The new details replace the computer's previous Details entirely, and
                        // the lines below derive the connection summary from them.
                        iComputer.Details = await ComputerManager.GetIComputerDetailsAsync(iComputer);

                        icomputer.ConnectionErrors = icomputer.Details.ConnectionErrors;
                        // Counts as connected only when the details report no errors: either blank
                        // text or the FmString.None value that GetIComputerDetailsAsync writes on
                        // success. Any other text, such as a version message, leaves
                        // IsConnectedRemotely false.
                        icomputer.IsConnectedRemotely =
                            string.IsNullOrWhiteSpace(icomputer.ConnectionErrors) ||
                            icomputer.ConnectionErrors.Equals(FmString.None,
                            StringComparison.OrdinalIgnoreCase);

                        // When the probe throws, the catch below clears ConnectionInProgress.
                        icomputer.ConnectionInProgress = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                icomputer.ConnectionInProgress = false;
            }

            return icomputer;
        }

        /// <summary>
        /// Gathers connection checks for one computer in stages, each a PowerShell script run
        /// through PoSh, and merges them into a ComputerDetails. Errors from the stages collect in
        /// powershellErrors, and each later remote stage runs only while that list is still empty,
        /// so the first failing stage skips the rest. The result is never null; failures show up in
        /// ConnectionErrors, Errors and partly filled fields.
        /// </summary>
        public static async Task<IComputerDetails> GetIComputerDetailsAsync(IComputer icomputer)
        {
            ComputerDetails details = new ComputerDetails();
            // Collects the probe fields separately because details may be replaced by the object
            // read back from the remote component query. These fields are copied over it at the
            // end.
            ComputerDetails wsmanDetails = new ComputerDetails();
            List<ErrorRecord> powershellErrors = new List<ErrorRecord>();
            PoSh poSh = new PoSh();
            string Script = string.Empty;
            // The two support flags start false and turn true only when a probe proves a high
            // enough version. The two problem flags start false and turn true only when the remote
            // component query reports them.
            bool isCompVersionSupported = false;
            bool isRemotePowerShellVersionSupported = false;
            bool isRemoteOS32Bit = false;
            bool isCompFcmFsVersionSupported = false;
            // Start true so that local computers, which skip these probes, and probes that return
            // nothing count as configured.
            bool isRemoteWinCredSSPEnabled = true;
            bool isRemoteWinHttpsEnabled = true;

            try
            {
                Tuple<List<PSObject>, List<ErrorRecord>> results = null;
                // The remote stages target this single name with the computer's stored credential.
                List<string> computerNameArray = new List<string>() { icomputer.Name };

                //WSMan Section
                try
                {
                    wsmanDetails.WSManDetails = string.Empty;
                    // The target name is embedded as a single-quoted PowerShell literal. This
                    // stage passes no computer list and no credential, so test-wsman runs in the
                    // local session and tests the target from here.
                    Script = string.Format("test-wsman -computername {0} | out-string -width 200", QuotePowerShellLiteral(icomputer.Name));

                    results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script, null, null);
                    if (results.Item2 != null && results.Item2.Count > 0)
                    {
                        powershellErrors.AddRange(results.Item2);
                    }

                    if (results.Item1 != null && results.Item1.Count > 0)
                    {
                        // A null first result shows as FmString.None; otherwise the formatted text
                        // is kept, trimmed.
                        wsmanDetails.WSManDetails = results.Item1[0] == null ? FmString.None : results.Item1[0].ToString().Trim();
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                //------------------------------------------
                //Remote Powershell Connection Section
                if (0 == powershellErrors.Count)
                {
                    try
                    {
                        //remote ps connection
                        wsmanDetails.PsRemotingConnection = string.Empty;
                        // The two statements give two outputs, the bare version string first and
                        // the full version table second, which is why at least two results are
                        // required below.
                        Script = "$PSVersionTable.PSVersion.ToString();$psversiontable | out-string -width 55";

                        results = await poSh.GetPowerShellResultsAsync(
                            false, false, false, false, Script, computerNameArray, icomputer.Credential);

                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                            wsmanDetails.PsRemotingConnection = (powershellErrors.Count > 0) ? FmString.Errors : FmString.NoErrors;
                        }

                        // With fewer than two results, the version fields stay unset and
                        // isRemotePowerShellVersionSupported stays false, so PowerShell is later
                        // reported as unsupported. For example, version 5.1.17763.1 passes the 3.0
                        // minimum and 2.0 does not.
                        if (results.Item1 != null && results.Item1.Count > 1)
                        {
                            wsmanDetails.PowerShellVersion = (results.Item1[0] == null) ? FmString.None : results.Item1[0].ToString().Trim();
                            wsmanDetails.PowerShellVersionDetails = (results.Item1[1] == null) ? FmString.None : results.Item1[1].ToString().Trim();
                            isRemotePowerShellVersionSupported = !string.IsNullOrWhiteSpace(wsmanDetails.PowerShellVersion) && TestMinVersion(wsmanDetails.PowerShellVersion, "3.0");
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }

                //------------------------------------------
                //Remote CredSSP Connection Section
                if (0 == powershellErrors.Count)
                {
                    try
                    {
                        wsmanDetails.PolicyDetails = string.Empty;
                        // Reads the credential delegation policy keys on the target, reporting 0
                        // for a key that does not exist and listing the values of one that does.
                        // The single string $msg is the only output.
                        Script = @"
$nl = ""`n""
$msg = ''
$exists = Test-Path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation\AllowFreshCredentials'
if (!$exists)
  {$msg += 'AllowFreshCredentials : 0'+$nl}
else
{
  $reg = get-itemproperty -path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation'
  $msg += $reg | select AllowFreshCredentials | fl | Out-String -Width 200
  $msg = $msg.trim()
  $reg = get-itemproperty -path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation\AllowFreshCredentials'
  $msg += $reg | select * -ExcludeProperty ps* | fl | Out-String -Width 200
  $msg = $msg.trim()
}
$exists = Test-Path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation\AllowFreshCredentialsWhenNTLMOnly'
if (!$exists)
  {$msg += $nl+'AllowFreshCredentialsWhenNTLMOnly : 0'+$nl}
else
{
  $reg = get-itemproperty -path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation'
  $msg += $reg | select AllowFreshCredentialsWhenNTLMOnly | fl | Out-String -Width 200
  $msg = $msg.trim()
  $reg = get-itemproperty -path 'HKLM:\SOFTWARE\Policies\Microsoft\Windows\CredentialsDelegation\AllowFreshCredentialsWhenNTLMOnly'
  $msg += $reg | select * -ExcludeProperty ps* | fl | Out-String -Width 200
  $msg = $msg.trim()
}
$msg"
; //Script

                        // Errors from this stage are not added to powershellErrors, so a failure
                        // here does not stop the stages after it.
                        results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script,
                            computerNameArray, icomputer.Credential);

                        if (results.Item1 != null && results.Item1.Count > 0)
                        {
                            wsmanDetails.PolicyDetails = results.Item1[0] == null ? FmString.None : results.Item1[0].ToString().Trim();
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }

                //------------------------------------------
                //Remote WinRM Connection Section
                if (0 == powershellErrors.Count)
                {
                    try
                    {
                        wsmanDetails.WinRMDetails = string.Empty;

                        // string.Format with no placeholders or arguments returns the text
                        // unchanged; the doubled backslashes are C# escapes for single ones.
                        Script = string.Format(
                            "dir WSMan:\\localhost\\Listener\\Listener_*\\*  -ea silentlycontinue | select name,value | ft -autosize | out-string -width 200",
                            new object[] { });

                        results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script,
                            computerNameArray, icomputer.Credential);

                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                        }

                        if (results.Item1 != null && results.Item1.Count > 0)
                        {
                            // WinRMDetails is built by appending: first the listener table, then
                            // the trusted hosts line.
                            wsmanDetails.WinRMDetails += results.Item1[0] == null ? FmString.None : results.Item1[0].ToString().Trim();
                        }

                        // Get the Trusted Hosts
                        Script = @"dir wsman:\localhost\client\trustedhosts -ea silentlycontinue | select -expand value | out-string -width 200";

                        results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script,
                            computerNameArray, icomputer.Credential);

                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                        }

                        if (results.Item1 != null && results.Item1.Count > 0)
                        {
                            // When the trusted hosts output object is null, FmString.None is
                            // appended directly, with no newline and no label.
                            wsmanDetails.WinRMDetails += results.Item1[0] == null ? FmString.None : string.Format("{0}{1}{2}", Environment.NewLine, "Trusted Hosts: " , results.Item1[0].ToString().Trim());
                        }

                        // The CredSSP flags are probed only for a remote target; for the local
                        // computer, both keep their default of true.
                        if (!icomputer.IsLocalComputer)
                        {
                            Script = @"dir WSMan:\localhost\Service\Auth\CredSSP -ea SilentlyContinue | select -Expand value";

                            results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script,
                                computerNameArray, icomputer.Credential);

                            if (results.Item1 != null && results.Item1.Count > 0)
                            {
                                // The service-side setting is read on the target and counts as
                                // enabled only when its text equals "True", ignoring case. No
                                // output leaves the default of true.
                                isRemoteWinCredSSPEnabled = results.Item1[0].ToString().Trim().Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
                            }

                            Script = @"dir WSMan:\localhost\Client\Auth\CredSSP -ea SilentlyContinue | select -Expand value";

                            // This script gets no computer list and no credential, so it reads the
                            // client-side setting of the session running this code, not of the
                            // target.
                            results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script,
                               null, null);

                            if (results.Item1 != null && results.Item1.Count > 0)
                            {
                                // Same "True" test as above. Together, the two flags decide
                                // isRemoteComputerCredSSPProperlyConfigured.
                                isRemoteWinHttpsEnabled = results.Item1[0].ToString().Trim().Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    //Get Cred SSP
                    try
                    {
                        // Still inside the no-errors branch, so this probe and the version probe
                        // below are skipped as soon as an earlier stage added an error.
                        wsmanDetails.CredSSP = string.Empty;
                        Script = @"get-wsmancredssp -ea silentlycontinue | out-string -width 200";

                        results = await poSh.GetPowerShellResultsAsync(false, false, false, false, Script, computerNameArray, icomputer.Credential);

                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                        }

                        if (results.Item1 != null && results.Item1.Count > 0)
                        {
                            wsmanDetails.CredSSP = results.Item1[0] == null ? FmString.None : results.Item1[0].ToString().Trim();
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    try
                    {
                        wsmanDetails.CompFcmFsVersion = string.Empty;
                        // Reads one registry value on the target and emits $null when the key is
                        // missing. A null first output then shows as FmString.None.
                        Script = @"$reg = get-itemproperty -path 'HKLM:\SOFTWARE\IBM\flashcopymanager\currentversion\mmc' -ea silentlycontinue;if ($null -eq $reg) {$null} else {$reg.PtfLevel}";

                        results = await poSh.GetPowerShellResultsAsync(
                            false, false, false, false, Script, computerNameArray, icomputer.Credential
                            );

                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                        }

                        if (results.Item1 != null && results.Item1.Count > 0)
                        {
                            wsmanDetails.CompFcmFsVersion = results.Item1[0] == null ? FmString.None : results.Item1[0].ToString().Trim();
                        }

                        isCompVersionSupported =
                            TestMinVersion(wsmanDetails.CompFcmFsVersion, "4.1.0.0");
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }//end if count==0
                 //------------------------------------------

                if (isCompVersionSupported)
                {
                    computerNameArray = new List<string>() { icomputer.Name };

                    // The fourth PoSh flag is true only for this call. The output objects are
                    // converted into ComputerDetails with GetBaseObjectList.
                    Script = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiComputerDetails");
                    results = await poSh.GetPowerShellResultsAsync(
                        false, false, false, true, Script, computerNameArray, icomputer.Credential);

                    if (results != null)
                    {
                        if (results.Item2 != null && results.Item2.Count > 0)
                        {
                            powershellErrors.AddRange(results.Item2);
                        }

                        if (results.Item1 != null)
                        {
                            var list = poSh.GetBaseObjectList<ComputerDetails>(results.Item1);

                            // Exactly one object is accepted. Zero or several leave details as the
                            // fresh empty instance, and the two platform flags stay false.
                            if (1 == list.Count)
                            {
                                details = list[0];
                                // Both flags apply only to remote targets: a remote Windows client
                                // OS sets isRemoteOS32Bit, and a remote Platform of "x86" sets
                                // isCompFcmFsVersionSupported.
                                isRemoteOS32Bit = !icomputer.IsLocalComputer && details.OnWindowsClient;
                                isCompFcmFsVersionSupported = !icomputer.IsLocalComputer
                                    && details.Platform.Equals("x86");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Runs even after an outer failure, so the returned details always carry the computer
            // name and whatever probe fields were filled.
            try
            {
                // The probe fields are copied over the deserialized object, so they override any
                // same-named values the remote query returned.
                details.ComputerName = icomputer.Name;
                details.WSManDetails = wsmanDetails.WSManDetails;
                details.PolicyDetails = wsmanDetails.PolicyDetails;
                details.CredSSP = wsmanDetails.CredSSP;
                details.WinRMDetails = wsmanDetails.WinRMDetails;
                details.PowerShellVersion = wsmanDetails.PowerShellVersion;
                details.PowerShellVersionDetails = wsmanDetails.PowerShellVersionDetails;
                details.CompFcmFsVersion = wsmanDetails.CompFcmFsVersion;

                bool isRemoteComputerCredSSPProperlyConfigured =
                    (isRemoteWinCredSSPEnabled
                    && isRemoteWinHttpsEnabled);

                var connectionWarningsSB = new System.Text.StringBuilder();

                // The CredSSP warning is added only for a remote target whose CompDpExcInstalled
                // reads "True" (ignoring case) and where either CredSSP flag came back false.
                if (!icomputer.IsLocalComputer
                    && !isRemoteComputerCredSSPProperlyConfigured
                    && details.CompDpExcInstalled != null
                    && details.CompDpExcInstalled.Equals("True", StringComparison.OrdinalIgnoreCase))
                {
                    connectionWarningsSB.AppendLine(FmString.CredSSPIsNeededForExchange);
                }

                // A null credential, or one whose UserName equals Constants.CurrentUser, counts as
                // blank.
                bool isCredentialsBlank = (icomputer.Credential == null
                    || icomputer.Credential.UserName.Equals(Constants.CurrentUser));

                if (!icomputer.IsLocalComputer)
                {
                    if (isCredentialsBlank
                        && details.CompDpExcInstalled != null
                        && details.CompDpExcInstalled.Equals("True", StringComparison.OrdinalIgnoreCase))
                    {
                        connectionWarningsSB.AppendLine(FmString.CredentialsNeededForExchange);
                    }
                }

                // The warnings are stored before the builder is cleared and reused for the error
                // text.
                details.ConnectionWarnings = connectionWarningsSB.ToString();

                connectionWarningsSB.Clear();

                if (powershellErrors.Count > 0 || !isRemotePowerShellVersionSupported
                    || !isCompVersionSupported || isRemoteOS32Bit || isCompFcmFsVersionSupported)
                {
                    if (powershellErrors.Count > 0)
                    {
                        connectionWarningsSB.AppendLine(poSh.GetErrorMessage(FmString.Error, powershellErrors));
                    }
                    else
                    {
                        if (!isRemotePowerShellVersionSupported)
                        {
                            connectionWarningsSB.AppendFormat(FmString.ComponentVersionNotSupportedRemotely,
                                FmString.PowerShell, "3.0");

                            connectionWarningsSB.AppendLine();
                        }

                        if (!isCompVersionSupported)
                        {
                            connectionWarningsSB.AppendFormat(FmString.ComponentVersionNotSupportedRemotely,
                                string.Format(FmString.FlashCopyManagerManagementConsole, "Taltavel Storage FlashCopy Manager"), "4.1.0.0");

                            connectionWarningsSB.AppendLine();
                        }

                        if (isRemoteOS32Bit)
                        {
                            connectionWarningsSB.AppendLine(FmString.RemoteWinClientNotSupported);
                        }

                        if (isCompFcmFsVersionSupported)
                        {
                            connectionWarningsSB.AppendLine(FmString.RemoteX86ComputerNotSupported);
                        }
                    }

                    // Errors holds the raw records only on this branch. On success,
                    // ConnectionErrors is FmString.None, which TestComputerConnectionAsync and
                    // GetConnectionReportAsync read as connected.
                    details.ConnectionErrors = connectionWarningsSB.ToString();
                    details.Errors = powershellErrors;
                }
                else
                {
                    details.ConnectionErrors = FmString.None;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return details;
        }

        /// <summary>
        /// Builds a status string and a full text report for the local and remote computers,
        /// returned as (status, report). It reads the Details stored on both computers, so
        /// TestComputerConnectionAsync must have filled them first. It also writes to
        /// remoteIComputer.Details when ConnectionWarnings is empty or MachineName is blank. Any
        /// exception is traced and null is returned instead of a tuple.
        /// </summary>
        public static async Task<Tuple<string, string>> GetConnectionReportAsync(
            IComputer localIComputer, IComputer remoteIComputer)
        {
            Tm.TraceEnter(Tm.TraceFm);

            Tuple<string, string> rc = null;

            try
            {
                StringBuilder sbh = new StringBuilder();
                StringBuilder sb = new StringBuilder();
                string ht = string.Empty;
                string ct = string.Empty;
                var wantedProperties = new List<string>();
                PoSh poSh = new PoSh();

                sb.AppendLine(FmString.ConnectionInformation);
                sb.AppendLine();

                // TestMinVersion fails on missing or unparseable text, so a component that
                // reported no version counts as unsupported here. The installed and present flags
                // below limit where that counts as an issue.
                bool isRemotePowerShellVersionSupported =
                    ComputerManager.TestMinVersion(remoteIComputer.Details.PowerShellVersion, "3.0");
                bool isCompFcmFsVersionSupported =
                    ComputerManager.TestMinVersion(remoteIComputer.Details.CompFcmFsVersion, "4.1.0.0");
                bool isCompSqlVersionSupported =
                    ComputerManager.TestMinVersion(remoteIComputer.Details.CompDpSqlVersion, "7.1.0.0");
                bool isCompExcVersionSupported =
                    ComputerManager.TestMinVersion(remoteIComputer.Details.CompDpExcVersion, "7.1.0.0");
                bool isCompVssRequestorVersionSupported =
                    ComputerManager.TestMinVersion(remoteIComputer.Details.CompVssRequestorVersion, "7.1.0.0");

                // Installed means the text equals "true", ignoring case; null or any other text
                // counts as not installed.
                bool isCompSqlInstalled = remoteIComputer.Details.CompDpSqlInstalled != null
                    && remoteIComputer.Details.CompDpSqlInstalled.Equals("true", StringComparison.OrdinalIgnoreCase);

                bool isCompExcInstalled = remoteIComputer.Details.CompDpExcInstalled != null
                    && remoteIComputer.Details.CompDpExcInstalled.Equals("true", StringComparison.OrdinalIgnoreCase);

                bool isCompVssRequestorInstalled = remoteIComputer.Details.CompVssRequestorInstalled != null
                    && remoteIComputer.Details.CompVssRequestorInstalled.Equals("true", StringComparison.OrdinalIgnoreCase);

                // Presence is judged by non-blank version text.
                bool isRemoteDetailsPresent = !string.IsNullOrWhiteSpace(remoteIComputer.Details.PowerShellVersion);
                bool isRemoteComponentDetailsPresent = !string.IsNullOrWhiteSpace(remoteIComputer.Details.CompFcmFsVersion);

                bool hasConnectionWarnings = (!string.IsNullOrWhiteSpace(remoteIComputer.Details.ConnectionWarnings)
                    && !remoteIComputer.Details.ConnectionWarnings.Equals(FmString.None, StringComparison.OrdinalIgnoreCase));

                if (!string.IsNullOrWhiteSpace(remoteIComputer.ConnectionErrors)
                    && !remoteIComputer.ConnectionErrors.Equals(FmString.None,
                        StringComparison.OrdinalIgnoreCase))
                {
                    ct = FmString.CouldNotConnect;
                }
                else if ((isRemoteDetailsPresent && !isRemotePowerShellVersionSupported)
                    || !isCompFcmFsVersionSupported)
                {
                    ct = FmString.CouldNotConnect;
                }
                else if (hasConnectionWarnings)
                {
                    ct = FmString.ConnectedWithWarnings;
                }
                else if (remoteIComputer.IsConnectedRemotely)
                {
                    ct = FmString.ConnectedSuccessfully;
                }
                else
                {
                    ct = FmString.ConnectedWithWarnings;
                }

                // A table is built when any check fails. PowerShell and the console count only
                // when their version text was reported, the SQL, Exchange and VSS components only
                // when reported as installed, and a Windows client OS only for a remote target.
                bool isComponentIssuesFoundRemotely =
                    (isRemoteDetailsPresent && !isRemotePowerShellVersionSupported)
                    || (isRemoteComponentDetailsPresent && !isCompFcmFsVersionSupported)
                    || (isCompSqlInstalled && !isCompSqlVersionSupported)
                    || (isCompExcInstalled && !isCompExcVersionSupported)
                    || (isCompVssRequestorInstalled && !isCompVssRequestorVersionSupported)
                    || (!remoteIComputer.IsLocalComputer
                    && remoteIComputer.Details.OnWindowsClient);

                if (isComponentIssuesFoundRemotely)
                {
                    // Rows are added in a fixed order: operating system, PowerShell, console, SQL,
                    // Exchange, then VSS.
                    List<ComputerManager.ComponentInformation> componentList =
                        new List<ComputerManager.ComponentInformation>();

                    sb.AppendLine(FmString.Issues);
                    sb.AppendLine();

                    if (!remoteIComputer.IsLocalComputer
                        && remoteIComputer.Details.OnWindowsClient)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = FmString.WindowsServer,
                                InstalledLevel = FmString.WindowsClient,
                                Supported = false,
                                Component = FmString.OperatingSystem
                            };

                        componentList.Add(ci);
                    }

                    if (isRemoteDetailsPresent && !isRemotePowerShellVersionSupported)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = "3.0",
                                InstalledLevel = remoteIComputer.Details.PowerShellVersion,
                                Supported = isRemotePowerShellVersionSupported,
                                Component = FmString.PowerShell
                            };

                        componentList.Add(ci);
                    }

                    // This row is added whenever the console version fails, even when no version
                    // was reported, unlike the presence test above. Once the table is shown, an
                    // absent version therefore appears as an unsupported row with an empty
                    // installed level.
                    if (!isCompFcmFsVersionSupported)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = "4.1.0.0",
                                InstalledLevel = remoteIComputer.Details.CompFcmFsVersion,
                                Supported = isCompFcmFsVersionSupported,
                                Component = string.Format(FmString.FlashCopyManagerManagementConsole, "Taltavel Storage FlashCopy Manager")
                            };

                        componentList.Add(ci);
                    }

                    if (isCompSqlInstalled && !isCompSqlVersionSupported)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = "7.1.0.0",
                                InstalledLevel = remoteIComputer.Details.CompDpSqlVersion,
                                Supported = isCompSqlVersionSupported,
                                Component = string.Format(FmString.DpSql, "Taltavel Storage FlashCopy Manager")
                            };

                        componentList.Add(ci);
                    }

                    if (isCompExcInstalled && !isCompExcVersionSupported)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = "7.1.0.0",
                                InstalledLevel = remoteIComputer.Details.CompDpExcVersion,
                                Supported = isCompExcVersionSupported,
                                Component = string.Format(FmString.DpExchange, "Taltavel Storage FlashCopy Manager")
                            };

                        componentList.Add(ci);
                    }

                    if (isCompVssRequestorInstalled && !isCompVssRequestorVersionSupported)
                    {
                        ComputerManager.ComponentInformation ci =
                            new ComputerManager.ComponentInformation()
                            {
                                MachineName = remoteIComputer.Name,
                                MinimumLevel = "7.1.0.0",
                                InstalledLevel = remoteIComputer.Details.CompVssRequestorVersion,
                                Supported = isCompVssRequestorVersionSupported,
                                Component = FmString.VSSRequestor
                            };

                        componentList.Add(ci);
                    }

                    sb.AppendLine();

                    try
                    {
                        // The script formats the list passed in as $componentList; the selected
                        // column names are the property names of ComponentInformation.
                        var script =
                            "$componentList | select " +
                            "'MachineName','Supported', " +
                            "'MinimumLevel', 'InstalledLevel', 'Component' " +
                            "| ft -autosize | out-string -width 200";

                        var poshResult =
                            await GetComponentInfoAsync(componentList, script);

                        // Only the first output object is used, because out-string returns the
                        // table as text.
                        if (poshResult != null && poshResult.Item1.Count > 0)
                        {
                            ht = poshResult.Item1[0].ToString();
                        }

                        if (ht != null)
                        {
                            sbh.AppendLine(ht.Trim());
                        }

                        sbh.AppendLine();
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }//end if major component issues

                // Each section below is rendered by GetPowerShellFormattedResultsAsync from a
                // details object and a list of property names given as strings. The list is
                // cleared and refilled before every call.
                wantedProperties.Clear();
                wantedProperties.Add("ConnectionErrors");

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                wantedProperties.Clear();
                wantedProperties.Add("ConnectionWarnings");

                // An empty warnings value is replaced on the stored details so the section shows
                // FmString.None. This changes remoteIComputer.Details for later readers too.
                if (remoteIComputer.Details != null &&
                    string.IsNullOrEmpty(remoteIComputer.Details.ConnectionWarnings))
                {
                    remoteIComputer.Details.ConnectionWarnings = FmString.None;
                }

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                sbh.AppendLine(FmString.LocalComputerInfo);
                sbh.AppendLine();

                wantedProperties.Clear();
                wantedProperties.Add("MachineName");
                wantedProperties.Add("OsName");
                wantedProperties.Add("OsArchitecture");
                wantedProperties.Add("UserDomainName");
                wantedProperties.Add("ClusterName");
                wantedProperties.Add("CurrentUser");
                wantedProperties.Add("CredSSP");
                wantedProperties.Add("WinRMDetails");
                wantedProperties.Add("PowerShellVersionDetails");
                wantedProperties.Add("WSManDetails");
                wantedProperties.Add("PolicyDetails");

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    localIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                sbh.AppendLine(FmString.RemoteComputerInfo);
                sbh.AppendLine();

                // When the remote query returned no machine name, the registered name is used
                // instead. Like the warnings fallback, this writes to the stored details.
                if (string.IsNullOrWhiteSpace(remoteIComputer.Details.MachineName))
                {
                    remoteIComputer.Details.MachineName = remoteIComputer.Name;
                }

                wantedProperties.Clear();
                wantedProperties.Add("ComputerName");
                wantedProperties.Add("MachineName");
                wantedProperties.Add("UserDomainName");
                wantedProperties.Add("ClusterName");
                wantedProperties.Add("CurrentUser");
                wantedProperties.Add("CredSSP");
                wantedProperties.Add("WinRMDetails");
                wantedProperties.Add("PowerShellVersionDetails");
                wantedProperties.Add("WSManDetails");
                wantedProperties.Add("PolicyDetails");

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                wantedProperties.Clear();
                wantedProperties.Add("OsName");
                wantedProperties.Add("OsVersion");
                wantedProperties.Add("OsArchitecture");
                wantedProperties.Add("ServicePackVersion");
                wantedProperties.Add("OnW2008Plus");
                wantedProperties.Add("OnWindowsClient");
                wantedProperties.Add("TotalPhysicalMemory");
                wantedProperties.Add("AvailablePysicalMemory");
                wantedProperties.Add("FreePhysicalMemory");
                wantedProperties.Add("FreeVirtualMemory");
                wantedProperties.Add("SystemType");
                wantedProperties.Add("Platform");
                wantedProperties.Add("ProcessorCount");

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                // Only an explicit "false" trims the section to the name and installed state.
                // True, null or any other text shows the full version, node, server and media path
                // fields. The three component sections below follow the same rule.
                if (remoteIComputer.Details.CompFcmFsInstalled != null &&
                    remoteIComputer.Details.CompFcmFsInstalled.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompFcmFsName");
                    wantedProperties.Add("CompFcmFsInstalled");
                }
                else
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompFcmFsName");
                    wantedProperties.Add("CompFcmFsInstalled");
                    wantedProperties.Add("CompFcmFsVersion");
                    wantedProperties.Add("CompFcmFsNodeName");
                    wantedProperties.Add("CompFcmFsServerName");
                    wantedProperties.Add("CompFcmFsMediaPath");
                }

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                if (remoteIComputer.Details.CompDpExcInstalled != null &&
                    remoteIComputer.Details.CompDpExcInstalled.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompExcName");
                    wantedProperties.Add("CompExcInstalled");
                }
                else
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompExcName");
                    wantedProperties.Add("CompExcInstalled");
                    wantedProperties.Add("CompExcVersion");
                    wantedProperties.Add("CompDpExcName");
                    wantedProperties.Add("CompDpExcInstalled");
                    wantedProperties.Add("CompDpExcVersion");
                    wantedProperties.Add("CompDpExcNodeName");
                    wantedProperties.Add("CompDpExcServerName");
                    wantedProperties.Add("CompDpExcMediaPath");
                }

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                if (remoteIComputer.Details.CompDpSqlInstalled != null &&
                    remoteIComputer.Details.CompDpSqlInstalled.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompSqlName");
                    wantedProperties.Add("CompSqlInstalled");
                }
                else
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompSqlName");
                    wantedProperties.Add("CompSqlInstalled");
                    wantedProperties.Add("CompSqlVersion");
                    wantedProperties.Add("CompDpSqlName");
                    wantedProperties.Add("CompDpSqlInstalled");
                    wantedProperties.Add("CompDpSqlVersion");
                    wantedProperties.Add("CompDpSqlNodeName");
                    wantedProperties.Add("CompDpSqlServerName");
                    wantedProperties.Add("CompDpSqlMediaPath");
                }

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                if (remoteIComputer.Details.CompVssRequestorInstalled != null &&
                    remoteIComputer.Details.CompVssRequestorInstalled.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompVssRequestorName");
                    wantedProperties.Add("CompVssRequestorInstalled");
                }
                else
                {
                    wantedProperties.Clear();
                    wantedProperties.Add("CompVssRequestorName");
                    wantedProperties.Add("CompVssRequestorInstalled");
                    wantedProperties.Add("CompVssRequestorVersion");
                    wantedProperties.Add("CompVssRequestorNodeName");
                    wantedProperties.Add("CompVssRequestorServerName");
                    wantedProperties.Add("CompVssRequestorMediaPath");
                }

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                wantedProperties.Clear();
                wantedProperties.Add("ProcessingTime");
                wantedProperties.Add("TotalTime");

                ht = await poSh.GetPowerShellFormattedResultsAsync(FmString.Error,
                    remoteIComputer.Details, wantedProperties, true);

                sbh.AppendLine(ht);
                sbh.AppendLine();

                // The top heading and any Issues heading are already in sb; everything rendered
                // into sbh, including the issues table, follows them.
                sb.AppendLine(sbh.ToString());

                ht = sb.ToString();

                // Item1 is the short status text chosen above, and Item2 is the full report.
                rc = new Tuple<string, string>(ct, ht);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// One row of the issues table. Its property names are the column names selected by the
        /// script in GetConnectionReportAsync.
        /// </summary>
        public class ComponentInformation
        {
            public string MachineName { get; set; }
            public string MinimumLevel { get; set; }
            public string InstalledLevel { get; set; }
            public bool Supported { get; set; }
            public string Component { get; set; }

            public ComponentInformation()
            {
            }
        }

        /// <summary>
        /// Writes the value into the application Settings and saves them at once, so the local
        /// value is stored without a separate save step.
        /// </summary>
        private static void ApplyLocalPropertySetting(Valmebex.Model.IComputer computer)
        {
            Valmebex.Ux.Properties.Settings.Default.ExchangeMRIsConfig
                = computer.IsExchangeMRIsConfig;
            Valmebex.Ux.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Copies only IsExchangeMRIsConfig into the fetched settings object; the caller writes the
        /// object back.
        /// </summary>
        private static void ApplyRemotePropertySetting(Valmebex.Model.IComputer computer,
            PropertiesSettingsXml setting)
        {
            setting.IsExchangeMRIsConfig = computer.IsExchangeMRIsConfig;
        }

        /// <summary>
        /// Wraps the value in single quotes as a PowerShell single-quoted string. It doubles each
        /// apostrophe and each curly single-quote variant, since PowerShell also treats those as
        /// quotes, so the value stays one literal. For example, it's becomes 'it''s', and null or
        /// empty becomes ''.
        /// </summary>
        private static string QuotePowerShellLiteral(string value)
        {
            var sb = new StringBuilder("'");

            foreach (char c in value ?? string.Empty)
            {
                sb.Append(c);

                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    sb.Append(c);
                }
            }

            sb.Append('\'');

            return sb.ToString();
        }

        public static bool TestMinVersion(string testVersion, string minimumVersion)
        {
            bool rc = false;

            try
            {
                Version fcmcore757Version;
                Version fcmcore521Version;
                bool hasFcmVersion = Version.TryParse(testVersion, out fcmcore757Version);
                bool hasFcmMinVersion = Version.TryParse(minimumVersion, out fcmcore521Version);
                int compareVersions = 0;

                if (hasFcmVersion)
                {
                    if (hasFcmMinVersion)
                    {
                        compareVersions = fcmcore757Version.CompareTo(fcmcore521Version);
                        // Any result other than -1 counts as meeting the minimum, so an equal
                        // version passes.
                        if (-1 != compareVersions)
                        {
                            rc = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return rc;
        }

        /// <summary>
        /// Runs the script on a thread-pool thread in a fresh local runspace and returns the output
        /// objects and error records. $componentList is set to the given list first so the script
        /// can read it. Exceptions are traced and whatever was gathered so far is returned, so the
        /// tuple and its lists are never null.
        /// </summary>
        public static Task<Tuple<List<PSObject>, List<ErrorRecord>>> GetComponentInfoAsync(List<ComputerManager.ComponentInformation> componentList, string script)
        {
            return Task.Run(
                () =>
                {
                    Collection<PSObject> results = null;
                    List<PSObject> resultsList = new List<PSObject>();
                    List<ErrorRecord> errorList = new List<ErrorRecord>();

                    try
                    {
                        InitialSessionState initial =
                            InitialSessionState.CreateDefault();

                        using (Runspace runspace = RunspaceFactory.CreateRunspace(initial))
                        {
                            try
                            {
                                runspace.Open();

                                using (PowerShell powerShell = PowerShell.Create())
                                {
                                    if (componentList != null)
                                    {
                                        // Set-Variable is queued as the first command of the same
                                        // pipeline as the script. With a null list it is skipped,
                                        // and $componentList is undefined in the script.
                                        powerShell.AddCommand("Set-Variable");
                                        powerShell.AddParameter("Name", "componentList");
                                        powerShell.AddParameter("Value", componentList);
                                    }

                                    powerShell.AddScript(script);

                                    // Ties the command to the runspace opened above, so the script
                                    // runs with its default session state.
                                    powerShell.Runspace = runspace;

                                    results = powerShell.Invoke();
                                    resultsList.AddRange(results);

                                    if (powerShell.Streams.Error.Count > 0)
                                    {
                                        errorList.AddRange(powerShell.Streams.Error);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Tm.TraceException(Tm.TraceFm, ex);
                            }
                            finally
                            {
                                // Closed in finally even when Invoke throws; the using block then
                                // disposes the runspace.
                                runspace.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    var tuple = new Tuple<List<PSObject>, List<ErrorRecord>>(resultsList, errorList);

                    return tuple;
                });
        }
    }
}
