/*
 * Describes one SQL database as string fields: its name, availability group name, replica role and
 * sync state, data and log space allocated and used, compatibility level, status and options. No
 * value is checked or converted.
 */
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlComponent
    {
        public string SQLDatabaseName { get; set; }
        public string SQLDatabaseAAGName { get; set; }
        public string SQLDatabaseReplicaRole { get; set; }
        public string SQLDatabaseSyncStateDescription { get; set; }
        public string SQLDatabaseDataSpaceAllocated { get; set; }
        public string SQLDatabaseDataSpaceUsed { get; set; }
        public string SQLDatabaseLogSpaceAllocated { get; set; }
        public string SQLDatabaseLogSpaceUsed { get; set; }
        public string SQLDatabaseCompatibilitylevel { get; set; }
        public string SQLDatabaseStatus { get; set; }
        public string SQLDatabaseOptions { get; set; }
    }
}
