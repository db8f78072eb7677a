/*
 * Maps the Period enum to the drop-down by position: item i of PeriodTexts is the text of the
 * Period whose value is i. SetActive fills the selection from the saved name once, and
 * IsOkayToContinue writes the chosen item's name back when the sheet is accepted.
 */
using System;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Properties;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// Reporting page of the console properties: the period the reports cover, kept by name in
    /// Settings.ReportingDisplayPeriod (ReportingControl parses it back into Period).
    /// </summary>
    public class UserReportingSettings : FcmPropertiesUserControl
    {
        public enum Period
        {
            LastHour,
            Last24Hours,
            Last7Days,
            Last30Days,
            Last60Days,
            Last90Days,
            Last180Days,
            NoLimit
        }

        /// <summary>
        /// This list must stay in the same order as Period, because the selected index is cast to
        /// Period and back.
        /// </summary>
        private static readonly string[] PeriodTexts =
        {
            FmString.ActivityForTheLastHour, FmString.ActivityForTheLast24Hours, FmString.ActivityForTheLast7Days, FmString.ActivityForTheLast30Days,
            FmString.ActivityForTheLast60Days, FmString.ActivityForTheLast90Days, FmString.ActivityForTheLast180Days, FmString.AllActivity
        };

        private readonly ComboBox comboBoxPeriod;

        public UserReportingSettings(FormProperties sheet) : base(sheet)
        {
            comboBoxPeriod = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 12, Top = 12, Width = 300, Name = "comboBoxPeriod" };
            comboBoxPeriod.Items.AddRange(PeriodTexts);
            // Only edits made after the page has loaded enable Apply; the selection made while
            // loading also fires this event.
            comboBoxPeriod.SelectedIndexChanged += (s, e) => { if (FmPropertyPage.IsInitialized) FmPropertySheet.ApplyButtonEnabled = true; };
            Controls.Add(comboBoxPeriod);
        }

        /// <summary>
        /// Shows the saved period; a missing or unknown value shows the last 24 hours.
        /// </summary>
        public override void SetActive()
        {
            if (FmPropertyPage.IsInitialized)
                return;

            var period = Period.Last24Hours;
            try
            {
                // The saved name is matched with case, and a null setting throws and falls through
                // to the catch.
                period = (Period)Enum.Parse(typeof(Period), Settings.Default.ReportingDisplayPeriod);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Setting the index while IsInitialized is still false keeps this load from enabling
            // Apply.
            comboBoxPeriod.SelectedIndex = (int)period;
            FmPropertyPage.IsInitialized = true;
        }

        public override bool IsOkayToContinue()
        {
            // A page that was never shown saves nothing, and this page never stops the sheet from
            // closing.
            if (FmPropertyPage.IsInitialized && comboBoxPeriod.SelectedIndex >= 0)
            {
                // Stores the enum name; for example, index 2 gives "Last7Days".
                Settings.Default.ReportingDisplayPeriod = ((Period)comboBoxPeriod.SelectedIndex).ToString();
                Settings.Default.Save();
            }
            return true;
        }
    }
}
