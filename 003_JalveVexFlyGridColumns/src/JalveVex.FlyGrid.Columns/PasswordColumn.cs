using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using JalveVex.Windows.Forms.Data;
namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// Simple column having <c>PassswordChar</c> property when <see cref="Column.EditorStyle"/> set to <see cref="EditorStyle.TextBoxEdit"/>
	/// </summary>
	public class PasswordColumn : Column
	{
		#region Fields
		private bool inGettingValueForEditor;
		/// <summary>
		/// This default matches the DefaultValue attribute, so the designer serializes only changed
		/// characters.
		/// </summary>
		private char passwordChar = '●';
		#endregion

		#region Initializtion
		/// <summary>
		/// Initializes a new instance of the PasswordColumn class.
		/// </summary>
		public PasswordColumn()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PasswordColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public PasswordColumn(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PasswordColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public PasswordColumn(string name, string fieldName) : base(name, fieldName)
		{
		}
		#endregion
		#region Public interface
		/// <summary>
		/// The PasswordChar property is meaningful only if <see cref="Column.EditorStyle"/> equals to
		/// <see cref="EditorStyle.TextBoxEdit"/>
		/// </summary>
		/// <remarks>Setting the <see cref="TextBox.UseSystemPasswordChar"/> to <c>true</c> overrides
		/// this property</remarks>
		[System.ComponentModel.DefaultValue('●')]
		[Localizable(true)]
		public char PasswordChar
		{
			get { return passwordChar; }
			set 
			{ 
				if (passwordChar != value)
				{
					passwordChar = value;
					OnChanged(InvalidationMode.Invalidate | InvalidationMode.Remeasure, false);
				}
			}
		}

		/// <summary>
		/// Gets data to edit, so it overrides the base
		/// to let <see cref="GetValue"/> know case when editor gets data
		/// and not try to encode data itself
		/// </summary>
		/// <param name="node">Node to get data object for</param>
		/// <returns>Data as a string ready to edit</returns>
		public override string GetEditValue(NodeBase node)
		{
			// GetValue reads this flag during the call, so the editor receives the stored text
			// rather than the mask. The finally block clears it even if reading throws.
			inGettingValueForEditor = true;
			try
			{
				return GetTextValue(node);
			}
			finally
			{
				inGettingValueForEditor = false;
			}
		}
		/// <summary>
		/// Retrieves the value of the cell
		/// </summary>
		/// <remarks>
		/// Unless the value is requested through <see cref="GetEditValue"/>, a string value
		/// is encoded as a string of password characters of the length of the string in the data storage.
		/// So, during editing, the editor gets the plain data from <see cref="GetEditValue"/>.
		/// </remarks>
		/// <param name="node">Node to get data object for</param>
		/// <returns>Encoded data unless editor requests data</returns>
		public override object GetValue(NodeBase node)
		{
			object value = base.GetValue(node);
			// Only non-empty strings are masked, with one mask character per stored character,
			// e.g. "abc" shows as "●●●". Values of other types pass through unmasked.
			if (!inGettingValueForEditor && value != null && value is string)
			{
				string txt = value as string;
				// A '\0' PasswordChar turns masking off, both here and in the editor.
				if (txt.Length > 0 && passwordChar != '\0')
				{
					value = new string(passwordChar, txt.Length);
				}
			}
			return value;
		}
		#endregion
		#region Event handlers
		/// <summary>
		/// Override it to provide additional setup for the default textbox  editor
		/// </summary>
		/// <remarks><para>Default implementation sets a password char to the value of
		/// <see cref="PasswordChar"/> property. You provide your own processing. 
		/// Don't forget to call upper processing if you don't cancel editing.</para></remarks>
		/// <param name="editor">Editor control</param>
		protected override void OnEditorSetup(TextBox editor)
		{
			base.OnEditorSetup (editor);
			// With '\0' the text box keeps whatever PasswordChar the base setup left.
			if (passwordChar != '\0')
			{
				editor.PasswordChar = passwordChar;
			}
		}
		#endregion
	}
}
