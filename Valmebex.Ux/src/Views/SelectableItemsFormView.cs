/*
 * Keeps a hosted WorkloadHostControl in step with its DataWorkloadScopeNode. Initialization
 * subscribes to the node's Updated event and loads the workload held in the node's Tag, and
 * shutdown unsubscribes and unloads the control. Node updates and selected actions are passed to
 * the control, and showing or hiding the view swaps the action pane items.
 */
using System;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Views
{
    public class SelectableItemsFormView : Valmebex.Ux.BaseClasses.FmFormView
    {
        private WorkloadHostControl _workloadHostControl;

        public SelectableItemsFormView()
        {
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // This must come before Refresh, which uses this field, and the cast throws if the
            // view's control is of another type.
            _workloadHostControl = (WorkloadHostControl)Control;
            ((DataWorkloadScopeNode)ScopeNode).Updated +=
                new DataWorkloadScopeNode.UpdateDelegate(OnScopeNodeChange);
            Refresh();
        }

        protected void Refresh()
        {
            var workload = (IDataWorkload)ScopeNode.Tag;
            _workloadHostControl.RefreshData(workload);
        }

        protected override void OnShutdown(SyncStatus status)
        {
            ((DataWorkloadScopeNode)ScopeNode).Updated -=
                new DataWorkloadScopeNode.UpdateDelegate(OnScopeNodeChange);
            _workloadHostControl.unload();
        }

        protected void OnScopeNodeChange(object sender,
            DataWorkloadScopeNode.UpdateEventArgs e)
        {
            try
            {
                // An update with both a target and an action runs that action, and any other
                // update only shows its activity.
                if (e.Target != null && e.Action != null)
                {
                    _workloadHostControl.HandleAction(e.Action);
                }
                else
                {
                    _workloadHostControl.DisplayActivity(e.DisplayActivity);
                }
            }
            catch (Exception ex)
            {
                // The exception is traced and not rethrown, so a failing update does not reach
                // whoever raised the event.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action,
            AsyncStatus status)
        {
            _workloadHostControl.HandleAction((string)action.Tag);
        }

        async protected override void OnShow()
        {
            base.OnShow();

            ((DataWorkloadScopeNode)ScopeNode).UpdateActionPaneItems();

            await _workloadHostControl.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            ((DataWorkloadScopeNode)ScopeNode).UpdateActionPaneItemsWithGeneralItems();
        }
    }
}
