/*
 * Carries the inputs and results of one file-system task: switches, paths, server credentials,
 * policy and callback objects, and lists of commands, components, backup items, backups and mount
 * items. Both constructors create the five lists empty, so they start non-null, while single
 * objects such as CfgFile, Status and Policy start null. The copy constructor takes only a subset
 * of settings from another IContext. ToString flattens most fields into one debugging line.
 */
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Capability.Implementations.FileSystem
{
    [Serializable]
    public class FsContext : IFsContext, IContext
    {
        public bool Private { get; set; }
        public bool GetCommandOnly { get; set; }
        public bool All { get; set; }
        public bool Detailed { get; set; }
        public bool Raw { get; set; }
        public bool InstantRestore { get; set; }
        public bool Offload { get; set; }
        public bool StandaloneMode { get; set; }
        public int LogRetentionDays { get; set; }

        public string BackupDestination { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
        public string ConfigFile { get; set; }
        public string PreSnapshotCmd { get; set; }
        public string PostSnapshotCmd { get; set; }
        public string TsmNodename { get; set; }
        public string TsmOptFile { get; set; }
        public string TsmPassword { get; set; }
        public string FromServer { get; set; }
        public string Object { get; set; }
        public string PITDate { get; set; }
        public string PITTime { get; set; }
        public string TraceFile { get; set; }
        public string TraceFlags { get; set; }
        public string newTsmPwd { get; set; }
        public string PolicyVersRetain { get; set; }
        public string PolicyDaysRetain { get; set; }
        public string ComputerName { get; set; }
        /// <summary>
        /// This list and the four below are created by both constructors, but their setters still
        /// allow them to be replaced with null.
        /// </summary>
        public List<string> CommandList { get; set; }
        public List<IFsComponent> ComponentList { get; set; }
        public List<IFsBackupItem> BackupItemList { get; set; }
        public List<IFsBackup> BackupList { get; set; }
        public List<IMountItem> MountItemList { get; set; }

        public IFsConfigFile CfgFile { get; set; }

        public ICommonManagedCapacity ManagedCapacityDetails { get; set; }

        public IFsStatus Status { get; set; }

        public ITsmFcmPolicyInfo Policy { get; set; }
        public ITsmFcmPolicyInfo newPolicy { get; set; }
        public CommonTaskStatus CommonStatusDelegate { get; set; }
        public TSMLoginInfoCheck TsmPwdCallbackFunc { get; set; }
        public ITsmFcmVssBindingPolicy vssBindingPolicy { get; set; }

        public PSCredential Credential { get; set; }
        public PSSession Session { get; set; }

        public string RemoteComputer { get; set; }
        public string RemoteComputerUser { get; set; }
        public string RemoteComputerPwd {get; set; }


        // **********************************
        // Constructors

        public FsContext()
        {
            InitializePrivateMembers();
        }

        /// <summary>
        /// Only the config, log, Tsm, trace, point-in-time, remote computer, Private, Detailed,
        /// policy and callback settings and the mount items are copied. Everything else, such as
        /// BackupDestination or Offload, keeps its default. copyMe and its MountItemList must be
        /// non-null, or this throws NullReferenceException.
        /// </summary>
        public FsContext(IContext copyMe)
        {
            // This call must come before the loop below, which adds into MountItemList.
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
            // The list itself is new, but each item is the same object as in copyMe, so changing
            // an item's fields shows in both contexts.
            foreach (IMountItem item in copyMe.MountItemList)
            {
                MountItemList.Add(item);
            }
        }

        /// <summary>
        /// Gives every list an empty instance, so the copy loop and ToString can use them without
        /// null checks.
        /// </summary>
        private void InitializePrivateMembers()      
        {
            CommandList = new List<string>();
            ComponentList = new List<IFsComponent>();
            BackupItemList = new List<IFsBackupItem>();
            BackupList = new List<IFsBackup>();
            MountItemList = new List<IMountItem>();
        }

      #region ToString()

        /// <summary>
        /// ToString for debugging.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // base.ToString() yields the full type name, so the output starts like
            // "Capability.Implementations.FileSystem.FsContext[Private:False,GetCommandOnly:False".
            string retval = base.ToString() + "[";

            retval += "Private:" + this.Private;
            retval += ",GetCommandOnly:" + this.GetCommandOnly;
            retval += ",All:" + this.All;
            retval += ",Detailed:" + this.Detailed;
            retval += ",Raw:" + this.Raw;
            retval += ",InstantRestore:" + this.InstantRestore;
            retval += ",OffLoad:" + this.Offload;
            retval += ",Standalone:" + this.StandaloneMode;
            retval += ",LogRetentionDays:" + this.LogRetentionDays;
            retval += ",BackupDestination:" + this.BackupDestination;
            retval += ",LogFile:" + this.LogFile;
            retval += ",LogPrune:" + this.LogPrune;
            retval += ",ConfigFile:" + this.ConfigFile;
            retval += ",PreSnapshotCmd:" + this.PreSnapshotCmd;
            retval += ",PostSnapshotCmd:" + this.PostSnapshotCmd;
            retval += ",TsmNodename:" + this.TsmNodename;
            retval += ",TsmOptFile:" + this.TsmOptFile;
            retval += ",FromServer:" + this.FromServer;
            retval += ",Object:" + this.Object;
            retval += ",PITDate:" + this.PITDate;
            retval += ",PITTime:" + this.PITTime;
            retval += ",TraceFile:" + this.TraceFile;
            retval += ",TraceFlags:" + this.TraceFlags;
            // This is the only list whose items are printed: ["a","b"] becomes "CommandList:a;b"
            // and an empty list gives "CommandList:". It throws if CommandList was set to null.
            retval += ",CommandList:" + string.Join(";", CommandList.ToArray());
            // Appending a List prints its type name rather than its items, and a null list prints
            // as nothing.
            retval += ",ComponentList:" + this.ComponentList;
            retval += ",BackupItemList:" + this.BackupItemList;
            retval += ",BackupList:" + this.BackupList;
            retval += ",MountItemList:" + this.MountItemList;

            retval += ",PolicyVersRetain:" + this.PolicyVersRetain;
            retval += ",PolicyDaysRetain:" + this.PolicyDaysRetain;
            retval += ",ComputerName:" + this.ComputerName;
            retval += ",RemoteComputer:" + this.RemoteComputer;
            // TsmPassword, newTsmPwd, RemoteComputerPwd, Credential, Session, CfgFile, Status and
            // the policy objects are not written out.
            retval += ",RemoteComputerUser:" + this.RemoteComputerUser;

            retval += ",]";

            return retval;
        }

      #endregion
    }  
}
