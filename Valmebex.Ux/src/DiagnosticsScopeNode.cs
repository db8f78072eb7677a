using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Diagnostics;
using Valmebex.Ux.Parts.Root;
using Dp.Client;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    /// <summary>
    /// Scope node for Diagnostics. It builds its actions and child nodes when expanded, and the
    /// child set depends on whether the computer is local.
    /// </summary>
    [NodeType("{58FA76FE-F2A9-4f6b-A368-56BA2F397F2E}",
        Description = "Diagnostics")]
    public class DiagnosticsScopeNode : FmScopeNode
    {
        public DiagnosticsScopeNode():base() 
        {
        }

        /// <summary>
        /// Actions and children are added on each call, and nothing here clears them first.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Make the base call, this will allow the base to perform it's actions first
                base.OnExpand(status);

                // Now perform our node specific actions
                IComputer rootComputer = ScopeNodeManager.GetIComputer(this);

                // Since VSS Diagnostic now support single file backup, limit VSS Diagnostic  wizard to Windows 2008 and above for now.
                if (rootComputer != null && rootComputer.Details != null && rootComputer.Details.OnW2008Plus && !rootComputer.Details.OnWindowsClient)
                {
                    // Shown only when computer details are known, the OS is 2008 or later, and it
                    // is not a client OS. Missing details hide the VSS test.
                    ActionsPaneItems.Add(new SyncAction(FmString.VSSDiagnostics, FmString.TestVssOnYourSystem, 36, "VssDiagnosticsWizard"));
                }
                // E-mailing support files is offered for every computer.
                ActionsPaneItems.Add(new SyncAction(FmString.EmailSupportFiles, FmString.EmailSupportFilesDescription, 22, "EmailSupportFiles"));
                // The traces-and-logs node follows the computer's OS, and is built as for a client when details are unknown.
                bool onWindowsClient = rootComputer == null || rootComputer.Details == null || rootComputer.Details.OnWindowsClient;
                TracesAndLogsScopeNode tracesAndLogsScopeNode = new TracesAndLogsScopeNode(onWindowsClient)
                {
                    TracesAndLogsNodeType = "diagnostics",
                    DisplayName = FmString.TraceAndLogFiles,
                    ImageIndex = 33, SelectedImageIndex = 33,
                    EnabledStandardVerbs = StandardVerbs.Properties,
                    HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.traceLogFiles)
                };
                SystemInformationScopeNode systemInformationScopeNode = new SystemInformationScopeNode()
                {
                    DisplayName = FmString.SystemInformation,
                    ImageIndex = 33, SelectedImageIndex = 33,
                    EnabledStandardVerbs = StandardVerbs.Properties,
                    HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.systemInfo)
                };

                // Online Support link is only supported for a Local computer.  Don't telnet to other computers
                if (!IsLocalComputerNode)
                {
                    // A remote computer gets no online support link, only traces and system
                    // information.
                    Children.AddRange(new FmScopeNode[]
                                 {
                                     tracesAndLogsScopeNode, systemInformationScopeNode
                                 });
                }
                else
                {
                    // The web page node is created only for the local computer.
                    WebPageScopeNode ibmTaltavelSupport = new WebPageScopeNode(FmString.TaltavelSuppport,
                                                                             "http://support.example/products/online-help.html")
                    {
                        DisplayName = FmString.OnlineSupport,
                        ImageIndex = 34, SelectedImageIndex = 34,
                        EnabledStandardVerbs = StandardVerbs.Properties,
                        HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.onlineSupport)
                    };
                    Children.AddRange(new FmScopeNode[]
                                 {
                                     ibmTaltavelSupport, tracesAndLogsScopeNode, systemInformationScopeNode
                                 });
                }
            }
            catch (System.Exception ex)
            {
                // A failure part-way is traced, and any actions or children already added stay in
                // place.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Raised when an action is performed. 
        /// </summary>
        /// <param name="action">The value set in the Tag property of the action item</param>
        /// <param name="status">The status object.</param>
        protected async override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // All diagnostic actions go to the shared handler by their string tag. This method is
            // async void, so the console does not wait for it.
            Tm.TrackUx();
            base.OnSyncAction(action, status);
            CommonActions act = new CommonActions();
            await act.HandleDiagnosticWizards(this, (string)action.Tag);
        }
    }
}
