/*
 * Declares the single request object the SQL manager methods take, extending the shared IContext
 * with everything any operation may need: instance name, refresh filters, command and query flags,
 * backup, restore, delete and inactivate options, credentials, availability-group choices and a
 * remote PowerShell computer, credential and session. A caller sets only the fields that suit the
 * operation it is about to call. Several settings appear twice, once as a plain value and once
 * inside the per-component option lists.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Common;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Capability.Contracts.Sql
{
    public interface ISqlContext : IContext
    {
        #region Common
        string SqlInstanceName { get; set; }

        #region Refresh
        string RefreshFilterName { get; set; }

        //Refresh filter for date
        DateTime RefreshFilterFromDateTime { get; set; }
        DateTime RefreshFilterToDateTime { get; set; }

        bool bRefreshFilterDateEnabled { get; set; }
        #endregion

        bool bQuiet { get; set; }
        #endregion

        #region Command Object

        bool GetCommandOnly { get; set; }
        bool All { get; set; }

        //Backup Command
        string BackupMethod { get; set; }
        string BackupDestination { get; set; }

        //Query
        bool Raw { get; set; }       
        /// <summary>
        /// An array here, while ISqlBackupOptionsInfo.Command is one string, so moving a command
        /// between them needs a join or a split.
        /// </summary>
        string[] Command { get; set; }
        int LogRetentionDays { get; set; }
        string FromServer { get; set; }
        string Object { get; set; }   

        /// <summary>
        /// ICapabilityManagerSql.SetTsmPswd takes only a context, so these two fields are the only
        /// place in its signature a new password and its confirmation can be passed.
        /// </summary>
        string newTsmPwd { set; get; }
        string confirmTsmPwd { set; get; }
        #endregion

        #region Setters
        // Restore
        List<ISqlRestoreItem> RestoreItems { set; get; }

        // Information Phase
        List<string> Components { get; set; }

        // Backup
        ISqlStatus Status { get; set; }

        // Ve
        CommonTaskStatus commonStatusDelegate { get; set; }

        // Query
        bool bFileInfo { get; set; }
        bool bFileInfoMountWait { get; set; }
        bool bCOMPATibilityinfo { get; set; }
        #endregion Setters

        #region Getters

        // Backup Options
        string BackupType { get; set; }
        /// <summary>
        /// Holds the backup kind a second time as the enum; nothing here keeps it in step with the
        /// string BackupType above.
        /// </summary>
        SqlSettingConstants.BackupType BackupTypeConstant { get; set; }
        List<string> LogicName { get; set; }

        // backup components
        int Buffers { get; set; }
        int BufferSize { get; set; }
        // Backup component ADV
        List<string[]> CommandList { get; set; }
        // Query
        string QueryNodeType { get; set; }

        //   AlwaysOn Gui                             
        bool bSql2012OrHigher { get; set; }
        string SqlAuthentication { get; set; }
        string SqlPassword { get; set; }
        string SqlUser { get; set; }

        // Backup component
        bool IncludeVeData { get; set; }

        string PostSnapshotCmd { get; set; }
        string PreSnapshotCmd { get; set; }
        
        string searchPattern { get; set; }

        /// <summary>
        /// Holds name and value pairs, while CfgOptionNameList holds names alone.
        /// </summary>
        List<ISqlCfgItem> CfgOptionList { get; set; }
        List<string> CfgOptionNameList { set; get; }

        List<string> GroupList { get; set; }
        List<string> FileList { get; set; }

        int AdjustKbTsmEstimate { set; get; }
        int AdjustPercentTsmEstimate { get; set; }
        bool AlwaysOnPriority { get; set; }
        string AlwaysOnNode { get; set; }
        bool ExcludeAlwaysOnDbs { get; set; }
        bool ExcludeStandardDbs { get; set; }
        string AAGName { set; get; }
        List<string> ExcludeDbs { get; set; }
        bool UseAlwaysOnNode { set; get; }

        string SqlCompression { get; set; }
        string SqlChecksum { get; set; }
        int SqlBuffers { get; set; }
        int SqlBufferSize { get; set; }
        int Stripes { get; set; }
        string MountWaitForData { get; set; }
        int DiffEstimate { get; set; }
        string Truncate { get; set; }
        int LogEstimate { get; set; }
        bool OffLoad { get; set; }
        bool bBackupTailLog { get; set; }
        bool InstantRestore { set; get; }
        List<string> LogObjectNames { get; set; }
        List<string> SetObjectNames { get; set; }
        List<string> ObjectNames { set; get; }
        /// <summary>
        /// Each entry is a pair of strings held as a Tuple.
        /// </summary>
        List<Tuple<string, string>> Relocatefiles { get; set; }
        string RelocateDir { get; set; }
        string RestoreIntoNewDB { get; set; }
        bool bReplace { set; get; }
        string Recovery { get; set; }
        string StandbyUndofileName { get; set; }
        bool bPartial { get; set; }
        bool bDBOonly { set; get; }

        // useTo know if user provide the optioanl concatednated syntax (not calendar based)
        string strInstantRestore { set; get; }
        /// <summary>
        /// Date and time are kept as strings, separate from the sqlRestorePITOption object below.
        /// </summary>
        string RestoreDate { set; get; }
        string RestoreTime { set; get; }

        //sqlPITOption
        ISqlRestorePITOption sqlRestorePITOption { set; get; }
        bool bVerifyOnly { get; set; }

        // Delete Backup
        int OlderthanDays { get; set; }

        // component option list
        List<ISqlBackupOptionsInfo> BackupComponentOptionlst { get; set; }
        //restore option list
        List<ISqlRestoreBackupOption> RestoreBackupOptionlst { get; set; }

        //Delete list
        List<ISqlDeletBackupOption> DeleteBackupOptionlst { get; set; }

        //Inactivate List
        List<ISqlInactivateBackupOption> InactivateBackupOptionlst { get; set; }
        #endregion Getters

        #region Remote

        /// <summary>
        /// PowerShell remoting fields: a computer name, a PSCredential and an open PSSession.
        /// </summary>
        string ComputerName { set; get; }
        PSCredential Credential { set; get; }

        PSSession Session { set; get; }

        #endregion

        /// <summary>
        /// Callback typed InterativeWithEngine, spelled as declared.
        /// </summary>
        InterativeWithEngine InteractiveCallBack { get; set; }
        /// <summary>
        /// Port is a string here too, as in ISqlBackupOptionsInfo.
        /// </summary>
        string Port { set; get; }
    } // ISqlContext
}
