/*
 * Holds one backup-catalog entry for a SQL database restore and offers ways to copy and order such
 * entries. SqlRestoreItem holds the entry's fields, mostly as text. Its Clone builds a new item:
 * the two location lists are rebuilt by cloning each element, and the remaining fields are
 * assigned across one by one. SortBackupDate orders entries by their BackupDate text and then by
 * Name. SortFileLoc and SortGroupInfo order file and group entries by Sequence.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// Most size, count and level values are kept as strings. The typed values sit next to
    /// separately held *UI display strings, and the two are not kept in step by this class.
    /// </summary>
    public class SqlRestoreItem : ISqlRestoreItem, ICloneable
    {

        public Guid Id { get; set; }

        public string Name { get; set; }

        public Capability.Contracts.Sql.TDPBackupLocation Backuplocation { get; set; }

        public string BackuplocationUI { get; set; }

        public Capability.Contracts.Sql.TDPBackupMethod BackupMethod { get; set; }

        public string BackupMethodUI { get; set; }

        public Capability.Contracts.Sql.TDPBackupType BackupType { get; set; }

        public string BackupTypeUI { get; set; }

        public string MgmtClass { get; set; }

        public string State { get; set; }

        public DateTime Date { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// The value is text, but the attribute tags it with typeof(double). The same pattern with
        /// double or int repeats on the other numeric-looking string properties below.
        /// </summary>
        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string BackupSize { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(int))]
        public string Stripes { get; set; }

        public string MscsCluster { get; set; }
        public string ObjectId { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string DataSpaceAllocated { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string DataSpaceUsed { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string LogSpaceAllocated { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(double))]
        public string LogSpaceUsed { get; set; }

        public DPVersion DpVersion { get; set; }
        public string DpVersionUI { get; set; }

        public SqlVersionInfo SqlServerVersion { get; set; }
        public string SqlServerVersionUI { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(int))]
        public string SqlDbCompatLevel { get; set; }

        [Valmebex.Common.FmFilterDataType(typeof(int))]
        public string DefaultSortOrder { get; set; }

        public string SqlServerName { get; set; }

        /// <summary>
        /// May be null. Clone keeps a null list as null rather than making an empty one.
        /// </summary>
        public List<SqlFileLoc> BackupFileLoc { get; set; }

        public List<SqlGroupInfo> BackupGroupInfo { get; set; }

        public string SqlCompressionStatus { get; set; }
        public string SqlChecksumStatus { get; set; }
        public string CompressionStatus { get; set; }
        public string EncryptionStatus { get; set; }
        public string DeduplicationStatus { get; set; }
        public string IRSupportedStatus { get; set; }
        public string SecondaryReplicaStatus { get; set; }
        public bool IsPopulatingLocInfo { get; set; }
        public string MountedAs { get; set; }
        public bool MountOrUnmountInProgress { get; set; }
        public string BackupDate { get; set; }
        public string BackupSizeKBMB { get; set; }

        public int ActiveFullBackupCount { get; set; }
        public int InactiveFullBackupCount { get; set; }
        public int ActiveCopyFullBackupCount { get; set; }
        public int InactiveCopyFullBackupCount { get; set; }
        public int ActiveDiffBackupCount { get; set; }
        public int InactiveDiffBackupCount { get; set; }
        public int ActiveLogBackupCount { get; set; }
        public int InactiveLogBackupCount { get; set; }
        public int ActiveGroupBackupCount { get; set; }
        public int InactiveGroupBackupCount { get; set; }
        public int ActiveFileBackupCount { get; set; }
        public int InactiveFileBackupCount { get; set; }
        public int ActiveSetBackupCount { get; set; }
        public int InactiveSetBackupCount { get; set; }
        public string DataSpaceAllocatedByte { get; set; }
        public string DataSpaceUsedByte { get; set; }
        public string LogSpaceAllocatedByte { get; set; }
        public string LogSpaceUsedByte { get; set; }
        public string DatabaseOptions { get; set; }

        /// <summary>
        /// Produces a copy that can change without touching this item's lists. Only the properties
        /// assigned here carry over, so Id, IsPopulatingLocInfo and MountOrUnmountInProgress stay
        /// at their defaults (Guid.Empty, false, false) in the copy.
        /// </summary>
        public object Clone()
        {
            SqlRestoreItem retObj = new SqlRestoreItem();
            if (this.BackupFileLoc != null)
            {
                // A new list is built so that adding to or removing from the copy's list leaves
                // the source list alone.
                retObj.BackupFileLoc = new List<SqlFileLoc>();
                foreach (SqlFileLoc fileLoc in this.BackupFileLoc)
                {
                    // Each element is cloned in turn, in source order. The "as" cast puts null in
                    // the list if an element's Clone returns something other than a SqlFileLoc.
                    retObj.BackupFileLoc.Add(fileLoc.Clone() as SqlFileLoc);
                }
            }

            if (this.BackupGroupInfo != null)
            {
                retObj.BackupGroupInfo = new List<SqlGroupInfo>();
                foreach (SqlGroupInfo groupInfo in this.BackupGroupInfo)
                {
                    // Same per-element cloning as the file locations. A Clone result that is not a
                    // SqlGroupInfo is added as null.
                    retObj.BackupGroupInfo.Add(groupInfo.Clone() as SqlGroupInfo);
                }
            }
            // Every other property is assigned directly, so the copy refers to the same objects as
            // the source for any reference-typed value such as SqlServerVersion.
            retObj.Backuplocation = this.Backuplocation;
            retObj.BackuplocationUI = this.BackuplocationUI;
            retObj.BackupMethod = this.BackupMethod;
            retObj.BackupMethodUI = this.BackupMethodUI;
            retObj.BackupSize = this.BackupSize;
            retObj.BackupType = this.BackupType;
            retObj.BackupTypeUI = this.BackupTypeUI;
            retObj.CompressionStatus = this.CompressionStatus;
            retObj.DataSpaceAllocated = this.DataSpaceAllocated;
            retObj.DataSpaceUsed = this.DataSpaceUsed;
            retObj.Date = this.Date;
            retObj.DeduplicationStatus = this.DeduplicationStatus;
            retObj.DefaultSortOrder = this.DefaultSortOrder;
            retObj.DpVersion = this.DpVersion;
            retObj.DpVersionUI = this.DpVersionUI;
            retObj.EncryptionStatus = this.EncryptionStatus;
            retObj.IRSupportedStatus = this.IRSupportedStatus;
            retObj.LogSpaceAllocated = this.LogSpaceAllocated;
            retObj.LogSpaceUsed = this.LogSpaceUsed;
            retObj.MgmtClass = this.MgmtClass;
            retObj.MscsCluster = this.MscsCluster;
            retObj.Name = this.Name;
            retObj.ObjectId = this.ObjectId;
            retObj.SqlCompressionStatus = this.SqlCompressionStatus;
            retObj.SqlChecksumStatus = this.SqlChecksumStatus;
            retObj.SqlDbCompatLevel = this.SqlDbCompatLevel;
            retObj.SqlServerName = this.SqlServerName;
            retObj.SqlServerVersion = this.SqlServerVersion;
            retObj.SqlServerVersionUI = this.SqlServerVersionUI;
            retObj.State = this.State;
            retObj.Stripes = this.Stripes;
            retObj.Time = this.Time;
            retObj.MountedAs = this.MountedAs;
            retObj.BackupDate = this.BackupDate;
            retObj.BackupSizeKBMB = this.BackupSizeKBMB;
            retObj.ActiveFullBackupCount = this.ActiveFullBackupCount;
            retObj.InactiveFullBackupCount = this.InactiveFullBackupCount;
            retObj.ActiveCopyFullBackupCount = this.ActiveCopyFullBackupCount;
            retObj.InactiveCopyFullBackupCount = this.InactiveCopyFullBackupCount;
            retObj.ActiveDiffBackupCount = this.ActiveDiffBackupCount;
            retObj.InactiveDiffBackupCount = this.InactiveDiffBackupCount;
            retObj.ActiveLogBackupCount = this.ActiveLogBackupCount;
            retObj.InactiveLogBackupCount = this.InactiveLogBackupCount;
            retObj.ActiveGroupBackupCount = this.ActiveGroupBackupCount;
            retObj.InactiveGroupBackupCount = this.InactiveGroupBackupCount;
            retObj.ActiveFileBackupCount = this.ActiveFileBackupCount;
            retObj.InactiveFileBackupCount = this.InactiveFileBackupCount;
            retObj.ActiveSetBackupCount = this.ActiveSetBackupCount;
            retObj.InactiveSetBackupCount = this.InactiveSetBackupCount;
            retObj.DataSpaceAllocatedByte = this.DataSpaceAllocatedByte;
            retObj.DataSpaceUsedByte = this.DataSpaceUsedByte;
            retObj.LogSpaceAllocatedByte = this.LogSpaceAllocatedByte;
            retObj.LogSpaceUsedByte = this.LogSpaceUsedByte;
            retObj.DatabaseOptions = this.DatabaseOptions;

            return retObj;
        }

    }

    /// <summary>
    /// Orders by the BackupDate string, not by the Date or Time DateTime values. The order is
    /// therefore textual, and only chronological when the stored format sorts that way.
    /// </summary>
    public class SortBackupDate : IComparer<ISqlRestoreItem>
    {

        public int Compare(ISqlRestoreItem a, ISqlRestoreItem b)
        {

            // String.Compare is culture-sensitive, and a null BackupDate sorts before any string.
            // For example, "10/01/2020" comes before "9/30/2020" because '1' sorts below '9'. A
            // null item a or b throws on the property access.
            if (String.Compare(a.BackupDate, b.BackupDate) != 0)
                return String.Compare(a.BackupDate, b.BackupDate);

            // Equal dates fall back to Name, so items made the same day come out alphabetically.
            return String.Compare(a.Name, b.Name);
        }

    }

    /// <summary>
    /// Orders file locations ascending by Sequence, e.g. sequence values 3, 1, 2 sort to 1, 2, 3.
    /// </summary>
    public class SortFileLoc : IComparer<SqlFileLoc>
    {
        public int Compare(SqlFileLoc a, SqlFileLoc b)
        {
            return a.Sequence.CompareTo(b.Sequence);
        }
    }

    /// <summary>
    /// Orders group entries ascending by Sequence, the same way SortFileLoc orders file locations.
    /// </summary>
    public class SortGroupInfo : IComparer<SqlGroupInfo>
    {
        public int Compare(SqlGroupInfo a, SqlGroupInfo b)
        {
            return a.Sequence.CompareTo(b.Sequence);
        }
    }
}
