/*
 * Wizard page that collects a VM server host, user and password. On activation it reads flags and
 * saved values from the shared WizardForm.Context. Only when both the Exchange flag and the
 * license flag are set does it query the selected computer, or the local one, through PowerShell
 * for a stored host and user, and use them to fill empty boxes; otherwise the group box is
 * disabled. On continue it validates the fields and writes the three values back into the context.
 */
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Root;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Page in the Managed TSM wizard.
    /// It gathers the VM server host, user and password.
    /// </summary>
    public partial class TsmConfigurationPage3c : WizardPageBase
    {
        private bool _configureSql;
        private bool _configureExchange;
        private bool _configureFs;
        private bool _tsmVeInstalled;
        private bool _tsmVeLicenseInstalled;

        /// <summary>
        /// These fields are replaced from the context on every activation and may then be replaced
        /// by PowerShell results; they only reach the text boxes when a box is empty.
        /// </summary>
        private string _vmcHost = String.Empty;
        private string _vmcUser = String.Empty;
        private string _vmcPassword = String.Empty;

        public TsmConfigurationPage3c()
        {
            InitializeComponent();
        }

        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            // Convert.ToBoolean on a string gives false for null, parses "True" or "False"
            // case-insensitively, and throws FormatException for any other text.
            _configureSql = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
            _configureExchange = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
            _configureFs = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);
            _tsmVeLicenseInstalled = Convert.ToBoolean(WizardForm.Context["tsmVeLicenseInstalled"]);
            _tsmVeInstalled = Convert.ToBoolean(WizardForm.Context["tsmVeInstalled"]);

            _vmcHost = WizardForm.Context["vmcHost"];
            _vmcUser = WizardForm.Context["vmcUser"];
            _vmcPassword = WizardForm.Context["vmcPassword"];

            // The else branch only disables the group box; the if branch does not re-enable it.
            if (_configureExchange && _tsmVeLicenseInstalled)
            {
                await RefreshPage();
            }
            else
                groupBoxVmServer.Enabled = false;
        }

        public override bool IsOkayToContinue(ref System.Windows.Forms.DialogResult result)
        {
            bool thisResult = ParametersAreValid();

            // When validation fails, result is left as it was and false is returned, so the page
            // stays open with the error marks shown.
            if (thisResult == true)
            {
                WizardForm.Context["vmcHost"] = textBoxVmHost.Text;
                WizardForm.Context["vmcUser"] = textBoxVmUser.Text;
                WizardForm.Context["vmcPassword"] = maskedTextBoxVmPassword.Text;

                result = System.Windows.Forms.DialogResult.OK;
            }

            return thisResult;
        }

        private async System.Threading.Tasks.Task RefreshPage()
        {
            PoSh posh = new PoSh();
            List<ErrorRecord> errors = new List<ErrorRecord>();
            // If the scope node yields no computer, the query runs against the local machine.
            IComputer iComputer = ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);

            if (iComputer == null)
                iComputer = ComputerManager.GetLocalComputerIComputer();

            List<string> computerNames = new List<string>();
            computerNames.Add(iComputer.Name);
            string psCommand = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiVeVmcHost");

            try
            {
                // Item1 holds the output objects and Item2 the error records; the user query runs
                // only when the host query reported no errors. An empty output list throws at the
                // index, which the catch below traces, leaving the earlier value in place.
                var result = await posh.GetPowerShellResultsAsync(false, false, false, true, psCommand, computerNames, iComputer.Credential);

                List<ErrorRecord> psErrors = result.Item2;

                if (psErrors.Count > 0)
                {
                    errors.AddRange(psErrors);
                }
                else
                {
                    _vmcHost = result.Item1[0].ToString();

                    psCommand = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiVeVmcUser");

                    result = await posh.GetPowerShellResultsAsync(false, false, false, true, psCommand, computerNames, iComputer.Credential);

                    psErrors = result.Item2;

                    if (psErrors.Count > 0)
                    {
                        errors.AddRange(psErrors);
                    }
                    else
                    {
                        _vmcUser = result.Item1[0].ToString();
                    }
                }

                foreach (ErrorRecord er in errors)
                {
                    Tm.TraceInformation(Tm.TraceFm, "async error: {0}", er.ErrorDetails == null ? "" : er.ErrorDetails.Message);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Only empty boxes are filled, so text already in a box is kept; if the queries
            // failed, the values read from the context are used instead.
            if (String.IsNullOrEmpty(textBoxVmHost.Text))
                textBoxVmHost.Text = _vmcHost;

            if (String.IsNullOrEmpty(textBoxVmUser.Text))
                textBoxVmUser.Text = _vmcUser;
        }

        private bool ParametersAreValid()
        {
            bool thisResult = true;
            errorProvider1.Clear();

            // Host and user are required only when a password is given; with an empty password
            // every combination passes, e.g. a host with no user.
            if (String.IsNullOrEmpty(maskedTextBoxVmPassword.Text) == false)
            {
                if (String.IsNullOrEmpty(textBoxVmHost.Text))
                {
                    errorProvider1.SetError(textBoxVmHost, FmString.FillInThisField);
                    thisResult = false;
                }
                if (String.IsNullOrEmpty(textBoxVmUser.Text))
                {
                    errorProvider1.SetError(textBoxVmUser, FmString.FillInThisField);
                    thisResult = false;
                }
            }

            return thisResult;
        }

        /// <summary>
        /// Only calls Tm.TrackUx; nothing on the page is changed.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
        }
    }
}
