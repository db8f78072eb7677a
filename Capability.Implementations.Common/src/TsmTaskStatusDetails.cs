/*
 * Status records for reporting after a task ends: a base class with fields shared by every task,
 * and backup and restore subclasses that add their own counts. Sizes, rates, times and ratios are
 * held as strings, while object counts are ints. Nothing here computes or checks a value, and each
 * property starts null or zero until it is assigned.
 */
namespace Capability.Implementations.Common
{
    using Capability.Contracts.Common;

    #region TsmTaskStatusDetails class

    /// <summary>
    /// Defines task status for post-operation reporting.
    /// </summary>
    public class TsmTaskStatusDetails
    {   
        public string TaskType { get; set; }

        public string TaskStatus { get; set; }

        public string TaskDescription { get; set; }

        public string TaskLastError { get; set; }

        public string TaskCurrentObject { get; set; }

        public string ElapsedProcessingTime { get; set; }

        public string NetworkTransferRate { get; set; }

        public string AggregateTransferRate { get; set; }

        public string TotalBytesInspected { get; set; }

        public string TotalBytesTransferred { get; set; }

        public string TotalLFBytesTransferred { get; set; }

        /// <summary>
        /// These counts are signed ints, so the uint counters in CommonTaskStatusDetails need an
        /// explicit conversion if they are copied into them.
        /// </summary>
        public int TotalObjectsInspected { get; set; }

        public int TotalObjectsFailed { get; set; }

        public int TotalObjectsDeleted { get; set; }

        public int TotalObjectsExpired { get; set; }

        public int TotalObjectsSuccessful { get; set; }
    }
    #endregion

    #region TsmTaskStatusDetailsBackup class

    /// <summary>
    /// Defines backup status for post-operation reporting.
    /// </summary>
    public class TsmTaskStatusDetailsBackup : TsmTaskStatusDetails, ITsmTaskStatusDetailsBackup
    {
        /// <summary>
        /// These ratios are strings, unlike the double ratios in CommonTaskStatusDetails, so any
        /// arithmetic on them needs parsing first.
        /// </summary>
        public string TotalDataReductionRatio { get; set; }

        public string DeduplicationReductionRatio { get; set; }

        public string ObjectsCompressedByRatio { get; set; }

        public int TotalObjectsDeduplicated { get; set; }

        public int TotalObjectsCompressed { get; set; }

        public int TotalObjectsRebound { get; set; }

        public int TotalObjectsUpdated { get; set; }

        public int TotalObjectsAssigned { get; set; }

        public int TotalObjectsEncrypted { get; set; }

        public int TotalObjectsExcluded { get; set; }
    }

    #endregion

    #region TsmTaskStatusDetailsRestore class

    /// <summary>
    /// Defines restore status for post-operation reporting.
    /// </summary>
    public class TsmTaskStatusDetailsRestore : TsmTaskStatusDetails, ITsmTaskStatusDetailsRestore
    {
        /// <summary>
        /// Restore adds only requested and skipped counts to the shared base fields.
        /// </summary>
        public int TotalObjectsRequested { get; set; }

        public int TotalObjectsSkipped { get; set; }

    }
    #endregion
}
