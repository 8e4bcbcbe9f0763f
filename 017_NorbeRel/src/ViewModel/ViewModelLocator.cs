using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace NorbeRel.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Bindings then resolve view models through the service locator rather than by
            // creating them directly.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc returns a single cached instance, so every view that binds Main shares one
            // MainViewModel.
            SimpleIoc.Default.Register<MainViewModel>();

        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
