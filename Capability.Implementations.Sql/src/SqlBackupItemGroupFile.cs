/*
 * Describes one file inside a file group of a database. It has flags for whether the file is
 * primary, selected and allowed for backup, and carries the same Aag, replica and sync fields as
 * SqlBackupItem.
 */
using Valmebex.Common;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlBackupItemGroupFile : ISqlBackupItemGroupFile
    {
        public string DbName { get; set; }        
        public string GroupName { get; set; }        
        public string LogicalName { get; set; }        
        public string PhysicalName { get; set; }            
        /// <summary>
        /// This is text tagged with double through FmFilterDataTypeAttribute, as on SqlBackupItem.
        /// </summary>
        [FmFilterDataTypeAttribute(typeof(double))]
        public string SpaceUsedInMB { get; set; }        
        public bool FileIsPrimary { get; set; }         
        public bool FileIsSelected { get; set; }         
        public bool FileAllowBackup { get; set; }              
        public string SqlAagName { get; set; }      
        public string SqlReplicaRole { get; set; }      
        public string DbSyncStateDesc { get; set; }      
        public int DbSyncState { get; set; }      
        public bool DbIsSecondary { get; set; }      
      
    }
}
