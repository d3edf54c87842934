using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;

using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Design;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// Column editor which manipulates properties of an object always assigned
	/// to <see cref="EditObject"/> that is useful in grid scenario since it
	/// can have single <see cref="NodeBase.Value"/> which is <see cref="PropertyDescriptor"/>
	/// object and an <see cref="EditObject"/> which will be an argument to
	/// <see cref="PropertyDescriptor.GetValue"/> method
	/// </summary>
	public class PropertyEditColumn : DynamicallyAutoDetectDataTypeColumn
	{
		private object editObject;

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the PropertyEditColumn class.
		/// </summary>
		public PropertyEditColumn()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PropertyEditColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public PropertyEditColumn(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PropertyEditColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public PropertyEditColumn(string name, string fieldName) : base(name, fieldName)
		{
		}
		#endregion

		#region Implementation helpers
		/// <summary>
		/// Called to get UIEditor associated with the data type
		/// </summary>
		/// <remarks>Default implementation detects the type of data at <see cref="Column.Location"/>
		/// and ask <see cref="TypeDescriptor"/>.<see cref="UITypeEditor"/>.
		/// Derived classes may provide alternate implementation.
		/// </remarks>
		/// <returns><see cref="UITypeEditor"/> or null</returns>
		protected override UITypeEditor OnGetUIEditor(NodeBase node)
		{
			// Get data type from source
			FlyGrid grid = GetService(typeof(FlyGrid)) as FlyGrid;
			if (grid != null)
			{
				UITypeEditor editor = null;
				PropertyDescriptor descr = base.GetValue(node) as PropertyDescriptor;
				if (descr != null)
				{
					// The descriptor's own editor wins over the type-based lookup. Image gets the
					// design image editor here only when the descriptor supplied an editor;
					// otherwise the base lookup through PropertyType handles it.
					editor = descr.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
					if (editor == null)
					{
						if (descr.PropertyType.IsEnum)
						{
							object[] attr = descr.PropertyType.GetCustomAttributes(typeof(FlagsAttribute), false);
							if (attr != null && attr.Length > 0)  // flagged enum
								return new FlagsEnumEditor();
						}
					}
					else if (descr.PropertyType == typeof(Image))
					{
						editor = new ImageColumn.DesignImageEditor();
					}
					
					if (editor != null)
						return editor;
				}
			}
			// Also reached when there is no grid or the node holds no descriptor.
			return base.OnGetUIEditor(node);
		}
		#endregion

		#region Public interface
		/// <summary>
		/// Data storage object
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object EditObject
		{
			get { return editObject; }
			set 
			{ 
				// A new object reference triggers repaint and remeasure, because every row reads
				// its value from this object.
				if (editObject != value)
				{
					editObject = value;
					OnChanged(InvalidationMode.Invalidate | InvalidationMode.Remeasure, false);
				}
			}
		}
		#endregion

		#region Overrides of DynamicallyAutoDetectDataTypeColumn

		/// <summary>
		/// Sets value for the node within data source
		/// </summary>
		/// <remarks>Actually, this should set a data source value, for example, 
		/// for database based column, data source will be table</remarks>
		/// <param name="node"><see cref="NodeBase.Value"/> is a key indeed</param>
		/// <param name="value">Value to set, may be <see cref="DBNull.Value"/> typically</param>
		public override void SetValue(NodeBase node, object value)
		{
			PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
			if (pd != null)
			{
				// The descriptor's converter is preferred, falling back to the one for the
				// property type.
				TypeConverter cvt = pd.Converter == null ? TypeDescriptor.GetConverter(pd.PropertyType) : pd.Converter;
				if (value != null && !pd.PropertyType.IsInstanceOfType(value))
				{
					// Conversion uses the invariant culture, as GetTextValue does, so displayed
					// text parses back the same way. Null is written as it is.
					value = cvt.ConvertFrom(GetContext(node), System.Globalization.CultureInfo.InvariantCulture, value);
				}
				// The value is written onto EditObject, not into the node's data source.
				pd.SetValue(EditObject, value);
			}
			else
				base.SetValue (node, value);
		}
		/// <summary>
		/// Called to get <see cref="ITypeDescriptorContext"/> object of the specific node, used,
		/// mostly, with <see cref="UITypeEditor"/> to get values to display
		/// </summary>
		/// <remarks>Only returnes context object for the object of type
		/// <see cref="PropertyDescriptor"/> returned as its property type. Overrides
		/// base to let it know the parent (<see cref="EditObject"/>) object of the
		/// property</remarks>
		/// <param name="node">Node</param>
		/// <returns><see cref="ITypeDescriptorContext"/> object</returns>
		protected override ITypeDescriptorContext GetContext(NodeBase node)
		{
			PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
			if (pd != null)
				return new TypeDescriptorContextWrapper(this, pd, editObject);
			return base.GetContext (node);
		}

		/// <summary>
		/// Gets value of property at the specific node
		/// </summary>
		/// <param name="node">Node indeed to get value for</param>
		/// <returns>A value of property</returns>
		public override object GetValue(NodeBase node)
		{
			// The node's own value is a PropertyDescriptor, and base.GetValue reads it. This
			// override instead returns the property's value on EditObject, and the other overrides
			// rely on the same base call.
			PropertyDescriptor pd = base.GetValue (node) as PropertyDescriptor;
			if (pd == null)
				return base.GetValue (node);
			return pd.GetValue(editObject);
		}

		/// <summary>
		/// Retrieves type of binding data
		/// </summary>
		/// <returns>Type of binding data
		/// or null if value of binding data don't present at node</returns>
		public override Type OnGetDataType(NodeBase node)
		{
			PropertyDescriptor pd = base.GetValue (node) as PropertyDescriptor;
			if (pd == null)
				return base.OnGetDataType (node);
			return pd.PropertyType;
		}

		/// <summary>
		/// Gets string representation of property value
		/// </summary>
		/// <returns>Base processing if node's value is not a <see cref="PropertyDescriptor"/></returns>
		public override string GetTextValue(NodeBase node)
		{
			PropertyDescriptor pd = base.GetValue (node) as PropertyDescriptor;
			if (pd != null)
			{
				TypeConverter cvt = pd.Converter == null ? TypeDescriptor.GetConverter(pd.PropertyType) : pd.Converter;
				// A type whose converter cannot produce a string displays as empty.
				if (cvt.CanConvertTo(typeof (string)))
				{
					return cvt.ConvertToString(GetContext(node), System.Globalization.CultureInfo.InvariantCulture, pd.GetValue (EditObject));
				}
				else
					return string.Empty;
			}
			return base.GetTextValue(node);
		}
		#endregion
	}
}
