using System;

namespace GALRILOR.Math
{
	/// <summary>
	/// Summary for interface IEquation
	/// </summary>
	public interface IEquation
	{
		/// <summary>
		/// Returns the variables the equation uses; set their values, then pass it to Evaluate.
		/// </summary>
		IVariableCollection GetVariablesUsed();
		object Evaluate(IVariableCollection pVariables);
	}
}
