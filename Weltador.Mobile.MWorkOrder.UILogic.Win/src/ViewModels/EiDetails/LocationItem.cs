/*
 * Holds a latitude/longitude pair and raises a change notification only for a coordinate whose
 * value actually changes.
 */
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class LocationItem : ObservableBase
    {
        private double _latitude;
        private double _longitude;

        public double Latitude
        {
            get { return _latitude; }
            set
            {
                // Equal values are ignored, so assigning the same coordinate again raises no
                // notification.
                if (_latitude != value)
                {
                    _latitude = value;
                    OnPropertyChanged(() => Latitude);
                }
            }
        }

        public double Longitude
        {
            get { return _longitude; }
            set
            {
                if (_longitude != value)
                {
                    _longitude = value;
                    OnPropertyChanged(() => Longitude);
                }
            }
        }
    }
}
