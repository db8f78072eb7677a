/*
 * Output shape of Get-DpExcPolicy, whose counts and days stay strings as copied.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcPolicy
    {
        public string PolicyName { get; set; }
        public string NumberOfSnapshotsToKeep { get; set; }
        public string NumberOfDaysToRetainSnapshot { get; set; }
    }
}
