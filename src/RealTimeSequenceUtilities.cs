using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities;
using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities
{
    /// <summary>
    /// Provides utility methods for RealTimeSequence objects.
    /// </summary>
    public static class RealTimeSequenceUtilities
    {
        /// <summary>
        /// Creates a sequence package zip file from the given top level and dependent sequences.
        /// The method tries to resolve all sequence reference paths and bundle all resolved dependencies.
        /// </summary>
        /// <param name="topLevelSequencePath">The sequence representing the top-level sequence from which all other references are resolved.</param>
        /// <param name="zipDistributionPath">The output path of the zip distribution.</param>
        /// <returns>The resulting path of the zip distribution.</returns>
        public static Uri CreateSequenceZipDistribution(string topLevelSequencePath, string zipDistributionPath)
        {
            // Path resolution and bundling are done entirely by ZipDistributionUtilities; this
            // wrapper only exposes that call on this class and returns the Uri it produces.
            return ZipDistributionUtilities.CreateSequenceZipDistribution(topLevelSequencePath, zipDistributionPath);
        }
    }
}
