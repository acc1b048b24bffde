/*
 * Holds the map centre and zoom for the flight watch page. A change notice is raised only when a
 * new value differs from the stored one, so repeated equal sets do not move a bound map.
 */
using GALRANIA.Core.Common.Base;
using Naxam.Mapbox;

namespace BraraFen.Standard.ViewModels
{
    public class FlightWatchPageViewModel : BaseViewModel
    {
        LatLng _centerLocation;

        public LatLng CenterLocation
        {
            get => _centerLocation;
            set
            {
                if (_centerLocation == value)
                {
                    return;
                }
                _centerLocation = value ;
                RaisePropertyChanged("CenterLocation");
            }
        }

        double _currentZoom;
        public double CurrentZoom
        {
            get => _currentZoom;
            set
            {
                // Exact double comparison, so any tiny difference counts as a change and is
                // notified.
                if (_currentZoom == value)
                {
                    return;
                }
                _currentZoom = value;
                RaisePropertyChanged("CurrentZoom");
            }
        }



    }
}
