/*
 * Declares the shared contracts passed between the program and its engine: enums for password
 * checks and status kinds, error code values, two callback delegates, and interfaces that only
 * carry properties. No member holds logic. Settings come in through IContext, whose
 * TsmPwdCallbackFunc can be called with a PasswordCheckType and a node name and may write a
 * password back through its ref argument. Progress goes out through the CommonTaskStatus delegate,
 * which receives an ICommonTaskStatusDetails whose Type holds CommonStatusType flags.
 */
using System;
using System.Collections.Generic;

namespace Capability.Contracts.Common
{

    /// <summary>
    /// PasswordCheckType has only two distinct values, Verify (0) and Prompt (1); every other
    /// member is an alias of one of them.
    /// </summary>
    public enum PasswordCheckType
    {
        Verify,
        Prompt,

        // The callers' names: asking for the node's existing password, or for a new one.
        ExistingPassword = Verify,
        Password = Verify,
        CHECK_PWD = Verify,
        CheckTsmPasswordOnly = Verify,
        PC_Backup = Verify,
        FsServer = Verify,
        /// <summary>
        /// NewPassword and SET_PWD both equal Prompt, value 1.
        /// </summary>
        NewPassword = Prompt,
        SET_PWD = Prompt
    };

    //Interactive with engine.
    public delegate Int32 TSMLoginInfoCheck(PasswordCheckType checkType,
          String strNodeName,
          ref String strPassword);



    //Error Code

    public class CommonError
    {
        /// <summary>
        /// These are static fields, not constants, so they can't serve as switch case labels;
        /// compare against them with == instead.
        /// </summary>
        public static Int32 Error_Succeed = 0;
        public static Int32 Error_Fail = -1;
        /// <summary>
        /// Error_Cancel is 100, a positive value, so a test such as rc &lt; 0 catches Error_Fail
        /// (-1) but not a cancel.
        /// </summary>
        public static Int32 Error_Cancel = 100;
    }

    //Long status description
    [FlagsAttribute]
    public enum CommonStatusType
    {
        /// <summary>
        /// none is 0, so value.HasFlag(CommonStatusType.none) is true for every value; test for it
        /// with == none.
        /// </summary>
        none = 0x00000000,
        /// <summary>
        /// Each named bit is a distinct power of two, so kinds can be OR-ed together and split with
        /// a bitwise AND; for example progressStatus | endStatus is 0x41, and (0x41 &amp;
        /// endStatus) != 0 holds.
        /// </summary>
        progressStatus = 0x00000001,
        finishStatus = 0x00000002,
        msgoutStatus = 0x00000004,
        beginStatus = 0x00000008,
        startStatus = 0x00000010,
        waitStatus = 0x00000020,
        endStatus = 0x00000040,

        //For specified Command
        vss_beginStatus = 0x00000080,
        /// <summary>
        /// The vss kinds take bits 7 to 9 (0x80, 0x100, 0x200), above the general kinds.
        /// </summary>
        vss_progressStatus = 0x00000100,
        vss_endStatus = 0x00000200,

        /// <summary>
        /// The imr kinds take bits 10 to 13, from 0x400 to 0x2000.
        /// </summary>
        imr_beginStatus = 0x00000400,
        imr_progressStatus = 0x00000800,
        imr_endStatus = 0x00001000,
        imr_finishStatus = 0x00002000,

        //For engine
        engine_multiSignal = 0x00004000,
        engine_multiStatus = 0x00008000,
        /// <summary>
        /// invalidstatus is bit 16, the highest bit defined here.
        /// </summary>
        invalidstatus = 0x00010000,

        // The managers' names for the start and the end of one object of a multi-object run.
        Start = startStatus,
        /// <summary>
        /// STATUSTYPESTART, SubTask and Start all equal startStatus (0x10); they add no bit, so a
        /// value set through one name matches every alias.
        /// </summary>
        STATUSTYPESTART = startStatus,
        SubTask = startStatus,
        /// <summary>
        /// Finish, STATUSTYPECOMPLETED and SubTaskDone all equal finishStatus (0x2).
        /// </summary>
        Finish = finishStatus,
        STATUSTYPECOMPLETED = finishStatus,
        SubTaskDone = finishStatus
    }

    /// <summary>
    /// Success and Message are getters only, so their values come from the implementing class,
    /// while Messages and RC can be set by callers.
    /// </summary>
    public interface IStatus
    {

        List<string> Messages { get; set; }
        int RC { get; set; }
        bool Success { get; }
        string Message { get; }
    }

