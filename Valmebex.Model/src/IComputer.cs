using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Valmebex.Model
{
    /// <summary>
    /// A computer reached locally or remotely, with the state needed to run commands on it.
    /// </summary>
    public interface IComputer
    {
        /// <summary>
        /// Synchronization lock for server updates
        /// </summary>
        object Access { get; set; }

        /// <summary>
        /// Name or IP address of the computer.
        /// </summary>        
        string Name { get; set; }

        /// <summary>
        /// Name of account to use to connect to the computer remotely
        /// </summary>
        string Account { get; set; }

        /// <summary>
        /// Connection errors to the PowerShell session
        /// </summary>
        string ConnectionErrors { get; set; }

        /// <summary>
        /// Property to determine if the computer is the local computer.
        /// </summary>
        bool IsLocalComputer { get; }

        /// <summary>
        /// Set while a connection attempt is running.
        /// </summary>
        bool ConnectionInProgress { get; set; }

        /// <summary>
        /// Determines whether the computer is running remotely
        /// </summary>
        bool IsConnectedRemotely { get; set; }

        /// <summary>
        /// PSCredential to access the remote computer
        /// </summary>
        PSCredential Credential { get; set; }

        /// <summary>
        /// The PSSession to the remote computer
        /// </summary>
        PSSession Session { get; set; }

        /// <summary>
        /// The version of the FCM executable on the remote computer
        /// </summary>
        Version FcmVersion { get; set; }

        /// <summary>
        /// DataProtection Sql version
        /// </summary>
        Version DpSqlVersion { get; set; }

        /// <summary>
        /// DataProtection Exchange version
        /// </summary>
        Version DpExcVersion { get; set; }

        /// <summary>
        /// Backup Assist version
        /// </summary>
        Version BaVersion { get; set; }

        /// <summary>
        /// Identifier of this node instance.
        /// </summary>
        Guid NodeInstanceId { get; set; }

        /// <summary>
        /// Windows domain of the computer.
        /// </summary>
        string WindowsDomainName { get; set; }

        /// <summary>
        /// Protectable workloads found on the computer; replaced through UpdateDataWorkloads.
        /// </summary>
        List<IDataWorkload> DataWorkloads { get; set; }

        /// <summary>
        /// Installed VMware license for OEM bundles
        /// </summary>
        bool OemDpVmwLicenseInstalled { get; set; }

        /// <summary>
        /// Whether the server was connected to the FCM server.
        /// </summary>
        bool OemIsConnectedToFcmServer { get; set; }

        /// <summary>
        /// The remaining OEM and configuration values are kept as collected.
        /// </summary>
        string OemVisibility { get; set; }

        string SPIU { get; set; }

        bool IsExchangeMRIsConfig { get; set; }

        /// <summary>
        /// System details gathered for this computer; not created by the Computer constructor, so
        /// it may be null.
        /// </summary>
        IComputerDetails Details { get; set; }

        string EnvMachineName { get; set; }

        IOsInfo OsInfo { get; set; }
        IHwInfo Hardware { get; set; }
        List<IVolume> Volumes { get; set; }
        List<IApplication> Applications { get; set; }

        /// <summary>
        /// Replaces the data workloads with the given SQL, Exchange and FS instances.
        /// </summary>
        /// <param name="sqlInstances">SQL Instances</param>
        /// <param name="excInstances">Exchange Instances</param>
        /// <param name="fsInstances">FS Instances</param>
        void UpdateDataWorkloads(List<IDataWorkload> sqlInstances, List<IDataWorkload> excInstances, List<IDataWorkload> fsInstances);
    }
}
