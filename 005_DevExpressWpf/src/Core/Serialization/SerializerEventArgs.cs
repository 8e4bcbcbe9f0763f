/*
 * Delegate types for layout serialization events. They cover allowing a property, the steps before
 * loading and upgrading a layout, customizing the list of serializable properties, the start and
 * end of deserializing, and resetting properties. Others cover creating, finding, routing and
 * filtering collection items and reading property info. Each follows the sender plus event-args
 * pattern, with one argument type per event.
 */
namespace DevExpress.Wpf.Core.Serialization {
	public delegate void AllowPropertyEventHandler(object sender, AllowPropertyEventArgs e);
	public delegate void BeforeLoadLayoutEventHandler(object sender, BeforeLoadLayoutEventArgs e);
	public delegate void CustomGetSerializablePropertiesEventHandler(object sender, CustomGetSerializablePropertiesEventArgs e);
	public delegate void EndDeserializingEventHandler(object sender, EndDeserializingEventArgs e);
	public delegate void LayoutUpgradeEventHandler(object sender, LayoutUpgradeEventArgs e);
	public delegate void ResetPropertyEventHandler(object sender, ResetPropertyEventArgs e);
	public delegate void StartDeserializingEventHandler(object sender, StartDeserializingEventArgs e);
	public delegate void XtraCreateCollectionItemEventHandler(object sender, XtraCreateCollectionItemEventArgs e);
	public delegate void XtraFindCollectionItemEventHandler(object sender, XtraFindCollectionItemEventArgs e);
	public delegate void XtraItemRoutedEventHandler(object sender, XtraItemRoutedEventArgs e);
	public delegate void XtraPropertyInfoEventHandler(object sender, XtraPropertyInfoEventArgs e);
	public delegate void XtraShouldSerializeCollectionItemEventHandler(object sender, XtraShouldSerailizeCollectionItemEventArgs e);
}
