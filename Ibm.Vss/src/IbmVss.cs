/*
 * Two pairs of classes read configuration for volume shadow copy storage providers from the
 * Windows registry and expose each value as a property. The base classes read the local registry
 * directly in Refresh. Each derived class adds a target computer: for a local or absent computer
 * it calls the same Refresh, and for a remote one it runs the Get-FcmMmcPrivateInfo cmdlet there
 * through PoSh with the computer's credential and copies the first returned object's properties.
 * Every failure is traced through Tm and swallowed, so callers get null or default properties
 * rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Management.Automation;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Microsoft.Win32;
using Valmebex.Model;


namespace Ibm.Vss {
    /// <summary>
    /// Holds provider settings as plain properties that Refresh fills from two fixed registry keys:
    /// settings from one key, Version from the other.
    /// </summary>
    public class IbmVssBase {
        
        #region properties
        public int CimomPort { get; set; }
        public int IncrementalFC { get; set; }
        public int BackgroundCopy { get; set; }
        public int TraceEnabled { get; set; }

        public string UsingSSL { get; set; }
        public string CimomHost { get; set; }
        public string VssFreeInitiator { get; set; }
        public string VssReservedInitiator { get; set; }
        public string UserName { get; set; }
        public string Path { get; set; }
        public string DefaultNamespace { get; set; }
        public string TrustStore { get; set; }
        public string TrustSecret { get; set; }

        
        private string _propertiesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\IBM\IBM TotalStorage ESS Hardware Provider for VSS VDS";
        private string _versionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\IBM\IBM System Storage Support for Microsoft Volume Shadow Copy Service and Virtual Disk Service";
        
        /// <summary>
        /// The setter discards assignments, so the key always comes from the field.
        /// </summary>
        public string PropertiesKey { get { return _propertiesKey; } set { } }
        public string VersionKey { get { return _versionKey; } set { } }
        public string Version { get; set; }

        #endregion

        /// <summary>
        /// The cast for each value follows its expected registry type. If a value name is absent,
        /// Registry.GetValue returns the "" default, and casting that to int throws. The shared
        /// catch then stops the sequence, so every property after the failing one keeps its
        /// previous value.
        /// </summary>
        public void Refresh() {
            try {
                // Version is read from a different key than all other settings.
                Version = (string)GetVersion();
                BackgroundCopy = (int)GetValueHelper("backgroundcopy");
                CimomHost = (string)GetValueHelper("cimomhost");
                CimomPort = (int)GetValueHelper("cimomport");
                DefaultNamespace = (string)GetValueHelper("defaultnamespace");
                IncrementalFC = (int)GetValueHelper("incrementalfc");
                TraceEnabled = (int)GetValueHelper("trace");
                UsingSSL = (string)GetValueHelper("usingssl");
                Path = (string)GetValueHelper("installloc");
                TrustSecret = (string)GetValueHelper("trustsecret");
                TrustStore = (string)GetValueHelper("truststore");
                UserName = (string)GetValueHelper("username");
                VssFreeInitiator = (string)GetValueHelper("vssfreeinitiator");
                VssReservedInitiator = (string)GetValueHelper("vssreservedinitiator");
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #region private methods
        /// <summary>
        /// Returns the named value under the properties key, the "" default when the name is
        /// absent, or null when reading throws.
        /// </summary>
        private object GetValueHelper(string subKey) {
            object val = null;
            try {
                val = Registry.GetValue(_propertiesKey, subKey, "");
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return val;
        }

        private object GetVersion() {
            object val = null;
            try {
                val = Registry.GetValue(_versionKey, "Version", "");
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return val;
        }
        #endregion
    }

    /// <summary>
    /// Adds remote support: Computer selects where RefreshAsync reads from, and Errors receives the
    /// PowerShell error records of the last remote read.
    /// </summary>
    public class IbmVss : IbmVssBase {

        #region public properties

        public List<ErrorRecord> Errors { get; set; }
        public IComputer Computer { get; set; }

        #endregion

        #region private objects
        /// <summary>
        /// Each instance owns its own PoSh used for the remote cmdlet call.
        /// </summary>
        private fm.PowerShellSupport.PoSh _ps = new PoSh();
        #endregion

        #region constructors
        /// <summary>
        /// With no target computer the local registry is read immediately.
        /// </summary>
        public IbmVss() {
            Refresh();  //short & fast for local computer.
        }


        /// <summary>
        /// Ability to target a computer so we can run a cmdlet on it
        /// </summary>
        /// <param name="Computer">The computer to query.</param>
        public IbmVss(IComputer Computer) {
            // Unlike the parameterless constructor, this does not read anything, so properties
            // stay at their defaults until RefreshAsync is awaited.
            this.Computer = Computer;
        }
        #endregion

        public async Task RefreshAsync() {
            try {
                // A null Computer is treated like the local machine and reads the registry
                // synchronously.
                if (Computer == null || Computer.IsLocalComputer) {
                    Refresh();
                } else {
                    var vss = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                    // When the remote read fails or returns nothing, the current property values
                    // are left unchanged.
                    if (vss != null) {
                        Version = vss.Version;
                        BackgroundCopy = vss.BackgroundCopy;
                        CimomHost = vss.CimomHost;
                        CimomPort = vss.CimomPort;
                        DefaultNamespace = vss.DefaultNamespace;
                        IncrementalFC = vss.IncrementalFC;
                        TraceEnabled = vss.TraceEnabled;
                        UsingSSL = vss.UsingSSL;
                        Path = vss.Path;
                        TrustSecret = vss.TrustSecret;
                        TrustStore = vss.TrustStore;
                        UserName = vss.UserName;
                        VssFreeInitiator = vss.VssFreeInitiator;
                        VssReservedInitiator = vss.VssReservedInitiator;
                    }
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }


        /// <summary>
        /// Runs the cmdlet for the single target computer and returns the first result, or null
        /// when there are no results or an exception occurs.
        /// </summary>
        private async Task<IbmVss> RefreshAsyncHelper(PSCredential credential, string computerName) {
            IbmVss vss = null;
            try {
                var computerNames = new List<string> {computerName};
                // The cmdlet name and the PiIbmVss argument select the remote object; the same
                // pattern with PiIbmXivVss serves the other class.
                var psScript = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiIbmVss");
                var psr = await _ps.GetPowerShellResultsAsync(false, false, false, true,
                                           psScript, computerNames, credential);
                // Item2 holds the error records and replaces Errors on every remote call, even
                // when results are also returned.
                Errors = psr.Item2;
                // Item1 holds the raw results, converted here into objects of this class so their
                // properties can be copied field by field.
                var vsses = _ps.GetBaseObjectList<IbmVss>(psr.Item1);
                if (vsses.Count > 0) {
                    vss = vsses[0];
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return vss;
        }

    }

    /// <summary>
    /// Reads display details for an installed component from its Windows uninstall registry entry.
    /// </summary>
    public class IbmXivVssBase {
        #region properties
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public string InstallSource { get; set; }
        public string InstallDate { get; set; }
        public string URLInfoAbout { get; set; }
        /// <summary>
        /// Uninstall entries keep these details as string values, so every property is cast to
        /// string.
        /// </summary>
        private string _propertiesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{78E108FB-A6F7-49BD-8653-10A9E27D2783}";
        #endregion

        /// <summary>
        /// Every value is a string cast, so a missing value name gives "" rather than an exception;
        /// a missing key gives null.
        /// </summary>
        public void Refresh() {
            try {
                DisplayName = (string)GetValueHelper("DisplayName");
                Version = (string)GetValueHelper("DisplayVersion");
                InstallSource = (string)GetValueHelper("InstallSource");
                InstallDate = (string)GetValueHelper("InstallDate");
                URLInfoAbout = (string)GetValueHelper("URLInfoAbout");
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #region private methods

        /// <summary>
        /// Behaves like the helper in IbmVssBase but reads the uninstall key.
        /// </summary>
        private object GetValueHelper(string subKey) {
            object val = null;
            try {
                val = Registry.GetValue(_propertiesKey, subKey, "");
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return val;
        }
        #endregion

    }

    /// <summary>
    /// Mirrors IbmVss for the uninstall details, with the same split between local and remote
    /// reading.
    /// </summary>
    public class IbmXivVss : IbmXivVssBase
    {

        #region public properties
        public List<ErrorRecord> Errors { get; set; }
        public IComputer Computer { get; set; }
        #endregion

        #region private objects
        private fm.PowerShellSupport.PoSh _ps = new PoSh();
        #endregion

        /// <summary>
        /// Reads the local registry immediately, the same as IbmVss.
        /// </summary>
        public IbmXivVss() {
            Refresh();  //short & fast for local computer.
        }

        /// <summary>
        /// Ability to target a computer so we can run a cmdlet on it
        /// </summary>
        /// <param name="Computer">The computer to query.</param>
        public IbmXivVss(IComputer Computer) {
            // Performs no read; RefreshAsync must be awaited before the properties hold values.
            this.Computer = Computer;
        }


        /// <summary>
        /// For a null or local Computer this calls Refresh; otherwise it copies the five properties
        /// from the remote result.
        /// </summary>
        public async Task RefreshAsync() {
            try {
                if (Computer == null || Computer.IsLocalComputer) {
                    Refresh();
                } else {
                    // A null result from the helper leaves the existing values untouched.
                    var vss = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                    if (vss != null) {
                        DisplayName = vss.DisplayName;
                        Version = vss.Version;
                        InstallSource = vss.InstallSource;
                        InstallDate = vss.InstallDate;
                        URLInfoAbout = vss.URLInfoAbout;
                    }
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }


        private async Task<IbmXivVss> RefreshAsyncHelper(PSCredential credential, string computerName) {
            IbmXivVss vss = null;
            try {
                var computerNames = new List<string> { computerName };
                var psScript = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiIbmXivVss");
                var psr = await _ps.GetPowerShellResultsAsync(false, false, false, true,
                                           psScript, computerNames, credential);
                // Errors is overwritten by each remote call and is never set on the local path.
                Errors = psr.Item2;
                var vsses = _ps.GetBaseObjectList<IbmXivVss>(psr.Item1);
                // Only the first result is used; any further objects are ignored.
                if (vsses.Count > 0){
                    vss = vsses[0];
                }
            } catch (Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return vss;
        }
    }
}
