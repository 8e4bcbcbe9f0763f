/*
 * Exposes the dependency object being serialized, its full path, and a settable target for
 * serializer events.
 */
using System.Windows;
namespace DevExpress.Wpf.Core.Serialization {
	public interface IDXSerializable {
		DependencyObject Source { get; }
		string FullPath { get; }
		object EventTarget { get; set; }
	}
}
