using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;
using Valmebex.Common;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Microsoft.Win32;

namespace Dp.Client {
	/// <summary>
	/// Service manager abstraction layer.
	/// </summary>
	public class ServiceManager : ServiceManagerBase {

		#region Fields

		PoSh _ps = new PoSh();

		#endregion //Fields

		#region Constructors

		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManager() {

			Refresh();

		}

		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManager(IComputer icomputer) {

			MyIComputer = icomputer;

		}

		#endregion //Constructors

		#region Publics

		/// <summary>
		/// Computer on which the service is managed.
		/// </summary>
		public IComputer MyIComputer { get; set; }

		/// <summary>
		/// Errors encountered during PowerShell operations.
		/// </summary>
		public System.Collections.Generic.List<System.Management.Automation.ErrorRecord> Errors { get; set; }

		#endregion Publics

		#region Methods

		/// <summary>
		/// Refresh the data in this object.
		/// </summary>
		public async Task RefreshAsync() {
			try {
				if ((MyIComputer == null) || MyIComputer.IsLocalComputer) {
					Refresh();
					return;
				} else {
					// Only the status flags are copied from the remote result onto this instance.
					var tmp = await RefreshAsyncHelper<ServiceManager>(MyIComputer.Credential, MyIComputer.Name);
					IsInstalled = tmp.IsInstalled;
					IsRunning = tmp.IsRunning;
					IsStopped = tmp.IsStopped;
				}
			}
			catch (Exception ex) {
				// Failures are traced and swallowed, so callers see the previous or default state
				// rather than an exception.
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}

		/// <summary>
		/// Refreshes asynchronously the data in this object.
		/// </summary>
		protected async Task<T> RefreshAsyncHelper<T>(PSCredential credential, string computerName) where T : new() {
			var sm = new T();
			try {
				var computers = new List<string> { computerName };
				var type = TsmServiceType.SqlWriter.ToString();
				if (GetType() == typeof(ServiceManagerCAD)) {
					type = "Cad";
				} else if (GetType() == typeof(ServiceManagerAgent)) {
					type = "Agent";
				}
				var action = string.Empty;
				// The remote query asks for this manager's service type with an empty action,
				// so it reads status without starting or stopping anything.
				var sparams = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiRequestedServiceType", type, "PiServiceAction", action);
				var cmdline = string.Format(@"Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiServiceManager", sparams);
				var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, cmdline, computers, credential, null, null, null);
				if (results.Item2.Count > 0) {
					// Errors is created lazily and is shared with RunOperationAsync, so records
					// from successive calls pile up until a caller clears it.
					if (Errors == null) { Errors = new List<ErrorRecord>(); }
					Errors.AddRange(results.Item2);
				}
				// Only the first returned object is used; if the remote call yields nothing, the
				// freshly constructed T is returned with its default values.
				var baseObjects = _ps.GetBaseObjectList<T>(results.Item1);
				if (baseObjects.Count > 0) { sm = baseObjects[0]; }
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return sm;
		}

		/// <summary>
		/// Start or Stop services.
		/// </summary>
		public async Task<bool> RunOperationAsync(string operation) {
			var isSuccess = false;
			try {
				var computers = new List<string>();
				// MyIComputer must be set; a null computer throws here and the method reports
				// false.
				computers.Add(MyIComputer.Name);
				var type = string.Empty;
				// Exact type comparison, not "is": a subclass of these types gets an empty service
				// type.
				if (GetType() == typeof(ServiceManagerCAD)) {
					type = "Cad";
				} else if (GetType() == typeof(ServiceManagerAgent)) {
					type = "Agent";
				} else if (GetType() == typeof(ServiceManagerSqlWriter)) {
					type = TsmServiceType.SqlWriter.ToString();
				}
				var sparams = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiRequestedServiceType", type, "PiServiceAction", operation);
				var cmdline = string.Format(@"Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiServiceManager", sparams);
				var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, cmdline, computers, MyIComputer.Credential, null, null, null);
				if (results.Item2.Count > 0) {
					if (Errors == null) { Errors = new List<ErrorRecord>(); }
					Errors.AddRange(results.Item2);
				}
				// The remote command is expected to return a Boolean; with no output or an
				// exception the result stays false.
				var baseObjects = _ps.GetBaseObjectList<System.Boolean>(results.Item1);
				if (baseObjects.Count > 0) { isSuccess = baseObjects[0]; }
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return isSuccess;
		}

		#endregion //Methods

	} //ServiceManager

	/// <summary>
	/// Service manager abstraction layer for the Client Acceptor service.
	/// </summary>
	public class ServiceManagerCAD : ServiceManager {

