/*
 * Carries one Exchange request between the caller and the ICapabilityManagerExc calls, adding
 * Exchange options to the shared IContext. Every property has a setter, so the caller can fill an
 * instance, the manager can read it and write back to it, and Status is the slot typed for an
 * outcome. Most switches are bools, but some values that look numeric or boolean, such as
 * SkipIntegrityCheck, backupDate and backupTime, are held as strings. Credential uses PowerShell's
 * PSCredential type.
 */
using Capability.Contracts.Common;
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Capability.Contracts.Exchange
{
    public interface IExcContext : IContext
    {
        string RefreshFilterName { get; set; }
        bool GetCommandOnly { get; set; }
        bool All { get; set; }
        bool Raw { get; set; }
        bool MailboxRestoreUnread { get; set; }
        bool UseExistingRDB { get; set; }
        bool KeepRDB { get; set; }
        bool ExcludeDumpster { get; set; }
        string[] Command { get; set; }
        int LogRetentionDays { get; set; }
        string ExcServer { get; set; }
        string BackupType { get; set; }
        string BackupDestination { get; set; }
        bool Offload { get; set; }
        /// <summary>
        /// Text rather than bool, unlike Offload just above, so readers have to compare it as a
        /// string.
        /// </summary>
        string SkipIntegrityCheck { get; set; }
        string newTsmPwd { get; set; }
        List<string> Components { get; set; }
        IExcStatus Status { get; set; }
        /// <summary>
        /// The per-component restore options; each IExcRestoreComponent can name its own server,
        /// destination and target database.
        /// </summary>
        List<IExcRestoreComponent> RestoreComponents { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        CommonTaskStatus commonStatusDelegate { get; set; }
        string mailboxList { get; set; }
        string mailboxDestination { get; set; }
        string mailboxOrigLocation { get; set; }
        List<string> mailboxFilter { get; set; }
        string backupDate { get; set; }
        string backupTime { get; set; }
        string MailboxGUID { get; set; }
        /// <summary>
        /// Unsigned, so the interval cannot be negative; zero is the smallest value it can hold.
        /// </summary>
        uint MinimunBackupInterval { get; set; }
        string DAGNode { get; set; }
        bool PreferDAGPassive { get; set; }
        string ExcludeDB { get; set; }
        bool ExcludeNonDAGDbs { get; set; }
        bool ExcludeDAGActive { get; set; }
        bool ExcludeDAGPassive { get; set; }
        bool MountWait { get; set; }
        string ClientAccessServer { get; set; }
        string TempLogRestorePath { get; set; }
        string TempDbRestorePath { get; set; }
        string TempMailboxAlias { get; set; }
        string ComputerName { get; set; }
        PSCredential Credential { get; set; }
        string EDBFilePath { get; set; }
        string EDBLogFilePath { get; set; }
        bool DeleteRDBFiles { get; set; }
        int OlderThan { get; set; }
        bool bIMRQuery { get; set; }
        bool UpdateMailboxInfoOnly { get; set; }
    }
}
