namespace Dp.Client
{
    /// <summary>
    /// Types of possible activities to be reported to Activity Monitor
    /// </summary>
    public enum DpActivityType
    {
        /// <summary>
        /// Unknown or blank
        /// </summary>
        None = 0,
        /// <summary>
        /// VSS Backup job
        /// </summary>
        BackupVss,
        /// <summary>
        /// VSS Restore job
        /// </summary>
        RestoreVss,
        /// <summary>
        /// Legacy Backup (does not include "Backup with Offload")
        /// </summary>
        BackupLegacy,
        /// <summary>
        /// Legacy Restore (NOT IMplemented yet for Legacy restore)
        /// </summary>
        RestoreLegacy,
        /// <summary>
        /// FCM Item Restore Begin (FCM Restoring)
        /// </summary>
        RestoreImrBegin,
        /// <summary>
        /// FCM Item Restore Completion
        /// </summary>
        RestoreImr,
        /// <summary>
        /// Backup Unknown which VSS or Legacy; Deprecated, but must remain in the list of constants because the number is assigned by the ordinal of the constant; add the one to the right position
        /// </summary>
        Backup,
        /// <summary>
        /// Restore Unknown which VSS or Legacy; Deprecated, but must remain in the list of constants because the number is assigned by the ordinal of the constant; add the one to the right position
        /// </summary>
        Restore        
    }
}
