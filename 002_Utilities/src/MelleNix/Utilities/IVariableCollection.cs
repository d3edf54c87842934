/*
 * Declares read access to an equation's variables by name or position, plus membership and
 * position tests.
 */
using System;

namespace GALRILOR.Math
{
	/// <summary>
	/// Summary for interface IVariableCollection
	/// </summary>
	public interface IVariableCollection
	{
		int Count{ get; }
		IVariable this[string strName]{ get; }
		IVariable this[int iIndex]{ get; }
		bool Contains( IVariable pVariable );
		int IndexOf( IVariable pVariable );
	}
}
