/*
 * Shows a single repeat-every-N-days row on the shared options base; RepeatInterval clamps written
 * values into the control's range, because NumericUpDown rejects values outside it.
 */
using System;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Daily timing: repeat every N days.
    /// </summary>
    public class UserWizardSchedulerDailyOptions : UserWizardSchedulerOptions
    {
        public UserWizardSchedulerDailyOptions()
        {
            AddRow(FmString.RepeatingEvery, numericUpDownRepeat, nextTop);
        }

        public int RepeatInterval
        {
            get { return (int)numericUpDownRepeat.Value; }
            set { numericUpDownRepeat.Value = Math.Max(numericUpDownRepeat.Minimum, Math.Min(numericUpDownRepeat.Maximum, value)); }
        }
    }
}
