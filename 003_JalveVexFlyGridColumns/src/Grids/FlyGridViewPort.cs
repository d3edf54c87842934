using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// What a column paints a cell with
	/// </summary>
	public class CellDrawInfo
	{
		public Graphics g;
		public FlyGridViewPort grid;
		public NodeBase node;
		public Rectangle cellRect;
		public Font Font;
		public bool RightToLeft;
		public bool cellSelected;
	}

	/// <summary>
	/// The part of a view port under a point
	/// </summary>
	public class HitTestInfo
	{
		public HitTest HitTest;
		public FlyGridViewPort port;
		internal Column column;
		internal NodeBase node;
	}

	/// <summary>
	/// The surface that shows a grid: it lays out, paints, hit-tests and edits its cells
	/// </summary>
	public class FlyGridViewPort : Control
	{
		private FlyGrid flyGrid;

		internal FlyGridViewPort(FlyGrid flyGrid)
		{
			this.flyGrid = flyGrid;
		}

		public FlyGrid FlyGrid
		{
			get { return flyGrid; }
		}

		#region Layout
		/// <summary>Height of the header, of each row and of the footer</summary>
		internal int RowHeight
		{
			get { return Font.Height + 4; }
		}

		/// <summary>The visible nodes: the top-level ones, and the children of expanded ones, in order</summary>
		internal List<NodeBase> GetRows()
		{
			List<NodeBase> rows = new List<NodeBase>();
			AddRows(rows, flyGrid.Nodes);
			return rows;
		}

		private static void AddRows(List<NodeBase> rows, NodeCollection nodes)
		{
			foreach (NodeBase node in nodes)
			{
				rows.Add(node);
				if (node.Expanded && node.HasChildren)
					AddRows(rows, node.Nodes);
			}
		}

		internal Rectangle GetHeaderRect(Column column)
		{
			int x = 0;
			foreach (Column c in flyGrid.Columns)
			{
				if (c == column)
					break;
				x += c.Width;
			}
			if (RightToLeft == RightToLeft.Yes)
				x = ClientSize.Width - x - column.Width;
			return new Rectangle(x, 0, column.Width, RowHeight);
		}

		internal Rectangle GetCellRect(Column column, NodeBase node)
		{
			Rectangle r = GetHeaderRect(column);
			r.Y = (GetRows().IndexOf(node) + 1) * RowHeight;
			return r;
		}
		#endregion
	}
}
