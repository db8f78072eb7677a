/*
 * Holds one job's texts, timing, state and progress, together with the delegates the task runner
 * calls, and gives the engine and the job's own code ways to reach the user. Progress reports from
 * the engine land in ProgressInformationDetails and are passed on to the runner's observers. The
 * password prompt and the message helpers all open their dialogs through the root node's console,
 * so they show as the console's own modal windows.
 */
using System;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Microsoft.ManagementConsole.Advanced;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Tasks
{
    /// <summary>
    /// One job the console runs for a view: BackgroundWork runs off the console's thread, then
    /// BackgroundWorkComplete and, on the console's thread, UpdateUI. The engine reports its
    /// progress through CallbackFromUnmanaged and asks for the backup server password through
    /// CallbackTSMPwdCheck.
    /// </summary>
    public class WorkloadTask
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public object MyData { get; set; }
        public string Messages { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// A new task starts as Pending; the runner sets it to in progress and then to completed.
        /// </summary>
        public string State { get; set; } = FmString.Pending;
        /// <summary>
        /// A read-only copy of State, so the grid's StateDisplay column has a property to bind to.
        /// </summary>
        public string StateDisplay { get { return State; } }
        public DateTime StartTime { get; set; }
        public TimeSpan Duration { get; set; }
        public bool SubmitToScheduleWizard { get; set; }
        public bool IsVssTask { get; set; }
        public WorkloadTaskStatus ProgressInformationDetails { get; } = new WorkloadTaskStatus();
        /// <summary>
        /// Reads through to the engine's last reported percentage; nothing is stored here.
        /// </summary>
        public int PercentComplete { get { return ProgressInformationDetails.PercentComplete; } }

        public Func<WorkloadTask, WorkloadTask> BackgroundWork { get; set; }
        public Func<WorkloadTask, WorkloadTask> BackgroundWorkComplete { get; set; }
        public Action<WorkloadTask> UpdateUI { get; set; }
        public Func<WorkloadTask, WorkloadTask> CancelTask { get; set; }

        public void CallbackFromUnmanaged(ICommonTaskStatusDetails status)
        {
            // The details are updated before the report goes out, so observers reading them see
            // this report's values; a null engine message falls back to the task's Messages.
            ProgressInformationDetails.Update(status);
            WorkloadTaskManager.ReportProgress(this, status.MsgString);
        }

        /// <summary>
        /// Asks the user for the node's backup server password; returns 0 with the password, or
        /// -1 when the user cancels.
        /// </summary>
        public int CallbackTSMPwdCheck(PasswordCheckType checkType, string strNodeName, ref string strPassword)
        {
            using (var form = new Form { Text = string.Format("{0} - {1}", FmString.TsmPassword, strNodeName), FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new System.Drawing.Size(320, 70), MinimizeBox = false, MaximizeBox = false })
            {
                var password = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(password);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Only the OK button gives DialogResult.OK; closing the dialog any other way
                // returns -1 and leaves strPassword as it was.
                if (ScopeNodeManager.RootNode.SnapIn.Console.ShowDialog(form) != DialogResult.OK)
                    return -1;
                strPassword = password.Text;
                return 0;
            }
        }

        public void DisplayMessage(string text, string caption, MessageBoxIcon icon)
        {
            ShowMessage(text, caption, MessageBoxButtons.OK, icon);
        }

        public bool GetConfirmation(string text)
        {
            // The task's Name is the caption, and only a Yes answer counts as confirmation.
            return ShowMessage(text, Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var parameters = new MessageBoxParameters { Text = text, Caption = caption, Buttons = buttons, Icon = icon };
            return ScopeNodeManager.RootNode.SnapIn.Console.ShowDialog(parameters);
        }
    }
}
