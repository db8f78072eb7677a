using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Host;
using Xunit;

namespace Valmebex.Tests
{
    [Collection("VALMEBEX_HOME")]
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

        /// <summary>
        /// Manage Computers: a computer put in a group is saved to ManageComputers.XML, and the tree
        /// read back from it holds the group beside this computer's dashboard.
        /// </summary>
        [Fact]
        public void ManageComputersSavesAGroupTheTreeReadsBack()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
            using (var form = new Valmebex.Ux.Workloads.Common.Forms.FormManageComputers())
            {
                form.Show();
                var grid = (DataGridView)form.Controls.Find("dataGridViewComputers", true).Single();
                grid.Rows.Add("Lab", "srv1", "CurrentUser", null, "test server");
                ((Button)form.Controls.Find("buttonOk", true).Single()).PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            var nodes = new Valmebex.Ux.Workloads.Common.Objects.TvNodeUtils().LoadNodes();
            var group = nodes.Single(node => node.GroupType == "Group");
            Assert.Equal("Lab", group.GroupName);
            Assert.Equal("srv1", group.TvComputerNodes.Single().ComputerName);
            Assert.Contains(nodes, node => node.GroupType == "Dashboard" && node.GroupName == Environment.MachineName);
        }

        /// <summary>
        /// Forms whose designer reads image lists, error-icon settings and property-grid categories
        /// from their resources build.
        /// </summary>
        [Fact]
        public void FormsBuildFromTheirResources()
        {
            foreach (var type in new[] { typeof(Valmebex.Ux.Wizards.IssueResolverForm), typeof(Valmebex.Ux.Wizards.TsmConfigurationPage3b), typeof(Valmebex.Ux.Workloads.Exchange.Forms.UserExchangeRestore) })
            {
                using ((Control)Activator.CreateInstance(type))
                {
                }
            }
        }

        /// <summary>
        /// The product's snap-in, found in Fm.Ux.dll as the console program finds it: with no licence
        /// installed its root shows the licence message and builds no tree under it.
        /// </summary>
        [Fact]
        public void ProductSnapInWithoutLicenceShowsTheLicenceMessageAndNoTree()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
            var assembly = Assembly.LoadFrom(Path.Combine(Product.Bin, "Fm.Ux.dll"));
            var snapInType = assembly.GetTypes().Single(type => typeof(SnapIn).IsAssignableFrom(type) && !type.IsAbstract);
            var snapIn = (SnapIn)Activator.CreateInstance(snapInType, true);
            using (var window = new ConsoleWindow(snapIn))
            {
                window.Show();
                Application.DoEvents();
                var tree = (TreeView)window.Controls.Find("tree", true).Single();
                Assert.Equal(new Dp.Client.OemLayer().BrandName, tree.Nodes[0].Text);

                tree.SelectedNode = tree.Nodes[0];
                tree.Nodes[0].Expand();
                Application.DoEvents();
                Assert.Contains("FMM50001E_TEXT", window.Controls.Find("message", true).Single().Text);
                Assert.Empty(snapIn.RootNode.Children);
            }
        }
    }
}
