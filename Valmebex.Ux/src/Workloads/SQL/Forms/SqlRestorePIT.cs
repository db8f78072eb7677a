/*
 * Maps a restore point-in-time option to and from its controls. The constructor spreads the
 * option's type over three radio buttons and an after-date-time check box, and getRestorePITOption
 * folds them back into one type. For the five types handled, the two directions are inverses, so
 * the type round-trips unchanged unless the user edits it. The form keeps no reference to the
 * option it was given; the caller reads the result after the dialog closes.
 */
namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Windows.Forms;
    using Capability.Contracts.Sql;
    using Capability.Implementations.Sql;

    /// <summary>
    /// Asks for the point in time of a SQL restore: a date and time, or a log mark (at or before
    /// it, optionally only after the date and time).
    /// </summary>
    public class SqlRestorePIT : Form
    {
        private RadioButton radioButtonDateTime = new RadioButton();
        private RadioButton radioButtonAtMark = new RadioButton();
        private RadioButton radioButtonBeforeMark = new RadioButton();
        private DateTimePicker dateTimePickerPIT = new DateTimePicker();
        private TextBox textBoxMarkName = new TextBox();
        private CheckBox checkBoxAfterDateTime = new CheckBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        /// <summary>
        /// Without an option, the dialog starts on the date-and-time choice with the picker at its
        /// default value.
        /// </summary>
        public SqlRestorePIT() : this(null)
        {
        }

        public SqlRestorePIT(SqlRestorePITOption option)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 190);
            Text = Name = "SqlRestorePIT";

            radioButtonDateTime.Text = SqlRestorePITType.PITAtDateTime.ToString();
            radioButtonAtMark.Text = SqlRestorePITType.PITAtMark.ToString();
            radioButtonBeforeMark.Text = SqlRestorePITType.PITBeforeMark.ToString();
            // The check box is independent of the radio buttons and qualifies either mark choice.
            // When the date-and-time choice is selected, the check box is ignored.
            checkBoxAfterDateTime.Text = SqlRestorePITType.PITAtMarkAfterDateTime.ToString();
            dateTimePickerPIT.Format = DateTimePickerFormat.Custom;
            dateTimePickerPIT.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            // All three radio buttons share the form as parent, which makes them mutually
            // exclusive: checking one unchecks the others.
            Control[] controls = { radioButtonDateTime, dateTimePickerPIT, radioButtonAtMark, radioButtonBeforeMark, textBoxMarkName, checkBoxAfterDateTime };
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].SetBounds(12, 8 + i * 24, 330, 22);
                Controls.Add(controls[i]);
            }
            buttonOK.SetBounds(186, 156, 75, 25);
            buttonCancel.SetBounds(267, 156, 75, 25);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);

            // This is checked first so that a null option, or a date-and-time type, still has one
            // choice selected. If a mark type below checks its own button, the shared parent
            // unchecks this one. Assigning false to a radio button checks no other button.
            radioButtonDateTime.Checked = true;
            if (option != null)
            {
                // The picker's Value setter throws below MinDate, so an unset date such as
                // DateTime.MinValue falls back to the current time. A value exactly at MinDate
                // also falls back, because the test is strict.
                dateTimePickerPIT.Value = (option.PITDateTime > dateTimePickerPIT.MinDate) ? option.PITDateTime : DateTime.Now;
                textBoxMarkName.Text = option.MarkName;
                radioButtonAtMark.Checked = option.PITType == SqlRestorePITType.PITAtMark || option.PITType == SqlRestorePITType.PITAtMarkAfterDateTime;
                radioButtonBeforeMark.Checked = option.PITType == SqlRestorePITType.PITBeforeMark || option.PITType == SqlRestorePITType.PITBeforeMarkAfterDateTime;
                // The check box carries the after-date-time half of the two combined types, for
                // either kind of mark.
                checkBoxAfterDateTime.Checked = option.PITType == SqlRestorePITType.PITAtMarkAfterDateTime || option.PITType == SqlRestorePITType.PITBeforeMarkAfterDateTime;
            }
        }

        /// <summary>
        /// The chosen point in time; a mark without the after-date-time box ignores the date.
        /// </summary>
        public SqlRestorePITOption getRestorePITOption()
        {
            SqlRestorePITOption option = new SqlRestorePITOption();
            // The date and the mark name are copied whatever the choice, so a date-and-time result
            // still carries the mark text, and a plain mark result still carries the date.
            option.PITDateTime = dateTimePickerPIT.Value;
            option.MarkName = textBoxMarkName.Text;
            // The at-mark button is tested before the before-mark button. If neither is checked,
            // the result is the date-and-time type, whatever the state of the check box.
            if (radioButtonAtMark.Checked)
            {
                option.PITType = checkBoxAfterDateTime.Checked ? SqlRestorePITType.PITAtMarkAfterDateTime : SqlRestorePITType.PITAtMark;
            }
            else if (radioButtonBeforeMark.Checked)
            {
                option.PITType = checkBoxAfterDateTime.Checked ? SqlRestorePITType.PITBeforeMarkAfterDateTime : SqlRestorePITType.PITBeforeMark;
            }
            else
            {
                option.PITType = SqlRestorePITType.PITAtDateTime;
            }
            return option;
        }
    }
}
