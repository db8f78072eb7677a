/*
 * Holds the summary of one backup as settable properties: server and database names, method,
 * location, object type and state, creation time, data object name, and data, log and file sizes
 * in MB stored as doubles, with no logic of its own.
 */
using System;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcBackup
    {
        public string ExchangeServerName { get; set; }

        public string BackupDatabaseName { get; set; }

        public string BackupMethod { get; set; }

        public string BackupLocation { get; set; }

        public string BackupObjectType { get; set; }

        public string BackupObjectState { get; set; }

        public DateTime BackupCreationDateTime { get; set; }

        public string DataBackupObjectName { get; set; }

        public double DataBackupObjectSizeMB { get; set; }

        public double LogsBackupObjectSizeMB { get; set; }

        public double FileBackupObjectSizeMB { get; set; }
    }
}
