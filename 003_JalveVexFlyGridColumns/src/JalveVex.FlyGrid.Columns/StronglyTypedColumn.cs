using System;
using System.Drawing.Design;

using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// Column which accepts one (strong) type
	/// </summary>
	/// <remarks>It sets column accepted type as its property that
	/// enables simple conditional formatting – by means of the
	/// <see cref="Column.Conditional"/> property
	/// </remarks>
	public class StronglyTypedColumn : DynamicallyAutoDetectDataTypeColumn
	{
		private UITypeEditor editor;
		Type type;

		/// <summary>
		/// Returns specified data type
		/// </summary>
		public override Type OnGetDataType(NodeBase node)
		{
			// This fixed type applies to every row, and it is null when the parameterless
			// constructor was used.
			return type;
		}

		/// <summary>
		/// Overrides methos to cache editor obect
		/// </summary>
		protected override UITypeEditor OnGetUIEditor(NodeBase node)
		{
			// Cached from the first call, whatever its node, and then shared by every row. A null
			// result is not stored, so the lookup repeats until an editor is found.
			if (editor == null)
				editor = base.OnGetUIEditor(node);
			return editor;
		}
		/// <summary>
		/// Initializes a new empty StronglyTypedColumn
		/// </summary>
		public StronglyTypedColumn()
		{
		}
		/// <summary>
		/// Initializes a new instance of StronglyTypedColumn
		/// </summary>
		/// <param name="name">The name of the column</param>
		/// <param name="fieldName">Binding data field name</param>
		/// <param name="type">Data type for all column values</param>
		public StronglyTypedColumn(string name, string fieldName, Type type)
			: base(name, fieldName)
		{
			this.type = type;
		}
		/// <summary>
		/// Initializes a new instance of StronglyTypedColumn
		/// </summary>
		/// <param name="name">The name of the column</param>
		/// <param name="type">Data type for all column values</param>
		/// <remarks>This variant should be used to build
		/// tabular system when binding name isn't required</remarks>
		public StronglyTypedColumn(string name, Type type)
			: base(name)
		{
			this.type = type;
		}
	}
}
