using Microsoft.ManagementConsole;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Views;

namespace Valmebex.Ux
{
    /// <summary>
    /// A node for one web page (a favorite link, online support); its view shows the page's
    /// address and opens it in the web browser.
    /// </summary>
    [NodeType("{3C5B1E52-7F0B-4C2A-9D0E-5B1C6A2F8E31}", Description = "Web Page")]
    public class WebPageScopeNode : FmScopeNode
    {
        public WebPageScopeNode(string name, string url)
            : base(true)
        {
            Name = name;
            Url = url;

            ViewDescriptions.Clear();
            ViewDescriptions.Add(new FormViewDescription { DisplayName = name, ViewType = typeof(FmFormView), ControlType = typeof(WebPageControl) });
            ViewDescriptions.DefaultIndex = 0;
        }

        public string Name { get; private set; }

        public string Url { get; private set; }
    }
}
