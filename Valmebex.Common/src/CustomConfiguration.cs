/*
 * Reads and writes the client configuration as XML and checks it against a set of rules. Refresh
 * loads the file when it exists and otherwise falls back to built-in defaults;
 * IsDefaultConfiguration tells which of the two happened. SaveSettingsAsync validates the
 * settings, writes them and refreshes. SaveDefaultConfiguration deletes the file and refreshes, so
 * the defaults apply again. The port check asks the computer's client acceptor services whether
 * another one already uses the port.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;

namespace Valmebex.Common
{
    /// <summary>
    /// The backup client's own configuration (node, options file, client acceptor and agent
    /// services) used for the snapshot requestor instead of the default one. It is kept in
    /// CustomConfiguration.xml in the snap-in folder; without that file the default applies.
    /// </summary>
    public class CustomConfiguration
    {
        /// <summary>
        /// The path is worked out again on every access.
        /// </summary>
        private static string SettingsFile => Files.PathCombine(Folders.FmSnapinFolder, "CustomConfiguration.xml");

        public CustomConfiguration() : this(null)
        {
        }

        public CustomConfiguration(IComputer computer)
        {
            Computer = computer;
            // Refresh runs in the constructor, so Settings is never null after construction.
            Refresh();
        }

        private IComputer Computer { get; }

        public CustomConfigurationSettings Settings { get; private set; }

        public bool IsDefaultConfiguration { get; private set; }

        public Task RefreshAsync()
        {
            // The refresh runs on the thread pool. Settings and IsDefaultConfiguration are
            // replaced when it finishes.
            return Task.Run(() => Refresh());
        }

        public void SaveDefaultConfiguration()
        {
            // File.Delete does not throw when the file is missing, so Refresh then loads the
            // defaults.
            File.Delete(SettingsFile);
            Refresh();
        }

        /// <summary>
        /// Saves valid settings as the custom configuration; false when invalid or not written.
        /// </summary>
        public Task<bool> SaveSettingsAsync(CustomConfigurationSettings settings)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Invalid settings are rejected without touching the existing file.
                    if (!ConfigurationSettingsIsValid(settings))
                    {
                        return false;
                    }
                    // StreamWriter overwrites any existing file.
                    using (var writer = new StreamWriter(SettingsFile))
                    {
                        new XmlSerializer(typeof(CustomConfigurationSettings)).Serialize(writer, settings);
                    }
                    // Reads the file just written, so Settings holds what is now on disk and
                    // IsDefaultConfiguration becomes false.
                    Refresh();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure, including while writing, is traced and reported as false.
                    Tm.TraceException(Tm.TraceFm, ex);
                    return false;
                }
            });
        }

        public bool ConfigurationSettingsIsValid(CustomConfigurationSettings settings)
        {
            string message;
            // The checks stop at the first failure. The service name is passed to the port check
            // so that this service's own port does not count as a conflict, and the message is
            // discarded.
            return settings != null
                && ClientNodeNameIsValid(settings.ClientNodeName)
                && ClientOptFilenameIsValid(settings.ClientOptFilename)
                && ClientAcceptorServiceNameIsValid(settings.ClientAcceptorServiceName)
                && ClientAcceptorHttpPortIsValid(settings.ClientAcceptorHttpPort, settings.ClientAcceptorServiceName, out message)
                && ClientAgentServiceNameIsValid(settings.ClientAgentServiceName);
        }

        /// <summary>
        /// A node name: 1 to 64 characters, no blanks.
        /// </summary>
        public bool ClientNodeNameIsValid(string name)
        {
            // For example, "NODE1" passes, but "NODE 1" fails because of the blank, and a
            // 65-character name fails on length.
            return !string.IsNullOrEmpty(name) && name.Length <= 64 && !name.Any(char.IsWhiteSpace);
        }

        /// <summary>
        /// A bare file name (no folder) ending in .opt.
        /// </summary>
        public bool ClientOptFilenameIsValid(string name)
        {
            // For example, "dsm.opt" and "DSM.OPT" pass; "C:\dsm.opt" fails on the separators and
            // "dsm.txt" fails on the extension.
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name.IndexOfAny(new[] { '\\', '/', ':' }) < 0 && name.EndsWith(".opt", StringComparison.OrdinalIgnoreCase);
        }

        public bool ClientAcceptorServiceNameIsValid(string name)
        {
            return ServiceNameIsValid(name);
        }

        public bool ClientAgentServiceNameIsValid(string name)
        {
            return ServiceNameIsValid(name);
        }

        /// <summary>
        /// A port 1-65535 that no other client acceptor service of this computer uses.
        /// </summary>
        public bool ClientAcceptorHttpPortIsValid(string port, string serviceName, out string message)
        {
            int number;
            message = string.Empty;
            // TryParse fails on null or empty text, and the range check rejects "0" and "70000".
            if (!int.TryParse(port, out number) || number < 1 || number > 65535)
            {
                message = I18N.NlsLookupFmString("FmString.AValidClientAcceptorServiceHttpPortIsRequired");
            }
            else if (TsmServiceUtils.GetTsmServices(TsmServiceType.ClientAcceptor, Computer).Any(s =>
                         s.HttpPort == number.ToString() && !string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)))
            {
                // Reached when another client acceptor service, compared by name without regard to
                // case, has the same port. The port is compared in its parsed form, so "01581"
                // matches a service on "1581".
                message = I18N.NlsLookupFmString("FmString.ClientAcceptorServiceHttpPortConflict");
            }
            // The port is valid only when no message was set.
            return message.Length == 0;
        }

        private static bool ServiceNameIsValid(string name)
        {
            // Rejects empty names, names longer than 256 characters and any slash or backslash.
            return !string.IsNullOrWhiteSpace(name) && name.Length <= 256 && name.IndexOfAny(new[] { '\\', '/' }) < 0;
        }

        private void Refresh()
        {
            CustomConfigurationSettings settings = null;
            try
            {
                // A missing file is not an error; the defaults apply.
                if (File.Exists(SettingsFile))
                {
                    using (var reader = new StreamReader(SettingsFile))
                    {
                        settings = (CustomConfigurationSettings)new XmlSerializer(typeof(CustomConfigurationSettings)).Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // An unreadable or malformed file is traced, and the defaults apply.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // True both when the file is absent and when it could not be read.
            IsDefaultConfiguration = settings == null;
            Settings = settings ?? new CustomConfigurationSettings
            {
                ClientNodeName = Environment.MachineName,
                ClientOptFilename = "dsm.opt",
                ClientAcceptorServiceName = "Client Acceptor",
                ClientAcceptorHttpPort = "1581",
                ClientAgentServiceName = "Remote Client Agent"
            };
        }
    }

    /// <summary>
    /// XmlSerializer reads and writes these public get/set properties and needs the implicit
    /// parameterless constructor.
    /// </summary>
    public class CustomConfigurationSettings
    {
        public string ClientNodeName { get; set; }
        public string ClientOptFilename { get; set; }
        public string ClientAcceptorServiceName { get; set; }
        public string ClientAcceptorHttpPort { get; set; }
        public string ClientAgentServiceName { get; set; }
    }
}
