/*
 * Reads and writes the plain-text option and config files of the SQL, Exchange, file-system and
 * VSS requestor workloads, and decides whether each workload is ready for local or server backup.
 * Almost all file access goes through GetOption, SetOption and RemoveOption. They find an option
 * by an abbreviation prefix: the trailing lower-case letters of the name are cut off, and the rest
 * is matched, ignoring case, against the start of each trimmed line. The entry points
 * ConfigureDpOpt, ConfigureDpCfg and ConfigureRecoveryAgentCfg create a file or edit it depending
 * on whether it exists, and they read the public properties, so callers set those first. The
 * readiness checks run private checkers that trace every failing condition and record it as a
 * ConfigFailureReason, which ConfigurationStatus carries and can round-trip as a Base64 string.
 * Language, format-default and activity-log helpers sit alongside.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text;

using Microsoft.Win32;

using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Sql;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.ProcessUtils;
using Valmebex.Resources.Messages;
using Valmebex.Smo;
using Valmebex.Vss;
using Valmebex.Wmi;
using Valmebex.Xml;

using Tsm.Server;
using Valmebex.Security;
using System.ComponentModel;

namespace Dp.Client
{
    /// <summary>
    /// All instance state is the public properties below, with no locking. CreateOptionsFile,
    /// UpdateOptionsFile, CreateConfigFile, UpdateLocalDsmAgentNode, ConfigureDpCfg and
    /// ConfigureRecoveryAgentCfg read them at call time, so set them on the instance before calling
    /// any of those. The file helpers such as GetOption, SetOption and RemoveOption are static and
    /// depend only on their arguments and what is on disk.
    /// </summary>
    public class DpCommon
    {
        #region Fields

        #endregion

        #region Properties

        /// <summary>
        /// Written as the TCPServeraddress option by the option-file writers when the wizard does
        /// not use the local virtual server name. When it is null or empty, SetOption writes
        /// nothing and returns None, so an update keeps the old address line. CreateOptionsFile
        /// still writes the key, with an empty value, because string.Format turns a null argument
        /// into an empty string.
        /// </summary>
        public string TsmServerAddress { get; set; }
        /// <summary>
        /// Written as TCPPort only after the address write did not return Failed. A None from an
        /// empty address is not a failure, so the port step still runs in that case. An empty port
        /// is itself left unwritten by SetOption, and the existing TCPPort line stays.
        /// </summary>
        public string TsmServerPort { get; set; }
        /// <summary>
        /// Used as the requestor's NODename only when ForceNodeNameUpdate is true and this is
        /// non-empty. Otherwise CreateOptionsFile uses the client acceptor node name from
        /// CustomConfiguration, and UpdateOptionsFile rewrites the file's name to that acceptor
        /// name whenever the two differ.
        /// </summary>
        public string VssNodeName { get; set; }
        /// <summary>
        /// Takes effect only together with ForceNodeNameUpdate. Without it, an existing SQL
        /// NODename is never replaced, and only a file with no name gets the generated default.
        /// </summary>
        public string DpSqlNodeName { get; set; }
        /// <summary>
        /// Written as ALWAYSONNode into the SQL config by ConfigureDpCfg. When it is null, empty or
        /// whitespace-only, the first matching line is removed instead, so clearing this property
        /// clears the option on the next run.
        /// </summary>
        public string AlwaysOnNodeName { get; set; }
        /// <summary>
        /// Exchange counterpart of DpSqlNodeName. The generated default uses the suffix "_exc", for
        /// example "host1_exc".
        /// </summary>
        public string DpExcNodeName { get; set; }
        /// <summary>
        /// Written as DAGNODe into the Exchange config by ConfigureDpCfg, or removed when blank. It
        /// is separate from DpExcNodeName, which goes to the Exchange option file rather than the
        /// config.
        /// </summary>
        public string DpExcNodeNameCommon { get; set; }
        /// <summary>
        /// File-system counterpart of DpSqlNodeName. The generated default uses the suffix "_fs".
        /// </summary>
        public string DpFsNodeName { get; set; }
        /// <summary>
        /// When false, UpdateOptionsFile writes a NODename only if the file has none. The requestor
        /// is the exception: its name is forced to the acceptor's. When true, a non-empty workload
        /// name property overwrites whatever name the file holds. An empty property falls back to
        /// the false behaviour.
        /// </summary>
        public bool ForceNodeNameUpdate { get; set; }
        /// <summary>
        /// Gates the CLUSTERnode, CLUSTERDISKSOnly and VSSALTSTAGINGDIR handling in the option-file
        /// writers. When it is false, UpdateOptionsFile leaves any existing staging-directory line
        /// alone in the SQL, file-system and requestor files. The Exchange update handles the
        /// staging directory in either case.
        /// </summary>
        public bool IsClusterConfiguration { get; set; }
        /// <summary>
        /// Written as VSSALTSTAGINGDIR. Workload option files get it only for the local wizard,
        /// while the requestor file gets it for any wizard. During updates an empty value removes
        /// the first such line instead.
        /// </summary>
        public string VssAltStagingDir { get; set; }
        /// <summary>
        /// Written as VEBACKUPNode into an existing SQL or Exchange config by
        /// ConfigureRecoveryAgentCfg, and only for the "tsm" wizard. When it is blank, the option
        /// is removed.
        /// </summary>
        public string VeBackupNodeName { get; set; }
        /// <summary>
        /// VMCHost, VMCUser and VMCPassword are copied into a BaOptions object and saved into the
        /// requestor option file by ConfigureRecoveryAgentCfg. This happens only for Exchange, with
        /// the "tsm" wizard, when the VM_TEST_FOR_415 environment variable is YES.
        /// </summary>
        public string VMCHost { get; set; }
        public string VMCUser { get; set; }
        public string VMCPassword { get; set; }
        /// <summary>
        /// When true, SQL config edits in UpdateLocalDsmAgentNode take the legacy path even with
        /// the requestor installed. In CreateConfigFile the SQL and Exchange cases share one
        /// branch. For wizards other than "local" and "exchangemr", the flag therefore also sends a
        /// new Exchange config down the legacy path.
        /// </summary>
        public bool IsNotConfigureSqlVSSRequestor { get; set; }

        #endregion

        #region ConfigResult enum

        /// <summary>
        /// Outcome of a file write. SetOption returns None when nothing was attempted, because the
        /// file was missing or the value empty, and Skipped when the value was already there. The
        /// merge helpers rank Failed over Passed over Skipped by equality tests, not by numeric
        /// value.
        /// </summary>
        public enum ConfigResult
        {
            Failed,
            Passed,
            Skipped,
            None,
        };

        #endregion

        #region WorkloadType enum

        /// <summary>
        /// Only SQL, Exchange and FileSystem have cases in this class. Other values fall through
        /// every switch to its default; GetNLSInfoForWorkload, for example, reads no file for them.
        /// </summary>
        public enum WorkloadType
        {
            SQL,
            Exchange,
            FileSystem,
            Common,
            Unknown,
            VssRequestor,
            Mmc,
            Service,
            ManagedCapacity,
        };

        #endregion

        #region ReturnCode enum

        /// <summary>
        /// The RC of an IStatus the managers hand back; 0 is success.
        /// </summary>
        public enum ReturnCode
        {
            Success = 0,
        };

        #endregion

        #region SmallImageIndex enum

        /// <summary>
        /// A workload node's image in the console's small images: the database, mailbox and
        /// folder images, with their overlaid error images when not protected.
        /// </summary>
        public enum SmallImageIndex
        {
            ProtectedVolumes = 15,
            UnprotectedVolumes = 16,
            ProtectedMSExchange = 23,
            UnprotectedMSExchange = 24,
            ProtectedSQLServers = 4,
            UnprotectedSQLServers = 5,
        };

        #endregion

        #region DpAppType enum

        /// <summary>
        /// RecoveryAgent has no case in the switches here, so it gets each method's default: an
        /// empty option path, the machine name as server name, Physical as server type, and the
        /// file-system config path in ConfigureDpCfg.
        /// </summary>
        public enum DpAppType
        {
            Sql,
            Exchange,
            VssRequestor,
            FileSystem,
            RecoveryAgent,
        };

        #endregion

        #region TsmServerType enum

        /// <summary>
        /// GetTsmServerType in this class returns only Physical or Virtual and does not produce
        /// None.
        /// </summary>
        public enum TsmServerType
        {
            Physical,
            Virtual,
            None
        };

        #endregion

        #region ConfigurationStatus class

        /// <summary>
        /// Result of a readiness check. Besides the [Serializable] form, SerializeConfigStatus and
        /// DeserializeConfigStatus give it a compact Base64 string form.
        /// </summary>
        [Serializable]
        public class ConfigurationStatus
        {
            #region Constructors

            public ConfigurationStatus()
            {
                // The set is created here so that the checkers and callers can call Add or
                // UnionWith without a null test.
                configFailureReasons = new HashSet<ConfigFailureReason>();
            }

            #endregion

            #region Variables

            /// <summary>
            /// Because this is a set, a reason recorded by several checkers appears once. HashSet
            /// enumeration order is unspecified, so the order of reasons in a serialized string
            /// should not be relied on. The field is public and can be set to null, which
            /// SerializeConfigStatus tolerates.
            /// </summary>
            public HashSet<ConfigFailureReason> configFailureReasons;

            /// <summary>
            /// Starts false. The IsFcmConfigured methods set it, and DeserializeConfigStatus leaves
            /// it false when the flag token does not parse.
            /// </summary>
            public bool isConfigured { get; set; }

            #endregion
        }

        /// <summary>
        /// Reason names travel as text: SerializeConfigStatus writes ToString and
        /// DeserializeConfigStatus reads them back with Enum.TryParse. Renaming a member makes
        /// strings written earlier lose that reason without any error. The checkers add several of
        /// these to one set in a single call.
        /// </summary>
        public enum ConfigFailureReason
        {
            None,
            CadOrAgentIsNotInstalled,
            VssRequestorIsNotInstalled,
            NoDsmOptFileForVssRequestor,
            DsmOptForVssIsMissingNodename,
            WrongTsmServerTypeForVss,
            WrongTsmServerTypeForDp,
            DpIsNotInstalled,
            NoDsmOptFileForDp,
            DsmOptForDpIsMissingNodename,
            NoCfgFileForDp,
            CfgOptNodeNameMismatch,
            TsmServerTypeMismatchForDpAndVss,
            DsmOptForVssIsForLocalServer,
            DsmOptForVssIsForTsmServer,
        };


        #endregion

        #region Constructors

        public DpCommon()
        {
            IsNotConfigureSqlVSSRequestor = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Packs the status as "True;DpIsNotInstalled;NoCfgFileForDp" and Base64-encodes its UTF-8
        /// bytes. A null status gives an empty string, and so does any exception, which is only
        /// traced.
        /// </summary>
        public static string SerializeConfigStatus(DpCommon.ConfigurationStatus obj)
        {
            string serializedObj = string.Empty;
            try
            {
                if ((obj != null))
                {
                    StringBuilder SB = new StringBuilder();
                    // bool.ToString gives "True" or "False", which bool.TryParse reads back on the
                    // other side, ignoring case.
                    SB.Append(obj.isConfigured.ToString());
                    // With a null set, the text is the flag alone, such as "False", with no
                    // separator after it.
                    if (obj.configFailureReasons != null)
                    {
                        foreach (ConfigFailureReason reason in obj.configFailureReasons)
                        {
                            SB.Append(';');
                            SB.Append(reason.ToString());
                        }
                    }
                    // UTF-8 is used here and in DeserializeConfigStatus, and the two must stay in
                    // step for the round trip to work.
                    serializedObj = Convert.ToBase64String(Encoding.UTF8.GetBytes(SB.ToString()));
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return serializedObj;
        }

        /// <summary>
        /// Reverses SerializeConfigStatus. Null, empty or undecodable input gives a fresh status
        /// with isConfigured false and no reasons. Tokens that do not parse as a bool or a
        /// ConfigFailureReason are dropped silently.
        /// </summary>
        public static DpCommon.ConfigurationStatus DeserializeConfigStatus(string serializedValue)
        {
            // Created before the try, so every failure path still returns a usable object. A
            // FormatException from bad Base64, for example, yields isConfigured false with an
            // empty set.
            DpCommon.ConfigurationStatus obj = new DpCommon.ConfigurationStatus();
            try
            {
                if (!string.IsNullOrEmpty(serializedValue))
                {
                    byte[] valueToDecompresse = Convert.FromBase64String(serializedValue);
                    // A trailing ';' leaves an empty last token, which Enum.TryParse rejects, so
                    // "True;" reads as configured with no reasons.
                    string[] parts = Encoding.UTF8.GetString(valueToDecompresse).Split(';');
                    bool isConfigured;
                    // The first token is always the flag. If it does not parse, isConfigured keeps
                    // its default of false.
                    if (bool.TryParse(parts[0], out isConfigured))
                    {
                        obj.isConfigured = isConfigured;
                    }
                    // Index 1 onward holds reasons. The HashSet collapses duplicates, so
                    // "False;NoCfgFileForDp;NoCfgFileForDp" yields one reason.
                    for (int i = 1; i < parts.Length; i++)
                    {
                        ConfigFailureReason reason;
                        // This Enum.TryParse overload matches names case-sensitively and also
                        // accepts numeric text. "nocfgfilefordp" is dropped, while "9" is added as
                        // the member with value 9, and a number with no named member is added too.
                        if (Enum.TryParse(parts[i], out reason))
                        {
                            obj.configFailureReasons.Add(reason);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return obj;
        }
        #region LanguagePack Class

        /// <summary>
        /// Plain data filled by GetTsmLanguagePacksEx. langID is the registry data as read,
        /// langAbbrev the three-letter code, langName the FmString label and langNameTranslated the
        /// I18N lookup.
        /// </summary>
        public class LanguagePack
        {

            #region Constructors
            public LanguagePack()
            {

            }
            #endregion

            #region Variables       
            public string langID { get; set; }
            public string langName { get; set; }
            public string langNameTranslated { get; set; }
            public string langAbbrev { get; set; }
            #endregion
        }
        #endregion

        /// <summary>
        /// The registry key's "languages" subkey is scanned. Values not in the table below are
        /// skipped, so the list can be shorter than the subkey.
        /// </summary>
        public List<LanguagePack> GetTsmLanguagePacksEx(string keyName)
        {
            bool isFound = true;
            string langID = string.Empty;
            string langName = string.Empty;
            string langAbbrev = string.Empty;
            string langTranslatedName = string.Empty;
            List<LanguagePack> langPacks = new List<LanguagePack>();
            RegistryUtils ru = new RegistryUtils();
            // The subkey path is keyName plus "\languages", taken under Registry.LocalMachine, so
            // keyName must not include the hive name.
            Dictionary<string, string> keyPair = ru.GetValues(Registry.LocalMachine, keyName + @"\languages");
            LanguagePack langPack;
            foreach (KeyValuePair<string, string> kvp in keyPair)
            {
                // This is reset on every pass so that an unmatched value does not reuse the
                // previous entry's fields.
                isFound = true; //initialize for each language value
                langName = kvp.Key;
                langID = kvp.Value;
                // The switch keys on each entry's data, not its name. The name is stored in
                // langName first, but every matching case overwrites it, so the returned langName
                // always comes from FmString. Example: data "1041" gives langAbbrev "JPN" and
                // langName FmString.LangJapanese.
                switch (kvp.Value)
                {
                    case "2052":
                        langAbbrev = "CHS";
                        langName = FmString.LangChineseSimplified;
                        // The translated label is looked up by resource name, with the row's
                        // abbreviation as the second argument. It is separate from the FmString
                        // label set on the line above.
                        langTranslatedName = I18N.NlsLookupString("LangChineseSimplified", langAbbrev);
                        break;
                    case "1028":
                        langAbbrev = "CHT";
                        langName = FmString.LangChineseTraditional;
                        langTranslatedName = I18N.NlsLookupString("LangChineseTraditional", langAbbrev);
                        break;
                    case "1033":
                        langAbbrev = "ENU";
                        langName = FmString.LangEnglish;
                        langTranslatedName = I18N.NlsLookupString("LangEnglish", langAbbrev);
                        break;
                    case "1036":
                        langAbbrev = "FRA";
                        langName = FmString.LangFrench;
                        langTranslatedName = I18N.NlsLookupString("LangFrench", langAbbrev);
                        break;
                    case "1031":
                        langAbbrev = "DEU";
                        langName = FmString.LangGerman;
                        langTranslatedName = I18N.NlsLookupString("LangGerman", langAbbrev);
                        break;
                    case "1040":
                        langAbbrev = "ITA";
                        langName = FmString.LangItalian;
                        langTranslatedName = I18N.NlsLookupString("LangItalian", langAbbrev);
                        break;
                    case "1041":
                        langAbbrev = "JPN";
                        langName = FmString.LangJapanese;
                        langTranslatedName = I18N.NlsLookupString("LangJapanese", langAbbrev);
                        break;
                    case "1042":
                        langAbbrev = "KOR";
                        langName = FmString.LangKorean;
                        langTranslatedName = I18N.NlsLookupString("LangKorean", langAbbrev);
                        break;
                    case "1046":
                        langAbbrev = "PTB";
                        langName = FmString.LangPortuguese;
                        langTranslatedName = I18N.NlsLookupString("LangPortuguese", langAbbrev);
                        break;
                    case "1034":
                        langAbbrev = "ESP";
                        langName = FmString.LangSpanish;
                        langTranslatedName = I18N.NlsLookupString("LangSpanish", langAbbrev);
                        break;
                    default:
                        isFound = false;
                        break;
                }
                // Entries are added in the dictionary's enumeration order, with no sorting, so the
                // list order follows whatever RegistryUtils returned.
                if (isFound)
                {
                    langPack = new LanguagePack();
                    langPack.langAbbrev = langAbbrev;
                    langPack.langName = langName;
                    langPack.langID = langID;
                    langPack.langNameTranslated = langTranslatedName;
                    langPacks.Add(langPack);
                }
            }
            return langPacks;
        }

        /// <summary>
        /// Uses the same value table as GetTsmLanguagePacksEx but returns only the three-letter
        /// abbreviations.
        /// </summary>
        public List<string> GetTsmLanguagePacks(string keyName)
        {
            // This table duplicates the one in GetTsmLanguagePacksEx. A new language must be added
            // to both, or the two lists for the same key will differ.
            List<string> packList = new List<string>();
            RegistryUtils ru = new RegistryUtils();
            string value = null;
            Dictionary<string, string> keyPair = ru.GetValues(Registry.LocalMachine, keyName + @"\languages");
            foreach (KeyValuePair<string, string> kvp in keyPair)
            {
                // value is reset on each pass, so an unmatched entry adds nothing. For data "1031"
                // the list gains "DEU".
                value = null;
                switch (kvp.Value)
                {
                    case "2052":
                        value = "CHS";
                        break;
                    case "1028":
                        value = "CHT";
                        break;
                    case "1033":
                        value = "ENU";
                        break;
                    case "1036":
                        value = "FRA";
                        break;
                    case "1031":
                        value = "DEU";
                        break;
                    case "1040":
                        value = "ITA";
                        break;
                    case "1041":
                        value = "JPN";
                        break;
                    case "1042":
                        value = "KOR";
                        break;
                    case "1046":
                        value = "PTB";
                        break;
                    case "1034":
                        value = "ESP";
                        break;
                    default:
                        break;
                }

                if (value != null)
                {
                    packList.Add(value);
                }
            }
            return packList;
        }

        //
        // GetDefaultDateFormat - return the default date format for the specified language
        //
        public static string GetDefaultDateFormat(string language)
        {
            // Returns a format code as a string, not a pattern. The match is on the lower-cased
            // name, so "DEU" and "deu" both give "4". Null is treated as "enu", and an empty or
            // unknown name falls to the default "1", the same code as "enu".
            string dateFormat = string.Empty;
            try
            {
                if(language == null){
                    language = "enu";
                }
                // The cases are the ten three-letter codes from the language-pack table,
                // lower-cased, so a name from GetTsmLanguagePacks can be passed in directly.
                switch(language.ToLowerInvariant())
                {
                    case "deu":
                        dateFormat = @"4";			// Default date format: dd.mm.yyyy
                        break;
                    case "enu":
                        dateFormat = @"1";			// Default date format: mm/dd/yyyy
                        break;
                    case "esp":
                        dateFormat = @"7";			// Default date format: dd-mm-aa
                        break;
                    case "fra":
                        dateFormat = @"7";			// Default date format: dd-mm-aa
                        break;
                    case "ita":
                        dateFormat = "7";
                        break;			            // Default date format: dd-mm-aa
                    case "jpn":
                        dateFormat = @"6";			// Default date format: yyyy/mm/dd
                        break;
                    case "kor":
                        dateFormat = @"7";			// Default date format: dd-mm-aa
                        break;
                    case "ptb":
                        dateFormat = @"7";			// Default date format: dd-mm-aa
                        break;
                    case "chs":
                        dateFormat = @"6";			// Default date format: yyyy/mm/dd
                        break;
                    case "cht":
                        dateFormat = @"6";			// Default date format: yyyy/mm/dd
                        break;
                    default:
                        dateFormat = "1";
                        break;

                     }

            }
            catch(Exception e){
                Tm.TraceException(Tm.TraceFm, e);
            }
            return dateFormat;
        }

        //
        // GetDefaultTimeFormat - return the default time format for the specified language
        //
        public static string GetDefaultTimeFormat(string language)
        {
            // Same lookup as GetDefaultDateFormat. Every listed language and the default give "1",
            // except "ita", which gives "3".
            string timeFormat = string.Empty;
            try
            {
                if(language == null){
                    language = "enu";
                }
                switch(language.ToLowerInvariant())
                {
                    case "deu":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "enu":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "esp":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "fra":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "ita":
                        timeFormat = "3";
                        break;			// Default time format: HH.MM.SS
                    case "jpn":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "kor":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "ptb":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "chs":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    case "cht":
                        timeFormat = @"1";			// Default time format: HH:MM:SS
                        break;
                    default:
                        timeFormat = "1";
                        break;

                     }

            }
            catch(Exception e){
                Tm.TraceException(Tm.TraceFm, e);
            }
            return timeFormat;
        }

        
        //
        // GetDefaultNumberFormat - return the default number format for the specified language
        //

        public static string GetDefaultNumberFormat(string language)
        {
            // Same lookup again, with more variety. "deu", "esp", "ita" and "ptb" give "5", "fra"
            // gives "3", "kor" gives "2", and the rest, including unknown names, give "1".
            string numberFormat = string.Empty;
            try
            {
                if(language == null){
                    language = "enu";
                }
                switch(language.ToLowerInvariant())
                {
                    case "deu":
                        numberFormat = @"5";			// Default number format: 1.234.567,00
                        break;
                    case "enu":
                        numberFormat = @"1";			// Default number format: 1,234,567.00
                        break;
                    case "esp":
                        numberFormat = @"5";			// Default number format: 1.234.567,00
                        break;
                    case "fra":
                        numberFormat = @"3";			// Default number format: 1 234 567,00
                        break;
                    case "ita":
                        numberFormat = "5";
                        break;			// Default number format: 1.234.567,00
                    case "jpn":
                        numberFormat = @"1";			// Default number format: 1,234,567.00
                        break;
                    case "kor":
                        numberFormat = @"2";			// Default number format: 1+234+567.00
                        break;
                    case "ptb":
                        numberFormat = @"5";			// Default number format: 1.234.567,00
                        break;
                    case "chs":
                        numberFormat = @"1";			// Default number format: 1,234,567.00
                        break;
                    case "cht":
                        numberFormat = @"1";			// Default number format: 1,234,567.00
                        break;
                    default:
                        numberFormat = "1";
                        break;

                     }

            }
            catch(Exception e){
                Tm.TraceException(Tm.TraceFm, e);
            }
            return numberFormat;
        }

        /// <summary>
        /// Reads language and formats from the workload's config. Defaults are computed afterwards,
        /// even after a failure. An empty language gives the default codes "1", "1" and "1".
        /// </summary>
        public static NlsSettings GetNLSInfoForWorkload(DpCommon.WorkloadType workloadType)
        {
            // The plain fields hold what the config says, which may be empty. The Default fields
            // are derived from the language alone. The two sets are kept side by side, so a caller
            // can tell an explicit setting from a default.
            NlsSettings nlsSettings = new NlsSettings();
            try
            {
                switch (workloadType)
                {
                    case WorkloadType.FileSystem:
                    {
                        // The file-system workload reads an XML config object instead of a text
                        // file. A null from Load means no usable file, and all four fields become
                        // empty.
                        FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                        FsConfigFile fsConfigFileObj = fsConfigFileUtils.Load(Files.DpFileSystemCfgFile);
                        if(fsConfigFileObj == null){
                            nlsSettings.ThreeLetterLanguage = string.Empty;
                            nlsSettings.TimeFormat = string.Empty;
                            nlsSettings.DateFormat = string.Empty;
                            nlsSettings.NumberFormat = string.Empty;
                        }
                        else {
                            // Assumes the loaded XML config has a non-null Language.
                            nlsSettings.ThreeLetterLanguage = fsConfigFileObj.Language.ToLowerInvariant();
                            nlsSettings.TimeFormat = fsConfigFileObj.TimeFormat;
                            nlsSettings.DateFormat = fsConfigFileObj.DateFormat;
                            nlsSettings.NumberFormat = fsConfigFileObj.NumberFormat;
                        }
                    }
                        break;
                    case WorkloadType.Exchange:
                        // GetOption matches the prefix "LANG" and returns an empty string, never
                        // null, when the file or line is missing, so ToLowerInvariant is safe
                        // here. Each GetOption call re-reads the file. Example: a line "LANGuage
                        // DEU" gives "deu", which later yields DefaultDateFormat "4".
                        nlsSettings.ThreeLetterLanguage = GetOption(Files.DpExchangeCfgFile, "LANGuage").ToLowerInvariant();
                        nlsSettings.DateFormat = GetOption(Files.DpExchangeCfgFile, "DATEformat");
                        nlsSettings.TimeFormat = GetOption(Files.DpExchangeCfgFile, "TIMEformat");
                        nlsSettings.NumberFormat = GetOption(Files.DpExchangeCfgFile, "NUMBERformat");
                        break;
                    case WorkloadType.SQL:
                        // The SQL config is read the same way. DATEformat matches the prefix
                        // "DATE", TIMEformat matches "TIME" and NUMBERformat matches "NUMBER".
                        nlsSettings.ThreeLetterLanguage = GetOption(Files.DpSqlCfgFile, "LANGuage").ToLowerInvariant();
                        nlsSettings.DateFormat = GetOption(Files.DpSqlCfgFile, "DATEformat");
                        nlsSettings.TimeFormat = GetOption(Files.DpSqlCfgFile, "TIMEformat");
                        nlsSettings.NumberFormat = GetOption(Files.DpSqlCfgFile, "NUMBERformat");
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception clears all four fields, so a partly read config is never returned
                // with some fields filled and others empty.
                Tm.TraceException(Tm.TraceFm, e);
                nlsSettings.ThreeLetterLanguage = string.Empty;
                nlsSettings.TimeFormat = string.Empty;
                nlsSettings.DateFormat = string.Empty;
                nlsSettings.NumberFormat = string.Empty;
            }
            // Set default values for NLS info
            nlsSettings.DefaultDateFormat = GetDefaultDateFormat(nlsSettings.ThreeLetterLanguage ?? string.Empty);
            nlsSettings.DefaultTimeFormat = GetDefaultTimeFormat(nlsSettings.ThreeLetterLanguage ?? string.Empty);
            nlsSettings.DefaultNumberFormat = GetDefaultNumberFormat(nlsSettings.ThreeLetterLanguage ?? string.Empty);
            return nlsSettings;
        }

        public string GetTsmVersion(string keyName)
        {
            string ptfLevel = string.Empty;
            string methodName = MethodBase.GetCurrentMethod().ToString();

            Object lockObject = new Object();
            lock (lockObject)
            {
                try
                {
                    ptfLevel = (string)Registry.GetValue(keyName, "ptflevel", "0.0.0.0");
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }
            return ptfLevel;
        }

        /// <summary>
        /// Prefers the client option file and falls back to the default-format file. Returns an
        /// empty string when neither exists. The VSS requestor has no fallback file.
        /// </summary>
        public string GetOptionFilePath(DpCommon.DpAppType appType)
        {
            string optFile = string.Empty;
            string optFileClient = string.Empty;
            string optFileClientFmt = string.Empty;
            switch (appType)
            {
                case DpAppType.Sql:
                    optFileClient = Files.DpSqlOptFile;
                    optFileClientFmt = Files.DefaultDpSqlOptFile;
                    break;
                case DpAppType.Exchange:
                    optFileClient = Files.DpExchangeOptFile;
                    optFileClientFmt = Files.DefaultDpExchangeOptFile;
                    break;
                case DpAppType.VssRequestor:
                    // The requestor's file name comes from CustomConfiguration.
                    // GetVssOptionFileFolder returns only a folder where that file exists, so
                    // optFileClient is either an existing file or the empty string.
                    CustomConfiguration customConfiguration = new CustomConfiguration();
                    string vssFilePath = GetVssOptionFileFolder();
                    if (!string.IsNullOrEmpty(vssFilePath))
                    {
                        optFileClient = Files.PathCombine(vssFilePath, customConfiguration.Settings.ClientOptFilename);
                    }
                    break;
                case DpAppType.FileSystem:
                    optFileClient = Files.DpFileSystemOptFile;
                    optFileClientFmt = Files.DefaultDpFileSystemOptFile;
                    break;
                default:
                    break;
            }

            // An unknown app type leaves both paths empty. File.Exists is false for an empty path,
            // so the result is empty.
            if (!File.Exists(optFileClient))
            {
                // Example for SQL: if the client option file is absent but the default-format file
                // exists, the default-format path is returned. Readers such as GetTsmNodeName then
                // take the node name from that file.
                if (File.Exists(optFileClientFmt))
                {
                    optFile = optFileClientFmt;
                }
            }
            else
            {
                optFile = optFileClient;
            }

            #region ENU Trace
            Tm.TraceInformation(Tm.TraceFm, MethodBase.GetCurrentMethod().ToString() + " appType " + appType.ToString() + " opt path " + optFile);
            #endregion

            return optFile;
        }

        /// <summary>
        /// An empty result means no option file was found or it has no NODename value.
        /// </summary>
        public string GetTsmNodeName(DpCommon.DpAppType appType)
        {
            // The node name is read through GetOptionFilePath, so it may come from the
            // default-format file, whereas UpdateTsmNodeName and UpdateOptionsFile write to the
            // client option file. The checkers call Trim on this result; GetOption returns an
            // empty string, not null, when nothing matches.
            string nodeName = GetNodeName(GetOptionFilePath(appType));
            Tm.TraceInformation(Tm.TraceFm, MethodBase.GetCurrentMethod().ToString() + " appType " + appType.ToString() + " nodeName " + nodeName);
            return nodeName;
        }

        /// <summary>
        /// Types without their own option file report the machine name. A missing option file gives
        /// an empty string, not the machine name.
        /// </summary>
        public string GetTsmServerName(DpCommon.DpAppType appType)
        {
            // Unlike GetTsmNodeName, this reads the client option file path directly, with no
            // default-format fallback. VssRequestor and RecoveryAgent take the default case and
            // return the machine name without reading any file.
            string tsmServerName = System.Environment.MachineName;
            string optFile = string.Empty;
            switch (appType)
            {
                case DpAppType.Sql:
                    optFile = Files.DpSqlOptFile;
                    tsmServerName = GetTsmServerAddress(optFile);
                    break;
                case DpAppType.Exchange:
                    optFile = Files.DpExchangeOptFile;
                    tsmServerName = GetTsmServerAddress(optFile);
                    break;
                case DpAppType.FileSystem:
                    optFile = Files.DpFileSystemOptFile;
                    tsmServerName = GetTsmServerAddress(optFile);
                    break;
                default:
                    break;
            }
            return tsmServerName;
        }

        /// <summary>
        /// Returns null, not empty, when the requestor option file is missing or points at the
        /// local virtual server.
        /// </summary>
        public string GetPhysicalTsmServerAddress()
        {
            // The requestor file is read twice: once inside GetTsmServerType to classify the
            // address and once to return it. A Physical file with no TCPServeraddress line returns
            // the empty string, since GetTsmServerType counts an empty address as Physical.
            string tsmServerName = null;
            if (File.Exists(Files.VssRequestorOptFile))
            {
                DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpAppType.VssRequestor);
                if (DpCommon.TsmServerType.Physical == tsmServerType)
                {
                    tsmServerName = GetTsmServerAddress(Files.VssRequestorOptFile);
                }
            }
            return tsmServerName;
        }

        /// <summary>
        /// Same gate as GetPhysicalTsmServerAddress: null when the requestor file is missing or
        /// Virtual, and the empty string when a Physical file has no TCPPort line. The port is
        /// found by the prefix "TCPP".
        /// </summary>
        public string GetPhysicalTsmServerPort()
        {
            string tsmServerPort = null;
            if (File.Exists(Files.VssRequestorOptFile))
            {
                DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpAppType.VssRequestor);
                if (DpCommon.TsmServerType.Physical == tsmServerType)
                {
                    tsmServerPort = GetTsmServerPort(Files.VssRequestorOptFile);
                }
            }
            return tsmServerPort;
        }

        /// <summary>
        /// The file-system workload keeps this value in an XML config object instead of a text
        /// option. If that file fails to load, the machine name is kept.
        /// </summary>
        public string GetLocalDsmAgentNode(DpAppType appType)
        {
            string localDsmAgentNode = System.Environment.MachineName;
            string configFile = string.Empty;
            switch (appType)
            {
                case DpAppType.Sql:
                    configFile = Files.DpSqlCfgFile;
                    // This calls the private string overload, which reads LOCALDSMAgentnode by the
                    // prefix "LOCALDSMA". A missing config or option gives the empty string, which
                    // replaces the machine-name default for SQL and Exchange.
                    localDsmAgentNode = GetLocalDsmAgentNode(configFile);
                    break;
                case DpAppType.Exchange:
                    configFile = Files.DpExchangeCfgFile;
                    localDsmAgentNode = GetLocalDsmAgentNode(configFile);
                    break;
                case DpAppType.FileSystem:
                    configFile = Files.DpFileSystemCfgFile;
                    FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                    FsConfigFile fsConfigFileObj = fsConfigFileUtils.Load(configFile);
                    if (fsConfigFileObj != null)
                    {
                        localDsmAgentNode = fsConfigFileObj.LocalDsmAgentNode;
                    }
                    break;
                default:
                    break;
            }
            return localDsmAgentNode;
        }

        /// <summary>
        /// Skipped is returned for app types without an option file.
        /// </summary>
        public DpCommon.ConfigResult UpdateTsmNodeName(DpCommon.DpAppType appType, string value)
        {
            // Besides Skipped, Passed and Failed, SetOption returns None here when the target file
            // does not exist or value is null or empty, and nothing is written then. Example:
            // value "host1" on a SQL file whose line is "nodename HOST1" returns Skipped, because
            // the comparison ignores case.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            string option = "NODename";
            string path = null;

            switch (appType)
            {
                case DpAppType.Sql:
                    path = Files.DpSqlOptFile;
                    result = SetOption(path, option, value);
                    break;
                case DpAppType.Exchange:
                    path = Files.DpExchangeOptFile;
                    result = SetOption(path, option, value);
                    break;
                case DpAppType.VssRequestor:
                    path = path = Files.VssRequestorOptFile;
                    result = SetOption(path, option, value);
                    break;
                case DpAppType.FileSystem:
                    path = Files.DpFileSystemOptFile;
                    result = SetOption(path, option, value);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// The local agent node is always the VSS requestor's NODename, falling back to the machine
        /// name when that is empty.
        /// </summary>
        public DpCommon.ConfigResult UpdateLocalDsmAgentNode(DpAppType appType, String wizardType)
        {
            // An exception is traced and leaves result at whatever it held, usually Skipped,
            // rather than Failed. The SQL and Exchange helpers catch their own errors and return
            // Failed themselves.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            try
            {
                string path = null;

                // The requestor option file is the single source of the local agent node for all
                // three workloads, read by the prefix "NOD". The readiness checks later compare
                // the config's value with the requestor node name read through GetOptionFilePath.
                string localDsmAgentNode = GetNodeName(Files.VssRequestorOptFile);
                if (string.IsNullOrEmpty(localDsmAgentNode))
                {
                    localDsmAgentNode = System.Environment.MachineName;
                }

                VssRequestorManager vssManager = new VssRequestorManager();

                switch (appType)
                {
                    case DpAppType.Sql:
                        path = Files.DpSqlCfgFile;
                        // SQL is switched to the local VSS setup only when the requestor is
                        // installed and the SQL requestor setup is not suppressed. Otherwise the
                        // legacy settings are written.
                        if (vssManager.IsInstalled && (IsNotConfigureSqlVSSRequestor == false))
                        {
                            result = SetOptionsLocalVss(appType, wizardType, path, localDsmAgentNode);
                        }
                        else
                        {
                            //  For Legacy support
                            result = SetOptionsTsmLegacy(appType, path);
                        }
                        break;
                    case DpAppType.Exchange:
                        path = Files.DpExchangeCfgFile;
                        // For Exchange, the "exchangemr" wizard takes the VSS path even when no
                        // requestor is installed.
                        if (vssManager.IsInstalled || wizardType.Equals("exchangemr", StringComparison.CurrentCultureIgnoreCase))
                        {
                            result = SetOptionsLocalVss(appType, wizardType, path, localDsmAgentNode);
                        }
                        else
                        {
                            //  For Legacy support
                            result = SetOptionsTsmLegacy(appType, path);
                        }
                        break;
                    case DpAppType.FileSystem:
                        path = Files.DpFileSystemCfgFile;
                        FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                        // A null from Load means no readable file-system config. The result then
                        // stays Skipped and nothing is saved.
                        FsConfigFile fsConfigFileObj = fsConfigFileUtils.Load(path);
                        if (fsConfigFileObj != null)
                        {
                            if (vssManager.IsInstalled)
                            {
                                 // In local mode the file-system config's backup destination is
                                 // cleared, not set to "local".
                                 if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    fsConfigFileObj.BackupDestination = string.Empty;
                                }
                            }

                            // The local agent node is written whether or not the requestor is
                            // installed. Only the clearing of the backup destination depends on
                            // the requestor.
                            fsConfigFileObj.LocalDsmAgentNode = localDsmAgentNode;
                            fsConfigFileUtils.Save(path, fsConfigFileObj);
                            result = ConfigResult.Passed;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }

        /// <summary>
        /// Edits an existing config in place through SetOption, so the file must already exist. On
        /// a missing file every step returns None, and so does the method. The result is whatever
        /// the last step returned. Example: SQL with the "tsm" wizard sets BACKUPMETHod to vss,
        /// leaves any BACKUPDESTination line as it was, then sets LOCALDSMAgentnode.
        /// </summary>
        private static DpCommon.ConfigResult SetOptionsLocalVss(DpAppType appType, string wizardType, string path, string localDsmAgentNode)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Failed;
            try
            {
                switch (appType)
                {
                    case DpAppType.Sql:
                    case DpAppType.FileSystem:
                        // Each step runs only if the previous one did not fail. A Skipped step,
                        // where the value was already present, still lets the next step run.
                        result = SetOption(path, "BACKUPMETHod", "vss");
                        if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase) &&  ((result != DpCommon.ConfigResult.Failed)))
                        {
                            result = SetOption(path, "BACKUPDESTination", "local");
                        }
                        if ((result != DpCommon.ConfigResult.Failed))
                        {
                            result = SetOption(path, "LOCALDSMAgentnode", localDsmAgentNode);
                        }
                        break;
                    case DpAppType.Exchange:
                        if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Exchange -localdsmagentNode and -backupdestinationlocal no longer setting vssmethod
                            // else Taltavel exchange backups fail because it can't find the backupdescriptor file
                            result = SetOption(path, "BACKUPDESTination", "local");
                        }
                        // This overwrites the result of the destination step, so only the
                        // LOCALDSMAgentnode write decides the outcome.
                        result = SetOption(path, "LOCALDSMAgentnode", localDsmAgentNode);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                result = DpCommon.ConfigResult.Failed;
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }

        /// <summary>
        /// Switches a config back to server backup. The local agent node is removed only after the
        /// earlier writes did not fail, and the result of the removal is ignored.
        /// </summary>
        private static DpCommon.ConfigResult SetOptionsTsmLegacy(DpAppType appType, string path)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Failed;
            try
            {
                switch (appType)
                {
                    case DpAppType.Sql:
                    case DpAppType.FileSystem:
                        // The method option is matched by the prefix "BACKUPMETH" and the
                        // destination by "BACKUPDEST". A line "backupmethod vss" becomes
                        // "backupmethod legacy", keeping the file's own spelling of the name.
                        result = SetOption(path, "BACKUPMETHod", "legacy");
                        if (result != DpCommon.ConfigResult.Failed)
                        {
                            result = SetOption(path, "BACKUPDESTination", "tsm");
                        }
                        if (result != DpCommon.ConfigResult.Failed)
                        {
                            // RemoveOption blanks only the first line starting with "LOCALDSMA".
                            // Any later line with that prefix stays in the file.
                            RemoveOption(path, "LOCALDSMAgentnode");
                        }
                        break;
                    case DpAppType.Exchange:
                        result = SetOption(path, "BACKUPDESTination", "tsm");
                        if (result != DpCommon.ConfigResult.Failed)
                        {
                            RemoveOption(path, "LOCALDSMAgentnode");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                result = DpCommon.ConfigResult.Failed;
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }

        /// <summary>
        /// Writes a new config file only when none exists. An existing file gives Skipped, and so
        /// does an unknown app type.
        /// </summary>
        public DpCommon.ConfigResult CreateConfigFile(DpCommon.DpAppType appType, string wizardType)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            string path = null;

            switch (appType)
            {
                case DpAppType.Sql:
                    path = Files.DpSqlCfgFile;
                    break;
                case DpAppType.Exchange:
                    path = Files.DpExchangeCfgFile;
                    break;
                case DpAppType.FileSystem:
                    path = Files.DpFileSystemCfgFile;
                    break;
                default:
                    break;
            }


            // The node is resolved before the existence check, so the requestor file is read even
            // when the method ends up Skipped. An empty requestor NODename falls back to the
            // machine name, as in UpdateLocalDsmAgentNode.
            string localDsmAgentNode = GetNodeName(Files.VssRequestorOptFile);
            if (string.IsNullOrEmpty(localDsmAgentNode))
            {
                localDsmAgentNode = System.Environment.MachineName;
            }

            try
            {
                // For an unknown app type, path is null. File.Exists(null) returns false, the
                // inner switch has no case for that type, and the result stays Skipped.
                if (!File.Exists(path))
                {
                    switch (appType)
                    {
                        case DpAppType.Sql:
                        case DpAppType.Exchange:
                            // SQL and Exchange share this branch, so the wizard rules and
                            // IsNotConfigureSqlVSSRequestor apply to both. Example: the "tsm"
                            // wizard with the requestor installed and the flag false writes the
                            // VSS layout. The same call with the requestor missing writes the
                            // legacy layout.
                            VssRequestorManager vssManager = new VssRequestorManager();
                            // A local wizard without the VSS requestor fails instead of falling
                            // back to legacy settings.
                            if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (!vssManager.IsInstalled)
                                {
                                    result = ConfigResult.Failed;
                                }
                                else
                                {
                                    result = SaveOptionsLocalVss(appType, wizardType, path, localDsmAgentNode);
                                }
                            }
                            else if (wizardType.Equals("exchangemr", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // "exchangemr" writes the VSS layout without checking for the
                                // requestor, for SQL as well as Exchange.
                                result = SaveOptionsLocalVss(appType, wizardType, path, localDsmAgentNode);
                            }
                            else if ((vssManager.IsInstalled == false) || (IsNotConfigureSqlVSSRequestor == true))
                            {
                                result = SaveOptionsTsmLegacy(appType, path);
                            }
                            else
                            {
                                result = SaveOptionsLocalVss(appType, wizardType, path, localDsmAgentNode);
                            }
                            break;
                        case DpAppType.FileSystem:
                            FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                            // The file-system config is an XML object from FsConfigFileUtils, not
                            // a text option file.
                            FsConfigFile fsConfigFileObj = fsConfigFileUtils.Create(path);
                            // The object from Create is filled here and saved. Save's boolean
                            // decides between Passed and Failed.
                            fsConfigFileObj.LocalDsmAgentNode = localDsmAgentNode;
                            result = fsConfigFileUtils.Save(path, fsConfigFileObj) ? ConfigResult.Passed : ConfigResult.Failed;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                result = DpCommon.ConfigResult.Failed;
            }
            return result;
        }

        #region Legacy

        /// <summary>
        /// Overwrites the whole file with only the legacy method and destination lines. Exchange
        /// gets no BACKUPMETHod line.
        /// </summary>
        private static DpCommon.ConfigResult SaveOptionsTsmLegacy(DpAppType appType, string path)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Failed;
            string lines = string.Empty;
            try
            {
                switch (appType)
                {
                    case DpAppType.Sql:
                    case DpAppType.FileSystem:
                        // Example for SQL: the file becomes exactly the two lines "BACKUPMETHod
                        // legacy" and "BACKUPDESTination tsm", each ending in Environment.NewLine.
                        // Any earlier content would be replaced, but the only caller runs this
                        // only when no file exists.
                        lines = string.Format("{0} {1}{2}", "BACKUPMETHod", "legacy", Environment.NewLine);
                        lines += string.Format("{0} {1}{2}", "BACKUPDESTination", "tsm", Environment.NewLine);
                        // Every read and write of these text files in this class uses
                        // Encoding.Default, so writers and readers agree. Changing it in one place
                        // would make non-ASCII values, such as node names, read back differently.
                        File.WriteAllText(path, lines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                        break;
                    case DpAppType.Exchange:
                        lines = string.Format("{0} {1}{2}", "BACKUPDESTination", "tsm", Environment.NewLine);
                        File.WriteAllText(path, lines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }


        #endregion
        /// <summary>
        /// Overwrites the whole file. The destination "Local" is written only for the local wizard.
        /// </summary>
        private static DpCommon.ConfigResult SaveOptionsLocalVss(DpAppType appType, string wizardType, string path, string node)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Failed;
            string lines = string.Empty;
            try
            {
                switch (appType)
                {
                    case DpAppType.Sql:
                    case DpAppType.FileSystem:
                        // Example: SQL with the local wizard and node "host1" writes three lines:
                        // "LOCALDSMAgentnode host1", "BACKUPMETHod vss" and "BACKUPDESTination
                        // Local".
                        lines = string.Format("{0} {1}{2}", "LOCALDSMAgentnode", node, Environment.NewLine);
                        lines += string.Format("{0} {1}{2}", "BACKUPMETHod", "vss", Environment.NewLine);
                        if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The capital "Local" here and the "local" written by
                            // SetOptionsLocalVss compare equal in SetOption, which ignores case,
                            // so a later update reports Skipped for this line.
                            lines += string.Format("{0} {1}{2}", "BACKUPDESTination", "Local", Environment.NewLine);
                        }
                        File.WriteAllText(path, lines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                        break;
                    case DpAppType.Exchange:
                        // Exchange gets no BACKUPMETHod line here, just as SetOptionsLocalVss
                        // never sets one for Exchange.
                        lines = string.Format("{0} {1}{2}", "LOCALDSMAgentnode", node, Environment.NewLine);
                        if (wizardType.Equals("local", StringComparison.CurrentCultureIgnoreCase))
                        {
                            lines += string.Format("{0} {1}{2}", "BACKUPDESTination", "Local", Environment.NewLine);
                        }
                        File.WriteAllText(path, lines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                result = DpCommon.ConfigResult.Failed;
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }

        /// <summary>
        /// Writes a new option file only if none exists and the requestor is installed, or the
        /// wizard is "tsm" or "exchangemr". Otherwise the result stays Skipped.
        /// </summary>
        public DpCommon.ConfigResult CreateOptionsFile(DpCommon.DpAppType appType, string wizardType)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            string path = null;
            string nodeName = null;
            string httpPort = null;
            // clusterNode starts null, and string concatenation treats null as empty, so the first
            // append yields just the new text.
            string clusterNode = null;
            CustomConfiguration customConfiguration = new CustomConfiguration();

            try
            {
                VssRequestorManager vssManager;
                string lines;

                switch (appType)
                {
                    case DpAppType.Sql:
                        // Every known app type writes the same HTTPport, the client acceptor's
                        // from CustomConfiguration, and only when it is non-empty.
                        httpPort = customConfiguration.Settings.ClientAcceptorHttpPort;
                        path = Files.DpSqlOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(DpSqlNodeName))
                        {
                            nodeName = DpSqlNodeName;
                        }
                        else
                        {
                            // The default node name is the lower-case machine name plus a workload
                            // suffix, for example "host1_sql".
                            nodeName = Environment.MachineName.ToLower() + "_sql";
                        }

                        if (IsClusterConfiguration)
                        {
                            // Cluster lines are written only for cluster configurations. SQL and
                            // file-system files get "CLUSTERnode yes", while Exchange and the
                            // requestor get "no".
                            clusterNode = clusterNode + "CLUSTERnode yes" + Environment.NewLine;
                            if ((wizardType.ToLower().Equals("local")) && (!string.IsNullOrEmpty(VssAltStagingDir)))
                            {
                                clusterNode += string.Format("{0} {1}{2}", "VSSALTSTAGINGDIR", VssAltStagingDir, Environment.NewLine);
                            }
                        }
                        break;
                    case DpAppType.Exchange:
                        httpPort = customConfiguration.Settings.ClientAcceptorHttpPort;
                        path = Files.DpExchangeOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(DpExcNodeName))
                        {
                            nodeName = DpExcNodeName;
                        }
                        else
                        {
                            nodeName = Environment.MachineName.ToLower() + "_exc";
                        }

                        if (IsClusterConfiguration)
                        {
                            clusterNode = clusterNode + "CLUSTERnode no" + Environment.NewLine;
                            if ((wizardType.ToLower().Equals("local")) && (!string.IsNullOrEmpty(VssAltStagingDir)))
                            {
                                clusterNode += string.Format("{0} {1}{2}", "VSSALTSTAGINGDIR", VssAltStagingDir, Environment.NewLine);
                            }
                        }
                        break;
                    case DpAppType.FileSystem:
                        httpPort = customConfiguration.Settings.ClientAcceptorHttpPort;
                        path = Files.DpFileSystemOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(DpFsNodeName))
                        {
                            nodeName = DpFsNodeName;
                        }
                        else
                        {
                            nodeName = Environment.MachineName.ToLower() + "_fs";
                        }

                        if (IsClusterConfiguration)
                        {
                            clusterNode = clusterNode + "CLUSTERnode yes" + Environment.NewLine;
                            if ((wizardType.ToLower().Equals("local")) && (!string.IsNullOrEmpty(VssAltStagingDir)))
                            {
                                clusterNode += string.Format("{0} {1}{2}", "VSSALTSTAGINGDIR", VssAltStagingDir, Environment.NewLine);
                            }
                        }
                        break;
                    case DpAppType.VssRequestor:
                        httpPort = customConfiguration.Settings.ClientAcceptorHttpPort;
                        path = Files.VssRequestorOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(this.VssNodeName))
                        {
                            nodeName = this.VssNodeName;
                        }
                        else
                        {
                            // Without a forced name, the requestor takes the client acceptor's
                            // node name as is, not a machine-name default. The new requestor file
                            // therefore starts with the same NODename as the acceptor setting.
                            nodeName = customConfiguration.Settings.ClientNodeName;
                        }

                        if (IsClusterConfiguration)
                        {
                            clusterNode = clusterNode + "CLUSTERnode no" + Environment.NewLine;
                            clusterNode = clusterNode + "CLUSTERDISKSOnly no" + Environment.NewLine;

                            // For the requestor, the alternate staging directory is written
                            // regardless of wizard type.
                            if (!string.IsNullOrEmpty(VssAltStagingDir))
                            {
                                clusterNode += string.Format("{0} {1}{2}", "VSSALTSTAGINGDIR", VssAltStagingDir, Environment.NewLine);
                            }
                        }
                        break;
                    default:
                        break;
                }

                vssManager = new VssRequestorManager();

                // An existing file is not compared or edited here, and the result stays Skipped.
                // ConfigureDpOpt calls UpdateOptionsFile instead when the file exists.
                if (!File.Exists(path))
                {
                    // Example: a "local" wizard without the requestor writes no file and returns
                    // Skipped. When it is evaluated, ToLower on a null wizardType throws, and the
                    // catch turns that into Failed.
                    if (vssManager.IsInstalled || wizardType.ToLower().Equals("tsm") || wizardType.ToLower().Equals("exchangemr"))
                    {
                        // Example: SQL with the "tsm" wizard, no cluster, machine HOST1, address
                        // "srv1", port "1500" and acceptor port "1581" gives the lines NODename
                        // host1_sql, PASSWORDAccess generate, TCPServeraddress srv1, TCPPort 1500
                        // and HTTPport 1581.
                        lines = string.Format("{0} {1}{2}", "NODename", nodeName, Environment.NewLine);
                        lines += string.Format("{0} {1}{2}", "PASSWORDAccess", "generate", Environment.NewLine);

                        // Local and exchangemr wizards point at the local virtual server name,
                        // which GetTsmServerType reads as Virtual. Other wizards use the
                        // configured address and port.
                        if (wizardType.ToLower().Equals("local") || wizardType.ToLower().Equals("exchangemr"))
                        {
                            lines += string.Format("{0} {1}{2}", "TCPServeraddress", "flashcopymanager", Environment.NewLine);
                        }
                        else
                        {
                            lines += string.Format("{0} {1}{2}", "TCPServeraddress", TsmServerAddress, Environment.NewLine);
                            lines += string.Format("{0} {1}{2}", "TCPPort", TsmServerPort, Environment.NewLine);
                        }

                        if (!string.IsNullOrEmpty(httpPort))
                        {
                            lines += string.Format("{0} {1}{2}", "HTTPport", httpPort, Environment.NewLine);
                        }

                        if (!string.IsNullOrEmpty(clusterNode))
                        {
                            // Cluster lines always come last. For the requestor in a cluster they
                            // are CLUSTERnode no, then CLUSTERDISKSOnly no, then VSSALTSTAGINGDIR
                            // when it is set.
                            lines += clusterNode;
                        }
                        File.WriteAllText(path, lines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                result = DpCommon.ConfigResult.Failed;
            }
            return result;
        }

        /// <summary>
        /// Edits an existing option file in place, one option at a time. The PASSWORDAccess and
        /// cluster edits are not counted in the result.
        /// </summary>
        public DpCommon.ConfigResult UpdateOptionsFile(DpCommon.DpAppType appType, string wizardType)
        {
            // result1 to result4 track the NODename, address, port and HTTPport writes. Each stays
            // Skipped when its step does not run.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            DpCommon.ConfigResult result1 = DpCommon.ConfigResult.Skipped;
            DpCommon.ConfigResult result2 = DpCommon.ConfigResult.Skipped;
            DpCommon.ConfigResult result3 = DpCommon.ConfigResult.Skipped;
            DpCommon.ConfigResult result4 = DpCommon.ConfigResult.Skipped;
            string path = null;
            string nodeName = null;
            string tsmNodeName = null;
            string cadNodeName = null;
            try
            {
                CustomConfiguration customConfiguration = new CustomConfiguration();
                switch (appType)
                {
                    case DpAppType.Sql:
                        path = Files.DpSqlOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(this.DpSqlNodeName))
                        {
                            // A forced name is written with SetOption, which returns Skipped when
                            // the file already holds that name, ignoring case.
                            result1 = SetOption(path, "NODename", DpSqlNodeName);
                        }
                        else
                        {
                            // The node name is written only when the file has none. An existing
                            // name is kept unless ForceNodeNameUpdate is set with a non-empty
                            // name.
                            tsmNodeName = GetTsmNodeName(appType).Trim().ToLower();
                            if (String.IsNullOrEmpty(tsmNodeName))
                            {
                                nodeName = Environment.MachineName.ToLower() + "_sql";
                                result1 = SetOption(path, "NODename", nodeName);
                            }
                        }
                        // PASSWORDAccess is set to generate on every update, matching what
                        // CreateOptionsFile writes. Its result is not counted.
                        SetOption(path, "PASSWORDAccess", "generate");
                        if (wizardType.ToLower().Equals("local"))
                        {
                            // The local wizard leaves any TCPPort line untouched, and result3
                            // stays Skipped. Only the address is pointed at the virtual server
                            // name.
                            result2 = SetOption(path, "TCPServeraddress", "flashcopymanager");
                        }
                        else
                        {
                            result2 = SetOption(path, "TCPServeraddress", TsmServerAddress);
                            // The port is written only if the address write did not fail.
                            if ((result2 != ConfigResult.Failed))
                            {
                                result3 = SetOption(path, "TCPPort", TsmServerPort);
                            }
                        }
                        // An empty acceptor port makes SetOption return None, which GetResult4
                        // ranks below Skipped.
                        result4 = SetOption(path, "HTTPport", customConfiguration.Settings.ClientAcceptorHttpPort);

                        // On update, the SQL file's CLUSTERnode line is not touched, although
                        // CreateOptionsFile writes "CLUSTERnode yes" for SQL clusters.
                        if (this.IsClusterConfiguration)
                        {
                            if (wizardType.ToLower().Equals("local"))
                            {
                                if (!string.IsNullOrEmpty(VssAltStagingDir))
                                {
                                    SetOption(path, "VSSALTSTAGINGDIR", VssAltStagingDir);
                                }
                                else
                                {
                                    RemoveOption(path, "VSSALTSTAGINGDIR");
                                }
                            }
                            else
                            {
                                // Any wizard other than local removes the first staging-directory
                                // line. This matches CreateOptionsFile, which writes the staging
                                // directory into the SQL file only for the local wizard.
                                RemoveOption(path, "VSSALTSTAGINGDIR");
                            }
                        }
                        // Example: name already present (Skipped), address changed (Passed), port
                        // unchanged (Skipped) and empty acceptor port (None) together give Passed.
                        result = GetResult4(result1, result2, result3, result4);


                        break;
                    case DpAppType.Exchange:
                        path = Files.DpExchangeOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(this.DpExcNodeName))
                        {
                            result1 = SetOption(path, "NODename", DpExcNodeName);
                        }
                        else
                        {
                            tsmNodeName = GetTsmNodeName(appType).Trim().ToLower();
                            if (String.IsNullOrEmpty(tsmNodeName))
                            {
                                nodeName = Environment.MachineName.ToLower() + "_exc";
                                result1 = SetOption(path, "NODename", nodeName);
                            }
                        }

                        SetOption(path, "PASSWORDAccess", "generate");
                        // For Exchange, "exchangemr" also uses the virtual server name, as in
                        // CreateOptionsFile. The SQL, file-system and requestor updates check only
                        // for "local".
                        if (wizardType.ToLower().Equals("local") || wizardType.ToLower().Equals("exchangemr"))
                        {
                            result2 = SetOption(path, "TCPServeraddress", "flashcopymanager");
                        }
                        else
                        {
                            result2 = SetOption(path, "TCPServeraddress", TsmServerAddress);
                            if ((result2 != ConfigResult.Failed))
                            {
                                result3 = SetOption(path, "TCPPort", TsmServerPort);
                            }
                        }
                        result4 = SetOption(path, "HTTPport", customConfiguration.Settings.ClientAcceptorHttpPort);

                        // Exchange always gets "CLUSTERnode no", cluster or not.
                        SetOption(path, "CLUSTERnode", "no");
                        if (wizardType.ToLower().Equals("local"))
                        {
                            if (!string.IsNullOrEmpty(VssAltStagingDir))
                            {
                                SetOption(path, "VSSALTSTAGINGDIR", VssAltStagingDir);
                            }
                            else
                            {
                                RemoveOption(path, "VSSALTSTAGINGDIR");
                            }
                        }
                        else
                        {
                            RemoveOption(path, "VSSALTSTAGINGDIR");
                        }

                        result = GetResult4(result1, result2, result3, result4);
                        break;
                    case DpAppType.FileSystem:
                        path = Files.DpFileSystemOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(this.DpFsNodeName))
                        {
                            result1 = SetOption(path, "NODename", DpFsNodeName);
                        }
                        else
                        {
                            tsmNodeName = GetTsmNodeName(appType).Trim().ToLower();
                            if (String.IsNullOrEmpty(tsmNodeName))
                            {
                                nodeName = Environment.MachineName.ToLower() + "_fs";
                                result1 = SetOption(path, "NODename", nodeName);
                            }
                        }

                        SetOption(path, "PASSWORDAccess", "generate");
                        if (wizardType.ToLower().Equals("local"))
                        {
                            result2 = SetOption(path, "TCPServeraddress", "flashcopymanager");
                        }
                        else
                        {
                            result2 = SetOption(path, "TCPServeraddress", TsmServerAddress);
                            if ((result2 != ConfigResult.Failed))
                            {
                                result3 = SetOption(path, "TCPPort", TsmServerPort);
                            }
                        }

                        result4 = SetOption(path, "HTTPport", customConfiguration.Settings.ClientAcceptorHttpPort);

                        if (this.IsClusterConfiguration)
                        {
                            // The file-system file is set to CLUSTERnode yes on each clustered
                            // update, unlike SQL. The option name trims to the prefix "CLUSTER",
                            // so the first line starting with that prefix is the one rewritten.
                            SetOption(path, "CLUSTERnode", "yes");
                            if (wizardType.ToLower().Equals("local"))
                            {
                                if (!string.IsNullOrEmpty(VssAltStagingDir))
                                {
                                    SetOption(path, "VSSALTSTAGINGDIR", VssAltStagingDir);
                                }
                                else
                                {
                                    RemoveOption(path, "VSSALTSTAGINGDIR");
                                }
                            }
                            else
                            {
                                RemoveOption(path, "VSSALTSTAGINGDIR");
                            }
                        }
                        result = GetResult4(result1, result2, result3, result4);


                        break;
                    case DpAppType.VssRequestor:
                        path = Files.VssRequestorOptFile;
                        if (ForceNodeNameUpdate && !String.IsNullOrEmpty(this.VssNodeName))
                        {
                            result1 = SetOption(path, "NODename", VssNodeName);
                        }
                        else
                        {
                            // The requestor's node name is forced to match the client acceptor's
                            // node name, ignoring case, whenever the two differ.
                            tsmNodeName = GetTsmNodeName(appType).Trim().ToLower();
                            // Example: the file line "NODename OLDNODE" with the acceptor node
                            // "Host1" is rewritten to "NODename host1", in lower case. If the file
                            // already says "HOST1", nothing is written and result1 stays Skipped.
                            cadNodeName = customConfiguration.Settings.ClientNodeName.ToLower();
                            if (String.IsNullOrEmpty(tsmNodeName) ||
                                (String.Compare(tsmNodeName, cadNodeName, true) != 0))
                            {
                                tsmNodeName = cadNodeName;
                                result1 = SetOption(path, "NODename", tsmNodeName);
                            }
                        }

                        SetOption(path, "PASSWORDAccess", "generate");
                        if (wizardType.ToLower().Equals("local"))
                        {
                            result2 = SetOption(path, "TCPServeraddress", "flashcopymanager");
                        }
                        else
                        {
                            result2 = SetOption(path, "TCPServeraddress", TsmServerAddress);
                            if ((result2 != ConfigResult.Failed))
                            {
                                result3 = SetOption(path, "TCPPort", TsmServerPort);
                            }
                        }

                        result4 = SetOption(path, "HTTPport", customConfiguration.Settings.ClientAcceptorHttpPort);

                        if (this.IsClusterConfiguration)
                        {
                            // "CLUSTERnode" trims to the prefix "CLUSTER", which also matches
                            // CLUSTERDISKSOnly lines. The CLUSTERnode line must therefore come
                            // before the CLUSTERDISKSOnly line for this update to hit it, and
                            // CreateOptionsFile writes them in that order.
                            SetOption(path, "CLUSTERnode", "no");
                            SetOption(path, "CLUSTERDISKSOnly", "no");
                            if (!string.IsNullOrEmpty(VssAltStagingDir))
                            {
                                SetOption(path, "VSSALTSTAGINGDIR", VssAltStagingDir);
                            }
                            else
                            {
                                RemoveOption(path, "VSSALTSTAGINGDIR");
                            }
                        }
                        result = GetResult4(result1, result2, result3, result4);

                        break;
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                // An exception is only traced. result keeps the value it had, which is Skipped
                // unless GetResult4 had already run.
                Tm.TraceException(Tm.TraceFm, e);
            }
            return result;
        }

        /// <summary>
        /// Precedence is Failed, then Passed, then Skipped. None is returned only when every input
        /// is None.
        /// </summary>
        private static DpCommon.ConfigResult GetResult3(DpCommon.ConfigResult cr1, DpCommon.ConfigResult cr2, DpCommon.ConfigResult cr3)
        {
            // Example: (Skipped, None, Passed) gives Passed, and (None, Skipped, None) gives
            // Skipped.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.None;
            //  if any of the three is failed we need to return failed;
            if ((cr1 == ConfigResult.Failed) || (cr2 == ConfigResult.Failed) || (cr3 == ConfigResult.Failed))
            {
                result = ConfigResult.Failed;
            }
            //  if any one is passed we need to retrun passed;
            else if ((cr1 == ConfigResult.Passed) || (cr2 == ConfigResult.Passed) || (cr3 == ConfigResult.Passed))
            {
                result = ConfigResult.Passed;
            }
            //  if any of the three is skideped we need to return skipped;
            else if ((cr1 == ConfigResult.Skipped) || (cr2 == ConfigResult.Skipped) || (cr3 == ConfigResult.Skipped))
            {
                result = ConfigResult.Skipped;
            }
            return result;
        }

        /// <summary>
        /// The precedence is the same as GetResult3, over four inputs. One Passed among Skipped
        /// steps makes the whole update Passed.
        /// </summary>
        private static DpCommon.ConfigResult GetResult4(DpCommon.ConfigResult cr1, DpCommon.ConfigResult cr2, DpCommon.ConfigResult cr3, DpCommon.ConfigResult cr4)
        {
            // Example: four None values give None. This happens when the option file is missing
            // and no SetOption call wrote anything.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.None;
            //  if any of the four is failed we need to return failed;
            if ((cr1 == ConfigResult.Failed) || (cr2 == ConfigResult.Failed) || (cr3 == ConfigResult.Failed) || (cr4 == ConfigResult.Failed))
            {
                result = ConfigResult.Failed;
            }
            //  if any one is passed we need to retrun passed;
            else if ((cr1 == ConfigResult.Passed) || (cr2 == ConfigResult.Passed) || (cr3 == ConfigResult.Passed) || (cr4 == ConfigResult.Passed))
            {
                result = ConfigResult.Passed;
            }
            //  if any of the four is skideped we need to return skipped;
            else if ((cr1 == ConfigResult.Skipped) || (cr2 == ConfigResult.Skipped) || (cr3 == ConfigResult.Skipped) || (cr4 == ConfigResult.Skipped))
            {
                result = ConfigResult.Skipped;
            }
            return result;
        }

        /// <summary>
        /// A workload is ready for local backup only if three checks pass: its own check, the
        /// acceptor and agent services, and the VSS requestor check. Failure reasons are merged
        /// only when the result is false.
        /// </summary>
        public DpCommon.ConfigurationStatus IsFcmConfiguredForLocal(DpCommon.WorkloadType workloadType)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SqlServerManager sqlManager = new SqlServerManager();
            ExchangeManager excManager = new ExchangeManager();
            FsManager fsManager = new FsManager();
            DpSqlServerManager dpSqlManager = new DpSqlServerManager();
            DpExchangeManager dpExcManager = new DpExchangeManager();
            VssRequestorManager vssRequestorManager = new VssRequestorManager();
            DpFsManager dpFsManager = new DpFsManager();
            ServiceManagerCAD cadService = new ServiceManagerCAD(null);
            ServiceManagerAgent agentService = new ServiceManagerAgent(null);
            ConfigurationStatus configStat = new DpCommon.ConfigurationStatus();

            Tm.TraceInformation(Tm.TraceFm, "workloadType: {0}", workloadType.ToString());
            bool isConfigured = true;
            bool isServicesConfigured = false;
            bool isExcConfigured = false;
            bool isSqlConfigured = false;
            bool isVssRequestorConfigured = false;
            bool isFsConfigured = false;
            HashSet<ConfigFailureReason> sqlConfigFailureReasons = new HashSet<ConfigFailureReason>();
            HashSet<ConfigFailureReason> serviceManagerConfigFailureReasons = new HashSet<ConfigFailureReason>();
            HashSet<ConfigFailureReason> vssRequestorConfigFailureReasons = new HashSet<ConfigFailureReason>();

            //  Services
            isServicesConfigured = ServicesAreConfigured(cadService, agentService, ref serviceManagerConfigFailureReasons);

            //  VssRequestor
            isVssRequestorConfigured = VssRequestoreIsConfiguredForLocal(dpExcManager.IsInstalled, dpSqlManager.IsInstalled, vssRequestorManager.IsInstalled, ref vssRequestorConfigFailureReasons);

            // Any other workload type leaves isConfigured true and adds no reasons.
            if (DpCommon.WorkloadType.SQL == workloadType)
            {
                //  Dp Sql
                isSqlConfigured = DpSqlIsConfiguredForLocal(sqlManager.IsInstalled, dpSqlManager.IsInstalled, ref sqlConfigFailureReasons);
                isConfigured = isSqlConfigured && isServicesConfigured && isVssRequestorConfigured;
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for Local {1} = sqlconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isSqlConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            else if (DpCommon.WorkloadType.Exchange == workloadType)
            {
                //  Dp Exchange
                isExcConfigured = DpExchangeIsConfiguredForLocal(excManager.IsInstalled, dpExcManager.IsInstalled, ref sqlConfigFailureReasons);
                isConfigured = isExcConfigured && isServicesConfigured && isVssRequestorConfigured;
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for Local {1} = exchangeconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isExcConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            else if (DpCommon.WorkloadType.FileSystem == workloadType)
            {
                //  Dp Fs
                isFsConfigured = DpFsIsConfiguredForLocal(fsManager.IsInstalled, dpFsManager.IsInstalled, ref sqlConfigFailureReasons);
                isConfigured = isFsConfigured && isServicesConfigured && isVssRequestorConfigured;
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for Local {1} = filesystemconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isFsConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            configStat.isConfigured = isConfigured;
            if (!configStat.isConfigured)
            {
                // Example: SQL passes, the requestor passes, but the agent service is missing.
                // isConfigured is false, and the status carries CadOrAgentIsNotInstalled alone,
                // since the passing checks added nothing.
                configStat.configFailureReasons.UnionWith(sqlConfigFailureReasons);
                configStat.configFailureReasons.UnionWith(serviceManagerConfigFailureReasons);
                configStat.configFailureReasons.UnionWith(vssRequestorConfigFailureReasons);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return configStat;
        }

        /// <summary>
        /// Only Exchange is checked, and only that its data-protection module is installed. Other
        /// types report configured.
        /// </summary>
        public DpCommon.ConfigurationStatus IsFcmConfiguredForExchangeMR(DpCommon.WorkloadType workloadType)
        {
            Tm.TraceEnter(Tm.TraceFm);

            ExchangeManager excManager = new ExchangeManager();
            DpExchangeManager dpExcManager = new DpExchangeManager();


            ConfigurationStatus configStat = new DpCommon.ConfigurationStatus();

            Tm.TraceInformation(Tm.TraceFm, "workloadType: {0}", workloadType.ToString());
            bool isConfigured = true;
            bool isExcConfigured = false;
            HashSet<ConfigFailureReason> sqlConfigFailureReasons = new HashSet<ConfigFailureReason>();

            if (DpCommon.WorkloadType.Exchange == workloadType)
            {
                // No service, requestor or file checks apply here. With the Exchange module
                // installed, the status is configured and carries no reasons.
                isExcConfigured = DpExchangeIsConfiguredForExchangeMR(excManager.IsInstalled, dpExcManager.IsInstalled, ref sqlConfigFailureReasons);
                isConfigured = isExcConfigured;
                if (!isConfigured)
                {
                    configStat.configFailureReasons.UnionWith(sqlConfigFailureReasons);
                }
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for ExchangeMR {1} = exchangeconfigured({2})", workloadType.ToString(), isConfigured, isExcConfigured);
            }
            configStat.isConfigured = isConfigured;

            Tm.TraceReturn(Tm.TraceFm);

            return configStat;
        }

        /// <summary>
        /// Checks readiness for server backup. Each workload's own check always runs, but the
        /// service and requestor results count only in some cases. For Exchange they count whenever
        /// the requestor is installed. For the file system they always count, and a missing
        /// requestor means not configured. Reasons from checks that do not count are left out of
        /// the status.
        /// </summary>
        public DpCommon.ConfigurationStatus IsFcmConfiguredForTsm(DpCommon.WorkloadType workloadType)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SqlServerManager sqlManager = new SqlServerManager();
            ExchangeManager excManager = new ExchangeManager();
            FsManager fsManager = new FsManager();
            DpSqlServerManager dpSqlManager = new DpSqlServerManager();
            DpExchangeManager dpExcManager = new DpExchangeManager();
            VssRequestorManager vssRequestorManager = new VssRequestorManager();
            DpFsManager dpFsManager = new DpFsManager();
            ServiceManagerCAD cadService = new ServiceManagerCAD(null);
            ServiceManagerAgent agentService = new ServiceManagerAgent(null);
            ConfigurationStatus configStat = new DpCommon.ConfigurationStatus();

            bool isConfigured = true;
            bool isServicesConfigured = false;
            bool isExcConfigured = false;
            bool isSqlConfigured = false;
            bool isVssRequestorConfigured = false;
            bool isFsConfigured = false;
            HashSet<ConfigFailureReason> tsmConfigFailureReasons = new HashSet<ConfigFailureReason>();
            HashSet<ConfigFailureReason> serviceManagerConfigFailureReasons = new HashSet<ConfigFailureReason>();
            HashSet<ConfigFailureReason> vssRequestorConfigFailureReasons = new HashSet<ConfigFailureReason>();

            Tm.TraceInformation(Tm.TraceFm, "workloadType: {0}", workloadType.ToString());

            isServicesConfigured = ServicesAreConfigured(cadService, agentService, ref serviceManagerConfigFailureReasons);

            // The server-backup requestor check expects a Physical address in the requestor file,
            // the opposite of the local check.
            isVssRequestorConfigured = VssRequestorIsConfiguredForTsm(dpSqlManager.IsInstalled, dpExcManager.IsInstalled, vssRequestorManager.IsInstalled, ref vssRequestorConfigFailureReasons);
            // For SQL, the requestor and service checks count only when the requestor is installed
            // and the SQL config names a local agent node.
            if (DpCommon.WorkloadType.SQL == workloadType)
            {
                isSqlConfigured = DpSqlIsConfiguredForTsm(sqlManager.IsInstalled, dpSqlManager.IsInstalled, vssRequestorManager.IsInstalled, ref tsmConfigFailureReasons);
                // This runs DpSqlIsConfiguredForTsm again with a throwaway reason set, so the SQL
                // files are read and its trace lines written a second time.
                bool isNotConfigSqlVSS = DpSqlIsNotConfigSqlVSS(sqlManager.IsInstalled, dpSqlManager.IsInstalled, vssRequestorManager.IsInstalled);

                if (vssRequestorManager.IsInstalled && (isNotConfigSqlVSS == false))
                {
                    isConfigured = isVssRequestorConfigured && isSqlConfigured && isServicesConfigured;
                    if (!isConfigured)
                    {
                        configStat.configFailureReasons.UnionWith(tsmConfigFailureReasons);
                        configStat.configFailureReasons.UnionWith(serviceManagerConfigFailureReasons);
                        configStat.configFailureReasons.UnionWith(vssRequestorConfigFailureReasons);
                    }
                }
                else
                {
                    // Without the requestor, or without the SQL VSS setup, only the SQL module's
                    // own check decides, and service and requestor reasons are dropped.
                    isConfigured = isSqlConfigured;
                    if (!isConfigured)
                    {
                        configStat.configFailureReasons.UnionWith(tsmConfigFailureReasons);
                    }
                }
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for TSM {1} = sqlconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isSqlConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            else if (DpCommon.WorkloadType.Exchange == workloadType)
            {
                isExcConfigured = DpExchangeIsConfiguredForTSM(excManager.IsInstalled, dpExcManager.IsInstalled, vssRequestorManager.IsInstalled, ref tsmConfigFailureReasons);
                // Exchange counts the requestor and service checks whenever the requestor is
                // installed, without the local-agent-node test that SQL applies.
                if (vssRequestorManager.IsInstalled)
                {
                    isConfigured = isExcConfigured && isServicesConfigured && isVssRequestorConfigured;
                    if (!isConfigured)
                    {
                        configStat.configFailureReasons.UnionWith(tsmConfigFailureReasons);
                        configStat.configFailureReasons.UnionWith(serviceManagerConfigFailureReasons);
                        configStat.configFailureReasons.UnionWith(vssRequestorConfigFailureReasons);
                    }
                }
                else
                {
                    isConfigured = isExcConfigured;
                    if (!isConfigured)
                    {
                        configStat.configFailureReasons.UnionWith(tsmConfigFailureReasons);
                    }
                }
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for TSM {1} = exchangeconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isExcConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            else if (DpCommon.WorkloadType.FileSystem == workloadType)
            {
                isFsConfigured = DpFsIsConfiguredForTSM(fsManager.IsInstalled, dpFsManager.IsInstalled, vssRequestorManager.IsInstalled, ref tsmConfigFailureReasons);
                // Server backup of the file system is never counted as configured without the VSS
                // requestor.
                if (vssRequestorManager.IsInstalled)
                {
                    isConfigured = isFsConfigured && isServicesConfigured && isVssRequestorConfigured;
                }
                else
                {
                    isConfigured = false;
                }
                if (!isConfigured)
                {
                    configStat.configFailureReasons.UnionWith(tsmConfigFailureReasons);
                    configStat.configFailureReasons.UnionWith(serviceManagerConfigFailureReasons);
                    configStat.configFailureReasons.UnionWith(vssRequestorConfigFailureReasons);
                }
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for TSM {1} = filesystemconfigured({2}), serviceConfigured({3}), vssRequestorConfigured({4})", workloadType.ToString(), isConfigured, isFsConfigured, isServicesConfigured, isVssRequestorConfigured);
            }
            configStat.isConfigured = isConfigured;

            Tm.TraceReturn(Tm.TraceFm);

            return configStat;
        }

        /// <summary>
        /// Checks the SQL workload alone and ignores the service and requestor checks.
        /// </summary>
        public bool IsFcmConfiguredForTsmDpSql()
        {
            Tm.TraceEnter(Tm.TraceFm);

            SqlServerManager sqlManager = new SqlServerManager();
            DpSqlServerManager dpSqlManager = new DpSqlServerManager();
            VssRequestorManager vssRequestorManager = new VssRequestorManager();

            DpCommon.WorkloadType workloadType = DpCommon.WorkloadType.SQL;
            bool isConfigured = true;
            bool isSqlConfigured = false;

            Tm.TraceInformation(Tm.TraceFm, "workloadType: {0}", workloadType.ToString());
            HashSet<ConfigFailureReason> tsmConfigFailureReasons = new HashSet<ConfigFailureReason>();

            // The requestor flag still matters inside this check. With the requestor installed, a
            // non-empty SQL LOCALDSMAgentnode must match the requestor's node name.
            isSqlConfigured = DpSqlIsConfiguredForTsm(sqlManager.IsInstalled, dpSqlManager.IsInstalled, vssRequestorManager.IsInstalled, ref tsmConfigFailureReasons);
            isConfigured = isSqlConfigured;
            Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for TSM {1} = sqlconfigured({2})", workloadType.ToString(), isConfigured, isSqlConfigured);

            Tm.TraceReturn(Tm.TraceFm);
            return isConfigured;
        }

        /// <summary>
        /// Exchange counterpart of IsFcmConfiguredForTsmDpSql. It runs only the Exchange module
        /// check and returns its bool, and the reasons it collects are discarded. With the
        /// requestor installed, the Exchange config's local agent node must equal the requestor's
        /// node name exactly.
        /// </summary>
        public bool IsFcmConfiguredForTsmDpExchange()
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExchangeManager excManager = new ExchangeManager();
            DpExchangeManager dpExcManager = new DpExchangeManager();
            VssRequestorManager vssRequestorManager = new VssRequestorManager();

            DpCommon.WorkloadType workloadType = DpCommon.WorkloadType.Exchange;
            bool isConfigured = true;
            bool isExcConfigured = false;

            Tm.TraceInformation(Tm.TraceFm, "workloadType: {0}", workloadType.ToString());
            HashSet<ConfigFailureReason> tsmConfigFailureReasons = new HashSet<ConfigFailureReason>();
            
                isExcConfigured = DpExchangeIsConfiguredForTSM(excManager.IsInstalled, dpExcManager.IsInstalled, vssRequestorManager.IsInstalled, ref tsmConfigFailureReasons);
                isConfigured = isExcConfigured;
                Tm.TraceInformation(Tm.TraceFm, "Workload: {0} - Configured for TSM {1} = exchangeconfigured {2}", workloadType.ToString(), isConfigured, isExcConfigured);
            

            Tm.TraceReturn(Tm.TraceFm);
            return isConfigured;
        }

        /// <summary>
        /// Classifies the type's client option file by its TCPServeraddress, with no default-format
        /// fallback. Types without a case, a missing file and an empty address all give Physical.
        /// </summary>
        public DpCommon.TsmServerType GetTsmServerType(DpCommon.DpAppType appType)
        {
            DpCommon.TsmServerType serverType = DpCommon.TsmServerType.Physical;
            string optFile = string.Empty;
            switch (appType)
            {
                case DpCommon.DpAppType.Sql:
                    optFile = Files.DpSqlOptFile;
                    serverType = GetTsmServerType(optFile);
                    break;
                case DpCommon.DpAppType.Exchange:
                    optFile = Files.DpExchangeOptFile;
                    serverType = GetTsmServerType(optFile);
                    break;
                case DpCommon.DpAppType.VssRequestor:
                    optFile = Files.VssRequestorOptFile;
                    serverType = GetTsmServerType(optFile);
                    break;
                case DpCommon.DpAppType.FileSystem:
                    optFile = Files.DpFileSystemOptFile;
                    serverType = GetTsmServerType(optFile);
                    break;
                default:
                    break;
            }
            return serverType;
        }

        /// <summary>
        /// Precedence is Failed, then Passed, then Skipped. Two None inputs give None, not the
        /// initial Failed.
        /// </summary>
        public DpCommon.ConfigResult MergeConfigResult(DpCommon.ConfigResult cr1, DpCommon.ConfigResult cr2)
        {
            // When no input is Failed, Passed or Skipped, as with two None values, this initial
            // Failed is what gets returned. With one None, the other input decides: (Passed, None)
            // gives Passed.
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Failed;

            //  if any of the two is failed we need to return failed;
            if ((cr1 == ConfigResult.Failed) || (cr2 == ConfigResult.Failed))
            {
                result = ConfigResult.Failed;
            }
            //  if any one is passed we need to retrun passed;
            else if ((cr1 == ConfigResult.Passed) || (cr2 == ConfigResult.Passed))
            {
                result = ConfigResult.Passed;
            }
            //  if any of the two is skideped we need to return skipped;
            else if ((cr1 == ConfigResult.Skipped) || (cr2 == ConfigResult.Skipped))
            {
                result = ConfigResult.Skipped;
            }
            return result;
        }

        /// <summary>
        /// Builds or refreshes the workload config. The DAG and AlwaysOn nodes are set or removed
        /// only after that step did not fail. A blank node name removes the option.
        /// </summary>
        public DpCommon.ConfigResult ConfigureDpCfg(DpAppType appType, string wizardType)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            DpCommon.ConfigResult result1 = DpCommon.ConfigResult.Skipped;
            string configFile = null;

            try
            {
                if (appType == DpAppType.Exchange)
                {
                    configFile = Files.DpExchangeCfgFile;
                }
                else if (appType == DpAppType.Sql)
                {
                    configFile = Files.DpSqlCfgFile;
                }
                else
                {
                    // Any type other than Exchange or SQL uses the file-system config path.
                    configFile = Files.DpFileSystemCfgFile;
                }

                // A missing config is created from scratch. An existing text config has only its
                // backup method, destination and local agent node changed, and its other lines
                // stay.
                if (!File.Exists(configFile))
                {
                    result = CreateConfigFile(appType, wizardType);
                }
                else
                {
                    result = UpdateLocalDsmAgentNode(appType, wizardType);
                }

                if (result == DpCommon.ConfigResult.Failed)
                {
                    Tm.TraceInformation(Tm.TraceFm, "{0} - unable to update {1}", MethodBase.GetCurrentMethod().ToString(), configFile);
                }
                //Dag
                if ((result != DpCommon.ConfigResult.Failed) && (appType == DpAppType.Exchange))
                {
                    // IsNullOrWhiteSpace is used rather than IsNullOrEmpty, so a DAG name of only
                    // spaces removes the option instead of writing a blank value.
                    if (!String.IsNullOrWhiteSpace(this.DpExcNodeNameCommon))
                    {
                        result1 = SetOption(configFile, "DAGNODe", DpExcNodeNameCommon);
                        if (result1 == DpCommon.ConfigResult.Failed)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "{0} - unable to update {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "DAGNODe");
                        }
                    }
                    else
                    {
                        // With no DAGNODe line, RemoveOption returns Skipped, and merging keeps
                        // the earlier result. For example, Passed and Skipped merge to Passed.
                        result1 = RemoveOption(configFile, "DAGNODe");
                        if (result1 == DpCommon.ConfigResult.Failed)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "{0} - unable to remove {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "DAGNODe");
                        }
                    }
                    result = MergeConfigResult(result, result1);
                }
                //AlwaysOn
                if ((result != DpCommon.ConfigResult.Failed) && appType == DpAppType.Sql)
                {
                    // Same rule as the DAG block, applied to ALWAYSONNode in the SQL config. A
                    // Failed from the config step above skips it.
                    if (!String.IsNullOrWhiteSpace(this.AlwaysOnNodeName))
                    {
                        result1 = SetOption(configFile, "ALWAYSONNode", AlwaysOnNodeName);
                        if (result1 == DpCommon.ConfigResult.Failed)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "{0} - unable to update {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "ALWAYSONNode");
                        }
                    }
                    else
                    {
                        result1 = RemoveOption(configFile, "ALWAYSONNode");
                        if (result1 == DpCommon.ConfigResult.Failed)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "{0} - unable to remove {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "ALWAYSONNode");
                        }
                    }
                    result = MergeConfigResult(result, result1);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                result = DpCommon.ConfigResult.Failed;
            }

            return result;
        }

        /// <summary>
        /// Sets or removes VEBACKUPNode in an existing SQL or Exchange config for the "tsm" wizard.
        /// Then, for Exchange under an environment switch, it saves the VMCHost, VMCUser and
        /// VMCPassword properties into the requestor option file. Other types have no config path
        /// here, so configFile stays null, File.Exists(null) is false, and the result is Failed.
        /// </summary>
        public DpCommon.ConfigResult ConfigureRecoveryAgentCfg(DpAppType appType, string wizardType)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            string configFile = null;
            string veOptFile = null;

            try
            {
                if (appType == DpAppType.Exchange)
                {
                    configFile = Files.DpExchangeCfgFile;
                }
                else if (appType == DpAppType.Sql)
                {
                    configFile = Files.DpSqlCfgFile;
                }

                veOptFile = Files.VssRequestorOptFile;

                // VEBACKUPNode is handled only for the "tsm" wizard with an existing config. Any
                // other case returns Failed, including the wrong wizard type.
                if (File.Exists(configFile) && wizardType.Equals("tsm", StringComparison.CurrentCultureIgnoreCase))
                {
                    if ((appType == DpAppType.Sql) || (appType == DpAppType.Exchange))
                    {
                        if (!string.IsNullOrWhiteSpace(VeBackupNodeName))
                        {
                            result = SetOption(configFile, "VEBACKUPNode", VeBackupNodeName);
                            if (result == DpCommon.ConfigResult.Failed)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "{0} - unable to update {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "VEBACKUPNode");
                            }
                        }
                        else
                        {
                            result = RemoveOption(configFile, "VEBACKUPNode");
                            if (result == DpCommon.ConfigResult.Failed)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "{0} - unable to remove {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "VEBACKUPNode");
                            }
                        }
                    }
                }
                else
                {
                    result = DpCommon.ConfigResult.Failed;
                    Tm.TraceInformation(Tm.TraceFm, "{0} - No configure file exist to update {1} for {2}", MethodBase.GetCurrentMethod().ToString(), configFile, "VEBACKUPNode");
                }

                // Extra options for the VSS option file are written only when this environment
                // variable equals "YES", ignoring case.
                string ve415Flag = Environment.GetEnvironmentVariable("VM_TEST_FOR_415");
                // String.Compare with ignoreCase true treats an unset variable, which is null, as
                // unequal to "YES", so the block runs only when the variable is set to YES in any
                // case.
                if ( String.Compare(ve415Flag, "YES", true) == 0)
                {
                    if (appType == DpAppType.Exchange)
                    {
                        if (File.Exists(veOptFile) && wizardType.Equals("tsm", StringComparison.CurrentCultureIgnoreCase))
                        {
                            BaOptions BAOpt = new BaOptions();
                            BAOpt.VMCHost = VMCHost;
                            BAOpt.VMCUser = VMCUser;
                            BAOpt.VMCPassword = VMCPassword;
                            // saveBAOptions reports failure through its boolean, and false turns
                            // the result to Failed even if the VEBACKUPNode step passed. Nothing
                            // in this block sets Passed, so success here leaves the earlier result
                            // unchanged.
                            bool filePath = ExcConfigFileUtils.saveBAOptions(veOptFile, BAOpt);
                            if (filePath == false)
                            {
                                result = DpCommon.ConfigResult.Failed;
                                Tm.TraceInformation(Tm.TraceFm, "{0} - failed to update {1}", MethodBase.GetCurrentMethod().ToString(), veOptFile);
                            }
                        }
                        else
                        {
                            result = DpCommon.ConfigResult.Failed;
                            Tm.TraceInformation(Tm.TraceFm, "{0} - No configure file exist to update {1}", MethodBase.GetCurrentMethod().ToString(), veOptFile);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                result = DpCommon.ConfigResult.Failed;
            }

            return result;
        }

        
        /// <summary>
        /// The default is Passed. An unknown type leaves the path null, and CreateOptionsFile then
        /// returns Skipped.
        /// </summary>
        public DpCommon.ConfigResult ConfigureDpOpt(DpCommon.DpAppType appType, string wizardType)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Passed;
            string configFile = null;

            try
            {
                switch (appType)
                {
                    case DpAppType.Sql:
                        configFile = Files.DpSqlOptFile;
                        break;
                    case DpAppType.Exchange:
                        configFile = Files.DpExchangeOptFile;
                        break;
                    case DpAppType.VssRequestor:
                        configFile = Files.VssRequestorOptFile;
                        break;
                    case DpAppType.FileSystem:
                        configFile = Files.DpFileSystemOptFile;
                        break;
                    default:
                        Tm.TraceError(Tm.TraceFm, 1, "bad application type");
                        break;
                }

                // Example: SQL with the "local" wizard, no option file and no requestor.
                // CreateOptionsFile writes nothing and returns Skipped, which passes up without a
                // trace line, since only Failed is traced below.
                if (!File.Exists(configFile))
                {
                    result = CreateOptionsFile(appType, wizardType);
                }
                else
                {
                    result = UpdateOptionsFile(appType, wizardType);
                }

                if (result == DpCommon.ConfigResult.Failed)
                {
                    Tm.TraceInformation(Tm.TraceFm, "{0} - unable to update {1}", MethodBase.GetCurrentMethod().ToString(), configFile);
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                result = DpCommon.ConfigResult.Failed;
            }

            return result;
        }

        /// <summary>
        /// Merges SQL, file-system and Exchange activity for the time window into one list. Missing
        /// log files are skipped.
        /// </summary>
        public List<IDpActivity> GetCombinedXmlReportingActivityList(DateTime startTime, DateTime endTime)
        {
            DpSqlActivityList sqlActivityList = null;
            DpExchangelActivityList dpExchangelActivityList = null;
            DpFileSystemActivityList dpFileSystemActivityList = null;
            // All three sources end up as DpSqlActivity items in this one list, so the Sort below
            // compares a single element type.
            DpSqlActivityList combinedActivityList = new DpSqlActivityList();
            List<IDpActivity> list = new List<IDpActivity>();
            try
            {
                string dpSqlXmlLogFile = Files.DpSqlXmlLogFile;
                bool isSqlXmlExist = File.Exists(dpSqlXmlLogFile);
                string dpExchangeXmlLogFile = Files.DpExchangeXmlLogFile;
                bool isExchangelXmlExist = File.Exists(dpExchangeXmlLogFile);
                string dpFileSystemXmlLogFile = Files.DpFileSystemXmlLogFile;
                bool isFileSystemXmlExist = File.Exists(dpFileSystemXmlLogFile);
                // The time window is passed to each list constructor, and this method does no
                // filtering of its own.
                if (isSqlXmlExist)
                {
                    //sql
                    sqlActivityList = new DpSqlActivityList(dpSqlXmlLogFile, startTime, endTime);
                    combinedActivityList.AddRange(sqlActivityList.ToArray());
                }
                if (isFileSystemXmlExist)
                {
                    // The file-system copy sets no Databases value, unlike the Exchange copy
                    // below.
                    dpFileSystemActivityList = new DpFileSystemActivityList(dpFileSystemXmlLogFile, startTime, endTime);
                    foreach (DpFileSystemActivity activity in dpFileSystemActivityList)
                    {
                        // File-system and Exchange entries are copied into DpSqlActivity so that
                        // all entries share one type. ComputerName is always set to this machine.
                        combinedActivityList.Add(new DpSqlActivity()
                        {
                            Activity = activity.Activity,
                            ActivityType = activity.ActivityType,
                            Bytes = activity.Bytes,
                            Components = activity.Components,
                            DpOperationType = activity.DpOperationType,
                            DpType = activity.DpType,
                            Status = activity.Status,
                            StatusType = activity.StatusType,
                            TimeStamp = activity.TimeStamp,
                            CompressionRatio = activity.CompressionRatio,
                            DedupRatio = activity.DedupRatio,
                            ComputerName = Environment.MachineName,
                            TextBlock = activity.TextBlock
                        });
                    }
                }
                if (isExchangelXmlExist)
                {
                    //EXC
                    dpExchangelActivityList = new DpExchangelActivityList(dpExchangeXmlLogFile, startTime, endTime);
                    //  Add as DpSql anyway it same structure.

                    foreach (DpExchangelActivity activity in dpExchangelActivityList)
                    {
                        combinedActivityList.Add(new DpSqlActivity()
                        {
                            Activity = activity.Activity,
                            ActivityType = activity.ActivityType,
                            Bytes = activity.Bytes,
                            Components = activity.Components,
                            Databases = activity.Databases,
                            DpOperationType = activity.DpOperationType,
                            DpType = activity.DpType,
                            Status = activity.Status,
                            StatusType = activity.StatusType,
                            TimeStamp = activity.TimeStamp,
                            CompressionRatio = activity.CompressionRatio,
                            DedupRatio = activity.DedupRatio,
                            ComputerName = Environment.MachineName,
                            TextBlock = activity.TextBlock
                        });
                    }
                    
                }
                // The result list is filled only here, after all three logs were read. An
                // exception while reading any log therefore returns an empty list, not a partial
                // one.
                list.AddRange(combinedActivityList.ToArray());
                // If sorting fails, the merged list is returned unsorted.
                try
                {
                    // List.Sort uses the elements' default comparison, here DpSqlActivity's. It
                    // throws InvalidOperationException when that comparison is unavailable or
                    // throws.
                    list.Sort();
                }
                catch (Exception se)
                {
                    Tm.TraceException(Tm.TraceFm, se);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return list;
        }

        /// <summary>
        /// Shorthand for abbreviation matching without fullMatch. This is the form every reader in
        /// this class uses.
        /// </summary>
        public static string GetOption(string path, string option)
        {
            bool fullMatch = false;
            return GetOption(path, option, fullMatch);
        }

        /// <summary>
        /// Matching is by abbreviation. Trailing lower-case letters are stripped from the option
        /// name and the rest is used as a case-insensitive prefix. "NODename" becomes "NOD", so a
        /// line "nodename host1" and a line "NOD host1" both match.
        /// </summary>
        public static string GetOption(string path, string option, bool fullMatch)
        {
            string value = string.Empty;
            // Only ASCII a to z are trimmed from the end. "TCPPort" becomes "TCPP" and
            // "TCPServeraddress" becomes "TCPS", so the port and address lines never match each
            // other.
            char[] charListToTrim = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
            // An option written entirely in lower case trims to an empty prefix. Every line then
            // matches, and the first line with a value wins.
            string tmpOption = option.TrimEnd(charListToTrim);
            // A missing file returns the empty string without error. Read errors on an existing
            // file are not caught here and reach the caller.
            if (File.Exists(path))
            {
                bool found = false;
                string[] cfgLines = File.ReadAllLines(path, System.Text.Encoding.Default);
                // Lines that start with anything other than the prefix, such as a comment
                // character, never match, because the test is StartsWith on the trimmed line.
                foreach (string line in cfgLines)
                {
                    // Without fullMatch, the first line starting with the prefix wins, even if it
                    // belongs to a longer option name that shares it.
                    if (line.Trim().ToLower().StartsWith(tmpOption.ToLower()))
                    {
                        // The value is every non-empty token after the first, joined by single
                        // spaces. "NODename   a  b" gives "a b". Quotes are not handled here.
                        string[] tokens = line.Split(new char[] { ' ', '\t' });
                        // With fullMatch, the first token must equal the abbreviation itself, not
                        // the full name. For "NODename", a line "NOD host1" matches, but "NODename
                        // host1" does not.
                        if (fullMatch)
                        {
                            // check if first entry is option 
                            if (tokens[0].ToLower().CompareTo(tmpOption.ToLower()) == 0)
                            {
                                found = FindOption(ref value, tokens);
                            }
                        }
                        else
                        {
                            found = FindOption(ref value, tokens);
                        }
                    }
                    // A matching line with no value does not stop the scan, so a later line with a
                    // value can still supply it. A missing file or no match returns the empty
                    // string, never null.
                    if (found)
                    {
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Appends to the caller's value rather than replacing it. Returns true only if at least
        /// one non-blank token followed the option name.
        /// </summary>
        private static bool FindOption(ref string value, string[] lineToken)
        {
            bool found = false;
            try
            {
                string tmp = null;
                for (int j = 1; j < lineToken.Length; j++)
                {
                    tmp = lineToken[j];
                    if (tmp.Trim().Length > 0)
                    {
                        value += value.Length == 0 ? lineToken[j] : (" " + lineToken[j]);
                        found = true;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return found;
        }

        /// <summary>
        /// Unlike GetOption, this uses the full option name, with no abbreviation. It returns every
        /// line whose first token equals the option ignoring case, in file order.
        /// </summary>
        public static List<string[]> GetAllLines(string path, string option)
        {
            List<string[]> list = new List<string[]>();
            string tmpoption = option;
            if (File.Exists(path))
            {
                string[] cfgLines = File.ReadAllLines(path, System.Text.Encoding.Default); 
                foreach (string line in cfgLines)
                {
                    line.Trim();
                    // The prefix test uses the full option name and only pre-filters. The exact
                    // test is the first-token comparison below, which rejects, for example, a line
                    // starting "VSSPOLICYX".
                    if (line.Trim().ToLower().StartsWith(tmpoption.ToLower()))
                    {
                        // A line containing a double quote is tokenised with GetQuotedLine, so a
                        // quoted value with spaces stays one token.
                        int pos = line.IndexOf("\"");
                        string[] tokens;
                        if (pos == -1)
                        {
                            tokens = line.Split(new char[] { ' ', '\t' });
                        }
                        else 
                        {
                            tokens = DpCommon.GetQuotedLine(line);
                        }
                        
                        if (tokens[0].ToLower().Equals(tmpoption.ToLower()))
                        {
                            list.Add(tokens);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Drops every existing line that starts with VSSPOLICY in any case, then appends the given
        /// lines at the end of the file. If the file does not exist, nothing is written and false
        /// is returned.
        /// </summary>
        public static bool WriteAllVSSPolicy(List<string> lines, string path)
        {
            bool isWritten = false;
            if (File.Exists(path))
            {
                List<string[]> list = new List<string[]>();
                string[] cfgLines = File.ReadAllLines(path, System.Text.Encoding.Default);
                List<string> newCfgLines = new List<string>();
                for (int i=0 ; i< cfgLines.Length; i++)
                {
                    string line = cfgLines[i];
                    if (!line.ToUpper().StartsWith("VSSPOLICY"))
                    {
                        newCfgLines.Add(line);
                    }
                }
                int count = cfgLines.Length;
                // New lines are appended exactly as given, without validation. An empty list
                // therefore just deletes every VSSPOLICY line.
                foreach (string newLine in lines)
                {
                    newCfgLines.Add(newLine);
                    count = count + 1;
                }
                // The file is rewritten even when nothing changed, and with the same
                // Encoding.Default used by the readers.
                File.WriteAllLines(path, newCfgLines, System.Text.Encoding.Default);
                isWritten = true; 
            }
            return isWritten;
        }

        /// <summary>
        /// Only VSSPOLICY lines with exactly six tokens are kept: the keyword, server, component,
        /// backup type, destination and policy. All fields are upper-cased, and lines with any
        /// other token count are skipped silently.
        /// </summary>
        public static List<ITsmFcmVssBindingInfo> GetVSSPolicy(string path)
        {
            List<ITsmFcmVssBindingInfo> list = new List<ITsmFcmVssBindingInfo>();
            List<string[]> allLines = DpCommon.GetAllLines(path, "VSSPOLICY");
            foreach(string[] splitLine in allLines){
                ITsmFcmVssBindingInfo vss;
                // The token count includes the empty tokens that GetAllLines keeps when an
                // unquoted line has repeated spaces. Such a line has more than six tokens and is
                // skipped. Quoted lines go through GetQuotedLine, which drops blank tokens.
                if (splitLine.Length == 6)
                {
                    vss = new TsmFcmVssBindingInfo();
                    vss.Server = splitLine[1].ToUpper();
                    vss.Component = splitLine[2].ToUpper();
                    vss.BackupType = splitLine[3].ToUpper();
                    vss.BackupDestination = splitLine[4].ToUpper();
                    vss.Policy = splitLine[5].ToUpper();
                    list.Add(vss);
                } 
            }
            return list;
        }

        /// <summary>
        /// Uses the same abbreviation prefix as GetOption. "TCPServeraddress" matches any line
        /// starting with "tcps", ignoring case.
        /// </summary>
        public static DpCommon.ConfigResult SetOption(string path, string option, string value)
        {
            // Every writer in this class uses this form, so each write finds its target line by
            // abbreviation prefix.
            bool fullMatch = false;
            return SetOption(path, option, value, fullMatch);
        }

        /// <summary>
        /// Results are as follows. None means the file is missing or the value is null or empty,
        /// and nothing is written. Skipped means the first matching line already holds the value,
        /// compared ignoring case. Passed means the file was rewritten. Failed means the write
        /// threw.
        /// </summary>
        public static DpCommon.ConfigResult SetOption(string path, string option, string value, bool fullMatch)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.None;
            bool optionFound = false;
            string myLine = string.Empty;
            string existingOption = string.Empty;
            string optionName = null;

            char[] charListToTrim = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
            string tmpOption = option.TrimEnd(charListToTrim);

            #region ENU Trace
            Tm.TraceInformation(Tm.TraceFm, "{0} - option={1} and value={2}", "SetOption", option, value);
            #endregion

            if (File.Exists(path))
            {
                // An empty value never clears an option. RemoveOption is the way to drop one.
                if (!String.IsNullOrEmpty(value))
                {
                    // The read is outside the try below, so read errors reach the caller. Only
                    // write errors become Failed.
                    string[] cfgLines = File.ReadAllLines(path, System.Text.Encoding.Default);
                    for (int i = 0; i < cfgLines.Length; i++)
                    {
                        myLine = cfgLines[i];
                        if (myLine.Trim().ToLower().StartsWith(tmpOption.ToLower()))
                        {
                            string[] tokens = myLine.Split(new char[] { ' ', '\t' });
                            if (tokens.Length > 0)
                            {
                                if (fullMatch)
                                {
                                    // check if first entry is option 
                                    if (tokens[0].ToLower().CompareTo(tmpOption.ToLower()) == 0)
                                    {
                                        optionName = tokens[0];
                                    }
                                }
                                else
                                {
                                    optionName = tokens[0];
                                }
                            }
                            // If fullMatch rejected the first token, the caller's spelling of the
                            // option is used when the line is rewritten.
                            if (string.IsNullOrEmpty(optionName))
                            {
                                optionName = option;
                            }

                            String tmp = null;
                            // The existing value is rebuilt from the non-blank tokens joined by
                            // single spaces, as GetOption does. "NODename  a  b" therefore
                            // compares as "a b".
                            for (int j = 1; j < tokens.Length; j++)
                            {
                                tmp = tokens[j];
                                if (tmp.Trim().Length > 0)
                                {
                                    existingOption += existingOption.Length == 0 ? tokens[j] : (" " + tokens[j]);
                                }
                            }

                            // An option line with no value is filled in, but the loop keeps going,
                            // so a later matching line can be replaced as well.
                            if (String.IsNullOrEmpty(existingOption))
                            {
                                optionFound = true;
                                // option exists in file but not set with a value
                                cfgLines[i] = String.Format("{0} {1}", optionName, value);
                                result = ConfigResult.Passed;
                            }
                            else
                            {
                                // The comparison covers the whole joined value, so "host1" and
                                // "HOST1" count as equal and the file is left untouched.
                                if (existingOption.ToLower().CompareTo(value.ToLower()) == 0)
                                {
                                    result = DpCommon.ConfigResult.Skipped;
                                    break;
                                }
                                else
                                {
                                    optionFound = true;
                                    // The line is rebuilt as the name token, one space and the new
                                    // value, so anything else on the line is replaced. The file's
                                    // own spelling of the name is kept; for example, "nodename"
                                    // stays lower case.
                                    cfgLines[i] = String.Format("{0} {1}", optionName, value);
                                    result = ConfigResult.Passed;
                                    break;
                                }
                            }
                        }
                    }

                    try
                    {
                        if (result != DpCommon.ConfigResult.Skipped)
                        {
                            if (optionFound)
                            {
                                File.WriteAllLines(path, cfgLines, System.Text.Encoding.Default);
                                result = ConfigResult.Passed;
                            }
                            else
                            {
                                // A new option is appended at the end as "option  value", with two
                                // spaces. Rewriting this way also drops every blank or
                                // whitespace-only line already in the file.
                                StringBuilder SB = new StringBuilder();
                                foreach (string str in cfgLines)
                                {
                                    if (!String.IsNullOrEmpty(str) && (!String.IsNullOrWhiteSpace(str)))
                                    {
                                        SB.AppendLine(str);
                                    }
                                }
                                // The appended line uses the caller's full spelling of the option,
                                // such as "NODename", not the abbreviation.
                                SB.AppendFormat("{0}  {1}", option, value);
                                SB.AppendLine();
                                File.WriteAllText(path, SB.ToString(), System.Text.Encoding.Default);
                                result = ConfigResult.Passed;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                        result = DpCommon.ConfigResult.Failed;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears only the first line matching the abbreviated prefix and leaves an empty line in
        /// its place. Returns Skipped when no line matches or the file is missing.
        /// </summary>
        public static DpCommon.ConfigResult RemoveOption(string path, string option)
        {
            DpCommon.ConfigResult result = DpCommon.ConfigResult.Skipped;
            bool optionFound = false;
            string myLine = string.Empty;
            char[] charListToTrim = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
            // Same abbreviation rule as SetOption. "LOCALDSMAgentnode" becomes "LOCALDSMA" and
            // "DAGNODe" becomes "DAGNOD", so a line "dagnode x" is cleared.
            string tmpOption = option.TrimEnd(charListToTrim);

            #region ENU Trace
            Tm.TraceInformation(Tm.TraceFm, "{0} - path={1} and option={2}", "RemoveOption", path, option);
            #endregion

            if (File.Exists(path))
            {
                // Read errors propagate to the caller. Only write errors become Failed.
                string[] cfgLines = File.ReadAllLines(path, System.Text.Encoding.Default);
                for (int i = 0; i < cfgLines.Length; i++)
                {
                    myLine = cfgLines[i];
                    if (myLine.Trim().ToLower().StartsWith(tmpOption.ToLower()))
                    {
                        // The line is blanked rather than deleted, so the line count stays the
                        // same. A later SetOption that appends a new option drops such blank
                        // lines.
                        cfgLines[i] = string.Empty;
                        optionFound = true;
                        break;
                    }
                }

                try
                {
                    if (optionFound)
                    {
                        File.WriteAllLines(path, cfgLines, System.Text.Encoding.Default);
                        result = ConfigResult.Passed;
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                    result = DpCommon.ConfigResult.Failed;
                }
            }
            return result;
        }

        #region private methods
        /// <summary>
        /// Every failing condition is recorded, not only the first. The requestor must be
        /// installed, have an option file with a node name, and point at a physical server.
        /// </summary>
        private bool VssRequestorIsConfiguredForTsm(bool dpSqlInstalled, bool dpExchangeInstalled, bool vssRequestorInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!vssRequestorInstalled)
            {
                reason = String.Format("Not configured for TSM. Reason: {0}", "(!vssRequestorInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.VssRequestorIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (vssRequestorInstalled)
            {
                // Existence is tested on Files.VssRequestorOptFile, and the address check below
                // reads that path too. The node name, though, is read through GetOptionFilePath,
                // which finds the requestor file by searching the client folders.
                if (!File.Exists(Files.VssRequestorOptFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "vssRequestorInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForVssRequestor);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and dsm.opt has a missing or empty nodename", "vssRequestorInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForVssIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    // The server type is checked even when the node name is missing, so one call
                    // can add both reasons.
                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.VssRequestor);
                    if (DpCommon.TsmServerType.Physical != tsmServerType)
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and serverType != {1}", "vssRequestorInstalled", TsmServerType.Physical.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForVss);
                        }
                        TrackReason(method, reason);
                    }
                }
            }

            TrackReason(method, string.Format("Configured for TSM: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Returns true, meaning SQL VSS is not set up, unless SQL passes the server check, the
        /// requestor is installed and the SQL config names a local agent node.
        /// </summary>
        private bool DpSqlIsNotConfigSqlVSS(bool sqlIsInstalled, bool dpSqlIsInstalled, bool vssRequestorIsInstalled)
        {
            bool result = true;
            HashSet<ConfigFailureReason> reasons = new HashSet<ConfigFailureReason>();

            if (DpSqlIsConfiguredForTsm(sqlIsInstalled, dpSqlIsInstalled, vssRequestorIsInstalled, ref reasons))
            {
                if (vssRequestorIsInstalled)
                {
                    result = false;
                    // Example: SQL passes its server check, the requestor is installed and the SQL
                    // config has "LOCALDSMAgentnode host1". The result is false, meaning SQL VSS
                    // is configured.
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.Sql).Trim().ToLower();
                    if (string.IsNullOrEmpty(localDsmAgentNode))
                    {
                        result = true;
                        string reason = String.Format("Not configured for SQL VSS: {0}", "localDsmagentNode is empty in cfg file");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Server-backup check for the SQL module, recording every failing condition. The module
        /// must be installed. The option file must exist with a node name and a Physical address.
        /// The config file must exist, and with the requestor installed, a named local agent node
        /// must match. The option-file and config-file checks are independent, so a missing option
        /// file and a missing config add two reasons.
        /// </summary>
        private bool DpSqlIsConfiguredForTsm(bool sqlIsInstalled, bool dpSqlIsInstalled, bool vssRequestorIsInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();
            if (!dpSqlIsInstalled)
            {
                reason = String.Format("Not configured for TSM. Reason: {0}", "(!dpSqlIsInstalled");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpSqlIsInstalled)
            {
                if (!File.Exists(Files.DpSqlOptFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpSqlIsInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.Sql).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and dsm.opt has a missing or empty nodename", "dpSqlIsInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    // An option file with neither NODename nor TCPServeraddress adds only the
                    // missing-name reason, since an empty address counts as Physical.
                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.Sql);
                    if (DpCommon.TsmServerType.Physical != tsmServerType)
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and serverType != {1}", "dpSqlIsInstalled", TsmServerType.Physical.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpSqlCfgFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpSqlIsInstalled && no tdpsql.cfg");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else if (vssRequestorIsInstalled)
                {
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.Sql).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();

                    // For SQL, the node match is checked only when the config names a local agent
                    // node. An empty value is accepted.
                    if (!string.IsNullOrEmpty(localDsmAgentNode) && (!(localDsmAgentNode.Equals(tsmNodeName))))
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and {1} != {2}", "dpSqlIsInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }

                }
            }

            TrackReason(method, string.Format("Configured for TSM: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Exchange counterpart of DpSqlIsConfiguredForTsm, with the same steps and reasons. It
        /// differs only in the stricter node match noted at that step.
        /// </summary>
        private bool DpExchangeIsConfiguredForTSM(bool exchangeIsInstalled, bool dpExchangeInstalled, bool vssRequestorIsInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpExchangeInstalled)
            {
                reason = String.Format("Not configured for TSM. Reason: {0}", "(!dpExchangeInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpExchangeInstalled)
            {
                if (!File.Exists(Files.DpExchangeOptFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpExchangeInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.Exchange).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for tsm. Reason: {0} and dsm.opt has a missing or empty nodename", "dpExchangeInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.Exchange);
                    if (DpCommon.TsmServerType.Physical != tsmServerType)
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and {1} != {2}", "dpExchangeIsInstalled", tsmServerType, TsmServerType.Physical.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpExchangeCfgFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpExchangeInstalled && no tdpexc.cfg");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else if (vssRequestorIsInstalled)
                {
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.Exchange).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    // Exchange requires an exact match. An empty local agent node fails whenever
                    // the requestor option file has a node name.
                    if (!(localDsmAgentNode.Equals(tsmNodeName)))
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and {1} != {2}", "dpExchangeInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }

                }
            }
            TrackReason(method, string.Format("Configured for TSM: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// File-system counterpart of DpSqlIsConfiguredForTsm. The local agent node comes from the
        /// XML config through GetLocalDsmAgentNode, and the match is exact, as for Exchange.
        /// </summary>
        private bool DpFsIsConfiguredForTSM(bool fsIsInstalled, bool dpFsInstalled, bool vssRequestorIsInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpFsInstalled)
            {
                reason = String.Format("Not configured for TSM. Reason: {0}", "(!dpFsInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpFsInstalled)
            {
                if (!File.Exists(Files.DpFileSystemOptFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpFsInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.FileSystem).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for tsm. Reason: {0} and dsm.opt has a missing or empty nodename", "dpFsInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.FileSystem);
                    if (DpCommon.TsmServerType.Physical != tsmServerType)
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and {1} != {2}", "dpFsIsInstalled", tsmServerType, TsmServerType.Physical.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpFileSystemCfgFile))
                {
                    reason = String.Format("Not configured for TSM. Reason: {0}", "dpFsInstalled && no fcmcfg.xml");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else if (vssRequestorIsInstalled)
                {
                    // Example: an XML config node "HOST1" and a requestor NODename "host1 " match
                    // after trimming and lower-casing.
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.FileSystem).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    if (!(localDsmAgentNode.Equals(tsmNodeName)))
                    {
                        reason = String.Format("Not configured for TSM. Reason: {0} and {1} != {2}", "dpFsInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }

                }
            }

            TrackReason(method, string.Format("Configured for TSM: {0}", result.ToString()));
            return result;
        }

        /// <summary>
        /// Local-backup counterpart of VssRequestorIsConfiguredForTsm. It makes the same existence
        /// and node-name checks, but the requestor address must read as Virtual.
        /// </summary>
        private bool VssRequestoreIsConfiguredForLocal(bool dpExchangeInstalled, bool dpSqlInstalled, bool vssRequestorInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            bool result = true;
            string reason = null;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!vssRequestorInstalled)
            {
                reason = String.Format("Not configured for local. Reason: {0}", "(!vssRequestorInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.VssRequestorIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (vssRequestorInstalled)
            {
                if (!File.Exists(Files.VssRequestorOptFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "vssRequestorInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForVssRequestor);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and dsm.opt is missing a nodename", "vssRequestorInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForVssIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.VssRequestor);
                    // Local mode requires the requestor to point at the virtual server name.
                    if (DpCommon.TsmServerType.Virtual != tsmServerType)
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "vssRequestorInstalled", tsmServerType, TsmServerType.Virtual.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForVss);
                        }
                        TrackReason(method, reason);
                    }
                }
            }

            TrackReason(method, string.Format("Configured for Local: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Local-backup check for SQL, with the same steps as the server check except that
        /// addresses must read Virtual. The local agent node must match the requestor's node name
        /// whenever the config exists, with no requestor condition, so an empty value fails when
        /// the requestor file has a name.
        /// </summary>
        private bool DpSqlIsConfiguredForLocal(bool sqlIsInstalled, bool dpSqlInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            bool result = true;
            string reason = null;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpSqlInstalled)
            {
                reason = String.Format("Not configured for local. Reason: {0}", "!dpSqlIsInstalled");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpSqlInstalled)
            {
                if (!File.Exists(Files.DpSqlOptFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpSqlIsInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.Sql).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and dsm.opt has a missing or empty nodename", "dpSqlIsInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.Sql);
                    if (DpCommon.TsmServerType.Virtual != tsmServerType)
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpSqlIsInstalled", tsmServerType, TsmServerType.Virtual.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpSqlCfgFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpSqlIsInstalled && no tdpsql.cfg");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.Sql).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();

                    // The match is done after trimming and lower-casing, so "Host1 " equals
                    // "host1".
                    if (!(localDsmAgentNode.Equals(tsmNodeName)))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpSqlIsInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }
                }
            }

            TrackReason(method, string.Format("Configured for Local: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Same steps as the SQL local check, run against the Exchange option and config files,
        /// with the same exact node match.
        /// </summary>
        private bool DpExchangeIsConfiguredForLocal(bool exchangeIsInstalled, bool dpExchangeInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpExchangeInstalled)
            {
                reason = String.Format("Not configured for local. Reason: {0}", "(!dpExchangeInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpExchangeInstalled)
            {
                if (!File.Exists(Files.DpExchangeOptFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpExchangeInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.Exchange).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and dsm.opt has a missing or empty nodename", "dpExchangeInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.Exchange);
                    if (DpCommon.TsmServerType.Virtual != tsmServerType)
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpExchangeIsInstalled", tsmServerType, TsmServerType.Virtual.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpExchangeCfgFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpExchangeInstalled && no tdpexc.cfg");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.Exchange).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    if (!(localDsmAgentNode.Equals(tsmNodeName)))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpExchangeInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }

                }
            }
            TrackReason(method, string.Format("Configured for Local: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Only the Exchange module's install flag is checked. The option and config files are not
        /// looked at.
        /// </summary>
        private bool DpExchangeIsConfiguredForExchangeMR(bool exchangeIsInstalled, bool dpExchangeInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            string reason = null;
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpExchangeInstalled)
            {
                reason = String.Format("Not configured for ExchangeMR. Reason: {0}", "(!dpExchangeInstalled)");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }
            TrackReason(method, string.Format("Configured for Local: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Same steps as the SQL local check, run against the file-system option file and its XML
        /// config.
        /// </summary>
        private bool DpFsIsConfiguredForLocal(bool fsIsInstalled, bool dpFsInstalled, ref HashSet<ConfigFailureReason> reasons)
        {
            bool result = true;
            string reason = null;
            string method = MethodBase.GetCurrentMethod().ToString();

            if (!dpFsInstalled)
            {
                reason = String.Format("Not configured for local. Reason: {0}", "!dpFsIsInstalled");
                Tm.TraceInformation(Tm.TraceFm, reason);
                result = false;
                if (reasons != null)
                {
                    reasons.Add(ConfigFailureReason.DpIsNotInstalled);
                }
                TrackReason(method, reason);
            }

            if (dpFsInstalled)
            {
                if (!File.Exists(Files.DpFileSystemOptFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpFsIsInstalled && no dsm.opt");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoDsmOptFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.FileSystem).Trim().ToLower();
                    if (string.IsNullOrEmpty(tsmNodeName))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and dsm.opt has a missing or empty nodename", "dpFsIsInstalled");
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                        }
                        TrackReason(method, reason);
                    }

                    DpCommon.TsmServerType tsmServerType = GetTsmServerType(DpCommon.DpAppType.FileSystem);
                    if (DpCommon.TsmServerType.Virtual != tsmServerType)
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpFsIsInstalled", tsmServerType, TsmServerType.Virtual.ToString());
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.WrongTsmServerTypeForDp);
                        }
                        TrackReason(method, reason);
                    }
                }

                if (!File.Exists(Files.DpFileSystemCfgFile))
                {
                    reason = String.Format("Not configured for local. Reason: {0}", "dpSqlIsInstalled && no fcmcfg.xml");
                    Tm.TraceInformation(Tm.TraceFm, reason);
                    result = false;
                    if (reasons != null)
                    {
                        reasons.Add(ConfigFailureReason.NoCfgFileForDp);
                    }
                    TrackReason(method, reason);
                }
                else
                {
                    string localDsmAgentNode = GetLocalDsmAgentNode(DpCommon.DpAppType.FileSystem).Trim().ToLower();
                    string tsmNodeName = GetTsmNodeName(DpCommon.DpAppType.VssRequestor).Trim().ToLower();
                    if (!(localDsmAgentNode.Equals(tsmNodeName)))
                    {
                        reason = String.Format("Not configured for local. Reason: {0} and {1} != {2}", "dpFsIsInstalled", localDsmAgentNode, tsmNodeName);
                        Tm.TraceInformation(Tm.TraceFm, reason);
                        result = false;
                        if (reasons != null)
                        {
                            reasons.Add(ConfigFailureReason.CfgOptNodeNameMismatch);
                        }
                        TrackReason(method, reason);
                    }

                }
            }


            TrackReason(method, string.Format("Configured for Local: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Both the client acceptor service and the agent service must be installed. Either one
        /// missing adds a single shared reason.
        /// </summary>
        private bool ServicesAreConfigured(ServiceManagerCAD cadService, ServiceManagerAgent agentService, ref HashSet<ConfigFailureReason> reason)
        {
            bool result = true;
            string method = MethodBase.GetCurrentMethod().ToString();

            // Example: acceptor installed and agent missing. The trace reads cadInstalled True and
            // agentInstalled False, and one CadOrAgentIsNotInstalled is added.
            if (!cadService.IsInstalled || !agentService.IsInstalled)
            {
                string tmp = String.Format("Not configured. Reason: cadInstalled: {0}, agentInstalled: {1}", cadService.IsInstalled.ToString(), agentService.IsInstalled.ToString());
                Tm.TraceInformation(Tm.TraceFm, tmp);
                result = false;
                if (reason != null)
                {
                    reason.Add(ConfigFailureReason.CadOrAgentIsNotInstalled);
                }
                TrackReason(method, tmp);
            }
            TrackReason(method, string.Format("Configured: {0}", result.ToString()));

            return result;
        }

        /// <summary>
        /// Writes one trace line tagged with the caller's method signature from MethodBase. It
        /// records nothing else, so any reason callers need must also go into the reason set.
        /// </summary>
        private void TrackReason(string method, string message)
        {
            Tm.TraceInformation(Tm.TraceFm, "({0}): {1}", method, message);
        }

        /// <summary>
        /// Matches the prefix "NOD". A missing file or line gives the empty string, which callers
        /// treat as no node name.
        /// </summary>
        private static string GetNodeName(string path)
        {
            string nodeName = GetOption(path, "NODename");
            return nodeName;
        }

        /// <summary>
        /// Matches the prefix "TCPS", so TCPPort lines never match. A missing file or line gives
        /// the empty string.
        /// </summary>
        private static string GetTsmServerAddress(string path)
        {
            string tsmServerName = GetOption(path, "TCPServeraddress");
            return tsmServerName;
        }

        /// <summary>
        /// Matches the prefix "TCPP" and returns the empty string when the file or line is missing.
        /// </summary>
        private string GetTsmServerPort(string path)
        {
            string tsmServerPort = GetOption(path, "TCPPort");
            return tsmServerPort;
        }

        /// <summary>
        /// Only the address "flashcopymanager", ignoring case and surrounding spaces, counts as
        /// Virtual. Any other address, including an empty one or a missing file, is Physical.
        /// </summary>
        private static DpCommon.TsmServerType GetTsmServerType(string path)
        {
            DpCommon.TsmServerType serverType = DpCommon.TsmServerType.Physical;
            string tsmServerName = GetTsmServerAddress(path);
            // GetOption never returns null, so Trim is safe here even for a missing file.
            if (tsmServerName.Trim().ToLower().Equals("flashcopymanager"))
            {
                serverType = DpCommon.TsmServerType.Virtual;
            }
            else
            {
                serverType = DpCommon.TsmServerType.Physical;
            }

            return serverType;
        }

        /// <summary>
        /// Splits on spaces and tabs outside double quotes. The quotes themselves are not kept. For
        /// example, `VSSPOLICY * "My Db" FULL LOCAL STD` gives VSSPOLICY, *, My Db, FULL, LOCAL,
        /// STD. Empty or blank tokens are never added.
        /// </summary>
        internal static string[] GetQuotedLine(string s)
        {
            int pos = 0;
            string token = "";
            bool inQuotes = false;
            List<string> ret = new List<string>();
            // Only spaces and tabs are trimmed. An empty or blank input returns an empty array,
            // because the loop never runs.
            String trimmed = s.Trim(new char[] { ' ', '\t' });
            int max = trimmed.Length;
            while (pos < max)
            {
                // An opening quote does not flush the text before it. Example: a"b c"d gives the
                // tokens "ab c" and "d".
                switch (trimmed[pos])
                {
                    case ' ':
                    case '\t':
                        if (!inQuotes)
                        {
                            if (!string.IsNullOrWhiteSpace(token))
                            {
                                ret.Add(token);
                            }
                            token = "";
                        }
                        else
                        {
                            token += trimmed[pos];
                        }
                        break;
                    // A closing quote ends the token at once, so text written right after it
                    // starts a new token.
                    case '"':
                        if (inQuotes)
                        {
                            if (!string.IsNullOrWhiteSpace(token))
                            {
                                ret.Add(token);
                            }
                            inQuotes = false;
                            token = "";
                        }
                        else
                            inQuotes = true;
                        break;
                    default:
                        token += trimmed[pos];
                        break;
                }
                pos++;
                // Flushes the final token when the input ends. If a quote is left unclosed, the
                // remaining text still becomes one token.
                if (pos == max)
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        ret.Add(token);
                    }
                    token = "";
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Matches the prefix "LOCALDSMA" and returns the empty string when the option is absent.
        /// </summary>
        private static string GetLocalDsmAgentNode(string path)
        {
            string localDsmAgentName = GetOption(path, "LOCALDSMAgentnode");
            return localDsmAgentName;
        }

        /// <summary>
        /// Looks for the client option file first in the configured client folder and then in a
        /// fixed install folder. Returns an empty string if neither folder has it.
        /// </summary>
        private string GetVssOptionFileFolder()
        {
            string output = string.Empty;
            string vssFilePath = Folders.BAClientFolder;
            // "." is treated like an empty path, so it is not taken to mean the current directory.
            if (string.IsNullOrEmpty(vssFilePath) || (vssFilePath.Equals(".")))
            {
                vssFilePath = string.Empty;
            }

            // The configured folder is tried first, so when both folders hold the file, the
            // configured one wins.
            if (IsOptionFileExistIn(vssFilePath))
            {
                output = vssFilePath;
            }
            else if (IsOptionFileExistIn("c:\\program files\\taltavel\\tsm\\baclient"))
            {
                output = "c:\\program files\\taltavel\\tsm\\baclient";
            }
            else
            {
                output = string.Empty;
            }

            return output;
        }

        /// <summary>
        /// Creates a new CustomConfiguration on each call to get the client option file name.
        /// </summary>
        private bool IsOptionFileExistIn(string folder)
        {
            CustomConfiguration customConfiguration = new CustomConfiguration();
            bool output = File.Exists(Files.PathCombine(folder, customConfiguration.Settings.ClientOptFilename));
            return output;
        }
        #endregion

        #endregion
    }
}
