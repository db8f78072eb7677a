using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Host;
using Xunit;

namespace Valmebex.Tests
{
    public class ConsoleTests
    {
        [NodeType("{6A1F2C3D-0000-4000-8000-00000000F01D}")]
        class FolderNode : ScopeNode
        {
            public int Expansions;
            public object ActionTag;

            protected override void OnExpand(AsyncStatus status)
            {
                Expansions++;
                Children.Add(new PageNode { DisplayName = "Page" });
                Children.Add(new NoteNode { DisplayName = "Note" });
            }

            protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
            {
                ActionTag = action.Tag;
            }
        }

        [NodeType("6A1F2C3D-0000-4000-8000-0000000000A9")]
        class PageNode : ScopeNode
        {
            public PageNode() : base(true)
            {
                ViewDescriptions.Add(new FormViewDescription { DisplayName = "Page", ViewType = typeof(FormView), ControlType = typeof(PageControl) });
            }
        }

        class PageControl : UserControl, IFormViewControl
        {
            public FormView View;

            public void Initialize(FormView view)
            {
                View = view;
            }
        }

        class NoteNode : ScopeNode
        {
            public NoteNode() : base(true)
            {
                ViewDescriptions.Add(new MessageViewDescription { DisplayName = "Note", BodyText = "Nothing here yet", IconId = MessageViewIcon.Information });
            }
        }

        class TestSnapIn : SnapIn
        {
            protected override void OnInitialize()
            {
                RootNode = new FolderNode { DisplayName = "Root" };
                RootNode.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Go", "Goes", 0, "go"));
            }
        }

        [Fact]
        public void ConsoleExpandsNodesShowsTheirViewsAndRunsTheirActions()
        {
            var snapIn = new TestSnapIn();
            using (var window = new ConsoleWindow(snapIn))
            {
                window.Show();
                var tree = (TreeView)window.Controls.Find("tree", true).Single();
                var root = (FolderNode)snapIn.RootNode;

                tree.Nodes[0].Expand();
                Application.DoEvents();
                Assert.Equal(1, root.Expansions);
                Assert.Equal(new[] { "Page", "Note" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal(new Guid("6A1F2C3D-0000-4000-8000-0000000000A9"), root.Children[0].NodeType);

                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Application.DoEvents();
                var page = ((TabControl)window.Controls.Find("views", true).Single()).SelectedTab.Controls.OfType<PageControl>().Single();
                Assert.Same(root.Children[0], page.View.ScopeNode);

                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Application.DoEvents();
                Assert.Equal("Nothing here yet", window.Controls.Find("message", true).Single().Text);

                tree.SelectedNode = tree.Nodes[0];
                Application.DoEvents();
                window.Controls.Find("actions", true).Single().Controls.OfType<Button>().Single(button => button.Text == "Go").PerformClick();
                Assert.Equal("go", root.ActionTag);
            }
        }
    }
}
