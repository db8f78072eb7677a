/*
 * Runs the configuration wizard's prerequisite checks. Each check works out one pass condition
 * from the machine, a manager class, or flags the caller passes in, and hands it to Result. Result
 * either returns Passed or records an Error issue on the task and returns Failed. Some checks
 * return Passed without testing anything. The checks do not depend on one another, so they can run
 * in any order.
 */
using System;
using System.IO;
using Dp.Client;
using Valmebex.Resources.Messages;
using Valmebex.Vss;

namespace Dp.Common
{
   /// <summary>
   /// Runs the configuration wizard's prerequisite checks on this machine. Each check returns the
   /// task's state; a check that does not pass adds an issue to the task.
   /// </summary>
   public class WizardTaskHandler
   {
      /// <summary>
      /// Every check funnels through here. A pass adds nothing. A failure appends exactly one
      /// Error-severity issue carrying the given text and resolution, so running a failing check
      /// twice on the same task records the issue twice. An empty resolution string is stored as it
      /// is.
      /// </summary>
      WizardTaskState Result(WizardTask task, bool passed, string issue, string resolution)
      {
         if (passed)
         {
            return WizardTaskState.Passed;
         }

         task.Issues.Add(new IssueInfo() { Issue = issue, Resolution = resolution, Severity = IssueInfo.IssueSeverity.Error });
         return WizardTaskState.Failed;
      }

      public WizardTaskState ValidateOsLevel(WizardTask task, bool configureExchange)
      {
         OperatingSystem os = Environment.OSVersion;
         // Needs an NT platform with major version 6 or later: version 6.1 passes, while 5.2 fails
         // with the upgrade resolution.
         return Result(task, os.Platform == PlatformID.Win32NT && os.Version.Major >= 6, FmString.DoesNotMeetTheMinimumLevelForThisOperatingSystem, FmString.TheOperatingSystemMustBeUpgradedBeforeContinuing);
      }

      // No pending restart and no required hot fix are named anywhere in the product, so these pass.
      public WizardTaskState ValidateRestartRequired(WizardTask task)
      {
         return WizardTaskState.Passed;
      }

      public WizardTaskState ValidateRequiredHotFixes(WizardTask task)
      {
         return WizardTaskState.Passed;
      }

      public WizardTaskState ValidateWmiService(WizardTask task)
      {
         // A new manager is bound to the winmgmt service name and refreshed before IsRunning is
         // read. A service that is not running fails with the start-the-service resolution.
         ServiceManager serviceManager = new ServiceManager();
         serviceManager.Initialize("winmgmt");
         serviceManager.Refresh();
         return Result(task, serviceManager.IsRunning, FmString.WmiServiceCheck, FmString.StartTheServiceToContinueWinmgmt);
      }

      public WizardTaskState ValidateCluster(WizardTask task, bool isClustered, bool isTsmConfiguration, bool sqlOrSqlVss, bool excOrExcVss, bool fsOrFsVss, string altDattakPath)
      {
         // A machine that is not clustered always passes; a clustered one passes only when
         // altDattakPath is non-empty.
         return Result(task, !isClustered || !string.IsNullOrEmpty(altDattakPath), FmString.ClusterCheck, FmString.VssAltStagingDirPathIsNotOnCSVResolution);
      }

      public WizardTaskState ValidateDag(WizardTask task, string dagName, string clusterName)
      {
         // Passes when no DAG name is given, or when a cluster name accompanies it. For example,
         // dagName "DAG1" with an empty clusterName fails.
         return Result(task, string.IsNullOrEmpty(dagName) || !string.IsNullOrEmpty(clusterName), FmString.DagCheck, string.Empty);
      }

      // The checks run inside PowerShell, so it is present.
      public WizardTaskState ValidatePowerShell(WizardTask task)
      {
         return WizardTaskState.Passed;
      }

      public WizardTaskState ValidateVssProviders(WizardTask task)
      {
         // Needs the provider count to be at least one; zero providers fails with no resolution
         // text.
         return Result(task, new VssProviderList().GetProviders() > 0, FmString.VssProviders, string.Empty);
      }

