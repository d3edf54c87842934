/*
 * Adapts the USP.Express.Pro expression parser to the IEquationParser, IEquation, IVariable and
 * IVariableCollection interfaces. Variables and constants are registered on one shared parser, so
 * each registration affects every later Parse call. Parse builds an expression tree and wraps it
 * in an equation. That equation lists the tree's used variables as wrappers; a caller sets their
 * values and passes the same collection back to Evaluate.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace GALRILOR.Math
{
	/// <summary>
	/// Summary for CUSPParser
	/// </summary>
	public class CUSPParser : IEquationParser
	{
		#region protected
		/// <summary>
		/// Shared by all registration calls and every Parse, so names added once stay available to
		/// later equations.
		/// </summary>
		protected USP.Express.Pro.Parser m_pParser;
		#endregion
		
		public CUSPParser()
		{
			m_pParser = new USP.Express.Pro.Parser();
		}
		#region IEquationParser members
		public virtual void AddPossibleVariable(string strName, Type pType )
		{
			m_pParser.Variables.Add(new USP.Express.Pro.Variable(strName, pType ));
		}

		/// <summary>
		/// Defaults the type to double; the constant overload below does the same.
		/// </summary>
		public virtual void AddPossibleVariable(string strName)
		{
			this.AddPossibleVariable(strName, typeof(double));
		}

		public virtual void AddPossibleConstant(string strName, Type pType, object pValue)
		{
			m_pParser.Constants.Add(new CUSPConstant(strName, pType, pValue ));
		}

		public virtual void AddPossibleConstant(string strName, object pValue)
		{
			this.AddPossibleConstant(strName, typeof(double), pValue);
		}
		
		/// <summary>
		/// Errors are asserted in debug builds and then rethrown unchanged, so callers still see
		/// the original exception.
		/// </summary>
		public virtual IEquation Parse(string strEquation)
		{
			USP.Express.Pro.ExpressionTree tree = null;
			try
			{
				tree = m_pParser.Parse(strEquation);
			}
			catch( USP.Express.Pro.Exceptions.ParseException pe )
			{
				Debug.Assert(false, pe.Message);
				throw;
			}
			catch( Exception e )
			{
				Debug.Assert(false, e.Message);
				throw;
			}
			return new CUSPEquation( tree );
		}
		#endregion

		#region CUSPConstant  and CUSPVariable classes
		/// <summary>
		/// Supplies the library with a named constant whose value is fixed at registration.
		/// </summary>
		private class CUSPConstant :USP.Express.Pro.Constant
		{
			private string m_strName;
			private Type m_pType;
			private object m_pValue;
			public CUSPConstant(string strName, Type pType, object pValue)
			{
				m_strName = strName;
				m_pType = pType;
				m_pValue = pValue;
			}
			public override string Name{get{ return m_strName;} }
			public override object Value{get{ return m_pValue;} }
		}
		
		private class CUSPVariable :IVariable
		{
			private USP.Express.Pro.VariableValue m_pVariable;
			public CUSPVariable( USP.Express.Pro.VariableValue pVariable)
			{
				m_pVariable = pVariable;
			}
			#region members of IVariable
			public virtual string Name{get{ return m_pVariable.Name;} }
			public virtual Type Type{get{ return m_pVariable.Type;} }
			public virtual object Value
			{
				get{ return m_pVariable.Value;}
				set{ m_pVariable.Value = value; }
			}
			#endregion

		}

		#endregion
		
		#region CUSPVariableCollection and CUSPEquation classes
		private class CUSPVariableCollection :IVariableCollection
		{
			private USP.Express.Pro.VariableValuesCollection m_pCollection;
			/// <summary>
			/// Holds one wrapper per library variable, in the library's enumeration order, so an
			/// index in the library collection is also the index of its wrapper here.
			/// </summary>
			private ArrayList m_pVariables;
			public CUSPVariableCollection( USP.Express.Pro.VariableValuesCollection pCollection )
			{
				m_pCollection = pCollection;
				m_pVariables = new ArrayList();

				// Each wrapper forwards Value to its library variable, so values set through these
				// wrappers are the ones Evaluate sees.
				IEnumerator iter = m_pCollection.GetEnumerator();
				if( iter.MoveNext() == true )
				{
					do
					{
						m_pVariables.Add(new CUSPVariable(iter.Current as USP.Express.Pro.VariableValue ));
					}while( iter.MoveNext() == true );
				}
			}
			public USP.Express.Pro.VariableValuesCollection Collection{ get{ return m_pCollection;} }
			#region members of IVariableCollection
			public virtual int Count
			{
				get{ return m_pVariables.Count;}
			}

			/// <summary>
			/// Finds the library variable by name, then uses its library index to pick the matching
			/// wrapper.
			/// </summary>
			public virtual IVariable this[string strName]
			{
				get
				{
					USP.Express.Pro.VariableValue pVariable = m_pCollection[strName];
					int iIndex = m_pCollection.IndexOf(pVariable);
					return m_pVariables[iIndex] as IVariable;
				}
			}

			public virtual IVariable this[int iIndex]
			{
				get
				{
					 return m_pVariables[iIndex] as IVariable;
				}
			}

			/// <summary>
			/// Matching is by name only; the given variable's type and value are not compared.
			/// </summary>
			public virtual bool Contains(IVariable pVariable)
			{
				string strName = pVariable.Name;
				USP.Express.Pro.VariableValue pCheck = m_pCollection[strName];
				return m_pCollection.Contains(pCheck);
			}

			public virtual int IndexOf(IVariable pVariable)
			{
				string strName = pVariable.Name;
				USP.Express.Pro.VariableValue pCheck = m_pCollection[strName];
				return m_pCollection.IndexOf(pCheck);
			}
			#endregion
		}
		
		private class CUSPEquation :IEquation
		{
			private USP.Express.Pro.ExpressionTree m_pExpressionTree;
			private CUSPVariableCollection m_pVariables;

			public CUSPEquation(USP.Express.Pro.ExpressionTree pExpressionTree)
			{
				m_pExpressionTree = pExpressionTree;
				// Built once here, so every GetVariablesUsed call returns the same wrappers and
				// values set on them earlier persist.
				m_pVariables = new CUSPVariableCollection(pExpressionTree.GetUsedVariables());
			}
			#region members of IEquation
			public virtual IVariableCollection GetVariablesUsed()
			{
				return m_pVariables;
			}

			/// <summary>
			/// Needs a collection made by this class, because only its underlying library
			/// collection is handed to the tree. An evaluation exception is asserted in debug
			/// builds and then swallowed, so the result is null.
			/// </summary>
			public virtual object Evaluate(IVariableCollection pVariables)
			{
				object result = null;
				USP.Express.Pro.VariableValuesCollection collection = (pVariables as CUSPVariableCollection).Collection;
				try
				{
					result = m_pExpressionTree.Evaluate(collection);
				}
				catch( Exception e )
				{
					Debug.Assert(false, e.Message);
				}
				return result;
			}
			#endregion
		}

		#endregion

	}
}
