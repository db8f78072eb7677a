/*
 * Describes one database inside a virtual-environment backup, with name, size, state, type,
 * instance, date, VM name, backup id and space figures. Every value is stored as a string. Clone
 * copies all ten properties into a new instance. Because strings are immutable, the copy shares
 * nothing that either instance could change underneath the other.
 */
using System;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// Marked Serializable so that instances can pass through .NET binary or remoting
    /// serialization.
    /// </summary>
    [Serializable]
    public class SqlVeBackupDatabaseLevelItem : ISqlVeBackupDatabaseLevelItem, ICloneable
    {
        #region ISqlVeBackupDatabaseLevelItem Members

        public string DatabaseName { get; set; }

        public string Size { get; set; }

        public string BackupState { get; set; }

        public string BackupType { get; set; }

        public string SqlInstance { get; set; }

        public string BackupDate { get; set; }

        public string VMName { get; set; }

        public string BackupId { get; set; }

        public string DataSpaceAllocated { get; set; }

        public string DataSpaceUsed { get; set; }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Assigns each of the ten properties across one by one. Any property added later has to be
        /// added here too, or the copy will leave it null.
        /// </summary>
        public object Clone()
        {
            SqlVeBackupDatabaseLevelItem retObj = new SqlVeBackupDatabaseLevelItem();
            retObj.DatabaseName = this.DatabaseName;
            retObj.Size = this.Size;
            retObj.BackupState = this.BackupState;
            retObj.BackupType = this.BackupType;
            retObj.SqlInstance = this.SqlInstance;
            retObj.BackupDate = this.BackupDate;
            retObj.VMName = this.VMName;
            retObj.BackupId = this.BackupId;
            retObj.DataSpaceAllocated = this.DataSpaceAllocated;
            retObj.DataSpaceUsed = this.DataSpaceUsed;
            return retObj;
        }

        #endregion
    }
}
