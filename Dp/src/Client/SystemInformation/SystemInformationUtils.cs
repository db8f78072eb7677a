/*
 * Builds a catalog of system information queries from the scripts folder: PowerShell scripts
 * always, and TSM command files when requested. It loads each query's command text and runs it
 * either as a TSM admin command or as a PowerShell script block. ExecuteSystemInformationCommand
 * returns a parsed table directly. ExecuteSystemInformationCommandEx returns raw output, which
 * TransformOutputToDataTable parses later. User-facing problems come back through a ref
 * errorMessage, while exceptions and unknown query types are only traced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Management;
using Valmebex.Xml;
using Tsm.Server;
using Tsm.Data;
using Valmebex.Diagnostics.Tracing;
using fm.PowerShellSupport;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.Security;

namespace Dp.Client.SystemInformation
{
    /// <summary>
    /// Type selects how a query runs ("POSHCmd" or "TSM"). Filename locates its command text in the
    /// scripts folder, and Group is the name GetQueryItemsAndGroupsDir reports.
    /// </summary>
    public class QueryItem
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
    }

    public class SysfileInfo
    {
        public string Path { get; set; }
        public string content { get; set; }
    }

    public class SystemInformationUtils
    {
        /// <summary>
        /// Scans the scripts folder into query items, handed back through queryItems, and returns
        /// their distinct group names. Example: two .ps1 files and one .tsm file with
        /// shouldProcessTsmFiles true give three items and the groups "PowerShell" and "Tsm". With
        /// the flag false the result is only "PowerShell", or nothing if there are no .ps1 files.
        /// </summary>
        public static IEnumerable<string> GetQueryItemsAndGroupsDir(ref IEnumerable<QueryItem> queryItems, bool shouldProcessTsmFiles)
        {
            List<QueryItem> list = new List<QueryItem>();

            DirectoryInfo dir = new DirectoryInfo(Folders.FmSnapinScriptsFolder);

            FileInfo[] poshCmdFiles = dir.GetFiles("*.ps1");
            foreach(FileInfo file in poshCmdFiles)
            {
                QueryItem query = new QueryItem();
                // Name and Filename both hold the file name with its extension; the description is
                // left empty.
                query.Filename = file.Name;
                query.Type = "POSHCmd";
                query.Group = "PowerShell";
                query.Description = "";
                query.Name = file.Name;
                list.Add(query);
            }

            if (shouldProcessTsmFiles)
            {
                FileInfo[] tsmFiles = dir.GetFiles("*.tsm");
                foreach (FileInfo file in tsmFiles)
                {
                    QueryItem query = new QueryItem();
                    query.Filename = file.Name;
                    query.Type = "TSM";
                    query.Group = "Tsm";
                    query.Description = "";
                    query.Name = file.Name;
                    list.Add(query);
                }
            }     

            // queryItems receives an array copy. The returned group names are a lazily evaluated
            // Distinct over the same local list, which is not changed afterwards.
            queryItems = list.ToArray();

            return list.Select(query => query.Group).Distinct();
        }

        /// <summary>
        /// Reads one command file from the scripts folder as a single string. A missing file is
        /// traced and yields an empty string; a read failure yields the formatted error message in
        /// place of the file content.
        /// </summary>
        public static string GetSystemInformationCommandFile(string filename)
        {
            FileInfo fi;
            FileStream fs;
            string commandText = string.Empty;
            string filepath = Files.PathCombine(Folders.FmSnapinScriptsFolder, filename);

            fi = new FileInfo(filepath);

            if (!fi.Exists)
            {
                Tm.TraceError(Tm.TraceFm, 0, string.Format("File: {0} was not found.", filepath));
            }
            else
            {
                try
                {
                    fs = fi.OpenRead();
                    using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                    {
                        commandText = sr.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    commandText = string.Format(FmString.ErrorFileCouldNotBeRead, filepath, e.Message);
                }
            }


            return commandText;
        }

        /// <summary>
        /// Runs a query and returns the first table of its result. An empty table is returned when
        /// there is no table, when a check fails, or for an unknown Type. errorMessage is reset
        /// first; exceptions in the PowerShell branch are only traced and leave it empty.
        /// </summary>
        public static DataTable ExecuteSystemInformationCommand(QueryItem item, string commandText, ref string errorMessage)
        {

            DataSet results = new DataSet();
            DataTable table = new DataTable();

            string command = string.Empty;
            DataProtection dataProtection = new DataProtection();

            errorMessage = string.Empty;

            //if there is no text to actually execute, go to the command text to find out what it should be.
            if (!string.IsNullOrEmpty(commandText))
            {
                // Only null or empty text falls back to the item's file. Whitespace-only text like
                // "   " is used as given and trims to an empty command.
                command = commandText.Trim();
            }
            else
            {
                command = GetSystemInformationCommandFile(item.Filename).Trim();
            }

            switch (item.Type)                    
            {
                case "TSM":
                    VssRequestorManager vssManager = new VssRequestorManager();

                    // Without the admin client the query is skipped with errorMessage set, and the
                    // empty table is returned.
                    if (!vssManager.IsInstalledAdminClient)
                    {
                        errorMessage = String.Format(FmString.TsmAdminClientRequired, "TSM");
                        Tm.TraceInformation(Tm.TraceFm, "Skipped TSM command because the admin client was not installed.");
                        break;
                    }

                    AppSettingsXml appSettings = new AppSettingsXml();
                    TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();

                    // Name, id, address and port come from the application's TSM settings; the
                    // stored Pa2 value goes through DataProtection.Unprotect before use.
                    Instance server = new Instance(tsmSettings.ServerName, tsmSettings.Id, dataProtection.Unprotect(tsmSettings.Pa2), tsmSettings.ServerAddress, tsmSettings.ServerPort);
                    Command cmd = null;

                    // cmd is created inside ExecuteTsmCommand and handed back by ref, so its
                    // Output is readable on both the error and success paths.
                    int returnCode = ExecuteTsmCommand(server, command, ref cmd);

                    // A nonzero return code makes the command output the error message; only code
                    // 0 parses the output into a DataSet.
                    if (returnCode != 0)
                    {
                        errorMessage = cmd.Output;
                    }
                    else
                    {
                        Transform transform = new Transform();
                        results = transform.TsmDataToDataSet(cmd.Output);

                        if (results.Tables.Count > 0)
                        {
                            table = results.Tables[0];
                        }
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("server: {0}", server.Name), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("command: {0}", cmd.Text), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("results: {0}", cmd.Output), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("errors: {0}", cmd.Errors), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("rc: {0}", cmd.ReturnCode), "systeminformation");
                    break;
                case "POSHCmd":

                    try
                    {
                        PoShManager poshManager = new PoShManager();

                        if (!poshManager.IsInstalled)
                        {
                            // The message is assembled from the four parts of one message entry,
                            // separated by spaces.
                            errorMessage = string.Format("{0} {1} {2} {3}", FmMessage.FMM50007I_TEXT, FmMessage.FMM50007I_EXPLAIN,
                                FmMessage.FMM50007I_SYSACT, FmMessage.FMM50007I_URESP);
                        }
                        else
                        {
                            PoshTransform transform = new PoshTransform();
                            results = transform.PoshScriptBlockToDataSet(command);

                            if (results.Tables.Count > 0)
                            {
                                table = results.Tables[0];
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }

                    break;
                default:
                    // An unknown Type is traced with the item's file name, and the empty table is
                    // returned.
                    Tm.TraceError(Tm.TraceFm, 0, string.Format("Invalid Query Item Type specified in {0}",item.Filename));
                    break;
            }

            return table;
        }

        /// <summary>
        /// Creates a new Command for commandText on tsmServer, executes it and returns its return
        /// code. command is replaced through ref whatever its input, so the caller gets the
        /// executed object with its Output, Errors and ReturnCode.
        /// </summary>
        public static int ExecuteTsmCommand(Instance tsmServer, string commandText, ref Command command)
        {
            command = new Command(Command.CommandType.Command, commandText, tsmServer);
            int rc = command.Execute();

            return rc;
        }

        /// <summary>
        /// Same inputs, checks and errorMessage rules as ExecuteSystemInformationCommand, but
        /// returns raw output text instead of a table, for TransformOutputToDataTable to parse.
        /// Returns an empty string when the query is skipped, fails or has an unknown Type.
        /// </summary>
        public static string ExecuteSystemInformationCommandEx(QueryItem item, string commandText, ref string errorMessage)
        {

            string command = string.Empty;
            DataProtection dataProtection = new DataProtection();
            string results = string.Empty;
            errorMessage = string.Empty;

            //if there is no text to actually execute, go to the command text to find out what it should be.
            if (!string.IsNullOrEmpty(commandText))
            {
                command = commandText.Trim();
            }
            else
            {
                command = GetSystemInformationCommandFile(item.Filename).Trim();
            }

            switch (item.Type)
            {
                case "TSM":
                    VssRequestorManager vssManager = new VssRequestorManager();

                    if (!vssManager.IsInstalledAdminClient)
                    {
                        errorMessage = String.Format(FmString.TsmAdminClientRequired, "TSM");
                        Tm.TraceInformation(Tm.TraceFm, "Skipped TSM command because the admin client was not installed.");
                        break;
                    }

                    AppSettingsXml appSettings = new AppSettingsXml();
                    TsmSettingsXml tsmSettings = appSettings.GetTsmSettings();

                    Instance server = new Instance(tsmSettings.ServerName, tsmSettings.Id, dataProtection.Unprotect(tsmSettings.Pa2), tsmSettings.ServerAddress, tsmSettings.ServerPort);
                    Command cmd = null;

                    int returnCode = ExecuteTsmCommand(server, command, ref cmd);

                    if (returnCode != 0)
                    {
                        errorMessage = cmd.Output;
                    }
                    else
                    {
                        // Output is returned unparsed, and only when the return code is 0.
                        results = cmd.Output;
                    }

                    Tm.TraceInformation(Tm.TraceFm, string.Format("server: {0}", server.Name), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("command: {0}", cmd.Text), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("results: {0}", cmd.Output), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("errors: {0}", cmd.Errors), "systeminformation");
                    Tm.TraceInformation(Tm.TraceFm, string.Format("rc: {0}", cmd.ReturnCode), "systeminformation");
                    break;
                case "POSHCmd":
                    try
                    {
                        PoShManager poshManager = new PoShManager();

                        if (!poshManager.IsInstalled)
                        {
                            errorMessage = string.Format("{0} {1} {2} {3}", FmMessage.FMM50007I_TEXT, FmMessage.FMM50007I_EXPLAIN,
                                FmMessage.FMM50007I_SYSACT, FmMessage.FMM50007I_URESP);
                        }
                        else
                        {
                            PoSh ps = new PoSh();
                            // A new PoSh instance runs the script block and returns its output as
                            // one string.
                            results = ps.RunScriptBlockString(command);
                        }
                    }
                    catch(Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }

                    break;
                default:
                    Tm.TraceError(Tm.TraceFm, 0, string.Format("Invalid Query Item Type specified in {0}",item.Filename));
                    break;
            }

            return results;
        }

        /// <summary>
        /// Parses raw output from ExecuteSystemInformationCommandEx and picks the parser by
        /// itemtype, keeping only the first table. Any itemtype other than "TSM" or "POSHCmd" gives
        /// an empty table without tracing.
        /// </summary>
        public static DataTable TransformOutputToDataTable(string itemtype, string output)
        {
            DataSet results = new DataSet();
            DataTable table = new DataTable();

            switch (itemtype)
            {
                case "TSM":
                    Transform transform = new Transform();
                    results = transform.TsmDataToDataSet(output);

                    if (results.Tables.Count > 0)
                    {
                        table = results.Tables[0];
                    }

                    break;
                case "POSHCmd":  
                    PoshTransform poshTransform = new PoshTransform();
                    // PowerShell output here is parsed from text, unlike the table path, which
                    // converts the script block's results directly.
                    results = poshTransform.PoshDataToDataSet(output);

                    if (results.Tables.Count > 0)
                    {
                        table = results.Tables[0];
                    }
                    break;
            }

            return table;
        }
    }
}
