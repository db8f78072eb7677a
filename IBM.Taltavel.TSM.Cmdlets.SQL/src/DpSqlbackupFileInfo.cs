/*
 * Describes one file of a backed-up database and its file group: logical and physical names plus
 * space allocated and used, all as strings. DpSqlbackupInfo holds a list of these.
 */
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlbackupFileInfo
    {
        public string SQLGroupLogicalName { get; set; }
        public string SQLGroupSpaceAllocated { get; set; }
        public string SQLGroupSpaceUsed { get; set; }
        public string SQLFileLogicalName { get; set; }
        public string SQLFilePhysicalName { get; set; }
        public string SQLFileSpaceAllocated { get; set; }
        public string SQLFileSpaceUsed { get; set; }
    }
}
