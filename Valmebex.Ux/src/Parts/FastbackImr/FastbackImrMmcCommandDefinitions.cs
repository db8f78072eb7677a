/*
 * Declares two enums: seven actions for opening, browsing and closing restore sources such as
 * mailboxes, PST and EDB files, and a one-member workload type.
 */
namespace Valmebex.Ux.Parts.FastbackImr
{
    internal enum IMRSourceActions
    {
        BrowseRestoreMailbox,
        CloseRestoreMailbox,
        OpenExchangeMailbox,
        CloseExchangeMailbox,
        OpenPST,
        ClosePST,
        OpenEDBFile
    }

    public enum WorkloadAMType  
    {
        ExchangeIMR
    }
}
