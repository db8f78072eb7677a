/*
 * Describes one backup object of a SQL database: where and how it was taken, its state, creation
 * time and size, its compression, checksum, encryption and deduplication flags, its management
 * class, and server and database details. Every value is a string except FileInfoList, which holds
 * per-file details as DpSqlbackupFileInfo entries.
 */
using System.Collections.Generic;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlbackupInfo
    {
        public string SQLServerName { get; set; }
        public string SQLDatabaseName { get; set; }
        public string BackupMethod { get; set; }
        public string BackupLocation { get; set; }
        public string BackupObjectType { get; set; }
        public string BackuponSecondaryReplica { get; set; }
        public string MountPointsRootDirectory { get; set; }
        public string BackupObjectState { get; set; }
        public string BackupCreationDateTime { get; set; }
        /// <summary>
        /// Size and the other numeric-looking fields are strings, so they carry whatever formatting
        /// was put into them.
        /// </summary>
        public string BackupSize { get; set; }
        public string SQLCompressed { get; set; }
        public string SqlChecksumProcessed { get; set; }
        public string BackupCompressed { get; set; }
        public string BackupEncryptionType { get; set; }
        public string BackupClientdeduplicated { get; set; }
        public string BackupSupportsInstantRestore { get; set; }
        public string DatabaseObjectName { get; set; }
        public string Numberofstripesinbackupobject { get; set; }
        public string AssignedManagementClass { get; set; }
        /// <summary>
        /// The property has no initializer, so the list is null until a caller assigns one; check
        /// for null before iterating.
        /// </summary>
        public List<DpSqlbackupFileInfo> FileInfoList { get; set; }
        public string SQLServerVersion { get; set; }
        public string MSCSCluster { get; set; }
        public string DPVersion { get; set; }
        public string SQLDatabaseCompatibilitylevel { get; set; }
        public string SQLDatabaseDataSpaceAllocated { get; set; }
        public string SQLDatabaseDataSpaceUsed { get; set; }
        public string SQLDatabaseLogSpaceAllocated { get; set; }
        public string SQLDatabaseLogSpaceUsed { get; set; }
        public string SQLDatabaseOptions { get; set; }
    }
}
