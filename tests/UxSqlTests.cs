/*
 * Drives the console's SQL protect and recover views end to end, and checks the restore-selection
 * rules directly. The constructor lays out, under a fresh home, the registry keys, a compiled
 * sqlservr.exe, db1 and db2's files and the command-line client's folder; Dispose removes the
 * registry tree. The UI tests run on Product's windows thread. OpenSql walks the tree to the
 * instance node and starts a timer that answers each new modal dialog. Run clicks an action and
 * waits for its task in WorkloadTaskManager, and Backups reads the catalog files under the home to
 * see what each action did. Pump keeps the message loop running during every wait, because the
 * console works asynchronously.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Microsoft.ManagementConsole.Host;
using Microsoft.Win32;
using Valmebex.Tasks;
using Valmebex.Ux;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.SQL.Objects;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The console's SQL protect and recover tabs, behind the licence check, on the SQL instance INST1
    /// (db1 and db2) laid out as the console finds it: the instance in the registry, its sqlservr.exe
    /// with its file version, and the databases under the home. The console runs the SQL cmdlets in pwsh.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class UxSqlTests : IDisposable
    {
        /// <summary>
        /// The key is relative, so Registry.SetValue needs the HKEY_LOCAL_MACHINE prefix, while
        /// LocalMachine.DeleteSubKeyTree takes it as is.
        /// </summary>
        const string SqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        /// <summary>
        /// The tree labels the instance node as "SQLServer - " followed by this name.
        /// </summary>
        static readonly string Instance = Environment.MachineName + @"\INST1";
        /// <summary>
        /// A field initializer runs once for each test instance, so each test has its own home.
        /// </summary>
        readonly string home = Product.NewHome();
        readonly string data;
        /// <summary>
        /// Each dialog answered by OpenSql's timer is added here as "TypeName:Caption".
        /// </summary>
        readonly List<string> dialogs = new List<string>();
        /// <summary>
        /// Returning true means the test has handled the form itself. The default false lets every
        /// dialog fall through to its Yes or OK button.
        /// </summary>
        Func<Form, bool> answer = form => false;

        /// <summary>The snap-in as it starts when every start-up check passes.</summary>
        class LicensedSnapIn : ExtensibleComputerSnapIn
        {
            /// <summary>
            /// All seven flags are true, matching the state in which every start-up check passes.
            /// The same node becomes both ScopeNodeManager's root and the snap-in's root.
            /// </summary>
            protected override void OnInitialize()
            {
                var root = new RootScopeNode(true, true, true, true, true, true, true) { DisplayName = "Root" };
                ScopeNodeManager.RootNode = root;
                RootNode = root;
            }
        }

        public UxSqlTests()
        {
            // This must be set before the console reads any product folder.
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
            // The folder name is the instance name with the backslash replaced by an underscore.
            data = Path.Combine(home, "sql", Environment.MachineName + "_INST1");
            foreach (var db in new[] { "db1", "db2" })
            {
                Directory.CreateDirectory(Path.Combine(data, db));
                // Each database file is 3000 zero bytes. The recover test cuts db1.mdf to 10 bytes
                // and expects 3000 again after the restore.
                File.WriteAllBytes(Path.Combine(data, db, db + ".mdf"), new byte[3000]);
            }
            Directory.CreateDirectory(Path.Combine(home, "TDPSql"));
            File.WriteAllText(Path.Combine(home, "TDPSql", "tdpsql.cfg"), "");
            // The client program is copied next to its empty configuration file.
            File.Copy(Path.Combine(Product.Bin, "tdpsqlc.exe"), Path.Combine(home, "TDPSql", "tdpsqlc.exe"));
            // The console reads <sqlpath>\binn\sqlservr.exe, a path this file system takes as one name.
            new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { OutputAssembly = Path.Combine(home, @"mssql\binn\sqlservr.exe"), GenerateExecutable = true },
                "[assembly: System.Reflection.AssemblyVersion(\"13.0.1601.5\")] class P { static void Main() { } }");
            var key = @"HKEY_LOCAL_MACHINE\" + SqlKey;
            // InstalledInstances must be a multi-string value holding the instance names.
            Registry.SetValue(key, "InstalledInstances", new[] { "INST1" }, RegistryValueKind.MultiString);
            // This maps INST1 to the id MSSQL13.INST1, which names the setup key below.
            Registry.SetValue(key + @"\instance names\sql", "INST1", "MSSQL13.INST1");
            // sqlpath points at the home's mssql folder, where the constructor compiled
            // binn\sqlservr.exe.
            Registry.SetValue(key + @"\MSSQL13.INST1\setup", "sqlpath", Path.Combine(home, "mssql"));
        }

        public void Dispose()
        {
            // Passing false avoids an exception if the tree is already gone. All three values set
            // above sit under this key, so one call removes them.
            Registry.LocalMachine.DeleteSubKeyTree(SqlKey, false);
        }

        /// <summary>
        /// Runs DoEvents every 20 ms, so timers and BeginInvoke callbacks run on this thread, until
        /// the condition holds or the time runs out. The condition is checked once more, so a wait
        /// that never succeeds fails after about 90 seconds with the message in what.
        /// </summary>
        static void Pump(Func<bool> until, int seconds = 90, string what = null)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(until(), what);
        }

        /// <summary>
        /// Walks the tree depth first: each child is yielded, then its descendants. The parent
        /// itself is never yielded.
        /// </summary>
        static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (var below in Find<T>(child))
                    yield return below;
            }
        }

        /// <summary>
        /// The console with the SQL workload's node selected and the given tab shown. Dialogs are
        /// answered as they open: by <see cref="answer"/>, else with their Yes or OK button.
        /// </summary>
        ConsoleWindow OpenSql(int tab)
        {
            // Each call makes its own window, and the caller disposes it through using.
            var window = new ConsoleWindow(new LicensedSnapIn());
            window.Show();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Only dialogs whose Tag is null are taken, so a dialog already queued for an
                // answer is not queued again on the next tick.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && f.Tag == null).ToList())
                {
                    form.Tag = "answered";
                    dialogs.Add(form.GetType().Name + ":" + form.Text);
                    // BeginInvoke runs the answer after the tick returns, outside the timer's
                    // handler.
                    form.BeginInvoke((MethodInvoker)(() =>
                    {
                        // Clearing Tag before calling answer means a dialog that is still open is
                        // offered again on a later tick. The relocate dialog relies on this,
                        // because it returns true without acting until its progress label reads
                        // Ready.
                        form.Tag = null;
                        // First throws if the form has no Yes or OK button. The & of a mnemonic is
                        // stripped before the text is compared.
                        if (!answer(form))
                            Find<Button>(form).First(b => new[] { "Yes", "OK" }.Contains(b.Text.Replace("&", ""))).PerformClick();
                    }));
                }
            };
            timer.Start();
            // The timer lives exactly as long as the window.
            window.Disposed += (sender, e) => timer.Dispose();
            var tree = (TreeView)window.Controls.Find("tree", true).Single();
            TreeNode node = tree.Nodes[0];
            // Nodes are matched by prefix one level at a time. Each level's children fill in
            // asynchronously, so the wait names the missing label and lists the labels present.
            foreach (var name in new[] { "DashboardTitle", "ProtectAndRecoverData", "SQLServer - " + Instance })
            {
                node.Expand();
                Pump(() => node.Nodes.Cast<TreeNode>().Any(n => n.Text.StartsWith(name)), 90, name + " in " + string.Join(",", node.Nodes.Cast<TreeNode>().Select(n => n.Text)));
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith(name));
            }
            tree.SelectedNode = node;
            // Tab 0 is the protect view and tab 1 the recover view, as the tests use them.
            Find<TabControl>(window).Single(t => t.Name == "tabControl1").SelectedIndex = tab;
            return window;
        }

        static string[] Actions(ConsoleWindow window)
        {
            // One DoEvents lets the pane catch up before the enabled buttons are read.
            Application.DoEvents();
            return window.Controls.Find("actions", true).Single().Controls.OfType<Button>().Where(b => b.Enabled).Select(b => b.Text).ToArray();
        }

        /// <summary>Runs an action of the actions pane and waits for the task it submits.</summary>
        static WorkloadTask Run(ConsoleWindow window, string action, string task)
        {
            // The task count is taken before the click, so only the tasks added afterwards are
            // searched.
            var before = WorkloadTaskManager.TasksDisplayedInUI.Count;
            Pump(() => Actions(window).Contains(action), 90, action);
            window.Controls.Find("actions", true).Single().Controls.OfType<Button>().First(b => b.Text == action && b.Enabled).PerformClick();
            // Take keeps the first count-minus-before entries, the code's view of where new tasks
            // appear. The wait also requires that no task is still active.
            Pump(() => WorkloadTaskManager.TasksDisplayedInUI.Take(WorkloadTaskManager.TasksDisplayedInUI.Count - before).Any(t => t.Name == task) && WorkloadTaskManager.ActiveTaskCount == 0);
            // First returns the earliest entry with that name, which is the new task if new tasks
            // sit at the front.
            return WorkloadTaskManager.TasksDisplayedInUI.First(t => t.Name == task);
        }

        /// <summary>Selects the rows; the grid's current row is its first, which shows whatever its height.</summary>
        static void Select(DataGridView grid, params int[] rows)
        {
            // Setting the current cell first and then clearing the selection leaves only the
            // listed rows selected. With no rows passed, nothing stays selected. The grid must
            // have at least one row.
            grid.CurrentCell = grid.Rows[0].Cells[0];
            grid.ClearSelection();
            foreach (var row in rows)
                grid.Rows[row].Selected = true;
        }

        /// <summary>The backups the engine's catalog holds of a database: type, method and state.</summary>
        string[] Backups(string db)
        {
            // The catalog lives under the home as
            // tsm\<machine>_SQL\sql\<machine>_INST1\<database>.
            var catalog = Path.Combine(home, "tsm", Environment.MachineName + "_SQL", "sql", Environment.MachineName + "_INST1", db);
            // Each backup.meta is read as key=value lines, and the value is everything after the
            // first '='. For example, "state=A" gives "A". The result is sorted
            // "type:method:state" strings, or an empty array when the folder is missing. A key
            // repeated in one file makes ToDictionary throw.
            return Directory.Exists(catalog) ? Directory.GetFiles(catalog, "backup.meta", SearchOption.AllDirectories)
                .Select(meta => File.ReadAllLines(meta).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1)))
                .Select(m => m["type"] + ":" + m["method"] + ":" + m["state"]).OrderBy(b => b).ToArray() : new string[0];
        }

        [Fact]
        public void ProtectBacksUpTheSelectedDatabases() => Product.OnWindowsThread(() =>
        {
            using (var window = OpenSql(0))
            {
                var grid = Find<DataGridView>(window).Single(g => g.Name == "sqlBackupItemDataGridView");
                // Both rows must be loaded, in order, and no task may be running before the test
                // checks the actions.
                Pump(() => WorkloadTaskManager.ActiveTaskCount == 0 && grid.Rows.Count == 2 && "db2".Equals(grid.Rows[1].Cells[0].Value));
                // FullBackup is not offered while no database is selected.
                Assert.DoesNotContain("FullBackup", Actions(window));

                Select(grid, 0, 1);
                var task = Run(window, "FullBackup", "BackupSqlFullToTsm");

                Assert.Equal("Succeeded", task.Result);
                Assert.Equal(new[] { "Full:Legacy:A" }, Backups("db1"));
                Assert.Equal(new[] { "Full:Legacy:A" }, Backups("db2"));

                Select(grid, 0);
                Assert.Equal("Succeeded", Run(window, "CopyFullBackup", "BackupSqlCopyFullToTsm").Result);
                // Ordinal sorting puts CopyFull ahead of Full, so the copy backup is added without
                // replacing the full one.
                Assert.Equal(new[] { "CopyFull:Legacy:A", "Full:Legacy:A" }, Backups("db1"));
            }
        });

        [Fact]
        public void RecoverListsRestoresIntoANewNameInactivatesAndDeletes() => Product.OnWindowsThread(() =>
        {
            // The log file is written before the backups, so they include it and the restore
            // dialog can list it.
            File.WriteAllBytes(Path.Combine(data, "db1", "db1_log.ldf"), new byte[1000]);
            // The first command makes a legacy full backup of both databases. The second adds a
            // VSS full backup of db2, so db2 has two recover rows and db1 has one. The backslash
            // in the instance name is doubled on the argument line.
            foreach (var args in new[] { "db1,db2 full", "db2 full /backupmethod=VSS /backupdestination=LOCAL" })
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", $"{Product.Bin}/tdpsqlc.exe backup {args} /sqlserver={Instance.Replace(@"\", @"\\")}") { UseShellExecute = false }).WaitForExit();
            // The truncated file lets the restore show its effect as the length going back to
            // 3000.
            File.WriteAllBytes(Path.Combine(data, "db1", "db1.mdf"), new byte[10]);
            using (var window = OpenSql(1))
            {
                var grid = Find<DataGridView>(window).Single(g => g.Name == "sqlRestoreItemDataGridView");
                // Row waits until no task runs and exactly one row matches the name and method,
                // then returns its index. SingleOrDefault throws if two rows match. Indexes are
                // read again after every action because the grid reloads.
                Func<string, TDPBackupMethod, int> Row = (name, method) =>
                {
                    DataGridViewRow row = null;
                    Pump(() => WorkloadTaskManager.ActiveTaskCount == 0 && (row = grid.Rows.Cast<DataGridViewRow>().SingleOrDefault(r => r.DataBoundItem is SqlRestoreItem i && i.Name == name && i.BackupMethod == method)) != null);
                    return row.Index;
                };
                // Waiting for the VSS row of db2 means the whole list has loaded.
                Row("db2", TDPBackupMethod.TDPMethod_VSS);
                Assert.Equal(new[] { "db1", "db2", "db2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((SqlRestoreItem)r.DataBoundItem).Name).OrderBy(n => n));
                Select(grid, Row("db1", TDPBackupMethod.TDPMethod_Legacy));
                Assert.Equal("Succeeded", Run(window, "Restore", "Restore").Result);
                Assert.Equal(3000, new FileInfo(Path.Combine(data, "db1", "db1.mdf")).Length);

                // Restore into a new name: the options dialog lists db1's files, refuses an empty name, then takes db1new
                // with all its files relocated into one folder.
                var refused = false;
                // The caption of the relocate dialog is captured so the refusal box can be matched
                // against it.
                var title = "";
                var files = new string[0];
                var moved = Path.Combine(home, "moved");
                // On the first Ready pass the name is left empty, which the dialog refuses with a
                // message box. The second pass, with refused now true, enters db1new and one
                // folder for all files.
                answer = form =>
                {
                    if (!(form is Valmebex.Ux.Workloads.SQL.Forms.RelocateRestoreIntoOpt))
                        return false;
                    title = form.Text;
                    // Before the dialog reads Ready, returning true leaves it open. Clearing Tag
                    // in OpenSql lets it come back on a later tick.
                    if (Find<Label>(form).Single(l => l.Name == "labelProgressHeader").Text != Valmebex.Resources.Messages.FmString.Ready)
                        return true;
                    // The physical names of db1's files are captured so the test can check that
                    // both the data and log file were listed.
                    files = Find<DataGridView>(form).Single(g => g.Name == "dataGridViewfiles").Rows.Cast<DataGridViewRow>().Select(r => ((SqlFileLoc)r.DataBoundItem).PhysicalName).ToArray();
                    Find<RadioButton>(form).Single(r => r.Name == "radioButtonRtoNew").Checked = true;
                    Find<TextBox>(form).Single(t => t.Name == "textBoxDBName").Text = refused ? "db1new" : "";
                    Find<RadioButton>(form).Single(r => r.Name == "radioButtonRelocateAll").Checked = true;
                    Find<TextBox>(form).Single(t => t.Name == "textBoxRelocateAll").Text = moved;
                    refused = true;
                    Find<Button>(form).Single(b => b.Name == "buttonOK").PerformClick();
                    return true;
                };
                // The menu is shown on the grid before its item is clicked, as a right-click would
                // open it.
                grid.ContextMenuStrip.Show(grid, 5, 5);
                grid.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Name == "toolStripMenuItemRtoAlterLoc").PerformClick();
                // A message box with the options dialog's caption shows that the empty name was
                // refused.
                Assert.Contains("MessageBoxForm:" + title, dialogs);
                Assert.Equal("Succeeded", Run(window, "Restore", "Restore").Result);
                Assert.Equal(new[] { "db1.mdf", "db1_log.ldf" }, files.OrderBy(f => f));
                // No dialog ending with the alternative-location message may appear during the
                // restore.
                Assert.DoesNotContain(dialogs, d => d.EndsWith(Valmebex.Resources.Messages.FmString.RestoreToAlternativeLoc));
                // Both of db1's files end up together in the one relocation folder.
                Assert.Equal(new[] { "db1.mdf", "db1_log.ldf" }, Directory.GetFiles(moved).Select(Path.GetFileName).OrderBy(f => f));

                Select(grid, Row("db2", TDPBackupMethod.TDPMethod_Legacy));
                // DeleteBackup is not offered for the legacy row, so this backup is removed
                // through Inactivate.
                Assert.DoesNotContain("DeleteBackup", Actions(window));
                Assert.Equal("Succeeded", Run(window, "Inactivate", "Remove-SqlBackupViaInactivate").Result);

                // The deleted row is the current one, as a click on it leaves it; the shorter list then takes a selection.
                Select(grid, Row("db2", TDPBackupMethod.TDPMethod_VSS));
                // Select left row 0 as the current cell, so the VSS row is made current the way a
                // click on it would make it.
                grid.CurrentCell = grid.Rows[Row("db2", TDPBackupMethod.TDPMethod_VSS)].Cells[0];
                Assert.Equal("Succeeded", Run(window, "DeleteBackup", "Remove-SqlBackupViaDelete").Result);
                // Only the inactivated legacy full backup is left in db2's catalog.
                Assert.Equal(new[] { "Full:Legacy:I" }, Backups("db2"));
                // Row waits for the reload after the delete before db1's row is selected.
                Select(grid, Row("db1", TDPBackupMethod.TDPMethod_Legacy));
            }
        });

        /// <summary>The file view's context menu on a group, then on a log file: a log file is not restored alone.</summary>
        [Fact]
        public void FileViewMenuOffersTheGroupRestoreAndRefusesALogFile() => Product.OnWindowsThread(() =>
        {
            // The log file is written before the backup, so the file view lists two files for db1.
            File.WriteAllBytes(Path.Combine(data, "db1", "db1_log.ldf"), new byte[1000]);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", $"{Product.Bin}/tdpsqlc.exe backup db1 full /sqlserver={Instance.Replace(@"\", @"\\")}") { UseShellExecute = false }).WaitForExit();
            using (var window = OpenSql(1))
            {
                var view = Find<Valmebex.Ux.Workloads.SQL.Forms.UserSqlRestore>(window).Single();
                // ToDictionary throws if two grids in the view share a name.
                var grids = Find<DataGridView>(view).ToDictionary(g => g.Name);
                var master = grids["sqlRestoreItemFileMasterDataGridView"];
                var groups = grids["sqlRestoreItemGroupDetailDataGridView"];
                var files = grids["sqlRestoreItemFileDetailDataGridView"];
                // The rows are chosen with the arrow keys: the key let go in a grid makes it the active one.
                Action<DataGridView, int> Choose = (grid, row) =>
                {
                    Select(grid, row);
                    // OnKeyUp is protected, so it is called through reflection with the Down key.
                    typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Down) });
                };
                // With a single backup, one database row is expected before the view is switched.
                Pump(() => WorkloadTaskManager.ActiveTaskCount == 0 && grids["sqlRestoreItemDataGridView"].Rows.Count == 1);
                // The view chosen is kept in the user's settings: the test goes back to the databases view at its end.
                Action<string> View = name => Find<ToolStrip>(view).Single(t => t.Name == "toolStrip1").Items.OfType<ToolStripDropDownButton>().SelectMany(b => b.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == name).PerformClick();
                View("filesToolStripMenuItem1");
                Pump(() => WorkloadTaskManager.ActiveTaskCount == 0 && master.Rows.Count == 1 && ((SqlRestoreItem)master.Rows[0].DataBoundItem).Name == "db1");
                Choose(master, 0);
                // The file group list fills after the master row is chosen. db1's only group is
                // PRIMARY.
                Pump(() => WorkloadTaskManager.ActiveTaskCount == 0 && groups.Rows.Count == 1 && ((SqlGroupInfo)groups.Rows[0].DataBoundItem).GroupLogicName == "PRIMARY");
                Choose(groups, 0);
                groups.ContextMenuStrip.Show(groups, 5, 5);
                // Restoring the whole group is offered.
                Assert.True(groups.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Name == "toolStripMenuItemRestoreGroup").Enabled);
                groups.ContextMenuStrip.Close();
                // The file list holds db1's data file and its log file.
                Pump(() => files.Rows.Count == 2);
                Choose(files, files.Rows.Cast<DataGridViewRow>().Single(r => ((SqlFileLoc)r.DataBoundItem).LogicName == "db1_log").Index);
                files.ContextMenuStrip.Show(files, 5, 5);
                // Restoring the log file alone is refused, so the item is disabled.
                Assert.False(files.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Name == "toolStripMenuItemRestoreFile").Enabled);
                files.ContextMenuStrip.Close();
                // The databases view is restored so the next test does not start in the files
                // view.
                View("databasesToolStripMenuItem1");
            }
        });

        private static SqlRestoreItem Item(TDPBackupType type, TDPBackupMethod method)
        {
            return new SqlRestoreItem { BackupType = type, BackupMethod = method };
        }

        /// <summary>The SQL property sheet's logging page stores its days through the cmdlets, and OK closes the sheet.</summary>
        [Fact]
        public void PropertySheetOkStoresTheLogRetentionDays() => Product.OnWindowsThread(() =>
        {
            // result is set inside answer and read by the outer Pump once the sheet has closed.
            var result = DialogResult.None;
            answer = form =>
            {
                // Only the property sheet is handled here; other dialogs fall back to Yes or OK.
                if (!(form is Valmebex.Ux.Parts.Forms.FormProperties sheet))
                    return false;
                // OpenSql's timer skips forms whose Tag is set, so the sheet is not queued again
                // while the Pump calls in this callback run DoEvents.
                sheet.Tag = "worked";
                Find<ListView>(sheet).Single(l => l.Name == "listView1").Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "SQLLOGGING").Selected = true;
                var page = Find<Valmebex.Ux.Parts.Forms.FcmPropertiesUserControl>(sheet).Single(p => p.Visible);
                // The page loads its settings asynchronously, and editing it before it is
                // initialized would be overwritten.
                Pump(() => page.FmPropertyPage.IsInitialized);
                Find<CheckBox>(page).Single(c => c.Name == "checkBoxPruneFiles").Checked = true;
                Find<TextBox>(page).Single(t => t.Name == "textBoxDaysKeep").Text = "17";
                Find<Button>(sheet).Single(b => b.Name == "buttonOk").PerformClick();
                // OK applies the pages asynchronously, so the wait ends when the sheet reports OK,
                // or fails after 30 seconds.
                Pump(() => sheet.DialogResult == DialogResult.OK, 30);
                result = sheet.DialogResult;
                return true;
            };
            using (var window = OpenSql(0))
            {
                Pump(() => Actions(window).Contains("PropertiesAction"));
                window.Controls.Find("actions", true).Single().Controls.OfType<Button>().First(b => b.Text == "PropertiesAction").PerformClick();
                Pump(() => result == DialogResult.OK);
            }
            // The retention days reach the SQL configuration file as the line "LOGPrune 17".
            Assert.Contains("LOGPrune 17", File.ReadAllLines(Valmebex.Common.Files.DpSqlCfgFile));
        });

        [Fact]
        public void RestoreSelectionMixingLegacyAndVssFullBackupsIsRefused()
        {
            // A legacy full backup and a VSS full backup selected together are refused with the
            // mixed-method error.
            var mixed = new List<ISqlRestoreItem>
            {
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_LEGACY),
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_VSS_BACKUP),
            };
            // Legacy full and file-group backups, with only one method between them, pass.
            var legacyOnly = new List<ISqlRestoreItem>
            {
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_LEGACY),
                Item(TDPBackupType.BT_FILEGROUP, TDPBackupMethod.BM_LEGACY),
            };

            Assert.Equal(OrderSelectedError.AUTOSELECTED_FULLVSSANDLEGCY, OrderSqlRestoreItems.CheckValidOperation(mixed));
            Assert.Equal(OrderSelectedError.AUTOSELECTED_SUCCEED, OrderSqlRestoreItems.CheckValidOperation(legacyOnly));
        }

        [Fact]
        public void AutoSelectingAVssFullBackupSelectsIt()
        {
            var older = new SqlRestoreItem { Name = "db1", BackupDate = "2024-01-01 10:00:00", BackupMethod = TDPBackupMethod.BM_VSS_BACKUP };
            var newer = new SqlRestoreItem { Name = "db1", BackupDate = "2024-01-02 10:00:00", BackupMethod = TDPBackupMethod.BM_VSS_BACKUP };
            var handler = new HandleSqlVSSAutoSelected();
            // Two VSS full backups of the same database, differing only in date, are added before
            // init.
            handler.AddOriItems(older);
            handler.AddOriItems(newer);
            handler.init();

            // The item passed to AutoSelected is the one the handler is asked to select.
            handler.AutoSelected(new List<ISqlRestoreItem> { newer });

            // Only the item passed in comes out; the older backup is not added.
            Assert.Equal(new ISqlRestoreItem[] { newer }, handler.GetOutItems());
        }
    }
}
