/*
 * Tests drive the grid's column types through a FlyGrid built by Grid, with one top-level node per
 * value, so each column gets its grid through ColumnCollection. They check how columns format,
 * parse and store values and how footer summaries read. They also check how auto-detected,
 * strongly typed and property-edit columns choose EditorStyle and UI editors. Several checks set
 * grid.Selected first, because the expected EditorStyle follows the selected node.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Threading;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Design;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace Tests
{
	public enum Kind { A, B, C }

	[Flags]
	public enum Styles { None = 0, Bold = 1, Italic = 2, Underline = 4 }

	/// <summary>
	/// Amount is typed object, so the type stored in it shows what a column converted the text to.
	/// </summary>
	public class Record
	{
		public string Name { get; set; }
		public object Amount { get; set; }
		public int Count { get; set; }
		public DateTime When { get; set; }
		public Color Colour { get; set; }
		public Image Picture { get; set; }
	}

	public class FlyGridColumnsTests
	{
		/// <summary>A grid holding the column and a top-level node for each value</summary>
		internal static FlyGrid Grid(Column column, params object[] values)
		{
			FlyGrid grid = new FlyGrid();
			grid.Columns.Add(column);
			foreach (object value in values)
				grid.Nodes.Add(new NodeBase(value));
			return grid;
		}

		/// <summary>
		/// Exposes the protected OnGetUIEditor so a test can see which UITypeEditor a node gets.
		/// </summary>
		private class EditorProbe : DynamicallyAutoDetectDataTypeColumn
		{
			public UITypeEditor Editor(NodeBase node)
			{
				return OnGetUIEditor(node);
			}
		}

		[Fact]
		public void NumberColumnFormatsConvertsAndRefuses()
		{
			NumberColumn column = new NumberColumn("Count", "Count");
			NodeBase node = Grid(column, new Record { Count = 42 }).Nodes[0];
			// "D4" pads 42 to "0042". Text written back is parsed into the field's type, so "7"
			// becomes int 7. The test expects text that won't parse to throw ArithmeticException,
			// and a non-numeric NumberType to be refused with ArgumentException.
			column.FormatString = "D4";

			Assert.Equal("0042", column.GetTextValue(node));
			column.SetValue(node, "7");
			Assert.Equal(7, ((Record)node.Value).Count);
			Assert.Throws<ArithmeticException>(() => column.SetValue(node, "abc"));
			Assert.Throws<ArgumentException>(() => column.NumberType = TypeCode.String);

			// A new Record has a null Amount, so the edit text is empty; with NumberType Double,
			// "42" is stored as the double 42.0.
			NumberColumn amount = new NumberColumn("Amount", "Amount");
			amount.NumberType = TypeCode.Double;
			NodeBase other = Grid(amount, new Record()).Nodes[0];
			Assert.Equal(string.Empty, amount.GetEditValue(other));
			amount.SetValue(other, "42");
			Assert.Equal(42.0, ((Record)other.Value).Amount);
		}

		[Fact]
		public void NumberColumnSummaries()
		{
			NumberColumn column = new NumberColumn("Count", "Count");
			Grid(column, new Record { Count = 1 }, new Record { Count = 2 }, new Record { Count = 3 });

			// Over counts 1, 2 and 3 the expected summaries are sum 6, average 6 / 3 = 2, max 3,
			// min 1 and count 3. Only the average is expected without a prefix.
			column.Summaries = SummaryKind.Sum;
			Assert.Equal("SUM=6", column.GetSummaryText());
			column.Summaries = SummaryKind.Average;
			Assert.Equal("2", column.GetSummaryText());
			column.Summaries = SummaryKind.Max;
			Assert.Equal("MAX=3", column.GetSummaryText());
			column.Summaries = SummaryKind.Min;
			Assert.Equal("MIN=1", column.GetSummaryText());
			column.Summaries = SummaryKind.Count;
			Assert.Equal("COUNT=3", column.GetSummaryText());
		}

		[Fact]
		public void DateTimeColumnShowsAndParsesByFormatString()
		{
			DateTimeColumn column = new DateTimeColumn("When", "When");
			// One format string both shows and parses the date, so the time of day is dropped from
			// the text, and "soon" is expected to throw ArithmeticException.
			column.FormatString = "yyyy-MM-dd";
			NodeBase node = Grid(column, new Record { When = new DateTime(2026, 12, 11, 8, 30, 0) }).Nodes[0];

			Assert.Equal("2026-12-11", column.GetTextValue(node));
			Assert.Equal("2026-12-11", column.GetEditValue(node));
			column.SetValue(node, "2027-01-02");
			Assert.Equal(new DateTime(2027, 1, 2), ((Record)node.Value).When);
			Assert.Throws<ArithmeticException>(() => column.SetValue(node, "soon"));
		}

		[Fact]
		public void PasswordColumnMasksTheCellButNotTheEditor()
		{
			PasswordColumn column = new PasswordColumn("Name", "Name");
			NodeBase node = Grid(column, new Record { Name = "secret" }).Nodes[0];

			// Six mask characters stand for the six letters, while the editor gets the real text.
			Assert.Equal("\u25CF\u25CF\u25CF\u25CF\u25CF\u25CF", column.GetTextValue(node));
			Assert.Equal("secret", column.GetEditValue(node));
		}

		[Fact]
		public void DynamicallyAutoDetectedEditorFollowsTheValueType()
		{
			EditorProbe column = new EditorProbe();
			// The values are an enum, a Color, a string, a flags enum and an int. The enum and the
			// Color get a drop-down and the string gets a text box. The Color's editor is a type
			// named ColorEditor, and the flags enum gets FlagsEnumEditor. SetValue converts text
			// to the type of the node's current value: "C" to Kind.C, "Blue" to Color.Blue, "12"
			// to int 12.
			FlyGrid grid = Grid(column, Kind.B, Color.Red, "text", Styles.Bold, 5);

			grid.Selected = grid.Nodes[0];
			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
			grid.Selected = grid.Nodes[1];
			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
			Assert.Equal("ColorEditor", column.Editor(grid.Nodes[1]).GetType().Name);
			grid.Selected = grid.Nodes[2];
			Assert.Equal(EditorStyle.TextBoxEdit, column.EditorStyle);
			Assert.IsType<FlagsEnumEditor>(column.Editor(grid.Nodes[3]));

			column.SetValue(grid.Nodes[0], "C");
			column.SetValue(grid.Nodes[1], "Blue");
			column.SetValue(grid.Nodes[4], "12");
			Assert.Equal(Kind.C, grid.Nodes[0].Value);
			Assert.Equal(Color.Blue, grid.Nodes[1].Value);
			Assert.Equal(12, grid.Nodes[4].Value);

			// Under de-DE the comma is the decimal separator, so 1.5 shows as "1,5" and "2,5"
			// parses to 2.5. The culture is restored in finally so that other tests keep theirs.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				grid.Nodes.Add(new NodeBase(1.5));
				Assert.Equal("1,5", column.GetEditValue(grid.Nodes[5]));
				column.SetValue(grid.Nodes[5], "2,5");
				Assert.Equal(2.5, grid.Nodes[5].Value);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void GetDataTypeEventDecidesTheType()
		{
			DynamicallyAutoDetectDataTypeColumn column = new DynamicallyAutoDetectDataTypeColumn();
			FlyGrid grid = Grid(column, "B");
			// The handler names Kind for the string "B", so the column treats the node as an enum:
			// it offers a drop-down and parses "C" to Kind.C.
			column.GetDataType += delegate(object sender, NodeBase node) { return typeof(Kind); };

			grid.Selected = grid.Nodes[0];
			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
			column.SetValue(grid.Nodes[0], "C");
			Assert.Equal(Kind.C, grid.Nodes[0].Value);
		}

		[Fact]
		public void StronglyTypedColumnUsesItsTypeWhateverTheValue()
		{
			// The declared int wins over the stored string "five", so "12" is stored as int 12.
			// The Color column gets a drop-down from its type alone, though its Amount is null.
			StronglyTypedColumn amount = new StronglyTypedColumn("Amount", "Amount", typeof(int));
			NodeBase node = Grid(amount, new Record { Amount = "five" }).Nodes[0];
			amount.SetValue(node, "12");
			Assert.Equal(12, ((Record)node.Value).Amount);

			StronglyTypedColumn colour = new StronglyTypedColumn("Amount", "Amount", typeof(Color));
			FlyGrid grid = Grid(colour, new Record());
			grid.Selected = grid.Nodes[0];
			Assert.Equal(EditorStyle.AllowCustomDropDown, colour.EditorStyle);
		}

		[Fact]
		public void PropertyEditColumnEditsTheEditObject()
		{
			Record record = new Record { Count = 3 };
			PropertyEditColumn column = new PropertyEditColumn("Value");
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(record);
			// The nodes hold property descriptors of Record. With EditObject set, the column reads
			// and writes those properties on record: Count 3 shows as "3", "8" is stored as 8 and
			// "Red" as Color.Red.
			FlyGrid grid = Grid(column, properties["Count"], properties["Colour"]);
			column.EditObject = record;

			Assert.Equal(3, column.GetValue(grid.Nodes[0]));
			Assert.Equal("3", column.GetTextValue(grid.Nodes[0]));
			column.SetValue(grid.Nodes[0], "8");
			column.SetValue(grid.Nodes[1], "Red");
			Assert.Equal(8, record.Count);
			Assert.Equal(Color.Red, record.Colour);
			grid.Selected = grid.Nodes[1];
			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
		}

		[Fact]
		public void PickedImageIsStoredAsItIs()
		{
			// A picked Image is stored as the same object, through both a field-mapped column and
			// a property-edit column. The using block disposes the bitmap at the end.
			using (Bitmap bitmap = new Bitmap(2, 2))
			{
				StronglyTypedColumn column = new StronglyTypedColumn("Picture", "Picture", typeof(Image));
				NodeBase node = Grid(column, new Record()).Nodes[0];
				column.SetValue(node, bitmap);
				Assert.Same(bitmap, ((Record)node.Value).Picture);

				Record record = new Record();
				PropertyEditColumn property = new PropertyEditColumn("Value");
				FlyGrid grid = Grid(property, TypeDescriptor.GetProperties(record)["Picture"]);
				property.EditObject = record;
				property.SetValue(grid.Nodes[0], bitmap);
				Assert.Same(bitmap, record.Picture);
			}
		}

		[Fact]
		public void DropDownListColumnIsReadOnlyOnlyAsAList()
		{
			DropDownListColumnBase column = new DropDownListColumnBase("Name", "Name");
			NodeBase node = Grid(column, new Record()).Nodes[0];
			// Setting TextBoxEdit still reads back AllowCustomDropDown. The editor is read-only
			// only once DropDownStyle is DropDownList.
			column.EditorStyle = EditorStyle.TextBoxEdit;

			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
			Assert.False(column.MakeEditorReadOnly(node));
			column.DropDownStyle = DropDownStyle.DropDownList;
			Assert.True(column.MakeEditorReadOnly(node));
		}

		[Fact]
		public void AutoDetectedEditorStyleFollowsTheSelectedNode()
		{
			DynamicallyAutoDetectDataTypeColumn column = new DynamicallyAutoDetectDataTypeColumn();
			// Outside a grid the style is None. Once in a grid it follows the selected node:
			// Kind.A gives a drop-down and the string gives a text box.
			Assert.Equal(EditorStyle.None, column.EditorStyle);

			FlyGrid grid = Grid(column, "text", Kind.A);
			grid.Selected = grid.Nodes[1];
			Assert.Equal(EditorStyle.AllowCustomDropDown, column.EditorStyle);
			grid.Selected = grid.Nodes[0];
			Assert.Equal(EditorStyle.TextBoxEdit, column.EditorStyle);
		}
	}
}
