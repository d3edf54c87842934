using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using JalveVex.Windows.Forms.Design;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>Derive from this class the columns implementing definite format of date-time</summary>
	/// <remarks>Implements common interface for time column and date column</remarks>
	[DesignTimeVisible(false)]
	public class DateTimeColumnBase : NumberColumnBase
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumnBase"/> class.
		/// </summary>
		public DateTimeColumnBase()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumnBase"/> class.
		/// Sets column name
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public DateTimeColumnBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumnBase"/> class.
		/// Initializes object with the specified column name and binding data field name.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public DateTimeColumnBase(string name, string fieldName) : base(name, fieldName)
		{
		}
		#endregion
		#region Overrides
		internal override string ValueToString(IFormattable value)
		{
			// A null value yields this fixed text instead of throwing.
			if (value == null)
				return "Value can't be formatted.";
			return value.ToString(FormatString, DateTimeFormatInfo.CurrentInfo);
		}
		#endregion
	}
	/// <summary>Common column for storing date-time value and editing in dropdown calendar</summary>
	/// <remarks>Implements flexible formatting and editing logic. Use <see cref="FormatString"/>
	/// property to control both a column format and an editing format</remarks>
	public class DateTimeColumn : DateTimeColumnBase, ISupportsCustomDropDown
	{
		private IDropDownService dds;
		private NodeBase editedNode;
		private string formatString = "g";
		private DateTime maxValue = DateTime.MaxValue;
		private DateTime minValue = DateTime.MinValue;

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumn"/> class.
		/// </summary>
		public DateTimeColumn()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumn"/> class.
		/// Sets column name
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public DateTimeColumn(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeColumn"/> class.
		/// Initializes object with the specified column name and binding data field name.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public DateTimeColumn(string name, string fieldName) : base(name, fieldName)
		{
		}
		#endregion

		#region Public interface
		/// <summary>
		/// Meaningful for controlling both column and editor format
		/// simultaneously. Supports standard date and time formats
		/// </summary>
		/// <remarks>The default value is <c>g</c>. For detail see <a href="http://msdn.microsoft.com/en-us/library/se73z7b9.aspx">Standard Date and Time Format Strings</a>
		/// It is also acceptable to use <c>DateTimeFormatStringEditor</c> at design-time</remarks>
		[DefaultValue("g")]
		[Editor("JalveVex.Windows.Forms.Design.DateTimeFormatStringEditor, JalveVex.FlyGrid.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public override string FormatString
		{
			get { return formatString; }
			set 
			{ 
				if (formatString != value)
				{
					formatString = value;
					// Text width can change with the format, hence a remeasure as well as a
					// repaint. The format also drives parsing and the increment mapping.
					OnChanged(InvalidationMode.Invalidate | InvalidationMode.Remeasure, false);
				}
			}
		}
		/// <summary>
		/// Gets formatted data in editing format, defined by the <see cref="FormatString"/> property
		/// </summary>
		/// <param name="node">Node to get data object for</param>
		/// <returns>Data to be edited as string</returns>
		/// <remarks>This method doesn't reset x.00 seconds if format string doesn't contain 'ss'
		/// information. To change this behavior, derive a class from this one
		/// and override this method</remarks>
		public override string GetEditValue(NodeBase node)
		{
			// Edit text equals display text, so whatever the user hands back must still parse with
			// FormatString.
			return base.GetTextValue (node);
		}
		private object ConvertToDateTime(object value)
		{
			try
			{
				// Null, DBNull and the empty string all clear the cell. A whitespace-only string
				// is not caught here; it is trimmed and then fails ParseExact.
				if (value == null || value == DBNull.Value || value as string == string.Empty)
					return null;
				if (value is DateTime)
					return value;
				if (value is string && FormatString != string.Empty)
				{
					// Text must match FormatString exactly, read with the current culture since
					// the provider is null.
					return DateTime.ParseExact((value as string).Trim(), FormatString, null);
				}
				else
                    return value is DBNull? DateTime.Today:Convert.ToDateTime(value);
			}
			catch{}
			// Reached only when a conversion threw, and every such failure surfaces as an
			// ArithmeticException naming the value.
			throw new ArithmeticException(string.Format("Can't convert data: {0}", value));
		}
		/// <summary>
		/// Sets a data value from the column editor
		/// </summary>
		/// <param name="node">Node to set data object for</param>
		/// <param name="value">The value to set</param>
		public override void SetValue(NodeBase node, object value)
		{
			base.SetValue (node, ConvertToDateTime(value));
		}

		/// <summary>
		/// Notifies that the calendar control is created so the derived classes get chance
		/// to apply additional set up
		/// </summary>
		/// <param name="ctl">Calendar control</param>
		protected virtual void OnSetupDropDownControl(Control ctl)
		{
		}
		/// <summary>
		/// Implements <see cref="ISupportsCustomDropDown.EditInDropDown"/> method
		/// </summary>
		/// <param name="provider"><see cref="IDropDownService"/> object that hosts the dropdown window</param>
		/// <param name="node">Node to edit value for</param>
		public void EditInDropDown(IServiceProvider provider, NodeBase node)
		{
			// Kept in fields because the calendar's key and date handlers need the service and the
			// node after this method returns.
			dds = provider.GetService(typeof(IDropDownService)) as IDropDownService;
			if (dds != null)
			{
				editedNode = node;
				MonthCalendar calendar = new MonthCalendar();
				// Any failure reading the current value, or in the derived setup, is ignored so
				// that the calendar still opens on its default date.
				try
				{
					object val = GetValue(node);
					if (val != null)
					{
						calendar.SelectionStart = (DateTime)ConvertToDateTime(val);
						calendar.SelectionEnd = calendar.SelectionStart;
					}
					OnSetupDropDownControl(calendar);
				}
				catch{}
				// This is set after the setup hook, so single-date selection holds whatever a
				// derived class set.
				calendar.MaxSelectionCount = 1;
				calendar.KeyDown += new KeyEventHandler(CalendarKeyDown);
				calendar.DateSelected += new DateRangeEventHandler(CalendarDateSelected);
				dds.DropDownControl(calendar, this, EditorStyle == EditorStyle.AllowCustomSizableDropDown);
			}
		}

		private void CalendarKeyDown(object sender, KeyEventArgs e)
		{
			if (dds != null)
			{
				// Return commits the highlighted date. Escape only closes the dropdown, leaving
				// the stored value unchanged.
				if (e.KeyCode == Keys.Return)
				{
					MonthCalendar calendar = sender as MonthCalendar;
					SetValue(editedNode, calendar.SelectionStart);
					dds.UpdateDropDownEditor();
				}
				if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
				{
					dds.CloseDropDown();
				}
			}
		}

		private void CalendarDateSelected(object sender, DateRangeEventArgs e)
		{
			// MaxSelectionCount is 1, so the range start is the chosen date.
			SetValue(editedNode, e.Start);
			dds.UpdateDropDownEditor();
			dds.CloseDropDown();
		}

		/// <summary>
		/// Gets and sets the maximum date and time that can be selected in the control.
		/// </summary>
		/// <remarks>This property is used while processing Keyboard.IncrementValue
		/// and Keyboard.DecrementValue</remarks>
		public DateTime MaxValue
		{
			// MinValue and MaxValue are used only as wrap targets by IncrementValue and
			// DecrementValue. Nothing here checks SetValue or the calendar against them.
			get { return maxValue; }
			set { maxValue = value; }
		}
		/// <summary>
		/// Gets and sets the minimum date and time that can be selected in the control.
		/// </summary>
		/// <remarks>This property is used while processing Keyboard.IncrementValue
		/// and Keyboard.DecrementValue</remarks>
		public DateTime MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}

		/// <summary>
		/// Expands a standard one-letter format into the current culture's custom pattern, so the
		/// caret index can be looked up among pattern letters. Custom format strings are returned
		/// unchanged.
		/// </summary>
		private string EncodeFormatString()
		{
			string s = FormatString;
			if (s == "d")
				s = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
			else if (s == "D")
				s = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
			else if (s == "t")
				s = DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
			else if (s == "T")
				s = DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			else if (s == "f")
				s = DateTimeFormatInfo.CurrentInfo.LongDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
			else if (s == "F" || s == "U")
				s = DateTimeFormatInfo.CurrentInfo.FullDateTimePattern;
			else if (s == "g")
				s = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
			else if (s == "G")
				s = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			else if (s == "m" || s == "M")
				s = DateTimeFormatInfo.CurrentInfo.MonthDayPattern;
			else if (s == "r" || s == "R")
				s = DateTimeFormatInfo.CurrentInfo.RFC1123Pattern;
			else if (s == "s")
				s = DateTimeFormatInfo.CurrentInfo.SortableDateTimePattern;
			else if (s == "u")
				s = DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern;
			else if (s == "Y" || s == "y")
				s = DateTimeFormatInfo.CurrentInfo.YearMonthPattern;
			return s;
		}

		/// <summary>
		/// Finds the pattern character under the caret and steps that date part. Case matters: "m"
		/// is minutes and "M" months, and "t" (the AM/PM designator) moves by 12 hours. Characters
		/// that match no part, such as spaces, leave the value unchanged.
		/// </summary>
		private DateTime IncrementValue(DateTime value, Selection sel, int step)
		{
			// Decypher format string so we can know what to increment
			string fs = EncodeFormatString();
			// A caret at or past the end is clamped onto the last pattern character.
			int i = sel.Start; if (i >= fs.Length) i = fs.Length - 1;
			string s = fs.Substring(i, 1);
			// On a separator the character before it decides, so with "dd/MM/yyyy" and the caret
			// at index 2 the day is stepped.
			if (s == ":" || s == "/")
				s = fs.Substring(i - 1, 1);
			if (s == "y")
				value = value.AddYears(step);
			else if (s == "M")
				value = value.AddMonths(step);
			else if (s == "d")
				value = value.AddDays(step);
			else if (s == "h" || s == "H")
				value = value.AddHours(step);
			else if (s == "m")
				value = value.AddMinutes(step);
			else if (s == "s" || s == "f")
				value = value.AddSeconds(step);
			else if (s == "t")
				value = value.AddHours(step * 12);
			return value;
		}

		/// <summary>
		/// Implements <see cref="ISupportsEditorKeyboardHandler.IncrementValue"/>
		/// </summary>
		public override void IncrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
			// Increment point of edit selection and update values accordingly
			object value = GetValue(node);
			bool emptyOnEntry = value == null || value == DBNull.Value;
			DateTime val = emptyOnEntry? DateTime.MinValue: Convert.ToDateTime(value);
			IEditSelectionService selService = provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
			Selection sel = Selection.Empty;
			if (selService != null)
			{
				// An empty cell or one already at maxValue wraps to minValue, and the selection is
				// not read then. The wrap happens only when the value equals maxValue exactly.
				if (emptyOnEntry || val == maxValue)
				{
					val = minValue;	// Cycle from the start
				}
				else
				{
					sel = selService.GetSelection();
					val = IncrementValue(val, sel, 1);
				}
				// The new value goes through its text form, so SetValue parses it back with
				// FormatString. Parts the format omits are lost, e.g. with "g" the seconds drop
				// out.
				string str = ValueToString(val);
				SetValue(node, str);
				selService.Select(str, sel.Start, sel.Length);
			}
		}

		/// <summary>
		/// Implements <see cref="ISupportsEditorKeyboardHandler.DecrementValue"/>
		/// </summary>
		public override void DecrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
			// Decrement point of edit selection and update values accordingly
			object value = GetValue(node);
			bool emptyOnEntry = value == null || value == DBNull.Value;
			DateTime val = emptyOnEntry? DateTime.MinValue: Convert.ToDateTime(value);
			IEditSelectionService selService = provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
			Selection sel = Selection.Empty;
			if (selService != null)
			{
				// Mirror of the increment: an empty value, or one exactly at minValue, wraps to
				// maxValue.
				if (emptyOnEntry || val == minValue)
				{
					val = maxValue;	// Cycle from the end
				}
				else
				{
					sel = selService.GetSelection();
					val = IncrementValue(val, sel, -1);
				}
				string str = ValueToString(val);
				SetValue(node, str);
				selService.Select(str, sel.Start, sel.Length);
			}
		}
		#endregion
	}
}
