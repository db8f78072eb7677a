/*
 * Contract for a capability type together with its list of prerequisite strings.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public interface ICapability
    {
        string Type { get; set; }
        List<string> Prerequisites { get; set; }
    }
}
