using System.Collections.Generic;
using LorviNix.Helpers;
using LorviNix.Models;
using LorviNix.Models.CustomerSpecific;

namespace LorviNix.ViewModels.CustomerSpecific
{
    /// <summary>
    /// The TAG office location picker: the configured locations and the one chosen for the TAG
    /// details. A location brings its own clock, so choosing one sets the model's time format.
    /// </summary>
    public class TAGLocationViewModel : NotifyHelperBase
    {
        private readonly ItineraryGenerateOptions _model;

        public TAGLocationViewModel(ItineraryGenerateOptions model)
        {
            _model = model;
        }

        public List<TAGOfficeLocation> Locations => _model.TAGOfficeLocations;

        public TAGOfficeLocation Selected
        {
            get { return _model.TAGDetails?.TAGOfficeLocationSelected; }
            set
            {
                if (_model.TAGDetails == null) { return; }
                _model.TAGDetails.TAGOfficeLocationSelected = value;
                if (value != null) { _model.TimeIn24Hour = value.Use24HourClock; }
                RaisePropertyChanged("Selected");
            }
        }
    }
}
