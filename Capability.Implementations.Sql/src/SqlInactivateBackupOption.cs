/*
 * Holds the settings of one inactivate-backup request as plain properties. Unlike the delete
 * variant, it also carries logical names and an age limit.
 */
using Capability.Contracts.Sql;
using System.Collections.Generic;

namespace Capability.Implementations.Sql
{
    public class SqlInactivateBackupOption : ISqlInactivateBackupOption
    {
        /// <summary>
        /// OlderThanDays starts at -1, keeping it apart from an explicit 0.
        /// </summary>
        public SqlInactivateBackupOption() { OlderThanDays = -1; }
        public System.Collections.Generic.List<string> Components { get; set; }
        public TDPBackupType BackupType { get; set; }        
        public System.Collections.Generic.List<string> LogicNames { get; set; }
        public int OlderThanDays { get; set; }
        public string QueryNodeType { get; set; }
        public string FromSQLServer { get; set; }
        public System.Collections.Generic.List<string> ObjectNames { get; set; }
        public bool bQuiet { get; set; }
    }
}
