/*
 * A console scope node that shows one form view and tells listeners when it is refreshed. The
 * constructor replaces the inherited view descriptions with a single TracesAndLogsFormView and
 * records whether it runs on a Windows client. On refresh it runs the base refresh first and then
 * raises Updated with TracesAndLogsNodeType as the message. Handlers are kept in a private
 * delegate that is changed only under a lock.
 */
using System;
using Microsoft.ManagementConsole;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Views;

namespace Valmebex.Ux
{
    /// <summary>
    /// Lists the trace, log and configuration files of its kind (TracesAndLogsNodeType:
    /// "configuration" or "diagnostics") on its computer; Refresh reads them again.
    /// </summary>
    [NodeType("{0B7E5C21-6A4D-4E9F-8B3A-2D1C7F6E5A48}", Description = "Traces and Log Files")]
    public class TracesAndLogsScopeNode : FmScopeNode
    {
        private UpdateDelegate _updateDelegate;
        private readonly object _updateLock = new object();

        public TracesAndLogsScopeNode(bool onWindowsClient)
            : base(true)
        {
            OnWindowsClient = onWindowsClient;

            // Cleared first so the node offers only this one view, which DefaultIndex 0 then
            // selects.
            ViewDescriptions.Clear();
            ViewDescriptions.Add(new FormViewDescription { DisplayName = Resources.Messages.FmString.TraceAndLogFiles, ViewType = typeof(TracesAndLogsFormView), ControlType = typeof(TracesAndLogsControl) });
            ViewDescriptions.DefaultIndex = 0;
        }

        public bool OnWindowsClient { get; private set; }

        public string TracesAndLogsNodeType { get; set; }

        public FmScopeNode MyComputerScopeNode
        {
            // Looked up from the scope node manager on each read, not cached.
            get { return Parts.Root.ScopeNodeManager.GetComputerScopeNode(this); }
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            // The message is TracesAndLogsNodeType as it stands when the refresh runs, null if it
            // was never set.
            RaiseOnUpdate(TracesAndLogsNodeType);
        }

        private void RaiseOnUpdate(string message)
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot leave a null to invoke.
            var updated = _updateDelegate;
            if (updated != null)
                updated(this, new UpdateEventArgs { Message = message });
        }

        public class UpdateEventArgs : EventArgs
        {
            public string Message { get; set; }
        }

        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);

        public event UpdateDelegate Updated
        {
            add { lock (_updateLock) _updateDelegate += value; }
            remove { lock (_updateLock) _updateDelegate -= value; }
        }
    }
}
