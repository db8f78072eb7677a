/*
 * Four plain settable records for bindings, all held as strings: a full binding of server,
 * component, backup type, destination and policy; a database name; a backup type alone; and a
 * policy binding that adds a sequence number.
 */
namespace Capability.Implementations.Common
{
    using Contracts.Common;

    public class TsmFcmVssBindingInfo : ITsmFcmVssBindingInfo
    {
        public string Server { get; set; }

        public string Component { get; set; }

        public string BackupType { get; set; }

        public string BackupDestination { get; set; }

        public string Policy { get; set; }
    }

    public class TsmFcmVssBindingDB : ITsmFcmVssBindingDB
    {
        public string Database { get; set; }
    }

    public class TsmFcmVssBindingBackupType : ITsmFcmVssBindingBackupType
    {
        public string BackupType { get; set; }
    }

    public class TsmFcmVssBindingPolicy : ITsmFcmVssBindingPolicy
    {
        public string Policy { get; set; }

        public string Server { get; set; }

        public string Component { get; set; }

        public string BackupType { get; set; }

        public string BackupDestination { get; set; }

        /// <summary>
        /// It is a string like the rest, and nothing here checks that it holds a number.
        /// </summary>
        public string SequenceNumber { get; set; }
    }


}
