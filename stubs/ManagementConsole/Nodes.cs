// Stand-in for MMC 3.0's Microsoft.ManagementConsole scope nodes (Node, ScopeNode, NodeTypeAttribute,
// shared data): only the members the console snap-in uses. The console window calls the On...
// methods when the user expands a node or picks one of its actions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NodeTypeAttribute : Attribute
    {
        public NodeTypeAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }

        public string Description { get; set; }
    }

    [Flags]
    public enum StandardVerbs
    {
        Properties = 0x10,
        Rename = 0x20,
        Refresh = 0x40
    }

    public enum DragAndDropVerb
    {
        None,
        Copy,
        Move
    }

    public abstract class Node
    {
        string _displayName;
        int _imageIndex;
        int? _selectedImageIndex;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (LanguageIndependentName == null)
                    LanguageIndependentName = value;
                _displayName = value;
                Changes.Raise();
            }
        }

        /// <summary>The first display name the node was given; later renames leave it.</summary>
        public string LanguageIndependentName { get; private set; }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Changes.Raise(); }
        }

        public int SelectedImageIndex
        {
            get { return _selectedImageIndex ?? _imageIndex; }
            set { _selectedImageIndex = value; Changes.Raise(); }
        }

        public string HelpTopic { get; set; }

        public object Tag { get; set; }

        public WritableSharedData SharedData { get; } = new WritableSharedData();

        /// <summary>The GUID of the node's class in its [NodeType] attribute (empty without one).</summary>
        public Guid NodeType
        {
            get
            {
                var attribute = (NodeTypeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NodeTypeAttribute));
                return attribute == null ? Guid.Empty : new Guid(attribute.Guid);
            }
        }

        internal NamespaceSnapInBase OwnSnapIn;

        public abstract NamespaceSnapInBase SnapIn { get; }
    }

    public class ScopeNode : Node
    {
        public ScopeNode()
            : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            Children = new ScopeNodeCollection(this);
        }

        internal bool HideExpandIcon { get; }

        /// <summary>Set once the console has called OnExpand.</summary>
        internal bool Expanded;

        public ScopeNode Parent { get; internal set; }

        public override NamespaceSnapInBase SnapIn
        {
            get { return OwnSnapIn ?? Parent?.SnapIn; }
        }

        public ScopeNodeCollection Children { get; }

        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        public ViewDescriptionCollection ViewDescriptions { get; } = new ViewDescriptionCollection();

        StandardVerbs _enabledStandardVerbs;

        public StandardVerbs EnabledStandardVerbs
        {
            get { return _enabledStandardVerbs; }
            set { _enabledStandardVerbs = value; Changes.Raise(); }
        }

        protected internal virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
        }

        protected internal virtual void OnCut(AsyncStatus status)
        {
        }

        protected internal virtual void OnDelete(SyncStatus status)
        {
        }

        protected internal virtual void OnExpand(AsyncStatus status)
        {
        }

        protected internal virtual bool OnExpandFromLoad(SyncStatus status)
        {
            return false;
        }

        protected internal virtual byte[] OnGetSharedData(WritableSharedDataItem item, SyncStatus status)
        {
            return null;
        }

        protected internal virtual bool OnPaste(SharedData data, DragAndDropVerb pasteType, SyncStatus status)
        {
            return false;
        }

        protected internal virtual void OnPrint(SyncStatus status)
        {
        }

        protected internal virtual void OnRefresh(AsyncStatus status)
        {
        }

        protected internal virtual void OnRename(string newText, SyncStatus status)
        {
        }

        protected internal virtual void OnSharedDataChangeRequested(WritableSharedDataItem item, byte[] newValue, AsyncStatus status)
        {
        }

        protected internal virtual void OnSyncAction(SyncAction action, SyncStatus status)
        {
        }
    }

    /// <summary>A node's children; adding one makes the node its parent.</summary>
    public sealed class ScopeNodeCollection : ObservableCollection<ScopeNode>
    {
        internal ScopeNodeCollection(ScopeNode owner)
        {
            CollectionChanged += (sender, e) =>
            {
                foreach (ScopeNode node in e.NewItems ?? new ScopeNode[0])
                    node.Parent = owner;
                Changes.Raise();
            };
        }

        public void AddRange(ScopeNode[] nodes)
        {
            foreach (var node in nodes)
                Add(node);
        }
    }

    public class SharedData
    {
        internal readonly List<WritableSharedDataItem> Items = new List<WritableSharedDataItem>();
    }

    /// <summary>The data a node offers other snap-ins, by clipboard format.</summary>
    public sealed class WritableSharedData : SharedData
    {
        public void Add(WritableSharedDataItem item)
        {
            Items.Add(item);
        }
    }

    public sealed class WritableSharedDataItem
    {
        /// <summary>
        /// requiresCallback is dropped in this stub, so nothing records it, while in MMC this flag
        /// decides whether the data comes from the node's OnGetSharedData.
        /// </summary>
        public WritableSharedDataItem(string clipboardFormatId, bool requiresCallback)
        {
            ClipboardFormatId = clipboardFormatId;
        }

        public string ClipboardFormatId { get; }
    }

    /// <summary>Property pages a node adds; the console's property sheets are the snap-in's own forms.</summary>
    public sealed class PropertyPageCollection
    {
        /// <summary>
        /// This stub's collection has no members and holds no pages, unlike MMC, where a snap-in
        /// adds PropertyPage objects that the console shows in a property sheet.
        /// </summary>
        internal PropertyPageCollection()
        {
        }
    }
}
