// Stand-in for the outside API's zip distribution: bundles a sequence file, read as plain XML, with the sequence files its Reference elements name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities
{
    public static class ZipDistributionUtilities
    {
        public static Uri CreateSequenceZipDistribution(string topLevelSequencePath, string zipDistributionPath)
        {
            List<string> files = new List<string> { Path.GetFullPath(topLevelSequencePath) };
            for (int i = 0; i < files.Count; i++)
            {
                string folder = Path.GetDirectoryName(files[i]);
                foreach (XAttribute reference in XDocument.Load(files[i]).Descendants("Reference").Attributes("FilePath"))
                {
                    string path = Path.GetFullPath(Path.Combine(folder, reference.Value));
                    if (File.Exists(path) && !files.Contains(path))
                    {
                        files.Add(path);
                    }
                }
            }
            string zipPath = Path.GetFullPath(zipDistributionPath);
            File.Delete(zipPath);
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            return new Uri(zipPath);
        }
    }
}
