/*
 * Implements the SQL capability manager by building PowerShell command lines and handing each one,
 * together with a one-element array naming the cmdlet assembly, to a PoSh helper that returns a
 * typed list of results. Every caller-supplied argument passes through PsQuote or PsQuoteList.
 * These wrap the value as a single-quoted literal and double any embedded quote marks, so
 * PowerShell reads the value as text. Most operations come in two shapes: one takes plain
 * arguments, and one takes an ISqlContext, reads its inputs from the context and writes an RC and
 * a one-word message back to context.Status. Other members run no PowerShell at all and return
 * literal data, a constant, or the context's existing status. Apart from the TraceMMC property the
 * class keeps no state, and each method creates its own PoSh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Capability.Implementations.Sql;
using System.Diagnostics.Contracts;

namespace Capability.Manager.Sql
{
    public class CapabilityManagerSqlPosh : ICapabilityManagerSql
    {
        #region ICommonManagedCapacity Members
        /// <summary>
        /// Returns 0 unconditionally; nothing is interrupted or tracked by this method.
        /// </summary>
        public int Cancel()
        {
            return 0;
        }
        #endregion

        #region ICommonManager Members
        public Action<object> TraceMMC { get; set; }
        #endregion

        #region ICmdlet_Fcm_Sql_Common_EstimateNextCapacity Members

        /// <summary>
        /// Managed capacity is not reported for sql databases.
        /// </summary>
        /// <param name="context">Input context including database names, VSS settings, etc</param>
        /// <returns>Always null</returns>
        public ICommonManagedCapacity GetSqlManagedCapacity(ISqlContext context)
        {
            return null;
        }

        #endregion

        #region ICmdlet_Fcm_Sql_Common_QueryBackup Members

        /// <summary>
        /// Get SQL "database/filegroup" information from a given SQL instance
        /// </summary>
        /// <param name="slqInstance">sql instance</param>
        /// <param name="dbPattern">search pattern for query database names</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlBackupItem> GetSqlBackupItemInfo(string slqInstance, string dbPattern)
        {
            // A fresh helper is created per call, so no PowerShell session or result is shared
            // between methods.
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            // One-element array naming the cmdlet assembly; every PowerShell call in this class
            // passes this same name alongside its command text.
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // Instance and pattern are both positional. Example: instance SRV1 and pattern Sales*
            // give Get-FcmSqlDbInfo 'SRV1' 'Sales*'. Because PsQuote renders null or empty as
            // nothing, an empty pattern leaves only the instance argument on the line.
            String cmdlet = "Get-FcmSqlDbInfo " + PsQuote(slqInstance) + " " + PsQuote(dbPattern);

            // The helper's list is returned as is; this overload reports no status and leaves
            // success checks to the caller.
            List<ISqlBackupItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlBackupItem>(dll, cmdlet);
            return poshItemInfo;
        }

        /// <summary>
        /// Get SQL "database/filegroup" information from a given SQL instance using SqlContext object
        /// </summary>
        /// <param name="context">SqlContext object</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlBackupItem> GetSqlBackupItemInfo(ISqlContext context)
        {
            // Instance and pattern come from the context; apart from that, the command text
            // matches the two-argument overload.
            string slqInstance = context.SqlInstanceName;
            string dbPattern = context.searchPattern;
            // Status is replaced before running so that no RC or message from an earlier call on
            // the same context is left behind.
            context.Status = new SqlStatus();

            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Get-FcmSqlDbInfo " + PsQuote(slqInstance) + " " + PsQuote(dbPattern);

            List<ISqlBackupItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlBackupItem>(dll, cmdlet);
            // Success is judged only by whether any item came back. One or more items give RC 0
            // with Succeeded; an empty list gives RC -1 with Failed, so an instance with no
            // matching databases also yields -1.
            if (poshItemInfo.Count > 0)
            {
                context.Status.RC = 0;
                context.Status.Messages = new List<string>() { "Succeeded" };
            }
            else
            {
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed" };
            }
            return poshItemInfo;
        }

        /// <summary>
        /// Get SQL "filegroup" information from a given SQL instance
        /// </summary>
        /// <param name="slqInstance">sql instance</param>
        /// <param name="dbPattern">search pattern for query database names</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(string slqInstance, List<string> dbNames, string dbPattern)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // The instance is the first positional argument; the pattern, when present, follows as
            // the second one.
            String cmdlet = "Get-FcmSqlDbGroupFileInfo " + PsQuote(slqInstance);

            // A pattern that is null, empty or only whitespace is left off entirely rather than
            // sent as an empty argument.
            if (!string.IsNullOrEmpty(dbPattern) && !string.IsNullOrWhiteSpace(dbPattern))
            {
                cmdlet += " " + PsQuote(dbPattern);
            }

            // Database names become quoted literals joined by commas after -DbNames, which
            // PowerShell reads as one array argument. Example: instance SRV1, pattern *, names a
            // and b give Get-FcmSqlDbGroupFileInfo 'SRV1' '*' -DbNames 'a', 'b'. A null or empty
            // list leaves -DbNames out.
            if (dbNames != null && dbNames.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                string[] dbw = dbNames.ToArray();

                for (int i = 0; i < dbw.Length; i++)
                {
                    sb.Append(PsQuote(dbw[i]));
                    // A separator goes only between entries, so the last name is never followed by
                    // a comma.
                    if (i + 1 < dbw.Length)
                    {
                        sb.Append(", ");
                    }
                }

                cmdlet += " -DbNames " + sb.ToString();
            }

            List<ISqlBackupItemGroupFile> poshItemInfo = psCmdlet.GetPoshItems<ISqlBackupItemGroupFile>(dll, cmdlet);
            return poshItemInfo;
        }

        /// <summary>
        /// Get SQL "filegroup" information from a given SQL instance using SqlContext object
        /// </summary>
        /// <param name="context">SqlContext object</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(ISqlContext context)
        {
            // Instance, database names (from Components) and pattern are read from the context;
            // the command is then built exactly as in the three-argument overload.
            string slqInstance = context.SqlInstanceName;
            List<string> dbNames = context.Components;
            string dbPattern = context.searchPattern;
            context.Status = new SqlStatus();

            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Get-FcmSqlDbGroupFileInfo " + PsQuote(slqInstance);

            if (!string.IsNullOrEmpty(dbPattern) && !string.IsNullOrWhiteSpace(dbPattern))
            {
                cmdlet += " " + PsQuote(dbPattern);
            }

            if (dbNames != null && dbNames.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                string[] dbw = dbNames.ToArray();

                for (int i = 0; i < dbw.Length; i++)
                {
                    sb.Append(PsQuote(dbw[i]));
                    if (i + 1 < dbw.Length)
                    {
                        sb.Append(", ");
                    }
                }

                cmdlet += " -DbNames " + sb.ToString();
            }

            List<ISqlBackupItemGroupFile> poshItemInfo = psCmdlet.GetPoshItems<ISqlBackupItemGroupFile>(dll, cmdlet);
            // Same rule as the database query: any returned item means RC 0 and Succeeded, none
            // means RC -1 and Failed.
            if (poshItemInfo.Count > 0)
            {
                context.Status.RC = 0;
                context.Status.Messages = new List<string>() { "Succeeded" };
            }
            else
            {
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed" };
            }
            return poshItemInfo;
        }

        #endregion

        #region ICmdlet_Fcm_Sql_Common_EnterBackup Members

        /// <summary>
        /// Backup a list of database/skipobject.
        /// </summary>
        /// <param name="sqlInstance">The name of Sql server instance.</param>
        /// <param name="dbNames">The list of database names.</param>
        /// <param name="options">The backup options.</param>
        /// <returns></returns>
        public int BackupSqlDbItems(string sqlInstance, List<string> dbNames, ISqlBackupOptionsInfo options)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // The command starts with the quoted instance and then the -DbNames array.
            String cmdlet = "Enter-FcmSqlDbBackup " + PsQuote(sqlInstance);
            // dbNames must not be null, because PsQuoteList enumerates it. The trailing space
            // separates the array from the backup-type text that the switch appends directly after
            // it.
            cmdlet += " -DbNames " + PsQuoteList(dbNames, ", ") + " ";
            string method;
            // Each backup type appends its own constant and its own set of switches. A type not
            // listed in the switch adds nothing after -DbNames, and the command then runs with
            // only the instance and names.
            switch (options.BackupType)
            {
                case SqlSettingConstants.BackupType.FULL:

                    // Only FULL lets the caller pick the method: VSS maps to the VSS constant, and
                    // any other BackupMethod value maps to LEGACY.
                    method = options.BackupMethod == SqlSettingConstants.BackupMethod.VSS ? SqlSettingConstants.VSS : SqlSettingConstants.LEGACY;
                    cmdlet += SqlSettingConstants.FULL;
                    cmdlet += " -Backupmethod " + method;
                    // For FULL the destination comes from the options and is quoted; the
                    // DIFFERENTIAL and LOG cases instead always send the TSM constant unquoted.
                    cmdlet += " -BackupDestination " + PsQuote(options.BackupDestination);

                    if (method == SqlSettingConstants.LEGACY) // add stripes parm for Legacy Backups
                        cmdlet += " -Stripes " + PsQuote(options.Stripes);

                    break;

                // This case appends the DIFFFULL constant and always uses LEGACY to TSM, with
                // -DiffEstimate added on this command line.
                case SqlSettingConstants.BackupType.DIFFERENTIAL:
                    cmdlet += SqlSettingConstants.DIFFFULL;
                    cmdlet += " -Backupmethod " + SqlSettingConstants.LEGACY;
                    cmdlet += " -BackupDestination " + SqlSettingConstants.TSM;
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    cmdlet += " -DiffEstimate " + PsQuote(options.DiffEstimate);
                    break;

                case SqlSettingConstants.BackupType.LOG:
                    // Log backups also force LEGACY to TSM and then add the log estimate and the
                    // Truncate value, each quoted through PsQuote.
                    cmdlet += SqlSettingConstants.LOG;
                    cmdlet += " -Backupmethod " + SqlSettingConstants.LEGACY;
                    cmdlet += " -BackupDestination " + SqlSettingConstants.TSM;
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    cmdlet += " -LogEstimate " + PsQuote(options.LogEstimate);
                    cmdlet += " -Truncate " + PsQuote(options.Truncate);
                    break;

                case SqlSettingConstants.BackupType.GROUP:
                    // Group and file backups append the type constant followed by the quoted
                    // names, and they send no -Backupmethod or -BackupDestination. The list must
                    // not be null here, since PsQuoteList enumerates it.
                    cmdlet += SqlSettingConstants.GROUP + " " + PsQuoteList(options.GroupList, ", ");
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;
                case SqlSettingConstants.BackupType.FILE:
                    cmdlet += SqlSettingConstants.FILE + " " + PsQuoteList(options.FileList, ", ");
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;
                case SqlSettingConstants.BackupType.SET:
                    // SET adds -Group and -File only when the matching list has entries, so either
                    // or both can be absent; -Stripes is appended in every case.
                    cmdlet += SqlSettingConstants.SET;
                    if (options.GroupList != null && options.GroupList.Count > 0)
                    {
                        cmdlet += " -Group " + PsQuoteList(options.GroupList, ",");
                    }
                    if (options.FileList != null && options.FileList.Count > 0)
                    {
                        cmdlet += " -File " + PsQuoteList(options.FileList, ",");

                    }
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;

            }
            // Only the first returned integer is used as the result. A null or empty list from the
            // helper gives -1.
            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    return item;
                }
            }

            return -1;
        }

        /// <summary>
        /// Backup a list of database/skipobject using SqlContext object.
        /// </summary>
        /// <param name="context">SqlContext object</param>
        /// <returns></returns>
        public int BackupSqlDbItems(ISqlContext context)
        {
            // Builds the same command as the overload above, but reads the instance, database
            // names and options from the context and records the outcome in context.Status.
            string sqlInstance = context.SqlInstanceName;
            List<string> dbNames = context.Components;
            ISqlBackupOptionsInfo options = context.BackupOptionsInfo;
            context.Status = new SqlStatus();

            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Enter-FcmSqlDbBackup " + PsQuote(sqlInstance);
            cmdlet += " -DbNames " + PsQuoteList(dbNames, ", ") + " ";
            string method;
            switch (options.BackupType)
            {
                case SqlSettingConstants.BackupType.FULL:

                    method = options.BackupMethod == SqlSettingConstants.BackupMethod.VSS ? SqlSettingConstants.VSS : SqlSettingConstants.LEGACY;
                    cmdlet += SqlSettingConstants.FULL;
                    cmdlet += " -Backupmethod " + method;
                    cmdlet += " -BackupDestination " + PsQuote(options.BackupDestination);

                    if (method == SqlSettingConstants.LEGACY) // add stripes parm for Legacy Backups
                        cmdlet += " -Stripes " + PsQuote(options.Stripes);

                    break;

                case SqlSettingConstants.BackupType.DIFFERENTIAL:
                    cmdlet += SqlSettingConstants.DIFFFULL;
                    cmdlet += " -Backupmethod " + SqlSettingConstants.LEGACY;
                    cmdlet += " -BackupDestination " + SqlSettingConstants.TSM;
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    cmdlet += " -DiffEstimate " + PsQuote(options.DiffEstimate);
                    break;

                case SqlSettingConstants.BackupType.LOG:
                    cmdlet += SqlSettingConstants.LOG;
                    cmdlet += " -Backupmethod " + SqlSettingConstants.LEGACY;
                    cmdlet += " -BackupDestination " + SqlSettingConstants.TSM;
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    cmdlet += " -LogEstimate " + PsQuote(options.LogEstimate);
                    cmdlet += " -Truncate " + PsQuote(options.Truncate);
                    break;

                case SqlSettingConstants.BackupType.GROUP:
                    // Group and file names are joined here with a bare comma rather than ", ";
                    // PowerShell parses both forms as the same array.
                    cmdlet += SqlSettingConstants.GROUP + " " + PsQuoteList(options.GroupList, ",");
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;
                case SqlSettingConstants.BackupType.FILE:
                    cmdlet += SqlSettingConstants.FILE + " " + PsQuoteList(options.FileList, ",");
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;
                case SqlSettingConstants.BackupType.SET:
                    cmdlet += SqlSettingConstants.SET;
                    if (options.GroupList != null && options.GroupList.Count > 0)
                    {
                        cmdlet += " -Group " + PsQuoteList(options.GroupList, ",");
                    }
                    if (options.FileList != null && options.FileList.Count > 0)
                    {
                        cmdlet += " -File " + PsQuoteList(options.FileList, ",");

                    }
                    cmdlet += " -Stripes " + PsQuote(options.Stripes);
                    break;

            }
            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    // The first integer becomes RC, 0 maps to Succeeded and any other value to
                    // Failed, and the break stops after that first value.
                    context.Status.RC = item;
                    if (item == 0)
                    {
                        context.Status.Messages = new List<string>() { "Succeeded" };
                    }
                    else
                    {
                        context.Status.Messages = new List<string>() { "Failed" };
                    }
                    break;
                }
            }
            else
            {
                // Getting no integer back from the cmdlet is treated as failure and recorded as RC
                // -1.
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed" };
            }
            // Returning RC keeps the return value and context.Status in step.
            return context.Status.RC;
        }


        public int BackupSqlDbGroupFileSetItems(ISqlContext context)
        {
            // Records a success status with an empty message list and returns 0 without building
            // or running any command.
            context.Status = new SqlStatus();

            context.Status.RC = 0;

            context.Status.Messages = new List<string>();

            return 0;
        }


        #endregion

        #region ICmdlet_Fcm_Sql_Common_EnterRestore Members

        /// <summary>
        /// Restore a list of backedup database items.
        /// </summary>
        /// <param name="sqlInstance">The name of Sql server instance.</param>
        /// <param name="dbNames">The list of database names.</param>
        /// <param name="restoreItem">The restore item object.</param>
        /// <returns></returns>
        public int RestoreSqlDbItems(string sqlInstance, List<string> dbNames, ISqlRestoreItem restoreItem, CommonTaskStatus statusDelegate)
        {
            // Returns 0 without running a command; none of the arguments, including
            // statusDelegate, are read.
            return 0;
        }

        /// <summary>
        /// Restore a list of backedup database items using SqlContext object.
        /// </summary>
        /// <param name="context">SqlContext object.</param>
        /// <returns></returns>
        public int RestoreSqlDbItems(ISqlContext context)
        {
            // Returns 0 without running a command; the context is neither read nor updated.
            return 0;
        }

        #endregion
        #region ICmdlet_Fcm_Sql_Common_QueryRestore Members

        /// <summary>
        /// Get SQL restorable item information from a given SQL instance using SqlContext object.
        /// </summary>
        /// <param name="context">SqlContext object</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlRestoreItem> GetSqlRestoreItems(ISqlContext context)
        {
            // Passes null for the database list, so this form never sends -DbNames; bFileInfo
            // decides whether -FileInfo is added.
            return GetSqlRestoreItems(context.SqlInstanceName, null, context.bFileInfo);
        }

        /// <summary>
        /// Get SQL restorable item information from a given SQL instance.
        /// </summary>
        /// <param name="sqlInstance">The name of Sql server instance.</param>
        /// <param name="fromDatetime">inactivated</param>
        /// <param name="pitDateTime">inactivated</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlRestoreItem> GetSqlRestoreItems(string sqlInstance, List<string> databaseList, bool bShowFileInfo, DateTime fromDatetime, DateTime pitDateTime)
        {
            // fromDatetime and pitDateTime are not passed on, so the result is the same as from
            // the three-argument call.
            return GetSqlRestoreItems(sqlInstance, databaseList, bShowFileInfo);
        }


        /// <summary>
        /// Get SQL restorable item information from a given SQL instance.
        /// </summary>
        /// <param name="sqlInstance">The name of Sql server instance.</param>
        /// <returns>List of database information objects</returns>
        public List<ISqlRestoreItem> GetSqlRestoreItems(string sqlInstance, List<string> databaseList, bool bShowFileInfo)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            StringBuilder sb = new StringBuilder("Get-FcmSqlRestoreItems");
            // sqlInstance must not be null, because Equals is called on it. An empty name leaves
            // out -SqlInstance.
            if (!sqlInstance.Equals(string.Empty))
            {
                sb.Append(" -SqlInstance " + PsQuote(sqlInstance));
            }
            if (databaseList != null && databaseList.Count > 0)
            {
                sb.Append(" -DbNames ");
                // The counter starts at 1 and is compared before it is incremented, so a comma
                // follows every name but the last. With three names the checks are 1<3, 2<3 and
                // 3<3, giving 'a','b','c'.
                int i = 1;
                foreach (string s in databaseList)
                {
                    sb.Append(PsQuote(s));
                    if (i++ < databaseList.Count)
                    {
                        sb.Append(",");
                    }
                }
            }
            // -FileInfo is a bare switch with no value after it.
            if (bShowFileInfo)
            {
                sb.Append(" -FileInfo");
            }
            String cmdlet = sb.ToString();

            List<ISqlRestoreItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlRestoreItem>(dll, cmdlet);
            return poshItemInfo;
        }

        #endregion

        #region ICmdlet_Fcm_Sql_Common_QueryConfigurationFile Members

        /// <summary>
        /// Get all option settings in the sql configuration file
        /// </summary>
        /// <returns>List of ConfigurationItem</returns>
        public List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(string[] keys)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // Keys are appended positionally after the cmdlet name. An empty array leaves only the
            // name and its trailing space, and a null array throws inside PsQuoteList.
            String cmdlet = "Get-FcmSqlCfgInfo ";

            cmdlet += PsQuoteList(keys, ", ");
            List<ISqlCfgItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlCfgItem>(dll, cmdlet);
            return poshItemInfo;
        }

        /// <summary>
        /// Get INI info
        /// </summary>
        public List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(string cfgFileName, string[] keys)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Get-FcmSqlCfgInfo ";
            // -FileName comes before the keys only when a file name is given; otherwise the
            // command matches the keys-only overload.
            if (!string.IsNullOrEmpty(cfgFileName))
            {
                cmdlet += " -FileName " + PsQuote(cfgFileName) + " ";
            }
            
            cmdlet += PsQuoteList(keys, ", ");
            
            List<ISqlCfgItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlCfgItem>(dll, cmdlet);
            return poshItemInfo;
        }

        public List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(ISqlContext context)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Get-FcmSqlCfgInfo ";
            // Both ConfigFile and CfgOptionNameList are optional here; a null option list sends no
            // keys at all.
            if (!string.IsNullOrEmpty(context.ConfigFile))
            {
                cmdlet += " -FileName " + PsQuote(context.ConfigFile) + " ";
            }
            if (context.CfgOptionNameList != null)
            {
                cmdlet += PsQuoteList(context.CfgOptionNameList, ", ");
            }
            List<ISqlCfgItem> poshItemInfo = psCmdlet.GetPoshItems<ISqlCfgItem>(dll, cmdlet);
            // RC and message are written into context.Status as it stands, without creating a new
            // status object first.
            if (poshItemInfo.Count > 0)
            {
                context.Status.RC = 0;
                context.Status.Messages = new List<string>() { "Succeeded" };
            }
            else
            {
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed" };
            }
            return poshItemInfo;
        }

        #endregion

        #region ICmdlet_Fcm_Sql_Common_EnterConfigurationFile Members

        /// <summary>
        /// Modify one single option setting for ini file
        /// </summary>
        /// <param name="key">related key name in cfg ini</param>
        /// <param name="value">according key value</param>
        /// <returns>0 - Succeed, -1 - Failed</returns>
        public int SetSqlCfgDataToCfgFile(string key, string value)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // Key and value are each quoted, so a value containing spaces or quotes reaches the
            // cmdlet as one argument. Example: key K and value a b give Set-FcmSqlCfgInfo -KeyName
            // 'K' -KeyValue 'a b'.
            String cmdlet = "Set-FcmSqlCfgInfo -KeyName " + PsQuote(key) + " -KeyValue " + PsQuote(value);

            // The first integer from the cmdlet is returned; if none comes back the result is -1.
            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    return item;
                }
            }

            return -1;
        }

        /// <summary>
        /// Modify one single option setting within a given ini file - fullpath.inifilename
        /// </summary>
        /// <param name="cfgFileName">fullpath.inifilename</param>
        /// <param name="key">related key name in cfg ini</param>
        /// <param name="value">according key value</param>
        /// <returns>0 - Succeed, -1 - Failed</returns>
        public int SetSqlCfgDataToCfgFile(string cfgFileName, string key, string value)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Set-FcmSqlCfgInfo";
            // -FileName is added only for a non-empty file name; without it the command matches
            // the two-argument overload.
            if (!string.IsNullOrEmpty(cfgFileName))
            {
                cmdlet += " -FileName " + PsQuote(cfgFileName);
            }
            cmdlet += " -KeyName " + PsQuote(key) + " -KeyValue " + PsQuote(value);

            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    return item;
                }
            }

            return -1;
        }


        public int SetSqlCfgDataToCfgFile(ISqlContext context)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            String cmdlet = "Set-FcmSqlCfgInfo";
            if (!string.IsNullOrEmpty(context.ConfigFile))
            {
                cmdlet += " -FileName " + PsQuote(context.ConfigFile);
            }

            // Only the first entry of CfgOptionList is written. A null list means neither -KeyName
            // nor -KeyValue is sent.
            ISqlCfgItem cfgItem = null;
            if (context.CfgOptionList != null)
            {
                cfgItem = context.CfgOptionList[0];
            }


            if (cfgItem != null)
            {
                cmdlet += " -KeyName " + PsQuote(cfgItem.ConfigName) + " -KeyValue " + PsQuote(cfgItem.ConfigValue);
            }

            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            // The first integer becomes RC with Succeeded for 0 and Failed otherwise; no integer
            // at all gives RC -1.
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    context.Status.RC = item;
                    if (item == 0)
                    {
                        context.Status.Messages = new List<string>() { "Succeeded" };
                    }
                    else
                    {
                        context.Status.Messages = new List<string>() { "Failed" };
                    }
                    break;
                }
            }
            else
            {
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed" };
            }
            return context.Status.RC;
        }
        #endregion

        #region SqlTaskStatusDetails

        public List<ISqlTaskStatusDetailsProtect> GetSqlTaskStatusDetailsProtect(string taskId)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // The task id is the only argument and is positional. The lowercase cmdlet name still
            // resolves, because PowerShell command lookup is case-insensitive.
            String cmdlet = "get-FcmSqlTaskStatusDetailsProtect " + PsQuote(taskId);

            List<ISqlTaskStatusDetailsProtect> poshItemInfo = psCmdlet.GetPoshItems<ISqlTaskStatusDetailsProtect>(dll, cmdlet);
            return poshItemInfo;
        }

        public List<ISqlTaskStatusDetailsRecover> GetSqlTaskStatusDetailsRecover(string taskId)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // Same pattern as the protect query, but it returns recover details for the given task
            // id.
            String cmdlet = "get-FcmSqlTaskStatusDetailsRecover " + PsQuote(taskId);

            List<ISqlTaskStatusDetailsRecover> poshItemInfo = psCmdlet.GetPoshItems<ISqlTaskStatusDetailsRecover>(dll, cmdlet);
            return poshItemInfo;
        }
        #endregion

        #region GroupFile Query Restore Items
        public List<ISqlRestoreItemGroupFile> GetSqlRestoreItemGroupFileInfo(string sqlInstance, List<string> dbNames, string dbPattern)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // Unlike the backup group-file query, the instance is sent as a named -SqlInstance
            // argument and is left out when empty. sqlInstance must not be null, because Equals is
            // called on it.
            String cmdlet = "Get-FcmSqlRestoreItemGroupFileInfo";

            if (!sqlInstance.Equals(string.Empty))
            {
                cmdlet += " -SqlInstance " + PsQuote(sqlInstance);
            }

            // The pattern follows as a positional argument, and only when it has non-whitespace
            // text.
            if (!string.IsNullOrEmpty(dbPattern) && !string.IsNullOrWhiteSpace(dbPattern))
            {
                cmdlet += " " + PsQuote(dbPattern);
            }

            // Builds the same comma-joined -DbNames array as GetSqlBackupItemGroupFileInfo.
            if (dbNames != null && dbNames.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                string[] dbw = dbNames.ToArray();

                for (int i = 0; i < dbw.Length; i++)
                {
                    sb.Append(PsQuote(dbw[i]));
                    if (i + 1 < dbw.Length)
                    {
                        sb.Append(", ");
                    }
                }

                cmdlet += " -DbNames " + sb.ToString();
            }

            List<ISqlRestoreItemGroupFile> poshItemInfo = psCmdlet.GetPoshItems<ISqlRestoreItemGroupFile>(dll, cmdlet);
            return poshItemInfo;
        }
        #endregion

        #region ICmdlet_Fcm_Sql_Common_InactivateSqlBackups Members

        /// <summary>
        /// Remove selected objects
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <param name="dbNames"></param>
        /// <param name="type"></param>
        /// <param name="logicNameList"></param>
        /// <param name="objectNameList"></param>
        /// <returns></returns>
        public int InactivateSqlBackups(string sqlInstance, List<string> dbNames, string type, List<string> logicNameList, List<string> objectNameList)
        {
            fm.PowerShellSupport.PoSh psCmdlet = new fm.PowerShellSupport.PoSh();
            String[] dll = { "IBM.Taltavel.TSM.Cmdlets.Sql.dll" };
            // The space after the cmdlet name separates it from -SqlInstance. When the instance is
            // empty, the next piece starts with its own space, which only adds a blank.
            String cmdlet = "Enter-FcmSqlInactivate ";
            if (!sqlInstance.Equals(string.Empty))
            {
                cmdlet += "-SqlInstance " + PsQuote(sqlInstance);
            }
            // -Type is always sent. The three lists each appear only when they are non-null and
            // non-empty, joined with a bare comma.
            cmdlet += " -Type " + PsQuote(type);
            if (dbNames != null && dbNames.Count > 0)
            {
                cmdlet += " -DbNames " + PsQuoteList(dbNames, ",");
            }
            if (logicNameList != null && logicNameList.Count > 0)
            {
                cmdlet += " -LogicNameList " + PsQuoteList(logicNameList, ",");
            }
            if (objectNameList != null && objectNameList.Count > 0)
            {
                cmdlet += " -ObjectNameList " + PsQuoteList(objectNameList, ",");
            }
            // As in the other integer-returning calls, the result is the first returned integer,
            // or -1 when none comes back.
            List<int> poshItem = psCmdlet.GetPoshItems<int>(dll, cmdlet);
            if (poshItem != null && poshItem.Count > 0)
            {
                foreach (int item in poshItem)
                {
                    return item;
                }
            }

            return -1;
        }


        /// <summary>
        /// Inactivates backups.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public int InactivateSqlBackups(ISqlContext context)
        {
            // Returns -1 without building a command; the context is neither read nor updated.
            return -1;
        }


        #endregion

        #region ICmdlet_Fcm_Sql_Common_DeleteSqlBackups Members

        /// <summary>
        /// Deletes selected objects
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public int DeleteSqlBackups(ISqlContext context)
        {
            // Returns -1 without building a command; the context is neither read nor updated.
            return -1;
        }


        #endregion

        #region Tsm API/Server Connectivity Information

        /// <summary>
        /// Gets the FCM TSM connection information.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ITsmConnectionInfo GetFcmTsmConnectionInformation(ISqlContext context)
        {
            // The result is built only from literal values; the context is not read and nothing is
            // queried.
            ITsmConnectionInfo info;
            info = new Capability.Implementations.Common.TsmConnectionInfo()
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
            return info;
        }

        /// <summary>
        /// Set the TSM password for the node associated with this capability.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus SetTsmPswd(ISqlContext context)
        {
            // Returns the context's existing status object unchanged; this code runs no command.
            return context.Status;
        }

        /// <summary>
        /// Describe the status of a TSM backup task
        /// </summary>
        /// <returns></returns>
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            // Every figure and text here is a literal; nothing about a running task is read.
            ITsmTaskStatusDetailsBackup details;

            details = new Capability.Implementations.Common.TsmTaskStatusDetailsBackup()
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
        /// Describe the status of a TSM restore task
        /// </summary>
        /// <returns></returns>
        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            // Every figure and text here is a literal; nothing about a running task is read.
            ITsmTaskStatusDetailsRestore details;

            details = new Capability.Implementations.Common.TsmTaskStatusDetailsRestore()
            {
                TaskType = "Restore",
                TaskDescription = "Restore Database",
                TaskStatus = "Query for components...",
                TaskCurrentObject = "importantstuff.edb",
                TaskLastError = "Enable to overwrite file: c:\\dbs\\legalproof.edb",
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
        #endregion

        #region M6.3 TSM Additions
        /// <summary>
        /// Gets the FCM TSM policy information.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(ISqlContext context)
        {
            // Always returns the same two policy entries; the context is not read.
            List<ITsmFcmPolicyInfo> listPolicys = new List<ITsmFcmPolicyInfo>()
            {
                new Capability.Implementations.Common.TsmFcmPolicyInfo()
                    {
                        PolicyName = "summer2010",
                        PolicyVersions = "2",
                        PolicyDays = "30"
                    },
                new Capability.Implementations.Common.TsmFcmPolicyInfo()
                    {
                        PolicyName = "fall2010",
                        PolicyVersions = "3",
                        PolicyDays = "60"
                    }
            };
            return listPolicys;
        }

        #region Vss Binding

        /// <summary>
        /// Gets the list of TSM fcm vss binding databases.
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            // Always returns the same three database entries; no command runs.
            List<ITsmFcmVssBindingDB> listDB = new List<ITsmFcmVssBindingDB>()
            {
                new Capability.Implementations.Common.TsmFcmVssBindingDB()
                    {
                        Database = "database1"
                    },
                new Capability.Implementations.Common.TsmFcmVssBindingDB()
                    {
                        Database = "myDB"
                    },
                new Capability.Implementations.Common.TsmFcmVssBindingDB()
                    {
                        Database = "db2"
                    }
            };

            return listDB;
        }

        /// <summary>
        /// Gets the TSM FCM VSS binding policies.
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            // Always returns the same three policy names; no command runs.
            List<ITsmFcmVssBindingPolicy> listPolicy = new List<ITsmFcmVssBindingPolicy>()
            {
                new Capability.Implementations.Common.TsmFcmVssBindingPolicy()
                {
                    Policy = "testPolicy"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingPolicy()
                {
                    Policy = "summer2010"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingPolicy()
                {
                    Policy = "pol3"
                }
            };

            return listPolicy;
        }

        /// <summary>
        /// Gets the FCM TSM VSS binding backup type.
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            // Always returns the same three backup-type names; no command runs.
            List<ITsmFcmVssBindingBackupType> listBackupType = new List<ITsmFcmVssBindingBackupType>()
            {
                new Capability.Implementations.Common.TsmFcmVssBindingBackupType()
                {
                    BackupType = "Full"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingBackupType()
                {
                    BackupType = "Incremental"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingBackupType()
                {
                    BackupType = "Differential"
                }
            };

            return listBackupType;
        }

        /// <summary>
        /// Gets the FCM TSM VSS binding information.
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            // Always returns the same three entries; the first and third share server and
            // component and differ only in policy.
            List<ITsmFcmVssBindingInfo> listBuildingInfo = new List<ITsmFcmVssBindingInfo>() 
            { 
                new Capability.Implementations.Common.TsmFcmVssBindingInfo()
                {
                    Server = "ExcServer",
                    Component = "myDB",
                    BackupType = "Full",
                    Policy = "sumer2010"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingInfo()
                {
                    Server = "GAMOW",
                    Component = "myDB2",
                    BackupType = "Full",
                    Policy = "TestPol2"
                },
                new Capability.Implementations.Common.TsmFcmVssBindingInfo()
                {
                    Server = "ExcServer",
                    Component = "myDB",
                    BackupType = "Full",
                    Policy = "TestPol"
                }
            };

            return listBuildingInfo;
        }
        #endregion


        /// <summary>
        /// Add SQL policy info.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus AddFcmPolicyInfo(ISqlContext context)
        {
            // This method and the copy, remove and update methods below each return context.Status
            // unchanged without running a command.
            return context.Status;
        }

        /// <summary>
        /// Copy SQL policy info.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus CopyFcmPolicyInfo(ISqlContext context)
        {
            return context.Status;
        }

        /// <summary>
        /// Remove SQL policy info.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus RemoveFcmPolicyInfo(ISqlContext context)
        {
            return context.Status;
        }

        /// <summary>
        /// Update SQL policy info.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus UpdateFcmPolicyInfo(ISqlContext context)
        {
            return context.Status;
        }

        /// <summary>
        /// Prunes the log file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public int PruneLogFile(ISqlContext context)
        {
            // Returns 0 without reading the context or touching any file.
            return 0;
        }
        #endregion


        #region Mountable

        /// <summary>
        /// Mounts the SQL backup.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus MountSqlBackup(ISqlContext context)
        {
            // Mount and unmount both return the existing context.Status as is, without running a
            // command.
            return context.Status;
        }

        /// <summary>
        /// Dismounts the SQL backup.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ISqlStatus UnmountSqlBackup(ISqlContext context)
        {
            return context.Status;
        }

        #endregion

        /// <summary>
        /// Renders a value as a PowerShell single-quoted string literal.
        /// </summary>
        private static string PsQuote(object value)
        {
            // Convert.ToString turns null into an empty string and formats other types through
            // their own string form, so numeric and other option values can be quoted too.
            string text = Convert.ToString(value);
            // Null or empty input yields no text at all rather than '', so that argument
            // disappears from the command line instead of being passed as empty.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in text)
            {
                sb.Append(c);
                // PowerShell treats the ASCII apostrophe and these four typographic single quotes
                // as quote marks inside a single-quoted string, and a doubled one stands for one
                // literal character. Example: O'Brien becomes 'O''Brien'.
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    sb.Append(c);
                }
            }
            sb.Append('\'');
            return sb.ToString();
        }

        /// <summary>
        /// Renders a list of values as PowerShell single-quoted string literals.
        /// </summary>
        private static string PsQuoteList(IEnumerable<string> values, string separator)
        {
            // Each value is quoted on its own and the results are joined with the caller's
            // separator. values must not be null, because Select throws on a null source. Example:
            // a and b with ", " give 'a', 'b'.
            return string.Join(separator, values.Select(v => PsQuote(v)));
        }
    }
}
