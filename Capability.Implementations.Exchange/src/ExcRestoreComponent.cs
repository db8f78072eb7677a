/*
 * Describes one component to restore and the options for that restore, as settable properties.
 */
using System;
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcRestoreComponent : IExcRestoreComponent
    {
        public string Component { get; set; }
        public string BackupDestination { get; set; }
        public bool EraseExistingLogs { get; set; }
        public string ExcServer { get; set; }
        public string FromExcServer { get; set; }
        public bool InstantRestore_NO { get; set; }
        public string IntoDB { get; set; }
        public bool MountDatabases { get; set; }
        public string Object { get; set; }
        public string Recover { get; set; }
        public string BackupType { get; set; }
        public string StopServicesOnIr { get; set; }
        public string BackupMethod { get; set; }

        /// <summary>
        /// Sets every string option except Component to empty and every flag to false; Component
        /// stays null until it is assigned.
        /// </summary>
        public ExcRestoreComponent()
        {
            BackupDestination = string.Empty;
            BackupMethod = string.Empty;
            EraseExistingLogs = false;
            ExcServer = string.Empty;
            FromExcServer = string.Empty;
            InstantRestore_NO = false;
            IntoDB = string.Empty;
            MountDatabases = false;
            Object = string.Empty;
            Recover = string.Empty;
            BackupType = string.Empty;
            StopServicesOnIr = string.Empty;
        }

        /// <summary>
        /// Starts with the type's full name from object.ToString, then lists nine settings in
        /// brackets; Component, FromExcServer, BackupType and StopServicesOnIr do not appear.
        /// Booleans print as True or False.
        /// </summary>
        public override string ToString()
        {
            return base.ToString()
                + " [BackupDestination:" + BackupDestination
                + " BackupMethod:" + BackupMethod
                + " EraseExistingLogs:" + EraseExistingLogs
                + " ExcServer:" + ExcServer
                + " InstantRestore_NO:" + InstantRestore_NO
                + " IntoDB:" + IntoDB
                + " MountDatabases:" + MountDatabases
                + " Object:" + Object
                + " Recover:" + Recover
                + "]";
        }
    }
}
