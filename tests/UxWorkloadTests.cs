/*
 * Drives the console's Exchange and file-system workload views, their command line and their
 * property sheets end to end. The constructor lays out a fresh home with client configuration
 * files, two file-system volumes and two databases holding one mailbox each, and registers a
 * compiled store.exe as the service's image. It then starts a timer that answers modal boxes, and
 * on the windows thread opens the console and selects down to ProtectAndRecoverData; Dispose
 * closes both on that same thread. Tests work through Select, Act, Rows and Wait, which poll while
 * the message loop runs, and check results in the home's files or in WorkloadTaskManager.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.ManagementConsole.Host;
using Microsoft.Win32;
using Valmebex.Ux;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Exchange.Forms;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The console's workload views behind the licence check, through the console stand-in, on
    /// Exchange databases and volumes laid out in a home of the test's own as the console finds them.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class UxWorkloadTests : IDisposable
    {
        /// <summary>The snap-in as it starts when every start-up check passes.</summary>
        class CheckedSnapIn : ExtensibleComputerSnapIn
        {
            /// <summary>
            /// All seven flags are true, matching the start-up state in which every check passes.
            /// </summary>
            protected override void OnInitialize()
            {
                var root = new RootScopeNode(true, true, true, true, true, true, true) { DisplayName = "Root" };
                ScopeNodeManager.RootNode = root;
                RootNode = root;
            }
        }

        /// <summary>
        /// Each test instance gets a fresh home through the field initializer.
        /// </summary>
        readonly string home = Product.NewHome();
        /// <summary>
        /// The server folder holds the DB1 and DB2 mailbox trees laid out below.
        /// </summary>
        readonly string server;
        ConsoleWindow window;
        /// <summary>
        /// The timer is started on the windows thread, so its ticks run there while tests pump
        /// messages.
        /// </summary>
        readonly System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
        /// <summary>
        /// lastBox keeps the caption of the last box answered, so tests can tell which box
        /// appeared.
        /// </summary>
        string lastBox;

        public UxWorkloadTests()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
            server = Path.Combine(home, "exchange", Environment.MachineName);
            // The image path is quoted and points at a store.exe compiled with the given file
            // version.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MSExchangeIS"))
                key.SetValue("ImagePath", "\"" + Exe("store.exe", "15.0.1497.2") + "\"");
            // Each file's content is its own relative path. For example, fs/vol2/b.txt holds
            // "fs/vol2/b.txt", which lets a restore be checked by content.
            foreach (var file in new[] { "TDPExchange/tdpexc.cfg", "fs/vol1/docs/a.txt", "fs/vol2/b.txt",
                                         "exchange/" + Environment.MachineName + "/DB1/mailboxes/alice/inbox.msg", "exchange/" + Environment.MachineName + "/DB2/mailboxes/carol/inbox.msg" })
                Lay(file, file);
            File.Copy(Path.Combine(Product.Bin, "tdpexcc.exe"), Path.Combine(home, "TDPExchange/tdpexcc.exe"));

            // Message boxes and the backup server's password prompt are answered Yes or OK; their captions are kept.
            answer.Tick += (sender, e) =>
            {
                // Property sheets are left to the sheet callback of Act. Forms are not marked, so
                // a box still open on the next tick is clicked again.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !(f is FormProperties)).ToList())
                {
                    // The caption is stored before clicking; ?. skips a box that has no Yes or OK
                    // button.
                    lastBox = form.Text;
                    Buttons(form).FirstOrDefault(b => b.Text == "Yes" || b.Text == "&Yes" || b.Text == "OK")?.PerformClick();
                }
            };
            // The window is made on the shared windows thread, where Product requires every window
            // to live.
            Product.OnWindowsThread(() =>
            {
                answer.Start();
                window = new ConsoleWindow(new CheckedSnapIn());
                window.Show();
                // Each Select waits for its node to appear, then expands it so the next level
                // loads.
                Select("Root");
                Select("DashboardTitle");
                Select("ProtectAndRecoverData");
            });
        }

        /// <summary>
        /// The timer and window are disposed on the thread that owns them.
        /// </summary>
        public void Dispose() => Product.OnWindowsThread(() =>
        {
            answer.Dispose();
            window.Dispose();
        });

        void Lay(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(home, path)));
            File.WriteAllText(Path.Combine(home, path), text);
        }

        /// <summary>A program file carrying the given file version, as the console reads it.</summary>
        string Exe(string path, string fileVersion)
        {
            path = Path.Combine(home, path);
            // The stub program carries only an AssemblyFileVersion attribute, which is the value
            // the console reads.
            new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = path, GenerateExecutable = true },
                "[assembly: System.Reflection.AssemblyFileVersion(\"" + fileVersion + "\")] class P { static void Main() { } }");
            return path;
        }

        static System.Collections.Generic.IEnumerable<Button> Buttons(Control control)
        {
            // Returns buttons depth first: each child if it is a button, then the buttons below
            // it.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c as Button }.Where(b => b != null).Concat(Buttons(c)));
        }

        /// <summary>
        /// Unlike Pump in the SQL tests, Wait returns the final result instead of asserting, so
        /// callers choose whether a timeout fails the test.
        /// </summary>
        static bool Wait(Func<bool> done, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        T Find<T>(Control within, string name) where T : Control
        {
            // Returns the first visible control with that name and type anywhere below, or null,
            // which the waits treat as not ready yet.
            return within.Controls.Find(name, true).OfType<T>().FirstOrDefault(c => c.Visible);
        }

        TreeNode Node(TreeNodeCollection nodes, string text)
        {
            // Returns the first node, in depth-first order, whose text starts with the given text,
            // or null.
            return nodes.Cast<TreeNode>().Select(n => n.Text.StartsWith(text) ? n : Node(n.Nodes, text)).FirstOrDefault(n => n != null);
        }

        void Select(string text)
        {
            var tree = Find<TreeView>(window, "tree");
            // The node may appear only after its parent has loaded, so the wait fails with the
            // missing text.
            Assert.True(Wait(() => Node(tree.Nodes, text) != null), text);
            tree.SelectedNode = Node(tree.Nodes, text);
            tree.SelectedNode.Expand();
        }

        /// <summary>Clicks the action once it is offered and no task runs; a property sheet it opens is worked by sheet.</summary>
        void Act(string text, Action<FormProperties> sheet = null)
        {
            Button button = null;
            // Waits until no task is running and an enabled button whose text ends with text is
            // offered, then keeps that button.
            Assert.True(Wait(() => Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount == 0 && (button = Buttons(Find<FlowLayoutPanel>(window, "actions")).FirstOrDefault(b => b.Text.EndsWith(text) && b.Enabled)) != null), text);
            // The timer finds a visible property sheet and stops before calling sheet, so the
            // sheet's own waits do not call it again.
            var opened = new System.Windows.Forms.Timer { Interval = 200 };
            opened.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<FormProperties>().FirstOrDefault(f => f.Visible);
                if (form == null || sheet == null)
                    return;
                opened.Stop();
                sheet(form);
            };
            opened.Start();
            button.PerformClick();
            // The timer is stopped after the click in case no sheet ever opened.
            opened.Stop();
        }

        DataGridView Rows(string grid, int count)
        {
            DataGridView view = null;
            // Waits for a visible grid with exactly count rows and returns it.
            Assert.True(Wait(() => (view = Find<DataGridView>(window, grid)) != null && view.Rows.Count == count), grid);
            return view;
        }

        /// <summary>The file-system node, which RecoverDataScopeNode adds only with a product licence, as it is added with one.</summary>
        void AddFileSystemNode()
        {
            // GetWorkloads()[0] throws if the refreshed manager reports no workload.
            var fs = new Dp.Client.FsManager();
            fs.Refresh();
            ((RecoverDataScopeNode)Node(Find<TreeView>(window, "tree").Nodes, "ProtectAndRecoverData").Tag).Children.Add(new DataWorkloadScopeNode { DisplayName = "FileSystem", Tag = fs.GetWorkloads()[0] });
        }

        void Recover()
        {
            // Tab 1 is the recover view.
            Find<TabControl>(window, "tabControl1").SelectedIndex = 1;
        }

        [Fact]
        public void ExchangeMailboxIsRestoredFromItsBackupAndAnEmptyNameIsRefused() => Product.OnWindowsThread(() =>
        {
            Select("ExchangeServer");
            // Both databases are selected for one full backup.
            Rows("exchangeBackupItemDataGridView", 2).SelectAll();
            Act("FullBackup");
            Recover();
            // Deleting alice's folder gives the restore something to bring back.
            Directory.Delete(Path.Combine(server, "DB1/mailboxes/alice"), true);
            ((ToolStripDropDownButton)Find<ToolStrip>(window, "toolStrip").Items["toolStripDropDownButtonView"]).DropDownItems[1].PerformClick();
            // The second item of the View drop-down switches the grid to mailboxes.
            var mailboxes = Rows("exchangeMailboxDataGridView", 2);
            var options = (ExchangeBatchMailBoxRestoreOptions)Find<PropertyGrid>(window, "propertyGridMailboxRestore").SelectedObject;

            mailboxes.ClearSelection();
            // With no mailbox selected, Restore is not offered.
            Assert.True(Wait(() => !Buttons(Find<FlowLayoutPanel>(window, "actions")).Any(b => b.Text == "Restore")));
            mailboxes.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["mailboxAlias"].Value.Equals("alice")).Selected = true;
            // A blank mailbox name is refused with a box captioned Error.
            options.Mailbox = " ";
            // lastBox is cleared so the assertion sees only the box raised by this restore.
            lastBox = null;
            Act("Restore");
            Assert.Equal("Error", lastBox);
            mailboxes.ClearSelection();
            mailboxes.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["mailboxAlias"].Value.Equals("alice")).Selected = true;
            // Selecting the row again refills the options with its alias.
            Assert.Equal("alice", options.Mailbox);
            Act("Restore");

            Assert.True(Wait(() => Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount == 0 && File.Exists(Path.Combine(server, "DB1/mailboxes/alice/inbox.msg"))));
            // Index 0 holds the most recent task, the restore.
            Assert.StartsWith("Mailbox alice restored", Valmebex.Tasks.WorkloadTaskManager.TasksDisplayedInUI[0].Messages);
        });

        [Fact]
        public void FileSystemVolumeIsBackedUpAndRestored() => Product.OnWindowsThread(() =>
        {
            AddFileSystemNode();
            Select("FileSystem");
            Rows("fileSystemBackupItemDataGridView", 2).SelectAll();
            Act("FullBackup");
            Assert.True(Wait(() => Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount == 0));
            // b.txt is changed so the restore can be seen putting back its original content.
            Lay("fs/vol2/b.txt", "changed");
            Recover();
            // One backup row is listed for each volume.
            var backups = Rows("fileSystemRestoreItemDataGridView", 2);
            // Refreshed clicks refresh and waits for the row count and for the first backup to no
            // longer be in progress.
            void Refreshed(int count)
            {
                Find<ToolStrip>(window, "toolStrip1").Items["toolStripButtonRefresh"].PerformClick();
                Assert.True(Wait(() => Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount == 0 && backups.Rows.Count == count && !((Capability.Contracts.FileSystem.IFsBackup)backups.Rows[0].DataBoundItem).InProgress));
            }
            // Refresh and the delete's re-query with the second row (vol1's backup) current, as when it is clicked.
            backups.CurrentCell = backups.Rows[1].Cells[0];
            Refreshed(2);
            // The refresh reloaded the grid, so the current cell is set again.
            backups.CurrentCell = backups.Rows[1].Cells[0];
            Assert.Equal("vol1", backups.CurrentCell.Value);
            // vol1's backup is the current row and is the one deleted.
            Act("DeleteBackup");
            // Only vol2's backup is left, and it is made current for the restore.
            Rows("fileSystemRestoreItemDataGridView", 1).CurrentCell = backups.Rows[0].Cells[0];
            Act("Restore");

            // The original content comes back from the backup, as the file's own path.
            Assert.True(Wait(() => File.ReadAllText(Path.Combine(home, "fs/vol2/b.txt")) == "fs/vol2/b.txt"));
            // The deleted backup does not come back after a refresh.
            Refreshed(1);
        });

        /// <summary>A workload shown again with a pending "recover" view opens on the restore tab with the restore panel's actions.</summary>
        [Fact]
        public void APendingRecoverViewShowsTheRestorePanelsActions() => Product.OnWindowsThread(() =>
        {
            Select("ExchangeServer");
            Rows("exchangeBackupItemDataGridView", 2).SelectAll();
            Act("FullBackup");
            Assert.True(Wait(() => Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount == 0));
            Recover();
            ((ToolStripDropDownButton)Find<ToolStrip>(window, "toolStrip").Items["toolStripDropDownButtonView"]).DropDownItems[1].PerformClick();
            Rows("exchangeMailboxDataGridView", 2).Rows[0].Selected = true;
            Assert.True(Wait(() => Buttons(Find<FlowLayoutPanel>(window, "actions")).Any(b => b.Text == "Restore")));
            // The view is moved back to the protect tab before the pending view is set.
            Find<TabControl>(window, "tabControl1").SelectedIndex = 0;
            ((Valmebex.Model.IDataWorkload)((Microsoft.ManagementConsole.ScopeNode)Node(Find<TreeView>(window, "tree").Nodes, "ExchangeServer").Tag).Tag).ViewType = "recover";
            Find<TreeView>(window, "tree").Focus();
            Select("ProtectAndRecoverData");
            Select("ExchangeServer");
            // A condition that is never true makes this a fixed three-second pump.
            Wait(() => false, 3);
            // The workload reopens on tab 1, the restore tab.
            Assert.Equal(1, Find<TabControl>(window, "tabControl1").SelectedIndex);
            Assert.Contains(Buttons(Find<FlowLayoutPanel>(window, "actions")), b => b.Text == "Restore");
        });

        /// <summary>The Automate tab's command line runs each line of its input and comes back for the next input.</summary>
        [Fact]
        public void CommandLineRunsEachLineAndComesBack() => Product.OnWindowsThread(() =>
        {
            Select("ExchangeServer");
            // Tab 2 holds the command line.
            Find<TabControl>(window, "tabControl1").SelectedIndex = 2;
            var tools = Find<ToolStrip>(window, "toolStrip3");
            ((ToolStripSplitButton)tools.Items["toolStripSplitButtonCmdType"]).DropDownItems["dPCLIToolStripMenuItem"].PerformClick();
            var input = Find<RichTextBox>(window, "richTextBoxCmd");
            var output = Find<RichTextBox>(window, "richTextBoxOutput");
            // The three lines run one after another; cls comes between the two queries.
            input.Text = "query exchange\ncls\nquery tsm";
            tools.Items["toolStripButtonExecute"].PerformClick();
            // The input is disabled while the lines run, and its re-enabling with Completed in the
            // output shows the command line came back.
            Assert.True(Wait(() => input.Enabled && output.Text.Contains("Completed")));
        });

        /// <summary>The command line of a workload it has no client for runs nothing and gives the input back.</summary>
        [Fact]
        public void CommandLineOfAnUnhandledWorkloadGivesTheInputBack() => Product.OnWindowsThread(() =>
        {
            ((RecoverDataScopeNode)Node(Find<TreeView>(window, "tree").Nodes, "ProtectAndRecoverData").Tag).Children.Add(new DataWorkloadScopeNode { DisplayName = "HyperV", Tag = new Valmebex.Model.DataWorkload { Type = Valmebex.Model.DataWorkLoadType.Hyperv, Name = Environment.MachineName } });
            // The HyperV node, added by hand, has no command-line client behind it.
            Select("HyperV");
            Find<TabControl>(window, "tabControl1").SelectedIndex = 2;
            var tools = Find<ToolStrip>(window, "toolStrip3");
            ((ToolStripSplitButton)tools.Items["toolStripSplitButtonCmdType"]).DropDownItems["dPCLIToolStripMenuItem"].PerformClick();
            var input = Find<RichTextBox>(window, "richTextBoxCmd");
            foreach (var command in new[] { "help", "query tsm" })
            {
                input.Text = command;
                tools.Items["toolStripButtonExecute"].PerformClick();
                // Each command must hand the input back within five seconds.
                Assert.True(Wait(() => input.Enabled, 5), command);
            }
        });

        /// <summary>
        /// OK applies the pages shown (never the policy binding page left unopened) and closes the
        /// sheet; the logging page stores its days.
        /// </summary>
        [Theory]
        [InlineData("ExchangeServer", "EXCHANGELOGGING", "TDPExchange/tdpexc.cfg", "LOGPRUNE 17")]
        [InlineData("FileSystem", "FILESYSTEMLOGGING", "FlashCopyManager/fcm.xml", "    <LOGPrune>17</LOGPrune>")]
        public void PropertySheetOkStoresTheLogRetentionDays(string workload, string page, string file, string line) => Product.OnWindowsThread(() =>
        {
            // The file-system node is only added by hand.
            if (workload == "FileSystem")
                AddFileSystemNode();
            Select(workload);
            var result = DialogResult.None;
            Act("PropertiesAction", sheet =>
            {
                Find<ListView>(sheet, "listView1").Items.Cast<ListViewItem>().Single(i => (string)i.Tag == page).Selected = true;
                var shown = Find<Panel>(sheet, "panelPages").Controls.OfType<FcmPropertiesUserControl>().Single(p => p.Visible);
                // Edits made before the page has loaded would be overwritten by its own settings.
                Assert.True(Wait(() => shown.FmPropertyPage.IsInitialized));
                Find<CheckBox>(sheet, "checkBoxPruneFiles").Checked = true;
                Find<TextBox>(sheet, "textBoxDaysKeep").Text = "17";
                Find<Button>(sheet, "buttonOk").PerformClick();
                Wait(() => sheet.DialogResult == DialogResult.OK, 20);
                result = sheet.DialogResult;
                // Cancelling a sheet that did not close lets the modal sheet end, so Act returns
                // and the assertion below reports the failure.
                if (result != DialogResult.OK)
                    sheet.DialogResult = DialogResult.Cancel;
            });

            Assert.Equal(DialogResult.OK, result);
            // The days reach each workload's own configuration file in that file's format.
            Assert.Contains(line, File.ReadAllLines(Path.Combine(home, file)));
        });

        /// <summary>Apply on the file-system logging page is refused, not passed, while its settings file cannot be loaded.</summary>
        [Fact]
        public void FileSystemLoggingPageRefusesApplyWhenItsSettingsCannotBeLoaded() => Product.OnWindowsThread(() =>
        {
            // In a fresh home the file-system configuration file does not exist yet.
            Assert.False(File.Exists(Valmebex.Common.Files.DpFileSystemCfgFile));
            using (var sheet = new FormProperties())
            {
                var page = new UserPropertiesFileSystemLogging(sheet);
                // SetActive makes the page try to load its settings before the fields are filled
                // in.
                page.SetActive();
                page.Controls["textBoxFileName"].Text = "fcm.log";
                page.Controls["textBoxDaysKeep"].Text = "30";
                // With the settings not loaded, IsOkayToContinue returns false, so Apply does not
                // go ahead.
                Assert.False(page.IsOkayToContinue());
            }
        });
    }
}
