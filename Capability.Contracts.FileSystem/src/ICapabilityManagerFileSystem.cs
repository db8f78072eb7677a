/*
 * Declares the file-system manager's operations: listing, backing up, restoring, deleting,
 * mounting and unmounting backups, reading and writing its configuration, and TSM connection,
 * policy and VSS binding calls. Most calls take an IFsContext and return an IFsStatus. For
 * GetFsBackup, for example, the returned value holds only an RC and messages.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Common;

namespace Capability.Contracts.FileSystem
{
    public interface ICapabilityManagerFileSystem
    {
        Action<object> TraceMMC { get; set; }

        IFsStatus PruneLogFile(IFsContext context);
        IFsStatus GetFsBackup(IFsContext context);
        IFsStatus GetFsComponent(IFsContext context);
        IFsStatus GetFsManagedCapacity(IFsContext context);
        IFsStatus BackupFsComponent(IFsContext context);
        IFsStatus RestoreFsBackup(IFsContext context);
        IFsStatus DeleteFsBackup(IFsContext context);
        IFsStatus MountFsBackup(IFsContext context);
        IFsStatus UnmountFsBackup(IFsContext context);
        IFsConfigFile GetFsConfig(IFsContext context);
        IFsStatus SetFsConfig(IFsContext context);
        ITsmConnectionInfo GetFcmTsmConnectionInformation(IFsContext context);
        IFsStatus SetTsmPswd(IFsContext context);
        ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup();
        ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore();
        List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IFsContext context);
        List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB();
        /// <summary>
        /// Unlike the Exchange contract's method of the same name, this one takes a context.
        /// </summary>
        List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy(IFsContext context);
        List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType();
        List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo();
        IFsStatus AddFcmPolicyInfo(IFsContext context);
        IFsStatus CopyFcmPolicyInfo(IFsContext context);
        IFsStatus RemoveFcmPolicyInfo(IFsContext context);
        IFsStatus UpdateFcmPolicyInfo(IFsContext context);
        /// <summary>
        /// Returns void, while the Exchange contract's Cancel returns an int.
        /// </summary>
        void Cancel();
        IFsStatus RemoveFcmVssBindingPolicy(IFsContext context);
        IFsStatus AddFcmVssBindingPolicy(IFsContext context);
        IFsStatus UpdateFcmVssBindingPolicy(IFsContext context);
    }
}
