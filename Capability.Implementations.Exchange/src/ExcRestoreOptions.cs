using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    /// <summary>
    /// Container for Restore Options
    /// </summary>
    public class ExcRestoreOptions : IExcRestoreOptions
    {
#region Implementation of IExcRestoreOptions
        /// <summary>
        /// Backup Destination acts as check point
        /// </summary>
        public string BackupDestination {get; set;}
        /// <summary>
        /// Backup Method (NBU or TSM)
        /// </summary>
        public string BackupMethod {get; set;}
        /// <summary>
        /// Erase folders with existing logs after success restore
        /// </summary>
        public bool EraseExistingLogs {get; set;}
        /// <summary>
        /// Restore binaries and system files 
        /// </summary>
        public bool ExcApplicationSRS {get; set;}
        /// <summary>
        /// Existing Exchange Server name
        /// </summary>
        public string ExcServer {get; set;}
        /// <summary>
        /// Existing Exchange server with backup image
        /// </summary>
        public string FromExcServer {get; set;}
        /// <summary>
        /// Item level restore for Ex07
        /// </summary>
        public bool InstantRestore_NO { get; set; }
        /// <summary>
        /// Create Storage Group
        /// </summary>
        public string IntoSG {get; set;}
        /// <summary>
        /// Create Database
        /// </summary>
        public string IntoDB {get; set;}
        /// <summary>
        /// Mount databases after successfull restore 
        /// </summary>
        public bool MountDatabases {get; set;}
        /// <summary>
        /// Mounts a database via EMC
        /// </summary>
        public bool MountWait_NO { get; set; }
        /// <summary>
        /// Object to restore using TSM
        /// </summary>
        public string Object {get; set;}
        /// <summary>
        /// Partial restore for Ex07
        /// </summary>
        public string Partial { get; set; }
        /// <summary>
        /// Recovers a database
        /// </summary>
        public string Recover { get; set; }
        /// <summary>
        /// Restore using TSM
        /// </summary>
        public string TSMNode {get; set;}
        /// <summary>
        /// For NBU, Produce a restore sub envelope with &lt;entry_number&gt;.env.log
        /// </summary>
        public string LogFile { get; set; }
        /// <summary>
        /// For NBU, Determine if log file entry pruning will be performed
        /// </summary>
        public string LogPrune { get; set; }
        /// <summary>
        /// For TSM, specify TSM options file name
        /// </summary>
        public string TSMOptFile { get; set; }
        /// <summary>
        /// For TSM, password of the node
        /// </summary>
        public string TSMPassword { get; set; }
        /// <summary>
        /// Optional input file name
        /// </summary>
        public string ConfigFile { get; set; }
        /// <summary>
        /// Backup Type
        /// </summary>
        public string BackupType {get; set; }
        /// <summary>
        /// Database name for Ex07
        /// </summary>
        public string Ex07DBName { get; set; }
#endregion
        /// <summary>
        /// Original constructor with default initialization
        /// </summary>
        public ExcRestoreOptions() {
            // Every string option starts empty, not null, and every flag starts false. Callers can
            // therefore test a string option with a length or equality check to mean "not given".
            // This holds only until a caller assigns null through a setter.
            BackupDestination = string.Empty;
            BackupMethod = string.Empty;
            // These false assignments repeat the bool default. They keep every option's starting
            // value visible in one place next to the strings.
            EraseExistingLogs = false;
            ExcApplicationSRS = false;
            ExcServer = string.Empty;
            FromExcServer = string.Empty;
            InstantRestore_NO = false;
            IntoSG = string.Empty;
            IntoDB = string.Empty;
            MountDatabases = false;
            MountWait_NO = false;
            Object = string.Empty;
            Partial = string.Empty;
            Recover = string.Empty;
            TSMNode = string.Empty;
            LogFile = string.Empty;
            LogPrune = string.Empty;
            TSMOptFile = string.Empty;
            // The password starts empty like the other options. It is never written into the
            // ToString summary below, so logging that summary does not carry it.
            TSMPassword = string.Empty;
            ConfigFile = string.Empty;
            BackupType = string.Empty;
            Ex07DBName = string.Empty;
        }

        /// <summary>
        /// Append string with member parameters
        /// </summary>
        /// <returns>String Representation</returns>
        public override string ToString() {
            // The summary lists options in a fixed order, prefixed with the full type name from
            // object.ToString. FromExcServer and TSMPassword are not part of it. A new option
            // appears in log output only if it is added to this chain. Bools print as "True" or
            // "False", for example " MountDatabases:False". Empty strings leave the label followed
            // directly by the next one, as in " IntoSG: IntoDB:".
            return base.ToString() +
                " [BackupDestination:" + BackupDestination +
                " BackupMethod:" + BackupMethod +
                " EraseExistingLogs:" + EraseExistingLogs +
                " ExcApplicationSRS:" + ExcApplicationSRS +
                " ExcServer:" + ExcServer +
                " InstantRestore_NO:" + InstantRestore_NO +
                " IntoSG:" + IntoSG +
                " IntoDB:" + IntoDB +
                " MountDatabases:" + MountDatabases +
                " MountWait_NO:" + MountWait_NO +
                " Object:" + Object +
                " Partial:" + Partial +
                " Recover:" + Recover +
                " TSMNode:" + TSMNode +
                " LogFile:" + LogFile +
                " LogPrune:" + LogPrune +
                " TSMOptFile:" + TSMOptFile +
                " ConfigFile:" + ConfigFile +
                " BackupType:" + BackupType + 
                " Ex07DBName:" + Ex07DBName +  "]";
        }
    }
}
