using System.Collections.Generic;
using System.ComponentModel;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Exchange.Objects
{
    /// <summary>
    /// Converts between the displayed skip integrity check option and its command value
    /// </summary>
    public class SkipIntegrityCheckOptionConverter : StringConverter
    {
        /// <summary>
        /// Provides a list of standard values.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>This method always returns true.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Shows the values as a drop-down list in the property grid.
            return true;
        }

        /// <summary>
        /// Defines the standard values on the drop-down list as exclusive
        /// </summary>
        /// <param name="context"></param>
        /// <returns>This method always returns true.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Only the listed values can be chosen; free text is rejected.
            return true;
        }

        /// <summary>
        /// Gets a collection of standard values for the skip integrity check option
        /// </summary>
        /// <param name="context"></param>
        /// <returns>A collection with four values</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The display strings are localized; ConvertDpOption maps them back to fixed command
            // values.
            List<string> m_StandardValues = new List<string>()
            {
                FmString.Yes,
                FmString.No,
                FmString.SkipDbCheckIfHealthy,
                FmString.SkipDbAndLogCheckIfHealthy
            };
            return new StandardValuesCollection(m_StandardValues);
        }

        /// <summary>
        /// Maps a displayed choice to its command value, e.g. FmString.SkipDbCheckIfHealthy becomes
        /// "SKIPDBCHECKIFHEALTHY".
        /// </summary>
        public static string ConvertDpOption(string optionValue)
        {
            string convertedValue = string.Empty;
            if (optionValue == FmString.Yes)
            {
                convertedValue = "Yes";

            }
            else if (optionValue == FmString.No)
            {
                convertedValue = "No";
            }
            else if (optionValue == FmString.SkipDbCheckIfHealthy)
            {
                convertedValue = "SKIPDBCHECKIFHEALTHY";
            }
            else if (optionValue == FmString.SkipDbAndLogCheckIfHealthy)
            {
                convertedValue = "SKIPDBANDLOGCHECKIFHEALTHY";
            }
            // A value that matches none of the four choices, null included, returns an empty
            // string.
            return convertedValue;
        }

    }
}
