// Stand-in for the MMC 3.0 console window (the frame mmc.exe shows around a snap-in): the scope-node
// tree on the left, the selected node's views in the middle, and on the right the actions of the node,
// of its view and of what is selected in the view. It calls the snap-in's On... methods as MMC does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Host
{
    /// <summary>
    /// Unlike mmc.exe, which also offers a node's actions and enabled standard verbs in its
    /// right-click menu, this stub has no context menus; the actions pane built by ShowActions is
    /// the only way to run an action.
    /// </summary>
    public sealed class ConsoleWindow : Form
    {
        readonly NamespaceSnapInBase _snapIn;
        readonly TreeView _tree = new TreeView { Name = "tree", Dock = DockStyle.Left, Width = 280, HideSelection = false };
        readonly TabControl _views = new TabControl { Name = "views", Dock = DockStyle.Fill };
        readonly FlowLayoutPanel _actions = new FlowLayoutPanel
        {
            Name = "actions", Dock = DockStyle.Right, Width = 240, FlowDirection = FlowDirection.TopDown,
            WrapContents = false, AutoScroll = true, BackColor = SystemColors.Window
        };
        readonly ToolTip _toolTip = new ToolTip();
        readonly ToolStripStatusLabel _status = new ToolStripStatusLabel("Ready");
        readonly Dictionary<ScopeNode, TreeNode> _treeNodes = new Dictionary<ScopeNode, TreeNode>();
        readonly Dictionary<Tuple<ScopeNode, ViewDescription>, FormView> _openViews = new Dictionary<Tuple<ScopeNode, ViewDescription>, FormView>();
        ScopeNode _shownNode;
        List<ViewDescription> _shownDescriptions = new List<ViewDescription>();
        List<ActionEntry> _shownActions = new List<ActionEntry>();
        View _shownView;
        int _imageCount = -1;
        int _syncPending;
        bool _building;

        /// <summary>Starts the snap-in (OnInitialize) and shows its root node.</summary>
        public ConsoleWindow(NamespaceSnapInBase snapIn)
        {
            _snapIn = snapIn;
            Text = "Console";
            Size = new Size(1200, 760);
            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(_status);
            Controls.Add(_views);
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(_actions);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(_tree);
            Controls.Add(statusStrip);
            _tree.BeforeExpand += (sender, e) => Expand(e.Node);
            _tree.AfterSelect += (sender, e) => ShowNode(e.Node.Tag as ScopeNode);
            _views.SelectedIndexChanged += (sender, e) => ShowView();
            snapIn.Console = new Advanced.Console(this);
            Changes.Raised += OnChanged;
            Run(snapIn.OnInitialize);
            Sync();
        }

        internal T OnUiThread<T>(Func<T> call)
        {
            return IsHandleCreated && InvokeRequired ? (T)Invoke(call) : call();
        }

        internal void ShowStatus(string message, bool succeeded)
        {
            OnUiThread(() =>
            {
                _status.Text = message;
                _status.ForeColor = succeeded ? SystemColors.ControlText : Color.DarkRed;
                return 0;
            });
        }

        /// <summary>Selects the node in the tree, opening the nodes above it.</summary>
        internal void Select(ScopeNode node)
        {
            OnUiThread(() =>
            {
                var above = new Stack<ScopeNode>();
                for (var parent = node.Parent; parent != null; parent = parent.Parent)
                    above.Push(parent);
                foreach (var parent in above)
                    if (_treeNodes.TryGetValue(parent, out var treeNode))
                        treeNode.Expand();
                Sync();
                if (_treeNodes.TryGetValue(node, out var selected))
                    _tree.SelectedNode = selected;
                return 0;
            });
        }

        AsyncStatus NewAsyncStatus()
        {
            return new AsyncStatus(_snapIn.Console);
        }

        /// <summary>Runs a call into the snap-in; what it throws goes to the status bar and stderr.</summary>
        void Run(MethodInvoker call)
        {
            // MMC reports an exception that a snap-in lets escape in its own error dialog, where
            // the user chooses whether to go on; this stub shows no dialog, writes the exception
            // to stderr, puts its message in dark red in the status bar and carries on as if the
            // call had returned.
            try
            {
                call();
            }
            catch (Exception exception)
            {
                System.Console.Error.WriteLine(exception);
                ShowStatus(exception.Message, false);
            }
        }

        void OnChanged()
        {
            if (IsHandleCreated && Interlocked.Exchange(ref _syncPending, 1) == 0)
                BeginInvoke((MethodInvoker)Sync);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            OnChanged();
        }

        protected override void Dispose(bool disposing)
        {
            Changes.Raised -= OnChanged;
            base.Dispose(disposing);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (var view in _openViews.Values)
                Run(() => view.OnShutdown(new SyncStatus()));
            Run(() => _snapIn.OnShutdown(NewAsyncStatus()));
            base.OnFormClosed(e);
        }

        /// <summary>Brings the tree, the view and the actions up to date with the snap-in's nodes.</summary>
        void Sync()
        {
            Interlocked.Exchange(ref _syncPending, 0);
            var images = _snapIn.SmallImages.Images;
            if (images.Count != _imageCount)
            {
                _imageCount = images.Count;
                _tree.ImageList = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
                _tree.ImageList.Images.AddRange(images.ToArray());
            }
            var root = _snapIn.RootNode;
            if (root != null && (_tree.Nodes.Count == 0 || _tree.Nodes[0].Tag != root))
            {
                _tree.Nodes.Clear();
                _tree.Nodes.Add(TreeNodeOf(root));
                _tree.SelectedNode = _tree.Nodes[0];
            }
            if (_tree.Nodes.Count > 0)
                SyncNode(_tree.Nodes[0]);
            Text = (root?.DisplayName ?? "Console") + " - Console";
            var selected = _tree.SelectedNode?.Tag as ScopeNode;
            if (selected != _shownNode || (selected != null && !selected.ViewDescriptions.SequenceEqual(_shownDescriptions)))
                ShowNode(selected);
            else
                ShowActions();
        }

        TreeNode TreeNodeOf(ScopeNode node)
        {
            if (!_treeNodes.TryGetValue(node, out var treeNode))
                _treeNodes[node] = treeNode = new TreeNode { Tag = node };
            return treeNode;
        }

        /// <summary>A node not yet expanded shows a placeholder child, so that it can be expanded.</summary>
        void SyncNode(TreeNode treeNode)
        {
            var node = (ScopeNode)treeNode.Tag;
            if (treeNode.Text != (node.DisplayName ?? ""))
                treeNode.Text = node.DisplayName ?? "";
            treeNode.ImageIndex = node.ImageIndex;
            treeNode.SelectedImageIndex = node.SelectedImageIndex;
            var shown = treeNode.Nodes.Cast<TreeNode>().ToList();
            if (node.Expanded)
            {
                var wanted = node.Children.Select(TreeNodeOf).ToList();
                if (!shown.SequenceEqual(wanted))
                {
                    treeNode.Nodes.Clear();
                    treeNode.Nodes.AddRange(wanted.ToArray());
                }
                foreach (var child in wanted)
                    SyncNode(child);
            }
            else if ((!node.HideExpandIcon || node.Children.Count > 0) != (shown.Count == 1 && shown[0].Tag == null))
            {
                treeNode.Nodes.Clear();
                if (!node.HideExpandIcon || node.Children.Count > 0)
                    treeNode.Nodes.Add(new TreeNode("..."));
            }
        }

        /// <summary>MMC asks a node for its children (OnExpand) once, when it is first expanded or selected.</summary>
        void EnsureExpanded(ScopeNode node)
        {
            if (node.Expanded)
                return;
            node.Expanded = true;
            Run(() => node.OnExpand(NewAsyncStatus()));
        }

        void Expand(TreeNode treeNode)
        {
            if (treeNode.Tag is ScopeNode node)
            {
                EnsureExpanded(node);
                SyncNode(treeNode);
            }
        }

        /// <summary>Shows one tab per view of the node, opening the default one.</summary>
        void ShowNode(ScopeNode node)
        {
            HideView();
            _shownNode = node;
            if (node != null)
                EnsureExpanded(node);
            _shownDescriptions = node?.ViewDescriptions.ToList() ?? new List<ViewDescription>();
            _building = true;
            _views.TabPages.Clear();
            foreach (var description in _shownDescriptions)
                _views.TabPages.Add(new TabPage(description.DisplayName ?? "") { Tag = description });
            if (_views.TabPages.Count > 0)
                _views.SelectedIndex = Math.Max(0, Math.Min(node.ViewDescriptions.DefaultIndex, _views.TabPages.Count - 1));
            _building = false;
            ShowView();
        }

        void HideView()
        {
            if (_shownView != null)
                Run(_shownView.OnHide);
            _shownView = null;
        }

        void ShowView()
        {
            var page = _views.SelectedTab;
            if (_building)
                return;
            if (page == null || (_shownView != null && _shownView.Description == page.Tag))
            {
                ShowActions();
                return;
            }
            HideView();
            page.Controls.Clear();
            if (page.Tag is MessageViewDescription message)
                page.Controls.Add(MessagePanel(message.DisplayName, message.BodyText, message.IconId));
            else if (page.Tag is FormViewDescription description)
            {
                var view = OpenView(_shownNode, description, page);
                if (view != null)
                {
                    view.Control.Dock = DockStyle.Fill;
                    page.Controls.Add(view.Control);
                    _shownView = view;
                    Run(view.OnShow);
                }
            }
            ShowActions();
        }

        /// <summary>Makes the view and its control once per node and description; a failure shows as an error message.</summary>
        FormView OpenView(ScopeNode node, FormViewDescription description, TabPage page)
        {
            var key = Tuple.Create(node, (ViewDescription)description);
            if (_openViews.TryGetValue(key, out var view))
                return view;
            try
            {
                view = (FormView)Activator.CreateInstance(description.ViewType ?? typeof(FormView), true);
                view.ScopeNode = node;
                view.Description = description;
                view.Control = (Control)Activator.CreateInstance(description.ControlType, true);
                (view.Control as IFormViewControl)?.Initialize(view);
                view.OnInitialize(NewAsyncStatus());
                _openViews[key] = view;
                return view;
            }
            catch (Exception exception)
            {
                var cause = (exception as TargetInvocationException)?.InnerException ?? exception;
                System.Console.Error.WriteLine(cause);
                page.Controls.Add(MessagePanel(description.DisplayName, cause.ToString(), MessageViewIcon.Error));
                return null;
            }
        }

        static Control MessagePanel(string title, string text, MessageViewIcon icon)
        {
            var panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Padding = new Padding(12) };
            var body = new TextBox
            {
                Name = "message", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, BorderStyle = BorderStyle.None,
                ScrollBars = ScrollBars.Vertical, BackColor = SystemColors.Window,
                Text = (text ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine)
            };
            var heading = new Panel { Dock = DockStyle.Top, Height = 44 };
            heading.Controls.Add(new Label
            {
                Dock = DockStyle.Fill, Text = title, TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold)
            });
            var systemIcon = icon == MessageViewIcon.Error ? SystemIcons.Error : icon == MessageViewIcon.Warning ? SystemIcons.Warning
                : icon == MessageViewIcon.Information ? SystemIcons.Information : icon == MessageViewIcon.Question ? SystemIcons.Question : null;
            if (systemIcon != null)
                heading.Controls.Add(new PictureBox { Dock = DockStyle.Left, Width = 44, Image = systemIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.CenterImage });
            panel.Controls.Add(body);
            panel.Controls.Add(heading);
            return panel;
        }

        /// <summary>
        /// The node's actions and standard verbs with its view's, then the view's selection's. The pane is
        /// rebuilt only when what it shows has changed, so a button stays while its click runs.
        /// </summary>
        void ShowActions()
        {
            var entries = new List<ActionEntry>();
            var node = _shownNode;
            var view = _shownView;
            if (node != null)
            {
                entries.Add(new ActionEntry(node.DisplayName, 0));
                AddItems(entries, node.ActionsPaneItems, 0, action => node.OnAction(action, NewAsyncStatus()), action => node.OnSyncAction(action, new SyncStatus()));
                // Of the StandardVerbs that MMC can show, such as Delete, Properties, Rename or
                // Print, this stub shows only Refresh; a node that enables the others gets no
                // button for them here.
                if ((node.EnabledStandardVerbs & StandardVerbs.Refresh) != 0)
                    entries.Add(new ActionEntry("Refresh", null, -1, true, 0, node, () => node.OnRefresh(NewAsyncStatus())));
                if (view != null)
                {
                    AddItems(entries, view.ActionsPaneItems, 0, action => view.OnAction(action, NewAsyncStatus()), action => view.OnSyncAction(action, new SyncStatus()));
                    if (!view.SelectionData.IsEmpty)
                    {
                        entries.Add(new ActionEntry(view.SelectionData.DisplayName, 0));
                        AddItems(entries, view.SelectionData.ActionsPaneItems, 0, action => view.OnSelectionAction(action, NewAsyncStatus()), null);
                    }
                }
            }
            if (entries.SequenceEqual(_shownActions))
                return;
            _shownActions = entries;
            _actions.SuspendLayout();
            foreach (Control control in _actions.Controls.Cast<Control>().ToList())
                control.Dispose();
            foreach (var entry in entries)
                _actions.Controls.Add(entry.MakeControl(_actions.Width - 30, _snapIn.SmallImages.Images, _toolTip, Run));
            _actions.ResumeLayout();
        }

        static void AddItems(List<ActionEntry> entries, IEnumerable<ActionsPaneItem> items, int indent, System.Action<Action> onAction, System.Action<SyncAction> onSyncAction)
        {
            foreach (var item in items.ToList())
            {
                if (item is Action action)
                    entries.Add(new ActionEntry((action.Checked ? "\u2713 " : "") + action.DisplayName, action.Description, action.ImageIndex, action.Enabled, indent, action, () => onAction(action)));
                else if (item is SyncAction syncAction)
                    entries.Add(new ActionEntry(syncAction.DisplayName, syncAction.Description, syncAction.ImageIndex, syncAction.Enabled && onSyncAction != null, indent, syncAction, () => onSyncAction(syncAction)));
                else if (item is ActionGroup group)
                {
                    entries.Add(new ActionEntry(group.DisplayName, indent));
                    AddItems(entries, group.Items, indent + 12, onAction, onSyncAction);
                }
                else if (item is ActionSeparator)
                    entries.Add(new ActionEntry(null, indent));
            }
        }

        /// <summary>One line of the actions pane: a heading, a separator (no text) or an action's button.</summary>
        sealed class ActionEntry : IEquatable<ActionEntry>
        {
            readonly string _text, _description;
            readonly int _imageIndex, _indent;
            readonly bool _enabled;
            readonly object _item;
            readonly MethodInvoker _click;

            public ActionEntry(string heading, int indent)
                : this(heading, null, -1, false, indent, null, null)
            {
            }

            public ActionEntry(string text, string description, int imageIndex, bool enabled, int indent, object item, MethodInvoker click)
            {
                _text = text;
                _description = description;
                _imageIndex = imageIndex;
                _enabled = enabled;
                _indent = indent;
                _item = item;
                _click = click;
            }

            public bool Equals(ActionEntry other)
            {
                return _text == other._text && _description == other._description && _imageIndex == other._imageIndex
                    && _enabled == other._enabled && _indent == other._indent && _item == other._item;
            }

            public Control MakeControl(int width, List<Image> images, ToolTip toolTip, System.Action<MethodInvoker> run)
            {
                if (_click == null && _text == null)
                    return new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Width = width - _indent, Margin = new Padding(3 + _indent, 4, 3, 4) };
                if (_click == null)
                    return new Label
                    {
                        Text = _text, AutoSize = false, Width = width - _indent, Height = 22, TextAlign = ContentAlignment.MiddleLeft,
                        Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), BackColor = SystemColors.ControlLight, Margin = new Padding(3 + _indent, 6, 3, 2)
                    };
                var button = new Button
                {
                    Text = _text, Enabled = _enabled, FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft,
                    Width = width - _indent, Height = 24, Margin = new Padding(3 + _indent, 0, 3, 0),
                    Image = _imageIndex >= 0 && _imageIndex < images.Count ? images[_imageIndex] : null,
                    ImageAlign = ContentAlignment.MiddleLeft, TextImageRelation = TextImageRelation.ImageBeforeText
                };
                button.FlatAppearance.BorderSize = 0;
                button.Click += (sender, e) => run(_click);
                if (!string.IsNullOrEmpty(_description))
                    toolTip.SetToolTip(button, _description);
                return button;
            }
        }
    }
}
