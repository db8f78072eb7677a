/*
 * Indexes four Exchange restore panels, with INIT as zero.
 */
namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    enum ExcRestorePanelIndex
    {
        INIT,
        DBRESTORE,
        MRRESTORE,
        MRBRESTORE
    }
}
