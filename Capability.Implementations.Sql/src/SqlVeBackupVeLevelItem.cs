/*
 * Describes a VM-level backup: VM name, type, id, size, date, and the databases it contains. Clone
 * copies the scalar properties and rebuilds DatabaseList by cloning each database entry, so the
 * copy's list can change independently.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlVeBackupVeLevelItem : ISqlVeBackupVeLevelItem, ICloneable
    {
        #region ISqlVeBackupVeLevelItem Members

        public string VMName { get; set; }

        public string BackupType { get; set; }

        public string BackupId { get; set; }

        public string BackupSize { get; set; }

        public DateTime BackupDate { get; set; }

        public List<ISqlVeBackupDatabaseLevelItem> DatabaseList { get; set; }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            SqlVeBackupVeLevelItem retObj = new SqlVeBackupVeLevelItem();
            retObj.VMName = this.VMName;
            retObj.BackupType = this.BackupType;
            retObj.BackupSize = this.BackupSize;
            retObj.BackupDate = this.BackupDate;
            retObj.BackupId = this.BackupId;
            // A null DatabaseList stays null in the copy, while an empty one becomes a new empty
            // list.
            if (this.DatabaseList != null)
            {
                retObj.DatabaseList = new List<ISqlVeBackupDatabaseLevelItem>();

                foreach (ISqlVeBackupDatabaseLevelItem item in this.DatabaseList)
                {
                    // Each item is cast to ICloneable, which throws InvalidCastException if an
                    // element does not implement it. The "as" then stores null for any clone that
                    // is not a SqlVeBackupDatabaseLevelItem.
                    retObj.DatabaseList.Add(((ICloneable)item).Clone() as SqlVeBackupDatabaseLevelItem);
                }
            }

           

            return retObj;
        }

        #endregion
    }
}
