/*
 * Declares the Exchange manager's operations: backing up, restoring, deleting, mounting and
 * unmounting backups, recovering mailboxes through an RDB, FCM/TSM policy and VSS binding queries,
 * and reading or writing the configuration file. Most calls take an IExcContext that carries their
 * options. Results come back as an int, an IExcStatus, a single item or a list. A few void calls
 * hand their data back through ref parameters instead.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Common;
using Valmebex.Mapi;

namespace Capability.Contracts.Exchange
{
    public interface ICapabilityManagerExc
    {
        /// <summary>
        /// Being a settable delegate, it can be left null, so code that invokes it has to allow for
        /// that.
        /// </summary>
        Action<object> TraceMMC { get; set; }

        int DeleteExcBackup(IExcContext context);
        int RestoreExcBackup(IExcContext context);
        IExcStatus BackupExcComponent(IExcContext context);
        IExcInfoItem GetExchangeInfo(IExcContext context);
        List<IExcBackupItem> GetAllExcDbInfo(IExcContext context, string excServer);
        List<IExcRestoreItem> GetAllExcBackUps(IExcContext context);
        List<IExchangeTaskStatusDetailsProtect> FcmGetExchangeTaskStatusDetailsProtect();
        List<IExchangeTaskStatusDetailsRecover> FcmGetExchangeTaskStatusDetailsRecover();
        void addADPermissionToDB(string identity, bool inputIsMailbox, IExcContext context);
        void mountDatabase(string identity, bool mount, IExcContext context);
        /// <summary>
        /// Mailbox is passed by ref, so the implementation can hand back a different Mailbox object
        /// as well as change the one given.
        /// </summary>
        void getMailboxDN(ref Mailbox mailbox, IExcContext context);
        /// <summary>
        /// The call returns nothing, so whatever it yields reaches the caller only through these
        /// four ref variables.
        /// </summary>
        void getMAPIConnectionInfo(ref IExcVersion ver, ref string profileServer, ref string mailboxDN, ref string mailboxAlias, IExcContext context);
        /// <summary>
        /// Likewise returns nothing: its results can only come back in the four ref strings.
        /// </summary>
        void getCurUserMailbox(ref string profileServer, ref string mailboxAlias, ref string databaseName, ref string databaseStatus, IExcContext context);
        List<IExcMailBoxInfoItem> queryMailboxHistory(IExcContext context);
        void restoreMailboxDBintoRDB(IExcContext context, string mailbox, IExcRestoreItem mailboxDB, DateTime backupDate);
        void removeRDB(bool deleteFile, IExcContext context);
        void unloadExchangePowershell(IExcContext context);
        void keepExchangePowershellSession(bool keepSession, IExcContext context);
        List<Mailbox> getRDBMailboxes(IExcContext context);
        int pruneLogFile(IExcContext context);
        string getRDBName(IExcContext context);
        string getRDBPath(IExcContext context);
        string getPersonalizedServer(string mailboxGuid, IExcContext context);
        int BatchMailboxRestore(IExcContext context);
        ICommonManagedCapacity GetExcManagedCapacity(IExcContext context);
        ITsmConnectionInfo GetFcmTsmConnectionInformation(IExcContext context);
        IExcStatus SetTsmPswd(IExcContext context);
        ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup();
        ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore();
        List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IExcContext context);
        List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB();
        List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy();
        List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType();
        List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo();
        IExcStatus AddFcmPolicyInfo(IExcContext context);
        IExcStatus CopyFcmPolicyInfo(IExcContext context);
        IExcStatus RemoveFcmPolicyInfo(IExcContext context);
        IExcStatus UpdateFcmPolicyInfo(IExcContext context);
        bool isDeletedMailbox(string alias, IExcContext context);
        bool isUserInOrganizationManagementGroup(IExcContext context);
        /// <summary>
        /// targetFolder is ref, so the folder the call settles on can be written back to the
        /// caller; the bad-item limit arrives here as an int.
        /// </summary>
        int restoreMailboxToFolder(string targetAlias, string sourceDisplayName, ref string targetFolder, int mailboxBadItemLimit, IExcContext context);
        void getRecoveryTargetName(ref string recoveryTargetName, IExcContext context);
        int Cancel();
        IExcStatus MountExcBackup(IExcContext context);
        IExcStatus UnmountExcBackup(IExcContext context);
        IExcConfigFile GetTdpConfig(IExcContext context);
        void SetTdpConfig(IExcContext context, IExcConfigFile configFile);
        void SetExcCfgItemToCfgFile(IExcContext context, string Name, string Value);
        void openMailEDBFile(IExcContext context);
        void recoverEDB(IExcContext context);
        void repairEDB(IExcContext context);
    }
}
