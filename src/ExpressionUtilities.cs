using NationalInstruments.VeriStand.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System.IO;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApiUtilities
{
    /// <summary>
    /// Provides utility methods for expressions.
    /// </summary>
    public static class ExpressionUtilities
    {
        /// <summary>
        /// Extracts the unique variable names from an expression string.
        /// </summary>
        /// <param name="expressionString">Expression string from which
        /// to extract the variables names.</param>
        /// <param name="validExpression">True if the given string is
        /// a valid expression.</param>
        /// <param name="parseErrors">Error message generated from parsing
        /// the expression string.</param>
        /// <returns>The variable names.</returns>
        public static string[] GetVariableNames(
            string expressionString,
            out bool validExpression,
            out string parseErrors)
        {
            // Parse errors are reported through the out parameters; an invalid expression yields
            // an empty array rather than an exception.
            Expression expression = new Expression(
                expressionString,
                out validExpression,
                out parseErrors);
            if (validExpression)
            {
                return GetVariableNames(expression);
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Extracts the unique variable names from an expression.
        /// </summary>
        /// <param name="expression">Expression from which to extract
        /// the variables names.</param>
        /// <returns>The variable names.</returns>
        public static string[] GetVariableNames(Expression expression)
        {
            // Names come from a HashSet, so each variable appears once and the order is not
            // defined.
            return GetOperatorsByType(expression, Operator.Variable);
        }

        /// <summary>
        /// Extracts the unique subsequence calls from an expression string.
        /// </summary>
        /// <param name="expressionString">Expression string from which
        /// to extract the subsequence calls.</param>
        /// <param name="validExpression">True if the given string is
        /// a valid expression.</param>
        /// <param name="parseErrors">Error message generated from parsing
        /// the expression string.</param>
        /// <returns>The subsequence calls.</returns>
        public static string[] GetSubsequenceCalls(
            string expressionString,
            out bool validExpression,
            out string parseErrors)
        {
            Expression expression = new Expression(
                expressionString,
                out validExpression,
                out parseErrors);
            if (validExpression)
            {
                // Subsequence calls are collected as identifiers, the same values matched against
                // reference aliases when building trigger sequences.
                return GetOperatorsByType(expression, Operator.SubsequenceCall);
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Generates a trigger sequence which logs a formula.
        /// </summary>
        public static Error GenerateLogFormulaTriggerSequence(string formula, Reference[] references, out RealTimeSequence sequence)
        {
            // This overload reports validity through IsValid and ParseErrors instead of out
            // parameters.
            Expression expression = new Expression(formula);
            if (!expression.IsValid)
            {
                sequence = null;
                return new Error(ErrorCode.StimulusProfileExpressionParse, expression.ParseErrors);
            }
            sequence = new RealTimeSequence();
            string[] subsequenceCalls = GetOperatorsByType(expression, Operator.SubsequenceCall);
            // Only references whose alias is actually called in the formula are copied; null
            // entries are skipped. A null array throws here.
            foreach (Reference reference in references)
            {
                if (reference != null && subsequenceCalls.Contains(reference.Alias))
                {
                    sequence.References.AddReference(reference);
                }
            }
            string[] variables = GetOperatorsByType(expression, Operator.Variable);
            foreach (string variable in variables)
            {
                // Every variable in the formula becomes a double parameter of the new sequence,
                // regardless of its type elsewhere.
                sequence.Variables.Parameters.AddParameter(new ParameterDeclaration(variable, new DoubleValue()));
            }
            // Trigger resolution runs after parameters are declared and rewrites the expression in
            // place, adding the library references and locals it needs.
            Error error = ResolveTriggerFunctions(expression, sequence);
            if (!error.IsError)
            {
                // The rewritten formula runs inside an endless loop so it is evaluated on every
                // iteration; it is only added when resolution succeeded, but the partly built
                // sequence is still returned with the error.
                WhileLoop expressionLoop = new WhileLoop(new Expression("true"));
                expressionLoop.AddStatement(expression);
                sequence.Code.Main.AddStatement(expressionLoop);
            }
            return error;
        }

        /// <summary>
        /// Resolves wait trigger functions by recursively searching through
        /// an expression, adding local variables and sequence references 
        /// to a given RealTimeSequence, and changing the identifiers of the
        /// wait trigger functions.
        /// </summary>
        /// <param name="expression">The expression on which to operate.</param>
        /// <param name="sequence">The sequence against which to resolve variables.</param>
        public static Error ResolveTriggerFunctions(Expression expression, RealTimeSequence sequence)
        {
            IEnumerable<Statement> initializationStatements;
            return ResolveTriggerFunctions(expression, sequence, out initializationStatements);
        }

        /// <summary>
        /// Resolves wait trigger functions by recursively searching through
        /// an expression, adding local variables and sequence references 
        /// to a given RealTimeSequence, and changing the identifiers of the
        /// wait trigger functions.  This overload also returns the built
        /// initialization routines that must be executed before the call to
        /// the variable monitored
        /// </summary>
        /// <param name="expression">The expression on which to operate.</param>
        /// <param name="sequence">The sequence against which to resolve variables.</param>
        /// <param name="initializationStatements">The built initialization statements.</param>
        internal static Error ResolveTriggerFunctions(Expression expression, RealTimeSequence sequence, out IEnumerable<Statement> initializationStatements)
        {
            // Depth-first traversal with an explicit stack; children are pushed after a node is
            // rewritten, so they are read from the updated Operands.
            Stack<Expression> toProcess = new Stack<Expression>();
            toProcess.Push(expression);

            string analogEdgeSequenceName = "WaitForAnalogTriggerPtByPt";
            string valChangedSequenceName = "WaitForValueChangeTriggerPtByPt";

            List<Statement> initStatements = new List<Statement>();
            initializationStatements = initStatements;

            while (toProcess.Count > 0)
            {
                Expression currentExpression = toProcess.Pop();
                // Only calls named negedge, posedge or changed are rewritten; other subsequence
                // calls pass through unchanged.
                if (currentExpression.Operation == Operator.SubsequenceCall)
                {
                    if (currentExpression.Identifier == "negedge" ||
                        currentExpression.Identifier == "posedge")
                    {
                        // Exactly two arguments are required; any other count stops resolution at
                        // once, leaving earlier rewrites and added locals in place.
                        if (currentExpression.Operands.Length != 2)
                        {
                            return new Error(ErrorCode.StimulusProfileExpressionParse,
                                string.Format(Properties.Resources.WrongSequenceFunctionArgumentCount, 2, currentExpression.Identifier ,currentExpression.Operands.Length));
                        }

                        // Add reference to wait for analog trigger sequence
                        if (sequence.References.Find<Reference>(x => x.Alias == analogEdgeSequenceName) == null)
                        {
                            // The library sequence is resolved relative to the installation
                            // directory and added once per sequence, checked by alias.
                            string seqFilepath = System.IO.Path.Combine(DirectoryUtilities.InstallationDirectory,
                                "nivs.lib\\Sequence Library\\Log Triggering\\" + analogEdgeSequenceName + ".nivsseq");
                            sequence.References.AddReference(new Reference(analogEdgeSequenceName, seqFilepath));
                        }

                        // Add local variables unit delay source and first call for the unit delay
                        LocalDeclaration unitDelaySourceDecl = AddLocalVariableWithUniqueIdentifier(sequence, "NIVS_UNIT_DELAY_SOURCE", new DoubleValue());
                        // Each call gets its own unit-delay state and first-call flag, so two edge
                        // triggers in one formula never share state.
                        LocalDeclaration firstCallLocalDecl = AddLocalVariableWithUniqueIdentifier(sequence, "NIVS_LOCAL_FIRST_CALL", new BooleanValue(true));
                        initStatements.Add(new Expression(unitDelaySourceDecl.Identifier + " = 0"));
                        initStatements.Add(new Expression(firstCallLocalDecl.Identifier + " = true"));

                        // The last argument tells the library sequence which edge to detect: true
                        // for posedge, false for negedge.
                        string firstEventStatus = currentExpression.Identifier == "posedge" ? "true" : "false";

                        // Change the identifier and operands to the function call
                        currentExpression.ExpressionString =
                            analogEdgeSequenceName + "(" +
                            currentExpression.Operands[0].ExpressionString + "," +
                            currentExpression.Operands[1].ExpressionString + "," +
                            unitDelaySourceDecl.Identifier + "," +
                            firstCallLocalDecl.Identifier + "," +
                            firstEventStatus + ")";
                    }
                    else if (currentExpression.Identifier == "changed")
                    {
                        if (currentExpression.Operands.Length != 2)
                        {
                            return new Error(ErrorCode.StimulusProfileExpressionParse,
                                string.Format(Properties.Resources.WrongSequenceFunctionArgumentCount, 2, currentExpression.Identifier, currentExpression.Operands.Length));
                        }

                        // Add reference to wait for value change sequence
                        if (sequence.References.Find<Reference>(x => x.Alias == valChangedSequenceName) == null)
                        {
                            string seqFilepath = System.IO.Path.Combine(DirectoryUtilities.InstallationDirectory,
                                "nivs.lib\\Sequence Library\\Log Triggering\\" + valChangedSequenceName + ".nivsseq");
                            sequence.References.AddReference(new Reference(valChangedSequenceName, seqFilepath));
                        }

                        // Add local variables unit delay source and first call for the unit delay
                        LocalDeclaration unitDelaySourceDecl = AddLocalVariableWithUniqueIdentifier(sequence, "NIVS_UNITDELAYSOURCE", new DoubleValue());
                        LocalDeclaration firstCallLocalDecl = AddLocalVariableWithUniqueIdentifier(sequence, "NIVS_LOCAL_FIRST_CALL", new BooleanValue(true));
                        // The returned initialization statements reset this state to 0 and true
                        // before the monitored call runs.
                        initStatements.Add(new Expression(unitDelaySourceDecl.Identifier + " = 0"));
                        initStatements.Add(new Expression(firstCallLocalDecl.Identifier + " = true"));

                        // Change the identifier and operands to the function call
                        currentExpression.ExpressionString =
                            valChangedSequenceName + "(" +
                            currentExpression.Operands[0].ExpressionString + "," +
                            currentExpression.Operands[1].ExpressionString + "," +
                            unitDelaySourceDecl.Identifier + "," +
                            firstCallLocalDecl.Identifier + ")";
                    }
                }
                foreach (Expression childExpression in currentExpression.Operands)
                {
                    toProcess.Push(childExpression);
                }
            }
            return Error.NoError;
        }

        private static LocalDeclaration AddLocalVariableWithUniqueIdentifier(RealTimeSequence rtseq, string baseVariableName, DataValue defaultValue)
        {
            string variableIdentifier = baseVariableName;
            lock (_variableCounterLock)
            {
                // The counter is process-wide and only grows, so identifiers such as
                // NIVS_LOCAL_FIRST_CALL_7 are unique across all sequences built in this process;
                // the lock keeps concurrent callers from taking the same index.
                variableIdentifier = string.Format("{0}_{1}", baseVariableName, _variableIndex++);
                if (rtseq.Variables.LocalVariables.Variables.Any(v => v.Identifier == variableIdentifier))
                {
                    // A clash means the sequence already holds a local with this generated name,
                    // which the counter is meant to prevent.
                    throw new UnexpectedErrorException();
                }
                LocalDeclaration unitDelaySourceDecl = new LocalDeclaration(variableIdentifier, defaultValue);
                rtseq.Variables.LocalVariables.AddLocalVariable(unitDelaySourceDecl);
                return unitDelaySourceDecl;
            }
        }

        /// <summary>
        /// Rename variables in the given expression (based on renames Dictionary<OLD, NEW>)
        /// </summary>
        /// <param name="expressionString">Expression string containing variable references to rename</param>
        /// <param name="renames">Dictionary mapping old variable name to new variable name</param>
        /// <param name="validExpression">True if the given string is a valid expression</param>
        /// <param name="parseErrors">Error message generated from parsing the expression string</param>
        public static string RenameVariables(
            string expressionString,
            Dictionary<string, string> renames,
            out bool validExpression,
            out string parseErrors)
        {
            Expression expression = new Expression(
                expressionString,
                out validExpression,
                out parseErrors);
            if (validExpression)
            {
                RenameVariables(expression, renames);
                return expression.ExpressionString;
            }
            // An invalid expression returns an empty string, with the reason in parseErrors.
            return string.Empty;
        }

        /// <summary>
        /// Rename variables in an expression (based on renames Dictionary<OLD, NEW>)
        /// </summary>
        /// <param name="expression">Expression to rename the variables in</param>
        /// <param name="renames">Dictionary mapping old variable name to new variable name</param>
        public static void RenameVariables(Expression expression, Dictionary<string, string> renames)
        {
            Queue<Expression> toProcess = new Queue<Expression>();
            toProcess.Enqueue(expression);
            // Breadth-first traversal of nested expressions
            while (toProcess.Count > 0)
            {
                Expression currentExpression = toProcess.Dequeue();
                foreach (Expression childExpression in currentExpression.Operands)
                {
                    toProcess.Enqueue(childExpression);
                }

                string newName;
                // Only variable nodes are renamed; a subsequence call named like an old variable
                // keeps its name and arguments. Renaming is a single pass, so chained renames do
                // not compose.
                if (currentExpression.Operation == Operator.Variable && !string.IsNullOrEmpty(currentExpression.Identifier) && renames.TryGetValue(currentExpression.Identifier, out newName))
                {
                    // Setting ExpressionString replaces the whole node; the node was already
                    // dequeued and its children queued before this.
                    currentExpression.ExpressionString = newName;
                }
            }
        }

        /// <summary>
        /// Searches for all nested operators of a given type contained in a given expression
        /// </summary>
        /// <param name="expression">Expression to extract operators from</param>
        /// <param name="filterType">Type of operator to search for</param>
        /// <returns>All found identifiers</returns>
        private static string[] GetOperatorsByType(Expression expression, Operator filterType)
        {
            HashSet<string> subsequenceCalls = new HashSet<string>();

            Queue<Expression> toProcess = new Queue<Expression>();
            toProcess.Enqueue(expression);

            // Breadth-first traversal of nested expressions
            while (toProcess.Count > 0)
            {
                Expression currentExpression = toProcess.Dequeue();
                foreach (Expression childExpression in currentExpression.Operands)
                {
                    toProcess.Enqueue(childExpression);
                }

                if (currentExpression.Operation == filterType)
                {
                    // Duplicates collapse in the set, so an identifier used twice is returned
                    // once.
                    subsequenceCalls.Add(currentExpression.Identifier);
                }
            }
            return subsequenceCalls.ToArray();
        }

        /// <summary>
        /// Shared by all sequences and threads; access only under _variableCounterLock.
        /// </summary>
        private static ulong _variableIndex = 0;
        private static object _variableCounterLock = new object();
    }
}
