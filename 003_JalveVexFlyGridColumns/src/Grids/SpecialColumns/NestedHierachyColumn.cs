/*
 * Reduces a hierarchy column to a narrow strip of expand and collapse buttons. It starts two
 * button sizes wide and shows no text, images, check boxes or, by default, lines. Most data and
 * designer properties are pinned by getter-only overrides and hidden from the designer. As a
 * result, the column cannot be filtered, moved, edited, summarized or bound to a field. GetValue
 * and Caption always yield empty strings, and DoNotMapColumn returns true.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Drawing;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Display;


namespace JalveVex.Windows.Forms.Grids
{
	public class NestedHierachyColumn : HierachyColumn
	{


		public NestedHierachyColumn()
		{
			// With ButtonSize 16 the width starts at 32; CalcFitToTextMode returns the current
			// Width, so fitting never changes it.
			Width = ButtonSize * 2;
			ShowLines = false;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool AllowFiltering
		{
			get
			{
				return false;
			}
		}

		protected override int CalcFitToTextMode()
		{
			return Width;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public EditorStyle EditorStyle 
		{
			get
			{
				return EditorStyle.None;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public ColumnFitMode FitMode
		{
			get
			{
				return ColumnFitMode.None;
			}
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool ReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Every node yields an empty string, so the column never exposes data.
		/// </summary>
		public override object GetValue(NodeBase node)
		{
			return string.Empty;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool AllowMove
		{
			get
			{
				return false; 
			}
		}

		/// <summary>
		/// Overridden only to declare DefaultValue(false), matching the constructor, so the
		/// designer does not write the default.
		/// </summary>
		[DefaultValue(false)]
		override public bool ShowLines
		{
			get
			{
				return base.ShowLines;
			}
			set
			{
				base.ShowLines = value;
			}
		}



		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public  bool ShowCheckBoxes
		{
			get
			{
				return false;
			}
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool ShowImages
		{
			get
			{
				return false;
			}
		}


		protected override bool ShouldPaintText()
		{
			return false;
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public string FieldName
		{
			get
			{
				return string.Empty;
			}
		}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public string Caption
		{
			get
			{
				return string.Empty;
			}
			// Assignments still reach the base, but the getter always reports an empty caption.
			set
			{
				 base.Caption = value;
			}
		}




		override protected bool DoNotMapColumn
		{
			get
			{
				return true;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public SummaryKind Summaries
		{
			get
			{
				return SummaryKind.None;
			}
		}
    }
}
