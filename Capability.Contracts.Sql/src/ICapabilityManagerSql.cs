/*
 * Declares the SQL Server operations one manager object offers: listing databases and file groups,
 * reading and writing configuration items, backing up, listing and restoring backups, mounting,
 * inactivating and deleting them, pruning logs, and reading or changing TSM connection, binding
 * and policy data. Most methods take one ISqlContext as their only input, so everything an
 * operation needs travels in that one object. Cancel, the two task-status lookups and the six
 * parameterless TSM queries take no context. Results come back as item lists, an ISqlStatus or a
 * bare int.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Capability.Contracts.Common;
namespace Capability.Contracts.Sql
{
    public interface ICapabilityManagerSql
    {
        // Instance Level ---------------------------------------------------------------------------------------------------------------

        #region Common
        int Cancel();

        /// <summary>
        /// Tracing sink typed as Action&lt;object&gt;; because it can also be read, a caller can
        /// keep the current one before assigning its own and put it back afterwards.
        /// </summary>
        Action<object> TraceMMC
        {
            set;
            get;
        }

        #endregion

        // Get Information --------------------------------------------------------------------------------------------------------------
        List<ISqlBackupItem> GetSqlBackupItemInfo(ISqlContext context);

        List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(ISqlContext context);

        List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(ISqlContext context);
        /// <summary>
        /// Write side of the read above; its only input is the context, whose CfgOptionList holds
        /// ISqlCfgItem pairs, the same type the read returns.
        /// </summary>
        int SetSqlCfgDataToCfgFile(ISqlContext context);  

        // Backups ----------------------------------------------------------------------------------------------------------------------
        int BackupSqlDbItems(ISqlContext context);

        /// <summary>
        /// Separate from BackupSqlDbItems; the context carries GroupList and FileList for the
        /// group, file and set kinds of BackupType.
        /// </summary>
        int BackupSqlDbGroupFileSetItems(ISqlContext context);

        // Restores ---------------------------------------------------------------------------------------------------------------------
        List<ISqlRestoreItem> GetSqlRestoreItems(ISqlContext context);

        /// <summary>
        /// Keyed by a task id string rather than a context, as is the recover variant below.
        /// </summary>
        List<ISqlTaskStatusDetailsProtect> GetSqlTaskStatusDetailsProtect(string taskId);

        List<ISqlTaskStatusDetailsRecover> GetSqlTaskStatusDetailsRecover(string taskId);

        int RestoreSqlDbItems(ISqlContext context);

        int InactivateSqlBackups(ISqlContext context);
        int DeleteSqlBackups(ISqlContext context);

        ICommonManagedCapacity GetSqlManagedCapacity(ISqlContext context);

        ITsmConnectionInfo GetFcmTsmConnectionInformation(ISqlContext context);
        ISqlStatus SetTsmPswd(ISqlContext context);
        /// <summary>
        /// These six TSM queries take no parameters, so their results cannot depend on any per-call
        /// context.
        /// </summary>
        ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup();
        ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore();
        List<ITsmFcmVssBindingDB>       GetTsmFcmVSSBindingDB();
        List<ITsmFcmVssBindingBackupType>     GetTsmFcmVSSBindingBackupType();
        List<ITsmFcmVssBindingPolicy>      GetTsmFcVSSBindingPolicy(); 
        List<ITsmFcmVssBindingInfo>     GetTsmFcmVSSBindingInfo(); 

        List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(ISqlContext context);
        ISqlStatus AddFcmPolicyInfo(ISqlContext context);
        ISqlStatus RemoveFcmPolicyInfo(ISqlContext context);
        ISqlStatus CopyFcmPolicyInfo(ISqlContext context);
        ISqlStatus UpdateFcmPolicyInfo(ISqlContext context);

        /// <summary>
        /// <para> Process MOUNT BACKUP command </para>
        /// </summary>
        ISqlStatus MountSqlBackup(ISqlContext context);

        /// <summary>
        /// <para> Process UNMOUNT BACKUP command </para>
        /// </summary>
        ISqlStatus UnmountSqlBackup(ISqlContext context);

        int PruneLogFile(ISqlContext context);

        ISqlInformation GetSqlInformation(ISqlContext context);

        // Ve
        List<ISqlVeBackupDatabaseLevelItem> GetSqlVeBackupDatabaseItems(ISqlContext context);
        int RestoreSqlVeBackupDatabaseItems(ISqlContext context);
    } // end of interface ICapabilityManagerSql
}
