using Capability.Contracts.Common;
using Capability.Contracts.Sql;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// The user-facing view of a retention policy. The counts are strings, copied from
    /// PolicyVersions and PolicyDays.
    /// </summary>
    public class DpSqlPolicy
    {
        public string PolicyName { get; set; }
        //
        // The number of snapshots to keep.
        //
        public string NumberOfSnapshotsToKeep { get; set; }
        //
        // The number of days to retain a snapshot.
        //
        public string NumberOfDaysToRetainSnapshot { get; set; }
    }

}
