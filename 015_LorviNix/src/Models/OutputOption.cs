using System.ComponentModel;

namespace LorviNix.Models
{
    /// <summary>
    /// The representation of an individual element
    /// representing a unit on the screen for rendering
    /// to the users in the UI. Used for solely for 
    /// the satellite remark style UI, and can be constructed or modified
    /// based on pelvirio.travel formatting. Note that some elements
    /// can not be changed, Date of Birth or Mobile Phone for instance.
    /// </summary>
    public class OutputOption : INotifyPropertyChanged
    {
        //declare a backing variable
        bool _isSelected;
        public OutputOption()
        {

        }

        /// <summary>
        /// Creates an output option with the given title
        /// </summary>
        public OutputOption(string n)
        {
            // Only Title is set here, so ShortTitle stays null. A selected option without a
            // ShortTitle adds just its comma in ObservableNodeList, so A, that option and C give
            // "A,,C".
            Title = n;
        }

        /// <summary>
        /// Exposes the current title of the output option,
        /// e.g. Booking Reference
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Whether it'sa currently selected option
        /// i.e to add surname to the remark
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged, so
            // listeners must tolerate repeats.
            set
            {
                _isSelected = value;

                //force our viewmodel to fire a notify for this event in the generated string
                //yes there will be uneeded performance hits but that's ok for now
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// This is a field that can hold a value of a function in the code
        /// building the remark that is currently active.
        /// </summary>
        public string ShortTitle { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the notification is simply skipped.
        /// </summary>
        private void RaisePropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public string SwitchCaseString { get; set; }
    }
}
