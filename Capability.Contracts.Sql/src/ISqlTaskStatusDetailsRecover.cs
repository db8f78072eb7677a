using System;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Restore Task Status Details
    /// </summary>
    public interface ISqlTaskStatusDetailsRecover
    {
        /// <summary>
        /// Task Type
        /// </summary>
        string TaskType { get; set; }

         /// <summary>
        /// Task Status
        /// </summary>
        string TaskStatus { get; set; }

         /// <summary>
        /// Task Description
        /// </summary>
        string TaskDescription { get; set; }

         /// <summary>
        /// Task Last Error
        /// </summary>
        string TaskLastError { get; set; }

         /// <summary>
        /// Task Current Object
        /// </summary>
        string TaskCurrentObject { get; set; }

         /// <summary>
        /// Elapsed Processing Time in H:mm:ss
        /// </summary>
        string ElapsedProcessingTime { get; set; }

         /// <summary>
        /// Volume Download Transfer Time
        /// </summary>
        string NetworkTransferRate { get; set; }

        /// <summary>
        /// Aggregate Transfer Rate (MB/Hour)
        /// </summary>
        string AggregateTransferRate { get; set; }

        /// <summary>
        /// Total Bytes Inspected
        /// </summary>
        string TotalBytesInspected { get; set; }

        /// <summary>
        /// Total Bytes Transferred
        /// </summary>
        string TotalBytesTransferred { get; set; }

        /// <summary>
        /// Total LAN Free Bytes Transferred
        /// </summary>
        string TotalLFBytesTransferred { get; set; }

        /// <summary>
        /// Total Objects Inspected
        /// </summary>
        int TotalObjectsInspected { get; set; }

        /// <summary>
        /// Total Objects Failed
        /// </summary>
        int TotalObjectsFailed { get; set; }

        /// <summary>
        /// Total Objects Deleted
        /// </summary>
        int TotalObjectsDeleted { get; set; }

        /// <summary>
        /// Total Objects Expired
        /// </summary>
        int TotalObjectsExpired { get; set; }

        /// <summary>
        /// Total Objects Successful
        /// </summary>
        int TotalObjectsSuccessful { get; set; }

        /// <summary>
        /// Total Objects Requested
        /// </summary>
        int TotalObjectsRequested { get; set; }

        /// <summary>
        /// Total Objects Skipped
        /// </summary>
        int TotalObjectsSkipped { get; set; }

    }
}
