// Stand-in for the outside API's sequence model: a sequence's file path, references, variables and code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class RealTimeSequence
    {
        public string FilePath { get; private set; }

        public ReferenceCollection References { get; } = new ReferenceCollection();

        public SequenceVariables Variables { get; } = new SequenceVariables();

        public SequenceCode Code { get; } = new SequenceCode();

        public void SetFilePath(string filePath)
        {
            FilePath = filePath;
        }
    }

    public class Reference
    {
        public Reference(string alias, string filePath)
        {
            Alias = alias;
            FilePath = filePath;
        }

        public string Alias { get; }

        public string FilePath { get; }
    }

    public class ReferenceCollection : IEnumerable<Reference>
    {
        private readonly List<Reference> references = new List<Reference>();

        public void AddReference(Reference reference)
        {
            references.Add(reference);
        }

        public T Find<T>(Func<T, bool> match) where T : Reference
        {
            return references.OfType<T>().FirstOrDefault(match);
        }

        public IEnumerator<Reference> GetEnumerator()
        {
            return references.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class VariableDeclaration
    {
        protected VariableDeclaration(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }

    public class ParameterDeclaration : VariableDeclaration
    {
        /// <summary>
        /// The default value is dropped in this stub, unlike the library's declaration, which keeps
        /// it. The same holds for LocalDeclaration below.
        /// </summary>
        public ParameterDeclaration(string identifier, DataValue defaultValue)
            : base(identifier)
        {
        }
    }

    public class LocalDeclaration : VariableDeclaration
    {
        public LocalDeclaration(string identifier, DataValue defaultValue)
            : base(identifier)
        {
        }
    }

    public class SequenceVariables
    {
        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public LocalVariableCollection LocalVariables { get; } = new LocalVariableCollection();
    }

    public class ParameterCollection
    {
        public List<ParameterDeclaration> Variables { get; } = new List<ParameterDeclaration>();

        public void AddParameter(ParameterDeclaration parameter)
        {
            Variables.Add(parameter);
        }
    }

    public class LocalVariableCollection
    {
        public List<LocalDeclaration> Variables { get; } = new List<LocalDeclaration>();

        public void AddLocalVariable(LocalDeclaration local)
        {
            Variables.Add(local);
        }
    }

    public class SequenceCode
    {
        public StatementBlock Main { get; } = new StatementBlock();
    }

    public class StatementBlock
    {
        public List<Statement> Statements { get; } = new List<Statement>();

        public void AddStatement(Statement statement)
        {
            Statements.Add(statement);
        }
    }

    public class WhileLoop : Statement
    {
        public WhileLoop(Expression condition)
        {
            Condition = condition;
        }

        public Expression Condition { get; }

        public StatementBlock Body { get; } = new StatementBlock();

        public void AddStatement(Statement statement)
        {
            Body.AddStatement(statement);
        }
    }
}
