/*
 * Builds and shows a two-page Exchange mailbox restore configuration wizard for one computer. The
 * constructor stores the computer's scope node on the shared WizardFormBase. RefreshAsync must
 * then run: it resolves that node to a computer and loads its OEM branding for the window title.
 * It also seeds the form's Context with initial values and creates both pages, which share the
 * form and refer to each other by their registered names. Finally it makes the first page current
 * and shows it.
 */
using System;

using System.Threading.Tasks;

using System.Windows.Forms;

using Dp.Client;

using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Compression;
using Valmebex.Mapi;
using Valmebex.Model;
using Valmebex.Ux.BaseClasses;
using Valmebex.Resources.Messages;
using Capability.Contracts.Exchange;
using System.ServiceProcess;
using System.Management.Automation;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Parts.Wizards
{
    class ExchangeMRConfigurationWizard
    {
        public WizardFormBase Form
        {
            get
            {
                return _wizardForm;
            }
        }

        /// <summary>
        /// Created once per wizard and handed to both pages through their WizardForm property.
        /// </summary>
        private WizardFormBase _wizardForm = new WizardFormBase(WizardFormBase.WizardType.ExchangeMR);

        private ExchangeMRConfigurationPage2 _page1;
        private ExchangeMRConfigurationPage4 _page2;

        public ExchangeMRConfigurationWizard(FmScopeNode computerScopeNode)
        {
            _wizardForm.MyComputerScopeNode = computerScopeNode;
        }

        public async System.Threading.Tasks.Task RefreshAsync(string computerName)
        {
            // The computer comes from the stored scope node, not from computerName, which only
            // feeds the title.
            var computer = Root.ScopeNodeManager.GetIComputer(_wizardForm.MyComputerScopeNode);

            var oemLayer = new OemLayer(computer);
            // Awaited before the title is built, so BrandName is read after the refresh completes.
            await oemLayer.RefreshAsync();

            _wizardForm.Text = oemLayer.BrandName + " - Exchange Mailbox Restore Configuration Wizard - " + computerName;

            _wizardForm.Context.Add("wizardType", "exchangeMR");
            _wizardForm.Context.Add("configureDpExchange", "init");
            _wizardForm.Context.Add("platform", "init");
            _wizardForm.Context.Add("copyDpExcLicPath", String.Empty);

            // Each NextPage string must match a name passed to AddPage below, because pages are
            // linked by those names.
            _page1 = new ExchangeMRConfigurationPage2()
            {
                Name = "page1",
                Visible = true,
                Title = FmString.RequirementsCheck,
                Description = FmString.EnsuresThatTheEnvironmentSupportsRequirements,
                Step = FmString.RequirementsCheck,
                WizardForm = _wizardForm,
                NextPage = "page2"
            };

            _page2 = new ExchangeMRConfigurationPage4()
            {
                Name = "page2",
                Visible = false,
                Title = FmString.ExchangeMRConfiguration,
                Description = String.Format(FmString.ExchangeMRConfigurationDescription, "Taltavel Storage FlashCopy Manager"),
                Step = FmString.ExchangeMRConfiguration,
                WizardForm = _wizardForm,
                NextPage = "page1"
            };

            _wizardForm.AddPage("page1", _page1);
            _wizardForm.AddPage("page2", _page2);
            _wizardForm.CurrentPage = _page1;
            _wizardForm.UpdateLabels();
            
            await _wizardForm.ShowPageAsync("page1");
        }
    }
}
