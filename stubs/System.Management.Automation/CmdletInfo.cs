// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. The objects Get-Command writes for cmdlets come back from pwsh as these.
namespace System.Management.Automation
{
    public abstract class CommandInfo
    {
        internal CommandInfo(string name, string moduleName)
        {
            Name = name;
            ModuleName = moduleName;
        }

        public string Name { get; }

        public string ModuleName { get; }

        public abstract string Definition { get; }

        public override string ToString() => Name;
    }

    public class CmdletInfo : CommandInfo
    {
        readonly string _definition;

        internal CmdletInfo(string name, string moduleName, string definition) : base(name, moduleName)
        {
            _definition = definition;
        }

        public override string Definition => _definition;
    }
}
