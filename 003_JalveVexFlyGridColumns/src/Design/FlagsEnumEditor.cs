/*
 * Edits a flags enum in a property grid. It opens a drop-down check list with one item per nonzero
 * enum value, checked when all of that value's bits are set in the current value. When the
 * drop-down closes, it ORs the checked items back into a new value of the same enum type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JalveVex.Windows.Forms.Design
{
	/// <summary>
	/// Edits a [Flags] enum value in a drop-down check list of its values
	/// </summary>
	public class FlagsEnumEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>Returns the combination of the checked values</summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			// With no editor service or no value there is nothing to show, so the value comes back
			// unchanged.
			if (service == null || value == null)
				return value;
			Type type = value.GetType();
			long bits = Convert.ToInt64(value);
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.BorderStyle = BorderStyle.None;
			foreach (object flag in Enum.GetValues(type))
			{
				long flagBits = Convert.ToInt64(flag);
				// A zero value would always read as set, since any bits & 0 equal 0.
				if (flagBits != 0)
					list.Items.Add(flag, (bits & flagBits) == flagBits);
			}
			// Blocks until the drop-down closes; the result is rebuilt only from what is checked
			// then, e.g. checked 1 and 4 give 5.
			service.DropDownControl(list);
			bits = 0;
			foreach (object flag in list.CheckedItems)
				bits |= Convert.ToInt64(flag);
			return Enum.ToObject(type, bits);
		}
	}
}
