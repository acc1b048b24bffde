/*
 * Builds a flight detail list cell from its XAML layout and binds it to the locator's flight
 * detail item.
 */
using GALRANIA.Core.CustomControls.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BraraFen.Standard.Views.FlightDetials
{
    public partial class DetialFlightCell : ExtViewCell
    {

        public DetialFlightCell()
        {
            InitializeComponent();
            BindingContext = ViewModelLocator.FlightDetialListItem;
        }
    }
}
