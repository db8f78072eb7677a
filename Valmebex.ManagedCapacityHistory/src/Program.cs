/*
 * Records one managed-capacity sample per run for the workload named on the command line. Main
 * maps the first argument to a WorkloadType and picks that workload's history XML file. It then
 * holds a system-wide named mutex while DoWork runs. DoWork seeds the file if it is absent and
 * calls GetManagedCapacity, which writes a one-line cmd script, runs it through WinCommand and
 * parses a byte count from the output. DoWork then appends a dated Item in terabytes and asks
 * XmlUtils to prune the history. GetManagedCapacity reads the static _workloadType, so Main must
 * set it before DoWork runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Valmebex.Xml;
using System.Xml.Linq;
using System.IO;
using Valmebex.Common;
using Valmebex.ProcessUtils;

namespace Valmebex.ManagedCapacityHistory
{
    class Program
    {
        /// <summary>
        /// Exit codes returned by Main: 0 on success, 1 for a missing or unknown argument, 2 when
        /// anything from folder creation through DoWork throws, and 3 for exceptions outside that
        /// inner block, such as from trace setup.
        /// </summary>
        const int RC_SUCCESS = 0;
        const int RC_SYNTAX_ERROR = 1;
        const int RC_UNABLE_TO_WRITE_OUTPUT = 2;
        const int RC_OPERATION_FAILED = 3;

        /// <summary>
        /// Set once by Main from the first argument and read by GetManagedCapacity; it stays None
        /// only on the usage path.
        /// </summary>
        static WorkloadType _workloadType = WorkloadType.None;
        static int Main(string[] args)
        {
            int rc = RC_SUCCESS;
            bool usage = false;

            try
            {
                // The trace file is opened only when the Tracing setting is true; append is false,
                // so each run replaces the previous trace file.
                if (Properties.Settings.Default.Tracing)
                {
                    TraceManager.TraceBegin(Folders.FmSnapinFolder, false);
                }

                // Only the first argument is examined, compared after ToLower, so "SQL" and "Sql"
                // both select SQL; further arguments are ignored.
                if (args.Count() == 0)
                {
                    usage = true;
                }
                else if (args[0].ToLower().Equals("sql"))
                {
                    _workloadType = WorkloadType.SQL;
                }
                else if (args[0].ToLower().Equals("exchange"))
                {
                    _workloadType = WorkloadType.Exchange;
                }
                else if (args[0].ToLower().Equals("filesystem"))
                {
                    _workloadType = WorkloadType.FileSystem;
                }
                else
                {
                    usage = true;
                }

                if (usage)
                {
                    Usage();
                    rc = RC_SYNTAX_ERROR;
                }
                else
                {
                    try
                    {
                        // Ensure folder exists before writing.
                        if (!File.Exists(Folders.FmSnapinManagedCapacityFolder))
                        {
                            Directory.CreateDirectory(Folders.FmSnapinManagedCapacityFolder);
                        }

                        // Each workload keeps its own history file, e.g. an exchange run writes
                        // ManagedCapacityHistoryExc.xml in the managed-capacity folder.
                        String filename = null;
                        if (_workloadType == WorkloadType.SQL)
                        {
                            filename = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistorySql.xml");
                        }
                        else if (_workloadType == WorkloadType.Exchange)
                        {
                            filename = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryExc.xml");
                        }
                        else if (_workloadType == WorkloadType.FileSystem)
                        {
                            filename = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryFs.xml");
                        }

                        // The system can run multiple instances of this program.
                        // Only one should run at a time to serialize the
                        // read-write to the XML file containing history.

                        using (Mutex mtx = new Mutex(false, "HistoricalManagedCapacity"))
                        {
                            // The mutex name is the same for every workload, so sql, exchange and
                            // filesystem runs also wait on each other.
                            mtx.WaitOne();
                            DoWork(_workloadType, filename);
                            mtx.ReleaseMutex();
                        }
                    }
                    catch (Exception e)
                    {
                        TraceManager.TraceException(TraceManager.TraceMC, e);
                        // These exceptions are reported as 2, so they never reach the outer catch
                        // and code 3.
                        rc = RC_UNABLE_TO_WRITE_OUTPUT;
                    }
                }

            }
            catch (Exception e)
            {
                TraceManager.TraceException(TraceManager.TraceMC, e);
                rc = RC_OPERATION_FAILED;
            }
            finally
            {
                // Runs on every path, including usage and runs where Tracing is off and TraceBegin
                // was not called.
                TraceManager.TraceEnded(TraceManager.TraceMC);
            }

            return rc;
        }

        static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  ManagedCapacityHistory workload");
            Console.WriteLine("  where workload is sql, exchange, or filesystem");
            Console.WriteLine();

            Console.WriteLine("Examples:");
            Console.WriteLine("  ManagedCapacityHistory sql");
            Console.WriteLine("  ManagedCapacityHistory exchange");
            Console.WriteLine("  ManagedCapacityHistory filesystem");
            Console.WriteLine();
        }

        /// <summary>
        /// The file must exist before XElement.Load, and the new Item is saved before pruning, so a
        /// pruning failure cannot lose the sample.
        /// </summary>
        static void DoWork(WorkloadType workloadType, String filename)
        {
            if (!File.Exists(filename))
            {
                CreateXml(filename);
            }

            double managedCapacity = GetManagedCapacity();

            XElement root = XElement.Load(filename);
            // In files written by CreateXml, FirstNode is the ManagedCapacityItems element; each
            // sample is appended as its last child.
            XElement historyElement = root.FirstNode as XElement;
            // Both attributes use the current culture; SizeInTb keeps six decimals, e.g. 1.5 TB
            // becomes 1.500000 where the separator is a period.
            historyElement.Add(new XElement("Item", new XAttribute("Date", DateTime.Now.ToShortDateString()), new XAttribute("SizeInTb", String.Format("{0:F6}", managedCapacity))));
            TraceManager.TraceMC.TraceInformation("Saving data {0} to: {1}", managedCapacity, filename);
            root.Save(filename, SaveOptions.None);

            try
            {
                XmlUtils xml = new XmlUtils();
                xml.PruneManagedCapacityHistory();
            }
            catch (Exception e)
            {
                // Pruning errors are only traced, and DoWork still returns normally.
                TraceManager.TraceMC.TraceInformation(String.Format("Exception: {0}", e.Message));
            }

        }

        /// <summary>
        /// Seeds a new file with one Item dated yesterday with SizeInTb 0.0, so after the first run
        /// the file holds two items.
        /// </summary>
        static void CreateXml(String fileName)
        {
            XName rootName = "ManagedCapacityHistory";
            XName dataName = "ManagedCapacityItems";
            XName itemName = "Item";
            XElement root = new XElement(rootName, new XElement(dataName, new XElement(itemName,
                                                                                     new XAttribute("Date", DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0)).ToShortDateString()),
                                                                                     new XAttribute("SizeInTb", "0.0"))));
            root.Save(fileName, SaveOptions.None);
        }

        static double GetManagedCapacity()
        {
            string dpFolder = "";
            string scriptPathName = "";
            string commandText = "";
            // Each workload gets its product folder, a managedCap.cmd path in it and its query
            // command with /raw; the folder is also the working directory.
            switch (_workloadType)
            {
                case WorkloadType.SQL:
                    dpFolder = Folders.DpSqlFolder;
                    scriptPathName = Files.PathCombine(Folders.DpSqlFolder, "managedCap.cmd");
                    commandText = "tdpsqlc q managedcapacity /raw";
                    break;

                case WorkloadType.Exchange:
                    dpFolder = Folders.DpExchangeFolder;
                    scriptPathName = Files.PathCombine(Folders.DpExchangeFolder, "managedCap.cmd");
                    commandText = "tdpexcc q managedcapacity /raw";
                    break;

                case WorkloadType.FileSystem:
                    dpFolder = Folders.FmSnapinFolder;
                    scriptPathName = Files.PathCombine(Folders.FmSnapinFolder, "managedCap.cmd");
                    commandText = "fcmcli q managedcapacity /raw";
                    break;
            }

            // Issue the command using script
            string results = ExecuteScript(commandText, scriptPathName, dpFolder);

            double managedCapacityInBytes = 0;

            // Strip all \r
            results = results.Replace('\r', ' ');

            // Split on \n
            string[] lines = results.Split('\n');

            // Search for the first line that contains a value between paretheses.
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                // Takes the text between the first '(' and first ')' of a line, e.g. "Total
                // (2199023255552)" gives 2199023255552. If ')' is missing or precedes '(', the
                // length is negative, Substring throws and the catch moves on to the next line.
                int openParenIndex = lines[lineIndex].IndexOf('(');
                if (openParenIndex >= 0)
                {
                    int closeParenIndex = lines[lineIndex].IndexOf(')');
                    int length = closeParenIndex - openParenIndex - 1;
                    string val = lines[lineIndex].Substring(openParenIndex + 1, length);
                    try
                    {
                        // A failed TryParse resets managedCapacityInBytes to 0, so when no line
                        // parses the method returns 0.
                        if (double.TryParse(val, out managedCapacityInBytes))
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // exception just search for next value
                    }
                }
            }

            // Translate Bytes to Terabytes. 
            // The assumption is that binary is being used and not SI prefixes.
            //
            //   https://en.wikipedia.org/wiki/Binary_prefix
            //   https://en.wikipedia.org/wiki/Metric_prefix
            //

            double Kilo = 1024;
            // Giga holds 1024 to the fourth power, 1,099,511,627,776, one binary terabyte; e.g.
            // 2,199,023,255,552 bytes gives 2.0.
            double Giga = Kilo * Kilo * Kilo * Kilo;

            // 1 Kilobyte = 1024 bytes
            // 1 Terabyte = 1024 * 1024 * 1024 * 1024

            double result = managedCapacityInBytes / Giga;
            return result;
        }

        /// <summary>
        /// Writes text as the script's only line, replacing any existing file, then runs it in
        /// workingDir and returns WinCommand's Output. A write failure is only traced; File.Exists
        /// then decides whether anything runs, and with no file the empty string is returned, which
        /// GetManagedCapacity turns into 0.
        /// </summary>
        static string ExecuteScript(string text, string fullPath, string workingDir)
        {
            string output = String.Empty;

            // Create cmd file
            try
            {
                using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter swriter = new StreamWriter(fileStream, Encoding.Default))
                    {
                        swriter.WriteLine(text);
                    }
                }
            }
            catch (Exception e)
            {
                TraceManager.TraceException(TraceManager.TraceMC, e);
            }

            // Verify cmd file exists
            if (File.Exists(fullPath))
            {
                // Execute cmd file
                WinCommand wincmd = new WinCommand();
                wincmd.Cmd = fullPath;
                wincmd.WorkingDir = workingDir;
                wincmd.Execute();
                output = wincmd.Output;
            }

            return output;
        }
    }
}
