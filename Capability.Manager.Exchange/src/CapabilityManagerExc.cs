/*
 * Implements ICapabilityManagerExc in two ways. The mailbox, RDB, PowerShell-session and
 * log-pruning operations each build a new DpExcEngine.CapabilityManagerExc and pass their
 * arguments and ref parameters to it unchanged. The backup, restore, status, policy and binding
 * queries build and return literal in-memory objects and ignore their inputs. The class keeps no
 * state besides the TraceMMC delegate, so no call order is required. Methods that return
 * context.Status hand back whatever status object is already on the context, for example one
 * stored there by MountExcBackup.
 */
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using DpExcEngine;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Mapi;
using System;
using System.Collections.Generic;
using Capability.Implementations.Common;

namespace Capability.Manager.Exchange
{
    /// <summary>
    /// Shares its simple name with DpExcEngine.CapabilityManagerExc, which is why each forwarding
    /// method spells out the namespace. Inside this class an unqualified new CapabilityManagerExc()
    /// would build this class again and call back into itself rather than reaching the engine.
    /// </summary>
    public class CapabilityManagerExc : ICapabilityManagerExc
    {
        /// <summary>
        /// Holds a trace callback that no method in this class invokes, so setting it changes
        /// nothing here, and leaving it null raises no error.
        /// </summary>
        public Action<Object> TraceMMC
        {
            get;
            set;
        }

  
        #region ICapabilityManagerExc Members
        /// <summary>
        /// Returns 0 without reading the context or deleting anything, so a caller that treats
        /// nonzero as failure always sees success.
        /// </summary>
        public int DeleteExcBackup(IExcContext context)
        {
            return 0;
        }

        /// <summary>
        /// Like DeleteExcBackup, returns 0 without reading the context.
        /// </summary>
        public int RestoreExcBackup(IExcContext context)
        {
            return 0;
        }

        /// <summary>
        /// Returns a new status with RC 0 and an empty, non-null message list, so callers can
        /// append messages without a null check. Unlike MountExcBackup, it leaves context.Status
        /// unchanged.
        /// </summary>
        public IExcStatus BackupExcComponent(IExcContext context)
        {
            ExcStatus status = new ExcStatus();
            status.RC = 0;
            status.Messages = new List<string>();

            return status;
        }

        /// <summary>
        /// Only ServerName is assigned. Every other property keeps whatever ExcInfoItem's
        /// constructor gives it.
        /// </summary>
        public IExcInfoItem GetExchangeInfo(IExcContext context)
        {
            ExcInfoItem item = new ExcInfoItem();
            item.ServerName = "localserver";
            return item;
        }
        /// <summary>
        /// Ignores both context and excServer and returns five entries: three "Mounted" and two
        /// "Dismounted". A new list is built on each call, so a caller that edits the result does
        /// not affect later calls.
        /// </summary>
        public List<IExcBackupItem> GetAllExcDbInfo(IExcContext context, String excServer)
        {
            List<IExcBackupItem> items = new List<IExcBackupItem>(){
                    new ExcBackupItem(){
                        DbName="mailbox",Status="Mounted"   
                    },
                    new ExcBackupItem(){
                        DbName="mb1",Status="Mounted"   
                    },
                    new ExcBackupItem(){
                        DbName="mbDatabase",Status="Dismounted"   
                    },
                    new ExcBackupItem(){
                        DbName="mb2",Status="Dismounted"   
                    },
                    new ExcBackupItem(){
                        DbName="mb3",Status="Mounted"   
                    },
                
                };

            return items;
        }
        /// <summary>
        /// Returns a new empty list, never null, so callers can iterate it directly and will find
        /// no restore items.
        /// </summary>
        public List<IExcRestoreItem> GetAllExcBackUps(IExcContext context)
        {
            List<IExcRestoreItem> excRestoreItemList = new List<IExcRestoreItem>();
            return excRestoreItemList;
        }

