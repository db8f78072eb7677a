/*
 * A fixed dialog with a date picker and a time picker side by side, plus OK and Cancel. The caller
 * reads the public Date and Time pickers once the dialog closes, because the form does not combine
 * them into one value.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms {
    /// <summary>
    /// Asks for the point in time of a file system restore: a date picker and a time picker.
    /// </summary>
    public class FormSelectDateTimePIT : Form {
        /// <summary>
        /// Both pickers hold a full DateTime and differ only in display format, so a caller must
        /// take the date part of Date and the time of day of Time.
        /// </summary>
        public DateTimePicker Date = new DateTimePicker();
        public DateTimePicker Time = new DateTimePicker();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public FormSelectDateTimePIT() {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 100);
            Text = Name = "FormSelectDateTimePIT";

            Date.Format = DateTimePickerFormat.Short;
            Time.Format = DateTimePickerFormat.Time;
            // ShowUpDown replaces the drop-down calendar with a spin control for editing hours,
            // minutes and seconds.
            Time.ShowUpDown = true;
            buttonOK.Text = "OK";
            // A button with a DialogResult closes the modal dialog with that result, so no click
            // handler is needed. AcceptButton and CancelButton map Enter and Esc to these buttons.
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            Date.SetBounds(12, 12, 135, 22);
            Time.SetBounds(153, 12, 135, 22);
            buttonOK.SetBounds(132, 66, 75, 25);
            buttonCancel.SetBounds(213, 66, 75, 25);
            Controls.AddRange(new Control[] { Date, Time, buttonOK, buttonCancel });
        }
    }
}
