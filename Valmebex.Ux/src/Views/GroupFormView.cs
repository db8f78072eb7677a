using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// Form view for the group node that passes node messages and clicked actions on to its
    /// GroupStatusControl.
    /// </summary>
    public class GroupFormView : FmFormView
    {
        private GroupStatusControl _groupControl;

        public GroupFormView()
        {
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Control is the GroupStatusControl instance because GroupScopeNode sets that type as
            // the ControlType of this view.
            _groupControl = (GroupStatusControl)Control;

            GroupScopeNode sn = (GroupScopeNode)base.ScopeNode;

            // Subscribed here and removed in OnShutdown; without the removal the node would keep
            // this view alive and keep calling it.
            sn.Updated += OnScopeNodeChange; 
        }

        protected void Refresh()
        {
            _groupControl.OnRefresh();
        }

        protected override void OnShutdown(SyncStatus status)
        {

            GroupScopeNode sn = (GroupScopeNode)base.ScopeNode;

            sn.Updated -= OnScopeNodeChange;
        }

        /// <summary>
        /// Called when the scope node sends a message to its views.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void OnScopeNodeChange(object sender, GroupScopeNode.UpdateEventArgs e)
        {
            // Only a change to the refresh period goes to the dashboard and report view; any other
            // message, such as "refresh", is handled as an action name.
            if (e.Message.CompareTo("refreshperiodupdate") == 0)
            {
                // The dashboard call is synchronous and ends before the report view's asynchronous
                // update starts.
                _groupControl.DashBoard.HandleRefreshPeriodUpdate();
                await _groupControl.ReportView.HandleRefreshPeriodUpdate();
            }
            else
            {
                await _groupControl.HandleAction(e.Message);
            }
        }

        /// <summary>
        /// Called when one of the ActionPaneItems or the ItemsInScopePane items is clicked.
        /// </summary>
        /// <param name="action">The action that was clicked.</param>
        /// <param name="status"></param>
        protected override async void OnSelectionAction(Action action, AsyncStatus status)
        {
            // The Tag of each action pane item holds the action name string that HandleAction
            // dispatches on.
            await _groupControl.HandleAction((string)((ActionsPaneItem)action).Tag);
        }

        /// <summary>
        /// Called when the workload is selected in the scope node.
        /// </summary>
        protected override async void OnShow()
        {
            base.OnShow();
            ((GroupScopeNode)ScopeNode).UpdateActionPaneItems();   
            // async void: an exception thrown after the await is not returned to the console
            // caller.
            await _groupControl.OnShow();
        }

        /// <summary>
        /// Called when the workload is deselected in the scope node.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            ((GroupScopeNode)ScopeNode).UpdateActionPaneItems();   

            _groupControl.OnHide();
        }
    }
}
