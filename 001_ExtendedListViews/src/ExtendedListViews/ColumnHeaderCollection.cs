/*
 * Keeps a list of ToggleColumnHeader objects, each storing its own position in Index, and relays
 * every header's WidthResized event through the collection's own WidthResized event. Adding,
 * setting and removing headers hooks or unhooks that handler on each header and raises
 * ColumnCountChanged so a listener can re-layout. After a removal, later headers are renumbered so
 * Index keeps matching list position.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
namespace GALRILOR.ExtendedListViews 
{
	public class ColumnHeaderCollection:CollectionBase
	{
		/// <summary>
		/// Raised with the resizing header as sender, so subscribers hear about any column's width
		/// change through this one event.
		/// </summary>
		internal event IndexEventHandler WidthResized;
		internal event EventHandler ColumnCountChanged;

		private void OnWidthResized(object sender, IndexEventArgs e)
		{
			if(WidthResized!=null)
				WidthResized(sender, e);			
		}

		private void OnColumnCountChanged()
		{
			if(ColumnCountChanged!=null)
				ColumnCountChanged(this, new EventArgs());
		}
		private Rectangle headersBounds;

		public Rectangle HeadersBounds
		{
			get
			{
				return headersBounds;
			}
			set
			{
				headersBounds = value;
			}
		}


		public virtual int Add(ToggleColumnHeader colhead)
		{
			colhead.WidthResized+=new IndexEventHandler(OnWidthResized);			
			colhead.Index=this.List.Add(colhead);
			OnColumnCountChanged();
			return colhead.Index;
		}

		public virtual ToggleColumnHeader Add(string str, int width, HorizontalAlignment textAlign)
		{
			ToggleColumnHeader colHead = new ToggleColumnHeader();
			colHead.Text=(str);
			// Bounds is read, changed and written back because Rectangle is a struct; a property
			// returns a copy, so its Width cannot be set in place.
			Rectangle rect = colHead.Bounds;
			rect.Width=width; 
			colHead.Bounds = rect;
			colHead.TextAlign = textAlign;
			colHead.WidthResized+=new IndexEventHandler(OnWidthResized);
			lock(this.List.SyncRoot)
			{			
				colHead.Index=this.List.Add(colHead);
			}
			OnColumnCountChanged();
			return colHead;
		} 

		public virtual void AddRange(ToggleColumnHeader[] items) 
		{
			lock(this.List.SyncRoot)
			{
				for(int i = 0; i < items.Length; i++) 
				{
					items[i].WidthResized+=new IndexEventHandler(OnWidthResized);
					items[i].Index=List.Add(items[i]);
				}
			}
			OnColumnCountChanged();
		}

		public ToggleColumnHeader this[int index]
		{
			get
			{
				// If List[index] throws, as for an index out of range, the caught exception leaves
				// this fresh header to be returned instead.
				ToggleColumnHeader colhead = new ToggleColumnHeader();
				try
				{
					colhead= List[index] as ToggleColumnHeader;
				}
				catch{}

				return colhead;
			}

			set
			{
				value.Index = index;
				List[index]= value;
				((ToggleColumnHeader)(List[index])).WidthResized+=new IndexEventHandler(OnWidthResized);
				OnColumnCountChanged();
			}
		}

		protected override void OnClear()
		{
			// Each header is unhooked here, before the list empties, because OnClearComplete no
			// longer has the items.
			foreach(ToggleColumnHeader colhead in this.List)
				colhead.WidthResized-=new IndexEventHandler(OnWidthResized);
			base.OnClear();
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			OnColumnCountChanged();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			OnColumnCountChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			((ToggleColumnHeader)value).WidthResized-=new IndexEventHandler(OnWidthResized);
			// Removing index 1 of four headers moves the old 2 and 3 down, so they get Index 1 and
			// 2.
			for(int i = index; i < this.List.Count; i++)
				((ToggleColumnHeader)this.List[i]).Index=i;
			OnColumnCountChanged();			
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete (index, oldValue, newValue);
			((ToggleColumnHeader)oldValue).WidthResized-=new IndexEventHandler(OnWidthResized);
			OnColumnCountChanged();
		}
	}
}
