using System.Collections.Generic;
using Valmebex.Models.Interfaces;

namespace Valmebex.Model
{
    /// <summary>
    /// One protectable workload on a computer.
    /// </summary>
    public interface IDataWorkload
    {
        /// <summary>
        /// Type of data workload
        /// </summary>
        DataWorkLoadType Type { get; set; }

        /// <summary>
        /// Name of data workload
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Filename of data workload
        /// </summary>
        string Filename { get; set; }

        /// <summary>
        /// Some selectable items are supported - user define
        /// </summary>
        bool SupportIsDesired { get; set; }

        /// <summary>
        /// Online server .fmc/.fmd is cluster resource
        /// </summary>
        bool IsClustered { get; set; }

        /// <summary>
        /// A collection of items that are selectable - user defined
        /// </summary>
        List<ISelectableItem> SelectableItems { get; set; }

        /// <summary>
        /// Storage information to the expanded items
        /// </summary>
        string OpaqueData { get; set; }

        /// <summary>
        /// Name of the view used to show this workload.
        /// </summary>
        string ViewType { get; set; }
    }
}
