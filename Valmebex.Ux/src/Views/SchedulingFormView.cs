using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Properties;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// Scheduling View
    /// </summary>
    internal class SchedulingFormView : FormView
    {
        /// <summary>
        /// Set in OnInitialize from the FormView's hosted control; the refresh and action handlers
        /// assume initialization has already run.
        /// </summary>
        private SchedulingControl _schedulingControl;

        /// <summary>
        /// constructor
        /// </summary>
        public SchedulingFormView()
        {
        }

        /// <summary>
        /// OnInitialize
        /// </summary>
        /// <param name="status"></param>
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // The cast throws if the view description hosts a control other than
            // SchedulingControl.
            _schedulingControl = (SchedulingControl) Control;

            ((SchedulingScopeNode) ScopeNode).Updated += OnScopeNodeChange;
        }

        /// <summary>
        /// OnShutdown
        /// </summary>
        /// <param name="status"></param>
        protected override void OnShutdown(SyncStatus status)
        {
            ((SchedulingScopeNode) ScopeNode).Updated -= OnScopeNodeChange;
        }


        /// <summary>
        /// OnScopeNodeChange - handle changes in the scope node
        /// </summary>
        /// <param name="sender">the object that sent the event</param>
        /// <param name="e">scope node update event args</param>
        protected void OnScopeNodeChange(object sender, SchedulingScopeNode.UpdateEventArgs e)
        {
            // Only the exact, case-sensitive message "refresh" triggers a redraw; any other
            // message is ignored.
            if (e.Message.CompareTo("refresh") == 0)
            {
                RefreshDisplay();
            }
        }

        /// <summary>
        /// Refresh the display
        /// </summary>
        protected void RefreshDisplay()
        {
            try
            {
                _schedulingControl.RefreshDisplay();
            }
            catch (Exception ex)
            {
                // Refresh failures are traced and swallowed, so a scope node update never
                // propagates an exception to the console.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// On selection action
        /// </summary>
        /// <param name="action">action</param>
        /// <param name="status">status</param>
        protected override async void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // The action's Tag must hold the action name as a string, or the cast throws.
            await _schedulingControl.HandleAction((string) action.Tag);
        }

        /// <summary>
        /// OnSyncAction
        /// </summary>
        /// <param name="action">action</param>
        /// <param name="status">status</param>
        protected override async void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // Same contract as selection actions: Tag carries the action name as a string.
            await _schedulingControl.HandleAction((string) action.Tag);
        }
    }
}
