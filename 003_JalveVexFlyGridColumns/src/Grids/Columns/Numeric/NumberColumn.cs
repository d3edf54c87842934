/*
 * Stores numbers as one chosen TypeCode, formats them with a format string and steps them up or
 * down while being edited. SetValue converts every incoming value to NumberType before storing it.
 * IncrementValue and DecrementValue read the value and pick a step from the caret position after
 * the decimal separator. They then wrap between MinValue and MaxValue, store the result through
 * SetValue and write the formatted text back into the editor with the old selection. Inc and Dec
 * do the typed arithmetic for each TypeCode.
 */
using System;
using System.Drawing.Design;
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
	public class NumberColumn : NumberColumnBase
	{

		public NumberColumn() : base()
		{
		}

		public NumberColumn(string name) : base(name)
		{
		}

		public NumberColumn(string name, string fieldName) : base(name, fieldName)
		{
		}


		#region Properties

		[
		Editor("JalveVex.Windows.Forms.Design.FormatStringEditor, JalveVex.FlyGrid.Design", typeof(UITypeEditor)), DefaultValue("G") 
		]
		override public string FormatString
		{
			get
			{
				return this.formatString;
			}
			set
			{
				if (formatString != value)
				{
					formatString = value;
					// Signals a change that includes width, because a different format can change
					// the length of the text.
					OnChanged(InvalidationMode.AND_Width, false);
				}

			}
		}

		private string formatString = "G";

		public override void SetValue(NodeBase node, object value)
		{
			// convert value to NumberType
			try
			{
				// Null and empty strings are stored as null, and values already of NumberType pass
				// through unchanged. Others are converted with the current culture, so "12"
				// becomes Int32 12 under the default NumberType. Any conversion failure, including
				// overflow such as 300 into Byte, is rethrown as ArithmeticException naming the
				// value.
				if (value == null || value as String == string.Empty) value = null;
				else
					if (numberType != Convert.GetTypeCode(value))
						value = Convert.ChangeType(value, numberType, NumberFormatInfo.CurrentInfo);
			}
			catch
			{ 
				throw new ArithmeticException(string.Format("Can't convert data: {0}", value));
			}

			base.SetValue(node, value);
		}


		private bool noFormatEditValue = true;

		[DefaultValue(true)]
		virtual public bool NoFormatEditValue
		{
			get
			{
				return this.noFormatEditValue;
			}
			set
			{
				this.noFormatEditValue = value;
			}
		}

		/// <summary>
		/// When NoFormatEditValue is set, IFormattable values are rendered with a null format in
		/// the current culture, so the editor gets the general numeric form rather than
		/// FormatString. Non-formattable values and the false case use the base text.
		/// </summary>
		public override string GetEditValue(NodeBase node)
		{
			if (this.noFormatEditValue)
			{
			IFormattable f = GetValue(node) as IFormattable;
			if (f==null)
				return base.GetTextValue(node);
			else 

				return f.ToString(null, NumberFormatInfo.CurrentInfo);


			}
			else
			return base.GetTextValue(node);
		}



		


		/// <summary>
		/// Kept as a boxed int and converted to NumberType only where it is compared; it is the
		/// wrap target and the start for decrementing an empty cell.
		/// </summary>
		object maxValue = 100;


		[DefaultValue(100)]
		public object MaxValue
		{
			get
			{
				return this.maxValue;
			}
			set
			{
				this.maxValue = value;
			}
		}

		
		/// <summary>
		/// Wrap target when decrementing past the top of the range, and the start value for
		/// incrementing an empty cell.
		/// </summary>
		object minValue= 0;

		[DefaultValue(0)]
		public object MinValue
		{
			get
			{

				return this.minValue;
			}
			set
			{
				this.minValue = value;
			}
		}


		/// <summary>
		/// Int32 by default. The setter rejects Empty, Boolean, Char, DBNull, Object and String,
		/// and signals a width change when the value actually changes.
		/// </summary>
		private TypeCode numberType = TypeCode.Int32;

		public TypeCode NumberType
		{
			get
			{
				return this.numberType;
			}
			set
			{
				if (numberType != value)
				{
					if (value == TypeCode.Boolean || value == TypeCode.Empty || value == TypeCode.Char || value == TypeCode.DBNull || value == TypeCode.Object || value == TypeCode.String)
						throw new ArgumentException("Empty, Boolean, Char, DBNull, Object, String CodeTypes not allowed");
					this.numberType = value;
					OnChanged(InvalidationMode.AND_Width, false);
				}
			}
		}

		#endregion Properties

	
		public override void IncrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
			object obj = GetValue(node);
			bool empty = obj == null || obj == DBNull.Value || obj as string == string.Empty;
			// An empty cell starts from MinValue; otherwise the current value is coerced to
			// NumberType.
			object value = empty ? MinValue : Convert.ChangeType(obj, numberType);

			IEditSelectionService ess = provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
			decimal inc = 1;
			
			// Without an IEditSelectionService nothing happens at all, and the value is left
			// unchanged.
			if (ess != null)
			{
				Selection s = ess.GetSelection();

				string separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
				int pos = s.Text.IndexOf(separator);
				// The step is 10 to the power of minus the number of digits between the separator
				// and the caret. For example, in "12.345" with "." at index 2, Start 4 gives n=1
				// and a step of 0.1, while Start 3 gives n=0 and a step of 1.
				if (pos != -1 && s.Start > pos)
				{
					int n = s.Start - pos - 1;
					inc = (decimal)(1 / Math.Pow(10, n));
				}			

				// An empty cell, or a value equal to MaxValue after conversion, rolls over to
				// minValue instead of being incremented.
				if (empty || value.Equals(Convert.ChangeType(maxValue, numberType)))
					value = minValue;
				else
				{
					object res = Inc(value, inc);
					IComparable i = res as IComparable;
					if (i != null)
					{
						// A result smaller than the step becomes 0. For example, Int32 -5
						// increments to -4, which is below 1, so 0 is stored.
						if (i.CompareTo(Convert.ChangeType(inc, numberType)) < 0)
						{
							value = 0;
						}
						else value = res;
					}
					else
					{
						value = res;
					}
				}




				// Goes through the converting SetValue, so the int 0 or minValue chosen above is
				// stored as NumberType.
				SetValue(node, value);


				string text=null;
				if (FormatString != string.Empty
					&& FormatString != null
					&& value  is IFormattable)
				{
					text = (value as IFormattable).ToString(FormatString, NumberFormatInfo.CurrentInfo);
				}
				else
				{
					text = value.ToString();
				}

				// The editor text is replaced while the same Start and Length are kept, so the
				// caret stays on the digit being stepped.
				ess.Select(text, s.Start, s.Length);
			}
		}




		public override void DecrementValue(object sender, NodeBase node, IServiceProvider provider)
		{
			object obj = GetValue(node);
			bool empty = obj == null || obj == DBNull.Value || obj as string == string.Empty;
			// An empty cell starts from MaxValue, mirroring IncrementValue.
			object value = empty ? MaxValue : Convert.ChangeType(obj, numberType);

			IEditSelectionService ess = provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
			decimal dec = 1;
			
			if (ess != null)
			{
				Selection s = ess.GetSelection();

				string separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
				int pos = s.Text.IndexOf(separator);
				if (pos != -1 && s.Start > pos)
				{
					int n = s.Start - pos - 1;
					dec = (decimal)(1 / Math.Pow(10, n));
				}			

				
				// An empty cell, or a value equal to MinValue, wraps to maxValue.
				if (empty || value.Equals(Convert.ChangeType(minValue, numberType)))
					value = maxValue;
				else
				{
					object res = Dec(value, dec);
					IComparable i = res as IComparable;
					if (i != null)
					{
						// A result smaller than the step becomes 0. For example, Int32 -3
						// decrements to -4, which is below 1, so 0 is stored.
						if (i.CompareTo(Convert.ChangeType(dec, numberType)) < 0)
						{
							value = 0;
						}
						else value = res;
					}
					else
					{
					value = res;
					}
				}



				SetValue(node, value);


				string text=null;
				if (FormatString != string.Empty
					&& FormatString != null
					&& value  is IFormattable)
				{
					text = (value as IFormattable).ToString(FormatString, NumberFormatInfo.CurrentInfo);
				}
				else
				{
					text = value.ToString();
				}

				ess.Select(text, s.Start, s.Length);
			}
		}

		/// <summary>
		/// Adds in decimal, or in double or float for those types, then casts back to NumberType. A
		/// decimal cast to an integer type truncates, so Int32 7 plus 0.1 stays 7, and an
		/// out-of-range result such as Byte 255 plus 1 throws OverflowException. A TypeCode not
		/// listed returns null.
		/// </summary>
		private object Inc(object value, decimal inc)
		{
			bool empty = value == null || value == DBNull.Value || value as string == string.Empty;
			if (empty) value = MinValue;

			switch (numberType)
			{
				case TypeCode.Byte: return (byte)(Convert.ToByte(value) + inc);
				case TypeCode.SByte: return (sbyte)(Convert.ToSByte(value) + inc);
				case TypeCode.Decimal: return (decimal)(Convert.ToDecimal(value) + inc);
				case TypeCode.Double: return (double)(Convert.ToDouble(value) + (double)inc);
				case TypeCode.Int16: return (Int16)(Convert.ToInt16(value) + inc);
				case TypeCode.UInt16: return (UInt16)(Convert.ToUInt16(value) + inc);
				case TypeCode.Int32: return (Int32)(Convert.ToInt32(value) + inc);
				case TypeCode.UInt32: return (UInt32)(Convert.ToUInt32(value) + inc);
				case TypeCode.Int64: return (Int64)(Convert.ToInt64(value) + inc);
				case TypeCode.UInt64: return (UInt64)(Convert.ToUInt64(value) + inc);
				case TypeCode.Single: return (float)(Convert.ToSingle(value) + (float)inc);
			}
			return null;
		}

		/// <summary>
		/// Subtracts in the same way as Inc; an empty value starts from MaxValue instead of
		/// MinValue.
		/// </summary>
		private object Dec(object value, decimal dec)
		{
			bool empty = value == null || value == DBNull.Value || value as string == string.Empty;
			if (empty) value = MaxValue;

			switch (numberType)
			{
				case TypeCode.Byte: return (byte)(Convert.ToByte(value) - dec);
				case TypeCode.SByte: return (sbyte)(Convert.ToSByte(value) - dec);
				case TypeCode.Decimal: return (decimal)(Convert.ToDecimal(value) - dec);
				case TypeCode.Double: return (double)(Convert.ToDouble(value) - (double)dec);
				case TypeCode.Int16: return (Int16)(Convert.ToInt16(value) - dec);
				case TypeCode.UInt16: return (UInt16)(Convert.ToUInt16(value) - dec);
				case TypeCode.Int32: return (Int32)(Convert.ToInt32(value) - dec);
				case TypeCode.UInt32: return (UInt32)(Convert.ToUInt32(value) - dec);
				case TypeCode.Int64: return (Int64)(Convert.ToInt64(value) - dec);
				case TypeCode.UInt64: return (UInt64)(Convert.ToUInt64(value) - dec);
				case TypeCode.Single: return (float)(Convert.ToSingle(value) - (float)dec);
			}
			return null;
		}
	}
}
