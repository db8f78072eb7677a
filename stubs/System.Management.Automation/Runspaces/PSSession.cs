// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
namespace System.Management.Automation.Runspaces
{
    public class PSSession
    {
        public string ComputerName { get; set; }
    }
}
