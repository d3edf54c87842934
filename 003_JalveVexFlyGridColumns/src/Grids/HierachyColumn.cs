/*
 * Paints a tree column. Each cell gets an outline slot one indent wide, placed at the node's
 * depth, holding connector lines and a +/- button, and the cell's ordinary text is painted in the
 * space after that slot. OutlineRect is the one geometry source shared by painting, text placement
 * and mouse hit testing, so all three agree in both left-to-right and right-to-left layouts. A
 * mouse down inside the slot of a node with children flips its Expanded state before the base
 * handler runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Drawing;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// A column that shows the tree: each node's +/- button at its depth, then its text
	/// </summary>
	public class HierachyColumn : Column
	{
		#region Fields
		/// <summary>
		/// Default sizes in pixels; with an odd button size such as 11, ButtonSize / 2 is 5, so the
		/// button spans five pixels on each side of the slot's middle line.
		/// </summary>
		private int buttonSize = 11;
		private int indent = 16;
		private bool showLines = true;
		private bool showCheckBoxes;
		private bool showImages;
		#endregion

		#region Initialization
		public HierachyColumn()
		{
		}

		public HierachyColumn(string name) : base(name)
		{
		}

		public HierachyColumn(string name, string fieldName) : base(name, fieldName)
		{
		}
		#endregion

		#region Properties
		/// <summary>Size of the +/- button</summary>
		public int ButtonSize
		{
			get { return buttonSize; }
			set
			{
				buttonSize = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		/// <summary>Width of one level of the tree</summary>
		public int Indent
		{
			get { return indent; }
			set
			{
				indent = value;
				// Indent changes how wide the tree part of a row is, so it raises a width change,
				// while ButtonSize and ShowLines only invalidate.
				OnChanged(InvalidationMode.AND_Width, false);
			}
		}

		/// <summary>Whether lines join the nodes</summary>
		public virtual bool ShowLines
		{
			get { return showLines; }
			set
			{
				showLines = value;
				OnChanged(InvalidationMode.Invalidate, false);
			}
		}

		public virtual bool ShowCheckBoxes
		{
			get { return showCheckBoxes; }
			set { showCheckBoxes = value; }
		}

		public virtual bool ShowImages
		{
			get { return showImages; }
			set { showImages = value; }
		}
		#endregion

		#region Outline
		protected virtual bool ShouldPaintText()
		{
			return true;
		}

		protected virtual bool ShouldShowImages(NodeBase node)
		{
			return ShowImages;
		}

		protected virtual bool ShouldPaintCheckBox(NodeBase node)
		{
			return ShowCheckBoxes;
		}

		/// <summary>The outline slot of the node: one indent wide, at its depth</summary>
		protected virtual Rectangle OutlineRect(NodeBase node, Rectangle start, bool rtl)
		{
			// Depth 2 with Indent 16 gives n = 32: left to right the slot starts 32 pixels in from
			// start.X, and right to left it ends 32 pixels short of start.Right; either way it is
			// 16 wide.
			int n = node.Depth * Indent;
			return new Rectangle(rtl ? start.Right - Indent - n : start.X + n, start.Y, Indent, start.Height);
		}

		/// <summary>Paints the node's +/- button, and the lines when <see cref="ShowLines"/></summary>
		protected virtual void PaintOutline(CellDrawInfo dci)
		{
			Rectangle r = OutlineRect(dci.node, dci.cellRect, dci.RightToLeft);
			int xmiddle = r.X + r.Width / 2;
			int ymiddle = r.Y + r.Height / 2;
			if (ShowLines)
			{
				// The vertical stroke runs to the bottom when a sibling follows, and stops at the
				// middle for the last child, which makes the elbow.
				dci.g.DrawLine(SystemPens.ControlDark, xmiddle, r.Top, xmiddle, dci.node.GetNextSibling() != null ? r.Bottom : ymiddle);
				dci.g.DrawLine(SystemPens.ControlDark, xmiddle, ymiddle, dci.RightToLeft ? r.Left : r.Right, ymiddle);
				int x = xmiddle;
				// Each ancestor sits one indent further toward the row start; it gets a
				// full-height line only if it has a later sibling, so its branch continues past
				// this row.
				for (NodeBase parent = dci.node.Parent; parent != null; parent = parent.Parent)
				{
					x += dci.RightToLeft ? Indent : -Indent;
					if (parent.GetNextSibling() != null)
						dci.g.DrawLine(SystemPens.ControlDark, x, r.Top, x, r.Bottom);
				}
			}
			if (dci.node.HasChildren)
			{
				// The button square is centred on the slot's midpoint; with size 11 it spans
				// xmiddle - 5 to xmiddle + 6, so the minus line from b.X + 2 to b.Right - 3 runs
				// from xmiddle - 3 to xmiddle + 3.
				Rectangle b = new Rectangle(xmiddle - ButtonSize / 2, ymiddle - ButtonSize / 2, ButtonSize, ButtonSize);
				DrawManager.DrawButton(dci.g, dci.grid.FlyGrid, null, null, ContentAlignment.MiddleCenter, ContentAlignment.MiddleCenter,
					dci.Font, BackColor, ForeColor, dci.grid.FlyGrid.GetButtonStyle(), ColumnState.Normal, StringFormat, b, false, this);
				dci.g.DrawLine(SystemPens.ControlText, b.X + 2, ymiddle, b.Right - 3, ymiddle);
				// A collapsed node also gets the vertical bar, turning the minus into a plus.
				if (!dci.node.Expanded)
					dci.g.DrawLine(SystemPens.ControlText, xmiddle, b.Y + 2, xmiddle, b.Bottom - 3);
			}
		}

		/// <summary>Paints the outline, then the text beside it</summary>
		internal override void PaintCell(CellDrawInfo dci, Brush bkBrush, Color foreColor)
		{
			PaintOutline(dci);
			if (ShouldPaintText())
			{
				Rectangle r = OutlineRect(dci.node, dci.cellRect, dci.RightToLeft);
				// The text area is the part of the cell after the slot: left to right it starts at
				// the slot's right edge, and right to left it keeps its left edge and ends at the
				// slot's left edge.
				Rectangle text = dci.cellRect;
				if (!dci.RightToLeft)
					text.X = r.Right;
				text.Width = dci.RightToLeft ? r.X - text.X : dci.cellRect.Right - r.Right;
				dci.cellRect = text;
				// The base paints into the narrowed rectangle stored on dci just above; when
				// ShouldPaintText returns false only the outline is drawn.
				base.PaintCell(dci, bkBrush, foreColor);
			}
		}

		/// <summary>A mouse down on a node's +/- button expands or collapses the node</summary>
		public override void OnMouseDown(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
		{
			// Any point in the outline slot counts, not only the button square, and the slot is
			// rebuilt from the port's cell rectangle so it matches what was painted.
			if (hi.HitTest == HitTest.Cell && node != null && node.HasChildren
				&& OutlineRect(node, hi.port.GetCellRect(this, node), hi.port.RightToLeft == RightToLeft.Yes).Contains(pt))
				node.Expanded = !node.Expanded;
			base.OnMouseDown(hi, node, button, pt);
		}
		#endregion
	}
}
