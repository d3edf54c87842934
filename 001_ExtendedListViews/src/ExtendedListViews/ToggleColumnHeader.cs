/*
 * Holds a column header's text, bounds, alignment and index, and raises WidthResized with that
 * index when a new Bounds has a different width from the old one. A move or a height change alone
 * raises nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRILOR.ExtendedListViews
{
	/// <summary>
	/// A column header of the extended list view; reports its width changes by its index
	/// </summary>
	public class ToggleColumnHeader
	{
		public event IndexEventHandler WidthResized;

		private string text = string.Empty;
		private Rectangle bounds;
		private HorizontalAlignment textAlign = HorizontalAlignment.Left;
		/// <summary>
		/// Stays -1 until the owner assigns an index, so events raised before then carry -1.
		/// </summary>
		private int index = -1;

		public ToggleColumnHeader()
		{
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				// Compared before storing, so handlers already see the new bounds; e.g. width 100
				// to 120 raises the event, a move from X 0 to 50 at width 100 does not.
				bool resized = bounds.Width != value.Width;
				bounds = value;
				if(resized && WidthResized!=null)
					WidthResized(this, new IndexEventArgs(index));
			}
		}

		public HorizontalAlignment TextAlign
		{
			get
			{
				return textAlign;
			}
			set
			{
				textAlign = value;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
	}
}
