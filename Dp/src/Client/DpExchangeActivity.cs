    using System;
using System.Collections.Generic;

namespace Dp.Client
{
    /// <summary>
    /// Represents single Exchange activity row
    /// </summary>
    public class DpExchangelActivity : IDpActivity, IComparable<IDpActivity>
    {
        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Publish type
        /// </summary>
        public DpClientType DpType { get; set; }

        /// <summary>
        /// String description of publish type
        /// </summary>
        public string DpTypeName
        {
            get
            {
                // The value is built from the enum on each read, so it always matches DpType. An
                // undefined numeric value comes back as digits, not as a name.
                return DpType.ToString();
            }
        }

        /// <summary>
        /// Publish operation
        /// </summary>
        public DpOpType DpOperationType { get; set; }

        /// <summary>
        /// String description of publish operation
        /// </summary>
        public string DpOperationTypeName
        {
            get
            {
                return DpOperationType.ToString();
            }
        }

        /// <summary>
        /// Activity name
        /// </summary>
        public string Activity { get; set; }

        /// <summary>
        /// Activity type
        /// </summary>
        public DpActivityType ActivityType { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Components that activity queried
        /// </summary>
        public string Components { get; set; }

        /// <summary>
        /// List of database names
        /// </summary>
        public List<string> Databases { get; set; }

        /// <summary>
        /// Exchange server name
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// Bytes processed
        /// </summary>
        public ulong Bytes { get; set; }

        /// <summary>
        /// Compression ratio
        /// </summary>
        public double CompressionRatio { get; set; }

        /// <summary>
        /// Deduplication ratio
        /// </summary>
        public double DedupRatio { get; set; }

        /// <summary>
        /// Text to display in detail block
        /// </summary>
        public string TextBlock { get; set; }

        /// <summary>
        /// Status type
        /// </summary>
        public DpStatusType StatusType { get; set; }

        public DpExchangelActivity()
        {
            // Every instance starts as an Exchange server activity. A caller setting DpType
            // afterwards replaces this default.
            DpType = DpClientType.ExchangeServer;
        }

        /// <summary>
        /// Compare method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(IDpActivity obj)
        {
            // Reverses the timestamp order so that sorting puts the newest activity first. The raw
            // result is negated by mapping its sign to -1, 0 or 1 instead of using a minus sign.
            int cmp = this.TimeStamp.CompareTo(obj.TimeStamp);
            if (cmp < 0)
            {
                cmp = 1;
            }
            else if (cmp > 0)
            {
                cmp = -1;
            }
            // Equal timestamps return 0, so activities sharing a time keep no defined order under
            // an unstable sort.
            return cmp;
        }
    }

    /// <summary>
    /// Holds information about all processed databases for mulitop events
    /// </summary>
    public class MultiOp
    {
        /// <summary>
        /// This list is not created by the constructor and stays null until a caller assigns it.
        /// </summary>
        public List<string> allItems;
        public string key;
        public string operation;

        public MultiOp() { }
    }

    /// <summary>
    /// Holds information about performance metrics for operations, activities, etc.
    /// </summary>
    public class Metrics
    {
        public Metrics() { }

        public bool successful;

        /// <summary>
        /// Examined, Completed and Failed begin at zero. Nothing here makes Completed plus Failed
        /// equal Examined; that is up to whoever fills them in.
        /// </summary>
        public long Examined = 0;

        public long Completed = 0;

        public long Failed = 0;

        /// <summary>
        /// This is unsigned, so subtracting from it wraps around rather than going negative.
        /// </summary>
        public ulong Bytes = 0;

        public string status;

        public DpStatusType statusType;
    }
}
