/*
 * A named policy holding a snapshot count and a day count, both stored as text for callers to
 * parse.
 */
using Valmebex.Common;           

using Capability.Contracts.FileSystem;                                 

namespace Capability.Implementations.FileSystem
{   
    public class FsPolicy : IFsPolicy
    {
        public string Name { get; set; }
        public string NumSnapshots { get; set; }
        public string NumDays { get; set; }
    }
}
