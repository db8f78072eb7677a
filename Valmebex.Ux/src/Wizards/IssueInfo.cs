/*
 * Holds one issue shown by the wizards: its text, suggested resolution, kind and severity, with
 * severity defaulting to Information.
 */
namespace Valmebex.Ux.Wizards
{
    public class IssueInfo
    {
        public IssueInfo()
        {
            this.Severity = IssueSeverity.Information;
        }
        
        public enum IssueSeverity
        {
            /// <summary>
            /// Severity values start at 1, so Warning is 2 and Error is 3; kind values start at 0
            /// with MediaPathPrompt.
            /// </summary>
            Information = 1,
            Warning,
            Error
        }
        public enum IssueType
        {
            MediaPathPrompt = 0,
            DpSqlLicensePrompt,
            DpExchangeLicensePrompt,
            FcmLicensePrompt,
            Text,
            List
        }
        
        public string Issue { get; set; }

        public string Resolution { get; set; }

        public IssueType Type { get; set; }

        public IssueSeverity Severity { get; set; }

    }
}
