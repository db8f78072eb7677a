/*
 * Parses command-line switches of the form -x=value or /x=value into name, description, command
 * and working-directory properties, with a bare /? asking for usage. The constructor sets defaults
 * first, then ProcessArgs overwrites them switch by switch. Unless usage was asked for, it throws
 * if a switch was bad or if the name or command is still empty.
 */
using System;
using System.Text.RegularExpressions;

using Valmebex.Common;

namespace Valmebex.SchedLaunch
{
  public class CommandLineArgs
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public string Command { get; set; }
    public string WorkingDir { get; set; }
    public bool DisplayUsage { get; set; }

    public CommandLineArgs()
    {
      Name = string.Empty;
      Description = string.Empty;
      Command = string.Empty;
      WorkingDir = Folders.FmSnapinSchedulerCmdsFolder;
      DisplayUsage = false;
    }

    public void ProcessArgs(string[] args)
    {
      string symbol = null;
      string value;
      string text;
      bool invalidArg = false;
      string[] split;

      // Splitting on every '=' means a value that contains '=' gives three or more parts and falls
      // into the default case; for example "/c=a=b" splits into "/c", "a" and "b".
      var reEquals = new Regex("=");

      foreach (string arg in args)
      {
        // Valid syntax, minimum length 2: -s , /s
        text = arg.Trim();
        // A malformed token ends the loop at once, so later switches, including /?, are never
        // read.
        if (text.Length < 2 ||
            (text.StartsWith("-") == false && text.StartsWith("/") == false))
        {
          invalidArg = true;
          break;
        }
        else
        {
          split = reEquals.Split(text);
          // TrimStart strips every leading dash and slash and ToLower folds case, so "--N" and
          // "/n" both give "n".
          symbol = split[0].TrimStart('-', '/').ToLower();

          switch (split.Length)
          {
            case 1:
              if (symbol.Equals("?"))
              {
                this.DisplayUsage = true;
              }
              else
              {
                invalidArg = true;
              }
              break;
            case 2:
              value = split[1];

              if (symbol.Equals("c"))
              {
                this.Command = value;
              }
              else if (symbol.Equals("n"))
              {
                this.Name = value;
              }
              else if (symbol.Equals("d"))
              {
                this.Description = value;
              }
              else if (symbol.Equals("w"))
              {
                this.WorkingDir = value;
              }
              else
              {
                invalidArg = true;
                // This break leaves only the switch; the foreach goes on, so a later /? can still
                // keep the exception from being thrown.
                break;
              }
              break;
            default:
              invalidArg = true;
              break;
          }
        }
      }
      // Once /? has been read, all checks are skipped, even for bad switches.
      if (this.DisplayUsage == false)
      {
        if (invalidArg == true)
        {
          // The parameter name passed is the symbol parsed last, which is null if the very first
          // argument was malformed.
          throw new ArgumentOutOfRangeException(symbol, "Invalid parameter");
        }
        if (string.IsNullOrEmpty(this.Name) == true)
        {
          throw new ArgumentNullException("n", "A name must be provided.");
        }
        if (string.IsNullOrEmpty(this.Command) == true)
        {
          throw new ArgumentNullException("c", "A command must be provided.");
        }
      }
    }
  }
}
