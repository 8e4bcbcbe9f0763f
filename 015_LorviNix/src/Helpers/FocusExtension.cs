/*
 * Defines an attached boolean IsFocused property that gives an element keyboard focus when the
 * property becomes true, so a binding can drive focus.
 */
using System.Windows;

namespace LorviNix.Helpers
{
    public static class FocusExtension
    {
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        // Using a DependencyProperty as the backing store for IsFocused.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused",
                typeof(bool),
                typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        /// <summary>
        /// Only a change to true calls Focus and setting false does nothing; since the callback
        /// runs only on a change, the value must go back to false before a later true can focus
        /// again.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uielement = (UIElement)d;
            if ((bool)e.NewValue)
            {
                uielement.Focus();
            }
        }
    }
}
