/*
 * Attributes and a converter for the property grid that hold an FmString resource key and turn it
 * into text of the current language through I18N.NlsLookupFmString when the grid asks. That
 * look-up drops a leading "FmString." in any letter case and returns null for an unknown key.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Valmebex.Resources.Messages;

namespace Valmebex.Common
{
    /// <summary>
    /// Property-grid name from an FmString key ("FmString.Key").
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class FmDisplayNameAttribute : DisplayNameAttribute
    {
        public FmDisplayNameAttribute(string resourceKey) : base(resourceKey)
        {
        }

        /// <summary>
        /// Looked up on every read, so the name follows changes of FmString.Culture.
        /// </summary>
        public override string DisplayName => I18N.NlsLookupFmString(DisplayNameValue);
    }

    /// <summary>
    /// Property-grid category from an FmString key.
    /// </summary>
    public class FmCategoryAttribute : CategoryAttribute
    {
        public FmCategoryAttribute(string resourceKey) : base(resourceKey)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this once, on the first read of Category, and keeps the result;
        /// when it returns null the key itself is shown.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return I18N.NlsLookupFmString(value);
        }
    }

    /// <summary>
    /// Property-grid description from an FmString key.
    /// </summary>
    public class FmDescriptionAttribute : DescriptionAttribute
    {
        public FmDescriptionAttribute(string resourceKey) : base(resourceKey)
        {
        }

        public override string Description => I18N.NlsLookupFmString(DescriptionValue);
    }

    /// <summary>
    /// Shows a bool in the property grid as the localised Yes / No.
    /// </summary>
    public class FmBooleanConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is bool && destinationType == typeof(string))
            {
                // The words come from FmString in its current culture, so ConvertFrom below must
                // read back the same localised texts.
                return (bool)value ? FmString.Yes : FmString.No;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                // Trimmed text equal to the localised Yes, in any case, gives true; equal to No
                // gives false without asking the base; any other text goes to BooleanConverter,
                // which accepts "True" or "False" and throws FormatException on the rest, such as
                // "maybe".
                return string.Equals(text.Trim(), FmString.Yes, StringComparison.CurrentCultureIgnoreCase)
                    || (!string.Equals(text.Trim(), FmString.No, StringComparison.CurrentCultureIgnoreCase)
                        && (bool)base.ConvertFrom(context, culture, value));
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
