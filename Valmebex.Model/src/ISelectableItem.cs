/*
 * Contract for a node in a tree of selectable items; SubItems nests further nodes, and Selected
 * holds the item's selection state.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public interface ISelectableItem
    {
        string DisplayName { get; set; }
        string Type { get; set; }
        string SpaceUsed { get; set; }
        string LogSpaceUsed { get; set; }
        string Attributes { get; set; }
        string Compatibility { get; set; }
        bool Selected { get; set; }
        List<ISelectableItem> SubItems { get; set; }
    }
}
