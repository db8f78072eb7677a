using System;
using System.Collections.Generic;
using System.Linq;

using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;

using Dp.Client;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Capability.Manager.FileSystem
{
	/// <summary>
	/// Every operation here returns built-in sample values or an empty status instead of calling a
	/// backup server, so callers get RC 0 and no messages unless an exception is thrown.
	/// </summary>
	public class CapabilityManagerFileSystem :
		ICapabilityManagerFileSystem
	{
		#region ICapability Members

		/// <summary>
		/// Delegate to trace with MMC.
		/// </summary>
		public Action<object> TraceMMC { get; set; }

		/// <returns>
		/// The <see cref="IFsStatus" />.
		/// </returns>
		public IFsStatus PruneLogFile(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			return result;
		}

		/// <summary>
		///   Retrieves the Backup data information with the given context
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of retrieving the Backup Information </returns>
		public IFsStatus GetFsBackup(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{

				// A null context is not an error: the method skips all work and still returns RC 0
				// with an empty message list, so callers cannot tell a null context from success.
				if (context != null)
				{
					// The context holds the same status object that is returned, so the RC and
					// messages set later in the catch block are visible through context.Status
					// too.
					context.Status = result;

					#region TEST DATA
					// BackupList is replaced, not appended to, so any earlier entries in the
					// context are discarded on each call.
					context.BackupList = new List<IFsBackup> {new FsBackup {VolumeName = @"C:\",
							MountedAs = "",
							MgmtClass = "DEFAULT",
							BackupState = "Active",
							BackupDate = DateTime.Now,
							BackupSize = "167.08MB"},
						new FsBackup {VolumeName = @"D:\",
							MountedAs = @"X:\",
							MgmtClass = "DEFAULT",
							BackupState = "Active",
							BackupDate = DateTime.Now,
							BackupSize = "167.08MB"},
						new FsBackup {VolumeName = @"F:\mp1\volume1",
							MountedAs = "",
							MgmtClass = "DEFAULT",
							BackupState = "Active",
							BackupDate =DateTime.Now,
							BackupSize = "10.08MB"}};
					#endregion
				}
			}
			catch (Exception ex)
			{
				// Any exception becomes RC -1 with the exception message, and it is traced rather
				// than rethrown, so callers must check RC.
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		///   Retrieves the data component information with the given context
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of retrieving the Fs Component Information </returns>
		public IFsStatus GetFsComponent(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{

				if (context != null)
				{
					context.Status = result;

					#region TEST DATA, try to build a dizzy list for load testing...
					Random rand = new Random();

					// Builds 5000 generated volumes named c:\mp\0 to c:\mp\4999 to load the list
					// heavily; each call adds them again.
					foreach (var i in Enumerable.Range(0, 5000))
					{
						// VolumeSize is 1024 times a value from 1 to 9, formatted with grouping,
						// so it ranges from "1,024" to "9,216"; VolumeSizeUsed is from "100" to
						// "899".
						IFsComponent comp = new FsComponent
						{
							VolumeName = String.Format(@"c:\mp\{0}", i),
							ServerName = Environment.MachineName,
							VolumeSize = string.Format(@"{0}", (1024 * rand.Next(1, 10)).ToString("n0")),
							VolumeSizeUsed = string.Format(@"{0}", rand.Next(100, 900).ToString("n0"))
						};
						// Entries are appended to ComponentList, which must already exist on the
						// context; if it is null the NullReferenceException is caught and RC
						// becomes -1.
						context.ComponentList.Add(comp);
					}

					List<Contracts.FileSystem.IFsComponent> complist = null;

					complist = new List<Contracts.FileSystem.IFsComponent> {new FsComponent {VolumeName = "c:",
							ServerName = Environment.MachineName,
							VolumeSize = "1,024",
							VolumeSizeUsed = "850"},
						new FsComponent {VolumeName = "e:",
							ServerName = Environment.MachineName,
							VolumeSize = "10,240",
							VolumeSizeUsed = "5.3"},
						new FsComponent {VolumeName = @"e:\mp\mysql",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "1,331.2"},
						new FsComponent {VolumeName = @"e:\mp\domino",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "501"},
						new FsComponent {VolumeName = "f:",
							ServerName = Environment.MachineName,
							VolumeSize = "10,240",
							VolumeSizeUsed = "3,379.2"},
						new FsComponent {VolumeName = @"f:\mp\dompart1",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "3,379.2"},
						new FsComponent {VolumeName = @"f:\mp\dompart2",
							ServerName = Environment.MachineName,
							VolumeSize = "1,024",
							VolumeSizeUsed = "772"},
						new FsComponent {VolumeName = @"f:\mp\dompart3",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "450"},
						new FsComponent {VolumeName = @"f:\mp\dompart4",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "704"},
						new FsComponent {VolumeName = @"f:\mp\dompart5",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "100"},
						new FsComponent {VolumeName = @"f:\mp\dompart6",
							ServerName = Environment.MachineName,
							VolumeSize = "20,480",
							VolumeSizeUsed = "879"}};

					// The fixed sample volumes are added after the generated ones, so they appear
					// at the end of the list.
					context.ComponentList.AddRange(complist);
					#endregion
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		///   Retrieves the data capacity information with the given context
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of retrieving the Fs Managed Capacity Details </returns>
		public IFsStatus GetFsManagedCapacity(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;

					#region TEST DATA

					// The capacity object is created with its default values only; nothing is
					// filled in here.
					ICommonManagedCapacity capacity = new CommonManagedCapacity();

					// Replaces any ManagedCapacityDetails already on the context.
					context.ManagedCapacityDetails = capacity;
					#endregion
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		///   Backup the Client File System
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of the backing up the file system </returns>
		public IFsStatus BackupFsComponent(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{

				if (context != null)
				{
					// Backup, restore, delete, mount and unmount only attach the status to the
					// context; no file system work is done and RC stays 0.
					context.Status = result;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}


		/// <summary>
		///   Restore the Client File System
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of the restoring the file system </returns>
		public IFsStatus RestoreFsBackup(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		///   Delete the Client File System
		/// </summary>
		/// <param name="context"> the context </param>
		/// <returns> Returns ManagerResult, with the success of deleting the file system </returns>
		public IFsStatus DeleteFsBackup(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		/// Mounts the File System Backup
		/// </summary>
		/// <param name="context">The context</param>
		/// <returns>The status of the mount</returns>
		public IFsStatus MountFsBackup(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		/// Unmounts the File System Backup
		/// </summary>
		/// <param name="context">The context</param>
		/// <returns>The status of the unmount</returns>
		public IFsStatus UnmountFsBackup(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}

			return result;
		}

		/// <summary>
		///   responsible for getting the configuration file for FileSystem
		/// </summary>
		/// <param name = "context">context</param>
		/// <returns>Fs Config File</returns>
		public IFsConfigFile GetFsConfig(IFsContext context)
		{
			// Result
			IFsConfigFile configFile = null;

			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;

					// Get the config file to load
					string file = null;
					// An empty or null ConfigFile falls back to the module's default configuration
					// file path.
					if (!String.IsNullOrEmpty(context.ConfigFile))
					{
						file = context.ConfigFile;
					}
					else
					{
						file = Files.DpFileSystemCfgFile;
					}

					// Load the file and return the object
					FsConfigFileUtils loader = new FsConfigFileUtils();
					// The loaded configuration is stored on the context and is also the return
					// value, so both refer to the same object.
					context.CfgFile = loader.Load(file);
					configFile = context.CfgFile;
				}
			}
			catch (Exception ex)
			{
				// Failures are reported only through context.Status, because this method returns
				// the configuration and not the status; on failure it returns null.
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}
			// Returns null when the context is null or loading throws.
			return configFile;
		}

		/// <summary>
		///   Sets the File System configuration file
		/// </summary>
		/// <param name = "context">context</param>
		/// <returns>Operation Status</returns>
		public IFsStatus SetFsConfig(IFsContext context)
		{
			// Results
			IFsStatus result = new FsStatus
			{
				RC = 0,
				Messages = new List<string>()
			};

			try
			{
				if (context != null)
				{
					context.Status = result;

					FsConfigFileUtils loader = new FsConfigFileUtils();
					// ConfigFile is passed as is, with no fallback to the default path as in
					// GetFsConfig, so an empty ConfigFile reaches Save unchanged.
					bool success = loader.Save(context.ConfigFile, context.CfgFile);
					// A false result from Save sets RC -1 without adding a message; only an
					// exception adds one.
					result.RC = success ? 0 : -1;
				}
			}
			catch (Exception ex)
			{
				result.RC = -1;
				result.Messages.Add(ex.Message);
				Tm.TraceException(Tm.TraceFm, ex);
			}
			return result;
		}

		/// <summary>
		///   Gets connection Information
		/// </summary>
		/// <param name = "context">context</param>
		/// <returns>Connection Information</returns>
		public ITsmConnectionInfo GetFcmTsmConnectionInformation(IFsContext context)
		{
			// Results
			ITsmConnectionInfo connectInfo;
			// The connection details are fixed sample values; the context is not read.
			connectInfo = new TsmConnectionInfo
			{
				Nodename = "SQL2008_SQL",
				ServerNetworkHostName = "TSMSERVERX64",
				TsmApiVersion = "Version 6, Release 2, Level 1.0",
				ServerName = "TSMSERVERX64_SERVER1",
				ServerType = "Windows",
				ServerVersion = "Version 5, Release 5, Level 1.0",
				DomainName = "FCM_PDSQL",
				ActivePolicySet = "STANDARD",
				DefaultMgmtClass = "STANDARD"
			};
			return connectInfo;
		}

		/// <summary>
		///   Set Password Information
		/// </summary>
		/// <param name = "context">context</param>
		/// <returns>Operation Status</returns>
		public IFsStatus SetTsmPswd(IFsContext context)
		{
			// Returns whatever status the caller already put on the context; a null context throws
			// NullReferenceException here, since there is no null check or catch.
			return context.Status;
		}

		/// <summary>
		///   Gets the backup task status details
		/// </summary>
		/// <returns>Backup Task Status Details</returns>
		public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
		{
			// Results
			ITsmTaskStatusDetailsBackup details;
			// The counters are fixed sample values and are not kept consistent with each other,
			// for example TotalObjectsSuccessful is greater than TotalObjectsAssigned.
			details = new TsmTaskStatusDetailsBackup
			{
				TaskType = "Backup",
				TaskDescription = "Backup Database",
				TaskStatus = "Performing integrity check",
				TaskCurrentObject = @"c:\dbs\importantstuff.edb",
				TaskLastError = @"Unable to access file: c:\dbs\legalproof.edb",
				AggregateTransferRate = "395.23 MB/sec",
				NetworkTransferRate = "400.23 MB/sec",
				TotalDataReductionRatio = "39.93%",
				ObjectsCompressedByRatio = "22.11%",
				DeduplicationReductionRatio = "32.00%",
				ElapsedProcessingTime = "00:00:00",
				TotalBytesInspected = "601.05 MB",
				TotalBytesTransferred = "240.01 MB",
				TotalLFBytesTransferred = "0.00 MB",
				TotalObjectsAssigned = 1,
				TotalObjectsSuccessful = 10,
				TotalObjectsDeduplicated = 2,
				TotalObjectsCompressed = 10,
				TotalObjectsExpired = 1,
				TotalObjectsFailed = 1,
				TotalObjectsInspected = 11,
				TotalObjectsRebound = 1,
				TotalObjectsUpdated = 1,
				TotalObjectsEncrypted = 1,
				TotalObjectsExcluded = 2,
				TotalObjectsDeleted = 0
			};
			return details;
		}

		/// <summary>
		///   Gets the restore task status details
		/// </summary>
		/// <returns>Restore Task Status Details</returns>
		public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
		{
			// Results
			ITsmTaskStatusDetailsRestore details;
			// Fixed sample restore progress; TotalObjectsSuccessful 10 plus TotalObjectsFailed 1
			// equals TotalObjectsRequested 11.
			details = new TsmTaskStatusDetailsRestore
			{
				TaskType = "Restore",
				TaskDescription = "Restore Database",
				TaskStatus = "Query for components...",
				TaskCurrentObject = "importantstuff.edb",
				TaskLastError = @"Enable to overwrite file: c:\dbs\legalproof.edb",
				AggregateTransferRate = "395.23 MB/sec",
				NetworkTransferRate = "400.23 MB/sec",
				ElapsedProcessingTime = "00:00:00",
				TotalBytesInspected = "601.05 MB",
				TotalBytesTransferred = "240.01 MB",
				TotalLFBytesTransferred = "0.00 MB",
				TotalObjectsExpired = 1,
				TotalObjectsFailed = 1,
				TotalObjectsInspected = 11,
				TotalObjectsDeleted = 0,
				TotalObjectsRequested = 11,
				TotalObjectsSuccessful = 10,
				TotalObjectsSkipped = 0
			};
			return details;
		}

		/// <summary>
		///   Gets the policy information
		/// </summary>
		/// <param name="context">context</param>
		/// <returns>Policy Information List</returns>
		public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IFsContext context)
		{
			// Results
			List<ITsmFcmPolicyInfo> list;

			// A new list is built on each call, so changes a caller makes to it do not affect
			// later calls.
			list = new List<ITsmFcmPolicyInfo> {new TsmFcmPolicyInfo {PolicyName = "summer2010",
					PolicyVersions = "2",
					PolicyDays = "30"},
				new TsmFcmPolicyInfo {PolicyName = "fall2010",
					PolicyVersions = "3",
					PolicyDays = "60"}};
			return list;
		}

		/// <summary>
		///   Gets VSS Binding Database
		/// </summary>
		/// <returns>Fm Common Vss Binding Database List</returns>
		public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
		{
			// Results
			List<ITsmFcmVssBindingDB> list;

			list = new List<ITsmFcmVssBindingDB> {new TsmFcmVssBindingDB {Database = "database1"},
				new TsmFcmVssBindingDB {Database = "myDB"},
				new TsmFcmVssBindingDB {Database = "db2"}};
			return list;
		}

		/// <summary>
		///   Gets VSS Binding Policy
		/// </summary>
		/// <param name="context">Context</param>
		/// <returns>Fm Common Vss Binding Policy List</returns>
		public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy(IFsContext context)
		{
			// Results
			List<ITsmFcmVssBindingPolicy> list;

			list = new List<ITsmFcmVssBindingPolicy> {new TsmFcmVssBindingPolicy {Policy = "testPolicy"},
				new TsmFcmVssBindingPolicy {Policy = "summer2010"},
				new TsmFcmVssBindingPolicy {Policy = "pol3"}};

			// return
			return list;
		}

		/// <summary>
		///   Gets VSS Binding Backup Type
		/// </summary>
		/// <returns>Fm Common Vss Binding Backup Type List</returns>
		public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
		{
			// Results
			List<ITsmFcmVssBindingBackupType> list;

			list = new List<ITsmFcmVssBindingBackupType> {new TsmFcmVssBindingBackupType {BackupType = "Full"},
				new TsmFcmVssBindingBackupType {BackupType = "Incremental"},
				new TsmFcmVssBindingBackupType {BackupType = "Differential"}};
			return list;
		}

		/// <summary>
		///   Get VSS Binding Info
		/// </summary>
		/// <returns>Fm Common Vss Binding Info</returns>
		public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
		{
			// Results
			List<ITsmFcmVssBindingInfo> list;

			// Binding entries may repeat the same server and component with different policies, so
			// callers must not assume the server and component pair is unique.
			list = new List<ITsmFcmVssBindingInfo> {new TsmFcmVssBindingInfo {Server = "ExcServer",
					Component = "myDB",
					BackupType = "Full",
					Policy = "sumer2010"},
				new TsmFcmVssBindingInfo {Server = "BACKUPHOST2",
					Component = "myDB2",
					BackupType = "Full",
					Policy = "TestPol2"},
				new TsmFcmVssBindingInfo {Server = "ExcServer",
					Component = "myDB",
					BackupType = "Full",
					Policy = "TestPol"}};
			return list;
		}

		/// <summary>
		/// The policy and binding change operations only echo context.Status and throw
		/// NullReferenceException on a null context.
		/// </summary>
		public IFsStatus AddFcmPolicyInfo(IFsContext context)
		{
			return context.Status;
		}

		public IFsStatus CopyFcmPolicyInfo(IFsContext context)
		{
			return context.Status;
		}

		public IFsStatus RemoveFcmPolicyInfo(IFsContext context)
		{
			return context.Status;
		}

		public IFsStatus UpdateFcmPolicyInfo(IFsContext context)
		{
			return context.Status;
		}

		/// <summary>
		/// Nothing runs in the background here, so there is nothing to cancel.
		/// </summary>
		public void Cancel()
		{
			return;
		}

		public IFsStatus RemoveFcmVssBindingPolicy(IFsContext context)
		{
			return context.Status;
		}

		public IFsStatus AddFcmVssBindingPolicy(IFsContext context)
		{
			return context.Status;
		}

		public IFsStatus UpdateFcmVssBindingPolicy(IFsContext context)
		{
			return context.Status;
		}
		#endregion
	}
}
