using Microsoft.ManagementConsole;
using Valmebex.Ux.BaseClasses;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The view of System Information: its control lists the queries again whenever the node
    /// asks for a refresh.
    /// </summary>
    public class SystemInformationFormView : FmFormView
    {
        private SystemInformationControl _control;

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            _control = (SystemInformationControl)Control;
            ((SystemInformationScopeNode)ScopeNode).Updated += OnScopeNodeChange;
        }

        protected override void OnShutdown(SyncStatus status)
        {
            ((SystemInformationScopeNode)ScopeNode).Updated -= OnScopeNodeChange;
        }

        private void OnScopeNodeChange(object sender, SystemInformationScopeNode.UpdateEventArgs e)
        {
            if (e.Message == "refresh")
                _control.RefreshData();
        }
    }
}
