/*
 * Holds the data for one file-system workload item: the constructor fixes WorkloadType to
 * FileSystem, and the caller sets the other properties. Command is rebuilt on every read from the
 * factory settings and Context.CommandList, either as one PowerShell line or as one CLI line per
 * entry. With no Context, no settings or any exception, Command yields an empty string instead of
 * throwing.
 */
#region Usings

using System.Collections.Generic;
using System.Text;

using Capability.Contracts.FileSystem;

using Dp.Client;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Tasks;
using Valmebex.Xml;

#endregion

namespace Valmebex.Ux.Workloads.FileSystem.Objects
{
    public class FsData : IMyData
    {
        #region -- Constructors and Destructor --

        public FsData()
        {
            WorkloadType = DpCommon.WorkloadType.FileSystem;
        }

        #endregion

        #region -- Public Properties --

        public DpCommon.WorkloadType WorkloadType { get; set; }
        /// <summary>
        /// Not cached: each read calls GetFactorySettings again, so a changed setting shows up on
        /// the next access.
        /// </summary>
        public string Command { get { return GetCommand(); } }
        public object Data { get; set; }
        public IFsContext Context { get; set; }
        public bool PowerShellCommand { get; set; }
        public List<string> Components { get; set; }
        public System.Guid NodeInstanceId { get; set; }
        #endregion

        #region -- Private Methods --

        private string GetCommand()
        {
            var commandString = new StringBuilder();
            var xmlUtils = new XmlUtils();

            if (null != Context)
            {
                try
                {
                    var xml = xmlUtils.GetFactorySettings(Valmebex.Common.Files.FactorySettings);
                    if (null != xml)
                    {
                        // The value matches "powershell" in any casing once surrounding whitespace
                        // is trimmed. Any other value, including empty, takes the CLI branch. A
                        // null value throws here and is caught below, so Command yields an empty
                        // string.
                        var impelent = xml.ImplementationFileSystem.ToLowerInvariant().Trim();
                        if (impelent.Equals("powershell", System.StringComparison.OrdinalIgnoreCase))
                        {
                            var command = string.Join(" ", Context.CommandList);
                            // The entries are joined into one line, then only the exact casings
                            // "-Private" and "-private" are removed, with the spaces around them
                            // kept, so "Get-X -Private -Path a" becomes "Get-X  -Path a".
                            command = command.Replace("-Private", string.Empty).Replace("-private", string.Empty);
                            commandString.AppendLine(command);
                        }
                        else
                        {
                            // This yields "fcmcli", so each entry becomes its own line, for
                            // example "fcmcli list".
                            var commandExe = System.IO.Path.GetFileNameWithoutExtension("fcmcli.exe");
                            foreach (var command in Context.CommandList)
                            {
                                commandString.AppendLine(commandExe + " " + command);
                            }
                        }                        
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception is traced and swallowed, and any lines appended before the
                    // failure are still returned.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }

            return commandString.ToString();
        }

        #endregion
    }
}
