using System;
using System.Collections.Generic;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Restore Backup Option
    /// </summary>
    public interface ISqlRestoreBackupOption
    {
        /// <summary>
        /// Bak files
        /// </summary>
        List<string> Components { get; set; }

        /// <summary>
        /// Logical File Names
        /// </summary>
        List<string> LogicalFileName { get; set; }

        /// <summary>
        /// Group Names
        /// </summary>
        List<string> GroupName { get; set; }

        /// <summary>
        /// Log Objects
        /// </summary>
        List<string> LogObjectNames { get; set; }

        /// <summary>
        /// Object Names
        /// </summary>
        List<string> SetObjectNames { get; set; }

        /// <summary>
        /// Overwrite (replace)
        /// </summary>
        bool bReplace { get; set; }

        /// <summary>
        /// Recovery
        /// </summary>
        bool bRecovery { get; set; }

        /// <summary>
        /// Standby Undo File Name
        /// </summary>
        string StandbyUndofileName { get; set; }

        /// <summary>
        /// Restore Partial
        /// </summary>
        bool bPartial { get; set; }

        /// <summary>
        /// Point In Time Setting
        /// </summary>
        ISqlRestorePITOption sqlRestorePITOption { get; set; }

        /// <summary>
        /// Backup Destination: TSM/Local/Both
        /// </summary>
        string BackupDestination { get; set; }

        /// <summary>
        /// Backup Method: legacy, vss, or vmvss
        /// </summary>
        string BackupMethod { get; set; }

        /// <summary>
        /// Backup Type: Full | Diff | Log | File | Group | Set
        /// </summary>
        TDPBackupType backupType { get; set; }

        /// <summary>
        /// From SQL Server:
        /// </summary>
        string FromServer { get; set; }

        /// <summary>
        /// Object Names
        /// </summary>
        List<string> ObjectNames { get; set; }

        /// <summary>
        /// Query Node Type: L for local or N for network
        /// </summary>
        string QueryNodeType { get; set; }

        /// <summary>
        /// DBO Only
        /// </summary>
        bool bDBOonly { get; set; }

        /// <summary>
        /// Instant Restore
        /// </summary>
        bool bInstantRestore { get; set; }

        /// <summary>
        /// New Database Name
        /// </summary>
        string RestoreIntoNewDB { get; set; }

        /// <summary>
        /// Relocatefiles: Logical name of the file, New location
        /// </summary>
        List<Tuple<string, string>> Relocatefiles { get; set; }

        /// <summary>
        /// Relocate: Move database files to this directory
        /// </summary>
        string RelocateDir { get; set; }

        // MostRecent RestreFromDate of the backup
        // Set by the Cmdlet if PIT_Type = MostRecent
        string RestoreDate { get; set; }

        // MostRecent Restre Time of the backup
        // Set by the Cmdlet if PIT_Type = MostRecent
        string RestoreTime { get; set; }

        // Mount: Specify to wait for data access
        string MountWaitForData { get; set; }
        
        // Number of data stripes backed up. Can be 1-36
        int Stripes { get; set; }

        /// <summary>
        /// Quiet Mode
        /// </summary>
        bool bQuiet { get; set; }
        
        /// <summary>
        /// Sql Instance Name for Account
        /// </summary>
        string SqlInstanceName { get; set; }

        /// <summary>
        /// Sql Authentication for Account
        /// </summary>
        string SqlAuthentication { get; set; }

        /// <summary>
        /// Sql Password for Account
        /// </summary>
        string SqlPassword { get; set; }

        /// <summary>
        /// Sql User for Account
        /// </summary>
        string SqlUser { get; set; }

        /// <summary>
        /// VerifyOnly
        /// </summary>
        bool bVerifyOnly { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        string Port { get; set; }

    }
}
