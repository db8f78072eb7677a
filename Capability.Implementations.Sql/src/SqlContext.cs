/*
 * Carries the parameters of a SQL operation as one object implementing both ISqlContext and
 * IContext. It spans query, backup, restore, delete, inactivate, configuration, mount and policy
 * settings. It holds data only: one constructor sets defaults, the other copies shared settings,
 * and callers set the rest through properties. The IContext members include a PowerShell
 * credential and session, so remote-execution state travels in the same object as the SQL options.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Capability.Implementations.Sql;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
namespace Capability.Implementations.Sql
{
    [Serializable]
    public class SqlContext : ISqlContext, IContext
    {
        /// <summary>
        /// These start at DateTime.MinValue, and bRefreshFilterDateEnabled starts false.
        /// </summary>
        public System.DateTime RefreshFilterFromDateTime { get; set; }
        public System.DateTime RefreshFilterToDateTime { get; set; }        
        public bool bRefreshFilterDateEnabled { get; set; }        
        /// <summary>
        /// Sets LogEstimate, AdjustKbTsmEstimate, AdjustPercentTsmEstimate, SqlBuffers and
        /// OlderthanDays to -1, keeping them apart from an explicit 0. The copying constructor
        /// below does not set them, so all five start at 0 there.
        /// </summary>
        public SqlContext() { LogEstimate = -1; AdjustKbTsmEstimate = -1; AdjustPercentTsmEstimate = -1; SqlBuffers = -1; OlderthanDays = -1; }
        /// <summary>
        /// Copies from copyMe the settings shared by all contexts: capacity, log, TSM, trace,
        /// point-in-time, remote-computer and policy values. ComputerName, Credential, Session,
        /// InteractiveCallBack and all SQL-specific fields are not copied and start unset. copyMe
        /// is read without a null check, so it must not be null.
        /// </summary>
        public SqlContext(IContext copyMe)
        {
            CapacityInfoInterval = copyMe.CapacityInfoInterval;
            CapacityInfoLocation = copyMe.CapacityInfoLocation;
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
            // A new list means adding or removing entries leaves copyMe's list alone, but the
            // IMountItem objects are shared by both contexts.
            MountItemList = new List<Capability.Contracts.Common.IMountItem>();
            // A null source MountItemList leaves the new list empty.
            if (copyMe.MountItemList != null)
            foreach (IMountItem oi in copyMe.MountItemList)
            {
                MountItemList.Add(oi);
            }
        }
        #region ISqlContext members
        public bool Private { get; set; }         
        public string SqlInstanceName { get; set; }
        public string RefreshFilterName { get; set; }        
        public bool bQuiet { get; set; }
        public bool GetCommandOnly { get; set; }
        public bool All { get; set; }
        public string BackupMethod { get; set; }
        public string BackupDestination { get; set; }
        public bool Detailed { get; set; }
        public bool Raw { get; set; }
        /// <summary>
        /// Command holds one argument array, while CommandList holds several.
        /// </summary>
        public string[] Command { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
        public string ConfigFile { get; set; }
        public int LogRetentionDays { get; set; }
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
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
        public string confirmTsmPwd { get; set; }
        public List<ISqlRestoreItem> RestoreItems { get; set; }
        public List<string> Components { get; set; }
        public ISqlStatus Status { get; set; }
        public Contracts.Common.CommonTaskStatus commonStatusDelegate { get; set; }
        public string searchPattern { get; set; }
        public List<ISqlCfgItem> CfgOptionList { get; set; }
        public List<string> CfgOptionNameList { get; set; }
        public List<string> GroupList { get; set; }
        public List<string> FileList { get; set; }
        public bool bFileInfo { get; set; }
        public bool bFileInfoMountWait { get; set; }
        public bool bCOMPATibilityinfo { get; set; }
        public List<IMountItem> MountItemList { get; set; }
        public string BackupType { get; set; }
        /// <summary>
        /// BackupType is free text and BackupTypeConstant is the SqlSettingConstants.BackupType
        /// enum. They are independent, and nothing here keeps them in step.
        /// </summary>
        public SqlSettingConstants.BackupType BackupTypeConstant { get; set; }
        public List<string> LogicName { get; set; }
        public int Buffers { get; set; }
        public int BufferSize { get; set; }
        public bool bBackupTailLog { get; set; }
        public List<string[]> CommandList { get; set; }
        /// <summary>
        /// Policy, newPolicy and TsmPwdCallbackFunc are assigned by reference in the copying
        /// constructor, so a copied context shares them with its source.
        /// </summary>
        public Contracts.Common.ITsmFcmPolicyInfo Policy { get; set; }
        public Contracts.Common.ITsmFcmPolicyInfo newPolicy { get; set; }
        public Contracts.Common.TSMLoginInfoCheck TsmPwdCallbackFunc { get; set; }
        public string QueryNodeType { get; set; }
        public bool bSql2012OrHigher { get; set; }
        public string SqlAuthentication { get; set; }
        public string SqlPassword { get; set; }
        public string SqlUser { get; set; }
        public string RemoteComputer { get; set; }
        public string RemoteComputerUser { get; set; }
        public string RemoteComputerPwd { get; set; }
        public bool IncludeVeData { get; set; }
        public int AdjustKbTsmEstimate { get; set; }        
        public int AdjustPercentTsmEstimate { get; set; }        
        public bool AlwaysOnPriority { get; set; }        
        public string AlwaysOnNode { get; set; }        
        public bool ExcludeAlwaysOnDbs { get; set; }        
        public bool ExcludeStandardDbs { get; set; }
        public string AAGName { get; set; }
        public List<string> ExcludeDbs { get; set; }
        public bool UseAlwaysOnNode { get; set; }
        public string SqlCompression { get; set; }
        public string SqlChecksum { get; set; }
        public int SqlBuffers { get; set; }
        public int SqlBufferSize { get; set; }
        public int Stripes { get; set; }
        public string MountWaitForData { get; set; }
        public int DiffEstimate { get; set; }
        /// <summary>
        /// Truncate is text here, as on SqlBackupOptionsInfo, not the bool used by
        /// SqlBackupOptions.
        /// </summary>
        public string Truncate { get; set; }
        public int LogEstimate { get; set; }
        public bool OffLoad { get; set; }

        public List<string> LogObjectNames { get; set; }	// list of genric objectnames for logbackup or zLogBackup
        public List<string> SetObjectNames { get; set; }	// list of files for filelist, configfile, etcc

        // used in restore
        public List<string> ObjectNames { get; set; }

        public List<Tuple<string, string>> Relocatefiles { get; set; }  // used when restore into a new db/sqlserver, such as restoreinto, local/dr instance, runsqlincopymode, etc
        public string RelocateDir{ get; set; } // used only when none of relocatefiles specified and we don't want the relocation of the original location, and config for data and log location has error too, this will be the final keeper                                                    
        public string RestoreIntoNewDB{ get; set; }        
        public bool bReplace{ get; set; }        
        public string Recovery{ get; set; }
        public string StandbyUndofileName { get; set; }
        public bool bPartial { get; set; }        
        public bool bDBOonly{ get; set; }
        /// <summary>
        /// InstantRestore and strInstantRestore are separate bool and text properties, and neither
        /// is derived from the other.
        /// </summary>
        public bool InstantRestore { get; set; }
        public string strInstantRestore { get; set; }
        public string RestoreDate { get; set; }
        public string RestoreTime { get; set; }        
        public bool bVerifyOnly { get; set; }
        public ISqlRestorePITOption sqlRestorePITOption { get; set; }
        public int OlderthanDays { get; set; }
        //used in view session and restore session
        public List<ISqlBackupOptionsInfo> BackupComponentOptionlst { get; set; }                
        public List<ISqlRestoreBackupOption> RestoreBackupOptionlst { get; set; }
        public List<ISqlDeletBackupOption> DeleteBackupOptionlst { get; set; }
        public List<ISqlInactivateBackupOption> InactivateBackupOptionlst { get; set; }
            
        #endregion
        #region IContext Members
        public string ComputerName { get; set; }
        /// <summary>
        /// Credential and Session use the PowerShell types PSCredential and PSSession, and the
        /// copying constructor leaves both unset.
        /// </summary>
        public PSCredential Credential { get; set; }
        public PSSession Session { get; set; }
        public Contracts.Common.InterativeWithEngine InteractiveCallBack { get; set; }
        #endregion
        public string Port { get; set; }
    }
}
