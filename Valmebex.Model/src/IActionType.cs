/*
 * Contract that groups IAction entries under a Type name and is implemented by ActionType.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public interface IActionType
    {
        string Type { get; set; }
        List<IAction> Actions { get; set; }
    }
}
