/*
 * A plain generic list of VssVolume items with no added members.
 */
using System.Collections.Generic;

namespace Valmebex.Vss
{
    public class VssVolumeList : List<VssVolume>
    {

    }
}
