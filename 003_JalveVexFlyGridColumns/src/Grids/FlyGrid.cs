using System;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Display;

namespace JalveVex.Windows.Forms.Grids
{
	/// <summary>
	/// A grid of columns over a tree of nodes
	/// </summary>
	public class FlyGrid : SplitViews
	{
		#region Fields
		private ColumnCollection columns;
		private NodeCollection nodes;
		private NodeBase selected;
		private FlyGridViewPort port;
		private int lineWidth = 1;
		private FlyGridOptions options = FlyGridOptions.GridLines;
		#endregion

		/// <summary>
		/// Initializes a new grid with no columns and no nodes
		/// </summary>
		public FlyGrid()
		{
			columns = new ColumnCollection(this);
			nodes = new NodeCollection(null, this);
			port = new FlyGridViewPort(this);
			port.Dock = DockStyle.Fill;
			Controls.Add(port);
		}

		#region Properties
		public ColumnCollection Columns
		{
			get { return columns; }
		}

		/// <summary>The top-level nodes</summary>
		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		/// <summary>The current node</summary>
		public NodeBase Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				OnContentChanged();
			}
		}

		/// <summary>The view port that shows the grid</summary>
		public FlyGridViewPort ActiveRootPort
		{
			get { return port; }
		}

		/// <summary>Width of the grid lines</summary>
		public int LineWidth
		{
			get { return lineWidth; }
			set
			{
				lineWidth = value;
				OnContentChanged();
			}
		}

		public FlyGridOptions Options
		{
			get { return options; }
			set
			{
				options = value;
				OnContentChanged();
			}
		}
		#endregion

		/// <summary>Lays out and redraws after a change of columns or nodes</summary>
		internal void OnContentChanged()
		{
			port.Invalidate();
		}
	}
}
