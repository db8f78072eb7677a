using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Weekly timing: repeat every N weeks on the checked days. Days are given as a
    /// comma-separated list of three-letter English day names (MON,TUE,...).
    /// </summary>
    public class UserWizardSchedulerWeeklyOptions : UserWizardSchedulerOptions
    {
        internal static readonly string[] DayKeys = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };

        private CheckBox[] _dayBoxes = new CheckBox[7];

        public UserWizardSchedulerWeeklyOptions()
        {
            AddRow(FmString.Weeks, numericUpDownRepeat, nextTop);
            Label labelDays = AddRow(FmString.Days, new Label(), nextTop + 30);
            for (int i = 0; i < 7; i++)
            {
                _dayBoxes[i] = new CheckBox
                {
                    Text = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)i),
                    Tag = DayKeys[i],
                    AutoSize = true,
                    Location = new Point(150 + (i % 4) * 110, nextTop + 30 + (i / 4) * 25)
                };
                Controls.Add(_dayBoxes[i]);
            }
        }

        public int RepeatInterval
        {
            get { return (int)numericUpDownRepeat.Value; }
            set { numericUpDownRepeat.Value = Math.Max(numericUpDownRepeat.Minimum, Math.Min(numericUpDownRepeat.Maximum, value)); }
        }

        public string GetDays()
        {
            return CheckedTags(_dayBoxes);
        }

        /// <summary>
        /// Checks each day whose name (by its first three letters, any case) is in the list.
        /// </summary>
        public void SetDays(string days)
        {
            CheckTags(_dayBoxes, days);
        }

        public override bool IsOkayToContinue()
        {
            bool okay = GetDays().Length > 0;
            errorProvider.SetError(_dayBoxes[6], okay ? string.Empty : FmString.FillInThisField);
            return ValidateRepeatValue() && okay;
        }
    }
}
