/*
 * A TextBox that rejects typed input not matching the regular expression held in the Mask
 * dependency property, by marking the preview text-input event handled before the base class
 * processes it.
 */
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Pelvirio.ApplicationFramework.Shared.Controls
{
    // example xaml uage
    // <Control:MaskedTextBox Name="Phone" HorizontalAlignment="Left" Mask="^[0-9()]*$" MaxLength="14" Height="24" Width="120">
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask",
                                                                                    typeof(string),
                                                                                    typeof(MaskedTextBox),
                                                                                    new System.Windows.PropertyMetadata(string.Empty));
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {

            // The pattern is tested against the newly entered text only, not the whole contents,
            // so with "^[0-9()]*$" typing "5" passes and "a" is dropped; the default empty Mask
            // matches any input.
            if (!(System.Text.RegularExpressions.Regex.IsMatch(e.Text, Mask)))
            {
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }
    }

}
