using System;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for file system volume information
    /// </para>
    /// </summary>
    public class FcmFsComponent
    {

        /// <summary>
        /// <para type="description">
        /// Volume Mount Point
        /// </para>
        /// </summary>
        public String VolumeMountPoint { get; set; }

        /// <summary>
        /// These sizes are double values in GB, unlike the string capacities in the
        /// managed-capacity classes.
        /// </summary>
        public double VolumeSizeGB { get; set; }
        public double VolumeOccupancyGB {get;set;}

        /// <summary>
        /// <para type="description">
        /// Volume GUID
        /// </para>
        /// </summary>
        public String VolumeGUID { get; set; }

        /// <summary>
        /// <para type="description">
        /// Server Name
        /// </para>
        /// </summary>
        public String Server {get;set;}
    }

}
