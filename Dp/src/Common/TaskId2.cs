namespace Dp.Common
{
    /// <summary>
    /// Set of common configuration tasks that can be used for install wizard custom pages.
    /// </summary>
    public enum TaskId2
    {
        /// <summary>
        /// None = 0 is the default for an unset field and means no configuration task.
        /// </summary>
        None = 0,
        //  Configuration tasks...
        ProvisionDpSql = 1,
        /// <summary>
        /// The values are assigned explicitly, so keep each number fixed once it is in use and give
        /// a new task the next free number, currently 17.
        /// </summary>
        ProvisionDpExchange = 2,
        ProvisionVssRequestor = 3,
        RegisterServiceCad = 4,
        RegisterServiceAgent = 5,
        ConfigureDpSql = 6,
        ConfigureDpExchange = 7,
        ConfigureVssRequestor = 8,
        ConfigureServices = 9,
        ScheduleHistoricalCapacity = 10,
        CreateTsmMacro = 11,
        ConfigureTsmServer = 12,
        ConfigureDpFs = 13,
        ProvisionRecoveryAgent = 14,
        ConfigureRecoveryAgent = 15,
        ConfigurePropertySetting = 16
    }
}
