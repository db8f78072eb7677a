/*
 * Adds an hourly timing row (repeat every N hours, at most 23) and an optional end time that a
 * check box enables. EndTime joins the start date to the picker's time of day and moves it to the
 * next day when needed. IsOkayToContinue needs a valid repeat value and, when an end time is set,
 * one that differs from the start time.
 */
using System;
using System.Windows.Forms;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Hourly timing: repeat every N hours, optionally until an end time.
    /// </summary>
    public class UserWizardSchedulerHourlyOptions : UserWizardSchedulerOptions
    {
        private CheckBox checkBoxEndTime = new CheckBox();
        private DateTimePicker dateTimePickerEndTime = new DateTimePicker();

        public UserWizardSchedulerHourlyOptions()
        {
            // The RepeatInterval setter clamps to this maximum of 23.
            numericUpDownRepeat.Maximum = 23;
            AddRow(FmString.EveryNumberOfHours, numericUpDownRepeat, nextTop);
            dateTimePickerEndTime.Format = DateTimePickerFormat.Custom;
            dateTimePickerEndTime.CustomFormat = "HH:mm";
            dateTimePickerEndTime.ShowUpDown = true;
            AddRow(FmString.Duration, dateTimePickerEndTime, nextTop + 30);
            // The check box sits on the end-time row, beside the picker it enables.
            checkBoxEndTime.Location = new System.Drawing.Point(130, nextTop + 33);
            checkBoxEndTime.AutoSize = true;
            checkBoxEndTime.CheckedChanged += (s, e) => dateTimePickerEndTime.Enabled = checkBoxEndTime.Checked;
            Controls.Add(checkBoxEndTime);
            // The picker starts disabled to match the unchecked box; the handler keeps Enabled in
            // step with Checked.
            dateTimePickerEndTime.Enabled = false;
        }

        public int RepeatInterval
        {
            get { return (int)numericUpDownRepeat.Value; }
            set { numericUpDownRepeat.Value = Math.Max(numericUpDownRepeat.Minimum, Math.Min(numericUpDownRepeat.Maximum, value)); }
        }

        /// <summary>
        /// End of the repetition, null when it repeats all day. An end time at or before the
        /// start time of day falls on the next day.
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                if (!checkBoxEndTime.Checked)
                {
                    return null;
                }
                // Example: start 22:00 with end 02:00 gives 02:00 on the same date, which is not
                // after the start, so the result is 02:00 the next day. An end of 23:30 stays on
                // the same day.
                DateTime end = StartTime.Date + dateTimePickerEndTime.Value.TimeOfDay;
                return end <= StartTime ? end.AddDays(1) : end;
            }
            set
            {
                // Setting null only unchecks the box, so the picker keeps its last time.
                checkBoxEndTime.Checked = value.HasValue;
                if (value.HasValue)
                {
                    dateTimePickerEndTime.Value = value.Value;
                }
            }
        }

        /// <summary>
        /// An end time must differ from the start time.
        /// </summary>
        public bool ValidateHourEndTimeValue()
        {
            // Only hours and minutes are compared, matching the HH:mm display; seconds are
            // ignored.
            bool okay = !checkBoxEndTime.Checked ||
                        dateTimePickerEndTime.Value.TimeOfDay.Hours != StartTime.TimeOfDay.Hours ||
                        dateTimePickerEndTime.Value.TimeOfDay.Minutes != StartTime.TimeOfDay.Minutes;
            // The error is cleared when the value passes, so a fixed field loses its mark.
            errorProvider.SetError(dateTimePickerEndTime, okay ? string.Empty : FmString.FillInThisField);
            return okay;
        }

        public override bool IsOkayToContinue()
        {
            // Short-circuit: the end time is validated only when the repeat value passes.
            return ValidateRepeatValue() && ValidateHourEndTimeValue();
        }
    }
}
