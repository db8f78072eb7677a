/*
 * Collects the fixed strings and numbers for Exchange settings: backup destinations, methods and
 * types, configuration option names, buffer defaults and limits, language and format choices, and
 * log settings. Members declared const are compiled into callers. Those declared static without
 * const can be reassigned at run time and are read when used.
 */
namespace Capability.Implementations.Exchange
{
    public class ExchangeSettingConstants
    {
        public const string TSM = "TSM";
        /// <summary>
        /// LOCAL is the mixed-case Local while TSM, BOTH and SRV are upper case, so comparisons
        /// that respect case must use the exact value.
        /// </summary>
        public const string LOCAL = "Local";
        public const string BOTH = "BOTH";
        public const string SRV = "SRV";
        public const string UNKNOWN = "Unknown";
        public const string LEGACY = "Legacy";
        public const string VSS = "VSS";
        public const string VMVSS = "VMVSS";
        public const string OFFLINE = "OFFLINE";
        public const string ONLINE = "ONLINE";
        public const string FULL = "Full";
        public const string INCR = "Incremental";
        public const string DIFF = "Differential";
        public const string COPY = "Copy";
        public const string DBCOPY = "DBCopy";
        public const string LOGS = "Logs";
        /// <summary>
        /// Option names mix upper and lower case, such as BUFFers, and that case is part of each
        /// value. The ExcConfigFile properties follow the same options, with OPTJITSNAPSHOTS
        /// matching ImportVssSnapshotOnlyWhenNeeded.
        /// </summary>
        public const string OPTBACKUPDESTINATION = "BACKUPDESTination";
        public const string OPTBACKUPMETHOD = "BACKUPMETHod";
        public const string OPTCAPACITYINFOINTERVAL = "CAPACITYINFOINTerval";
        public const string OPTCAPACITYINFOLOCATION = "CAPACITYINFOLOCation";
        public const string OPTLOCALDSMAGENTNODE = "LOCALDSMAgentnode";
        public const string OPTREMOTEDSMAGENTNODE = "REMOTEDSMAgentnode";
        public const string OPTTEMPDBRESTOREPATH = "TEMPDBRESTorepath";
        public const string OPTTEMPLOGRESTOREPATH = "TEMPLOGRESTorepath";
        public const string OPTTEMPMAILBOXALIAS = "TEMPMAILBOXAlias";
        public const string OPTCLIENTACCESSSERVER = "CLIENTACcessserver";
        public const string OPTMAILBOXRESTOREUNREAD = "MAILBOXRestoreunread";
        public const string OPTMOUNTWAIT = "MOUNTWait";
        public const string OPTSTOREMAILBOXINFO = "STOREMAILBOXInfo";
        public const string OPTJITSNAPSHOTS = "IMPORTVSSSNAPSHOTSONLYWhenneeded";
        public const string OPTSTOPSERVICESNIR = "STOPservicesonir";
        public const string OPTBUFFERS = "BUFFers";
        public const string OPTBUFFERSIZE = "BUFFERSIze";
        public const string OPTAPPLYALLLOGS = "APPLYALLlogs";
        public const string OPTAPPLYRESTOREDLOGS = "APPLYRESToredlogs";
        public const string OPTMAILBOXBADITEMLIMIT = "MAILBOXBADItemlimit";
        public const string OPTDAGNODE = "DAGNODe";
        // VM Veagents backup node
        public const string OPTVMCHOST = "VMCHost";
        public const string OPTVMCUSER = "VMCUser";
        public const string OPTVMCPASSWORD = "VMCPassword";
        // config file default values
        public static string VEBACKUPNODENAME = "VEBACKUPNode";    // name of the optfile containing the VE backup node

        /// <summary>
        /// The defaults sit inside the static limits: 3 buffers lies within 2 to 8, and a buffer
        /// size of 1024 lies within 64 to 8192.
        /// </summary>
        public const int DEFAULTNUMOFBUFFERS = 3;
        public const int DEFAULTBUFFERSIZE = 1024;
        public static int LOWBUFFERNUM = 2;
        public static int HIGHBUFFERNUM = 8;
        public static int LOWBUFFERSIZE = 64;
        public static int HIGHBUFFERSIZE = 8192;
        public static int MAILBOXBADITEMLIMIT = 100;
        // end config file values

        // language prefs
        public enum DateFormat { MMDDYY = 1, DDMMYY, YYMMDD, DDMMYYDOT, YYMMDDDOT };
        public enum TimeFormat { HHMMSS = 1, HHMMSSComma, HHMMSSDot, HHMMSSAP };
        public enum NumberFormat { nnnndd = 1, nnnnComma, nnnnddSpace, nnnnddDot, nnnnddDotComma, nnnnddQuotation };
        public const string OPTLANGUAGE = "LANGuage";
        public const string OPTDATEFORMAT = "DATEformat";
        public const string OPTTIMEFORMAT = "TIMEformat";
        public const string OPTNUMBERFORMAT = "NUMBERformat";
        /// <summary>
        /// LANGUAGELIST holds ten codes in a static array, so any code can change its contents at
        /// run time.
        /// </summary>
        public static string[] LANGUAGELIST = {"ENU", "PTB", "CHS", "CHT", "FRA", "DEU", "ITA", "JPN", "KOR", "ESP"};
        // trace prefs
        public const string OPTLOGFILE = "LOGFile";
        public const string DEFAULTLOGFILE = "tdpexc.log";
        public const string OPTLOGPRUNE = "LOGPrune";
        public const string OPTLASTPRUNEDATE = "LastPruneDate";
        /// <summary>
        /// DEFAULTLOGPRUNE holds 60 as text. NOLOGPRUNE has the same value, No, as NO, so either
        /// constant matches the other.
        /// </summary>
        public const string DEFAULTLOGPRUNE = "60";
        public const string NOLOGPRUNE = "No";
        // generic stuff
        public const string YES = "Yes";
        public const string NO = "No";

        /// <summary>
        /// Both values are the same as their own constant names, written in upper case.
        /// </summary>
        public const string SKIPDBCHECKIFHEALTHY = "SKIPDBCHECKIFHEALTHY";
        public const string SKIPDBANDLOGCHECKIFHEALTHY = "SKIPDBANDLOGCHECKIFHEALTHY";
    }
}
