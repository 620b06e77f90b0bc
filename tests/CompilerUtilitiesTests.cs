/*
 * xUnit tests of CompilerUtilities. One compiles a sequence generated from a formula. One checks
 * that a null sequence or a sequence using an undeclared variable fails with events and an empty
 * instance, not with an exception. One builds a compiler directly and checks its messages and the
 * binary file it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities;
using Xunit;

namespace Tests
{
    public class CompilerUtilitiesTests
    {
        [Fact]
        public void TryGetCompiledInstanceCompilesADeclaredFormula()
        {
            RealTimeSequence sequence;
            // The returned error is not checked here; success is shown by the compile that
            // follows.
            ExpressionUtilities.GenerateLogFormulaTriggerSequence("y = changed(x, 2) * 2", new Reference[0], out sequence);
            long[] instance;
            CompilationEvent[] events;
            Assert.True(CompilerUtilities.TryGetCompiledInstance(sequence, false, out instance, out events));
            Assert.NotEmpty(instance);
            Assert.Empty(events);
            // The generated sequence carries this fixed path, asserted only after compiling.
            Assert.Equal("c:\\nivs_tempTopLevelSequenceName.nivsseq", sequence.FilePath);
        }

        [Fact]
        public void TryGetCompiledInstanceReportsFailuresAsEvents()
        {
            long[] instance;
            CompilationEvent[] events;
            // A null sequence gives false with exactly one event naming the top-level sequence.
            Assert.False(CompilerUtilities.TryGetCompiledInstance(null, false, out instance, out events));
            Assert.Empty(instance);
            Assert.Contains("top-level sequence", Assert.Single(events).Message);

            RealTimeSequence sequence = new RealTimeSequence();
            sequence.SetFilePath("undeclared.seq");
            // No variable named undeclared is declared, so compiling reports it, and the event's
            // FilePath is the sequence's own path.
            sequence.Code.Main.AddStatement(new Expression("undeclared = 1"));
            Assert.False(CompilerUtilities.TryGetCompiledInstance(sequence, false, out instance, out events));
            Assert.Empty(instance);
            Assert.Contains("'undeclared'", Assert.Single(events).Message);
            Assert.Equal("undeclared.seq", events[0].FilePath);
        }

        [Fact]
        public void CompiledInstanceAndMessagesAreReadAndWritten()
        {
            RealTimeSequence sequence = new RealTimeSequence();
            sequence.SetFilePath("top.seq");
            sequence.Variables.Parameters.AddParameter(new ParameterDeclaration("x", null));
            sequence.Code.Main.AddStatement(new Expression("x = x + 1"));
            // Debug is true, so the messages hold each compiled statement's text, here the single
            // statement.
            Compiler compiler = new Compiler("top.seq", true, new Dictionary<string, RealTimeSequence> { { "top.seq", sequence } });
            Assert.Equal(new[] { "x = x + 1" }, CompilerUtilities.GetCompiledMessages(compiler));
            long[] instance = CompilerUtilities.GetCompiledInstance(compiler);

            string path = Path.GetTempFileName();
            bool isLittleEndian;
            // The file holds 8 bytes per word, and isLittleEndian reports the byte order written.
            // The last word is reversed when that order differs from this machine's, so
            // BitConverter reads it back correctly.
            CompilerUtilities.WriteCompiledInstanceToFile(compiler, path, out isLittleEndian);
            byte[] bytes = File.ReadAllBytes(path);
            File.Delete(path);
            Assert.Equal(instance.Length * 8, bytes.Length);
            byte[] lastWord = bytes.Skip(bytes.Length - 8).ToArray();
            if (isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(lastWord);
            }
            Assert.Equal(instance[instance.Length - 1], BitConverter.ToInt64(lastWord, 0));
        }
    }
}
