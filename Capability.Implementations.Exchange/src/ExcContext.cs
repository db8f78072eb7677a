/*
 * Carries the parameters and results of one Exchange operation as settable properties: filters,
 * TSM connection details, backup and restore choices, mailbox query fields, remote-session data
 * and a status object. Both constructors first call InitializePrivateMembers, so the lists, the
 * status object and the refresh date window start in a known state. The copy constructor then
 * takes only members that IContext exposes. Every member it does not copy keeps its initial value
 * or its type default.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace Capability.Implementations.Exchange
{
    [Serializable]
    public class ExcContext : IExcContext, IContext
    {
        /// <summary>
        /// Sets the starting values shared by both constructors. Members not assigned here,
        /// including MountItemList, start as null, false or zero from their type defaults.
        /// </summary>
        private void InitializePrivateMembers()
        {
            RefreshFilterName = string.Empty;
            // With From at DateTime.MinValue and To at DateTime.MaxValue, the refresh date window
            // covers every possible date, and bRefreshFilterDateEnabled starts false as well.
            RefreshFilterFromDateTime = DateTime.MinValue;
            RefreshFilterToDateTime = DateTime.MaxValue;
            bRefreshFilterDateEnabled = false;
            LogRetentionDays = 0;
            Components = new List<string>();
            RestoreComponents = new List<IExcRestoreComponent>();
            // StartTime and EndTime both start at DateTime.MinValue, so an unset time compares
            // earlier than any real one.
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
            ExcludeDAGActive = false;
            ExcludeDAGPassive = false;
            ExcludeNonDAGDbs = false;
            MountWait = true;
            Status = new ExcStatus();
            // OlderThan starts at -1 rather than 0, so a zero set by a caller can be told apart
            // from the initial value.
            OlderThan = -1;
        }

        public ExcContext()
        {
            InitializePrivateMembers();
        }

        /// <summary>
        /// Builds a context from any IContext: initial values are set first, then the shared
        /// members are assigned over them. Policy, newPolicy and TsmPwdCallbackFunc are assigned by
        /// reference, so they refer to the same objects as in copyMe rather than duplicates.
        /// </summary>
        public ExcContext(IContext copyMe)
        {
            InitializePrivateMembers();
            ConfigFile = copyMe.ConfigFile;
            LogFile = copyMe.LogFile;
            LogPrune = copyMe.LogPrune;
            TsmNodename = copyMe.TsmNodename;
            TsmOptFile = copyMe.TsmOptFile;
            TsmPassword = copyMe.TsmPassword;
            TraceFile = copyMe.TraceFile;
            TraceFlags = copyMe.TraceFlags;
            PITDate = copyMe.PITDate;
            PITTime = copyMe.PITTime;
            RemoteComputer = copyMe.RemoteComputer;
            RemoteComputerUser = copyMe.RemoteComputerUser;
            RemoteComputerPwd = copyMe.RemoteComputerPwd;
            Private = copyMe.Private;
            Detailed = copyMe.Detailed;
            Policy = copyMe.Policy;
            newPolicy = copyMe.newPolicy;
            TsmPwdCallbackFunc = copyMe.TsmPwdCallbackFunc;
            // MountItemList gets a new list holding the same items, so adding to or removing from
            // it leaves copyMe's list untouched. A null source list yields an empty list instead
            // of null.
            MountItemList = new List<IMountItem>();
            foreach (IMountItem mi in copyMe.MountItemList ?? new List<IMountItem>())
            {
                MountItemList.Add(mi);
            }
        }

        public string RefreshFilterName { get; set; }
        public DateTime RefreshFilterFromDateTime { get; set; }
        public DateTime RefreshFilterToDateTime { get; set; }
        public bool bRefreshFilterDateEnabled { get; set; }

        // service properties
        public bool Private { get; set; }
        public bool GetCommandOnly { get; set; }
        public bool All { get; set; }
        public bool Detailed { get; set; }
        public bool Raw { get; set; }
        public bool MailboxRestoreUnread { get; set; }
        public bool UseExistingRDB { get; set; }
        public bool KeepRDB { get; set; }        
        public bool ExcludeDumpster { get; set; }
        public string[] Command { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
        public string ConfigFile { get; set; }
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
        /// <summary>
        /// LogRetentionDays starts at 0 and is not taken by the copy constructor, while the string
        /// LogPrune is.
        /// </summary>
        public int LogRetentionDays { get; set; }
        public string ExcServer { get; set; }

        public string BackupType { get; set; }
        public string BackupDestination { get; set; }
        public bool Offload { get; set; }
        public string SkipIntegrityCheck { get; set; }
        public string TsmNodename { get; set; }
        public string TsmOptFile { get; set; }
        public string TsmPassword { get; set; }
        public string TraceFile { get; set; }
        public string TraceFlags { get; set; }
        public string newTsmPwd { get; set; }

        /// <summary>
        /// Components and RestoreComponents start as empty lists, so code can add to them without a
        /// null check. Status starts as a fresh ExcStatus with RC 0 and no messages.
        /// </summary>
        public List<string> Components { get; set; }
        public IExcStatus Status { get; set; }
        public List<IExcRestoreComponent> RestoreComponents { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public ITsmFcmPolicyInfo Policy { get; set; }
        public ITsmFcmPolicyInfo newPolicy { get; set; }

        //Querying
        public CommonTaskStatus commonStatusDelegate { get; set; }
        public string mailboxList { get; set; }
        public string mailboxDestination { get; set; }
        public string mailboxOrigLocation { get; set; }
        public List<string> mailboxFilter { get; set; }
        public string backupDate { get; set; }
        public string backupTime { get; set; }
        public string MailboxGUID { get; set; }
        public TSMLoginInfoCheck TsmPwdCallbackFunc { get; set; }
        public uint MinimunBackupInterval { get; set; }
        public string DAGNode { get; set; }
        public bool PreferDAGPassive { get; set; }

        public string PITDate { get; set; }
        public string PITTime { get; set; }

        /// <summary>
        /// The parameterless constructor leaves MountItemList null; only the copy constructor sets
        /// it to a new list.
        /// </summary>
        public List<IMountItem> MountItemList { get; set; }
        public string ExcludeDB { get; set; }
        public bool ExcludeNonDAGDbs { get; set; }
        public bool ExcludeDAGActive { get; set; }
        public bool ExcludeDAGPassive { get; set; }
        public bool MountWait { get; set; }
        public string ClientAccessServer { get; set; }
        public string TempLogRestorePath { get; set; }
        public string TempDbRestorePath { get; set; }
        public string TempMailboxAlias { get; set; }

        public string ComputerName { get; set; }
        public PSCredential Credential { get; set; }
        
        public PSSession Session { get; set; }
        public string RemoteComputer { get; set; }
        public string RemoteComputerUser { get; set; }
        public string RemoteComputerPwd { get; set; }

        public string EDBFilePath { get; set; }
        public string EDBLogFilePath { get; set; }
        public bool DeleteRDBFiles { get; set; }

        public int OlderThan { get; set; }
        public bool bIMRQuery { get; set; }
        public bool UpdateMailboxInfoOnly { get; set; }
    }
}
