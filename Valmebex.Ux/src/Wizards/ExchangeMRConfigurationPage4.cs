using System.Windows.Forms;

using Dp.Common;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Wizards.LocalConfiguration;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Configuration step of the mailbox restore configuration wizard: provisions and configures
    /// the Exchange data protection component, then marks the computer as configured for mailbox
    /// restore.
    /// </summary>
    public class ExchangeMRConfigurationPage4 : LocalConfigurationPage2
    {
        public ExchangeMRConfigurationPage4()
        {
            listViewTasks.Columns[0].Text = FmString.Configuration;
        }

        protected override string PrivateInfoName
        {
            get { return "PiWizardConfigurationAction"; }
        }

        protected override TaskList BuildTasks()
        {
            TaskList tasks = new TaskList();
            tasks.Add(new Task { Id2 = TaskId2.ProvisionDpExchange, Description = FmString.ProvisionDpExchange,
                                 Arg1 = BuildArg("PiProvisionDpExchange", string.Format("'PiParamPlatform'='{0}';'PiParamLicenseFilePath'='{1}'", WizardForm.Context["platform"], WizardForm.Context["copyDpExcLicPath"])) });
            tasks.Add(new Task { Id2 = TaskId2.ConfigureDpExchange, Description = FmString.ConfigureDpExchange,
                                 Arg1 = BuildArg("PiConfigureDpExchangeCfg", string.Format("'PiParamWizardType'='{0}';'PiParamNodeNameCommon'=''", WizardForm.Context["wizardType"])) });
            return tasks;
        }

        /// <summary>
        /// Finish is offered once the actions ran; success marks the computer as configured.
        /// </summary>
        protected override void TasksCompleted(bool passed)
        {
            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Last);
            if (passed && _icomputer != null)
            {
                _icomputer.IsExchangeMRIsConfig = true;
            }
        }

        public override bool IsOkayToContinue(ref DialogResult result)
        {
            result = DialogResult.OK;
            return TasksDone;
        }
    }
}
