/*
 * Describes one file of a filegroup in a backup by database, group, logical and physical name,
 * with its space and its compression, checksum, encryption and deduplication states.
 */
namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Restore Item Group File
    /// </summary>
    public interface ISqlRestoreItemGroupFile
    {
        /// <summary>
        /// Plain strings here, unlike the enums on ISqlRestoreItem, so they need parsing before
        /// they are compared.
        /// </summary>
        string BackupType {get; set;}
        string BackupMethod {get; set;}
        string DbName {get; set;}
        string GroupName {get; set;}
        string FileLogicalName {get; set;}
        string FilePhysicalName {get; set;}
        string FileSpaceAllocated {get; set;}
        string FileSpaceUsed {get; set;}
        string SqlCompressionStatus { get; set; }
        string SqlChecksumStatus { get; set; }
        string CompressionStatus { get; set; }
        string EncryptionStatus { get; set; }
        string DeduplicationStatus { get; set; }

    }
}
