/*
 * Holds a SQL server's configuration settings, all as text. This includes counts and flags such as
 * Stripes, Buffers and LogPruneEnabled, which SqlBackupOptionsInfo keeps as int or bool. Any
 * conversion happens outside this class, which only stores what it is given.
 */
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlCfgOptionsInfo : ISqlCfgOptionsInfo
    {
        public string SqlServerName { get; set; }
        public string FromSqlServer { get; set; }
        public string sqlAuthentication { get; set; }
        public string MountWaitForDatat { get; set; }
        public string SqlCompression { get; set; }
        public string SqlChecksum { get; set; }
        public string Buffers { get; set; }
        public string BufferSize { get; set; }
        public string SqlBuffers { get; set; }
        public string SqlBufferSize { get; set; }
        public string Stripes { get; set; }
        public string LogPruneEnabled { get; set; }
        public string LogPrune { get; set; }
        public string BackupDestination { get; set; }
        public string BackupMethod { get; set; }
        public string LocalDsmAgentNode { get; set; }
        public string RemoteDsmAgentNode { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
    }
}
