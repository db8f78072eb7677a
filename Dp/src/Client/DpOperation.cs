using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Security.Cryptography;

namespace Dp.Client
{
    #region Enums

    /// <summary>
    /// Types of operations that Data Protection can handle
    /// </summary>
    public enum DpOpType
    {
        /// <summary>
        /// Data Protection VSS Based
        /// </summary>
        VSS   = 0,
        /// <summary>
        /// Data Protection Legacy (not VSS based)
        /// </summary>
        Legacy
    }

    /// <summary>
    /// Activity Monitor activity success type
    /// </summary>
    public enum DpStatusType
    {
        /// <summary>
        /// None is the default value of an uninitialized field, so a fresh activity reads as having
        /// no status rather than Success; keep it at zero.
        /// </summary>
        None = 0,
        /// <summary>
        /// Members after None take their numbers from their order, so Success is 1, Warnings 2 and
        /// Errors 3; inserting a member here renumbers every later one and changes how stored or
        /// serialized numeric values are read back.
        /// </summary>
        Success,
        Warnings,
        Errors
    }

    #endregion

    #region DpActivity Interface

    /// <summary>
    /// A Data Protection Activity Monitor activity as an interface; 
    /// types may be serialized to XML using this and the CAVEAT of adding <XmlInclude(GetType(XXXX))> to the 
    /// DpActivity derived class where XXXX is the additional class name.
    /// </summary>
    public interface IDpActivity : IComparable<IDpActivity>
    {
        /// <summary>
        /// Timestamp for the activity
        /// </summary>
        DateTime TimeStamp { get; set; }

        /// <summary>
        /// The type of Data Protection client that performed the operation
        /// </summary>
        DpClientType DpType { get; set; }

        /// <summary>
        /// Name of field DpType
        /// </summary>
        string DpTypeName { get; }

        /// <summary>
        /// Not used - Describes the type of Data protection operation VSS or Legacy
        /// </summary>
        DpOpType DpOperationType { get; set; }

        /// <summary>
        /// Name of field DpOperationType
        /// </summary>
        string DpOperationTypeName { get; }

        /// <summary>
        /// String begining which type of actvitiy it is
        /// VSS_BACKUP|| = VSS Backup will contain explicit calls to the Jobs
        /// VSS_RESTORE|| = VSS Restore will contain explict calls to the Restore Jobs
        /// BACKUP|| = Unknown type of Blank - will contain explicit calls
        /// RESTORE|| = Unknown type or Blank - will contain explicit calls
        /// BACKUP_LEGACY|| = Legacy Backup will contain explicit calls
        /// RESTORE_LEGACY|| = Legacy Restore will contain explitic calls
        /// IMR_BEGIN||<dbjobname>||<databasename>  = a request for an invidual mailbox restore is requested 
        /// IMR||<restorename>  = a request for an invidual mailbox restore is completed
        /// </summary>
        string Activity { get; set; }

        /// <summary>
        /// The operation type - VSS Backup or Restore, Legacy Backup or Restore, IMR Beginning or Completion
        /// </summary>
        DpActivityType ActivityType { get; set; }

        /// <summary>
        /// Ending status text of activity: typically Success, Failed or Cancelled; May include more information
        /// </summary>
        string Status { get; set; }
        /// <summary>
        /// The DP operator - VSS Backup or VSS Restore typically
        /// </summary>
        string Components { get; set; }

        /// <summary>
        /// For Sql these are SqlDatabases; for Exchange these are storege groups
        /// </summary>
        List<string> Databases { get; set; }

        /// <summary>
        /// Indicates the amount of data transferred; generally this is only correct for Backup with Offload, and is the amount of data sent to the storage server
        /// </summary>
        ulong Bytes { get; set; }

        /// <summary>
        /// not used at this time
        /// </summary>
        double CompressionRatio { get; set; }

        /// <summary>
        /// not used at this time
        /// </summary>
        double DedupRatio { get; set; }

        /// <summary>
        /// The "complete" results when Status is included in the Status field consiss of multiple lines,
        /// such as appear in the Activity Monitor; the data may be fully filtered and a summary from the original results
        /// or trimmed for minor attributes
        /// </summary>
        string TextBlock { get; set; }
  
        /// <summary>
        /// Indicates Success or Warnings for backups and Success or Errors for restores
        /// </summary>
        DpStatusType StatusType { get; set; }

        /// <summary>
        /// Reported client hostname
        /// </summary>
        string ComputerName { get; set; }

        /// <summary>
        /// This restates the CompareTo already inherited from IComparable&lt;IDpActivity&gt;, so an
        /// implementing class satisfies both with one method. Sorting a list of activities uses
        /// whatever ordering that method defines.
        /// </summary>
        int CompareTo(IDpActivity obj);
    }

    /// <summary>
    /// Types of Lines in the Legacy .idl file; generallyh only used internally for parsing
    /// </summary>
    public enum ValidLineType
    {
        /// <summary>
        /// Valid Lines containing the "RC"
        /// </summary>
        RC = 0,
        /// <summary>
        /// Valid Lines without "RC" that contain "Successful"
        /// </summary>
        NoRC
    }
    #endregion
}
