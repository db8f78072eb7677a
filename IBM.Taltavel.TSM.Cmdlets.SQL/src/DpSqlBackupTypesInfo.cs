/*
 * Holds, for one SQL server and database, how many active and how many inactive backups exist of
 * each kind: full, copy-full, differential, log, group, file and set. Every count is a string, so
 * callers must parse it before comparing or adding.
 */
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlBackupTypesInfo
    {
        public string SQLServerName { get; set; }
        public string SQLDatabaseName { get; set; }
        /// <summary>
        /// Fields come in Active/Inactive pairs, and nothing here keeps the two values of a pair
        /// consistent.
        /// </summary>
        public string ActiveFullBackupCount { get; set; }
        public string InactiveFullBackupCount { get; set; }
        public string ActiveCopyFullBackupCount { get; set; }
        public string InactiveCopyFullBackupCount { get; set; }
        public string ActiveDiffBackupCount { get; set; }
        public string InactiveDiffBackupCount { get; set; }
        public string ActiveLogBackupCount { get; set; }
        public string InactiveLogBackupCount { get; set; }
        public string ActiveGroupBackupCount { get; set; }
        public string InactiveGroupBackupCount { get; set; }
        public string ActiveFileBackupCount { get; set; }
        public string InactiveFileBackupCount { get; set; }
        public string ActiveSetBackupCount { get; set; }
        public string InactiveSetBackupCount { get; set; }
    }
}
