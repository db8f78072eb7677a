using System;
using System.Collections.Generic;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Delete Backup Option
    /// </summary>
    public interface ISqlDeletBackupOption
    {
        /// <summary>
        /// Bak files
        /// </summary>
        List<string> Components { get; set; }

        /// <summary>
        /// Backup Type
        /// </summary>
        TDPBackupType BackupType { get; set; }

        /// <summary>
        /// Backup Destination: TSM/Local/Both
        /// </summary>
        string BackupDestination { get; set; }

        /// <summary>
        /// Query Node Type: L for local or N for network
        /// </summary>
        string QueryNodeType { get; set; }

        /// <summary>
        /// From SQL Server:
        /// </summary>
        string FromSQLServer { get; set; }

        /// <summary>
        /// Object Names
        /// </summary>
        List<string> ObjectNames { get; set; }

        /// <summary>
        /// Quiet Mode:
        /// </summary>
        bool bQuiet { get; set; }

    }
}
