/*
 * One capacity reading for a computer and workload on a date; instances sort by Date, oldest
 * first.
 */
namespace Valmebex.ManagedCapacity
{
    using System;

    public class ManagedCapacity : IComparable<ManagedCapacity>
    {
        public string Computer { get; set; }
        public string WorkloadType { get; set; }
        public DateTime Date { get; set; }
        public double Value { get; set; }

        public int CompareTo(ManagedCapacity other)
        {
            return this.Date.CompareTo(other.Date);
        }             
    }
}
