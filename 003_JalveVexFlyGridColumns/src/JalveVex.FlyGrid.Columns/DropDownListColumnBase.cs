using System.ComponentModel;
using System.Windows.Forms;

using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// Basic class for ListColumn and SelectionColumn
	/// </summary>
	public class DropDownListColumnBase : Column
	{
		private DropDownStyle dropDownStyle;

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the DropDownListColumnBase class.
		/// </summary>
		public DropDownListColumnBase()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DropDownListColumnBase class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public DropDownListColumnBase(string name) : base (name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DropDownListColumnBase class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public DropDownListColumnBase(string name, string fieldName) : base (name, fieldName)
		{
		}
		#endregion

		#region Public interface
		/// <summary>
		/// Determines value returned to <c>Editor</c> property
		/// </summary>
		/// <value><see cref="EditorStyle.AllowCustomDropDown">AllowCustomDropDown</see> is default</value>
		/// <remarks>Hides the column editor style since it always equals <see cref="EditorStyle.AllowCustomDropDown"/>
		/// </remarks>
		[DefaultValue(EditorStyle.AllowCustomDropDown), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override EditorStyle EditorStyle
		{
			get
			{
				// Column is always editable from within the dropdown
				return EditorStyle.AllowCustomDropDown;
			}
			// Assignments are ignored, so neither code nor the designer can change the style. The
			// getter always reports the dropdown style, and the property is kept out of
			// serialization.
			set
			{
			}
		}
		/// <summary>
		/// Reflects the DropDown list style&#46; Either a value are editable or not
		/// </summary>
		/// <remarks>When value equals <see cref="DropDownStyle.DropDownList"/>
		/// the column behaves as a combobox and its value when becomes read-only
		/// and can be selected from the list only, so the value can be one of listed
		/// when otherwise it can be any value of binding data type according to
		/// the value of <see cref="Column.Location"/> property</remarks>
		[DefaultValue(DropDownStyle.DropDown)]
		public DropDownStyle DropDownStyle
		{
			get { return dropDownStyle; }
			set 
			{ 
				if (dropDownStyle != value)
				{
					dropDownStyle = value;
					// A style change requests only a remeasure, not a repaint.
					OnChanged(InvalidationMode.Remeasure, false);
				}
			}
		}

		/// <summary>
		/// Checks condition of readonly state
		/// </summary>
		/// <returns><see langword="True"/> when <see cref="DropDownStyle"/> equals to
		/// <see cref="DropDownStyle.DropDownList"/>, otherwise <see langword="False"/></returns>
		public override bool MakeEditorReadOnly(NodeBase node)
		{
			// The node is ignored, so either every cell in the column is read-only or none is.
			return DropDownStyle == DropDownStyle.DropDownList;
		}
		#endregion
	}
}
