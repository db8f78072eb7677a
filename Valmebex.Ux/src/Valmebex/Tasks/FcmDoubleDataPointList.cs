/*
 * A plain list of points; List.Sort orders them by x through CompareTo.
 */
using System.Collections.Generic;

namespace Valmebex.Tasks
{
    public class FcmDoubleDataPointList : List<FcmDoubleDataPoint>
    {
    }
}
