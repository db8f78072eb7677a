using System;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Information
    /// </summary>
    public interface ISqlInformation
    {
        /// <summary>
        /// SQL Server Name
        /// </summary>
        string SqlServerName { get; set; }

        /// <summary>
        /// SQL Server Version Major
        /// </summary>
        string SqlServerVersionMajor { get; set; }

        /// <summary>
        /// SQL Server Version Minor
        /// </summary>
        string SqlServerVersionMinor { get; set; }

        /// <summary>
        /// SQL Server Version Build
        /// </summary>
        string SqlServerVersionBuild { get; set; }

        /// <summary>
        /// SQL Product Title
        /// </summary>
        string SqlProductTitle { get; set; }

        /// <summary>
        /// Server Is Clustered
        /// </summary>
        string SqlIsClustered { get; set; }

        /// <summary>
        /// VSS Writer Name
        /// </summary>
        string SqlVSSWriterName { get; set; }

        /// <summary>
        /// Local DSM Agent Hostname
        /// </summary>
        string LocalDSMAgentNode { get; set; }

        /// <summary>
        /// Remote DSM Agent Hostname
        /// </summary>
        string RemoteDSMAgentNode { get; set; }

        /// <summary>
        /// VSS Writer Status
        /// </summary>
        string SqlVSSWriterStatus { get; set; }

        /// <summary>
        /// VSS component selection settings
        /// </summary>
        string SqlVSSSelectedComponent { get; set; }

    }
}
