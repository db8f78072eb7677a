/*
 * Holds one file or filegroup row from a backup as plain strings. It stores exactly what callers
 * set, with no checks or conversion, and is exposed through ISqlRestoreItemGroupFile.
 */
using Capability.Contracts.Sql;
using Valmebex.Common;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// One file or filegroup row of a backup; sizes are strings filtered as doubles.
    /// </summary>
    public class SqlRestoreItemGroupFile : ISqlRestoreItemGroupFile
    {
        /// <summary>
        /// Every property is an auto-property that starts as null, so a consumer must handle fields
        /// the loader never filled.
        /// </summary>
        public string BackupType { get; set; }
        public string BackupMethod { get; set; }
        public string DbName { get; set; }
        public string GroupName { get; set; }
        public string FileLogicalName { get; set; }
        public string FilePhysicalName { get; set; }

        /// <summary>
        /// The attribute records typeof(double) for this property, but the property itself parses
        /// nothing, so non-numeric, empty or null text is stored as given.
        /// </summary>
        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string FileSpaceAllocated { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string FileSpaceUsed { get; set; }
        /// <summary>
        /// SqlCompressionStatus and CompressionStatus are separate strings, and setting one does
        /// not change the other.
        /// </summary>
        public string SqlCompressionStatus { get; set; }
        public string SqlChecksumStatus { get; set; }
        public string CompressionStatus { get; set; }
        public string EncryptionStatus { get; set; }
        public string DeduplicationStatus { get; set; }

    }
}
