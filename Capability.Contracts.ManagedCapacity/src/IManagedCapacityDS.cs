namespace Capability.Contracts.ManagedCapacity
{
    /// <summary>
    /// One row of the managed-capacity table; the grid binds its columns to these names.
    /// </summary>
    public interface IManagedCapacityDS
    {
        string Volume { get; set; }
        string McInUnits { get; set; }
        string McInBytes { get; set; }
    }
}
