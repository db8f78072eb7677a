/*
 * Dialog with two checkable pickers, one for a date and one for a time of day, which the caller
 * reads after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Asks for a point in time: a date and a time, each left unset (null) when its box is
    /// unchecked.
    /// </summary>
    public class FormSelectDateTime : Form
    {
        private readonly DateTimePicker dateTimePickerDate = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Name = "dateTimePickerDate" };
        private readonly DateTimePicker dateTimePickerTime = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, ShowCheckBox = true, Name = "dateTimePickerTime" };

        public DateTime? Date
        {
            // Value.Date drops the time of day, so a checked date reads as midnight of the chosen
            // day.
            get { return dateTimePickerDate.Checked ? dateTimePickerDate.Value.Date : (DateTime?)null; }
        }

        public DateTime? Time
        {
            // The whole picker value is returned, and only its time of day is edited here. The
            // date part is whatever the picker held.
            get { return dateTimePickerTime.Checked ? dateTimePickerTime.Value : (DateTime?)null; }
        }

        public FormSelectDateTime()
        {
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOk" };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            dateTimePickerDate.SetBounds(12, 12, 135, 22);
            dateTimePickerTime.SetBounds(153, 12, 135, 22);
            buttonOk.SetBounds(132, 66, 75, 25);
            buttonCancel.SetBounds(213, 66, 75, 25);
            Controls.AddRange(new Control[] { dateTimePickerDate, dateTimePickerTime, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // The dialog is fixed in size, has no minimize or maximize box and no taskbar entry,
            // and is centred on its owner.
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 100);
        }
    }
}
