/*
 * Fills install, version and media properties either locally or, for a remote computer, from a
 * PowerShell cmdlet run with that computer's credential. The parameterless constructor refreshes
 * at once through the inherited Refresh, while the Computer constructor waits for RefreshAsync.
 * RefreshAsync takes the local path when Computer is null or local. Otherwise it asks
 * RefreshAsyncHelper for a remote copy and copies its properties onto this instance. Exceptions
 * are traced rather than thrown, so a failed remote query leaves the properties as they were.
 */
using Valmebex.Common;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using Valmebex.Diagnostics.Tracing;

namespace Dp.Client
{
	public class DpExchangeManager : DpExchangeManagerBase
	{
		private fm.PowerShellSupport.PoSh _ps = new fm.PowerShellSupport.PoSh();

		/// <summary>
		/// Each remote query replaces these with the error records it got back, and ErrorMessage is
		/// formatted from them.
		/// </summary>
		public List<ErrorRecord> Errors { get; set; }
		public string ErrorMessage { get; set; }

		public Valmebex.Model.IComputer Computer { get; set; }

		public DpExchangeManager() 
		{ 
			this.Refresh();
		}

		public DpExchangeManager(Valmebex.Model.IComputer Computer)
		{
			this.Computer = Computer;
		}

		public async Task RefreshAsync()
		{
			try
			{
				DpExchangeManager res = null;
				if (this.Computer == null || this.Computer.IsLocalComputer)
				{
					this.Refresh();
					return;
				}
				else
				{
					res = await this.RefreshAsyncHelper(this.Computer.Credential, this.Computer.Name);

				}
				// A null result, whether from an empty reply or a failed query, leaves every
				// property unchanged.
				if (res != null)
				{
					this.Version = res.Version;
					this.IsInstalled = res.IsInstalled;
					this.NodeName = res.NodeName;
					this.ServerName = res.ServerName;
					this.ServerType = res.ServerType;
					this.LanguagePacks = res.LanguagePacks;

					this.FcmComponentName = res.FcmComponentName;
					this.MediaPath = res.MediaPath;
					this.IsOnMedia = res.IsOnMedia;
					this.VersionOnMediaString = res.VersionOnMediaString;
					this.VersionOnMedia = res.VersionOnMedia;
					this.VersionInstalled = res.VersionInstalled;
					this.UpdateIsAvailableOnMedia = res.UpdateIsAvailableOnMedia;
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}

		private async Task<DpExchangeManager> RefreshAsyncHelper(PSCredential credential, string computerName)
		{
			DpExchangeManager result = null;

			try
			{
				var names = new List<String>();
				names.Add(computerName);
				// The cmdlet and its argument are fixed, and computerName only picks the target
				// through the names list.
				var cmd = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpExchangeManager");
				var res = await _ps.GetPowerShellResultsAsync(false, false, false, true, cmd, names, credential);
				this.Errors = res.Item2;
				this.ErrorMessage =_ps.GetErrorMessage(FmString.Error, res.Item2);
				var poShObject = res.Item1;

				// The output mixes manager objects and plain strings. The strings become the
				// language pack names of the first manager object, and any further manager objects
				// are ignored.
				var resultList = _ps.GetBaseObjectList<DpExchangeManager>(poShObject);
				var languages = _ps.GetPsObjectOfType<string>(poShObject);
				var strlanguages = languages.Select(psObj => psObj.ToString()).ToList();
				if (resultList.Count > 0)
				{
					result = resultList[0];
					result.LanguagePacks = strlanguages;
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
			}

            return result;
		}
	}
}
