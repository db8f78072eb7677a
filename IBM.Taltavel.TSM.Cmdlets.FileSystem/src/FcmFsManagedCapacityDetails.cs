namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    ///     Object class for the managed capacity of a single volume
    /// </para>
    /// </summary>
    public class FcmFsManagedCapacityDetails
    {
        /// <summary>
        /// <para type="description">
        ///      The name of the Volume.
        /// </para>
        /// </summary>
        public string Volume { get; set; }

        /// <summary>
        /// <para type="description">
        ///     The managed capacity of the current Volume. 
        /// </para>
        /// </summary>
        public string ManagedCapacity { get; set; }
    }
}