    public interface IMountItem
    {
        String Name { get; set; }
        String Value { get; set; }
        String ObjectId { get; set; }
    }
    /// <summary>
    /// Every member is a string, including ServerVersion and TsmApiVersion, so ordering versions
    /// needs parsing first.
    /// </summary>
    public interface ITsmConnectionInfo
    {
        String ActivePolicySet { get; set; }
        String DefaultMgmtClass { get; set; }
        String DomainName { get; set; }
        String Nodename { get; set; }
        String ServerName { get; set; }
        String ServerNetworkHostName { get; set; }
        String ServerType { get; set; }
        String ServerVersion { get; set; }
        String TsmApiVersion { get; set; }
        String CompressionMode { get; set; }
        String TsmApiConfigFile { get; set; }
        String RemoteServerName { get; set; }

    }

    public interface ITsmFcmVssBindingInfo
    {
        String Server { get; set; }
        String Component { get; set; }
        String BackupType { get; set; }
        String BackupDestination { get; set; }
        String Policy { get; set; }
    }

    public interface ITsmFcmVssBindingBackupType
    {
        String BackupType { get; set; }
    }

    public interface ITsmFcmVssBindingDB
    {
        String Database { get; set; }
    }

    /// <summary>
    /// Repeats the five fields of ITsmFcmVssBindingInfo and adds SequenceNumber, also a string, so
    /// sorting on it as text puts "10" before "9".
    /// </summary>
    public interface ITsmFcmVssBindingPolicy
    {
        String Policy { get; set; }
        String Server { get; set; }
        String Component { get; set; }
        String BackupType { get; set; }
        String BackupDestination { get; set; }
        String SequenceNumber { get; set; }

    }
    /// <summary>
    /// PolicyVersions and PolicyDays are strings, not numbers, and must be parsed before
    /// arithmetic.
    /// </summary>
    public interface ITsmFcmPolicyInfo
    {
        String PolicyName { get; set; }
        String PolicyVersions { get; set; }
        String PolicyDays { get; set; }
        String PolicyVerDeleted { get; set; }
        String PolicyRetOnly { get; set; }
        String CopyGroupName { get; set; }
        String DomainName { get; set; }
        String PolicySetName { get; set; }
    }

    public interface IContext
    {
        //Standard Info
        String CapacityInfoInterval { get; set; }
        String CapacityInfoLocation { get; set; }
        String ConfigFile { get; set; }
        String LogFile { get; set; }

        string LogPrune { get; set; }

        String TsmNodename { get; set; }

        String TsmOptFile { get; set; }

        /// <summary>
        /// The password is held as a plain string beside TsmPwdCallbackFunc, which can also supply
        /// one.
        /// </summary>
        String TsmPassword { get; set; }

        String TraceFile { get; set; }

        String TraceFlags { get; set; }

        /// <summary>
        /// PITDate and PITTime are separate strings; this interface fixes no format for them.
        /// </summary>
        String PITDate { get; set; }

        String PITTime { get; set; }

        String RemoteComputer { get; set; }
        String RemoteComputerUser { get; set; }
        String RemoteComputerPwd { get; set; }
        Boolean Private { get; set; }
        Boolean Detailed { get; set; }
        /// <summary>
        /// Nothing in the interface guarantees MountItemList is non-null.
        /// </summary>
        List<IMountItem> MountItemList { get; set; }

        //Hook Function
        TSMLoginInfoCheck TsmPwdCallbackFunc { get; set; }

        ITsmFcmPolicyInfo Policy { get; set; }

        /// <summary>
        /// newPolicy has the same type as Policy, so both can hold the same kind of policy data.
        /// </summary>
        ITsmFcmPolicyInfo newPolicy { get; set; }

    }//End of IContext

    /// <summary>
    /// Declares every member of ITsmTaskStatusDetailsBackup and ITsmTaskStatusDetailsRestore with
    /// the same names and types, so a class implementing all three needs one property per name.
    /// Byte counts, rates and ratios are strings here, while ICommonTaskStatusDetails carries them
    /// as UInt64 and double.
    /// </summary>
    public interface ITsmTaskStatusDetails
    {
        string TaskType { get; set; }
        string TaskStatus { get; set; }
        string TaskDescription { get; set; }
        string TaskLastError { get; set; }
        string TaskCurrentObject { get; set; }
        string ElapsedProcessingTime { get; set; }
        string NetworkTransferRate { get; set; }
        string AggregateTransferRate { get; set; }
        string TotalBytesInspected { get; set; }
        string TotalBytesTransferred { get; set; }
        string TotalLFBytesTransferred { get; set; }
        int TotalObjectsInspected { get; set; }
        int TotalObjectsFailed { get; set; }
        int TotalObjectsDeleted { get; set; }
        int TotalObjectsExpired { get; set; }
        int TotalObjectsSuccessful { get; set; }

        string TotalDataReductionRatio { get; set; }
        string DeduplicationReductionRatio { get; set; }
        string ObjectsCompressedByRatio { get; set; }

