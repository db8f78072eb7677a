namespace Capability.Implementations.Common
{
    using Capability.Contracts.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// Common task status details.
    /// </summary>
    [Serializable]
    public struct CommonTaskStatusDetails : ICommonTaskStatusDetails
    {
        /// <summary>
        /// Kinds of status the cmdlets tell apart by Type: a log query reports each line it reads
        /// as a message-out status.
        /// </summary>
        public static class TaskDetailType
        {
            public const CommonStatusType LOGQUERY = CommonStatusType.msgoutStatus;
        }

        #region ICommonTaskStatus Members

        /// <summary>
        /// A default struct leaves every string and list member null, so readers must check for
        /// null before using them.
        /// </summary>
        public string TaskId { get; set; }

        public int ActualType { get; set; }

        public CommonStatusType Type { get; set; }

        public string MsgString { get; set; }

        public string ErrMsgString { get; set; }

        public List<string> MsgStringList { get; set; }

        public List<string> ErrStringList { get; set; }

        public List<string> FileStringList { get; set; }

        public int Rc { get; set; }

        #endregion

        #region ICommonTsmTaskStatus Members

        /// <summary>
        /// Gets or sets the total number of objects transferred.
        /// </summary>
        public int PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the name of the object being processed.
        /// </summary>
        public string ObjectName { get; set; }

        /// <summary>
        /// Gets or sets the type of the object being processed.
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Gets or sets the object transfer destination.
        /// </summary>
        public string ObjectDestination { get; set; }

        /// <summary>
        /// Gets or sets the total object count.
        /// </summary>
        public uint ObjectTotal { get; set; }

        /// <summary>
        /// Gets or sets the index of the object being processed.
        /// </summary>
        public uint ObjectIndex { get; set; }

        /// <summary>
        /// Gets or sets the total objects inspected.
        /// </summary>
        public uint Inspected { get; set; }

        /// <summary>
        /// Gets or sets the total objects attempted.
        /// </summary>
        public uint Attempted { get; set; }

        /// <summary>
        /// Gets or sets the total objects transferred.
        /// </summary>
        public uint Completed { get; set; }

        /// <summary>
        /// Gets or sets the total objects failed.
        /// </summary>
        public uint Failed { get; set; }

        /// <summary>
        /// Gets or sets the total objects excluded from selection criteria.
        /// </summary>
        public uint Excluded { get; set; }

        /// <summary>
        /// Gets or sets the total objects deleted.
        /// </summary>
        public uint Deleted { get; set; }

        /// <summary>
        /// Gets or sets the total objects skipped.
        /// </summary>
        public uint Skipped { get; set; }

        /// <summary>
        /// Gets or sets the total objects expired.
        /// </summary>
        public uint Expired { get; set; }

        /// <summary>
        ///  Gets or sets the total objects inactivated.
        /// </summary>
        public uint Inactivated { get; set; }

        /// <summary>
        /// Gets or sets the transfer rate.
        /// </summary>
        public double TransferRate { get; set; }

        /// <summary>
        /// Gets or sets the seconds elapsed.
        /// </summary>
        public double TotalElapsedSecs { get; set; }

        /// <summary>
        /// Gets or sets the total pre-deduplication bytes.
        /// </summary>
        public ulong TotalPreDeduplicationBytes { get; set; }

        /// <summary>
        /// Gets or sets the total post-deduplication bytes.
        /// </summary>
        public ulong TotalPostDeduplicationBytes { get; set; }

        /// <summary>
        /// Gets or sets the total LAN-free bytes.
        /// </summary>
        public ulong TotalLFBytes { get; set; }

        /// <summary>
        /// Gets or sets the total bytes inspected.
        /// </summary>
        public ulong TotalBytesInspected { get; set; }

        /// <summary>
        /// Gets or sets the total bytes transferred.
        /// </summary>
        public ulong TotalBytesTransferred { get; set; }

        /// <summary>
        /// Gets or sets the total objects deduplicated.
        /// </summary>
        public ulong TotalLogicalObjectsDeduplicated { get; set; }

        /// <summary>
        /// Gets or sets the compression reduction ratio.
        /// </summary>
        public double CompressionRatio { get; set; }

        /// <summary>
        /// Gets or sets the deduplication reduction ratio.
        /// </summary>
        public double DeduplicationRatio { get; set; }

        /// <summary>
        /// Gets or sets the data reduction ratio.
        /// </summary>
        public double DataReductionRatio { get; set; }
        #endregion

        #region ICommonEmsStatus Members

        /// <summary>
        /// Gets or sets the name of the current wait object.
        /// </summary>
        public string WaitName { get; set; }

        /// <summary>
        /// Gets or sets the total number of mailbox items restored.
        /// </summary>
        public uint TotalMailboxItemsRestored { get; set; }

        /// <summary>
        /// Gets or sets the total number of mailboxes requested for restore.
        /// </summary>
        public uint TotalMailboxesRequested { get; set; }

        /// <summary>
        /// Gets or sets the total number of mailboxes restored.
        /// </summary>
        public uint TotalMailboxesRestored { get; set; }
        #endregion

        #region ICommonMbrStatus Members

        /// <summary>
        /// These members share the struct with the TSM and EMS counters, and each status kind fills
        /// only the members it uses.
        /// </summary>
        public string DestinationFile { get; set; }

        public string DisplayName { get; set; }

        public string AliasName { get; set; }

        public string AlternateMailbox { get; set; }

        public string AlternateFolder { get; set; }

        public string Folder { get; set; }

        public uint MessagesCopied { get; set; }

        public uint TotalMessages { get; set; }

        public uint TotalFolders { get; set; }

        public uint FoldersProcessed { get; set; }
        #endregion

    };

    /// <summary>
    /// A "serializable" wrapper around the CommonTaskStatus.  This type can be serialized to pass through WCF.
    /// </summary>
    public class SerializedCommonTaskStatusDetails
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializedCommonTaskStatusDetails() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">
        /// The value to wrap.
        /// </param>
        public SerializedCommonTaskStatusDetails(CommonTaskStatusDetails value)
        {
            // The wrapper is built from a struct copy, so later changes to the caller's variable
            // do not reach it, but the lists inside are still shared references.
            this.Value = value;
            // Serializing straight away means a freshly built wrapper holds only SerializedValue,
            // with Value set back to null.
            this.Serialize();
        }

        /// <summary>
        /// The underlying value.
        /// </summary>
        public CommonTaskStatusDetails? Value { get; set; }

        /// <summary>
        /// The underlying value base64 encoded and serialized.
        /// </summary>
        public string SerializedValue { get; set; }

        /// <summary>
        /// Serializes the underlying value.
        /// </summary>
        public void Serialize()
        {
            // This runs only when a value is present and nothing is serialized yet, so a second
            // call does nothing and never overwrites an existing SerializedValue.
            if (this.Value != null && this.SerializedValue == null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The serializer is created for the struct type itself, so Deserialize must
                    // use the same type to read the data back.
                    var serializer = new DataContractSerializer(typeof(CommonTaskStatusDetails));
                    // Value is nullable, so .Value unwraps it to the plain struct; the null check
                    // above keeps this from throwing.
                    serializer.WriteObject(ms, this.Value.Value);

                    var inArray = ms.ToArray();
                    // The XML bytes become one Base64 string with no line breaks, so the payload
                    // travels as a single string member.
                    this.SerializedValue = Convert.ToBase64String(inArray, Base64FormattingOptions.None);
                }
                // Clearing Value leaves the serialized string as the only copy, so the wrapper
                // holds exactly one form at a time.
                this.Value = null;
            }
        }

        /// <summary>
        /// Deserializes this serialized value storing the result in Value and clearing
        /// the underlying serialized value.
        /// </summary>
        public void Deserialize()
        {
            // This is the mirror of Serialize and runs only when the wrapper holds just the string
            // form; calling it again does nothing.
            if (this.Value == null && this.SerializedValue != null)
            {
                // Text that is not valid Base64 throws FormatException here, and Value stays null.
                byte[] inArray = Convert.FromBase64String(SerializedValue);
                using (MemoryStream ms = new MemoryStream(inArray))
                {
                    var serializer = new DataContractSerializer(typeof(CommonTaskStatusDetails));
                    // A struct read this way gets only what the XML carries; a list that was null
                    // when written comes back null.
                    this.Value = (CommonTaskStatusDetails)serializer.ReadObject(ms);
                }
                // Clearing the string restores the rule that only one form is held at a time.
                this.SerializedValue = null;
            }
        }

    }
}
