/*
 * Builds the configuration branch of a Management Console scope tree. The constructor creates two
 * child scope nodes, a wizards node and a files node for configuration traces and logs, and adds
 * them under this node in that order. Both steps sit between trace enter and return calls.
 */
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Microsoft.ManagementConsole;
using Dp.Client;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    [NodeType(
         "{CC4F9E6F-E925-4260-BF63-63CFF9185C14}",
         Description = "Main Configuration")]
    public class ConfigurationMainScopeNode : Valmebex.Ux.BaseClasses.FmScopeNode
    {
        /// <summary>
        /// Keeps a reference to the files child so it stays reachable after it is added to
        /// Children.
        /// </summary>
        private TracesAndLogsScopeNode tracesAndLogsNode = null;

        public ConfigurationMainScopeNode(bool onWindowsClient)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Wizards
            ConfigurationScopeNode wizardNode = new ConfigurationScopeNode()
            {
                DisplayName = FmString.Wizards,
                ImageIndex = (int)ImageLib.Wizard,
                SelectedImageIndex = (int)ImageLib.Wizard,
                HelpTopic = string.Format(@"{0}::/{1}", FmHelp.GetHelpFilename(), FmHelp.GetHelpFilePage(FmHelp.HelpPage.configurationParent))
            };

            this.Children.Add(wizardNode);

            // Logs and Traces / Files
            this.tracesAndLogsNode = new TracesAndLogsScopeNode(false)
            {
                TracesAndLogsNodeType = "configuration",
                DisplayName = FmString.Files,
                ImageIndex = (int)ImageLib.Wizard,
                SelectedImageIndex = (int)ImageLib.Wizard,
                EnabledStandardVerbs = StandardVerbs.Refresh,
                HelpTopic = string.Format(@"{0}::/{1}", FmHelp.GetHelpFilename(), FmHelp.GetHelpFilePage(FmHelp.HelpPage.configFiles))
            };

            this.Children.Add(this.tracesAndLogsNode);

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
