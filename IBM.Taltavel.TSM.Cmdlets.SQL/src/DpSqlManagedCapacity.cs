/*
 * Defines two string-only result shapes: one total managed capacity, and a per-volume managed
 * capacity in DpSqlCapacityDetails.
 */
using Capability.Contracts.Sql;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlManagedCapacity
    {
        public string TotalManagedCapacity { get; set; }
    }

    public class DpSqlCapacityDetails
    {
        public string Volume { get; set; }
        public string ManagedCapacity { get; set; }
    }
}
