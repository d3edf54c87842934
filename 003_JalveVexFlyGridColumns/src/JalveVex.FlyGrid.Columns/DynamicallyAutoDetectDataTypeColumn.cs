using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Data;

using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Design;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// Dynamically automatically detecting editor from the destination
	/// property data type
	/// </summary>
	/// <remarks>To implement editor like related to the specific member
	/// of the <see cref="PropertyDescriptor"/> type, use <see cref="GetValue"/>
	/// and cast member objects to <see cref="PropertyDescriptor"/>. This class
	/// is used in <see cref="PropertyEditColumn"/></remarks>
	public class DynamicallyAutoDetectDataTypeColumn : AutoDetectDataTypeColumnBase, ISupportsCustomDropDown
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the DynamicallyAutoDetectDataTypeColumn class.
		/// </summary>
		public DynamicallyAutoDetectDataTypeColumn()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DynamicallyAutoDetectDataTypeColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		public DynamicallyAutoDetectDataTypeColumn(string name) : base(name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DynamicallyAutoDetectDataTypeColumn class.
		/// </summary>
		/// <param name="name">The name of the column.</param>
		/// <param name="fieldName">Name of the data field/property.</param>
		public DynamicallyAutoDetectDataTypeColumn(string name, string fieldName) : base(name, fieldName)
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
			UITypeEditor editor = null;
			// Outside a FlyGrid no editor is offered.
			FlyGrid grid = GetService(typeof(FlyGrid)) as FlyGrid;
			if (grid != null)
			{
				Type type = OnGetDataType(node);
				if (type != null)
				{
					editor = TypeDescriptor.GetEditor(type, typeof(UITypeEditor)) as UITypeEditor;
					// Only an enum that has no registered editor and carries [Flags] gets a flags
					// editor, and a new one is created on each call. A plain enum keeps a null
					// editor and is edited from the value list in EditInDropDown.
					if (editor == null && type.IsEnum)
					{
						object[] attr = type.GetCustomAttributes(typeof(FlagsAttribute), false);
						if (attr != null && attr.Length > 0)  // flagged enum
							return new FlagsEnumEditor();
					}
					else if (type == typeof(Image))
					{
						// An Image type always gets this editor, replacing any editor
						// TypeDescriptor returned.
						editor = new ImageColumn.DesignImageEditor();
					}
				}
			}
			return editor;
		}

		/// <summary>
		/// Called to determine editor style for the data type
		/// </summary>
		/// <returns><see cref="EditorStyle"/> value</returns>
		public override EditorStyle OnGetEditorStyle(NodeBase node)
		{
			FlyGrid grid = GetService(typeof(FlyGrid)) as FlyGrid;
			if (grid != null)
			{
				UITypeEditor editor = OnGetUIEditor(node);
				ITypeDescriptorContext context = GetContext(node);
				Type type = OnGetDataType(node);
				if (editor != null)
				{
					// An edit style of None falls through to the type checks below.
					switch (editor.GetEditStyle(context))
					{
						case UITypeEditorEditStyle.DropDown:
							return EditorStyle.AllowCustomDropDown;
						case UITypeEditorEditStyle.Modal:
							return EditorStyle.AllowCustomModal;
					}
				}
				// Enums, and types whose converter lists standard values, get the dropdown even
				// without an editor. Everything else is edited as text.
				if (type != null)
				{
					if (type.IsEnum)
						return EditorStyle.AllowCustomDropDown;
					TypeConverter cnv = TypeDescriptor.GetConverter(type);
					if (cnv != null && cnv.GetStandardValuesSupported(context))
						return EditorStyle.AllowCustomDropDown;
				}
			}
			return EditorStyle.TextBoxEdit;
		}

		/// <summary>
		/// Called to make column read-only
		/// </summary>
		/// <returns>By default returns base processing. Drives alternate processing
		/// for exclusive TypeConvertor</returns>
		public override bool MakeEditorReadOnly(NodeBase node)
		{
			EditorStyle style = OnGetEditorStyle(node);
			if (style == EditorStyle.AllowCustomDropDown)
			{
				ITypeDescriptorContext context = GetContext(node);
				Type type = OnGetDataType(node);
				TypeConverter cnv = TypeDescriptor.GetConverter(type);
				// Exclusive standard values mean the value must come from the list, so the text
				// box is locked.
				if (cnv != null && cnv.GetStandardValuesExclusive(context))
				{
					return true;
				}
			}
			return base.MakeEditorReadOnly(node);
		}

		/// <summary>
		/// Called to get <see cref="Size"/> of image preview (<see cref="UITypeEditor.PaintValue"/>)
		/// </summary>
		/// <returns>Image preview size</returns>
		protected virtual Size GetImageSize(Rectangle cellRect)
		{
			// The preview is 20 pixels wide and 2 shorter than the cell, e.g. an 18-pixel row
			// gives 20 by 16.
			return new Size(20, cellRect.Height - 2);
		}

		/// <summary>
		/// Called to get <see cref="Rectangle"/> of image preview (<see cref="UITypeEditor.PaintValue"/>)
		/// </summary>
		/// <returns>Image preview rectangle</returns>
		protected virtual Rectangle GetImageRectangle(FlyGridViewPort grid, Rectangle cellRect)
		{
			Size size = GetImageSize(cellRect);
			// The preview is inset by one pixel and sits at the right edge under RightToLeft. For
			// a cell at X=100 that is 80 wide, it starts at 101, or at 180 - 21 = 159.
			return new Rectangle(grid.FlyGrid.RightToLeft!=RightToLeft.Yes? cellRect.X + 1:cellRect.Right - (size.Width+1), cellRect.Y + 1, size.Width, size.Height);
		}
		/// <summary>
		/// Called to get rid of image preview region
		/// </summary>
		public override Rectangle GetEditableCellRect(Point location, FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			Rectangle cellRect = base.GetEditableCellRect(location, context, grid, node);
			UITypeEditor editor = OnGetUIEditor(node);
			ITypeDescriptorContext ctx = GetContext(node);
			Rectangle imageRect = Rectangle.Empty;
			if (editor != null && editor.GetPaintValueSupported(ctx))
			{
				imageRect = GetImageRectangle(grid, cellRect);
				// Under RightToLeft the preview is on the right, so only the width shrinks.
				// Otherwise the left edge also moves past it, by 22 pixels for a 20-wide preview.
				if(grid.FlyGrid.RightToLeft!=RightToLeft.Yes)
					cellRect.X += imageRect.Width + 2;
				cellRect.Width -= imageRect.Width + 2;
			}
			return cellRect;
		}

		/// <summary>
		/// Called to get <see cref="ITypeDescriptorContext"/> object of the specific node, used,
		/// mostly, with <see cref="UITypeEditor"/> to get values to display
		/// </summary>
		/// <param name="node">Node</param>
		/// <returns><see cref="ITypeDescriptorContext"/> object</returns>
		protected virtual ITypeDescriptorContext GetContext(NodeBase node)
		{
			return new TypeDescriptorContextWrapper(this, node);
		}
		/// <summary>
		/// The context handed to type editors and converters. Built from a node, Instance is the
		/// column's value for that node. Built from a descriptor and its owner, Instance is the
		/// property value on that owner.
		/// </summary>
		internal class TypeDescriptorContextWrapper : ITypeDescriptorContext, IServiceProvider
		{
			Column col;
			NodeBase node;
			// for PropertyEditColumn - overloaded datadescriptor
			PropertyDescriptor pd;
			object component;
			internal TypeDescriptorContextWrapper(Column col, NodeBase node)
			{
				this.col = col;
				this.component = col;
				this.node = node;
			}
			internal TypeDescriptorContextWrapper(Column col, PropertyDescriptor pd, object component)
			{
				this.col = col;
				this.pd = pd;
				this.component = component;
			}

			#region ITypeDescriptorContext Members

			public void OnComponentChanged()
			{
			}

			public IContainer Container
			{
				get
				{
					return col == null ? null : col.Container;
				}
			}

			/// <summary>
			/// Always allows the change, and no change notification is raised.
			/// </summary>
			public bool OnComponentChanging()
			{
				return true;
			}

			public object Instance
			{
				get
				{
					if (node == null)
					{
						if (pd == null)
							return null;
						return pd.GetValue(component);
					}
					return col.GetValue(node);
				}
			}

			public PropertyDescriptor PropertyDescriptor
			{
				get
				{
					// In node mode, this is the property named FieldName on the node's data
					// object, or null if no such property exists. Otherwise it is the descriptor
					// given at construction.
					if (node != null && node.Value != null)
					{
						PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(node.Value);
						if (ps != null)
							return ps[col.FieldName];
					}
					return pd;
				}
			}

			#endregion

			#region IServiceProvider Members

			/// <summary>
			/// Only the column and the node are served; any other request gets null.
			/// </summary>
			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(Column))
					return col;
				if (serviceType == typeof(NodeBase))
					return node;
				return null;
			}

			#endregion
		}

		/// <summary>
		/// Renders superimposed text value
		/// </summary>
		/// <param name="dci">all invloved info</param>
		/// <param name="bkBrush">Cell background brush</param>
		/// <param name="foreColor">Text color</param>
		protected override void PaintTextInCell(CellDrawInfo dci, Brush bkBrush, Color foreColor)
		{
			UITypeEditor editor = OnGetUIEditor(dci.node);
			Rectangle imageRect = Rectangle.Empty;
			ITypeDescriptorContext ctx = GetContext(dci.node);
			if (editor != null && editor.GetPaintValueSupported(ctx))
			{
				imageRect = GetImageRectangle(dci.grid, dci.cellRect);
				object value = GetValue(dci.node);
				Rectangle textRect = dci.cellRect;
				if (dci.grid.FlyGrid.RightToLeft != RightToLeft.Yes)
				{
					textRect.X += imageRect.Width+1;
				}
				textRect.Width -= imageRect.Width+1;
				dci.cellRect = textRect;

				// Text is painted first into the narrowed rectangle, then the preview and its
				// frame on top. The frame colour follows selection so that it stays visible on the
				// highlight.
				base.PaintTextInCell(dci, bkBrush, foreColor);

				editor.PaintValue(value, dci.g, imageRect);
				dci.g.DrawRectangle(dci.cellSelected ? SystemPens.HighlightText : SystemPens.ControlText, imageRect);
			}
			else
				base.PaintTextInCell(dci, bkBrush, foreColor);
		}

		/// <summary>
		/// Implements <see cref="ISupportsCustomDropDown.EditInDropDown"/>
		/// Called to initiate dropdown editing in custom way when it's specific for the node
		/// </summary>
		/// <param name="provider">Provides services for dropdown editor</param>
		/// <param name="node">Node in which dropdown should paint itself</param>
		public void EditInDropDown(IServiceProvider provider, NodeBase node)
		{
			UITypeEditor editor = OnGetUIEditor(node);
			Type type = OnGetDataType(node);
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			ITypeDescriptorContext ctx = GetContext(node);
			if (editor != null || type.IsEnum || converter.GetStandardValuesSupported(ctx))
			{
				object value = GetValue(node);
				object newValue = value;
				if (editor == null)
				{
					IDropDownService ddService = provider.GetService(typeof(IDropDownService)) as IDropDownService;
					object[] values = null;
					if (type.IsEnum)
					{
						Array a = Enum.GetValues(type);
						values = new object[a.Length];
						// Copied into object[] so that the list holds, and returns, boxed enum
						// values.
						Array.Copy(a, values, values.Length);
					}
					else
					{
						ArrayList vals = new ArrayList(converter.GetStandardValues(ctx));
						values = vals.ToArray();
					}
					int resultIndex = ddService.DropDownValuesList(value, this, values);
					// -1 means nothing was chosen, so the old value stays.
					if (resultIndex != -1)
					{
						newValue = values[resultIndex];
					}
				}
				else
				{
					newValue = editor.EditValue(ctx, provider, value);
				}
				// This is a reference comparison. An editor that returns the same instance skips
				// the write, while a value picked from the list is a separate box and is always
				// written.
				if (newValue != value)
					SetValue(node, newValue);
			}
		}

		/// <summary>
		/// Calls overroded in this class SetValue to store data object if necessary
		/// </summary>
		/// <remarks>When the editor provides EditValue method in terms of value type it should return the object
		/// of that type, rather than string or formattable descendant</remarks>
		public override void SetValue(NodeBase node, object value)
		{
			Type type = OnGetDataType(node);
			if (type != null && !type.IsInstanceOfType(value))
			{
				// Strings name enum members through Enum.Parse. Other mismatched values go through
				// the type's converter in the current culture, and values already of the type pass
				// through.
				if (type.IsEnum && value is string)
				{
					value = Enum.Parse(type, value as string);
				}
				else
				{
					TypeConverter converter = TypeDescriptor.GetConverter(type);
					value = converter.ConvertFrom(GetContext(node), CultureInfo.CurrentCulture, value);
				}
			}
			base.SetValue(node, value);
		}

		/// <summary>
		/// Display value (or a value to edit)
		/// </summary>
		/// <remarks>This method should provide full formatting support
		/// according to the <see cref="Column.FormatString"/>. Base
		/// does this only for data type implementing <see cref="IFormattable"/>
		/// </remarks>
		public override string GetTextValue(NodeBase node)
		{
			Type type = OnGetDataType(node);
			if (type != null)
			{
				TypeConverter cnv = TypeDescriptor.GetConverter(type);
				if (cnv != null)
				{
					// GetConverter always yields a converter, so for a known type the converter's
					// text is shown and FormatString is not applied. The base path runs only when
					// the type is unknown.
					return cnv.ConvertToString(GetContext(node), GetValue(node));
				}
			}
			return base.GetTextValue(node);
		}

		/// <summary>
		/// Gets focus rectangle of the cell
		/// </summary>
		public override Rectangle GetFocusRect(FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			// The focus rectangle covers the whole editable cell, preview included.
			return base.GetEditableCellRect(context, grid, node);
		}

		/// <summary>
		/// Called to get rid of image preview region
		/// </summary>
		public override Rectangle GetEditableCellRect(FlyGridViewPort context, FlyGridViewPort grid, NodeBase node)
		{
			Rectangle cellRect = base.GetEditableCellRect(context, grid, node);
			UITypeEditor editor = OnGetUIEditor(node);
			ITypeDescriptorContext ctx = GetContext(node);
			if (editor != null && editor.GetPaintValueSupported(ctx))
			{
				Size imageSize = GetImageSize(cellRect);
				// This overload starts the text past the preview plus a 4-pixel gap, i.e. 24
				// pixels for a 20-wide preview.
				int shift = imageSize.Width + 4;
				cellRect.X += shift;
				cellRect.Width -= shift;
				return cellRect;
			}
			return base.GetEditableCellRect(context, grid, node);
		}
		#endregion
	}
}
