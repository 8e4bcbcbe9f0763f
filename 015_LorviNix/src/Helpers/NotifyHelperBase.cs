/*
 * Base class that gives view models INotifyPropertyChanged; RaisePropertyChanged sends the given
 * name to subscribers and does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace LorviNix.Helpers
{
    public abstract class NotifyHelperBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
