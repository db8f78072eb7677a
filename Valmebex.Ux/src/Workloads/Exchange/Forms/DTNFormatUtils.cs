/*
 * Resolves the display settings for a data-protection workload: its installed language packs, its
 * language, and its date, time and number formats. Each method switches on the workload type. The
 * file-system workload reads a loaded config object through FsConfigFileUtils, while Exchange and
 * SQL each read a named option from their own config file through DpCommon.GetOption. The three
 * format methods fall back to a language-based default from DpCommon when the config gives
 * nothing.
 */
namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    using Valmebex.Common;
    using Dp.Client;
    using System.Collections.Generic;

    public class DTNFormatUtils
    {
        /// <summary>
        /// Picks a fixed path string for each of the three known workload types and passes it to
        /// DpCommon.GetTsmLanguagePacksEx. Any other workload type returns an empty list without
        /// creating a DpCommon instance.
        /// </summary>
        public static List<DpCommon.LanguagePack> getInstalledLanguages(DpCommon.WorkloadType workloadType)
        {
            string path = string.Empty;
            switch (workloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    path = "software\\ibm\\flashcopymanager\\currentversion\\mmc";
                    break;

                case DpCommon.WorkloadType.Exchange:
                    path = "software\\ibm\\adsm\\currentversion\\tdpexchange";
                    break;

                case DpCommon.WorkloadType.SQL:
                    path = "software\\ibm\\adsm\\currentversion\\tdpsql";
                    break;

                default:
                    path = string.Empty;
                    break;
            }
            List<DpCommon.LanguagePack> tsmLanguagePacksEx;
            if (!string.IsNullOrEmpty(path))
            {
                DpCommon common = new DpCommon();
                tsmLanguagePacksEx = common.GetTsmLanguagePacksEx(path);
            }
            else
            {
                tsmLanguagePacksEx = new List<DpCommon.LanguagePack>();
            }
            return tsmLanguagePacksEx;
        }

        /// <summary>
        /// "ENU" is returned only for workload types outside the three cases. For those three, the
        /// value read from config replaces it as is, with no fallback when that value is empty.
        /// </summary>
        public static string getLanguage(DpCommon.WorkloadType workloadType)
        {
            string lang = "ENU";
            switch (workloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    {
                        FsConfigFileUtils utils = new FsConfigFileUtils();
                        lang = utils.Load(Files.DpFileSystemCfgFile).Language;
                        break;
                    }
                case DpCommon.WorkloadType.Exchange:
                    lang = DpCommon.GetOption(Files.DpExchangeCfgFile, "LANGuage");
                    break;

                case DpCommon.WorkloadType.SQL:
                    lang = DpCommon.GetOption(Files.DpSqlCfgFile, "LANGuage");
                    break;
            }
            return lang;
        }

        /// <summary>
        /// A non-empty config value wins. Otherwise, including for unlisted workload types,
        /// DpCommon.GetDefaultDateFormat(language) supplies the format, so language matters only on
        /// that fallback path.
        /// </summary>
        public static string getDateFormat(DpCommon.WorkloadType workloadType, string language)
        {
            string str = string.Empty;
            switch (workloadType)
            {
                // The file-system workload loads its whole config file on each call and takes just
                // one property from it.
                case DpCommon.WorkloadType.FileSystem:
                    {
                        FsConfigFileUtils utils = new FsConfigFileUtils();
                        str = utils.Load(Files.DpFileSystemCfgFile).DateFormat;
                        break;
                    }
                case DpCommon.WorkloadType.Exchange:
                    str = DpCommon.GetOption(Files.DpExchangeCfgFile, "DATEformat");
                    break;

                case DpCommon.WorkloadType.SQL:
                    str = DpCommon.GetOption(Files.DpSqlCfgFile, "DATEformat");
                    break;
            }
            if (string.IsNullOrEmpty(str))
            {
                str = DpCommon.GetDefaultDateFormat(language);
            }
            return str;
        }

        /// <summary>
        /// Follows the same lookup-then-default pattern as getDateFormat, using the TIMEformat
        /// option and DpCommon.GetDefaultTimeFormat.
        /// </summary>
        public static string getTimeFormat(DpCommon.WorkloadType workloadType, string language)
        {
            string str = string.Empty;
            switch (workloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    {
                        FsConfigFileUtils utils = new FsConfigFileUtils();
                        str = utils.Load(Files.DpFileSystemCfgFile).TimeFormat;
                        break;
                    }
                case DpCommon.WorkloadType.Exchange:
                    str = DpCommon.GetOption(Files.DpExchangeCfgFile, "TIMEformat");
                    break;

                case DpCommon.WorkloadType.SQL:
                    str = DpCommon.GetOption(Files.DpSqlCfgFile, "TIMEformat");
                    break;
            }
            if (string.IsNullOrEmpty(str))
            {
                str = DpCommon.GetDefaultTimeFormat(language);
            }
            return str;
        }

        /// <summary>
        /// Follows the same pattern for the NUMBERformat option; a null or empty value falls back
        /// to DpCommon.GetDefaultNumberFormat(language).
        /// </summary>
        public static string getNumberFormat(DpCommon.WorkloadType workloadType, string language)
        {
            string str = string.Empty;
            switch (workloadType)
            {
                case DpCommon.WorkloadType.FileSystem:
                    {
                        FsConfigFileUtils utils = new FsConfigFileUtils();
                        str = utils.Load(Files.DpFileSystemCfgFile).NumberFormat;
                        break;
                    }
                case DpCommon.WorkloadType.Exchange:
                    str = DpCommon.GetOption(Files.DpExchangeCfgFile, "NUMBERformat");
                    break;

                case DpCommon.WorkloadType.SQL:
                    str = DpCommon.GetOption(Files.DpSqlCfgFile, "NUMBERformat");
                    break;
            }
            if (string.IsNullOrEmpty(str))
            {
                str = DpCommon.GetDefaultNumberFormat(language);
            }
            return str;
        }
    }
}
