/*
 * Base form view whose action, selection-action and sync-action overrides each pass the call
 * straight to the MMC FormView base. Views derived from it, such as GroupFormView, override these
 * methods again.
 */
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Security;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace Valmebex.Ux.BaseClasses
{
    public class FmFormView : FormView
    {
        protected override void OnAction(Action action, AsyncStatus status)
        {
            base.OnAction(action, status);
        }

        protected override void OnSelectionAction(Action action, AsyncStatus status)
        {
            base.OnSelectionAction(action, status);
        }

        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            base.OnSyncAction(action, status);
        }
    }
}
