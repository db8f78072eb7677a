/*
 * Reads and writes the console settings as values under one HKLM key, and reads other registry
 * values through GetValueHelper, which returns null rather than throwing. Each getter goes through
 * GetBool or GetInt to GetValueHelper, and each setter writes a DWORD through SetInt, so every
 * read hits the registry and nothing is cached. Booleans are written as 1 or 0.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Common
{
    /// <summary>
    /// The console's settings in HKLM (the same values Valmebex.ManagedCapacity ActivityHistoryBase reads) and
    /// registry helpers. A missing or unreadable value reads as false / 0, auto-starts as true.
    /// </summary>
    public class RegistryUtils
    {
        private const string MmcKey = @"HKEY_LOCAL_MACHINE\software\ibm\flashcopymanager\currentversion\mmc";

        public bool PruningEnabledManagedCapacityHistory
        {
            get { return GetBool("PruningEnabledManagedCapacityHistory", false); }
            set { SetInt("PruningEnabledManagedCapacityHistory", value ? 1 : 0); }
        }

        /// <summary>
        /// A missing, empty or non-numeric value reads as 0.
        /// </summary>
        public int DaysToKeepManagedCapacityHistory
        {
            get { return GetInt("DaysToKeepManagedCapacityHistory"); }
            set { SetInt("DaysToKeepManagedCapacityHistory", value); }
        }

        public bool PruningEnabledScheduledTaskHistory
        {
            get { return GetBool("PruningEnabledScheduledTaskHistory", false); }
            set { SetInt("PruningEnabledScheduledTaskHistory", value ? 1 : 0); }
        }

        public int DaysToKeepScheduledHistory
        {
            get { return GetInt("DaysToKeepScheduledTaskHistory"); }
            set { SetInt("DaysToKeepScheduledTaskHistory", value); }
        }

        /// <summary>
        /// A missing value reads as true, so the wizard starts until 0 is written.
        /// </summary>
        public bool AutoStartConfigurationWizardTsm
        {
            get { return GetBool("AutoStartConfigurationWizardTsm", true); }
            set { SetInt("AutoStartConfigurationWizardTsm", value ? 1 : 0); }
        }

        public bool AutoStartConfigurationWizardLocal
        {
            get { return GetBool("AutoStartConfigurationWizardLocal", true); }
            set { SetInt("AutoStartConfigurationWizardLocal", value ? 1 : 0); }
        }

        public bool AutoStartConfigurationWizardExchangeMR
        {
            get { return GetBool("AutoStartConfigurationWizardExchangeMR", true); }
            set { SetInt("AutoStartConfigurationWizardExchangeMR", value ? 1 : 0); }
        }

        public bool AutoStartWelcomeScreen
        {
            get { return GetBool("AutoStartWelcomeScreen", true); }
            set { SetInt("AutoStartWelcomeScreen", value ? 1 : 0); }
        }

        /// <summary>
        /// The MAPI library of the default mail client (its DLLPathEx, else DLLPath), or null.
        /// </summary>
        public string Mapi32DllName
        {
            get
            {
                const string mailKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail";
                // An empty value name reads the key's default value, which is the name of the
                // default mail client.
                var client = GetValueHelper(mailKey, string.Empty) as string;
                if (string.IsNullOrEmpty(client))
                {
                    return null;
                }
                var clientKey = mailKey + @"\" + client;
                // DLLPath is read only when DLLPathEx is missing.
                return (GetValueHelper(clientKey, "DLLPathEx") ?? GetValueHelper(clientKey, "DLLPath")) as string;
            }
        }

        /// <summary>
        /// All values of a key as text, by name; empty when the key is missing.
        /// </summary>
        public Dictionary<string, string> GetValues(RegistryKey root, string subKey)
        {
            var values = new Dictionary<string, string>();
            try
            {
                // A missing key opens as null, which leaves the dictionary empty.
                using (var key = root.OpenSubKey(subKey))
                {
                    if (key != null)
                    {
                        foreach (var name in key.GetValueNames())
                        {
                            // Every value, whatever its kind, becomes text through
                            // Convert.ToString.
                            values[name] = Convert.ToString(key.GetValue(name));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Values collected before a failure stay in the result.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return values;
        }

        /// <summary>
        /// Whether the backup client's logical volume snapshot agent service is installed.
        /// </summary>
        public static bool LvsaIsInstalled()
        {
            // Only the presence of the ImagePath value is checked, not whether the service runs.
            return GetValueHelper(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\tsmlvsa", "ImagePath") != null;
        }

        /// <summary>
        /// A value of a full key path (hive name in any case), or null when the key or value is missing.
        /// </summary>
        public static object GetValueHelper(string keyName, string valueName)
        {
            try
            {
                // Appending a backslash handles a bare hive name: for "hkey_current_user", IndexOf
                // gives 17, the whole name is upper-cased and the rest is empty. Otherwise only
                // the hive part is upper-cased and the subkey keeps its case.
                int slash = (keyName + "\\").IndexOf('\\');
                // A missing key or value gives null. Any exception, including one from a null
                // keyName, ends in the catch.
                return Registry.GetValue(keyName.Substring(0, slash).ToUpperInvariant() + keyName.Substring(slash), valueName, null);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                return null;
            }
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            try
            {
                var value = GetValueHelper(MmcKey, name);
                // A DWORD 1 gives true and 0 gives false. A string must read "True" or "False", or
                // else FormatException returns the default; that is the only exception caught
                // here.
                return value == null || "".Equals(value) ? defaultValue : Convert.ToBoolean(value);
            }
            catch (FormatException ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                return defaultValue;
            }
        }

        private static int GetInt(string name)
        {
            try
            {
                var value = GetValueHelper(MmcKey, name);
                // A DWORD 30 or the string "30" gives 30, while "abc" gives 0 through the
                // FormatException catch.
                return value == null || "".Equals(value) ? 0 : Convert.ToInt32(value);
            }
            catch (FormatException ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                return 0;
            }
        }

        private static void SetInt(string name, int value)
        {
            // SetValue creates the key when it is missing, and a failure such as no write access
            // reaches the setter's caller.
            Registry.SetValue(MmcKey, name, value, RegistryValueKind.DWord);
        }
    }
}
