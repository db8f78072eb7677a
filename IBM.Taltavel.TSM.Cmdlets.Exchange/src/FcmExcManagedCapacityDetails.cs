/*
 * Pairs one volume with its managed capacity, both kept as strings.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcManagedCapacityDetails
    {
        public string Volume { get; set; }
        public string ManagedCapacity { get; set; }
    }
}
