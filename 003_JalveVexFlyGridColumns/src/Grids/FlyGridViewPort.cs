/*
 * Lays out, paints and drives one view of a FlyGrid's rows. Layout is recomputed on each call from
 * the columns and the visible rows: columns sit side by side by width, and the header, each row
 * and the footer each take one RowHeight. Mouse and keys move the selected row (flyGrid.Selected)
 * and the current column. BeginEdit places a TextBox over that cell, and EndEdit writes its text
 * back through the column, staying open while SetValue throws. Drop-downs run in a hand-made modal
 * loop that ends on a click elsewhere or on loss of activation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Drawing;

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
		/// <summary>
		/// Already offset to the cell's row.
		/// </summary>
		public Rectangle cellRect;
		public Font Font;
		public bool RightToLeft;
		/// <summary>
		/// Set by OnPaint when the row is the grid's selected node.
		/// </summary>
		public bool cellSelected;
	}

	/// <summary>
	/// The part of a view port under a point
	/// </summary>
	public class HitTestInfo
	{
		/// <summary>
		/// None when the point is off every column or in the footer or below it.
		/// </summary>
		public HitTest HitTest;
		public FlyGridViewPort port;
		internal Column column;
		/// <summary>
		/// Null when the header was hit.
		/// </summary>
		internal NodeBase node;
	}

	/// <summary>
	/// The surface that shows a grid: it lays out, paints, hit-tests and edits its cells, and
	/// serves the drop-down and edit-selection services to the columns
	/// </summary>
	public class FlyGridViewPort : Control, IServiceProvider, IDropDownService, IWindowsFormsEditorService, IEditSelectionService, IMessageFilter
	{
		#region Fields
		private FlyGrid flyGrid;
		/// <summary>The current column</summary>
		internal Column current;
		/// <summary>The column that got the last mouse down</summary>
		private Column pressed;
		/// <summary>
		/// Non-null exactly while a cell is being edited; BeginEdit and EndEdit use it as the edit
		/// flag.
		/// </summary>
		internal TextBox editor;
		/// <summary>Shows why the editor's text was refused</summary>
		internal Label message;
		/// <summary>
		/// The cell the edit began on, kept apart from current and Selected for EndEdit and the
		/// editor's keys.
		/// </summary>
		private Column editedColumn;
		private NodeBase editedNode;
		/// <summary>
		/// Non-null only while DropDownControl runs its loop.
		/// </summary>
		internal Form dropDown;
		#endregion

		internal FlyGridViewPort(FlyGrid flyGrid)
		{
			this.flyGrid = flyGrid;
			// OnPaint draws everything with double buffering, and Selectable lets Focus() give the
			// port the keyboard.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
		}

		public FlyGrid FlyGrid
		{
			get { return flyGrid; }
		}

		#region Layout
		/// <summary>Height of the header, of each row and of the footer</summary>
		internal int RowHeight
		{
			// Four pixels more than the font's height; e.g. a 15-pixel font gives 19-pixel rows.
			get { return Font.Height + 4; }
		}

		/// <summary>The visible nodes: the top-level ones, and the children of expanded ones, in order</summary>
		internal List<NodeBase> GetRows()
		{
			// Rebuilt on every call, so the layout always follows the current Expanded states.
			List<NodeBase> rows = new List<NodeBase>();
			AddRows(rows, flyGrid.Nodes);
			return rows;
		}

		private static void AddRows(List<NodeBase> rows, NodeCollection nodes)
		{
			foreach (NodeBase node in nodes)
			{
				rows.Add(node);
				// A collapsed node hides its whole subtree, including children that are expanded
				// themselves.
				if (node.Expanded && node.HasChildren)
					AddRows(rows, node.Nodes);
			}
		}

		internal Rectangle GetHeaderRect(Column column)
		{
			// Sum of the widths of the columns before this one; e.g. widths 100 and 80 put the
			// third column at x = 180.
			int x = 0;
			foreach (Column c in flyGrid.Columns)
			{
				if (c == column)
					break;
				x += c.Width;
			}
			// Mirrors the offset from the right edge; e.g. with client width 500, that third
			// column of width 60 starts at 500 - 180 - 60 = 260.
			if (RightToLeft == RightToLeft.Yes)
				x = ClientSize.Width - x - column.Width;
			return new Rectangle(x, 0, column.Width, RowHeight);
		}

		internal Rectangle GetCellRect(Column column, NodeBase node)
		{
			Rectangle r = GetHeaderRect(column);
			// The + 1 skips the header row; a node that is not visible gets IndexOf -1 and so y =
			// 0.
			r.Y = (GetRows().IndexOf(node) + 1) * RowHeight;
			return r;
		}

		/// <summary>The column, and the node or header, under the point</summary>
		internal HitTestInfo HitTestAt(Point pt)
		{
			HitTestInfo hi = new HitTestInfo();
			hi.port = this;
			List<NodeBase> rows = GetRows();
			// The header gives -1; e.g. with RowHeight 19, y = 45 gives 45 / 19 - 1 = 1, the
			// second visible row. The footer and below give row >= rows.Count and match no column.
			int row = pt.Y / RowHeight - 1;
			foreach (Column column in flyGrid.Columns)
			{
				Rectangle r = GetHeaderRect(column);
				if (pt.X >= r.Left && pt.X < r.Right && row < rows.Count)
				{
					hi.column = column;
					hi.HitTest = row < 0 ? HitTest.Title : HitTest.Cell;
					hi.node = row < 0 ? null : rows[row];
				}
			}
			return hi;
		}

		private static bool HasDropDownButton(Column column)
		{
			EditorStyle style = column.EditorStyle;
			// Only these styles draw a drop-down button on the focused cell and allow DropDown.
			return style == EditorStyle.AllowCustomDropDown || style == EditorStyle.AllowCustomModal || style == EditorStyle.AllowCustomSizableDropDown;
		}

		/// <summary>The drop-down button at the end of a cell</summary>
		private Rectangle DropDownButtonRect(Rectangle cell)
		{
			// As wide as a vertical scroll bar but never wider than the cell, on the right edge,
			// or on the left in right-to-left layout.
			int width = Math.Min(SystemInformation.VerticalScrollBarWidth, cell.Width);
			return new Rectangle(RightToLeft == RightToLeft.Yes ? cell.X : cell.Right - width, cell.Y, width, cell.Height);
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			List<NodeBase> rows = GetRows();
			// Once any column has a summary, a footer is drawn under every column, left without
			// text where there is no summary.
			bool footer = false;
			using (Pen line = new Pen(SystemColors.ControlLight, flyGrid.LineWidth))
			{
				foreach (Column column in flyGrid.Columns)
				{
					Rectangle r = GetHeaderRect(column);
					// Header first; the loop below moves r down one RowHeight per visible row.
					column.PaintHeader(DrawInfo(g, null, r));
					for (int i = 0; i < rows.Count; i++)
					{
						r.Y += RowHeight;
						CellDrawInfo dci = DrawInfo(g, rows[i], r);
						dci.cellSelected = rows[i] == flyGrid.Selected;
						using (Brush back = new SolidBrush(dci.cellSelected ? SystemColors.Highlight : column.BackColor))
						{
							// Clipping keeps a column's cell content from spilling into its
							// neighbours.
							g.SetClip(r);
							g.FillRectangle(back, r);
							column.PaintCell(dci, back, dci.cellSelected ? SystemColors.HighlightText : column.ForeColor);
							g.ResetClip();
						}
						if ((flyGrid.Options & FlyGridOptions.GridLines) != 0)
						{
							// Each cell draws only its bottom and right lines, one pixel inside,
							// so neighbouring cells do not draw over each other's lines.
							g.DrawLine(line, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
							g.DrawLine(line, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
						}
					}
					footer |= column.Summaries != SummaryKind.None;
				}
			}
			// Only when a column is current and the selected node is visible, not hidden under a
			// collapsed parent.
			if (current != null && rows.Contains(flyGrid.Selected))
			{
				Rectangle focus = current.GetFocusRect(this, this, flyGrid.Selected);
				ControlPaint.DrawFocusRectangle(g, focus);
				if (HasDropDownButton(current))
					ControlPaint.DrawComboButton(g, DropDownButtonRect(focus), ButtonState.Normal);
			}
			if (footer)
			{
				foreach (Column column in flyGrid.Columns)
				{
					Rectangle r = GetHeaderRect(column);
					// Just below the last visible row.
					r.Y = (rows.Count + 1) * RowHeight;
					DrawManager.DrawButtonAsColHeader(g, flyGrid,
						column.Summaries == SummaryKind.None ? null : column.GetSummaryText(), null,
						ContentAlignment.MiddleRight, ContentAlignment.MiddleRight, Font,
						SystemColors.Control, SystemColors.ControlText, flyGrid.GetButtonStyle(),
						ColumnState.Normal, column.StringFormat, r, false, column);
				}
			}
			base.OnPaint(e);
		}

		private CellDrawInfo DrawInfo(Graphics g, NodeBase node, Rectangle r)
		{
			// cellSelected stays false here; OnPaint sets it for data cells only.
			CellDrawInfo dci = new CellDrawInfo();
			dci.g = g;
			dci.grid = this;
			dci.node = node;
			dci.cellRect = r;
			dci.Font = Font;
			dci.RightToLeft = RightToLeft == RightToLeft.Yes;
			return dci;
		}
		#endregion

		#region Mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Takes focus so arrow and edit keys reach OnKeyDown.
			Focus();
			// An open editor is committed first; if its text is refused the click is ignored and
			// the editor stays open.
			if (!EndEdit(true))
				return;
			HitTestInfo hi = HitTestAt(e.Location);
			pressed = hi.column;
			if (pressed == null)
				return;
			if (hi.HitTest == HitTest.Cell)
			{
				// A press on the drop-down button of the cell that already has focus opens the
				// drop-down instead; pressed is cleared so OnMouseUp sends nothing.
				if (hi.node == flyGrid.Selected && pressed == current && HasDropDownButton(current)
					&& DropDownButtonRect(current.GetFocusRect(this, this, hi.node)).Contains(e.Location))
				{
					pressed = null;
					DropDown();
					return;
				}
				// A column that disallows selection still moves the selected row but leaves the
				// current column as it is.
				if (pressed.AllowSelect)
					current = pressed;
				flyGrid.Selected = hi.node;
			}
			// Header presses reach the column too, with a null node.
			pressed.OnMouseDown(hi, hi.node, e.Button, e.Location);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (pressed != null)
			{
				// The column that got the press gets the release, with the node under the release
				// point, which may be another row or null.
				HitTestInfo hi = HitTestAt(e.Location);
				pressed.OnMouseUp(hi, hi.node, e.Button, e.Location);
				pressed = null;
			}
			base.OnMouseUp(e);
		}

		/// <summary>A double click on the editable part of a cell starts editing</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// Editing starts only on the current column and inside the part of the cell that the
			// column reports as editable.
			HitTestInfo hi = HitTestAt(e.Location);
			if (hi.HitTest == HitTest.Cell && hi.column == current
				&& current.GetEditableCellRect(e.Location, this, this, hi.node).Contains(e.Location))
				BeginEdit();
			base.OnMouseDoubleClick(e);
		}
		#endregion

		#region Keys
		protected override bool IsInputKey(Keys keyData)
		{
			// Claimed as input keys so they reach OnKeyDown instead of moving focus or pressing a
			// default button.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Enter:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>Arrows move the current cell; F2 or Enter edit it; F4 or Alt+Down drop its editor down</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			List<NodeBase> rows = GetRows();
			// -1 when nothing visible is selected; both Up and Down then select row 0, and at
			// either end the selection stays put.
			int row = rows.IndexOf(flyGrid.Selected);
			if (e.KeyCode == Keys.F4 || (e.KeyCode == Keys.Down && e.Alt))
				DropDown();
			else if (e.KeyCode == Keys.F2 || e.KeyCode == Keys.Enter)
				BeginEdit();
			else if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && rows.Count > 0)
				flyGrid.Selected = rows[Math.Max(0, Math.Min(rows.Count - 1, row + (e.KeyCode == Keys.Up ? -1 : 1)))];
			else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				// Left steps back in left-to-right layout and forward in right-to-left, matching
				// the screen; Right does the opposite.
				int step = (e.KeyCode == Keys.Left) == (RightToLeft != RightToLeft.Yes) ? -1 : 1;
				// Skips columns that disallow selection and stops at either end without wrapping;
				// with no current column, a forward step starts at column 0.
				for (int i = flyGrid.Columns.IndexOf(current) + step; i >= 0 && i < flyGrid.Columns.Count; i += step)
				{
					if (flyGrid.Columns[i].AllowSelect)
					{
						current = flyGrid.Columns[i];
						Invalidate();
						break;
					}
				}
			}
			base.OnKeyDown(e);
		}
		#endregion

		#region Text editor
		/// <summary>Opens the text editor on the current cell</summary>
		internal void BeginEdit()
		{
			NodeBase node = flyGrid.Selected;
			// An open editor is committed first, and a refused commit keeps it open instead of
			// starting a new one.
			if (current == null || node == null || current.EditorStyle == EditorStyle.None || !EndEdit(true))
				return;
			editedColumn = current;
			editedNode = node;
			Rectangle r = current.GetEditableCellRect(this, this, node);
			if (HasDropDownButton(current))
			{
				Rectangle button = DropDownButtonRect(r);
				// Narrowed so the drop-down button stays visible and clickable; in right-to-left
				// layout the editor also moves right, past the button.
				r.Width -= button.Width;
				if (RightToLeft == RightToLeft.Yes)
					r.X += button.Width;
			}
			editor = new TextBox();
			editor.BorderStyle = BorderStyle.None;
			editor.Bounds = r;
			editor.Text = current.GetEditValue(node);
			editor.ReadOnly = current.MakeEditorReadOnly(node);
			// Runs after the defaults, so an OnEditorSetup override can change any of them.
			current.SetupEditor(editor);
			editor.KeyDown += new KeyEventHandler(EditorKeyDown);
			Controls.Add(editor);
			editor.Focus();
			// Selected whole, so typing replaces the value.
			editor.SelectAll();
		}

		/// <summary>Enter commits, Escape cancels, Up and Down step the value, F4 or Alt+Down drop down</summary>
		private void EditorKeyDown(object sender, KeyEventArgs e)
		{
			// Up and Down go to the column's step methods, which do nothing in the base Column.
			if (e.KeyCode == Keys.Enter)
				EndEdit(true);
			else if (e.KeyCode == Keys.Escape)
				EndEdit(false);
			else if (e.KeyCode == Keys.F4 || (e.KeyCode == Keys.Down && e.Alt))
				DropDown();
			else if (e.KeyCode == Keys.Up)
				editedColumn.IncrementValue(editor, editedNode, this);
			else if (e.KeyCode == Keys.Down)
				editedColumn.DecrementValue(editor, editedNode, this);
			else
				return;
			// Only the keys handled above are marked handled; all others reach the TextBox.
			e.Handled = true;
		}

		/// <summary>Closes the editor, storing its text first when committing; false when the text is refused</summary>
		internal bool EndEdit(bool commit)
		{
			// No editor counts as success, so callers can end an edit before starting something
			// else.
			if (editor == null)
				return true;
			// A read-only editor closes without writing.
			if (commit && !editor.ReadOnly)
			{
				try
				{
					// The text goes in as a string, and any exception from the column or the
					// property keeps the editor open with its message and makes the method return
					// false.
					editedColumn.SetValue(editedNode, editor.Text);
				}
				catch (Exception ex)
				{
					ShowMessage(ex.Message);
					return false;
				}
			}
			// Cleared here, so a later EndEdit returns true at once.
			Controls.Remove(editor);
			editor.Dispose();
			editor = null;
			if (message != null)
			{
				Controls.Remove(message);
				message.Dispose();
				message = null;
			}
			// Focus returns to the port, so keys reach OnKeyDown again.
			Focus();
			Invalidate();
			return true;
		}

		private void ShowMessage(string text)
		{
			// One label is reused for repeated refusals; it is placed 2 pixels under the editor
			// when created and removed by EndEdit.
			if (message == null)
			{
				message = new Label();
				message.AutoSize = true;
				message.BorderStyle = BorderStyle.FixedSingle;
				message.BackColor = SystemColors.Info;
				message.ForeColor = SystemColors.InfoText;
				message.Location = new Point(editor.Left, editor.Bottom + 2);
				Controls.Add(message);
			}
			message.Text = text;
			message.BringToFront();
		}

		public Selection GetSelection()
		{
			// Gives Selection.Empty while no editor is open, otherwise the editor's text and
			// selection.
			return editor == null ? Selection.Empty : new Selection(editor.Text, editor.SelectionStart, editor.SelectionLength);
		}

		public void Select(string text, int start, int length)
		{
			// Ignored while no editor is open.
			if (editor != null)
			{
				editor.Text = text;
				editor.Select(start, length);
			}
		}
		#endregion

		#region Drop-down
		/// <summary>Lets the current column edit the current node in its drop-down</summary>
		internal void DropDown()
		{
			ISupportsCustomDropDown custom = current as ISupportsCustomDropDown;
			// Needs a column that implements ISupportsCustomDropDown, has a drop-down editor style
			// and stands over a selected node.
			if (custom != null && flyGrid.Selected != null && HasDropDownButton(current))
			{
				custom.EditInDropDown(this, flyGrid.Selected);
				// After the column's drop-down returns, an open editor and the painted cell are
				// refreshed from the node.
				UpdateDropDownEditor();
			}
		}

		/// <summary>Shows the control in a popup under the current cell until it is closed or loses focus</summary>
		public void DropDownControl(Control control, Column column, bool sizable)
		{
			// Opens under the given column's cell on the selected row.
			Rectangle cell = GetCellRect(column, flyGrid.Selected);
			dropDown = new Form();
			dropDown.FormBorderStyle = sizable ? FormBorderStyle.SizableToolWindow : FormBorderStyle.None;
			dropDown.ControlBox = false;
			dropDown.ShowInTaskbar = false;
			dropDown.StartPosition = FormStartPosition.Manual;
			dropDown.TopMost = true;
			dropDown.Location = PointToScreen(new Point(cell.Left, cell.Bottom));
			dropDown.Controls.Add(control);
			// At least as wide as the cell; the size is taken before Dock.Fill makes the control
			// follow the form.
			dropDown.ClientSize = new Size(Math.Max(cell.Width, control.Width), control.Height);
			control.Dock = DockStyle.Fill;
			// Losing activation, e.g. to another window, hides the popup, which ends the loop
			// below.
			dropDown.Deactivate += delegate { CloseDropDown(); };
			dropDown.Show();
			control.Focus();
			// While the popup is open, the filter sees mouse presses in every window of the
			// application.
			Application.AddMessageFilter(this);
			// A hand-made message loop, so the method returns only once the popup is hidden;
			// callers read their results right after.
			while (dropDown.Visible)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Application.RemoveMessageFilter(this);
			// Taken out before the form is disposed, so disposing the form does not dispose the
			// caller's control.
			dropDown.Controls.Remove(control);
			dropDown.Dispose();
			dropDown = null;
			if (editor != null)
				editor.Focus();
			else
				Focus();
		}

		/// <summary>A mouse press outside the open popup closes it</summary>
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			// Left, right and non-client left mouse-button presses.
			const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_NCLBUTTONDOWN = 0xA1;
			if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_NCLBUTTONDOWN)
			{
				Control target = Control.FromHandle(m.HWnd);
				// A press on a window that is no WinForms control, or on a control outside the
				// popup form, closes the popup.
				if (target == null || target.FindForm() != dropDown)
					CloseDropDown();
			}
			// False lets the press go on to its target, so the click that closes the popup also
			// takes effect.
			return false;
		}

		public void CloseDropDown()
		{
			// Only hides; the loop in DropDownControl sees it and cleans up.
			if (dropDown != null)
				dropDown.Hide();
		}

		/// <summary>Puts the edited value into an open text editor and redraws</summary>
		public void UpdateDropDownEditor()
		{
			if (editor != null)
				editor.Text = editedColumn.GetEditValue(editedNode);
			Invalidate();
		}

		/// <summary>Lets the user pick one of the values; returns its index, or -1 on Escape</summary>
		public int DropDownValuesList(object value, Column column, object[] values)
		{
			// Stays -1 unless a click or Enter picks an item; Escape or loss of activation leaves
			// it at -1.
			int picked = -1;
			using (ListBox list = new ListBox())
			{
				list.BorderStyle = BorderStyle.None;
				list.Items.AddRange(values);
				// -1 when the value is not among the values, leaving nothing selected.
				list.SelectedIndex = Array.IndexOf(values, value);
				// At most 12 items high; e.g. 20 values with 13-pixel items give 13 * 12 + 2 = 158
				// pixels, and the rest scroll.
				list.Height = list.ItemHeight * Math.Min(values.Length, 12) + 2;
				list.MouseClick += delegate
				{
					picked = list.SelectedIndex;
					CloseDropDown();
				};
				list.KeyDown += delegate(object sender, KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Enter)
						picked = list.SelectedIndex;
					if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
						CloseDropDown();
				};
				// Blocks until the list closes, by which time the handlers above have set picked.
				DropDownControl(list, column, false);
			}
			return picked;
		}

		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
			// Type editors asking for a drop-down get it under the current column's cell.
			DropDownControl(control, current, false);
		}

		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(this);
		}

		object IServiceProvider.GetService(Type service)
		{
			// The port serves these three services itself; other requests go to the GetService it
			// inherits from Component.
			if (service == typeof(IDropDownService) || service == typeof(IWindowsFormsEditorService) || service == typeof(IEditSelectionService))
				return this;
			return GetService(service);
		}
		#endregion
	}
}
