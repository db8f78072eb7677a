/*
 * Lists the script files in the snap-in scripts folder as query items, reads a chosen file's text,
 * and runs that text either through PowerShell or as a TSM admin command, depending on the item's
 * Type. A caller first gets the items and their group names, then passes one item to
 * ExecuteSystemInformationCommand. That method loads the file's text unless command text is
 * supplied, and hands TSM work to ExecuteTsmCommand. All methods are static and keep no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using fm.PowerShellSupport;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Security;
using Folders = Valmebex.Common.Folders;
using Tsm.Data;
using Tsm.Server;
using Dp.Client;
using Valmebex.Oem;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;

namespace Valmebex.Ux.SystemInformation
{
    class SystemInformationUtils
    {
        /// <summary>
        /// Builds one item per .ps1 file and, under the TSM condition below, one per .tsm file,
        /// then writes the array back through the ref parameter. It returns the distinct Group
        /// values; for example, two .ps1 files and one .tsm file give "PowerShell" and "Tsm".
        /// </summary>
        public static IEnumerable<string> GetQueryItemsAndGroupsDir(ref IEnumerable<QueryItem> queryItems)
        {
            List<QueryItem> items = new List<QueryItem>();
            // GetFiles throws DirectoryNotFoundException when the folder is absent, and nothing in
            // this method catches it.
            DirectoryInfo df = new DirectoryInfo(Folders.FmSnapinScriptsFolder); 

            const string filter1 = "*.ps1";
            FileInfo[] finfo1 = df.GetFiles(filter1);
            foreach (FileInfo fileInfo in finfo1)
            {
                // Type "POSH" selects the PowerShell branch in ExecuteSystemInformationCommand;
                // Name and Filename both hold the bare file name.
                QueryItem qi = new QueryItem() {Filename = fileInfo.Name, Type = "POSH", Group = "PowerShell", Description = "", Name = fileInfo.Name}; 
                items.Add(qi);
            }

            VssRequestorManager m = new VssRequestorManager();
            // .tsm files appear only when OEM visibility is Tsm and the admin client is installed;
            // otherwise they are not listed even if present.
            if (OemLayer.Visibility == OemVisibility.Tsm && m.IsInstalledAdminClient)
            {
                const string filter2 = "*.tsm";
                FileInfo[] finfo2 = df.GetFiles(filter2);
                foreach (FileInfo fileInfo in finfo2)
                {
                    QueryItem qi = new QueryItem() { Filename = fileInfo.Name, Type = "TSM", Group = "Tsm", Description = "", Name = fileInfo.Name };
                    items.Add(qi);
                }
            }
            queryItems = items.ToArray();
            // The Select and Distinct are deferred and run when the caller enumerates them, over
            // the array just assigned.
            return queryItems.Select(query => query.Group).Distinct();
        }

        /// <summary>
        /// Returns the file's full text, or an empty string when the file does not exist (the miss
        /// is traced). If reading fails, it returns a formatted error message in place of the
        /// contents.
        /// </summary>
        public static string GetSystemInformationCommandFile(string filename)
        {
            FileInfo fi;
            FileStream fs;
            string queryResult = string.Empty;

            string fullpath = Files.PathCombine(Folders.FmSnapinScriptsFolder, filename);
            fi = new FileInfo(fullpath);
            if (!fi.Exists)
            {
                Tm.TraceError(Tm.TraceFm, 0, string.Format("File: {0} was not found.", fullpath));
            }
            else
            {
                try
                {
                    fs = fi.OpenRead();
                    // With this constructor, StreamReader still detects a byte order mark and
                    // falls back to Encoding.Default only without one. Disposing the reader also
                    // closes fs.
                    using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                    {
                        queryResult = sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    queryResult = string.Format(FmString.ErrorFileCouldNotBeRead, fullpath, ex.Message);
                }
            }

            return queryResult;
        }

        /// <summary>
        /// Always returns a DataTable; it is empty when nothing ran, the prerequisites are missing,
        /// or the run failed. errorMessage is reset first and set again only when a TSM command
        /// returns a non-zero code.
        /// </summary>
        public static DataTable ExecuteSystemInformationCommand(QueryItem item, string commandText, ref string errorMessage)
        {
            DataSet dataSet = new DataSet();
            DataTable table = new DataTable();
            string querytext = string.Empty;
            
            DataProtection d = new DataProtection();
            errorMessage = string.Empty;

            // get the query text from the given command or the configured file
            if (!string.IsNullOrEmpty(commandText))
            {
                querytext = commandText.Trim();
            }
            else
            {
                querytext = GetSystemInformationCommandFile(item.Filename).Trim();
            }

            switch (item.Type)
            {
                case "TSM":
                    VssRequestorManager m = new VssRequestorManager();
                    // The installed check is repeated because any item can be passed in. Without
                    // the client, an information message is shown and the empty table is returned.
                    if (!m.IsInstalledAdminClient)
                    {
                        MessageHandler.DisplayInformation(FmString.TsmAdminClientRequired, FmString.TsmCommand);
                        Tm.TraceInformation(Tm.TraceFm, "Skipped TSM command because the admin client was not installed.");
                    }
                    else
                    {
                        // The connection is built from stored settings, and the Pa2 setting passes
                        // through d.Unprotect just before use.
                        Instance tsmserver = new Instance(TsmSettings.Default.ServerName, TsmSettings.Default.Id, d.Unprotect(TsmSettings.Default.Pa2), TsmSettings.Default.ServerAddress, TsmSettings.Default.ServerPort);

                        Command cmd = null;
                        int rc = ExecuteTsmCommand(tsmserver, querytext, ref cmd);
                        // A non-zero code copies the command's Output into errorMessage and leaves
                        // the table empty.
                        if (rc != 0)
                        {
                            errorMessage = cmd.Output;
                        }
                        else
                        {
                            Transform transformer = new Transform();
                            // Only the first table of the parsed result is returned; any further
                            // tables are discarded.
                            dataSet = transformer.TsmDataToDataSet(cmd.Output);              
                            if (dataSet.Tables.Count > 0)
                            {
                                table = dataSet.Tables[0];
                            }
                        }
                        // These traces run on both the success and failure paths, under the
                        // "systeminformation" category.
                        Tm.TraceInformation(Tm.TraceFm, string.Format("server: {0}", tsmserver.Name), "systeminformation");
                        Tm.TraceInformation(Tm.TraceFm, string.Format("command: {0}", cmd.Text), "systeminformation");
                        Tm.TraceInformation(Tm.TraceFm, string.Format("results: {0}", cmd.Output), "systeminformation");
                        Tm.TraceInformation(Tm.TraceFm, string.Format("errors: {0}", cmd.Errors), "systeminformation");
                        Tm.TraceInformation(Tm.TraceFm, string.Format("rc: {0}", cmd.ReturnCode), "systeminformation");
                    }
                    break;

                case "POSH":
                    try
                    {
                        PoShManager psm = new PoShManager();
                        if (!psm.IsInstalled)
                        {
                            // Without PowerShell, message FMM50007I is shown and the empty table
                            // is returned.
                            MessageHandler.DisplayMessage(MessageBoxIcon.Information, FmMessage.FMM50007I_TEXT, FmMessage.FMM50007I_EXPLAIN, FmMessage.FMM50007I_SYSACT, FmMessage.FMM50007I_URESP, null);
                        }
                        else
                        {
                            PoshTransform tr = new PoshTransform();
                            dataSet = tr.PoshScriptBlockToDataSet(querytext);
                            if (dataSet.Tables.Count > 0)
                            {
                                table = dataSet.Tables[0];
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are traced but not rethrown and do not set errorMessage, so
                        // the caller sees only an empty table.
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                    break;

                default:
                    // An unrecognised Type is traced, and the empty table is returned.
                    Tm.TraceError(Tm.TraceFm, 0, string.Format("Invalid Query Item Type specified in {0}", item.Filename));
                    break;
            }
            return table;
        }

        /// <summary>
        /// Creates a command of type None bound to the server and stores it in the ref parameter
        /// before executing. The caller can then read its Output, Errors and ReturnCode, and treats
        /// the returned code 0 as success.
        /// </summary>
        public static int ExecuteTsmCommand(Instance tsmServer, string commandText, ref Command command)
        {
            command = new Command(Tsm.Server.Command.CommandType.None, commandText, tsmServer);
            int rc = command.Execute();
            return rc;
        }
    }
}
