/*
 * Holds an x value with two y values, ordered by x only.
 */
using System;

namespace Valmebex.Tasks
{
    public class FcmDoubleDataPoint : IComparable<FcmDoubleDataPoint>
    {
        public double XValue { get; set; }
        public double YValue1 { get; set; }
        public double YValue2 { get; set; }

        public int CompareTo(FcmDoubleDataPoint other)
        {
            // Points with equal x compare as equal, whatever their y values.
            int x = this.XValue.CompareTo(other.XValue);
            return (x);
        }
    }
}
