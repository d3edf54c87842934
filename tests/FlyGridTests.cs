/*
 * Tests drive a FlyGrid hosted in a shown 600x300 form, delivering mouse and key input by calling
 * Control's protected On* handlers through reflection rather than through real input. Each test
 * adds columns and nodes, clicks a cell to focus it, then works the port's text editor, drop-downs
 * or header buttons and checks the node values and the port's internal editor, message and
 * drop-down fields. Drop-down tests start a timer before opening, because the opening key does not
 * return until the drop-down closes; the tick acts on the drop-down's first control. xUnit builds
 * a new instance per test, so each test gets its own form, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The grid in a shown form, worked by the mouse and keys as a user works it
	/// </summary>
	public class FlyGridTests : IDisposable
	{
		private Form form = new Form();
		private FlyGrid grid = new FlyGrid();
		/// <summary>
		/// All simulated mouse and key input goes to this port, read from the grid once the form is
		/// shown.
		/// </summary>
		private FlyGridViewPort port;

		public FlyGridTests()
		{
			grid.Dock = DockStyle.Fill;
			// Every click lands on a cell rectangle computed from this client area, which the grid
			// fills through its Dock setting.
			form.ClientSize = new Size(600, 300);
			form.Controls.Add(grid);
			form.Show();
			port = grid.ActiveRootPort;
		}

		public void Dispose()
		{
			form.Dispose();
		}

		private static void Raise(Control control, string method, EventArgs e)
		{
			// The lookup matches one parameter of the event args' exact runtime type, so a
			// MouseEventArgs selects OnMouseDown(MouseEventArgs); Invoke on the virtual method
			// runs the port's override.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		private static void Key(Control control, Keys keys)
		{
			Raise(control, "OnKeyDown", new KeyEventArgs(keys));
		}

		private void Click(Point pt)
		{
			// A press and a release at the same point, with a click count of 1 and no wheel delta,
			// make one left click.
			Raise(port, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
			Raise(port, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
		}

		private static Point Middle(Rectangle r)
		{
			// Integer division truncates, so a rectangle at (10, 20) sized 30x15 gives (25, 27).
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>Adds the column and a node for each value, then clicks the first node's cell</summary>
		private NodeBase Cell(Column column, params object[] values)
		{
			grid.Columns.Add(column);
			foreach (object value in values)
				grid.Nodes.Add(new NodeBase(value));
			Click(Middle(column.GetFocusRect(port, port, grid.Nodes[0])));
			return grid.Nodes[0];
		}

		/// <summary>Runs the action on the open drop-down's control while the grid waits on it</summary>
		private void WhenDroppedDown(Action<Control> action)
		{
			// A Windows Forms timer ticks only while a message loop runs on this thread, which
			// here is the loop the grid runs while its drop-down is open.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// Stopping first makes the action run once, even if it takes longer than the
				// interval.
				timer.Stop();
				action(port.dropDown.Controls[0]);
			};
			timer.Start();
		}

		[Fact]
		public void TextEditCommitsThroughTheColumn()
		{
			NumberColumn count = new NumberColumn("Count", "Count");
			PasswordColumn password = new PasswordColumn("Name", "Name");
			grid.Columns.Add(password);
			// Cell adds the count column after the password column, so the click focuses the
			// second column and Left later moves to the password column.
			NodeBase node = Cell(count, new Record { Count = 3, Name = "secret" });

			Key(port, Keys.F2);
			port.editor.Text = "7";
			// Enter parses the text through the column and writes 7 into the record, then closes
			// the editor.
			Key(port.editor, Keys.Enter);
			Assert.Equal(7, ((Record)node.Value).Count);
			Assert.Null(port.editor);

			Key(port, Keys.Left);
			// Enter on a focused cell opens the editor, as F2 did above.
			Key(port, Keys.Enter);
			Assert.Equal("secret", port.editor.Text);
			Assert.Equal('\u25CF', port.editor.PasswordChar);
		}

		[Fact]
		public void RefusedCommitKeepsTheOldValueAndShowsWhy()
		{
			NumberColumn count = new NumberColumn("Count", "Count");
			NodeBase node = Cell(count, new Record { Count = 3 });

			Key(port, Keys.F2);
			port.editor.Text = "abc";
			// The text cannot convert to a number, so the commit is refused: the record keeps 3,
			// the editor stays open and the message shows why.
			Key(port.editor, Keys.Enter);
			Assert.Equal(3, ((Record)node.Value).Count);
			Assert.NotNull(port.editor);
			Assert.Equal("Can't convert data: abc", port.message.Text);

			// Escape discards the pending text and closes the editor without writing.
			Key(port.editor, Keys.Escape);
			Assert.Null(port.editor);
			Assert.Equal(3, ((Record)node.Value).Count);
		}

		[Fact]
		public void UpAndDownInTheEditorStepTheValue()
		{
			NumberColumn count = new NumberColumn("Count", "Count");
			DateTimeColumn when = new DateTimeColumn("When", "When");
			when.FormatString = "yyyy-MM-dd";
			grid.Columns.Add(when);
			NodeBase node = Cell(count, new Record { Count = 7, When = new DateTime(2026, 12, 11) });

			Key(port, Keys.F2);
			// Each step writes to the record at once, with no Enter: 7 goes up to 8, and two steps
			// down give 6.
			Key(port.editor, Keys.Up);
			Assert.Equal(8, ((Record)node.Value).Count);
			Assert.Equal("8", port.editor.Text);
			Key(port.editor, Keys.Down);
			Key(port.editor, Keys.Down);
			Assert.Equal(6, ((Record)node.Value).Count);

			Key(port.editor, Keys.Enter);
			Key(port, Keys.Left);
			Key(port, Keys.F2);
			// In the yyyy-MM-dd text the day sits at indices 8 and 9, so a caret at 9 steps the
			// day; a caret at 5 falls in the month, which steps the month and rolls over into the
			// next year while the day stays.
			port.editor.Select(9, 0);
			Key(port.editor, Keys.Up);
			Assert.Equal(new DateTime(2026, 12, 12), ((Record)node.Value).When);
			port.editor.Select(5, 0);
			Key(port.editor, Keys.Up);
			Assert.Equal(new DateTime(2027, 1, 12), ((Record)node.Value).When);
			Assert.Equal("2027-01-12", port.editor.Text);
			Key(port.editor, Keys.Enter);
			when.FormatString = "yyyy-MM-dd HH:mm";
			Key(port, Keys.F2);
			// With the hour-and-minute format the hour sits at indices 11 and 12, so Up adds one
			// hour.
			port.editor.Select(11, 0);
			Key(port.editor, Keys.Up);
			Assert.Equal(new DateTime(2027, 1, 12, 1, 0, 0), ((Record)node.Value).When);

			Key(port.editor, Keys.Enter);
			NumberColumn amount = new NumberColumn("Amount", "Amount");
			amount.NumberType = TypeCode.Double;
			grid.Columns.Add(amount);
			((Record)node.Value).Amount = 100.0;
			// Two steps right go from the date column past the count column to the amount column.
			Key(port, Keys.Right);
			Key(port, Keys.Right);
			Key(port, Keys.F2);
			Key(port.editor, Keys.Up);
			Assert.Equal(0.0, ((Record)node.Value).Amount);
			amount.NumberType = TypeCode.Byte;
			((Record)node.Value).Amount = (byte)0;
			Key(port.editor, Keys.Down);
			Assert.Equal((byte)100, ((Record)node.Value).Amount);
		}

		[Fact]
		public void DropDownsStoreThePickedValue()
		{
			DynamicallyAutoDetectDataTypeColumn column = new DynamicallyAutoDetectDataTypeColumn("Value");
			// The column picks its editor from each node's value type; the casts below show a
			// ListBox for the Kind value and a CheckedListBox for the Styles value.
			NodeBase node = Cell(column, Kind.A, Styles.Bold);

			WhenDroppedDown(delegate(Control list)
			{
				((ListBox)list).SelectedIndex = 2;
				Key(list, Keys.Enter);
			});
			// The timer must be running before F4, because F4 returns only after the list handles
			// Enter and the drop-down closes.
			Key(port, Keys.F4);
			Assert.Equal(Kind.C, node.Value);

			WhenDroppedDown(delegate(Control list) { Key(list, Keys.Escape); });
			// Alt+Down opens the same drop-down; Escape closes it and leaves the value as it was.
			Key(port, Keys.Alt | Keys.Down);
			Assert.Equal(Kind.C, node.Value);

			Key(port, Keys.Down);
			WhenDroppedDown(delegate(Control list)
			{
				((CheckedListBox)list).SetItemChecked(2, true);
				port.CloseDropDown();
			});
			Rectangle focus = column.GetFocusRect(port, port, grid.Nodes[1]);
			// A click 3 pixels inside the right edge of the second node's focused cell opens its
			// drop-down; checking item 2 adds Underline to Bold, and CloseDropDown commits the
			// result.
			Click(new Point(focus.Right - 3, focus.Y + focus.Height / 2));
			Assert.Equal(Styles.Bold | Styles.Underline, grid.Nodes[1].Value);
		}

		[Fact]
		public void CalendarDropDownStoresThePickedDay()
		{
			DateTimeColumn when = new DateTimeColumn("When", "When");
			when.EditorStyle = EditorStyle.AllowCustomDropDown;
			NodeBase node = Cell(when, new Record { When = new DateTime(2026, 12, 11) });
			DateTime day = new DateTime(2026, 12, 24);

			WhenDroppedDown(delegate(Control calendar)
			{
				// Invoking the protected OnDateSelected handler acts as picking one day; the pick
				// writes the day and closes the drop-down.
				typeof(MonthCalendar).GetMethod("OnDateSelected", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(calendar, new object[] { new DateRangeEventArgs(day, day) });
			});
			Key(port, Keys.F4);
			Assert.Equal(day, ((Record)node.Value).When);
			Assert.Null(port.dropDown);
		}

		[Fact]
		public void OutlineLevelButtonRaisesPressAndClick()
		{
			OutlineColumn outline = new OutlineColumn();
			outline.NumberOfLevels = 2;
			grid.Columns.Add(outline);
			List<string> events = new List<string>();
			outline.PressColumnButton += delegate { events.Add("press " + outline.ButtonPressed); };
			outline.ClickColumnButton += delegate { events.Add("click " + outline.ButtonPressed); };

			Rectangle header = outline.GetRectangle(port, port);
			// Clicking half an indent past the first indent lands on the second level button; with
			// an Indent of 16 that is 24 pixels in.
			Click(new Point(header.X + outline.Indent + outline.Indent / 2, header.Y + header.Height / 2));

			// ButtonPressed holds the level through both events and is -1 again afterward.
			Assert.Equal(new string[] { "press 2", "click 2" }, events.ToArray());
			Assert.Equal(-1, outline.ButtonPressed);
		}

		[Fact]
		public void ClickOnPlusMinusExpandsAndCollapses()
		{
			NestedHierachyColumn tree = new NestedHierachyColumn();
			NodeBase parent = new NodeBase("parent");
			parent.Nodes.Add(new NodeBase("child"));
			NodeBase sibling = new NodeBase("sibling");
			grid.Columns.Add(tree);
			grid.Nodes.Add(parent);
			grid.Nodes.Add(sibling);
			Rectangle cell = port.GetCellRect(tree, parent);

			// Half an indent from the cell's left edge lands on the plus/minus box; once expanded,
			// the child fills one row, so the sibling moves down two rows.
			Click(new Point(cell.X + tree.Indent / 2, cell.Y + cell.Height / 2));
			Assert.True(parent.Expanded);
			Assert.Equal(port.GetCellRect(tree, sibling).Y, cell.Y + 2 * cell.Height);

			Click(new Point(cell.X + tree.Indent / 2, cell.Y + cell.Height / 2));
			Assert.False(parent.Expanded);
		}

		/// <summary>
		/// Records each text the column formats for its summaries, so the test can see what a paint
		/// pass put in the footer.
		/// </summary>
		private class SummaryProbe : NumberColumn
		{
			public List<string> Painted = new List<string>();

			public SummaryProbe() : base("Count", "Count")
			{
			}

			protected override string FormatSummary(SummaryKind kind, object summaryValue)
			{
				string text = base.FormatSummary(kind, summaryValue);
				Painted.Add(text);
				return text;
			}
		}

		[Fact]
		public void FooterShowsTheSummary()
		{
			SummaryProbe count = new SummaryProbe();
			count.Summaries = SummaryKind.Sum;
			Cell(count, new Record { Count = 1 }, new Record { Count = 5 });

			using (Bitmap bitmap = new Bitmap(port.Width, port.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
				Raise(port, "OnPaint", new PaintEventArgs(g, port.ClientRectangle));

			Assert.Equal(new string[] { "SUM=6" }, count.Painted.ToArray());
		}
	}
}
