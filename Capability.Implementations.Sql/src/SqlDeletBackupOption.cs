/*
 * Holds the settings of one delete-backup request as plain properties with no logic. Its lists
 * start null until a caller assigns them, and bQuiet starts false.
 */
using Capability.Contracts.Sql;
using System.Collections.Generic;

namespace Capability.Implementations.Sql
{
    public class SqlDeletBackupOption : ISqlDeletBackupOption
    {
        public System.Collections.Generic.List<string> Components { get; set;}
        public TDPBackupType BackupType { get; set;}        
        public string BackupDestination { get; set;}
        public string QueryNodeType { get; set;}
        public string FromSQLServer { get; set;}
        public System.Collections.Generic.List<string> ObjectNames { get; set;}
        public bool bQuiet { get; set; }
    }
}
