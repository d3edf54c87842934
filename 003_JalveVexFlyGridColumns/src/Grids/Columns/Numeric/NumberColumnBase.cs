/*
 * Base for numeric columns that turns IFormattable values into text with FormatString and the
 * current culture, for both cell text and summaries. Here FormatString is always empty and ignores
 * assignment, so derived classes override it to supply a real format. Edit text comes from the
 * base text value of the node.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Grids;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Display;
using JalveVex.Windows.Forms.Drawing;
using System.Globalization;

namespace JalveVex.Windows.Forms.Grids
{
  	[DesignTimeVisible(false)  ]
	public class NumberColumnBase : Column
	{

		public NumberColumnBase() : base()
		{
		}

		public NumberColumnBase(string name) : base(name)
		{
		}

		public NumberColumnBase(string name, string fieldName) : base(name, fieldName)
		{
		}


		#region Properties


		[Localizable(true)]
		public virtual string FormatString
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		#endregion Properties

		public override string GetEditValue(NodeBase node)
		{
			return base.GetTextValue(node);
		}

		internal virtual string ValueToString(IFormattable value)
		{
			// Reached from FormatSummary when the summary value is not IFormattable.
			if (value == null) return "Value can't be formatted.";

			return value.ToString(FormatString, NumberFormatInfo.CurrentInfo); 
		}

		public override string GetTextValue(object value)
		{
			IFormattable f = value as IFormattable;
			// Non-formattable values fall back to ToString, and null gives an empty string.
			if (f == null)
				return value == null ? string.Empty : value.ToString();
			else
				return ValueToString(f);
		}

		protected override string FormatSummary(SummaryKind kind, object summaryValue)
		{
			// Every kind except Average gets a prefix of its upper-cased name, so a kind named Max
			// gives "MAX=" followed by the value. A null summary shows "?".
			string	s =  kind != SummaryKind.Average? kind.ToString().ToUpper() + "=" : string.Empty;
			s +=  summaryValue == null? "?" : ValueToString(summaryValue as IFormattable);

			return s;
		}

	}
}
