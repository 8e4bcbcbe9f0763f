/*
 * Weak event manager that lets listeners receive IBindingList.ListChanged without the list holding
 * strong references to them. AddListener and RemoveListener go through one manager instance,
 * created lazily in CurrentManager. The WeakEventManager base calls StartListening when a source
 * gains its first listener and StopListening when it loses its last. OnCollectionChanged forwards
 * each event to the listeners through DeliverEvent.
 */
using System.ComponentModel;
using System.Windows;
using System;
namespace DevExpress.Wpf.Core.Native {
	public class ListChangedEventManager : WeakEventManager {
		public static void AddListener(IBindingList source, IWeakEventListener listener) {
			CurrentManager.ProtectedAddListener(source, listener);
		}
		public static void RemoveListener(IBindingList source, IWeakEventListener listener) {
			CurrentManager.ProtectedRemoveListener(source, listener);
		}
		static ListChangedEventManager CurrentManager {
			get {
				Type mType = typeof(ListChangedEventManager);
				ListChangedEventManager manager = (ListChangedEventManager)GetCurrentManager(mType);
				if(manager == null) {
					manager = new ListChangedEventManager();
					SetCurrentManager(mType, manager);
				}
				return manager;
			}
		}
		private ListChangedEventManager() { }
		void OnCollectionChanged(object sender, ListChangedEventArgs args) {
			DeliverEvent(sender, args);
		}
		protected override void StartListening(object source) {
			var list = (IBindingList)source;
			list.ListChanged += new ListChangedEventHandler(OnCollectionChanged);
		}
		protected override void StopListening(object source) {
			var list = (IBindingList)source;
			list.ListChanged -= new ListChangedEventHandler(OnCollectionChanged);
		}
	}
}
