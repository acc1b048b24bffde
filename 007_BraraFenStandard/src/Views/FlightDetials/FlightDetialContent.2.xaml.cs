using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BraraFen.Standard.ViewModels;
using Xamarin.Essentials;

namespace BraraFen.Standard.Views.FlightDetials
{
    public partial class FlightDetialContent
    {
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
