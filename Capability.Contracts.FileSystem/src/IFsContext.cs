/*
 * Carries one file-system request between the caller and the ICapabilityManagerFileSystem calls,
 * on top of the shared IContext. Besides input switches and strings, it holds lists of components,
 * backup items and backups, a config file, managed-capacity details and a Status. All of these are
 * settable, so calls that return only an IFsStatus have room here to pass other data back.
 */
using Capability.Contracts.Common;
using System.Collections.Generic;
using System.Management.Automation;

namespace Capability.Contracts.FileSystem
{
    public interface IFsContext : IContext
    {
        bool GetCommandOnly { get; set; }
        bool All { get; set; }
        bool Raw { get; set; }
        bool InstantRestore { get; set; }
        bool Offload { get; set; }
        bool StandaloneMode { get; set; }
        int LogRetentionDays { get; set; }
        string BackupDestination { get; set; }
        string PreSnapshotCmd { get; set; }
        string PostSnapshotCmd { get; set; }
        string FromServer { get; set; }
        string newTsmPwd { get; set; }
        /// <summary>
        /// Both retention values are strings, not numbers.
        /// </summary>
        string PolicyVersRetain { get; set; }
        string PolicyDaysRetain { get; set; }
        string ComputerName { get; set; }
        List<string> CommandList { get; set; }
        List<IFsComponent> ComponentList { get; set; }
        List<IFsBackupItem> BackupItemList { get; set; }
        List<IFsBackup> BackupList { get; set; }
        IFsConfigFile CfgFile { get; set; }
        ICommonManagedCapacity ManagedCapacityDetails { get; set; }
        IFsStatus Status { get; set; }
        CommonTaskStatus CommonStatusDelegate { get; set; }
        ITsmFcmVssBindingPolicy vssBindingPolicy { get; set; }
        PSCredential Credential { get; set; }
    }
}
