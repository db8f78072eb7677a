// Stand-in for mmc.exe, the MMC 3.0 console program: loads the snap-in assembly named on its command
// line (Fm.Ux.dll beside it when none is named) and shows that assembly's SnapIn in the console window.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Host
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fm.Ux.dll");
            var assembly = Assembly.LoadFrom(Path.GetFullPath(path));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(type => type != null).ToArray();
            }
            var snapInType = types.FirstOrDefault(type => typeof(SnapIn).IsAssignableFrom(type) && !type.IsAbstract);
            if (snapInType == null)
            {
                System.Console.Error.WriteLine(path + " holds no SnapIn.");
                return 1;
            }
            Application.EnableVisualStyles();
            Application.Run(new ConsoleWindow((SnapIn)Activator.CreateInstance(snapInType, true)));
            return 0;
        }
    }
}
