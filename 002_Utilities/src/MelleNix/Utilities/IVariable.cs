using System;

namespace GALRILOR.Math
{
	/// <summary>
	/// Summary for interface IVariable
	/// </summary>
	public interface IVariable
	{
		string Name{ get; }
		Type Type{ get; }
        /// <summary>
        /// Writable so callers can supply input values before evaluation.
        /// </summary>
        object Value { get; set; }
    }
}
