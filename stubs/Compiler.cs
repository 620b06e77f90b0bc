// Stand-in for the outside API's sequence compiler: it checks a sequence's expressions and writes one word a node; it is no real compiler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class Compiler
    {
        private readonly List<long> words = new List<long>();
        private readonly List<string> messages = new List<string>();
        private readonly List<CompilationEvent> events = new List<CompilationEvent>();
        private readonly RealTimeSequence sequence;
        private readonly List<string> variables;
        private readonly List<string> aliases;

        public Compiler(string topLevelSequencePath, bool debug, Dictionary<string, RealTimeSequence> sequences)
        {
            if (!sequences.TryGetValue(topLevelSequencePath, out sequence))
            {
                throw new StimulusProfileCompilationException(new[] { CompilationEvent.TopLevelSequenceFileDoesNotExist(topLevelSequencePath) });
            }
            variables = sequence.Variables.Parameters.Variables.Select(parameter => parameter.Identifier)
                .Concat(sequence.Variables.LocalVariables.Variables.Select(local => local.Identifier)).ToList();
            aliases = sequence.References.Select(reference => reference.Alias).ToList();
            CompileStatements(sequence.Code.Main.Statements);
            if (events.Count > 0)
            {
                throw new StimulusProfileCompilationException(events.ToArray());
            }
            CompiledInstance = words.ToArray();
            CompiledMessages = debug ? messages.ToArray() : new string[0];
        }

        public long[] CompiledInstance { get; }

        public string[] CompiledMessages { get; }

        public void BinaryInstance(string path)
        {
            File.WriteAllBytes(path, CompiledInstance.SelectMany(BitConverter.GetBytes).ToArray());
        }

        private void CompileStatements(IEnumerable<Statement> statements)
        {
            foreach (Statement statement in statements)
            {
                WhileLoop loop = statement as WhileLoop;
                Expression expression = loop != null ? loop.Condition : (Expression)statement;
                messages.Add(expression.ExpressionString);
                CompileExpression(expression);
                if (loop != null)
                {
                    CompileStatements(loop.Body.Statements);
                }
            }
        }

        private void CompileExpression(Expression expression)
        {
            if (!expression.IsValid)
            {
                Report("Invalid expression '{0}': {1}", expression.ExpressionString, expression.ParseErrors);
                return;
            }
            foreach (Expression operand in expression.Operands)
            {
                CompileExpression(operand);
            }
            int index = 0;
            switch (expression.Operation)
            {
                case Operator.Variable:
                    index = variables.IndexOf(expression.Identifier);
                    if (index < 0)
                    {
                        Report("Undeclared variable '{0}'.", expression.Identifier);
                    }
                    break;
                case Operator.SubsequenceCall:
                    index = aliases.IndexOf(expression.Identifier);
                    if (index < 0)
                    {
                        Report("No reference has the alias '{0}'.", expression.Identifier);
                    }
                    break;
                case Operator.Unary:
                case Operator.Binary:
                    index = Array.IndexOf(Expression.Symbols, expression.Text);
                    break;
            }
            words.Add(((long)expression.Operation << 32) | (uint)index);
            if (expression.Operation == Operator.Constant)
            {
                double value = expression.Text == "true" ? 1 : expression.Text == "false" ? 0 : double.Parse(expression.Text, CultureInfo.InvariantCulture);
                words.Add(BitConverter.DoubleToInt64Bits(value));
            }
        }

        private void Report(string format, params object[] arguments)
        {
            events.Add(new CompilationEvent(string.Format(format, arguments), sequence.FilePath));
        }
    }

    public class CompilationEvent
    {
        internal CompilationEvent(string message, string filePath)
        {
            Message = message;
            FilePath = filePath;
        }

        public string Message { get; }

        public string FilePath { get; }

        public static CompilationEvent TopLevelSequenceFileDoesNotExist(string filePath)
        {
            return new CompilationEvent("The top-level sequence file does not exist: " + filePath, filePath);
        }
    }

    public class StimulusProfileCompilationException : Exception
    {
        public StimulusProfileCompilationException(CompilationEvent[] events)
            : base(string.Join(Environment.NewLine, events.Select(compilationEvent => compilationEvent.Message)))
        {
            Events = events;
        }

        public CompilationEvent[] Events { get; }
    }
}
