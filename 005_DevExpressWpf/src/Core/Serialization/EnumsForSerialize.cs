/*
 * Options for how layout serialization resets properties, which nested objects it walks, and which
 * layout parts it stores.
 */
using System.Windows;
namespace DevExpress.Wpf.Core.Serialization {
	public enum ResetPropertyMode { Auto, SetDefaultValue, ClearValue, ClearCollection, None }
	public enum AcceptNestedObjects { Default, VisualTreeOnly, AllTree, Nothing }
	public enum StoreLayoutMode { All, UI, None }
}
