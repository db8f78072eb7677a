/*
 * Flat record of text gathered about one computer: connection and remoting diagnostics, PowerShell
 * and execution-policy details, operating system and memory figures, and a block of fields for
 * each component. It has no logic. Every property starts at its type's default, so strings and
 * Errors are null, flags are false and both TimeSpans are zero until a caller fills them.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Valmebex.Model
{
    public class ComputerDetails : IComputerDetails
    {
        public string ComputerName { get; set; }
        /// <summary>
        /// These ConnectionErrors are separate from Computer.ConnectionErrors; nothing in this
        /// class copies one to the other.
        /// </summary>
        public string ConnectionErrors { get; set; }
        public string ConnectionWarnings { get; set; }
        public string MachineName { get; set; }
        public string CredSSP { get; set; }
        public string PsRemotingConnection { get; set; }
        public string WinRMDetails { get; set; }
        public string PowerShellVersion { get; set; }
        public string PowerShellVersionDetails { get; set; }
        public string WSManDetails { get; set; }
        public string PolicyDetails { get; set; }
        /// <summary>
        /// Memory figures, processor count and the component Installed fields are strings, so
        /// numeric or yes/no checks need parsing by the caller.
        /// </summary>
        public string AvailablePysicalMemory { get; set; }
        public string UserDomainName { get; set; }
        public string ClusterName { get; set; }
        public string CurrentUser { get; set; }
        public string FreePhysicalMemory { get; set; }
        public string FreeVirtualMemory { get; set; }
        public string OsArchitecture { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        public bool OnW2008Plus { get; set; }
        public bool OnWindowsClient { get; set; }
        public string ProcessorCount { get; set; }
        public string ServicePackVersion { get; set; }
        public string SystemType { get; set; }
        public string TotalPhysicalMemory { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// CompExc and CompSql carry only name, installed and version, while the CompDpExc,
        /// CompDpSql, CompFcmFs and CompVssRequestor groups also carry NodeName, ServerName and
        /// MediaPath.
        /// </summary>
        public string CompExcName { get; set; }
        public string CompExcInstalled { get; set; }
        public string CompExcVersion { get; set; }
        public string CompDpExcName { get; set; }
        public string CompDpExcInstalled { get; set; }
        public string CompDpExcVersion { get; set; }
        public string CompDpExcNodeName { get; set; }
        public string CompDpExcServerName { get; set; }
        public string CompDpExcMediaPath { get; set; }
        public string CompSqlName { get; set; }
        public string CompSqlInstalled { get; set; }
        public string CompSqlVersion { get; set; }
        public string CompDpSqlName { get; set; }
        public string CompDpSqlInstalled { get; set; }
        public string CompDpSqlVersion { get; set; }
        public string CompDpSqlNodeName { get; set; }
        public string CompDpSqlServerName { get; set; }
        public string CompDpSqlMediaPath { get; set; }
        public string CompFcmFsName { get; set; }
        public string CompFcmFsInstalled { get; set; }
        public string CompFcmFsVersion { get; set; }
        public string CompFcmFsNodeName { get; set; }
        public string CompFcmFsServerName { get; set; }
        public string CompFcmFsMediaPath { get; set; }
        public string CompVssRequestorName { get; set; }
        public string CompVssRequestorInstalled { get; set; }
        public string CompVssRequestorVersion { get; set; }
        public string CompVssRequestorNodeName { get; set; }
        public string CompVssRequestorServerName { get; set; }
        public string CompVssRequestorMediaPath { get; set; }
        /// <summary>
        /// Holds PowerShell ErrorRecord objects and is null until assigned, so check it before
        /// adding.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }
        /// <summary>
        /// Two independent durations; nothing here keeps ProcessingTime within TotalTime.
        /// </summary>
        public TimeSpan ProcessingTime { get; set; }
        public TimeSpan TotalTime { get; set; }
    }
}