        int TotalObjectsDeduplicated { get; set; }
        int TotalObjectsCompressed { get; set; }
        int TotalObjectsRebound { get; set; }
        int TotalObjectsUpdated { get; set; }
        int TotalObjectsAssigned { get; set; }
        int TotalObjectsEncrypted { get; set; }
        int TotalObjectsExcluded { get; set; }

        int TotalObjectsRequested { get; set; }
        int TotalObjectsSkipped { get; set; }
    }


    public interface ITsmTaskStatusDetailsBackup
    {

        string TotalDataReductionRatio { get; set; }
        string DeduplicationReductionRatio { get; set; }
        string ObjectsCompressedByRatio { get; set; }

        int TotalObjectsDeduplicated { get; set; }
        int TotalObjectsCompressed { get; set; }
        int TotalObjectsRebound { get; set; }
        int TotalObjectsUpdated { get; set; }
        int TotalObjectsAssigned { get; set; }
        int TotalObjectsEncrypted { get; set; }
        int TotalObjectsExcluded { get; set; }

    }

    public interface ITsmTaskStatusDetailsRestore
    {
        int TotalObjectsRequested { get; set; }
        int TotalObjectsSkipped { get; set; }

    }

    public interface ICommonTaskStatusDetails
    {
        /// <summary>
        /// Type is a CommonStatusType and can carry several flags at once, for example
        /// vss_progressStatus | progressStatus; ActualType is a separate plain int.
        /// </summary>
        int ActualType { get; set; }
        CommonStatusType Type { get; set; }

        //beginStatus
        string TaskId { get; set; }
        string ErrMsgString { get; set; }
        string MsgString { get; set; }
        List<string> MsgStringList { get; set; }
        List<string> ErrStringList { get; set; }
        List<string> FileStringList { get; set; }
        /// <summary>
        /// Rc is an Int32, the same type as the CommonError values.
        /// </summary>
        Int32 Rc { get; set; }

        //Public
        int PercentComplete { get; set; }
        string ObjectName { get; set; }
        string ObjectType { get; set; }
        string ObjectDestination { get; set; }
        UInt32 ObjectTotal { get; set; }
        UInt32 ObjectIndex { get; set; }

        UInt32 Inspected { get; set; }
        UInt32 Attempted { get; set; }
        UInt32 Completed { get; set; }
        UInt32 Failed { get; set; }
        UInt32 Excluded { get; set; }
        UInt32 Deleted { get; set; }
        UInt32 Skipped { get; set; }
        UInt32 Expired { get; set; }
        UInt32 Inactivated { get; set; }

        /// <summary>
        /// Rates, elapsed time and ratios are doubles; the byte totals below are UInt64.
        /// </summary>
        double TransferRate { get; set; }
        double TotalElapsedSecs { get; set; }
        UInt64 TotalPreDeduplicationBytes { get; set; }
        UInt64 TotalPostDeduplicationBytes { get; set; }
        UInt64 TotalLFBytes { get; set; }
        UInt64 TotalBytesInspected { get; set; }
        UInt64 TotalBytesTransferred { get; set; }
        UInt64 TotalLogicalObjectsDeduplicated { get; set; }

        double CompressionRatio { get; set; }
        double DeduplicationRatio { get; set; }
        double DataReductionRatio { get; set; }

        //wait
        string WaitName { get; set; }

        //For restore mailbox
        UInt32 TotalMailboxItemsRestored { get; set; }
        /// <summary>
        /// Mailbox counters are UInt32 and the names and folders are strings.
        /// </summary>
        UInt32 TotalMailboxesRequested { get; set; }
        UInt32 TotalMailboxesRestored { get; set; }
        string DestinationFile { get; set; }
        string DisplayName { get; set; }
        string AliasName { get; set; }
        string AlternateMailbox { get; set; }
        string AlternateFolder { get; set; }
        string Folder { get; set; }

        uint MessagesCopied { get; set; }

        //restore
        UInt32 TotalMessages { get; set; }
        UInt32 TotalFolders { get; set; }
        UInt32 FoldersProcessed { get; set; }

    }


    //Use for long progress callback
    public delegate void CommonTaskStatus(ICommonTaskStatusDetails status);

    /// <summary>
    /// strMsgToEngine is passed by ref, so a string the handler assigns reaches the caller; the
    /// handler also returns an int.
    /// </summary>
    public delegate int InterativeWithEngine(string strMsgFromEngine, ref string strMsgToEngine);

    //Free Space Managed by GMR
    public interface ICommonManagedCapacityItem
    {
        ulong Bytes { get; set; }
        string Name { get; set; }
    };

    //Capacity managed by GMR
    public interface ICommonManagedCapacity
    {
        /// <summary>
        /// Total is a property of its own; nothing here ties it to the sum of the Bytes of the
        /// ManagedCapacity items.
        /// </summary>
        List<ICommonManagedCapacityItem> ManagedCapacity { get; set; }
        ulong Total { get; set; }
    };

}//End of namespace Capability.Contracts.Common
