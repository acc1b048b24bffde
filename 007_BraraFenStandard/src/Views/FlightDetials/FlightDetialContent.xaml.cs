using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Dtos.Models;
using GALRANIA.Core.Entities.EntityModels;
using BraraFen.Standard.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views.FlightDetials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightDetialContent : BaseContentView
    {
        private readonly FlightDetailsViewModel _flightDetailsViewModel;
        public FlightDetialContent()
        {
            _flightDetailsViewModel = ViewModelLocator.FlightDetailsViewModel;
            InitializeComponent();
            // A binding context set before this point, such as one from the XAML, is kept.
            if (BindingContext == null)
                BindingContext = _flightDetailsViewModel;
            // Each construction reassigns the shared view model's callback, so the most recently
            // built panel handles PDF navigation; the pushed page uses the view model's current
            // Title.
            _flightDetailsViewModel.NavigationToViewPdf = async (string storedPath) =>
            {
                await Navigation.PushAsync(new DisplayPdfPage(storedPath, _flightDetailsViewModel.Title));
            };

            header.IsVisible = Device.Idiom == TargetIdiom.Tablet;
        }


        private void ExtListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again; this re-raises
            // ItemSelected with a null item.
            detialList.SelectedItem = null;
        }
    }

    
}
