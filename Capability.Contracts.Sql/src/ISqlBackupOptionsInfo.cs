/*
 * Declares the full set of options for one backup component: backup kind, method, destination,
 * performance and SQL buffer settings, log pruning, credentials, tracing, target database, group
 * and file lists, and availability-group filters. ISqlContext holds a list of these in
 * BackupComponentOptionlst. Numeric options are typed int here, while ISqlCfgOptionsInfo keeps the
 * same settings as strings.
 */
using System.Collections.Generic;
using Capability.Contracts;
using Capability.Contracts.Common;

namespace Capability.Contracts.Sql
{
    public interface ISqlBackupOptionsInfo
    {
        // General Properties
        SqlSettingConstants.BackupType BackupType { get; set; }
        string BackupMethod { get; set; }
        CommonTaskStatus commonStatusDelegate { get; set; }
        ISqlStatus Status { get; set; }
        string BackupDestination { get; set; }

        // Performance Parameters
        int Buffers { get; set; }
        int BufferSize { get; set; }
        int DbChange { get; set; }
        int DiffEstimate { get; set; }
        string LocalDsmAgentNode { get; set; }
        int LogChange { get; set; }
        int LogEstimate { get; set; }

        // SQL Backup Options
        string FromSqlServer { get; set; }
        int LogPruneDays { get; set; }
        bool LogPruneEnabled { get; set; }
        string MountWaitForData { get; set; }
        string RemoteDsmAgentNode { get; set; }
        string SqlAuthentication { get; set; }
        int SqlBuffers { get; set; }
        int SqlBufferSize { get; set; }
        string SqlCompression { get; set; }
        string SqlChecksum { get; set; }
        string SqlInstance { get; set; }
        string SqlPassword { get; set; }
        string SqlServerName { get; set; }
        string SqlUser { get; set; }
        int Stripes { get; set; }
        string TraceFile { get; set; }
        string TraceFlag { get; set; }
        string Truncate { get; set; }

        // IBackupComponentOptions
        bool TruncateLogChecked { get; set; }
        bool OffLoad { get; set; }
        bool bBackupTailLog { get; set; }
        /// <summary>
        /// A single string here, whereas ISqlContext.Command is a string array.
        /// </summary>
        string Command { get; set; }
        bool GetCommandOnly { get; set; }
        /// <summary>
        /// Reference-typed lists; an implementer may leave them null, so readers should check
        /// before enumerating.
        /// </summary>
        List<string> ArgList { get; set; }
        List<string> DbList { get; set; }
        List<string> GroupList { get; set; }
        List<string> FileList { get; set; }
        List<string> Components { get; set; }
        bool Quiet { get; set; }
        int AdjustKbTsmEstimate { set; get; }
        int AdjustPercentTsmEstimate { get; set; }
        bool AlwaysOnPriority { get; set; }
        string AlwaysOnNode { get; set; }
        bool ExcludeAlwaysOnDbs { get; set; }
        bool ExcludeStandardDbs { get; set; }
        string AAGName { get; set; }
        List<string> ExcludeDbs { get; set; }
        bool UseAlwaysOnNode { get; set; }
        string Port { get; set; }
    }
}
