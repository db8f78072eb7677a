/*
 * Holds the Exchange configuration file's settings as one string per setting, so numbers, flags
 * and dates all stay text and any parsing is left to the code that reads them.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcConfigFile
    {
        string BackupDestination { get; set; }
        string BackupMethod { get; set; }
        string CapacityInfoInterval { get; set; }
        string CapacityInfoLocation { get; set; }
        string LocalDsmAgentNode { get; set; }
        string RemoteDsmAgentNode { get; set; }
        string TempDbRestorePath { get; set; }
        string TempLogRestorePath { get; set; }
        string ClientAcessServer { get; set; }
        /// <summary>
        /// This is text here, while IExcContext.MailboxRestoreUnread is a bool, so moving the value
        /// between them needs a conversion.
        /// </summary>
        string MailboxRestoreUnread { get; set; }
        string MountWait { get; set; }
        string StoreMailboxInfo { get; set; }
        string ImportVssSnapshotOnlyWhenNeeded { get; set; }
        string StopServicesOnIr { get; set; }
        string Buffers { get; set; }
        string BufferSize { get; set; }
        string ApplyAllLogs { get; set; }
        string ApplyRestoredLogs { get; set; }
        /// <summary>
        /// restoreMailboxToFolder takes this limit as an int, so the text must be parsed before it
        /// is passed on.
        /// </summary>
        string MailboxBadItemLimit { get; set; }
        string DagNode { get; set; }
        string Language { get; set; }
        string DateFormat { get; set; }
        string TimeFormat { get; set; }
        string NumberFormat { get; set; }
        string LogFile { get; set; }
        string LogPrune { get; set; }
        string TempMailboxAlias { get; set; }
        string LastPruneDate { get; set; }
        string VEBACKUPNode { get; set; }
        string VMCHost { get; set; }
        string VMCUser { get; set; }
        string VMCPassword { get; set; }
    }
}
