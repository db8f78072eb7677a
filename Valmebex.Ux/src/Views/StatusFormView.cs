/*
 * Shows a status control inside a Microsoft Management Console form view and forwards scope-node
 * messages and action-pane selections to it. Initialization casts the hosted control to
 * StatusControl and subscribes to the computer scope node's Updated event; showing updates the
 * action pane, then refreshes the status without forcing it; shutdown removes the subscription.
 * Update messages are matched by string and routed to a forced refresh, refresh-period handling or
 * scope-node selection.
 */
using Valmebex.Ux.BaseClasses;
using Valmebex.Common;
using Microsoft.ManagementConsole;


namespace Valmebex.Ux.Views
{
    public class StatusFormView : FmFormView
    {
        #region Constructors

        public StatusFormView()
            : base()
        {
        }

        #endregion Constructors

        #region Override Methods

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Stores the control so later handlers can use it; OnShow and the action handlers use
            // this field unchecked, so they depend on this having run first.
            _selectionControl = (StatusControl)Control;
            ((ComputerScopeNode)ScopeNode).Updated += OnScopeNodeChange;
        }

        protected override void OnShow()
        {
            base.OnShow();
            ((ComputerScopeNode)ScopeNode).UpdateActionPaneItems();
            _selectionControl.OnShow();
            _selectionControl.RefreshStatus(false);
        }

        protected override void OnShutdown(SyncStatus status)
        {
            ((ComputerScopeNode)ScopeNode).Updated -= OnScopeNodeChange;
        }

        protected void OnScopeNodeChange(object sender, ComputerScopeNode.UpdateEventArgs e)
        {
            // Each message is checked in turn and a match returns, so at most one handler runs per
            // event.
            if (e.Message.CompareTo("refresh") == 0)
            {
                // Invoke refresh
                _selectionControl.RefreshStatus(true);
                return;
            }

            if (e.Message.CompareTo("refreshperiodupdate") == 0)
            {
                _selectionControl.HandleRefreshPeriodUpdate();
                return;
            }

            if (e.Message.CompareTo(Constants.SelectScopeNode) == 0)
            {
                base.SelectScopeNode(ScopeNode);
            }
        }

        /// <summary>
        /// Tags other than the three listed fall through the switch and are ignored.
        /// </summary>
        protected override void OnSelectionAction(Action action, AsyncStatus status)
        {
            // The action is identified by its tag
            switch ((string)action.Tag)
            {
                case "SaveChart":
                    _selectionControl.SaveChart();
                    break;
                case "ToggleZoom":
                    _selectionControl.ToggleZoom();
                    break;
                case "ReviewActivity":
                    _selectionControl.ReviewActivity();
                    break;
            }
        }

        #endregion Override Methods

        #region Fields

        private StatusControl _selectionControl;

        #endregion
    }
}
