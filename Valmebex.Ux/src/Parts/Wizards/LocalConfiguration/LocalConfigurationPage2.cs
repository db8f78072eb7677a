/*
 * Runs a list of requirement checks against the target computer. SetActive clears the list and
 * starts a 500 ms timer. Its single tick does four things in order: it fills unresolved computer
 * facts in the wizard context on a worker thread, builds the task list from the context, adds one
 * row per task, and runs each task in turn on a worker thread through a PowerShell call to
 * Get-FcmMmcPrivateInfo. The _running flag blocks re-activation during a run. TasksDone and
 * AllPassed decide whether the wizard may continue. LocalConfigurationPage3 reuses this machinery
 * by overriding PrivateInfoName, BuildTasks and TasksCompleted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management.Automation;
using System.Windows.Forms;

using Dp.Common;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Parts.Wizards.LocalConfiguration
{
    /// <summary>
    /// Requirements check: runs each check of the chosen components on the computer through
    /// Get-FcmMmcPrivateInfo and lists its state. Double-clicking a row shows its issues. Next is
    /// allowed once all checks ran and none failed.
    /// </summary>
    public class LocalConfigurationPage2 : WizardPageBase
    {
        /// <summary>
        /// Protected so the derived configuration page can relabel its first column.
        /// </summary>
        protected ListView listViewTasks = new ListView();
        /// <summary>
        /// Resolved on every SetActive; when null, the PowerShell calls get no computer list and no
        /// credential.
        /// </summary>
        protected IComputer _icomputer;
        /// <summary>
        /// Null from SetActive until the tick builds the list, which is how TasksDone tells whether
        /// this activation has a finished run.
        /// </summary>
        private TaskList _tasks;
        /// <summary>
        /// True from the start of the tick until the last task finishes.
        /// </summary>
        private bool _running;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and can update the list view
        /// directly between awaits.
        /// </summary>
        private Timer _timer1 = new Timer();

        public LocalConfigurationPage2()
        {
            listViewTasks.View = View.Details;
            listViewTasks.FullRowSelect = true;
            listViewTasks.Dock = DockStyle.Fill;
            listViewTasks.Columns.Add(FmString.RequirementsCheck, 350);
            listViewTasks.Columns.Add(FmString.Status, 150);
            listViewTasks.DoubleClick += listViewTasks_DoubleClick;
            Controls.Add(listViewTasks);
            Size = new Size(550, 330);
            // The short delay lets the page appear before the work starts; the tick stops the
            // timer, so it fires once per SetActive.
            _timer1.Interval = 500;
            _timer1.Tick += timer1_Tick;
        }

        /// <summary>Name passed to Get-FcmMmcPrivateInfo for each task.</summary>
        protected virtual string PrivateInfoName
        {
            get { return "PiWizardTask"; }
        }

        /// <summary>
        /// Checks for the components chosen on the first page. Arg1 holds the operation and its
        /// parameters as PowerShell hashtable entries.
        /// </summary>
        protected virtual TaskList BuildTasks()
        {
            bool sql = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
            bool exc = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
            bool fs = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);
            bool tsm = "tsm".Equals(WizardForm.Context["wizardType"]);
            // bool formats as True/False. Example: SQL and file system chosen gives
            // 'PiParamConfigureSql'='True';'PiParamConfigureExchange'='False';'PiParamConfigureFs'='True'.
            string cfg = string.Format("'PiParamConfigureSql'='{0}';'PiParamConfigureExchange'='{1}';'PiParamConfigureFs'='{2}'", sql, exc, fs);

            TaskList tasks = new TaskList();
            // The nine checks up to MinimumVssRequestorLevel are always added; the component
            // checks follow.
            Add(tasks, TaskId.MinimumOsLevel, FmString.MinimumOsLevel, "PiParamValidateOsLevel", string.Format("'PiParamConfigureExchange'='{0}'", exc));
            Add(tasks, TaskId.RestartRequired, FmString.RestartRequired, "PiParamValidateRestartRequired", null);
            Add(tasks, TaskId.RequiredHotfixes, FmString.RequiredHotfixes, "PiParamValidateRequiredHotFixes", null);
            Add(tasks, TaskId.WmiServiceCheck, FmString.WmiServiceCheck, "PiParamValidateWmiService", null);
            Add(tasks, TaskId.PowerShellCheck, FmString.PowerShellCheck, "PiParamValidatePowerShell", null);
            Add(tasks, TaskId.UserRolesCheck, FmString.UserRolesCheck, "PiParamValidateUserRoles", null);
            Add(tasks, TaskId.VSSProviders, FmString.VSSProviders, "PiParamValidateVssProviders", null);
            // The cfg fragment is embedded between the other entries, so every piece must stay a
            // semicolon-separated hashtable entry; isClustered and vssAltStagingDir come straight
            // from the context.
            Add(tasks, TaskId.ClusterCheck, FmString.ClusterCheck, "PiParamValidateCluster",
                string.Format("'PiParamIsClustered'='{0}';'PiParamIsTsmConfiguration'='{1}';{2};'PiParamVssAltStagingDir'='{3}'",
                              WizardForm.Context["isClustered"], tsm, cfg, WizardForm.Context["vssAltStagingDir"]));
            Add(tasks, TaskId.MinimumVssRequestorLevel, FmString.MinimumVssRequestorLevel, "PiParamValidateVssRequestorLevel", string.Format("'PiParamConfigureExchange'='{0}'", exc));
            if (sql)
            {
                Add(tasks, TaskId.MinimumSqlLevel, FmString.MinimumSqlLevel, "PiParamValidateSqlLevel", null);
                Add(tasks, TaskId.SqlServerWriterCheck, FmString.SqlServerWriterCheck, "PiParamValidateSqlWriter", null);
                Add(tasks, TaskId.LicenseCheckDpSql, FmString.LicenseCheckDpSql, "PiParamValidateSqlLicense", null);
            }
            if (exc)
            {
                Add(tasks, TaskId.MinimumExchangeLevel, FmString.MinimumExchangeLevel, "PiParamValidateExchangeLevel", null);
                Add(tasks, TaskId.DagCheck, FmString.DagCheck, "PiParamValidateDag",
                    string.Format("'PiParamDAGName'='{0}';'PiParamClusterName'='{1}'", WizardForm.Context["DAGName"], WizardForm.Context["clusterName"]));
                Add(tasks, TaskId.LicenseCheckDpExchange, FmString.LicenseCheckDpExchange, "PiParamValidateExcLicense", null);
            }
            // The FCM license check is added for every non-TSM wizard, and for the TSM wizard only
            // when the file system is chosen. Example: a non-TSM wizard with only SQL gives 9 + 3
            // + 1 = 13 checks.
            if (fs || !tsm)
            {
                Add(tasks, TaskId.LicenseCheckFCM, FmString.LicenseCheckFCM, "PiParamValidateFcmLicense", null);
            }
            return tasks;
        }

        protected static void Add(TaskList tasks, TaskId id, string description, string op, string parameters)
        {
            tasks.Add(new Task { Id = id, Description = description, Arg1 = BuildArg(op, parameters) });
        }

        protected static string BuildArg(string op, string parameters)
        {
            // Example: op "PiParamValidateDag" with "'PiParamDAGName'='X'" gives
            // 'PiParamWizardTaskOp'='PiParamValidateDag';'PiParamDAGName'='X'. Null or empty
            // parameters give the op entry alone, with no trailing semicolon.
            return string.Format("'PiParamWizardTaskOp'='{0}'{1}", op, string.IsNullOrEmpty(parameters) ? string.Empty : ";" + parameters);
        }

        /// <summary>
        /// The tasks start shortly after the page is shown.
        /// </summary>
        public override void SetActive()
        {
            // Re-entering the page during a run leaves the current run and its rows alone.
            if (_running)
            {
                return;
            }
            _icomputer = Root.ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
            listViewTasks.Items.Clear();
            // Clearing the list makes TasksDone false until the new run ends, so IsOkayToContinue
            // refuses in between.
            _tasks = null;
            _timer1.Start();
        }

        /// <summary>
        /// Fills the computer facts still at "init" (machineName, platform, clusterName,
        /// isClustered) from the computer's details.
        /// </summary>
        private void FillComputerDetails()
        {
            try
            {
                var computers = (_icomputer == null) ? null : new List<string> { _icomputer.Name };
                var credential = (_icomputer == null) ? null : _icomputer.Credential;
                var results = new PoSh().GetPowerShellResults(false, false, false, true, "Get-FcmMmcPrivateInfo -Name PiComputerDetails", computers, credential);
                // Only the first output object is read; with no output, no fact is changed below.
                PSObject details = results.Item1.Count > 0 ? results.Item1[0] : null;
                foreach (string key in new[] { "machineName", "platform", "clusterName" })
                {
                    string value;
                    // The property name is the key with an upper-case first letter, for example
                    // "machineName" becomes "MachineName".
                    string property = char.ToUpperInvariant(key[0]) + key.Substring(1);
                    // Only keys that already exist and still hold "init" are overwritten; keys
                    // missing from the context are not added.
                    if (WizardForm.Context.TryGetValue(key, out value) && "init".Equals(value) && details != null && details.Properties[property] != null)
                    {
                        WizardForm.Context[key] = Convert.ToString(details.Properties[property].Value);
                    }
                }
                string clusterName;
                if (WizardForm.Context.TryGetValue("clusterName", out clusterName) && WizardForm.Context.ContainsKey("isClustered"))
                {
                    // Derived from clusterName after the update above: "True" only when the name
                    // is non-empty and no longer "init", so an unresolved name gives "False". It
                    // is written only when isClustered already exists.
                    WizardForm.Context["isClustered"] = (!string.IsNullOrEmpty(clusterName) && !"init".Equals(clusterName)).ToString();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            string machineName;
            // Outside the try, so machineName leaves "init" even when the PowerShell call failed:
            // it becomes the target computer's name, or the local machine name when there is no
            // target.
            if (WizardForm.Context.TryGetValue("machineName", out machineName) && "init".Equals(machineName))
            {
                WizardForm.Context["machineName"] = (_icomputer == null) ? Environment.MachineName : _icomputer.Name;
            }
        }

        private async void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so the run starts once per SetActive.
            _timer1.Stop();
            _running = true;
            // Buttons stay in the MiddlePending state for the whole run; TasksCompleted sets the
            // final state.
            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddlePending);
            // The facts must be filled before BuildTasks, which reads isClustered and clusterName
            // into the check parameters.
            await System.Threading.Tasks.Task.Run(() => FillComputerDetails());
            _tasks = BuildTasks();
            foreach (Task task in _tasks)
            {
                ListViewItem row = new ListViewItem(task.Description) { Tag = task };
                // Each row first shows the task's initial state.
                row.SubItems.Add(Task.GetTaskMsg(task.State));
                listViewTasks.Items.Add(row);
            }
            // Tasks run one at a time in list order; awaiting each one keeps the UI responsive and
            // lets its row update before the next starts.
            foreach (ListViewItem item in listViewTasks.Items)
            {
                Task task = (Task)item.Tag;
                task.State = TaskState.InProgress;
                item.SubItems[1].Text = Task.GetTaskMsg(task.State);
                // RunTask sets the task's state and issues on a pool thread; the row is refreshed
                // from them afterwards.
                await System.Threading.Tasks.Task.Run(() => RunTask(task));
                item.SubItems[1].Text = Task.GetTaskMsg(task.State);
            }
            // Cleared before TasksCompleted so TasksDone is already true when the outcome is
            // reported.
            _running = false;
            TasksCompleted(AllPassed());
        }

        /// <summary>
        /// Called when all tasks ran; Next is offered when none failed.
        /// </summary>
        protected virtual void TasksCompleted(bool passed)
        {
            WizardForm.SetButtons(passed ? WizardFormBase.WizardButtonsState.Middle : WizardFormBase.WizardButtonsState.MiddleNoNext);
        }

        /// <summary>True once all tasks of this activation ran.</summary>
        protected bool TasksDone
        {
            get { return !_running && _tasks != null; }
        }

        /// <summary>
        /// Fails on any Failed or Cancelled task; every other state counts as passed, and an empty
        /// list passes. _tasks must not be null.
        /// </summary>
        protected bool AllPassed()
        {
            foreach (Task task in _tasks)
            {
                if (task.State == TaskState.Failed || task.State == TaskState.Cancelled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs one task on the computer; the first output object is the task (its State), the
        /// rest are its issues. Errors and exceptions fail the task.
        /// </summary>
        private void RunTask(Task task)
        {
            try
            {
                var computers = (_icomputer == null) ? null : new List<string> { _icomputer.Name };
                var credential = (_icomputer == null) ? null : _icomputer.Credential;
                // Braces are doubled for string.Format, so the script gets one @{...} hashtable.
                // It holds Arg1's entries followed by both ids and the description. Single quotes
                // in the description are doubled so it stays one PowerShell single-quoted string.
                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters @{{{1};'PiParamWizardTaskId'='{2}';'PiParamWizardTaskId2'='{3}';'PiParamWizardTaskDesc'='{4}'}}",
                                              PrivateInfoName, task.Arg1, task.Id, task.Id2, task.Description.Replace("'", "''"));
                var results = new PoSh().GetPowerShellResults(false, false, false, true, script, computers, credential);
                // Failed is the default; only a readable State on the first output object can
                // change it.
                task.State = TaskState.Failed;
                // Each error record becomes an Error issue with an empty resolution.
                foreach (var errorRecord in results.Item2)
                {
                    task.Issues.Add(new IssueInfo { Issue = errorRecord.ToString(), Resolution = string.Empty, Severity = IssueInfo.IssueSeverity.Error });
                }
                for (int i = 0; i < results.Item1.Count; i++)
                {
                    PSObject obj = results.Item1[i];
                    if (i == 0)
                    {
                        TaskState state;
                        // The first output object is the task: its State text is parsed by name
                        // into TaskState, and a missing or unknown value leaves Failed.
                        if (obj.Properties["State"] != null && Enum.TryParse(obj.Properties["State"].Value.ToString(), out state))
                        {
                            task.State = state;
                        }
                    }
                    else if (obj.Properties["Issue"] != null)
                    {
                        IssueInfo.IssueSeverity severity;
                        // An unreadable Severity leaves the enum's default value.
                        Enum.TryParse(Convert.ToString(obj.Properties["Severity"].Value), out severity);
                        task.Issues.Add(new IssueInfo { Issue = Convert.ToString(obj.Properties["Issue"].Value), Resolution = Convert.ToString(obj.Properties["Resolution"].Value), Severity = severity });
                    }
                }
                // Any error record fails the task, even when the first object reported another
                // state.
                if (results.Item2.Count > 0)
                {
                    task.State = TaskState.Failed;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is traced and recorded as the task's only new issue, and the
                // task fails.
                Tm.TraceException(Tm.TraceFm, ex);
                task.State = TaskState.Failed;
                task.Issues.Add(new IssueInfo { Issue = ex.Message, Resolution = string.Empty, Severity = IssueInfo.IssueSeverity.Error });
            }
        }

        private void listViewTasks_DoubleClick(object sender, EventArgs e)
        {
            if (listViewTasks.SelectedItems.Count > 0)
            {
                // Only the first selected row is used; its Tag is the Task set when the rows were
                // built.
                Task task = (Task)listViewTasks.SelectedItems[0].Tag;
                using (IssueResolverForm form = new IssueResolverForm())
                {
                    form.RefreshData(task.Issues);
                    form.ShowDialog(this);
                }
            }
        }

        public override bool IsOkayToContinue(ref DialogResult result)
        {
            // False before and during a run, and after any failed or cancelled check.
            return TasksDone && AllPassed();
        }
    }
}
