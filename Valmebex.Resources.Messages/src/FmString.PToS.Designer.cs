namespace Valmebex.Resources.Messages {
    public partial class FmString {
        
        public static string ProtectsSQLServerData {
            get {
                return ResourceManager.GetString("ProtectsSQLServerData", resourceCulture);
            }
        }
        
        public static string Provider {
            get {
                return ResourceManager.GetString("Provider", resourceCulture);
            }
        }
        
        public static string ProvidesAWayToEnterItemInformation {
            get {
                return ResourceManager.GetString("ProvidesAWayToEnterItemInformation", resourceCulture);
            }
        }
        
        public static string ProvidesAWayToReviewTheScheduledSettings {
            get {
                return ResourceManager.GetString("ProvidesAWayToReviewTheScheduledSettings", resourceCulture);
            }
        }
        
        public static string ProvidesDataProtectionOptions {
            get {
                return ResourceManager.GetString("ProvidesDataProtectionOptions", resourceCulture);
            }
        }
        
        public static string ProvidesDiagnosticInformation {
            get {
                return ResourceManager.GetString("ProvidesDiagnosticInformation", resourceCulture);
            }
        }
        
        public static string ProvidesInformationOnInstalledSoftware {
            get {
                return ResourceManager.GetString("ProvidesInformationOnInstalledSoftware", resourceCulture);
            }
        }
        
        public static string ProvidesInformationOnManagedCapacityOverTime {
            get {
                return ResourceManager.GetString("ProvidesInformationOnManagedCapacityOverTime", resourceCulture);
            }
        }
        
        public static string ProvidesInformationOnWhichLicensesAreInstalled {
            get {
                return ResourceManager.GetString("ProvidesInformationOnWhichLicensesAreInstalled", resourceCulture);
            }
        }
        
        public static string ProvidesSnapshotManagementSupport {
            get {
                return ResourceManager.GetString("ProvidesSnapshotManagementSupport", resourceCulture);
            }
        }
        
        public static string ProvidesStatusInformation {
            get {
                return ResourceManager.GetString("ProvidesStatusInformation", resourceCulture);
            }
        }
        
        public static string ProvidesStatusInformationForTheLastDays {
            get {
                return ResourceManager.GetString("ProvidesStatusInformationForTheLastDays", resourceCulture);
            }
        }
        
        public static string ProvidesVSSRequestorSnapshotSupport {
            get {
                return ResourceManager.GetString("ProvidesVSSRequestorSnapshotSupport", resourceCulture);
            }
        }
        
        public static string ProvidesVSSRequestorSupport {
            get {
                return ResourceManager.GetString("ProvidesVSSRequestorSupport", resourceCulture);
            }
        }
        
        public static string ProvidesVSSSupportForDSxxxxAndSVC {
            get {
                return ResourceManager.GetString("ProvidesVSSSupportForDSxxxxAndSVC", resourceCulture);
            }
        }
        
        public static string ProvidesVssSupportForXiv {
            get {
                return ResourceManager.GetString("ProvidesVssSupportForXiv", resourceCulture);
            }
        }
        
        public static string ProvisionDpExchange {
            get {
                return ResourceManager.GetString("ProvisionDpExchange", resourceCulture);
            }
        }
        
        public static string ProvisionDpExchangeFailed {
            get {
                return ResourceManager.GetString("ProvisionDpExchangeFailed", resourceCulture);
            }
        }
        
        public static string ProvisionDpSql {
            get {
                return ResourceManager.GetString("ProvisionDpSql", resourceCulture);
            }
        }
        
        public static string ProvisionDpSqlFailed {
            get {
                return ResourceManager.GetString("ProvisionDpSqlFailed", resourceCulture);
            }
        }
        
        public static string ProvisioningSettings {
            get {
                return ResourceManager.GetString("ProvisioningSettings", resourceCulture);
            }
        }
        
        public static string ProvisionRecoveryAgent {
            get {
                return ResourceManager.GetString("ProvisionRecoveryAgent", resourceCulture);
            }
        }
        
        public static string ProvisionRecoveryAgentFailed {
            get {
                return ResourceManager.GetString("ProvisionRecoveryAgentFailed", resourceCulture);
            }
        }
        
        public static string ProvisionVssRequestor {
            get {
                return ResourceManager.GetString("ProvisionVssRequestor", resourceCulture);
            }
        }
        
        public static string ProvisionVssRequestorFailed {
            get {
                return ResourceManager.GetString("ProvisionVssRequestorFailed", resourceCulture);
            }
        }
        
        public static string PruneLogEntries {
            get {
                return ResourceManager.GetString("PruneLogEntries", resourceCulture);
            }
        }
        
        public static string PruningManagedCapacityHistory {
            get {
                return ResourceManager.GetString("PruningManagedCapacityHistory", resourceCulture);
            }
        }
        
        public static string PruningScheduledActivityHistory {
            get {
                return ResourceManager.GetString("PruningScheduledActivityHistory", resourceCulture);
            }
        }
        
        public static string PsModeCliTextError {
            get {
                return ResourceManager.GetString("PsModeCliTextError", resourceCulture);
            }
        }
        
        public static string Published {
            get {
                return ResourceManager.GetString("Published", resourceCulture);
            }
        }
        
        public static string QueryBackups {
            get {
                return ResourceManager.GetString("QueryBackups", resourceCulture);
            }
        }
        
        public static string QueryMBHistory {
            get {
                return ResourceManager.GetString("QueryMBHistory", resourceCulture);
            }
        }
        
        public static string QueryNodeDescription {
            get {
                return ResourceManager.GetString("QueryNodeDescription", resourceCulture);
            }
        }
        
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        public static string RebootPending {
            get {
                return ResourceManager.GetString("RebootPending", resourceCulture);
            }
        }
        
        public static string ReceivedAt {
            get {
                return ResourceManager.GetString("ReceivedAt", resourceCulture);
            }
        }
        
        public static string Recommendation {
            get {
                return ResourceManager.GetString("Recommendation", resourceCulture);
            }
        }
        
        public static string RecoverData {
            get {
                return ResourceManager.GetString("RecoverData", resourceCulture);
            }
        }
        
        public static string RecoveryOptDescription {
            get {
                return ResourceManager.GetString("RecoveryOptDescription", resourceCulture);
            }
        }
        
        public static string Redo {
            get {
                return ResourceManager.GetString("Redo", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string RefreshInProgress {
            get {
                return ResourceManager.GetString("RefreshInProgress", resourceCulture);
            }
        }
        
        public static string RefreshOptionsTitle {
            get {
                return ResourceManager.GetString("RefreshOptionsTitle", resourceCulture);
            }
        }
        
        public static string RefreshTheReport {
            get {
                return ResourceManager.GetString("RefreshTheReport", resourceCulture);
            }
        }
        
        public static string Regional {
            get {
                return ResourceManager.GetString("Regional", resourceCulture);
            }
        }
        
        public static string RegisterServiceAgent {
            get {
                return ResourceManager.GetString("RegisterServiceAgent", resourceCulture);
            }
        }
        
        public static string RegisterServiceCad {
            get {
                return ResourceManager.GetString("RegisterServiceCad", resourceCulture);
            }
        }
        
        public static string RemainingData {
            get {
                return ResourceManager.GetString("RemainingData", resourceCulture);
            }
        }
        
        public static string RemoteComputerInfo {
            get {
                return ResourceManager.GetString("RemoteComputerInfo", resourceCulture);
            }
        }
        
        public static string RemoteIMRRequirementExch2013 {
            get {
                return ResourceManager.GetString("RemoteIMRRequirementExch2013", resourceCulture);
            }
        }
        
        public static string RemoteIMRRequirementWindowsDomain {
            get {
                return ResourceManager.GetString("RemoteIMRRequirementWindowsDomain", resourceCulture);
            }
        }
        
        public static string RemoteWinClientNotSupported {
            get {
                return ResourceManager.GetString("RemoteWinClientNotSupported", resourceCulture);
            }
        }
        
        public static string RemoteX86ComputerNotSupported {
            get {
                return ResourceManager.GetString("RemoteX86ComputerNotSupported", resourceCulture);
            }
        }
        
        public static string RemoveDuplicateComputers {
            get {
                return ResourceManager.GetString("RemoveDuplicateComputers", resourceCulture);
            }
        }
        
        public static string RemoveDuplicateTreeNode {
            get {
                return ResourceManager.GetString("RemoveDuplicateTreeNode", resourceCulture);
            }
        }
        
        public static string RemovePolicyInformation {
            get {
                return ResourceManager.GetString("RemovePolicyInformation", resourceCulture);
            }
        }
        
        public static string RemoveRDB {
            get {
                return ResourceManager.GetString("RemoveRDB", resourceCulture);
            }
        }
        
        public static string RepeatingEvery {
            get {
                return ResourceManager.GetString("RepeatingEvery", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth1 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth1", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth2 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth2", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth3 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth3", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth4 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth4", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth5 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth5", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonth6 {
            get {
                return ResourceManager.GetString("RepeatingEveryMonth6", resourceCulture);
            }
        }
        
        public static string RepeatingEveryMonthly {
            get {
                return ResourceManager.GetString("RepeatingEveryMonthly", resourceCulture);
            }
        }
        
        public static string Repeats {
            get {
                return ResourceManager.GetString("Repeats", resourceCulture);
            }
        }
        
        public static string ReplaceDefName {
            get {
                return ResourceManager.GetString("ReplaceDefName", resourceCulture);
            }
        }
        
        public static string ReplaceOptDescription {
            get {
                return ResourceManager.GetString("ReplaceOptDescription", resourceCulture);
            }
        }
        
        public static string ReplaceTreeItem {
            get {
                return ResourceManager.GetString("ReplaceTreeItem", resourceCulture);
            }
        }
        
        public static string ReplayRestoredANDCurrentLogsDefName {
            get {
                return ResourceManager.GetString("ReplayRestoredANDCurrentLogsDefName", resourceCulture);
            }
        }
        
        public static string ReplayRestoredANDCurrentLogsDescription {
            get {
                return ResourceManager.GetString("ReplayRestoredANDCurrentLogsDescription", resourceCulture);
            }
        }
        
        public static string ReplayRestoredLogsONLYDefName {
            get {
                return ResourceManager.GetString("ReplayRestoredLogsONLYDefName", resourceCulture);
            }
        }
        
        public static string ReplayRestoredLogsONLYDescription {
            get {
                return ResourceManager.GetString("ReplayRestoredLogsONLYDescription", resourceCulture);
            }
        }
        
        public static string Reporting {
            get {
                return ResourceManager.GetString("Reporting", resourceCulture);
            }
        }
        
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        public static string RequiredHotfixes {
            get {
                return ResourceManager.GetString("RequiredHotfixes", resourceCulture);
            }
        }
        
        public static string RequirementsCheck {
            get {
                return ResourceManager.GetString("RequirementsCheck", resourceCulture);
            }
        }
        
        public static string ResettingSource {
            get {
                return ResourceManager.GetString("ResettingSource", resourceCulture);
            }
        }
        
        public static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        public static string RestartRequired {
            get {
                return ResourceManager.GetString("RestartRequired", resourceCulture);
            }
        }
        
        public static string Restore {
            get {
                return ResourceManager.GetString("Restore", resourceCulture);
            }
        }
        
        public static string RestoreActivity {
            get {
                return ResourceManager.GetString("RestoreActivity", resourceCulture);
            }
        }
        
        public static string RestoreBehaviorCategory {
            get {
                return ResourceManager.GetString("RestoreBehaviorCategory", resourceCulture);
            }
        }
        
        public static string RestoreExchangeBackups {
            get {
                return ResourceManager.GetString("RestoreExchangeBackups", resourceCulture);
            }
        }
        
        public static string RestoreFile {
            get {
                return ResourceManager.GetString("RestoreFile", resourceCulture);
            }
        }
        
        public static string RestoreFileGroup {
            get {
                return ResourceManager.GetString("RestoreFileGroup", resourceCulture);
            }
        }
        
        public static string RestoreFolderSMTPServer {
            get {
                return ResourceManager.GetString("RestoreFolderSMTPServer", resourceCulture);
            }
        }
        
        public static string RestoreGroup {
            get {
                return ResourceManager.GetString("RestoreGroup", resourceCulture);
            }
        }
        
        public static string RestoreInto {
            get {
                return ResourceManager.GetString("RestoreInto", resourceCulture);
            }
        }
        
        public static string RestoreIntoDescription {
            get {
                return ResourceManager.GetString("RestoreIntoDescription", resourceCulture);
            }
        }
        
        public static string RestoreLog {
            get {
                return ResourceManager.GetString("RestoreLog", resourceCulture);
            }
        }
        
        public static string RestoreMailboxDatabaseIntoRSG {
            get {
                return ResourceManager.GetString("RestoreMailboxDatabaseIntoRSG", resourceCulture);
            }
        }
        
        public static string RestoreOriginalFolder {
            get {
                return ResourceManager.GetString("RestoreOriginalFolder", resourceCulture);
            }
        }
        
        public static string RestoreOriginalMalbox {
            get {
                return ResourceManager.GetString("RestoreOriginalMalbox", resourceCulture);
            }
        }
        
        public static string RestoreOriginalMessage {
            get {
                return ResourceManager.GetString("RestoreOriginalMessage", resourceCulture);
            }
        }
        
        public static string RestorePIT {
            get {
                return ResourceManager.GetString("RestorePIT", resourceCulture);
            }
        }
        
        public static string RestoreRecoverCatagory {
            get {
                return ResourceManager.GetString("RestoreRecoverCatagory", resourceCulture);
            }
        }
        
        public static string RestoreSelectCatagory {
            get {
                return ResourceManager.GetString("RestoreSelectCatagory", resourceCulture);
            }
        }
        
        public static string RestoreSMTPServer {
            get {
                return ResourceManager.GetString("RestoreSMTPServer", resourceCulture);
            }
        }
        
        public static string RestoreSnapshotCategory {
            get {
                return ResourceManager.GetString("RestoreSnapshotCategory", resourceCulture);
            }
        }
        
        public static string RestoreToAlternativeLoc {
            get {
                return ResourceManager.GetString("RestoreToAlternativeLoc", resourceCulture);
            }
        }
        
        public static string RestoreVerifyOnly {
            get {
                return ResourceManager.GetString("RestoreVerifyOnly", resourceCulture);
            }
        }
        
        public static string RestoreVerifyOnlyOperation {
            get {
                return ResourceManager.GetString("RestoreVerifyOnlyOperation", resourceCulture);
            }
        }
        
        public static string RestoreVerifyOnlyToAlternativeLoc {
            get {
                return ResourceManager.GetString("RestoreVerifyOnlyToAlternativeLoc", resourceCulture);
            }
        }
        
        public static string RestoreVolume {
            get {
                return ResourceManager.GetString("RestoreVolume", resourceCulture);
            }
        }
        
        public static string RestoreVolumeWarning {
            get {
                return ResourceManager.GetString("RestoreVolumeWarning", resourceCulture);
            }
        }
        
        public static string RestoreWaitforMountOptDescription {
            get {
                return ResourceManager.GetString("RestoreWaitforMountOptDescription", resourceCulture);
            }
        }
        
        public static string RestoringIntoRSG {
            get {
                return ResourceManager.GetString("RestoringIntoRSG", resourceCulture);
            }
        }
        
        public static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        public static string ResyncLunCheck {
            get {
                return ResourceManager.GetString("ResyncLunCheck", resourceCulture);
            }
        }
        
        public static string ResyncLunHotFixNotInstalled {
            get {
                return ResourceManager.GetString("ResyncLunHotFixNotInstalled", resourceCulture);
            }
        }
        
        public static string ResyncLunLicenseMissing {
            get {
                return ResourceManager.GetString("ResyncLunLicenseMissing", resourceCulture);
            }
        }
        
        public static string ResyncLunOSNotSupported {
            get {
                return ResourceManager.GetString("ResyncLunOSNotSupported", resourceCulture);
            }
        }
        
        public static string RetrieveError {
            get {
                return ResourceManager.GetString("RetrieveError", resourceCulture);
            }
        }
        
        public static string ReturnErrorInformationToCaller {
            get {
                return ResourceManager.GetString("ReturnErrorInformationToCaller", resourceCulture);
            }
        }
        
        public static string Review {
            get {
                return ResourceManager.GetString("Review", resourceCulture);
            }
        }
        
        public static string ReviewActivityDetails {
            get {
                return ResourceManager.GetString("ReviewActivityDetails", resourceCulture);
            }
        }
        
        public static string ReviewLogToDetermineCause {
            get {
                return ResourceManager.GetString("ReviewLogToDetermineCause", resourceCulture);
            }
        }
        
        public static string ReviewShortcut {
            get {
                return ResourceManager.GetString("ReviewShortcut", resourceCulture);
            }
        }
        
        public static string Role {
            get {
                return ResourceManager.GetString("Role", resourceCulture);
            }
        }
        
        public static string RptAcrobatPdfFile {
            get {
                return ResourceManager.GetString("RptAcrobatPdfFile", resourceCulture);
            }
        }
        
        public static string RptBackToParentReport {
            get {
                return ResourceManager.GetString("RptBackToParentReport", resourceCulture);
            }
        }
        
        public static string RptCurrentPage {
            get {
                return ResourceManager.GetString("RptCurrentPage", resourceCulture);
            }
        }
        
        public static string RptExcel {
            get {
                return ResourceManager.GetString("RptExcel", resourceCulture);
            }
        }
        
        public static string RptExport {
            get {
                return ResourceManager.GetString("RptExport", resourceCulture);
            }
        }
        
        public static string RptFind {
            get {
                return ResourceManager.GetString("RptFind", resourceCulture);
            }
        }
        
        public static string RptFindNext {
            get {
                return ResourceManager.GetString("RptFindNext", resourceCulture);
            }
        }
        
        public static string RptFirstPage {
            get {
                return ResourceManager.GetString("RptFirstPage", resourceCulture);
            }
        }
        
        public static string RptLastPage {
            get {
                return ResourceManager.GetString("RptLastPage", resourceCulture);
            }
        }
        
        public static string RptNext {
            get {
                return ResourceManager.GetString("RptNext", resourceCulture);
            }
        }
        
        public static string RptNextPage {
            get {
                return ResourceManager.GetString("RptNextPage", resourceCulture);
            }
        }
        
        public static string RptOf {
            get {
                return ResourceManager.GetString("RptOf", resourceCulture);
            }
        }
        
        public static string RptPageSetup {
            get {
                return ResourceManager.GetString("RptPageSetup", resourceCulture);
            }
        }
        
        public static string RptPageWidth {
            get {
                return ResourceManager.GetString("RptPageWidth", resourceCulture);
            }
        }
        
        public static string RptPreviousPage {
            get {
                return ResourceManager.GetString("RptPreviousPage", resourceCulture);
            }
        }
        
        public static string RptPrint {
            get {
                return ResourceManager.GetString("RptPrint", resourceCulture);
            }
        }
        
        public static string RptPrintLayout {
            get {
                return ResourceManager.GetString("RptPrintLayout", resourceCulture);
            }
        }
        
        public static string RptSearchText {
            get {
                return ResourceManager.GetString("RptSearchText", resourceCulture);
            }
        }
        
        public static string RptShowOrHideDocumentMap {
            get {
                return ResourceManager.GetString("RptShowOrHideDocumentMap", resourceCulture);
            }
        }
        
        public static string RptStopRendering {
            get {
                return ResourceManager.GetString("RptStopRendering", resourceCulture);
            }
        }
        
        public static string RptTotalPages {
            get {
                return ResourceManager.GetString("RptTotalPages", resourceCulture);
            }
        }
        
        public static string RptWholePage {
            get {
                return ResourceManager.GetString("RptWholePage", resourceCulture);
            }
        }
        
        public static string RptZoom {
            get {
                return ResourceManager.GetString("RptZoom", resourceCulture);
            }
        }
        
        public static string RSSItems {
            get {
                return ResourceManager.GetString("RSSItems", resourceCulture);
            }
        }
        
        public static string Run {
            get {
                return ResourceManager.GetString("Run", resourceCulture);
            }
        }
        
        public static string RunInteractively {
            get {
                return ResourceManager.GetString("RunInteractively", resourceCulture);
            }
        }
        
        public static string RunRecoveryDefName {
            get {
                return ResourceManager.GetString("RunRecoveryDefName", resourceCulture);
            }
        }
        
        public static string RunRecoveryDescription {
            get {
                return ResourceManager.GetString("RunRecoveryDescription", resourceCulture);
            }
        }
        
        public static string RunScheduled {
            get {
                return ResourceManager.GetString("RunScheduled", resourceCulture);
            }
        }
        
        public static string RunTheScheduleNow {
            get {
                return ResourceManager.GetString("RunTheScheduleNow", resourceCulture);
            }
        }
        
        public static string S_toragegroupname {
            get {
                return ResourceManager.GetString("S_toragegroupname", resourceCulture);
            }
        }
        
        public static string SamplesManagedCapacityForExchange {
            get {
                return ResourceManager.GetString("SamplesManagedCapacityForExchange", resourceCulture);
            }
        }
        
        public static string SamplesManagedCapacityForFs {
            get {
                return ResourceManager.GetString("SamplesManagedCapacityForFs", resourceCulture);
            }
        }
        
        public static string SamplesManagedCapacityForSQL {
            get {
                return ResourceManager.GetString("SamplesManagedCapacityForSQL", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string SaveACopyOfTheChart {
            get {
                return ResourceManager.GetString("SaveACopyOfTheChart", resourceCulture);
            }
        }
        
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }
        
        public static string SaveAttachmentsQuestion {
            get {
                return ResourceManager.GetString("SaveAttachmentsQuestion", resourceCulture);
            }
        }
        
        public static string SaveMailAttachment {
            get {
                return ResourceManager.GetString("SaveMailAttachment", resourceCulture);
            }
        }
        
        public static string SaveMailMessageContent {
            get {
                return ResourceManager.GetString("SaveMailMessageContent", resourceCulture);
            }
        }
        
        public static string SavePageCfgData {
            get {
                return ResourceManager.GetString("SavePageCfgData", resourceCulture);
            }
        }
        
        public static string SaveRemoteFile {
            get {
                return ResourceManager.GetString("SaveRemoteFile", resourceCulture);
            }
        }
        
        public static string SaveShortcut {
            get {
                return ResourceManager.GetString("SaveShortcut", resourceCulture);
            }
        }
        
        public static string SaveToFile {
            get {
                return ResourceManager.GetString("SaveToFile", resourceCulture);
            }
        }
        
        public static string SaveToFolder {
            get {
                return ResourceManager.GetString("SaveToFolder", resourceCulture);
            }
        }
        
        public static string SavingConfigurationInfo {
            get {
                return ResourceManager.GetString("SavingConfigurationInfo", resourceCulture);
            }
        }
        
        public static string SavingConfigurationInformation {
            get {
                return ResourceManager.GetString("SavingConfigurationInformation", resourceCulture);
            }
        }
        
        public static string SavingTracingConfigInfo {
            get {
                return ResourceManager.GetString("SavingTracingConfigInfo", resourceCulture);
            }
        }
        
        public static string ScheduleATask {
            get {
                return ResourceManager.GetString("ScheduleATask", resourceCulture);
            }
        }
        
        public static string ScheduledActivity {
            get {
                return ResourceManager.GetString("ScheduledActivity", resourceCulture);
            }
        }
        
        public static string ScheduleHistoricalCapacity {
            get {
                return ResourceManager.GetString("ScheduleHistoricalCapacity", resourceCulture);
            }
        }
        
        public static string ScheduleNotChanged {
            get {
                return ResourceManager.GetString("ScheduleNotChanged", resourceCulture);
            }
        }
        
        public static string ScheduleNotDefined {
            get {
                return ResourceManager.GetString("ScheduleNotDefined", resourceCulture);
            }
        }
        
        public static string ScheduleNotDefinedGeneral {
            get {
                return ResourceManager.GetString("ScheduleNotDefinedGeneral", resourceCulture);
            }
        }
        
        public static string Schedules {
            get {
                return ResourceManager.GetString("Schedules", resourceCulture);
            }
        }
        
        public static string ScheduleThisCommandShortcut {
            get {
                return ResourceManager.GetString("ScheduleThisCommandShortcut", resourceCulture);
            }
        }
        
        public static string ScheduleTiming {
            get {
                return ResourceManager.GetString("ScheduleTiming", resourceCulture);
            }
        }
        
        public static string Scheduling {
            get {
                return ResourceManager.GetString("Scheduling", resourceCulture);
            }
        }
        
        public static string SchedulingWizard {
            get {
                return ResourceManager.GetString("SchedulingWizard", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string SecondaryReplicaOnly {
            get {
                return ResourceManager.GetString("SecondaryReplicaOnly", resourceCulture);
            }
        }
        
        public static string SeeAttachedReport {
            get {
                return ResourceManager.GetString("SeeAttachedReport", resourceCulture);
            }
        }
        
        public static string SelectAFileToReadContents {
            get {
                return ResourceManager.GetString("SelectAFileToReadContents", resourceCulture);
            }
        }
        
        public static string SelectAllShortcut {
            get {
                return ResourceManager.GetString("SelectAllShortcut", resourceCulture);
            }
        }
        
        public static string SelectAlternateMailBoxAndFolder {
            get {
                return ResourceManager.GetString("SelectAlternateMailBoxAndFolder", resourceCulture);
            }
        }
        
        public static string SelectAnItem {
            get {
                return ResourceManager.GetString("SelectAnItem", resourceCulture);
            }
        }
        
        public static string SelectAvailabilityGroup {
            get {
                return ResourceManager.GetString("SelectAvailabilityGroup", resourceCulture);
            }
        }
        
        public static string SelectDestination {
            get {
                return ResourceManager.GetString("SelectDestination", resourceCulture);
            }
        }
        
        public static string SelectedChart {
            get {
                return ResourceManager.GetString("SelectedChart", resourceCulture);
            }
        }
        
        public static string SelectedMail {
            get {
                return ResourceManager.GetString("SelectedMail", resourceCulture);
            }
        }
        
        public static string SelectedObjects {
            get {
                return ResourceManager.GetString("SelectedObjects", resourceCulture);
            }
        }
        
        public static string SelectedScheduledActivities {
            get {
                return ResourceManager.GetString("SelectedScheduledActivities", resourceCulture);
            }
        }
        
        public static string SelectedSchedules {
            get {
                return ResourceManager.GetString("SelectedSchedules", resourceCulture);
            }
        }
        
        public static string SelectLogEntryToDelete {
            get {
                return ResourceManager.GetString("SelectLogEntryToDelete", resourceCulture);
            }
        }
        
        public static string SelectOkOrCancel {
            get {
                return ResourceManager.GetString("SelectOkOrCancel", resourceCulture);
            }
        }
        
        public static string SelectSingleItemNeeded {
            get {
                return ResourceManager.GetString("SelectSingleItemNeeded", resourceCulture);
            }
        }
        
        public static string SelectSource {
            get {
                return ResourceManager.GetString("SelectSource", resourceCulture);
            }
        }
        
        public static string SelectSqlItemToBackup {
            get {
                return ResourceManager.GetString("SelectSqlItemToBackup", resourceCulture);
            }
        }
        
        public static string SelectTheFolderToCopyFiles {
            get {
                return ResourceManager.GetString("SelectTheFolderToCopyFiles", resourceCulture);
            }
        }
        
        public static string SelectTypeOfDataProtection {
            get {
                return ResourceManager.GetString("SelectTypeOfDataProtection", resourceCulture);
            }
        }
        
        public static string SendEmailShortcut {
            get {
                return ResourceManager.GetString("SendEmailShortcut", resourceCulture);
            }
        }
        
        public static string SentAt {
            get {
                return ResourceManager.GetString("SentAt", resourceCulture);
            }
        }
        
        public static string SentTo {
            get {
                return ResourceManager.GetString("SentTo", resourceCulture);
            }
        }
        
        public static string September {
            get {
                return ResourceManager.GetString("September", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string ServerInformation {
            get {
                return ResourceManager.GetString("ServerInformation", resourceCulture);
            }
        }
        
        public static string ServerPassword {
            get {
                return ResourceManager.GetString("ServerPassword", resourceCulture);
            }
        }
        
        public static string ServiceRestart {
            get {
                return ResourceManager.GetString("ServiceRestart", resourceCulture);
            }
        }
        
        public static string SetBackupToTsm {
            get {
                return ResourceManager.GetString("SetBackupToTsm", resourceCulture);
            }
        }
        
        public static string SetPolicyInformation {
            get {
                return ResourceManager.GetString("SetPolicyInformation", resourceCulture);
            }
        }
        
        public static string SetSQLBackupOption {
            get {
                return ResourceManager.GetString("SetSQLBackupOption", resourceCulture);
            }
        }
        
        public static string ShadowCopyVolume {
            get {
                return ResourceManager.GetString("ShadowCopyVolume", resourceCulture);
            }
        }
        
        public static string ShowActivity {
            get {
                return ResourceManager.GetString("ShowActivity", resourceCulture);
            }
        }
        
        public static string ShowBackupOptions {
            get {
                return ResourceManager.GetString("ShowBackupOptions", resourceCulture);
            }
        }
        
        public static string ShowDetails {
            get {
                return ResourceManager.GetString("ShowDetails", resourceCulture);
            }
        }
        
        public static string ShowFilterFileOptions {
            get {
                return ResourceManager.GetString("ShowFilterFileOptions", resourceCulture);
            }
        }
        
        public static string ShowFilterOptions {
            get {
                return ResourceManager.GetString("ShowFilterOptions", resourceCulture);
            }
        }
        
        public static string ShowFlags {
            get {
                return ResourceManager.GetString("ShowFlags", resourceCulture);
            }
        }
        
        public static string ShowRefreshOptions {
            get {
                return ResourceManager.GetString("ShowRefreshOptions", resourceCulture);
            }
        }
        
        public static string ShowRestoreOptions {
            get {
                return ResourceManager.GetString("ShowRestoreOptions", resourceCulture);
            }
        }
        
        public static string ShowSystemInformation {
            get {
                return ResourceManager.GetString("ShowSystemInformation", resourceCulture);
            }
        }
        
        public static string ShowVSSInformation {
            get {
                return ResourceManager.GetString("ShowVSSInformation", resourceCulture);
            }
        }
        
        public static string ShowWelcomeScreenAtStartup {
            get {
                return ResourceManager.GetString("ShowWelcomeScreenAtStartup", resourceCulture);
            }
        }
        
        public static string SkipDbAndLogCheckIfHealthy {
            get {
                return ResourceManager.GetString("SkipDbAndLogCheckIfHealthy", resourceCulture);
            }
        }
        
        public static string SkipDbCheckIfHealthy {
            get {
                return ResourceManager.GetString("SkipDbCheckIfHealthy", resourceCulture);
            }
        }
    }
}
