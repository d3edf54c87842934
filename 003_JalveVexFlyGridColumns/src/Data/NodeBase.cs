using System;
using System.Collections.ObjectModel;
using JalveVex.Windows.Forms.Grids;

namespace JalveVex.Windows.Forms.Data
{
	/// <summary>
	/// Marks a node that only separates others; no outline lines are drawn through it
	/// </summary>
	public interface ISeparatorNode
	{
	}

	/// <summary>
	/// A row of the grid: its data object and its child rows
	/// </summary>
	public class NodeBase
	{
		#region Fields
		private object value;
		private bool expanded;
		private NodeCollection nodes;
		internal NodeCollection owner;
		#endregion

		/// <summary>
		/// Initializes a new node holding the data object
		/// </summary>
		public NodeBase(object value)
		{
			this.value = value;
		}

		#region Properties
		/// <summary>The data object of the row</summary>
		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>The child nodes</summary>
		public NodeCollection Nodes
		{
			get
			{
				if (nodes == null)
					nodes = new NodeCollection(this, null);
				return nodes;
			}
		}

		/// <summary>The node that holds this one, null for a top-level node</summary>
		public NodeBase Parent
		{
			get { return owner == null ? null : owner.Owner; }
		}

		/// <summary>Number of ancestors</summary>
		public int Depth
		{
			get { return Parent == null ? 0 : Parent.Depth + 1; }
		}

		public bool HasChildren
		{
			get { return nodes != null && nodes.Count > 0; }
		}

		/// <summary>Whether the child nodes are shown</summary>
		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if (expanded != value)
				{
					expanded = value;
					Changed();
				}
			}
		}
		#endregion

		#region Navigation
		/// <summary>
		/// The last visible row of this node's subtree: the node itself when it is collapsed or childless
		/// </summary>
		public NodeBase GetLast()
		{
			return expanded && HasChildren ? nodes[nodes.Count - 1].GetLast() : this;
		}

		/// <summary>The next node of the same parent, or null</summary>
		public NodeBase GetNextSibling()
		{
			if (owner == null)
				return null;
			int index = owner.IndexOf(this) + 1;
			return index < owner.Count ? owner[index] : null;
		}
		#endregion

		/// <summary>Lets the grid that holds the node lay out and redraw</summary>
		internal void Changed()
		{
			NodeBase root = this;
			while (root.Parent != null)
				root = root.Parent;
			if (root.owner != null && root.owner.Grid != null)
				root.owner.Grid.OnContentChanged();
		}
	}

	/// <summary>
	/// The child nodes of a node, or the top-level nodes of a grid
	/// </summary>
	public class NodeCollection : Collection<NodeBase>
	{
		private NodeBase owner;
		private FlyGrid grid;

		internal NodeCollection(NodeBase owner, FlyGrid grid)
		{
			this.owner = owner;
			this.grid = grid;
		}

		internal NodeBase Owner
		{
			get { return owner; }
		}

		internal FlyGrid Grid
		{
			get { return grid; }
		}

		protected override void InsertItem(int index, NodeBase item)
		{
			item.owner = this;
			base.InsertItem(index, item);
			Changed();
		}

		protected override void SetItem(int index, NodeBase item)
		{
			this[index].owner = null;
			item.owner = this;
			base.SetItem(index, item);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			this[index].owner = null;
			base.RemoveItem(index);
			Changed();
		}

		protected override void ClearItems()
		{
			foreach (NodeBase item in this)
				item.owner = null;
			base.ClearItems();
			Changed();
		}

		private void Changed()
		{
			if (owner != null)
				owner.Changed();
			else if (grid != null)
				grid.OnContentChanged();
		}
	}
}
