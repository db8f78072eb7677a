/*
 * Carries every setting of one SQL backup request as plain properties. These run from server,
 * credentials and buffers to database, group and file selections, Aag exclusions and a
 * command-only mode. There is no logic beyond the constructor's defaults. Truncate and SqlChecksum
 * are text here but bools on SqlBackupOptions, so values moved between the two need converting.
 */
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using System;
using System.Collections.Generic;

namespace Capability.Implementations.Sql
{
    [Serializable]
    public class SqlBackupOptionsInfo : ISqlBackupOptionsInfo
    {
        /// <summary>
        /// LogEstimate, AdjustKbTsmEstimate, AdjustPercentTsmEstimate and SqlBuffers start at -1,
        /// which keeps them apart from an explicit 0. Every other number starts at 0, bools at
        /// false and lists at null.
        /// </summary>
        public SqlBackupOptionsInfo()              
        { LogEstimate = -1; AdjustKbTsmEstimate = -1; AdjustPercentTsmEstimate = -1; SqlBuffers = -1; }
        public Contracts.Sql.SqlSettingConstants.BackupType BackupType { get; set; }
        public string BackupMethod { get; set; }
        public CommonTaskStatus commonStatusDelegate { get; set; }
        public ISqlStatus Status { get; set; }
        public string BackupDestination { get; set; }
        public int Buffers { get; set; }
        public int BufferSize { get; set; }
        public int DbChange { get; set; }
        public int DiffEstimate { get; set; }
        public string LocalDsmAgentNode { get; set; }
        public int LogChange { get; set; }
        public int LogEstimate { get; set; }
        public string FromSqlServer { get; set; }
        public int LogPruneDays { get; set; }
        public bool LogPruneEnabled { get; set; }
        public string MountWaitForData { get; set; }
        public string RemoteDsmAgentNode { get; set; }
        public string SqlAuthentication { get; set; }
        public int SqlBuffers { get; set; }        
        public int SqlBufferSize { get; set; }        
        public string SqlCompression { get; set; }
        public string SqlChecksum { get; set; }
        public string SqlInstance { get; set; }
        public string SqlPassword { get; set; }
        public string SqlServerName { get; set; }
        public string SqlUser { get; set; }
        public int Stripes { get; set; }
        public string TraceFile { get; set; }
        public string TraceFlag { get; set; }
        /// <summary>
        /// Truncate holds text while TruncateLogChecked holds a bool. They are separate properties,
        /// and nothing here keeps them in step.
        /// </summary>
        public string Truncate { get; set; }
        public bool TruncateLogChecked { get; set; }
        public bool OffLoad { get; set; }
        public bool bBackupTailLog { get; set; }

        public string Command { get; set; }
        public bool GetCommandOnly { get; set; }
        public List<string> ArgList { get; set; }
        public List<string> DbList { get; set; }
        public List<string> GroupList { get; set; }
        public List<string> FileList { get; set; }
        public List<string> Components { get; set; }
        public bool Quiet { get; set; }
        public int AdjustKbTsmEstimate { get; set; }        
        public int AdjustPercentTsmEstimate { get; set; }        
        public bool AlwaysOnPriority { get; set; }        
        public string AlwaysOnNode { get; set; }        
        public bool ExcludeAlwaysOnDbs { get; set; }        
        public bool ExcludeStandardDbs { get; set; }
        public string AAGName { get; set; }
        public List<string> ExcludeDbs { get; set; }
        public bool UseAlwaysOnNode { get; set; }
        //used vss port from other PC
        public string Port { get; set; }
    }
}
