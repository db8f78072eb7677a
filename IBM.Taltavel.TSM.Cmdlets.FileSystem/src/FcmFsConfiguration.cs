namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for Get/Set-FcmFsConfig
    /// </para>
    /// </summary>
    public class FcmFsConfiguration
    {
        /// <summary>
        /// <para type="description">
        /// Backup Destination
        /// </para>
        /// </summary>
        public string BACKUPDESTination { get; set; }

        /// <summary>
        /// <para type="description">
        /// Capacity Info Interval
        /// </para>
        /// </summary>
        public string CAPACITYINFOINTerval { get; set; }

        /// <summary>
        /// <para type="description">
        /// Capacity info location
        /// </para>
        /// </summary>
        public string CAPACITYINFOLOCation { get; set; }


        /// <summary>
        /// <para type="description">
        /// Config file name
        /// </para>
        /// </summary>
        public string CONFIGfile { get; set; }

        /// <summary>
        /// <para type="description">
        /// Date Format
        /// </para>
        /// </summary>
        public string DATEformat { get; set; }


        /// <summary>
        /// <para type="description">
        /// Language Code, eg: ENU
        /// </para>
        /// </summary>
        public string LANGuage { get; set; }

        /// <summary>
        /// <para type="description">
        /// Local DSM Agent Node Name
        /// </para>
        /// </summary>
        public string LOCALDSMAgentnode { get; set; }

        /// <summary>
        /// <para type="description">
        /// Log File
        /// </para>
        /// </summary>
        public string LOGFile { get; set; }

        /// <summary>
        /// <para type="description">
        /// Log Prune in days
        /// </para>
        /// </summary>
        public string LOGPrune { get; set; }

        /// <summary>
        /// <para type="description">
        /// Number Format
        /// </para>
        /// </summary>
        public string NUMBERformat { get; set; }


        /// <summary>
        /// <para type="description">
        /// Post Snapshot Command
        /// </para>
        /// </summary>
        public string POSTSNapshotcmd { get; set; }

        /// <summary>
        /// <para type="description">
        /// Pre Snapshot Command
        /// </para>
        /// </summary>
        public string PRESNapshotcmd { get; set; }

        /// <summary>
        /// <para type="description">
        /// Remote DSM Agent Node Name
        /// </para>
        /// </summary>
        public string REMOTEDSMAgentnode { get; set; }


        /// <summary>
        /// <para type="description">
        /// Time Format
        /// </para>
        /// </summary>
        public string TIMEformat { get; set; }


        /// <summary>
        /// <para type="description">
        /// Import VSS snapshots only when needed
        /// </para>
        /// </summary>
        public string IMPORTVSSSNAPSHOTSONLYWhenneeded { get; set; }
    }
}
