using System;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>How the cells of a column are edited</summary>
	public enum EditorStyle
	{
		None,
		TextBoxEdit,
		AllowCustomDropDown,
		AllowCustomModal,
		AllowCustomSizableDropDown
	}

	/// <summary>What a change of a column asks the grid to redo</summary>
	[Flags]
	public enum InvalidationMode
	{
		Invalidate = 1,
		Remeasure = 2,
		Width = 4,
		AND_Width = Invalidate | Width,
		AND_PortsAndFlags = Invalidate | Remeasure | Width
	}

	/// <summary>The summary a column shows in the footer</summary>
	public enum SummaryKind
	{
		None,
		Sum,
		Min,
		Max,
		Count,
		Average
	}

	/// <summary>How a column's width is fitted</summary>
	public enum ColumnFitMode
	{
		None
	}

	/// <summary>Whether a drop-down column's value may also be typed</summary>
	public enum DropDownStyle
	{
		DropDown = 0,
		DropDownList
	}

	/// <summary>Options of the grid</summary>
	[Flags]
	public enum FlyGridOptions
	{
		None = 0,
		GridLines = 1
	}

	/// <summary>The part of the grid under a point</summary>
	public enum HitTest
	{
		None,
		Title,
		Cell
	}

	/// <summary>Gives the data type of a node's value</summary>
	public delegate Type GetDataTypeHandler(object sender, NodeBase node);
}
