using System;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// A column that edits its values in a drop-down of its own
	/// </summary>
	public interface ISupportsCustomDropDown
	{
		void EditInDropDown(IServiceProvider provider, NodeBase node);
	}

	/// <summary>
	/// Shows drop-down editors under the current cell
	/// </summary>
	public interface IDropDownService
	{
		/// <summary>Shows the control under the cell and returns when it is closed</summary>
		void DropDownControl(Control control, Column column, bool sizable);
		/// <summary>Puts the edited value into an open text editor</summary>
		void UpdateDropDownEditor();
		void CloseDropDown();
		/// <summary>Lets the user pick one of the values; returns its index or -1</summary>
		int DropDownValuesList(object value, Column column, object[] values);
	}

	/// <summary>
	/// The text and selection of the open text editor
	/// </summary>
	public interface IEditSelectionService
	{
		Selection GetSelection();
		void Select(string text, int start, int length);
	}

	/// <summary>
	/// A text editor's text with its selection
	/// </summary>
	public struct Selection
	{
		public static readonly Selection Empty = new Selection(string.Empty, 0, 0);

		private string text;
		private int start;
		private int length;

		public Selection(string text, int start, int length)
		{
			this.text = text;
			this.start = start;
			this.length = length;
		}

		public string Text { get { return text; } }
		public int Start { get { return start; } }
		public int Length { get { return length; } }
	}
}
