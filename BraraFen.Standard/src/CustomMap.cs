/*
 * Extends the Xamarin.Forms map with flight data, a hosting page and an airports flag. Each setter
 * stores a value and raises a property-changed notification only when it differs from the stored
 * one, so observers react to real changes only.
 */
using GALRANIA.Core.Dtos;
using Naxam.Controls.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BraraFen.Standard
{
    public class CustomMap : Map
    {
        FlightDto flightInfo;
        public FlightDto FlightInfo
        {
            get => flightInfo;
            set
            {
                // Static Equals tolerates null on either side and applies any Equals override of
                // FlightDto, so an equal but distinct instance raises nothing.
                if (Equals(flightInfo, value))
                    return;
                flightInfo = value;
                OnPropertyChanged("FlightInfo");
            }
        }

        ContentPage parentPageInfo;
        public ContentPage parentPage
        {
            get => parentPageInfo;
            set
            {
                if (Equals(parentPageInfo, value))
                    return;
                parentPageInfo = value;
                OnPropertyChanged("parentPage");
            }
        }

        bool isAirports = false;
        public bool IsAirports
        {
            get => isAirports;
            set
            {
                if (isAirports == value)
                    return;
                isAirports = value;
                OnPropertyChanged("IsAirports");
            }
        }
    }
}
