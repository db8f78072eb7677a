/*
 * Builds and opens the TSM configuration wizard for one computer on a single WizardFormBase. The
 * constructor only records the computer scope node, and RefreshAsync must then run. RefreshAsync
 * resolves that node to a computer, fetches the brand name for the window title, and seeds the
 * shared Context with a starting value for every key listed. It then registers eight pages through
 * AddPage. AddPage makes the first registered page the only visible one and the starting page, and
 * each page names its successor by key, so the pages form one loop that returns from page5 to
 * page1.
 */
using Valmebex.Resources.Messages;
using Valmebex.Ux.Wizards;
using Valmebex.Ux.Parts.Wizards.LocalConfiguration;

using Dp.Client;


namespace Valmebex.Ux.Parts.Wizards
{
    /// <summary>
    /// Entry point of the TSM configuration wizard: the local configuration pages with the TSM
    /// node name, server and VM server pages added, ending on the TSM completion page.
    /// </summary>
    class TsmConfigurationWizard
    {
        /// <summary>
        /// Form returns this same instance, so the caller sees the title and pages that
        /// RefreshAsync adds to it later.
        /// </summary>
        private WizardFormBase _wizardForm =
            new WizardFormBase(WizardFormBase.WizardType.Tsm);

        public TsmConfigurationWizard(Valmebex.Ux.BaseClasses.FmScopeNode computerScopeNode)
        {
            // Only stored here; RefreshAsync reads it back to find the computer and its brand
            // name.
            _wizardForm.MyComputerScopeNode = computerScopeNode;
        }

        public WizardFormBase Form
        {
            get { return _wizardForm; }
        }

        /// <summary>
        /// computerName only feeds the window title; the computer object is found from the stored
        /// scope node, not from this name.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshAsync(string computerName)
        {
            Valmebex.Model.IComputer computer =
                Root.ScopeNodeManager.GetIComputer(_wizardForm.MyComputerScopeNode);
            var oemLayer = new OemLayer(computer);
            // The brand name is read only after this refresh has completed, so the title uses the
            // fetched value.
            await oemLayer.RefreshAsync();

            _wizardForm.Text = oemLayer.BrandName + " - " +
                FmString.TsmConfigurationWizardWindowTitle + " - " + computerName;

            // Settings the pages read before any page sets them.
            _wizardForm.Context.Add("wizardType", "tsm");
            // false.ToString() gives the text "False", so every value put into Context here is a
            // string, the boolean ones included.
            _wizardForm.Context.Add("isClustered", false.ToString());
            _wizardForm.Context.Add("clusterName", "init");
            _wizardForm.Context.Add("configureDpSql", "init");
            _wizardForm.Context.Add("configureDpExchange", "init");
            _wizardForm.Context.Add("configureDpFs", false.ToString());
            _wizardForm.Context.Add("doNotConfigureSqlVss", false.ToString());
            _wizardForm.Context.Add("isSql2012orHigher", false.ToString());
            _wizardForm.Context.Add("HasSqlLicenseFile", false.ToString());
            _wizardForm.Context.Add("tsmVeInstalled", false.ToString());
            _wizardForm.Context.Add("tsmVeLicenseInstalled", false.ToString());
            // Keys such as platform, DAGName and machineName start as "init", and the path, node
            // name and credential keys start as empty strings, so a page reading a key before
            // another page writes it finds a value.
            _wizardForm.Context.Add("platform", "init");
            _wizardForm.Context.Add("DAGName", "init");
            _wizardForm.Context.Add("copyDpSqlLicPath", string.Empty);
            _wizardForm.Context.Add("copyDpExcLicPath", string.Empty);
            _wizardForm.Context.Add("vssAltStagingDir", string.Empty);
            _wizardForm.Context.Add("machineName", "init");
            _wizardForm.Context.Add("nodeNameAlwaysOn", string.Empty);
            _wizardForm.Context.Add("nodeNameVeBackup", string.Empty);
            _wizardForm.Context.Add("vmcHost", string.Empty);
            _wizardForm.Context.Add("vmcUser", string.Empty);
            _wizardForm.Context.Add("vmcPassword", string.Empty);
            _wizardForm.Context.Add("tsmMacro", string.Empty);
            _wizardForm.Context.Add("tsmMacroFilename", string.Empty);
            _wizardForm.Context.Add("executeMacros", false.ToString());

            // page1 -> page2 -> page3a -> page3b -> page3c -> page3d -> page4 -> page5 -> page1
            AddPage(new LocalConfigurationPage1(), "page1", FmString.TsmDataProtectionSelection, FmString.LocalCfgWizardP1Subtitle, FmString.DataProtectionSelection, "page2");
            AddPage(new LocalConfigurationPage2(), "page2", FmString.RequirementsCheck, FmString.EnsuresThatTheEnvironmentSupportsRequirements, FmString.RequirementsCheck, "page3a");
            AddPage(new TsmConfigurationPage3a(), "page3a", FmString.TsmNodeNames, FmString.DetermineTheTSMNodeNamesToUse, FmString.ConfigurationSettings, "page3b");
            AddPage(new TsmConfigurationPage3b(), "page3b", FmString.TsmServerSettings, FmString.DeterminesTheTSMServerSettingsToUse, FmString.ConfigurationSettings, "page3c");
            AddPage(new TsmConfigurationPage3c(), "page3c", FmString.TSMVM, FmString.TsmInformation, FmString.ConfigurationSettings, "page3d");
            // Registered under the key page3d although the class is LocalConfigurationPage5;
            // navigation goes by the key given here, which AddPage also sets as the page Name.
            AddPage(new LocalConfigurationPage5(), "page3d", FmString.CustomConfiguration, FmString.HelpsToConfigureVssRequestorServices, FmString.ConfigurationSettings, "page4");
            // Likewise the key page4 holds a LocalConfigurationPage3, and it is this key that
            // page3d names as its next page.
            AddPage(new LocalConfigurationPage3(), "page4", FmString.TSMConfiguration, FmString.TsmConfigurationDescription, FmString.Configuration, "page5");
            // page5 points back to page1, closing the loop of pages.
            AddPage(new TsmConfigurationPage5(), "page5", FmString.Completion, FmString.ProvidesStatusInformation, FmString.Completion, "page1");

            // _firstPage is page1 here because AddPage records the first page it is given;
            // reordering the AddPage calls changes both the start page and which page is visible.
            _wizardForm.CurrentPage = _firstPage;
            _wizardForm.UpdateLabels();

            await _wizardForm.ShowPageAsync("page1");
        }

        /// <summary>
        /// Null until the first AddPage call; once set, every later page is created hidden.
        /// </summary>
        private WizardPageBase _firstPage;

        private void AddPage(WizardPageBase page, string name, string title, string description, string step, string nextPage)
        {
            page.Name = name;
            // Only the first page added starts visible; this test runs before _firstPage is
            // assigned below, so swapping the two steps would hide the first page as well.
            page.Visible = (_firstPage == null);
            page.Title = title;
            page.Description = description;
            page.Step = step;
            page.WizardForm = _wizardForm;
            page.NextPage = nextPage;
            if (_firstPage == null)
            {
                _firstPage = page;
            }
            // Registered under the same name it was given as Name, keeping the page key and the
            // page Name equal.
            _wizardForm.AddPage(name, page);
        }
    }
}
