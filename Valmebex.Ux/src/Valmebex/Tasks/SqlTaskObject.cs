/*
 * Builds the command text shown for a SQL task, behind a small task data contract and two status
 * enums. Command is rebuilt on every read and depends on three inputs: ArgsList must be set, the
 * SQL implementation mode is read from factory settings, and Context.CommandList gives the
 * commands. In PowerShell mode each command is written on its own line with the -Private switch
 * removed. In any other mode each command line starts with the process name, and its arguments are
 * quoted by AddQuote. A failure is traced, and the text built up to that point is returned.
 */
namespace Valmebex.Tasks
{
    using System;
    using static Dp.Client.DpCommon;

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public interface IMyData
    {
        string Command { get; }

        object Data { get; set; }

        WorkloadType WorkloadType { get; set; }

        Guid NodeInstanceId { get; set; }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public enum WorkloadTaskStatusType
    {
        Unknown,
        Sql,
        Exchange,
        Filesystem
    };

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public enum WorkloadTaskStatusOperation
    {
        None,
        Normal,
        LegacyBackup,
        LegacyRestore,
        LegacyRestoreVerifyOnly,
        VssBackup,
        VssRestore,
        VssBackupLocal,
        VssRestoreLocal,
        VssBackupDelete,
        ImrBatchRestore,
        LegacyInactivate
    };
}

namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using static Dp.Client.DpCommon;
    using Valmebex.Tasks;
    using Valmebex.Xml;

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public class SqlData : IMyData
    {
        public SqlData()
        {
            WorkloadType = WorkloadType.Unknown;
        }

        public WorkloadType WorkloadType { get; set; }

        public string Command { get { return GetCommand(); } }

        public object Data { get; set; }

        /// <summary>
        /// Context.CommandList is read whenever ArgsList is set, so Context must be assigned before
        /// Command is read; otherwise the failure is only traced and empty text comes back.
        /// </summary>
        public Capability.Contracts.Sql.ISqlContext Context { get; set; }

        /// <summary>
        /// While this public field is null, Command is the empty string whatever the mode or
        /// Context.
        /// </summary>
        public System.Collections.Generic.List<string> ArgsList;

        public bool PowerShellCommand { get; set; }

        public Capability.Contracts.Sql.ISqlRestoreItem sqlRestoreItem { get; set; }

        public Guid NodeInstanceId { get; set; }

        /// <summary>
        /// Wraps an argument that contains a space in double quotes and escapes any quotes inside
        /// it; a trailing space is always added.
        /// </summary>
        private string AddQuote(string[] sArray)
        {
            StringBuilder argsSb = new StringBuilder();
            foreach (string arg in sArray)
            {
                // Only a space triggers quoting, so an argument that contains a quote but no space
                // is appended unchanged.
                if (arg.Contains(" "))
                {
                    argsSb.Append("\"" + arg.Replace("\"", "\\\"") + "\"");
                }
                else
                {
                    argsSb.Append(arg);
                }
                // Every argument, including the last, is followed by one space: [-a, my db] gives
                // -a "my db" with a trailing space.
                argsSb.Append(" ");
            }
            return argsSb.ToString();
        }

        /// <summary>
        /// Get the command text that we will issue. Can be displayed in the job status screen and sent to the job log.
        /// </summary>
        /// <returns></returns>
        private string GetCommand()
        {
            StringBuilder sb = new StringBuilder();
            XmlUtils xmlUtils = new XmlUtils();
            
            if (ArgsList != null)
            {
                try
                {
                    // Factory settings are loaded again on every read of Command, so a changed
                    // implementation setting shows up in the next text built.
                    var factorySettings = xmlUtils.GetFactorySettings(Valmebex.Common.Files.FactorySettings);
                    if (factorySettings != null)
                    {
                        //Workaround to check workload and return the proper syntax, instead of change the interface
                        string workloadcheck = (factorySettings as Valmebex.Common.FactorySettings).ImplementationSql.ToLowerInvariant().Trim();

                        // In PowerShell mode the commands come from Context.CommandList, and the
                        // -Private switch is removed from the text.
                        if (workloadcheck.Equals("powershell", StringComparison.OrdinalIgnoreCase))
                        {
                            // Each command array is joined with single spaces and written on its
                            // own line; ArgsList isn't used here but must be non-null for this
                            // branch to run.
                            foreach(string[] args in Context.CommandList)    
                            {
                                string argsCmdText = String.Join(" ", args);
                                if (argsCmdText != null)
                                {
                                    // Only these two spellings are removed; other casings of the
                                    // switch stay in the text.
                                    argsCmdText = argsCmdText.Replace("-Private", "").Replace("-private", "");
                                    sb.AppendLine(argsCmdText);
                                }
                            }
                        }
                        else
                        {
                            // Yields tdpsqlc, the extension stripped, which starts each command
                            // line.
                            string processName = System.IO.Path.GetFileNameWithoutExtension("tdpsqlc.exe");
                            // Without a command list, one command line is built from ArgsList;
                            // otherwise there is one line for each command.
                            if (Context.CommandList == null)
                            {
                                // Example: ArgsList [restore, my db] gives tdpsqlc restore "my db"
                                // with a trailing space and no line break.
                                sb.Append(processName + " " + AddQuote(ArgsList.ToArray()));
                            }
                            else
                            {
                                foreach (string[] args in Context.CommandList)
                                {
                                    // Each line here ends with Environment.NewLine, so the text
                                    // ends in a line break, unlike the single-line case above.
                                    sb.Append(processName + " " + AddQuote(args));
                                    sb.Append(Environment.NewLine);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown; the caller gets the lines appended before it.
                    Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
                }
            }

            return sb.ToString();
        }
    }
}
