using System.IO;
using Valmebex.ProcessUtils;
using Xunit;

namespace Valmebex.Tests
{
    public class CmdTests
    {
        [Fact]
        public void WinCommandExitCodeIsTheBatchFilesLastErrorlevel()
        {
            // The shape of the script ScheduleManager writes to define a task: its rc is WinCommand.ExitCode.
            var dir = Product.NewHome();
            var script = Path.Combine(dir, "DefineSchedule.cmd");
            File.WriteAllText(script, "chcp 65001\r\nsh -c \"echo defined; exit 4\"\r\nEXIT /B %ERRORLEVEL%\r\n");

            var wc = new WinCommand { Cmd = script, WorkingDir = dir };
            wc.Execute();

            Assert.Equal(4, wc.ExitCode);
            Assert.Contains("defined", wc.Output);
        }
    }
}
