/*
 * Checks the shared helpers the console and scheduler rely on, each test feeding fixed input and
 * comparing exact output. It covers quoting for scheduler and batch lines, PowerShell argument
 * quoting and password masking, and removing passwords from traces. It also checks resource-backed
 * display texts, a binding list that filters and sorts text as numbers, date and time formats
 * chosen by codes, and paths derived from the VALMEBEX_HOME environment variable. Some tests
 * change that process-wide variable, so the class sits in a named xUnit collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Host;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.Xml;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests here that set
    /// VALMEBEX_HOME do not race each other.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class CommonTests
    {
        public interface ISized { string Name { get; } string Size { get; } }

        public class Sized : ISized
        {
            public string Name { get; set; }
            /// <summary>
            /// Size is text, but this attribute tags it as double, which is what makes the filter
            /// and sort below compare 9, 10, 60 and 100 as numbers rather than as strings.
            /// </summary>
            [FmFilterDataType(typeof(double))]
            public string Size { get; set; }
        }

        [Fact]
        public void SchtasksLineQuotingAndUnquoting()
        {
            var taskToRun = StringUtils.Quoted("/h/FlashCopyManager/ScheduledTasks/Cmds/Daily Sql.cmd");
            // EscapeQuoted turns each existing double quote into a backslash-quote and wraps the
            // result again, giving one quoted argument that itself carries quotes.
            Assert.Equal("\"\\\"/h/FlashCopyManager/ScheduledTasks/Cmds/Daily Sql.cmd\\\"\"", StringUtils.EscapeQuoted(taskToRun));
            // BatchEscapeQuoted doubles the percent sign, so batch does not expand it, and escapes
            // the trailing quote; Quoted then adds the outer pair.
            Assert.Equal("\"pa%%ss\\\"\"", StringUtils.Quoted(StringUtils.BatchEscapeQuoted("pa%ss\"")));
            // A string already in quotes comes back unchanged instead of being quoted twice.
            Assert.Equal("\"x\"", StringUtils.Quoted("\"x\""));
            Assert.Equal("Daily Sql", StringUtils.UnQuote("\"Daily Sql\""));
        }

        [Fact]
        public void CmdletValuesAreQuotedForPowerShellAndPasswordsMasked()
        {
            // Here only values with a space or apostrophe get single quotes, with the apostrophe
            // doubled as in O''Brien. The cmdlet name, switches, the hashtable literal and the
            // double-quoted list pass through, and in "db 1,db2" only the item that needs it is
            // quoted.
            var cmdlet = new StringUtils().AddPsQuote(new List<string>
            {
                "Get-DpSqlBackup", "db 1,db2", "-ConfigFile C:\\Program Files\\tdpsql.cfg", "-Name O'Brien",
                "-TsmPassword se cret", "-FunctionParams @{'a'='b'}", "-Private", "\"a=b\",\"c=d\""
            });
            Assert.Equal(new List<string>
            {
                "Get-DpSqlBackup", "'db 1',db2", "-ConfigFile 'C:\\Program Files\\tdpsql.cfg'", "-Name 'O''Brien'",
                "-TsmPassword 'se cret'", "-FunctionParams @{'a'='b'}", "-Private", "\"a=b\",\"c=d\""
            }, cmdlet);
            // Masking replaces the whole TsmPassword value, quotes included, with six asterisks
            // and leaves the other entries as they were.
            var shown = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet);
            Assert.Equal("-TsmPassword ******", shown[4]);
            Assert.Equal(cmdlet[2], shown[2]);
        }

        [Fact]
        public void TsmMacroPasswordsAreRemovedFromTraces()
        {
            // The macro mixes a password after the node name in register and update lines, a line
            // without one, and a -pa= option on the admin command.
            var macro = "register node N1 secret1 domain=D\r\nupdate node N1 secret1 backdelete=yes forcep=yes\r\nupdate node N2 backdelete=yes\r\ndsmadmc -id=admin -pa=adminpw";
            var clean = StringUtils.RemoveTsmPwdFromCmd(macro);
            Assert.DoesNotContain("secret1", clean);
            Assert.DoesNotContain("adminpw", clean);
            Assert.Contains("update node N2 backdelete=yes", clean);
        }

        [Fact]
        public void ExtractNumberTakesTheFirstNumberOrTheDefault()
        {
            // The first run of digits is returned as text; "N/A" has none, so the default "1"
            // comes back.
            Assert.Equal("12", StringUtils.ExtractNumber(" Highest return code was 12.", "0"));
            Assert.Equal("2", StringUtils.ExtractNumber("2 Hour(s), 0 Minute(s)", "1"));
            Assert.Equal("1", StringUtils.ExtractNumber("N/A", "1"));
        }

        [Fact]
        public void FmStringKeysAreLookedUpInTheResources() => Product.OnWindowsThread(() =>
        {
            Assert.Equal(FmString.StripesDefName, I18N.NlsLookupFmString("FmString.StripesDefName"));
            // An unknown key gives null rather than echoing the key.
            Assert.Null(I18N.NlsLookupFmString("FmString.NoSuchKeyAnywhere"));
            // The FmDisplayName attribute on Labelled.Stripes goes through the same lookup when
            // TypeDescriptor builds the property's display name.
            var property = TypeDescriptor.GetProperties(typeof(Labelled))["Stripes"];
            Assert.Equal(FmString.StripesDefName, property.DisplayName);
            var runRecovery = TypeDescriptor.GetProperties(typeof(Valmebex.Ux.Workloads.Exchange.Forms.ExchangeRestoreOptions))["RunRecovery"];
            Assert.Equal(FmString.RestoreBehaviorCategory, runRecovery.Category);
            Assert.NotNull(FmString.VSSProviders);
            // Looking up the key spelled VSSProviders yields the same text as the VssProviders
            // member.
            Assert.Equal(FmString.VssProviders, I18N.NlsLookupFmString("FmString.VSSProviders"));

            // Formatted texts show their arguments: the console's dashboard node is titled with the computer's name.
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
            var snapIn = new BehindLicenceSnapIn();
            using (var window = new ConsoleWindow(snapIn))
            {
                window.Show();
                // The tree control is found by name anywhere under the window; expanding the root
                // and pumping messages lets its first child appear with its formatted title.
                var tree = (TreeView)window.Controls.Find("tree", true).Single();
                tree.Nodes[0].Expand();
                Application.DoEvents();
                Assert.Contains(Environment.MachineName, tree.Nodes[0].Nodes[0].Text);
            }
        });

        class BehindLicenceSnapIn : SnapIn
        {
            protected override void OnInitialize()
            {
                // The same root node goes to the snap-in and to ScopeNodeManager.RootNode, so code
                // reading either sees one object.
                RootNode = Valmebex.Ux.Parts.Root.ScopeNodeManager.RootNode = new Valmebex.Ux.RootScopeNode(true, true, true, true, true, true, true);
            }
        }

        public class Labelled
        {
            [FmDisplayName("FmString.StripesDefName")]
            public int Stripes { get; set; }
        }

        [Fact]
        public void BindingListFiltersAndSortsTaggedTextAsNumbers()
        {
            var list = new FmBindingList<ISized>(new List<ISized>
            {
                new Sized { Name = "a", Size = "100" }, new Sized { Name = "b", Size = "9" },
                new Sized { Name = "ab", Size = "10" }, new Sized { Name = "c", Size = "60" }
            });
            // Numerically, greater than 50 keeps 100 and 60 and drops 9, which as text would pass.
            // Ascending numeric order then puts c (60) before a (100), where string order would
            // put "100" first.
            list.FilterRules = new FilterRuleList { new FilterRule { PropertyName = "Size", Operator = FilterOperator.GreaterThan, Value = "50" } };
            ((IBindingList)list).ApplySort(TypeDescriptor.GetProperties(typeof(ISized))["Size"], ListSortDirection.Ascending);
            Assert.Equal(new[] { "c", "a" }, Names(list));

            // Clearing the rules keeps the Size sort, so the case-insensitive search for "A"
            // yields ab (10) before a (100), while the source list still holds all four items.
            list.FilterRules = null;
            list.SearchProperty = "Name";
            list.SearchFilter = "A";
            Assert.Equal(new[] { "ab", "a" }, Names(list));
            Assert.Equal(4, list.SourceList.Count);
        }

        static List<string> Names(IEnumerable<ISized> items)
        {
            var names = new List<string>();
            foreach (var i in items) names.Add(i.Name);
            return names;
        }

        [Fact]
        public void NlsFormatsFollowTheWorkloadCodesOrTheLanguageDefault()
        {
            var when = new DateTime(2024, 3, 5, 14, 7, 9);
            // Code 4 gives day.month.year with dots; with DateFormat empty, the code falls back to
            // DefaultDateFormat 6, year/month/day.
            Assert.Equal("05.03.2024", I18N.GetNlsShortDateFormat(new NlsSettings { DateFormat = "4", DefaultDateFormat = "1" }, when));
            Assert.Equal("2024/03/05", I18N.GetNlsShortDateFormat(new NlsSettings { DateFormat = "", DefaultDateFormat = "6" }, when));
            Assert.Equal("14.07", I18N.GetNlsShortTimeFormat(new NlsSettings { TimeFormat = "3" }, when));
            Assert.Equal("14:07:09", I18N.GetNlsLongTimeFormat(new NlsSettings(), when));
            // From 01:00 to 00:30 the result is 23:30, the gap counted forward across midnight
            // rather than as minus thirty minutes.
            Assert.Equal("23:30", I18N.GetPaddedShortTimeSpan(new DateTime(1, 1, 1, 1, 0, 0), new DateTime(1, 1, 1, 0, 30, 0)));
        }

        [Fact]
        public void FoldersLieUnderValmebexHome()
        {
            var home = Product.NewHome();
            var before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
            try
            {
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
                // Reading the property both builds the path under the current home and creates the
                // directory, as the Exists check shows.
                var cmds = Folders.FmSnapinSchedulerCmdsFolder;
                Assert.StartsWith(home, cmds);
                Assert.True(Directory.Exists(cmds));
                Assert.Contains("flashcopymanager/scheduledtasks/cmds", cmds.ToLowerInvariant());
                Assert.Equal(Path.Combine(Folders.DpSqlFolder, "tdpsql.cfg"), Files.DpSqlCfgFile);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
            }
        }

        [Fact]
        public void ShippedFactorySettingsChooseTheCmdletsForTheConsolesSqlAndFileSystemViewsAndTheEngineElsewhere()
        {
            var console = new XmlUtils().GetFactorySettings(Files.FactorySettings);
            var cmdlets = new XmlUtils().GetFactorySettings(Files.FactorySettingsPowerShell);
            // The console's file picks powershell for SQL and file system and engine for
            // ImplementationExchange; the cmdlets' file picks engine for all three.
            Assert.Equal(new[] { "powershell", "engine", "powershell" }, new[] { console.ImplementationSql, console.ImplementationExchange, console.ImplementationFileSystem });
            Assert.Equal(new[] { "engine", "engine", "engine" }, new[] { cmdlets.ImplementationSql, cmdlets.ImplementationExchange, cmdlets.ImplementationFileSystem });
        }
    }
}
