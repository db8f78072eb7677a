/*
 * Finds the backup client's services on the local computer by scanning the Services registry key
 * and matching each service's program file name against the one name mapped to the requested
 * TsmServiceType. Each match becomes a TsmServiceInfo, and its HTTP port is read from the options
 * file that the service's Parameters key names. A registry or file error is caught and ends the
 * scan, and the services found up to that point are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;

namespace Valmebex.Common
{
    public enum TsmServiceType
    {
        SqlWriter,
        DirectoryAgent,
        BackupArchiveAgent,
        ClientAcceptor
    }

    /// <summary>
    /// One installed service of the backup client.
    /// </summary>
    public class TsmServiceInfo
    {
        public string ServiceName { get; set; }
        public string ServiceDescription { get; set; }
        /// <summary>
        /// Text from the options file, or null when there is no file or no usable HTTPPORT line.
        /// </summary>
        public string HttpPort { get; set; }
        public string ImagePath { get; set; }
    }

    public static class TsmServiceUtils
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// The services of a kind registered on this computer, told apart by their program:
        /// sqlwriter, dsmagent (agent), dsmcsvc (backup-archive scheduler), dsmcad (acceptor).
        /// A remote computer is answered through its own cmdlets, not here.
        /// </summary>
        public static List<TsmServiceInfo> GetTsmServices(TsmServiceType type, IComputer computer = null)
        {
            var services = new List<TsmServiceInfo>();
            // Only the local registry is scanned, so a remote computer gets an empty list, and a
            // null computer counts as local.
            if (computer != null && !computer.IsLocalComputer)
            {
                Tm.TraceInformation(Tm.TraceFm, "GetTsmServices: {0} is not the local computer", computer.Name);
                return services;
            }
            // Indexing the dictionary throws KeyNotFoundException for a value outside the four
            // members, before the try is reached.
            var program = new Dictionary<TsmServiceType, string>
            {
                { TsmServiceType.SqlWriter, "sqlwriter" },
                { TsmServiceType.DirectoryAgent, "dsmagent" },
                { TsmServiceType.BackupArchiveAgent, "dsmcsvc" },
                { TsmServiceType.ClientAcceptor, "dsmcad" }
            }[type];
            try
            {
                using (var root = Registry.LocalMachine.OpenSubKey(ServicesKey))
                {
                    // A missing Services key gives an empty array and so an empty list.
                    foreach (var name in root?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var key = root.OpenSubKey(name))
                        {
                            var imagePath = key?.GetValue("ImagePath") as string;
                            // The path is trimmed, stripped of one outer quote pair and reduced to
                            // the file name without extension, then compared ignoring case, so
                            // "C:\x\DSMCAD.exe" matches dsmcad.
                            if (imagePath == null || !string.Equals(Path.GetFileNameWithoutExtension(StringUtils.UnQuote(imagePath.Trim()).Replace('\\', '/')), program, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            // Description is preferred over DisplayName, and a value that is not
                            // text gives null.
                            services.Add(new TsmServiceInfo
                            {
                                ServiceName = name,
                                ServiceDescription = (key.GetValue("Description") ?? key.GetValue("DisplayName")) as string,
                                ImagePath = imagePath,
                                HttpPort = GetHttpPort(key)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return services;
        }

        /// <summary>
        /// The HTTPPORT option of the service's options file (Parameters\OptionsFile), or null.
        /// </summary>
        private static string GetHttpPort(RegistryKey service)
        {
            // A missing Parameters key, OptionsFile value or file gives null, and read errors
            // reach the catch in GetTsmServices.
            using (var parameters = service.OpenSubKey("Parameters"))
            {
                var optFile = parameters?.GetValue("OptionsFile") as string;
                if (string.IsNullOrEmpty(optFile) || !File.Exists(optFile))
                {
                    return null;
                }
                // The first line whose first word is httpport in any case and that has a second
                // word decides, so "  HTTPPORT 1581" gives "1581"; later words are ignored.
                return File.ReadAllLines(optFile).Select(l => l.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(w => w.Length > 1 && w[0].Equals("httpport", StringComparison.OrdinalIgnoreCase)).Select(w => w[1]).FirstOrDefault();
            }
        }
    }
}