        /// <summary>
        /// Builds a one-element list whose values are all literals. Rates, ratios, sizes and
        /// elapsed time are preformatted text such as "395.23 MB/sec", so any arithmetic on them
        /// needs parsing first. The object counts are plain integers.
        /// </summary>
        public List<IExchangeTaskStatusDetailsProtect> FcmGetExchangeTaskStatusDetailsProtect()
        {
            List<IExchangeTaskStatusDetailsProtect> list = new List<IExchangeTaskStatusDetailsProtect>()
            {
                new ExchangeTaskStatusDetailsProtect()
                {
                     TaskType="Backup",
                    TaskDescription = "Backup Database",
                    TaskStatus="Performing integrity check...",
                    TaskCurrentObject= @"f:\dbs\importantstuff.edb",
                    TaskLastError="Unable to access file: f:\\dbs\\legalproof.edb",
                    AggregateTransferRate= "395.23 MB/sec",
                    NetworkTransferRate= "400.23 MB/sec",
                    TotalDataReductionRatio= "39.93%",
                    ObjectsCompressedByRatio= "22.11%",
                    DeduplicationReductionRatio = "32.00%",
                    ElapsedProcessingTime= "00:00:00",
                    TotalBytesInspected= "601.05 MB",
                    TotalBytesTransferred= "240.01 MB",
                    TotalLFBytesTransferred= "0.00 MB",
                    TotalObjectsAssigned= 1,
                    TotalObjectsSuccessful= 10,
                    TotalObjectsDeduplicated= 2,
                    TotalObjectsCompressed= 10,
                    TotalObjectsExpired= 1,
                    TotalObjectsFailed= 1,
                    TotalObjectsInspected= 11,
                    TotalObjectsRebound= 1,
                    TotalObjectsUpdated= 1,
                    TotalObjectsEncrypted= 1,
                    TotalObjectsExcluded= 2,
                    TotalObjectsDeleted =0
     
                }
            };
            return list;
        }
        /// <summary>
        /// Mirrors the backup variant but carries restore counters (requested, skipped) and has no
        /// reduction ratios or compression and deduplication counts. It also allocates a new list
        /// on each call.
        /// </summary>
        public List<IExchangeTaskStatusDetailsRecover> FcmGetExchangeTaskStatusDetailsRecover()
        {
            List<IExchangeTaskStatusDetailsRecover> list = new List<IExchangeTaskStatusDetailsRecover>()
            {
                new ExchangeTaskStatusDetailsRecover()
                {
                     TaskType="Restore",
                    TaskDescription = "Restore Database",
                    TaskStatus="Querying components...",
                    TaskCurrentObject="importantstuff.edb",
                    TaskLastError="Enable to overwrite file: f:\\dbs\\legalproof.edb",
                    AggregateTransferRate= "395.23 MB/sec",
                    NetworkTransferRate= "400.23 MB/sec",
                    ElapsedProcessingTime= "00:00:00",
                    TotalBytesInspected= "601.05 MB",
                    TotalBytesTransferred= "240.01 MB",
                    TotalLFBytesTransferred= "0.00 MB",
                    TotalObjectsExpired= 1,
                    TotalObjectsFailed= 1,
                    TotalObjectsInspected= 11,
                    TotalObjectsDeleted=0, 
                    TotalObjectsRequested=11,
                    TotalObjectsSuccessful=10,
                    TotalObjectsSkipped =0
     
                }
            };
            return list;
        }

        // Add another mailbox to DB Access list.
        public void addADPermissionToDB(string identity, bool inputIsMailbox, IExcContext context)
        {
            // A new engine is built on every call and then dropped. This wrapper keeps no
            // reference to it, so nothing stored on that instance survives to the next call.
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            dpEngine.addADPermissionToDB(identity, inputIsMailbox, context);
        }

        // If mount is True, the function will mount the MailboxDB.
        // Otherwise it will dismount the MailboxDB.
        public void mountDatabase(string identity, bool mount, IExcContext context)
        {
            // The mount flag is passed through unchanged. Whether to mount or dismount is decided
            // entirely by the engine.
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            dpEngine.mountDatabase(identity, mount, context);
        }

