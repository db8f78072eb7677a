/*
 * Answers every SQL capability query from data built inside the class: a fixed list of fifteen
 * databases, five files per database, fixed task-status and connection records, and a list of
 * virtual-machine backup items kept in an XML file. Database queries filter that list either by
 * exact names from context.Components or with the recursive wildcard matcher Match. Several
 * context-taking methods report through context.Status, replacing it with a new SqlStatus whose RC
 * is 0 for success and -1 for failure. Option values go through DpCommon.GetOption and SetOption
 * on a file chosen from context.ConfigFile. The static Save/Retrieve pair rewrites and reads a
 * name-delimiter-value text file in the application base directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Resources;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Xml;

namespace Capability.Manager.Sql
{
    /// <summary>
    /// This class demonstrates CIB implementation
    /// </summary>
    public class CapabilityManagerSql : ICapabilityManagerSql
    {
        /// <summary>
        /// Returns 0 and changes no state; every other method here returns as soon as its result is
        /// built.
        /// </summary>
        public int Cancel()
        {
            return 0;
        }

        public Action<object> TraceMMC { get; set; }

        /// <summary>
        /// Builds a new list of fifteen fixed entries on every call, so a caller that adds to,
        /// removes from or edits the result cannot affect later queries. The instance name does not
        /// change the result. Case matters to the callers' matching: FCM_db1 and FCM_db2 use a
        /// lower-case d while FCM_Db3 to FCM_Db6 use an upper-case D.
        /// </summary>
        private static List<ISqlBackupItem> AllDbList(string sqlInstance)
        {
            var items = new List<ISqlBackupItem>()
                            {
                            new SqlBackupItem { DbName = "master", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=100,Attributes="Master db"},
                            new SqlBackupItem { DbName = "model", SpaceUsedInMB="20", LogUsedInMB="10",Compatibility=100,Attributes="Model Db"},
                            new SqlBackupItem { DbName = "msdb", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=100,Attributes="Msdb data"},
                            new SqlBackupItem { DbName = "Content1", SpaceUsedInMB="40", LogUsedInMB="15",Compatibility=80,Attributes="Content 1"},
                            new SqlBackupItem { DbName = "Content2", SpaceUsedInMB="50", LogUsedInMB="20",Compatibility=80,Attributes="Content 2"},
                            new SqlBackupItem { DbName = "Wss_Db1", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=95,Attributes="Data db"},
                            new SqlBackupItem { DbName = "Wss_Db2", SpaceUsedInMB="20", LogUsedInMB="10",Compatibility=95,Attributes="Data Db"},
                            new SqlBackupItem { DbName = "IBM_Db1", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=95,Attributes="Data data"},
                            new SqlBackupItem { DbName = "IBM_Db2", SpaceUsedInMB="40", LogUsedInMB="15",Compatibility=80,Attributes="Data 1"},
                            new SqlBackupItem { DbName = "FCM_db1", SpaceUsedInMB="50", LogUsedInMB="20",Compatibility=80,Attributes="Data 2"},
                            new SqlBackupItem { DbName = "FCM_db2", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=95,Attributes="Data db"},
                            new SqlBackupItem { DbName = "FCM_Db3", SpaceUsedInMB="20", LogUsedInMB="10",Compatibility=95,Attributes="Data Db"},
                            new SqlBackupItem { DbName = "FCM_Db4", SpaceUsedInMB="30", LogUsedInMB="5",Compatibility=95,Attributes="Temp data"},
                            new SqlBackupItem { DbName = "FCM_Db5", SpaceUsedInMB="40", LogUsedInMB="15",Compatibility=80,Attributes="Data 5"},
                            new SqlBackupItem { DbName = "FCM_Db6", SpaceUsedInMB="50", LogUsedInMB="20",Compatibility=80,Attributes="Data 6"}
                            };
            return items;
        }
        
        /// <summary>
        /// Return the sql managed capacity
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ICommonManagedCapacity GetSqlManagedCapacity(ISqlContext context)
        {
            // stubbed implementation
            return null;
        }
        /// <summary>
        /// This method queires to obtain the DB information of SQL Server 2005/2008
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        public List<ISqlBackupItem> GetSqlBackupItemInfo(ISqlContext context)
        {
            // The instance name is only passed on to AllDbList, which returns the same list for
            // any instance.
            string sqlInstance = context.SqlInstanceName;
            string searchPattern = context.searchPattern;
            // A fresh status replaces whatever the caller left in context.Status, so an earlier
            // error code does not carry into this call's result.
            context.Status = new SqlStatus();
            List<ISqlBackupItem> items = AllDbList(sqlInstance);
            List<ISqlBackupItem> returnitems = new List<ISqlBackupItem>();
            // Keeps matching entries in list order. The pattern must not be null, because Match
            // reads its Length first. An empty pattern matches no entry, since every name is
            // non-empty. Example: "FCM_D*" keeps FCM_Db3 through FCM_Db6, four entries, and skips
            // FCM_db1 and FCM_db2 because 'D' and 'd' differ.
            foreach (var item in items)
            {
                if (Match(searchPattern, item.DbName))
                {
                    returnitems.Add(item);
                }
            }

            // RC 0 and an empty message list are set even when nothing matched, so an empty result
            // list is the only sign of no match.
            context.Status.RC = 0;
            context.Status.Messages = new List<string>();
            return returnitems;

        }

        /// <summary>
        /// This query obtains the files information corresponding to the each database
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        /// <returns></returns>
        public List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(ISqlContext context)
        {
            // As in GetSqlBackupItemInfo, the instance name does not change which databases are
            // seen.
            string sqlInstance = context.SqlInstanceName;
            string searchPattern = context.searchPattern;
            List<string> dbNames = context.Components;
            context.Status = new SqlStatus();
            List<ISqlBackupItem> items = AllDbList(sqlInstance);
            List<ISqlBackupItemGroupFile> groupfileitems = new List<ISqlBackupItemGroupFile>();

            // Stops a second file set from being added for the same requested name within one pass
            // over the database list. It is reset for each requested name, so a name repeated in
            // Components yields its file set once per repetition.
            bool processed = false;

            // Explicit names take priority: when Components has any entry, the search pattern is
            // ignored entirely. The pattern is used only when Components is null or empty. When
            // both are absent, the result is an empty list with RC 0.
            if (dbNames != null && dbNames.Count() > 0)
            {
                foreach (var dbname in dbNames)
                {
                    processed = false;

                    foreach (var item in items)
                    {
                        // Names are compared with ==, which is exact and case-sensitive. A
                        // requested name that is not in the list adds no rows and no message.
                        // Example: Components of "model", "MODEL", "model" yields ten rows, five
                        // for each "model" and none for "MODEL".
                        if (dbname == item.DbName && !processed)
                        {
                            // Each matched database gets five rows: a primary .mdf file with
                            // suffix A, three .ndf files with suffixes B, C and D, and a log .ldf
                            // file. Logical names append the suffix to the database name, so
                            // "msdb" gives msdbA, msdbB, msdbC, msdbD and msdb_log.
                            groupfileitems.Add(new SqlBackupItemGroupFile
                                {
                                    DbName = dbname,
                                    GroupName = "Primary",
                                    LogicalName = dbname + "A",
                                    PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname +"A.mdf",
                                    SpaceUsedInMB="80",
                                    FileAllowBackup = true
                                });
                            // SpaceUsedInMB is text, as in the database list. The five files of
                            // one database add up to 240 (80+30+80+30+20), whatever the database's
                            // own SpaceUsedInMB says.
                            groupfileitems.Add(new SqlBackupItemGroupFile
                            {
                                DbName = dbname,
                                GroupName = "Filegroup1",
                                LogicalName = dbname + "B",
                                PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "B.ndf",
                                SpaceUsedInMB = "30",
                                FileAllowBackup = true
                            });
                            groupfileitems.Add(new SqlBackupItemGroupFile
                            {
                                DbName = dbname,
                                GroupName = "FileGroup1",
                                LogicalName = dbname + "C",
                                PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "C.ndf",
                                SpaceUsedInMB = "80",
                                FileAllowBackup = true
                            });
                            groupfileitems.Add(new SqlBackupItemGroupFile
                            {
                                DbName = dbname,
                                GroupName = "FileGroup2",
                                LogicalName = dbname + "D",
                                PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "D.ndf",
                                SpaceUsedInMB = "30",
                                FileAllowBackup = true
                            });
                            // The log row is the only one with FileAllowBackup false. Its path is
                            // under the log folder instead of Data, and its group name marks it as
                            // outside every filegroup.
                            groupfileitems.Add(new SqlBackupItemGroupFile
                            {
                                DbName = dbname,
                                GroupName = "Not Applicable",
                                LogicalName = dbname + "_log",
                                PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\log\" + dbname + ".ldf",
                                SpaceUsedInMB = "20",
                                FileAllowBackup = false
                            });

                            // Set after the five rows are added, so the inner loop keeps scanning
                            // the remaining databases but adds nothing more for this name.
                            processed = true;
                        }

                    }
                }
            }
            else if(!String.IsNullOrEmpty(searchPattern))
            {
                // Pattern branch: the same Match rules as GetSqlBackupItemInfo apply. Rows follow
                // the order of the database list, five per matching database; for example "FCM_D*"
                // gives twenty rows.
                foreach (var item in items)
                {
                    string dbname = item.DbName;
                    if (Match(searchPattern, dbname))
                    {
                        // Builds the same five rows, with the same names, sizes and flags, as the
                        // Components branch, so callers get the same shape of data whichever way
                        // they select databases.
                        groupfileitems.Add(new SqlBackupItemGroupFile
                        {
                            DbName = dbname,
                            GroupName = "Primary",
                            LogicalName = dbname + "A",
                            PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "A.mdf",
                            SpaceUsedInMB = "80",
                            FileAllowBackup = true
                        });
                        groupfileitems.Add(new SqlBackupItemGroupFile
                        {
                            DbName = dbname,
                            GroupName = "Filegroup1",
                            LogicalName = dbname + "B",
                            PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "B.ndf",
                            SpaceUsedInMB = "30",
                            FileAllowBackup = true
                        });
                        groupfileitems.Add(new SqlBackupItemGroupFile
                        {
                            DbName = dbname,
                            GroupName = "FileGroup1",
                            LogicalName = dbname + "C",
                            PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "C.ndf",
                            SpaceUsedInMB = "80",
                            FileAllowBackup = true
                        });
                        groupfileitems.Add(new SqlBackupItemGroupFile
                        {
                            DbName = dbname,
                            GroupName = "FileGroup2",
                            LogicalName = dbname + "D",
                            PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\Data\" + dbname + "D.ndf",
                            SpaceUsedInMB = "30",
                            FileAllowBackup = true
                        });
                        // As in the Components branch, the log row alone is excluded from backup.
                        groupfileitems.Add(new SqlBackupItemGroupFile
                        {
                            DbName = dbname,
                            GroupName = "Not Applicable",
                            LogicalName = dbname + "_log",
                            PhysicalName = @"c:\program files\Microsoft SQL Server\MSSQL\MSSQL\log\" + dbname +".ldf",
                            SpaceUsedInMB = "20",
                            FileAllowBackup = false
                        });

                    }
                }
            }

            // Success is reported whichever branch ran, including when neither branch ran.
            context.Status.RC = 0;
            context.Status.Messages = new List<string>();
            return groupfileitems;

        }

        /// <summary>
        /// This method performs the actual backup of the items (database files) specified. 
        /// The BackupType can be full,incremental or differential indicating the type of backup to be done
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        public int BackupSqlDbItems(ISqlContext context)
        {
            // Replaces the status with RC 0 and no messages and returns 0 without reading anything
            // else from the context, so the return value and context.Status.RC agree.
            context.Status = new SqlStatus();
            context.Status.RC = 0;
            context.Status.Messages = new List<string>();
            return 0;

        }

        /// <summary>
        /// This method performs the actual backup of the items (database files) specified. 
        /// The BackupType can be full,incremental or differential indicating the type of backup to be done
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        public int BackupSqlDbGroupFileSetItems(ISqlContext context)
        {
            // Same behaviour as BackupSqlDbItems: a fresh RC 0 status and a return of 0 for any
            // context.
            context.Status = new SqlStatus();
            context.Status.RC = 0;
            context.Status.Messages = new List<string>();
            return 0;

        }

        /// <summary>
        /// This method restores the specified file (File backup only) or a particular backup (snap/stream backup)
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        public int RestoreSqlDbItems(ISqlContext context)
        {
            // Returns 0 and leaves context.Status as the caller set it, unlike the backup methods,
            // which replace it.
            return 0;
        }
   
        /// <summary>
        /// This method queries the restore items available to be restored.
        /// This call will be based on the input which is the reference point, to go back in time (if full is passed, 
        /// it will go back in time to the first full backup it sees). 
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        /// <returns>All the restore items available to be restored</returns>
        public List<ISqlRestoreItem> GetSqlRestoreItems(ISqlContext context)
        {
            // Returns null rather than an empty list, so callers must check for null before
            // iterating.
            return null;
        }
        
        /// <summary>
        /// Get the list of Config Data from configuration file
        /// </summary>
        /// <param name="configFileName"></param>
        /// <returns></returns>
        public List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(ISqlContext context)
        {
            // A non-empty ConfigFile is joined to Folders.DpSqlFolder, while null or empty selects
            // Files.DpSqlCfgFile. SetSqlCfgDataToCfgFile uses the same rule, so reads and writes
            // with the same ConfigFile value reach the same file.
            string configFileName = context.ConfigFile;
            List<string> configOptions = context.CfgOptionNameList;
            context.Status = new SqlStatus();
            string readFile = null;
            DpCommon cfgObj = new DpCommon();
            List<ISqlCfgItem> returnList = new List<ISqlCfgItem>();
            
            if (String.IsNullOrEmpty(configFileName))
            {
                readFile = Files.DpSqlCfgFile;
            }
            else
            {
                readFile = Files.PathCombine(Folders.DpSqlFolder, configFileName);
            }
            
            // Each requested option is read in order and added with its value, so the result has
            // one entry per requested name, duplicates included. If GetOption throws partway, the
            // catch sets RC -1 and the method still returns the entries read before the failure.
            try
            {
                // When CfgOptionNameList is null, no option is read, and RC and Messages stay as
                // the fresh SqlStatus constructor left them.
                if (configOptions != null)
                {
                    foreach (string option in configOptions)
                    {
                       
                        string retrieveData = DpCommon.GetOption(readFile, option, true);
                        returnList.Add(new SqlCfgItem { ConfigName = option, ConfigValue = retrieveData});
                    }
                    
                    // Success is recorded only after every GetOption call has returned without
                    // throwing.
                    context.Status.RC = 0;
                    context.Status.Messages = new List<string>();
                }

            }
            catch(Exception)
            {
                // The exception itself is dropped; only the fixed message reaches the caller.
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() {"Failed with exception"};
            }
            return returnList;
            
        }
        
        /// <summary>
        /// Set the Config Data from configuration file
        /// </summary>
        /// <param name="configFileName"></param>
        /// <returns></returns>
        public int SetSqlCfgDataToCfgFile(ISqlContext context)
        {
            string configFileName = context.ConfigFile;
            // Only the first entry of CfgOptionList is written, and any others are ignored. The
            // list must hold at least one entry: these reads run before the status is replaced and
            // before the try block, so an empty or null list throws to the caller with
            // context.Status untouched.
            string optionName = context.CfgOptionList[0].ConfigName;
            string optionValue = context.CfgOptionList[0].ConfigValue;
            context.Status = new SqlStatus();
            string writeFile = null;
            DpCommon cfgObj = new DpCommon();
            // Same file choice as GetSqlCfgDataFromCfgFile.
            if (String.IsNullOrEmpty(configFileName))
            {
                writeFile = Files.DpSqlCfgFile;
            }
            else
            {
                writeFile = Files.PathCombine(Folders.DpSqlFolder, configFileName);
            }

            try
            {
                DpCommon.ConfigResult result = DpCommon.SetOption(writeFile, optionName, optionValue, true);

                // Every ConfigResult other than Failed counts as success and gives RC 0.
                if (result != DpCommon.ConfigResult.Failed)
                {
                    context.Status.RC = 0;
                    context.Status.Messages = new List<string>();
                }
                else
                {
                    context.Status.RC = -1;
                    context.Status.Messages = new List<string>() {"Failed"};
                }
            }
            catch(Exception)
            {
                context.Status.RC = -1;
                context.Status.Messages = new List<string>() { "Failed with exception" };
            }
            // The return value is the RC stored in context.Status: 0 on success, -1 on a Failed
            // result or on an exception from SetOption.
            return context.Status.RC;
        }

        /// <summary>
        /// Save the Cfg data to the configuration file
        /// </summary>
        /// <param name="cfgData"></param>
        public static void SaveCfgDataToCfgFile(List<ISqlCfgItem> cfgData)
        {
            // The existing file must be read before the StreamWriter below is created, because
            // that constructor overwrites the file. Reversing the order would lose every setting
            // that is not in cfgData.
            List<ISqlCfgItem> fileData = RetrieveCfgDataFromCfgFile();          
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Path is built from the application base directory and
            // SqlSettingConstants.CONFIGFILENAME in the same way as in RetrieveCfgDataFromCfgFile,
            // so the two static methods act on the same file.
            string configFile = System.IO.Path.Combine(currentDirectory, SqlSettingConstants.CONFIGFILENAME);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(configFile);
            // Merges cfgData into the file's entries. A name already present gets its value
            // replaced in place and keeps its position, a new name is appended, and an item with a
            // null name is skipped. If cfgData repeats a name, the later value wins. Example: file
            // entries a with 1 and b with 2, merged with b with 5 and c with 7, are written as a
            // 1, b 5, c 7. The foreach casts each element to SqlCfgItem, so any other ISqlCfgItem
            // type throws InvalidCastException.
            foreach(SqlCfgItem item in cfgData)
            {
                if (item.ConfigName != null)
                {                   
                    bool isExisting = false;
                    foreach(SqlCfgItem exist in fileData)
                    {
                        if (exist.ConfigName == item.ConfigName)
                        {
                            exist.ConfigValue = item.ConfigValue;
                            isExisting = true;
                            break;
                        }
                    }
                    if (!isExisting)
                    {
                        fileData.Add(item);
                    }
                }
            }

            try
            {
                // Each entry becomes one line of name, delimiter and value, the layout that
                // RetrieveCfgDataFromCfgFile splits back apart.
                foreach (SqlCfgItem item in fileData)
                {
                    String line = item.ConfigName + SqlSettingConstants.DELIMITER + item.ConfigValue;
                    writer.WriteLine(line);
                }
            }
            catch (System.IO.IOException ex)
            {
                // An IOException while writing is swallowed and the method returns normally. The
                // finally block still flushes and closes the writer, so lines written before the
                // failure stay in the file.
                ex.ToString();
                return;
            }
            finally
            {
                // Runs for success, for the swallowed IOException and for any other exception, so
                // the file handle is released in each case.
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Retrieve the data from the configuration file
        /// </summary>
        /// <returns></returns>
        public static List<ISqlCfgItem> RetrieveCfgDataFromCfgFile()
        {
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string configFile = System.IO.Path.Combine(currentDirectory, SqlSettingConstants.CONFIGFILENAME);           
            List<string> fileData = new List<string>();
            List<ISqlCfgItem> returnList = new List<ISqlCfgItem>();     

            // A missing file yields an empty list rather than an error; SaveCfgDataToCfgFile then
            // writes only its own items.
            if (System.IO.File.Exists(configFile))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(configFile);       
                try
                {
                    string line = String.Empty;
                    // All lines are read before any is parsed, so an exception during reading
                    // leaves the result empty even if some lines were already read.
                    while ((line = reader.ReadLine()) != null)
                    {
                        fileData.Add(line);
                    }                   
                    foreach (string file in fileData)
                    {                       
                        // Each line is split on every delimiter character, and only the first two
                        // parts are kept. A value that itself contains the delimiter is cut short.
                        // A line without the delimiter is skipped and parsing continues.
                        string[] str = file.Split(SqlSettingConstants.DELIMITER.ToCharArray()); 
                        if (str.Length < 2)
                        {
                            continue;
                        }
                        // Names and values are kept exactly as split, with no trimming, so spaces
                        // around the delimiter become part of the name or value.
                        SqlCfgItem item = new SqlCfgItem();
                        item.ConfigName = str[0];
                        item.ConfigValue = str[1];
                        returnList.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is swallowed and the list built so far is returned; the
                    // finally block closes the reader either way.
                    ex.ToString();
                }
                finally
                {
                    reader.Close();
                }
            }

            return returnList;
           
        }
        
        #region IsPatternMatch
        /// <summary>
        /// Returns true if strWithWildCards contains any wildcards and DB names are existing
        /// </summary>
        /// <param name="strWithWildCards"></param>
        /// <param name="DBName"></param>
        /// <returns></returns>
        private static bool Match(string strWithWildCards, string dbName)
        {
            // Recursive matcher in which '*' is the only wildcard and every other character must
            // equal the name's character exactly, case included. Each step consumes one pattern
            // character, and an empty pattern matches only an empty name. Because an empty name
            // fails before the '*' checks, a '*' at the end of the pattern needs at least one
            // character: "FCM*" matches "FCM_db1" but not "FCM". A null argument throws, since
            // Length is read first.
            if (strWithWildCards.Length == 0)
                return dbName.Length == 0;
            else if (dbName.Length == 0)
                return false;
            else if (strWithWildCards[0] == '*' && strWithWildCards.Length == 1)
                return true;
            else if (strWithWildCards[0] == '*' && strWithWildCards.Length > 1)
            {
                // A '*' followed by more pattern tries the rest of the pattern against each suffix
                // of the name, starting with the whole name, so here '*' may match zero
                // characters: "A*B" matches "AB". Example: "*db1" against "FCM_db1" fails for
                // suffixes starting at 0 to 3 and succeeds at index 4 with "db1". Each extra '*'
                // multiplies the number of suffixes tried.
                for (int i = 0; i < dbName.Length; i++)
                {
                    if (Match(strWithWildCards.Substring(1), dbName.Substring(i)))
                    {
                        return true;
                    }
                }
            }
            //demands exact patttern
            else if (strWithWildCards[0] == dbName[0])
                return Match(strWithWildCards.Substring(1), dbName.Substring(1));
            // Reached when the first characters differ or when no suffix satisfied a '*'.
            return false;

        }
        #endregion

        /// <summary>
        /// Returns the status details for a Protect job
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<ISqlTaskStatusDetailsProtect> GetSqlTaskStatusDetailsProtect(string taskId)
        {

            List<ISqlTaskStatusDetailsProtect> returnisqldetailsprotect;


            // Both list variables refer to the same list object, so the Add made through one of
            // them fills the list returned through the other.
            List<ISqlTaskStatusDetailsProtect> taskstatusdetailsprotects =
                new List<ISqlTaskStatusDetailsProtect>();

            List<ISqlTaskStatusDetailsProtect> returntaskstatusdetailsprotects =
                taskstatusdetailsprotects;


            // The result is the same single entry for every taskId: a new object with fixed status
            // text, rates and counts. Its counts agree with each other, with 11 inspected, 10
            // successful and 1 failed.
            SqlTaskStatusDetailsProtect taskstatusdetailsprotect = new SqlTaskStatusDetailsProtect();
            taskstatusdetailsprotect.TaskType = "Backup";
            taskstatusdetailsprotect.TaskDescription = "Backup Database";
            taskstatusdetailsprotect.TaskStatus = "Preparing for snapshot...";
            taskstatusdetailsprotect.TaskCurrentObject = "f:\\dbs\\userprofilesdb.mdf";
            taskstatusdetailsprotect.TaskLastError = "None";
            taskstatusdetailsprotect.AggregateTransferRate = "395.23 MB/sec";
            taskstatusdetailsprotect.NetworkTransferRate = "400.23 MB/sec";
            taskstatusdetailsprotect.TotalDataReductionRatio = "39.93%";
            taskstatusdetailsprotect.ObjectsCompressedByRatio = "22.11%";
            taskstatusdetailsprotect.DeduplicationReductionRatio = "32.00%";
            taskstatusdetailsprotect.ElapsedProcessingTime = "00:00:00";
            taskstatusdetailsprotect.TotalBytesInspected = "601.05 MB";
            taskstatusdetailsprotect.TotalBytesTransferred = "240.01 MB";
            taskstatusdetailsprotect.TotalLFBytesTransferred = "0.00 MB";
            taskstatusdetailsprotect.TotalObjectsAssigned = 1;
            taskstatusdetailsprotect.TotalObjectsSuccessful = 10;
            taskstatusdetailsprotect.TotalObjectsDeduplicated = 2;
            taskstatusdetailsprotect.TotalObjectsCompressed = 10;
            taskstatusdetailsprotect.TotalObjectsExpired = 1;
            taskstatusdetailsprotect.TotalObjectsFailed = 1;
            taskstatusdetailsprotect.TotalObjectsInspected = 11;
            taskstatusdetailsprotect.TotalObjectsRebound = 1;
            taskstatusdetailsprotect.TotalObjectsUpdated = 1;
            taskstatusdetailsprotect.TotalObjectsEncrypted = 1;
            taskstatusdetailsprotect.TotalObjectsExcluded = 2;
            taskstatusdetailsprotect.TotalObjectsDeleted = 0;
            returntaskstatusdetailsprotects.Add(taskstatusdetailsprotect);

            // The returned list therefore holds exactly one element.
            returnisqldetailsprotect = taskstatusdetailsprotects;


            return returnisqldetailsprotect;
        }

        /// <summary>
        /// Returns the status details for a Restore job
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<ISqlTaskStatusDetailsRecover> GetSqlTaskStatusDetailsRecover(string taskId)
        {
            List<ISqlTaskStatusDetailsRecover> returnisqldetailsrecover;
            


            // As in the Protect method, both variables name one list, and the Add below fills the
            // returned list.
            List<ISqlTaskStatusDetailsRecover> taskstatusdetailsrecovers =
                new List<ISqlTaskStatusDetailsRecover>();

            List<ISqlTaskStatusDetailsRecover> returntaskstatusdetailsrecovers =
                taskstatusdetailsrecovers;

            // One fixed entry for any taskId. Instead of the Protect record's deduplication and
            // compression fields, it carries requested and skipped counts: 11 requested, 10
            // successful, 1 failed, 0 skipped.
            SqlTaskStatusDetailsRecover taskstatusdetailsrecover = new SqlTaskStatusDetailsRecover();

            taskstatusdetailsrecover.TaskType = "Restore";
            taskstatusdetailsrecover.TaskDescription = "Restore Database";
            taskstatusdetailsrecover.TaskStatus = "Restoring components...";
            taskstatusdetailsrecover.TaskCurrentObject = "userprofilesdb.mdf";
            taskstatusdetailsrecover.TaskLastError = "None";
            taskstatusdetailsrecover.AggregateTransferRate = "395.23 MB/sec";
            taskstatusdetailsrecover.NetworkTransferRate = "400.23 MB/sec";
            taskstatusdetailsrecover.ElapsedProcessingTime = "00:00:00";
            taskstatusdetailsrecover.TotalBytesInspected = "601.05 MB";
            taskstatusdetailsrecover.TotalBytesTransferred = "240.01 MB";
            taskstatusdetailsrecover.TotalLFBytesTransferred = "0.00 MB";
            taskstatusdetailsrecover.TotalObjectsExpired = 1;
            taskstatusdetailsrecover.TotalObjectsFailed = 1;
            taskstatusdetailsrecover.TotalObjectsInspected = 11;
            taskstatusdetailsrecover.TotalObjectsDeleted = 0;
            taskstatusdetailsrecover.TotalObjectsRequested = 11;
            taskstatusdetailsrecover.TotalObjectsSuccessful = 10;
            taskstatusdetailsrecover.TotalObjectsSkipped = 0;
            returntaskstatusdetailsrecovers.Add(taskstatusdetailsrecover);

            returnisqldetailsrecover = taskstatusdetailsrecovers;
              

            return returnisqldetailsrecover;
        }
        
        /// <summary>
        /// Inactivates the given backupids
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public int InactivateSqlBackups(ISqlContext context)
        {
            // Returns 0 without reading the context or setting its status.
            return 0;
        }

        /// <summary>
        /// Deletes the given backupids
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public int DeleteSqlBackups(ISqlContext context)
        {
            // Same as InactivateSqlBackups: returns 0 and leaves the context untouched.
            return 0;
        }

        /// <summary>
        /// Get TSM Fcm connection information
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ITsmConnectionInfo GetFcmTsmConnectionInformation(ISqlContext context)
        {
            // Returns a new connection object with fixed text values on each call, whatever the
            // context holds.
            ITsmConnectionInfo tsmconnectioninfo = new TsmConnectionInfo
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

            return tsmconnectioninfo;
        }
        
        /// <summary>
        /// Sets the given password for TSM
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus SetTsmPswd(ISqlContext context)
        {
            // Returns the caller's own status object unchanged, even when it is null; a null
            // context throws NullReferenceException.
            return context.Status;
        }

        /// <summary>
        /// Gets the status of Backup for TSM
        /// </summary>
        /// <returns></returns>
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            ITsmTaskStatusDetailsBackup tsmtaskstatusdetailsbackup;
            // Builds a new backup status record with fixed values on every call. The record shares
            // its rate and count values with the Protect record above but carries a non-empty last
            // error.
            TsmTaskStatusDetailsBackup taskstatusdetailsbackup = new TsmTaskStatusDetailsBackup
                                                                     {
                                                                         TaskType = "Backup",
                                                                         TaskDescription =
                                                                             "Backup Database",
                                                                         TaskStatus =
                                                                             "Performing integrity check",
                                                                         TaskCurrentObject =
                                                                             "c:\\dbs\\importantstuff.edb",
                                                                         TaskLastError =
                                                                             "Unable to access file: c:\\dbs\\legalproof.edb",
                                                                         AggregateTransferRate =
                                                                             "395.23 MB/sec",
                                                                         NetworkTransferRate =
                                                                             "400.23 MB/sec",
                                                                         TotalDataReductionRatio
                                                                             = "39.93%",
                                                                         ObjectsCompressedByRatio
                                                                             = "22.11%",
                                                                         DeduplicationReductionRatio
                                                                             = "32.00%",
                                                                         ElapsedProcessingTime
                                                                             = "00:00:00",
                                                                         TotalBytesInspected =
                                                                             "601.05 MB",
                                                                         TotalBytesTransferred =
                                                                             "240.01 MB",
                                                                         TotalLFBytesTransferred =
                                                                             "0.00 MB",
                                                                         TotalObjectsAssigned = 1,
                                                                         TotalObjectsSuccessful =
                                                                             10,
                                                                         TotalObjectsDeduplicated
                                                                             = 2,
                                                                         TotalObjectsCompressed =
                                                                             10,
                                                                         TotalObjectsExpired = 1,
                                                                         TotalObjectsFailed = 1,
                                                                         TotalObjectsInspected = 11,
                                                                         TotalObjectsRebound = 1,
                                                                         TotalObjectsUpdated = 1,
                                                                         TotalObjectsEncrypted = 1,
                                                                         TotalObjectsExcluded = 2,
                                                                         TotalObjectsDeleted = 0
                                                                     };
            tsmtaskstatusdetailsbackup = taskstatusdetailsbackup;

            return tsmtaskstatusdetailsbackup;

        }

        /// <summary>
        /// Gets the status of Restore for TSM
        /// </summary>
        /// <returns></returns>
        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
           // A new restore status record with fixed values on every call, matching the Recover
           // record's counts but with a different current object and last error.
           ITsmTaskStatusDetailsRestore tsmtaskstatusdetailsrestore;
           TsmTaskStatusDetailsRestore taskstatusdetailsrestore = new TsmTaskStatusDetailsRestore();

            taskstatusdetailsrestore.TaskType = "Restore";
            taskstatusdetailsrestore.TaskDescription = "Restore Database";
            taskstatusdetailsrestore.TaskStatus = "Query for components...";
            taskstatusdetailsrestore.TaskCurrentObject = "importantstuff.edb";
            taskstatusdetailsrestore.TaskLastError = "Enable to overwrite file: c:\\dbs\\legalproof.edb";
            taskstatusdetailsrestore.AggregateTransferRate = "395.23 MB/sec";
            taskstatusdetailsrestore.NetworkTransferRate = "400.23 MB/sec";
            taskstatusdetailsrestore.ElapsedProcessingTime = "00:00:00";
            taskstatusdetailsrestore.TotalBytesInspected = "601.05 MB";
            taskstatusdetailsrestore.TotalBytesTransferred = "240.01 MB";
            taskstatusdetailsrestore.TotalLFBytesTransferred = "0.00 MB";
            taskstatusdetailsrestore.TotalObjectsExpired = 1;
            taskstatusdetailsrestore.TotalObjectsFailed = 1;
            taskstatusdetailsrestore.TotalObjectsInspected = 11;
            taskstatusdetailsrestore.TotalObjectsDeleted = 0;
            taskstatusdetailsrestore.TotalObjectsRequested = 11;
            taskstatusdetailsrestore.TotalObjectsSuccessful = 10;
            taskstatusdetailsrestore.TotalObjectsSkipped = 0;
            tsmtaskstatusdetailsrestore = taskstatusdetailsrestore;

            return tsmtaskstatusdetailsrestore;

        }
        
        /// <summary>
        /// Returns the FCM policy information
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(ISqlContext context)
        {
            // Two fixed policy entries. Versions and days are strings, so callers must parse them
            // before comparing numerically.
            List<ITsmFcmPolicyInfo> policyinfo = new List<ITsmFcmPolicyInfo>();

            policyinfo.Add(new TsmFcmPolicyInfo
                               {
                                   PolicyName = "summer2010",
                                   PolicyVersions = "2",
                                   PolicyDays = "30"
                               });

            policyinfo.Add(new TsmFcmPolicyInfo
                               {
                                   PolicyName = "fall2010",
                                   PolicyVersions = "3",
                                   PolicyDays = "60"
                               });

            return policyinfo;

        }

        /// <summary>
        /// Obtain the VSS bound databases for TSM
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            // Three fixed database names, returned in a new list on every call.
            List<ITsmFcmVssBindingDB> dbinfo = new List<ITsmFcmVssBindingDB>();

            dbinfo.Add(new TsmFcmVssBindingDB
                           {
                               Database = "database1"
                           });

            dbinfo.Add(new TsmFcmVssBindingDB
                           {
                               Database = "myDB"
                           });

            dbinfo.Add(new TsmFcmVssBindingDB
                           {
                               Database = "db2"
                           });

            return dbinfo;

        }

        /// <summary>
        /// Obtain the VSS bound databases policies for TSM
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            // Three fixed policy names, returned in a new list on every call.
            List<ITsmFcmVssBindingPolicy> policyinfo = new List<ITsmFcmVssBindingPolicy>();

            policyinfo.Add(new TsmFcmVssBindingPolicy
                               {
                                   Policy = "testPolicy"
                               });

            policyinfo.Add(new TsmFcmVssBindingPolicy
                               {
                                   Policy = "summer2010"
                               });

            policyinfo.Add(new TsmFcmVssBindingPolicy
                               {
                                   Policy = "pol3"
                               });

            return policyinfo;
        }

        /// <summary>
        /// Obtain the VSS bound databases backuptype for TSM
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            // The three backup types in a fixed order: Full, Incremental, Differential.
            List<ITsmFcmVssBindingBackupType> typeinfo = new List<ITsmFcmVssBindingBackupType>();

            typeinfo.Add(new TsmFcmVssBindingBackupType
                             {
                                 BackupType = "Full"
                             });

            typeinfo.Add(new TsmFcmVssBindingBackupType
                             {
                                 BackupType = "Incremental"
                             });

            typeinfo.Add(new TsmFcmVssBindingBackupType
                             {
                                 BackupType = "Differential"
                             });

            return typeinfo;
        }

        /// <summary>
        /// Obtain the VSS binding for TSM
        /// </summary>
        /// <returns></returns>
        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {

            // Three fixed bindings. The first and third share Server and Component and differ only
            // in Policy, so server plus component does not identify one entry in this list.
            List<ITsmFcmVssBindingInfo> infos = new List<ITsmFcmVssBindingInfo>();

            infos.Add(new TsmFcmVssBindingInfo
                          {
                              Server = "ExcServer",
                              Component = "myDB",
                              BackupType = "Full",
                              Policy = "sumer2010"
                          });

            infos.Add(new TsmFcmVssBindingInfo
                          {
                              Server = "SERVERB.example",
                              Component = "myDB2",
                              BackupType = "Full",
                              Policy = "TestPol2"
                          });


            infos.Add(new TsmFcmVssBindingInfo
                          {
                              Server = "ExcServer",
                              Component = "myDB",
                              BackupType = "Full",
                              Policy = "TestPol"
                          });

            return infos;
        }

        /// <summary>
        /// Add a FCM policy information
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus AddFcmPolicyInfo(ISqlContext context)
        {
            // Returns context.Status as passed in and changes nothing. The other three policy-edit
            // methods below behave the same way, and each throws on a null context.
            return context.Status;
        }

        /// <summary>
        /// Copy a FCM policy information
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus CopyFcmPolicyInfo(ISqlContext context)
        {
            // As AddFcmPolicyInfo: the caller's status is returned unchanged.
            return context.Status;
        }

        /// <summary>
        /// Remove a FCM policy information
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus RemoveFcmPolicyInfo(ISqlContext context)
        {
            // As AddFcmPolicyInfo: the caller's status is returned unchanged.
            return context.Status;
        }

        /// <summary>
        /// Update a FCM policy information
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ISqlStatus UpdateFcmPolicyInfo(ISqlContext context)
        {
            // As AddFcmPolicyInfo: the caller's status is returned unchanged.
            return context.Status;
        }

        /// <summary>
        /// Prunes the log file
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public int PruneLogFile(ISqlContext context)
        {
            // Returns 0 without reading the context or setting its status.
            return 0;
        }
        
        /// <summary>
        /// This method mounts a specific sql backup item
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        /// <returns>A status object indicating the status of the operation</returns>
        public ISqlStatus MountSqlBackup(ISqlContext context)
        {

            // The status is built first and returned in every case, so a null context is accepted
            // and still yields RC 0. When the context is present, the same object is stored in
            // context.Status, so later edits through either reference are seen through both.
            SqlStatus status = new SqlStatus();
            status.RC = 0;
            status.Messages = new List<string>();

            try
            {
                if (context != null)
                {
                    context.Status = status;
                }
            }
            catch (Exception ex)
            {
                // Only the assignment to context.Status sits inside the try, so RC -1 arises only
                // if that setter throws; the exception message is then added to the otherwise
                // empty list.
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
            return status;
        }

        /// <summary>
        /// This method unmounts a specific sql backup item
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        /// <returns>A status object indicating the status of the operation</returns>
        public ISqlStatus UnmountSqlBackup(ISqlContext context)
        {
            // Same pattern as MountSqlBackup: one status object is returned and, when a context is
            // given, also stored in it.
            SqlStatus status = new SqlStatus();
            status.RC = 0;
            status.Messages = new List<string>();
            try
            {
                if (context != null)
                {
                    context.Status = status;
                }
            }
            catch (Exception ex)
            {
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
            return status;
        }
        
        /// <summary>
        /// This method quries to obtain the backup database instance level information
        /// </summary>
        /// <param name="sqlInstance">instance name</param>
        /// <returns></returns>
        public List<ISqlVeBackupDatabaseLevelItem> GetSqlVeBackupDatabaseItems(ISqlContext context)
        {
            List<ISqlVeBackupDatabaseLevelItem> returnList = new List<ISqlVeBackupDatabaseLevelItem>();

            // Starts as null, so that a missing file and a file holding null or an empty list all
            // fall into the rebuild below.
            List<SqlVeBackupDatabaseLevelItem> sqlvebackupdatabaseitems = null;

            //some one time initialization of mock data
            //see if there is a file and if yes deseralize and return it
            string completepath = Files.PathCombine(Folders.FmSnapinFolder, @"vedatabases.xml");
            XmlUtils xmlSerialization = new XmlUtils();
            // After the first call writes the file, later calls return its contents, so entries
            // edited in vedatabases.xml appear in results until the file is removed or emptied.
            if (System.IO.File.Exists(completepath))
            {
                sqlvebackupdatabaseitems = xmlSerialization.Deserialize<List<SqlVeBackupDatabaseLevelItem>>(completepath);
            }

            //if not write minimal mock data to the file and then return it
            //this will be serialized and deserialized to reintitialize for next pass thru
            if (sqlvebackupdatabaseitems == null || sqlvebackupdatabaseitems.Count < 1)
            {
                // Builds eight entries. DB100, DB101 and DB102 each appear twice with different
                // sizes and BackupId values. DB104 and DB105 belong to Instance2, and the rest
                // belong to Instance1. A database name is therefore not unique in the result, but
                // the pair of name and BackupId is.
                sqlvebackupdatabaseitems = new List<SqlVeBackupDatabaseLevelItem>();

                // One variable is reused. Each block assigns a new object before setting fields,
                // so entries already added are not overwritten.
                SqlVeBackupDatabaseLevelItem item = new SqlVeBackupDatabaseLevelItem();

                item.DatabaseName = "DB100";
                item.Size = "10M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                // BackupDate is stored as text from DateTime.ToString, so its format follows the
                // current culture when the file is first written and is then fixed in the file.
                item.BackupDate = (new DateTime(2012, 12, 5)).ToString();
                item.BackupId = "123456789";
                sqlvebackupdatabaseitems.Add(item);

                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB101";
                item.Size = "10M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 5)).ToString();
                item.BackupId = "123456789";
                sqlvebackupdatabaseitems.Add(item);

                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB102";
                item.Size = "10M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 5)).ToString();
                item.BackupId = "123456789";
                sqlvebackupdatabaseitems.Add(item);


                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB100";
                item.Size = "11M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 7)).ToString();
                item.BackupId = "223456789";
                sqlvebackupdatabaseitems.Add(item);


                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB101";
                item.Size = "12M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 7)).ToString();
                item.BackupId = "223456789";
                sqlvebackupdatabaseitems.Add(item);

                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB102";
                item.Size = "15M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance1";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 7)).ToString();
                item.BackupId = "223456789";
                sqlvebackupdatabaseitems.Add(item);

                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB104";
                item.Size = "12M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance2";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 7)).ToString();
                item.BackupId = "223456789";
                sqlvebackupdatabaseitems.Add(item);

                item = new SqlVeBackupDatabaseLevelItem();
                item.DatabaseName = "DB105";
                item.Size = "15M";
                item.BackupState = "Active";
                item.BackupType = "Vm Backup";
                item.SqlInstance = "Instance2";
                item.VMName = "VMOne";
                item.BackupDate = (new DateTime(2012, 12, 7)).ToString();
                item.BackupId = "223456789";
                sqlvebackupdatabaseitems.Add(item);

                // save it to the file so that next time it gets picked up from there first
                xmlSerialization.SerializeToXml<List<SqlVeBackupDatabaseLevelItem>>(completepath, sqlvebackupdatabaseitems);
            }

            //merge the items now
            foreach (var sqlvebackupitem in sqlvebackupdatabaseitems)
            {
                // Copies element by element into the interface-typed list, because a List of the
                // concrete type cannot be returned as a List of the interface.
                returnList.Add(sqlvebackupitem);
            }

            // create a fake status to be send with the client
            // SnapIn has diff status apis and Mgr has diff status apis
            // best to create this with a simple no error status
            // Powershell will give back this object across the wire
            if (context != null && context.Status == null)
            {
                // Reached only when context.Status was null. An existing status, including an
                // error status from an earlier call, is left unchanged and returned with the data.
                context.Status = new SqlStatus();
                context.Status.RC = 0;
                context.Status.Messages = new List<string>();
                context.Status.Messages.Add("Data Returned");
            }
            return returnList;

        }

        /// <summary>
        /// Returns 0 for any input and reads no selection from the context. Like
        /// GetSqlVeBackupDatabaseItems, it fills context.Status only when that is null, here with a
        /// single "Database Restored" message, and a null context is accepted.
        /// </summary>
        public int RestoreSqlVeBackupDatabaseItems(ISqlContext context)
        {
            // create a fake status to be send with the client
            // SnapIn has diff status apis and Mgr has diff status apis
            // best to create this with a simple no error status
            // Powershell will give back this object across the wire
            if (context != null && context.Status == null)
            {
                context.Status = new SqlStatus();
                context.Status.RC = 0;
                context.Status.Messages = new List<string>();
                context.Status.Messages.Add("Database Restored");
            }
            return 0;
        }
        /// <summary>
        /// This methods returns information about the CIB
        /// </summary>
        /// <param name="context">Context contains the environment parameters</param>
        /// <returns>Info object about the capability</returns>
        public ISqlInformation GetSqlInformation(ISqlContext context)
        {
            // Returns a new SqlInformation with its default property values; the context is not
            // read.
            SqlInformation info = new SqlInformation();
            return info;
        }
    }
}
