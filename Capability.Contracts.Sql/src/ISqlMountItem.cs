namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Mark of transaction log backup
    /// </summary>
    public interface ISqlMountItem
    {
        /// <summary>
        /// mark name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// mark value
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// object ID
        /// </summary>
        string ObjectId { get; set; }

    }
}
