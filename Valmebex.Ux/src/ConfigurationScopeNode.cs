using Microsoft.ManagementConsole;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Views;

namespace Valmebex.Ux
{
    /// <summary>
    /// The Wizards node: its view lists the configuration wizards and starts the chosen one.
    /// </summary>
    [NodeType("{E4A9C2D6-1F3B-4C7E-9A52-6B8D0E1F2C73}", Description = "Configuration Wizards")]
    public class ConfigurationScopeNode : FmScopeNode
    {
        public ConfigurationScopeNode()
            : base(true)
        {
            ViewDescriptions.Clear();
            ViewDescriptions.Add(new FormViewDescription { DisplayName = Resources.Messages.FmString.Wizards, ViewType = typeof(ConfigurationFormView), ControlType = typeof(ConfigurationControl) });
            ViewDescriptions.DefaultIndex = 0;
        }
    }
}
