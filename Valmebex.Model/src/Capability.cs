/*
 * Pairs a Type string with a list of prerequisite strings; the list starts null.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public class Capability : ICapability
    {
        public string Type { get; set; }
        public List<string> Prerequisites { get; set; }
    }
    
}