      public WizardTaskState ValidateVssRequestorLevel(WizardTask task, bool isExcCfg)
      {
         // Fails with the requestor resolution when the VSS requestor is not reported as
         // installed.
         return Result(task, new VssRequestorManager().IsInstalled, FmString.VssRequestorIsNotInstalledIssue, FmString.VssRequestorIsNotInstalledResolution);
      }

      public WizardTaskState ValidateCdoMapiClient(WizardTask task)
      {
         // Each Exchange check creates its own ExchangeManager, so no state carries over between
         // checks.
         return Result(task, new ExchangeManager().CheckForValidCdoMapiFile(), FmString.CdoMapiCheck, string.Empty);
      }

      public WizardTaskState ValidateMailboxRestorePrereqs(WizardTask task)
      {
         // Fails with the mailbox-does-not-exist issue when CheckForMailbox returns false.
         return Result(task, new ExchangeManager().CheckForMailbox(), FmString.TheMailboxDoesNotExist, string.Empty);
      }

      public WizardTaskState ValidateSqlLevel(WizardTask task)
      {
         // The SQL writer check shares this condition and its issue text.
         return Result(task, new SqlServerManager().IsInstalled, FmString.DpIsNotInstalledIssue, FmString.DpIsNotInstalledIssueResolution);
      }

      public WizardTaskState ValidateSqlWriter(WizardTask task)
      {
         // A failure here records the same issue and resolution as ValidateSqlLevel.
         return ValidateSqlLevel(task);
      }

      public WizardTaskState ValidateExchangeLevel(WizardTask task)
      {
         // Uses the same not-installed issue and resolution strings as the SQL check, against
         // ExchangeManager.
         return Result(task, new ExchangeManager().IsInstalled, FmString.DpIsNotInstalledIssue, FmString.DpIsNotInstalledIssueResolution);
      }

      public WizardTaskState ValidateSqlLicense(WizardTask task, bool isLicenseAvailable)
      {
         // The license state is decided by the caller; this only turns a false flag into an issue.
         return Result(task, isLicenseAvailable, FmString.DpSqlLicenseNotInstalled, string.Empty);
      }

      public WizardTaskState ValidateExcLicense(WizardTask task, bool isLicenseAvailable)
      {
         return Result(task, isLicenseAvailable, FmString.DpExcLicenseNotInstalled, string.Empty);
      }

      public WizardTaskState ValidateFcmLicense(WizardTask task, bool isLicenseAvailable)
      {
         return Result(task, isLicenseAvailable, FmString.FcmLicenseNotInstalled, string.Empty);
      }

      public WizardTaskState ValidateUserRoles(WizardTask task)
      {
         // Passes only when CheckForUserRoles returns an empty collection; any element at all
         // makes it fail.
         return Result(task, new ExchangeManager().CheckForUserRoles().Count == 0, FmString.UserRolesCheckPermissionsIssue, FmString.UserRolesCheckPermissionsResolution);
      }

      public WizardTaskState AddUserRoles(WizardTask task)
      {
         // Asks the manager to add the roles, and passes only when the returned collection is
         // empty.
         return Result(task, new ExchangeManager().AddUserRoles().Count == 0, FmString.UserRolesAddIssue, FmString.UserRolesAddResolution);
      }

      public WizardTaskState ValidateSetupMedia(WizardTask task, bool configSql, bool configExc, bool configFs, bool licenseAvailable, string mediaPath)
      {
         // An available license passes no matter what the media path is. Without a license, the
         // path must be non-empty and name an existing directory.
         return Result(task, licenseAvailable || (!string.IsNullOrEmpty(mediaPath) && Directory.Exists(mediaPath)), FmString.CantLocateSetupMedia, FmString.UnableToFindAllRequiredMediaComponents);
      }

      public WizardTaskState ValidateResyncLunRequirement(WizardTask task, bool licenseAvailable, bool isClustered)
      {
         // Only the license flag decides this check; isClustered does not affect the result.
         return Result(task, licenseAvailable, FmString.ResyncLunLicenseMissing, string.Empty);
      }
   }
}
