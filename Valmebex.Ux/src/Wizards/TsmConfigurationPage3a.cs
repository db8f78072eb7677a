/*
 * Collects the backup-server node names for the SQL, Exchange, file-system, AlwaysOn, VE-backup
 * and VSS requestor clients on one wizard page. SetActiveAsync reads the product flags from
 * WizardForm.Context into fields, then RefreshPage asks a VssRequestorManager and a remote
 * PowerShell command for stored names and fills each empty text box from them or from a default
 * built from the machine name. Which boxes are enabled follows the same flags. Every text change
 * and Validating event reruns ValidateTextboxValues, which marks bad fields and switches the
 * wizard buttons. IsOkayToContinue validates once more and writes the accepted names back into the
 * Context for later pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using fm.PowerShellSupport;
using System.Management.Automation;
using Valmebex.Model;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Wizards
{
    public partial class TsmConfigurationPage3a : WizardPageBase
    {
        /// <summary>
        /// Copied from the Context on each SetActiveAsync; RefreshPage and validation only read
        /// these fields, so they hold the values from the last activation.
        /// </summary>
        string _clusterName = string.Empty;
        bool _configureSql;
        bool _configureExchange;
        bool _configureFs;
        bool _isSql2012orHigher;
        bool _isClustered;
        string _machineName = string.Empty;
        bool _tsmVeInstalled;
        bool _tsmVeLicenseInstalled;

        /// <summary>
        /// Each group is passed to ValidateDuplicateNodeName, so names must differ within a group;
        /// textBoxVssRequestor sits in both, while textBoxDpClient3 is in neither and is never
        /// duplicate-checked.
        /// </summary>
        List<TextBox> _excControlList = new List<TextBox>();
        List<TextBox> _sqlControlList = new List<TextBox>();

        public TsmConfigurationPage3a()
        {
            InitializeComponent();

            // The lists hold the designer-created controls, so they can only be filled after
            // InitializeComponent has run.
            _sqlControlList.Add(textBoxVssRequestor);
            _sqlControlList.Add(textBoxDpClient1);
            _sqlControlList.Add(textBoxDpClient1a);
            _sqlControlList.Add(textBoxDpClient1b);

            _excControlList.Add(textBoxVssRequestor);
            _excControlList.Add(textBoxDpClient2);
            _excControlList.Add(textBoxDpClient4);
        }

        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            // Convert.ToBoolean on a string gives false for null and parses "True"/"False"
            // case-insensitively; any other text throws FormatException before RefreshPage runs.
            _configureSql = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
            _configureExchange = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
            _configureFs = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);
            _isSql2012orHigher = Convert.ToBoolean(WizardForm.Context["isSql2012orHigher"]);
            _isClustered = Convert.ToBoolean(WizardForm.Context["isClustered"]);
            _machineName = WizardForm.Context["machineName"];
            _clusterName = WizardForm.Context["clusterName"];
            _tsmVeLicenseInstalled = Convert.ToBoolean(WizardForm.Context["tsmVeLicenseInstalled"]);
            _tsmVeInstalled = Convert.ToBoolean(WizardForm.Context["tsmVeInstalled"]);

            // set-label text that might be overwritten below
            var temp = labelVssRequestorName.Text;
            // RefreshPage sets this label to FmString.VSSRequestor; restoring temp afterwards
            // means the text in place before the call is what stays visible.
            await RefreshPage();

            //// prevent overwrite caused by Designer
            labelVssRequestorName.Text = temp;
        }

        /// <summary>
        /// Returns false and leaves result and the Context untouched when validation fails, so the
        /// wizard keeps the user on this page.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool isValid = true;

            // Runs the full validation again instead of trusting the last TextChanged result,
            // since the field values or flags may have changed since.
            isValid = ParametersAreValid();

            if (isValid)
            {
                // Written on every pass, even when the VSS box is disabled by
                // checkBoxDoNotConfigureSqlVss.
                WizardForm.Context["nodeNameVss"] = textBoxVssRequestor.Text;

                if(_configureSql || _configureExchange)
                {
                    // Stored even when the box is empty; RefreshPage reads this key back as a
                    // fallback on a later visit.
                    WizardForm.Context["nodeNameVeBackup"] = textBoxDpClient1b.Text;
                }

                if (_configureSql)
                {
                    WizardForm.Context["nodeNameSql"] = textBoxDpClient1.Text;
                    WizardForm.Context["nodeNameAlwaysOn"] = textBoxDpClient1a.Text;

                    if(!_isSql2012orHigher)
                    {
                        // AlwaysOn is not supported on SQL Server 2008 or earlier, so blank value
                        WizardForm.Context["nodeNameAlwaysOn"] = string.Empty;
                    }
                }

                if (_configureExchange)
                {
                    WizardForm.Context["nodeNameExc"] = textBoxDpClient2.Text;
                    WizardForm.Context["nodeNameCommon"] = textBoxDpClient4.Text;
                }

                if (_configureFs)
                {
                    WizardForm.Context["nodeNameFs"] = textBoxDpClient3.Text;
                }

                // Stored as the strings "True" or "False" because the Context holds string values,
                // matching how SetActiveAsync parses its own flags.
                if(checkBoxDoNotConfigureSqlVss.Checked)
                {
                    WizardForm.Context["doNotConfigureSqlVss"] = true.ToString();
                }
                else
                {
                    WizardForm.Context["doNotConfigureSqlVss"] = false.ToString();
                }

                result = DialogResult.OK;
            }

            return isValid;
        }

        /// <summary>
        /// Fills only empty text boxes, so names typed by the user survive the second run that
        /// happens when both Load and SetActiveAsync call it. Source order for each box: current
        /// text, then the name from PowerShell, then a Context value or a machine-name default.
        /// </summary>
        async private System.Threading.Tasks.Task RefreshPage()
        {
            // Fills the placeholder in the designer text with "TSM"; once the placeholder is gone
            // a later call leaves the text unchanged.
            this.labelTsmNodeNames.Text = String.Format(this.labelTsmNodeNames.Text, "TSM");

            string dpSqlNodeName = null;
            string dpExcNodeName = null;
            string dpFsNodeName = null;
            string vssNodeName = null;
            string excCommonNodeName = null;
            string alwaysOnNodeName = null;
            string veBackupNodeName = null;

            // The value "init" in DAGName is treated like an empty one, so only a real DAG name
            // enables the common node field below.
            bool isDagActive = false;
            if (_configureExchange 
                && !string.IsNullOrEmpty(WizardForm.Context["DAGName"]) 
                && string.Compare(WizardForm.Context["DAGName"], "init") != 0)
            {
                isDagActive = true;
            }

            try
            {
                var runner = new PoSh();

                List<ErrorRecord> errors = new List<ErrorRecord>();

                // Falls back to the local computer when the selected scope node does not map to a
                // computer.
                Valmebex.Model.IComputer computer = ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
                if (computer == null)
                {
                    computer = ComputerManager.GetLocalComputerIComputer();
                }
                
                var computerList = new List<string>();
                computerList.Add(computer.Name);

                VssRequestorManager vssRequestorManger = new VssRequestorManager(computer);
                await vssRequestorManger.RefreshAsync();

                // Errors from the requestor refresh and from PowerShell are gathered together and
                // only traced below; they never reach the user.
                if (vssRequestorManger.Errors != null)
                {
                    errors.AddRange(vssRequestorManger.Errors);
                }

                // show checkbox to enable/disable VSS for SQL-only DP when SQL LicenseFile exists
                string hasSqlLicenseFile1 = WizardForm.Context["HasSqlLicenseFile"];
                bool hasSqlLicenseFile2 = true;
                // string.Compare here is case-sensitive, so only the exact text "True" in
                // HasSqlLicenseFile shows the checkbox; nothing on this page hides it again.
                if (string.Compare(hasSqlLicenseFile1, hasSqlLicenseFile2.ToString()) == 0)
                {
                    this.checkBoxDoNotConfigureSqlVss.Visible = true;
                }

                // disable checkbox to prevent choosing incorrect configuration
                if (vssRequestorManger.IsInstalled
                   && vssRequestorManger.ServerType == DpCommon.TsmServerType.Physical
                   && _configureSql
                   && !_configureFs
                   && !_configureExchange)
                {
                    this.checkBoxDoNotConfigureSqlVss.Enabled = false;
                }

                var functionString = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiTsmNodeNameInformation");

                // The command runs against the single chosen computer with its credential; Item1
                // carries the output objects and Item2 the error records.
                var results = await runner.GetPowerShellResultsAsync(false, false, false, true, functionString, computerList, computer.Credential);

                var resultErrors = results.Item2;
                if (resultErrors.Count > 0)
                {
                    errors.AddRange(resultErrors);
                }

                foreach (var error in errors)
                {
                    Tm.TraceInformation(Tm.TraceFm, "async error: {0}",
                        error.ErrorDetails == null ? "" : error.ErrorDetails.Message);
                }

                // Only the first returned object is used; if none comes back every stored name
                // stays null and the defaults below apply.
                var objList = runner.GetBaseObjectList<TsmNodeNameInformation>(results.Item1);

                if (objList.Count > 0)
                {
                    TsmNodeNameInformation tsmNodeNameInformation = objList[0];

                    dpSqlNodeName = tsmNodeNameInformation.DpSqlNodeName;
                    dpExcNodeName = tsmNodeNameInformation.DpExcNodeName;
                    excCommonNodeName = tsmNodeNameInformation.DpExcCommonNode;
                    dpFsNodeName = tsmNodeNameInformation.DpFsNodeName;
                    vssNodeName = tsmNodeNameInformation.VssNodeName;
                    alwaysOnNodeName = tsmNodeNameInformation.AlwaysOnNodeName;
                    veBackupNodeName = tsmNodeNameInformation.VeBackupNodeName;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            this.labelVssRequestorName.Text = FmString.VSSRequestor;

            if (String.IsNullOrEmpty(this.textBoxVssRequestor.Text))
            {
                if (String.IsNullOrEmpty(vssNodeName))
                {
                    // Example: a machine name of "host1" with no stored VSS name gives "HOST1".
                    this.textBoxVssRequestor.Text = this._machineName.ToUpper();
                }
                else
                {
                    this.textBoxVssRequestor.Text = vssNodeName;
                }
            }

            this.labelDpClient1.Enabled = _configureSql;
            this.textBoxDpClient1.Enabled = _configureSql;

            // The AlwaysOn field is usable only for SQL Server 2012 or later on a cluster,
            // matching the check in ValidateTextboxValues.
            this.labelDpClient1a.Enabled = _configureSql && _isSql2012orHigher && _isClustered;
            this.textBoxDpClient1a.Enabled = _configureSql && _isSql2012orHigher && _isClustered;

            this.labelDpClient1b.Enabled = (_configureSql || _configureExchange) && _tsmVeInstalled && _tsmVeLicenseInstalled;
            this.textBoxDpClient1b.Enabled = (_configureSql || _configureExchange) && _tsmVeInstalled && _tsmVeLicenseInstalled;

            // configured VSS to shadown SQL-only environment does not exist
            bool isSqlOnly = _configureSql && !_configureExchange && !_configureFs;

            // Same rule as checkBoxDoNotConfigureSqlVss_CheckedChanged, applied here so a checkbox
            // already ticked on a return visit still disables the VSS and VE-backup fields.
            if (checkBoxDoNotConfigureSqlVss.Checked && isSqlOnly)
            {
                labelVssRequestorName.Enabled = false;
                textBoxVssRequestor.Enabled = false;

                this.labelDpClient1b.Enabled = false;
                this.textBoxDpClient1b.Enabled = false;
            }

            this.labelDpClient2.Enabled = _configureExchange;
            this.textBoxDpClient2.Enabled = _configureExchange;

            this.labelDpClient4.Enabled = _configureExchange && isDagActive;
            this.textBoxDpClient4.Enabled = _configureExchange && isDagActive;

            this.labelDpClient3.Enabled = _configureFs;
            this.textBoxDpClient3.Enabled = _configureFs;

            this.labelDpClient1.Text = FmString.DataProtectionSql;
            this.labelDpClient1a.Text = FmString.AlwaysOnNode;
            this.labelDpClient1b.Text = FmString.VeBackupNode;

            this.labelDpClient2.Text = FmString.DataProtectionExchange;
            this.labelDpClient3.Text = FmString.FileSystemAndCustomConfiguration;
            this.labelDpClient4.Text = FmString.DAGNode;

            // Fallback chain for the VE-backup name: stored PowerShell value, then the Context
            // entry nodeNameVeBackup unless it is the "init" value, otherwise left empty.
            if(_configureSql || _configureExchange)
            {
                if (string.IsNullOrWhiteSpace(textBoxDpClient1b.Text))
                {
                    if (string.IsNullOrWhiteSpace(veBackupNodeName))
                    {
                        if (string.Compare(WizardForm.Context["nodeNameVeBackup"], "init") == 0)
                        {
                            this.textBoxDpClient1b.Text = string.Empty;
                        }
                        else
                        {
                            this.textBoxDpClient1b.Text = WizardForm.Context["nodeNameVeBackup"];
                        }
                    }
                    else
                    {
                        this.textBoxDpClient1b.Text = veBackupNodeName;
                    }
                }
            }

            if (_configureSql)
            {
                if (String.IsNullOrEmpty(this.textBoxDpClient1.Text))
                {
                    if (String.IsNullOrEmpty(dpSqlNodeName))
                    {
                        // Example: machine name "host1" gives the default SQL node "HOST1_SQL";
                        // Exchange and file-system defaults below use "_EXC" and "_FS" the same
                        // way.
                        this.textBoxDpClient1.Text = this._machineName.ToUpper() + "_SQL";
                    }
                    else
                    {
                        this.textBoxDpClient1.Text = dpSqlNodeName;
                    }
                }

                if (string.IsNullOrWhiteSpace(textBoxDpClient1a.Text))
                {
                    if(string.IsNullOrWhiteSpace(alwaysOnNodeName))
                    {
                        // On a cluster with no stored AlwaysOn name, the cluster name is tried
                        // before the Context value.
                        string name = _isClustered ? _clusterName : string.Empty;
                        alwaysOnNodeName = name;
                    }

                    if (string.IsNullOrWhiteSpace(alwaysOnNodeName))
                    {
                        if (string.Compare(WizardForm.Context["nodeNameAlwaysOn"], "init") == 0)
                        {
                            this.textBoxDpClient1a.Text = string.Empty;
                        }
                        else
                        {
                            this.textBoxDpClient1a.Text = WizardForm.Context["nodeNameAlwaysOn"];
                        }
                    }
                    else
                    {
                        this.textBoxDpClient1a.Text = alwaysOnNodeName;
                    }
                }
            }

            if (_configureExchange)
            {
                if (String.IsNullOrEmpty(this.textBoxDpClient2.Text))
                {
                    if (string.IsNullOrEmpty(dpExcNodeName))
                    {
                        this.textBoxDpClient2.Text = this._machineName.ToUpper() + "_EXC";
                    }
                    else
                    {
                        this.textBoxDpClient2.Text = dpExcNodeName;
                    }
                }

                // The common node name falls back to the DAG name from the Context, or to empty
                // when that holds "init".
                if (String.IsNullOrEmpty(this.textBoxDpClient4.Text))
                {
                    if (string.IsNullOrEmpty(excCommonNodeName))
                    {
                        if (string.Compare(WizardForm.Context["DAGName"], "init") == 0)
                        {
                            this.textBoxDpClient4.Text = "";
                        }
                        else
                        {
                            this.textBoxDpClient4.Text = WizardForm.Context["DAGName"];
                        }
                    }
                    else
                    {
                        this.textBoxDpClient4.Text = excCommonNodeName;
                    }
                }
            }

            if (_configureFs)
            {
                if (String.IsNullOrEmpty(this.textBoxDpClient3.Text))
                {
                    if (string.IsNullOrEmpty(dpFsNodeName))
                    {
                        this.textBoxDpClient3.Text = this._machineName.ToUpper() + "_FS";
                    }
                    else
                    {
                        this.textBoxDpClient3.Text = dpFsNodeName;
                    }
                }
            }
        }

        /// <summary>
        /// Runs RefreshPage when the control loads; SetActiveAsync runs it again, which is harmless
        /// because filled boxes are kept.
        /// </summary>
        private async void ConfigPage2_Load(object sender, EventArgs e)
        {
            await RefreshPage();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
        }

        bool ParametersAreValid()
        {
            bool valid = ValidateTextboxValues();
            return valid;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            ValidateTextboxValues();
        }

        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            ValidateTextboxValues();
        }
        
        /// <summary>
        /// Clears every error mark first, then checks fields in a fixed order and stops at the
        /// first failure, because each later check runs only while isValid is true. Every name
        /// check passes the same argument 64.
        /// </summary>
        bool ValidateTextboxValues()
        {
            bool isValid = true;

            try
            {
                ErrorHandler errorHandler = new ErrorHandler();

                errorProvider1.SetError(textBoxVssRequestor, string.Empty);
                errorProvider1.SetError(textBoxDpClient1, string.Empty);
                errorProvider1.SetError(textBoxDpClient1a, string.Empty);
                errorProvider1.SetError(textBoxDpClient1b, string.Empty);
                errorProvider1.SetError(textBoxDpClient2, string.Empty);
                errorProvider1.SetError(textBoxDpClient4, string.Empty);
                errorProvider1.SetError(textBoxDpClient3, string.Empty);

                // The VSS requestor name is always checked, whichever products are configured and
                // even when its box is disabled.
                isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxVssRequestor, 64);

                if (isValid)
                {
                    if (_configureSql || _configureExchange)
                    {
                        // A blank VE-backup name is allowed; only a non-blank one has to pass the
                        // naming check.
                        if (!string.IsNullOrEmpty(textBoxDpClient1b.Text) && !string.IsNullOrWhiteSpace(textBoxDpClient1b.Text))
                        {
                            isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient1b, 64);
                        }
                        else
                        {
                            errorProvider1.SetError(textBoxDpClient1b, "");
                        }
                    }
                }

                if(isValid && _configureSql)
                {
                    isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient1, 64);

                    // The AlwaysOn name is checked only under the same condition that enables its
                    // box in RefreshPage.
                    if (isValid && _isSql2012orHigher && _isClustered)
                    {
                        isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient1a, 64);
                    }

                    if (isValid)
                    {
                        // Runs after the single-field checks, so a name is first judged on its own
                        // and then compared against the other SQL group names.
                        isValid = errorHandler.ValidateDuplicateNodeName(errorProvider1, _sqlControlList);
                    }
                }

                if (isValid && _configureExchange)
                {
                    isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient2, 64);

                    // The DAG common node name is optional, like the VE-backup name.
                    if (isValid && !string.IsNullOrEmpty(textBoxDpClient4.Text) && !string.IsNullOrWhiteSpace(textBoxDpClient4.Text))
                    {
                        isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient4, 64);
                    }

                    if (isValid)
                    {
                        isValid = errorHandler.ValidateDuplicateNodeName(errorProvider1, _excControlList);
                    }
                }

                if (isValid && _configureFs)
                {
                    isValid = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxDpClient3, 64);
                }

                // Skips the button update when no WizardForm is set. MiddleNoNext and Middle are
                // the two button states this page switches between on a failed or passed check.
                if (WizardForm != null)
                {
                    if (!isValid)
                    {
                        WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddleNoNext);
                    }
                    else
                    {
                        WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Middle);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return isValid;
        }

        /// <summary>
        /// Unlike the matching block in RefreshPage, this handler also re-enables the fields when
        /// the box is cleared, restoring the VE-backup field to its product and license rule rather
        /// than simply enabling it.
        /// </summary>
        private void checkBoxDoNotConfigureSqlVss_CheckedChanged(object sender, EventArgs e)
        {
            bool isSqlOnly = _configureSql && !_configureExchange && !_configureFs;

            if (checkBoxDoNotConfigureSqlVss.Checked && isSqlOnly)
            {
                labelVssRequestorName.Enabled = false;
                textBoxVssRequestor.Enabled = false;

                this.labelDpClient1b.Enabled = false;
                this.textBoxDpClient1b.Enabled = false;
            }
            else
            {
                labelVssRequestorName.Enabled = true;
                textBoxVssRequestor.Enabled = true;

                this.labelDpClient1b.Enabled = (_configureSql || _configureExchange) && _tsmVeInstalled && _tsmVeLicenseInstalled;
                this.textBoxDpClient1b.Enabled = (_configureSql || _configureExchange) && _tsmVeInstalled && _tsmVeLicenseInstalled;
            }
        }
    }
}
