/*
 * Tests check that ColumnHeaderCollection numbers the headers it holds by position and raises
 * ColumnCountChanged when headers are added, replaced, removed or cleared. They also check that it
 * raises WidthResized with a header's index when a held header's width changes. Each test hooks
 * counters or index lists to these two events and asserts on what they collected. Headers taken
 * out of the collection are resized afterwards to show they no longer report.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALRILOR.ExtendedListViews;
using Xunit;

namespace Tests
{
	public class ExtendedListViewsTests
	{
		private static ToggleColumnHeader Header(string text)
		{
			ToggleColumnHeader header = new ToggleColumnHeader();
			header.Text = text;
			return header;
		}

		/// <summary>
		/// The width is changed by writing Bounds back with a new width, and the tests expect that
		/// to raise WidthResized.
		/// </summary>
		private static void Resize(ToggleColumnHeader header, int width)
		{
			Rectangle bounds = header.Bounds;
			bounds.Width = width;
			header.Bounds = bounds;
		}

		[Fact]
		public void NumbersHeadersAndForwardsTheirWidthChangesAndCountChanges()
		{
			ColumnHeaderCollection columns = new ColumnHeaderCollection();
			List<int> resized = new List<int>();
			int countChanges = 0;
			columns.WidthResized += delegate(object sender, IndexEventArgs e) { resized.Add(e.Index); };
			columns.ColumnCountChanged += delegate { countChanges++; };

			// Add returns the new header's index, 0 for the first. Count changes are only checked
			// to grow, since the number of events per call is left open.
			Assert.Equal(0, columns.Add(Header("Name")));
			Assert.True(countChanges > 0);
			int added = countChanges;
			ToggleColumnHeader size = columns.Add("Size", 80, HorizontalAlignment.Right);
			Assert.True(countChanges > added);
			added = countChanges;
			columns.AddRange(new ToggleColumnHeader[] { Header("Type"), Header("Date") });
			Assert.True(countChanges > added);

			Assert.Equal(1, size.Index);
			Assert.Equal(80, size.Bounds.Width);
			Assert.Equal(HorizontalAlignment.Right, size.TextAlign);
			Assert.Equal(3, columns[3].Index);
			Assert.Equal(4, columns.Count);

			// Resizing to the same width twice gives one entry, so only a real change is reported;
			// the list ends as {2, 1}.
			Resize(columns[2], 50);
			Resize(columns[2], 50);
			Resize(size, 90);
			Assert.Equal(new int[] { 2, 1 }, resized.ToArray());
		}

		[Fact]
		public void HeaderSetByIndexReportsThatIndex()
		{
			ColumnHeaderCollection columns = new ColumnHeaderCollection();
			columns.AddRange(new ToggleColumnHeader[] { Header("A"), Header("B"), Header("C") });
			List<int> resized = new List<int>();
			int countChanges = 0;
			columns.WidthResized += delegate(object sender, IndexEventArgs e) { resized.Add(e.Index); };
			columns.ColumnCountChanged += delegate { countChanges++; };

			ToggleColumnHeader replaced = columns[2];
			ToggleColumnHeader replacement = Header("D");
			// After replacement by index, the new header reports index 2 and the replaced one
			// reports nothing.
			columns[2] = replacement;
			Resize(replacement, 40);
			Resize(replaced, 40);

			Assert.Same(replacement, columns[2]);
			Assert.Equal(new int[] { 2 }, resized.ToArray());
			Assert.True(countChanges > 0);
		}

		[Fact]
		public void RemovingAndClearingReportCountChanges()
		{
			ColumnHeaderCollection columns = new ColumnHeaderCollection();
			ToggleColumnHeader a = Header("A"), b = Header("B"), c = Header("C");
			columns.AddRange(new ToggleColumnHeader[] { a, b, c });
			int countChanges = 0;
			List<int> resized = new List<int>();
			columns.ColumnCountChanged += delegate { countChanges++; };
			columns.WidthResized += delegate(object sender, IndexEventArgs e) { resized.Add(e.Index); };

			// After RemoveAt(0), c moves to index 1 and reports 1, while a reports nothing; Clear
			// then adds exactly one count change and b stops reporting.
			columns.RemoveAt(0);
			Assert.Equal(1, countChanges);
			Resize(a, 30);
			Resize(c, 30);
			Assert.Equal(new int[] { 1 }, resized.ToArray());
			columns.Clear();
			Assert.Equal(2, countChanges);
			Resize(b, 40);
			Assert.Equal(new int[] { 1 }, resized.ToArray());
		}

		[Fact]
		public void IndexOutOfRangeGivesBlankHeader()
		{
			ColumnHeaderCollection columns = new ColumnHeaderCollection();
			columns.Add(Header("A"));

			// An index past the end gives a blank header rather than throwing.
			ToggleColumnHeader blank = columns[5];

			Assert.NotNull(blank);
			Assert.Equal(string.Empty, blank.Text);
		}
	}
}
