using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// Shows a web page node's address (or, without one, its help topic) as a link that opens it.
    /// </summary>
    public class WebPageControl : UserControl, IFormViewControl
    {
        private readonly LinkLabel _link = new LinkLabel { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(12) };

        public WebPageControl()
        {
            Controls.Add(_link);
            _link.LinkClicked += (sender, e) => Open();
        }

        public void Initialize(FormView view)
        {
            var node = (WebPageScopeNode)view.ScopeNode;
            _link.Text = node.Url ?? node.HelpTopic ?? node.DisplayName;
        }

        private void Open()
        {
            try
            {
                Process.Start(_link.Text);
            }
            catch (System.Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