		#region -------------------- Constructors ------------------------

		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManagerCAD(IComputer icomputer = null) : base(icomputer) {
			try {
				var config = new CustomConfiguration();
				if ((config != null) && (config.Settings != null)) {
					Initialize(config.Settings.ClientAcceptorServiceName);
				}
				// Only a null computer triggers a local refresh; a computer that is local but
				// passed in explicitly stays unrefreshed until RefreshAsync is called.
				if (icomputer == null) {
					Refresh();
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}

		#endregion --------------------------------------------

	} //ServiceManagerCAD

	/// <summary>
	/// Service manager abstraction layer for the Agent service.
	/// </summary>
	public class ServiceManagerAgent : ServiceManager {
		#region -------------------- Constructors ------------------------

		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManagerAgent(IComputer icomputer = null) : base(icomputer) {
			try {
				var config = new CustomConfiguration();
				if ((config != null) && (config.Settings != null)) {
					Initialize(config.Settings.ClientAgentServiceName);
				}
				if (icomputer == null) {
					Refresh();
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}

		}
		#endregion --------------------------------------------
	} //ServiceManagerAgent

	/// <summary>
	/// Service for SQL Server VSS Writer.
	/// </summary>
	public class ServiceManagerSqlWriter : ServiceManager {
		#region ------------------------ Fields ------------------------------
		/// <summary>
		/// The SQL VSS Writer's VSS display name.
		/// </summary>
		public const string _sqlServerVssWriterDisplayNameDefault = "SQL Server VSS Writer";

		/// <summary>
		/// Main registriy key for Sqlwriter service.
		/// </summary>
		public const string _sqlWriterMainKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\SQLWriter";
		/// <summary>
		/// Name of SqlWriting service.
		/// </summary>
		public const string _serviceName = "SQLWriter";
		/// <summary>
		/// Name of Registry Value to indicate service configured start mode.
		/// </summary>
		public const string _start = "Start";
		/// <summary>
		/// Automatic Start - registry service start value number.
		/// </summary>
		public const int AUTOMATIC = 2;
		/// <summary>
		/// Manual Start - registry service start value number.
		/// </summary>
		public const int MANUAL = 3;

		#endregion --------------------------------------------

		#region ------------------------ Methods -----------------------------
		/// <summary>
		/// If Sqlwriter service start is aumatic. 
		/// </summary>
		public bool IsAutomaticStart() {
			return StartType == AUTOMATIC;
		}

		#endregion --------------------------------------------
		#region -------------------- Constructors ------------------------
		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManagerSqlWriter() {
			// The base parameterless constructor has already called Refresh before Initialize sets
			// the service name here.
			Construct(null);
		}
		/// <summary>
		/// Constructor the class.
		/// </summary>
		public ServiceManagerSqlWriter(IComputer icomputer = null) : base(icomputer) {
			Construct(icomputer);
		}

		private void Construct(IComputer icomputer) {
			try {
				Initialize(_serviceName);
				// Unlike the CAD and Agent constructors, an explicitly passed local computer is
				// refreshed as well.
				if ((icomputer == null) || icomputer.IsLocalComputer) {
					Refresh();
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}
		#endregion --------------------------------------------

		#region ------------------------ Publics -----------------------------
		/// <summary>
		/// Service's Start type as a number.
		/// </summary>
		public int StartType { get; set; }

		/// <summary>
		/// Set Service's start type
		/// </summary>
		/// <param name="value">Registry service start value number (e.g. AUTOMATIC or MANUAL).</param>
		public void SetServiceStartType(int value) {
			SetValueInt(_sqlWriterMainKey, _start, value);
		}

		#endregion --------------------------------------------
		#region ------------------- Support Methods --------------------------

		int GetValueInt(string keyName, string valueName, int defaultValue) {
			var res = defaultValue;
			try {
				// Read from the HKLM key of MyIComputer (the local machine's when it is null or local).
				// A missing key gives null and a missing value the default; Convert.ToInt32 turns null into 0.
				if ((MyIComputer == null) || MyIComputer.IsLocalComputer) {
					res = Convert.ToInt32(Registry.GetValue(keyName, valueName, defaultValue));
				} else {
					using (var hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, MyIComputer.Name))
					using (var key = hklm.OpenSubKey(keyName.Substring(keyName.IndexOf('\\') + 1))) {
						res = Convert.ToInt32(key?.GetValue(valueName, defaultValue));
					}
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return res;
		}

		void SetValueInt(string keyName, string valueName, int value) {
			try {
				// Written as a DWORD to the HKLM key of MyIComputer (the local machine's when it is
				// null or local); this needs write access to that HKLM, and failures are only traced.
				if ((MyIComputer == null) || MyIComputer.IsLocalComputer) {
					Registry.SetValue(keyName, valueName, value, RegistryValueKind.DWord);
				} else {
					using (var hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, MyIComputer.Name))
					using (var key = hklm.CreateSubKey(keyName.Substring(keyName.IndexOf('\\') + 1))) {
						key.SetValue(valueName, value, RegistryValueKind.DWord);
					}
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}

		/// <summary>
		/// Refresh the data in this object.
		/// </summary>
		public new void Refresh() {
			// "new" hides rather than overrides: a call made through a ServiceManager reference
			// runs the base Refresh, and StartType is not read.
			base.Refresh();
			// A missing value or failed read leaves StartType at 0, which matches neither
			// AUTOMATIC (2) nor MANUAL (3).
			StartType = GetValueInt(_sqlWriterMainKey, _start, 0);
		}
		#endregion --------------------------------------------

		#region ------------------- Remotable/Async Methods --------------------------

		/// <summary>
		/// Refresh the data in this object.
		/// </summary>
		public new async Task RefreshAsync() {
			try {
				if ((MyIComputer == null) || MyIComputer.IsLocalComputer) {
					Refresh();
					return;
				} else {
					var tmp = await RefreshAsyncHelper<ServiceManagerSqlWriter>(MyIComputer.Credential, MyIComputer.Name);
					IsInstalled = tmp.IsInstalled;
					IsRunning = tmp.IsRunning;
					IsStopped = tmp.IsStopped;
					// StartType is filled from the remote object, unlike the base RefreshAsync,
					// which copies only the three status flags.
					StartType = tmp.StartType;
				}
			}
			catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
		}
		#endregion --------------------------------------------
	} //ServiceManagerSqlWriter

} //Dp.Client
