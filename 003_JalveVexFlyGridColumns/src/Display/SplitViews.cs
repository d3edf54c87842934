using System;
using System.Windows.Forms;

namespace JalveVex.Windows.Forms.Display
{
	/// <summary>
	/// The control that holds the grid's view ports
	/// </summary>
	public class SplitViews : Control
	{
		/// <summary>The style the grid's buttons and headers are drawn in</summary>
		public virtual ButtonState GetButtonStyle()
		{
			return ButtonState.Normal;
		}
	}
}
