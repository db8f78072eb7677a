/*
 * Defines a console scope node that shows a single system-information form view and offers actions
 * in the actions pane. The constructor chooses which actions to add based on the node's computer
 * details. Expanding the node and refreshing it both notify subscribers of the Updated event with
 * the message "refresh". Running an action routes on the action's tag: "NewScript" opens an editor
 * dialog and signals a refresh only on OK, and every other tag goes to the shared
 * diagnostic-wizard handler.
 */
namespace Valmebex.Ux
{
    using Valmebex.Ux.Diagnostics;
    using Valmebex.Ux.Parts.SystemInformation.PropertySheet;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Ux.Views;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Model;
    using Valmebex.Resources.Messages;
    using Microsoft.ManagementConsole;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Valmebex.Ux.BaseClasses;

    [NodeType("{4FBC175A-A584-4194-B142-986F64CACAFD}", Description = "Traces and Logs")]
    public class SystemInformationScopeNode : FmScopeNode
    {
        /// <summary>
        /// Multicast list behind Updated, null while nobody is subscribed, and replaced only while
        /// _updateLock is held.
        /// </summary>
        private UpdateDelegate _updateDelegate;
        private readonly object _updateLock = new object();

        public SystemInformationScopeNode()
            : base(true)
        {
            Tm.TraceEnter(Tm.TraceFm);

            IComputer icomputer = ScopeNodeManager.GetIComputer(this);
            // A null computer or null details skips the VSS action instead of throwing; it is
            // added only on a 2008-or-later, non-client system.
            if ((icomputer != null) && (icomputer.Details != null) && icomputer.Details.OnW2008Plus && (!icomputer.Details.OnWindowsClient))
            {
                this.ActionsPaneItems.Add(new SyncAction(FmString.VSSDiagnostics, FmString.TestVssOnYourSystem, 0x24, "VssDiagnosticsWizard"));
            }
            // The last argument is the tag that OnSyncAction matches to route the action.
            this.ActionsPaneItems.Add(new SyncAction(FmString.EmailSupportFiles, FmString.EmailSupportFilesDescription, 0x16, "EmailSupportFiles"));
            this.ActionsPaneItems.Add(new SyncAction(FmString.New, FmString.NewAction, 30, "NewScript"));
            FormViewDescription description = new FormViewDescription
            {
                DisplayName = FmString.SystemInformation,
                ViewType = typeof(SystemInformationFormView),
                ControlType = typeof(SystemInformationControl)
            };
            // Clearing first leaves this form view as the only view, so DefaultIndex 0 always
            // selects it.
            this.ViewDescriptions.Clear();
            this.ViewDescriptions.Add(description);
            this.ViewDescriptions.DefaultIndex = 0;
            Tm.TraceReturn(Tm.TraceFm);
        }

        protected override void OnExpand(AsyncStatus status)
        {
            Tm.TrackUx();
            Tm.TraceEnter(Tm.TraceFm);
            base.OnExpand(status);
            // Reuses the refresh path so subscribers also get "refresh" on first expand.
            this.OnRefresh(status);
            status.Complete(FmString.ProcessingComplete, true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            RaiseOnUpdate("refresh");
        }
        
        public event UpdateDelegate Updated
        {
            add
            {
                // Combine returns a new delegate, so the lock keeps two concurrent subscribes from
                // overwriting each other.
                lock(this._updateLock)
                {
                    this._updateDelegate = (UpdateDelegate) Delegate.Combine(this._updateDelegate, value);
                }
            }
            remove
            {
                lock (this._updateLock)
                {
                    this._updateDelegate = (UpdateDelegate) Delegate.Remove(this._updateDelegate, value);
                }
            }
        }

        private void RaiseOnUpdate(string message)
        {
            // Invokes a local copy outside the lock, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            UpdateDelegate updateDelegate = this._updateDelegate;
            if (updateDelegate != null)
            {
                UpdateEventArgs e = new UpdateEventArgs {
                    Message = message
                };
                updateDelegate(this, e);
            }
        }

        protected override async void OnSyncAction(SyncAction action, SyncStatus status)
        {
            ExtensibleComputerSnapIn snapin;
            Tm.TrackUx((string) action.Tag);
            base.OnSyncAction(action, status);
            string tag = (string) action.Tag;
            // Trimming and lowercasing make " NewScript" and "NEWSCRIPT" match too.
            if (tag.Trim().ToLower().Equals("newscript"))
            {
                IComputer computer = ScopeNodeManager.GetIComputer(this);
                // Opens the editor for the node's computer with no item selected.
                FormSystemInformationCmdEditor editor = new FormSystemInformationCmdEditor { 
                    MyIComputer = computer,
                    SelectedItem = null,
                    EnableContextMenuStrip = false
                };
                snapin = (ExtensibleComputerSnapIn) base.SnapIn;
                // Cancelling or closing the dialog returns without raising an update.
                if (snapin.Console.ShowDialog(editor) != DialogResult.OK)
                {
                    return;
                }
                this.RaiseOnUpdate("refresh");
            }
            else
            {
                // Both the support-files and VSS tags are passed through here unchanged.
                CommonActions actions = new CommonActions();
                // At the first incomplete await, control returns to the console and the rest runs
                // later.
                await actions.HandleDiagnosticWizards(this, (string) action.Tag);
            }
        }

        /// <summary>
        /// In the shown code, Message is always "refresh".
        /// </summary>
        public class UpdateEventArgs : EventArgs
        {
            public string Message { get; set; }
        }

        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);
    }
}
