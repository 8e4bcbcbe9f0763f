// A stand-in for WPF's PresentationCore (not the real library), for the tests under Mono, which has no
// WPF: NorbeRel's view model holds a RelayCommand<RoutedEventArgs> and cannot load without this type.
// Nothing here runs a user interface.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
        public object Source { get; set; }

        public bool Handled { get; set; }
    }
}
