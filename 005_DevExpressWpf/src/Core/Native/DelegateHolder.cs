/*
 * Typed delegates for dependency-property change and coercion callbacks; the coercion delegate
 * returns the value to use.
 */
namespace DevExpress.Wpf.Core.Native {
	public delegate void DependencyPropertyChangedCallback<Owner, T>(Owner owner, DependencyPropertyChangedEventArgs<T> e);
	public delegate T CoercePropertyValueCallback<Owner, T>(Owner owner, T baseValue);
}
