/*
 * Presents any IList as an IBindingList. List operations are forwarded to the wrapped list, and
 * the list's change notifications are turned into ListChanged events. The adapter listens through
 * weak event managers to the list's CollectionChanged, when the list raises it, and to
 * PropertyChanged on each item that raises it, so ReceiveWeakEvent is the single entry point for
 * both. Item subscriptions are added and removed as items enter and leave the list. AddNew creates
 * and appends an instance of the list's row type, and CancelNew or EndNew then settles that last
 * row. Sorting and searching throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using DevExpress.Data;
using DevExpress.Data.Helpers;
namespace DevExpress.Wpf.Core.Native {
	public class BindingListAdapter : IBindingList, ICancelAddNew, IWeakEventListener, IListWrapper {
		readonly IList source;
		bool isNewItemRowEditing;
		/// <summary>
		/// This is null when the source does not raise collection changes; then only item property
		/// changes produce ListChanged.
		/// </summary>
		INotifyCollectionChanged NotifyCollectionChanged { get { return source as INotifyCollectionChanged; } }
		public BindingListAdapter(IList source) {
			this.source = source;
			if(NotifyCollectionChanged != null) {
				CollectionChangedEventManager.AddListener(NotifyCollectionChanged, this);
			}
			SubscribeItemsPropertyChangedEvent(source);
		}
		Type IListWrapper.WrappedListType {
			get { return source.GetType(); }
		}
		#region IWeakEventListener Members
		/// <summary>
		/// Returning false for any other manager type reports that the event was not handled.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
			if(managerType == typeof(CollectionChangedEventManager)) {
				OnSourceCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
				return true;
			}
			if(managerType == typeof(PropertyChangedEventManager)) {
				OnObjectPropertyChanged(sender, (PropertyChangedEventArgs)e);
				return true;
			}
			return false;
		}
		#endregion
		#region IBindingList
		public bool SupportsSearching { get { return false; } }
		public int Find(PropertyDescriptor property, object key) {
			throw new NotSupportedException();
		}
		public bool AllowNew { get { return true; } }
		public object AddNew() {
			bool isSerializable;
			// The row type is derived from the wrapped list's runtime type. Activator needs a
			// public parameterless constructor on that type and throws without one.
			object newObject = Activator.CreateInstance(ListDataControllerHelper.GetRowType(((IListWrapper)this).WrappedListType, out isSerializable));
			Add(newObject);
			// Marks the last row as created here, so CancelNew removes it only in that case.
			isNewItemRowEditing = true;
			return newObject;
		}
		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { throw new NotSupportedException(); } }
		public void RemoveSort() { throw new NotSupportedException(); }
		public ListSortDirection SortDirection { get { throw new NotSupportedException(); } }
		public PropertyDescriptor SortProperty { get { throw new NotSupportedException(); } }
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction) {
			throw new NotSupportedException();
		}
		/// <summary>
		/// Index requests are accepted and ignored.
		/// </summary>
		public void AddIndex(PropertyDescriptor property) { }
		public void RemoveIndex(PropertyDescriptor property) { }
		public bool AllowRemove { get { return true; } }
		public bool AllowEdit { get { return true; } }
		public bool SupportsChangeNotification { get { return true; } }
		public event ListChangedEventHandler ListChanged;
		#endregion IBindingList
		#region IList
		public int Add(object value) {
			return source.Add(value);
		}
		public void Clear() {
			source.Clear();
		}
		public bool Contains(object value) {
			return source.Contains(value);
		}
		public int IndexOf(object value) {
			return source.IndexOf(value);
		}
		public void Insert(int index, object value) {
			source.Insert(index, value);
		}
		public bool IsFixedSize {
			get { return source.IsFixedSize; }
		}
		public bool IsReadOnly {
			get { return source.IsReadOnly; }
		}
		public void Remove(object value) {
			source.Remove(value);
		}
		public void RemoveAt(int index) {
			source.RemoveAt(index);
		}
		public object this[int index] {
			get { return source[index]; }
			set { source[index] = value; }
		}
		#endregion
		#region ICollection
		public void CopyTo(Array array, int index) {
			source.CopyTo(array, index);
		}
		public int Count {
			get { return source.Count; }
		}
		public bool IsSynchronized {
			get { return source.IsSynchronized; }
		}
		public object SyncRoot {
			get { return source.SyncRoot; }
		}
		#endregion
		#region IEnumerable
		public IEnumerator GetEnumerator() {
			return source.GetEnumerator();
		}
		#endregion
		void SubscribeItemsPropertyChangedEvent(IList list) {
			foreach(object item in list) {
				SubscribeItemPropertyChangedEvent(item);
			}
		}
		void SubscribeItemPropertyChangedEvent(object item) {
			INotifyPropertyChanged npc = item as INotifyPropertyChanged;
			if(npc != null) {
				// An empty property name subscribes to changes of every property on the item.
				PropertyChangedEventManager.AddListener(npc, this, string.Empty);
			}
		}
		void UnsubscribeItemsPropertyChangedEvent(IList list) {
			foreach(object item in list) {
				UnsubscribeItemPropertyChangedEvent(item);
			}
		}
		void UnsubscribeItemPropertyChangedEvent(object item) {
			INotifyPropertyChanged npc = item as INotifyPropertyChanged;
			if(npc != null) {
				PropertyChangedEventManager.RemoveListener(npc, this, string.Empty);
			}
		}
		void OnObjectPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// An item that is no longer in the list is unsubscribed instead of reported. For an
			// item still in the list, the descriptor is looked up by name, and an unknown name
			// gives a null descriptor.
			int index = IndexOf(sender);
			if(index >= 0) {
				NotifyChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, IndexOf(sender), TypeDescriptor.GetProperties(sender)[e.PropertyName]));
			} else {
				UnsubscribeItemPropertyChangedEvent(sender);
			}
		}
		void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			switch(e.Action) {
				case NotifyCollectionChangedAction.Add:
					// Example: two items added at index 3 give ItemAdded events for indexes 3 and
					// 4.
					for(int i = 0; i < e.NewItems.Count; i++) {
						NotifyChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, e.NewStartingIndex + i));
					}
					SubscribeItemsPropertyChangedEvent(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Move:
					// A single moved item becomes ItemMoved with the new and old indexes. A move
					// of several items is reported as Reset.
					if(e.NewItems.Count == 1) {
						NotifyChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, e.NewStartingIndex, e.OldStartingIndex));
						break;
					}
					NotifyChanged(new ListChangedEventArgs(ListChangedType.Reset, e.NewStartingIndex));
					break;
				case NotifyCollectionChangedAction.Remove:
					for(int i = 0; i < e.OldItems.Count; i++) {
						// Each removed item gives one ItemDeleted event that carries the starting
						// index of the removal.
						NotifyChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex, e.NewStartingIndex));						
					}
					UnsubscribeItemsPropertyChangedEvent(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					for(int i = 0; i < e.NewItems.Count; i++) {
						NotifyChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, e.NewStartingIndex + i));
					}
					// Old items are unsubscribed before new items are subscribed, so an item
					// replaced by itself stays subscribed once.
					UnsubscribeItemsPropertyChangedEvent(e.OldItems);
					SubscribeItemsPropertyChangedEvent(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Reset:
					NotifyChanged(new ListChangedEventArgs(ListChangedType.Reset, e.NewStartingIndex));
					// After a reset the removed items are unknown, so the current contents are
					// resubscribed. Unsubscribing first keeps items that stayed in the list from
					// being subscribed twice.
					UnsubscribeItemsPropertyChangedEvent(source);
					SubscribeItemsPropertyChangedEvent(source);
					break;
			}
		}
		void NotifyChanged(ListChangedEventArgs e) {
			if(ListChanged != null) {
				ListChanged(this, e);
			}
		}
		public void CancelNew(int itemIndex) {
			// Only the last row can be cancelled; any other index throws.
			if(itemIndex != source.Count - 1)
				throw new NotSupportedException();
			// If the last row was not created by AddNew, cancelling leaves it in place.
			if(isNewItemRowEditing) {
				RemoveAt(itemIndex);
				isNewItemRowEditing = false;
			}
		}
		public void EndNew(int itemIndex) {
			// As with CancelNew, only the last row is accepted.
			if(itemIndex != source.Count - 1)
				throw new NotSupportedException();
			isNewItemRowEditing = false;
		}
	}
}
