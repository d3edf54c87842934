using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Drawing;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// A column of the FlyGrid: reads, writes, shows and edits one field of each node's value
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	public class Column : Component
	{
		#region Fields
		internal FlyGrid grid;
		private string name = string.Empty;
		private string caption;
		private string fieldName = string.Empty;
		private int width = 100;
		private bool readOnly;
		private bool allowFiltering = true;
		private bool allowMove = true;
		private bool allowSelect = true;
		private bool allowSorting = true;
		private ColumnFitMode fitMode = ColumnFitMode.None;
		private SummaryKind summaries = SummaryKind.None;
		private EditorStyle editorStyle = EditorStyle.TextBoxEdit;
		private Color backColor = SystemColors.Window;
		private Color foreColor = SystemColors.WindowText;
		private StringFormat stringFormat;
		#endregion

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the Column class.
		/// </summary>
		public Column()
		{
			stringFormat = new StringFormat(StringFormatFlags.NoWrap);
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Trimming = StringTrimming.EllipsisCharacter;
		}

		/// <summary>
		/// Initializes a new instance of the Column class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public Column(string name) : this()
		{
			this.name = name;
		}

		/// <summary>
		/// Initializes a new instance of the Column class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public Column(string name, string fieldName) : this(name)
		{
			this.fieldName = fieldName;
		}
		#endregion

		#region Properties
		/// <summary>Header text; the column's name until set</summary>
		public virtual string Caption
		{
			get { return caption == null ? name : caption; }
			set
			{
				caption = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		/// <summary>The property of the node's value shown in the column; empty for the value itself</summary>
		public virtual string FieldName
		{
			get { return fieldName; }
			set
			{
				fieldName = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		public virtual int Width
		{
			get { return width; }
			set
			{
				width = value;
				OnChanged(InvalidationMode.AND_Width, false);
			}
		}

		public virtual bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; }
		}

		public virtual bool AllowFiltering
		{
			get { return allowFiltering; }
			set { allowFiltering = value; }
		}

		public virtual bool AllowMove
		{
			get { return allowMove; }
			set { allowMove = value; }
		}

		/// <summary>Whether a click makes this column's cell the current one</summary>
		public virtual bool AllowSelect
		{
			get { return allowSelect; }
			set { allowSelect = value; }
		}

		public virtual bool AllowSorting
		{
			get { return allowSorting; }
			set { allowSorting = value; }
		}

		public virtual ColumnFitMode FitMode
		{
			get { return fitMode; }
			set { fitMode = value; }
		}

		/// <summary>The summary shown in the footer</summary>
		public virtual SummaryKind Summaries
		{
			get { return summaries; }
			set
			{
				summaries = value;
				OnChanged(InvalidationMode.Remeasure, false);
			}
		}

		/// <summary>How the cells are edited</summary>
		[DefaultValue(EditorStyle.TextBoxEdit)]
		public virtual EditorStyle EditorStyle
		{
			get { return editorStyle; }
			set { editorStyle = value; }
		}

		public Color BackColor
		{
			get { return backColor; }
			set
			{
				backColor = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set
			{
				foreColor = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		public StringFormat StringFormat
		{
			get { return stringFormat; }
			set
			{
				stringFormat = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		/// <summary>True for a column that shows no data field</summary>
		protected virtual bool DoNotMapColumn
		{
			get { return false; }
		}
		#endregion

		#region Grid
		/// <summary>The grid that holds the column</summary>
		public FlyGrid GetGrid()
		{
			return grid;
		}

		/// <summary>Answers <see cref="FlyGrid"/> with the grid that holds the column</summary>
		protected override object GetService(Type service)
		{
			if (service == typeof(FlyGrid))
				return grid;
			return base.GetService(service);
		}

		/// <summary>Lets the grid lay out and redraw</summary>
		protected virtual void OnChanged(InvalidationMode mode, bool update)
		{
			if (grid != null)
			{
				grid.OnContentChanged();
				if (update)
					grid.ActiveRootPort.Update();
			}
		}

		protected virtual int CalcFitToTextMode()
		{
			return Width;
		}
		#endregion

		#region Values
		/// <summary>The value of the field named by <see cref="FieldName"/>, or the node's value itself</summary>
		public virtual object GetValue(NodeBase node)
		{
			if (FieldName == null || FieldName.Length == 0)
				return node.Value;
			PropertyDescriptor pd = TypeDescriptor.GetProperties(node.Value)[FieldName];
			return pd == null ? null : pd.GetValue(node.Value);
		}

		/// <summary>Stores the value into the field named by <see cref="FieldName"/>, or as the node's value</summary>
		public virtual void SetValue(NodeBase node, object value)
		{
			if (FieldName == null || FieldName.Length == 0)
				node.Value = value;
			else
				TypeDescriptor.GetProperties(node.Value)[FieldName].SetValue(node.Value, value);
			OnChanged(InvalidationMode.Invalidate, false);
		}

		public virtual string GetTextValue(NodeBase node)
		{
			return GetTextValue(GetValue(node));
		}

		public virtual string GetTextValue(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		/// <summary>The text put into the editor</summary>
		public virtual string GetEditValue(NodeBase node)
		{
			return GetTextValue(node);
		}

		/// <summary>The footer text of the summary</summary>
		protected virtual string FormatSummary(SummaryKind kind, object summaryValue)
		{
			return GetTextValue(summaryValue);
		}

		/// <summary>The footer text: <see cref="Summaries"/> over the grid's top-level nodes</summary>
		internal string GetSummaryText()
		{
			object summary = null;
			double sum = 0;
			int count = 0;
			foreach (NodeBase node in grid.Nodes)
			{
				object value = GetValue(node);
				if (value == null || value == DBNull.Value)
					continue;
				count++;
				if (Summaries == SummaryKind.Sum || Summaries == SummaryKind.Average)
					sum += Convert.ToDouble(value);
				else if (Summaries != SummaryKind.Count && (summary == null || Math.Sign(((IComparable)value).CompareTo(summary)) == (Summaries == SummaryKind.Min ? -1 : 1)))
					summary = value;
			}
			if (Summaries == SummaryKind.Sum)
				summary = sum;
			else if (Summaries == SummaryKind.Average)
				summary = count == 0 ? null : (object)(sum / count);
			else if (Summaries == SummaryKind.Count)
				summary = count;
			return FormatSummary(Summaries, summary);
		}
		#endregion

		#region Editing
		public virtual void IncrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
		}

		public virtual void DecrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
		}

		public virtual bool MakeEditorReadOnly(NodeBase node)
		{
			return ReadOnly;
		}

		/// <summary>Override it to set the text box editor up</summary>
		protected virtual void OnEditorSetup(TextBox editor)
		{
		}

		internal void SetupEditor(TextBox editor)
		{
			OnEditorSetup(editor);
		}
		#endregion

		#region Geometry
		/// <summary>The header cell</summary>
		public Rectangle GetRectangle(FlyGridViewPort context, FlyGridViewPort port)
		{
			return port.GetHeaderRect(this);
		}

		/// <summary>Where the editor of the node's cell goes</summary>
		public virtual Rectangle GetEditableCellRect(FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			return grid.GetCellRect(this, node);
		}

		/// <summary>The editable part of the cell at the location</summary>
		public virtual Rectangle GetEditableCellRect(Point location, FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			return grid.GetCellRect(this, node);
		}

		public virtual Rectangle GetFocusRect(FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			return grid.GetCellRect(this, node);
		}
		#endregion

		#region Painting and mouse
		public virtual void PaintHeader(CellDrawInfo dci)
		{
			DrawManager.DrawButtonAsColHeader(dci.g, grid, Caption, null,
				ContentAlignment.MiddleLeft, ContentAlignment.MiddleLeft,
				dci.Font, SystemColors.Control, SystemColors.ControlText,
				grid.GetButtonStyle(), ColumnState.Normal, StringFormat,
				dci.cellRect, false, this);
		}

		/// <summary>Paints the cell's content over its background</summary>
		internal virtual void PaintCell(CellDrawInfo dci, Brush bkBrush, Color foreColor)
		{
			PaintTextInCell(dci, bkBrush, foreColor);
		}

		protected virtual void PaintTextInCell(CellDrawInfo dci, Brush bkBrush, Color foreColor)
		{
			using (Brush brush = new SolidBrush(foreColor))
				dci.g.DrawString(GetTextValue(dci.node), dci.Font, brush, dci.cellRect, StringFormat);
		}

		public virtual void OnMouseDown(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
		{
		}

		public virtual void OnMouseUp(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
		{
		}
		#endregion
	}

	/// <summary>
	/// The columns of a grid; each column knows the grid that holds it
	/// </summary>
	public class ColumnCollection : Collection<Column>
	{
		private FlyGrid grid;

		internal ColumnCollection(FlyGrid grid)
		{
			this.grid = grid;
		}

		protected override void InsertItem(int index, Column item)
		{
			item.grid = grid;
			base.InsertItem(index, item);
			grid.OnContentChanged();
		}

		protected override void SetItem(int index, Column item)
		{
			this[index].grid = null;
			item.grid = grid;
			base.SetItem(index, item);
			grid.OnContentChanged();
		}

		protected override void RemoveItem(int index)
		{
			this[index].grid = null;
			base.RemoveItem(index);
			grid.OnContentChanged();
		}

		protected override void ClearItems()
		{
			foreach (Column item in this)
				item.grid = null;
			base.ClearItems();
			grid.OnContentChanged();
		}
	}
}
