/*
 * Holds the settings of an Exchange configuration file as one string property per option, with no
 * parsing or validation. Most property names follow the option-name constants in
 * ExchangeSettingConstants, such as BackupDestination for OPTBACKUPDESTINATION and Buffers for
 * OPTBUFFERS.
 */
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcConfigFile: IExcConfigFile
    {

        public string BackupDestination { get; set; }
        public string BackupMethod { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
        public string LocalDsmAgentNode { get; set; }
        public string RemoteDsmAgentNode { get; set; }
        public string TempDbRestorePath { get; set; }
        public string TempLogRestorePath { get; set; }
        public string ClientAcessServer { get; set; }
        public string MailboxRestoreUnread { get; set; }
        public string MountWait { get; set; }
        public string StoreMailboxInfo { get; set; }
        public string ImportVssSnapshotOnlyWhenNeeded { get; set; }
        public string StopServicesOnIr { get; set; }
        /// <summary>
        /// Buffers, BufferSize and MountWait stay strings here, unlike the bool MountWait in
        /// ExcContext, so turning them into numbers or flags falls to whoever reads them.
        /// ExchangeSettingConstants gives defaults of 3 and 1024 for the two buffer settings.
        /// </summary>
        public string Buffers { get; set; }
        public string BufferSize { get; set; }
        public string ApplyAllLogs { get; set; }
        public string ApplyRestoredLogs { get; set; }
        public string MailboxBadItemLimit { get; set; }
        public string DagNode { get; set; }
        // language prefs
        public string Language { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string NumberFormat { get; set; }
        // trace prefs
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
        // run-time fields
        public string TempMailboxAlias { get; set; }
        public string LastPruneDate { get; set; }
        /// <summary>
        /// The name VEBACKUPNode matches the value of VEBACKUPNODENAME in ExchangeSettingConstants.
        /// </summary>
        public string VEBACKUPNode { get; set; }
        public string VMCHost { get; set; }
        public string VMCUser { get; set; }
        public string VMCPassword { get; set; }
}
}
