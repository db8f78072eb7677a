#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text.RegularExpressions;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using System.Security;
using Valmebex.Common;
using System.Diagnostics;
using Valmebex.Cmdlets.Base;

#endregion


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
	#region Class Group's

	/*Parameter's combinition:
	*	G1: Configfile Logfile LogPrune
	*	G2: SqlServer SqlAuthentication SqlPassword SqlUser
	*	G3: TsmNode TsmOptFile TsmPassword
	*	G4 (Query only) : FromSqlServer Object QueryNode
	*	G5: RemoteComputerPassword RemoteComputerUser RemoteComputer
	*	G6: Buffers BufferSize MountWait SqlBuffers SqlBufferSize Stripes
	*   G7: AdjustKbTsmEstimate AdjustPercentTsmEstimate AlwaysOnPriority AlwaysOnNode ExcludeAlwaysOnDbs ExcludeStandardDbs AAGName ExcludeDbs SQLCompression SQLChecksum UseAlwaysOnNode
	*/

    public class BaseCmdletSQLG1 : SQLBaseCmdlet
    {
        #region G1 Common Parms

        //Local variable for ConfigFile
        private string _configFile;
        /// <summary>
		/// string: full path of config file<para/>
		/// optional path where to keep the configuration file. TSM uses the configuration file to back up information about files that are backed up
		/// and for files that are archived.  When the client is invoked, the client checks for the existence of this configuration file.  If it exists, TSM reads
		/// it and connects it to the database information that exists on the TSM server.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string ConfigFile
        {
            // The path is resolved through PowerShell each time the property is read; the raw
            // value is kept in _configFile.
            get
            {
                return (GetResolvedPathFromPS(_configFile));
            }

            set { _configFile = value; }
        }
        //Local variable for LogFile
        private string _logFile;

        /// <summary>
		/// string: full path for log file;	<para/>
		/// specifies the path and file name of the log in which to write messages. If you specify this parameter, output that normally goes only to the FM logfile is written to LOGFILENAME. 
		/// The default logfile used is the FM LogFile which is created based on the first 8 chunks of the client's FileName (all backslashes and semi colons are replaced with underscores) with a .log extension.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string LogFile
        {
            get
            {
                return (GetResolvedPathFromPS(_logFile));
            }

            set { _logFile = value; }
        }

		/// <summary>
		///  int: number of days worth of fmlog files and its corresponding information to keep on client machines<para/>
        ///  Format: sun, mon, tue, wed, thu, fri, sat, days, weeks, month, run-level, adhoc<para />
        ///  notice: The LOGPRUN value is saved to the client configuration file and is not passed on to TSM server.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string LogPrune { get; set; }

		/// <summary>
		/// override: GetContext from base
		/// </summary>
        internal new ISqlContext GetContext()
		{
            // Each GetContext in this chain hides the base method with 'new' and calls the base
            // first. Which fields get filled therefore depends on the static type GetContext is
            // called through: calling it through a base-typed reference skips the derived groups.
            ISqlContext context = base.GetContext();

			try
			{
                #region G1 Common
				if (!string.IsNullOrEmpty(ConfigFile))
				{
                    context.ConfigFile = ConfigFile;
				}
				if (!string.IsNullOrEmpty(LogFile))
				{
                    context.LogFile = LogFile;
				}
				if (!string.IsNullOrEmpty(LogPrune))
				{
                    context.LogPrune = LogPrune;
				}
				#endregion
			
			}
			catch (Exception ex)
			{
				// ConfigFile is passed as the error target in every group, even where the failing
				// value has nothing to do with the configuration file.
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}

        #endregion
    }

    /// <summary>
    /// Adds the SQL connection options (group G2) to G1.
    /// </summary>
    public class BaseCmdletSQLG1G2 : BaseCmdletSQLG1
    {
        #region G2
        /// <summary>
		/// string: SQL server of database to back up<para/> 
		/// A SQL server instance or SQL WSFC listener to perform the backup with. The default value for this parameter is the machine running SQL Server (local host). If Always On parameters
		/// are used and a SQL listener name is not used then the default value is the primary replica. SQL Always On Availability Group listener names are protected from backup in the GUI and
		/// CLI; therefore, to backup when using the cmdlets, use the -UseAlwaysOnNode switch and specify the primary or secondard replica using the -SqlServer parameter. If a secondary replica
		/// is used then -AlwaysOnPriority (Secondaries) or -AlwaysOnPriority Primary cannot be used. The SQL Server cluster's shared disk resource group name cannot be used for the server name parameter.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string SqlServer { get; set; }

        /// <summary>
		/// string: <para />
		/// Integrated, SQLUserId
		/// </summary>
        [Parameter(Mandatory = false)]
        [ValidateSet("Integrated", "SQLUserId")]
        [ValidateNotNullOrEmpty]
        public string SqlAuthentication { get; set; }

        /// <summary>
		/// string: <para />
		/// Password for the SQL User Id that was specified in the -SQLUser parameter
        /// Note: Passwords are never stored in server options. Therefore to enter a password, the password must be supplied on the command line via -sqlpassword
        /// or the password must be cached on the client.  When a client uses a password, the client will attempt to log into the server.  If the password is correct
        /// nothing happens; otherwise, the client cannot log into the server.  In this case the client will prompt for a new password.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string SqlPassword { get; set; }

		/// <summary>
		/// string: <para />
		/// SQL User Id to perform Backup database as 
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string SqlUser { get; set; }
        #endregion

        #region G2 specific

        /// <summary>
		/// override: GetContext from G1
		/// </summary>
        internal new ISqlContext GetContext()
		{
            ISqlContext context = base.GetContext();

			try
			{
                #region G2 Specific
                if (!string.IsNullOrEmpty(SqlServer))
				{
                    // SqlServer is stored as the SQL instance name on the context.
                    context.SqlInstanceName = SqlServer;
				}
				if (!string.IsNullOrEmpty(SqlAuthentication))
				{
                    context.SqlAuthentication = SqlAuthentication;
				}
				if (!string.IsNullOrEmpty(SqlPassword))
				{
                    context.SqlPassword = SqlPassword;
				}
 				if (!string.IsNullOrEmpty(SqlUser))
				{
                    context.SqlUser = SqlUser;
				}
                #endregion
			
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }
    /// <summary>
    /// Adds the storage node options (group G3) to G1, without SQL connection options.
    /// </summary>
    public class BaseCmdletSQLG1G3 : BaseCmdletSQLG1
    {
        #region G3
        /// <summary>
		/// string : Specifies the TSM client node of the database to query<para />
		/// This is the identifier by which TSM recognizes a workstation running TSM.  When SQLTSM server data needs to be accessed
		/// and neither the TSMNODE parameter nor the TSMOPTFILE parameter are provided a default nodename will be searched for suitable to the space that needs 
		/// to be accessed. The search will be made against the TSM servers that the local server is registered with.  Otherwise the node of the local machine will 
		/// be used and the TSM password for that node must be supplied via the TSMPASSWORD parameter. If TSMNODE is specified without a TSMPASSWORD then an attempt
		/// will be made to locate the node and use it. If the TSMOPTFILE parameter is also supplied and contains a TSMNODE option value then the TSMNODE parameter
		/// takes precedence over the value found in the file.
		/// You can use this parameter to query TSM for another node's backup copies. In such a case you must have sysadm, node, or operator privileges to the TSM server.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmNode { get; set; }

        // Local variables for TsmOptFile
        private string _tsmOptFile;
		/// <summary>
		/// string: full path name of the TSM options file <para/>
        /// if a TSM options file is not specified, SQLTSM will look in the current directory and, if not found there, it will look in the TSM installation directory found for the system.
		/// If a file is found in neither place, then SQLTSM will attempt to determine which default values should be used for required options such as SERVER_NAME.
        /// Other options required to perform the desired function will be located by first looking in the file and then if not found, in the local machine's Windows registry.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmOptFile
        {
            get
            {
                return (GetResolvedPathFromPS(_tsmOptFile));
            }

            set { _tsmOptFile = value; }
        }

        /// <summary>
		/// string: specifies the password for the TSM client node that was assigned to you at the time you installed TSM. <para/>
		/// Note: Passwords are never stored in server options. Therefore to use a password, the password must be supplied on the command line via -TSMPASSWORD
        /// or the password must be cached on the client. When a client uses a password, the client will attempt to log into the server. If the password is correct
        /// nothing happens; otherwise, the client cannot log into the server. In this case the client will prompt for a new password.
        /// The PassWordAccess option is not used by SQLTSM frontend as it only will do restores at this time.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmPassword { get; set; }

		/// <summary>
		/// override: GetContext from G1
		/// </summary>
        internal new ISqlContext GetContext()
		{
            // Builds on G1 only; G2 is not part of this chain.
            ISqlContext context = base.GetContext();
			try
			{
				#region Context G3 specific
				// The node fields live on IContext and are reached through a cast to that
				// interface.
				if (!string.IsNullOrEmpty(TsmNode))
				{
                    ((IContext)context).TsmNodename = TsmNode;
				}
				if (!string.IsNullOrEmpty(TsmOptFile))
				{
                    ((IContext)context).TsmOptFile = TsmOptFile;
				}
				// A password stored here makes the password callback in TsmPasswordCheck use it
				// instead of prompting.
				if (!string.IsNullOrEmpty(TsmPassword))
				{
                    ((IContext)context).TsmPassword = TsmPassword;
				}
				#endregion
			
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }

    /// <summary>
    /// Same G3 fields as BaseCmdletSQLG1G3, but layered on G2, so the G3 members are declared again
    /// here. Any change to one copy has to be made in the other as well.
    /// </summary>
    public class BaseCmdletSQLG1G2G3 : BaseCmdletSQLG1G2
    {
        #region G3
        /// <summary>
		/// string : Specifies the TSM client node of the database to query<para />
		/// This is the identifier by which TSM recognizes a workstation running TSM.  When SQLTSM server data needs to be accessed
		/// and neither the TSMNODE parameter nor the TSMOPTFILE parameter are provided a default nodename will be searched for suitable to the space that needs 
		/// to be accessed. The search will be made against the TSM servers that the local server is registered with.  Otherwise the node of the local machine will 
		/// be used and the TSM password for that node must be supplied via the TSMPASSWORD parameter. If TSMNODE is specified without a TSMPASSWORD then an attempt
		/// will be made to locate the node and use it. If the TSMOPTFILE parameter is also supplied and contains a TSMNODE option value then the TSMNODE parameter
		/// takes precedence over the value found in the file.
		/// You can use this parameter to query TSM for another node's backup copies. In such a case you must have sysadm, node, or operator privileges to the TSM server.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmNode { get; set; }

        // Local variables for TsmOptFile
        private string _tsmOptFile;
		/// <summary>
		/// string: full path name of the TSM options file <para/>
        /// if a TSM options file is not specified, SQLTSM will look in the current directory and, if not found there, it will look in the TSM installation directory found for the system.
		/// If a file is found in neither place, then SQLTSM will attempt to determine which default values should be used for required options such as SERVER_NAME.
        /// Other options required to perform the desired function will be located by first looking in the file and then if not found, in the local machine's Windows registry.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmOptFile
        {
            get
            {
                return (GetResolvedPathFromPS(_tsmOptFile));
            }

            set { _tsmOptFile = value; }
        }

        /// <summary>
		/// string: specifies the password for the TSM client node that was assigned to you at the time you installed TSM. <para/>
		/// Note: Passwords are never stored in server options. Therefore to use a password, the password must be supplied on the command line via -TSMPASSWORD
        /// or the password must be cached on the client. When a client uses a password, the client will attempt to log into the server. If the password is correct
        /// nothing happens; otherwise, the client cannot log into the server. In this case the client will prompt for a new password.
        /// The PassWordAccess option is not used by SQLTSM frontend as it only will do restores at this time.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmPassword { get; set; }

		/// <summary>
		/// override: GetContext from G2
		/// </summary>
        internal new ISqlContext GetContext()
		{
            ISqlContext context = base.GetContext();
			try
			{
				#region Context G3 specific
				if (!string.IsNullOrEmpty(TsmNode))
				{
                    ((IContext)context).TsmNodename = TsmNode;
				}
				if (!string.IsNullOrEmpty(TsmOptFile))
				{
                    ((IContext)context).TsmOptFile = TsmOptFile;
				}
				if (!string.IsNullOrEmpty(TsmPassword))
				{
                    ((IContext)context).TsmPassword = TsmPassword;
				}
				#endregion
			
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }

    /// <summary>
    /// Query group: G1, G3 and the query options of G4.
    /// </summary>
    public class BaseCmdletSQLG1G3G4 : BaseCmdletSQLG1G3
    {
        #region G4
        /// <summary>
		/// string: FromServer, the TSM server where the data was backed up<para />
		/// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string FromSqlServer;

        /// <summary>
        /// string[]: Specify one or more object types to return results for. By justification that we only support queries about backups, DATABASE is the only valid object type - other object type will be FilterOut before sending request to server<para />
        /// Currently FilterOut by Fm SQL side<para />
        ///Valid types: ALTERNATEDIR CONFIGFILE DATABASE DBLIST LOGS QUERYSPACE DBINPROGRESS ALLINPROGRESS
        /// </summary>
		[Parameter(Mandatory = false)]
		public string[] Object { get; set; }

		/// <summary>
		/// string: QueryNode, Only Query TSO data from defined TSM Server, if user don't like to include Alwayson server/server list defined in AAg<para />
		/// </summary>
        [Parameter(Mandatory = false)]
        [ValidateSet("Dp", "AlwaysOn", "Both")]
        [ValidateNotNullOrEmpty]
        public string QueryNode;

		/// <summary>
		/// override: GetContext from G3
		/// </summary>
        internal new ISqlContext GetContext()
		{
            ISqlContext context = base.GetContext();
			try
			{
                #region Context G4 specific
				if (!string.IsNullOrEmpty(FromSqlServer))
				{
					// FromSqlServer fills both the source server and the SQL instance name, so for
					// queries the instance is always the source server.
					context.FromServer = FromSqlServer;
                    context.SqlInstanceName = FromSqlServer;
				}
				if (Object != null && Object.Count() > 0)
				{
                    // Object types are joined with commas, for example DATABASE,LOGS.
                    context.Object = string.Join(",", Object);
				}
				if (!string.IsNullOrEmpty(QueryNode))
				{
                    context.QueryNodeType = QueryNode;
				}
				#endregion
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }

    /// <summary>
    /// Adds the remote-computer options (group G5) to G1 and G3.
    /// </summary>
    public class BaseCmdletSQLG1G3G5 : BaseCmdletSQLG1G3
    {
        #region G5
        /// <summary>
		/// string: Remote computer of TSM server process; otherwise the computer default is local<para />
		/// Username and Pwd are required to access a remote system process
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string RemoteComputer { get; set; }

		/// <summary>
		/// string: specifies the existing username to login the remote server from the TSM Server process that is to be run
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string RemoteComputerUser { get; set; }

		/// <summary>
		/// string: specifies the existing password of the username to login the remote server from the TSM Server process that is to be run
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string RemoteComputerPassword { get; set; }

		/// <summary>
		/// override: GetContext from G3
		/// </summary>
        internal new ISqlContext GetContext()
		{
            ISqlContext context = base.GetContext();
			try
			{
                #region Context G5 specific
				if (!string.IsNullOrEmpty(RemoteComputer))
				{
                    context.RemoteComputer = RemoteComputer;
				}
				if (!string.IsNullOrEmpty(RemoteComputerUser))
				{
                    context.RemoteComputerUser = RemoteComputerUser;
				}
				if (!string.IsNullOrEmpty(RemoteComputerPassword))
				{
                    context.RemoteComputerPwd = RemoteComputerPassword;
				}
				#endregion
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }

    /// <summary>
    /// Adds the buffer and stripe options (group G6) to G1, G2 and G3.
    /// </summary>
    public class BaseCmdletSQLG1G2G3G6 : BaseCmdletSQLG1G2G3
    {
        #region G6
        /// <summary>
		/// string: number of buffers to use when backing up or restoring<para />
		/// The number of buffers to be allocated by the session. The number of buffers times the size of the buffer is the amount of client memory that will be used 
        /// during the  operation. The proper value for this parameter in your environment should take into account the number of buffers available (BUFFERS parameter) and 
        /// size (BUFFERSIZE parameter) as well as the value of the MAXREADERS or MAXWRITERS, whichever is greater.
        /// The number of buffers times the size of the buffers should equal at least 1 megabyte per data stream. The data stream number will be the greater of the 
        /// number of readers or writers specified (or not specified), otherwise the default data stream number will be used for calculating the needed memory and buffer sizes.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateRange(2, 8)]
        public string Buffers { get; set; }

		/// <summary>
		/// string: size of buffers to use when backing up or restoring
		/// The size of the buffers to be allocated by the session. The number of buffers (BUFFERS parameter) times the size of the buffer is the amount of client memory that 
		/// will be used during the operation. The proper value for this parameter in your environment should take into account the number of buffers available and size as well 
		/// as the value of the MAXREADERS or MAXWRITERS, whichever is greater.
		/// The number of buffers times the size of the buffers should equal at least 1 megabyte. The number of readers/writers (or default) multiplied by1 megabyte will 
		/// give you the total number of buffers required to use the largest size buffer possible without going under the 1 megabyte allocation per reader/writer.
		/// Also recommended is using a size buffer 512K or greater for larger scale Backup and Restore operations due to this size being the internal size that the Windows SQL operations use. 
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateRange(64, 8192)]
        public string BufferSize { get; set; }

		/// <summary>
		/// string: Yes or No<para />
		/// This parameter specifies whether or not the restore operation will continue to wait for a tape without the need for a newly connected session<para />
		/// The MOUNTWAIT parameter controls the wait behavior of the session when waiting for data from a mounted tape.  A newly called session is not initiated when this 
		/// setting is used. However, if a session is cancelled and you need to start another session, the MOUNTWAIT value will allow the new session to continue without further 
		/// use of communications resources.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateSet("Yes", "No")]
        public string MountWait { get; set; }

		/// <summary>
		/// string: number of SQL buffers to use when backing up or restoring
		/// The number of SQL buffers to be used in the transfer of SQL data. The number of SQL buffers is multiplied by the size of the buffer to determine the 
		/// amount of memory that SQL will use with TSM during the operation.
		/// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateRange(0, 999)]
        public string SqlBuffers { get; set; }

        /// <summary>
		/// string: SQL buffers size (in KB) to use when backing up or restoring
		/// The size of the SQL buffers to be used in the transfer of SQL data. The number of SQL buffers is multiplied by the size of the buffer to determine the amount of memory 
		/// that SQL will use with TSM during the operation.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateRange(64, 4096)]
        public string SqlBufferSize { get; set; }

        /// <summary>
		/// string: Number of stripes to be used will be equal to number of readers or writers (whichever is greater); if -stripes specified, then it acts as upper limit for -readers/-writers parameter<para />
        /// The number of separate data streams to use when performing an operation on the database.
        /// The number of incremental stripes (files) that will be created during a database backup to support multiple data streams. The stripes refer to the 
        /// number of files that SQL will create names for, emulating final backup names, that it will verify 
        /// with TSM prior to sending the data. This allows for multiple backup streams to be used to speed up the backup of a particularly large database. In addition TSM supports multi-session backups 
        /// for large databases automatically. This means you generally won't have to do anything special to take full advantage of multiple tape drives during backups or restores.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidateRange(1, 64)]
        public string Stripes { get; set; }

		/// <summary>
		/// override: GetContext from G3
		/// </summary>
        internal new ISqlContext GetContext()
		{
            // Numeric options arrive as strings; ValidateRange has already limited them, for
            // example Buffers 2..8 and BufferSize 64..8192, so the conversions below fit their
            // target types.
            ISqlContext context = base.GetContext();

			try
			{
                #region G6 specific
				if (!string.IsNullOrEmpty(Buffers))
				{
                    // A conversion failure lands in the catch below and leaves the remaining G6
                    // fields unset.
                    context.Buffers = Convert.ToUInt16(Buffers);
				}
				if (!string.IsNullOrEmpty(BufferSize))
				{
                    // BufferSize is converted to a signed 16-bit value, unlike the other sizes;
                    // values up to 8192 fit.
                    context.BufferSize = Convert.ToInt16(BufferSize);
				}
				if (!string.IsNullOrEmpty(MountWait))
				{
                    context.MountWaitForData = MountWait;
				}
				if (!string.IsNullOrEmpty(SqlBuffers))
				{
                    context.SqlBuffers = Convert.ToUInt16(SqlBuffers);
				}
				if (!string.IsNullOrEmpty(SqlBufferSize))
				{
                    context.SqlBufferSize = Convert.ToUInt16(SqlBufferSize);
				}
                // Quiet mode is turned off only when -Verbose was explicitly bound. Otherwise
                // context.bQuiet keeps whatever default the context has.
                if (MyInvocation.BoundParameters.ContainsKey("Verbose"))
                {
                    context.bQuiet = false;
                }

                
				if (!string.IsNullOrEmpty(Stripes))
				{
                    context.Stripes = Convert.ToUInt16(Stripes);
                }
                #endregion
			
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
    }

	/// <summary>
	/// Adds the estimate, Always On, exclusion and SQL option settings (group G7), giving the full
	/// set of G1, G2, G3, G6 and G7.
	/// </summary>
	public class BaseCmdletSQLG1G2G3G6G7 : BaseCmdletSQLG1G2G3G6
	{
		#region G7
		/// <summary>
		/// int: number of kilobytes to subtract from the estimated size<para/>
        /// This parameter may be used if the estimate is not completely accurate (typically due to compression) in order to avoid the error which results if 
        /// TSM receives more data than the amount estimated. Subtracting a value from the estimates may result in TSM accepting the data in the event the estimate is 
        /// slightly more than the amount of the data actually sent to TSM.
		/// </summary>
		[Parameter(Mandatory = false)]
		[ValidateRange(0, 9999)]
		[ValidateNotNullOrEmpty]
		public string AdjustKbTsmEstimate { get; set; }

		/// <summary>
		/// int: percentage value to subtract from the estimated size<para/>
        /// This parameter may be used if the estimate is not completely accurate (typically due to compression) in order to avoid the error which results if 
        /// TSM receives more data than the amount estimated. Subtracting a value from the estimates may result in TSM accepting the data in the event the estimate is 
        /// slightly more than the amount of the data actually sent to TSM.<para/>
        /// Cannot be used with Legacy style backup.
		/// </summary>
		[Parameter(Mandatory = false)]
		[ValidateRange(0, 99)]
		[ValidateNotNullOrEmpty]
		public string AdjustPercentTsmEstimate { get; set; }

		/// <summary>
		/// Switch: indicates that the backup is to 'Always On' databases only, using the value determined by db backup preference<para/>
        /// This switch implies '-ExcludeStandardDbs' and requires either '-AAGName' or '-AlwaysOnNode'
		/// </summary>
		[Parameter(Mandatory = false)]
        public SwitchParameter AlwaysOnPriority { get; set; }

		/// <summary>
		/// string: AlwaysOn node to backup<para/>
        /// This parmeter is only needed if the database is in a SQL Always On Availability Group with multiple nodes and the name is for the 
        /// primary replica node in the AAG that the full or copy-only full backup will be executed on. It is used to read the db backup preference and execute
        /// the backup on the correct node. If the SQL server name parameter includes the primary replica then the database will get backed up even if the db backup
        /// preference is not 'Primary'.<para/>
        /// There can only be one AAG primary so if the db backup preference is 'Primary' and the SQL Server parameter includes the AAG's listener name then the
        /// database will get backed up because the primary is defined in the db backup preference.<para/>
        /// If a SQL listener name is used with a secondary based 'AlwaysOnPriority' parameter you must also specify the secondary replica in the -SqlServer parameter (which cannot
        /// be a listener). This is a requirement from Microsoft. See "SQL Availability Groups (AlwaysOn) - (SQL Server): Backup and Restore" "Backup and RESTORE Statements - Always On Availability Groups (Transact-SQL)"
        /// "Tips and Tricks for SQL Server Always On Availability Group Backup Jobs" for more information.
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string AlwaysOnNode { get; set; }

		/// <summary>
		/// Switch: Indicates that the databases belonging to an 'Always On' Availability Group are to be excluded from the requested operation<para/>
        /// If this parameter is used and the replica node is not a standalone, non-AAG node then no databases will be backed up.
        /// At least one database or log must be backed up by the command or the operation will fail.<para/>
        /// This switch is intended to be used when the databases to be excluded from the requested operation are handled separately
		/// </summary>
		[Parameter(Mandatory = false)]
        public SwitchParameter ExcludeAlwaysOnDbs { get; set; }

		/// <summary>
		/// Switch: Indicates that the databases belonging to a standalone SQL node are to be excluded from the requested operation<para/>
		/// At least one database or log must be backed up by the command or the operation will fail.
		/// </summary>
		[Parameter(Mandatory = false)]
        public SwitchParameter ExcludeStandardDbs { get; set; }

		/// <summary>
		/// string: Indicates that the name of an 'Always On' Availability Group used to designate databases for the requested operation
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string AAGName { get; set; }

		/// <summary>
		/// string[]: Indicates database names to be excluded from the requested operation.<para/>
        /// Database names may include a wildcard (*) such that "db*" would exclude all databases beginning with "db".
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string[] ExcludeDbs { get; set; }

		/// <summary>
		/// string: Indicates whether to turn on SQL Native Operational compression<para/>
		/// </summary>
		[Parameter(Mandatory = false)]
		[ValidateNotNullOrEmpty]
		[ValidateSet("Yes", "No")]
		public string SQLCompression { get; set; }

        /// <summary>
		/// string: Yes or No<para />
		/// This parameter specifies whether to turn on SQL Native Integrity Checksums or turn off for backup or restores<para />        
		/// </summary>
		[Parameter(Mandatory = false)]
		[ValidateNotNullOrEmpty]
		[ValidateSet("Yes", "No")]
		public string SqlChecksum { get; set; }

        /// <summary>
        /// Switch: Indicates to contact SQL AlwaysOn cluster resource group to find the active node name - used instead of -SqlServer parameter<para/>
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter UseAlwaysOnNode { get; set; }

		#endregion

		/// <summary>
		/// override: GetContext from G6
		/// </summary>
        internal new ISqlContext GetContext()
		{
            ISqlContext context = base.GetContext();

			try
			{
				#region G7 specific
				if (!string.IsNullOrEmpty(AdjustKbTsmEstimate))
				{
                    // ValidateRange 0..9999 keeps the kilobyte adjustment within the range of
                    // UInt16.
                    context.AdjustKbTsmEstimate = Convert.ToUInt16(AdjustKbTsmEstimate);
				}
				if (!string.IsNullOrEmpty(AdjustPercentTsmEstimate))
				{
                    context.AdjustPercentTsmEstimate = Convert.ToUInt16(AdjustPercentTsmEstimate);
				}
                // Switches are always written, so an absent switch stores false and overwrites any
                // default on the context.
                context.AlwaysOnPriority = AlwaysOnPriority.IsPresent;
                if (!string.IsNullOrEmpty(AlwaysOnNode))
				{
                    context.AlwaysOnNode = AlwaysOnNode;
				}
                context.ExcludeAlwaysOnDbs = ExcludeAlwaysOnDbs.IsPresent;
                context.ExcludeStandardDbs = ExcludeStandardDbs.IsPresent;
				if (!string.IsNullOrEmpty(AAGName))
				{
                    context.AAGName = AAGName;
				}
				if (ExcludeDbs != null && ExcludeDbs.Count() > 0)
				{
                    // Excluded names are appended to an existing list rather than replacing it, so
                    // exclusions already on the context are kept. Duplicates are not removed.
                    if(context.ExcludeDbs == null)
                    {
                        context.ExcludeDbs = new List<string>();
                    }
                    context.ExcludeDbs.AddRange(ExcludeDbs);
				}
				if (!string.IsNullOrEmpty(SQLCompression))
				{
                    context.SqlCompression = SQLCompression;
				}
				if (!string.IsNullOrEmpty(SqlChecksum))
				{
                    context.SqlChecksum = SqlChecksum;
				}
                // UseAlwaysOnNode is stored alongside SqlServer; this method does not check
                // whether the two are combined.
                context.UseAlwaysOnNode = UseAlwaysOnNode.IsPresent;
				#endregion
			
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
			}

			return context;
		}
        #endregion
	}
}
