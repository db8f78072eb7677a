/*
 * Offers monthly timing in one of two modes, chosen by radio button: typed day numbers, or a week
 * position plus a weekday from two combo boxes. Twelve month check boxes carry three-letter keys
 * in their tags. RepeatInterval, GetDays and SetDays read or write according to RadioCheck, so
 * RadioCheck must be set before the values that depend on it. IsOkayToContinue needs at least one
 * month and, in day-number mode, valid day numbers.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Monthly timing: either on day numbers of the month (RadioCheck, no repeat value) or on the
    /// FIRST..LAST given weekday (repeat value FIRST, SECOND, THIRD, FOURTH or LAST), in the
    /// checked months (JAN,FEB,...).
    /// </summary>
    public class UserWizardSchedulerMonthlyOptions : UserWizardSchedulerOptions
    {
        /// <summary>
        /// Same order as the comboBoxWeek items, so the selected index maps straight to a key.
        /// </summary>
        private static readonly string[] WeekKeys = { "FIRST", "SECOND", "THIRD", "FOURTH", "LAST" };
        /// <summary>
        /// Index i is month i + 1; each key is stored in its box's Tag.
        /// </summary>
        private static readonly string[] MonthKeys = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };

        private RadioButton radioButtonDayNumbers = new RadioButton();
        private RadioButton radioButtonWeekDay = new RadioButton();
        private TextBox textBoxDayNumbers = new TextBox();
        private ComboBox comboBoxWeek = new ComboBox();
        private ComboBox comboBoxWeekDay = new ComboBox();
        private CheckBox[] _monthBoxes = new CheckBox[12];

        public UserWizardSchedulerMonthlyOptions()
        {
            radioButtonDayNumbers.Text = FmString.Days;
            radioButtonDayNumbers.Location = new Point(10, nextTop);
            radioButtonDayNumbers.AutoSize = true;
            textBoxDayNumbers.Location = new Point(150, nextTop);
            radioButtonWeekDay.Location = new Point(10, nextTop + 30);
            radioButtonWeekDay.AutoSize = true;
            comboBoxWeek.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxWeek.Items.AddRange(new object[] { FmString.First, FmString.Second, FmString.Third, FmString.Fourth, FmString.Last });
            comboBoxWeek.SelectedIndex = 0;
            comboBoxWeek.Location = new Point(150, nextTop + 30);
            comboBoxWeekDay.DropDownStyle = ComboBoxStyle.DropDownList;
            for (int i = 0; i < 7; i++)
            {
                // Names are added in DayOfWeek order starting at Sunday (0); GetDays and SetDays
                // use the same index into UserWizardSchedulerWeeklyOptions.DayKeys, which must
                // follow that order.
                comboBoxWeekDay.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)i));
            }
            // Index 1 is Monday in DayOfWeek order.
            comboBoxWeekDay.SelectedIndex = 1;
            comboBoxWeekDay.Location = new Point(280, nextTop + 30);
            Controls.AddRange(new Control[] { radioButtonDayNumbers, textBoxDayNumbers, radioButtonWeekDay, comboBoxWeek, comboBoxWeekDay });
            for (int i = 0; i < 12; i++)
            {
                // Four months per row, 120 pixels apart, with rows 25 pixels apart. Example: i = 5
                // (June) is column 1, row 1, so x 130 and y nextTop + 95.
                _monthBoxes[i] = new CheckBox
                {
                    Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i + 1),
                    Tag = MonthKeys[i],
                    AutoSize = true,
                    Location = new Point(10 + (i % 4) * 120, nextTop + 70 + (i / 4) * 25)
                };
                Controls.Add(_monthBoxes[i]);
            }
            // Starts in day-number mode.
            radioButtonDayNumbers.Checked = true;
        }

        /// <summary>True when the schedule runs on day numbers of the month.</summary>
        public bool RadioCheck
        {
            get { return radioButtonDayNumbers.Checked; }
            set { radioButtonDayNumbers.Checked = value; radioButtonWeekDay.Checked = !value; }
        }

        /// <summary>
        /// Week of the month (FIRST..LAST) in weekday mode, empty in day-number mode.
        /// </summary>
        public string RepeatInterval
        {
            // Example: weekday mode with the third item selected gives "THIRD"; day-number mode
            // gives an empty string.
            get { return RadioCheck ? string.Empty : WeekKeys[comboBoxWeek.SelectedIndex]; }
            set
            {
                // Input is trimmed and upper-cased, so " last" selects index 4; an unknown or
                // empty value leaves the selection unchanged.
                int index = Array.IndexOf(WeekKeys, (value ?? string.Empty).Trim().ToUpperInvariant());
                if (index >= 0)
                {
                    comboBoxWeek.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Day numbers (1,15) in day-number mode, else the weekday (MON).
        /// </summary>
        public string GetDays()
        {
            if (RadioCheck)
            {
                // Spaces are removed, so "1, 15" becomes "1,15".
                return textBoxDayNumbers.Text.Replace(" ", string.Empty);
            }
            return UserWizardSchedulerWeeklyOptions.DayKeys[comboBoxWeekDay.SelectedIndex];
        }

        public void SetDays(string days)
        {
            // Upper-cased in both modes, so typed day numbers keep any letters in upper case.
            string list = (days ?? string.Empty).Trim().ToUpperInvariant();
            if (RadioCheck)
            {
                textBoxDayNumbers.Text = list;
                return;
            }
            // Ordinal prefix match returns the first key the list starts with, so "MON,TUE"
            // selects only MON; no match leaves the selection unchanged.
            int index = Array.FindIndex(UserWizardSchedulerWeeklyOptions.DayKeys, d => list.StartsWith(d, StringComparison.Ordinal));
            if (index >= 0)
            {
                comboBoxWeekDay.SelectedIndex = index;
            }
        }

        public string GetMonths()
        {
            return CheckedTags(_monthBoxes);
        }

        /// <summary>
        /// Checks each month whose name (by its first three letters, any case) is in the list.
        /// </summary>
        public void SetMonths(string months)
        {
            CheckTags(_monthBoxes, months);
        }

        /// <summary>
        /// Needs at least one month, and in day-number mode day numbers from 1 to 31.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            bool okay = GetMonths().Length > 0;
            // The month error is shown on the last month box.
            errorProvider.SetError(_monthBoxes[11], okay ? string.Empty : FmString.FillInThisField);
            if (RadioCheck)
            {
                int day;
                // Split on commas with empty pieces dropped: "1,,15" gives 1 and 15 and passes,
                // while "0,5" fails because 0 is out of range. An empty box fails.
                string[] days = GetDays().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                bool daysOkay = days.Length > 0 && Array.TrueForAll(days, d => int.TryParse(d, out day) && day >= 1 && day <= 31);
                errorProvider.SetError(textBoxDayNumbers, daysOkay ? string.Empty : FmString.FillInThisField);
                okay = okay && daysOkay;
            }
            return okay;
        }
    }
}
