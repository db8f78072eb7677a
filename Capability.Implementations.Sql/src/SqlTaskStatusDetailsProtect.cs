/*
 * Exposes the backup status kept by TsmTaskStatusDetailsBackup through
 * ISqlTaskStatusDetailsProtect, and adds no data of its own. Each interface property reads and
 * writes the inherited member of the same name, so a status written through either type can be
 * read through the other. The members are implemented explicitly, so they are reachable only
 * through an interface-typed reference. Code holding the class type sees just the inherited
 * members.
 */
using Capability.Implementations.Common;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// Maps the SQL backup status interface onto the base backup status fields.
    /// </summary>
    public class SqlTaskStatusDetailsProtect : TsmTaskStatusDetailsBackup, ISqlTaskStatusDetailsProtect
    {
        /// <summary>
        /// Explicit implementations pass reads and writes straight to the base members, so both
        /// views always show the same values. A new interface member needs its own forwarder here.
        /// </summary>
        string ISqlTaskStatusDetailsProtect.TaskType
        {
            // The base. prefix binds to the TsmTaskStatusDetailsBackup member non-virtually, so an
            // override in a class derived from this one would not be seen through the interface.
            get { return base.TaskType; }
            set { base.TaskType = value; }
        }
        string ISqlTaskStatusDetailsProtect.TaskStatus
        {
            get { return base.TaskStatus; }
            set { base.TaskStatus = value; }
        }
        string ISqlTaskStatusDetailsProtect.TaskDescription
        {
            get { return base.TaskDescription; }
            set { base.TaskDescription = value; }
        }
        string ISqlTaskStatusDetailsProtect.TaskLastError
        {
            get { return base.TaskLastError; }
            set { base.TaskLastError = value; }
        }
        string ISqlTaskStatusDetailsProtect.TaskCurrentObject
        {
            get { return base.TaskCurrentObject; }
            set { base.TaskCurrentObject = value; }
        }
        string ISqlTaskStatusDetailsProtect.ElapsedProcessingTime
        {
            get { return base.ElapsedProcessingTime; }
            set { base.ElapsedProcessingTime = value; }
        }
        string ISqlTaskStatusDetailsProtect.NetworkTransferRate
        {
            get { return base.NetworkTransferRate; }
            set { base.NetworkTransferRate = value; }
        }
        string ISqlTaskStatusDetailsProtect.AggregateTransferRate
        {
            get { return base.AggregateTransferRate; }
            set { base.AggregateTransferRate = value; }
        }
        /// <summary>
        /// Byte totals and rates are strings passed through unchanged. Nothing here parses or
        /// formats them, so their form is whatever the writer supplied.
        /// </summary>
        string ISqlTaskStatusDetailsProtect.TotalBytesInspected
        {
            get { return base.TotalBytesInspected; }
            set { base.TotalBytesInspected = value; }
        }
        string ISqlTaskStatusDetailsProtect.TotalBytesTransferred
        {
            get { return base.TotalBytesTransferred; }
            set { base.TotalBytesTransferred = value; }
        }
        string ISqlTaskStatusDetailsProtect.TotalLFBytesTransferred
        {
            get { return base.TotalLFBytesTransferred; }
            set { base.TotalLFBytesTransferred = value; }
        }
        /// <summary>
        /// Counts are ints forwarded with no range check, so a negative value set through the
        /// interface reaches the base as is.
        /// </summary>
        int ISqlTaskStatusDetailsProtect.TotalObjectsInspected
        {
            get { return base.TotalObjectsInspected; }
            set { base.TotalObjectsInspected = value; }
        }
        int ISqlTaskStatusDetailsProtect.TotalObjectsFailed
        {
            get { return base.TotalObjectsFailed; }
            set { base.TotalObjectsFailed = value; }
        }
        int ISqlTaskStatusDetailsProtect.TotalObjectsDeleted
        {
            get { return base.TotalObjectsDeleted; }
            set { base.TotalObjectsDeleted = value; }
        }
        int ISqlTaskStatusDetailsProtect.TotalObjectsExpired
        {
            get { return base.TotalObjectsExpired; }
            set { base.TotalObjectsExpired = value; }
        }
        /// <summary>
        /// The successful, failed, expired and deleted counts are set separately. Nothing here
        /// keeps their sum consistent with TotalObjectsInspected.
        /// </summary>
        int ISqlTaskStatusDetailsProtect.TotalObjectsSuccessful
        {
            get { return base.TotalObjectsSuccessful; }
            set { base.TotalObjectsSuccessful = value; }
        }
    }
}
