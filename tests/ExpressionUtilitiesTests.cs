/*
 * xUnit tests of ExpressionUtilities. They check that variable names and subsequence calls are
 * listed once each, and that renaming touches only mapped variables. They check that invalid
 * formulas give empty results with the parse errors. They also check that trigger functions are
 * rewritten into sequence library calls with generated locals, and that a log formula becomes a
 * sequence whose single loop runs the resolved formula.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities;
using Xunit;

namespace Tests
{
    public class ExpressionUtilitiesTests
    {
        [Fact]
        public void GetVariableNamesListsEachVariableOnce()
        {
            bool valid;
            string errors;
            // a appears twice and f is a call, not a variable, while 2.5 and true are constants.
            // So exactly a, b and c are expected. The order is not assumed, hence the sort.
            string[] names = ExpressionUtilities.GetVariableNames("a = b * a + f(c) - 2.5 + !true", out valid, out errors);
            Assert.True(valid);
            Assert.Equal(new[] { "a", "b", "c" }, names.OrderBy(name => name));
        }

        [Fact]
        public void GetSubsequenceCallsListsEachCalledNameOnce()
        {
            bool valid;
            string errors;
            // f is called twice, once nested inside g's arguments, but is listed once. c is a
            // variable, not a call.
            string[] calls = ExpressionUtilities.GetSubsequenceCalls("f(a) + g(f(b), 1) + c", out valid, out errors);
            Assert.Equal(new[] { "f", "g" }, calls.OrderBy(name => name));
        }

        [Fact]
        public void RenameVariablesRenamesOnlyMappedVariables()
        {
            bool valid;
            string errors;
            // Only a is mapped, so x and b keep their names, and the parentheses and unary minus
            // come back in the rewritten text.
            string renamed = ExpressionUtilities.RenameVariables(
                "x = (a + b) * -a >= 2", new Dictionary<string, string> { { "a", "c" } }, out valid, out errors);
            Assert.Equal("x = (c + b) * -c >= 2", renamed);
            // The call name f is left alone while the bare variable f becomes g, so the mapping
            // applies to variables only.
            renamed = ExpressionUtilities.RenameVariables(
                "f(a, 1) + f", new Dictionary<string, string> { { "a", "c" }, { "f", "g" } }, out valid, out errors);
            Assert.Equal("f(c, 1) + g", renamed);
        }

        [Fact]
        public void InvalidExpressionsGiveEmptyResultsAndTheParseErrors()
        {
            bool valid;
            string errors;
            // An unclosed parenthesis, an unclosed call, two names with no operator between them,
            // and an empty string are each invalid. RenameVariables returns an empty string in
            // that case.
            Assert.Empty(ExpressionUtilities.GetVariableNames("a + (b", out valid, out errors));
            Assert.False(valid);
            Assert.NotEmpty(errors);
            Assert.Empty(ExpressionUtilities.GetSubsequenceCalls("f(a", out valid, out errors));
            Assert.False(valid);
            Assert.Equal(string.Empty, ExpressionUtilities.RenameVariables("a b", new Dictionary<string, string>(), out valid, out errors));
            Assert.False(valid);
            ExpressionUtilities.GetVariableNames("", out valid, out errors);
            Assert.False(valid);
        }

        [Fact]
        public void ResolveTriggerFunctionsRewritesEdgeAndChangeCalls()
        {
            RealTimeSequence sequence = new RealTimeSequence();
            Expression expression = new Expression("posedge(x, 2) || negedge(y, 1) && changed(z, 3)");
            Error error = ExpressionUtilities.ResolveTriggerFunctions(expression, sequence);
            Assert.False(error.IsError);
            // posedge and negedge both become WaitForAnalogTriggerPtByPt, whose reference is added
            // once, and changed adds WaitForValueChangeTriggerPtByPt.
            Assert.Equal(new[] { "WaitForAnalogTriggerPtByPt", "WaitForValueChangeTriggerPtByPt" }, sequence.References.Select(reference => reference.Alias).OrderBy(alias => alias));
            string[] locals = sequence.Variables.LocalVariables.Variables.Select(local => local.Identifier).ToArray();
            // Three calls with two generated locals each give six distinct names.
            Assert.Equal(6, locals.Distinct().Count());
            // posedge gets true and negedge gets false as a last argument. changed gets no such
            // argument, and its delay local is spelled NIVS_UNITDELAYSOURCE_ rather than
            // NIVS_UNIT_DELAY_SOURCE_.
            Assert.Matches(
                @"^WaitForAnalogTriggerPtByPt\(x, 2, NIVS_UNIT_DELAY_SOURCE_\d+, NIVS_LOCAL_FIRST_CALL_\d+, true\) \|\| " +
                @"WaitForAnalogTriggerPtByPt\(y, 1, NIVS_UNIT_DELAY_SOURCE_\d+, NIVS_LOCAL_FIRST_CALL_\d+, false\) && " +
                @"WaitForValueChangeTriggerPtByPt\(z, 3, NIVS_UNITDELAYSOURCE_\d+, NIVS_LOCAL_FIRST_CALL_\d+\)$",
                expression.ExpressionString);
            // Every generated NIVS_ name used in the rewritten expression must be declared as a
            // local of the sequence.
            Assert.All(ExpressionUtilities.GetVariableNames(expression).Where(name => name.StartsWith("NIVS_")), name => Assert.Contains(name, locals));
        }

        [Fact]
        public void ResolveTriggerFunctionsRejectsAWrongArgumentCount()
        {
            // One argument and three arguments are both rejected, with the function name and the
            // count found in the message.
            foreach (string formula in new[] { "a + posedge(x)", "changed(x, 1, 2)" })
            {
                Error error = ExpressionUtilities.ResolveTriggerFunctions(new Expression(formula), new RealTimeSequence());
                Assert.Equal(ErrorCode.StimulusProfileExpressionParse, error.Code);
                Assert.Matches(@"^Expected 2 arguments for the '(posedge|changed)' sequence library function, encountered [13] arguments", error.Message);
            }
        }

        [Fact]
        public void GenerateLogFormulaTriggerSequenceLoopsOverTheResolvedFormula()
        {
            RealTimeSequence sequence;
            // The null entry and the uncalled g are not kept. The expected order puts f first,
            // then the added trigger reference.
            Reference[] references = { new Reference("f", "f.seq"), null, new Reference("g", "g.seq") };
            Error error = ExpressionUtilities.GenerateLogFormulaTriggerSequence("f(a) + posedge(b, 1)", references, out sequence);
            Assert.False(error.IsError);
            Assert.Equal(new[] { "f", "WaitForAnalogTriggerPtByPt" }, sequence.References.Select(reference => reference.Alias));
            // The formula's variables a and b become parameters. The generated locals are not
            // checked here.
            Assert.Equal(new[] { "a", "b" }, sequence.Variables.Parameters.Variables.Select(parameter => parameter.Identifier).OrderBy(name => name));
            WhileLoop loop = Assert.IsType<WhileLoop>(Assert.Single(sequence.Code.Main.Statements));
            // The loop condition is the constant true, so the resolved formula is evaluated on
            // every iteration.
            Assert.Equal("true", loop.Condition.ExpressionString);
            Expression body = Assert.IsType<Expression>(Assert.Single(loop.Body.Statements));
            Assert.StartsWith("f(a) + WaitForAnalogTriggerPtByPt(b, 1, ", body.ExpressionString);
        }

        [Fact]
        public void GenerateLogFormulaTriggerSequenceReportsAnInvalidFormula()
        {
            RealTimeSequence sequence;
            // "a +" ends after an operator, so the error is a parse error and no sequence is
            // returned.
            Error error = ExpressionUtilities.GenerateLogFormulaTriggerSequence("a +", new Reference[0], out sequence);
            Assert.Equal(ErrorCode.StimulusProfileExpressionParse, error.Code);
            Assert.NotEmpty(error.Message);
            Assert.Null(sequence);
        }
    }
}
