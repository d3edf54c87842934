using System;
using System.Drawing.Design;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// A column of images
	/// </summary>
	public class ImageColumn : Column
	{
		/// <summary>
		/// Edits an image (the framework's <see cref="ImageEditor"/> does the work)
		/// </summary>
		public class DesignImageEditor : ImageEditor
		{
		}
	}
}
