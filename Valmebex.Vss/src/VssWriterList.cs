/*
 * A plain generic list of VssWriter items with no added members.
 */
using System.Collections.Generic;

namespace Valmebex.Vss
{
    public class VssWriterList : List<VssWriter>
    {

    }
}
