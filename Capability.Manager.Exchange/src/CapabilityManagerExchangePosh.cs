/*
 * Implements the Exchange capability manager contract ICapabilityManagerExc. Two task-status
 * queries run a PowerShell cmdlet through a PoSh data source, and two inventory queries are handed
 * to a fresh CapabilityManagerExc. Every other member answers with fixed values: constant return
 * codes, empty lists, null, hard-coded connection, task, policy and binding records, or the Status
 * already carried by the caller's context. Methods keep no fields between calls and build new
 * objects each time, so they can be called in any order.
 */
namespace Capability.Manager.Exchange
{
    using System;
    using System.Collections.Generic;
    using Capability.Contracts.Common;
    using Capability.Contracts.Exchange;
    using Valmebex.Mapi;
    using fm.PowerShellSupport;
    using Implementations.Exchange;
    using Implementations.Common;

    /// <summary>
    /// Holds no per-call state beyond the TraceMMC property, so one instance can serve any sequence
    /// of calls.
    /// </summary>
    public class CapabilityManagerExchangePosh : ICapabilityManagerExc
    {
        #region Properties

        /// <summary>
        /// Callback taking any object; it stays null until a caller assigns a delegate.
        /// </summary>
        public Action<object> TraceMMC { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns 0 whatever the context holds, because the context is never read.
        /// </summary>
        public int DeleteExcBackup(IExcContext context)
        {
            // dummy implementation
            return 0;
        }

        public int RestoreExcBackup(IExcContext context)
        {
            // dummy implementation
            return 0;
        }

        /// <summary>
        /// Messages is set to an empty list rather than left null, so callers can enumerate or
        /// append to it without a null check.
        /// </summary>
        public IExcStatus BackupExcComponent(IExcContext context)
        {
            // dummy implementation
            var excStatus = new ExcStatus();
            excStatus.RC = 0;
            excStatus.Messages = new List<String>();
            return excStatus;
        }

        /// <summary>
        /// A new CapabilityManagerExc is created on every call, and its list is returned as is, so
        /// content, ordering and null behaviour are those of that implementation.
        /// </summary>
        public List<IExcBackupItem> GetAllExcDbInfo(IExcContext context, String excServer)
        {
            // dummy to use TSM API implementation
            var instanceExc = new CapabilityManagerExc();
            var lstExcBackupItems = instanceExc.GetAllExcDbInfo(context, excServer);
            return lstExcBackupItems;
        }
        
        /// <summary>
        /// Same forwarding pattern as GetAllExcDbInfo: a fresh CapabilityManagerExc per call, with
        /// its result passed straight through.
        /// </summary>
        public List<IExcRestoreItem> GetAllExcBackUps(IExcContext context)
        {
            // dummy to use TSM API implementation
            var instanceExc = new CapabilityManagerExc();            
            var lstExcBackupItems = instanceExc.GetAllExcBackUps(context);
            return lstExcBackupItems;
        }

        public List<IExchangeTaskStatusDetailsProtect> FcmGetExchangeTaskStatusDetailsProtect()
        {
            // Each call builds its own PoSh source, loads the listed cmdlet assembly, runs the get
            // cmdlet and casts results to IExchangeTaskStatusDetailsProtect; the list comes back
            // unaltered.
            var poshDataSource = new PoSh();
            var resourceFiles = new string[] { "IBM.Taltavel.TSM.Cmdlets.Exchange.dll" };
            var cmdLetToCall = "get-FcmExchangeTaskStatusDetailsProtect";
            var retVals = poshDataSource.GetPoshItems<IExchangeTaskStatusDetailsProtect>(resourceFiles, cmdLetToCall);
            return retVals;
        }

        public List<IExchangeTaskStatusDetailsRecover> FcmGetExchangeTaskStatusDetailsRecover()
        {
            // Mirrors the protect query, changing only the cmdlet name and the element type the
            // PoSh results are cast to.
            var poshDataSource = new PoSh();
            var resourceFiles = new string[] { "IBM.Taltavel.TSM.Cmdlets.Exchange.dll" };
            var cmdLetToCall = "get-FcmExchangeTaskStatusDetailsRecover";
            var retVals = poshDataSource.GetPoshItems<IExchangeTaskStatusDetailsRecover>(resourceFiles, cmdLetToCall);
            return retVals;
        }

        /// <summary>
        /// The ref mailbox is not assigned, so the caller gets back exactly the reference it passed
        /// in.
        /// </summary>
        public void getMailboxDN(ref Mailbox mailbox, IExcContext context)
        {
        }

        public void queryExchangeLevel(ref IExcVersion ver)
        {
        }

        /// <summary>
        /// None of the four ref arguments is written, so each keeps the value the caller set before
        /// the call.
        /// </summary>
        public void getMAPIConnectionInfo(ref IExcVersion ver, ref String profileServer, ref String mailboxDN, ref String mailboxAlias, 
            IExcContext context)
        {
        }

        public System.Collections.Generic.List<IExcMailBoxInfoItem> queryMailboxHistory(IExcContext context)
        {
            // A new empty list is returned on each call, never null, so callers can iterate
            // without a check.
            var results = new List<IExcMailBoxInfoItem>();
            return results;
        }

        public List<IExcRestoreItem> QueryExcBackups(IExcContext context)
        {
            // Empty, non-null list; the context is not consulted.
            var results = new List<IExcRestoreItem>();
            return results;
        }

        public void restoreMailboxDBintoRSG(IExcContext context, String mailbox, IExcRestoreItem mailboxDB, DateTime backupDate)
        {
        }
        
        public void removeRSG(string serverName)
        {
        }

        public List<Mailbox> getRSGMailboxes(string serverName)
        {
            // New empty list per call, independent of serverName.
            var mailboxes = new List<Mailbox>();
            return mailboxes;
        }

        public int pruneLogFile(IExcContext context)
        {
            // Reports 1, unlike the 0 that DeleteExcBackup and RestoreExcBackup return, so callers
            // treating 0 as success see this one as non-zero.
            int rc = 1;
            return rc;
        }
        
        public string getRDBName(string serverName)
        {
            // Null is returned for every server name, so callers must check before using the name.
            return null;
        }

        public Int32 BatchMailboxRestore(IExcContext context)
        {
            // Returns -1 regardless of the context, a value no real count or size can take.
            int batchSize = -1;
            return batchSize;
        }

        public ICommonManagedCapacity GetExcManagedCapacity(IExcContext context)
        {
            // Null result; any caller reading capacity fields must guard against it.
            return null;
        }

        public ITsmConnectionInfo GetFcmTsmConnectionInformation(IExcContext context)
        {
            // A new TsmConnectionInfo is built from fixed literals on each call, so the result
            // never depends on the context passed in.
            ITsmConnectionInfo tsmCommandStatus = new TsmConnectionInfo
            {
                Nodename = "SQL2008_SQL",
                ServerNetworkHostName = "TSMSERVERX64",
                TsmApiVersion = "Version 6, Release 2, Level 1.0",
                ServerName = @"TSMSERVERX64_SERVER1",
                ServerType = @"Windows",
                ServerVersion = @"Version 5, Release 5, Level 1.0",
                DomainName = "FCM_PDSQL",
                ActivePolicySet = "STANDARD",
                DefaultMgmtClass = "STANDARD",
            };
            return tsmCommandStatus;
        }

        public IExcStatus SetTsmPswd(IExcContext context)
        {
            // Hands back context.Status unchanged; a null context throws NullReferenceException
            // when Status is read.
            return context.Status;
        }

        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            // All fields are literals rather than measurements: counters such as 11 inspected and
            // 10 successful are set independently, and elapsed time is always "00:00:00".
            var tsmCommandStatusBackup = new TsmTaskStatusDetailsBackup
            {
                TaskType = "Backup",
                TaskDescription = "Backup Database",
                TaskStatus = "Performing integrity check",
                TaskCurrentObject = @"c:\dbs\importantstuff.edb",
                TaskLastError = @"Unable to access file: c:\dbs\legalproof.edb",
                AggregateTransferRate = "395.23 MB/sec",
                NetworkTransferRate = "400.23 MB/sec",
                TotalDataReductionRatio = "39.93%",                
                ObjectsCompressedByRatio = "22.11%",
                DeduplicationReductionRatio = "32.00%",
                ElapsedProcessingTime = "00:00:00",
                TotalBytesInspected = "601.05 MB",
                TotalBytesTransferred = "240.01 MB",
                TotalLFBytesTransferred = "0.00 MB",                
                TotalObjectsAssigned = 1,
                TotalObjectsSuccessful = 10,
                TotalObjectsDeduplicated = 2,
                TotalObjectsCompressed = 10,
                TotalObjectsExpired = 1,
                TotalObjectsFailed = 1,
                TotalObjectsInspected = 11,
                TotalObjectsRebound = 1,
                TotalObjectsUpdated = 1,
                TotalObjectsEncrypted = 1,
                TotalObjectsExcluded = 2,
                TotalObjectsDeleted = 0,
            };
            return tsmCommandStatusBackup;
        }

        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            // Fixed sample restore status built fresh on each call; byte and rate fields are
            // preformatted strings with units, not numbers.
            var tsmCommandStatusRestore = new TsmTaskStatusDetailsRestore
            {
                TaskType = "Restore",
                TaskDescription = "Restore Database",
                TaskStatus = "Query for components...",
                TaskCurrentObject = @"importantstuff.edb",
                TaskLastError = @"Enable to overwrite file: c:\dbs\legalproof.edb",     
                AggregateTransferRate = "395.23 MB/sec",
                NetworkTransferRate = "400.23 MB/sec",
                ElapsedProcessingTime = "00:00:00",
                TotalBytesInspected = "601.05 MB",
                TotalBytesTransferred = "240.01 MB",
                TotalLFBytesTransferred = "0.00 MB",
                TotalObjectsExpired = 1,
                TotalObjectsFailed = 1,
                TotalObjectsInspected = 11,
                TotalObjectsDeleted = 0,
                TotalObjectsRequested = 11,
                TotalObjectsSuccessful = 10,
                TotalObjectsSkipped = 0,
            };
            return tsmCommandStatusRestore;
        }

        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IExcContext context)
        {
            // Versions and days are strings, for example "2" and "30", so a consumer needing
            // numbers has to parse them.
            List<ITsmFcmPolicyInfo> fcmPolicyInfo = new List<ITsmFcmPolicyInfo>()
            {
                new TsmFcmPolicyInfo
                {
                    PolicyName = "summer2010",
                    PolicyVersions = "2",
                    PolicyDays = "30",
                },
                new TsmFcmPolicyInfo
                {
                    PolicyName = "fall2010",
                    PolicyVersions = "3",
                    PolicyDays = "60",
                }
            };
            return fcmPolicyInfo;
        }

        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            // A new three-entry list is built per call in a fixed order, so callers may modify it
            // without affecting later calls.
            List<ITsmFcmVssBindingDB> fcmVbBindDB = new List<ITsmFcmVssBindingDB>()
            {
                new TsmFcmVssBindingDB
                {
                    Database = "database1",
                }, 
                new TsmFcmVssBindingDB
                {
                    Database = "myDB",
                }, 
                new TsmFcmVssBindingDB
                {
                    Database = "db2",
                }
            };
            return fcmVbBindDB;
        }

        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            // Three fixed policy names in a set order, rebuilt on every call.
            var fcmVbBindPols = new List<ITsmFcmVssBindingPolicy>()
            {
                new TsmFcmVssBindingPolicy
                {
                    Policy = "testPolicy",
                }, 
                new TsmFcmVssBindingPolicy
                {
                    Policy = "summer2010",
                }, 
                new TsmFcmVssBindingPolicy
                {
                    Policy = "pol3",
                }
            };
            return fcmVbBindPols;
        }

        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            // Returns the backup types Full, Incremental and Differential in that order.
            var fcmVbBindBuTypes = new List<ITsmFcmVssBindingBackupType>()
            {
                new TsmFcmVssBindingBackupType
                {
                    BackupType = "Full",
                }, 
                new TsmFcmVssBindingBackupType
                {
                    BackupType = "Incremental",
                }, 
                new TsmFcmVssBindingBackupType
                {
                    BackupType = "Differential",
                }
            };
            return fcmVbBindBuTypes;
        }

        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            // Rows may repeat server and component: both "ExcServer"/"myDB" entries differ only by
            // policy, so a consumer keyed on server plus component alone would see a duplicate.
            var fcmVbBindInfo = new List<ITsmFcmVssBindingInfo>()
            {
                new TsmFcmVssBindingInfo
                {
                    Server = "ExcServer",
                    Component = "myDB",
                    BackupType = "Full",
                    Policy = "sumer2010",
                }, 
                new TsmFcmVssBindingInfo
                {
                    Server = "GAMOW",
                    Component = "myDB2",
                    BackupType = "Full",
                    Policy = "TestPol2",
                }, 
                new TsmFcmVssBindingInfo
                {
                    Server = "ExcServer",
                    Component = "myDB",
                    BackupType = "Full",
                    Policy = "TestPol",
                }
            };
            return fcmVbBindInfo;
        }

        public IExcStatus AddFcmPolicyInfo(IExcContext context)
        {
            // The policy add, copy, remove and update methods all return context.Status untouched,
            // so the status reflects only what the caller put there.
            return context.Status;
        }

        public IExcStatus CopyFcmPolicyInfo(IExcContext context)
        {
            return context.Status;
        }

        public IExcStatus RemoveFcmPolicyInfo(IExcContext context)
        {
            return context.Status;
        }

        public IExcStatus UpdateFcmPolicyInfo(IExcContext context)
        {
            return context.Status;
        }

        public bool isDeletedOrMoved(string alias, string serverName)
        {
            // Reports false for every alias and server.
            bool retVal = false;
            return retVal;
        }

        public int restoreMailboxToFolder(string serverName, string targetAlias, string sourceDisplayName, ref string targetFolder, 
            int mailboxBadItemLimit)
        {
            // targetFolder is passed by ref but never assigned, so it returns unchanged along with
            // 0.
            int retVal = 0;
            return retVal;
        }

        /// <summary>
        /// recoveryTargetName keeps whatever the caller passed in.
        /// </summary>
        public void getRecoveryTargetName(string serverName, ref string recoveryTargetName)
        {
        }

        public int Cancel()
        {
            // Returns 0, and there is nothing to stop because no operation is tracked by this
            // class.
            return 0;
        }

        public IExcStatus MountExcBackup(IExcContext context)
        {
            // Mount and unmount return the context's own Status object rather than a copy, so
            // changes a caller makes to it are visible through the context.
            IExcStatus excStatus = context.Status;
            return excStatus; 
        }

        public IExcStatus UnmountExcBackup(IExcContext context)
        {
            IExcStatus excStatus = context.Status;
            return excStatus;
        }
        #endregion Methods
    }
}
