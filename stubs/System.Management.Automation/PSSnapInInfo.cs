// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSSnapInInfo
    {
        internal PSSnapInInfo()
        {
        }

        public string Name { get; }

        public string Description { get; }

        public Version Version { get; }

        public string ModuleName { get; }

        public Version PSVersion { get; }

        public string Vendor { get; }

        public string ApplicationBase { get; }

        public string AssemblyName { get; }

        public Collection<string> Formats { get; } = new Collection<string>();

        public Collection<string> Types { get; } = new Collection<string>();
    }

    public class PSSnapInException : RuntimeException
    {
        public PSSnapInException(string message) : base(message)
        {
        }
    }
}
