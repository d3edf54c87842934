/*
 * Paints the grid's buttons and header cells. Both public methods only choose a 3D border from the
 * press state and the button style, then pass everything to one shared routine. That routine fills
 * the background, draws the border, the image at the left and the text, and puts a focus rectangle
 * on top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Grids;

namespace JalveVex.Windows.Forms.Drawing
{
	/// <summary>Whether a header button is up or pressed</summary>
	public enum ColumnState
	{
		Normal,
		Down
	}

	/// <summary>
	/// Draws the grid's buttons and header cells
	/// </summary>
	public sealed class DrawManager
	{
		/// <summary>
		/// Only static members, so no instance is ever made.
		/// </summary>
		private DrawManager()
		{
		}

		/// <summary>Draws a button, sunken when pressed</summary>
		public static void DrawButton(Graphics g, FlyGrid grid, string text, Image image,
			ContentAlignment textAlign, ContentAlignment imageAlign, Font font, Color backColor, Color foreColor,
			ButtonState style, ColumnState state, StringFormat format, Rectangle r, bool focused, Column column)
		{
			// A pressed button is sunken even in flat style; otherwise Flat gives a flat border
			// and every other style a raised one.
			Draw(g, text, image, textAlign, font, backColor, foreColor,
				state == ColumnState.Down ? Border3DStyle.Sunken : style == ButtonState.Flat ? Border3DStyle.Flat : Border3DStyle.Raised,
				format, r, focused);
		}

		/// <summary>Draws a button that looks like a column header</summary>
		public static void DrawButtonAsColHeader(Graphics g, FlyGrid grid, string text, Image image,
			ContentAlignment textAlign, ContentAlignment imageAlign, Font font, Color backColor, Color foreColor,
			ButtonState style, ColumnState state, StringFormat format, Rectangle r, bool focused, Column column)
		{
			// Same choice as DrawButton, with the thinner SunkenOuter and RaisedInner borders.
			Draw(g, text, image, textAlign, font, backColor, foreColor,
				state == ColumnState.Down ? Border3DStyle.SunkenOuter : style == ButtonState.Flat ? Border3DStyle.Flat : Border3DStyle.RaisedInner,
				format, r, focused);
		}

		private static void Draw(Graphics g, string text, Image image, ContentAlignment textAlign, Font font,
			Color backColor, Color foreColor, Border3DStyle border, StringFormat format, Rectangle r, bool focused)
		{
			using (Brush back = new SolidBrush(backColor))
				g.FillRectangle(back, r);
			ControlPaint.DrawBorder3D(g, r, border);
			// The image is drawn at its own size, 2 pixels in from the left edge and centered
			// vertically.
			if (image != null)
				g.DrawImage(image, r.X + 2, r.Y + (r.Height - image.Height) / 2);
			if (text != null)
			{
				// A copy is changed, so the caller's format keeps its own alignment.
				using (StringFormat f = new StringFormat(format))
				using (Brush fore = new SolidBrush(foreColor))
				{
					int align = (int)textAlign;
					// 0x222 masks the three Center values of ContentAlignment and 0x444 the three
					// Right ones; e.g. MiddleRight gives Far and MiddleLeft gives Near, while
					// vertical placement stays with the format.
					f.Alignment = (align & 0x222) != 0 ? StringAlignment.Center : (align & 0x444) != 0 ? StringAlignment.Far : StringAlignment.Near;
					g.DrawString(text, font, fore, r, f);
				}
			}
			// Drawn last and 2 pixels inside the edge, so the border does not cover it.
			if (focused)
				ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(r, -2, -2));
		}
	}
}
