/*
 * Resolves a cell's data type per node: a subscribed GetDataType handler decides, and without one
 * the runtime type of the node's value is used. The editor style is never stored. The getter asks
 * the derived class for the style of the grid's selected node, with the grid found through
 * GetService. The setter discards assignments, and ShouldSerializeEditorStyle keeps the designer
 * from writing the property.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Drawing;

namespace JalveVex.Windows.Forms.Grids
{
	[DesignTimeVisible(false)]
	public abstract class AutoDetectDataTypeColumnBase : Column
	{
		public AutoDetectDataTypeColumnBase() : base()
		{
		}

		public AutoDetectDataTypeColumnBase(string name): base(name)
		{
		}

		public AutoDetectDataTypeColumnBase(string name, string fieldName): base(name, fieldName)
		{
		}

		#region Get
		public abstract EditorStyle OnGetEditorStyle(JalveVex.Windows.Forms.Data.NodeBase node);
		protected abstract UITypeEditor OnGetUIEditor(NodeBase node);
		#endregion Get


		private event GetDataTypeHandler eventGetDataType;

		/// <summary> </summary>
		public event GetDataTypeHandler GetDataType
		{
			add 
			{
				eventGetDataType += value;
			}
			remove
			{
				eventGetDataType -= value;
			}
		}

		virtual public Type OnGetDataType(NodeBase node)
		{
		
			if (node != null)
			{
				// Any attached handler alone decides, even if it returns null, and the value
				// fallback is skipped. With several subscribers, the last one's return value is
				// used.
				if (eventGetDataType != null) return eventGetDataType(this, node);
				object o = this.GetValue(node);
				if (o != null) return o.GetType();
			}
			return null;
		}




		/// <summary>editor style of cells in this column </summary>
		[Browsable(false)]
		override public EditorStyle EditorStyle
		{
			get
			{
				// Without a FlyGrid service, for example before the column is sited, the style
				// falls back to None.
				FlyGrid grid = GetService(typeof(FlyGrid)) as FlyGrid;
				if (grid != null)
					return OnGetEditorStyle(grid.Selected);
				else
					return EditorStyle.None;
			}
			set
			{
			}
		}

		public virtual bool ShouldSerializeEditorStyle()
		{
			return false;
		}



	}
}
