/*
 * Turns a binding source into an IList. Providers are loaded and unwrapped, list sources and lists
 * are returned directly, and collection views give their source list. Any other enumerable is
 * copied. Observable lists that lack IBindingList are wrapped in BindingListAdapter.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections.Specialized;

namespace DevExpress.Wpf.Core.Native {
	public static class DataBindingHelper {
		public static IList ExtractDataSource(object dataSource) {
			if(dataSource == null)
				return null;
			var dataSourceProvider = dataSource as DataSourceProvider;
			if(dataSourceProvider != null) {
				dataSource = ExtractDataSourceFromProvider(dataSourceProvider);
			}
			var listSource = dataSource as IListSource;
			if(listSource != null)
				return listSource.GetList();
			IList list = dataSource as IList;
			var collectionView = dataSource as ICollectionView;
			if(list == null && collectionView != null) {
				list = collectionView.SourceCollection as IList;
			}
			var changedList = list as INotifyCollectionChanged;
			var bindingList = list as IBindingList;
			// For example, an ObservableCollection<T> is wrapped here, while a List<T> or an
			// IBindingList passes through unchanged.
			if(list != null && changedList != null && bindingList == null) {
				list = new BindingListAdapter(list);
			}
			if(list != null)
				return list;
			// This branch handles non-list sequences, including a view whose source is not an
			// IList. The copy is a snapshot and does not follow later changes.
			var enumerable = dataSource as IEnumerable;
			if(enumerable != null) {
				var result = new ArrayList();
				foreach(var item in enumerable) {
					result.Add(item);
				}
				return result;
			}
			return null;
		}
		static object ExtractDataSourceFromProvider(DataSourceProvider provider) {
			if(provider == null)
				return null;
			provider.InitialLoad();
			return provider.Data;
		}
	}
}
