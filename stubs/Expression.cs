// Stand-in for the outside API's expression parser: a small recursive-descent parser over C-like expressions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public enum Operator
    {
        Constant,
        Variable,
        SubsequenceCall,
        Parentheses,
        Unary,
        Binary
    }

    public abstract class Statement
    {
    }

    public class Expression : Statement
    {
        // Binary operators, from the lowest precedence to the highest; assignment, lower still, is parsed apart.
        private static readonly string[][] BinaryLevels =
        {
            new[] { "||" },
            new[] { "&&" },
            new[] { "==", "!=" },
            new[] { "<", "<=", ">", ">=" },
            new[] { "+", "-" },
            new[] { "*", "/", "%" }
        };

        // The symbols of unary and binary nodes; a symbol's index tells the node's operation apart.
        internal static readonly string[] Symbols = BinaryLevels.SelectMany(level => level).Concat(new[] { "=", "!" }).ToArray();

        private static readonly Regex Token = new Regex(
            @"\G\s*(?:(?<number>(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)|(?<name>[A-Za-z_]\w*)|(?<symbol><=|>=|==|!=|&&|\|\||[-+*/%<>=!(),]))");

        public Expression(string expressionString)
        {
            ExpressionString = expressionString;
        }

        public Expression(string expressionString, out bool validExpression, out string parseErrors)
            : this(expressionString)
        {
            validExpression = IsValid;
            parseErrors = ParseErrors;
        }

        private Expression(Operator operation, string identifier, string text, params Expression[] operands)
        {
            Operation = operation;
            Identifier = identifier;
            Text = text;
            Operands = operands;
            IsValid = true;
            ParseErrors = string.Empty;
        }

        public bool IsValid { get; private set; }

        public string ParseErrors { get; private set; }

        public Operator Operation { get; private set; }

        public string Identifier { get; private set; }

        public Expression[] Operands { get; private set; }

        // A constant's literal, or a unary or binary node's symbol.
        internal string Text { get; private set; }

        public string ExpressionString
        {
            get
            {
                switch (Operation)
                {
                    case Operator.Constant:
                        return Text;
                    case Operator.Variable:
                        return Identifier;
                    case Operator.SubsequenceCall:
                        return Identifier + "(" + string.Join(", ", Operands.Select(operand => operand.ExpressionString)) + ")";
                    case Operator.Parentheses:
                        return "(" + Operands[0].ExpressionString + ")";
                    case Operator.Unary:
                        return Text + Operands[0].ExpressionString;
                    default:
                        return Operands[0].ExpressionString + " " + Text + " " + Operands[1].ExpressionString;
                }
            }
            set
            {
                Expression parsed;
                try
                {
                    parsed = new Parser(value ?? string.Empty).ParseAll();
                }
                catch (FormatException exception)
                {
                    // An invalid text is kept as it is, on a node with no operands.
                    parsed = new Expression(Operator.Constant, null, value);
                    parsed.IsValid = false;
                    parsed.ParseErrors = exception.Message;
                }
                Operation = parsed.Operation;
                Identifier = parsed.Identifier;
                Text = parsed.Text;
                Operands = parsed.Operands;
                IsValid = parsed.IsValid;
                ParseErrors = parsed.ParseErrors;
            }
        }

        private class Parser
        {
            private readonly List<Group> tokens = new List<Group>();
            private int next;

            public Parser(string text)
            {
                int position = 0;
                for (Match match = Token.Match(text, 0); match.Success; match = Token.Match(text, position))
                {
                    tokens.Add(match.Groups.Cast<Group>().Skip(1).First(group => group.Success));
                    position = match.Index + match.Length;
                }
                string rest = text.Substring(position).TrimStart();
                if (rest.Length > 0)
                {
                    throw new FormatException(string.Format("Unexpected character '{0}' at position {1}.", rest[0], text.Length - rest.Length));
                }
                if (tokens.Count == 0)
                {
                    throw new FormatException("The expression is empty.");
                }
            }

            public Expression ParseAll()
            {
                Expression expression = Assignment();
                if (next < tokens.Count)
                {
                    throw Unexpected();
                }
                return expression;
            }

            private Expression Assignment()
            {
                Expression left = Binary(0);
                if (Accept("="))
                {
                    return new Expression(Operator.Binary, null, "=", left, Assignment());
                }
                return left;
            }

            private Expression Binary(int level)
            {
                if (level == BinaryLevels.Length)
                {
                    return Unary();
                }
                Expression left = Binary(level + 1);
                string symbol;
                while ((symbol = BinaryLevels[level].FirstOrDefault(Accept)) != null)
                {
                    left = new Expression(Operator.Binary, null, symbol, left, Binary(level + 1));
                }
                return left;
            }

            private Expression Unary()
            {
                if (Accept("-") || Accept("!"))
                {
                    return new Expression(Operator.Unary, null, tokens[next - 1].Value, Unary());
                }
                return Primary();
            }

            private Expression Primary()
            {
                if (next == tokens.Count)
                {
                    throw new FormatException("Unexpected end of the expression.");
                }
                Group token = tokens[next];
                if (token.Name == "number" || token.Value == "true" || token.Value == "false")
                {
                    next++;
                    return new Expression(Operator.Constant, null, token.Value);
                }
                if (token.Name == "name")
                {
                    next++;
                    if (!Accept("("))
                    {
                        return new Expression(Operator.Variable, token.Value, null);
                    }
                    List<Expression> arguments = new List<Expression>();
                    if (!Accept(")"))
                    {
                        do
                        {
                            arguments.Add(Assignment());
                        }
                        while (Accept(","));
                        Expect(")");
                    }
                    return new Expression(Operator.SubsequenceCall, token.Value, null, arguments.ToArray());
                }
                if (Accept("("))
                {
                    Expression inner = Assignment();
                    Expect(")");
                    return new Expression(Operator.Parentheses, null, null, inner);
                }
                throw Unexpected();
            }

            private bool Accept(string symbol)
            {
                if (next < tokens.Count && tokens[next].Name == "symbol" && tokens[next].Value == symbol)
                {
                    next++;
                    return true;
                }
                return false;
            }

            private void Expect(string symbol)
            {
                if (!Accept(symbol))
                {
                    throw next < tokens.Count ? Unexpected() : new FormatException(string.Format("Missing '{0}' at the end of the expression.", symbol));
                }
            }

            private FormatException Unexpected()
            {
                return new FormatException(string.Format("Unexpected '{0}' at position {1}.", tokens[next].Value, tokens[next].Index));
            }
        }
    }
}
