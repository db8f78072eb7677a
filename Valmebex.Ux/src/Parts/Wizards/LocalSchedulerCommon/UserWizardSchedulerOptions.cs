using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Start date, start time and repeat count shared by the timing option controls.
    /// </summary>
    public class UserWizardSchedulerOptions : UserControl, ISchedulerTiming
    {
        protected DateTimePicker dateTimePickerStartDate = new DateTimePicker();
        protected DateTimePicker dateTimePickerStartTime = new DateTimePicker();
        protected NumericUpDown numericUpDownRepeat = new NumericUpDown();
        protected Label labelRepeat = new Label();
        protected ErrorProvider errorProvider = new ErrorProvider();
        protected int nextTop = 70;

        public UserWizardSchedulerOptions()
        {
            Dock = DockStyle.Fill;
            dateTimePickerStartTime.Format = DateTimePickerFormat.Custom;
            dateTimePickerStartTime.CustomFormat = "HH:mm";
            dateTimePickerStartTime.ShowUpDown = true;
            numericUpDownRepeat.Minimum = 1;
            numericUpDownRepeat.Maximum = 999;
            AddRow(FmString.StartDate, dateTimePickerStartDate, 10);
            AddRow(FmString.StartTime, dateTimePickerStartTime, 40);
            errorProvider.ContainerControl = this;
        }

        /// <summary>
        /// Adds a label and its control on one row at the given top.
        /// </summary>
        protected Label AddRow(string text, Control control, int top)
        {
            Label label = new Label { Text = text, Location = new Point(10, top + 3), AutoSize = true };
            control.Location = new Point(150, top);
            Controls.Add(label);
            Controls.Add(control);
            return label;
        }

        /// <summary>
        /// The tags of the checked boxes, comma-separated.
        /// </summary>
        protected static string CheckedTags(CheckBox[] boxes)
        {
            return string.Join(",", boxes.Where(box => box.Checked).Select(box => (string)box.Tag));
        }

        /// <summary>
        /// Checks each box whose tag begins a name (any case) in the comma- or space-separated list.
        /// </summary>
        protected static void CheckTags(CheckBox[] boxes, string names)
        {
            string[] list = (names ?? string.Empty).ToUpperInvariant().Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (CheckBox box in boxes)
            {
                box.Checked = Array.Exists(list, name => name.Trim().StartsWith((string)box.Tag, StringComparison.Ordinal));
            }
        }

        /// <summary>True when the wizard edits an existing schedule whose timing was loaded.</summary>
        public bool ChangeMode { get; set; }

        public DateTime StartDate
        {
            get { return dateTimePickerStartDate.Value.Date; }
            set { dateTimePickerStartDate.Value = value; }
        }

        public DateTime StartTime
        {
            get { return dateTimePickerStartTime.Value; }
            set { dateTimePickerStartTime.Value = value; }
        }

        /// <summary>
        /// A new schedule starts now.
        /// </summary>
        public virtual void SetActive()
        {
            if (!ChangeMode)
            {
                StartDate = DateTime.Now;
                StartTime = DateTime.Now;
            }
        }

        public bool ValidateRepeatValue()
        {
            bool okay = numericUpDownRepeat.Value >= 1;
            errorProvider.SetError(numericUpDownRepeat, okay ? string.Empty : FmString.FillInThisField);
            return okay;
        }

        public virtual bool IsOkayToContinue()
        {
            return ValidateRepeatValue();
        }
    }
}
