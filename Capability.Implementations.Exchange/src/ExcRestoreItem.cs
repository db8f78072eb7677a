/*
 * Describes one backup that can be restored, with equality based on four of its properties, and
 * supplies comparers for sorting such items. Two items are equal when Name, Date, BackupLocation
 * and BackupDate all match. The hash uses only Name and Date, which equal items always share. The
 * Date comparers order by the DateTime field, ascending or descending, while SortBackupDate orders
 * by the BackupDate text and then by Name.
 */
using Capability.Contracts.Exchange;
using Valmebex.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Capability.Implementations.Exchange
{
    public class ExcRestoreItem : IExcRestoreItem
    {
        /// <summary>
        /// Date is not assigned here, so it keeps default(DateTime), which equals
        /// DateTime.MinValue. Exc07_DBsInThisSG starts as an empty list, which ToString and the
        /// copy constructor rely on.
        /// </summary>
        public ExcRestoreItem()
        {
            Name = "";
            FromDBCopy = "";
            Type = "";
            BackupMethod = "";
            BackupLocation = "";            
            Size = "";
            IsActive = "";
            ManagementClass = "";
            Server = "";
            DatabaseName = "";
            ObjectName = "";
            Format = "";
            CompressionStatus = "";
            EncryptionStatus = "";
            DeduplicationStatus = "";
            IRSupportedStatus = "";
            Exc07_DBsInThisSG = new List<string>();
            RestoreInto = string.Empty;
            MountedAs = string.Empty;
            MountOrUnmountInProgress = false;
            DAGName = "";
            BackupDate = string.Empty;
            // BackupObjectNameSize starts empty here; the copy constructor copies it into a new list.
            BackupObjectNameSize = new List<Tuple<string,ulong>>();
        }

        /// <summary>
        /// Exc07_DBsInThisSG and BackupObjectNameSize are copied into new lists; every other member
        /// is a string or a value type. The source Exc07_DBsInThisSG list must not be null.
        /// </summary>
        public ExcRestoreItem(ExcRestoreItem copyMe)
        {
            Name = copyMe.Name;
            FromDBCopy = copyMe.FromDBCopy;
            Type = copyMe.Type;
            BackupMethod = copyMe.BackupMethod;
            BackupLocation = copyMe.BackupLocation;
            Date = copyMe.Date;
            Size = copyMe.Size;
            IsActive = copyMe.IsActive;
            ManagementClass = copyMe.ManagementClass;
            Server = copyMe.Server;
            DatabaseName = copyMe.DatabaseName;
            ObjectName = copyMe.ObjectName;
            Format = copyMe.Format;
            CompressionStatus = copyMe.CompressionStatus;
            EncryptionStatus = copyMe.EncryptionStatus;
            DeduplicationStatus = copyMe.DeduplicationStatus;
            IRSupportedStatus = copyMe.IRSupportedStatus;
            Exc07_DBsInThisSG = copyMe.Exc07_DBsInThisSG.Select(y => y).ToList();
            RestoreInto = copyMe.RestoreInto;
            MountedAs = copyMe.MountedAs;
            MountOrUnmountInProgress = copyMe.MountOrUnmountInProgress;
            DAGName = copyMe.DAGName;
            BackupDate = copyMe.BackupDate;
            // A null BackupObjectNameSize stays null in the copy rather than becoming an empty
            // list.
            BackupObjectNameSize = copyMe.BackupObjectNameSize == null ? null : copyMe.BackupObjectNameSize.ToList();
        }

        public string Name { get; set; }
        public string FromDBCopy { get; set; }
        public string Type { get; set; }
        public string BackupMethod { get; set; }
        public string BackupLocation { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// Size is stored as text; the attribute tags it with typeof(double) for whatever reads
        /// FmFilterDataType.
        /// </summary>
        [FmFilterDataType(typeof(double))]
        public string Size { get; set; }
        public string IsActive { get; set; }
        public string ManagementClass { get; set; }
        public string Server { get; set; }
        public string DatabaseName { get; set; }
        public string ObjectName { get; set; }
        public string Format { get; set; }
        public string CompressionStatus { get; set; }
        public string EncryptionStatus { get; set; }
        public string DeduplicationStatus { get; set; }
        public string IRSupportedStatus { get; set; }
        public List<string> Exc07_DBsInThisSG { get; set; }
        public string RestoreInto { get; set; }
        public bool MountOrUnmountInProgress { get; set; }
        public string MountedAs { get; set; }
        public string DAGName { get; set; }
        public string BackupDate { get; set; }
        public List<Tuple<string,ulong>> BackupObjectNameSize { get; set; }

        /// <summary>
        /// Checks reference identity first, which also makes two nulls equal. The casts to object
        /// stop the null checks from calling this operator again. For example, two items with the
        /// same Name, Date, BackupLocation and BackupDate but a different Size or Server are equal.
        /// </summary>
        public static bool operator ==(ExcRestoreItem x, ExcRestoreItem y)
        {
            if (Object.ReferenceEquals(x, y))
                return true;

            if ((object)x == null || (object)y == null)
                return false;

            return (x.Name == y.Name) && (x.Date == y.Date) && (x.BackupLocation == y.BackupLocation) && (x.BackupDate == y.BackupDate);            
        }

         /// <summary>
         /// Returns false for null and for any other type, then defers to the == operator.
         /// </summary>
         public override bool Equals(object obj)
         {
             if (!(obj is ExcRestoreItem))
                 return false;

            return (this == ((ExcRestoreItem)obj));
         }

        /// <summary>
        /// Concatenates Name with the string form of Date, so equal items always hash the same. A
        /// null Name counts as empty in the concatenation. Items that differ only in BackupLocation
        /// or BackupDate share a hash but are not equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (Name + Date).GetHashCode();
        }

         public static bool operator !=(ExcRestoreItem x, ExcRestoreItem y)
         {
            return !(x == y);
         }

        /// <summary>
        /// Joins Exc07_DBsInThisSG with commas inside brackets: DB1 and DB2 give [DB1,DB2], and an
        /// empty list gives []. The list must not be null here.
        /// </summary>
        public override string ToString()
        {
            string dbs ="[";
            for (int i = 0; i < Exc07_DBsInThisSG.Count; i++)
            {
                dbs += Exc07_DBsInThisSG[i];
                if (i != Exc07_DBsInThisSG.Count - 1)
                    dbs += ",";
            }
            dbs += "]";

            return base.ToString()
            + " [Name:" + Name + " FromDBCopy:" + FromDBCopy + " Type:" + Type
            + " BackupMethod:" + BackupMethod + " BackupLocation:" + BackupLocation + " Date:" + Date + " Size:" + Size
            + " IsActive:" + IsActive + " ManagmentClass:" + ManagementClass + " Server:" + Server + " DatabaseName:" + DatabaseName
            + " ObjectName:" + ObjectName + " Format:" + Format + " CompressionStatus:" + CompressionStatus + " EncryptionStatus:" + EncryptionStatus
            + " DepuplictionStatus:" + DeduplicationStatus + " IRSupportedStatus:" + IRSupportedStatus + " RestoreInto:" + RestoreInto
            + " MountedAs:" + MountedAs + " MountOrUnmountInProgress:" + MountOrUnmountInProgress + " DBs:" + dbs
            + " BackupDate :" + BackupDate
            + " ]";
        }
    }

    // Sort by oldest date to most recent date
    public class sortDateTimeOldestToNewest_Pair : IComparer<KeyValuePair<int, ExcRestoreItem>>
    {
        /// <summary>
        /// Ascending by Date. The int keys are ignored, so pairs with equal dates compare as 0.
        /// </summary>
        public int Compare(KeyValuePair<int, ExcRestoreItem> a, KeyValuePair<int, ExcRestoreItem> b)
        {
            return DateTime.Compare(a.Value.Date, b.Value.Date);
        }
    }

    public class sortDateTimeNewestToOldest_Pair : IComparer<KeyValuePair<int, ExcRestoreItem>>
    {
        /// <summary>
        /// The arguments are swapped in DateTime.Compare, giving descending order by Date.
        /// </summary>
        public int Compare(KeyValuePair<int, ExcRestoreItem> a, KeyValuePair<int, ExcRestoreItem> b)
        {
            return DateTime.Compare(b.Value.Date, a.Value.Date);
        }
    }


    /// <summary>
    /// Same ascending Date order as above, but for bare items.
    /// </summary>
    public class sortDateTimeOldestToNewest : IComparer<ExcRestoreItem>
    {
        public int Compare(ExcRestoreItem a, ExcRestoreItem b)
        {
            return DateTime.Compare(a.Date, b.Date);
        }
    }

    public class SortBackupDate : IComparer<IExcRestoreItem>
    {
        /// <summary>
        /// Compares the BackupDate strings with String.Compare, which uses the current culture and
        /// puts null before any string; ties fall back to Name. Order is by text, not by a parsed
        /// date, so it is chronological only when the stored format sorts that way.
        /// </summary>
        public int Compare(IExcRestoreItem a, IExcRestoreItem b)
        {
            if (String.Compare(getBackupDate(a), getBackupDate(b)) == 0)
                return String.Compare(a.Name, b.Name);
            else
                return String.Compare(getBackupDate(a), getBackupDate(b));
        }

        /// <summary>
        /// Reads item.BackupDate; a null item throws NullReferenceException.
        /// </summary>
        public static string getBackupDate(IExcRestoreItem item)
        {
            return item.BackupDate;
        }
    }
}
