// Stand-in for MMC 3.0's Microsoft.ManagementConsole actions pane (actions, groups, separators) and
// the status objects handed to the On... methods: only the members the console snap-in uses.
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    public abstract class ActionsPaneItem
    {
        public object Tag { get; set; }
    }

    public abstract class ActionsPaneExtendedItem : ActionsPaneItem
    {
        string _displayName;
        bool _enabled = true;

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; Changes.Raise(); }
        }

        public string Description { get; set; }

        public int ImageIndex { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Changes.Raise(); }
        }
    }

    /// <summary>An action the console hands to OnAction (or OnSelectionAction for a selection's action).</summary>
    public class Action : ActionsPaneExtendedItem
    {
        bool _checked;

        public Action()
        {
        }

        public Action(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; Changes.Raise(); }
        }
    }

    /// <summary>An action the console hands to OnSyncAction.</summary>
    public class SyncAction : ActionsPaneExtendedItem
    {
        public SyncAction(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }
    }

    /// <summary>A titled group of actions.</summary>
    public class ActionGroup : ActionsPaneExtendedItem
    {
        public ActionGroup(string displayName, string description, int imageIndex)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
        }

        public ActionsPaneItemCollection Items { get; } = new ActionsPaneItemCollection();

        public bool RenderAsRegion { get; set; }
    }

    public class ActionSeparator : ActionsPaneItem
    {
    }

    public sealed class ActionsPaneItemCollection : ObservableCollection<ActionsPaneItem>
    {
        internal ActionsPaneItemCollection()
        {
            CollectionChanged += (sender, e) => Changes.Raise();
        }

        public ActionsPaneItem[] ToArray()
        {
            var items = new ActionsPaneItem[Count];
            CopyTo(items, 0);
            return items;
        }
    }

    /// <summary>Handed to an asynchronous On... method; Complete shows its outcome in the console's status bar.</summary>
    public sealed class AsyncStatus
    {
        readonly Advanced.Console _console;

        internal AsyncStatus(Advanced.Console console)
        {
            _console = console;
        }

        public void Complete(string statusMessage, bool succeeded)
        {
            _console?.Window.ShowStatus(statusMessage, succeeded);
        }
    }

    public sealed class SyncStatus
    {
        internal SyncStatus()
        {
        }
    }
}
