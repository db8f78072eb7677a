using System;


namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for file system backup information
    /// </para>
    /// </summary>
    public class FcmFsBackup
    {

        /// <summary>
        /// <para type="description">
        /// Volume Mount Point
        /// </para>
        /// </summary>
        public String VolumeMountPoint { get; set; }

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
 
        /// <summary>
        /// <para type="description">
        /// Volume Occupancy
        /// </para>
        /// </summary>
        public double VolumeOccupancy { get; set; }

        /// <summary>
        /// <para type="description">
        /// Backup Location
        /// </para>
        /// </summary>
        public String BackupLocation { get; set; }

        /// <summary>
        /// <para type="description">
        /// Backup DateTime
        /// </para>
        /// </summary>
        public DateTime BackupDateTime { get; set; }

        /// <summary>
        /// <para type="description">
        /// Backup State
        /// </para>
        /// </summary>
        public String BackupState { get; set; }

        /// <summary>
        /// <para type="description">
        /// Management Class
        /// </para>
        /// </summary>
        public String ManagementClass { get; set; }

        /// <summary>
        /// <para type="description">
        /// Mounted As Letter or BLANK
        /// </para>
        /// </summary>
        public String Mountedas { get; set; }

        /// <summary>
        /// <para type="description">
        /// Backup Compressed
        /// </para>
        /// </summary>
        public String BackupCompressed { get; set; }

        /// <summary>
        /// <para type="description">
        /// Back up Encryption Type
        /// </para>
        /// </summary>
        public String BackupEncryptionType { get; set; }

        /// <summary>
        /// <para type="description">
        /// Backup Client Deduplicated
        /// </para>
        /// </summary>
        public String BackupClientdeduplicated { get; set; }

        /// <summary>
        /// <para type="description">
        /// Object Name
        /// </para>
        /// </summary>
        public String ObjectName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Supports Image Restore
        /// </para>
        /// </summary>
        public String InstantRestoreSupported { get; set; }
    }

}
