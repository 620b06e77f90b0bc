/*
 * Reads a formula from the first command-line argument, prints the variable names and subsequence
 * calls found in it, then builds a log formula trigger sequence from it and compiles that
 * sequence. It exits with 1 if building the sequence or compiling it fails, and with 0 otherwise.
 */
using System;
using NationalInstruments.VeriStand;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool valid;
            string parseErrors;
            // Both lookups parse args[0], which must be present. With no argument, indexing throws
            // IndexOutOfRangeException. The tests show that an invalid formula yields empty
            // arrays, so an empty list is printed rather than an error.
            string[] variables = ExpressionUtilities.GetVariableNames(args[0], out valid, out parseErrors);
            string[] calls = ExpressionUtilities.GetSubsequenceCalls(args[0], out valid, out parseErrors);
            Console.WriteLine("Variables: " + string.Join(", ", variables));
            Console.WriteLine("Subsequence calls: " + string.Join(", ", calls));
            RealTimeSequence sequence;
            Error error = ExpressionUtilities.GenerateLogFormulaTriggerSequence(args[0], new Reference[0], out sequence);
            // Returns before compiling, because the sequence comes back null on a parse error, as
            // asserted in GenerateLogFormulaTriggerSequenceReportsAnInvalidFormula.
            if (error.IsError)
            {
                Console.WriteLine("Error: " + error.Message);
                return 1;
            }
            long[] instance;
            CompilationEvent[] events;
            // On failure the events carry the reasons and the instance is empty.
            if (!CompilerUtilities.TryGetCompiledInstance(sequence, false, out instance, out events))
            {
                foreach (CompilationEvent compilationEvent in events)
                {
                    Console.WriteLine("Compilation event: " + compilationEvent.Message);
                }
                return 1;
            }
            // Length counts 64-bit words, not bytes.
            Console.WriteLine("Compiled instance: " + instance.Length + " words");
            return 0;
        }
    }
}
