/*
 * One backup available for restore, as GetAllExcBackUps returns it and restoreMailboxDBintoRDB
 * takes it. It has both a DateTime Date and a text BackupDate, and its size is text.
 */
using System;
using System.Collections.Generic;

namespace Capability.Contracts.Exchange
{
    public interface IExcRestoreItem
    {
        string Name { get; set; }
        string FromDBCopy { get; set; }
        string Type { get; set; }
        string BackupMethod { get; set; }
        string BackupLocation { get; set; }
        DateTime Date { get; set; }
        string Size { get; set; }
        string IsActive { get; set; }
        string Server { get; set; }
        string DatabaseName { get; set; }
        string ObjectName { get; set; }
        string Format { get; set; }
        string CompressionStatus { get; set; }
        string EncryptionStatus { get; set; }
        string DeduplicationStatus { get; set; }
        string IRSupportedStatus { get; set; }
        string MountedAs { get; set; }
        string BackupDate { get; set; }
        /// <summary>
        /// Pairs each object name with a size held as an unsigned 64-bit number, unlike the text
        /// Size above.
        /// </summary>
        List<Tuple<string,ulong>> BackupObjectNameSize { get; set; }
    }
}
