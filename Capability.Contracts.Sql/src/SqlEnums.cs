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
        OtherFile,

        Data = DataFile,
        Log = LogFile,
        Other = OtherFile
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
        PITBeforeMarkAfterDateTime,

        // The cmdlets' names, and the manager's (a log restore stopping at or before a mark,
        // optionally the first such mark after a date).
        PITDateTime = PITAtDateTime,
        PITMark = PITAtMark,
        MarkNameLogRec = PITAtMark,
        PITAfterMark = PITAtMarkAfterDateTime,
        MarkNameLogRecDateTime = PITAtMarkAfterDateTime,
        MarkNameBeforeLogRec = PITBeforeMark,
        PITAfterBeforeMark = PITBeforeMarkAfterDateTime,
        MarkNameBeforeLogRecDateTime = PITBeforeMarkAfterDateTime
    }

    /// <summary>
    /// INVALID marks an unrecognised location rather than a real one.
    /// </summary>
    public enum TDPBackupLocation
    {
        TSM, LOCAL,
        BOTH,  //Both TSM and LOCAL
        INVALID,

        Server = TSM,
        Local = LOCAL,
        Both = BOTH,
        // local snapshots are the VSS backups
        Vss = LOCAL
    }

    /// <summary>
    /// INVALID marks an unrecognised method rather than a real one.
    /// </summary>
    public enum TDPBackupMethod
    {
        Legacy, VSS,
        VMVSS,  //VM VSS
        INVALID,

        // Callers' names. VDI is SQL Server's own legacy interface; host-based backups are the VM
        // ones. The console's VSS restore selection tells VSS from VM VSS full backups
        // (BM_VSS_BACKUP, BM_VSS_COPY_FULL) and looks for incrementals, which no method is.
        LEGACY = Legacy,
        TDPMethod_Legacy = Legacy,
        BM_LEGACY = Legacy,
        VDI = Legacy,
        Filegroup = Legacy,
        Vss = VSS,
        VssFull = VSS,
        TDPMethod_VSS = VSS,
        VSSIFADMIN = VSS,
        BM_VSS_BACKUP = VSS,
        VMVss = VMVSS,
        TDPMethod_VMVSS = VMVSS,
        HostBased = VMVSS,
        BM_VSS_COPY_FULL = VMVSS,
        BM_VSS_INCREMENTAL = INVALID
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
        NumTypes,

        // The cmdlets', the manager's and the console's names for the types above. The
        // console's restore selections name a chain's full, differential and log in their own
        // words; fcN is the type numbered N.
        ALL = Full,
        FULL = Full,
        Database = Full,
        DB_BACKUP = Full,
        BT_FULL = Full,
        SQL_FULL = Full,
        Differential = Diff,
        DIFFERENTIAL = Diff,
        SQLDIFF = Diff,
        DiffDatabase = Diff,
        DifferentialFull = Diff,
        StartTransactionLog = Diff,
        BT_DIFF = Diff,
        BT_LOG = Diff,
        SQL_INCREMENTAL = Diff,
        SQL_DIFFERENTIAL = Diff,
        FILE_BACKUP_FROMDP = Diff,
        SQLLOG = Log,
        TransactionLog = Log,
        DB_BACKUP_TXLOG = Log,
        BT_FILEGROUPLOG = Log,
        SQL_FILEGROUP = Log,
        DB_GROUPS = Group,
        BT_GROUP = Group,
        SQL_LOG = Group,
        FILE_BACKUP = File,
        BT_FILE = File,
        SQL_FILE = File,
        CHANGED_FULL = Set,
        ForceFULLBackupSET = Set,
        FILE_BACKUP_FROMTSM = Set,
        Copy = CopyFull,
        FORCE_FULL = CopyFull,
        CopyDatabase = CopyFull,
        DB_BACKUP_COPY = CopyFull,
        // Each VSS type shows with the label of its legacy twin (BACKUPTYPSTRING).
        fc7 = VSSFull,
        VSS = VSSFull,
        VssFull = VSSFull,
        Snapshot = VSSFull,
        VSSONLINE = VSSFull,
        VSS_RESTORE = VSSFull,
        Database2K = VSSFull,
        BT_FILEGROUP = VSSFull,
        fc8 = VSSIncre,
        Incr = VSSIncre,
        VSS_RESTORE_INC = VSSIncre,
        fc9 = VSSDiff,
        DiffDatabase2K = VSSDiff,
        DifferentialSnapshot = VSSDiff,
        VSS_RESTORE_DIFF = VSSDiff,
        APPRESTORE_DIFF = VSSOther,
        fc11 = VSSCopy,
        VSSCopyFull = VSSCopy,
        VSSOFFLINE = VSSCopy,
        CopyDatabase2k = VSSCopy,
        APPRESTORE_INCDB = VSSCopy,
        fc12 = VSSLog,
        Log2K = VSSLog,
        APPRESTORE_INC = VSSLog,
        // not a backup type
        DELETE_OFFLOADED_TXLOGS = NumTypes
    }
}
