/*
 * Maps an action key to one of three dialogs opened for a scope node: a VSS diagnostics wizard, a
 * support-file gatherer, or a script editor. Keys matching none of the constants fall through the
 * switch and do nothing.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Parts.SystemInformation.PropertySheet;
using Valmebex.Ux.Parts.Wizards;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Diagnostics
{
    public class CommonActions
    {
        /// <summary>
        /// These strings are the only keys the switch recognizes, so callers must pass them
        /// exactly.
        /// </summary>
        public const string vssDiagnosticsWizard = "VssDiagnosticsWizard";
        public const string emailSupportFiles = "EmailSupportFiles";
        public const string newScript = "NewScript";

        public async Task HandleDiagnosticWizards(FmScopeNode sn, string actionKey)
        {
            switch (actionKey)
            {
                case vssDiagnosticsWizard:
                    var dw = new VssDiagnosticsWizard(sn);
                    // The wizard is refreshed before its form is shown.
                    await dw.RefreshAsync();
                    var dr = sn.SnapIn.Console.ShowDialog(dw.Form);
                    break;
                case emailSupportFiles:
                    var e = new EmailSupportFiles();
                    e.GatherAndDisplay(sn);
                    break;
                case newScript:
                    // A new script starts with no selected item and no context menu, bound to the
                    // node's computer.
                    var editor = new FormSystemInformationCmdEditor { MyIComputer = ScopeNodeManager.GetIComputer(sn), SelectedItem = null, EnableContextMenuStrip = false };
                    sn.SnapIn.Console.ShowDialog(editor);
                    break;
            }
        }
    }
}
