/*
 * Implements PowerShell cmdlets for file-system backup settings, built on a chain of base classes
 * that each turn their own parameters into one shared IFsContext. Each layer's GetContext hides
 * rather than overrides its parent's, calls base.GetContext first and then copies in only the
 * parameters it owns, so values set by deeper layers replace those set earlier. The root layer
 * reads the file-system configuration file for backup destination and snapshot commands, and
 * installs a password prompt callback unless Private is given. Each concrete cmdlet asks a factory
 * for a capability object, builds the context, makes one capability call and turns a non-zero RC
 * into a PowerShell error record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.FileSystem;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
	#region Base cmdlets
	///<summary>Cmdlet base class.</summary>
	public class FileSystemBaseCmdlet : PSCmdlet
	{
        #region Accessors
        /// <summary>TSM password will not be persisted when set.</summary>
        [Parameter(Mandatory = false)]
		public SwitchParameter Private;

        /// <summary>Suppresses interactive password prompts.</summary>
        [Parameter(Mandatory = false)]
		public SwitchParameter Force;

        #endregion Accessors
        #region Helper class
        /// <summary>
        /// Pairs a numeric return code with message lines, the same shape as the context status
        /// that HandleErrorReporting reads.
        /// </summary>
        internal class FmCmdletStatus
		{
			public int RC { get; set; }
			public List<string> Messages { get; set; }
		}
        #endregion Helper class
        #region methods

        /// <summary>Will set the base class context and populate it with base class properties.</summary>
        public IFsContext GetContext()
        {
            // Filled in two stages: first from the Private and Force switches, then from the
            // configuration file, so derived layers can overwrite any of it afterwards.
            IFsContext context = new FsContext();
			try
			{
				context.Private = Private.IsPresent;
				// With Private the password is not kept, so no prompt callback is installed;
				// otherwise Force decides whether the callback may prompt at all.
				if (!Private.IsPresent)
				{
					TsmPasswordCheck(context, Force.IsPresent);
				}

				// Default destination, kept when the configuration file cannot be loaded or the
				// client runs in standalone mode.
				string backupDestination = "Local".ToUpper();
				string preProcessingCmd = "";
				string postProcessingCmd = "";

                Dp.Client.FsConfigFileUtils fsConfigFileUtils = new Dp.Client.FsConfigFileUtils();
                FsConfigFile fsConfigFile = fsConfigFileUtils.Load(Valmebex.Common.Files.DpFileSystemCfgFile);
				if (fsConfigFile != null)
				{
                    Dp.Client.OemLayer oemLayer = new Dp.Client.OemLayer();
                    // In standalone mode the configured destination is ignored and the default
                    // LOCAL stays.
                    if (!oemLayer.InStandaloneMode)
                    {
                        backupDestination = fsConfigFile.BackupDestination;
                        // Only the three known values are upper-cased; any other configured value
                        // passes through as written, e.g. "both" becomes "BOTH" but "Disk" stays
                        // "Disk", and a null value stays null.
                        if ((String.Compare(backupDestination, "TSM", true) == 0)
                        || (String.Compare(backupDestination, "Local", true) == 0)
                        || (String.Compare(backupDestination, "Both", true) == 0))
                        {
                            backupDestination = backupDestination.ToUpper();
                        }
                    }
				}

				// Read outside the null check, so when the file did not load both commands become
				// null instead of the empty strings set above.
				preProcessingCmd = fsConfigFile?.PreSnapshotCmd;
				postProcessingCmd = fsConfigFile?.PostSnapshotCmd;

				context.BackupDestination = backupDestination;
				context.PreSnapshotCmd = preProcessingCmd;
				context.PostSnapshotCmd = postProcessingCmd;
				// Always false at this layer; only BaseCmdletFileSystemG1G2G4G6 sets it from the
				// Offload switch.
				context.Offload = false;
			}
            catch (Exception ex)
            {
                // Writes a non-terminating error naming the configuration file and then rethrows,
                // so callers get both the record and the exception.
                Tm.TraceException(Tm.TraceFm, ex);
                WriteError(new ErrorRecord(ex, "FileSystemBaseCmdlet::GetContext", ErrorCategory.ReadError, Valmebex.Common.Files.FsConfigFile));
                throw;
            }
			return context;
		}

		/// <summary>
		/// Builds one message with "RC: n" on the first line and each status message on its own
		/// line, and uses the RC text as the error id; e.g. RC 5 with messages "a" and "b" gives
		/// "RC: 5", "a", "b" with id "5". Requires context.Status and its Messages list to be
		/// non-null.
		/// </summary>
		public void HandleErrorReporting(IFsContext context, ErrorCategory errorCategory)
		{
			string rc = string.Format("{0}", context.Status.RC);
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("RC: {0}", rc));
			foreach (string s in context.Status.Messages)
			{
				sb.AppendLine(s);
			}

			Exception ex = new Exception(sb.ToString());
			WriteError(new ErrorRecord(ex, rc, errorCategory, context));
		}

								///<summary>Will resolve file name and path info from PS convention to absolute path.</summary>
		public string GetResolvedPathFromPS(string filename)
		{
			try
			{
				// A null name is returned as null, so optional path parameters that were never set
				// stay null in the context.
				if(null != filename)
				{
					ProviderInfo info = null;
					System.Collections.ObjectModel.Collection<string> filenames = null;
					Tm.TraceInformation(Tm.TraceFm, "Call GetResolvedProviderPathFromPSPath('{0}')", filename);
					filenames = GetResolvedProviderPathFromPSPath(filename, out info);
					// A wildcard path can resolve to several files; only the first is kept, and an
					// empty result leaves the input string unchanged.
					if (null != filenames && 0 < filenames.Count)
					{
						filename = filenames[0];
					}
					Tm.TraceInformation(Tm.TraceFm, "GetResolvedProviderPathFromPSPath returned filename = '{0}'", filename);
				}
			}			
			catch (ItemNotFoundException)
			{
				// A path to a file that does not exist yet, such as a new log file, still gets
				// converted to an absolute provider path here instead of failing.
				Tm.TraceInformation(Tm.TraceFm, "Call GetUnresolvedProviderPathFromPSPath('{0}')", filename);
				filename = GetUnresolvedProviderPathFromPSPath(filename);
				Tm.TraceInformation(Tm.TraceFm, "GetUnresolvedProviderPathFromPSPath returned '{0}'", filename);
			}												
			catch (Exception ex)
			{
				// Any error other than a missing item propagates to the caller, which records it
				// against the specific parameter.
				Tm.TraceException(Tm.TraceFm, ex);
				throw;
			}
			return filename;
		}

		/// <summary>Initialize the TsmPwd Callback if the context has none yet.</summary>
		public void TsmPasswordCheck(IFsContext context, bool bForce, bool bFirst = true)
        {            
            // Installs the callback only once; a callback already on the context is kept as is.
            if (null == context.TsmPwdCallbackFunc)
            {
				TSMLoginInfoCheck TsmPwdCallback = null;
				// The lambda captures bForce and bFirst, so bFirst is shared by every call of this
				// one callback: with Force only the first call writes a SecurityError and later
				// calls stay silent.
				context.TsmPwdCallbackFunc = TsmPwdCallback ?? (TsmPwdCallback = (PasswordCheckType checkType, string strNodeName, ref string strPwd) =>
				{
					int rc = 0;
					if (bForce)
					{
						if (bFirst)
						{
							WriteError(new ErrorRecord(new Exception(), "TsmPasswordCheck", ErrorCategory.SecurityError, strNodeName));
							bFirst = false;
						}
					}
					else
					{
						// CHECK_PWD asks once for the existing password; SET_PWD asks for a new
						// one twice; any other check type leaves strPwd untouched.
						if (PasswordCheckType.CHECK_PWD == checkType)
						{
							this.Host.UI.WriteLine(String.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputPassword"), strNodeName, "TSM"));
							System.Security.SecureString secPassword = this.Host.UI.ReadLineAsSecureString();
							strPwd = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword);
						}
						else
							if (PasswordCheckType.SET_PWD == checkType)
						{
							string pw1 = null, pw2 = null;
							// Repeats until both entries compare equal with case-sensitive
							// String.Compare; a mismatch prompts for the pair again.
							do
							{
								this.Host.UI.WriteLine(String.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputNewPassword"), strNodeName, "TSM"));
								System.Security.SecureString secPassword1 = this.Host.UI.ReadLineAsSecureString();
								this.Host.UI.WriteLine(String.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"), strNodeName, "TSM"));
								System.Security.SecureString secPassword2 = this.Host.UI.ReadLineAsSecureString();
								pw1 = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword1);
								pw2 = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword2);
							} while (0 != String.Compare(pw1, pw2));

							// When the entry converts to null the caller's strPwd is left as it
							// was.
							if (null != pw1)
							{
								strPwd = pw1;
							}
						}
					}
					// Returns 0 on every path; the password itself goes back through the ref
					// parameter.
					return rc;
				});
            }
        }
        #endregion methods
    }
	#endregion Base cmdlets
	#region Derived cmdlet base classes
	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1 : FileSystemBaseCmdlet
	{
		[ValidateNotNullOrEmpty]
		[Parameter(Mandatory = false)]
		public string ConfigFile { get; set; }

		[Parameter(Mandatory = false)]
		[ValidateNotNullOrEmpty]
		public string LogFile { get; set; }

		[ValidateNotNullOrEmpty]
		[Parameter(Mandatory = false)]
		public string LogPrune { get; set; }

		[ValidateNotNullOrEmpty]
		[Parameter(Mandatory = false)]
		public string TraceFile { get; set; }

		[Parameter(Mandatory = false)]
		public string[] TraceFlags { get; set; }



		/// <summary>
		/// Each path parameter is handled in its own try block so the error record names the
		/// parameter that failed before the exception is rethrown.
		/// </summary>
		internal IFsContext GetContext()
		{
			IFsContext context = base.GetContext();
			try
			{
				// An unset ConfigFile resolves to null and overwrites nothing useful, since the
				// root context never sets a config file.
				context.ConfigFile = GetResolvedPathFromPS(ConfigFile);
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, "BaseCmdletFileSystemG1::GetContext", ErrorCategory.InvalidArgument, ConfigFile));
				throw;
			}
			try
			{
				context.LogFile = GetResolvedPathFromPS(LogFile);
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, "BaseCmdletFileSystemG1::GetContext", ErrorCategory.InvalidArgument, LogFile));
				throw;
			}
			try
			{
				// Only a non-empty value is copied, leaving whatever the context already held
				// otherwise.
				if (!String.IsNullOrEmpty(LogPrune))
				{
					context.LogPrune = LogPrune;
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, "BaseCmdletFileSystemG1::GetContext", ErrorCategory.InvalidArgument, LogPrune));
				throw;
			}
			try
			{
				context.TraceFile = GetResolvedPathFromPS(TraceFile);
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, "BaseCmdletFileSystemG1::GetContext", ErrorCategory.InvalidArgument, TraceFile));
				throw;
			}
			try
			{
				// The null-conditional comparison is false when TraceFlags is null, so nothing is
				// set; e.g. flags "a" and "b" are stored as "a,b".
				if (0 < TraceFlags?.Length)
				{
					context.TraceFlags = String.Join(",", TraceFlags);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, "BaseCmdletFileSystemG1::GetContext", ErrorCategory.InvalidArgument, TraceFlags));
				throw;
			}
			return context;
		}
	}

	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1G2 : BaseCmdletFileSystemG1
	{
        #region Accessors

		/// <summary>TSM node name for authentication.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string TsmNode { get; set; }

        /// <summary>
        /// Holds the raw parameter text; the getter below resolves it to an absolute path on every
        /// read and returns null when unset.
        /// </summary>
        string _tsmOptFile;
		/// <summary>Specifies the user options file for TSM client authentication.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string TsmOptFile
		{ 
            get
            {
                return GetResolvedPathFromPS(_tsmOptFile);
            }
            set
            {
                _tsmOptFile = value;
            }
		}

        		/// <summary>TSM node password.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string TsmPassword { get; set; }

        #endregion Accessors
        #region methods

		/// <summary>
		/// Unlike the G1 layer, an error here is written as a non-terminating record and the partly
		/// filled context is still returned instead of throwing.
		/// </summary>
		internal new IFsContext GetContext()
		{
			IFsContext context = base.GetContext();
			try
			{
				if (!String.IsNullOrEmpty(TsmNode))
				{
					context.TsmNodename = TsmNode;
				}
				if (!String.IsNullOrEmpty(TsmOptFile))
				{
					context.TsmOptFile = TsmOptFile;
				}
				if (!String.IsNullOrEmpty(TsmPassword))
				{
					context.TsmPassword = TsmPassword;
				}
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}
			return context;
		}
        #endregion methods
    }//class
	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1G2G4G6 : BaseCmdletFileSystemG1G2
    {
        #region Accessors
		/// <summary>Set offloading of pre and post processing commands.</summary>
		[Parameter(Mandatory = false)]
		public SwitchParameter Offload;

        /// <summary>Command to run before imaging.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string PreSnapshotCmd { get; set; }

        /// <summary>Command to run after imaging.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string PostSnapshotCmd { get; set; }

        /// <summary>Setting for destination of backup objects.</summary>
		[ValidateNotNullOrEmpty, ValidateSet(new string[] {"LOCAL", "TSM", "BOTH"}), Parameter(Mandatory = false)]
		public string BackupDestination { get; set; }

        #endregion Accessors
        #region methods

        /// <summary>
        /// Overlays snapshot commands, destination and offload on top of the node settings from
        /// BaseCmdletFileSystemG1G2.
        /// </summary>
        internal new IFsContext GetContext()
        {
			IFsContext context = base.GetContext();
			try
			{
				if (!String.IsNullOrEmpty(PreSnapshotCmd))
				{
					context.PreSnapshotCmd = PreSnapshotCmd;
				}
				if (!String.IsNullOrEmpty(PostSnapshotCmd))
				{
					context.PostSnapshotCmd = PostSnapshotCmd;
				}
				// A given parameter wins; when the parameter is absent the else branch sets LOCAL,
				// replacing the destination read from the configuration file by the root layer.
				if (string.Compare(BackupDestination, "TSM", true) == 0
				|| string.Compare(BackupDestination, "Local", true) == 0
				|| string.Compare(BackupDestination, "Both", true) == 0)
				{
					context.BackupDestination = BackupDestination.ToUpper();
				}
				else
				{
					context.BackupDestination = "Local".ToUpper();
				}
				// The switch converts to a bool, so Offload is false unless the switch is present.
				context.Offload = Offload;
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}
			return context;
        }
        #endregion methods
	}//class

	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1G2G3G6 : BaseCmdletFileSystemG1G2
	{
        #region Accessors
		/// <summary>Node name for the Taltavel backup server.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string FromServer { get; set; }

        #endregion Accessors
        #region methods
        /// <summary>Build context</summary>
        internal new IFsContext GetContext()
		{
			// Adds only FromServer, and only when it is non-empty, on top of the node settings.
			IFsContext context = base.GetContext();
			try
			{
				if (!String.IsNullOrEmpty(FromServer))
				{
					context.FromServer = FromServer;
				}
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}
			return context;
		}
        #endregion methods
    }//class

	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1G2G3G5G6 : BaseCmdletFileSystemG1G2
	{
		/// <summary>
		/// DateTime.MinValue marks the point-in-time date and time as not given, which GetContext
		/// tests before formatting them.
		/// </summary>
		public BaseCmdletFileSystemG1G2G3G5G6()
		{
			FromServer = null;
			PITTime = DateTime.MinValue;
			PITDate = DateTime.MinValue;
			BackupDestination = null;
		}

        #region Accessors

        /// <summary>
        /// Narrower than the backup cmdlets' set: BOTH is not accepted for this layer.
        /// </summary>
        [Parameter(Mandatory = false), ValidateNotNullOrEmpty, ValidateSet(new string[] {"LOCAL", "TSM"})]
		public string BackupDestination { get; set; }

		/// <summary>Node name for the Taltavel backup server.</summary>
		[Parameter(Mandatory = false), ValidateNotNullOrEmpty]
		public string FromServer { get; set; }

		/// <summary>Cancel bare metal restore. Skip Instant Restore and proceed with traditional restore operation.</summary>
		[Parameter(Mandatory = false)]
		public SwitchParameter NoInstantRestore;

		/// <summary>The date that is used by the TSM server to locate the appropriate backup version for restoration. Date must be in Windows default style.</summary>
		[Parameter(Mandatory = false), ValidateNotNullOrEmpty]
		public System.DateTime PITDate { get; set; }

		/// <summary>The time that is used by the TSM server to locate the appropriate backup version for restoration. Time must be in Windows default style.</summary>
		[Parameter(Mandatory = false), ValidateNotNullOrEmpty]
		public System.DateTime PITTime { get; set; }

		/// <summary>Suppress the message prompt within the wizard.</summary>
		[Parameter(Mandatory = false)]
		public SwitchParameter NoPrompt;

        #endregion Accessors
        #region methods

        /// <summary>Build context</summary>
        internal new IFsContext GetContext()
		{
			IFsContext context = base.GetContext();
			try
			{

				// Same rule as the backup layer: a missing or unknown value falls back to LOCAL,
				// overriding the configuration file value.
				if (String.Compare(BackupDestination, "TSM", true) == 0
				|| String.Compare(BackupDestination, "Local", true) == 0)
				{
					context.BackupDestination = BackupDestination.ToUpper();
				}
				else
				{
					context.BackupDestination = "Local".ToUpper();
				}

				if (!String.IsNullOrEmpty(FromServer))
            	{
					context.FromServer = FromServer;
				}
				
				// Instant restore is on unless NoInstantRestore is present.
				context.InstantRestore = !NoInstantRestore;
				
				if (DateTime.MinValue != PITDate)
				{
					// Formatted with the invariant short date pattern, month/day/year with
					// two-digit month and day, regardless of the session culture.
					context.PITDate = PITDate.ToString("d", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				}
				if (DateTime.MinValue != PITTime)
				{
					// The invariant long time pattern is 24-hour; a time of 2:05:09 PM becomes
					// "14:05:09".
					context.PITTime = PITTime.ToString("T", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				}
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}
			return context;
		}
        #endregion methods
	}//class

	///<summary>Cmdlet base class.</summary>
	public class BaseCmdletFileSystemG1G2G7 : BaseCmdletFileSystemG1G2
	{
		/// <summary>
		/// Null means the retention value was not given, so GetContext leaves the context's policy
		/// values alone.
		/// </summary>
		public BaseCmdletFileSystemG1G2G7()
		{
			VersRetain = null;
			DaysRetain = null;
		}

        #region Accessors

        /// <summary>
        /// Accepts a run of digits or a word starting "nol"; PowerShell applies ValidatePattern
        /// case-insensitively, so "NOLimit" passes, and the pattern is unanchored so a match
        /// anywhere in the string is enough. The text is passed on unchanged.
        /// </summary>
        [Parameter(Mandatory = false, HelpMessage=" 2|Number|NOLimit "), ValidatePattern(@"\b\d+|nol(i|im|imi|imit)*\b")]
		public string VersRetain { get; set; }

		/// <summary>
		/// Same form as VersRetain, but the digit run is one to four digits long.
		/// </summary>
		[Parameter(Mandatory = false, HelpMessage=" 30|Number|NOLimit "), ValidatePattern(@"\b\d{1,4}|nol(i|im|imi|imit)*\b")]
		public string DaysRetain { get; set; }

        #endregion Accessors
        #region methods

		/// <summary>
		/// Copies each retention value only when non-empty, on top of the node settings from
		/// BaseCmdletFileSystemG1G2.
		/// </summary>
		internal new IFsContext GetContext()
		{
			IFsContext context = base.GetContext();
			try
			{
				if (!String.IsNullOrEmpty(VersRetain))
				{
					context.PolicyVersRetain = VersRetain;
				}
				if (!String.IsNullOrEmpty(DaysRetain))
				{
					context.PolicyDaysRetain = DaysRetain;
				}
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}
			return context;
		}
        #endregion methods
    }//class
    #endregion Derived cmdlet base classes
    #region Derived cmdlet classes
    ///<summary>Resets a previously set TSM password (need to have previously stored the TSM 
    ///password in internal storage) in the internal storage, given old password and new 
    ///password values.</summary>
    [Cmdlet(VerbsCommon.Reset, "FcmFsTsmPassword")]
	public class ResetFcmFsTsmPassword : BaseCmdletFileSystemG1
    {
        #region Accessors
        ///<summary>Old TSM password.</summary>
        [Alias("OldPw")]
		[Parameter(Position = 0, Mandatory = false)]		
		public string OldPassword { get; set; }

        ///<summary>New TSM password.</summary>
        [Alias("NewPw")]
		[Parameter(Position = 1, Mandatory = false)]
		public string NewPassword { get; set; }

		///<summary>TSM verify password.</summary>
		[Parameter(Position = 2, Mandatory = false)]
		[Alias("VerifyPw")]
		public string VerifyPassword { get; set; }

        #region Not API exposed
        /// <summary>TSM node name for authentication.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string TsmNode { get; set; }

        /// <summary>
        /// Holds the raw text; the getter resolves it to an absolute path on every read.
        /// </summary>
        string _tsmOptFile;
		/// <summary>Specifies the user options file for TSM client authentication.</summary>
		[ValidateNotNullOrEmpty, Parameter(Mandatory = false)]
		public string TsmOptFile
		{ 
            get
            {
                return GetResolvedPathFromPS(_tsmOptFile);
            }
            set
            {
                _tsmOptFile = value;
            }
		}

        #endregion Not API exposed
        #endregion Accessors

        #region methods
        protected override void ProcessRecord()
		{
			string api = "Reset-FcmFsTsmPassword";
			try
			{
				base.ProcessRecord();

				ICapabilityManagerFileSystem capability = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.CreatePosh();
				// Resolves to the BaseCmdletFileSystemG1 layer, which also runs the root layer and
				// so installs the password callback unless Private is set.
				IFsContext context = GetContext();
				
				// Set here because this cmdlet derives from BaseCmdletFileSystemG1 and does not
				// get the node settings from BaseCmdletFileSystemG1G2.
				if (!String.IsNullOrEmpty(TsmNode))
				{
					context.TsmNodename = TsmNode;
				}
				if (!String.IsNullOrEmpty(TsmOptFile))
				{
					context.TsmOptFile = TsmOptFile;
				}
				
				// Prompts only when neither Private nor Force is set; with either switch, missing
				// passwords are passed on blank or null.
				if(!Private && !Force)
				{
					if (String.IsNullOrWhiteSpace(OldPassword))
					{
						string sMessage = string.Empty;
						// The empty string fills the node-name slot of the prompt format.
						this.Host.UI.WriteLine(String.Format(FmString.CmdletInputPassword, sMessage, "TSM"));
						System.Security.SecureString secPassword = this.Host.UI.ReadLineAsSecureString();
						OldPassword = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword);
					}

					if (String.IsNullOrWhiteSpace(NewPassword))
					{
						string sMessage = string.Empty;
						string pw1 = null, pw2 = null;
						// Repeats until the new password and its confirmation compare equal,
						// case-sensitively.
						do
						{
							this.Host.UI.WriteLine(String.Format(FmString.CmdletInputNewPassword, sMessage, "TSM"));
							System.Security.SecureString secPassword1 = this.Host.UI.ReadLineAsSecureString();
							this.Host.UI.WriteLine(String.Format(FmString.CmdletConfirmPassword, sMessage, "TSM"));
							System.Security.SecureString secPassword2 = this.Host.UI.ReadLineAsSecureString();
							pw1 = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword1);
							pw2 = Valmebex.Common.StringUtilsEx.ConvertToUnsecureString(secPassword2);
						} while (0 != String.Compare(pw1, pw2));

						if (null != pw1)
						{
							NewPassword = pw1;
						}
					}
				}
				context.TsmPassword = OldPassword;
				context.newTsmPwd = NewPassword;

				IFsStatus contextStatus = new FsStatus()
				{
					RC = 0,
					Messages = new List<string>()
				};
				// Checked only when VerifyPassword is given, using a case-sensitive comparison; a
				// mismatch skips the capability call.
				if (!String.IsNullOrWhiteSpace(VerifyPassword)
				&& 0 != String.Compare(NewPassword, VerifyPassword, false))
				{
					contextStatus.RC = -1;
					contextStatus.Messages.Add("FMF0267E The verify password entered does not match the new password entered..");
					// Stored on the context because HandleErrorReporting reads context.Status, not
					// the local status object.
					context.Status = contextStatus;
				}
				else
				{
					// On this path HandleErrorReporting still reads context.Status, so the
					// reported messages are whatever the capability stored on the context.
					contextStatus = capability.SetTsmPswd(context);
				}

				if(0 != contextStatus.RC)
				{
					HandleErrorReporting(context, ErrorCategory.InvalidResult);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				// Any exception becomes a non-terminating error with the cmdlet name as id and no
				// target object.
				WriteError(new ErrorRecord(ex, api, ErrorCategory.ReadError, null));
			}
		}
        #endregion methods
    }
	///<summary>Add file system VSS binding policies</summary>
	[Cmdlet(VerbsCommon.Add, "FcmFsVssPolicy")]
	public class AddFcmFsVssPolicy : BaseCmdletFileSystemG1
    {
		#region Accessors
		/// <summary>
		/// Sent to the capability as the policy text of the binding policy.
		/// </summary>
		[Parameter(Position = 0, Mandatory = true), ValidateNotNullOrEmpty]
		public string PolicyDefinition { get; set; }

		[Parameter(Mandatory = false), ValidateNotNullOrEmpty]
		public uint? SeqNumber { get; set; }
		#endregion Accessors
		#region methods
		protected override void ProcessRecord()
		{
			string api = "Add-FcmFsVssPolicy";
			try
			{
				base.ProcessRecord();
				ICapabilityManagerFileSystem capability = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.CreatePosh();
				IFsContext context = GetContext();
				IFsStatus contextStatus = new FsStatus();

				// Reuses a policy object already on the context, otherwise creates an empty one to
				// fill in.
				context.vssBindingPolicy = context.vssBindingPolicy
				?? new Capability.Implementations.Common.TsmFcmVssBindingPolicy();

				context.vssBindingPolicy.Policy = PolicyDefinition;
				
				// The sequence number is optional; when given it is sent as its decimal text, e.g.
				// 3 becomes "3".
				if(SeqNumber.HasValue)
				{
					context.vssBindingPolicy.SequenceNumber = SeqNumber.Value.ToString();
				}
				// Only the returned RC decides whether an error is reported; the message text
				// comes from context.Status.
				contextStatus = capability.AddFcmVssBindingPolicy(context);
				if (0 != contextStatus.RC)
				{
					HandleErrorReporting(context, ErrorCategory.InvalidResult);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, api, ErrorCategory.InvalidResult, PolicyDefinition));
			}
		}
		#endregion methods
	}

	///<summary>Lists file system VSS binding policies</summary>
	[Cmdlet(VerbsCommon.Get, "FcmFsVssPolicy")]
	public class GetFcmFsVSSPolicy : BaseCmdletFileSystemG1
	{
		protected override void ProcessRecord()
		{
			string api = "Get-FcmFsVssPolicy";
			try
			{
				base.ProcessRecord();
				ICapabilityManagerFileSystem capability = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.CreatePosh();
				IFsContext context = GetContext();

				// Each returned binding policy is copied into an FcmFsVssPolicy output object,
				// with Policy reported as ManagementClass.
				List<ITsmFcmVssBindingPolicy> c = capability.GetTsmFcVSSBindingPolicy(context);
				foreach (ITsmFcmVssBindingPolicy o in c)
				{
					FcmFsVssPolicy obj = new FcmFsVssPolicy();
					obj.BackupDestination = o.BackupDestination;
					obj.BackupType = o.BackupType;
					obj.Component = o.Component;
					obj.ManagementClass = o.Policy;
					obj.SequenceNumber = o.SequenceNumber;
					obj.Server = o.Server;
					// False writes each object as it is, with no enumeration of its contents.
					WriteObject(obj, false);
				}
				// Status is checked after all objects are written, so any results returned come
				// out before the error record.
				if (0 != context.Status.RC)
				{
					HandleErrorReporting(context, ErrorCategory.InvalidResult);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				WriteError(new ErrorRecord(ex, api, ErrorCategory.InvalidResult, null));
			}
		}
	}
	[Cmdlet(VerbsCommon.Remove, "FcmFsVssPolicy")]
	public class RemoveFcmFsVssPolicy : BaseCmdletFileSystemG1
	{
		/// <summary>
		/// Mandatory together with ValidateNotNull makes sure a value exists, which the .Value read
		/// below relies on.
		/// </summary>
		[Parameter(Position = 0, Mandatory = true), ValidateNotNull]
		public uint? SeqNumber { get; set; }
		protected override void ProcessRecord()
		{
			string api = "Remove-FcmFsVssPolicy";
			try
			{
				base.ProcessRecord();

				ICapabilityManagerFileSystem capability = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.CreatePosh();
				IFsContext context = GetContext();
				IFsStatus contextStatus = new FsStatus();

				context.vssBindingPolicy = context.vssBindingPolicy
				?? new Capability.Implementations.Common.TsmFcmVssBindingPolicy();

				// Sent as decimal text; only the sequence number is filled in for removal.
				context.vssBindingPolicy.SequenceNumber = SeqNumber.Value.ToString();
				contextStatus = capability.RemoveFcmVssBindingPolicy(context);

				// As in the other cmdlets, a non-zero RC reports the messages held in
				// context.Status.
				if (0 != contextStatus.RC)
				{
					HandleErrorReporting(context, ErrorCategory.InvalidResult);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);
				// The sequence number is recorded as the error's target object.
				WriteError(new ErrorRecord(ex, api, ErrorCategory.InvalidResult, SeqNumber));
			}
		}
	}
	#endregion Derived cmdlet classes

}
