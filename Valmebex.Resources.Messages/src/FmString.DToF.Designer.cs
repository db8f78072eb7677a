namespace Valmebex.Resources.Messages {
    using System;
    
    
    public partial class FmString {
        public static string DAGNode {
            get {
                return ResourceManager.GetString("DAGNode", resourceCulture);
            }
        }
        
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        public static string DailyActivityReport {
            get {
                return ResourceManager.GetString("DailyActivityReport", resourceCulture);
            }
        }
        
        public static string DailyQuery {
            get {
                return ResourceManager.GetString("DailyQuery", resourceCulture);
            }
        }
        
        public static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        public static string DashboardTitle {
            get {
                return ResourceManager.GetString("DashboardTitle", resourceCulture);
            }
        }
        
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        public static string DatabaseCopyBackup {
            get {
                return ResourceManager.GetString("DatabaseCopyBackup", resourceCulture);
            }
        }
        
        public static string DatabaseName {
            get {
                return ResourceManager.GetString("DatabaseName", resourceCulture);
            }
        }
        
        public static string DataFile {
            get {
                return ResourceManager.GetString("DataFile", resourceCulture);
            }
        }
        
        public static string DataProtectionActivity {
            get {
                return ResourceManager.GetString("DataProtectionActivity", resourceCulture);
            }
        }
        
        public static string DataProtectionActivityReport {
            get {
                return ResourceManager.GetString("DataProtectionActivityReport", resourceCulture);
            }
        }
        
        public static string DataProtectionActivitySummary {
            get {
                return ResourceManager.GetString("DataProtectionActivitySummary", resourceCulture);
            }
        }
        
        public static string DataProtectionExchange {
            get {
                return ResourceManager.GetString("DataProtectionExchange", resourceCulture);
            }
        }
        
        public static string DataProtectionForExchange {
            get {
                return ResourceManager.GetString("DataProtectionForExchange", resourceCulture);
            }
        }
        
        public static string DataProtectionForExchangeServer {
            get {
                return ResourceManager.GetString("DataProtectionForExchangeServer", resourceCulture);
            }
        }
        
        public static string DataProtectionForSQL {
            get {
                return ResourceManager.GetString("DataProtectionForSQL", resourceCulture);
            }
        }
        
        public static string DataProtectionForSQLServerCommandLine {
            get {
                return ResourceManager.GetString("DataProtectionForSQLServerCommandLine", resourceCulture);
            }
        }
        
        public static string DataProtectionForSQLServerGUI {
            get {
                return ResourceManager.GetString("DataProtectionForSQLServerGUI", resourceCulture);
            }
        }
        
        public static string DataProtectionProperties {
            get {
                return ResourceManager.GetString("DataProtectionProperties", resourceCulture);
            }
        }
        
        public static string DataProtectionSelection {
            get {
                return ResourceManager.GetString("DataProtectionSelection", resourceCulture);
            }
        }
        
        public static string DataProtectionSql {
            get {
                return ResourceManager.GetString("DataProtectionSql", resourceCulture);
            }
        }
        
        public static string DataTransferActivity {
            get {
                return ResourceManager.GetString("DataTransferActivity", resourceCulture);
            }
        }
        
        public static string DataTransferActivityInGB {
            get {
                return ResourceManager.GetString("DataTransferActivityInGB", resourceCulture);
            }
        }
        
        public static string DataWorkload {
            get {
                return ResourceManager.GetString("DataWorkload", resourceCulture);
            }
        }
        
        public static string DataWorkloads {
            get {
                return ResourceManager.GetString("DataWorkloads", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DatePortionOfPitRestoreDescription {
            get {
                return ResourceManager.GetString("DatePortionOfPitRestoreDescription", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }

        public static string DbBackupToTsm {
            get {
                return ResourceManager.GetString("DbBackupToTsm", resourceCulture);
            }
        }
        
        public static string DbChangeDescription {
            get {
                return ResourceManager.GetString("DbChangeDescription", resourceCulture);
            }
        }
        
        public static string DbOwnerOnlyDefName {
            get {
                return ResourceManager.GetString("DbOwnerOnlyDefName", resourceCulture);
            }
        }
        
        public static string DBOwnerOnlyOptDescription {
            get {
                return ResourceManager.GetString("DBOwnerOnlyOptDescription", resourceCulture);
            }
        }
        
        public static string December {
            get {
                return ResourceManager.GetString("December", resourceCulture);
            }
        }
        
        public static string DedupData {
            get {
                return ResourceManager.GetString("DedupData", resourceCulture);
            }
        }
        
        public static string Deduplication {
            get {
                return ResourceManager.GetString("Deduplication", resourceCulture);
            }
        }
        
        public static string DedupRatio {
            get {
                return ResourceManager.GetString("DedupRatio", resourceCulture);
            }
        }
        
        public static string DefineTheScheduledTask {
            get {
                return ResourceManager.GetString("DefineTheScheduledTask", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteBackup {
            get {
                return ResourceManager.GetString("DeleteBackup", resourceCulture);
            }
        }
        
        public static string DeletedOrMoved {
            get {
                return ResourceManager.GetString("DeletedOrMoved", resourceCulture);
            }
        }
        
        public static string DeletedSelectedBackups {
            get {
                return ResourceManager.GetString("DeletedSelectedBackups", resourceCulture);
            }
        }
        
        public static string DeleteRDBFilesConfirm {
            get {
                return ResourceManager.GetString("DeleteRDBFilesConfirm", resourceCulture);
            }
        }
        
        public static string DeleteShortcut {
            get {
                return ResourceManager.GetString("DeleteShortcut", resourceCulture);
            }
        }
        
        public static string DeleteTheEntry {
            get {
                return ResourceManager.GetString("DeleteTheEntry", resourceCulture);
            }
        }
        
        public static string DeleteTheSchedule {
            get {
                return ResourceManager.GetString("DeleteTheSchedule", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DeselectExchangeSupportOrInstallOnSupportedPlatform {
            get {
                return ResourceManager.GetString("DeselectExchangeSupportOrInstallOnSupportedPlatform", resourceCulture);
            }
        }
        
        public static string DestinationMailboxActionsGroup {
            get {
                return ResourceManager.GetString("DestinationMailboxActionsGroup", resourceCulture);
            }
        }
        
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        public static string DetectingWorkloads {
            get {
                return ResourceManager.GetString("DetectingWorkloads", resourceCulture);
            }
        }
        
        public static string DeterminesTheTSMServerSettingsToUse {
            get {
                return ResourceManager.GetString("DeterminesTheTSMServerSettingsToUse", resourceCulture);
            }
        }
        
        public static string DeterminesTheVMServerSettingsToUse {
            get {
                return ResourceManager.GetString("DeterminesTheVMServerSettingsToUse", resourceCulture);
            }
        }
        
        public static string DetermineTheTSMNodeNamesToUse {
            get {
                return ResourceManager.GetString("DetermineTheTSMNodeNamesToUse", resourceCulture);
            }
        }
        
        public static string DiagBeginToolTip {
            get {
                return ResourceManager.GetString("DiagBeginToolTip", resourceCulture);
            }
        }
        
        public static string DiagCancelToolTip {
            get {
                return ResourceManager.GetString("DiagCancelToolTip", resourceCulture);
            }
        }
        
        public static string DiagCompleteToolTip {
            get {
                return ResourceManager.GetString("DiagCompleteToolTip", resourceCulture);
            }
        }
        
        public static string DiagCustomSettingsToolTip {
            get {
                return ResourceManager.GetString("DiagCustomSettingsToolTip", resourceCulture);
            }
        }
        
        public static string DiagCustomToolTip {
            get {
                return ResourceManager.GetString("DiagCustomToolTip", resourceCulture);
            }
        }
        
        public static string DiagEndToolTip {
            get {
                return ResourceManager.GetString("DiagEndToolTip", resourceCulture);
            }
        }
        
        public static string DiagMmcToolTipMmcOnly {
            get {
                return ResourceManager.GetString("DiagMmcToolTipMmcOnly", resourceCulture);
            }
        }
        
        public static string DiagNormalToolTip {
            get {
                return ResourceManager.GetString("DiagNormalToolTip", resourceCulture);
            }
        }
        
        public static string Diagnostics {
            get {
                return ResourceManager.GetString("Diagnostics", resourceCulture);
            }
        }
        
        public static string DiagnosticsReport {
            get {
                return ResourceManager.GetString("DiagnosticsReport", resourceCulture);
            }
        }
        
        public static string DifferentialBackup {
            get {
                return ResourceManager.GetString("DifferentialBackup", resourceCulture);
            }
        }
        
        public static string DifferentialBackupToTsm {
            get {
                return ResourceManager.GetString("DifferentialBackupToTsm", resourceCulture);
            }
        }
        
        public static string DiffEstimateDefName {
            get {
                return ResourceManager.GetString("DiffEstimateDefName", resourceCulture);
            }
        }
        
        public static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        public static string DisableVSSInstantRestoreDescription {
            get {
                return ResourceManager.GetString("DisableVSSInstantRestoreDescription", resourceCulture);
            }
        }
        
        public static string DismountBackupDescription {
            get {
                return ResourceManager.GetString("DismountBackupDescription", resourceCulture);
            }
        }
        
        public static string DisplayActiveAndInactiveObjects {
            get {
                return ResourceManager.GetString("DisplayActiveAndInactiveObjects", resourceCulture);
            }
        }
        
        public static string DisplayCategory {
            get {
                return ResourceManager.GetString("DisplayCategory", resourceCulture);
            }
        }
        
        public static string DisplayedAndSelected {
            get {
                return ResourceManager.GetString("DisplayedAndSelected", resourceCulture);
            }
        }
        
        public static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName", resourceCulture);
            }
        }
        
        public static string DisplayNameCannotBeBlank {
            get {
                return ResourceManager.GetString("DisplayNameCannotBeBlank", resourceCulture);
            }
        }
        
        public static string DisplaysVolumesThatCanBeSelectedForVSSSnapshotTesting {
            get {
                return ResourceManager.GetString("DisplaysVolumesThatCanBeSelectedForVSSSnapshotTesting", resourceCulture);
            }
        }
        
        public static string DoesNotMeetTheMinimumLevelForThisOperatingSystem {
            get {
                return ResourceManager.GetString("DoesNotMeetTheMinimumLevelForThisOperatingSystem", resourceCulture);
            }
        }
        
        public static string DomainDifferenceWarning {
            get {
                return ResourceManager.GetString("DomainDifferenceWarning", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToDeleteTheseItems {
            get {
                return ResourceManager.GetString("DoYouReallyWishToDeleteTheseItems", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToDeleteTheseTasks {
            get {
                return ResourceManager.GetString("DoYouReallyWishToDeleteTheseTasks", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToDeleteThisFile {
            get {
                return ResourceManager.GetString("DoYouReallyWishToDeleteThisFile", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToDeleteThisItem {
            get {
                return ResourceManager.GetString("DoYouReallyWishToDeleteThisItem", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToDeleteThisTask {
            get {
                return ResourceManager.GetString("DoYouReallyWishToDeleteThisTask", resourceCulture);
            }
        }
        
        public static string DoYouReallyWishToInactivateTheseItems {
            get {
                return ResourceManager.GetString("DoYouReallyWishToInactivateTheseItems", resourceCulture);
            }
        }
        
        public static string DpBackups {
            get {
                return ResourceManager.GetString("DpBackups", resourceCulture);
            }
        }
        
        public static string DpExchange {
            get {
                return ResourceManager.GetString("DpExchange", resourceCulture);
            }
        }
        
        public static string DpExchangeLicenseFile {
            get {
                return ResourceManager.GetString("DpExchangeLicenseFile", resourceCulture);
            }
        }
        
        public static string DPExchangeNotInstalledLocally {
            get {
                return ResourceManager.GetString("DPExchangeNotInstalledLocally", resourceCulture);
            }
        }
        
        public static string DpExcLicenseNotInstalled {
            get {
                return ResourceManager.GetString("DpExcLicenseNotInstalled", resourceCulture);
            }
        }
        
        public static string DpIsNotInstalledIssue {
            get {
                return ResourceManager.GetString("DpIsNotInstalledIssue", resourceCulture);
            }
        }
        
        public static string DpIsNotInstalledIssueResolution {
            get {
                return ResourceManager.GetString("DpIsNotInstalledIssueResolution", resourceCulture);
            }
        }
        
        public static string DpSql {
            get {
                return ResourceManager.GetString("DpSql", resourceCulture);
            }
        }
        
        public static string DpSqlLicenseFile {
            get {
                return ResourceManager.GetString("DpSqlLicenseFile", resourceCulture);
            }
        }
        
        public static string DpSqlLicenseNotInstalled {
            get {
                return ResourceManager.GetString("DpSqlLicenseNotInstalled", resourceCulture);
            }
        }
        
        public static string DpVersion {
            get {
                return ResourceManager.GetString("DpVersion", resourceCulture);
            }
        }
        
        public static string DpVMwareRecoveryAgent {
            get {
                return ResourceManager.GetString("DpVMwareRecoveryAgent", resourceCulture);
            }
        }
        
        public static string DsmOptForDpIsMissingNodenameIssue {
            get {
                return ResourceManager.GetString("DsmOptForDpIsMissingNodenameIssue", resourceCulture);
            }
        }
        
        public static string DsmOptForDpIsMissingNodenameResolution {
            get {
                return ResourceManager.GetString("DsmOptForDpIsMissingNodenameResolution", resourceCulture);
            }
        }
        
        public static string DsmOptForVssIsMissingNodenameIssue {
            get {
                return ResourceManager.GetString("DsmOptForVssIsMissingNodenameIssue", resourceCulture);
            }
        }
        
        public static string DsmOptForVssIsMissingNodenameResolution {
            get {
                return ResourceManager.GetString("DsmOptForVssIsMissingNodenameResolution", resourceCulture);
            }
        }
        
        public static string DuplicateComputer {
            get {
                return ResourceManager.GetString("DuplicateComputer", resourceCulture);
            }
        }
        
        public static string DuplicateNodeName {
            get {
                return ResourceManager.GetString("DuplicateNodeName", resourceCulture);
            }
        }
        
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string DynamicVolumeCheck {
            get {
                return ResourceManager.GetString("DynamicVolumeCheck", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EMail {
            get {
                return ResourceManager.GetString("EMail", resourceCulture);
            }
        }
        
        public static string EmailSent {
            get {
                return ResourceManager.GetString("EmailSent", resourceCulture);
            }
        }
        
        public static string EMailSettings {
            get {
                return ResourceManager.GetString("EMailSettings", resourceCulture);
            }
        }
        
        public static string EmailSupportFiles {
            get {
                return ResourceManager.GetString("EmailSupportFiles", resourceCulture);
            }
        }
        
        public static string EmailSupportFilesDescription {
            get {
                return ResourceManager.GetString("EmailSupportFilesDescription", resourceCulture);
            }
        }
        
        public static string EMC {
            get {
                return ResourceManager.GetString("EMC", resourceCulture);
            }
        }
        
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        public static string EnableInstantRestore {
            get {
                return ResourceManager.GetString("EnableInstantRestore", resourceCulture);
            }
        }
        
        public static string EnableInstantRestoreDescription {
            get {
                return ResourceManager.GetString("EnableInstantRestoreDescription", resourceCulture);
            }
        }
        
        public static string EnsureEachComputerHasName {
            get {
                return ResourceManager.GetString("EnsureEachComputerHasName", resourceCulture);
            }
        }
        
        public static string EnsureEachTreeNodeHasName {
            get {
                return ResourceManager.GetString("EnsureEachTreeNodeHasName", resourceCulture);
            }
        }
        
        public static string EnsuresThatTheEnvironmentSupportsRequirements {
            get {
                return ResourceManager.GetString("EnsuresThatTheEnvironmentSupportsRequirements", resourceCulture);
            }
        }
        
        public static string EnsureThatTheManagedCapacityScheduleIsRunning {
            get {
                return ResourceManager.GetString("EnsureThatTheManagedCapacityScheduleIsRunning", resourceCulture);
            }
        }
        
        public static string EnterCommandsHere {
            get {
                return ResourceManager.GetString("EnterCommandsHere", resourceCulture);
            }
        }
        
        public static string EnterComputerName {
            get {
                return ResourceManager.GetString("EnterComputerName", resourceCulture);
            }
        }
        
        public static string EnterFilenameToContinue {
            get {
                return ResourceManager.GetString("EnterFilenameToContinue", resourceCulture);
            }
        }
        
        public static string EnterFoldernameToContinue {
            get {
                return ResourceManager.GetString("EnterFoldernameToContinue", resourceCulture);
            }
        }
        
        public static string EnterFQFilename {
            get {
                return ResourceManager.GetString("EnterFQFilename", resourceCulture);
            }
        }
        
        public static string EnterMailboxToRestore {
            get {
                return ResourceManager.GetString("EnterMailboxToRestore", resourceCulture);
            }
        }
        
        public static string EnterPitInfo {
            get {
                return ResourceManager.GetString("EnterPitInfo", resourceCulture);
            }
        }
        
        public static string EnterTheNewTsmPwd {
            get {
                return ResourceManager.GetString("EnterTheNewTsmPwd", resourceCulture);
            }
        }
        
        public static string EnterTheOldTsmPwd {
            get {
                return ResourceManager.GetString("EnterTheOldTsmPwd", resourceCulture);
            }
        }
        
        public static string EnterUNCFoldernameToContinue {
            get {
                return ResourceManager.GetString("EnterUNCFoldernameToContinue", resourceCulture);
            }
        }
        
        public static string EnumerateMailboxFolderError {
            get {
                return ResourceManager.GetString("EnumerateMailboxFolderError", resourceCulture);
            }
        }
        
        public static string EnumeratePSTFolderError {
            get {
                return ResourceManager.GetString("EnumeratePSTFolderError", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorDetail {
            get {
                return ResourceManager.GetString("ErrorDetail", resourceCulture);
            }
        }
        
        public static string ErrorExistingRDB {
            get {
                return ResourceManager.GetString("ErrorExistingRDB", resourceCulture);
            }
        }
        
        public static string ErrorFileCouldNotBeRead {
            get {
                return ResourceManager.GetString("ErrorFileCouldNotBeRead", resourceCulture);
            }
        }
        
        public static string ErrorFileCouldNotBeReadReason {
            get {
                return ResourceManager.GetString("ErrorFileCouldNotBeReadReason", resourceCulture);
            }
        }
        
        public static string ErrorProcessingTraceAndLogFiles {
            get {
                return ResourceManager.GetString("ErrorProcessingTraceAndLogFiles", resourceCulture);
            }
        }
        
        public static string Errors {
            get {
                return ResourceManager.GetString("Errors", resourceCulture);
            }
        }
        
        public static string EstablishConnection {
            get {
                return ResourceManager.GetString("EstablishConnection", resourceCulture);
            }
        }
        
        public static string EventLogEntries {
            get {
                return ResourceManager.GetString("EventLogEntries", resourceCulture);
            }
        }
        
        public static string EveryNumberOfHours {
            get {
                return ResourceManager.GetString("EveryNumberOfHours", resourceCulture);
            }
        }
        
        public static string ExamineOutputForErrors {
            get {
                return ResourceManager.GetString("ExamineOutputForErrors", resourceCulture);
            }
        }
        
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        public static string Exchange2016NotSupportMsg {
            get {
                return ResourceManager.GetString("Exchange2016NotSupportMsg", resourceCulture);
            }
        }
        
        public static string ExchangeDAGStatus {
            get {
                return ResourceManager.GetString("ExchangeDAGStatus", resourceCulture);
            }
        }
        
        public static string ExchangeMail {
            get {
                return ResourceManager.GetString("ExchangeMail", resourceCulture);
            }
        }
        
        public static string ExchangeMailboxNotFound {
            get {
                return ResourceManager.GetString("ExchangeMailboxNotFound", resourceCulture);
            }
        }
        
        public static string ExchangeMRConfiguration {
            get {
                return ResourceManager.GetString("ExchangeMRConfiguration", resourceCulture);
            }
        }
        
        public static string ExchangeMRConfigurationDescription {
            get {
                return ResourceManager.GetString("ExchangeMRConfigurationDescription", resourceCulture);
            }
        }
        
        public static string ExchangeReplica {
            get {
                return ResourceManager.GetString("ExchangeReplica", resourceCulture);
            }
        }
        
        public static string ExchangeServer {
            get {
                return ResourceManager.GetString("ExchangeServer", resourceCulture);
            }
        }
        
        public static string ExchangeSupportIsNotAvailableOnX86 {
            get {
                return ResourceManager.GetString("ExchangeSupportIsNotAvailableOnX86", resourceCulture);
            }
        }
        
        public static string ExcludeDumpsterDefName {
            get {
                return ResourceManager.GetString("ExcludeDumpsterDefName", resourceCulture);
            }
        }
        
        public static string ExcludeDumpsterDescription {
            get {
                return ResourceManager.GetString("ExcludeDumpsterDescription", resourceCulture);
            }
        }
        
        public static string ExcRestoreInvalidSelection1 {
            get {
                return ResourceManager.GetString("ExcRestoreInvalidSelection1", resourceCulture);
            }
        }
        
        public static string ExcRestoreInvalidSelection2 {
            get {
                return ResourceManager.GetString("ExcRestoreInvalidSelection2", resourceCulture);
            }
        }
        
        public static string ExcRestoreInvalidSelectionResolution1 {
            get {
                return ResourceManager.GetString("ExcRestoreInvalidSelectionResolution1", resourceCulture);
            }
        }
        
        public static string Explanation {
            get {
                return ResourceManager.GetString("Explanation", resourceCulture);
            }
        }
        
        public static string Explore {
            get {
                return ResourceManager.GetString("Explore", resourceCulture);
            }
        }
        
        public static string ExploreTheFileSystem {
            get {
                return ResourceManager.GetString("ExploreTheFileSystem", resourceCulture);
            }
        }
        
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        public static string FailingOverTo {
            get {
                return ResourceManager.GetString("FailingOverTo", resourceCulture);
            }
        }
        
        public static string FailoverTo {
            get {
                return ResourceManager.GetString("FailoverTo", resourceCulture);
            }
        }
        
        public static string FailureAudit {
            get {
                return ResourceManager.GetString("FailureAudit", resourceCulture);
            }
        }
        
        public static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        public static string FastBackHintOpenEDB {
            get {
                return ResourceManager.GetString("FastBackHintOpenEDB", resourceCulture);
            }
        }
        
        public static string FavoriteLinks {
            get {
                return ResourceManager.GetString("FavoriteLinks", resourceCulture);
            }
        }
        
        public static string FcmForExchange {
            get {
                return ResourceManager.GetString("FcmForExchange", resourceCulture);
            }
        }
        
        public static string FcmForFileSystems {
            get {
                return ResourceManager.GetString("FcmForFileSystems", resourceCulture);
            }
        }
        
        public static string FcmForSQL {
            get {
                return ResourceManager.GetString("FcmForSQL", resourceCulture);
            }
        }
        
        public static string FcmIsNotInstalledRemotely {
            get {
                return ResourceManager.GetString("FcmIsNotInstalledRemotely", resourceCulture);
            }
        }
        
        public static string FcmLicenseNotInstalled {
            get {
                return ResourceManager.GetString("FcmLicenseNotInstalled", resourceCulture);
            }
        }
        
        public static string FcmNeededOnRemoteComputer {
            get {
                return ResourceManager.GetString("FcmNeededOnRemoteComputer", resourceCulture);
            }
        }
        
        public static string February {
            get {
                return ResourceManager.GetString("February", resourceCulture);
            }
        }
        
        public static string FileBackupToTsm {
            get {
                return ResourceManager.GetString("FileBackupToTsm", resourceCulture);
            }
        }
        
        public static string FileContent {
            get {
                return ResourceManager.GetString("FileContent", resourceCulture);
            }
        }
        
        public static string FileGroupAndFileBackupToTsm {
            get {
                return ResourceManager.GetString("FileGroupAndFileBackupToTsm", resourceCulture);
            }
        }
        
        public static string FileInfoWaitforMountOptDescription {
            get {
                return ResourceManager.GetString("FileInfoWaitforMountOptDescription", resourceCulture);
            }
        }
        
        public static string FilenameCanNotBeEmpty {
            get {
                return ResourceManager.GetString("FilenameCanNotBeEmpty", resourceCulture);
            }
        }
        
        public static string FilenameCanNotEndInSpaceOrPeriod {
            get {
                return ResourceManager.GetString("FilenameCanNotEndInSpaceOrPeriod", resourceCulture);
            }
        }
        
        public static string FilenameContainsAnInvalidCharacter {
            get {
                return ResourceManager.GetString("FilenameContainsAnInvalidCharacter", resourceCulture);
            }
        }
        
        public static string FilenameContainsInvalidCharacters {
            get {
                return ResourceManager.GetString("FilenameContainsInvalidCharacters", resourceCulture);
            }
        }
        
        public static string FilenameMustBeLessThan259 {
            get {
                return ResourceManager.GetString("FilenameMustBeLessThan259", resourceCulture);
            }
        }
        
        public static string FilenameSpecifiedDoesNotExist {
            get {
                return ResourceManager.GetString("FilenameSpecifiedDoesNotExist", resourceCulture);
            }
        }
        
        public static string FilenameSpecifiedInvalid {
            get {
                return ResourceManager.GetString("FilenameSpecifiedInvalid", resourceCulture);
            }
        }
        
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        public static string FilesCompleted {
            get {
                return ResourceManager.GetString("FilesCompleted", resourceCulture);
            }
        }
        
        public static string FilesExamined {
            get {
                return ResourceManager.GetString("FilesExamined", resourceCulture);
            }
        }
        
        public static string FilesFailed {
            get {
                return ResourceManager.GetString("FilesFailed", resourceCulture);
            }
        }
        
        public static string FileSystem {
            get {
                return ResourceManager.GetString("FileSystem", resourceCulture);
            }
        }
        
        public static string FileSystemAndCustomConfiguration {
            get {
                return ResourceManager.GetString("FileSystemAndCustomConfiguration", resourceCulture);
            }
        }
        
        public static string FileSystemTemplate {
            get {
                return ResourceManager.GetString("FileSystemTemplate", resourceCulture);
            }
        }
        
        public static string FillInThisField {
            get {
                return ResourceManager.GetString("FillInThisField", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string FilterAttachment {
            get {
                return ResourceManager.GetString("FilterAttachment", resourceCulture);
            }
        }
        
        public static string FilterBody {
            get {
                return ResourceManager.GetString("FilterBody", resourceCulture);
            }
        }
        
        public static string FilterContent {
            get {
                return ResourceManager.GetString("FilterContent", resourceCulture);
            }
        }
        
        public static string FilterCreated {
            get {
                return ResourceManager.GetString("FilterCreated", resourceCulture);
            }
        }
        
        public static string FilterFilenameValidationTitle {
            get {
                return ResourceManager.GetString("FilterFilenameValidationTitle", resourceCulture);
            }
        }
        
        public static string FilterFolder {
            get {
                return ResourceManager.GetString("FilterFolder", resourceCulture);
            }
        }
        
        public static string FilteringSource {
            get {
                return ResourceManager.GetString("FilteringSource", resourceCulture);
            }
        }
        
        public static string FilterModified {
            get {
                return ResourceManager.GetString("FilterModified", resourceCulture);
            }
        }
        
        public static string FilterReceived {
            get {
                return ResourceManager.GetString("FilterReceived", resourceCulture);
            }
        }
        
        public static string FilterRecipient {
            get {
                return ResourceManager.GetString("FilterRecipient", resourceCulture);
            }
        }
        
        public static string FilterSender {
            get {
                return ResourceManager.GetString("FilterSender", resourceCulture);
            }
        }
        
        public static string FilterSent {
            get {
                return ResourceManager.GetString("FilterSent", resourceCulture);
            }
        }
        
        public static string FilterSize {
            get {
                return ResourceManager.GetString("FilterSize", resourceCulture);
            }
        }
        
        public static string FilterSubject {
            get {
                return ResourceManager.GetString("FilterSubject", resourceCulture);
            }
        }
        
        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }
        
        public static string FlashCopyManager {
            get {
                return ResourceManager.GetString("FlashCopyManager", resourceCulture);
            }
        }
        
        public static string FlashCopyManagerManagementConsole {
            get {
                return ResourceManager.GetString("FlashCopyManagerManagementConsole", resourceCulture);
            }
        }
        
        public static string FolderActions {
            get {
                return ResourceManager.GetString("FolderActions", resourceCulture);
            }
        }
        
        public static string FolderDoesNotExistCreateIt {
            get {
                return ResourceManager.GetString("FolderDoesNotExistCreateIt", resourceCulture);
            }
        }
        
        public static string FollowingCharactersAreNotAllowedMessage {
            get {
                return ResourceManager.GetString("FollowingCharactersAreNotAllowedMessage", resourceCulture);
            }
        }
        
        public static string FontShortcut {
            get {
                return ResourceManager.GetString("FontShortcut", resourceCulture);
            }
        }
        
        public static string Found {
            get {
                return ResourceManager.GetString("Found", resourceCulture);
            }
        }
        
        public static string Fourth {
            get {
                return ResourceManager.GetString("Fourth", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FromDateMustBeOlderThanToDate {
            get {
                return ResourceManager.GetString("FromDateMustBeOlderThanToDate", resourceCulture);
            }
        }
        
        public static string FromExcServerDefName {
            get {
                return ResourceManager.GetString("FromExcServerDefName", resourceCulture);
            }
        }
        
        public static string FromReplicaDescription {
            get {
                return ResourceManager.GetString("FromReplicaDescription", resourceCulture);
            }
        }
        
        public static string FromServer {
            get {
                return ResourceManager.GetString("FromServer", resourceCulture);
            }
        }
    }
}
