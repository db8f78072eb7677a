using System;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL File Type
    /// </summary>
    public enum SqlFileType
    {
        DataFile,
        LogFile,
        OtherFile
    }

    /// <summary>
    /// SQL Restore Point In Time Type
    /// </summary>
    public enum SqlRestorePITType
    {
        PITAtDateTime,
        PITAtMark,
        PITAtMarkAfterDateTime,
        PITBeforeMark,
        PITBeforeMarkAfterDateTime
    }

    /// <summary>
    /// INVALID marks an unrecognised location rather than a real one.
    /// </summary>
    public enum TDPBackupLocation
    {
        TSM, LOCAL,
        BOTH,  //Both TSM and LOCAL
        INVALID
    }

    /// <summary>
    /// INVALID marks an unrecognised method rather than a real one.
    /// </summary>
    public enum TDPBackupMethod
    {
        Legacy, VSS,
        VMVSS,  //VM VSS
        INVALID
    }

    //the order matters because command-line relies on ordinal number
    public enum TDPBackupType
    {
        /// <summary>
        /// Ordinals are fixed by the command line, so new members must go before NumTypes, never
        /// reordered.
        /// </summary>
        Full, Diff, Log, Group, File, Set,
        CopyFull,
        VSSFull,
        VSSIncre,
        VSSDiff,
        VSSOther,
        VSSCopy,
        VSSLog,
        /// <summary>
        /// NumTypes counts the real types and is not itself a backup type.
        /// </summary>
        NumTypes
    }
}
