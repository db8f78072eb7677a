/*
 * Holds an index, a total and two flags; a new instance starts at index -1, total 0 and both flags
 * false.
 */
namespace Valmebex.Tasks
{
    public class WorkloadItemIndex
    {
        public int index;
        public int total;
        public bool bPrevMore;
        public bool bNextMore;

        public WorkloadItemIndex()
        {
            index = -1;
            total = 0;
            bPrevMore = false;
            bNextMore = false;
        }
    }
}
