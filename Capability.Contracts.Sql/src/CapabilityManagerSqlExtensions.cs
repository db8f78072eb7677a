using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Forms of the manager's calls that the console awaits.
    /// </summary>
    public static class CapabilityManagerSqlExtensions
    {
        /// <summary>
        /// GetSqlCfgDataFromCfgFile run on a pool thread, so the form stays responsive while the
        /// config file is read.
        /// </summary>
        public static Task<List<ISqlCfgItem>> GetSqlCfgDataFromCfgFileAsync(this ICapabilityManagerSql manager, ISqlContext context)
        {
            return Task.Run(() => manager.GetSqlCfgDataFromCfgFile(context));
        }
    }
}
