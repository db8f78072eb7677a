/*
 * Locates and reads the application's XML settings files and writes one block of them back. Reads
 * are layered: the installation config beside the snap-in is parsed first, and then the per-user
 * user.config, if one is found, is parsed into the same object, so its values win setting by
 * setting. Each reader walks the setting elements under a named section of userSettings and maps
 * each name attribute to a property through a switch. The writer rebuilds the
 * Fm.Ux.Properties.Settings section from a settings object and saves it to the user.config path,
 * creating the folders first if needed. Parse and save failures are traced and swallowed rather
 * than thrown.
 */
namespace Valmebex.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;

    /// <summary>
    /// Holds no state of its own, so every call goes back to disk; a change saved by
    /// SetPropertiesSettingsXml is seen by the next Get call.
    /// </summary>
    public class AppSettingsXml
    {
        /// <summary>
        /// Returns the full path of the per-user user.config, or an empty string when none is found
        /// and createIfNotExisit is false. With createIfNotExisit true it always returns a path,
        /// even when no file exists yet, after making sure the folders leading to it exist. The
        /// file itself is never written here.
        /// </summary>
        public string GetUserConfigFilename(bool createIfNotExisit = false)
        {
            Tm.TraceEnter(Tm.TraceFm);

            string tempUserConfigFile = string.Empty;

            // The folder name is keyed on the file version of the snap-in, so a different installed
            // version looks in a different folder and does not see settings saved under the old
            // one. GetVersionInfo throws if the dll is missing, and nothing here catches that.
            string temp = Files.FmSnapinDll;
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(temp);
            string version = fvi.FileVersion;
            string userConfigDir = string.Format("_Fm.Ux,_Version={0}", version);

            // This is the per-user local application data root. Every folder this method searches
            // or creates lives under the subfolder added next.
            string userProfile = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            userProfile = Path.Combine(userProfile, "Microsoft_Corporation");

            Tm.TraceInformation(Tm.TraceFm, string.Format("Looking for user.config in {0}", userProfile));

            DirectoryInfo localSettingsDir = new DirectoryInfo(userProfile);
            // A missing root is treated as no matches rather than letting GetDirectories throw, so
            // a first run falls through to the not-found branch.
            DirectoryInfo[] dirs = localSettingsDir.Exists ? localSettingsDir.GetDirectories() : new DirectoryInfo[0];
            // The loop does not stop at the first hit. When several folders match, the user.config
            // from the last one enumerated is the one returned.
            foreach (DirectoryInfo dir in dirs)
            {
                // Contains is used rather than equality, so the folder name may carry extra text
                // after the key, such as the suffix the create branch below appends. A folder
                // created there is therefore found by the next lookup.
                if (dir.Name.Contains(userConfigDir))
                {
                    // The file may sit any number of levels down, and only the first match within
                    // that folder tree is kept.
                    FileInfo[] files = dir.GetFiles("user.config", SearchOption.AllDirectories);
                    if (files.Length > 0)
                    {
                        tempUserConfigFile = files[0].FullName;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(tempUserConfigFile))
            {
                Tm.TraceInformation(Tm.TraceFm, string.Format("user.config file was not found"));

                // create it because it does not exisit
                if (createIfNotExisit)
                {
                    // create the folder path
                    // check if the folder already exists
                    string[] additionalFolders = { string.Format("{0},__Path_rusomschqavk3w2upyovnjyl331z5qn3", userConfigDir), "6.1.7600.16385" };
                    // Builds two nested folders under the root, the key folder with its suffix and
                    // then the fixed inner folder, one level per pass. temppath ends up as the
                    // innermost folder.
                    string temppath = userProfile;
                    foreach (string subDir in additionalFolders)
                    {
                        string newPath = Path.Combine(temppath, subDir);
                        DirectoryInfo destDir = new DirectoryInfo(newPath);
                        // Existing folders are left alone, so a call after a partial earlier
                        // create makes only what is missing. DirectoryInfo.Create also creates the
                        // root if it is absent.
                        if (!destDir.Exists)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "creating [{0}]", newPath);
                            destDir.Create();
                        }

                        temppath = newPath;
                    }

                    // Only the path is formed here. SetPropertiesSettingsXml writes the file at
                    // this path after loading a template.
                    tempUserConfigFile = Path.Combine(temppath, "user.config");
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return tempUserConfigFile;
        }

        /// <summary>
        /// Path of the installation config in the snap-in folder. It is the base layer when
        /// reading, and the template when writing while no user.config exists yet.
        /// </summary>
        public string GetFmUxConfigFilename()
        {
            return Files.PathCombine(Folders.FmSnapinFolder, "Fm.Ux.dll.config");
        }

        /// <summary>
        /// Builds the Tsm settings in two layers: values from the installation config, then values
        /// from user.config laid over them. A setting present in both ends with the user value,
        /// while one present only in the installation config survives. For example, ServerName from
        /// the installation config and ServerPort from user.config both appear in the result.
        /// </summary>
        public TsmSettingsXml GetTsmSettings()
        {
            TsmSettingsXml tsmSettings = new TsmSettingsXml();

            // Get the values defined in the config.. typicall soley for installation purposes...
            string path = this.GetFmUxConfigFilename();
            tsmSettings = this.GetTsmSettings(path, tsmSettings);

            // Get the values defined at runtime.. as entered by the user..
            path = this.GetUserConfigFilename();
            if (!string.IsNullOrWhiteSpace(path))
            {
                tsmSettings = this.GetTsmSettings(path, tsmSettings);
            }

            return tsmSettings;
        }

        /// <summary>
        /// Parses the setting entries under userSettings/Fm.Ux.TsmSettings in the file at path and
        /// copies each recognised value onto tsmSettings, which is also returned. A null
        /// tsmSettings is replaced by a new object only after the file loads. There is no
        /// File.Exists check, so a missing file surfaces as an exception from Load; that exception
        /// is traced, and the object passed in comes back unchanged.
        /// </summary>
        public TsmSettingsXml GetTsmSettings(string path, TsmSettingsXml tsmSettings)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                Tm.TraceInformation(Tm.TraceFm, string.Format("Accessing user.config: {0}", path));
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // Load reads the whole file. A missing file or malformed XML throws here and
                    // is caught below.
                    XElement xelement = XElement.Load(path);
                    if (xelement != null)
                    {
                        // Descendants is used at both levels, so the section may sit at any depth
                        // below userSettings, and setting elements at any depth below the section
                        // are read.
                        IEnumerable<XElement> tsmSetttingElement = xelement.Elements("userSettings").Descendants("Fm.Ux.TsmSettings");
                        IEnumerable<XElement> settings = tsmSetttingElement.Descendants("setting");
                        string name = string.Empty;
                        tsmSettings = tsmSettings ?? new TsmSettingsXml();
                        // Settings apply in document order, so a name that appears twice ends with
                        // its later value. Names with no case below are ignored. A setting lacking
                        // a name attribute or a value child throws, which ends the loop, and
                        // values assigned before that point are kept.
                        foreach (XElement element in settings)
                        {
                            name = element.Attribute("name").Value;

                            switch (name)
                            {
                                case "ServerName":
                                    tsmSettings.ServerName = element.Element("value").Value;
                                    break;

                                case "ServerPort":
                                    tsmSettings.ServerPort = element.Element("value").Value;
                                    break;

                                case "Id":
                                    tsmSettings.Id = element.Element("value").Value;
                                    break;

                                case "Pa2":
                                    tsmSettings.Pa2 = element.Element("value").Value;
                                    break;

                                case "ServerAddress":
                                    tsmSettings.ServerAddress = element.Element("value").Value;
                                    break;

                            }
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                // Failures are traced, not rethrown, so the layered caller carries on with
                // whatever was gathered so far.
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return tsmSettings;
        }

        /// <summary>
        /// Applies the same two-layer read as GetTsmSettings to the Fm.Ux.Properties.Settings
        /// section: installation config first, then user.config over it, property by property.
        /// </summary>
        public PropertiesSettingsXml GetPropertiesSettings()
        {
            PropertiesSettingsXml propertiesSettings = new PropertiesSettingsXml();

            // Get the values defined in the config.. typicall soley for installation purposes...
            string path = this.GetFmUxConfigFilename();
            propertiesSettings = this.GetPropertiesSettings(path, propertiesSettings);

            // Get the values defined at runtime.. as entered by the user..
            path = this.GetUserConfigFilename();
            if (!string.IsNullOrWhiteSpace(path))
            {
                propertiesSettings = this.GetPropertiesSettings(path, propertiesSettings);
            }

            return propertiesSettings;
        }

        /// <summary>
        /// Reads the Fm.Ux.Properties.Settings section of the file at path onto propertiesSettings.
        /// A missing file is skipped quietly after the trace, leaving the object as it was passed
        /// in.
        /// </summary>
        private PropertiesSettingsXml GetPropertiesSettings(string path, PropertiesSettingsXml propertiesSettings)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The null substitution happens before the try, so even a failed load returns a
            // non-null object.
            propertiesSettings = propertiesSettings ?? new PropertiesSettingsXml();

            try
            {
                Tm.TraceInformation(Tm.TraceFm, string.Format("Accessing : {0}", path));

                if (File.Exists(path))
                {
                    XElement xelement = XElement.Load(path);
                    if (xelement != null)
                    {
                        // The search starts beneath userSettings only, so a section with the same
                        // name elsewhere in the file is not read.
                        IEnumerable<XElement> genericSetttingElement = xelement.Elements("userSettings").Descendants("Fm.Ux.Properties.Settings");
                        IEnumerable<XElement> settings = genericSetttingElement.Descendants("setting");
                        string name = string.Empty;

                        // As in the Tsm reader, entries apply in document order, and a repeated
                        // name ends with its later value.
                        foreach (XElement element in settings)
                        {
                            name = element.Attribute("name").Value;
                            if (element.Element("value").Value != null)
                            {
                                // Text settings are copied as they are. The Int32 and Boolean
                                // cases convert first and throw on text that does not parse; that
                                // ends the loop, and settings read earlier are kept.
                                switch (name)
                                {
                                    case "StatusDisplayPeriod":
                                        propertiesSettings.StatusDisplayPeriod = element.Element("value").Value;
                                        break;

                                    case "MaxDisplayMb":
                                        propertiesSettings.MaxDisplayMb = element.Element("value").Value;
                                        break;

                                    case "ReportingDisplayPeriod":
                                        propertiesSettings.ReportingDisplayPeriod = element.Element("value").Value;
                                        break;

                                    case "SqlImplementation":
                                        propertiesSettings.SqlImplementation = element.Element("value").Value;
                                        break;

                                    case "ExcImplemetation":
                                        propertiesSettings.ExcImplemetation = element.Element("value").Value;
                                        break;

                                    case "FsImplemetation":
                                        propertiesSettings.FsImplemetation = element.Element("value").Value;
                                        break;

                                    case "FsTraceFlags":
                                        propertiesSettings.FsTraceFlags = element.Element("value").Value;
                                        break;

                                    case "ExcTraceFlags":
                                        propertiesSettings.ExcTraceFlags = element.Element("value").Value;
                                        break;

                                    case "SqlTraceFlags":
                                        propertiesSettings.SqlTraceFlags = element.Element("value").Value;
                                        break;

                                    case "ExcTraceFlagsAPI":
                                        propertiesSettings.ExcTraceFlagsAPI = element.Element("value").Value;
                                        break;

                                    case "SqlTraceFlagsAPI":
                                        propertiesSettings.SqlTraceFlagsAPI = element.Element("value").Value;
                                        break;

                                    case "FsTraceFlagsAPI":
                                        propertiesSettings.FsTraceFlagsAPI = element.Element("value").Value;
                                        break;

                                    case "TraceFlagsAgent":
                                        propertiesSettings.TraceFlagsAgent = element.Element("value").Value;
                                        break;

                                    case "ExcRestoreState":
                                        propertiesSettings.ExcRestoreState = element.Element("value").Value;
                                        break;

                                    case "SqlBackupState":
                                        propertiesSettings.SqlBackupState = element.Element("value").Value;
                                        break;

                                    case "SqlRestoreState":
                                        propertiesSettings.SqlRestoreState = element.Element("value").Value;
                                        break;

                                    // Convert.ToInt32 uses the current culture. For example, a
                                    // value of 12 sets InitChartDisplayCount to 12, while 12.5 or
                                    // an empty value throws FormatException.
                                    case "InitChartDisplayCount":
                                        propertiesSettings.InitChartDisplayCount = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "TaskCompletionChartIndex":
                                        propertiesSettings.TaskCompletionChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "TypeOfActivityChartIndex":
                                        propertiesSettings.TypeOfActivityChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "ProtectChartIndex":
                                        propertiesSettings.ProtectChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "RecoverChartIndex":
                                        propertiesSettings.RecoverChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "IMRChartIndex":
                                        propertiesSettings.IMRChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "ManagedCapacityChartIndex":
                                        propertiesSettings.ManagedCapacityChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "CompressionChartIndex":
                                        propertiesSettings.CompressionChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    case "DeduplicationChartIndex":
                                        propertiesSettings.DeduplicationChartIndex = Convert.ToInt32(element.Element("value").Value);
                                        break;

                                    // From here the XML names drop the Is prefix of their
                                    // properties. The writer uses the same XML names, so a rename
                                    // on one side needs the matching change on the other.
                                    // Convert.ToBoolean accepts True or False in any letter case,
                                    // so the lowercase text written by BuildSettingXElement reads
                                    // back; 1 or 0 throws FormatException.
                                    case "FsDisplayRefreshOptions":
                                        propertiesSettings.IsFsDisplayRefreshOptions = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "FsDisableAutoRefresh":
                                        propertiesSettings.IsFsDisableAutoRefresh = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlDisplayRefreshOptions":
                                        propertiesSettings.IsSqlDisplayRefreshOptions = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlDisableAutoRefresh":
                                        propertiesSettings.IsSqlDisableAutoRefresh = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcDisplayRefreshOptions":
                                        propertiesSettings.IsExcDisplayRefreshOptions = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcDisableAutoRefresh":
                                        propertiesSettings.IsExcDisableAutoRefresh = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SelectVssDiagnostics":
                                        propertiesSettings.IsSelectVssDiagnostics = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "FsProtectDisplayActivity":
                                        propertiesSettings.IsFsProtectDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "FsRecoverDisplayActivity":
                                        propertiesSettings.IsFsRecoverDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "FsAutomateDisplayActivity":
                                        propertiesSettings.IsFsAutomateDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlProtectDisplayActivity":
                                        propertiesSettings.IsSqlProtectDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlRecoverDisplayActivity":
                                        propertiesSettings.IsSqlRecoverDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlAutomateDisplayActivity":
                                        propertiesSettings.IsSqlAutomateDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcProtectDisplayActivity":
                                        propertiesSettings.IsExcProtectDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcRecoverDisplayActivity":
                                        propertiesSettings.IsExcRecoverDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcAutomateDisplayActivity":
                                        propertiesSettings.IsExcAutomateDisplayActivity = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "FsTraceEnableDp":
                                        propertiesSettings.IsFsTraceEnableDp = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcTraceEnableDp":
                                        propertiesSettings.IsExcTraceEnableDp = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "SqlTraceEnableDp":
                                        propertiesSettings.IsSqlTraceEnableDp = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "TracingEnabled":
                                        propertiesSettings.IsTracingEnabled = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "TracingDetailed":
                                        propertiesSettings.IsTracingDetailed = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExcTempMailboxInUsed":
                                        propertiesSettings.IsExcTempMailboxInUsed = Convert.ToBoolean(element.Element("value").Value);
                                        break;

                                    case "ExchangeMRIsConfig":
                                        propertiesSettings.IsExchangeMRIsConfig = Convert.ToBoolean(element.Element("value").Value);
                                        break;
                                    // Unrecognised names are skipped without error.
                                    default:
                                        break;

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                // A bad value leaves the caller with the installation-config layer plus any user
                // values read before the failure.
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return propertiesSettings;
        }

        /// <summary>
        /// Writes settings into the Fm.Ux.Properties.Settings section of user.config and returns
        /// true only when the save completes. A null settings object or any exception gives false.
        /// When no user.config exists yet, the installation config is loaded as a template, so the
        /// new file inherits its userSettings content, the Tsm section included, with only the
        /// properties section replaced.
        /// </summary>
        public bool SetPropertiesSettingsXml(PropertiesSettingsXml settings)
        {
            bool returnValue = false;
            string userSettingsFileName  = string.Empty;
            string actualXmlFileName = string.Empty;

            try
            {
                if (settings != null)
                {
                    // Passing true creates the folder chain, so this call changes the disk even
                    // when the later load or save fails.
                    userSettingsFileName = this.GetUserConfigFilename(true);
                    if (File.Exists(userSettingsFileName) == true)
                    {
                        actualXmlFileName = userSettingsFileName;
                    }
                    else
                    {
                        // This is the fallback template. The save below still targets
                        // userSettingsFileName, so the installation config itself is not
                        // overwritten.
                        actualXmlFileName = this.GetFmUxConfigFilename();
                    }

                    XElement xdoc = XElement.Load(actualXmlFileName);
                    // When the template is the installation config, every top-level element except
                    // userSettings (compared case-insensitively) is removed. The user.config
                    // written from it then keeps only that part.
                    if (xdoc != null)
                    {
                        //
                        // we found the user.config - If we found the user.config .. then that is what
                        // we opened.. otherwise.. we opened the FmUx.config.
                        //
                        if (actualXmlFileName != userSettingsFileName)
                        {
                            //
                            // we only want to destroy other items within the user.config
                            //
                            xdoc.Elements().Where(elem => string.Compare("userSettings", elem.Name.LocalName, true) != 0).Remove();
                        }

                        // The section is rebuilt from scratch rather than edited, so any setting
                        // elements in the old section that this list does not name are dropped on
                        // save. Each entry's XML name must match the reader's switch case for its
                        // value to round-trip.
                        XElement newContent = new XElement(
                                                      "Fm.Ux.Properties.Settings",
                                                      this.BuildSettingXElement("StatusDisplayPeriod", settings.StatusDisplayPeriod),
                                                      this.BuildSettingXElement("MaxDisplayMb", settings.MaxDisplayMb),
                                                      this.BuildSettingXElement("ReportingDisplayPeriod", settings.ReportingDisplayPeriod),
                                                      this.BuildSettingXElement("SqlImplementation", settings.SqlImplementation),
                                                      this.BuildSettingXElement("ExcImplemetation", settings.ExcImplemetation),
                                                      this.BuildSettingXElement("FsImplemetation", settings.FsImplemetation),
                                                      this.BuildSettingXElement("FsTraceFlags", settings.FsTraceFlags),
                                                      this.BuildSettingXElement("ExcTraceFlags", settings.ExcTraceFlags),
                                                      this.BuildSettingXElement("SqlTraceFlags", settings.SqlTraceFlags),
                                                      this.BuildSettingXElement("ExcTraceFlagsAPI", settings.ExcTraceFlagsAPI),
                                                      this.BuildSettingXElement("SqlTraceFlagsAPI", settings.SqlTraceFlagsAPI),
                                                      this.BuildSettingXElement("FsTraceFlagsAPI", settings.FsTraceFlagsAPI),
                                                      this.BuildSettingXElement("TraceFlagsAgent", settings.TraceFlagsAgent),
                                                      this.BuildSettingXElement("ExcRestoreState", settings.ExcRestoreState),
                                                      this.BuildSettingXElement("SqlBackupState", settings.SqlBackupState),
                                                      this.BuildSettingXElement("SqlRestoreState", settings.SqlRestoreState),
                                                      this.BuildSettingXElement("InitChartDisplayCount", settings.InitChartDisplayCount),
                                                      this.BuildSettingXElement("TaskCompletionChartIndex", settings.TaskCompletionChartIndex),
                                                      this.BuildSettingXElement("TypeOfActivityChartIndex", settings.TypeOfActivityChartIndex),
                                                      this.BuildSettingXElement("ProtectChartIndex", settings.ProtectChartIndex),
                                                      this.BuildSettingXElement("RecoverChartIndex", settings.RecoverChartIndex),
                                                      this.BuildSettingXElement("IMRChartIndex", settings.IMRChartIndex),
                                                      this.BuildSettingXElement("ManagedCapacityChartIndex", settings.ManagedCapacityChartIndex),
                                                      this.BuildSettingXElement("CompressionChartIndex", settings.CompressionChartIndex),
                                                      this.BuildSettingXElement("DeduplicationChartIndex", settings.DeduplicationChartIndex),
                                                      this.BuildSettingXElement("FsDisplayRefreshOptions", settings.IsFsDisplayRefreshOptions),
                                                      this.BuildSettingXElement("FsDisableAutoRefresh", settings.IsFsDisableAutoRefresh),
                                                      this.BuildSettingXElement("SqlDisplayRefreshOptions", settings.IsSqlDisplayRefreshOptions),
                                                      this.BuildSettingXElement("SqlDisableAutoRefresh", settings.IsSqlDisableAutoRefresh),
                                                      this.BuildSettingXElement("ExcDisplayRefreshOptions", settings.IsExcDisplayRefreshOptions),
                                                      this.BuildSettingXElement("ExcDisableAutoRefresh", settings.IsExcDisableAutoRefresh),
                                                      this.BuildSettingXElement("SelectVssDiagnostics", settings.IsSelectVssDiagnostics),
                                                      this.BuildSettingXElement("FsProtectDisplayActivity", settings.IsFsProtectDisplayActivity),
                                                      this.BuildSettingXElement("FsRecoverDisplayActivity", settings.IsFsRecoverDisplayActivity),
                                                      this.BuildSettingXElement("FsAutomateDisplayActivity", settings.IsFsAutomateDisplayActivity),
                                                      this.BuildSettingXElement("SqlProtectDisplayActivity", settings.IsSqlProtectDisplayActivity),
                                                      this.BuildSettingXElement("SqlRecoverDisplayActivity", settings.IsSqlRecoverDisplayActivity),
                                                      this.BuildSettingXElement("SqlAutomateDisplayActivity", settings.IsSqlAutomateDisplayActivity),
                                                      this.BuildSettingXElement("ExcProtectDisplayActivity", settings.IsExcProtectDisplayActivity),
                                                      this.BuildSettingXElement("ExcRecoverDisplayActivity", settings.IsExcRecoverDisplayActivity),
                                                      this.BuildSettingXElement("ExcAutomateDisplayActivity", settings.IsExcAutomateDisplayActivity),
                                                      this.BuildSettingXElement("FsTraceEnableDp", settings.IsFsTraceEnableDp),
                                                      this.BuildSettingXElement("ExcTraceEnableDp", settings.IsExcTraceEnableDp),
                                                      this.BuildSettingXElement("SqlTraceEnableDp", settings.IsSqlTraceEnableDp),
                                                      this.BuildSettingXElement("TracingEnabled", settings.IsTracingEnabled),
                                                      this.BuildSettingXElement("TracingDetailed", settings.IsTracingDetailed),
                                                      this.BuildSettingXElement("ExcTempMailboxInUsed", settings.IsExcTempMailboxInUsed),
                                                      this.BuildSettingXElement("ExchangeMRIsConfig", settings.IsExchangeMRIsConfig));

                        // Throws NullReferenceException when the loaded file lacks userSettings or
                        // this section. The exception is caught below, the method returns false,
                        // and nothing is saved.
                        XElement currentValue = xdoc.Element("userSettings").Element("Fm.Ux.Properties.Settings");
                        currentValue.ReplaceWith(newContent);
                        
                        // Always saves to the user.config path, whichever file was loaded.
                        xdoc.Save(userSettingsFileName, SaveOptions.None);
                        returnValue = true;
                    }

                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one setting element in the shape the readers expect: a name attribute,
        /// serializeAs fixed to String, and a value child holding the value's text. LINQ to XML
        /// writes a bool as true or false and an int in invariant form; for example, 3 becomes
        /// &lt;value&gt;3&lt;/value&gt;. A null string leaves an empty value element, which reads
        /// back as an empty string.
        /// </summary>
        private XElement BuildSettingXElement(string name, object value)
        {
            XElement retValue = new XElement("setting",
                                  new XAttribute("name", name),
                                  new XAttribute("serializeAs", "String"),
                                  new XElement("value", value)
                                  );

            return retValue;
        }

    }
}
