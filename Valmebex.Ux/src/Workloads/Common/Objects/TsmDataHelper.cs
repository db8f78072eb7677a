/*
 * Builds newline-separated command text for file system and SQL operations, and a single
 * space-joined command for Exchange. The file system and SQL builders read factory settings on
 * each call. When the configured implementation is "powershell", they join each command's parts
 * with spaces and remove -Private/-private. Otherwise they prefix each command with a base
 * executable name. Exceptions are traced, and whatever text was built before the failure is
 * returned; null settings give an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Xml;
using System.IO;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    /// <summary>
    /// Class which builds command lines from command lists
    /// </summary>
    public class TsmDataHelper
    {
        /// <summary>
        /// Newline delimited string of commands for a FileSystem
        /// </summary>
        public string GetCommandFs(List<string> commandList)
        {
            StringBuilder total = new StringBuilder();

            XmlUtils xmlUtils = new XmlUtils();
            // A null list returns an empty string without reading the settings.
            if (commandList != null)
            {
                try
                {
                    FactorySettings factorySettings = xmlUtils.GetFactorySettings(Files.FactorySettings);
                    if (factorySettings != null)
                    {
                        // Trimming allows a setting such as " PowerShell " to match, and the
                        // comparison also ignores case.
                        string cmdline = factorySettings.ImplementationFileSystem.ToLowerInvariant().Trim();
                        if (cmdline.Equals("powershell", StringComparison.OrdinalIgnoreCase))
                        {
                            // The whole list becomes one line; for example, "Get-X", "-Private",
                            // "-Y" joins to "Get-X -Private -Y", and the removal leaves "Get-X
                            // -Y" with a double space.
                            string temp = string.Join(" ", commandList);

                            temp = temp.Replace("-Private", "").Replace("-private", "");
                            total.AppendLine(temp);
                        }
                        else
                        {
                            // This yields "fcmcli", so each command becomes its own line, such as
                            // "fcmcli backup".
                            string basecommand = Path.GetFileNameWithoutExtension("fcmcli.exe");
                            foreach (string command in commandList)
                            {
                                total.AppendLine(basecommand + " " + command);
                            }
                        }
                    }
                }
                catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
            }
            return total.ToString();
        }

        /// <summary>
        /// Newline delimited string of commands for SQL
        /// </summary>
        public string GetCommandSql(List<string[]> commandList)
        {
            StringBuilder total = new StringBuilder();
            XmlUtils xmlUtils = new XmlUtils();

            // Here a null list throws only in the PowerShell branch, and the catch turns that into
            // an empty string; the other branch checks for null.
            try
            {
                FactorySettings factorySettings = xmlUtils.GetFactorySettings(Files.FactorySettings);
                if (factorySettings != null)
                {
                    string cmdline = factorySettings.ImplementationSql.ToLowerInvariant().Trim();
                    if (cmdline.Equals("powershell", StringComparison.OrdinalIgnoreCase))
                    {
                        string line;
                        foreach (string[] sArray in commandList)
                        {
                            line = string.Join(" ", sArray);
                            if (line != null)
                            {
                                line = line.Replace("-Private", "").Replace("-private", "");
                                total.AppendLine(line);
                            }
                        }
                    }
                    else
                    {
                        // Gives "tdpsqlc"; each array becomes one line with its parts quoted by
                        // AddQuote.
                        string basecommand = Path.GetFileNameWithoutExtension("tdpsqlc.exe");
                        if (commandList != null)
                        {
                            foreach (string[] sArray in commandList)
                            {
                                total.Append(basecommand + " " + AddQuote(sArray));
                                total.Append(Environment.NewLine);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }

            return total.ToString();
        }
        /// <summary>
        /// Appends every part followed by a space, so the result ends with a trailing space. A part
        /// containing a space is wrapped in double quotes, with any inner quote escaped as \"; for
        /// example, "-db", "My DB" gives: -db "My DB". A null part throws, and the caller's catch
        /// traces it.
        /// </summary>
        private string AddQuote(string[] sArray)
        {
            StringBuilder total = new StringBuilder();

            foreach (string s in sArray)
            {
                if (s.Contains(" "))
                {
                    total.Append("\"" + s.Replace("\"", "\\\"") + "\"");
                }
                else
                {
                    total.Append(s);
                }
                total.Append(" ");
            }

            return total.ToString();
        }

        /// <summary>
        /// Converts String[] to a command for Exchange purposes
        /// </summary>
        public string GetCommandExc(String[] commands)
        {
            // Does a plain space join with no quoting or switch removal; a null array or an
            // exception returns null rather than an empty string.
            string total = null;
            try
            {
                if (commands != null)
                {
                    total = string.Join(" ", commands);
                }
                else
                {
                    total = null;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                total = null;
            }
            return total;
        }
    }
}
