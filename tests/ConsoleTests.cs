/*
 * Tests drive a hosted console window and product forms on the Windows thread through
 * Product.OnWindowsThread. They find controls by name, such as "tree", "views", "message" and
 * "actions", then select, expand or click them and check what nodes, views and dialogs do. One
 * test uses a small snap-in defined here to check expansion, form and message views and actions.
 * The other console tests load the product's snap-in without a licence, or use a licensed root
 * that has a group registered through the Manage Computers form, and check layouts with
 * LayoutFaults, Node and DialogFaults. WaitFor and Application.DoEvents pump messages so that the
 * console's queued work lands before each assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Host;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, and several tests here set the
    /// process-wide VALMEBEX_HOME variable.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class ConsoleTests
    {
        /// <summary>
        /// This GUID string has braces and PageNode's does not; the first test parses PageNode's
        /// string with new Guid and compares it with the NodeType the node reports.
        /// </summary>
        [NodeType("{6A1F2C3D-0000-4000-8000-00000000F01D}")]
        class FolderNode : ScopeNode
        {
            /// <summary>
            /// Counts OnExpand calls; the first test expects exactly 1 after one Expand of the
            /// root.
            /// </summary>
            public int Expansions;
            public object ActionTag;

            /// <summary>
            /// Children are added in this order, and the test expects the tree to list them as
            /// "Page", "Note".
            /// </summary>
            protected override void OnExpand(AsyncStatus status)
            {
                Expansions++;
                Children.Add(new PageNode { DisplayName = "Page" });
                Children.Add(new NoteNode { DisplayName = "Note" });
            }

            protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
            {
                // Keeps the Tag of the clicked action so the test can compare it with the "go" tag
                // given to the root's action.
                ActionTag = action.Tag;
            }
        }

        [NodeType("6A1F2C3D-0000-4000-8000-0000000000A9")]
        class PageNode : ScopeNode
        {
            public PageNode() : base(true)
            {
                // The console builds a PageControl for this view and hands it the FormView through
                // Initialize; the test reaches the node through View.ScopeNode.
                ViewDescriptions.Add(new FormViewDescription { DisplayName = "Page", ViewType = typeof(FormView), ControlType = typeof(PageControl) });
            }
        }

        class PageControl : UserControl, IFormViewControl
        {
            public FormView View;

            public void Initialize(FormView view)
            {
                // Kept so the test can check which scope node the view was built for.
                View = view;
            }
        }

        class NoteNode : ScopeNode
        {
            public NoteNode() : base(true)
            {
                // The test reads this body text back from the control named "message" once the
                // node is selected.
                ViewDescriptions.Add(new MessageViewDescription { DisplayName = "Note", BodyText = "Nothing here yet", IconId = MessageViewIcon.Information });
            }
        }

        class TestSnapIn : SnapIn
        {
            protected override void OnInitialize()
            {
                // This root is the FolderNode that the test casts back to read Expansions and
                // ActionTag.
                RootNode = new FolderNode { DisplayName = "Root" };
                // Action arguments are display name, description, image index and tag; the button
                // text "Go" and the tag "go" are what the test clicks and checks.
                RootNode.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Go", "Goes", 0, "go"));
            }
        }

        [Fact]
        public void ConsoleExpandsNodesShowsTheirViewsAndRunsTheirActions() => Product.OnWindowsThread(() =>
        {
            var snapIn = new TestSnapIn();
            using (var window = new ConsoleWindow(snapIn))
            {
                window.Show();
                var tree = (TreeView)window.Controls.Find("tree", true).Single();
                var root = (FolderNode)snapIn.RootNode;

                // DoEvents after each UI step lets the console process its queued messages before
                // the asserts read state.
                tree.Nodes[0].Expand();
                Application.DoEvents();
                Assert.Equal(1, root.Expansions);
                Assert.Equal(new[] { "Page", "Note" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal(new Guid("6A1F2C3D-0000-4000-8000-0000000000A9"), root.Children[0].NodeType);

                // Selecting the form-view node puts a PageControl in the selected tab of the
                // "views" tab control.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Application.DoEvents();
                var page = ((TabControl)window.Controls.Find("views", true).Single()).SelectedTab.Controls.OfType<PageControl>().Single();
                Assert.Same(root.Children[0], page.View.ScopeNode);

                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Application.DoEvents();
                Assert.Equal("Nothing here yet", window.Controls.Find("message", true).Single().Text);

                // The root is selected again so that its "Go" button is the one shown in the
                // "actions" panel.
                tree.SelectedNode = tree.Nodes[0];
                Application.DoEvents();
                window.Controls.Find("actions", true).Single().Controls.OfType<Button>().Single(button => button.Text == "Go").PerformClick();
                Assert.Equal("go", root.ActionTag);
            }
        });

        /// <summary>
        /// Manage Computers: a computer put in a group is saved to ManageComputers.XML, and the tree
        /// read back from it holds the group beside this computer's dashboard.
        /// </summary>
        [Fact]
        public void ManageComputersSavesAGroupTheTreeReadsBack() => Product.OnWindowsThread(() =>
        {
            // Each test gets a fresh home, so the saved ManageComputers file starts empty.
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
            using (var form = new Valmebex.Ux.Workloads.Common.Forms.FormManageComputers())
            {
                form.Show();
                var grid = (DataGridView)form.Controls.Find("dataGridViewComputers", true).Single();
                // The test expects "Lab" to come back as the group name and "srv1" as its one
                // computer.
                grid.Rows.Add("Lab", "srv1", "CurrentUser", null, "test server");
                ((Button)form.Controls.Find("buttonOk", true).Single()).PerformClick();
                // Clicking OK must both save and set DialogResult.OK.
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // LoadNodes reads the saved file back; the result holds the saved group and a
            // dashboard node named after this machine.
            var nodes = new Valmebex.Ux.Workloads.Common.Objects.TvNodeUtils().LoadNodes();
            var group = nodes.Single(node => node.GroupType == "Group");
            Assert.Equal("Lab", group.GroupName);
            Assert.Equal("srv1", group.TvComputerNodes.Single().ComputerName);
            Assert.Contains(nodes, node => node.GroupType == "Dashboard" && node.GroupName == Environment.MachineName);
        });

        /// <summary>
        /// Forms whose designer reads image lists, error-icon settings and property-grid categories
        /// from their resources build.
        /// </summary>
        [Fact]
        public void FormsBuildFromTheirResources() => Product.OnWindowsThread(() =>
        {
            // Each form is only constructed and disposed; a designer step that fails to read a
            // resource throws and fails the test.
            foreach (var type in new[] { typeof(Valmebex.Ux.Wizards.IssueResolverForm), typeof(Valmebex.Ux.Wizards.TsmConfigurationPage3b), typeof(Valmebex.Ux.Workloads.Exchange.Forms.UserExchangeRestore) })
            {
                using ((Control)Activator.CreateInstance(type))
                {
                }
            }
        });

        [Fact]
        public void BackupStatusDetailsShowTheExpiredCount() => Product.OnWindowsThread(() =>
        {
            // The user control is hosted in a Form so that Show creates handles and its data
            // bindings become active.
            using (var form = new Form { Controls = { new Valmebex.Ux.Workloads.Common.Forms.FormWorkloadTaskStatusDetailsProtect() } })
            {
                form.Show();
                var expired = form.Controls.Find("labelTotalExpired", true).Single();
                ((BindingSource)expired.DataBindings[0].DataSource).DataSource = new Capability.Implementations.Common.TsmTaskStatusDetailsBackup { TotalObjectsFailed = 2, TotalObjectsExpired = 5 };
                Assert.Equal("5", expired.Text);
            }
        });

        /// <summary>
        /// The product's snap-in, found in Fm.Ux.dll as the console program finds it: with no licence
        /// installed its root shows the licence message and builds no tree under it.
        /// </summary>
        [Fact]
        public void ProductSnapInWithoutLicenceShowsTheLicenceMessageAndNoTree() => Product.OnWindowsThread(() =>
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
            var assembly = Assembly.LoadFrom(Path.Combine(Product.Bin, "Fm.Ux.dll"));
            // Single throws unless the assembly holds exactly one concrete SnapIn type.
            var snapInType = assembly.GetTypes().Single(type => typeof(SnapIn).IsAssignableFrom(type) && !type.IsAbstract);
            // The true argument lets Activator use a non-public constructor.
            var snapIn = (SnapIn)Activator.CreateInstance(snapInType, true);
            using (var window = new ConsoleWindow(snapIn))
            {
                window.Show();
                Application.DoEvents();
                var tree = (TreeView)window.Controls.Find("tree", true).Single();
                // The root node's text is the OEM brand name.
                Assert.Equal(new Dp.Client.OemLayer().BrandName, tree.Nodes[0].Text);

                tree.SelectedNode = tree.Nodes[0];
                tree.Nodes[0].Expand();
                Application.DoEvents();
                // With no licence the message view text contains the identifier "FMM50001E_TEXT",
                // and the root gets no children even after Expand.
                Assert.Contains("FMM50001E_TEXT", window.Controls.Find("message", true).Single().Text);
                Assert.Empty(snapIn.RootNode.Children);
            }
        });
            /// <summary>The console as it is when every start-up check passes (no licence is made).</summary>
        internal class LicensedSnapIn : Valmebex.Ux.ExtensibleComputerSnapIn
        {
            /// <summary>
            /// The root is set both on the shared ScopeNodeManager and on the snap-in, so code that
            /// reads ScopeNodeManager.RootNode sees the same node the console shows.
            /// </summary>
            protected override void OnInitialize()
            {
                var root = new Valmebex.Ux.RootScopeNode(true, true, true, true, true, true, true) { DisplayName = "Root" };
                Valmebex.Ux.Parts.Root.ScopeNodeManager.RootNode = root;
                RootNode = root;
            }
        }

        /// <summary>Visible designer controls that overlap a sibling, and visible buttons without a text.</summary>
        internal static IEnumerable<string> LayoutFaults(Control parent)
        {
            // Only visible controls with a name take part; unnamed ones are neither reported nor
            // compared. Overlaps are checked among siblings only, so each overlapping pair is
            // yielded twice: buttons a and b at (0,0,10,10) and (5,5,10,10) give "a overlaps b"
            // and "b overlaps a". Recursion then walks into each shown child.
            var shown = parent.Controls.Cast<Control>().Where(c => c.Visible && c.Name.Length > 0).ToList();
            foreach (var c in shown)
            {
                if (c is ButtonBase && c.Text.Length == 0)
                    yield return c.Name + " has no text";
                foreach (var d in shown.Where(d => d != c && c.Bounds.IntersectsWith(d.Bounds)))
                    yield return c.Name + " overlaps " + d.Name;
                foreach (var fault in LayoutFaults(c))
                    yield return fault;
            }
        }

        static void WaitFor(Func<bool> done, int seconds)
        {
            // Pumps messages every 20 ms until done() is true or the time runs out, and returns
            // quietly either way, so callers assert afterwards. WaitFor(() => false, 1) simply
            // pumps for one second.
            for (var end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        static TreeNode Node(ConsoleWindow window, params string[] path)
        {
            // The path starts below the first top-level tree node, so names are relative to the
            // console root.
            var nodes = ((TreeView)window.Controls.Find("tree", true).Single()).Nodes[0].Nodes;
            TreeNode node = null;
            foreach (var name in path)
            {
                // Waits up to 10 seconds for each child to appear; Single then throws if the name
                // is absent or duplicated.
                WaitFor(() => nodes.Cast<TreeNode>().Any(n => n.Text == name), 10);
                node = nodes.Cast<TreeNode>().Single(n => n.Text == name);
                node.TreeView.Focus();
                // Each level is selected and expanded before the next name is looked up among its
                // children. An empty path returns null.
                node.TreeView.SelectedNode = node;
                node.Expand();
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>
        /// Runs a node's action and, once its dialog has shown for a while, gathers the layout faults
        /// of each of its pages (the property sheet's list selects them in turn), then closes it.
        /// </summary>
        static List<string> DialogFaults(ConsoleWindow window, string action, Type dialog)
        {
            var faults = new List<string>();
            var shownAt = 0;
            var closed = false;
            // The timer ticks on the UI thread as messages get pumped, so it can inspect the
            // dialog opened by the click below.
            using (var timer = new Timer { Interval = 250 })
            {
                timer.Tick += (sender, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && dialog.IsInstanceOfType(f));
                    // The first tick that finds the dialog only records the time; later ticks
                    // return until 2000 ms have passed. With the dialog first seen at tick 10000,
                    // ticks before 12000 return and the first one at or after it does the checks.
                    if (form == null || (shownAt == 0 && (shownAt = Environment.TickCount) != 0) || Environment.TickCount - shownAt < 2000)
                        return;
                    // Stopped first so that the long work below does not get re-entered by further
                    // ticks.
                    timer.Stop();
                    // Pages are the items of any ListView named "listView1"; a dialog with no such
                    // list yields no pages.
                    var pages = form.Controls.Find("listView1", true).OfType<ListView>().SelectMany(list => list.Items.Cast<ListViewItem>()).ToList();
                    foreach (var page in pages)
                    {
                        page.Selected = true;
                        // Pumps for a second so that the page picked by the selection is laid out
                        // before it is checked.
                        WaitFor(() => false, 1);
                        faults.AddRange(LayoutFaults(form).Select(fault => page.Text + ": " + fault));
                    }
                    // The form is checked once more after the page loop, so a dialog without a
                    // page list is still checked. Distinct below drops faults repeated across
                    // pages.
                    faults.AddRange(LayoutFaults(form));
                    form.Close();
                    closed = true;
                };
                timer.Start();
                // Single throws if no action button has exactly this text.
                window.Controls.Find("actions", true).Single().Controls.OfType<Button>().Single(b => b.Text == action).PerformClick();
                WaitFor(() => closed, 60);
            }
            // closed stays false if the dialog never showed within 60 seconds.
            Assert.True(closed, dialog.Name + " did not show");
            return faults.Distinct().ToList();
        }

        /// <summary>
        /// Behind the licence check: the group view opens, its Commands tab runs a cmdlet and shows
        /// the databases it lists, and the wizard, property sheet and mail dialog the console's jobs
        /// open lay their controls out apart, every button with a text.
        /// </summary>
        [Fact]
        public void ConsoleViewsAndDialogsLayOutTheirControlsAndTheCommandsTabRunsACmdlet() => Product.OnWindowsThread(() =>
        {
            var home = Product.NewHome();
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
            // An empty db1.mdf under sql/INST1/db1 in the new home; the Commands-tab cmdlet for
            // INST1 is expected to list db1.
            Directory.CreateDirectory(Path.Combine(home, "sql", "INST1", "db1"));
            File.WriteAllText(Path.Combine(home, "sql", "INST1", "db1", "db1.mdf"), "");
            using (var form = new Valmebex.Ux.Workloads.Common.Forms.FormManageComputers())
            {
                form.Show();
                ((DataGridView)form.Controls.Find("dataGridViewComputers", true).Single()).Rows.Add("Lab", Environment.MachineName, "CurrentUser", null, "");
                ((Button)form.Controls.Find("buttonOk", true).Single()).PerformClick();
            }

            using (var window = new ConsoleWindow(new LicensedSnapIn()))
            {
                window.Show();
                Node(window, "Group - Lab");
                WaitFor(() => window.Controls.Find("tabControlGroupStatus", true).Any(), 30);
                ((TabControl)window.Controls.Find("tabControlGroupStatus", true).Single()).SelectedIndex = 2;
                WaitFor(() => false, 1);
                var view = window.Controls.Find("views", true).Single();
                Assert.Empty(LayoutFaults(view));

                var output = window.Controls.Find("richTextBoxOutput", true).Single();
                window.Controls.Find("richTextBoxCmd", true).Single().Text = "Get-DpSqlComponent -SqlServer INST1";
                // Runs the command typed in richTextBoxCmd; its output appears in
                // richTextBoxOutput, polled for up to 120 seconds.
                window.Controls.Find("toolStrip3", true).OfType<ToolStrip>().Single().Items["toolStripButtonExecute"].PerformClick();
                WaitFor(() => output.Text.Contains("db1"), 120);
                Assert.Contains("db1", output.Text);

                // The dashboard node's text is the resource title formatted with this machine's
                // name.
                var dashboard = string.Format(Valmebex.Resources.Messages.FmString.DashboardTitle, Environment.MachineName);
                Node(window, dashboard);
                Assert.Empty(DialogFaults(window, "PropertiesShortcut", typeof(Valmebex.Ux.Parts.Forms.FormFcmProperties)));
                // Diagnostics is reached from the dashboard through the Manage node.
                Node(window, dashboard, "Manage", "Diagnostics");
                Assert.Empty(DialogFaults(window, "EmailSupportFiles", typeof(Valmebex.Forms.FormSendMail)));
            }
        });
    }
}
