/*
 * Declares configuration data in two forms: ISqlCfgItem as one name and value pair, the type the
 * manager reads and writes as lists, and ISqlCfgOptionsInfo as named fields for each setting.
 */
using Capability.Contracts.Common;

namespace Capability.Contracts.Sql
{
    public interface ISqlCfgItem
    {
        string ConfigName { get; set; }
        string ConfigValue { get; set; }
    }

    public interface ISqlCfgOptionsInfo
    {
        /// <summary>
        /// Every field is a string, including the numeric settings, so values such as Buffers need
        /// parsing before range checks.
        /// </summary>
        string SqlServerName { get; set; }
        string FromSqlServer { get; set; }
        string sqlAuthentication { get; set; }
        string MountWaitForDatat { get; set; }
        string SqlCompression { get; set; }
        string SqlChecksum { get; set; }
        string Buffers { get; set; }
        string BufferSize { get; set; }
        string SqlBuffers { get; set; }
        string SqlBufferSize { get; set; }
        string Stripes { get; set; }
        string LogPruneEnabled { get; set; }
        string LogPrune { get; set; }
        string BackupDestination { get; set; }
        string BackupMethod { get; set; }
        string LocalDsmAgentNode { get; set; }
        string RemoteDsmAgentNode { get; set; }

        string CapacityInfoInterval { get; set; }
        string CapacityInfoLocation { get; set; }
    }
}
