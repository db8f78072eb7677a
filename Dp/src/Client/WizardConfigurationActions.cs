/*
 * Carries out the steps of a setup wizard for data-protection components. Each public step takes a
 * WizardTask, records the outcome in the task's State and Issues, and returns that state. Install
 * steps build a silent setup command, write it into a .cmd file through ExecuteScript, run it, and
 * turn any error output into an IssueInfo; the Provision methods then ask the component manager
 * again whether the install took. Configuration steps copy wizard inputs onto the shared DpCommon
 * field and then call one of its Configure methods, so whatever was set just before each call is
 * what that call sees. Service, password and credential steps rebuild client services with
 * dsmcutil scripts, clear stored node passwords from the registry and re-run command-line clients
 * with a fixed password. The install, service, password and scheduling steps set the task to
 * InProgress first, trace any exception, and turn a state still InProgress at the end into a final
 * one.
 */
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Dp.Common;
using System;
using System.ServiceProcess;
using System.Text;
using System.IO;
using Valmebex.Xml;
using Valmebex.Security;
using System.Threading;
using Valmebex.Scheduler;

namespace Dp.Client
{
    /// <summary>
    /// Step methods share the _dp object, so a wizard that runs several configuration steps on one
    /// instance carries values such as node names, server address, port and ForceNodeNameUpdate
    /// from one step into the next unless a later step sets them again.
    /// </summary>
    public class WizardConfigurationActions
    {
        /// <summary>
        /// Fixed password written in plain text into the generated update scripts: it is the
        /// /password value of dsmcutil updatepw and the -tsmp value of the tdpsqlc, tdpexcc and
        /// fcmcli queries run by the Update*Password methods.
        /// </summary>
        const string TemporaryNodePassword = "<temporary-node-password>";

        /// <summary>
        /// Shared configuration target. The Configure* methods assign properties on it and then
        /// call one of its Configure methods in the same call; ConfigureTsmServer also assigns its
        /// server address and port. Values assigned here persist for the life of this object.
        /// </summary>
        DpCommon _dp = new DpCommon();
        ServiceController _serviceController1 = new ServiceController();

