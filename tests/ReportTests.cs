/*
 * Exports every report in every BaseReporting.FileType to a file and checks that the file holds
 * the expected values. The constructor points VALMEBEX_HOME at a new home and writes a SQL XML log
 * and a file-system capacity history with data inside and outside the window of one day on either
 * side of Day, and Dispose puts the old value back. Text reads the result, inflating PDF content
 * streams so their words can be searched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Valmebex.Common;
using Valmebex.Reporting;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// VALMEBEX_HOME is process-wide, and xUnit does not run tests of one collection in parallel,
    /// so sharing this collection name with SchedulerTests keeps them from changing it under each
    /// other.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class ReportTests : IDisposable
    {
        readonly string before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
        readonly string home = Product.NewHome();
        /// <summary>
        /// A fixed day makes the window and the laid-out data independent of when the tests run.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 5, 12, 0, 0);

        public ReportTests()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
            // Two SQL backups in the window and one long before it.
            File.WriteAllText(Files.DpSqlXmlLogFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<log>\n" +
                Operation(Day, "SalesDb", 1000) + Operation(Day.AddHours(1), "HrDb", 2345) + Operation(Day.AddYears(-1), "OldDb", 7) + "</log>\n");
            // The 1.5 TB item is on Day, inside the window; the 9.75 TB item is a year before and
            // must be left out.
            File.WriteAllText(Path.Combine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryFs.xml"),
                "<ManagedCapacityHistory><ManagedCapacityItems>" +
                $"<Item Date=\"{Day.ToShortDateString()}\" SizeInTb=\"1.5\" />" +
                $"<Item Date=\"{Day.AddYears(-1).ToShortDateString()}\" SizeInTb=\"9.75\" />" +
                "</ManagedCapacityItems></ManagedCapacityHistory>");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
        }

        static string Operation(DateTime when, string component, int bytes)
        {
            // Day has DateTimeKind.Unspecified, so ToUniversalTime treats it as local time before
            // the Unix seconds are counted.
            long seconds = (long)(when.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
            return $"<operation timestamp=\"{seconds}\" actionType=\"Legacy Backup\" bytes=\"{bytes}\" status=\"Successful\">" +
                $"<components><component>{component}</component></components></operation>\n";
        }

        // The text of the file: PDF content streams are inflated.
        static string Text(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            // Code page 28591 (ISO-8859-1) maps each byte to one char, so a string index found
            // here is also a byte offset into bytes.
            string raw = Encoding.GetEncoding(28591).GetString(bytes);
            var text = new StringBuilder(raw);
            // Every occurrence of "stream\n" is tried, and the plain text of the whole file is
            // kept as well, so values from non-PDF formats are found too.
            for (int i = raw.IndexOf("stream\n"); i >= 0; i = raw.IndexOf("stream\n", i + 1))
            {
                try
                {
                    // Skips the seven characters of "stream\n" and the two-byte zlib header, which
                    // DeflateStream, reading raw deflate data, does not accept.
                    using (var z = new DeflateStream(new MemoryStream(bytes, i + 9, bytes.Length - i - 9), CompressionMode.Decompress))
                    {
                        text.Append(new StreamReader(z, Encoding.GetEncoding(28591)).ReadToEnd());
                    }
                }
                catch (Exception)
                {
                    // not a compressed stream
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Yields one case for each report and FileType pair. ActivitySummary's 3345 is 1000 + 2345
        /// from the two backups in the window; OldDb's 7 bytes lie a year earlier and are not
        /// counted.
        /// </summary>
        public static IEnumerable<object[]> Exports()
        {
            var expected = new Dictionary<string, string[]>
            {
                { "Activity", new[] { "SalesDb", "HrDb", "2345" } },
                { "ActivitySummary", new[] { "Legacy Backup", "3345" } },
                { "ManagedCapacity", new[] { "1.5" } },
                { "Licenses", new[] { "Taltavel Storage FlashCopy Manager", "No" } },
                { "Software", new[] { "Taltavel Storage FlashCopy Manager" } },
            };
            foreach (var report in expected)
            {
                foreach (BaseReporting.FileType type in Enum.GetValues(typeof(BaseReporting.FileType)))
                {
                    yield return new object[] { report.Key, type, report.Value };
                }
            }
        }

        [Theory]
        [MemberData(nameof(Exports))]
        public void ReportIsExportedToAFileHoldingItsData(string name, BaseReporting.FileType type, string[] values)
        {
            // The file extension is the FileType name, for example Activity.PDF.
            string file = Path.Combine(home, name + "." + type);

            // .Result blocks until the asynchronous export ends; the window runs from the day
            // before Day to the day after.
            ReportStatus status = ReportFactory.Create(name, null).Export(type, file, Day.AddDays(-1), Day.AddDays(1)).Result;

            Assert.Null(status.Exception);
            // The status is reported as the string "True", not a bool.
            Assert.Equal("True", status.Status);
            string text = Text(file);
            foreach (string value in values)
            {
                Assert.Contains(value, text);
            }
        }

        [Fact]
        public void ActivityOutsideTheRangeIsLeftOut()
        {
            string file = Path.Combine(home, "activity.xls");

            ReportFactory.Create("Activity", null).Export(BaseReporting.FileType.Excel, file, Day.AddDays(-1), Day.AddDays(1)).Wait();

            // OldDb is a year before the window.
            Assert.DoesNotContain("OldDb", Text(file));
        }

        [Fact]
        public void ExportIntoAMissingFolderFailsWithItsException()
        {
            // The "no" folder does not exist, so the export fails and the failure comes back in
            // the status instead of as a thrown exception.
            ReportStatus status = ReportFactory.Create("Licenses", null).Export(BaseReporting.FileType.PDF, Path.Combine(home, "no", "such.pdf"), Day, Day).Result;

            Assert.Equal("False", status.Status);
            Assert.IsType<DirectoryNotFoundException>(status.Exception);
        }
    }
}
