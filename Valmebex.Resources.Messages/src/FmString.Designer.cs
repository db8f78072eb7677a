namespace Valmebex.Resources.Messages {
    using System;
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class FmString {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal FmString() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fm.Resources.Messages.FmString", typeof(FmString).Assembly);
                    temp.IgnoreCase = true;
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AAGBackupItems {
            get {
                return ResourceManager.GetString("AAGBackupItems", resourceCulture);
            }
        }
        public static string AboutRemoteTroubleshooting {
            get {
                return ResourceManager.GetString("AboutRemoteTroubleshooting", resourceCulture);
            }
        }
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        public static string ActiveAndInactiveDescription {
            get {
                return ResourceManager.GetString("ActiveAndInactiveDescription", resourceCulture);
            }
        }
        public static string ActiveBackups {
            get {
                return ResourceManager.GetString("ActiveBackups", resourceCulture);
            }
        }
        public static string ActiveInactiveOpt {
            get {
                return ResourceManager.GetString("ActiveInactiveOpt", resourceCulture);
            }
        }
        public static string ActiveInactiveOptDescription {
            get {
                return ResourceManager.GetString("ActiveInactiveOptDescription", resourceCulture);
            }
        }
        public static string Activity {
            get {
                return ResourceManager.GetString("Activity", resourceCulture);
            }
        }
        public static string ActivityForTheLast180Days {
            get {
                return ResourceManager.GetString("ActivityForTheLast180Days", resourceCulture);
            }
        }
        public static string ActivityForTheLast24Hours {
            get {
                return ResourceManager.GetString("ActivityForTheLast24Hours", resourceCulture);
            }
        }
        public static string ActivityForTheLast30Days {
            get {
                return ResourceManager.GetString("ActivityForTheLast30Days", resourceCulture);
            }
        }
        public static string ActivityForTheLast60Days {
            get {
                return ResourceManager.GetString("ActivityForTheLast60Days", resourceCulture);
            }
        }
        public static string ActivityForTheLast7Days {
            get {
                return ResourceManager.GetString("ActivityForTheLast7Days", resourceCulture);
            }
        }
        public static string ActivityForTheLast90Days {
            get {
                return ResourceManager.GetString("ActivityForTheLast90Days", resourceCulture);
            }
        }
        public static string ActivityForTheLastHour {
            get {
                return ResourceManager.GetString("ActivityForTheLastHour", resourceCulture);
            }
        }
        public static string ActivityForTheLastYear {
            get {
                return ResourceManager.GetString("ActivityForTheLastYear", resourceCulture);
            }
        }
        public static string ActivitySummaryDescription {
            get {
                return ResourceManager.GetString("ActivitySummaryDescription", resourceCulture);
            }
        }
        public static string ActivitySummaryReport {
            get {
                return ResourceManager.GetString("ActivitySummaryReport", resourceCulture);
            }
        }
        public static string Added {
            get {
                return ResourceManager.GetString("Added", resourceCulture);
            }
        }
        public static string AddPolicyInformation {
            get {
                return ResourceManager.GetString("AddPolicyInformation", resourceCulture);
            }
        }
        public static string AdminClientShouldBeInstalled {
            get {
                return ResourceManager.GetString("AdminClientShouldBeInstalled", resourceCulture);
            }
        }
        public static string AdminCommandLineClientShouldBeInstalled {
            get {
                return ResourceManager.GetString("AdminCommandLineClientShouldBeInstalled", resourceCulture);
            }
        }
        public static string AdsmSysFileType {
            get {
                return ResourceManager.GetString("AdsmSysFileType", resourceCulture);
            }
        }
        public static string AFromDateIsRequired {
            get {
                return ResourceManager.GetString("AFromDateIsRequired", resourceCulture);
            }
        }
        public static string AgPendingChanges {
            get {
                return ResourceManager.GetString("AgPendingChanges", resourceCulture);
            }
        }
        public static string Alias {
            get {
                return ResourceManager.GetString("Alias", resourceCulture);
            }
        }
        public static string AllActivity {
            get {
                return ResourceManager.GetString("AllActivity", resourceCulture);
            }
        }
        public static string AllBackups {
            get {
                return ResourceManager.GetString("AllBackups", resourceCulture);
            }
        }
        public static string AlwaysOn {
            get {
                return ResourceManager.GetString("AlwaysOn", resourceCulture);
            }
        }
        public static string AlwaysonBackups {
            get {
                return ResourceManager.GetString("AlwaysonBackups", resourceCulture);
            }
        }
        public static string AlwaysOnNode {
            get {
                return ResourceManager.GetString("AlwaysOnNode", resourceCulture);
            }
        }
        public static string AlwaysOnPreferences {
            get {
                return ResourceManager.GetString("AlwaysOnPreferences", resourceCulture);
            }
        }
        public static string AmountOfDataProtected {
            get {
                return ResourceManager.GetString("AmountOfDataProtected", resourceCulture);
            }
        }
        public static string AmountOfDataRecovered {
            get {
                return ResourceManager.GetString("AmountOfDataRecovered", resourceCulture);
            }
        }
        public static string ANameContainingLettersNumbersSpacesRequired {
            get {
                return ResourceManager.GetString("ANameContainingLettersNumbersSpacesRequired", resourceCulture);
            }
        }
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        public static string AnEmptyNtfsFolderIsRequired {
            get {
                return ResourceManager.GetString("AnEmptyNtfsFolderIsRequired", resourceCulture);
            }
        }
        public static string ANumericValueIsRequired {
            get {
                return ResourceManager.GetString("ANumericValueIsRequired", resourceCulture);
            }
        }
        public static string AnyReplica {
            get {
                return ResourceManager.GetString("AnyReplica", resourceCulture);
            }
        }
        public static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        public static string ApplyShortcut {
            get {
                return ResourceManager.GetString("ApplyShortcut", resourceCulture);
            }
        }
        public static string April {
            get {
                return ResourceManager.GetString("April", resourceCulture);
            }
        }
        public static string ArgumentException {
            get {
                return ResourceManager.GetString("ArgumentException", resourceCulture);
            }
        }
        public static string AScheduleNamedArgAlreadyExists {
            get {
                return ResourceManager.GetString("AScheduleNamedArgAlreadyExists", resourceCulture);
            }
        }
        public static string Attachment {
            get {
                return ResourceManager.GetString("Attachment", resourceCulture);
            }
        }
        public static string Attachments {
            get {
                return ResourceManager.GetString("Attachments", resourceCulture);
            }
        }
        public static string Attributes {
            get {
                return ResourceManager.GetString("Attributes", resourceCulture);
            }
        }
        public static string August {
            get {
                return ResourceManager.GetString("August", resourceCulture);
            }
        }
        public static string AutomaticRefreshShortcut {
            get {
                return ResourceManager.GetString("AutomaticRefreshShortcut", resourceCulture);
            }
        }
        public static string AvailableHere {
            get {
                return ResourceManager.GetString("AvailableHere", resourceCulture);
            }
        }
        public static string AValidClientAcceptorServiceHttpPortIsRequired {
            get {
                return ResourceManager.GetString("AValidClientAcceptorServiceHttpPortIsRequired", resourceCulture);
            }
        }
        public static string AValidClientAcceptorServiceNameIsRequired {
            get {
                return ResourceManager.GetString("AValidClientAcceptorServiceNameIsRequired", resourceCulture);
            }
        }
        public static string AValidClientAgentServiceNameIsRequired {
            get {
                return ResourceManager.GetString("AValidClientAgentServiceNameIsRequired", resourceCulture);
            }
        }
        public static string AValidClientNodeNameIsRequired {
            get {
                return ResourceManager.GetString("AValidClientNodeNameIsRequired", resourceCulture);
            }
        }
        public static string AValidClientOptionsFileNameIsRequired {
            get {
                return ResourceManager.GetString("AValidClientOptionsFileNameIsRequired", resourceCulture);
            }
        }
        public static string AverageCompressionRatio {
            get {
                return ResourceManager.GetString("AverageCompressionRatio", resourceCulture);
            }
        }
        public static string AverageDedupRatio {
            get {
                return ResourceManager.GetString("AverageDedupRatio", resourceCulture);
            }
        }
        public static string Backup {
            get {
                return ResourceManager.GetString("Backup", resourceCulture);
            }
        }
        public static string BackupActivity {
            get {
                return ResourceManager.GetString("BackupActivity", resourceCulture);
            }
        }
        public static string BackupAnExchangeComponent {
            get {
                return ResourceManager.GetString("BackupAnExchangeComponent", resourceCulture);
            }
        }
        public static string BackupDate {
            get {
                return ResourceManager.GetString("BackupDate", resourceCulture);
            }
        }
        public static string BackupDestination {
            get {
                return ResourceManager.GetString("BackupDestination", resourceCulture);
            }
        }
        public static string BackupDestinationHelp {
            get {
                return ResourceManager.GetString("BackupDestinationHelp", resourceCulture);
            }
        }
        public static string BackupFsComponentDescription {
            get {
                return ResourceManager.GetString("BackupFsComponentDescription", resourceCulture);
            }
        }
        public static string BackupLocation {
            get {
                return ResourceManager.GetString("BackupLocation", resourceCulture);
            }
        }
        public static string BackupMethod {
            get {
                return ResourceManager.GetString("BackupMethod", resourceCulture);
            }
        }
        public static string BackupMethodHelp {
            get {
                return ResourceManager.GetString("BackupMethodHelp", resourceCulture);
            }
        }
        public static string BackupMethodLegacy {
            get {
                return ResourceManager.GetString("BackupMethodLegacy", resourceCulture);
            }
        }
        public static string BackupMethodVMVSS {
            get {
                return ResourceManager.GetString("BackupMethodVMVSS", resourceCulture);
            }
        }
        public static string BackupMethodVSS {
            get {
                return ResourceManager.GetString("BackupMethodVSS", resourceCulture);
            }
        }
        public static string BackupPriorityOutOfRange {
            get {
                return ResourceManager.GetString("BackupPriorityOutOfRange", resourceCulture);
            }
        }
        public static string BackupTailLogDefName {
            get {
                return ResourceManager.GetString("BackupTailLogDefName", resourceCulture);
            }
        }
        public static string BackupTailLogDescription {
            get {
                return ResourceManager.GetString("BackupTailLogDescription", resourceCulture);
            }
        }
        public static string BackupType {
            get {
                return ResourceManager.GetString("BackupType", resourceCulture);
            }
        }
        public static string BackupTypeCopy {
            get {
                return ResourceManager.GetString("BackupTypeCopy", resourceCulture);
            }
        }
        public static string BackupTypeCopyFull {
            get {
                return ResourceManager.GetString("BackupTypeCopyFull", resourceCulture);
            }
        }
        public static string BackupTypeDiff {
            get {
                return ResourceManager.GetString("BackupTypeDiff", resourceCulture);
            }
        }
        public static string BackupTypeDiffFull {
            get {
                return ResourceManager.GetString("BackupTypeDiffFull", resourceCulture);
            }
        }
        public static string BackupTypeFile {
            get {
                return ResourceManager.GetString("BackupTypeFile", resourceCulture);
            }
        }
        public static string BackupTypeFull {
            get {
                return ResourceManager.GetString("BackupTypeFull", resourceCulture);
            }
        }
        public static string BackupTypeGroup {
            get {
                return ResourceManager.GetString("BackupTypeGroup", resourceCulture);
            }
        }
        public static string BackupTypeIncre {
            get {
                return ResourceManager.GetString("BackupTypeIncre", resourceCulture);
            }
        }
        public static string BackupTypeLog {
            get {
                return ResourceManager.GetString("BackupTypeLog", resourceCulture);
            }
        }
        public static string BackupTypeSet {
            get {
                return ResourceManager.GetString("BackupTypeSet", resourceCulture);
            }
        }
        public static string BaClientNeededForVss {
            get {
                return ResourceManager.GetString("BaClientNeededForVss", resourceCulture);
            }
        }
        public static string BadCredentials {
            get {
                return ResourceManager.GetString("BadCredentials", resourceCulture);
            }
        }
        public static string BatchRestoreAlt {
            get {
                return ResourceManager.GetString("BatchRestoreAlt", resourceCulture);
            }
        }
        public static string BatchRestoreArchiveMailbox {
            get {
                return ResourceManager.GetString("BatchRestoreArchiveMailbox", resourceCulture);
            }
        }
        public static string BatchRestoreMail {
            get {
                return ResourceManager.GetString("BatchRestoreMail", resourceCulture);
            }
        }
        public static string BatchRestorePST {
            get {
                return ResourceManager.GetString("BatchRestorePST", resourceCulture);
            }
        }
        public static string BatchRestorePublicFolder {
            get {
                return ResourceManager.GetString("BatchRestorePublicFolder", resourceCulture);
            }
        }
        public static string BatchRestoreUNICODEPST {
            get {
                return ResourceManager.GetString("BatchRestoreUNICODEPST", resourceCulture);
            }
        }
        public static string BestPracticeVssDiagnostics {
            get {
                return ResourceManager.GetString("BestPracticeVssDiagnostics", resourceCulture);
            }
        }
        public static string Both {
            get {
                return ResourceManager.GetString("Both", resourceCulture);
            }
        }
        public static string BrandNameFCM {
            get {
                return ResourceManager.GetString("BrandNameFCM", resourceCulture);
            }
        }
        public static string BrandNameTSM {
            get {
                return ResourceManager.GetString("BrandNameTSM", resourceCulture);
            }
        }
        public static string BrowseDatabases {
            get {
                return ResourceManager.GetString("BrowseDatabases", resourceCulture);
            }
        }
        public static string BrowseDestination {
            get {
                return ResourceManager.GetString("BrowseDestination", resourceCulture);
            }
        }
        public static string BrowseLogEntry {
            get {
                return ResourceManager.GetString("BrowseLogEntry", resourceCulture);
            }
        }
        public static string BrowseMailboxes {
            get {
                return ResourceManager.GetString("BrowseMailboxes", resourceCulture);
            }
        }
        public static string BrowseRestoreMailbox {
            get {
                return ResourceManager.GetString("BrowseRestoreMailbox", resourceCulture);
            }
        }
        public static string BufferMultipleError {
            get {
                return ResourceManager.GetString("BufferMultipleError", resourceCulture);
            }
        }
        public static string Bytes {
            get {
                return ResourceManager.GetString("Bytes", resourceCulture);
            }
        }
        public static string CadOrAgentIsNotInstalledIssue {
            get {
                return ResourceManager.GetString("CadOrAgentIsNotInstalledIssue", resourceCulture);
            }
        }
        public static string CadOrAgentIsNotInstalledResolution {
            get {
                return ResourceManager.GetString("CadOrAgentIsNotInstalledResolution", resourceCulture);
            }
        }
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }
        public static string CancelingInProgress {
            get {
                return ResourceManager.GetString("CancelingInProgress", resourceCulture);
            }
        }
        public static string Cancelled {
            get {
                return ResourceManager.GetString("Cancelled", resourceCulture);
            }
        }
        public static string CancelRefresh {
            get {
                return ResourceManager.GetString("CancelRefresh", resourceCulture);
            }
        }
        public static string CannotGetKey {
            get {
                return ResourceManager.GetString("CannotGetKey", resourceCulture);
            }
        }
        public static string CannotGetKeyTag {
            get {
                return ResourceManager.GetString("CannotGetKeyTag", resourceCulture);
            }
        }
        public static string CannotRepairEDB {
            get {
                return ResourceManager.GetString("CannotRepairEDB", resourceCulture);
            }
        }
        public static string CannotRestoreSystemVolume {
            get {
                return ResourceManager.GetString("CannotRestoreSystemVolume", resourceCulture);
            }
        }
        public static string CannotVerifyTsmConnection {
            get {
                return ResourceManager.GetString("CannotVerifyTsmConnection", resourceCulture);
            }
        }
        public static string CantLocateSetupMedia {
            get {
                return ResourceManager.GetString("CantLocateSetupMedia", resourceCulture);
            }
        }
        public static string CapacityLicensing {
            get {
                return ResourceManager.GetString("CapacityLicensing", resourceCulture);
            }
        }
        public static string CdoMapiCheck {
            get {
                return ResourceManager.GetString("CdoMapiCheck", resourceCulture);
            }
        }
        public static string CfgOptNodeNameMismatchIssue {
            get {
                return ResourceManager.GetString("CfgOptNodeNameMismatchIssue", resourceCulture);
            }
        }
        public static string CfgOptNodeNameMismatchResolution {
            get {
                return ResourceManager.GetString("CfgOptNodeNameMismatchResolution", resourceCulture);
            }
        }
        public static string ChangePwdForNode {
            get {
                return ResourceManager.GetString("ChangePwdForNode", resourceCulture);
            }
        }
        public static string ChangesCanOnlyBeSavedWhenCurrentReplicaIsPrimary {
            get {
                return ResourceManager.GetString("ChangesCanOnlyBeSavedWhenCurrentReplicaIsPrimary", resourceCulture);
            }
        }
        public static string ChangeShortcut {
            get {
                return ResourceManager.GetString("ChangeShortcut", resourceCulture);
            }
        }
        public static string ChangeTheSchedule {
            get {
                return ResourceManager.GetString("ChangeTheSchedule", resourceCulture);
            }
        }
        public static string ChangeTsmPasswordPrompt {
            get {
                return ResourceManager.GetString("ChangeTsmPasswordPrompt", resourceCulture);
            }
        }
        public static string Charts {
            get {
                return ResourceManager.GetString("Charts", resourceCulture);
            }
        }
        public static string CheckForCASReport {
            get {
                return ResourceManager.GetString("CheckForCASReport", resourceCulture);
            }
        }
        public static string CheckForDPExchangeReport {
            get {
                return ResourceManager.GetString("CheckForDPExchangeReport", resourceCulture);
            }
        }
        public static string CheckForMailboxReport {
            get {
                return ResourceManager.GetString("CheckForMailboxReport", resourceCulture);
            }
        }
        public static string CheckForOutlookReport {
            get {
                return ResourceManager.GetString("CheckForOutlookReport", resourceCulture);
            }
        }
        public static string CheckForUserRolesReport {
            get {
                return ResourceManager.GetString("CheckForUserRolesReport", resourceCulture);
            }
        }
        public static string CheckForValidCdoMapiFileReport {
            get {
                return ResourceManager.GetString("CheckForValidCdoMapiFileReport", resourceCulture);
            }
        }
        public static string ClickApplyToUpdate {
            get {
                return ResourceManager.GetString("ClickApplyToUpdate", resourceCulture);
            }
        }
        public static string ClickRefresh {
            get {
                return ResourceManager.GetString("ClickRefresh", resourceCulture);
            }
        }
        public static string ClientAcceptorServiceHttpPortConflict {
            get {
                return ResourceManager.GetString("ClientAcceptorServiceHttpPortConflict", resourceCulture);
            }
        }
        public static string ClientAcceptorServiceRestartRequired {
            get {
                return ResourceManager.GetString("ClientAcceptorServiceRestartRequired", resourceCulture);
            }
        }
        public static string CliModePsTextError {
            get {
                return ResourceManager.GetString("CliModePsTextError", resourceCulture);
            }
        }
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        public static string CloseDestinationActions {
            get {
                return ResourceManager.GetString("CloseDestinationActions", resourceCulture);
            }
        }
        public static string CloseExchangeMailbox {
            get {
                return ResourceManager.GetString("CloseExchangeMailbox", resourceCulture);
            }
        }
        public static string ClosePST {
            get {
                return ResourceManager.GetString("ClosePST", resourceCulture);
            }
        }
        public static string CloseRestoreMailbox {
            get {
                return ResourceManager.GetString("CloseRestoreMailbox", resourceCulture);
            }
        }
        public static string CloseSourceActions {
            get {
                return ResourceManager.GetString("CloseSourceActions", resourceCulture);
            }
        }
        public static string ClusterCheck {
            get {
                return ResourceManager.GetString("ClusterCheck", resourceCulture);
            }
        }
        public static string Clustered {
            get {
                return ResourceManager.GetString("Clustered", resourceCulture);
            }
        }
        public static string Cmdexe {
            get {
                return ResourceManager.GetString("Cmdexe", resourceCulture);
            }
        }
        public static string CmdletConfirmPassword {
            get {
                return ResourceManager.GetString("CmdletConfirmPassword", resourceCulture);
            }
        }
        public static string CmdletInputNewPassword {
            get {
                return ResourceManager.GetString("CmdletInputNewPassword", resourceCulture);
            }
        }
        public static string CmdletInputPassword {
            get {
                return ResourceManager.GetString("CmdletInputPassword", resourceCulture);
            }
        }
        public static string CmdletLgcy {
            get {
                return ResourceManager.GetString("CmdletLgcy", resourceCulture);
            }
        }
        public static string CmdletLoc {
            get {
                return ResourceManager.GetString("CmdletLoc", resourceCulture);
            }
        }
        public static string CmdletSrv {
            get {
                return ResourceManager.GetString("CmdletSrv", resourceCulture);
            }
        }
        public static string CommandEditor {
            get {
                return ResourceManager.GetString("CommandEditor", resourceCulture);
            }
        }
        public static string CommandEditorAction {
            get {
                return ResourceManager.GetString("CommandEditorAction", resourceCulture);
            }
        }
        public static string CommandMonitorCompletedWithBadStatus {
            get {
                return ResourceManager.GetString("CommandMonitorCompletedWithBadStatus", resourceCulture);
            }
        }
        public static string CommandType {
            get {
                return ResourceManager.GetString("CommandType", resourceCulture);
            }
        }
        public static string Compatibility {
            get {
                return ResourceManager.GetString("Compatibility", resourceCulture);
            }
        }
        public static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        public static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }
        public static string CompletedSuccessfully {
            get {
                return ResourceManager.GetString("CompletedSuccessfully", resourceCulture);
            }
        }
        public static string CompletedWithErrors {
            get {
                return ResourceManager.GetString("CompletedWithErrors", resourceCulture);
            }
        }
        public static string Completion {
            get {
                return ResourceManager.GetString("Completion", resourceCulture);
            }
        }
        public static string Component {
            get {
                return ResourceManager.GetString("Component", resourceCulture);
            }
        }
        public static string Components {
            get {
                return ResourceManager.GetString("Components", resourceCulture);
            }
        }
        public static string ComponentVersionNotSupportedRemotely {
            get {
                return ResourceManager.GetString("ComponentVersionNotSupportedRemotely", resourceCulture);
            }
        }
        public static string Compressed {
            get {
                return ResourceManager.GetString("Compressed", resourceCulture);
            }
        }
        public static string Compression {
            get {
                return ResourceManager.GetString("Compression", resourceCulture);
            }
        }
        public static string CompressionRatio {
            get {
                return ResourceManager.GetString("CompressionRatio", resourceCulture);
            }
        }
        public static string Computer {
            get {
                return ResourceManager.GetString("Computer", resourceCulture);
            }
        }
        public static string ComputerMustBeRebooted {
            get {
                return ResourceManager.GetString("ComputerMustBeRebooted", resourceCulture);
            }
        }
        public static string ComputerOnlyAllowedOnce {
            get {
                return ResourceManager.GetString("ComputerOnlyAllowedOnce", resourceCulture);
            }
        }
        public static string ConfigIssuesDetected {
            get {
                return ResourceManager.GetString("ConfigIssuesDetected", resourceCulture);
            }
        }
        public static string ConfigTSMWarning {
            get {
                return ResourceManager.GetString("ConfigTSMWarning", resourceCulture);
            }
        }
        public static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        public static string ConfigurationError {
            get {
                return ResourceManager.GetString("ConfigurationError", resourceCulture);
            }
        }
        public static string ConfigurationOption {
            get {
                return ResourceManager.GetString("ConfigurationOption", resourceCulture);
            }
        }
        public static string ConfigurationSettings {
            get {
                return ResourceManager.GetString("ConfigurationSettings", resourceCulture);
            }
        }
        public static string ConfiguredFalse {
            get {
                return ResourceManager.GetString("ConfiguredFalse", resourceCulture);
            }
        }
        public static string ConfigureDpExchange {
            get {
                return ResourceManager.GetString("ConfigureDpExchange", resourceCulture);
            }
        }
        public static string ConfigureDpFs {
            get {
                return ResourceManager.GetString("ConfigureDpFs", resourceCulture);
            }
        }
        public static string ConfigureDpSql {
            get {
                return ResourceManager.GetString("ConfigureDpSql", resourceCulture);
            }
        }
        public static string ConfiguredTrue {
            get {
                return ResourceManager.GetString("ConfiguredTrue", resourceCulture);
            }
        }
        public static string ConfigureRecoveryAgent {
            get {
                return ResourceManager.GetString("ConfigureRecoveryAgent", resourceCulture);
            }
        }
        public static string ConfigureRecoveryAgentFailed {
            get {
                return ResourceManager.GetString("ConfigureRecoveryAgentFailed", resourceCulture);
            }
        }
        public static string ConfigureServices {
            get {
                return ResourceManager.GetString("ConfigureServices", resourceCulture);
            }
        }
        public static string ConfiguresFlashCopyManagerLocalComputer {
            get {
                return ResourceManager.GetString("ConfiguresFlashCopyManagerLocalComputer", resourceCulture);
            }
        }
        public static string ConfigureTsmBeforeVerifying {
            get {
                return ResourceManager.GetString("ConfigureTsmBeforeVerifying", resourceCulture);
            }
        }
        public static string ConfigureTsmServer {
            get {
                return ResourceManager.GetString("ConfigureTsmServer", resourceCulture);
            }
        }
        public static string ConfigureVssRequestor {
            get {
                return ResourceManager.GetString("ConfigureVssRequestor", resourceCulture);
            }
        }
        public static string ConfirmTheTsmPwd {
            get {
                return ResourceManager.GetString("ConfirmTheTsmPwd", resourceCulture);
            }
        }
        public static string CongratsTitle {
            get {
                return ResourceManager.GetString("CongratsTitle", resourceCulture);
            }
        }
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        public static string ConnectedSuccessfully {
            get {
                return ResourceManager.GetString("ConnectedSuccessfully", resourceCulture);
            }
        }
        public static string ConnectedWithWarnings {
            get {
                return ResourceManager.GetString("ConnectedWithWarnings", resourceCulture);
            }
        }
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        public static string ConnectingTo {
            get {
                return ResourceManager.GetString("ConnectingTo", resourceCulture);
            }
        }
        public static string ConnectingToExistingRSG {
            get {
                return ResourceManager.GetString("ConnectingToExistingRSG", resourceCulture);
            }
        }
        public static string ConnectionInformation {
            get {
                return ResourceManager.GetString("ConnectionInformation", resourceCulture);
            }
        }
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        public static string CopyBackup {
            get {
                return ResourceManager.GetString("CopyBackup", resourceCulture);
            }
        }
        public static string CopyBackupWithoutInteg {
            get {
                return ResourceManager.GetString("CopyBackupWithoutInteg", resourceCulture);
            }
        }
        public static string CopyDiagnosticFilesTitle {
            get {
                return ResourceManager.GetString("CopyDiagnosticFilesTitle", resourceCulture);
            }
        }
        public static string CopyFullBackup {
            get {
                return ResourceManager.GetString("CopyFullBackup", resourceCulture);
            }
        }
        public static string CouldNotConnect {
            get {
                return ResourceManager.GetString("CouldNotConnect", resourceCulture);
            }
        }
        public static string CouldNotConnectTo {
            get {
                return ResourceManager.GetString("CouldNotConnectTo", resourceCulture);
            }
        }
        public static string CouldNotLocateScripts {
            get {
                return ResourceManager.GetString("CouldNotLocateScripts", resourceCulture);
            }
        }
        public static string CouldNotProcess {
            get {
                return ResourceManager.GetString("CouldNotProcess", resourceCulture);
            }
        }
        public static string CouldNotRemoveService {
            get {
                return ResourceManager.GetString("CouldNotRemoveService", resourceCulture);
            }
        }
        public static string CouldNotStartTheClientAcceptor {
            get {
                return ResourceManager.GetString("CouldNotStartTheClientAcceptor", resourceCulture);
            }
        }
        public static string CreateAScheduledTask {
            get {
                return ResourceManager.GetString("CreateAScheduledTask", resourceCulture);
            }
        }
        public static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        public static string CreateNewDestinationFolderDescription {
            get {
                return ResourceManager.GetString("CreateNewDestinationFolderDescription", resourceCulture);
            }
        }
        public static string CredentialsNeededForExchange {
            get {
                return ResourceManager.GetString("CredentialsNeededForExchange", resourceCulture);
            }
        }
        public static string CredSSPForExchange {
            get {
                return ResourceManager.GetString("CredSSPForExchange", resourceCulture);
            }
        }
        public static string CredSSPIsNeededForExchange {
            get {
                return ResourceManager.GetString("CredSSPIsNeededForExchange", resourceCulture);
            }
        }
        public static string CurrentReplicaIsNotPrimary {
            get {
                return ResourceManager.GetString("CurrentReplicaIsNotPrimary", resourceCulture);
            }
        }
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        public static string CustomConfiguration {
            get {
                return ResourceManager.GetString("CustomConfiguration", resourceCulture);
            }
        }
        public static string CustomConfigurationServiceRemovalTitle {
            get {
                return ResourceManager.GetString("CustomConfigurationServiceRemovalTitle", resourceCulture);
            }
        }
        public static string Customize {
            get {
                return ResourceManager.GetString("Customize", resourceCulture);
            }
        }
        public static string CustomSettings {
            get {
                return ResourceManager.GetString("CustomSettings", resourceCulture);
            }
        }
        public static string CutShortcut {
            get {
                return ResourceManager.GetString("CutShortcut", resourceCulture);
            }
        }
        public static string D_atabasename {
            get {
                return ResourceManager.GetString("D_atabasename", resourceCulture);
            }
        }
        public static string DagCheck {
            get {
                return ResourceManager.GetString("DagCheck", resourceCulture);
            }
        }
    }
}
