using System;
using System.ServiceProcess;
using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Parts.Wizards;
using Valmebex.Ux.Views;
namespace Valmebex.Ux
{
    /// <summary>
    /// Scope node for Scheduling. It shows one form view and one action that opens the local
    /// scheduling wizard. The action is removed on refresh when the Task Scheduler service is not
    /// running.
    /// </summary>
    [NodeType("{76E7E77F-468C-4abb-8F27-6D7565D1DB19}", Description = "Scheduling")]
    public class SchedulingScopeNode : FmScopeNode
    {
        /// <summary>
        /// This tag links the actions-pane item to its case in OnSyncAction, so both must use this
        /// constant.
        /// </summary>
        const string localSchedulingWizard = "LocalSchedulingWizard";

        /// <summary>
        /// Constructor
        /// </summary>
        public SchedulingScopeNode() : base(true)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Create and register the form view - Forms view are Windows forms (user controls) within the console view space
            FormViewDescription fvdProperties = new FormViewDescription();
            fvdProperties.DisplayName = FmString.Scheduling;
            fvdProperties.ViewType = typeof(Views.SchedulingFormView);
            fvdProperties.ControlType = typeof(SchedulingControl);

            // The tag is the last argument and is what OnSyncAction switches on. Image index 0
            // comes from the console's image list.
            ActionsPaneItems.Add(new SyncAction(FmString.SchedulingWizard,FmString.ScheduleATask,0,localSchedulingWizard));

            // Add the view to this scope node
            ViewDescriptions.Clear();
            // Clearing first ensures this form view is the only view on the node.
            ViewDescriptions.Add(fvdProperties);
            // Index 0 makes the form view just added open by default.
            ViewDescriptions.DefaultIndex = 0;

            Tm.TraceReturn(Tm.TraceFm);
        }

        #region - Events -
        /// <summary>
        /// Raised when this node is expanded
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            // Order matters: base expansion first, then the refresh check, and only then is the
            // status completed, so the console sees the node as done after the service check.
            Tm.TrackUx();

            // Make the base call, this will allow the base to perform it's actions first
            base.OnExpand(status);

            // Now perform our node specific actions
            OnRefresh(status);

            // Mark the status successful
            status.Complete(FmString.ProcessingComplete, true);
        }

        /// <summary>
        /// Raised when the refresh button is pressed
        /// </summary>
        /// <param name="status">The status object representing async operation</param>
        protected override void OnRefresh(AsyncStatus status)
        {
            // "schedule" is the service name of the Windows Task Scheduler. If it is not running,
            // every actions-pane item is cleared, not only the wizard. Listeners get "refresh" in
            // both cases.
            base.OnRefresh(status);

            // Check if the schedule service is running
            ServiceController svcController = new ServiceController("schedule");

            // Is the service runninng? 
            bool svcRunning = svcController.Status == ServiceControllerStatus.Running;

            // Disable wizard if schedule service is not running.
            if (!svcRunning)
            {
                // The trace explains why the wizard action disappears from the pane.
                Tm.TraceInformation(Tm.TraceFm, "The schedule service is not running. The Scheduling wizard will not be available.");
                ActionsPaneItems.Clear();
            }
            // Raised whether or not the service is running, so views always reload after a
            // refresh.
            RaiseOnUpdate("refresh");
        }
        #endregion

        #region - Responding to Actions -

        /// <summary>
        /// Raised when an item in the actions pane is performed. 
        /// </summary>
        /// <param name="action">The value set in the Tag property of the action item</param>
        /// <param name="status">The status object.</param>
        protected async override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // Tags are cast to string. An action whose Tag is not a string throws
            // InvalidCastException here.
            Tm.TrackUx((string)action.Tag);
            base.OnSyncAction(action, status);
            switch((string)action.Tag)
            {
                case localSchedulingWizard:
                {
                    // This handler is async void, so an exception after the await would not return
                    // to the console. The catch below traces everything instead.
                    try
                    {
                        IComputer node = ScopeNodeManager.GetIComputer(this);
                        LocalSchedulerWizard dlg = new LocalSchedulerWizard(node.NodeInstanceId);
                        // Loads the wizard data for the computer's name before showing it. An
                        // empty name is passed when no computer is found.
                        await dlg.RefreshAsync(node==null?string.Empty:node.Name);
                        // The "cmdType" context key is set after loading and before the form is
                        // shown.
                        dlg.Form.Context["cmdType"] = "POSHCmd";
                        // The dialog is modal. Only an OK result raises a refresh, so a cancelled
                        // wizard leaves views as they were.
                        var dr = ((ExtensibleComputerSnapIn)SnapIn).Console.ShowDialog(dlg.Form);
                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            RaiseOnUpdate("refresh");
                        }
                    }
                    catch(Exception ex)
                    {
                        // Failures are only traced, and the user gets no message.
                        Tm.TraceException(Tm.TraceFm,ex);
                    }
                    break;
                }
            }
        }
        #endregion

        #region - Events raised by this view -
        /// <summary>
        /// Delegate to process an Updated event raised by this view
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event parameters</param>
        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);

        /// <summary>
        /// Event raised when something in this view is updated
        /// </summary>
        public event UpdateDelegate Updated
        {
            // The lock serialises add and remove. Delegates are immutable, so each += or -= stores
            // a new combined instance.
            add { lock (_updateLock) { _updateDelegate += value; } }
            remove { lock (_updateLock) { _updateDelegate -= value; } }
        }

        /// <summary>
        /// Sync object for locking event changes
        /// </summary>
        private object _updateLock = new object();

        /// <summary>
        /// Internal storage for the delegates
        /// </summary>
        private UpdateDelegate _updateDelegate;

        /// <summary>
        /// Update event arguments
        /// </summary>
        public class UpdateEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the string given to RaiseOnUpdate, such as "refresh".
            /// </summary>
            public string Message { get; set; }
        }
        #endregion

        #region - Event Dispatcher -
        /// <summary>
        /// Raises an Updated event
        /// </summary>
        /// <param name="message">The message to send</param>
        private void RaiseOnUpdate(string message)
        {
            // Copy to a local first, so a remove on another thread between the null check and the
            // call cannot leave a null to invoke.
            UpdateDelegate updated = _updateDelegate;
            if (updated != null)
            {
                UpdateEventArgs oArgs = new UpdateEventArgs();
                oArgs.Message = message;
                updated(this, oArgs);
            }
        }
        #endregion
    }
}
