namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for the FcmFsPolicy cmdlets
    /// </para>
    /// </summary>
    public class FcmFsPolicy
    {
        /// <summary>
        /// <para type="description">
        /// Policy Name
        /// </para>
        /// </summary>
        public string PolicyName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Number Of Snapshots To Keep
        /// </para>
        /// </summary>
        public string NumberOfSnapshotsToKeep { get; set; }


        /// <summary>
        /// <para type="description">
        /// Number Of Days To Retain Snapshot
        /// </para>
        /// </summary>
        public string NumberOfDaysToRetainSnapshot { get; set; }
    }
}
