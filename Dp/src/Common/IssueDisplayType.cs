using System.Collections.Generic;

namespace Dp.Common
{
    /// <summary>
    /// Specifies the format in which to present wizard task issues.
    /// </summary>
    public enum IssueDisplayType
    {
        /// <summary>
        /// Displays the task issues and items in a list layout with item details and resolution info.
        /// </summary>
        List,
        /// <summary>
        /// Displays the task issues and items in a plain text layout.
        /// </summary>
        Text,
        /// <summary>
        /// Displays the task issues and items in a list layout without resolution info.
        /// </summary>
        ListWithoutResolution

    }
}
