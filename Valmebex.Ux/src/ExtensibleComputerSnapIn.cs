using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dp.Client;
using fm.PowerShellSupport;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Root;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    /// <summary>
    /// The console snap-in: loads the images, checks the computer it runs on and the console's
    /// command line, and hands the root node (a message view when a check fails) to the console.
    /// </summary>
    public class ExtensibleComputerSnapIn : SnapIn
    {
        private const string MmcKey = @"software\ibm\flashcopymanager\currentversion\mmc";
        private const string PowerShellKey = @"SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine";

        private FmObserver<bool> _treeViewDataXmlObserver;

        protected override void OnInitialize()
        {
            Tm.TraceEnter(Tm.TraceFm);

            ImageManager.LoadSnapinImages(SmallImages);
            ImageManager.LoadSnapinImages(LargeImages);

            OemLayer oemLayer = new OemLayer();
            bool licenseExists = oemLayer.FcmLicenseInstalled || oemLayer.DpSqlLicenseInstalled || oemLayer.DpExchangeLicenseInstalled;
            bool registryKeyExists = KeyExists(MmcKey);
            bool normalBootMode = SystemInformation.BootMode == BootMode.Normal;
            bool powershell3installed = PowerShell3Installed();
            bool cmdLineParmsGood = ReadCommandLine();
            bool cmdLineFilesExist = CommandLineFilesExist();
            bool commandLineSpecifiedSQLInstancesExist = CommandLineSqlInstancesExist();

            RootScopeNode rootNode = new RootScopeNode(licenseExists, registryKeyExists, normalBootMode, powershell3installed,
                                                       cmdLineParmsGood, cmdLineFilesExist, commandLineSpecifiedSQLInstancesExist)
            {
                DisplayName = oemLayer.BrandName ?? FmString.Manage,
                LicensesInstalled = licenseExists,
                ImageIndex = (int)ImageManager.SnapinImages.Computer,
                SelectedImageIndex = (int)ImageManager.SnapinImages.Computer,
                HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.dashboard)
            };

            // A saved Manage Computers dialog asks for the tree to be rebuilt from the file.
            _treeViewDataXmlObserver = new FmObserver<bool>();
            _treeViewDataXmlObserver.OnNextHandler = async refreshed => await rootNode.RebuildTreeView();
            _treeViewDataXmlObserver.Subscribe(rootNode.TreeViewDataXmlRefreshed);

            ScopeNodeManager.RootNode = rootNode;
            RootNode = rootNode;

            Tm.TraceReturn(Tm.TraceFm);
        }

        private static bool KeyExists(string subKey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                return key != null;
            }
        }

        /// <summary>
        /// The engine key of PowerShell 3 or later, with its version.
        /// </summary>
        private static bool PowerShell3Installed()
        {
            PoShManager poShManager = new PoShManager();
            Version version;
            return KeyExists(PowerShellKey) && poShManager.IsInstalled
                   && Version.TryParse(poShManager.Version, out version) && version.Major >= 3;
        }

        /// <summary>
        /// Arguments after the snap-in's file are "/Name=value" with Name one of the
        /// MmcCmdLineOptionsManager files or SqlInstanceNames (a comma list). The first other
        /// argument is kept as the bad parameter.
        /// </summary>
        private static bool ReadCommandLine()
        {
            foreach (string argument in Environment.GetCommandLineArgs().SkipWhile(a => !a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)).Skip(1))
            {
                int equals = argument.IndexOf('=');
                string name = equals > 1 && argument[0] == '/' ? argument.Substring(1, equals - 1) : string.Empty;
                string value = equals > 1 ? argument.Substring(equals + 1) : string.Empty;
                var property = typeof(MmcCmdLineOptionsManager).GetProperty(name);

                if (name.Equals("SqlInstanceNames", StringComparison.OrdinalIgnoreCase))
                {
                    MmcCmdLineOptionsManager.SqlInstanceNames.AddRange(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()));
                }
                else if (property != null && property.PropertyType == typeof(string) && property.CanWrite && name.EndsWith("File"))
                {
                    property.SetValue(null, value);
                }
                else
                {
                    MmcCmdLineOptionsManager.BadCommandLineParameter = argument;
                    return false;
                }
            }
            return true;
        }

        private static bool CommandLineFilesExist()
        {
            string[] files =
            {
                MmcCmdLineOptionsManager.DpSqlCfgFile, MmcCmdLineOptionsManager.DpSqlOptFile,
                MmcCmdLineOptionsManager.DpExchangeCfgFile, MmcCmdLineOptionsManager.DpExchangeOptFile,
                MmcCmdLineOptionsManager.DpFileSystemCfgFile, MmcCmdLineOptionsManager.DpFileSystemOptFile,
                MmcCmdLineOptionsManager.FcmCustomConfigFile
            };
            MmcCmdLineOptionsManager.BadCommandLineFile = files.FirstOrDefault(f => !string.IsNullOrEmpty(f) && !File.Exists(f));
            return MmcCmdLineOptionsManager.BadCommandLineFile == null;
        }

        /// <summary>
        /// The SQL server manager keeps the command line's SQL instances this computer lacks;
        /// the lists of available and missing names go to the root node's message.
        /// </summary>
        private static bool CommandLineSqlInstancesExist()
        {
            if (MmcCmdLineOptionsManager.SqlInstanceNames.Count == 0)
                return true;

            SqlServerManager sqlServerManager = new SqlServerManager();
            var instances = sqlServerManager.ServerInstances;
            MmcCmdLineOptionsManager.UnavalabeSqlInstanceNames.AddRange(instances.BadMMCCmdLineSQLServerInstances);
            MmcCmdLineOptionsManager.AvailableSqlInstanceNames.AddRange(instances.AllSQLServerInstances);
            return !instances.CmdLineInstanceNotFound;
        }
    }
}