        // The mailboxDN is in output;
        public void getMailboxDN(ref Valmebex.Mapi.Mailbox mailbox, IExcContext context)
        {
            // The mailbox goes by reference so the engine can fill it in or replace it. After this
            // returns, the caller's variable reflects either change.
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            dpEngine.getMailboxDN(ref mailbox, context);
        }

        // Get the version of mailbox was on.
        public void getMAPIConnectionInfo(ref IExcVersion ver, ref string profileServer,
                                                    ref string mailboxDN, ref string mailboxAlias, IExcContext context)
        {
            // All four ref values go to the engine in the same order and come back with whatever
            // it assigned. None are read or checked here.
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            dpEngine.getMAPIConnectionInfo(ref ver, ref profileServer, ref mailboxDN, ref mailboxAlias, context);
        }

        public void getCurUserMailbox(ref string profileServer, ref string mailboxAlias, ref string databaseName, ref string databaseStatus, IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Returns four values through ref parameters in the order server, alias, database name
            // and database status, and forwards them to the engine in that same order.
            dpEngine.getCurUserMailbox(ref profileServer, ref mailboxAlias, ref databaseName, ref databaseStatus, context);
        }

        public List<IExcMailBoxInfoItem> queryMailboxHistory(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Returns the engine's list object as is, with no copy made and no null check here.
            return dpEngine.queryMailboxHistory(context);
        }

        public void restoreMailboxDBintoRDB(IExcContext context, string mailbox, IExcRestoreItem mailboxDB, DateTime backupDate)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // The mailbox name, the chosen restore item and backupDate go straight to the engine,
            // which decides what is restored into the RDB.
            dpEngine.restoreMailboxDBintoRDB(context, mailbox, mailboxDB, backupDate);
        }

        // if deleteFile is true, will delete backed up EDB files besides removing RDB.
        public void removeRDB(bool deleteFile, IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // deleteFile is forwarded without change. Both the RDB removal and any file deletion
            // happen in the engine.
            dpEngine.removeRDB(deleteFile, context);
        }

        // This function will unload Powershell Module.
        public void unloadExchangePowershell(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // The unload is sent to a freshly built engine, not to the instance used by any
            // earlier call.
            dpEngine.unloadExchangePowershell(context);
        }


        public void keepExchangePowershellSession(bool keepSession, IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // keepSession is forwarded as given. This class stores nothing about it, so the
            // setting is handled wholly in the engine.
            dpEngine.keepExchangePowershellSession(keepSession, context);
        }


        // Return the restore mailboxes
        public List<Mailbox> getRDBMailboxes(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Returns the engine's Mailbox list as is, with no copy made and no null check here.
            return dpEngine.getRDBMailboxes(context);
        }

        // the new interfece to prune logfile
        public int pruneLogFile(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Returns the engine's integer result unchanged, so its meaning as an error or status
            // code comes from the engine.
            return dpEngine.pruneLogFile(context);
        }

        // Get RDB's name
        public string getRDBName(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Returns the engine's string as is; a null or empty name passes through unchanged.
            return dpEngine.getRDBName(context);
        }
        // Get RDB's EDB path
        public string getRDBPath(IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // Like getRDBName, returns the engine's path text without checking it.
            return dpEngine.getRDBPath(context);
        }

        // guid is the GUID of a mailbox of user.
        public string getPersonalizedServer(string mailboxGuid, IExcContext context)
        {
            ICapabilityManagerExc dpEngine = new DpExcEngine.CapabilityManagerExc();
            // mailboxGuid stays a string and is not parsed, so a malformed value reaches the
            // engine as is.
            return dpEngine.getPersonalizedServer(mailboxGuid, context);
        }


        public int BatchMailboxRestore(IExcContext context)
        {
            // Returns 0 without reading the context or restoring any mailbox.
            return 0;
        }


        public ICommonManagedCapacity GetExcManagedCapacity(IExcContext context)
        {
            // Always returns null, so a caller must check the result before using it.
            return null;
        }

