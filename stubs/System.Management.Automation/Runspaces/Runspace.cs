// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. A runspace holds the modules to import; each pipeline run on it is run in
// pwsh (see Pwsh.cs), so no state is kept between two runs.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Remoting;

namespace System.Management.Automation.Runspaces
{
    public class Runspace : IDisposable
    {
        [ThreadStatic]
        static Runspace _defaultRunspace;

        internal Runspace(InitialSessionState initialSessionState)
        {
            InitialSessionState = initialSessionState;
        }

        public static Runspace DefaultRunspace
        {
            get => _defaultRunspace;
            set => _defaultRunspace = value;
        }

        public InitialSessionState InitialSessionState { get; }

        public RunspaceAvailability RunspaceAvailability { get; private set; }

        /// <summary>
        /// Only the availability changes, and Invoke never checks it, so an unopened runspace still
        /// runs pipelines. The engine throws InvalidRunspaceStateException there.
        /// </summary>
        public void Open() => RunspaceAvailability = RunspaceAvailability.Available;

        public void Close() => RunspaceAvailability = RunspaceAvailability.None;

        public Pipeline CreatePipeline() => new Pipeline(this);

        public void Dispose() => Close();
    }

    public enum RunspaceAvailability
    {
        None,
        Available,
        AvailableForNestedCommand,
        Busy,
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() => new Runspace(InitialSessionState.CreateDefault());

        public static Runspace CreateRunspace(InitialSessionState initialSessionState) => new Runspace(initialSessionState);

        /// <summary>
        /// The configuration is ignored and a default session state is used, unlike the engine.
        /// </summary>
        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration) => new Runspace(InitialSessionState.CreateDefault());
    }

    public class InitialSessionState
    {
        internal readonly List<string> Modules = new List<string>();

        private InitialSessionState()
        {
        }

        public static InitialSessionState CreateDefault() => new InitialSessionState();

        public void ImportPSModule(string[] name) => Modules.AddRange(name);
    }

    // PowerShell 7 has no snap-ins, so none is ever installed.
    public class RunspaceConfiguration
    {
        private RunspaceConfiguration()
        {
        }

        public static RunspaceConfiguration Create() => new RunspaceConfiguration();

        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            throw new PSArgumentException($"The Windows PowerShell snap-in '{name}' is not installed on this computer.");
        }
    }

    public sealed class Pipeline : IDisposable
    {
        readonly Runspace _runspace;

        internal Pipeline(Runspace runspace)
        {
            _runspace = runspace;
        }

        public CommandCollection Commands { get; } = new CommandCollection();

        public PipelineReader<object> Error { get; } = new PipelineReader<object>();

        public Collection<PSObject> Invoke()
        {
            var errors = new List<ErrorRecord>();
            try
            {
                return Pwsh.Invoke(_runspace.InitialSessionState, Commands, errors);
            }
            finally
            {
                foreach (var e in errors)
                    Error.Items.Enqueue(new PSObject(e));
            }
        }

        /// <summary>
        /// Empty, unlike the engine's pipeline; Invoke has already waited for pwsh to exit.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PipelineReader<T>
    {
        internal readonly Queue<T> Items = new Queue<T>();

        internal PipelineReader()
        {
        }

        public int Count => Items.Count;

        /// <summary>
        /// An empty queue gives default(T) at once, whereas the engine's reader waits while its
        /// stream is open.
        /// </summary>
        public T Read() => Items.Count > 0 ? Items.Dequeue() : default(T);
    }

    public sealed class Command
    {
        public Command(string command) : this(command, false)
        {
        }

        public Command(string command, bool isScript) : this(command, isScript, false)
        {
        }

        public Command(string command, bool isScript, bool useLocalScope)
        {
            CommandText = command;
            IsScript = isScript;
            UseLocalScope = useLocalScope;
        }

        public string CommandText { get; }

        public bool IsScript { get; }

        public bool UseLocalScope { get; }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();

        public override string ToString() => CommandText;
    }

    public sealed class CommandParameter
    {
        public CommandParameter(string name)
        {
            Name = name;
        }

        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
            HasValue = true;
        }

        public string Name { get; }

        public object Value { get; }

        internal bool HasValue { get; }
    }

    public sealed class CommandCollection : Collection<Command>
    {
        public void Add(string command) => Add(new Command(command));

        public void AddScript(string scriptContents) => Add(new Command(scriptContents, true));
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter>
    {
        public void Add(string name) => Add(new CommandParameter(name));

        public void Add(string name, object value) => Add(new CommandParameter(name, value));
    }

    public class RemotingErrorRecord : ErrorRecord
    {
        /// <summary>
        /// Copies only the exception, id, category and target. The engine's version also keeps
        /// InvocationInfo, ErrorDetails and the full CategoryInfo.
        /// </summary>
        public RemotingErrorRecord(ErrorRecord errorRecord, OriginInfo originInfo)
            : base(errorRecord.Exception, errorRecord.FullyQualifiedErrorId, errorRecord.CategoryInfo.Category, errorRecord.TargetObject)
        {
            OriginInfo = originInfo;
        }

        public OriginInfo OriginInfo { get; }
    }
}

namespace System.Management.Automation.Remoting
{
    public class OriginInfo
    {
        public OriginInfo(string computerName, Guid runspaceID)
        {
            PSComputerName = computerName;
            RunspaceID = runspaceID;
        }

        public string PSComputerName { get; }

        public Guid RunspaceID { get; }
    }
}
