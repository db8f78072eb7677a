// Stand-in for the command-line clients of the backup engine (tdpsqlc, tdpexcc, fcmcli): runs one
// command line on the stand-in engine of Core/Engine.cs and prints what it answers. Which client
// this is follows from the program's name.
using System;
using System.IO;
using System.Linq;

namespace TdpStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var name = Path.GetFileNameWithoutExtension(typeof(Program).Assembly.Location).ToLowerInvariant();
            var s = new Session(name == "tdpsqlc" ? Workload.Sql : name == "tdpexcc" ? Workload.Exc : Workload.Fs);
            s.Parse(args);
            var rc = s.Run();
            foreach (var r in s.Rows.Where(r => s.Messages.Count == 0)) Console.WriteLine(string.Join("  ", r));
            foreach (var b in s.Backups.Where(b => s.Words.Count > 1 && !s.Words[1].StartsWith("m", StringComparison.OrdinalIgnoreCase)))
                Console.WriteLine("{0}  {1}  {2}  {3}  {4}  {5}  {6}  {7}", b.Server, b.Object, b.Type, b.Location, b.Active ? "Active" : "Inactive", b.Date, b.Bytes, b.Id);
            foreach (var m in s.Messages) Console.WriteLine(m);
            Console.WriteLine(rc == 0 ? "Completed" : "Failed, rc = " + rc);
            return rc;
        }
    }
}
