/*
 * UI tests that open the product's management console in a real window and drive it as a user
 * would. Each test writes the files it needs under its own VALMEBEX_HOME, opens a ConsoleWindow
 * around a snap-in with a prepared root node, selects tree nodes by their text and clicks action
 * buttons. Everything is found by polling: Until pumps the message loop until a condition holds or
 * three minutes pass, and Find, Select and the waits for results are built on it. Forms that the
 * product shows modally are handled by timers that WhenShown starts before the click that opens
 * them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Host;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.Ux;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Wizards;
using Valmebex.Ux.Workloads.Common.Forms;
using Xunit;
using ZedGraph;

namespace Valmebex.Tests
{
    /// <summary>
    /// The Manage views of the console, behind its licence check: the product's snap-in with its
    /// root node made as it is when every start-up check passes.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class ConsoleManageTests : IDisposable
    {
        /// <summary>
        /// Restored in Dispose so later tests see the variable as it was; it is null when it was
        /// unset, and setting null removes it again.
        /// </summary>
        readonly string before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own home, and the
        /// constructor points VALMEBEX_HOME at it.
        /// </summary>
        readonly string home = Product.NewHome();
        /// <summary>
        /// The dashboard node's text includes the machine name, so it is built the same way the
        /// product builds it.
        /// </summary>
        static readonly string Dashboard = string.Format(FmString.DashboardTitle, Environment.MachineName);

        public ConsoleManageTests()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
        }

        class CheckedSnapIn : ExtensibleComputerSnapIn
        {
            protected override void OnInitialize()
            {
                var root = new RootScopeNode(true, true, true, true, true, true, true);
                // Makes the root rebuild its tree view each time TreeViewDataXmlRefreshed reports;
                // RootNode is set in ScopeNodeManager as well, so code that reaches the root
                // through the manager sees this one.
                var observer = new FmObserver<bool> { OnNextHandler = async refreshed => await root.RebuildTreeView() };
                observer.Subscribe(root.TreeViewDataXmlRefreshed);
                ScopeNodeManager.RootNode = root;
                RootNode = root;
            }
        }

        static ConsoleWindow Open()
        {
            var window = new ConsoleWindow(new CheckedSnapIn());
            window.Show();
            return window;
        }

        static void Until(Func<bool> done)
        {
            // Fails the test after three minutes; between tries DoEvents lets the window handle
            // its messages, which is what makes the awaited state appear on this thread.
            var end = DateTime.Now.AddMinutes(3);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        static T Find<T>(Control parent, string name = null) where T : Control
        {
            T control = null;
            // Searches every descendant depth first, in Controls order, and keeps the first T
            // whose Name matches; with no name given, any T will do.
            Until(() => (control = Below(parent).OfType<T>().FirstOrDefault(c => name == null || c.Name == name)) != null);
            return control;
        }

        static System.Collections.Generic.IEnumerable<Control> Below(Control parent)
        {
            // Yields each control before its own children, recursing through the whole tree below
            // parent.
            foreach (Control child in parent.Controls)
                foreach (var control in new[] { child }.Concat(Below(child)))
                    yield return control;
        }

        /// <summary>Selects the node at the path below the root, opening the nodes on the way.</summary>
        static void Select(ConsoleWindow window, params string[] path)
        {
            var tree = Find<TreeView>(window, "tree");
            TreeNode node = tree.Nodes[0];
            foreach (string name in path)
            {
                // Children may appear only after the expand is handled, so the child with the
                // given text is waited for. A node that never appears times the test out.
                node.Expand();
                var parent = node;
                Until(() => (node = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name)) != null);
            }
            tree.SelectedNode = node;
        }

        static Button Action(ConsoleWindow window, string text)
        {
            // Gives null when the actions panel has no button with that text, which the tests use
            // to check that an action is absent.
            return Find<Control>(window, "actions").Controls.OfType<Button>().FirstOrDefault(button => button.Text == text);
        }

        /// <summary>Does what is asked with the next form of the type shown, saying OK to message boxes meanwhile.</summary>
        static void WhenShown<T>(Action<T> act) where T : Form
        {
            // Message boxes are recognised by their type name and closed with OK by setting
            // DialogResult; this timer runs only while act runs.
            var boxes = new System.Windows.Forms.Timer { Interval = 200 };
            boxes.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                    box.DialogResult = DialogResult.OK;
            };
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // The first visible form of type T is handled once; the timer stops before act, so
                // the form is not handled twice if it is still open on the next tick.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    boxes.Start();
                    act(form);
                    boxes.Stop();
                }
            };
            // Must be started before the click that shows the form. A modal form keeps the click
            // from returning while it runs its own message loop, and these timer ticks still fire
            // inside that loop.
            timer.Start();
        }

        [Fact]
        public void DashboardOpensWithTheChartsOfTheActivityAndTheirActions() => Product.OnWindowsThread(() =>
        {
            // Unix seconds of one day ago; with now at 1700086400, this gives 1700000000. The log
            // then holds one successful operation for the charts to show.
            long yesterday = (long)(DateTime.UtcNow.AddDays(-1) - new DateTime(1970, 1, 1)).TotalSeconds;
            File.WriteAllText(Files.DpSqlXmlLogFile, $"<?xml version=\"1.0\"?>\n<log><operation timestamp=\"{yesterday}\" actionType=\"Legacy Backup\" " +
                "bytes=\"1000\" status=\"Successful\"><components><component>SalesDb</component></components></operation></log>\n");
            using (var window = Open())
            {
                Select(window, Dashboard);
                var chart = Find<ZedGraphControl>(window, "chartStatus");
                // The single logged operation gives the first curve of the status chart exactly
                // one point.
                Until(() => chart.MasterPane.PaneList[0].CurveList[0].Points.Count == 1);
                Assert.All(new[] { FmString.SaveToFile, FmString.ZoomIn, FmString.Review }, action => Assert.NotNull(Action(window, action)));
            }
        });

        /// <summary>
        /// Manage Computers saved from the dashboard, then from a group, rebuilds the tree with the
        /// group added.
        /// </summary>
        [Fact]
        public void ManageComputersFromTheDashboardOrAGroupRebuildsTheTree() => Product.OnWindowsThread(() =>
        {
            using (var window = Open())
            {
                Select(window, Dashboard);
                // The first pass clicks Manage Computers with the dashboard selected. The Select
                // at its end leaves the new group node selected, so the second pass clicks it from
                // a group.
                foreach (string group in new[] { "Lab", "Lab2" })
                {
                    WhenShown<FormManageComputers>(form =>
                    {
                        Find<DataGridView>(form, "dataGridViewComputers").Rows.Add(group, "srv-" + group, "CurrentUser", null, "test server");
                        Find<Button>(form, "buttonOk").PerformClick();
                    });
                    Until(() => Action(window, FmString.ManageComputers) != null);
                    Action(window, FmString.ManageComputers).PerformClick();
                    // Succeeds only once the rebuilt tree shows the group just saved; otherwise
                    // Until times out.
                    Select(window, "Group - " + group);
                }
            }
        });

        [Fact]
        public void TraceAndLogFileIsListedOnceOpensAndIsDeleted() => Product.OnWindowsThread(() =>
        {
            string log = Files.PathCombine(Folders.DpSqlFolder, "old.log.xml");
            File.WriteAllText(log, "<log>old</log>");
            using (var window = Open())
            {
                Select(window, Dashboard, FmString.Manage, FmString.Diagnostics, FmString.TraceAndLogFiles);
                var grid = Find<DataGridView>(window);
                Until(() => grid.Rows.Count > 0);
                // Single fails if the file is listed twice, or not at all.
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "old.log.xml");

                grid.CurrentCell = row.Cells[0];
                var editor = Find<RichTextBox>(window, "richTextBoxRichTextEditor");
                Until(() => editor.Text.Contains("<log>old</log>"));

                Action(window, FmString.Delete).PerformClick();
                // Deleting must remove both the file on disk and its row in the grid.
                Until(() => !File.Exists(log) && grid.Rows.Cast<DataGridViewRow>().All(r => (string)r.Cells["Name"].Value != "old.log.xml"));
            }
        });

        [Fact]
        public void TraceAndLogFileOpensWithNothingToSave() => Product.OnWindowsThread(() =>
        {
            File.WriteAllText(Files.PathCombine(Folders.DpSqlFolder, "new.log.xml"), "<log>new</log>");
            using (var window = Open())
            {
                Select(window, Dashboard, FmString.Manage, FmString.Diagnostics, FmString.TraceAndLogFiles);
                var grid = Find<DataGridView>(window);
                Until(() => grid.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells["Name"].Value == "new.log.xml"));
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "new.log.xml").Cells[0];
                var editor = Find<RichTextBox>(window, "richTextBoxRichTextEditor");
                Until(() => editor.Text.Contains("<log>new</log>"));

                var toolStrip = Find<ToolStrip>(Find<Valmebex.Ux.TracesAndLogs.RichTextEditor>(window));
                // The file has just been opened and nothing has been edited, so its save button
                // must be disabled.
                Assert.False(toolStrip.Items["saveToolStripButton"].Enabled);
            }
        });

        /// <summary>
        /// Without the task scheduler the view says so and offers no wizard; with `schtasks /service`
        /// running, the wizard refuses a weekly timing with no day, gives a daily one no days, and a task
        /// made with it is listed.
        /// </summary>
        [Fact]
        public void SchedulingNeedsTheSchedulerAndListsTheTaskItsWizardMakes() => Product.OnWindowsThread(() =>
        {
            // This home has no record from the scheduler yet, so the console sees the schedule
            // service as not running.
            using (var window = Open())
            {
                Select(window, Dashboard, FmString.Manage, FmString.Scheduling);
                var list = Find<ListView>(window, "listViewSchedules");
                Until(() => list.Items.Count == 1 && list.Items[0].Text == FmString.TaskSchedulerServiceIsNotRunning);
                Assert.Null(Action(window, FmString.SchedulingWizard));
            }

            var scheduler = Process.Start(new ProcessStartInfo("bash", $"\"{Path.Combine(Product.Root, "start.sh")}\" schtasks /service")
            {
                UseShellExecute = false,
                Environment = { ["VALMEBEX_HOME"] = home }
            });
            try
            {
                Until(() => new ServiceController("schedule").Status == ServiceControllerStatus.Running);
                using (var window = Open())
                {
                    Select(window, Dashboard, FmString.Manage, FmString.Scheduling);
                    var list = Find<ListView>(window, "listViewSchedules");
                    string task = null;
                    var faults = new System.Collections.Generic.List<string>();
                    WhenShown<WizardFormBase>(wizard =>
                    {
                        task = Find<TextBox>(wizard, "textBoxName").Text;
                        foreach (string page in new[] { "page2", "page3", "page4" })
                        {
                            // Layout faults of each page are gathered before moving on, so one bad
                            // page does not stop the walk.
                            faults.AddRange(ConsoleTests.LayoutFaults(wizard));
                            // At this point the wizard is on page2, the timing page. Next with
                            // Weekly and no day chosen must keep it there; then Daily is chosen
                            // and the walk goes on.
                            if (page == "page3")
                            {
                                Find<RadioButton>(wizard, "radioButtonWeekly").Checked = true;
                                Find<Button>(wizard, "buttonNext").PerformClick();
                                if (wizard.CurrentPage.Name != "page2")
                                {
                                    faults.Add("a weekly schedule with no day went past its timing page");
                                    Find<Button>(wizard, "buttonPrevious").PerformClick();
                                }
                                Find<RadioButton>(wizard, "radioButtonDaily").Checked = true;
                            }
                            // Still on page3 here; its only text box is filled before moving to
                            // page4.
                            if (page == "page4")
                                wizard.CurrentPage.Controls.OfType<TextBox>().Single().Text = "Get-DpSqlComponent";
                            Find<Button>(wizard, "buttonNext").PerformClick();
                            Until(() => wizard.CurrentPage.Name == page);
                        }
                        // The page4 summary must show an empty Days line for a daily schedule.
                        if (!wizard.CurrentPage.Controls.OfType<TextBox>().Single().Lines.Contains(FmString.Days + ": "))
                            faults.Add("a daily schedule is given days");
                        Find<Button>(wizard, "buttonFinish").PerformClick();
                    });
                    Until(() => Action(window, FmString.SchedulingWizard) != null);
                    Action(window, FmString.SchedulingWizard).PerformClick();
                    // task is set inside the wizard handler, so this also waits until the wizard
                    // has run and its task shows in the list.
                    Until(() => task != null && list.Items.Cast<ListViewItem>().Any(item => item.Text == task));
                    Assert.Empty(faults);
                }
            }
            finally
            {
                // Stops the scheduler even when an assertion fails, so it does not keep running
                // after the test.
                scheduler.Kill();
                scheduler.WaitForExit();
            }
        });
    }
}
