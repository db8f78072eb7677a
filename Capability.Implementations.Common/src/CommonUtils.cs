namespace Capability.Implementations.Common
{
    /// <summary>
    /// Common utility type options.
    /// </summary>
    public enum CommonSizeUnit
    {
        /// <summary>
        /// KB must stay zero, because the switch below sends any unknown value to the GB branch.
        /// </summary>
        KB = 0,
        MB,
        GB
    }

    /// <summary>
    /// Common utility methods.
    /// </summary>
    public class CommonUtils
    {
        /// <summary>
        /// Gets the specified size in the passed units.
        /// </summary>
        /// <param name="size">
        /// The byte size.
        /// </param>
        /// <param name="unit">
        /// The unit type.
        /// </param>
        /// <returns>
        /// String representation of the byte size.
        /// </returns>
        public static string GetByteSizeString(ulong size, CommonSizeUnit unit)
        {
            string retval = string.Empty;
            string sizeFormat = "{0:F2}";        
            ulong oneGB = 1024 * 1024 * 10;
            ulong oneMB = 1024 * 10;
            double convertedSize = 0.0;

            // The divisors use powers of 1024. For example, 1048576 bytes gives 1024.00 in KB,
            // 1.00 in MB and about 0.0010 in GB.
            switch (unit)
            {
                case CommonSizeUnit.KB:
                    convertedSize = size / 1024.0;
                    break;
                case CommonSizeUnit.MB:
                    convertedSize = size / (1024.0 * 1024.0);
                    // A nonzero size under this limit gets four decimal places, so a small value
                    // does not round down to 0.00.
                    if ((size < oneMB) && (size != 0))
                        sizeFormat = "{0:F4}";
                    break;
                case CommonSizeUnit.GB:
                // Any enum value outside KB and MB, including an undefined cast, is formatted as
                // GB.
                default:
                    if ((size < oneGB) && (size != 0))
                        sizeFormat = "{0:F4}";
                    convertedSize = size / (1024.0 * 1024.0 * 1024.0);
                    break;
            }
            // The text uses the current culture, so the decimal separator may be a comma.
            retval = string.Format(sizeFormat, convertedSize);
           
            return retval;
        }

    }

}
