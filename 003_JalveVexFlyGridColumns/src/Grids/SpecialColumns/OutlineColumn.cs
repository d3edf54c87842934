/*
 * Draws an outline column with a plus or minus button per node, offset by depth, and connecting
 * lines. When NumberOfLevels is positive, the header shows that many numbered level buttons and
 * the width is fixed to one Indent per level. Mouse down on the header records the hit button in
 * ButtonPressed and raises PressColumnButton. The next mouse up raises ClickColumnButton and
 * resets ButtonPressed to -1. The column shows no text, images or check boxes, is read-only, and
 * cannot be selected, sorted, moved or filtered.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Drawing;
using System.Drawing;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Display;

namespace JalveVex.Windows.Forms.Grids
{
	public class OutlineColumn : HierachyColumn
	{
		/// <summary>
		/// Number of header level buttons; 0 keeps the normal header and base width.
		/// </summary>
		private int numberOfLevels;

		/// <summary>
		/// Level of the header button currently held down, or -1 when none is.
		/// </summary>
		private int buttonPressed = -1;

		public OutlineColumn()
		{
			ShowLines = false;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool AllowFiltering
		{
			get
			{
				return false;
			}
		}

		protected override int CalcFitToTextMode()
		{
			return Width;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public EditorStyle EditorStyle
		{
			get
			{
				return EditorStyle.None;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public ColumnFitMode FitMode
		{
			get
			{
				return ColumnFitMode.None;
			}
		}

		protected override bool ShouldShowImages(NodeBase node)
		{
			return false;
		}

		protected override bool ShouldPaintCheckBox(NodeBase node)
		{
			return false;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool ReadOnly
		{
			get
			{
				return true;
			}
		}

		public override bool AllowSelect
		{
			get { return false; }
			set {}
		}

		public override bool AllowSorting
		{
			get { return false; }
			set {}
		}

		public override object GetValue(NodeBase node)
		{
			return string.Empty;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool AllowMove
		{
			get
			{
				return false; 
			}
		}


		public override Rectangle GetEditableCellRect(FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			return Rectangle.Empty;
		}
		/// <summary>
		/// Both overloads return an empty rectangle, so no cell in this column offers an editing
		/// area.
		/// </summary>
		public override Rectangle GetEditableCellRect(Point location, FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			return Rectangle.Empty;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool ShowCheckBoxes
		{
			get
			{
				return false;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool ShowImages
		{
			get
			{
				return false;
			}
		}

		protected override bool ShouldPaintText()
		{
			return false;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public string FieldName
		{
			get
			{
				return string.Empty;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Caption
		{
			get
			{
				return string.Empty;
			}
			set
			{
				base.Caption = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override SummaryKind Summaries
		{
			get
			{
				return SummaryKind.None;
			}
		}

		public virtual int NumberOfLevels
		{
			get
			{
				return numberOfLevels;
			}
			set
			{
				// Negative counts and unchanged values are ignored; otherwise a width change is
				// signalled.
				if (numberOfLevels != value && value >= 0)
				{
					numberOfLevels = value;
					OnChanged(InvalidationMode.Width, false);
				}
			}
		}

		override public int	Width
		{
			get
			{
				// With Indent 16 and 3 levels the width is 48. Values set meanwhile are kept in
				// the base and used again once the count drops to 0.
				if (numberOfLevels > 0) return Indent * numberOfLevels;

				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		override protected bool DoNotMapColumn
		{
			get
			{
				return true;
			}
		}





		private void		DrawHeaderButton(CellDrawInfo dci, Rectangle r, int num)
		{
				FlyGrid grid = dci.grid.FlyGrid;

				// The label is the level number, and the button is drawn Down when it matches
				// ButtonPressed.
				DrawManager.DrawButtonAsColHeader(dci.g, grid,
					num.ToString(), null,
					ContentAlignment.MiddleCenter, ContentAlignment.TopCenter,
					dci.Font, this.BackColor, this.ForeColor,
					grid.GetButtonStyle(),
					num==ButtonPressed? ColumnState.Down : ColumnState.Normal,
					this.StringFormat,
					r,
					false,
					this);

		}

		public override void OnMouseUp(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
		{
			// if outline button was pressed then send event
			if (ButtonPressed != -1)
			{
				// Raised on any mouse up while ButtonPressed is set, before the base handling.
				OnClickColumnButton();		
			}
			
			base.OnMouseUp (hi, node, button, pt);
		}





		public override void OnMouseDown(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
		{
			// if outline button was hit then send event

			if (hi.HitTest == HitTest.Title && numberOfLevels > 0)
			{
				FlyGrid grid = this.GetGrid();
				int	btn = GetLevelButton(grid.ActiveRootPort, hi.port, pt);
				if (btn != -1)
				{
					OnPressColumnButton(btn);
				}
			}

			base.OnMouseDown (hi, node, button, pt);
		}

		event EventHandler eventPressColumnButton;

		public event EventHandler PressColumnButton
		{
			add 
			{
				eventPressColumnButton += value;
			}
			remove
			{
				eventPressColumnButton -= value;
			}
		}

		virtual protected void OnPressColumnButton(int button)
		{
			// Set before raising the event, so PressColumnButton handlers can read the level from
			// ButtonPressed.
			ButtonPressed = button;
     
			if (eventPressColumnButton != null) 
				eventPressColumnButton(this, EventArgs.Empty);
		}


		event EventHandler eventClickColumnButton;

		public event EventHandler ClickColumnButton
		{
			add 
			{
				eventClickColumnButton += value;
			}
			remove
			{
				eventClickColumnButton -= value;
			}
		}

		virtual protected void OnClickColumnButton()
		{
 
			// Handlers still see the pressed level, because the reset to -1 comes after them.
			if (eventClickColumnButton != null) 
				eventClickColumnButton(this, EventArgs.Empty);

			ButtonPressed = -1;
		}

		public int ButtonPressed
		{
			get
			{
				return this.buttonPressed;
			}
			set
			{
				// Values above numberOfLevels are ignored. Accepted changes trigger a repaint of
				// ports and flags, so the header button redraws as pressed or released.
				if (this.buttonPressed != value && value <= numberOfLevels)
				{
					this.buttonPressed = value;
					this.OnChanged(InvalidationMode.AND_PortsAndFlags, false);
				}
			}
		}
		
		// returns 0 if no outline button hit otherwise level
		private int GetLevelButton(FlyGridViewPort context, FlyGridViewPort port, Point hit)
		{
			// Slots of Indent width are laid out from the column's left edge. Left to right they
			// are numbered 1 to n, and right to left n down to 1. For example, with Indent 16, 3
			// levels and a hit 20 px from the left, the result is 2 either way, while 5 px gives 1
			// left to right and 3 right to left.
			if (numberOfLevels > 0)
			{
				Rectangle rr = GetRectangle(context, port);

				Rectangle r = new Rectangle(rr.Location,  new Size(Indent, rr.Height));

				if (context.RightToLeft==RightToLeft.Yes)
				{
					for (int i=numberOfLevels; i>0; i--)
					{
						if (r.Contains(hit)) return i;
						r.X += Indent;
					}
				}
				else
				{
					for (int i=0; i<numberOfLevels; i++)
					{
						if (r.Contains(hit)) return i+1;
						r.X += Indent;
					}
				}

			}

			return 0;
		}

		override public void PaintHeader(CellDrawInfo dci)
		{

			// Uses the same slot layout and numbering as GetLevelButton, so painted buttons match
			// hit testing.
			if (numberOfLevels > 0)
			{
				Rectangle r = new Rectangle(dci.cellRect.Location,  new Size(Indent, dci.cellRect.Height));

				if (dci.RightToLeft)
				{
					for (int i=numberOfLevels; i>0; i--)
					{
						DrawHeaderButton(dci, r, i);
						r.X += Indent;
					}
				}
				else
				{
					for (int i=0; i<numberOfLevels; i++)
					{
						DrawHeaderButton(dci, r, i+1);
						r.X += Indent;
					}
				}
			}
			else
			{
                base.PaintHeader(dci);
			}

		
		}
		

		protected override Rectangle OutlineRect(NodeBase node, Rectangle start, bool rtl)
		{
			// The slot is Indent wide and shifted by depth. For example, with depth 2 and Indent
			// 16 it starts at X+32, or at Right-16-32 when right to left.
			int n = node.Depth * Indent;
			return new Rectangle(rtl? new Point(start.Right - Indent- n, start.Y) : new Point(start.X + n, start.Y), new Size( Indent, start.Height)	);
		}

		protected override void PaintOutline(CellDrawInfo dci)
		{
			Rectangle r = this.OutlineRect(dci.node, dci.cellRect, dci.RightToLeft);

			int xmiddle = r.X + r.Width / 2;
			int ymiddle = r.Y + r.Height / 2;

			if (this.ShowLines)
			{
				DrawLines(dci, xmiddle, ymiddle, r);

			}
						
			// Only nodes with children get a button, shrunk by 2 px per side inside the slot.
			if(dci.node.HasChildren)
			{
				r.Inflate(-2,-2);
                IntDrawPlusMinusButton(dci, r,xmiddle, ymiddle);
			}
        }


        internal void	DrawLines(CellDrawInfo dci, int xmiddle, int ymiddle, Rectangle buttonRect)
        {
            FlyGrid grid = dci.grid.FlyGrid;
			using(Pen pen = new Pen(Color.Black,2))
			{
				int level = dci.node.Depth;
				// An expanded node gets a vertical line from its centre past the row bottom by the
				// grid line width, which joins its first child's row.
				if (dci.node.Expanded)
					dci.g.DrawLine(pen, xmiddle, ymiddle,xmiddle, dci.cellRect.Bottom + grid.LineWidth);

				if (level>0)
				{
					{
						// A leaf gets a short horizontal stub one pen width long, pointing away
						// from the root side.
						if (!dci.node.HasChildren)
							// hor prolonging line of parent
							dci.g.DrawLine(pen, xmiddle, ymiddle, xmiddle + (dci.RightToLeft ? -pen.Width : pen.Width), ymiddle);

						int xPos = xmiddle;
						level--;

						NodeBase cur = dci.node.Parent;
						// When grid lines are on, ancestor lines start LineWidth above the row so
						// they cross the line gap between rows.
						int vline = (grid.Options  & FlyGridOptions.GridLines) ==0? 0: grid.LineWidth;

						// Walks up the ancestors, stepping xPos one Indent toward the root side
						// each time; separator nodes get no lines.
						for(; level >=0; level -- )
						{
							xPos -= (dci.RightToLeft ? -1 : 1) * Indent;
							if (cur is ISeparatorNode)
							{}
							else
							{
								bool last = cur.GetLast() == dci.node;

								// An ancestor with a next sibling gets a vertical line through the
								// whole row. The line stops a pen width short of the bottom when
								// this node is that ancestor's GetLast().
								if(cur.GetNextSibling() != null)
								{
									int yStart = dci.cellRect.Top - vline;
									dci.g.DrawLine(pen,xPos, yStart, xPos, ymiddle);
									dci.g.DrawLine(pen, xPos, ymiddle, xPos, last? dci.cellRect.Bottom -pen.Width : dci.cellRect.Bottom+1);
								}

								// When this node is the ancestor's GetLast(), a horizontal line at
								// the row bottom joins the ancestor's line to the button's near
								// edge.
								if (last)
								{
									dci.g.DrawLine(pen, xPos - (dci.RightToLeft ? -1 : 1), dci.cellRect.Bottom - pen.Width,
										dci.RightToLeft ? buttonRect.Right : buttonRect.Left, dci.cellRect.Bottom - pen.Width);
								}
							}

							cur = cur.Parent;

						}
					} 

				}

				
			}
		}


        internal void IntDrawPlusMinusButton(CellDrawInfo dci, Rectangle rectangle, int xmiddle, int ymiddle)
        {
            FlyGrid grid = dci.grid.FlyGrid;
			// Draws the button face first, then overlays the sign.
			DrawManager.DrawButton(dci.g, grid, null, null, ContentAlignment.MiddleCenter, ContentAlignment.TopCenter,
				dci.Font, this.BackColor, this.ForeColor,
				grid.GetButtonStyle(), ColumnState.Normal, this.StringFormat, rectangle, false, this);
			
			int border = 3;

			using(Pen pen = new Pen(Color.Black,2))
			{
				// With a 2 px pen, n is 1, so the midpoints shift back 1 px to centre the stroke.
				// n then becomes 2 and shortens the far end.
				int n = (int)(pen.Width / 2);

				ymiddle -= n;
				xmiddle -= n;	n ++;	

				// With rectangle X 10 and width 12, the horizontal bar runs from 13 to 17.
				dci.g.DrawLine(pen, rectangle.X + border, ymiddle, rectangle.X + rectangle.Width - border - n, ymiddle);
				// The vertical bar is added only for a collapsed node, turning the minus into a
				// plus.
				if (! dci.node.Expanded)
					dci.g.DrawLine(pen, xmiddle, rectangle.Y + border, xmiddle, rectangle.Y + rectangle.Height - border - n);

				
			}

		}
		
	}
}
