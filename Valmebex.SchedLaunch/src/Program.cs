/*
 * Runs a script command as a scheduled task, saves its output to a timestamped results file and
 * appends a record of the run to an XML history file. Main wraps DoWork so that any exception is
 * traced and printed as "Error:", and otherwise prints "Success". DoWork parses the arguments and
 * runs the command through ExecuteCommand. Its finally block then calls SaveOutput and LogResults,
 * even when the command failed. Named system-wide mutexes serialize the results-file write and the
 * history update across launcher processes running at the same time.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Xml.Linq;

using Valmebex.Common;
using Valmebex.ProcessUtils;
using Valmebex.Scheduler;
using Valmebex.Xml;

namespace Valmebex.SchedLaunch
{
  class Program
  {    
    static void Main(string[] args)    
    {      
      var error = string.Empty;

      // Execute all command arguments
      try
      {
        // Tracing starts only when the Tracing setting is on, and it is ended under the same test
        // in the finally block.
        if (Valmebex.SchedLaunch.Properties.Settings.Default.Tracing == true)
        {
          TraceManager.TraceBegin(Folders.FmSnapinFolder, false);
        }
        DoWork(args);
      }         
      catch (Exception ex)
      {
        error = ex.Message;
        TraceManager.TraceException(TraceManager.TraceSchedLaunch, ex);
      }      
      finally
      {
        // error stays empty unless DoWork threw, so it decides which of the two console lines is
        // printed.
        if (error.Length > 0)
        {
          Console.WriteLine("Error: {0}", error);
        }
        else
        {
          Console.WriteLine("Success");
        }

        if (Valmebex.SchedLaunch.Properties.Settings.Default.Tracing == true)
        {
          TraceManager.TraceEnd();
        }
      }
    }

    private static void DoWork(string[] args)
    {
      // Taken before parsing, so the logged execution time covers the whole run, including saving
      // the output.
      DateTime startDateTime = DateTime.Now;
      var cmdArgs = new CommandLineArgs();

      cmdArgs.ProcessArgs(args);

      // Asking for usage returns before any file is written or any history is logged.
      if (cmdArgs.DisplayUsage == true)
      {
        DisplayUsage();
        return;
      }
      
      WinCommand cmd = null;
      string output = null;

      try
      {
        // Execute the command
        cmd = ExecuteCommand(cmdArgs);
        output = cmd.Output;
      }
      catch (Exception ex)
      {
        // A failure's message becomes the saved output; cmd is non-null here only if reading
        // Output threw, since a throw inside ExecuteCommand leaves it null and LogResults then
        // records RC as -1.
        output = ex.Message;
        if (cmd != null)
        {
          cmd.ExitCode = 1;
        }
      }
      finally
      {
        // Save all output to a file        
        string fullPath = SaveOutput(output);
        // Exceptions from SaveOutput or LogResults are not caught here and reach Main.
        LogResults(startDateTime, cmdArgs, cmd, fullPath);
      }
    }

    private static WinCommand ExecuteCommand(CommandLineArgs cmdArgs)
    {
      WinCommand cmd = null;

      // Modify extension as required
      string scriptPath = Files.PathCombine(cmdArgs.WorkingDir, cmdArgs.Command.Replace(".ps1", ".cmd"));

      // Any ".ps1" in the command name was replaced by ".cmd" before the path was built, so
      // "Backup.ps1" with working dir W resolves to W\Backup.cmd, which must exist.
      if (File.Exists(scriptPath) == false)
      {
        throw new Exception(string.Format("The following file does not exist: {0}", scriptPath));
      } 
 
      // Config the process values
      cmd = new WinCommand
      {
        Cmd = scriptPath,
        WorkingDir = cmdArgs.WorkingDir
      };

      // Execute the command
      cmd.Execute();

      return cmd;
    }

    private static string SaveOutput(string text)
    {
      Mutex mutex = null;
      string fullPath = "";
      
      try
      {
        bool createdNew;
        // A named mutex grants initial ownership only to the process that creates it; when
        // createdNew is false another process made it, so this one waits to acquire it.
        mutex = new Mutex(true, "Sched_SaveOutput_Mutex", out createdNew);
        if (createdNew == false)
        {
          mutex.WaitOne();
        }

        // The name is built inside the lock, after a 500 ms sleep, so successive names from any
        // launcher differ by at least half a second.
        string filename = CreateFilename();

        // Create results directory if necessary
        if (Directory.Exists(Folders.FmSnapinSchedulerResultsFolder) == false)
        {
          DirectoryInfo di = Directory.CreateDirectory(Folders.FmSnapinSchedulerResultsFolder);                    
          if (di.Exists == false)
          {
            throw new Exception(string.Format("Unable to create directory: {0}", di.FullName));
          }
        }

        // Write the results file
        fullPath = Files.PathCombine(Folders.FmSnapinSchedulerResultsFolder, filename);

        try
        {
          // FileMode.Create overwrites a file of the same name if one exists.
          using (FileStream fs = new FileStream(fullPath, FileMode.Create))
          {
            using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
            {
              sw.WriteLine(text);
            }
          }
        }
        catch (Exception ex)
        {
          // A write failure is only traced, and fullPath is still returned, so the history record
          // can name a file that was never written.
          TraceManager.TraceException(TraceManager.TraceSchedLaunch, ex);
        }
      }
      finally
      {
        if (mutex != null)
        {
          // Released in finally, whether or not creating the directory threw.
          mutex.ReleaseMutex();
        }
      }
      
      return fullPath;
    }

    private static void LogResults(DateTime startDateTime, CommandLineArgs cmdArgs, WinCommand cmd, string fullPath)
    {
      Mutex mutex = null;
      try
      {
        // RC is -1 when no command object was produced.
        var results = new SchTasksResults
        {
          Command = cmdArgs.Command,
          Description = cmdArgs.Description,
          ExecutionTime = (DateTime.Now - startDateTime),
          Name = cmdArgs.Name,
          RC = (cmd == null) ? -1 : cmd.ExitCode,
          TimeStamp = startDateTime,
          ResultsFilename = fullPath
        };

        string filename = Files.PathCombine(Folders.FmSnapinSchedulerFolder, "ScheduledTaskHistory.xml");

        bool createdNew;
        // This uses a different mutex name from SaveOutput, so results files and the history file
        // are locked separately.
        mutex = new Mutex(true, "Sched_Launch_Mutex", out createdNew);
        if (createdNew == false)
        {
          mutex.WaitOne();
        }

        // Create XML output file if necessary
        if (File.Exists(filename) == false)
        {
          CreateXml(filename);
        }

        // Load the file
        XElement xml = XElement.Load(filename);
        // New items go under the first child element, which CreateXml makes ScheduleHistoryItems.
        var xmlNode = xml.FirstNode as XElement;
        xmlNode.Add(new XElement("Item",
                                 new XAttribute("Command", results.Command),
                                 new XAttribute("Description", results.Description),
                                 new XAttribute("ExecutionTime", results.ExecutionTime.ToString()),
                                 new XAttribute("Name", results.Name),
                                 new XAttribute("RC", results.RC),
                                 new XAttribute("TimeStamp", results.TimeStamp.ToString()),
                                 new XAttribute("ResultsFilename", results.ResultsFilename)));

        // Save the file
        bool fileAvailable = false;
        // Polls up to 120 times, one second apart (about two minutes), for the file to open with
        // no sharing; the mutex only coordinates processes that use the same name.
        for (int i = 0; i < 120; i++)
        {
          fileAvailable = FileIsAvailableForWriting(filename);
          if (fileAvailable == true)
            break;

          // Sleep 1 second
          Thread.Sleep(1000);
        }

        // Failed to open the file after 2 minutes => we don't want to kill SchedLaunch and lose the data in the output file
        if (fileAvailable == false)
        {
          TraceManager.TraceSchedLaunch.TraceInformation("Unable to open xml schedulelog for writing");
        }
        else
        {
          // Pruning runs only after a successful save, and any failure in it is traced rather than
          // rethrown.
          xml.Save(filename);

          // Prune any records that are past the snapin's settings
          try
          {
            var xmlUtils = new XmlUtils();
            xmlUtils.PruneScheduledTaskHistory();
          }
          catch (Exception ex)
          {
            TraceManager.TraceSchedLaunch.TraceInformation(string.Format("Exception: {0}", ex.Message));
          }
        }
      }
      finally
      {
        if (mutex != null)
        {
          mutex.ReleaseMutex();
        }
      }      
    }

    /// <summary>
    /// Opens the existing file for read/write with FileShare.None and closes it at once; only an
    /// IOException counts as unavailable, and other exceptions such as UnauthorizedAccessException
    /// propagate to the caller.
    /// </summary>
    private static bool FileIsAvailableForWriting(string filename)
    {
      bool available = true;
      var fi = new FileInfo(filename);
      FileStream fs = null;

      try
      {
        fs = fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);

      }
      catch (IOException)
      {
        available = false;
      }
      finally
      {
        if (fs != null)
        {
          fs.Close();
        }
      }

      return available;
    }

    private static string CreateFilename()
    {
      // Sleep to make sure we have a unique filename
      Thread.Sleep(500);

      // Format string:
      // Year    - 4 digits
      // Month   - 2 digits
      // day     - 2 digits
      // hour    - 2 digits
      // minute  - 2 digits
      // seconds - 2 digits
      // milli   - 3 digits
      DateTime now = DateTime.Now;
      // Fields are zero-padded, so month 3, day 7, 9:05:03.042 becomes 0307090503042 after the
      // four-digit year.
      string formatString = "FcmSchedTask_{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}{6:000}.txt";
      string fileName = string.Format(formatString,
                                      now.Year, now.Month, now.Day,
                                      now.Hour, now.Minute, now.Second, now.Millisecond);

      return fileName;
    }

    private static void CreateXml(string fileName)
    {
      // Root ScheduleHistory with one empty ScheduleHistoryItems child, which LogResults appends
      // items to.
      XElement xmlFile = new XElement("ScheduleHistory",
        new XElement("ScheduleHistoryItems"));     

      xmlFile.Save(fileName);
    }

    private static void DisplayUsage()
    {
      Console.WriteLine("Usage: SchedLaunch /n=name /c=command [/w=workingdir] [/d=description]");
      Console.WriteLine("Example:");
      Console.WriteLine(" SchedLaunch /n=\"Daily Snapshot\" /w=\"c:\\Program files\\taltavel\\flashmanager\\scheduledtasks\\cmds\" /c=\"DailyDbSnapshot.cmd\" /d=\"Daily snapshot of all databases\"");
    }    

    private static void LogActivity(string message)
    {
      using (var mutex = new Mutex(true, "FmScheduling"))
      {
        mutex.WaitOne();
        TraceManager.TraceSchedLaunch.TraceInformation(message);
        mutex.ReleaseMutex();
      }
    }    
  }
}
