// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
using System.Collections.Generic;

namespace System.Management.Automation
{
    public class ErrorRecord
    {
        /// <summary>
        /// A null exception is accepted here and just gives an empty Reason. PowerShell's
        /// ErrorRecord constructor throws ArgumentNullException for a null exception.
        /// </summary>
        public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
        {
            Exception = exception;
            FullyQualifiedErrorId = errorId;
            TargetObject = targetObject;
            CategoryInfo = new ErrorCategoryInfo
            {
                Category = errorCategory,
                Reason = exception?.GetType().Name ?? "",
                TargetName = targetObject?.ToString() ?? "",
                TargetType = targetObject?.GetType().Name ?? "",
            };
        }

        public Exception Exception { get; }

        public string FullyQualifiedErrorId { get; }

        public object TargetObject { get; }

        public ErrorCategoryInfo CategoryInfo { get; }

        public ErrorDetails ErrorDetails { get; set; }

        public InvocationInfo InvocationInfo { get; internal set; }

        public override string ToString() =>
            !string.IsNullOrEmpty(ErrorDetails?.Message) ? ErrorDetails.Message
            : !string.IsNullOrEmpty(Exception?.Message) ? Exception.Message
            : base.ToString();
    }

    public class ErrorCategoryInfo
    {
        internal ErrorCategoryInfo()
        {
        }

        public ErrorCategory Category { get; internal set; }

        public string Activity { get; set; } = "";

        public string Reason { get; set; }

        public string TargetName { get; set; }

        public string TargetType { get; set; }

        public override string ToString() => $"{Category}: ({TargetName}:{TargetType}) [{Activity}], {Reason}";
    }

    public class ErrorDetails
    {
        public ErrorDetails(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class InvocationInfo
    {
        internal InvocationInfo()
        {
        }

        public Dictionary<string, object> BoundParameters { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string InvocationName { get; internal set; }

        public string Line { get; internal set; }

        public string PositionMessage { get; internal set; }
    }

    public class RuntimeException : SystemException
    {
        ErrorRecord _errorRecord;

        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public RuntimeException(string message, Exception innerException, ErrorRecord errorRecord) : base(message, innerException)
        {
            _errorRecord = errorRecord;
        }

        public virtual ErrorRecord ErrorRecord => _errorRecord ?? (_errorRecord = new ErrorRecord(this, "RuntimeException", ErrorCategory.NotSpecified, null));
    }

    /// <summary>
    /// In this stub it derives straight from RuntimeException. In PowerShell it derives from
    /// SessionStateException, so a catch of that type would not see this one.
    /// </summary>
    public class ItemNotFoundException : RuntimeException
    {
        public ItemNotFoundException()
        {
        }

        public ItemNotFoundException(string message) : base(message)
        {
        }
    }

    public class PSArgumentException : ArgumentException
    {
        public PSArgumentException(string message) : base(message)
        {
        }
    }

    public enum ErrorCategory
    {
        NotSpecified = 0,
        OpenError = 1,
        CloseError = 2,
        DeviceError = 3,
        DeadlockDetected = 4,
        InvalidArgument = 5,
        InvalidData = 6,
        InvalidOperation = 7,
        InvalidResult = 8,
        InvalidType = 9,
        MetadataError = 10,
        NotImplemented = 11,
        NotInstalled = 12,
        ObjectNotFound = 13,
        OperationStopped = 14,
        OperationTimeout = 15,
        SyntaxError = 16,
        ParserError = 17,
        PermissionDenied = 18,
        ResourceBusy = 19,
        ResourceExists = 20,
        ResourceUnavailable = 21,
        ReadError = 22,
        WriteError = 23,
        FromStdErr = 24,
        SecurityError = 25,
        ProtocolError = 26,
        ConnectionError = 27,
        AuthenticationError = 28,
        LimitsExceeded = 29,
        QuotaExceeded = 30,
        NotEnabled = 31,
    }
}
