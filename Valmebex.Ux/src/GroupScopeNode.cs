/*
 * Top-level group node that registers two action-pane sync actions, Manage Computers and
 * Properties, and a single form view, GroupFormView hosting GroupStatusControl. OnSyncAction
 * dispatches on each action's string Tag. Manage Computers opens its dialog and, on OK, signals
 * the root node's TreeViewDataXmlRefreshed observable. Properties opens the property form, then
 * always sends "refreshperiodupdate" to the views and sets PropertiesRefreshed. Views subscribe to
 * the Updated event, and RaiseOnUpdate delivers string messages such as "refresh" to them.
 */
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common.Forms;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux
{
    /// <summary>
    /// This class is the top level of the treeview for this snapin.
    /// </summary>
    [NodeType("{5FE96CA2-7E1D-43A9-80DB-6DC34FBA534A}", Description = "Group")]
    public class GroupScopeNode : FmScopeNode
    {
        /// <summary>
        /// Set to true each time the Properties dialog closes, whether or not the user pressed OK.
        /// </summary>
        private FmObservable<bool> _propertiesRefreshed = new FmObservable<bool>();
        public FmObservable<bool> PropertiesRefreshed
        {
            get { return _propertiesRefreshed; }
        }

        private FmObservable<bool> _treeviewDataXmlRefreshed = new FmObservable<bool>();
        public FmObservable<bool> TreeViewDataXmlRefreshed
        {
            get { return _treeviewDataXmlRefreshed; }
        }

        #region Constructor/Initialization
        public GroupScopeNode()
        {
            // Runs in the constructor, so the actions and the view description exist before MMC
            // first shows the node.
            InitializeView();
        }

        /// <summary>
        /// Create all of the ActionPaneItems and the view of the scope node.
        /// </summary>
        private void InitializeView()
        {
            // Action Pane List
            ActionsPaneItems.Add(new SyncAction(FmString.ManageComputers, FmString.ManageComputersDescription, 0, "ManageComputers"));
            // The last argument is the Tag that OnSyncAction switches on, so it must match a case
            // label exactly.
            ActionsPaneItems.Add(new SyncAction(FmString.PropertiesShortcut, FmString.ViewAndUpdateProperties, 0, "Properties"));
           
            FormViewDescription fvdGroupView = new FormViewDescription();
            fvdGroupView.DisplayName = "Group";
            // GroupFormView.OnInitialize casts its Control to GroupStatusControl, so these two
            // types have to stay paired.
            fvdGroupView.ViewType = typeof(Valmebex.Ux.Views.GroupFormView);
            fvdGroupView.ControlType = typeof(Valmebex.Ux.Views.GroupStatusControl);            
            ViewDescriptions.Add(fvdGroupView);           
            ViewDescriptions.DefaultIndex = 0;
        }

        protected override void OnExpand(AsyncStatus status)
        {
            Tm.TraceEnter(Tm.TraceFm);
            base.OnExpand(status);
            Tm.TraceReturn(Tm.TraceFm);
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            // Sends "refresh" to every subscribed view. GroupFormView passes any message other
            // than "refreshperiodupdate" to its control's HandleAction.
            RaiseOnUpdate("refresh");
        }

        protected override void OnAction(Action action, AsyncStatus status)
        {
            base.OnAction(action, status);
        }

        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // Both casts assume the action is an ActionsPaneItem whose Tag is a string, which
            // holds for the two actions added in InitializeView.
            Tm.TrackUx((string)((ActionsPaneItem)action).Tag);     

            base.OnSyncAction(action, status);

            // A tag matching neither case does nothing after the base call.
            switch ((string)((ActionsPaneItem)action).Tag)
            {
                case "ManageComputers":
                    {
                        //Display Manage Computers
                        FormManageComputers manageComputersForm = new FormManageComputers();
                        // Any result other than OK leaves the tree as it was.
                        if (SnapIn.Console.ShowDialog(manageComputersForm) != DialogResult.OK)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Manage Computers exited without saving");
                            break;
                        }
                        Tm.TraceInformation(Tm.TraceFm, "Managed Computers exited and about to refresh");
                        // Updates the root node's observable, not this node's own
                        // TreeViewDataXmlRefreshed.
                        ScopeNodeManager.RootNode.TreeViewDataXmlRefreshed.Update(true); 
                        break;
                    }
                case "Properties":
                    {
                        // Opens the property sheet in group mode on its dashboard page, with this
                        // node passed as the scope node.
                        FormFcmProperties propForm = new FormFcmProperties() { GroupView = true, InitialPage = "DASHBOARD", MyComputerScopeNode = this };

                        if (SnapIn.Console.ShowDialog(propForm) != DialogResult.OK)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Dashboard property sheet exited without saving");
                        }
                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Dashboard property sheet exited and about to refresh");
                        }
                        // Runs whether or not OK was pressed. GroupFormView answers this message
                        // by calling HandleRefreshPeriodUpdate on its dashboard and report view.
                        RaiseOnUpdate("refreshperiodupdate");
                        _propertiesRefreshed.Update(true);      
                        break;
                    }
            }
        }
        #endregion
        #region Event Handling

        /// Declare the delegate (if using non-generic pattern).
        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);

        /// <summary>
        /// The Message string is compared by the views to choose how they react.
        /// </summary>
        public class UpdateEventArgs : System.EventArgs
        {
            public string Message { get; set; }
        }
        /// Maintain instance of the event handler.
        private UpdateDelegate _updateDelegate;

        /// <summary>
        /// Event to notify clients about an update. This is a public event, clients 
        /// can subscribe to it.
        /// </summary>
        public event UpdateDelegate Updated
        {
            // Delegates are immutable and += builds a new combined delegate, so the lock keeps
            // concurrent subscribe and unsubscribe calls from overwriting each other.
            add { lock (this) { _updateDelegate += value; } }
            remove { lock (this) { _updateDelegate -= value; } }
        }

        /// <summary>
        /// Call this method to fire event.
        /// </summary>
        private void RaiseOnUpdate(string message)
        {
            // Copy to a temporary variable to be thread-safe.
            UpdateDelegate update = _updateDelegate;
            // Because the copy is taken first, a handler removed on another thread after that
            // point may still be called once, but the invocation can't hit a null delegate.
            if (update != null)
                update(this, new UpdateEventArgs() { Message = message });
        }

        #endregion

        /// <summary>
        /// Empty body. GroupFormView calls it on both show and hide.
        /// </summary>
        internal void UpdateActionPaneItems()
        {
        }
    }
}
