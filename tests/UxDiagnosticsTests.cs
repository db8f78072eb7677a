/*
 * Checks the console's problem-determination support. GenerateFiles compresses the snap-in trace
 * and system information into the problem determination folder and clears earlier output there.
 * The New Script diagnostic action opens the command editor. Before each test the constructor
 * points VALMEBEX_HOME at a fresh temporary folder, and the collection attribute keeps classes
 * that set that variable from running at the same time. The window test runs on Product's shared
 * windows thread and uses a timer to catch and close the modal form the action opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Host;
using Valmebex.Common;
using Valmebex.Ux.Diagnostics;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The console's support files: traces and settings gathered, compressed, into the problem
    /// determination folder of a home of the test's own.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class UxDiagnosticsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a home of its own.
        /// </summary>
        public UxDiagnosticsTests()
        {
            // This must be set before any Folders path is read, so the folders below land in the
            // new home.
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
        }

        [Fact]
        public void SupportFilesHoldTheConsoleTracesCompressed()
        {
            Directory.CreateDirectory(Folders.FmSnapinFolder);
            Directory.CreateDirectory(Folders.FmSnapinProblemDeterminationFolder);
            File.WriteAllText(Path.Combine(Folders.FmSnapinFolder, "mmc.trc"), "trace line");
            // This file stands for an earlier run's output; the test later checks that it has been
            // removed.
            File.WriteAllText(Path.Combine(Folders.FmSnapinProblemDeterminationFolder, "old.gz"), "earlier run");

            // GenerateFiles returns the paths it wrote, which the assertions below look up.
            var files = ProblemDetermination.GenerateFiles(true);

            var gz = Path.Combine(Folders.FmSnapinProblemDeterminationFolder, "fcm_mmc.trc.gz");
            Assert.Contains(gz, files);
            // A non-empty file shows that the trace was actually compressed and written.
            Assert.True(new FileInfo(gz).Length > 0);
            Assert.Contains(Path.Combine(Folders.FmSnapinProblemDeterminationFolder, "systeminformation.txt.gz"), files);
            Assert.False(File.Exists(Path.Combine(Folders.FmSnapinProblemDeterminationFolder, "old.gz")));
        }

        [Fact]
        public void TheNewScriptActionOpensTheScriptEditor() => Product.OnWindowsThread(() =>
        {
            Form shown = null;
            var snapIn = new ConsoleTests.LicensedSnapIn();
            using (var window = new ConsoleWindow(snapIn))
            using (var timer = new Timer { Interval = 200 })
            {
                window.Show();
                // Every 200 ms the first visible modal form is remembered and closed. The ?? keeps
                // the last form seen once none is open, and closing it lets the action's task
                // finish.
                timer.Tick += (sender, e) => (shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible) ?? shown)?.Close();
                timer.Start();
                // The root node must be cast to FmScopeNode, the type HandleDiagnosticWizards
                // takes.
                new CommonActions().HandleDiagnosticWizards((Valmebex.Ux.BaseClasses.FmScopeNode)snapIn.RootNode, CommonActions.newScript).Wait();
            }
            // The caught form's type shows which editor the New Script action opened.
            Assert.IsType<Valmebex.Ux.Parts.SystemInformation.PropertySheet.FormSystemInformationCmdEditor>(shown);
        });
    }
}
