using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System;
using System.Collections.Generic;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities
{
    /// <summary>
    /// Provides utility methods for a Compiler object.
    /// </summary>
    public static class CompilerUtilities
    {

        /// <summary>
        /// Gets the compiled instance of this Compiler object.
        /// </summary>
        public static long[] GetCompiledInstance(Compiler compiler)
        {
            return compiler.CompiledInstance;
        }

        /// <summary>
        /// Gets the compiled message of a compiled instance of this
        /// Compiler object.
        /// </summary>
        public static string[] GetCompiledMessages(Compiler compiler)
        {
            return compiler.CompiledMessages;
        }

        /// <summary>
        /// Writes the compiled instance to an output file.
        /// </summary>
        /// <param name="path">The path of the binary compiled instance that this method generates.</param>
        /// <param name="isLittleEndian">True if the binary file is in little-endian format.</param>
        public static void WriteCompiledInstanceToFile(Compiler compiler, string path, out bool isLittleEndian)
        {
            // The flag reports the byte order of the machine running this code, taken from
            // BitConverter, and is set before the write so it is assigned even if BinaryInstance
            // throws.
            isLittleEndian = BitConverter.IsLittleEndian;
            compiler.BinaryInstance(path);
        }

        /// <summary>
        /// Tries to compile a given RealTimeSequence object in and output
        /// the compiled instance.  This method is primarily used to
        /// test sequences without access to the Stimulus Profile Editor.
        /// </summary>
        /// <param name="sequence">The RealTimeSequence object.  The FilePath must be set
        ///     in this input argument.</param>
        /// <param name="debug">If true, debug symbols will be included.</param>
        /// <param name="compiledInstance">The compiled instance.  Empty if
        ///     the compilation failed.</param>
        /// <param name="compilationEvents">An array of CompilationEvents.
        ///     These events contain error messages, file locations,
        ///     and positions within that file where the error occurred.</param>
        /// <returns>True if the sequence was compiled successfully.
        ///     False if there were compilation errors.</returns>
        public static bool TryGetCompiledInstance(
            RealTimeSequence sequence,
            bool debug,
            out long[] compiledInstance,
            out CompilationEvent[] compilationEvents)
        {
            try
            {
                if (sequence == null)
                {
                    // A null sequence is reported through the same compilation-event path as other
                    // failures, with an empty file name, so callers always get events rather than
                    // a null reference error.
                    throw new StimulusProfileCompilationException(new CompilationEvent[] { CompilationEvent.TopLevelSequenceFileDoesNotExist(string.Empty) });
                }
                if (string.IsNullOrEmpty(sequence.FilePath))
                {
                    // The compiler looks sequences up by file path, so a sequence without one gets
                    // a fixed placeholder path; note this mutates the caller's sequence.
                    sequence.SetFilePath("c:\\nivs_tempTopLevelSequenceName.nivsseq");
                }
                Dictionary<string, RealTimeSequence> sequences = new Dictionary<string, RealTimeSequence>();
                // The dictionary holds only the top-level sequence, keyed by the same path passed
                // to the Compiler below; the two must match for it to be found.
                sequences.Add(sequence.FilePath, sequence);
                Compiler compiler = new Compiler(sequence.FilePath, debug, sequences);
                compiledInstance = compiler.CompiledInstance;
                compilationEvents = new CompilationEvent[0];
                return true;
            }
            catch (StimulusProfileCompilationException exception)
            {
                // On failure the instance is an empty array, never null, so callers can check its
                // length without a null test.
                compiledInstance = new long[0];
                compilationEvents = exception.Events;
                return false;
            }
        }
    }
}
