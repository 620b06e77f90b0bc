/*
 * Builds a temporary folder of sequence files that reference one another. It then checks that
 * CreateSequenceZipDistribution writes a zip holding each reachable file once. The reference graph
 * includes a nested path, a missing file and a cycle back to the top file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities;
using Xunit;

namespace Tests
{
    public class RealTimeSequenceUtilitiesTests
    {
        [Fact]
        public void CreateSequenceZipDistributionBundlesResolvedReferences()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "lib"));
            File.WriteAllText(Path.Combine(folder, "top.seq"), "<Sequence><References><Reference FilePath=\"lib/second.seq\" /></References></Sequence>");
            // Relative paths resolve from the referencing file's folder, so third.seq is found in
            // lib and ../top.seq leads back to the top file.
            File.WriteAllText(Path.Combine(folder, "lib", "second.seq"),
                "<Sequence><Reference FilePath=\"third.seq\" /><Reference FilePath=\"missing.seq\" /><Reference FilePath=\"../top.seq\" /></Sequence>");
            File.WriteAllText(Path.Combine(folder, "lib", "third.seq"), "<Sequence />");
            string zipPath = Path.Combine(folder, "out.zip");
            // A non-zip file already sits at the output path, and the archive must still open
            // afterwards.
            File.WriteAllText(zipPath, "old");

            Uri uri = RealTimeSequenceUtilities.CreateSequenceZipDistribution(Path.Combine(folder, "top.seq"), zipPath);

            Assert.Equal(zipPath, uri.LocalPath);
            using (ZipArchive archive = ZipFile.OpenRead(uri.LocalPath))
            {
                // Only entry names are compared, sorted: missing.seq is left out and top.seq
                // appears once despite the cycle.
                Assert.Equal(new[] { "second.seq", "third.seq", "top.seq" }, archive.Entries.Select(entry => entry.Name).OrderBy(name => name));
            }
            Directory.Delete(folder, true);
        }
    }
}
