/*
 * Shows a flight's summary text, or a no-information panel when that text is null or empty, with a
 * centered white title and fonts taken from Utils.
 */
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Dtos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightSummaryPage : BaseContentPage
    {
        public FlightSummaryPage(FlightDto flightDto)
        {
            Analytics.TrackEvent("Flight summery page visited");

            // Must run before any named control is touched, since labelInfo, panelNoInfo and the
            // title labels are created here.
            InitializeComponent();

            Title = "Flight Summary";
            GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.SetTitlePosition(this, GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.TitleAlignment.Center);
            GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);

            labelInfo.IsVisible = !string.IsNullOrEmpty(flightDto.FlightSummary);
            labelInfo.Text = flightDto.FlightSummary;

            // Tied to the label's visibility, so exactly one of the summary label or the no-info
            // panel is shown.
            panelNoInfo.IsVisible = !labelInfo.IsVisible;

            var normalFontFamily = Utils.SummaryFontFamily;
            var boldFontFamily = Utils.SummaryFontFamilyBold;

            labelNoinfoTitle.FontFamily = boldFontFamily;
            labelNoinfoText.FontFamily = normalFontFamily;
            labelInfo.FontFamily = normalFontFamily;
        }

        /// <summary>
        /// Adds nothing beyond the base page's behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
