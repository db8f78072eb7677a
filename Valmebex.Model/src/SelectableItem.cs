/*
 * Plain implementation of ISelectableItem with no logic. SubItems is null until assigned, so a
 * leaf may have either null or an empty list, and code that walks the tree should handle both.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public class SelectableItem : ISelectableItem
    {
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string SpaceUsed { get; set; }
        public string LogSpaceUsed { get; set; }
        public string Compatibility { get; set; }
        public string Attributes { get; set; }
        public bool Selected { get; set; }
        public List<ISelectableItem> SubItems { get; set; }
    }
}
