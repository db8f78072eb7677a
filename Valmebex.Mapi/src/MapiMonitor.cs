using System;
using System.Diagnostics;

namespace Valmebex.Mapi
{
    public class MapiMonitor
    {
        /// <summary>
        /// True if any process name contains "tdpmapi" as a substring, so longer names that include
        /// it also count. A process that exits mid-scan can still be listed, or is skipped when its
        /// name can no longer be read.
        /// </summary>
        public static bool IsMAPIBackEndRunning()
        {

            foreach (Process p in System.Diagnostics.Process.GetProcesses())
            {
                string name = "tdpmapi";
                try
                {
                    if (p.ProcessName.Contains(name))
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process exited before its name was read.
                }
            }

            return false;
        }

        public static void KillMapiBackEnd()
        {

            // Only exact name matches are stopped, unlike the substring check above. Each kill
            // waits at most two seconds and does not confirm the exit.
            foreach (Process p in System.Diagnostics.Process.GetProcessesByName("tdpmapi"))
            {
                p.Kill();
                p.WaitForExit(2000);
            }
        }

    }
}
