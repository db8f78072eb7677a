// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
namespace System.Management.Automation
{
    public class ErrorRecord
    {
        public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
        {
            Exception = exception;
            FullyQualifiedErrorId = errorId;
            TargetObject = targetObject;
        }

        public Exception Exception { get; }

        public string FullyQualifiedErrorId { get; }

        public object TargetObject { get; }

        public override string ToString() => Exception?.Message ?? FullyQualifiedErrorId;
    }

    public enum ErrorCategory
    {
        NotSpecified = 0,
    }
}
