// Stand-in for System.Management.Automation (PowerShell's engine assembly): declarations the four
// cmdlet modules compile against. The cmdlets run only in pwsh, where the real assembly takes this
// one's place by name and its runtime carries out these members; here no runtime exists.
using System.Collections.ObjectModel;
using System.Management.Automation.Host;

namespace System.Management.Automation
{
    public abstract class Cmdlet
    {
        protected virtual void BeginProcessing()
        {
        }

        protected virtual void ProcessRecord()
        {
        }

        protected virtual void EndProcessing()
        {
        }

        protected virtual void StopProcessing()
        {
        }

        /// <summary>
        /// Every member below throws the NotImplementedException built here, naming itself. The
        /// real engine does the same only when no command runtime is attached.
        /// </summary>
        internal static Exception NoRuntime(string member) => new NotImplementedException(member);

        public void WriteObject(object sendToPipeline) => throw NoRuntime(nameof(WriteObject));

        public void WriteObject(object sendToPipeline, bool enumerateCollection) => throw NoRuntime(nameof(WriteObject));

        public void WriteError(ErrorRecord errorRecord) => throw NoRuntime(nameof(WriteError));

        public void WriteVerbose(string text) => throw NoRuntime(nameof(WriteVerbose));

        public void WriteDebug(string text) => throw NoRuntime(nameof(WriteDebug));

        public void ThrowTerminatingError(ErrorRecord errorRecord) => throw NoRuntime(nameof(ThrowTerminatingError));

        public bool ShouldProcess(string target) => throw NoRuntime(nameof(ShouldProcess));

        public bool ShouldContinue(string query, string caption) => throw NoRuntime(nameof(ShouldContinue));
    }

    public abstract class PSCmdlet : Cmdlet
    {
        public PSHost Host => throw NoRuntime(nameof(Host));

        public InvocationInfo MyInvocation => throw NoRuntime(nameof(MyInvocation));

        public string ParameterSetName => throw NoRuntime(nameof(ParameterSetName));

        public Collection<string> GetResolvedProviderPathFromPSPath(string path, out ProviderInfo provider) => throw NoRuntime(nameof(GetResolvedProviderPathFromPSPath));

        public string GetUnresolvedProviderPathFromPSPath(string path) => throw NoRuntime(nameof(GetUnresolvedProviderPathFromPSPath));
    }

    public class ProviderInfo
    {
        internal ProviderInfo()
        {
        }

        /// <summary>
        /// Nothing ever sets Name here: it has no setter and the constructor is empty, so it is
        /// always null. PowerShell's ProviderInfo carries the provider's name.
        /// </summary>
        public string Name { get; }
    }

    public struct SwitchParameter
    {
        public SwitchParameter(bool isPresent)
        {
            IsPresent = isPresent;
        }

        public bool IsPresent { get; }

        public bool ToBool() => IsPresent;

        public static implicit operator bool(SwitchParameter switchParameter) => switchParameter.IsPresent;

        public static implicit operator SwitchParameter(bool value) => new SwitchParameter(value);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CmdletAttribute : Attribute
    {
        public CmdletAttribute(string verbName, string nounName)
        {
            VerbName = verbName;
            NounName = nounName;
        }

        public string VerbName { get; }

        public string NounName { get; }

        public string DefaultParameterSetName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ParameterAttribute : Attribute
    {
        public bool Mandatory { get; set; }

        public int Position { get; set; } = int.MinValue;

        public string ParameterSetName { get; set; } = "__AllParameterSets";

        public bool ValueFromPipeline { get; set; }

        public bool ValueFromPipelineByPropertyName { get; set; }

        public string HelpMessage { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class AliasAttribute : Attribute
    {
        public AliasAttribute(params string[] aliasNames)
        {
            AliasNames = aliasNames;
        }

        public Collections.Generic.IList<string> AliasNames { get; }
    }

    /// <summary>
    /// This attribute has no validation logic in this stub, so applying it checks nothing.
    /// PowerShell's ValidateNotNullAttribute throws when null is bound to the parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidateNotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidateNotNullOrEmptyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidateSetAttribute : Attribute
    {
        public ValidateSetAttribute(params string[] validValues)
        {
            ValidValues = validValues;
        }

        public Collections.Generic.IList<string> ValidValues { get; }

        public bool IgnoreCase { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidateRangeAttribute : Attribute
    {
        public ValidateRangeAttribute(object minRange, object maxRange)
        {
            MinRange = minRange;
            MaxRange = maxRange;
        }

        public object MinRange { get; }

        public object MaxRange { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidatePatternAttribute : Attribute
    {
        public ValidatePatternAttribute(string regexPattern)
        {
            RegexPattern = regexPattern;
        }

        public string RegexPattern { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ValidateCountAttribute : Attribute
    {
        public ValidateCountAttribute(int minLength, int maxLength)
        {
            MinLength = minLength;
            MaxLength = maxLength;
        }

        public int MinLength { get; }

        public int MaxLength { get; }
    }

    public static class VerbsCommon
    {
        public const string Add = "Add";
        public const string Clear = "Clear";
        public const string Copy = "Copy";
        public const string Get = "Get";
        public const string New = "New";
        public const string Remove = "Remove";
        public const string Reset = "Reset";
        public const string Set = "Set";
    }

    public static class VerbsData
    {
        public const string Backup = "Backup";
        public const string Dismount = "Dismount";
        public const string Mount = "Mount";
        public const string Restore = "Restore";
    }

    public static class VerbsLifecycle
    {
        public const string Disable = "Disable";
        public const string Enable = "Enable";
        public const string Start = "Start";
    }
}
