/*
 * Registers this assembly's MMC snap-in when run by the .NET install utility.
 */
using System.Configuration.Install;
using Microsoft.Win32;
using System.ComponentModel;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux
{
	[RunInstaller(true)]
	public class InstallUtilSupport : SnapInInstaller
	{
		public InstallUtilSupport()
		{
		}
	}
}
