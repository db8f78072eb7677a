/*
 * Collects the plain types and constant tables the SQL layer shares: SQL and agent version
 * holders, the command and parameter strings used to assemble command lines, group and file
 * location records that can be cloned, and SqlSettingConstants with its config key names, value
 * words, numeric defaults and bounds, key groupings, enums and two helpers. Command text is built
 * by joining RestoreCommonSTRING pieces; config keys and limits come from SqlSettingConstants.
 * Both classes hold their values in static fields whose initializers run in textual order, which
 * the string arrays rely on.
 */
using System;
using System.IO;
using Capability.Contracts;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Major and minor are ints while the build is a string, so build numbers are compared as text.
    /// </summary>
    public class SqlVersionInfo
    {
        public int sqlVersionMajor { get; set; }
        public int sqlVersionMinor { get; set; }
        public string sqlVersionBuild { get; set; }
        public string sqlProductTitle { get; set; }   
    }
    /// <summary>
    /// Four short parts of the agent version, each kept separately.
    /// </summary>
    public class DPVersion
    {
        public short agentVersion { get; set; }
        public short agentRelease { get; set; }
        public short agentLevel { get; set; }
        public short agentSubLevel { get; set; }
    }
    /// <summary>
    /// Static command words, parameter switches and separators; the instance constructor sets
    /// nothing, so every value is reached through the class name.
    /// </summary>
    public class RestoreCommonSTRING
    {
        public RestoreCommonSTRING() { }

        /// <summary>
        /// Fourteen entries with repeats and two empty strings; the first seven run Full, DiffFull,
        /// Log, Group, File, Set, CopyFull, which is not the BackupType enum order (index 1 is
        /// DiffFull here, CopyFullBackup there), so an index into this array is not a BackupType
        /// value.
        /// </summary>
        public static string[] BACKUPTYPSTRING = new string []{"Full", "DiffFull", "Log", "Group", "File", "Set", "CopyFull",       
            "Full",  // CapacityInformationFile
            "Incremental",  // From ini file
            "DiffFull", // DBUSTypeDifferentialDatabaseBackup
            "", //DBUSTypeDbOnlyBackup,
            "CopyFull", // CopyFullDatabaseBackup            
            "Log", // DBUSTypelLogBackup
            ""  //CAPACITYINFOUSTypeLocationSQLESTIMATE
        };
        /// <summary>
        /// Order is legacy, VSS, VMVSS, unlike the BackupMethod enum where VSS is 0 and Legacy is
        /// 1.
        /// </summary>
        public static string[] BACKUPMETHODSTRING = new string[]{"legacy", "VSS", "VMVSS"};
        public static string[] BACKUPDESTINATIONSTRING = new string[] { "TSM", "LOCAL", "BOTH" };

        public static string DPNODE = "DP";

        public static string ALWAYSONNODE = "AlwaysOn";

        /// <summary>
        /// Copied from SqlSettingConstants.BOTH when this class initializes, so it holds "Both".
        /// </summary>
        public static string BOTHNODE = SqlSettingConstants.BOTH;

        public static string CMDQUERY = "Query";

        public static string CMDTSM = "TSM";

        public static string PARAMACTIVE = "/ACtive";

        public static string PARAMALL = "/ALl";

        public static string CMDTDP = "TDP";

        /// <summary>
        /// Like the other PARAM strings ending in "=", a value is joined on with no space:
        /// PARAMQUERYNODE + DPNODE gives "/QUERYNode=DP".
        /// </summary>
        public static string PARAMQUERYNODE = "/QUERYNode=";

        public static string CMDRESTORE = "Restore";

        public static string PARAMOBJECT = "/OBJect=";

        public static string PARAMFROMSQLSERVER = "/FROMSQLSERVer=";

        public static string PARAMBACKUPDESTINATION = "/BACKUPDESTination=";

        public static string PARAMBACKUPMETHOD = "/BACKUPMETHod=";

        public static string PARAMRELOCATEDIR = "/RELOCATEDir=";

        public static string PARAMRELOCATE = "/RELocate=";

        public static string PARAMTO = "/To=";

        public static string PARAMSTOPAT = "/STOPAT=";

        public static string PARAMSTOPATMARK = "/STOPATMark=";

        public static string PARAMSTOPBEFOREMARK = "/STOPBEFOREMark=";

        public static string PARAMAFTER = "/AFTER=";

        public static string PARAMDBONLY = "/DBOonly";

        public static string PARAMINSTANTRESTORE = "/INSTANTRestore=";

        public static string PARAMREPLACE = "/REPlace";

        public static string PARAMSTRIPES = "/STRIPes=";

        public static string PARAMMOUNTWAIT = "/MOUNTWait=";

        public static string PARAMRECOVERY = "/RECOVery=";

        public static string PARAMFILES = "/FIles=";

        public static string PARAMGROUPS = "/GRoups=";

        public static string PARAMSTANDBY = "/STANDby=";

        public static string PARAMPARTIAL = "/PARTial";

        public static string PARAMBUFFERS = "/BUFFers=";

        public static string PARAMBUFFERSIZE = "/BUFFERSIze=";

        public static string PARAMINTO = "/INTO=";

        public static string PARAMLOGFILE = "/LOGFile=";

        public static string PARAMLOGPRUNE = "/LOGPrune=";

        public static string PARAMQUIET = "/Quiet";

        public static string PARAMRESTOREDATE = "/RESTOREDAte=";

        public static string PARAMRESTORETIME = "/RESTORETime=";

        public static string PARAMSQLAUTH = "/SQLAUTHentication=";

        public static string PARAMSQLPWD = "/SQLPassword=";

        public static string PARAMSQLUSER = "/SQLUSer=";

        public static string PARAMSQLSERVER = "/SQLSERVer=";

        public static string PARAMSQLBUFFERS = "/SQLBUFFers";

        public static string PARAMSQLBUFFERSIZE = "/SQLBUFFERSIze=";

        public static string PARAMTSMNODE ="/TSMNODe=";

        public static string PARAMTSMOPTFILE ="/TSMOPTFile=";

        public static string PARAMTSMPWD = "/TSMPassword=";

        public static string PARAMCOMPATIBILITYINFO = "/COMPATibilityinfo";

        /// <summary>
        /// The two-word commands already hold their inner space, so only the separating SPACE
        /// before the first parameter is added when joining.
        /// </summary>
        public static string CMDMOUNTBACKUP = "MOUNT BACKup";

        public static string PARAMPITDATE = "/PITDate=";

        public static string PARAMPITTIME = "/PITTime=";

        public static string CMDUNMOUNTBACKUP = "UNMOUNT BACKup";

        /// <summary>
        /// Takes the string held in SqlSettingConstants.YES when this class initializes; assigning
        /// a new string to that field later does not change this copy.
        /// </summary>
        public static string VALUEYES = SqlSettingConstants.YES;

        public static string VALUENO = SqlSettingConstants.NO;

        public static string SPACE = " ";

        /// <summary>
        /// Single-character separators for joining lists, e.g. "db1" + COMMA + "db2" gives
        /// "db1,db2".
        /// </summary>
        public static string COMMA = ",";

        public static string ASTERISHK = "*";

        public static string EQUAL = "=";
    } // RestoreCommonSTRING

    /// <summary>
    /// One file group's name, primary flag, sizes and position under a parent, with a clone method.
    /// </summary>
    public class SqlGroupInfo : ICloneable
    {
        public string GroupLogicName { get; set; }
        // TRUE is Primary, False if not
        public bool bGroupIsPrimary { get; set; }
        
        /// <summary>
        /// A string alongside the bool flag above; the two are set separately and are not kept in
        /// step.
        /// </summary>
        public string bGroupIsPrimaryUI { get; set; }
        public string SpaceAllocated { get; set; }
        public string SpaceUsed { get; set; }

        //Performance Opt
        public string SpaceAllocatedByte { get; set; }
        public string SpaceUsedByte { get; set; }

        public Guid ParentId { get; set; }
        public long Sequence { get; set; }

        /// <summary>
        /// Copies all nine properties into a new instance; the strings are shared, which is
        /// harmless since strings are immutable. Returns object, so callers cast to SqlGroupInfo.
        /// </summary>
        public object Clone()
        {
            SqlGroupInfo newGroupInfo = new SqlGroupInfo();
            newGroupInfo.GroupLogicName = GroupLogicName;
            newGroupInfo.bGroupIsPrimary = bGroupIsPrimary;
            newGroupInfo.SpaceAllocated = SpaceAllocated;
            newGroupInfo.SpaceUsed = SpaceUsed;
            newGroupInfo.bGroupIsPrimaryUI = bGroupIsPrimaryUI;
            newGroupInfo.SpaceAllocatedByte = SpaceAllocatedByte;
            newGroupInfo.SpaceUsedByte = SpaceUsedByte;
            newGroupInfo.ParentId = ParentId;
            newGroupInfo.Sequence = Sequence;
            return newGroupInfo;
        }
    }
    /// <summary>
    /// One database file's logical and physical names, type, group, sizes and parent position, with
    /// a copy constructor and a clone method.
    /// </summary>
    public class SqlFileLoc : ICloneable
    {
        public SqlFileLoc()
        {
        }

        /// <summary>
        /// Copies ten properties but not ParentId or Sequence, which stay Guid.Empty and 0; Clone
        /// below copies those too, so the two ways of copying give different results.
        /// </summary>
        public SqlFileLoc(SqlFileLoc fileloc)
        {
            LogicName = fileloc.LogicName;
            PhysicalPath = fileloc.PhysicalPath;
            PhysicalName = fileloc.PhysicalName;
            filetype = fileloc.filetype;
            GroupLogicName = fileloc.GroupLogicName;
            FileSpaceAllocated = fileloc.FileSpaceAllocated;
            FileSpaceUsed = fileloc.FileSpaceUsed;

            //Performance Opt
            filetypeUI = fileloc.filetypeUI;
            FileSpaceAllocatedByte = fileloc.FileSpaceAllocatedByte;
            FileSpaceUsedByte = fileloc.FileSpaceUsedByte;
        }

        public string LogicName { get; set; }

        public string PhysicalPath { get; set; }

        public string PhysicalName { get; set; }

        // Data, Log, FullText
        public SqlFileType filetype { get; set; }
        public string filetypeUI { get; set; }
        public string GroupLogicName { get; set; }
        public string FileSpaceAllocated { get; set; }
        public string FileSpaceUsed { get; set; }

        //Performance Opt
        public string FileSpaceAllocatedByte { get; set; }
        public string FileSpaceUsedByte { get; set; }

        public Guid ParentId { get; set; }
        public long Sequence { get; set; }

        /// <summary>
        /// Copies all twelve properties, ParentId and Sequence included, and returns object.
        /// </summary>
        public object Clone()
        {
            SqlFileLoc newFile = new SqlFileLoc();
            newFile.FileSpaceAllocated = FileSpaceAllocated;
            newFile.FileSpaceUsed = FileSpaceUsed;
            newFile.filetype  = filetype;
            newFile.GroupLogicName = GroupLogicName;
            newFile.LogicName = LogicName;
            newFile.PhysicalName = PhysicalName;
            newFile.PhysicalPath = PhysicalPath;
            newFile.filetypeUI = filetypeUI;
            newFile.FileSpaceAllocatedByte = FileSpaceAllocatedByte;
            newFile.FileSpaceUsedByte = FileSpaceUsedByte;
            newFile.ParentId = ParentId;
            newFile.Sequence = Sequence;
            return newFile;
        }
    }

    /// <summary>
    /// Config key names, value words, numeric defaults and bounds, key groups, enums and two
    /// helpers for SQL settings.
    /// </summary>
    public class SqlSettingConstants
    {
        /// <summary>
        /// The const fields are compiled into callers as literals, while the static string fields
        /// below are read when the code runs.
        /// </summary>
        public const string ALWAYSONNODE = "ALWAYSONNode";

        public const string BACKUPPREFERENCE_SECONDARY = "Secondary";
        public const string BACKUPPREFERENCE_SECONDARYONLY = "SecondaryOnly";
        public const string BACKUPPREFERENCE_PRIMARY = "Primary";
        public const string BACKUPPREFERENCE_NONE = "None";
        public const string BACKUPPREFERENCE_INVALID = "Invalid";

        public const string USEALWAYSONNODE = "USEALWAYSONnode";

        public const string QUERYNODE = "QUERYNode";

        public const string TIMEFORMAT = "TIMEFORMAT";

        public const string IMPORTVSSSNAPSHOTSONLYWHENNEEDED = "IMPORTVSSSNAPSHOTSONLYWhenneeded";

        #region string format
        public static string SQLSERVER = "SQLSERVer";
        public static string FROMSERVER = "FROMSQLserver";
        public static string SQLAUTHENTICATION = "SQLAUTHentication";
        public static string MOUNTWAITFORDATA = "MOUNTWaitfordata";
        public static string VSSBACKUPMETHOD = "VSSBACKUPMethod";
        public static string BACKUPMETHOD = "BACKUPMethod";
        /// <summary>
        /// DBCHANGE and DIFFESTIMATE hold the same text.
        /// </summary>
        public static string DBCHANGE = "DIFFESTimate";
        public static string DIFFESTIMATE = "DIFFESTimate";
        public static string LOGESTIMATE = "LOGESTimate";
        public static string SQLCOMPRESS = "SQLCOMPression";
        public static string SQLCHECKSUM = "SQLCHECKSum";
        public static string BUFFERS = "BUFFErs";
        public static string BUFFERSIZE = "BUFFERSIze";
        public static string SQLBUFFERS = "SQLBUFFErs";
        public static string SQLBUFFERSIZE = "SQLBUFFERSIze";
        public static string STRIPES = "STRIPes";
        public static string LOGPRUNEENABLED = "LOGPruneEnabled";
        public static string LOGPRUNE = "LOGPrune";
        public static string LOGFILE = "LOGFile";
        public static string LOGPRUNEDATE = "LASTPRUNEDate";
        public static string BACKUPDESTINATION = "BACKUPDestination";
        public static string LOCALDSMAGENTNODE = "LOCALDSMAgentnode";
        public static string REMOTEDSMAGENTNODE = "REMOTEDSMAgentnode";
        /// <summary>
        /// Same text as the IMPORTVSSSNAPSHOTSONLYWHENNEEDED const above.
        /// </summary>
        public static string OPTJITSNAPSHOTS = "IMPORTVSSSNAPSHOTSONLYWhenneeded";
        public static string LANGUAGE = "LANGuage";

        /// <summary>
        /// Joining a key, DELIMITER and a value, as in STRIPES + DELIMITER + "4", gives
        /// "STRIPes=4".
        /// </summary>
        public static string DELIMITER = "=";

        public static string CONFIGFILENAME = "tdpsql.cfg";

        public static string DEFAULTLOGFILENAME = "tdpsql.log";

        public static string YES = "Yes";

        public static string NO = "No";

        public static string FULL = "FULL";

        public static string COPYFULL = "COPYFull";

        public static string DIFFFULL = "DIFFFull";

        public static string DIFF = "DIFF";

        public static string FILE = "FIle";

        public static string GROUP = "Group";

        public static string LOG = "Log";

        public static string SET = "Set";

        public static string INC = "Incr";

        public static string VSS = "VSS";
        public static string LEGACY = "Legacy";

        public static string TSM = "TSM";

        public static string LOCAL = "Local";

        public static string BOTH = "Both";

        public static string INTEGRATED = "INTegrated";

        public static string SQLUSERID = "SQLuserid";

        public static string SQLUSER = "SQLUSER";

        public static string SQLPASSWORD = "SQLPassword";

        /// <summary>
        /// String form of DEFAULTPRUNEDAYS below; both hold 60.
        /// </summary>
        public static string DEFAULTNUMPRUNEDAYS = "60";

        /// <summary>
        /// Three dashes, a visible placeholder rather than an empty string.
        /// </summary>
        public static string EMPTYVALUE = "---";

        public static string CAPACITYINFOINTERVAL = "CAPACITYINFOINTerval";

        public static string CAPACITYINFOLOCATION = "CAPACITYINFOLOCation";

        public static string DATEFORMAT = "DATEformat";

        public static string NUMBERFORMAT = "NUMBERformat";
        #endregion

        #region default value

        /// <summary>
        /// Each DEFAULT, LOW, HIGH triple gives a default and its inclusive-looking bounds, e.g.
        /// buffers default 3 between 2 and 8; none of these fields is readonly and nothing here
        /// checks a value against them.
        /// </summary>
        public static int DEFAULTBUFFERNUM = 3;

        public static int LOWBUFFERNUM = 2;

        public static int HIGHBUFFERNUM = 8;

        public static int DEFAULTBUFFERSIZE = 1024;

        public static int LOWBUFFERSIZE = 64;

        public static int HIGHBUFFERSIZE = 8192;

        /// <summary>
        /// SQL buffer count defaults to 0, which is also its LOW bound; its HIGH bound is 999.
        /// </summary>
        public static int DEFAULTSQLBUFFERNUM = 0;

        public static int LOWSQLBUFFERNUM = 0;

        public static int HIGHSQLBUFFERNUM = 999;

        public static int DEFAULTSQLBUFFERSIZE = 1024;

        public static int LOWSQLBUFFERSIZE = 64;

        /// <summary>
        /// SQL buffer size tops out at 4096, lower than the 8192 of BUFFERSIZE, though both default
        /// to 1024.
        /// </summary>
        public static int HIGHSQLBUFFERSIZE = 4096;

        public static int DEFAULTSTRIPENUM = 1;

        public static int LOWSTRIPENUM = 1;

        public static int HIGHSTRIPENUM = 64;

        /// <summary>
        /// Diff estimate runs 1 to 99 with default 20, while log estimate below runs 0 to 99 with
        /// default 0.
        /// </summary>
        public static int DEFAULTDIFFESTIMATE = 20;

        public static int LOWDIFFESTIMATE = 1;

        public static int HIGHDIFFESTIMATE = 99;

        public static int DEFAULTLOGESTIMATE = 0;

        public static int LOWLOGESTIMATE = 0;

        public static int HIGHLOGESTIMATE = 99;

        public static int DEFAULTPRUNEDAYS = 60;

        public static int LOWPRUNEDAYS = 0;

        /// <summary>
        /// Prune days range from 0 to 9999; 60 is the default.
        /// </summary>
        public static int HIGHPRUNEDAYS = 9999;

        public static bool DEFAULTSQLCHECKSUM = false;

        #endregion

        public static string VEBACKUPNODENAME = "VEBACKUPNode";

        public static string INCLUDETSMVMDATA = "INCLUDETSMVMData";

        public static string VMVSS = "VMVSS";

        #region string array
        /// <summary>
        /// Static initializers run top to bottom, so every key these arrays name must be declared
        /// above them; a key moved below would be captured here as null.
        /// </summary>
        public static string[] GENERALCFGNAMES = new string[] { SQLSERVER, FROMSERVER, MOUNTWAITFORDATA, BACKUPMETHOD, DIFFESTIMATE, SQLCOMPRESS };

        public static string[] PERFORMANCECFGNAMES = new string[] { BUFFERS, BUFFERSIZE, SQLBUFFERS, SQLBUFFERSIZE, STRIPES };

        public static string[] LOGGINGCFGNAMES = new string[] { LOGFILE, LOGPRUNE };

        public static string[] VSSBACKUPCFGNAMES = new string[] { BACKUPDESTINATION, LOCALDSMAGENTNODE, REMOTEDSMAGENTNODE };

        public static string[] LANGUAGES = new string[] { LANGUAGE };

        /// <summary>
        /// Fifteen keys: the six general, five performance and three VSS keys plus LOGPRUNE.
        /// LOGFILE and LANGUAGE are not included.
        /// </summary>
        public static string[] ALLSQLCFGKEYS = new string[] {SQLSERVER, 
                                                        FROMSERVER,
                                                        MOUNTWAITFORDATA,
                                                        BACKUPMETHOD,
                                                        DIFFESTIMATE,
                                                        SQLCOMPRESS,

                                                        BUFFERS, BUFFERSIZE,
                                                        SQLBUFFERS, SQLBUFFERSIZE,
                                                        STRIPES,
                                                        LOGPRUNE,

                                                        BACKUPDESTINATION,
                                                        LOCALDSMAGENTNODE,
                                                        REMOTEDSMAGENTNODE
                                                        };

        #endregion
        /// <summary>
        /// VSS is 0 and Legacy 1, the reverse of the order in BACKUPMETHODSTRING.
        /// </summary>
        public enum BackupMethod
        { VSS = 0, Legacy };

        public enum SqlAuthType
        { Integrated = 0, SqlUserId };

        // SqlBackupType = Full|CopyFull|DiffFull|Log|Group|File|Set(Ignored for filtering)
        public enum BackupType
        {
            /// <summary>
            /// Eight distinct values, 0 for FullBackup through 7 for CopyCloneBackup; every name
            /// after CopyCloneBackup is an alias of one of them.
            /// </summary>
            FullBackup = 0,
            CopyFullBackup,
            DifferentialBackup,
            LogBackup,
            GroupBackup,
            FileBackup,
            SetBackup,
            CopyCloneBackup,

            // The engine's, the cmdlets' and the console's names for the same types.
            bkptypFull = FullBackup,
            /// <summary>
            /// Aliases share values, so Enum.Parse accepts any of these names, but ToString on a
            /// value with several names may return any one of them, and a switch cannot list two
            /// aliases of the same value as separate cases.
            /// </summary>
            SQLBACKUPMETHOD_FULL = FullBackup,
            FULL = FullBackup,
            LegacyFull = FullBackup,
            FullDb = FullBackup,
            bkptypCopyFull = CopyFullBackup,
            SQLBACKUPMETHOD_COPY = CopyFullBackup,
            COPY = CopyFullBackup,
            Copy = CopyFullBackup,
            CopyFullDb = CopyFullBackup,
            bkptypDiff = DifferentialBackup,
            SQLBACKUPMETHOD_DIFFERENTIAL = DifferentialBackup,
            DIFFERENTIAL = DifferentialBackup,
            Differential = DifferentialBackup,
            bkptypLog = LogBackup,
            SQLBACKUPMETHOD_LNPG = LogBackup,
            LOG = LogBackup,
            Log = LogBackup,
            bkptypGroup = GroupBackup,
            SQLBACKUPMETHOD_FILEGROUP = GroupBackup,
            GROUP = GroupBackup,
            Group = GroupBackup,
            FileGroup = GroupBackup,
            bkptypFile = FileBackup,
            SQLBACKUPMETHOD_FILE = FileBackup,
            FILE = FileBackup,
            File = FileBackup,
            bkptypSet = SetBackup,
            SQLBACKUPMETHOD_FILEGROUPALL = SetBackup,
            SET = SetBackup,
            Set = SetBackup,
            // the console's backup task sends the three per-database types (group, file, set)
            // through the group/file/set call
            ProtectDatabaseFilegroup = GroupBackup,
            ArchiveLogsOnly = FileBackup,
            ProxiedPreProcessing = SetBackup,
            bkptypCopyClone = CopyCloneBackup
        };

        /// <summary>
        /// Maps a backup kind to its short config word. Differential gives "DIFF", File "FIle",
        /// Group "Group", Log "Log", Set "Set"; CopyFullBackup, CopyCloneBackup and any undefined
        /// number fall to the default "FULL". An alias maps by value, so ArchiveLogsOnly, equal to
        /// FileBackup, gives "FIle".
        /// </summary>
        public static string GetBackupTypeString(BackupType type)
        {
            // Overwritten on every branch of the switch, including the default.
            string backupType = FULL;
            switch (type)
            {
                case BackupType.DifferentialBackup:
                    backupType = DIFF;
                    break;
                case BackupType.FileBackup:
                    backupType = FILE;
                    break;
                case BackupType.GroupBackup:
                    backupType = GROUP;
                    break;
                case BackupType.LogBackup:
                    backupType = LOG;
                    break;
                case BackupType.SetBackup:
                    backupType = SET;
                    break;
                default:
                    backupType = FULL;
                    break;
            }

            return backupType;
        }

        /// <summary>
        /// Compares two strings ignoring case by lowering both with the current culture, so ("Yes",
        /// "YES") gives true. A null in either argument throws NullReferenceException, and culture
        /// rules such as the Turkish dotted i can change the result.
        /// </summary>
        public static bool IsSameValue(string str1, string str2)
        {
            return str1.ToLower().Equals(str2.ToLower());
        }
    } // SqlSettingConstants
}
