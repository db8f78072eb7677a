using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Views;
using System;
using System.Windows.Forms;

namespace Valmebex.Ux
{
    /// <summary>
    /// Scope node for Reporting. Its Properties action opens the property dialog on the reporting
    /// page, and an OK result notifies listeners.
    /// </summary>
    [NodeType("{843DE171-128F-425a-8F47-4662130EF081}", Description = "Reporting")]
    public class ReportingScopeNode : FmScopeNode
    {
        public ReportingScopeNode() : base(true)
        {
            Tm.TraceEnter(Tm.TraceFm);

            DisplayName = FmString.Reporting;
            // ManageScopeNode sets the same name and image 26 in its initializer, and those values
            // run after this constructor.
            ImageIndex = 26;
            SelectedImageIndex = 26;

            // The "Properties" tag must match the case label in OnSyncAction.
            ActionsPaneItems.Add(new SyncAction(FmString.PropertiesShortcut, FmString.ViewAndUpdateProperties, 0, "Properties"));

            // Create and register the form view
            FormViewDescription fvdProperties = new FormViewDescription();
            fvdProperties.DisplayName = FmString.Reporting;
            fvdProperties.ViewType = typeof(Views.ReportingFormView);
            fvdProperties.ControlType = typeof(ReportingControl);

            // Add the view to this scope node
            ViewDescriptions.Clear();
            // Clearing first ensures the reporting form view is the only one and the default.
            ViewDescriptions.Add(fvdProperties);
            ViewDescriptions.DefaultIndex = 0;

            Tm.TraceReturn(Tm.TraceFm);
        }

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
            // Copy to a local first, so a concurrent remove cannot null the delegate between the
            // check and the call.
            UpdateDelegate updated = _updateDelegate;
            if (updated != null)
            {
                UpdateEventArgs oArgs = new UpdateEventArgs();
                oArgs.Message = message;
                updated(this, oArgs);
            }
        }
        #endregion

        /// <summary>
        /// Action handler for synchronous actions
        /// </summary>
        /// <param name="action">The action that was taken</param>
        /// <param name="status">The status object</param>
        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            Tm.TrackUx((string)action.Tag);
            base.OnSyncAction(action, status);
            switch ((string)action.Tag)
            {
                case "Properties":
                {
                    FormFcmProperties dlg = new FormFcmProperties();
                    // Opens the dialog with the reporting page selected.
                    dlg.InitialPage = "REPORTING";
                    dlg.MyComputerScopeNode = this;
                    // Modal. Only OK raises "refreshperiodupdate", a message listeners can tell
                    // apart from a plain "refresh".
                    if (SnapIn.Console.ShowDialog(dlg) == DialogResult.OK)
                    {
                        RaiseOnUpdate("refreshperiodupdate");
                    }
                    break;
                }
            }
        }
    }
}
