/*
 * Contract for the per-computer detail record implemented by ComputerDetails. It only declares
 * get/set properties, so adding or renaming a member here needs the same change in ComputerDetails
 * and in any code that fills it.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Valmebex.Model
{
    public interface IComputerDetails
    {
        /// <summary>
        /// ComputerName and MachineName are separate values; nothing in this contract ties them
        /// together.
        /// </summary>
        string ComputerName { get; set; }

        string ConnectionErrors { get; set; }

        string ConnectionWarnings { get; set; }

        string MachineName { get; set; }

        string CredSSP { get; set; }

        string PsRemotingConnection { get; set; }

        string WinRMDetails { get; set; }

        string PowerShellVersion { get; set; }

        string PowerShellVersionDetails { get; set; }

        string WSManDetails { get; set; }

        /// <summary>
        /// Powershell Execution Policy.  Should be Bypass or Unrestricted.
        /// </summary>
        string PolicyDetails { get; set; }

        /// <summary>
        /// Memory and processor values are typed as strings, so callers must parse them before
        /// comparing.
        /// </summary>
        string AvailablePysicalMemory { get; set; }

        string UserDomainName { get; set; }

        string ClusterName { get; set; }

        string CurrentUser { get; set; }

        string FreePhysicalMemory { get; set; }

        string FreeVirtualMemory { get; set; }

        string OsArchitecture { get; set; }

        string OsName { get; set; }

        string OsVersion { get; set; }

        /// <summary>
        /// These two flags are the only booleans in the contract; an implementation that never sets
        /// them reports both as false.
        /// </summary>
        bool OnW2008Plus { get; set; }

        bool OnWindowsClient { get; set; }

        string ProcessorCount { get; set; }

        string ServicePackVersion { get; set; }

        string SystemType { get; set; }

        string TotalPhysicalMemory { get; set; }

        string Platform { get; set; }

        /// <summary>
        /// Component fields come in named groups. CompExc and CompSql carry name, installed and
        /// version, while CompDpExc, CompDpSql, CompFcmFs and CompVssRequestor also carry node
        /// name, server name and media path. Installed is a string, not a bool.
        /// </summary>
        string CompExcName { get; set; }
        string CompExcInstalled { get; set; }
        string CompExcVersion { get; set; }
        string CompDpExcName { get; set; }
        string CompDpExcInstalled { get; set; }
        string CompDpExcVersion { get; set; }
        string CompDpExcNodeName { get; set; }
        string CompDpExcServerName { get; set; }
        string CompDpExcMediaPath { get; set; }
        string CompSqlName { get; set; }
        string CompSqlInstalled { get; set; }
        string CompSqlVersion { get; set; }
        string CompDpSqlName { get; set; }
        string CompDpSqlInstalled { get; set; }
        string CompDpSqlVersion { get; set; }
        string CompDpSqlNodeName { get; set; }
        string CompDpSqlServerName { get; set; }
        string CompDpSqlMediaPath { get; set; }
        string CompFcmFsName { get; set; }
        string CompFcmFsInstalled { get; set; }
        string CompFcmFsVersion { get; set; }
        string CompFcmFsNodeName { get; set; }
        string CompFcmFsServerName { get; set; }
        string CompFcmFsMediaPath { get; set; }

        string CompVssRequestorName { get; set; }
        string CompVssRequestorInstalled { get; set; }
        string CompVssRequestorVersion { get; set; }
        string CompVssRequestorNodeName { get; set; }
        string CompVssRequestorServerName { get; set; }
        string CompVssRequestorMediaPath { get; set; }

        /// <summary>
        /// A list of PowerShell ErrorRecord objects; the list itself may be null in an
        /// implementation that never assigns it.
        /// </summary>
        List<ErrorRecord> Errors { get; set; }

        /// <summary>
        /// Two durations with no ordering rule between them.
        /// </summary>
        TimeSpan ProcessingTime { get; set; }

        TimeSpan TotalTime { get; set; }
    }
}
