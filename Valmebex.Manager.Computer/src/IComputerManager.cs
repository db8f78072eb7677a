/*
 * Declares members for a settable computer list, a local host, sample creation and name lookup.
 */
using System.Collections.Generic;
using Valmebex.Model;

namespace Valmebex.Manager.Computer
{
    public interface IComputerManager
    {
        List<IComputer> Computers { get; set; }
        IComputer LocalHost { get; }
        IComputer CreateSampleComputer();
        IComputer GetComputer(string name);
    }
}
