// Stand-in for System.Management.Automation (PowerShell's engine assembly): declarations the
// cmdlets compile against. Inside pwsh the real assembly takes its place by name.
using System.Security;

namespace System.Management.Automation.Host
{
    public abstract class PSHost
    {
        public abstract PSHostUserInterface UI { get; }
    }

    public abstract class PSHostUserInterface
    {
        public abstract void WriteLine(string value);

        public abstract void WriteErrorLine(string value);

        public abstract string ReadLine();

        public abstract SecureString ReadLineAsSecureString();
    }
}
