using GALRANIA.Core.Common.Base;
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
            // Each panel has its own view model, whose callback opens PDFs on this panel's
            // navigation; the pushed page uses the view model's current
            // Title.
            _flightDetailsViewModel.NavigationToViewPdf = ShowPdf;

            header.IsVisible = Device.Idiom == TargetIdiom.Tablet;
        }


        private void ExtListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again; this re-raises
            // ItemSelected with a null item.
            detialList.SelectedItem = null;
        }

        /// <summary>
        /// Pushes a viewer for the stored file onto this view's navigation stack, titled with the
        /// current flight's title; async void, so any failure is not observed by the caller.
        /// </summary>
        private async void ShowPdf(string storedPath)
        {
            await Navigation.PushAsync(new DisplayPdfPage(storedPath, _flightDetailsViewModel.Title));
        }
    }

    
}