        public ITsmConnectionInfo GetFcmTsmConnectionInformation(IExcContext context)
        {
            // Fills a new connection-info object with literal values and never reads the context,
            // so every caller gets the same node, server, domain and policy settings.
            TsmConnectionInfo item = new TsmConnectionInfo();
            item.Nodename = "SQL2008_SQL";
            item.ServerNetworkHostName = "TSMSERVERX64";
            item.TsmApiVersion = "Version 6, Release 2, Level 1.0";
            item.ServerName = "TSMSERVERX64_SERVER1";
            item.ServerType = "Windows";
            item.ServerVersion = "Version 5, Release 5, Level 1.0";
            item.DomainName = "FCM_PDSQL";
            item.ActivePolicySet = "STANDARD";
            item.DefaultMgmtClass = "STANDARD";

            return item;
        }

        public IExcStatus SetTsmPswd(IExcContext context)
        {
            // Returns the status already on the context and sets nothing. A null context throws
            // NullReferenceException, and a context whose Status was never assigned yields null.
            return context.Status;
        }
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            // Returns a single object rather than a list, unlike
            // FcmGetExchangeTaskStatusDetailsProtect. The figures are the same, but the paths use
            // another drive letter.
            TsmTaskStatusDetailsBackup item = new TsmTaskStatusDetailsBackup()
            {
                TaskType = "Backup",
                TaskDescription = "Backup Database",
                TaskStatus = "Performing integrity check",
                TaskCurrentObject = "c:\\dbs\\importantstuff.edb",
                TaskLastError = "Unable to access file: c:\\dbs\\legalproof.edb",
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
                TotalObjectsDeleted = 0
            };

