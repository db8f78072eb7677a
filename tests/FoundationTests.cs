/*
 * Checks the shared pieces under the managers: embedded strings, messages and images, the Tm trace
 * writer with its file rotation and elapsed times, GZip round trips for text and files, grouping
 * of computers by credential, and byte-size formatting. Each test that writes files uses its own
 * folder from Product.NewHome. None of these tests sets VALMEBEX_HOME, so the class stays outside
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Capability.Implementations.Common;
using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Xunit;

namespace Valmebex.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void MessagesAndImagesComeFromTheEmbeddedResources()
        {
            // Each string or message resource is expected to return its own key as its text. Book
            // is a 16-pixel-wide image.
            Assert.Equal("AAGBackupItems", FmString.AAGBackupItems);
            Assert.Equal("FMM50001E_TEXT", FmMessage.FMM50001E_TEXT);
            Assert.Equal(16, FmImage.Book.Width);
            Assert.NotNull(FmImage.HeaderBackground);
        }

        [Fact]
        public void TraceBeginRotatesTheOldTraceAndWritesTheNewOne()
        {
            var folder = Product.NewHome();
            // A trace left from an earlier run must be renamed to TraceFmPrev1.trc when tracing
            // begins with false, and the new TraceFm.trc holds only this run's lines.
            File.WriteAllText(Path.Combine(folder, "TraceFm.trc"), "old run");
            Tm.TraceBegin(folder, false);
            Tm.TraceInformation(Tm.TraceFm, "traced {0}", "here");
            Tm.TraceEnd();
            Assert.Equal("old run", File.ReadAllText(Path.Combine(folder, "TraceFmPrev1.trc")));
            Assert.Contains("traced here", File.ReadAllText(Path.Combine(folder, "TraceFm.trc")));

            // The second begin passes true. The test then checks only that the new line reaches
            // TraceFm.trc.
            Tm.TraceBegin(folder, true);
            Tm.TraceInformation(Tm.TraceFm, "traced {0}", "again");
            Tm.TraceEnd();
            Assert.Contains("traced again", File.ReadAllText(Path.Combine(folder, "TraceFm.trc")));
        }

        [Fact]
        public void EachReturnShowsTheTimeSinceItsOwnEnter()
        {
            var folder = Product.NewHome();
            Tm.TraceBegin(folder, false);
            // Two nested enters with a 300 ms sleep before the inner one. The first return pairs
            // with the inner enter, and the Tm_EnterExit block adds its own enter and return in
            // between.
            Tm.TraceEnter(Tm.TraceFm);
            System.Threading.Thread.Sleep(300);
            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceReturn(Tm.TraceFm);
            using (new Tm_EnterExit()) { }
            // Elapsed is shown only for the last return, which pairs with the outer enter. The
            // single Elapsed value in the file must therefore cover the 300 ms sleep.
            Tm.DisplayElapsed = true;
            Tm.TraceReturn(Tm.TraceFm);
            Tm.DisplayElapsed = false;
            Tm.TraceEnd();

            var trace = File.ReadAllText(Path.Combine(folder, "TraceFm.trc"));
            Assert.True(TimeSpan.Parse(System.Text.RegularExpressions.Regex.Match(trace, @"Elapsed: (\S+)").Groups[1].Value) >= TimeSpan.FromMilliseconds(300));
            // Enter and return lines carry the name of the calling test method.
            Assert.Contains("Enter EachReturnShowsTheTimeSinceItsOwnEnter", trace);
            Assert.Contains("Return EachReturnShowsTheTimeSinceItsOwnEnter", trace);
        }

        [Fact]
        public void GZipRoundTripsTextAndFiles()
        {
            // Non-ASCII characters check that text survives compression and decompression without
            // an encoding change.
            var text = "Ünïcode text " + new string('x', 500);
            Assert.Equal(text, GZip.DeCompress(GZip.Compress(text)));

            var folder = Product.NewHome();
            var src = Path.Combine(folder, "a.log");
            File.WriteAllText(src, text);
            Assert.True(GZip.CompressAndCopyFile(src, Path.Combine(folder, "a.gz")));
            Assert.True(GZip.UnCompressFile(Path.Combine(folder, "a.gz"), Path.Combine(folder, "b.log")));
            Assert.Equal(text, File.ReadAllText(Path.Combine(folder, "b.log")));
        }

        [Fact]
        public void ComputersAreGroupedByCredentialUserName()
        {
            var cred = new System.Management.Automation.PSCredential("admin", new System.Security.SecureString());
            // Computers are grouped by who connects. The local machine goes under LocalComputer, a
            // remote computer without a credential goes under CurrentUser, and computers that have
            // a credential are grouped under its user name.
            var groups = Computer.GetIComputersByCredential(new List<IComputer>
            {
                new Computer { Name = Environment.MachineName },
                new Computer { Name = "remote1" },
                new Computer { Name = "remote2", Credential = cred },
                new Computer { Name = "remote3", Credential = cred },
            });
            Assert.Single(groups[Computer.LocalComputer].Item2);
            Assert.Single(groups[Computer.CurrentUser].Item2);
            Assert.Equal(2, groups["admin"].Item2.Count);
            // Each group keeps the credential object itself as Item1, so the group can reconnect
            // with it.
            Assert.Same(cred, groups["admin"].Item1);
        }

        [Fact]
        public void ByteSizesAreShownInTheAskedUnit()
        {
            // 1,048,576 bytes is 1024 KB and 1 MB, both shown with two decimals. In GB it is about
            // 0.000977, which shows as "0.0010" at four decimals.
            Assert.Equal("1024.00", CommonUtils.GetByteSizeString(1048576, CommonSizeUnit.KB));
            Assert.Equal("1.00", CommonUtils.GetByteSizeString(1048576, CommonSizeUnit.MB));
            Assert.Equal("0.0010", CommonUtils.GetByteSizeString(1048576, CommonSizeUnit.GB));
        }
    }
}
