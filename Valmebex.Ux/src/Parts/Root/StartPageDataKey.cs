/*
 * Enumerates ten start-page data keys, one for each area such as dashboard, workload protection,
 * configuration and favorite links.
 */
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Parts.Root
{
   public enum StartPageDataKey  
    {
        DashBoard,
        ProtectSQL,
        ProtectExchange,
        ProtectFileSystem,
        Configuration,
        Learning,
        Diagnostics,
        Reporting,
        Scheduling,
        FavoriteLinks
    }
    
}
