/*
 * Runs the configuration actions of the chosen components with the machinery of
 * LocalConfigurationPage2: same timer, row list and one PowerShell call per action, under a
 * different private info name. Actions come in this order: the optional TSM server macro, the VSS
 * requestor options, a cfg/opt pair for each chosen component, the optional recovery agent, then
 * two service registrations, the service configuration and the capacity history schedule. Unlike
 * the check page, failures do not block Next.
 */
using System;
using System.Windows.Forms;

using Dp.Common;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Parts.Wizards.LocalConfiguration
{
    /// <summary>
    /// Configuration: runs the configuration actions of the chosen components on the computer
    /// (configuration files, options, services, capacity history schedule; for the TSM wizard
    /// also the server macro and the recovery agent) and lists their states. Next leads to the
    /// completion page once all actions ran.
    /// </summary>
    public class LocalConfigurationPage3 : LocalConfigurationPage2
    {
        public LocalConfigurationPage3()
        {
            // Relabels the first column of the list view inherited from the check page.
            listViewTasks.Columns[0].Text = FmString.Configuration;
        }

        protected override string PrivateInfoName
        {
            get { return "PiWizardConfigurationAction"; }
        }

        /// <summary>
        /// Missing keys and "init" values both read as an empty string, so unresolved facts reach
        /// PowerShell as empty parameters.
        /// </summary>
        private string Get(string key)
        {
            string value;
            return WizardForm.Context.TryGetValue(key, out value) && !"init".Equals(value) ? value : string.Empty;
        }

        /// <summary>
        /// Hides the base Add: actions are keyed by TaskId2, and their description starts as the
        /// enum name until the end of BuildTasks.
        /// </summary>
        private static void Add(TaskList tasks, TaskId2 id, string op, string parameters)
        {
            tasks.Add(new Task { Id2 = id, Description = id.ToString(), Arg1 = BuildArg(op, parameters) });
        }

        protected override TaskList BuildTasks()
        {
            bool sql = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
            bool exc = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
            bool fs = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);
            string wizardType = WizardForm.Context["wizardType"];
            bool tsm = "tsm".Equals(wizardType);
            // Shared options template. The slots take the wizard type, the node name, the
            // clustered flag and the alternate staging directory, while server address and port
            // are always empty. The node name is filled only for the TSM wizard.
            string opt = "'PiParamWizardType'='{0}';'PiParamNodeName'='{1}';'PiParamIsClustered'='{2}';'PiParamVssAltStagingDir'='{3}';'PiParamTsmServerAddress'='';'PiParamTsmServerPort'=''";
            string clustered = Get("isClustered");
            string altDir = Get("vssAltStagingDir");

            TaskList tasks = new TaskList();
            // Get never returns null, so ToLower always has a string; only "true", in any case,
            // runs the macro action.
            if (tsm && "true".Equals(Get("executeMacros").ToLower()))
            {
                // Quotes in the macro are doubled so it stays inside one single-quoted PowerShell
                // string.
                Add(tasks, TaskId2.ConfigureTsmServer, "PiConfigureTsmServer", string.Format("'PiParamTsmMacro'='{0}'", Get("tsmMacro").Replace("'", "''")));
            }
            Add(tasks, TaskId2.ConfigureVssRequestor, "PiConfigureVssRequestorOpt", string.Format(opt, wizardType, tsm ? Get("nodeNameVss") : string.Empty, clustered, altDir));
            if (sql)
            {
                // Each chosen component adds two actions with the same TaskId2, cfg before opt, so
                // both rows end up with the same description.
                Add(tasks, TaskId2.ConfigureDpSql, "PiConfigureDpSqlCfg", string.Format("'PiParamWizardType'='{0}';'PiParamNodeNameAlwaysOn'='{1}';'PiParamIsNotConfigSqlVSS'='{2}'", wizardType, Get("nodeNameAlwaysOn"), Get("doNotConfigureSqlVss")));
                Add(tasks, TaskId2.ConfigureDpSql, "PiConfigureDpSqlOpt", string.Format(opt, wizardType, tsm ? Get("nodeNameSql") : string.Empty, clustered, altDir));
            }
            if (exc)
            {
                Add(tasks, TaskId2.ConfigureDpExchange, "PiConfigureDpExchangeCfg", string.Format("'PiParamWizardType'='{0}';'PiParamNodeNameCommon'='{1}'", wizardType, Get("nodeNameCommon")));
                Add(tasks, TaskId2.ConfigureDpExchange, "PiConfigureDpExchangeOpt", string.Format(opt, wizardType, tsm ? Get("nodeNameExc") : string.Empty, clustered, altDir));
            }
            if (fs)
            {
                Add(tasks, TaskId2.ConfigureDpFs, "PiConfigureDpFsCfg", string.Format("'PiParamWizardType'='{0}'", wizardType));
                Add(tasks, TaskId2.ConfigureDpFs, "PiConfigureDpFsOpt", string.Format(opt, wizardType, tsm ? Get("nodeNameFs") : string.Empty, clustered, altDir));
            }
            // An empty value is turned into "False" before Convert.ToBoolean, so a missing or
            // "init" license flag skips the recovery agent.
            if (tsm && Convert.ToBoolean(Get("tsmVeLicenseInstalled") == string.Empty ? "False" : Get("tsmVeLicenseInstalled")))
            {
                // When Exchange is chosen, the Exc variant of the recovery agent action is used.
                Add(tasks, TaskId2.ConfigureRecoveryAgent, exc ? "PiConfigureRecoveryAgentExc" : "PiConfigureRecoveryAgent",
                    string.Format("'PiParamWizardType'='{0}';'PiParamVeBackupNode'='{1}';'PiParamVeVmcHost'='{2}';'PiParamVeVmcUser'='{3}';'PiParamVeVmcPassword'='{4}'",
                                  wizardType, Get("nodeNameVeBackup"), Get("vmcHost"), Get("vmcUser"), Get("vmcPassword").Replace("'", "''")));
            }
            // These four actions run for every wizard type and component choice.
            Add(tasks, TaskId2.RegisterServiceCad, "PiRegisterServiceCad", null);
            Add(tasks, TaskId2.RegisterServiceAgent, "PiRegisterServiceAgent", null);
            Add(tasks, TaskId2.ConfigureServices, "PiConfigureServices", "'PiParamRerunInProgress'='False'");
            Add(tasks, TaskId2.ScheduleHistoricalCapacity, "PiScheduleHistoricalCapacity",
                string.Format("'PiParamConfigureSql'='{0}';'PiParamConfigureExchange'='{1}';'PiParamConfigureFs'='{2}'", sql, exc, fs));
            foreach (Task task in tasks)
            {
                // Each description becomes the resource string named after its TaskId2, or the
                // enum name when no such resource exists.
                task.Description = FmString.ResourceManager.GetString(task.Id2.ToString()) ?? task.Id2.ToString();
            }
            return tasks;
        }

        /// <summary>
        /// Failed actions are shown on their rows; the completion page follows either way.
        /// </summary>
        protected override void TasksCompleted(bool passed)
        {
            // The outcome is ignored: Next is always offered, and failures stay visible on their
            // rows.
            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Middle);
        }

        public override bool IsOkayToContinue(ref DialogResult result)
        {
            // Needs only a finished run, not a passing one.
            return TasksDone;
        }
    }
}
