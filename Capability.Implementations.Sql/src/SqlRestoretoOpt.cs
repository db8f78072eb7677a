/*
 * Records whether a restore goes to a new location and, if so, the target instance and database
 * names. A copy constructor duplicates all three values.
 */
namespace Capability.Implementations.Sql
{
    public class SqlRestoretoOpt
    {
        /// <summary>
        /// IsRestoretoNewLoc is set explicitly to false. NewInstName and NewDBName start null.
        /// </summary>
        public SqlRestoretoOpt()
        {
            this.IsRestoretoNewLoc = false;
        }

        /// <summary>
        /// Copies all three properties from the source. Passing a null oriObj throws
        /// NullReferenceException.
        /// </summary>
        public SqlRestoretoOpt(SqlRestoretoOpt oriObj)
        {
            this.IsRestoretoNewLoc = oriObj.IsRestoretoNewLoc;
            this.NewDBName = oriObj.NewDBName;
            this.NewInstName = oriObj.NewInstName;
        }

        public bool IsRestoretoNewLoc { get; set; }
        public string NewInstName { get; set; }
        public string NewDBName { get; set; }
    }
}
