namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    ///     Object class for the total managed capacity
    /// </para>
    /// </summary>
    public class FcmFsManagedCapacity
    {
        /// <summary>
        /// <para type="description">
        ///     Total managed capacity
        /// </para>
        /// </summary>
        public string TotalManagedCapacity { get; set; }
    }
}
