namespace Valmebex.Resources.Messages {
    using System;
    
    
    public partial class FmString {
        
        /// <summary>
        ///   Looks up a localized string similar to Verify all items in the selection, but do not actually run the selection..
        /// </summary>
        public static string VerifyOnlyOptDescription {
            get {
                return ResourceManager.GetString("VerifyOnlyOptDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View and update job properties..
        /// </summary>
        public static string ViewAndUpdateProperties {
            get {
                return ResourceManager.GetString("ViewAndUpdateProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View diagnostic file.
        /// </summary>
        public static string ViewDiagnosticFile {
            get {
                return ResourceManager.GetString("ViewDiagnosticFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Virtual machine server settings.
        /// </summary>
        public static string VMServerSettings {
            get {
                return ResourceManager.GetString("VMServerSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume &lt;Volume GUID path&gt; may not be exposed.
        /// </summary>
        public static string VolumeExpose {
            get {
                return ResourceManager.GetString("VolumeExpose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume name.
        /// </summary>
        public static string VolumeName {
            get {
                return ResourceManager.GetString("VolumeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume GUID path.
        /// </summary>
        public static string VolumePath {
            get {
                return ResourceManager.GetString("VolumePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volumes.
        /// </summary>
        public static string Volumes {
            get {
                return ResourceManager.GetString("Volumes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume Selection.
        /// </summary>
        public static string VolumeSelection {
            get {
                return ResourceManager.GetString("VolumeSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume &lt;Volume GUID path&gt; may not be unexposed.
        /// </summary>
        public static string VolumeUnexpose {
            get {
                return ResourceManager.GetString("VolumeUnexpose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Exchange transaction logs.
        /// </summary>
        public static string VssAltStagingDirExchange {
            get {
                return ResourceManager.GetString("VssAltStagingDirExchange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File System.
        /// </summary>
        public static string VssAltStagingDirFileSystem {
            get {
                return ResourceManager.GetString("VssAltStagingDirFileSystem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The following volume&apos;s paths did not match the criteria specified for the alternate staging directory path.
        ///
        ///Affected Volume: {0}
        ///Path: {1}.
        /// </summary>
        public static string VssAltStagingDirNoMatch {
            get {
                return ResourceManager.GetString("VssAltStagingDirNoMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alternate staging directory path.
        /// </summary>
        public static string VssAltStagingDirPath {
            get {
                return ResourceManager.GetString("VssAltStagingDirPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The Alternate staging directory path is not on a CSV Group..
        /// </summary>
        public static string VssAltStagingDirPathIsNotOnCSVResolution {
            get {
                return ResourceManager.GetString("VssAltStagingDirPathIsNotOnCSVResolution", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modify the alternate staging directory portion of the Wizard&apos;s VSS registry value..
        /// </summary>
        public static string VssAltStagingDirResolveStep1 {
            get {
                return ResourceManager.GetString("VssAltStagingDirResolveStep1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify you are running the Wizard on a CSV Group owner and try again..
        /// </summary>
        public static string VssAltStagingDirResolveStep2 {
            get {
                return ResourceManager.GetString("VssAltStagingDirResolveStep2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SQL Server.
        /// </summary>
        public static string VssAltStagingDirSQL {
            get {
                return ResourceManager.GetString("VssAltStagingDirSQL", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Requestor (e.g. NTBackup).
        /// </summary>
        public static string VssAltStagingDirVssRequestor {
            get {
                return ResourceManager.GetString("VssAltStagingDirVssRequestor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specified value.
        /// </summary>
        public static string VssAltStagingDirWizardValue {
            get {
                return ResourceManager.GetString("VssAltStagingDirWizardValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Backup.
        /// </summary>
        public static string VSSBackup {
            get {
                return ResourceManager.GetString("VSSBackup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Backup limit (GB).
        /// </summary>
        public static string VssBackupLimit {
            get {
                return ResourceManager.GetString("VssBackupLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Writers.
        /// </summary>
        public static string VSSCategory {
            get {
                return ResourceManager.GetString("VSSCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Snapshot Diagnostics.
        /// </summary>
        public static string VSSDiagnostics {
            get {
                return ResourceManager.GetString("VSSDiagnostics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Snapshot Diagnostics Report.
        /// </summary>
        public static string VssDiagnosticsWizard {
            get {
                return ResourceManager.GetString("VssDiagnosticsWizard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Information.
        /// </summary>
        public static string VssInformation {
            get {
                return ResourceManager.GetString("VssInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Windows Server 2003 and newer VSS-aware Requestor..
        /// </summary>
        public static string VssOpsRequireRequestor {
            get {
                return ResourceManager.GetString("VssOpsRequireRequestor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Options.
        /// </summary>
        public static string VSSOptions {
            get {
                return ResourceManager.GetString("VSSOptions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS policy binding.
        /// </summary>
        public static string VssPolicyBinding {
            get {
                return ResourceManager.GetString("VssPolicyBinding", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Provider.
        /// </summary>
        public static string VssProviders {
            get {
                return ResourceManager.GetString("VssProviders", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Requestor.
        /// </summary>
        public static string VSSRequestor {
            get {
                return ResourceManager.GetString("VSSRequestor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Requestor issue.
        /// </summary>
        public static string VssRequestorIsNotInstalledIssue {
            get {
                return ResourceManager.GetString("VssRequestorIsNotInstalledIssue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Install the VSS requestor..
        /// </summary>
        public static string VssRequestorIsNotInstalledResolution {
            get {
                return ResourceManager.GetString("VssRequestorIsNotInstalledResolution", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Restore.
        /// </summary>
        public static string VSSRestore {
            get {
                return ResourceManager.GetString("VSSRestore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VSS Snapshot Tests.
        /// </summary>
        public static string VSSSnapshotTests {
            get {
                return ResourceManager.GetString("VSSSnapshotTests", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Snapshot(s) will be deleted.
        /// </summary>
        public static string VssTestCascadeDeletionWarning {
            get {
                return ResourceManager.GetString("VssTestCascadeDeletionWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WaitForTapeMounts FileInformation.
        /// </summary>
        public static string WaitForTapeMountsFileInformationDefName {
            get {
                return ResourceManager.GetString("WaitForTapeMountsFileInformationDefName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WaitForTapeMounts Restore.
        /// </summary>
        public static string WaitForTapeMountsRestoreDefName {
            get {
                return ResourceManager.GetString("WaitForTapeMountsRestoreDefName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting.
        /// </summary>
        public static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warnings.
        /// </summary>
        public static string Warnings {
            get {
                return ResourceManager.GetString("Warnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to was not found.
        /// </summary>
        public static string WasNotFound {
            get {
                return ResourceManager.GetString("WasNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wednesday.
        /// </summary>
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weekly.
        /// </summary>
        public static string Weekly {
            get {
                return ResourceManager.GetString("Weekly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weeks.
        /// </summary>
        public static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Which volumes do you want to test?.
        /// </summary>
        public static string WhichVolumesToTest {
            get {
                return ResourceManager.GetString("WhichVolumesToTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whole Page.
        /// </summary>
        public static string WholePage {
            get {
                return ResourceManager.GetString("WholePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Windows Client.
        /// </summary>
        public static string WindowsClient {
            get {
                return ResourceManager.GetString("WindowsClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Windows Server.
        /// </summary>
        public static string WindowsServer {
            get {
                return ResourceManager.GetString("WindowsServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wizards.
        /// </summary>
        public static string Wizards {
            get {
                return ResourceManager.GetString("Wizards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WMI service check.
        /// </summary>
        public static string WmiServiceCheck {
            get {
                return ResourceManager.GetString("WmiServiceCheck", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Working.
        /// </summary>
        public static string Working {
            get {
                return ResourceManager.GetString("Working", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XIV storage system.
        /// </summary>
        public static string XIVStorageSystem {
            get {
                return ResourceManager.GetString("XIVStorageSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom in.
        /// </summary>
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom in or out of the chart..
        /// </summary>
        public static string ZoomInOrOutOfTheChart {
            get {
                return ResourceManager.GetString("ZoomInOrOutOfTheChart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom&#xD;&#xA;out.
        /// </summary>
        public static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", resourceCulture);
            }
        }
    }
}
