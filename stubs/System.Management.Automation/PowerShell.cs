// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Invoke runs the commands in pwsh (see Pwsh.cs).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private PowerShell()
        {
        }

        public static PowerShell Create() => new PowerShell();

        public PSCommand Commands { get; set; } = new PSCommand();

        public Runspace Runspace { get; set; }

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public PowerShell AddCommand(string cmdlet)
        {
            Commands.AddCommand(cmdlet);
            return this;
        }

        public PowerShell AddScript(string script)
        {
            Commands.AddScript(script);
            return this;
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            Commands.AddParameter(parameterName, value);
            return this;
        }

        public PowerShell AddParameter(string parameterName)
        {
            Commands.AddParameter(parameterName);
            return this;
        }

        public Collection<PSObject> Invoke() => Pwsh.Invoke(Runspace?.InitialSessionState, Commands.Commands, Streams.Error);

        /// <summary>
        /// This Dispose releases nothing. PowerShell's Dispose stops the pipeline and frees a
        /// runspace it created itself.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class PSCommand
    {
        public CommandCollection Commands { get; } = new CommandCollection();

        public PSCommand AddCommand(string command)
        {
            Commands.Add(command);
            return this;
        }

        public PSCommand AddScript(string script)
        {
            Commands.AddScript(script);
            return this;
        }

        public PSCommand AddParameter(string parameterName, object value)
        {
            // With no command added yet, this indexes at -1 and fails. PowerShell's PSCommand
            // throws InvalidOperationException in that case.
            Commands[Commands.Count - 1].Parameters.Add(parameterName, value);
            return this;
        }

        public PSCommand AddParameter(string parameterName)
        {
            Commands[Commands.Count - 1].Parameters.Add(parameterName);
            return this;
        }
    }

    public sealed class PSDataStreams
    {
        internal PSDataStreams()
        {
        }

        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();
    }

    public class PSDataCollection<T> : Collection<T>
    {
        // Hands back the items and empties the collection.
        public Collection<T> ReadAll()
        {
            var all = new Collection<T>(new List<T>(this));
            Clear();
            return all;
        }
    }
}
