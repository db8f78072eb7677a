/*
 * Carries a module name and a cmdlet name as two settable properties, and both stay null until a
 * caller assigns them.
 */
using Valmebex.Model;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Management.Automation;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Common;
using System.Windows.Forms.DataVisualization.Charting;

namespace Valmebex.Ux.Views
{
    class CmdletInfoSummary
    {
        public string ModuleName { get; set; }
        public string CmdletName { get; set; }

        public CmdletInfoSummary()
        {
        }
    }
}
