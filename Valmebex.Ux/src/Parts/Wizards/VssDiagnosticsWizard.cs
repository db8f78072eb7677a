/*
 * Builds the two-page VSS diagnostics wizard for one computer. The constructor only records the
 * computer scope node; RefreshAsync resolves it, sets the window title, seeds three Context keys,
 * creates both pages for the same computer and opens page1. page2 names page1 as its next page, so
 * the two pages form a loop.
 */
using System;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Parts.Wizards
{
    /// <summary>
    /// Builds the VSS diagnostics wizard on one WizardFormBase: page1 picks the volumes, page2 runs
    /// the snapshot tests on them. As in the other wizards, each page key equals the page's Name.
    /// </summary>
    class VssDiagnosticsWizard
    {
        private readonly WizardFormBase _wizardForm = new WizardFormBase(WizardFormBase.WizardType.VssDiagnostics);

        public WizardFormBase Form
        {
            get { return _wizardForm; }
        }

        public VssDiagnosticsWizard(FmScopeNode computerScopeNode)
        {
            _wizardForm.MyComputerScopeNode = computerScopeNode;
        }

        public async System.Threading.Tasks.Task RefreshAsync()
        {
            var computer = ScopeNodeManager.GetIComputer(_wizardForm.MyComputerScopeNode);
            var oemLayer = new Dp.Client.OemLayer(computer);
            await oemLayer.RefreshAsync();
            // When no computer is found for the scope node, the title falls back to the name of
            // the machine running the console.
            _wizardForm.Text = oemLayer.BrandName + " - " + Resources.Messages.FmString.VssDiagnosticsWizard + " - " + (computer == null ? Environment.MachineName : computer.Name);

            // PerformResyncTest starts as the text "No" and the volume list as an empty string.
            _wizardForm.Context.Add("platform", "init");
            _wizardForm.Context.Add("VssVolumesToTest", string.Empty);
            _wizardForm.Context.Add("PerformResyncTest", "No");

            // page1 is created visible and page2 hidden; both receive the same computer object.
            var page1 = new VssDiagnosticsPage1(computer)
            {
                Name = "page1",
                Visible = true,
                Title = Resources.Messages.FmString.VssDiagnosticsWizard,
                Description = Resources.Messages.FmString.DisplaysVolumesThatCanBeSelectedForVSSSnapshotTesting,
                Step = Resources.Messages.FmString.VSSSnapshotTests,
                WizardForm = _wizardForm,
                NextPage = "page2"
            };
            var page2 = new VssDiagnosticsPage2(computer)
            {
                Name = "page2",
                Visible = false,
                Title = Resources.Messages.FmString.SnapshotTests,
                Description = Resources.Messages.FmString.SnapshotTests,
                Step = Resources.Messages.FmString.Summary,
                WizardForm = _wizardForm,
                NextPage = "page1"
            };

            _wizardForm.AddPage("page1", page1);
            _wizardForm.AddPage("page2", page2);
            // CurrentPage and the page opened below both refer to page1.
            _wizardForm.CurrentPage = page1;
            _wizardForm.UpdateLabels();
            await _wizardForm.ShowPageAsync("page1");
        }
    }
}
