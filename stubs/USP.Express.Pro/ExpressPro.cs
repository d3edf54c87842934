// Stand-in for USP Express Pro, the commercial expression parser that CUSPParser runs on and
// that no registry serves. It holds only the members CUSPParser calls and hands parsing and
// evaluation on to NCalc (NCalcSync).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace USP.Express.Pro
{
	/// <summary>
	/// Parses expressions over the variables and constants added to it
	/// </summary>
	public class Parser
	{
		private List<Variable> variables = new List<Variable>();
		private List<Constant> constants = new List<Constant>();

		public List<Variable> Variables
		{
			get { return variables; }
		}

		public List<Constant> Constants
		{
			get { return constants; }
		}

		/// <summary>
		/// Parses the text; throws ParseException on a syntax error or an unknown name
		/// </summary>
		public ExpressionTree Parse(string text)
		{
			NCalc.Expression expression = new NCalc.Expression(text);
			List<string> names;
			try
			{
				names = expression.GetParameterNames();
			}
			catch (Exception e)
			{
				throw new Exceptions.ParseException(e.Message, e);
			}
			List<Variable> used = new List<Variable>();
			foreach (string name in names)
			{
				Variable variable = variables.Find(v => v.Name == name);
				if (variable != null)
					used.Add(variable);
				else if (!constants.Exists(c => c.Name == name))
					throw new Exceptions.ParseException(string.Format("Unknown name: {0}", name), null);
			}
			return new ExpressionTree(expression, used, constants);
		}
	}

	/// <summary>
	/// A name that an expression may use, with its type
	/// </summary>
	public class Variable
	{
		private string name;
		private Type type;

		public Variable(string name, Type type)
		{
			this.name = name;
			this.type = type;
		}

		public string Name { get { return name; } }
		public Type Type { get { return type; } }
	}

	/// <summary>
	/// A named fixed value that an expression may use
	/// </summary>
	public abstract class Constant
	{
		public abstract string Name { get; }
		public abstract object Value { get; }
	}

	/// <summary>
	/// A parsed expression
	/// </summary>
	public class ExpressionTree
	{
		private NCalc.Expression expression;
		private List<Variable> used;
		private List<Constant> constants;

		internal ExpressionTree(NCalc.Expression expression, List<Variable> used, List<Constant> constants)
		{
			this.expression = expression;
			this.used = used;
			this.constants = constants;
		}

		/// <summary>
		/// A new value holder for each variable the expression uses
		/// </summary>
		public VariableValuesCollection GetUsedVariables()
		{
			VariableValuesCollection values = new VariableValuesCollection();
			foreach (Variable variable in used)
				values.Add(new VariableValue(variable.Name, variable.Type));
			return values;
		}

		/// <summary>
		/// The expression's value from the given variable values and the constants
		/// </summary>
		public object Evaluate(VariableValuesCollection values)
		{
			foreach (Constant constant in constants)
				expression.Parameters[constant.Name] = constant.Value;
			foreach (VariableValue value in values)
				expression.Parameters[value.Name] = value.Value is IConvertible ? Convert.ChangeType(value.Value, value.Type) : value.Value;
			return expression.Evaluate();
		}
	}

	/// <summary>
	/// The value given to a variable for one evaluation
	/// </summary>
	public class VariableValue : Variable
	{
		public VariableValue(string name, Type type) : base(name, type)
		{
		}

		public object Value { get; set; }
	}

	/// <summary>
	/// The variable values of one expression
	/// </summary>
	public class VariableValuesCollection : Collection<VariableValue>
	{
		public VariableValue this[string name]
		{
			get
			{
				foreach (VariableValue value in this)
					if (value.Name == name)
						return value;
				return null;
			}
		}
	}
}

namespace USP.Express.Pro.Exceptions
{
	/// <summary>
	/// Thrown when an expression can't be parsed
	/// </summary>
	public class ParseException : Exception
	{
		public ParseException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
