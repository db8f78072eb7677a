/*
 * A plain generic list of VssSnapshot items with no added members.
 */
using System.Collections.Generic;

namespace Valmebex.Vss
{
    public class VssSnapshotList : List<VssSnapshot>
    {

    }
}
