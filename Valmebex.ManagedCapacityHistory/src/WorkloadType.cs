/*
 * Workloads the program records; None means no argument matched.
 */
namespace Valmebex.ManagedCapacityHistory
{
    public enum WorkloadType : int
    {
        None = 0,
        SQL = 1,
        Exchange = 2,
        FileSystem = 3,
    }
}