            return item;
        }

        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            // Returns a single object with the same figures as
            // FcmGetExchangeTaskStatusDetailsRecover, built anew on each call.
            TsmTaskStatusDetailsRestore item = new TsmTaskStatusDetailsRestore()
            {
                TaskType = "Restore",
                TaskDescription = "Restore Database",
                TaskStatus = "Query for components...",
                TaskCurrentObject = @"importantstuff.edb",
                TaskLastError = "Enable to overwrite file: c:\\dbs\\legalproof.edb",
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
                TotalObjectsSkipped = 0
            };
            return item;
        }

        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IExcContext context)
        {
            // Returns two policies whose versions and days are stored as text. A caller that needs
            // numbers must parse them, for example int.Parse("30") for the first entry's
            // PolicyDays.
            List<ITsmFcmPolicyInfo> policyList = new List<ITsmFcmPolicyInfo>() {
                new TsmFcmPolicyInfo()
                {
                    PolicyName= "summer2010",
                    PolicyVersions = "2",
                    PolicyDays = "30"
            },
                new TsmFcmPolicyInfo()
                {
                    PolicyName= "fall2010",
                    PolicyVersions = "3",
                    PolicyDays = "60"
            }
            };
            return policyList;
        }

        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            // Returns three database names in a new list on each call, ignoring any server or
            // context.
            List<ITsmFcmVssBindingDB> dbList = new List<ITsmFcmVssBindingDB>() {
                new TsmFcmVssBindingDB()
                {
                    Database="database1"
                },
                new TsmFcmVssBindingDB()
                {
                    Database="myDB"
                },
                new TsmFcmVssBindingDB()
                {
                    Database="db2"
                }
            };
            return dbList;
        }

        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            // Returns three policy names in a new list on each call; the order shown is the order
            // callers receive.
            List<ITsmFcmVssBindingPolicy> policyList = new List<ITsmFcmVssBindingPolicy>() {
                 new TsmFcmVssBindingPolicy()
                 {
                      Policy="testPolicy"
                 },
                 new TsmFcmVssBindingPolicy()
                 {
                     Policy="summer2010"
                 },
                 new TsmFcmVssBindingPolicy()
                 {
                     Policy="pol3"
                 }
            };
            return policyList;
        }

        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            // Returns the three backup types Full, Incremental and Differential in that order.
            List<ITsmFcmVssBindingBackupType> typeList = new List<ITsmFcmVssBindingBackupType>()
            {
                new TsmFcmVssBindingBackupType()
                {
                    BackupType="Full"
                },
                new TsmFcmVssBindingBackupType()
                {
                     BackupType="Incremental"
                },
                new TsmFcmVssBindingBackupType()
                {
                    BackupType="Differential"
                }
            };
            return typeList;
        }

        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            // Returns three binding rows. The first and third share Server and Component and
            // differ only in Policy, so a caller keying rows by server plus component meets a
            // duplicate key.
            List<ITsmFcmVssBindingInfo> list = new List<ITsmFcmVssBindingInfo>()
        {
        new TsmFcmVssBindingInfo()
            {
                Server="ExcServer",
                Component="myDB",
                BackupType="Full",
                Policy="sumer2010"           
            },
        new TsmFcmVssBindingInfo()
            {
                Server="host2.example",
                Component="myDB2",
                BackupType="Full",
                Policy="TestPol2"           
            },
        new TsmFcmVssBindingInfo()
            {
                Server="ExcServer",
                Component="myDB",
                BackupType="Full",
                Policy="TestPol"           
            }
        };

            return list;
        }

        public IExcStatus AddFcmPolicyInfo(IExcContext context)
        {
            // Like the other three policy methods below, only returns context.Status: nothing is
            // added, copied, removed or updated, and a null context throws NullReferenceException.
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

        public bool isDeletedMailbox(string alias, IExcContext context)
        {
            // Returns false for any alias, including null or empty, without reading the context.
            return false;
        }

        public bool isUserInOrganizationManagementGroup(IExcContext context)
        {
            // Returns false without reading the context.
            return false;
        }
        // Return error code
        public int restoreMailboxToFolder(string targetAlias, string sourceDisplayName, ref string targetFolder, int mailboxBadItemLimit, IExcContext context)
        {
            // Returns 0 without touching targetFolder, so the ref argument comes back exactly as
            // the caller passed it, and mailboxBadItemLimit is ignored.
            return 0;
        }
        /// <summary>
        /// The empty body leaves recoveryTargetName at the value the caller passed in.
        /// </summary>
        public void getRecoveryTargetName(ref string recoveryTargetName, IExcContext context)
        {
        }

        public int Cancel()
        {
            // Returns 0 and stops nothing, since this class starts no work of its own to cancel.
            return 0;
        }

        public IExcStatus MountExcBackup(IExcContext context)
        {
            // Builds a success status and, when a context is given, stores it on context.Status.
            // Later calls that read the context, such as SetTsmPswd or the policy methods, then
            // return this same object. With a null context the status is only returned.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            // The try covers the Status setter, which belongs to the context's own type and may
            // throw. If it does, this same status object gets RC -1 and the exception message and
            // is returned to the caller.
            try
            {
                if (context != null)
                {
                    context.Status = status;
                }
            }
            catch (Exception ex)
            {
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
            return status;
        }

        public IExcStatus UnmountExcBackup(IExcContext context)
        {
            // Follows the same pattern as MountExcBackup, storing a new success status on a
            // non-null context and returning it.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                // Skipping a null context keeps RC at 0 here; only an exception from the setter
                // turns the result into a failure.
                if (context != null)
                {
                    context.Status = status;
                }
            }
            catch (Exception ex)
            {
                // On failure RC becomes -1 and the message is appended to the list created on the
                // first line, which is never null at this point.
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
            return status;
        }

        public IExcConfigFile GetTdpConfig(IExcContext context)
        {
            // Always returns null, so callers must check before reading any configuration.
            return null;
        }

        /// <summary>
        /// Discards configFile; nothing is written or kept.
        /// </summary>
        public void SetTdpConfig(IExcContext context, IExcConfigFile configFile)
        {
        }

        /// <summary>
        /// Name and Value are dropped; no configuration file is touched.
        /// </summary>
        public void SetExcCfgItemToCfgFile(IExcContext context, string Name, string Value)
        {
        }

        /// <summary>
        /// Returns at once without using the context.
        /// </summary>
        public void openMailEDBFile(IExcContext context)
        {
        }

        /// <summary>
        /// Returns at once without using the context.
        /// </summary>
        public void recoverEDB(IExcContext context)
        {
        }

        /// <summary>
        /// Returns at once without using the context.
        /// </summary>
        public void repairEDB(IExcContext context)
        {
        }

        #endregion
    };
}
