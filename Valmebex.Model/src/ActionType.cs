/*
 * Pairs a Type string with a list of IAction entries; the list starts null.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public class ActionType : IActionType
    {
        public string Type { get; set; }
        public List<IAction> Actions { get; set; }
    }
}
