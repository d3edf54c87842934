using System;

namespace GALRILOR.ExtendedListViews
{
	/// <summary>
	/// Handles an event that names a column by its index
	/// </summary>
	public delegate void IndexEventHandler(object sender, IndexEventArgs e);

	/// <summary>
	/// Carries the index of the column that raised the event
	/// </summary>
	public class IndexEventArgs : EventArgs
	{
		private int index;

		public IndexEventArgs(int index)
		{
			this.index = index;
		}

		public int Index
		{
			get
			{
				return index;
			}
		}
	}
}
