using Valmebex.Common;

using Capability.Contracts.Sql;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Ids for the wizard's prerequisite checks; values run in order from 0, so adding a member
    /// anywhere other than the end shifts every later value.
    /// </summary>
    public enum TaskId
    {
        MinimumOsLevel = 0,
        RestartRequired,
        RequiredHotfixes,
        WmiServiceCheck,
        DynamicVolumeCheck,
        PowerShellCheck,
        VSSProviders,
        MediaCheck,
        MinimumExchangeLevel,
        MinimumSqlLevel,
        MinimumVssRequestorLevel,
        LicenseCheckDpSql,
        LicenseCheckDpExchange,
        LicenseCheckFCM,
        ClusterCheck,
        DagCheck,
        InternetAccessCheck,
        CdoMapiCheck,
        MailboxRestorePrereqs,
        SqlServerWriterCheck
    }

    /// <summary>
    /// Ids for the wizard's setup steps, numbered in order from 0; the same ordering rule applies.
    /// </summary>
    public enum TaskId2
    {
        ProvisionDpSql = 0,
        ProvisionDpExchange,
        ProvisionVssRequestor,
        RegisterServiceCad,
        RegisterServiceAgent,
        ConfigureDpSql,
        ConfigureDpExchange,
        ConfigureVssRequestor,
        ConfigureServices,
        ScheduleHistoricalCapacity,
        CreateTsmMacro,
        ConfigureTsmServer,
        ConfigureDpFs,
        
    }

    public enum TaskId3
    {
        /// <summary>
        /// Non persistent snapshot
        /// </summary>
        NonPersistentSnapshot = 0,

        /// <summary>
        /// Persistent snapshots
        /// </summary>
        PersistentSnapshot
    }

    /// <summary>
    /// Starts at Pending = 0, so a default TaskState is Pending.
    /// </summary>
    public enum TaskState
    {
        Pending=0,
        InProgress,
        Passed,
        Failed,
        Warnings,
        Skipped,
        Cancelled
    }

    /// <summary>
    /// Counts of tasks in each TaskState plus overall progress; a default instance has all counts
    /// at zero and a null operationStatus.
    /// </summary>
    public struct TaskStatus
    {
        public int numPending;

        public int numInProgress;

        public int numPassed;

        public int numFailed;

        public int numWarnings;

        public int numSkipped;

        public int numCancelled;

        public int progressValue;

        public string operationStatus;
    }
}
