/*
 * Describes one database as a row of backup data: its name, space and log figures, compatibility
 * level, state flags, a SQL return code, and its Aag, replica and sync fields. All sizes are kept
 * as text. The class only stores what its producer sets and does no arithmetic on these values.
 */
using Valmebex.Common;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlBackupItem : ISqlBackupItem
    {
        public string DbName { get; set; }        
        /// <summary>
        /// SpaceUsedInMB and LogUsedInMB are strings, yet both carry FmFilterDataTypeAttribute
        /// naming double. That sets them apart from the other size texts, such as SpaceUsed and
        /// LogAllocated, which carry no such tag.
        /// </summary>
        [FmFilterDataTypeAttribute(typeof(double))]
        public string SpaceUsedInMB { get; set; }        
        [FmFilterDataTypeAttribute(typeof(double))]
        public string LogUsedInMB { get; set; }
        public string SpaceUsed { get; set; }
        public string LogUsed { get; set; }
        public string SpaceAllocated { get; set; }
        public string LogAllocated { get; set; }
        public int Compatibility { get; set; }      
        public string Attributes { get; set; }      
        public bool DbIsSystemDatabase { get; set; }      
        public bool DbIsTruncateLogOnCheckpoint { get; set; }      
        public bool DbIsSelectIntoBulkCopy { get; set; }      
        public bool DbIsDboUseOnly { get; set; }      
        public bool DbIsReadOnly { get; set; }      
        public bool DbIsSingleUser { get; set; }      
        public bool DbIsAutoClose { get; set; }      
        public bool DbIsAutoShrink { get; set; }      
        public bool DbIsTornPageDetection { get; set; }      
        public bool DbHasBadName { get; set; }      
        public int SqlReturnCode { get; set; }      
        public bool DbIsDisabled { get; set; }      
        public string SqlAagName { get; set; }      
        public string SqlReplicaRole { get; set; }      
        public string DbSyncStateDesc { get; set; }      
        public int DbSyncState { get; set; }      
        public bool DbIsSecondary { get; set; }
        public string SqlDatabaseStatus { get; set; }
        public string SqlDatabaseOptions { get; set; }
    }
}
