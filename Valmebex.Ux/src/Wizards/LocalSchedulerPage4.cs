/*
 * Wizard summary page that lists the schedule settings kept in the wizard context and, on Finish,
 * creates or changes the scheduled task on the wizard's computer. SetActive rebuilds the summary
 * text each time the page is shown. OnFinish parses the dates and times from the same context
 * keys, builds the end time and hands everything to the schedule manager. It returns true only
 * when the manager reports success.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Scheduler;
using Valmebex.Ux.Common;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Summary page: shows the settings gathered by the earlier pages and on Finish creates (or,
    /// when "change" is "true", changes) the scheduled task.
    /// </summary>
    public class LocalSchedulerPage4 : WizardPageBase
    {
        private TextBox textBoxSummary = new TextBox();

        public LocalSchedulerPage4()
        {
            textBoxSummary.Multiline = true;
            textBoxSummary.ReadOnly = true;
            textBoxSummary.ScrollBars = ScrollBars.Both;
            textBoxSummary.Dock = DockStyle.Fill;
            Controls.Add(textBoxSummary);
            Size = new Size(550, 330);
        }

        private string Get(string key)
        {
            string value;
            // A missing key yields null, which the summary shows as an empty value.
            WizardForm.Context.TryGetValue(key, out value);
            return value;
        }

        public override void SetActive()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(FmString.Name + ": " + Get("taskName"));
            sb.AppendLine(FmString.Description + ": " + Get("description"));
            sb.AppendLine(FmString.Type + ": " + Get("schedulePeriod"));
            sb.AppendLine(FmString.StartDate + ": " + Get("startDate"));
            sb.AppendLine(FmString.StartTime + ": " + Get("startTime"));
            // The end time is shown under the duration label.
            sb.AppendLine(FmString.Duration + ": " + Get("endTime"));
            sb.AppendLine(FmString.RepeatingEvery + ": " + Get("repeatEvery"));
            sb.AppendLine(FmString.Days + ": " + Get("days"));
            // runas must hold text that bool.Parse accepts. When it is false, the task is shown as
            // running under SYSTEM whatever user name was entered.
            sb.AppendLine(FmString.UserName + ": " + (bool.Parse(Get("runas")) ? Get("username") : "SYSTEM"));
            sb.AppendLine(FmString.CommandType + ": " + Get("cmdType"));
            sb.AppendLine();
            sb.Append(Get("commandFileContents"));
            textBoxSummary.Text = sb.ToString();
        }

        /// <summary>
        /// Finish closes the wizard with OK, on which its callers refresh their schedules.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            result = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Creates the schedule; a nonzero result is shown and keeps the wizard open.
        /// </summary>
        public override bool OnFinish()
        {
            bool finished = false;
            try
            {
                // Only the exact lowercase text true selects a change; anything else, or no value,
                // creates.
                bool change = "true".Equals(Get("change"));
                DateTime startDate = DateTime.Parse(Get("startDate"));
                DateTime startTime = DateTime.Parse(Get("startTime"));
                DateTime? endTime = null;
                if (!string.IsNullOrEmpty(Get("endTime")))
                {
                    // Only the end time's time of day is kept, and it is placed on the start date.
                    endTime = startDate.Date + DateTime.Parse(Get("endTime")).TimeOfDay;
                    // An end that is not after the start moves to the next day. A start of 22:00
                    // with an end of 02:00 gives 02:00 the next day, a four-hour window. Equal
                    // times give 24 hours.
                    if (endTime <= startDate.Date + startTime.TimeOfDay)
                    {
                        endTime = endTime.Value.AddDays(1);
                    }
                }

                IComputer computer = Parts.Root.ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
                ScheduleManager scheduleManager = new ScheduleManager(computer);
                string msgBuffer = string.Empty;
                int rc = scheduleManager.CreateSchedule(
                    change ? ScheduleManager.ScheduleAction.Change : ScheduleManager.ScheduleAction.Create,
                    Get("taskName"), startDate, startTime, endTime, Get("commandFileContents"),
                    "POSHCmd".Equals(Get("cmdType")), Get("description"), Get("schedulePeriod"),
                    Get("repeatEvery"), null, Get("days"), Get("months"),
                    bool.Parse(Get("runas")), Get("username"), Get("password"), ref msgBuffer);

                // Zero is success. Any other code shows msgBuffer under the failure text and
                // leaves finished false, so the wizard stays open.
                if (rc == 0)
                {
                    MessageHandler.DisplayInformation(change ? FmString.TheScheduleWasSuccessfullyChanged : FmString.TheScheduleWasSuccessfullyDefined);
                    finished = true;
                }
                else
                {
                    MessageHandler.DisplayError((change ? FmString.ScheduleNotChanged : FmString.ScheduleNotDefined) + Environment.NewLine + msgBuffer);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // Parse failures also land here, for example an unparsable start date or runas
                // value, and they keep the wizard open.
                MessageHandler.DisplayError(e.Message);
            }
            return finished;
        }
    }
}
