/*
 * Plain data holder for one component: its name, its installed and media version strings and its
 * location, all freely settable.
 */
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Models;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Parts.Forms
{
    public class InstalledComponentInformation
    {
        public string ComponentName { get; set; }

        public string InstalledVersion { get; set; }

        public string MediaVersion { get; set; }

        public string Location { get; set; }
    }
}
