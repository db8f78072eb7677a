/*
 * Describes the local PowerShell installation as an IApplication. The constructor reads the engine
 * version from the registry once and derives IsInstalled from whether a version string was found.
 * GetVersion tries the version-3 engine key first and falls back to the version-1 key. It returns
 * the PowerShellVersion value, or null when neither key exists or the read throws.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Win32;

using Valmebex.Model;
using Valmebex;
using Valmebex.Diagnostics.Tracing;

namespace fm.PowerShellSupport
{
    // Use standard interface for applications so we can load and record dependencies
    public class PoShManager: IApplication
    {
        // PowerShell versions
        public static string VERSION1 = "1.0";
        public static string VERSION2 = "2.0";
        public static string VERSION3 = "3.0";

        public string Name { get; set; }
        public string Version { get; set; }
        public bool IsInstalled { get; set; }

        // These are strictly for impedance match to work, not used with real applications
        public string ModelFilename { get; set; }
        public bool IsModel { get; set; }

        public PoShManager()
        {
            Name = "PowerShell";
            Version = GetVersion();
            // IsInstalled is true only when a non-empty version string was read, so a null from a
            // missing key or a traced exception makes it false.
            IsInstalled = !String.IsNullOrEmpty(Version);
            ModelFilename = string.Empty;
            IsModel = false;
        }

        /* REF: See the following link from msdn.microsoft.com
        * PowerShell Dependency Requirements
        * http://msdn.microsoft.com/en-us/library/bb463178%28v=vs.110%29.aspx
        * 
        * HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine
        *      PowerShellVersion REG_SZ 2.0
        */
        private string GetVersion()
        {
            string pshellVersion = null;
            try
            {
                // PowerShell 3
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine");
                // When both keys exist, the version stored under the 3 key wins because the 1 key
                // is opened only if this one is null.
                if (key == null)
                {
                    // PowerShell 1
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\1\PowerShellEngine");
                }

                if (key == null)
                {
                    pshellVersion = null;
                }
                else
                {
                    // A missing PowerShellVersion value gives null here, so IsInstalled is false
                    // even though the key exists.
                    pshellVersion = (string)key.GetValue("PowerShellVersion");
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is traced and not rethrown, so callers see only the null return.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return pshellVersion;
        }

    }
}
