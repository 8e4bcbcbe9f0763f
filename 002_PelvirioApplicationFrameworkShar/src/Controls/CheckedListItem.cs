/*
 * Pairs a value of type T with a checked flag so a list of them can drive check boxes through data
 * binding. Each setter raises PropertyChanged with its own property name, even when the new value
 * equals the old one.
 */
using System.ComponentModel;

namespace Pelvirio.ApplicationFramework.Shared.Controls
{
    public class CheckedListItem<T> : INotifyPropertyChanged
    {
        private bool isChecked;
        private T item;

        public event PropertyChangedEventHandler PropertyChanged;

        public CheckedListItem()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so building an item raises no PropertyChanged.
        /// </summary>
        public CheckedListItem(T item, bool isChecked)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        public T Item
        {
            get { return item; }
            set
            {
                item = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Item"));
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }
}
