// A stand-in for WPF's PresentationFramework (not the real library), for the tests under Mono, which has
// no WPF: NorbeRel's view model checks its settings in a method that can show a message box, and Mono
// cannot compile that method without these types. There is no screen here, so showing one fails.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Error = 16, Hand = 16, Stop = 16, Question = 32, Exclamation = 48, Warning = 48, Asterisk = 64, Information = 64 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            throw new NotSupportedException("No WPF here to show: " + caption + " - " + messageBoxText);
        }
    }
}
