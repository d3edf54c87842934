/*
 * Declares equation building: register the names an equation may use, with double as the type when
 * none is given, then parse text into an IEquation.
 */
using System;

namespace GALRILOR.Math
{
	/// <summary>
	/// Summary for interface IEquationParser
	/// </summary>
	public interface IEquationParser
	{
		void AddPossibleVariable(string strName, Type pType);
		void AddPossibleVariable(string strName);
		void AddPossibleConstant(string strName, Type pType, object pValue);
		void AddPossibleConstant(string strName, object pValue);
		IEquation Parse(string strEquation);
	}
}