        /// <summary>
        /// Installs or upgrades the DP SQL component and handles its license files. The task is
        /// skipped when the component is installed and the media holds no different version;
        /// copying a license from the media turns that skip into Passed. Otherwise the installer
        /// runs and a refreshed manager must confirm the install. A license path from the caller is
        /// copied last. Example: installed version equal to the media version, license on media but
        /// not installed: state goes Skipped, then Passed after the copy, and no installer runs.
        /// </summary>
        public WizardTaskState ProvisionDpSql(WizardTask t, string platform, string copyLicenseFilePath)
        {
            // Set before any work so that the check at the end can tell whether a later step
            // decided the outcome.
            t.State = WizardTaskState.InProgress;
            try
            {
                DpSqlServerManager m = new DpSqlServerManager();

                // Only an installed component can be skipped; when it is absent the state stays
                // InProgress and the installer runs below.
                if (m.IsInstalled)
                {
                    string versionOnMedia = m.VersionOnMediaString;

                    // An empty media version counts as nothing to install. The comparison is an
                    // exact string match, so any textual difference between the two versions
                    // leaves the state InProgress and leads to a reinstall.
                    if (string.IsNullOrEmpty(versionOnMedia) || versionOnMedia.Equals(m.Version))
                    {
                        t.State = WizardTaskState.Skipped;
                    }

                    // License handling has its own try, so a failed copy is traced without
                    // bypassing the install decision that follows.
                    try
                    {
                        OemLayer oemlayer = new OemLayer();

                        // File.Copy here does not overwrite, so the copy is attempted only when
                        // the license is reported as not installed; if the target still exists the
                        // exception is caught below and the state is left as it was.
                        if ((oemlayer.DpSqlLicenseOnMedia) && (!oemlayer.DpSqlLicenseInstalled))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "DP SQL License is on media and is not installed. Copying...");
                            File.Copy(Valmebex.Common.Files.DpSqlLicenseFileOnMedia, Valmebex.Common.Files.DpSqlLicenseFile);

                            // Existence of the copied file is only traced; it does not affect the
                            // task state.
                            var temp = File.Exists(Valmebex.Common.Files.DpSqlLicenseFile);
                            Tm.TraceInformation(Tm.TraceFm, string.Format("After Copying. DP SQL License file exists: {0}", temp.ToString()));

                            // Passed also blocks the installer below, so a version match with a
                            // fresh license copy finishes as Passed without running setup.
                            if (WizardTaskState.Skipped == t.State)
                            {
                                t.State = WizardTaskState.Passed;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }

                // At this point the state is InProgress, Skipped or Passed, so setup runs only for
                // InProgress: component absent, or installed with a different media version.
                if ((WizardTaskState.Skipped != t.State) && (WizardTaskState.Passed != t.State))
                {
                    InstallDpSql(t, platform);
                    // Refresh is called so that IsInstalled below is checked after the installer
                    // has run.
                    m.Refresh();

                    if (!m.IsInstalled)
                    {
                        // HandleInstallError marks the task Failed and adds a failure issue plus
                        // the provisioning log path, chosen by the task's Id2.
                        HandleInstallError(t);
                    }
                }

                // Runs whatever the state is, Skipped included. File.Copy does not overwrite, so
                // an existing license file makes it throw; the outer catch traces that and the
                // state is not changed.
                if (!String.IsNullOrEmpty(copyLicenseFilePath))
                {
                    File.Copy(copyLicenseFilePath, Valmebex.Common.Files.DpSqlLicenseFile);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced. A state still InProgress when one is thrown is
                // turned into Passed just below.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // A run that left the state InProgress (setup produced no error output and the install
            // was confirmed) ends as Passed.
            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Builds the silent install command for the DP SQL Client feature, writes it into
        /// provision_Sql.cmd in the provisioning folder and runs it. Error output from the script
        /// becomes an issue on the task and marks it Failed; an exception is traced and leaves the
        /// state to the caller, which checks IsInstalled itself.
        /// </summary>
        void InstallDpSql(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                // An empty folder or "." falls back to ComponentRoot. Path.GetDirectoryName takes
                // the parent of the configured folder, so for C:\A\B\TDPSql the INSTALLDIR passed
                // to setup is C:\A\B.
                if (!string.IsNullOrEmpty(Folders.DpSqlFolder) && !Folders.DpSqlFolder.Equals("."))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpSqlFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }
                string workingDir = Folders.FmSnapinProvisioningFolder;
                string logFilename = Valmebex.Common.Files.DpSqlProvisioningLogFile;

                // Base setup runs from the enu subfolder of the DP SQL media together with the
                // 1033.mst transform, while the language-pack methods use the UI language's folder
                // instead.
                string setupPath = Valmebex.Common.Folders.FmMediaFolderDpSql + "\\enu";

                // Installs only the Client feature; ConstructSilentInstallCommand clears the
                // builder before appending the command.
                ConstructSilentInstallCommand(myBuilder, baseInstallDir, "1033.mst", logFilename, "Client", setupPath);

                // Only SilentInstallCmd from this object is passed on below; it is the command
                // text that goes into the script.
                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.Sql;
                ci.CfgFilename = Valmebex.Common.Files.DpSqlCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpSqlOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                // The enum name of ApplicationType forms the script name, e.g. provision_Sql.cmd;
                // each run overwrites the previous script of the same name.
                string filename = string.Format("provision_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);
                // A non-null result means the script wrote text to its error stream; the script's
                // exit code is not consulted by ExecuteScript.
                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                // Text display is used because the issue holds raw error output from the script.
                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                // The task state is left unchanged on an exception; the calling Provision method
                // detects the failure through its IsInstalled check.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Language-pack counterpart of InstallDpSql: the same flow, but with the LanguageFiles
        /// feature, the transform and media folder of the current UI language, its own log file and
        /// the script name provisionLangPack_Sql.cmd. Unlike InstallDpSql, a configured folder of
        /// "." is not treated as unset here.
        /// </summary>
        void InstallDpSqlLanguagePack(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                if (!string.IsNullOrEmpty(Folders.DpSqlFolder))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpSqlFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }

                // The three-letter Windows name of the UI language selects both the media
                // subfolder and, through GetMsiTransform, the transform file.
                string lang = I18N.GetThreeLetterWindowsLanguageNameForUI();
                string transform = I18N.GetMsiTransform(lang);

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string setupPath = Valmebex.Common.Folders.FmMediaFolderDpSql + "\\" + lang;
                string logFilename = Valmebex.Common.Files.DpSqlLangPackProvisioningLogFile;

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, transform, logFilename, "LanguageFiles", setupPath);

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.Sql;
                ci.CfgFilename = Valmebex.Common.Files.DpSqlCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpSqlOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                // The language-pack script has its own name, so it does not replace
                // provision_Sql.cmd.
                string filename = string.Format("provisionLangPack_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);

                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Reports the recovery agent step. The state is decided from the VeRecoveryAgentManager
        /// check; exceptions are traced and leave the state as last set, with InProgress turned
        /// into Passed at the end.
        /// </summary>
        public WizardTaskState ProvisionRecoveryAgent(WizardTask t, string platform, string copyLicenseFilePath)
        {
            t.State = WizardTaskState.InProgress;
            try
            {
                VeRecoveryAgentManager m = new VeRecoveryAgentManager();

                if (m.IsInstalled)
                {
                    string versionOnMedia = m.VersionOnMediaString;
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    t.State = WizardTaskState.Skipped;
                }

                if ((WizardTaskState.Skipped != t.State))
                {
                    InstallRecoveryAgent(t, platform);
                    if (!m.IsInstalled)
                    {
                        HandleInstallError(t);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Builds and runs the silent install for the recovery agent. The command is formed inline
        /// rather than by ConstructSilentInstallCommand, so it carries no ADDLOCAL feature list and
        /// no transform, and setup is taken from the platform subfolder of recoveryagent on the
        /// media. Error output marks the task Failed.
        /// </summary>
        void InstallRecoveryAgent(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                // A configured DpVmwFolder other than "." wins and its parent folder is used.
                // Otherwise the platform string picks a fixed folder: exactly "x64" gives the
                // Program Files (x86) location, any other value the Program Files location. A null
                // platform throws here when the folder is unset, and the catch below traces it.
                if (!string.IsNullOrEmpty(Folders.DpVmwFolder) && !Folders.DpVmwFolder.Equals("."))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpVmwFolder);
                }
                else if (platform.Equals("x64"))
                {
                    baseInstallDir = "C:\\Program Files (x86)\\Taltavel\\TSM\\TDPVMware";
                }
                else
                {
                    baseInstallDir = "C:\\Program Files\\Taltavel\\TSM\\TDPVMware";
                }

                string workingDir = Folders.FmSnapinProvisioningFolder;

                string logFilename = Valmebex.Common.Files.DpVmWareProvisioningLogFile;

                // For platform x64, setup is looked for at
                // <media>\recoveryagent\x64\spinstall.exe.
                string setupPath = Valmebex.Common.Folders.FmMediaFolder + "\\recoveryagent\\" + platform;

                // For setup path S, directory D and log L this gives: "S\spinstall.exe" /s /v" /qn
                // INSTALLDIR=\"D\" REBOOT=ReallySuppress /l*v \"L\"". The inner quotes are
                // backslash-escaped so that D and L stay inside the single /v argument.
                myBuilder.AppendFormat("\"{0}\\spinstall.exe\" /s /v\" /qn INSTALLDIR=\\\"{1}\\\" REBOOT=ReallySuppress /l*v \\\"{2}\\\"\"", setupPath, baseInstallDir, logFilename);

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.RecoveryAgent;
                ci.CfgFilename = Valmebex.Common.Files.DpSqlCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpSqlOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                // The script name comes from the RecoveryAgent enum value, giving
                // provision_RecoveryAgent.cmd.
                string filename = string.Format("provision_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);
                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Language-pack install built through the same helpers as InstallDpSqlLanguagePack, with
        /// the same folder, media, log and script choices and the Sql application type.
        /// </summary>
        void InstallRecoveryAgentLanguagePack(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                if (!string.IsNullOrEmpty(Folders.DpSqlFolder))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpSqlFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }

                string lang = I18N.GetThreeLetterWindowsLanguageNameForUI();
                string transform = I18N.GetMsiTransform(lang);

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string setupPath = Valmebex.Common.Folders.FmMediaFolderDpSql + "\\" + lang;
                string logFilename = Valmebex.Common.Files.DpSqlLangPackProvisioningLogFile;

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, transform, logFilename, "LanguageFiles", setupPath);

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.Sql;
                ci.CfgFilename = Valmebex.Common.Files.DpSqlCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpSqlOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                string filename = string.Format("provisionLangPack_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);

                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Installs or upgrades the DP Exchange component under the same rules as ProvisionDpSql:
        /// skip when installed and the media version is empty or equal, turn that skip into Passed
        /// when a media license is copied, otherwise run setup and confirm with a refreshed
        /// manager, then copy a caller-supplied license. The media version is read from the
        /// tdpexcc.exe file on the media rather than from the manager.
        /// </summary>
        public WizardTaskState ProvisionDpExchange(WizardTask t, string platform, string copyLicenseFilePath)
        {
            // Set before any work so that the end check can tell whether a later step decided the
            // outcome.
            t.State = WizardTaskState.InProgress;
            try
            {
                DpExchangeManager m = new DpExchangeManager();

                if (m.IsInstalled)
                {
                    // GetDpExcVersionOnMedia reads the file version of tdpexcc.exe under the
                    // platform-specific layout of the Exchange media folder.
                    string versionOnMedia = GetDpExcVersionOnMedia();

                    if (string.IsNullOrEmpty(versionOnMedia) || versionOnMedia.Equals(m.Version))
                    {
                        t.State = WizardTaskState.Skipped;
                    }

                    try
                    {
                        OemLayer oemlayer = new OemLayer();

                        // As for SQL, the copy does not overwrite and runs only when the license
                        // is on the media and reported as not installed; a failure is traced and
                        // leaves the state alone.
                        if ((oemlayer.DpExchangeLicenseOnMedia) && (!oemlayer.DpExchangeLicenseInstalled))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "DP Exchange License is on media and is not installed. Copying...");
                            File.Copy(Valmebex.Common.Files.DpExchangeLicenseFileOnMedia, Valmebex.Common.Files.DpExchangeLicenseFile);
                            
                            var temp = File.Exists(Valmebex.Common.Files.DpExchangeLicenseFile);
                            Tm.TraceInformation(Tm.TraceFm, string.Format("After Copying. DP Exchange License file exists: {0}", temp.ToString()));

                            if (WizardTaskState.Skipped == t.State)
                            {
                                t.State = WizardTaskState.Passed;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }

                // Runs setup only for InProgress; a Skipped or Passed state from the version and
                // license checks leaves the installed component untouched.
                if ((WizardTaskState.Skipped != t.State) && (WizardTaskState.Passed != t.State))
                {
                    InstallDpExchange(t, platform);
                    m.Refresh();

                    if (!m.IsInstalled)
                    {
                        HandleInstallError(t);
                    }
                }

                // Copied whatever the state; an existing target file makes File.Copy throw and the
                // outer catch traces it.
                if (!String.IsNullOrEmpty(copyLicenseFilePath))
                {
                    File.Copy(copyLicenseFilePath, Valmebex.Common.Files.DpExchangeLicenseFile);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Exchange counterpart of InstallDpSql: Client feature, 1033.mst transform, enu media
        /// folder, Exchange config and option files, and the script provision_Exchange.cmd.
        /// </summary>
        void InstallDpExchange(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                // An empty folder or "." falls back to ComponentRoot; otherwise the parent of the
                // configured Exchange folder becomes INSTALLDIR.
                if (!string.IsNullOrEmpty(Folders.DpExchangeFolder) && !Folders.DpExchangeFolder.Equals("."))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpExchangeFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string logFilename = Valmebex.Common.Files.DpExcProvisioningLogFile;

                string setupPath = Valmebex.Common.Folders.FmMediaFolderDpExchange + "\\enu";

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, "1033.mst", logFilename, "Client", setupPath);

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.Exchange;
                ci.CfgFilename = Valmebex.Common.Files.DpExchangeCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpExchangeOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                string filename = string.Format("provision_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);
                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Exchange language pack: LanguageFiles feature with the UI language's media folder and
        /// transform, its own log file and the script provisionLangPack_Exchange.cmd. A configured
        /// folder of "." is not filtered out here.
        /// </summary>
        void InstallDpExchangeLanguagePack(WizardTask t, string platform)
        {
            try
            {
                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                if (!string.IsNullOrEmpty(Folders.DpExchangeFolder))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.DpExchangeFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }

                string lang = I18N.GetThreeLetterWindowsLanguageNameForUI();
                string transform = I18N.GetMsiTransform(lang);

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string logFilename = Valmebex.Common.Files.DpExcLangPackProvisioningLogFile;

                string setupPath = Valmebex.Common.Folders.FmMediaFolderDpExchange + "\\" + lang;

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, transform, logFilename, "LanguageFiles", setupPath);

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.Exchange;
                ci.CfgFilename = Valmebex.Common.Files.DpExchangeCfgFile;
                ci.OptFilename = Valmebex.Common.Files.DpExchangeOptFile;
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                string filename = string.Format("provisionLangPack_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);

                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Installs or upgrades the VSS requestor. The step skips only when the requestor is
        /// installed and the version of dsmc.exe on the media is empty or equal to the installed
        /// version; there is no license step. Otherwise InstallVssRequestor runs, and a refreshed
        /// manager must report the component installed, else HandleInstallError adds the
        /// provisioning log to the task.
        /// </summary>
        public WizardTaskState ProvisionVssRequestor(WizardTask t, string platform)
        {
            t.State = WizardTaskState.InProgress;
            try
            {
                VssRequestorManager m = new VssRequestorManager();

                if (m.IsInstalled)
                {
                    // Read from dsmc.exe in the platform-specific layout of the requestor media;
                    // an exact string comparison follows.
                    string versionOnMedia = GetVssRequestorVersionOnMedia();

                    if (string.IsNullOrEmpty(versionOnMedia) || versionOnMedia.Equals(m.Version))
                    {
                        t.State = WizardTaskState.Skipped;
                    }
                }

                if ((WizardTaskState.Skipped != t.State))
                {
                    InstallVssRequestor(t, platform);
                    m.Refresh();

                    if (!m.IsInstalled)
                    {
                        HandleInstallError(t);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Stops the client acceptor service, then runs requestor setup with a feature list that
        /// keeps optional features already present on the machine. The script is
        /// provision_VssRequestor.cmd, and error output marks the task Failed.
        /// </summary>
        void InstallVssRequestor(WizardTask t, string platform)
        {
            try
            {
                // The service handled by ServiceManagerCAD is stopped before setup runs; the
                // result of Stop does not decide whether setup runs.
                ServiceManagerCAD m = new ServiceManagerCAD(null);
                m.Stop();

                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                // An empty folder or "." falls back to ComponentRoot; otherwise INSTALLDIR is the
                // parent of the BA client folder, and installDir below adds baclient back to build
                // the option file path.
                if (!string.IsNullOrEmpty(Folders.BAClientFolder) && !Folders.BAClientFolder.Equals("."))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.BAClientFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }
                string installDir = Valmebex.Common.Files.PathCombine(baseInstallDir, "baclient");

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string logFilename = Valmebex.Common.Files.VssProvisioningLogFile;

                string setupPath = Valmebex.Common.Folders.FmMediaFolderVssRequestor + "\\enu";

                // The two base features are always requested; ApiSdk is added when the registry
                // path resolves to a non-empty folder and LVSA when RegistryUtils reports it
                // installed. Example: both present gives
                // ADDLOCAL="Client,AdministrativeCmd,ApiSdk,LVSA"; neither gives
                // "Client,AdministrativeCmd".
                string feature = "Client,AdministrativeCmd";
                var registryFolder = Folders.GetPath("hkey_local_machine\\software\\ibm\\adsm\\currentversion\\apisdk");
                if (!string.IsNullOrEmpty(registryFolder))
                {
                    feature += ",ApiSdk";
                }
                var lvsaIsInstalled = RegistryUtils.LvsaIsInstalled();
                if (lvsaIsInstalled)
                {
                    feature += ",LVSA";
                }

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, "1033.mst", logFilename, feature, setupPath);

                // Supplies ClientOptFilename, the option file name placed under <base>\baclient.
                Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.VssRequestor;
                ci.OptFilename = Valmebex.Common.Files.PathCombine(
                    installDir, c.Settings.ClientOptFilename);
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                string filename = string.Format("provision_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);
                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Language-pack install for the requestor: stops the client acceptor service as
        /// InstallVssRequestor does, then installs the LanguageFiles feature from the UI-language
        /// media folder with that language's transform, using the script
        /// provisionLangPack_VssRequestor.cmd. A folder value of "." is not filtered here.
        /// </summary>
        void InstallVssRequestorLanguagePack(WizardTask t, string platform)
        {
            try
            {
                ServiceManagerCAD m = new ServiceManagerCAD(null);
                m.Stop();

                StringBuilder myBuilder = new StringBuilder();
                string baseInstallDir = null;

                if (!string.IsNullOrEmpty(Folders.BAClientFolder))
                {
                    baseInstallDir = Path.GetDirectoryName(Folders.BAClientFolder);
                }
                else
                {
                    baseInstallDir = Valmebex.Common.Folders.ComponentRoot;

                }
                string installDir = Valmebex.Common.Files.PathCombine(baseInstallDir, "baclient");

                string lang = I18N.GetThreeLetterWindowsLanguageNameForUI();
                string transform = I18N.GetMsiTransform(lang);

                string workingDir = Folders.FmSnapinProvisioningFolder;
                string logFilename = Valmebex.Common.Files.VssLangPackProvisioningLogFile;

                string setupPath = Valmebex.Common.Folders.FmMediaFolderVssRequestor + "\\" + lang;

                ConstructSilentInstallCommand(myBuilder, baseInstallDir, transform, logFilename, "LanguageFiles", setupPath);

                Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();

                CmdInfo ci = new CmdInfo();
                ci.ApplicationType = DpCommon.DpAppType.VssRequestor;
                ci.OptFilename = Valmebex.Common.Files.PathCombine(
                    installDir, c.Settings.ClientOptFilename);
                ci.SilentInstallCmd = myBuilder.ToString();
                ci.SilentUninstallCmd = "setup /s /x /v\" /qn\"";
                ci.WorkingDir = workingDir;

                var cmd = ci.SilentInstallCmd;
                string filename = string.Format("provisionLangPack_{0}.cmd", ci.ApplicationType);
                string scriptFile = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, filename);

                IssueInfo issue = ExecuteScript(cmd, scriptFile, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Stores the common Exchange node name on the shared _dp and asks it to configure the
        /// Exchange config file for the wizard type; the result is mapped to a task state. The
        /// state is not reset first, so an exception returns whatever state the task had on entry.
        /// </summary>
        public WizardTaskState ConfigureDpExchangeCfg(WizardTask t, string wizardType, string nodeNameCommon)
        {
            try
            {
                // Stored on _dp before ConfigureDpCfg, whose only arguments are the application
                // type and the wizard type.
                _dp.DpExcNodeNameCommon = nodeNameCommon;
                var configResult = _dp.ConfigureDpCfg(DpCommon.DpAppType.Exchange, wizardType);
                // GetTaskStateFromConfigResult maps None to Pending and any unlisted result to
                // Skipped.
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        public WizardTaskState ConfigureDpSqlCfg(WizardTask t, string wizardType, string alwaysOnNode, bool bNotConfigureSqlVSSRequestor)
        {
            try
            {
                // Null or whitespace-only input becomes an empty string, e.g. "  " is stored as
                // "". Both values stay on _dp for later calls on this object.
                _dp.AlwaysOnNodeName = !String.IsNullOrWhiteSpace(alwaysOnNode) ? alwaysOnNode : String.Empty;
                _dp.IsNotConfigureSqlVSSRequestor = bNotConfigureSqlVSSRequestor;
                var configResult = _dp.ConfigureDpCfg(DpCommon.DpAppType.Sql, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        public WizardTaskState ConfigureRecoveryAgentCfg(WizardTask t, string wizardType, string veBackupNode)
        {
            try
            {
                // Node name normalised as in the SQL method; configuration is requested for the
                // Sql application type.
                _dp.VeBackupNodeName = !String.IsNullOrWhiteSpace(veBackupNode) ? veBackupNode : String.Empty;
                Tm.TraceInformation(Tm.TraceFm, "Configure Recovery Agent VE BackupNode for SQL with VeBackupNode = {0}...",_dp.VeBackupNodeName);
                var configResult = _dp.ConfigureRecoveryAgentCfg(DpCommon.DpAppType.Sql, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        public WizardTaskState ConfigureRecoveryAgentCfgExc(WizardTask t, string wizardType, string veBackupNode, string VMCHost, string VMCUser, 
            string VMCPassword)
        {
            try
            {
                // Each blank input is stored as an empty string on _dp. The trace line shows the
                // password only as "empty" or "***", never its value.
                _dp.VeBackupNodeName = !String.IsNullOrWhiteSpace(veBackupNode) ? veBackupNode : String.Empty;
                _dp.VMCHost = !String.IsNullOrWhiteSpace(VMCHost) ? VMCHost : String.Empty;
                _dp.VMCUser = !String.IsNullOrWhiteSpace(VMCUser) ? VMCUser : String.Empty;
                _dp.VMCPassword = !String.IsNullOrWhiteSpace(VMCPassword) ? VMCPassword : String.Empty;
                Tm.TraceInformation(Tm.TraceFm, "Configure Recovery Agent for Exchange with '{0}' '{1}' '{2}' '{3}'...", 
                    _dp.VeBackupNodeName, _dp.VMCHost, _dp.VMCUser, string.IsNullOrEmpty(_dp.VMCPassword)? "empty" : "***");
                // Same recovery-agent configuration call as ConfigureRecoveryAgentCfg, but for the
                // Exchange application type and with the host, user and password set above.
                var configResult = _dp.ConfigureRecoveryAgentCfg(DpCommon.DpAppType.Exchange, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        public WizardTaskState ConfigureDpFsCfg(WizardTask t, string wizardType)
        {
            try
            {
                // No inputs are copied to _dp here, so the FileSystem configuration sees whatever
                // earlier calls on this object left there.
                var configResult = _dp.ConfigureDpCfg(DpCommon.DpAppType.FileSystem, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        /// <summary>
        /// Configures the requestor option file and is skipped when the requestor is not installed.
        /// Server address and port start from the stored app settings and are replaced by non-empty
        /// arguments: address "" with port "1500" keeps the stored address and uses port 1500. A
        /// non-empty node name is set with ForceNodeNameUpdate on; an empty one clears the name and
        /// turns the flag off, so each call resets the flag left by an earlier one.
        /// </summary>
        public WizardTaskState ConfigureVssRequestorOpt(WizardTask t, string wizardType, string nodeName, bool isClusterConfiguration, string vssAltStagingDir,
            string tsmServerAddress, string tsmServerPort)
        {
            try
            {
                VssRequestorManager vssmgr = new VssRequestorManager();

                if (!vssmgr.IsInstalled)
                {
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    AppSettingsXml appSettings = new AppSettingsXml();
                    // Loading the stored settings each time means an override passed to an earlier
                    // call does not carry into this one.
                    TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();
                    _dp.TsmServerAddress = tsmSettings.ServerAddress;
                    _dp.TsmServerPort = tsmSettings.ServerPort;
                    _dp.IsClusterConfiguration = isClusterConfiguration;
                    // Cluster flag and staging directory are copied as given, null or empty
                    // included.
                    _dp.VssAltStagingDir = vssAltStagingDir;

                    if (!String.IsNullOrEmpty(tsmServerAddress))
                    {
                        _dp.TsmServerAddress = tsmServerAddress;
                    }
                    if (!String.IsNullOrEmpty(tsmServerPort))
                    {
                        _dp.TsmServerPort = tsmServerPort;
                    }

                    if (!String.IsNullOrEmpty(nodeName))
                    {
                        _dp.VssNodeName = nodeName;
                        _dp.ForceNodeNameUpdate = true;
                    }
                    else
                    {
                        _dp.VssNodeName = null;
                        _dp.ForceNodeNameUpdate = false;
                    }

                    var configResult = _dp.ConfigureDpOpt(DpCommon.DpAppType.VssRequestor, wizardType);
                    t.State = GetTaskStateFromConfigResult(configResult);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        /// <summary>
        /// Same input handling as ConfigureVssRequestorOpt, without the installed check, targeting
        /// the Exchange node name and option file.
        /// </summary>
        public WizardTaskState ConfigureDpExchangeOpt(WizardTask t, string wizardType, string nodeName,
                                                      bool isClusterConfiguration, string vssAltStagingDir,
                                                      string tsmServerAddress, string tsmServerPort)
        {
            try
            {
                AppSettingsXml appSettings = new AppSettingsXml();
                TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();
                _dp.TsmServerAddress = tsmSettings.ServerAddress;
                _dp.TsmServerPort = tsmSettings.ServerPort;
                _dp.IsClusterConfiguration = isClusterConfiguration;
                _dp.VssAltStagingDir = vssAltStagingDir;

                if (!String.IsNullOrEmpty(tsmServerAddress))
                {
                    _dp.TsmServerAddress = tsmServerAddress;
                }
                if (!String.IsNullOrEmpty(tsmServerPort))
                {
                    _dp.TsmServerPort = tsmServerPort;
                }

                // Setting null in the else branch means a node name from an earlier call on this
                // object is not reused.
                if (!String.IsNullOrEmpty(nodeName))
                {
                    _dp.DpExcNodeName = nodeName;
                    _dp.ForceNodeNameUpdate = true;
                }
                else
                {
                    _dp.DpExcNodeName = null;
                    _dp.ForceNodeNameUpdate = false;
                }

                var configResult = _dp.ConfigureDpOpt(DpCommon.DpAppType.Exchange, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        /// <summary>
        /// File-system variant of the option setup; the node name goes to DpFsNodeName.
        /// </summary>
        public WizardTaskState ConfigureDpFsOpt(WizardTask t, string wizardType, string nodeName,
                                                bool isClusterConfiguration, string vssAltStagingDir,
                                                string tsmServerAddress, string tsmServerPort)
        {
            try
            {
                AppSettingsXml appSettings = new AppSettingsXml();
                TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();
                _dp.TsmServerAddress = tsmSettings.ServerAddress;
                _dp.TsmServerPort = tsmSettings.ServerPort;
                _dp.IsClusterConfiguration = isClusterConfiguration;
                _dp.VssAltStagingDir = vssAltStagingDir;

                if (!String.IsNullOrEmpty(tsmServerAddress))
                {
                    _dp.TsmServerAddress = tsmServerAddress;
                }
                if (!String.IsNullOrEmpty(tsmServerPort))
                {
                    _dp.TsmServerPort = tsmServerPort;
                }

                if (!String.IsNullOrEmpty(nodeName))
                {
                    _dp.DpFsNodeName = nodeName;
                    _dp.ForceNodeNameUpdate = true;
                }
                else
                {
                    _dp.DpFsNodeName = null;
                    _dp.ForceNodeNameUpdate = false;
                }

                var configResult = _dp.ConfigureDpOpt(DpCommon.DpAppType.FileSystem, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        /// <summary>
        /// SQL variant of the option setup; the node name goes to DpSqlNodeName and the call
        /// configures the Sql option file.
        /// </summary>
        public WizardTaskState ConfigureDpSqlOpt(WizardTask t, string wizardType, string nodeName,
                                                 bool isClusterConfiguration, string vssAltStagingDir,
                                                 string tsmServerAddress, string tsmServerPort)
        {
            try
            {
                AppSettingsXml appSettings = new AppSettingsXml();
                TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();
                _dp.TsmServerAddress = tsmSettings.ServerAddress;
                _dp.TsmServerPort = tsmSettings.ServerPort;
                _dp.IsClusterConfiguration = isClusterConfiguration;
                _dp.VssAltStagingDir = vssAltStagingDir;

                if (!String.IsNullOrEmpty(tsmServerAddress))
                {
                    _dp.TsmServerAddress = tsmServerAddress;
                }
                if (!String.IsNullOrEmpty(tsmServerPort))
                {
                    _dp.TsmServerPort = tsmServerPort;
                }

                if (!String.IsNullOrEmpty(nodeName))
                {
                    _dp.DpSqlNodeName = nodeName;
                    _dp.ForceNodeNameUpdate = true;
                }
                else
                {
                    _dp.DpSqlNodeName = null;
                    _dp.ForceNodeNameUpdate = false;
                }

                var configResult = _dp.ConfigureDpOpt(DpCommon.DpAppType.Sql, wizardType);
                t.State = GetTaskStateFromConfigResult(configResult);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return t.State;
        }

        /// <summary>
        /// Re-creates the client acceptor service; skipped when the requestor is not installed. An
        /// existing service is stopped, removed with dsmcutil and polled until it is gone; if
        /// stopping or removal fails, the task gets a could-not-remove issue. Otherwise a new CAD
        /// service is installed by installcad.cmd, keeping the scheduler name found in the registry
        /// parameters of the acceptor service.
        /// </summary>
        public WizardTaskState RegisterServiceCad(WizardTask t)
        {
            // Set before any work so that the end check can tell whether a later step decided the
            // outcome.
            t.State = WizardTaskState.InProgress;

            try
            {
                Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();

                VssRequestorManager m = new VssRequestorManager();
                if (!m.IsInstalled)
                {
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    ServiceManagerCAD sm = new ServiceManagerCAD(null);
                    // Starts true so that a machine without the service goes straight to the
                    // install branch.
                    bool result = true;

                    if (sm.IsInstalled)
                    {
                        // If Stop returns false, result stays false and the service is left in
                        // place with a Failed task.
                        result = sm.Stop();
                        if (result)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "trying to remove {0}", c.Settings.ClientAcceptorServiceName);
                            RemoveServiceByName(c.Settings.ClientAcceptorServiceName, "removecad.cmd");
                            // The return value of RemoveServiceByName is not used; the poll below
                            // decides success by whether the service is still installed.
                            result = false;

                            // Polls at most 30 times with a one-second pause after each check that
                            // still finds the service, about 30 seconds in all. Example: the
                            // service gone on the third check gives two pauses and result true.
                            for (int retry = 0; retry < 30 && !result; retry++)
                            {
                                sm.Refresh();
                                if (!sm.IsInstalled)
                                {
                                    result = true;
                                }
                                else
                                {
                                    Thread.Sleep(1000);
                                }
                            }

                            if (!result)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "failed to remove service");
                            }
                        }
                    }

                    if (!result)
                    {
                        string issue = string.Format(FmString.CouldNotRemoveService, c.Settings.ClientAcceptorServiceName);
                        string resolution = string.Format(FmString.StopTheServiceToContinue, c.Settings.ClientAcceptorServiceName);
                        t.State = WizardTaskState.Failed;
                        t.Issues.Add(new IssueInfo()
                        {
                            Issue = issue,
                            Resolution = resolution
                        });
                    }
                    else
                    {
                        string pathToCAD = null;
                        // The scheduler name is read from the value CadSchedName in the Parameters
                        // key of the acceptor service, i.e. ...\Services\<service
                        // name>\Parameters.
                        string rootPathCad = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";
                        string pathCad = Valmebex.Common.Files.PathCombine(rootPathCad, c.Settings.ClientAcceptorServiceName);
                        string cmdLineParm = "/cadschedname:";

                        pathCad += @"\Parameters";

                        object regKey = RegistryUtils.GetValueHelper(pathCad, "CadSchedName");
                        // A missing value, or one that is not a string, leaves pathToCAD null, and
                        // the /cadschedname option is then left out.
                        if (regKey != null)
                        {
                            pathToCAD = regKey as string;
                        }

                        // The node name from the requestor manager fills both /node and /password
                        // in the command below, because the format string repeats {1}.
                        string nodeName = m.NodeName;
                        // The option file and dsmcutil paths are quoted so folders with spaces
                        // stay single arguments.
                        string cadOptPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, c.Settings.ClientOptFilename));
                        string cmdUtilPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, "dsmcutil"));
                        // With node N, service S and no scheduler name the tail reads: install CAD
                        // /name:"S" /node:N /password:N /validate:no /autostart:yes /startnow:no
                        // /optfile:"<opt>" /clientdir:"<dir>" /httpport:<port>. A non-empty
                        // scheduler name appends /cadschedname: directly followed by the quoted
                        // name.
                        cmdUtilPath += string.Format(@" install CAD /name:{0} /node:{1} /password:{1} /validate:no /autostart:yes /startnow:no /optfile:{2} /clientdir:{3} /httpport:{4} {5}{6}",
                            StringUtils.Quoted(c.Settings.ClientAcceptorServiceName), nodeName, cadOptPath, StringUtils.Quoted(Folders.BAClientFolder), c.Settings.ClientAcceptorHttpPort,
                            string.IsNullOrWhiteSpace(pathToCAD) ? "" : cmdLineParm, string.IsNullOrWhiteSpace(pathToCAD) ? "" : StringUtils.Quoted(pathToCAD));

                        string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "installcad.cmd");
                        string workingDir = Folders.BAClientFolder;

                        // The service is installed with /startnow:no, so this step does not start
                        // it; error output from installcad.cmd marks the task Failed.
                        IssueInfo issue = ExecuteScript(cmdUtilPath, scriptName, workingDir);

                        if (issue != null)
                        {
                            t.Issues.Add(issue);
                            t.IssueType = IssueDisplayType.Text;
                            t.State = WizardTaskState.Failed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Removes a service with dsmcutil remove, trying up to 10 times with a one-second pause
        /// after each attempt that produced error output. Returns false if any attempt failed, even
        /// when a later one succeeded: fail, fail, succeed gives false after two pauses. Returns
        /// true when the first attempt had no error output, or when an exception occurred before
        /// any failed attempt.
        /// </summary>
        public bool RemoveServiceByName(string name, string scriptname = null)
        {
            bool ret = true;

            if (scriptname == null)
            {
                // Callers that pass no name share removeservice.cmd; RegisterServiceCad and
                // RegisterServiceAgent pass their own names so their scripts stay separate.
                scriptname = "removeservice.cmd";
            }

            try
            {
                string cmdUtilPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, "dsmcutil"));
                // The name is wrapped in quotes by StringUtils.Quoted before it goes on the
                // command line.
                cmdUtilPath += string.Format(@" remove /name:{0}", StringUtils.Quoted(name));

                // Each attempt rewrites the same script file in the provisioning folder.
                string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, scriptname);
                string workingDir = Folders.BAClientFolder;
                for (int retry = 0; retry < 10; retry++)
                {
                    IssueInfo issue = ExecuteScript(cmdUtilPath, scriptName, workingDir);
                    if (issue == null)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return ret;
        }

        /// <summary>
        /// Runs dsmcutil updatepw for the requestor's node with the fixed temporary password and
        /// the client option file. pushd and popd bracket the cd, so the script's starting
        /// directory is restored at its end. Error output marks the task Failed.
        /// </summary>
        public WizardTaskState UpdateCadPassword(WizardTask t)
        {
            t.State = WizardTaskState.InProgress;

            try
            {
                VssRequestorManager m = new VssRequestorManager();
                string nodeName = m.NodeName;
                Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();

                string cadOptPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, c.Settings.ClientOptFilename));

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("pushd .");
                // cd /d switches drive as well as folder, which matters when the BA client folder
                // is on a different drive from the current directory.
                builder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.BAClientFolder), Environment.NewLine);
                builder.AppendFormat("dsmcutil updatepw /node:{0} /password:{1} /optfile:{2}{3}",
                    nodeName, TemporaryNodePassword, cadOptPath, Environment.NewLine);
                builder.AppendLine("popd");

                string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "updatecad.cmd");
                string workingDir = Folders.BAClientFolder;

                IssueInfo issue = ExecuteScript(builder.ToString(), scriptName, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Re-runs a tdpsqlc query with the fixed password for the SQL node. When an AlwaysOn node
        /// name is given, the NODename option in the DP SQL option file is switched to it, the same
        /// script runs a second time, and the previous value is written back, so one step covers
        /// both nodes.
        /// </summary>
        public WizardTaskState UpdateDpSqlPassword(WizardTask t, string alwaysOnNode)
        {
            t.State = WizardTaskState.InProgress;

            try
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("pushd .");
                builder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.DpSqlFolder), Environment.NewLine);
                // tdpsqlc is started right after the cd into the DP SQL folder, so it is found
                // there.
                builder.AppendFormat("{0} query tsm -tsmp={1}{2}", "tdpsqlc.exe", TemporaryNodePassword, Environment.NewLine);
                builder.AppendLine("popd");

                string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "updateDpSql.cmd");
                string workingDir = Folders.DpSqlFolder;
                IssueInfo issue = ExecuteScript(builder.ToString(), scriptName, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }

                // Only a non-blank AlwaysOn name triggers the second run; null or "  " runs the
                // script once.
                if (!string.IsNullOrWhiteSpace(alwaysOnNode))
                {
                    // The current value is saved first so it can be restored after the second run.
                    string currentNodeName = DpCommon.GetOption(Valmebex.Common.Files.DpSqlOptFile, "NODename");

                    DpCommon.SetOption(Valmebex.Common.Files.DpSqlOptFile, "NODename", alwaysOnNode);

                    // Same script text, now run while the option file names the AlwaysOn node.
                    issue = ExecuteScript(builder.ToString(), scriptName, workingDir);
                    if (issue != null)
                    {
                        t.Issues.Add(issue);
                        t.IssueType = IssueDisplayType.Text;
                        t.State = WizardTaskState.Failed;
                    }

                    // Restored even when the second run reported errors, because that failure is
                    // only recorded on the task.
                    DpCommon.SetOption(Valmebex.Common.Files.DpSqlOptFile, "NODename", currentNodeName);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Exchange counterpart of the SQL update: runs tdpexcc query tsm with the fixed password
        /// from the Exchange folder through updateDpExc.cmd; error output marks the task Failed.
        /// </summary>
        public WizardTaskState UpdateDpExcPassword(WizardTask t)
        {
            t.State = WizardTaskState.InProgress;

            try
            {
                DpExchangeManager dpExchangeManager = new DpExchangeManager();
                string tsmNodeName = dpExchangeManager.NodeName;

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("pushd .");
                builder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.DpExchangeFolder), Environment.NewLine);
                builder.AppendFormat("{0} query tsm -tsmp={1}{2}", "tdpexcc.exe", TemporaryNodePassword, Environment.NewLine);
                builder.AppendLine("popd");

                string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "updateDpExc.cmd");
                string workingDir = Folders.DpExchangeFolder;

                IssueInfo issue = ExecuteScript(builder.ToString(), scriptName, workingDir);

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// File-system counterpart: runs fcmcli query backup with the fixed password from the
        /// snap-in folder, sending its log to a uniquely named file in the temp folder that is
        /// deleted once the script has run.
        /// </summary>
        public WizardTaskState UpdateFsPassword(WizardTask t)
        {
            t.State = WizardTaskState.InProgress;

            try
            {
                DpFsManager dpFsManager = new DpFsManager();
                string tsmNodeName = dpFsManager.NodeName;

                string logFile = null;
                System.Guid g = System.Guid.NewGuid();
                // A new GUID gives each call its own log file name, e.g. <temp>\<guid>.log, so
                // repeated runs do not share a file.
                logFile = Path.GetTempPath() + g.ToString() + ".log";
                // The quoted form is used on the command line, and File.Delete receives the plain
                // path.
                string quotedLogFile = StringUtils.Quoted(logFile);

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("pushd .");
                builder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.FmSnapinFolder), Environment.NewLine);
                // The log file is passed quoted so a temp path with spaces stays one argument.
                builder.AppendFormat("{0} query backup -tsmp={1} -logfile={2}{3}", "fcmcli.exe", TemporaryNodePassword, quotedLogFile, Environment.NewLine);
                builder.AppendLine("popd");

                string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "updateFs.cmd");
                string workingDir = Folders.FmSnapinFolder;

                IssueInfo issue = ExecuteScript(builder.ToString(), scriptName, workingDir);

                if (logFile != null)
                {
                    // Deleted before the issue check; File.Delete does not throw when the file
                    // does not exist, so a run that wrote no log passes this line.
                    File.Delete(logFile);
                }

                if (issue != null)
                {
                    t.Issues.Add(issue);
                    t.IssueType = IssueDisplayType.Text;
                    t.State = WizardTaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (WizardTaskState.InProgress == t.State)
            {
                t.State = WizardTaskState.Passed;
            }

            return t.State;
        }

        /// <summary>
        /// Re-creates the client agent service the way RegisterServiceCad handles the acceptor:
        /// stop, remove with dsmcutil, poll up to 30 seconds, then install a REMOTE service with
        /// the acceptor service as partner. Unlike RegisterServiceCad, the InProgress-to-Passed
        /// step sits inside the try, so an exception thrown while the task is InProgress returns
        /// InProgress.
        /// </summary>
        public WizardTaskState RegisterServiceAgent(WizardTask t)
        {
            try
            {
                t.State = WizardTaskState.InProgress;

                Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();
                VssRequestorManager m = new VssRequestorManager();
                if (!m.IsInstalled)
                {
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    ServiceManagerAgent sm = new ServiceManagerAgent(null);
                    // True when no agent service exists, so installation goes ahead without a
                    // removal.
                    bool result = true;

                    if (sm.IsInstalled)
                    {
                        result = sm.Stop();
                        if (result)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "trying to remove {0}", c.Settings.ClientAgentServiceName);
                            RemoveServiceByName(c.Settings.ClientAgentServiceName, "removeagent.cmd");
                            result = false;

                            // Same 30-check, one-second poll as for the acceptor; result turns
                            // true as soon as the service is no longer installed.
                            for (int retry = 0; retry < 30 && !result; retry++)
                            {
                                sm.Refresh();
                                if (!sm.IsInstalled)
                                {
                                    result = true;
                                }
                                else
                                {
                                    Thread.Sleep(1000);
                                }
                            }

                            if (!result)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "failed to remove service");
                            }
                        }
                    }

                    if (!result)
                    {
                        string issue = string.Format(FmString.CouldNotRemoveService, c.Settings.ClientAgentServiceName);
                        string resolution = string.Format(FmString.StopTheServiceToContinue, c.Settings.ClientAgentServiceName);
                        t.State = WizardTaskState.Failed;
                        t.Issues.Add(new IssueInfo()
                        {
                            Issue = issue,
                            Resolution = resolution
                        });
                    }
                    else
                    {
                        string nodeName = m.NodeName;
                        string agentOptPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, c.Settings.ClientOptFilename));
                        string cmdUtilPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, "dsmcutil"));
                        // The node name again fills both /node and /password; /PartnerName gets
                        // the acceptor service name from the same settings.
                        cmdUtilPath += string.Format(@" install REMOTE /name:{0} /node:{1} /password:{1} /validate:no /PartnerName:{2} /startnow:no /optfile:{3} /clientdir:{4}",
                            StringUtils.Quoted(c.Settings.ClientAgentServiceName), nodeName, StringUtils.Quoted(c.Settings.ClientAcceptorServiceName), agentOptPath, StringUtils.Quoted(Folders.BAClientFolder));

                        string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "installagent.cmd");
                        string workingDir = Folders.BAClientFolder;

                        IssueInfo issue = ExecuteScript(cmdUtilPath, scriptName, workingDir);

                        if (issue != null)
                        {
                            t.Issues.Add(issue);
                            t.IssueType = IssueDisplayType.Text;
                            t.State = WizardTaskState.Failed;
                        }
                    }
                }

                if (WizardTaskState.InProgress == t.State)
                {
                    t.State = WizardTaskState.Passed;
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return t.State;

        }

        /// <summary>
        /// Restarts the client acceptor service when the requestor is installed, passing
        /// reRunInProgress to ReStart. Up to six attempts are made with a five-second pause after
        /// each failure, so up to 30 seconds of waiting; if none succeeds the task is Failed with a
        /// could-not-start issue.
        /// </summary>
        public WizardTaskState ConfigureServices(WizardTask t, bool reRunInProgress)
        {
            try
            {
                t.State = WizardTaskState.InProgress;

                ServiceManagerCAD m = new ServiceManagerCAD(null);

                VssRequestorManager v = new VssRequestorManager();
                if (!v.IsInstalled)
                {
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    bool bSuccess = false;
                    for (int retry = 0; retry < 6; retry++)
                    {
                        bSuccess = m.ReStart(reRunInProgress);

                        if (bSuccess) break;

                        Thread.Sleep(5000);
                        // The retry number is traced zero-based after the pause, so the first
                        // failure logs retry 0.
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Service configuration - retry {0}", retry));
                    }

                    if (!bSuccess)
                    {
                        Valmebex.Common.CustomConfiguration c = new Valmebex.Common.CustomConfiguration();

                        string resolution = string.Format(FmString.StartTheServiceToContinue, c.Settings.ClientAcceptorServiceName);
                        t.State = WizardTaskState.Failed;
                        t.Issues.Add(new IssueInfo()
                        {
                            Issue = FmString.CouldNotStartTheClientAcceptor,
                            Resolution = resolution
                        });
                    }
                }

                if (WizardTaskState.InProgress == t.State)
                {
                    t.State = WizardTaskState.Passed;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return t.State;
        }

        /// <summary>
        /// Creates daily 18:00 schedules that run ManagedCapacityHistory for each selected
        /// workload: sql, exchange and filesystem. Nothing is scheduled when the requestor is
        /// missing or the Windows "schedule" service is not running; both cases end Skipped.
        /// Otherwise the task becomes Passed; the outcome of CreateSchedule does not change the
        /// task state.
        /// </summary>
        public WizardTaskState ScheduleHistoricalCapacity(WizardTask t, bool sql, bool exchange, bool fs)
        {
            try
            {
                ScheduleManager sm = new ScheduleManager();
                // Reading Status throws when no service of this name exists; the catch traces it
                // before the state is set to InProgress, so the task returns the state it came in
                // with.
                ServiceController schedSvc = new ServiceController("schedule");
                bool schedSvcIsRunning = (ServiceControllerStatus.Running == schedSvc.Status);

                t.State = WizardTaskState.InProgress;

                VssRequestorManager v = new VssRequestorManager();
                if (!v.IsInstalled)
                {
                    t.State = WizardTaskState.Skipped;
                }
                else
                {
                    string command = null;
                    string description = null;
                    string action = null;
                    string newTaskName = null;
                    string newScheduleType = "Daily";
                    string newScheduleHourlyUnit = "Days";
                    string newMessage = null;
                    string newMsgRtnCode = null;
                    // Passed by ref to each CreateSchedule call; the other locals are reassigned
                    // for every workload.
                    string message = String.Empty;

                    if (!schedSvcIsRunning)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "The schedule service is not running. Historical managed capacity schedules will not be defined.");
                    }

                    if (schedSvcIsRunning)
                    {
                        if (sql)
                        {
                            StringBuilder myBuilder = new StringBuilder();
                            // Script layout: remember the directory, move to the snap-in folder,
                            // run ManagedCapacityHistory sql, copy a non-zero errorlevel into rc,
                            // restore the directory and exit with rc. rc is captured before popd
                            // so the exit code is the tool's, not popd's.
                            myBuilder.AppendFormat("pushd .{0}", Environment.NewLine);
                            myBuilder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.FmSnapinFolder), Environment.NewLine);
                            myBuilder.AppendFormat("set rc=0{0}", Environment.NewLine);
                            myBuilder.AppendLine();
                            // ManagedCapacityHistory is resolved from the snap-in folder the
                            // script has just changed to.
                            myBuilder.AppendFormat("{0} {1}{2}", "ManagedCapacityHistory", "sql", Environment.NewLine);
                            myBuilder.AppendLine("if %errorlevel% neq 0 set rc=%errorlevel%");
                            myBuilder.AppendLine();
                            myBuilder.AppendLine("popd");
                            myBuilder.AppendLine("exit %rc%");

                            action = FmString.UpdateManagedCapacityHistoryForSQL;
                            DateTime dtNow = DateTime.Now;
                            // Start is 18:00 on today's date whatever the current time: a call at
                            // 09:30 and one at 21:00 both give today at 18:00. The same value is
                            // passed as both start arguments.
                            DateTime dtNewStartTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 18, 00, 00);
                            command = myBuilder.ToString();

                            newTaskName = FmString.SamplesManagedCapacityForSQL;
                            description = "1";
                            // Set again for each workload, so every schedule gets Daily with unit
                            // Days and no message or return-code settings.
                            newScheduleType = "Daily";
                            newScheduleHourlyUnit = "Days";
                            newMessage = null;
                            newMsgRtnCode = null;

                            sm.CreateSchedule(ScheduleManager.ScheduleAction.Create,
                                              action,
                                              dtNewStartTime,
                                              dtNewStartTime,
                                              null,
                                              command,
                                              false,
                                              newTaskName,
                                              newScheduleType,
                                              description,
                                              newScheduleHourlyUnit,
                                              newMessage,
                                              newMsgRtnCode,
                                              false,
                                              null,
                                              null,
                                              ref message);
                        }
                    }

                    if (schedSvcIsRunning)
                    {
                        if (exchange)
                        {
                            StringBuilder myBuilder = new StringBuilder();
                            myBuilder.AppendFormat("pushd .{0}", Environment.NewLine);
                            myBuilder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.FmSnapinFolder), Environment.NewLine);
                            myBuilder.AppendFormat("set rc=0{0}", Environment.NewLine);
                            myBuilder.AppendLine();
                            // Same script as for SQL, with the exchange argument and the Exchange
                            // task name and action text.
                            myBuilder.AppendFormat("{0} {1}{2}", "ManagedCapacityHistory", "exchange", Environment.NewLine);
                            myBuilder.AppendLine("if %errorlevel% neq 0 set rc=%errorlevel%");
                            myBuilder.AppendLine();
                            myBuilder.AppendLine("popd");
                            myBuilder.AppendLine("exit %rc%");

                            action = FmString.UpdateManagedCapacityHistoryForExchange;
                            DateTime dtNow = DateTime.Now;
                            DateTime dtNewStartTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 18, 00, 00);
                            command = myBuilder.ToString();

                            newTaskName = FmString.SamplesManagedCapacityForExchange;
                            description = "1";
                            newScheduleType = "Daily";
                            newScheduleHourlyUnit = "Days";
                            newMessage = null;
                            newMsgRtnCode = null;

                            sm.CreateSchedule(ScheduleManager.ScheduleAction.Create,
                                              action,
                                              dtNewStartTime,
                                              dtNewStartTime,
                                              null,
                                              command,
                                              false,
                                              newTaskName,
                                              newScheduleType,
                                              description,
                                              newScheduleHourlyUnit,
                                              newMessage,
                                              newMsgRtnCode,
                                              false,
                                              null,
                                              null,
                                              ref message);
                        }
                    }

                    if (schedSvcIsRunning)
                    {
                        if (fs)
                        {
                            StringBuilder myBuilder = new StringBuilder();
                            myBuilder.AppendFormat("pushd .{0}", Environment.NewLine);
                            myBuilder.AppendFormat(@"cd /d {0}{1}", StringUtils.Quoted(Folders.FmSnapinFolder), Environment.NewLine);
                            myBuilder.AppendFormat("set rc=0{0}", Environment.NewLine);
                            myBuilder.AppendLine();
                            // filesystem argument with the file-system task name and action text;
                            // otherwise identical.
                            myBuilder.AppendFormat("{0} {1}{2}", "ManagedCapacityHistory", "filesystem", Environment.NewLine);
                            myBuilder.AppendLine("if %errorlevel% neq 0 set rc=%errorlevel%");
                            myBuilder.AppendLine();
                            myBuilder.AppendLine("popd");
                            myBuilder.AppendLine("exit %rc%");

                            action = FmString.UpdateManagedCapacityHistoryForFileSystem;
                            DateTime dtNow = DateTime.Now;
                            DateTime dtNewStartTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 18, 00, 00);
                            command = myBuilder.ToString();

                            newTaskName = FmString.SamplesManagedCapacityForFs;
                            description = "1";
                            newScheduleType = "Daily";
                            newScheduleHourlyUnit = "Days";
                            newMessage = null;
                            newMsgRtnCode = null;

                            sm.CreateSchedule(ScheduleManager.ScheduleAction.Create,
                                              action,
                                              dtNewStartTime,
                                              dtNewStartTime,
                                              null,
                                              command,
                                              false,
                                              newTaskName,
                                              newScheduleType,
                                              description,
                                              newScheduleHourlyUnit,
                                              newMessage,
                                              newMsgRtnCode,
                                              false,
                                              null,
                                              null,
                                              ref message);
                        }
                    }
                }

                if (WizardTaskState.InProgress == t.State)
                {
                    // Requestor installed but scheduler stopped ends as Skipped, since no schedule
                    // was created.
                    if (!schedSvcIsRunning)
                    {
                        t.State = WizardTaskState.Skipped;
                    }
                    else
                    {
                        t.State = WizardTaskState.Passed;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return t.State;
        }

        /// <summary>
        /// Creates the snap-in's working folders: managed capacity, provisioning, scheduler with
        /// its command and result subfolders, problem determination and filter file. ExecuteScript
        /// writes its scripts into the provisioning folder, so that folder must exist first.
        /// Directory.CreateDirectory also creates missing parents and does nothing for an existing
        /// folder. All calls share one try, so an exception on one folder stops the ones after it;
        /// it is traced, not thrown.
        /// </summary>
        public void EnsureSubFoldersExist()
        {
            try
            {
                // Create folders if it doesn't exist. 
                if (!System.IO.File.Exists(Folders.FmSnapinManagedCapacityFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinManagedCapacityFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinProvisioningFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinProvisioningFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinSchedulerFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinSchedulerFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinSchedulerCmdsFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinSchedulerCmdsFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinSchedulerResultsFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinSchedulerResultsFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinProblemDeterminationFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinProblemDeterminationFolder);
                }
                if (!System.IO.File.Exists(Folders.FmSnapinFilterFileFolder))
                {
                    Directory.CreateDirectory(Folders.FmSnapinFilterFileFolder);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private string GetDpExcVersionOnMedia()
        {
            // Only the exact platform string "x64" selects the Program Files 64 layout on the
            // media; anything else uses the Program Files layout.
            string dpExcRelativePath = StringUtils.GetPlatform().Equals("x64") ? "enu\\Program Files 64\\Taltavel\\TSM\\TDPExchange\\tdpexcc.exe" : "enu\\Program Files\\Taltavel\\TSM\\TDPExchange\\tdpexcc.exe";
            string dpExcInstaller = Valmebex.Common.Files.PathCombine(Folders.FmMediaFolderDpExchange, dpExcRelativePath);
            // ProvisionDpExchange compares this string to the installed version by exact equality;
            // an empty result makes it skip the install.
            return Valmebex.Common.Files.GetFcmComponentFileVersionString(dpExcInstaller);
        }

        private string GetVssRequestorVersionOnMedia()
        {
            // Same platform rule as for Exchange, pointing at dsmc.exe in the baclient folder of
            // the requestor media.
            string vssRequestorRelativePath = StringUtils.GetPlatform().Equals("x64") ? "enu\\Program Files 64\\Taltavel\\TSM\\baclient\\dsmc.exe" : "enu\\Program Files\\Taltavel\\TSM\\baclient\\dsmc.exe";
            string vssInstaller = Valmebex.Common.Files.PathCombine(Folders.FmMediaFolderVssRequestor, vssRequestorRelativePath);
            return Valmebex.Common.Files.GetFcmComponentFileVersionString(vssInstaller);
        }

        /// <summary>
        /// Replaces the builder's content with one silent-setup command. With setup path M, install
        /// dir D, features Client, transform 1033.mst and log L it holds: "M\spinstall.exe" /s
        /// /v"INSTALLDIR=\"D\" ADDLOCAL=\"Client\" TRANSFORM=1033.mst REBOOT=ReallySuppress /qn
        /// /l*v \"L\"". The transform is inserted without quotes, unlike the directory, features
        /// and log path. The default setup path "." gives .\spinstall.exe.
        /// </summary>
        void ConstructSilentInstallCommand(StringBuilder cmd, string installDir, string transform, string logFilename, string features, string setupPath = ".")
        {
            try
            {
                // Clearing first lets callers reuse a builder; the result holds only this command.
                if (cmd.Length > 0)
                {
                    cmd.Remove(0, cmd.Length);
                }

                cmd.AppendFormat("\"{0}\\spinstall.exe\" /s /v\"INSTALLDIR=\\\"{1}\\\" ADDLOCAL=\\\"{2}\\\" TRANSFORM={3} REBOOT=ReallySuppress /qn /l*v \\\"{4}\\\"\"",
                    setupPath, installDir, features, transform, logFilename);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Writes text into a .cmd file and runs it in workingDir. The file is created or
        /// overwritten in the ANSI code page, and its first line is chcp with that same code page,
        /// so cmd reads non-ASCII characters in paths as they were written. Returns null when the
        /// run leaves only whitespace on the error stream, otherwise an issue whose text is the
        /// error output. A write failure is traced, and the script runs only if a file exists at
        /// the path.
        /// </summary>
        IssueInfo ExecuteScript(string text, string fullPath, string workingDir)
        {
            IssueInfo rc = null;
            try
            {
                using (FileStream file = new FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(file, Encoding.Default))
                    {
                        string n = string.Format("chcp {0}", Encoding.Default.CodePage);
                        sw.WriteLine(n);
                        sw.WriteLine(text);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            if (System.IO.File.Exists(fullPath))
            {
                Valmebex.ProcessUtils.WinCommand cmd = new Valmebex.ProcessUtils.WinCommand();
                cmd.Cmd = fullPath;
                cmd.WorkingDir = workingDir;
                cmd.Execute();

                // Only error-stream text counts; the exit code is not examined here.
                if (cmd.Errors.Trim().Length > 0)
                {
                    rc = new IssueInfo()
                    {
                        Issue = cmd.Errors,
                        Resolution = FmString.PleaseProvideThisInformationToDevelopment
                    };
                }
            }

            return rc;
        }

        /// <summary>
        /// Maps the DpCommon result onto wizard states: Failed, Passed and Skipped map to
        /// themselves and None to Pending. Any other value falls through to the initial Skipped.
        /// </summary>
        WizardTaskState GetTaskStateFromConfigResult(DpCommon.ConfigResult cr)
        {
            WizardTaskState ts = WizardTaskState.Skipped;

            switch (cr)
            {
                case DpCommon.ConfigResult.Failed:
                    ts = WizardTaskState.Failed;
                    break;

                case DpCommon.ConfigResult.Passed:
                    ts = WizardTaskState.Passed;
                    break;

                case DpCommon.ConfigResult.Skipped:
                    ts = WizardTaskState.Skipped;
                    break;

                case DpCommon.ConfigResult.None:
                    ts = WizardTaskState.Pending;
                    break;
            }

            return ts;
        }

        /// <summary>
        /// Marks the task Failed and, for the three provisioning task ids it handles, adds an issue
        /// with the failure text and a second issue whose resolution is the provisioning log path.
        /// For any other Id2 the task is still set Failed but gets no issues.
        /// </summary>
        void HandleInstallError(WizardTask task)
        {
            try
            {
                string issue = string.Empty;
                string resolution = string.Empty;
                string logpath = string.Empty;
                switch (task.Id2)
                {
                    case TaskId2.ProvisionDpSql:
                        issue = FmString.ProvisionDpSqlFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.DpSqlProvisioningLogFile;
                        break;

                    case TaskId2.ProvisionDpExchange:
                        issue = FmString.ProvisionDpExchangeFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.DpExcProvisioningLogFile;
                        break;

                    case TaskId2.ProvisionVssRequestor:
                        issue = FmString.ProvisionVssRequestorFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.VssProvisioningLogFile;
                        break;
                }

                task.State = WizardTaskState.Failed;
                if (!string.IsNullOrEmpty(issue))
                {
                    task.Issues.Add(new IssueInfo()
                    {
                        Issue = issue,
                        Resolution = resolution
                    });
                }
                if (!string.IsNullOrEmpty(logpath))
                {
                    task.Issues.Add(new IssueInfo()
                    {
                        Issue = FmString.AvailableHere,
                        Resolution = logpath
                    });
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }

        /// <summary>
        /// Same as HandleInstallError, but with the language-pack failure texts and language-pack
        /// log files.
        /// </summary>
        void HandleInstallLangPackError(WizardTask task)
        {
            try
            {
                string issue = string.Empty;
                string resolution = string.Empty;
                string logpath = string.Empty;
                switch (task.Id2)
                {
                    case TaskId2.ProvisionDpSql:
                        issue = FmString.InstallLangPackForDpSqlFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.DpSqlLangPackProvisioningLogFile;
                        break;

                    case TaskId2.ProvisionDpExchange:
                        issue = FmString.InstallLangPackForDpExchangeFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.DpExcLangPackProvisioningLogFile;
                        break;

                    case TaskId2.ProvisionVssRequestor:
                        issue = FmString.InstallLangPackForVssRequestorFailed;
                        resolution = FmString.ReviewLogToDetermineCause;
                        logpath = Valmebex.Common.Files.VssLangPackProvisioningLogFile;
                        break;
                }

                task.State = WizardTaskState.Failed;
                if (!string.IsNullOrEmpty(issue))
                {
                    task.Issues.Add(new IssueInfo()
                    {
                        Issue = issue,
                        Resolution = resolution
                    });
                }
                if (!string.IsNullOrEmpty(logpath))
                {
                    task.Issues.Add(new IssueInfo()
                    {
                        Issue = FmString.AvailableHere,
                        Resolution = logpath
                    });
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }

        #region Offline Install Methods

        /// <summary>
        /// Removes a service with dsmcutil and returns the script's standard output, or null when
        /// the script file could not be written. Double quotes are stripped from the name before it
        /// is quoted, so the value cannot end the quoted /name argument early: ab"c becomes
        /// /name:"abc". A null name yields /name:"".
        /// </summary>
        public string RemoveBaService(string serviceName)
        {
            string ret = null;

            string safeServiceName = serviceName == null ? null : serviceName.Replace("\"", string.Empty);
            string cmdUtilPath = StringUtils.Quoted(Valmebex.Common.Files.PathCombine(Folders.BAClientFolder, "dsmcutil"));
            cmdUtilPath += string.Format(@" remove /name:""{0}""", safeServiceName);
            string scriptName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinProvisioningFolder, "removeService.cmd");
            string workingDir = Folders.BAClientFolder;

            ret = ExecuteScriptToString(cmdUtilPath, scriptName, workingDir);

            return ret;
        }

        /// <summary>
        /// Like ExecuteScript but without the chcp line, and it returns the standard output instead
        /// of building an issue from the error output.
        /// </summary>
        string ExecuteScriptToString(string text, string fullPath, string workingDir)
        {
            string rc = null;

            try
            {
                using (FileStream file = new FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(file, Encoding.Default))
                    {
                        sw.WriteLine(text);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            if (System.IO.File.Exists(fullPath))
            {
                Valmebex.ProcessUtils.WinCommand cmd = new Valmebex.ProcessUtils.WinCommand();
                cmd.Cmd = fullPath;
                cmd.WorkingDir = workingDir;
                cmd.Execute();
                rc = cmd.Output;
            }
            return rc;
        }

        /// <summary>
        /// Runs a server macro against the server stored in the app settings when the
        /// administrative client is installed; otherwise the task is Skipped. The outcome is Passed
        /// only for return code 0 with some output and no error text; error text, or any other
        /// result, gives Warnings with the command output in the issue. An empty macro leaves the
        /// state unchanged.
        /// </summary>
        public WizardTaskState ConfigureTsmServer(WizardTask t, string tsmMacro)
        {
            string tsmUpdateMacro = tsmMacro;

            VssRequestorManager v = new VssRequestorManager();
            if (!v.IsInstalledAdminClient)
            {
                t.State = WizardTaskState.Skipped;
            }
            else
            {
                if (!String.IsNullOrEmpty(tsmUpdateMacro))
                {
                    AppSettingsXml appSettings = new AppSettingsXml();
                    TsmSettingsXml tsmSettingsXml = appSettings.GetTsmSettings();
                    _dp.TsmServerAddress = tsmSettingsXml.ServerAddress;
                    _dp.TsmServerPort = tsmSettingsXml.ServerPort;
                    DataProtection s = new DataProtection();
                    // Credentials come from the stored settings: the Id and the Pa2 value after
                    // DataProtection.Unprotect. The same settings supply the address and port
                    // copied onto _dp above.
                    Tsm.Server.Instance s1 = new Tsm.Server.Instance(String.Empty, tsmSettingsXml.Id, s.Unprotect(tsmSettingsXml.Pa2), tsmSettingsXml.ServerAddress, tsmSettingsXml.ServerPort);
                    Tsm.Server.Command command = null;
                    // ExecuteTsmCommand creates the command object and hands it back through the
                    // ref parameter; Output, Errors and Text are read from it below.
                    int rc = ExecuteTsmCommand(s1, tsmUpdateMacro, ref command);

                    if (command.Errors.Trim().Length > 0)
                    {
                        t.State = WizardTaskState.Warnings;
                        t.IssueType = IssueDisplayType.Text;
                        t.Issues.Add(new IssueInfo()
                        {
                            Issue = string.Format(FmString.ConfigTSMWarning, Environment.NewLine, "TSM"),
                            Resolution = "\n" + command.Output
                        });
                    }
                    else
                        if (rc == 0 && command.Output.Trim().Length > 0)
                        {
                            t.State = WizardTaskState.Passed;
                        }
                        else
                        {
                            // Reached for a non-zero return code, or empty output without error
                            // text; the issue carries the output, which may be empty.
                            t.State = WizardTaskState.Warnings;
                            t.IssueType = IssueDisplayType.Text;
                            t.Issues.Add(new IssueInfo()
                            {
                                Issue = string.Format(FmString.ConfigTSMWarning, Environment.NewLine, "TSM"),
                                Resolution = "\n" + command.Output
                            });
                        }

                    {
                        // The command text is traced only after RemoveTsmPwdFromCmd has processed
                        // it; output, errors and return code are traced as they are.
                        string cleanCmd = StringUtils.RemoveTsmPwdFromCmd(command.Text);
                        Tm.TraceInformation(Tm.TraceFm, "server: {0}", s1.Name);
                        Tm.TraceInformation(Tm.TraceFm, "command: {0}", string.IsNullOrEmpty(cleanCmd) ? "None" : cleanCmd);
                        Tm.TraceInformation(Tm.TraceFm, "results: {0}", command.Output);
                        Tm.TraceInformation(Tm.TraceFm, "errors: {0}", command.Errors);
                        Tm.TraceInformation(Tm.TraceFm, "rc: {0}", rc);
                    }
                }
            }

            return t.State;
        }

        /// <summary>
        /// Clears stored node passwords and re-runs each selected client with the fixed password.
        /// The task starts Passed. When any workload is selected the requestor node is handled
        /// first through the CAD password update; then SQL with its AlwaysOn node, Exchange and
        /// file system follow, each only while the state is not Failed. Each update reuses the same
        /// task, so its issues collect in one list and a Failed result stops the later workloads.
        /// </summary>
        public WizardTaskState ConfigureNodeCredentials(WizardTask t, bool configureSql, bool configureExchange, bool configureFs,
            string tsmServerName, string nodeNameVss, string nodeNameAlwaysOn, string nodeNameSql, string nodeNameExc, string nodeNameFs)
        {
            string nodeName = null;
            t.State = WizardTaskState.Passed;

            // The requestor node is handled whenever at least one of the three flags is set.
            if (configureSql || configureExchange || configureFs)
            {
                nodeName = nodeNameVss;
                RemoveNodePwFromRegistry(tsmServerName, nodeName);

                // t2 keeps the state from before the update; a Passed update puts it back, and a
                // Failed one stays.
                WizardTaskState t2 = t.State;
                t.State = UpdateCadPassword(t);
                Tm.TraceInformation(Tm.TraceFm, "UpdatedCadAccount state: {0}", t.State);
                if (t.State == WizardTaskState.Passed)
                {
                    t.State = t2;
                }
            }

            if (t.State != WizardTaskState.Failed)
            {
                if (configureSql)
                {
                    nodeName = nodeNameAlwaysOn;
                    // The AlwaysOn and SQL node entries are cleared only for non-blank names, both
                    // before the single SQL update that covers both nodes.
                    if (!String.IsNullOrWhiteSpace(nodeName))
                    {
                        RemoveNodePwFromRegistry(tsmServerName, nodeName);
                    }
                    nodeName = nodeNameSql;
                    if (!String.IsNullOrWhiteSpace(nodeName))
                    {
                        RemoveNodePwFromRegistry(tsmServerName, nodeName);
                    }

                    if (t.State != WizardTaskState.Failed)
                    {
                        WizardTaskState t2 = t.State;
                        // UpdateDpSqlPassword gets the AlwaysOn name as well, because it swaps the
                        // option file's node name itself for its second run.
                        t.State = UpdateDpSqlPassword(t, nodeNameAlwaysOn);
                        Tm.TraceInformation(Tm.TraceFm, "UpdatedDpSqlAccount state: {0}", t.State);
                        if (t.State == WizardTaskState.Passed)
                        {
                            t.State = t2;
                        }
                    }
                }
            }

            if (t.State != WizardTaskState.Failed)
            {
                if (configureExchange)
                {
                    nodeName = nodeNameExc;
                    RemoveNodePwFromRegistry(tsmServerName, nodeName);

                    if (t.State != WizardTaskState.Failed)
                    {
                        WizardTaskState t2 = t.State;
                        t.State = UpdateDpExcPassword(t);
                        Tm.TraceInformation(Tm.TraceFm, "UpdatedDpExcAccount state: {0}", t.State);
                        if (t.State == WizardTaskState.Passed)
                        {
                            t.State = t2;
                        }
                    }
                }
            }

            if (t.State != WizardTaskState.Failed)
            {
                if (configureFs)
                {
                    nodeName = nodeNameFs;
                    RemoveNodePwFromRegistry(tsmServerName, nodeName);

                    if (t.State != WizardTaskState.Failed)
                    {
                        WizardTaskState t2 = t.State;
                        t.State = UpdateFsPassword(t);
                        Tm.TraceInformation(Tm.TraceFm, "UpdatedFsAccount state: {0}", t.State);
                        if (t.State == WizardTaskState.Passed)
                        {
                            t.State = t2;
                        }
                    }
                }
            }

            return t.State;
        }

        /// <summary>
        /// Deletes, under HKLM, the subkey named after the server beneath the Nodes\&lt;node&gt;
        /// key. An empty server name does nothing, and so does a node key that cannot be opened.
        /// The key is opened writable because DeleteSubKeyTree needs write access, and it is closed
        /// in finally. DeleteSubKeyTree throws when the server subkey is absent; the catch traces
        /// that.
        /// </summary>
        static void RemoveNodePwFromRegistry(string serverName, string nodeName)
        {
            Microsoft.Win32.RegistryKey nodeRegKey = null;
            try
            {
                if (!String.IsNullOrEmpty(serverName))
                {
                    string nodeKeyValuePath = string.Format(@"SOFTWARE\IBM\ADSM\CurrentVersion\Nodes\{0}", nodeName);
                    bool bWritable = true;
                    nodeRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(nodeKeyValuePath, bWritable);
                    if (nodeRegKey != null)
                    {
                        nodeRegKey.DeleteSubKeyTree(serverName);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                if (nodeRegKey != null)
                {
                    nodeRegKey.Close();
                }
            }
        }

        /// <summary>
        /// Creates a plain Command for the text and server, returns its Execute return code, and
        /// hands the command back through ref so the caller can read its output and errors.
        /// </summary>
        static int ExecuteTsmCommand(Tsm.Server.Instance tsmServer, string commandText, ref Tsm.Server.Command command)
        {
            command = new Tsm.Server.Command(Tsm.Server.Command.CommandType.Command, commandText, tsmServer);
            int rc = command.Execute();
            return rc;
        }

        #endregion
    }
}
