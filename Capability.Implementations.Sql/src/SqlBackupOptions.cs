/*
 * Holds the options of one SQL backup and parses them from a settings string. The first seven
 * properties carry category, description, display-name and converter attributes for a property
 * grid. Method, Destination, CopyOnly, CheckOnly and ExpireDays are hidden from the grid by
 * Browsable(false). FromString starts from defaults and overrides named properties by reflection,
 * so it reaches the hidden properties too. SQLPropertylimitNumConverter handles the three integer
 * grid properties and keeps typed text inside a range chosen by the property's description.
 */
using Capability.Contracts.Sql;
using Valmebex.Common;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Capability.Implementations.Sql
{
    public class SqlBackupOptions
    {
        /// <summary>
        /// The converter applies its 1 to 64 stripe rule only when the grid's description text
        /// equals the text looked up for FmString.StripeNumberDescription.
        /// </summary>
        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.StripeNumberDescription")]
        [FmDisplayName("FmString.StripesDefName")]
        [TypeConverter(typeof(SQLPropertylimitNumConverter))]

        [ReadOnly(false)]
        public int Stripes { get; set; }

        /// <summary>
        /// The converter matches this property by FmString.DbChangeDescription and allows 1 to 99,
        /// with 20 as the fallback.
        /// </summary>
        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.DbChangeDescription")]
        [FmDisplayName("FmString.DiffEstimateDefName")]
        [TypeConverter(typeof(SQLPropertylimitNumConverter))]

        [ReadOnly(false)]
        public int DiffEstimate { get; set; }

        /// <summary>
        /// The converter matches this property by FmString.LogChangeDescription and allows 0 to
        /// 100, with 0 as the fallback.
        /// </summary>
        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.LogChangeDescription")]
        [FmDisplayName("FmString.LogEstimateDefName")]
        [TypeConverter(typeof(SQLPropertylimitNumConverter))]

        [ReadOnly(false)]
        public int LogEstimate { get; set; }

        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.TruncateLogDescription")]
        [FmDisplayName("FmString.TruncateDefName")]
        [TypeConverter(typeof(FmBooleanConverter))]

        [ReadOnly(false)]
        public bool Truncate { get; set; }

        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.BackupTailLogDescription")]
        [FmDisplayName("FmString.BackupTailLogDefName")]
        [TypeConverter(typeof(FmBooleanConverter))]

        [ReadOnly(false)]
        public bool BackupTailLog { get; set; }        

        [FmCategory("FmString.LegacyCategory")]
        [FmDescription("FmString.SqlChecksumDescription")]
        [FmDisplayName("FmString.SqlChecksumDefName")]
        [TypeConverter(typeof(FmBooleanConverter))]

        [ReadOnly(false)]
        public bool SqlChecksum { get; set; }

        [FmCategory("FmString.VSSCategory")]
        [FmDescription("FmString.OffLoadDescription")]
        [FmDisplayName("FmString.OffloadDefName")]
        [TypeConverter(typeof(FmBooleanConverter))]

        [ReadOnly(false)]
        public bool OffLoad { get; set; }

        // Chosen by the backup form's menus, not in the grid.
        [Browsable(false)]
        public string Method { get; set; }

        [Browsable(false)]
        public string Destination { get; set; }

        [Browsable(false)]
        public bool CopyOnly { get; set; }

        [Browsable(false)]
        public bool CheckOnly { get; set; }

        [Browsable(false)]
        public int ExpireDays { get; set; }

        /// <summary>
        /// Reads the options kept in the console settings: "Name=Value" pairs separated by ';',
        /// named as the properties (any case), e.g. "Method=VSS;Destination=Local;Stripes=2". A
        /// pair that is missing, unknown or does not parse leaves the default: a legacy backup to
        /// TSM, 1 stripe, estimates 20 and 0, truncating the log.
        /// </summary>
        public static SqlBackupOptions FromString(string options)
        {
            // Every skipped or failed pair leaves these values in place. CopyOnly, CheckOnly,
            // OffLoad, BackupTailLog and ExpireDays are not set here, so they stay false or 0.
            SqlBackupOptions result = new SqlBackupOptions()
            {
                Stripes = SqlSettingConstants.DEFAULTSTRIPENUM,
                DiffEstimate = SqlSettingConstants.DEFAULTDIFFESTIMATE,
                LogEstimate = SqlSettingConstants.DEFAULTLOGESTIMATE,
                Truncate = true,
                SqlChecksum = SqlSettingConstants.DEFAULTSQLCHECKSUM,
                Method = SqlSettingConstants.LEGACY,
                Destination = SqlSettingConstants.TSM
            };

            // A null string becomes one empty pair, which is skipped, so FromString(null) returns
            // the defaults. Pairs apply in order, so a name given twice keeps its last value.
            foreach (string pair in (options ?? string.Empty).Split(';'))
            {
                int equal = pair.IndexOf('=');
                // equal > 0 needs a name before '=', so "=5" and pairs with no '=' are skipped.
                // The name is trimmed and matched without regard to case, so " stripes = 3 " sets
                // Stripes to 3. Only the first '=' splits, so "Destination=a=b" gives "a=b".
                PropertyInfo property = equal > 0 ? typeof(SqlBackupOptions).GetProperty(pair.Substring(0, equal).Trim(),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
                if (property == null)
                {
                    continue;
                }

                try
                {
                    // ChangeType parses with invariant culture. For example, "Stripes=4" gives the
                    // int 4 and "Truncate=false" gives the bool false.
                    property.SetValue(result, Convert.ChangeType(pair.Substring(equal + 1).Trim(), property.PropertyType, CultureInfo.InvariantCulture), null);
                }
                catch (FormatException)
                {
                }
            }

            return result;
        }

        public void setReadonly(string propertyName, bool bReadonly){}
    }

    /// <summary>
    /// Converts grid text to an int for the three numeric backup options. It keeps no fields; on
    /// each call it picks the range from the property's description text.
    /// </summary>
    public class SQLPropertylimitNumConverter : TypeConverter
    {
        public SQLPropertylimitNumConverter() { }
        public SQLPropertylimitNumConverter(int low, int high)
        {
        }

        /// <summary>
        /// Accepting strings is what lets the grid pass typed text to ConvertFrom.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // try converting
            if (value is string)
            {
                int v;
                try
                {
                    // Empty text, text such as "abc", and numbers beyond int range throw here, and
                    // any exception goes to the fallback below.
                    v = Convert.ToInt32(value);
                }
                catch (Exception)
                {
                    // The fallback reads context.PropertyDescriptor, so both must be set. A stripe
                    // field, under either of two keys, falls back to 1, the db-change field to 20,
                    // and anything else to 0.
                    if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.StripeNumberDescription"), false) == 0
                        || String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.StripesOptDescription"), false) == 0)
                    {
                        v = 1;
                    }
                    else if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.DbChangeDescription"), false) == 0)
                    {
                        v = 20;
                    }
                    else if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.LogChangeDescription"), false) == 0)
                    {
                        v = 0;
                    }
                    else
                    {
                        v = 0;
                    }
                }

                // The range is checked after parsing too. Typing 70 for stripes gives 1 and 100
                // for db-change gives 20, while 100 for log-change is kept.
                if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.StripeNumberDescription"), false) == 0
                    || String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.StripesOptDescription"), false) == 0)
                {                    
                    if (v < 1 || v > 64)
                    {
                        v = 1;
                    }  
                }
                else if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.DbChangeDescription"), false) == 0)
                {
                    if (v < 1 || v > 99)
                    {
                        v = 20;
                    }
                }
                else if (String.Compare(context.PropertyDescriptor.Description, I18N.NlsLookupFmString("FmString.LogChangeDescription"), false) == 0)
                {
                    if (v < 0 || v > 100)
                    {
                        v = 0;
                    }
                }
                else
                {
                    // A property whose description matches none of the keys always yields 0,
                    // whatever was typed.
                    v = 0;
                }

                return v;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Writes the value back as the decimal text of Convert.ToInt32(value). Other target types
        /// go to the base converter, and a null target type throws ArgumentNullException.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (destinationType == typeof(string))
            {
                return Convert.ToInt32(value).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
