using Capability.Contracts.Sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Capability.Implementations.Sql
{    
    /// <summary>
    /// Options for restoring one item.
    /// </summary>
    [Serializable]
    public class SqlRestoreBackupOption : ISqlRestoreBackupOption
    {
        public List<string> Components { get; set; }
        public List<string> LogicalFileName { get; set; }
        public List<string> GroupName { get; set; }
        public List<string> LogObjectNames { get; set; }	// list of genric objectnames for logbackup or zLogBackup
        public List<string> SetObjectNames { get; set; }	// list of files for filelist, configfile, etcc
        public bool bReplace { get; set; }
        public bool bRecovery { get; set; }
        public string StandbyUndofileName { get; set; }
        public bool bPartial { get; set; }
        public ISqlRestorePITOption sqlRestorePITOption { get; set; }
        public string BackupDestination { get; set; }
        public string BackupMethod { get; set; }
        /// <summary>
        /// Uses TDPBackupType, the enum on the delete and inactivate options, not the string and
        /// constant pair on SqlContext.
        /// </summary>
        public TDPBackupType backupType { get; set; }
        public string FromServer { get; set; }
        public List<string> ObjectNames { get; set; }
        public string QueryNodeType { get; set; }
        public bool bDBOonly { get; set; }
        public bool bInstantRestore { get; set; }


        public string RestoreIntoNewDB { get; set; }
        public List<Tuple<string, string>> Relocatefiles { get; set; }  // used when restore into a new db/sqlserver, such as restoreinto, local/dr instance, runsqlincopymode, etc
        /// <summary>
        /// Used only when RestoreIntoNewDB is set.
        /// </summary>
        public string RelocateDir { get; set; } // used only when none of relocatefiles specified and we don't want the relocation of the original location, and config for data and log location has error too, this will be the final keeper                                                    
        public string RestoreDate { get; set; }
        public string RestoreTime { get; set; }
        public string MountWaitForData { get; set; }
        public int Stripes { get; set; }                        
        public bool bQuiet { get; set; }
        //used only in remote/interactive mode
        public string SqlInstanceName { get; set; }
        public string SqlAuthentication { get; set; }
        public string SqlPassword { get; set; }
        public string SqlUser { get; set; }

        public bool bVerifyOnly { get; set; }
        //used vss port from other PC
        public string Port { get; set; }
    }
}
