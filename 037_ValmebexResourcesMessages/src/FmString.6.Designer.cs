namespace Valmebex.Resources.Messages {
    using System;
    
    
    public partial class FmString {
        public static string None { get { return ResourceManager.GetString("None", resourceCulture); } }
        public static string No { get { return ResourceManager.GetString("No", resourceCulture); } }
        public static string LangChineseSimplified { get { return ResourceManager.GetString("LangChineseSimplified", resourceCulture); } }
        public static string LangChineseTraditional { get { return ResourceManager.GetString("LangChineseTraditional", resourceCulture); } }
        public static string LangEnglish { get { return ResourceManager.GetString("LangEnglish", resourceCulture); } }
        public static string LangFrench { get { return ResourceManager.GetString("LangFrench", resourceCulture); } }
        public static string LangGerman { get { return ResourceManager.GetString("LangGerman", resourceCulture); } }
        public static string LangItalian { get { return ResourceManager.GetString("LangItalian", resourceCulture); } }
        public static string LangJapanese { get { return ResourceManager.GetString("LangJapanese", resourceCulture); } }
        public static string LangKorean { get { return ResourceManager.GetString("LangKorean", resourceCulture); } }
        public static string LangPortuguese { get { return ResourceManager.GetString("LangPortuguese", resourceCulture); } }
        public static string LangSpanish { get { return ResourceManager.GetString("LangSpanish", resourceCulture); } }
        public static string InstalledTrue { get { return ResourceManager.GetString("InstalledTrue", resourceCulture); } }
        public static string InstalledFalse { get { return ResourceManager.GetString("InstalledFalse", resourceCulture); } }
        public static string NoSnapshotsDetected { get { return ResourceManager.GetString("NoSnapshotsDetected", resourceCulture); } }
        public static string PleaseProvideThisInformationToDevelopment { get { return ResourceManager.GetString("PleaseProvideThisInformationToDevelopment", resourceCulture); } }
        public static string InstallLangPackForDpSqlFailed { get { return ResourceManager.GetString("InstallLangPackForDpSqlFailed", resourceCulture); } }
        public static string InstallLangPackForDpExchangeFailed { get { return ResourceManager.GetString("InstallLangPackForDpExchangeFailed", resourceCulture); } }
        public static string InstallLangPackForVssRequestorFailed { get { return ResourceManager.GetString("InstallLangPackForVssRequestorFailed", resourceCulture); } }
        public static string OperationPending { get { return ResourceManager.GetString("OperationPending", resourceCulture); } }
        public static string Pending { get { return ResourceManager.GetString("Pending", resourceCulture); } }
        public static string InProgress { get { return ResourceManager.GetString("InProgress", resourceCulture); } }
        public static string Passed { get { return ResourceManager.GetString("Passed", resourceCulture); } }
        public static string ImportPowerShellModules { get { return ResourceManager.GetString("ImportPowerShellModules", resourceCulture); } }
        public static string January { get { return ResourceManager.GetString("January", resourceCulture); } }
        public static string March { get { return ResourceManager.GetString("March", resourceCulture); } }
        public static string May { get { return ResourceManager.GetString("May", resourceCulture); } }
        public static string June { get { return ResourceManager.GetString("June", resourceCulture); } }
        public static string July { get { return ResourceManager.GetString("July", resourceCulture); } }
        public static string Octomber { get { return ResourceManager.GetString("Octomber", resourceCulture); } }
        public static string November { get { return ResourceManager.GetString("November", resourceCulture); } }
        public static string Last { get { return ResourceManager.GetString("Last", resourceCulture); } }
        public static string Monday { get { return ResourceManager.GetString("Monday", resourceCulture); } }
        public static string Hourly { get { return ResourceManager.GetString("Hourly", resourceCulture); } }
        public static string Monthly { get { return ResourceManager.GetString("Monthly", resourceCulture); } }
        public static string ProtectsExchangeServerData { get { return ResourceManager.GetString("ProtectsExchangeServerData", resourceCulture); } }
        public static string LicensedComponentsReport { get { return ResourceManager.GetString("LicensedComponentsReport", resourceCulture); } }
        public static string Licensed { get { return ResourceManager.GetString("Licensed", resourceCulture); } }
        public static string HistoricalManagedCapacityReport { get { return ResourceManager.GetString("HistoricalManagedCapacityReport", resourceCulture); } }
        public static string ManagedCapacity { get { return ResourceManager.GetString("ManagedCapacity", resourceCulture); } }
        public static string NoDataToDisplay { get { return ResourceManager.GetString("NoDataToDisplay", resourceCulture); } }
        public static string LanguagePack { get { return ResourceManager.GetString("LanguagePack", resourceCulture); } }
        public static string IBMSystemStorageForVSSAndVDSProvider { get { return ResourceManager.GetString("IBMSystemStorageForVSSAndVDSProvider", resourceCulture); } }
        public static string IbmXivVssProvider { get { return ResourceManager.GetString("IbmXivVssProvider", resourceCulture); } }
        public static string InstalledSoftwareReport { get { return ResourceManager.GetString("InstalledSoftwareReport", resourceCulture); } }
        public static string Name { get { return ResourceManager.GetString("Name", resourceCulture); } }
        public static string Information { get { return ResourceManager.GetString("Information", resourceCulture); } }
        public static string IssueMessage { get { return ResourceManager.GetString("IssueMessage", resourceCulture); } }
    }
}
