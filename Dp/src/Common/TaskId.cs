/*
 * Numbers the prerequisite checks an install wizard can run. Each member has an explicit integer,
 * so its stored or compared value stays the same even if members are reordered or new ones are
 * inserted.
 */
namespace Dp.Common
{
    /// <summary>
    /// Set of common prerequisite tasks that can be used for install wizard pages.
    /// </summary>
    public enum TaskId
    {
        /// <summary>
        /// None is zero, so a default or uninitialized TaskId reads as no task.
        /// </summary>
        None = 0,

        // Pre-Configuration tasks...
        MinimumOsLevel = 1,
        RestartRequired = 2,
        RequiredHotfixes = 3,
        WmiServiceCheck = 4,
        DynamicVolumeCheck = 5,
        PowerShellCheck = 6,
        VSSProviders = 7,
        MediaCheck = 8,
        MinimumExchangeLevel = 9,
        MinimumSqlLevel = 10,
        MinimumVssRequestorLevel = 11,
        LicenseCheckDpSql = 12,
        LicenseCheckDpExchange = 13,
        LicenseCheckFCM = 14,
        ClusterCheck = 15,
        DagCheck = 16,
        InternetAccessCheck = 17,
        CdoMapiCheck = 18,
        MailboxRestorePrereqs = 19,
        SqlServerWriterCheck = 20,
        LicenseCheckFCMorDpExchange = 21,
        UserRolesCheck = 22,
        ResyncLunCheck = 23
    }
}
