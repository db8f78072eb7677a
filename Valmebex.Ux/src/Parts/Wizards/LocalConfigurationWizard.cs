/*
 * Builds and opens the local configuration wizard on one WizardFormBase. The constructor stores
 * the computer's scope node on the form, and RefreshAsync must run afterwards because it resolves
 * the computer from that node. RefreshAsync first awaits the OemLayer refresh so the brand name is
 * ready for the window title. It then fills the form's shared Context with starting string values
 * and creates five pages, linked in sequence by their NextPage names. Finally it registers the
 * pages, marks the first one as current, refreshes the labels and awaits showing "page1".
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;

using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Wizards;
using Valmebex.Ux.Parts.Wizards.LocalConfiguration;

using Dp.Client;


namespace Valmebex.Ux.Parts.Wizards
{
    /// <summary>
    /// This class is the entry point to set up the local configuration wizard.
    /// </summary>
    class LocalConfigurationWizard
    {
        private LocalConfigurationPage1 _page1;
        private LocalConfigurationPage2 _page2;
        /// <summary>
        /// The field names follow the order the pages run in, not their class numbers: _page3a
        /// holds a LocalConfigurationPage5 and _page3b holds a LocalConfigurationPage3.
        /// </summary>
        private LocalConfigurationPage5 _page3a;
        private LocalConfigurationPage3 _page3b;
        private LocalConfigurationPage4 _page4;

        /// <summary>
        /// Created when the field is initialized, so the constructor can set the scope node on it
        /// and each wizard instance owns exactly one form.
        /// </summary>
        private WizardFormBase _wizardForm =
            new WizardFormBase(WizardFormBase.WizardType.Local);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="computerScopeNode">The corresponding scope node
        /// of the computer.</param>
        public LocalConfigurationWizard(Valmebex.Ux.BaseClasses.FmScopeNode computerScopeNode)
        {
            // RefreshAsync reads this node back to look up the computer, so it has to be set
            // before that call.
            _wizardForm.MyComputerScopeNode = computerScopeNode;
        }

        /// <summary>
        /// Gets a reference to the GUI wizard form.
        /// </summary>
        public WizardFormBase Form
        {
            // Returns the same instance that RefreshAsync later fills with the context and pages.
            get { return _wizardForm; } 
        }

        /// <summary>
        /// Switches to the wizard.
        /// </summary>
        /// <param name="computerName">The computer name on which the wizard
        /// should run for the configuration.</param>
        public async System.Threading.Tasks.Task RefreshAsync(string computerName)
        {
            Valmebex.Model.IComputer computer =
                Root.ScopeNodeManager.GetIComputer(_wizardForm.MyComputerScopeNode);

            // Read some computer specific product name.
            var oemLayer = new OemLayer(computer);
            // Awaited before the title is built, because BrandName is read right after the refresh
            // finishes.
            await oemLayer.RefreshAsync();

            // The title joins three parts with " - ": the brand name, the localized window title
            // and the computer name passed in, giving for example "Brand - title - HOST1".
            _wizardForm.Text = oemLayer.BrandName + " - " +
                FmString.LocalConfigurationWizardWindowTitle + " - " + computerName;

            // Defines the wizard context and its variables.
            _wizardForm.Context.Add("wizardType", "local");
            // bool.ToString yields "False" with a capital F, so code that reads these entries must
            // compare against that casing.
            _wizardForm.Context.Add("isClustered", false.ToString());
            _wizardForm.Context.Add("clusterName", "init");
            _wizardForm.Context.Add("configureDpSql", "init");
            _wizardForm.Context.Add("isSql2012orHigher", false.ToString());
            _wizardForm.Context.Add("tsmVeInstalled", false.ToString());
            _wizardForm.Context.Add("tsmVeLicenseInstalled", false.ToString());
            _wizardForm.Context.Add("configureDpExchange", "init");
            _wizardForm.Context.Add("platform", "init");
            _wizardForm.Context.Add("DAGName", "init");
            _wizardForm.Context.Add("copyDpSqlLicPath", string.Empty);
            _wizardForm.Context.Add("copyDpExcLicPath", string.Empty);
            _wizardForm.Context.Add("vssAltStagingDir", string.Empty);
            // "init" stands for a value not known yet, while the license paths and staging
            // directory start as empty strings.
            _wizardForm.Context.Add("machineName", "init");

            // Initialize some wizard pages.
            _page1 = new LocalConfigurationPage1
            {
                Name = "page1",
                Visible = true,
                Title = FmString.LocalDataProtectionSelection,
                Description = FmString.LocalCfgWizardP1Subtitle,
                Step = FmString.DataProtectionSelection,
                WizardForm = _wizardForm,
                NextPage = "page2"
            };

            _page2 = new LocalConfigurationPage2()
            {
                Name = "page2",
                Visible = false,
                Title = FmString.RequirementsCheck,
                Description = FmString.EnsuresThatTheEnvironmentSupportsRequirements,
                Step = FmString.RequirementsCheck,
                WizardForm = _wizardForm,
                NextPage = "page3a"
            };

            // This is the third page shown even though its class is LocalConfigurationPage5; page2
            // names it as next and it hands on to "page3b".
            _page3a = new LocalConfigurationPage5()
            {
                Name = "page3a",
                Visible = false,
                Title = FmString.CustomConfiguration,
                Description = FmString.HelpsToConfigureVssRequestorServices,
                Step = FmString.ConfigurationSettings,
                WizardForm = _wizardForm,
                NextPage = "page3b"
            };

            _page3b = new LocalConfigurationPage3()
            {
                Name = "page3b",
                Visible = false,
                Title = FmString.LocalConfiguration,
                Description =
                    string.Format(FmString.ConfiguresFlashCopyManagerLocalComputer,
                        "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager"),
                Step = FmString.Configuration,
                WizardForm = _wizardForm,
                NextPage = "page4"
            };

            // NextPage points back to "page1", so the chain of names forms a loop rather than
            // ending at the last page.
            _page4 = new LocalConfigurationPage4()
            {
                Name = "page4",
                Visible = false,
                Title = FmString.Completion,
                Description = FmString.ProvidesStatusInformation,
                Step = FmString.Completion,
                WizardForm = _wizardForm,
                NextPage = "page1"
            };

            // Add the pages to the wizard page list.
            _wizardForm.AddPage("page1", _page1);
            // The key strings passed here match each page's Name and the NextPage values above, so
            // renaming a page means keeping all three in step.
            _wizardForm.AddPage("page2", _page2);
            _wizardForm.AddPage("page3a", _page3a);
            _wizardForm.AddPage("page3b", _page3b);
            _wizardForm.AddPage("page4", _page4);

            // Indicate the current page
            // (1st wizard page to display).
            _wizardForm.CurrentPage = _page1;

            // Enforce that Labels are updated.
            _wizardForm.UpdateLabels();

            // Display the 1st wizard page.
            await _wizardForm.ShowPageAsync("page1");
        }
    }
}
