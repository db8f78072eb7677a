namespace Valmebex.Resources.Messages {
    using System;
    using System.CodeDom.Compiler;
    
    
    public partial class FmString {

        public static string SkipIntegrityCheckDefName {
            get {
                return ResourceManager.GetString("SkipIntegrityCheckDefName", resourceCulture);
            }
        }

        public static string SkipIntegrityCheckDescription {
            get {
                return ResourceManager.GetString("SkipIntegrityCheckDescription", resourceCulture);
            }
        }

        public static string Skipped {
            get {
                return ResourceManager.GetString("Skipped", resourceCulture);
            }
        }

        public static string SmartSelectDefName {
            get {
                return ResourceManager.GetString("SmartSelectDefName", resourceCulture);
            }
        }

        public static string SmartSelectOptDescription {
            get {
                return ResourceManager.GetString("SmartSelectOptDescription", resourceCulture);
            }
        }

        public static string SmtpSetting {
            get {
                return ResourceManager.GetString("SmtpSetting", resourceCulture);
            }
        }

        public static string SnapshotBackupCategory {
            get {
                return ResourceManager.GetString("SnapshotBackupCategory", resourceCulture);
            }
        }

        public static string SnapshotManagement {
            get {
                return ResourceManager.GetString("SnapshotManagement", resourceCulture);
            }
        }

        public static string SnapshotTests {
            get {
                return ResourceManager.GetString("SnapshotTests", resourceCulture);
            }
        }

        public static string SnapshotVolumeSelection {
            get {
                return ResourceManager.GetString("SnapshotVolumeSelection", resourceCulture);
            }
        }

        public static string SourceMailboxActionsGroup {
            get {
                return ResourceManager.GetString("SourceMailboxActionsGroup", resourceCulture);
            }
        }

        public static string SourceServerCategory {
            get {
                return ResourceManager.GetString("SourceServerCategory", resourceCulture);
            }
        }

        public static string SpacedUsed {
            get {
                return ResourceManager.GetString("SpacedUsed", resourceCulture);
            }
        }

        public static string SqlChecksumDefName {
            get {
                return ResourceManager.GetString("SqlChecksumDefName", resourceCulture);
            }
        }

        public static string SqlChecksumDescription {
            get {
                return ResourceManager.GetString("SqlChecksumDescription", resourceCulture);
            }
        }

        public static string SqlDbFileInfoNotAvailable {
            get {
                return ResourceManager.GetString("SqlDbFileInfoNotAvailable", resourceCulture);
            }
        }

        public static string SqlLogin {
            get {
                return ResourceManager.GetString("SqlLogin", resourceCulture);
            }
        }

        public static string SQLRESTOREPITONLYLOG {
            get {
                return ResourceManager.GetString("SQLRESTOREPITONLYLOG", resourceCulture);
            }
        }

        public static string SQLServer {
            get {
                return ResourceManager.GetString("SQLServer", resourceCulture);
            }
        }

        public static string SqlServerLogFile {
            get {
                return ResourceManager.GetString("SqlServerLogFile", resourceCulture);
            }
        }

        public static string SqlServerVersion {
            get {
                return ResourceManager.GetString("SqlServerVersion", resourceCulture);
            }
        }

        public static string SqlVssWriterCheck {
            get {
                return ResourceManager.GetString("SqlVssWriterCheck", resourceCulture);
            }
        }

        public static string SqlVssWriterNotStartedOrSetAutoStart {
            get {
                return ResourceManager.GetString("SqlVssWriterNotStartedOrSetAutoStart", resourceCulture);
            }
        }

        public static string StandardBackupItems {
            get {
                return ResourceManager.GetString("StandardBackupItems", resourceCulture);
            }
        }

        public static string StandbyOpt {
            get {
                return ResourceManager.GetString("StandbyOpt", resourceCulture);
            }
        }

        public static string StandbyOptDescription {
            get {
                return ResourceManager.GetString("StandbyOptDescription", resourceCulture);
            }
        }

        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }

        public static string StartDate {
            get {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }

        public static string Started {
            get {
                return ResourceManager.GetString("Started", resourceCulture);
            }
        }

        public static string StartPage {
            get {
                return ResourceManager.GetString("StartPage", resourceCulture);
            }
        }

        public static string StartPageDescription1 {
            get {
                return ResourceManager.GetString("StartPageDescription1", resourceCulture);
            }
        }

        public static string StartPageDescription2 {
            get {
                return ResourceManager.GetString("StartPageDescription2", resourceCulture);
            }
        }

        public static string StartTheSelectedWizard {
            get {
                return ResourceManager.GetString("StartTheSelectedWizard", resourceCulture);
            }
        }

        public static string StartTheServiceToContinue {
            get {
                return ResourceManager.GetString("StartTheServiceToContinue", resourceCulture);
            }
        }

        public static string StartTheServiceToContinueWinmgmt {
            get {
                return ResourceManager.GetString("StartTheServiceToContinueWinmgmt", resourceCulture);
            }
        }

        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }

        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }

        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        public static string StatusHideDetails {
            get {
                return ResourceManager.GetString("StatusHideDetails", resourceCulture);
            }
        }

        public static string StatusIndexOfTotal {
            get {
                return ResourceManager.GetString("StatusIndexOfTotal", resourceCulture);
            }
        }

        public static string StatusModeNavigate {
            get {
                return ResourceManager.GetString("StatusModeNavigate", resourceCulture);
            }
        }

        public static string StatusModeTrack {
            get {
                return ResourceManager.GetString("StatusModeTrack", resourceCulture);
            }
        }

        public static string StatusShowDetails {
            get {
                return ResourceManager.GetString("StatusShowDetails", resourceCulture);
            }
        }

        public static string StatusSummary {
            get {
                return ResourceManager.GetString("StatusSummary", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast180Days {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast180Days", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast24Hours {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast24Hours", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast30Days {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast30Days", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast60Days {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast60Days", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast7Days {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast7Days", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLast90Days {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLast90Days", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLastHour {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLastHour", resourceCulture);
            }
        }

        public static string StatusSummaryForTheLastYear {
            get {
                return ResourceManager.GetString("StatusSummaryForTheLastYear", resourceCulture);
            }
        }

        public static string StopTheServiceToContinue {
            get {
                return ResourceManager.GetString("StopTheServiceToContinue", resourceCulture);
            }
        }

        public static string StorageGroup {
            get {
                return ResourceManager.GetString("StorageGroup", resourceCulture);
            }
        }

        public static string StorwizeV7000 {
            get {
                return ResourceManager.GetString("StorwizeV7000", resourceCulture);
            }
        }

        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }

        public static string StripeNumberDescription {
            get {
                return ResourceManager.GetString("StripeNumberDescription", resourceCulture);
            }
        }

        public static string StripesDefName {
            get {
                return ResourceManager.GetString("StripesDefName", resourceCulture);
            }
        }

        public static string StripesOptDescription {
            get {
                return ResourceManager.GetString("StripesOptDescription", resourceCulture);
            }
        }

        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }

        public static string Succeeded {
            get {
                return ResourceManager.GetString("Succeeded", resourceCulture);
            }
        }

        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        public static string SuccessAudit {
            get {
                return ResourceManager.GetString("SuccessAudit", resourceCulture);
            }
        }

        public static string Successful {
            get {
                return ResourceManager.GetString("Successful", resourceCulture);
            }
        }

        public static string SuccessfulConnectionForServerName {
            get {
                return ResourceManager.GetString("SuccessfulConnectionForServerName", resourceCulture);
            }
        }

        public static string Summary {
            get {
                return ResourceManager.GetString("Summary", resourceCulture);
            }
        }

        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }

        public static string SupportRSSFeed {
            get {
                return ResourceManager.GetString("SupportRSSFeed", resourceCulture);
            }
        }

        public static string SVC {
            get {
                return ResourceManager.GetString("SVC", resourceCulture);
            }
        }

        public static string SystemAction {
            get {
                return ResourceManager.GetString("SystemAction", resourceCulture);
            }
        }

        public static string SystemInformation {
            get {
                return ResourceManager.GetString("SystemInformation", resourceCulture);
            }
        }

        public static string SystemState {
            get {
                return ResourceManager.GetString("SystemState", resourceCulture);
            }
        }

        public static string TabRestoreOnly {
            get {
                return ResourceManager.GetString("TabRestoreOnly", resourceCulture);
            }
        }

        public static string TailLogBackupNeedRemoveFromAAG {
            get {
                return ResourceManager.GetString("TailLogBackupNeedRemoveFromAAG", resourceCulture);
            }
        }

        public static string TailLogBackupNeedRemoveFromAAGCmdlet {
            get {
                return ResourceManager.GetString("TailLogBackupNeedRemoveFromAAGCmdlet", resourceCulture);
            }
        }

        public static string TailLogBackupReplicaNoSupport {
            get {
                return ResourceManager.GetString("TailLogBackupReplicaNoSupport", resourceCulture);
            }
        }

        public static string TapeCategory {
            get {
                return ResourceManager.GetString("TapeCategory", resourceCulture);
            }
        }

        public static string TaskCompletion {
            get {
                return ResourceManager.GetString("TaskCompletion", resourceCulture);
            }
        }

        public static string TaskCompletionResults {
            get {
                return ResourceManager.GetString("TaskCompletionResults", resourceCulture);
            }
        }

        public static string TaskName {
            get {
                return ResourceManager.GetString("TaskName", resourceCulture);
            }
        }

        public static string TaskSchedulerServiceIsNotRunning {
            get {
                return ResourceManager.GetString("TaskSchedulerServiceIsNotRunning", resourceCulture);
            }
        }

        public static string TaskToRun {
            get {
                return ResourceManager.GetString("TaskToRun", resourceCulture);
            }
        }

        public static string TB {
            get {
                return ResourceManager.GetString("TB", resourceCulture);
            }
        }

        public static string TDPAgentVesion {
            get {
                return ResourceManager.GetString("TDPAgentVesion", resourceCulture);
            }
        }

        public static string TestConnection {
            get {
                return ResourceManager.GetString("TestConnection", resourceCulture);
            }
        }

        public static string TestEMail {
            get {
                return ResourceManager.GetString("TestEMail", resourceCulture);
            }
        }

        public static string TestingNonPersistentSnapshot {
            get {
                return ResourceManager.GetString("TestingNonPersistentSnapshot", resourceCulture);
            }
        }

        public static string TestingPersistentSnapshot {
            get {
                return ResourceManager.GetString("TestingPersistentSnapshot", resourceCulture);
            }
        }

        public static string TestingResyncSnapshot {
            get {
                return ResourceManager.GetString("TestingResyncSnapshot", resourceCulture);
            }
        }

        public static string TestsVSSPersistentAndNonPersistentSnapshotsOnThisSystem {
            get {
                return ResourceManager.GetString("TestsVSSPersistentAndNonPersistentSnapshotsOnThisSystem", resourceCulture);
            }
        }

        public static string TestVssOnYourSystem {
            get {
                return ResourceManager.GetString("TestVssOnYourSystem", resourceCulture);
            }
        }

        public static string TextWasNotFound {
            get {
                return ResourceManager.GetString("TextWasNotFound", resourceCulture);
            }
        }

        public static string TheEmptyFolderMustResideOnNTFS {
            get {
                return ResourceManager.GetString("TheEmptyFolderMustResideOnNTFS", resourceCulture);
            }
        }

        public static string TheFileCouldNotBeRead {
            get {
                return ResourceManager.GetString("TheFileCouldNotBeRead", resourceCulture);
            }
        }

        public static string TheFileDoesNotExist {
            get {
                return ResourceManager.GetString("TheFileDoesNotExist", resourceCulture);
            }
        }

        public static string TheFolderDoesNotExist {
            get {
                return ResourceManager.GetString("TheFolderDoesNotExist", resourceCulture);
            }
        }

        public static string TheLicenseFileIsNotValid {
            get {
                return ResourceManager.GetString("TheLicenseFileIsNotValid", resourceCulture);
            }
        }

        public static string TheMacroHasBeenUpdatedSetBackToDefaultValues {
            get {
                return ResourceManager.GetString("TheMacroHasBeenUpdatedSetBackToDefaultValues", resourceCulture);
            }
        }

        public static string TheMailboxDoesNotExist {
            get {
                return ResourceManager.GetString("TheMailboxDoesNotExist", resourceCulture);
            }
        }

        public static string TheMaxCharactersAllowedIs {
            get {
                return ResourceManager.GetString("TheMaxCharactersAllowedIs", resourceCulture);
            }
        }

        public static string TheOperatingSystemMustBeUpgradedBeforeContinuing {
            get {
                return ResourceManager.GetString("TheOperatingSystemMustBeUpgradedBeforeContinuing", resourceCulture);
            }
        }

        public static string TheScheduleWasSuccessfullyChanged {
            get {
                return ResourceManager.GetString("TheScheduleWasSuccessfullyChanged", resourceCulture);
            }
        }

        public static string TheScheduleWasSuccessfullyDefined {
            get {
                return ResourceManager.GetString("TheScheduleWasSuccessfullyDefined", resourceCulture);
            }
        }

        public static string TheSpecifiedFolderIsNotEmpty {
            get {
                return ResourceManager.GetString("TheSpecifiedFolderIsNotEmpty", resourceCulture);
            }
        }

        public static string TheSqlServerLogFilePathIsNotAvailable {
            get {
                return ResourceManager.GetString("TheSqlServerLogFilePathIsNotAvailable", resourceCulture);
            }
        }

        public static string TheTaskWasStopped {
            get {
                return ResourceManager.GetString("TheTaskWasStopped", resourceCulture);
            }
        }

        public static string TheTsmPwdCouldNotBeUpdated {
            get {
                return ResourceManager.GetString("TheTsmPwdCouldNotBeUpdated", resourceCulture);
            }
        }

        public static string TheTsmPwdHasBeenUpdated {
            get {
                return ResourceManager.GetString("TheTsmPwdHasBeenUpdated", resourceCulture);
            }
        }

        public static string TheValueEnteredMustBeBetweenAndInclusive {
            get {
                return ResourceManager.GetString("TheValueEnteredMustBeBetweenAndInclusive", resourceCulture);
            }
        }

        public static string TheValueEnteredMustBeDivisibleBy {
            get {
                return ResourceManager.GetString("TheValueEnteredMustBeDivisibleBy", resourceCulture);
            }
        }

        public static string TheWMIServiceIsNotRunning {
            get {
                return ResourceManager.GetString("TheWMIServiceIsNotRunning", resourceCulture);
            }
        }

        public static string Third {
            get {
                return ResourceManager.GetString("Third", resourceCulture);
            }
        }

        public static string ThisChartShowsPercentOfDataCompressed {
            get {
                return ResourceManager.GetString("ThisChartShowsPercentOfDataCompressed", resourceCulture);
            }
        }

        public static string ThisChartShowsPercentOfDataDeduplicated {
            get {
                return ResourceManager.GetString("ThisChartShowsPercentOfDataDeduplicated", resourceCulture);
            }
        }

        public static string ThisChartShowsTheNumberOfTasksCompleted {
            get {
                return ResourceManager.GetString("ThisChartShowsTheNumberOfTasksCompleted", resourceCulture);
            }
        }

        public static string ThisChartShowsTheNumberOfTasksCompletedSuccessfully {
            get {
                return ResourceManager.GetString("ThisChartShowsTheNumberOfTasksCompletedSuccessfully", resourceCulture);
            }
        }

        public static string ThisChartShowsThePercentageOfDataBackedUpAndRestored {
            get {
                return ResourceManager.GetString("ThisChartShowsThePercentageOfDataBackedUpAndRestored", resourceCulture);
            }
        }

        public static string ThisChartTheShowsPercentageOfDataBackedUpAndRestored {
            get {
                return ResourceManager.GetString("ThisChartTheShowsPercentageOfDataBackedUpAndRestored", resourceCulture);
            }
        }

        public static string ThisChartTheShowsTheAmountOfDataBackedUp {
            get {
                return ResourceManager.GetString("ThisChartTheShowsTheAmountOfDataBackedUp", resourceCulture);
            }
        }

        public static string ThisChartTheShowsTheAmountOfDataRestored {
            get {
                return ResourceManager.GetString("ThisChartTheShowsTheAmountOfDataRestored", resourceCulture);
            }
        }

        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }

        public static string TimePortionOfPitRestoreDescription {
            get {
                return ResourceManager.GetString("TimePortionOfPitRestoreDescription", resourceCulture);
            }
        }

        public static string TimeStamp {
            get {
                return ResourceManager.GetString("TimeStamp", resourceCulture);
            }
        }

        public static string Tip01 {
            get {
                return ResourceManager.GetString("Tip01", resourceCulture);
            }
        }

        public static string Tip02 {
            get {
                return ResourceManager.GetString("Tip02", resourceCulture);
            }
        }

        public static string Tip03 {
            get {
                return ResourceManager.GetString("Tip03", resourceCulture);
            }
        }

        public static string Tip04 {
            get {
                return ResourceManager.GetString("Tip04", resourceCulture);
            }
        }

        public static string Tip05 {
            get {
                return ResourceManager.GetString("Tip05", resourceCulture);
            }
        }

        public static string Tip06 {
            get {
                return ResourceManager.GetString("Tip06", resourceCulture);
            }
        }

        public static string Tip07 {
            get {
                return ResourceManager.GetString("Tip07", resourceCulture);
            }
        }

        public static string Tip08 {
            get {
                return ResourceManager.GetString("Tip08", resourceCulture);
            }
        }

        public static string Tip09 {
            get {
                return ResourceManager.GetString("Tip09", resourceCulture);
            }
        }

        public static string Tip10 {
            get {
                return ResourceManager.GetString("Tip10", resourceCulture);
            }
        }

        public static string Tip11 {
            get {
                return ResourceManager.GetString("Tip11", resourceCulture);
            }
        }

        public static string Tip12 {
            get {
                return ResourceManager.GetString("Tip12", resourceCulture);
            }
        }

        public static string Tip13 {
            get {
                return ResourceManager.GetString("Tip13", resourceCulture);
            }
        }

        public static string Tip14 {
            get {
                return ResourceManager.GetString("Tip14", resourceCulture);
            }
        }

        public static string Tip15 {
            get {
                return ResourceManager.GetString("Tip15", resourceCulture);
            }
        }

        public static string Tip16 {
            get {
                return ResourceManager.GetString("Tip16", resourceCulture);
            }
        }

        public static string Tip17 {
            get {
                return ResourceManager.GetString("Tip17", resourceCulture);
            }
        }

        public static string Tips {
            get {
                return ResourceManager.GetString("Tips", resourceCulture);
            }
        }

        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        public static string TaltavelDataProtection {
            get {
                return ResourceManager.GetString("TaltavelDataProtection", resourceCulture);
            }
        }

        public static string TaltavelStorageManager {
            get {
                return ResourceManager.GetString("TaltavelStorageManager", resourceCulture);
            }
        }

        public static string TaltavelStorageManagerOnlineInformation {
            get {
                return ResourceManager.GetString("TaltavelStorageManagerOnlineInformation", resourceCulture);
            }
        }

        public static string TaltavelSuppport {
            get {
                return ResourceManager.GetString("TaltavelSuppport", resourceCulture);
            }
        }

        public static string ToResolve {
            get {
                return ResourceManager.GetString("ToResolve", resourceCulture);
            }
        }

        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }

        public static string TotalBytes {
            get {
                return ResourceManager.GetString("TotalBytes", resourceCulture);
            }
        }

        public static string TotalBytesTransfered {
            get {
                return ResourceManager.GetString("TotalBytesTransfered", resourceCulture);
            }
        }

        public static string TotalMailboxesRequestedForRestore {
            get {
                return ResourceManager.GetString("TotalMailboxesRequestedForRestore", resourceCulture);
            }
        }

        public static string TotalMailboxesRestored {
            get {
                return ResourceManager.GetString("TotalMailboxesRestored", resourceCulture);
            }
        }

        public static string TotalManagedCapacity {
            get {
                return ResourceManager.GetString("TotalManagedCapacity", resourceCulture);
            }
        }

        public static string TraceAndLogFiles {
            get {
                return ResourceManager.GetString("TraceAndLogFiles", resourceCulture);
            }
        }

        public static string TreeNodeNeedsComputer {
            get {
                return ResourceManager.GetString("TreeNodeNeedsComputer", resourceCulture);
            }
        }

        public static string TreeNodeOnlyAllowedOnce {
            get {
                return ResourceManager.GetString("TreeNodeOnlyAllowedOnce", resourceCulture);
            }
        }

        public static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }

        public static string TruncateDefName {
            get {
                return ResourceManager.GetString("TruncateDefName", resourceCulture);
            }
        }

        public static string TruncateLogDescription {
            get {
                return ResourceManager.GetString("TruncateLogDescription", resourceCulture);
            }
        }

        public static string TrustedHostsInfo {
            get {
                return ResourceManager.GetString("TrustedHostsInfo", resourceCulture);
            }
        }

        public static string TSM {
            get {
                return ResourceManager.GetString("TSM", resourceCulture);
            }
        }

        public static string TsmAdminClientRequired {
            get {
                return ResourceManager.GetString("TsmAdminClientRequired", resourceCulture);
            }
        }

        public static string TsmChangePwdConfirmationFailed {
            get {
                return ResourceManager.GetString("TsmChangePwdConfirmationFailed", resourceCulture);
            }
        }

        public static string TsmCommand {
            get {
                return ResourceManager.GetString("TsmCommand", resourceCulture);
            }
        }

        public static string TSMConfiguration {
            get {
                return ResourceManager.GetString("TSMConfiguration", resourceCulture);
            }
        }

        public static string TsmConfigurationDescription {
            get {
                return ResourceManager.GetString("TsmConfigurationDescription", resourceCulture);
            }
        }

        public static string TsmConfigurationDescriptionPage4 {
            get {
                return ResourceManager.GetString("TsmConfigurationDescriptionPage4", resourceCulture);
            }
        }

        public static string TsmConfigurationWizardWindowTitle {
            get {
                return ResourceManager.GetString("TsmConfigurationWizardWindowTitle", resourceCulture);
            }
        }

        public static string TsmDataProtectionSelection {
            get {
                return ResourceManager.GetString("TsmDataProtectionSelection", resourceCulture);
            }
        }

        public static string TsmInformation {
            get {
                return ResourceManager.GetString("TsmInformation", resourceCulture);
            }
        }

        public static string TSMLocalBoth {
            get {
                return ResourceManager.GetString("TSMLocalBoth", resourceCulture);
            }
        }

        public static string TsmNodeNames {
            get {
                return ResourceManager.GetString("TsmNodeNames", resourceCulture);
            }
        }

        public static string TsmPassword {
            get {
                return ResourceManager.GetString("TsmPassword", resourceCulture);
            }
        }

        public static string TSMServer {
            get {
                return ResourceManager.GetString("TSMServer", resourceCulture);
            }
        }

        public static string TsmServerSettings {
            get {
                return ResourceManager.GetString("TsmServerSettings", resourceCulture);
            }
        }

        public static string TsmServerTypeMismatchForDpAndVssIssue {
            get {
                return ResourceManager.GetString("TsmServerTypeMismatchForDpAndVssIssue", resourceCulture);
            }
        }

        public static string TsmServerTypeMismatchForDpAndVssResolution {
            get {
                return ResourceManager.GetString("TsmServerTypeMismatchForDpAndVssResolution", resourceCulture);
            }
        }

        public static string TSMVM {
            get {
                return ResourceManager.GetString("TSMVM", resourceCulture);
            }
        }

        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }

        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }

        public static string TypeACommandHere {
            get {
                return ResourceManager.GetString("TypeACommandHere", resourceCulture);
            }
        }

        public static string TypeOfActivity {
            get {
                return ResourceManager.GetString("TypeOfActivity", resourceCulture);
            }
        }

        public static string TypeOfDataProtectionActivity {
            get {
                return ResourceManager.GetString("TypeOfDataProtectionActivity", resourceCulture);
            }
        }

        public static string UnableToConnectToUrl {
            get {
                return ResourceManager.GetString("UnableToConnectToUrl", resourceCulture);
            }
        }

        public static string UnableToFindAllRequiredMediaComponents {
            get {
                return ResourceManager.GetString("UnableToFindAllRequiredMediaComponents", resourceCulture);
            }
        }

        public static string UnableToOpen {
            get {
                return ResourceManager.GetString("UnableToOpen", resourceCulture);
            }
        }

        public static string UnableToOpenFile {
            get {
                return ResourceManager.GetString("UnableToOpenFile", resourceCulture);
            }
        }

        public static string UnableToPruneLogFile {
            get {
                return ResourceManager.GetString("UnableToPruneLogFile", resourceCulture);
            }
        }

        public static string UnableToRemoveService {
            get {
                return ResourceManager.GetString("UnableToRemoveService", resourceCulture);
            }
        }

        public static string UnableToRestartCad {
            get {
                return ResourceManager.GetString("UnableToRestartCad", resourceCulture);
            }
        }

        public static string UnableToSetAlwaysOnBackupPreferences {
            get {
                return ResourceManager.GetString("UnableToSetAlwaysOnBackupPreferences", resourceCulture);
            }
        }

        public static string Uncompressed {
            get {
                return ResourceManager.GetString("Uncompressed", resourceCulture);
            }
        }

        public static string UnderstandingDashboardInformation {
            get {
                return ResourceManager.GetString("UnderstandingDashboardInformation", resourceCulture);
            }
        }

        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }

        public static string UndofilenameDefName {
            get {
                return ResourceManager.GetString("UndofilenameDefName", resourceCulture);
            }
        }

        public static string UndofilenameOptDescription {
            get {
                return ResourceManager.GetString("UndofilenameOptDescription", resourceCulture);
            }
        }

        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        public static string UnmountBackup {
            get {
                return ResourceManager.GetString("UnmountBackup", resourceCulture);
            }
        }

        public static string Unmounting {
            get {
                return ResourceManager.GetString("Unmounting", resourceCulture);
            }
        }

        public static string UnSupported {
            get {
                return ResourceManager.GetString("UnSupported", resourceCulture);
            }
        }

        public static string UnsynchronizedDatabases {
            get {
                return ResourceManager.GetString("UnsynchronizedDatabases", resourceCulture);
            }
        }

        public static string UpdateManagedCapacityHistoryForExchange {
            get {
                return ResourceManager.GetString("UpdateManagedCapacityHistoryForExchange", resourceCulture);
            }
        }

        public static string UpdateManagedCapacityHistoryForFileSystem {
            get {
                return ResourceManager.GetString("UpdateManagedCapacityHistoryForFileSystem", resourceCulture);
            }
        }

        public static string UpdateManagedCapacityHistoryForSQL {
            get {
                return ResourceManager.GetString("UpdateManagedCapacityHistoryForSQL", resourceCulture);
            }
        }

        public static string UpdateTsmPwdDescription {
            get {
                return ResourceManager.GetString("UpdateTsmPwdDescription", resourceCulture);
            }
        }

        public static string UpgradeExchangeToASupportedLevel {
            get {
                return ResourceManager.GetString("UpgradeExchangeToASupportedLevel", resourceCulture);
            }
        }

        public static string UpgradeSQLServerToASupportedLevel {
            get {
                return ResourceManager.GetString("UpgradeSQLServerToASupportedLevel", resourceCulture);
            }
        }

        public static string UseExistingRDBDefName {
            get {
                return ResourceManager.GetString("UseExistingRDBDefName", resourceCulture);
            }
        }

        public static string UseExistingRDBDescription {
            get {
                return ResourceManager.GetString("UseExistingRDBDescription", resourceCulture);
            }
        }

        public static string UserRolesAddIssue {
            get {
                return ResourceManager.GetString("UserRolesAddIssue", resourceCulture);
            }
        }

        public static string UserRolesAddResolution {
            get {
                return ResourceManager.GetString("UserRolesAddResolution", resourceCulture);
            }
        }

        public static string UserRolesCheck {
            get {
                return ResourceManager.GetString("UserRolesCheck", resourceCulture);
            }
        }

        public static string UserRolesCheckPermissionsIssue {
            get {
                return ResourceManager.GetString("UserRolesCheckPermissionsIssue", resourceCulture);
            }
        }

        public static string UserRolesCheckPermissionsResolution {
            get {
                return ResourceManager.GetString("UserRolesCheckPermissionsResolution", resourceCulture);
            }
        }

        public static string UserRolesCheckPermissionsResolutionInfo {
            get {
                return ResourceManager.GetString("UserRolesCheckPermissionsResolutionInfo", resourceCulture);
            }
        }

        public static string UserRolesCheckPowershellPermissionsIssue {
            get {
                return ResourceManager.GetString("UserRolesCheckPowershellPermissionsIssue", resourceCulture);
            }
        }

        public static string UserRolesCheckPowershellPermissionsResolution {
            get {
                return ResourceManager.GetString("UserRolesCheckPowershellPermissionsResolution", resourceCulture);
            }
        }

        public static string UserRolesCheckPowershellPermissionsResolution2013 {
            get {
                return ResourceManager.GetString("UserRolesCheckPowershellPermissionsResolution2013", resourceCulture);
            }
        }

        public static string ValidDateTimeNeeded {
            get {
                return ResourceManager.GetString("ValidDateTimeNeeded", resourceCulture);
            }
        }

        public static string VeBackupNode {
            get {
                return ResourceManager.GetString("VeBackupNode", resourceCulture);
            }
        }

        public static string VEDatabases {
            get {
                return ResourceManager.GetString("VEDatabases", resourceCulture);
            }
        }

        public static string VerifyOnlyDefName {
            get {
                return ResourceManager.GetString("VerifyOnlyDefName", resourceCulture);
            }
        }
    }
}
