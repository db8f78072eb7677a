/*
 * Defines the kinds of data workload and a plain record for one workload with its tree of
 * selectable items.
 */
using System.Collections.Generic;
using Valmebex.Models.Interfaces;

namespace Valmebex.Model
{
    /// <summary>
    /// Members take values 0 to 9 in declared order, so ExchangeServerLaunch is the default Type of
    /// a new DataWorkload; reordering changes those values.
    /// </summary>
    public enum DataWorkLoadType
    {
        ExchangeServerLaunch,
        ExchangeServerModel,
        ExchangeServer,
        SqlServerLaunch,
        SqlServerModel,
        SqlServer,
        SystemState,
        Volumes,
        FileSystem,
        Hyperv
    }

    public class DataWorkload : IDataWorkload
    {
        public DataWorkLoadType Type { get; set; }
        public string Name { get; set; }
        public string Filename { get; set; }
        public bool SupportIsDesired { get; set; }
        public bool IsClustered { get; set; }
        public List<ISelectableItem> SelectableItems { get; set; }
        public string OpaqueData { get; set; }
        public string ViewType { get; set; }
    }
}
