// Stand-in for MMC 3.0's Microsoft.ManagementConsole result-pane views (View, FormView, the view
// descriptions, SelectionData): only the members the console snap-in uses. The console window makes
// a node's views from its descriptions and calls the On... methods.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
    }

    /// <summary>A view of the view type showing a control of the control type.</summary>
    public sealed class FormViewDescription : ViewDescription
    {
        public Type ViewType { get; set; }

        public Type ControlType { get; set; }
    }

    public enum MessageViewIcon
    {
        None,
        Error,
        Warning,
        Information,
        Question
    }

    /// <summary>A view showing only a text with an icon.</summary>
    public sealed class MessageViewDescription : ViewDescription
    {
        public string BodyText { get; set; }

        public MessageViewIcon IconId { get; set; }
    }

    public sealed class ViewDescriptionCollection : ObservableCollection<ViewDescription>
    {
        int _defaultIndex;

        internal ViewDescriptionCollection()
        {
            CollectionChanged += (sender, e) => Changes.Raise();
        }

        /// <summary>The view shown first when the node is selected.</summary>
        public int DefaultIndex
        {
            get { return _defaultIndex; }
            set { _defaultIndex = value; Changes.Raise(); }
        }
    }

    public abstract class View
    {
        internal ViewDescription Description;

        public ScopeNode ScopeNode { get; internal set; }

        /// <summary>What is selected in the view, with the actions that apply to it.</summary>
        public SelectionData SelectionData { get; } = new SelectionData();

        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        public void SelectScopeNode(ScopeNode node)
        {
            node.SnapIn.Console.Window.Select(node);
        }

        protected internal virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected internal virtual void OnShow()
        {
        }

        protected internal virtual void OnHide()
        {
        }

        protected internal virtual void OnShutdown(SyncStatus status)
        {
        }

        protected internal virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnSyncAction(SyncAction action, SyncStatus status)
        {
        }

        protected internal virtual void OnSelectionAction(Action action, AsyncStatus status)
        {
        }
    }

    public class FormView : View
    {
        public Control Control { get; internal set; }
    }

    public sealed class SelectionData
    {
        string _displayName;

        internal SelectionData()
        {
        }

        /// <summary>Until Update (and after Clear) nothing is selected, and the console shows no selection actions.</summary>
        internal bool IsEmpty { get; private set; } = true;

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; Changes.Raise(); }
        }

        public string HelpTopic { get; set; }

        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        public void Update(object selectionObject, bool multiSelection, Guid[] nodeTypes, WritableSharedData sharedData)
        {
            IsEmpty = false;
            Changes.Raise();
        }

        public void Clear()
        {
            IsEmpty = true;
            Changes.Raise();
        }
    }
}
