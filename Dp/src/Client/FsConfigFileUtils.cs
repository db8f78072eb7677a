/*
 * Builds, reads, writes and edits an XML settings file for one named file-system writer. The
 * file's root holds VSSWRITER elements, and only the one whose NAME attribute equals the writer
 * name string is used. Each VSSWRITER carries one child element per setting plus a VSSPOLICY list
 * of POLICY entries. Load and ParseXml map the XML onto an FsConfigFile, filling missing elements
 * with locale-based or fixed defaults. Save writes the whole object back. SaveVssPolicy chains
 * Load, token parsing and Save. Every public method traces exceptions and returns null or false
 * instead of throwing.
 */
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;
using Valmebex.Common;
using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Xml;
using System.Xml.Linq;


namespace Dp.Client
{
    /// <summary>
    /// Stateless helper: no fields are kept, so every call reads or writes the file afresh and
    /// calls do not depend on each other.
    /// </summary>
    public class FsConfigFileUtils
    {

        /// <summary>
        /// Create new config of type default
        /// </summary>
        public FsConfigFile Create(string filename)
        {
            // Stays null if building the defaults throws, so callers must check for null.
            FsConfigFile configFile = null;
            try
            {
                // The UI language code is read once and shared by the date, number and time format
                // lookups.
                string language = I18N.GetThreeLetterWindowsLanguageNameForUI();
                configFile = new FsConfigFile()
                {
                    Name = "IBM Taltavel Storage File System Writer",
                    BackupDestination = null,
                    CapacityInfoInterval = null,
                    CapacityInfoLocation = null,
                    LastPruneDate = null,
                    DateFormat = GetMmcDateFormat(language),
                    Language = GetMmcLanguage(),
                    LocalDsmAgentNode = GetLocalAgentNodeFs(),
                    LogFile = GetLogFileFs(),
                    LogPrune = GetLogPruneFs(),
                    NumberFormat = GetMmcNumberFormat(language),
                    PostSnapshotCmd = null,
                    PreSnapshotCmd = null,
                    TimeFormat = GetMmcTimeFormat(language),
                    JITEnabled = null,
                    VssPolicyList = new List<ITsmFcmVssBindingInfo>()
                };

            }
            catch (Exception e)
            {
                // The exception is traced and swallowed; the method then returns null.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return configFile;

        }

        /// <summary>
        /// Serialises every setting of configFile into a fresh XML tree and overwrites filename;
        /// returns true only when the write completes.
        /// </summary>
        public bool Save(string filename, IFsConfigFile configFile)
        {
            // False when configFile is null or any step throws.
            bool r = false;
            try
            {

                if (configFile != null)
                {
                    // The VSSPOLICY query below enumerates this list, so null is replaced with an
                    // empty list; the caller's object is changed by this.
                    if (configFile.VssPolicyList == null)
                    {
                        configFile.VssPolicyList = new List<ITsmFcmVssBindingInfo>();
                    }


                    // A null setting becomes an empty element here. When read back, that element
                    // yields an empty string rather than the default, so a saved null does not
                    // reappear as null after Load.
                    XElement xml = new XElement(
                    "FlashCopy-Manager",
                        new XElement("VSSWRITER",
                            new XAttribute("NAME", "IBM Taltavel Storage File System Writer"),
                            new XElement("BACKUPDESTination", configFile.BackupDestination),
                            new XElement("CAPACITYINFOINTerval", configFile.CapacityInfoInterval),
                            new XElement("CAPACITYINFOLOCation", configFile.CapacityInfoLocation),
                            new XElement("LASTPRUNEDate", configFile.LastPruneDate),
                            new XElement("DATEformat", configFile.DateFormat),
                            new XElement("LANGuage", configFile.Language),
                            new XElement("LOCALDSMAgentnode", configFile.LocalDsmAgentNode),
                            new XElement("LOGFile", configFile.LogFile),
                            new XElement("LOGPrune", configFile.LogPrune),
                            new XElement("NUMBERformat", configFile.NumberFormat),
                            new XElement("POSTSNapshotcmd", configFile.PostSnapshotCmd),
                            new XElement("PRESNapshotcmd", configFile.PreSnapshotCmd),
                            new XElement("REMOTEDSMAgentnode", configFile.RemoteDsmAgentNode),
                            new XElement("TIMEformat", configFile.TimeFormat),
                            new XElement("IMPORTVSSSNAPSHOTSONLYWhenneeded", configFile.JITEnabled),
                            new XElement("VSSPOLICY",
                                from o in configFile.VssPolicyList
                                select new XElement("POLICY",
                                    new XAttribute("SERVER", o.Server),
                                    new XAttribute("COMPONENT", o.Component),
                                    new XAttribute("BACKUPTYPE", o.BackupType),
                                    new XAttribute("BACKUPDESTINATION", o.BackupDestination),
                                    new XAttribute("MGMTCLASS", o.Policy)
                                    )
                                )
                            )
                        );


                    // XElement construction yields an object or throws, so reaching here means the
                    // tree is complete. XElement.Save then overwrites any existing file.
                    if (xml != null)
                    {
                        xml.Save(filename, SaveOptions.None);
                        r = true;
                    }


                }

            }
            catch (Exception e)
            {
                // This is also reached when a binding field is null, because XAttribute rejects a
                // null value.
                Tm.TraceException(Tm.TraceFm, e);
            }
            return r;
        }

        /// <summary>
        /// Replaces the whole VSSPOLICY list with entries parsed from text lines, keeps every other
        /// setting as loaded, and writes the file back.
        /// </summary>
        public bool SaveVssPolicy(string filename, List<string> policies)
        {
            bool r = false;
            try
            {
                // Load returns null on a missing, unreadable or non-matching file. In that case
                // nothing is written and false is returned.
                FsConfigFile configFile = Load(filename);
                if (configFile != null)
                {
                    // Existing bindings are discarded, not merged; lines that fail to parse simply
                    // leave fewer entries.
                    configFile.VssPolicyList = new List<ITsmFcmVssBindingInfo>();

                    foreach (string s in policies)
                    {
                        string[] tmpWords = null;
                        // Lines without a double quote are split on single spaces and tabs.
                        // Consecutive separators give empty tokens, so "a  b c d e f" yields seven
                        // tokens and is skipped.
                        if (s.IndexOf("\"") == -1)
                        {
                            tmpWords = s.Split(' ', '\t');
                        }
                        else
                        {
                            // Quoted lines are tokenised by DpCommon.GetQuotedLine so that a value
                            // may contain spaces.
                            tmpWords = DpCommon.GetQuotedLine(s);
                        }

                        // Only lines of exactly six tokens are used, and the first token is
                        // ignored. For example, "x srv1 comp full local mc1" gives Server "SRV1",
                        // Component "COMP", BackupType "FULL", BackupDestination "LOCAL", Policy
                        // "MC1".
                        if (tmpWords != null && tmpWords.Length == 6)
                        {
                            TsmFcmVssBindingInfo tsmFcmVssBindingInfo = new TsmFcmVssBindingInfo()
                            {
                                Server = tmpWords[1].ToUpper(),
                                Component = tmpWords[2].ToUpper(),
                                BackupType = tmpWords[3].ToUpper(),
                                BackupDestination = tmpWords[4].ToUpper(),
                                Policy = tmpWords[5].ToUpper()
                            };
                            configFile.VssPolicyList.Add(tsmFcmVssBindingInfo);
                        }
                    }

                    // The result of Save is returned, so r stays false if the write failed.
                    r = Save(filename, configFile);
                }
            }
            catch (Exception e)
            {
                // A null policies list or a null line ends up here, and the method returns false.
                Tm.TraceException(Tm.TraceFm, e);
            }
            return r;
        }

        /// <summary>
        /// Reads filename and returns the settings for the writer whose NAME matches, with defaults
        /// filled in and the backup destination normalised; returns null on any failure.
        /// </summary>
        public FsConfigFile Load(string filename)
        {
            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceInformation(Tm.TraceFm, "FileName: {0}", filename);

            FsConfigFile configFile = null;
            List<FsConfigFile> emos = null;
            try
            {
                XElement xml;
                // The shared reader settings skip DTDs and resolve no external resources; the
                // reader is closed before the tree is used.
                using (XmlReader reader = XmlReader.Create(filename, CreateReaderSettings()))
                {
                    xml = XElement.Load(reader);
                }
                if (xml != null)
                {
                    // Only direct children of the root named VSSWRITER are mapped. Each missing
                    // element gets a default: empty string, a locale-derived code, a localised
                    // string lookup, or a fixed value such as "fcm.log" or "60".
                    emos =
                        (from el in xml.Elements("VSSWRITER")
                         select new FsConfigFile()
                         {
                             Name = (string)el.Attribute("NAME") ?? string.Empty,
                             BackupDestination = (string)el.Element("BACKUPDESTination") ?? I18N.NlsLookupFmString("FmString.Local"),
                             CapacityInfoInterval = (string)el.Element("CAPACITYINFOINTerval") ?? string.Empty,
                             CapacityInfoLocation = (string)el.Element("CAPACITYINFOLOCation") ?? string.Empty,
                             LastPruneDate = (string)el.Element("LASTPRUNEDate") ?? string.Empty,
                             DateFormat = (string)el.Element("DATEformat") ?? GetMmcDateFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             Language = (string)el.Element("LANGuage") ?? GetMmcLanguage(),
                             LocalDsmAgentNode = (string)el.Element("LOCALDSMAgentnode") ?? GetLocalAgentNodeFs(),
                             LogFile = (string)el.Element("LOGFile") ?? GetLogFileFs(),
                             LogPrune = (string)el.Element("LOGPrune") ?? GetLogPruneFs(),
                             NumberFormat = (string)el.Element("NUMBERformat") ?? GetMmcNumberFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             PostSnapshotCmd = (string)el.Element("POSTSNapshotcmd") ?? string.Empty,
                             PreSnapshotCmd = (string)el.Element("PRESNapshotcmd") ?? string.Empty,
                             RemoteDsmAgentNode = (string)el.Element("REMOTEDSMAgentnode") ?? string.Empty,
                             TimeFormat = (string)el.Element("TIMEformat") ?? GetMmcTimeFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             JITEnabled = (string)el.Element("IMPORTVSSSNAPSHOTSONLYWhenneeded") ?? I18N.NlsLookupFmString("FmString.Yes"),
                             VssPolicyList = GetVssPolicy(el),
                         }).ToList<FsConfigFile>();

                    if (emos != null)
                    {
                        foreach (FsConfigFile emo in emos)
                        {
                            // Exact, case-sensitive match; the first matching VSSWRITER wins and
                            // any later ones are ignored.
                            if (emo.Name.Equals("IBM Taltavel Storage File System Writer"))
                            {
                                configFile = emo;
                                break;
                            }
                        }
                    }

                    // Runs only after a match. Values other than TSM, Local or Both, compared
                    // without case, become "Local".
                    configFile.BackupDestination = GetValidBackupDestination(configFile.BackupDestination);
                }
            }
            catch (Exception e)
            {
                // Missing file, malformed XML and a file without a matching writer all end here;
                // null is returned.
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return configFile;
        }

        /// <summary>
        /// Same mapping as Load, but it parses an XML string instead of a file. BackupDestination
        /// is returned as read, without the TSM/Local/Both check.
        /// </summary>
        public FsConfigFile ParseXml(string xmlContent)
        {

            FsConfigFile configFile = null;
            List<FsConfigFile> emos = null;
            try
            {
                XElement xml;
                // StringReader lets the same hardened reader settings apply to in-memory content.
                // A null xmlContent throws and is traced.
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlContent), CreateReaderSettings()))
                {
                    xml = XElement.Load(reader);
                }

                if (xml != null)
                {
                    emos =
                        (from el in xml.Elements("VSSWRITER")
                         select new FsConfigFile()
                         {
                             Name = (string)el.Attribute("NAME") ?? string.Empty,
                             BackupDestination = (string)el.Element("BACKUPDESTination") ?? I18N.NlsLookupFmString("FmString.Local"),
                             CapacityInfoInterval = (string)el.Element("CAPACITYINFOINTerval") ?? string.Empty,
                             CapacityInfoLocation = (string)el.Element("CAPACITYINFOLOCation") ?? string.Empty,
                             LastPruneDate = (string)el.Element("LASTPRUNEDate") ?? string.Empty,
                             DateFormat = (string)el.Element("DATEformat") ?? GetMmcDateFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             Language = (string)el.Element("LANGuage") ?? GetMmcLanguage(),
                             LocalDsmAgentNode = (string)el.Element("LOCALDSMAgentnode") ?? GetLocalAgentNodeFs(),
                             LogFile = (string)el.Element("LOGFile") ?? GetLogFileFs(),
                             LogPrune = (string)el.Element("LOGPrune") ?? GetLogPruneFs(),
                             NumberFormat = (string)el.Element("NUMBERformat") ?? GetMmcNumberFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             PostSnapshotCmd = (string)el.Element("POSTSNapshotcmd") ?? string.Empty,
                             PreSnapshotCmd = (string)el.Element("PRESNapshotcmd") ?? string.Empty,
                             RemoteDsmAgentNode = (string)el.Element("REMOTEDSMAgentnode") ?? string.Empty,
                             TimeFormat = (string)el.Element("TIMEformat") ?? GetMmcTimeFormat(I18N.GetThreeLetterWindowsLanguageNameForUI()),
                             JITEnabled = (string)el.Element("IMPORTVSSSNAPSHOTSONLYWhenneeded") ?? I18N.NlsLookupFmString("FmString.Yes"),
                             VssPolicyList = GetVssPolicy(el),
                         }).ToList<FsConfigFile>();

                    if (emos != null)
                    {
                        foreach (FsConfigFile emo in emos)
                        {
                            // Matching is exact and case-sensitive, as in Load; with no match the
                            // result stays null.
                            if (emo.Name.Equals("IBM Taltavel Storage File System Writer"))
                            {
                                configFile = emo;
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return configFile;
        }

        /// <summary>
        /// Clears the text of one setting element, named by config, under the first VSSWRITER and
        /// rewrites the file. Other elements keep their content.
        /// </summary>
        public bool ResetConfig(string filename, string config)
        {
            bool r = false;
            try
            {
                XElement xml;
                using (XmlReader reader = XmlReader.Create(filename, CreateReaderSettings()))
                {
                    xml = XElement.Load(reader);
                }
                if (xml != null)
                {
                    // config must match the element name exactly, for example "LOGFile". If the
                    // element or VSSWRITER is absent, Element returns null and the exception path
                    // returns false.
                    xml.Element("VSSWRITER").Element(config).Value = string.Empty;
                    xml.Save(filename);
                    r = true;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return r;
        }

        #region "PRIVATE METHODS"
        /// <summary>
        /// Shared by every reader in this class: whitespace nodes are dropped, any DTD is skipped,
        /// and with no resolver no external entity or schema is fetched.
        /// </summary>
        private static XmlReaderSettings CreateReaderSettings()
        {
            return new XmlReaderSettings()
            {
                IgnoreWhitespace = true,
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null
            };
        }

        /// <summary>
        /// Returns the POLICY entries as bindings with all values upper-cased, or null when there
        /// are none. Save turns null into an empty list.
        /// </summary>
        private List<ITsmFcmVssBindingInfo> GetVssPolicy(XElement el)
        {
            List<ITsmFcmVssBindingInfo> r = null;
            List<TsmFcmVssBindingInfo> emos = null;
            try
            {
                // The presence check looks at every VSSPOLICY child, but the list below is built
                // from the first VSSPOLICY only.
                XElement tmpXmlPolicy = el.Elements("VSSPOLICY").Descendants("POLICY").FirstOrDefault();
                int xCount = el.Elements("VSSPOLICY").Count();
                int pCount = el.Elements("VSSPOLICY").Descendants("POLICY").Count();
                if (tmpXmlPolicy != null)
                {
                    // Descendants picks up POLICY elements at any depth under that VSSPOLICY, in
                    // document order.
                    emos = (from t in el.Element("VSSPOLICY").Descendants("POLICY")
                            select new TsmFcmVssBindingInfo()
                            {
                                // Each missing attribute becomes an empty string before
                                // upper-casing, so a POLICY with no attributes gives five empty
                                // fields rather than failing.
                                Server = ((string)t.Attribute("SERVER") ?? string.Empty).ToUpper(),
                                Component = ((string)t.Attribute("COMPONENT") ?? string.Empty).ToUpper(),
                                BackupType = ((string)t.Attribute("BACKUPTYPE") ?? string.Empty).ToUpper(),
                                BackupDestination = ((string)t.Attribute("BACKUPDESTINATION") ?? string.Empty).ToUpper(),
                                Policy = ((string)t.Attribute("MGMTCLASS") ?? string.Empty).ToUpper()
                            }).ToList();

                    // Copied into a list typed by the interface so it can be assigned to
                    // VssPolicyList.
                    r = new List<ITsmFcmVssBindingInfo>(emos);
                }
            }
            catch (Exception e)
            {
                // On error the method returns null, or the list if it was already built.
                Tm.TraceException(Tm.TraceFm, e);
            }
            return r;
        }

        /// <summary>
        /// Accepts TSM, Local or Both in any case and returns them unchanged, so "tsm" stays "tsm".
        /// Anything else, including null or an empty string, returns "Local".
        /// </summary>
        private string GetValidBackupDestination(string backupDestination)
        {
            if (String.Compare(backupDestination, "TSM", ignoreCase: true) != 0 &&
                String.Compare(backupDestination, "Local", ignoreCase: true) != 0 &&
                String.Compare(backupDestination, "Both", ignoreCase: true) != 0)
            {
                backupDestination = "Local";
            }
            return backupDestination;
        }
        private string GetLogFileFs()
        {
            return "fcm.log";
        }
        private string GetLogPruneFs()
        {
            return "60";
        }
        /// <summary>
        /// A new CustomConfiguration is created on each call, so the node name reflects the
        /// settings as they are at call time.
        /// </summary>
        private string GetLocalAgentNodeFs()
        {
            CustomConfiguration customConfiguration = new CustomConfiguration();
            string localAgentNodeFs = customConfiguration.Settings.ClientNodeName;
            return localAgentNodeFs;
        }
        /// <summary>
        /// Returns the three-letter UI language code itself, which Create and Load store as the
        /// Language setting.
        /// </summary>
        private string GetMmcLanguage()
        {
            string mmcLanguage = I18N.GetThreeLetterWindowsLanguageNameForUI();

            return mmcLanguage;
        }
        /// <summary>
        /// Every listed language and the default give "1", so the result does not depend on
        /// language.
        /// </summary>
        private string GetMmcNumberFormat(string language)
        {
            string mmcNumberFormat = null;
            switch (language)
            {
                case "cht":
                    mmcNumberFormat = "1";
                    break;
                case "deu":
                    mmcNumberFormat = "1";
                    break;
                case "enu":
                    mmcNumberFormat = "1";
                    break;
                case "esp":
                    mmcNumberFormat = "1";
                    break;
                case "fra":
                    mmcNumberFormat = "1";
                    break;
                case "ita":
                    mmcNumberFormat = "1";
                    break;
                case "kor":
                    mmcNumberFormat = "1";
                    break;
                case "chs":
                    mmcNumberFormat = "1";
                    break;
                case "jpn":
                    mmcNumberFormat = "1";
                    break;
                case "ptb":
                    mmcNumberFormat = "1";
                    break;
                default:
                    mmcNumberFormat = "1";
                    break;
            }
            return mmcNumberFormat;
        }
        /// <summary>
        /// As with number format, every branch returns "1".
        /// </summary>
        private string GetMmcTimeFormat(string language)
        {
            string mmcTimeFormat = null;
            switch (language)
            {
                case "cht":
                    mmcTimeFormat = "1";
                    break;
                case "deu":
                    mmcTimeFormat = "1";
                    break;
                case "enu":
                    mmcTimeFormat = "1";
                    break;
                case "esp":
                    mmcTimeFormat = "1";
                    break;
                case "fra":
                    mmcTimeFormat = "1";
                    break;
                case "ita":
                    mmcTimeFormat = "1";
                    break;
                case "kor":
                    mmcTimeFormat = "1";
                    break;
                case "chs":
                    mmcTimeFormat = "1";
                    break;
                case "jpn":
                    mmcTimeFormat = "1";
                    break;
                case "ptb":
                    mmcTimeFormat = "1";
                    break;
                default:
                    mmcTimeFormat = "1";
                    break;
            }

            return mmcTimeFormat;
        }
        /// <summary>
        /// Maps a three-letter UI language code to a date format code. For example, "deu" gives "4"
        /// and "ptb" gives "7", while codes not listed, including null, fall back to "1", the same
        /// as "enu".
        /// </summary>
        private string GetMmcDateFormat(string language)
        {
            string mmcDateFormat = null;
            switch (language)
            {
                case "cht":
                    mmcDateFormat = "3";
                    break;
                case "deu":
                    mmcDateFormat = "4";
                    break;
                case "enu":
                    mmcDateFormat = "1";
                    break;
                case "esp":
                    mmcDateFormat = "2";
                    break;
                case "fra":
                    mmcDateFormat = "2";
                    break;
                case "ita":
                    mmcDateFormat = "2";
                    break;
                case "kor":
                    mmcDateFormat = "3";
                    break;
                case "chs":
                    mmcDateFormat = "3";
                    break;
                case "jpn":
                    mmcDateFormat = "3";
                    break;
                case "ptb":
                    mmcDateFormat = "7";
                    break;
                default:
                    mmcDateFormat = "1";
                    break;
            }

            return mmcDateFormat;
        }
        #endregion
    }
}
