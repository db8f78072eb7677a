namespace Valmebex.Common
{
    /// <summary>
    /// Shared constant values; files import it with <c>using static</c>.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Option values that mean yes, in upper case.
        /// </summary>
        public static readonly string[] YesValues = { "YES", "Y", "TRUE" };

        /// <summary>
        /// Workload name of the combined managed-capacity history.
        /// </summary>
        public const string Combined = "Combined";

        /// <summary>
        /// Account names: ask for credentials, or use the logged-on user.
        /// </summary>
        public const string Prompt = "Prompt";
        public const string CurrentUser = "CurrentUser";

        /// <summary>
        /// Update message asking the console to select the scope node.
        /// </summary>
        public const string SelectScopeNode = "SelectScopeNode";

        /// <summary>
        /// Start of the state of an inactive backup.
        /// </summary>
        public const string Inactive = "Inactive";

        public enum FmDiagnosticMode
        {
            Unknown,
            None,
            Off,
            On,
            Normal,
            Standard,
            Enhanced,
            Complete,
            Full,
            Custom,
            Debug,
            TracingOn,
            Disable,
            AlwaysOnDiagnostic
        }

        /// <summary>
        /// Default trace flags of the client agent and the workloads.
        /// </summary>
        public static class TraceFlags
        {
            public const string CadDefault = "service";
            public const string CadApi = ",api_detail";
            public const string SqlDefault = "service";
            public const string ExcDefault = "service";
            public const string FsDefault = "service";
        }

        /// <summary>
        /// Size of the property and wizard forms.
        /// </summary>
        public static class FmFormSize
        {
            public const int Width = 800;
            public const int Height = 600;
        }
    }
}
