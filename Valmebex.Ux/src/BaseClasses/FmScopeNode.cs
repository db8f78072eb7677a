/*
 * MMC scope node base class that holds per-node state: a fresh instance Guid, a workload host
 * control, a local-computer flag and charts. It adds helpers that show message boxes and forms
 * through the owning snap-in's console, and helpers that replace the node's views with a single
 * message view. The instance Guid is the key used to fetch this node's stored credential from
 * ScopeNodeManager. The structured DisplayMessage overload builds the text, traces it and hands it
 * to the simple overload, which swaps in the message view. The MMC event overrides only forward to
 * the base, and derived nodes override them again.
 */
using System.Text;
using System.Windows.Forms;
using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace Valmebex.Ux.BaseClasses
{
    public class FmScopeNode : ScopeNode
    {
        public WorkloadHostControl MyWorkloadHostControl { get; set; }
        /// <summary>
        /// Both constructors assign a new Guid, so every node starts with a distinct id.
        /// MachineCredential uses this id as its lookup key, so reassigning it changes which
        /// credential is returned.
        /// </summary>
        public System.Guid NodeInstanceId { get; set; }
        public string NodeName
        {
            // Exposes the base ScopeNode's LanguageIndependentName, not the displayed text.
            get { return LanguageIndependentName; }
        }

        private bool _isLocalComputerNode;
        public bool IsLocalComputerNode
        {
            get { return _isLocalComputerNode; }
            set { _isLocalComputerNode = value; }
        }

        /// <summary>
        /// The credential stored for this node's computer, its password readable; empty when none.
        /// </summary>
        public System.Net.NetworkCredential MachineCredential()
        {
            var credential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(NodeInstanceId);
            // A found credential's user name and password are put into a new NetworkCredential, so
            // callers receive a separate object rather than the one ScopeNodeManager returned.
            return credential == null ? new System.Net.NetworkCredential() : new System.Net.NetworkCredential(credential.UserName, credential.Password);
        }
      
        public FmScopeNode(bool hideExpandIcon)
            : base(hideExpandIcon)
        {
            // Stays null until a caller assigns a host control.
            MyWorkloadHostControl = null;
            NodeInstanceId = System.Guid.NewGuid();
        }

        public FmScopeNode()
        {
            MyWorkloadHostControl = null;
            NodeInstanceId = System.Guid.NewGuid();
        }

        private FmCharts _charts;
        public FmCharts Charts
        {
            get { return _charts; }
            set { _charts = value; }
        }

        /// <summary>
        /// Shows a modal box with OK and Cancel through the snap-in console and returns the button
        /// chosen. The node must therefore be attached to a snap-in when this is called.
        /// </summary>
        protected DialogResult ShowMessageBox(string caption, string text)
        {
            MessageBoxParameters messageBoxParams = new MessageBoxParameters();
            messageBoxParams.Caption = caption;
            messageBoxParams.Buttons = MessageBoxButtons.OKCancel;
            messageBoxParams.Text = text;
            DialogResult result = this.SnapIn.Console.ShowDialog(messageBoxParams);

            return result;
        }

        protected DialogResult ShowDialogBox(Form form)
        {
            DialogResult result = this.SnapIn.Console.ShowDialog(form);
            return result;
        }

        /// <summary>
        /// This override and the ones after it forward to ScopeNode unchanged. GroupScopeNode
        /// overrides OnExpand, OnRefresh, OnAction and OnSyncAction again.
        /// </summary>
        protected override void OnAction(Action action, AsyncStatus status)
        {
            base.OnAction(action, status);
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            base.OnAddPropertyPages(propertyPageCollection);
        }

        protected override void OnCut(AsyncStatus status)
        {
            base.OnCut(status);
        }

        protected override void OnDelete(SyncStatus status)
        {
            base.OnDelete(status);
        }

        protected override void OnExpand(AsyncStatus status)
        {
            base.OnExpand(status);
        }

        protected override bool OnExpandFromLoad(SyncStatus status)
        {
            return base.OnExpandFromLoad(status);
        }

        protected override byte[] OnGetSharedData(WritableSharedDataItem item, SyncStatus status)
        {
            return base.OnGetSharedData(item, status);
        }

        protected override bool OnPaste(SharedData data, DragAndDropVerb pasteType, SyncStatus status)
        {
            return base.OnPaste(data, pasteType, status);
        }

        protected override void OnPrint(SyncStatus status)
        {
            base.OnPrint(status);
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
        }

        /// <summary>
        /// Empty hook for derived nodes to override.
        /// </summary>
        public virtual void RefreshChildNodes()
        {
        }

        protected override void OnRename(string newText, SyncStatus status)
        {
            base.OnRename(newText, status);
        }

        protected override void OnSharedDataChangeRequested(WritableSharedDataItem item, byte[] newValue, AsyncStatus status)
        {
            base.OnSharedDataChangeRequested(item, newValue, status);
        }

        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            base.OnSyncAction(action, status);
        }

        /// <summary>
        /// Clears every existing view description, so the message view becomes the only view and
        /// the default one at index 0. Any form view added earlier, such as the group form view, is
        /// replaced until the descriptions are rebuilt.
        /// </summary>
        protected virtual void DisplayMessage(string title, string message, MessageViewIcon icon)
        {
            MessageViewDescription msgViewDesc = new MessageViewDescription();
            msgViewDesc.DisplayName = title;
            msgViewDesc.BodyText = message;
            msgViewDesc.IconId = icon;
            ViewDescriptions.Clear();
            ViewDescriptions.Add(msgViewDesc);
            ViewDescriptions.DefaultIndex = 0;
        }

        protected virtual void DisplayMessage(MessageViewIcon icon, string text, string explanation, string systemAction, string recommendation)
        {
            try
            {
                // Stays empty if the icon matches none of the cases below, and the message view is
                // then shown with an empty title.
                string mmcMessageBoxHeader = string.Empty;

                StringBuilder msg = new StringBuilder();
                // Each section goes through its resource format string and is followed by two line
                // breaks, so sections are separated by a blank line and the text ends with one.
                msg.AppendFormat(FmString.IssueMessage, text);
                msg.AppendLine();
                msg.AppendLine();

                msg.AppendFormat(FmString.Explanation, explanation);
                msg.AppendLine();
                msg.AppendLine();

                msg.AppendFormat(FmString.SystemAction, systemAction);
                msg.AppendLine();
                msg.AppendLine();

                msg.AppendFormat(FmString.Recommendation, recommendation);
                msg.AppendLine();
                msg.AppendLine();

                // Maps the icon to a resource string, which becomes the message view's
                // DisplayName.
                switch (icon)
                {
                    case MessageViewIcon.Error:
                        mmcMessageBoxHeader = FmString.Error;
                        break;
                    case MessageViewIcon.Information:
                        mmcMessageBoxHeader = FmString.Information;
                        break;
                    case MessageViewIcon.None:
                        mmcMessageBoxHeader = FmString.None;
                        break;
                    case MessageViewIcon.Question:
                        mmcMessageBoxHeader = FmString.Question;
                        break;
                    case MessageViewIcon.Warning:
                        mmcMessageBoxHeader = FmString.Warning;
                        break;
                }

                // The full composed text is traced before it is displayed.
                Tm.TraceInformation(Tm.TraceFm, msg.ToString());
                DisplayMessage(mmcMessageBoxHeader, msg.ToString(), icon);
            }
            catch (System.Exception ex)
            {
                // Any failure while building or showing the message is traced and not rethrown, so
                // callers get no sign that the view was not replaced.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
