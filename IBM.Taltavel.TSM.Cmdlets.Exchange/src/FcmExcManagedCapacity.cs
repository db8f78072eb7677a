/*
 * Holds a single total managed capacity value as unparsed text.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcManagedCapacity
    {
        public string TotalManagedCapacity { get; set; }
    }
}
