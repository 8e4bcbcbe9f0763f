/*
 * Code-behind for a checkbox drop-down whose ItemsSource is an ObservableNodeList of options. Each
 * checkbox click runs SetText, which undoes conflicting selections, warns the user and rebuilds
 * the Text shown in the closed box. The conflicts are a "Word Doc" option combined with anything
 * else, and "Save Files" combined with "Outlook Email", "Word" or "Email".
 */
using LorviNix.Models;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorviNix.Controls
{
	public partial class ComboWithCheckboxes : UserControl
	{
		public ComboWithCheckboxes()
		{
			InitializeComponent();
		}

        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource",
                typeof(object),
                typeof(ComboWithCheckboxes),
                new UIPropertyMetadata(null));
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            // SetText here runs only when code assigns through this wrapper; WPF bindings and XAML
            // set the value with SetValue directly and skip it.
            set
            {
                SetValue(ItemsSourceProperty, value);
                SetText("");
            }
        }

        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text",
                        typeof(string),
                        typeof(ComboWithCheckboxes),
                        new UIPropertyMetadata(string.Empty));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty DefaultTextProperty =
        DependencyProperty.Register("DefaultText",
                typeof(string),
                typeof(ComboWithCheckboxes),
                new UIPropertyMetadata(string.Empty));
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetText((sender as CheckBox).Content.ToString());
        }

        public void SetText(string optionAdded = "")
        {
            // The cast throws if ItemsSource holds any non-null object other than an
            // ObservableNodeList. With null, nothing changes, Text included.
            ObservableNodeList selectedOptions = (ObservableNodeList)ItemsSource;
            if (selectedOptions != null)
            {
                // A lazy query: every later Where, Any or Count re-reads IsSelected, so options
                // unchecked by earlier blocks are no longer counted.
                var selectedOptionsChecked = selectedOptions.Where(so => so.IsSelected == true);
                if (selectedOptionsChecked.Where(cb => cb.ShortTitle == "Word Doc").Any() && selectedOptionsChecked.Count() > 1)
                {
                    MessageBox.Show("You cannot select Create Word Document with any other sending option", "Selection Conflict", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Word Doc is unchecked whichever box was clicked, and in that case the
                    // else-if skips the Save Files rules.
                    selectedOptions.First(cb => cb.ShortTitle == "Word Doc").IsSelected = false;
                }
                else if (selectedOptionsChecked.Where(cb => cb.ShortTitle == "Save Files").Any())
                {
                    /* Expressly prevent combination of Save Files and Outlook Email, Word, or Email Options */
                    var errorOptions = new System.Collections.Generic.List<string>();

                    // Example: with Save Files, Outlook Email and Word checked and "Save Files"
                    // just clicked, neither test below finds "Outlook" or "Word" in the click
                    // text. Save Files is therefore unchecked in both blocks, and the message
                    // lists "Outlook Email,Word Options".
                    if (selectedOptionsChecked.Where(cb => cb.ShortTitle == "Outlook Email").Any())
                    {
                        errorOptions.Add("Outlook Email");

                        // The option named in the click text loses; otherwise Save Files does.
                        // Matching is by substring, so a click text of "Outlook Email" also passes
                        // the "Email" test below.
                        if (optionAdded.Contains("Outlook"))
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Outlook Email").IsSelected = false;
                        }
                        else
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Save Files").IsSelected = false;
                        }

                    }

                    // An exact match on "Word", so a checked "Word Doc" is not caught here.
                    if (selectedOptionsChecked.Where(cb => cb.ShortTitle == "Word").Any())
                    {
                        errorOptions.Add("Word Options");

                        if (optionAdded.Contains("Word"))
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Word").IsSelected = false;
                        }
                        else
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Save Files").IsSelected = false;
                        }
                    }

                    if (selectedOptionsChecked.Where(cb => cb.ShortTitle == "Email").Any())
                    {
                        errorOptions.Add("Email Body");

                        if (optionAdded.Contains("Email"))
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Email").IsSelected = false;
                        }
                        else
                        {
                            selectedOptions.First(cb => cb.ShortTitle == "Save Files").IsSelected = false;
                        }
                    }


                    if (errorOptions.Any())
                    {
                        string theseOptions = string.Join(",", errorOptions);
                        MessageBox.Show($"Save Files canonot be combined with {theseOptions}", "Selection Conflict", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }

                // ItemsSource is non-null here, so Text comes from its ToString and falls back to
                // DefaultText only when that is empty.
                Text = ItemsSource != null ? ItemsSource.ToString() : DefaultText;

                if (string.IsNullOrEmpty(Text))
                {
                    Text = DefaultText;
                }
            }
        }
    }
}
