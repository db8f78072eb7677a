namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for VSS policy information
    /// </para>
    /// </summary>
    public class FcmFsVssPolicy
    {
        /// <summary>
        /// Every field is a string, including SequenceNumber, so sorting orders the values as text.
        /// </summary>
        public string SequenceNumber { get; set; }
        public string Server { get; set; }
        public string Component { get; set; }
        public string BackupType { get; set; }
        public string BackupDestination { get; set; }
        public string ManagementClass { get; set; }
    }
}
