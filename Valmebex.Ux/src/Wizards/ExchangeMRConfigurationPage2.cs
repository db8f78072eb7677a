/*
 * Builds the ordered list of six requirement checks for mailbox restore. Each check pairs a task
 * id and its shown text with a named validation. Only the OS level check gets an argument string.
 */
using Dp.Common;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Wizards.LocalConfiguration;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Requirements check of the mailbox restore configuration wizard.
    /// </summary>
    public class ExchangeMRConfigurationPage2 : LocalConfigurationPage2
    {
        protected override TaskList BuildTasks()
        {
            TaskList tasks = new TaskList();
            // The OS level check is the only one given a parameter, which marks that the check is
            // made with Exchange configuration in mind.
            Add(tasks, TaskId.MinimumOsLevel, FmString.MinimumOsLevel, "PiParamValidateOsLevel", "'PiParamConfigureExchange'='True'");
            Add(tasks, TaskId.PowerShellCheck, FmString.PowerShellCheck, "PiParamValidatePowerShell", null);
            Add(tasks, TaskId.MinimumExchangeLevel, FmString.MinimumExchangeLevel, "PiParamValidateExchangeLevel", null);
            Add(tasks, TaskId.CdoMapiCheck, FmString.CdoMapiCheck, "PiParamValidateCdoMapiClient", null);
            Add(tasks, TaskId.MailboxRestorePrereqs, FmString.MailboxRestorePrereqs, "PiParamValidateMailboxRestorePrereqs", null);
            Add(tasks, TaskId.LicenseCheckDpExchange, FmString.LicenseCheckDpExchange, "PiParamValidateExcLicense", null);
            return tasks;
        }
    }
}
