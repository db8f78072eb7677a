/*
 * Builds the SQL settings list by looking up each key in a configuration file and filling in a
 * default for any key with no value. It then corrects the backup destination and backup method
 * according to the state of an OemLayer. Two local arrays, one of keys and one of defaults, are
 * matched by index. The corrections rely on destination and method being the first two items.
 */
namespace Dp.Client
{
    using Capability.Contracts.Sql;
    using Capability.Implementations.Sql;
    using Valmebex.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class SqlConfigFileUtils
    {
        /// <summary>
        /// Builds one item per known setting, in key order. A missing or empty value gets its
        /// default. If the file does not exist every setting gets its default.
        /// </summary>
        public List<ISqlCfgItem> Load(string filename)
        {
            // Each key's default sits at the same index in CFGVALUES, so adding, removing or
            // moving a key means changing both arrays in step. Otherwise defaults go to the wrong
            // settings or the indexing fails. The result follows this array order, which is not
            // alphabetical: LOGPRUNEDATE comes before LOGFILE.
            string[] CFGKEYS=
                    {
                        SqlSettingConstants.BACKUPDESTINATION,
                        SqlSettingConstants.BACKUPMETHOD,
                        SqlSettingConstants.BUFFERS,
                        SqlSettingConstants.BUFFERSIZE,
                        SqlSettingConstants.CAPACITYINFOINTERVAL,
                        SqlSettingConstants.CAPACITYINFOLOCATION,
                        SqlSettingConstants.DATEFORMAT,
                        SqlSettingConstants.DIFFESTIMATE,
                        SqlSettingConstants.FROMSERVER,
                        SqlSettingConstants.LANGUAGE,
                        SqlSettingConstants.LOCALDSMAGENTNODE,
                        SqlSettingConstants.LOGPRUNEDATE,
                        SqlSettingConstants.LOGFILE,
                        SqlSettingConstants.LOGPRUNE,
                        SqlSettingConstants.MOUNTWAITFORDATA,
                        SqlSettingConstants.NUMBERFORMAT,
                        SqlSettingConstants.REMOTEDSMAGENTNODE,
                        SqlSettingConstants.SQLAUTHENTICATION,
                        SqlSettingConstants.SQLBUFFERS,
                        SqlSettingConstants.SQLBUFFERSIZE,
                        SqlSettingConstants.SQLCOMPRESS,
                        SqlSettingConstants.SQLCHECKSUM,
                        SqlSettingConstants.SQLSERVER,
                        SqlSettingConstants.STRIPES,
                        "TIMEFORMAT",
                        "IMPORTVSSSNAPSHOTSONLYWhenneeded",
                        "ALWAYSONNode",
                        "USEALWAYSONnode",
						SqlSettingConstants.VEBACKUPNODENAME
                    };

            // Computed once and used for the language default as well as the date, number and time
            // format defaults.
            string IETF3Language = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI();

            // An empty default leaves the setting empty when the file gives no value, because the
            // fallback below only replaces null or empty lookups.
            string[] CFGVALUES =
                        {
                            "",//backup destination
                            "",//backup method
                            "3",//buffers
                            "1024",//buffersize
                            "",//capacity info interval
                            "",//capacityinfolocation
                            DpCommon.GetDefaultDateFormat(IETF3Language),
                            "20",//diffestimate
                            "",//fromserver
                            IETF3Language,
                            "",//localtsmnodename
                            "",//logpruneddate
                            "tdpsql.log",//logfile
                            "60",//logprune
                            "Yes",//mount waitfor data
                            DpCommon.GetDefaultNumberFormat(IETF3Language),
                            "",//remotetsmnodename
                            "INTegrated",//sqlauthentication
                            "0",//sqlbuffers
                            "1024",//sqlbuffersize
                            "No",//sqlCompress
                            "No",//sqlchecksum
                            System.Environment.MachineName,//sqlserver
                            "1",//stripes
                            DpCommon.GetDefaultTimeFormat(IETF3Language),
                            "Yes",//import vss snapshots only when needed
                            "",//always on node
                            "No",//use always on node
							""//ve backup node name							
                        };

            List<ISqlCfgItem> list = new List<ISqlCfgItem>();

            // Checked once so a missing file skips every GetOption call; the null value then
            // selects the default.
            bool fileExists = File.Exists(filename);
            for (int i = 0; i < CFGKEYS.Length; i++)
            {

                string val = fileExists ? DpCommon.GetOption(filename, CFGKEYS[i]) : null;

                // An empty value in the file counts as absent, so a key with a non-empty default
                // cannot be cleared through the file. For example, LOGFILE still gets
                // "tdpsql.log".
                if (string.IsNullOrEmpty(val))
                {
                    val = CFGVALUES[i];
                }

                list.Add(new SqlCfgItem()
                {
                    ConfigName = CFGKEYS[i],
                    ConfigValue = val
                });
            }


            // A fresh OemLayer is made for each Load, and both validators read its
            // IsConnectedToFcmServer and Visibility.
            OemLayer oemLayer = new OemLayer();

            //   is it OEM? If yes then the Destination can only be Local
            list[0].ConfigValue = GetValidBackupDestination(list[0].ConfigValue, oemLayer);

            //   is it OEM? If yes then the BackupMethod can only be VSS

            list[1].ConfigValue = GetValidBackupMethod(list[1].ConfigValue, oemLayer);

            return list;
        }

        /// <summary>
        /// The input is never null here, because the defaults at index 0 and 1 are "" literals.
        /// Matching is case-insensitive and keeps the caller's casing, so "local" is returned
        /// unchanged. An unrecognised value, including the empty default, becomes "Local" when
        /// connected to the FCM server and "TSM" otherwise.
        /// </summary>
        private string GetValidBackupDestination(string backupDestination, OemLayer oem)
        {
            if (!(backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase) ||
                backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase) ||
                backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase)))
            {
                if (oem.IsConnectedToFcmServer)
                    backupDestination = "Local";
                else
                    backupDestination = "TSM";
            }

            // Applied after the first check, so it overrides even a valid "Both" or "TSM". For
            // example, "TSM" with a non-TSM visibility and a connected server returns
            // SqlSettingConstants.LOCAL.
            if (oem.Visibility != OemLayerBase.OemVisibility.TSM && oem.IsConnectedToFcmServer)
            {
                backupDestination = SqlSettingConstants.LOCAL;
            }

            return backupDestination;
        }

        /// <summary>
        /// Any value other than Legacy or VSS, including the empty default, becomes "Legacy". The
        /// override below can then replace it: "" with TSM visibility stays "Legacy", but with a
        /// non-TSM visibility and a connected server it becomes SqlSettingConstants.VSS.
        /// </summary>
        private string GetValidBackupMethod(string backupMethod, OemLayer oem)
        {
            if (!(backupMethod.Equals("Legacy", StringComparison.CurrentCultureIgnoreCase) ||
                backupMethod.Equals("VSS", StringComparison.CurrentCultureIgnoreCase)))
            {
                backupMethod = "Legacy";
            }

            if (oem.Visibility != OemLayerBase.OemVisibility.TSM && oem.IsConnectedToFcmServer)
            {
                backupMethod = SqlSettingConstants.VSS;
            }

            return backupMethod;
        }
    }
}
