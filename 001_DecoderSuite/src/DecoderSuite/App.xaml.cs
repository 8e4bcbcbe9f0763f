using System.Windows;

namespace DecoderSuite
{
    /// <summary>
    /// Opens Window1 through StartupUri; the window sets up logging and settings itself.
    /// </summary>
    public partial class App : Application
    {
    }
}
