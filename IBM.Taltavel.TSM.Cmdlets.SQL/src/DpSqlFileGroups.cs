/*
 * Describes one database file in a file group: its names, space used in MB (as a string), and
 * flags for primary, selected and backup-allowed. It also holds replica details, with the sync
 * state kept both as an int and as text that nothing here keeps in step.
 */
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlFileGroups
    {
        public string DbName { get; set; }
        public string GroupName { get; set; }
        public string LogicalName { get; set; }
        public string PhysicalName { get; set; }
        public string SpaceUsedInMB { get; set; }
        public bool FileIsPrimary { get; set; }
        public bool FileIsSelected { get; set; }
        public bool FileAllowBackup{ get; set; }
        public string SqlAagName { get; set; }
        public string SqlReplicaRole { get; set; }
        public string DbSyncStateDesc { get; set; }
        public int DbSyncState { get; set; }
        public bool DbIsSecondary { get; set; }
    }
}
