/*
 * Exercises PoSh, which runs PowerShell text in a pwsh session and hands back its output, error
 * records, formatted text and masked traces. Each test builds its own PoSh and reads the tuple
 * from GetPowerShellResults with Item1 as the output objects and Item2 as the error records. The
 * four leading booleans are false in every call except the one that loads the console's cmdlets,
 * which sets the fourth. Project types reach the session by loading their assembly from
 * Product.Bin, the bin folder found above the test's base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Capability.Implementations.Mmc;
using Capability.Implementations.Sql;
using fm.PowerShellSupport;
using Xunit;

namespace Valmebex.Tests
{
    public class PowerShellTests
    {
        [Fact]
        public void ScriptBlockStringIsPwshFormattedList()
        {
            // Get-Date -Year builds today's date moved into that year, so only the Year line is
            // predictable.
            var text = new PoSh().RunScriptBlockString("Get-Date -Year 2001");
            // (?m) makes ^ and $ match at each line, and \s* allows trailing spaces or a carriage
            // return. A plain ToString of the date would not match, so the call must return pwsh's
            // list layout.
            Assert.Matches(@"(?m)^Year +: 2001\s*$", text);
        }

        [Fact]
        public void ProjectObjectsComeBackThroughGetBaseObjectList()
        {
            var posh = new PoSh();
            // Add-Type loads the project assembly so New-Object can build a SqlCfgItem from the
            // property hashtable.
            var results = posh.GetPowerShellResults(false, false, false, false,
                $"Add-Type -Path '{Path.Combine(Product.Bin, "Capability.Implementations.Sql.dll")}'; " +
                "New-Object Capability.Implementations.Sql.SqlCfgItem -Property @{ ConfigName = 'BUFFERS'; ConfigValue = '3' }");
            // GetBaseObjectList unwraps the PowerShell result objects to the CLR type, and
            // Assert.Single requires exactly one.
            var item = Assert.Single(posh.GetBaseObjectList<SqlCfgItem>(results.Item1));
            Assert.Equal("BUFFERS", item.ConfigName);
            Assert.Equal("3", item.ConfigValue);
        }

        [Fact]
        public void FailingScriptReturnsItsErrorRecords()
        {
            var posh = new PoSh();
            // The missing path raises a non-terminating error, so the script goes on. Item1 gets
            // 'after' and Item2 gets the single error record.
            var results = posh.GetPowerShellResults(false, false, false, false, "Get-Item '/no/such/file'; 'after'");
            var error = Assert.Single(results.Item2);
            Assert.Equal("PathNotFound,Microsoft.PowerShell.Commands.GetItemCommand", error.FullyQualifiedErrorId);
            Assert.Equal(ErrorCategory.ObjectNotFound, error.CategoryInfo.Category);
            // GetErrorMessage folds the records into text that keeps pwsh's own message.
            Assert.Contains("Cannot find path '/no/such/file'", posh.GetErrorMessage("Error", results.Item2));
            Assert.Equal("after", results.Item1.Single().ToString());
        }

        [Fact]
        public void FormattedResultsListTheChosenProperties()
        {
            var info = new FcmMmcComputerInformation { Computer = "host1", OsName = "Linux", OsVersion = "12" };
            // Only the named properties are listed, in the order given. .Result blocks until the
            // async call ends.
            var text = new PoSh().GetPowerShellFormattedResultsAsync("Error", info, new List<string> { "Computer", "OsName" }, true).Result;
            // Carriage returns are stripped so either line ending passes. Names are padded to the
            // longest one: Computer has 8 letters, so OsName gets 2 padding spaces plus the space
            // before the colon.
            Assert.Equal("Computer : host1\nOsName   : Linux", text.Replace("\r", ""));
        }

        [Fact]
        public void PasswordsInTracedScriptsAreMasked()
        {
            // A quoted value is replaced together with its quotes and inner space, and the switch
            // after it is kept.
            Assert.Equal("Get-DpSqlBackup -TsmPassword ****** -Private", PoSh.MaskPasswords("Get-DpSqlBackup -TsmPassword 'se cret' -Private"));
            // The colon-joined form -TsmPassword:secret is rewritten to the spaced form.
            Assert.Equal("Get-DpSqlBackup -TsmPassword ****** -Private", PoSh.MaskPasswords("Get-DpSqlBackup -TsmPassword:secret -Private"));
            Assert.Equal("-Password ****** -Force", PoSh.MaskPasswords("-Password secret -Force"));
        }

        [Fact]
        public void TheMmcFlagImportsTheModuleAndReturnsItsCmdletsObjects()
        {
            // Get-FcmMmcComputerInformation stops at ServiceController, which .NET on Linux lacks; the console's computer details come through the same module.
            var posh = new PoSh();
            // The test's name ties the fourth flag to importing the module that defines
            // Get-FcmMmcPrivateInfo.
            var results = posh.GetPowerShellResults(false, false, false, true, "Get-FcmMmcPrivateInfo -Name PiComputerDetails");
            // The cmdlet's output unwraps as ComputerDetails, which holds the processor count as a
            // string.
            var details = Assert.Single(posh.GetBaseObjectList<Valmebex.Model.ComputerDetails>(results.Item1));
            Assert.Equal(Environment.MachineName, details.MachineName);
            Assert.Equal(Environment.ProcessorCount.ToString(), details.ProcessorCount);
        }

        [Fact]
        public void ThisMachinesNameRunsLocallyAndAnotherNameFails()
        {
            var posh = new PoSh();
            // Naming this machine as the target runs the script in the local session, with no
            // errors.
            var local = posh.GetPowerShellResults(false, false, false, false, "'ran'", new List<string> { Environment.MachineName });
            Assert.Equal("ran", local.Item1.Single().ToString());
            Assert.Empty(local.Item2);

            // Any other name gives no output and a single error whose activity is Invoke-Command.
            var remote = posh.GetPowerShellResults(false, false, false, false, "'ran'", new List<string> { "other-computer" });
            Assert.Empty(remote.Item1);
            Assert.Equal("Invoke-Command", Assert.Single(remote.Item2).CategoryInfo.Activity);
        }
    }
}
