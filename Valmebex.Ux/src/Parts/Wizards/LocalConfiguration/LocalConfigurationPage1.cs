/*
 * Lets the user pick which of SQL Server, Exchange Server and the file system the wizard
 * configures. On its first activation the page asks the computer, asynchronously, what is
 * installed. It enables and checks the installed applications. The file system box is always
 * enabled, and it is checked only when neither server is installed. Every change to a box
 * re-evaluates Next, which stays enabled while at least one box is checked. On continue, the
 * choices go into the wizard context as "True"/"False" strings, which the following pages read
 * back with Convert.ToBoolean.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Parts.Wizards.LocalConfiguration
{
    /// <summary>
    /// Data protection selection: which of the installed applications (SQL Server, Exchange
    /// Server, file system) the wizard configures. Stores the choices as "True"/"False" in
    /// configureDpSql, configureDpExchange and configureDpFs.
    /// </summary>
    public class LocalConfigurationPage1 : WizardPageBase
    {
        private CheckBox checkBoxSql = new CheckBox();
        private CheckBox checkBoxExchange = new CheckBox();
        private CheckBox checkBoxFs = new CheckBox();
        /// <summary>
        /// Keeps the installation query to a single run per page instance, so returning to this
        /// page keeps the user's current choices.
        /// </summary>
        private bool _pageIsInitialized;

        public LocalConfigurationPage1()
        {
            checkBoxSql.Text = FmString.SQLServer;
            checkBoxExchange.Text = FmString.ExchangeServer;
            checkBoxFs.Text = FmString.FileSystem;
            // Boxes stack 30 pixels apart from y 20: SQL at 20, Exchange at 50, file system at 80.
            int top = 20;
            foreach (CheckBox box in new[] { checkBoxSql, checkBoxExchange, checkBoxFs })
            {
                box.Location = new Point(20, top);
                box.AutoSize = true;
                // Each box stays disabled until SetActiveAsync learns what is installed.
                box.Enabled = false;
                // ConfigureNextButton acts only while this page is current, so changes made before
                // activation do not touch the wizard buttons.
                box.CheckedChanged += (s, e) => ConfigureNextButton();
                Controls.Add(box);
                top += 30;
            }
            Size = new Size(550, 330);
        }

        /// <summary>
        /// Enables the applications installed on the computer, each checked at first.
        /// </summary>
        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            if (_pageIsInitialized)
            {
                return;
            }
            // Set before the awaits, so a second activation during the query returns at once
            // instead of querying again.
            _pageIsInitialized = true;
            try
            {
                IComputer computer = Root.ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
                var sql = new SqlServerManager(computer);
                var exchange = new ExchangeManager(computer);
                var fs = new FsManager(computer);
                // The three queries are awaited one after another; any exception skips the
                // remaining ones and goes to the catch.
                await sql.RefreshAsync();
                await exchange.RefreshAsync();
                await fs.RefreshAsync();
                // Chained assignment: an installed application is enabled and checked, and a
                // missing one is disabled and unchecked.
                checkBoxSql.Enabled = checkBoxSql.Checked = sql.IsInstalled;
                checkBoxExchange.Enabled = checkBoxExchange.Checked = exchange.IsInstalled;
                checkBoxFs.Enabled = true;
                // Example: only SQL installed gives SQL checked, Exchange disabled, and file
                // system enabled but unchecked; neither installed leaves the file system checked
                // alone.
                checkBoxFs.Checked = !sql.IsInstalled && !exchange.IsInstalled;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // After a failure SQL and Exchange remain disabled from the constructor, so the
                // file system is the only box the user can pick.
                checkBoxFs.Enabled = true;
            }
            // Needed even when no box changed, as in the catch path, because only a change raises
            // CheckedChanged.
            ConfigureNextButton();
        }

        private void ConfigureNextButton()
        {
            // Skipped when the page is not attached to a wizard or not shown.
            if (WizardForm != null && WizardForm.CurrentPage == this)
            {
                WizardForm.IsEnabledButtonNext = checkBoxSql.Checked || checkBoxExchange.Checked || checkBoxFs.Checked;
            }
        }

        public override bool IsOkayToContinue(ref DialogResult result)
        {
            // Same rule as the Next button, checked again here so the wizard never moves on with
            // nothing selected.
            bool passed = checkBoxSql.Checked || checkBoxExchange.Checked || checkBoxFs.Checked;
            if (passed)
            {
                WizardForm.Context["configureDpSql"] = checkBoxSql.Checked.ToString();
                WizardForm.Context["configureDpExchange"] = checkBoxExchange.Checked.ToString();
                WizardForm.Context["configureDpFs"] = checkBoxFs.Checked.ToString();
                // The default is written only when the key is absent, so a value placed in the
                // context earlier is kept; LocalConfigurationPage3 passes it on as
                // PiParamIsNotConfigSqlVSS.
                if (!WizardForm.Context.ContainsKey("doNotConfigureSqlVss"))
                {
                    WizardForm.Context["doNotConfigureSqlVss"] = false.ToString();
                }
                // Result is set only when the check passes; otherwise the caller's value is left
                // as it was.
                result = DialogResult.OK;
            }
            return passed;
        }
    }
}
