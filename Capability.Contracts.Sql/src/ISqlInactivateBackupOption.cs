using System;
using System.Collections.Generic;
using System.Linq;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Inactivate Backup Option
    /// </summary>
    public interface ISqlInactivateBackupOption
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
        /// Logic Names, from MostRecent to LeastRecent
        /// </summary>
        List<string> LogicNames { get; set; }

        /// <summary>
        /// Backups strictly older than this number of days
        /// </summary>
        int OlderThanDays { get; set; }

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
