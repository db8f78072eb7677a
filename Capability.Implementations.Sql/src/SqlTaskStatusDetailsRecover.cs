/*
 * Presents the restore status kept by TsmTaskStatusDetailsRestore through
 * ISqlTaskStatusDetailsRecover, and holds no fields itself. Every interface property is a
 * pass-through to the inherited member with the same name, so values set during a restore through
 * either type read back identically through the other. Because the implementations are explicit,
 * callers reach them only after casting to the interface. Through the class type they see only the
 * base members.
 */
using Capability.Implementations.Common;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// Maps the SQL restore status interface onto the base restore status fields.
    /// </summary>
    public class SqlTaskStatusDetailsRecover : TsmTaskStatusDetailsRestore, ISqlTaskStatusDetailsRecover
    {
        /// <summary>
        /// Explicit implementations forward to the base members so both views stay in step; add a
        /// forwarder for each new interface member.
        /// </summary>
        string ISqlTaskStatusDetailsRecover.TaskType
        {
            // base. makes each call go straight to the TsmTaskStatusDetailsRestore member and skip
            // virtual dispatch, so overrides in subclasses of this class are bypassed on the
            // interface path.
            get { return base.TaskType; }
            set { base.TaskType = value; }
        }
        string ISqlTaskStatusDetailsRecover.TaskStatus
        {
            get { return base.TaskStatus; }
            set { base.TaskStatus = value; }
        }
        string ISqlTaskStatusDetailsRecover.TaskDescription
        {
            get { return base.TaskDescription; }
            set { base.TaskDescription = value; }
        }
        string ISqlTaskStatusDetailsRecover.TaskLastError
        {
            get { return base.TaskLastError; }
            set { base.TaskLastError = value; }
        }
        string ISqlTaskStatusDetailsRecover.TaskCurrentObject
        {
            get { return base.TaskCurrentObject; }
            set { base.TaskCurrentObject = value; }
        }
        string ISqlTaskStatusDetailsRecover.ElapsedProcessingTime
        {
            get { return base.ElapsedProcessingTime; }
            set { base.ElapsedProcessingTime = value; }
        }
        string ISqlTaskStatusDetailsRecover.NetworkTransferRate
        {
            get { return base.NetworkTransferRate; }
            set { base.NetworkTransferRate = value; }
        }
        string ISqlTaskStatusDetailsRecover.AggregateTransferRate
        {
            get { return base.AggregateTransferRate; }
            set { base.AggregateTransferRate = value; }
        }
        /// <summary>
        /// Byte and rate values stay strings end to end. Any parsing or unit handling is left to
        /// whoever reads them, since this class neither validates nor reformats them.
        /// </summary>
        string ISqlTaskStatusDetailsRecover.TotalBytesInspected
        {
            get { return base.TotalBytesInspected; }
            set { base.TotalBytesInspected = value; }
        }
        string ISqlTaskStatusDetailsRecover.TotalBytesTransferred
        {
            get { return base.TotalBytesTransferred; }
            set { base.TotalBytesTransferred = value; }
        }
        string ISqlTaskStatusDetailsRecover.TotalLFBytesTransferred
        {
            get { return base.TotalLFBytesTransferred; }
            set { base.TotalLFBytesTransferred = value; }
        }
        /// <summary>
        /// Integer counts are copied without bounds checks, so zero, negative or very large values
        /// are stored exactly as set.
        /// </summary>
        int ISqlTaskStatusDetailsRecover.TotalObjectsInspected
        {
            get { return base.TotalObjectsInspected; }
            set { base.TotalObjectsInspected = value; }
        }
        int ISqlTaskStatusDetailsRecover.TotalObjectsFailed
        {
            get { return base.TotalObjectsFailed; }
            set { base.TotalObjectsFailed = value; }
        }
        int ISqlTaskStatusDetailsRecover.TotalObjectsDeleted
        {
            get { return base.TotalObjectsDeleted; }
            set { base.TotalObjectsDeleted = value; }
        }
        int ISqlTaskStatusDetailsRecover.TotalObjectsExpired
        {
            get { return base.TotalObjectsExpired; }
            set { base.TotalObjectsExpired = value; }
        }
        /// <summary>
        /// Each per-outcome count is independent. Nothing here ties successful, failed, deleted and
        /// expired counts back to TotalObjectsInspected.
        /// </summary>
        int ISqlTaskStatusDetailsRecover.TotalObjectsSuccessful
        {
            get { return base.TotalObjectsSuccessful; }
            set { base.TotalObjectsSuccessful = value; }
        }
    }
}
