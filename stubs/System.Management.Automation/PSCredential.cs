// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
using System.Security;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }

        public SecureString Password { get; }
    }
}
