/*
 * Shows the filing actions for one flight, reloading its view model by flightId each time the page
 * appears. The title is built from the view model's AtcString.
 */
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.CustomControls.NavigationService;
using NavigationService = GALRANIA.Core.CustomControls.NavigationService;
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    public partial class FilingActionsPage : BaseContentPage
    {
        readonly int flightId;
        /// <summary>
        /// The page's own locator view model; each appearance reloads it for this page's flightId, which
        /// stays 0 with the parameterless constructor.
        /// </summary>
        readonly FilingActionsViewModel bindingContext = ViewModelLocator.FilingActionsViewModel;

        public FilingActionsPage() : base()
        {
            InitializeComponent();
            BindingContext = bindingContext;
        }

        public FilingActionsPage(int flightId) : this()
        {
            this.flightId = flightId;
            BindingContext = bindingContext;
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page, so the data and title
        /// are refreshed each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The title code is passed to SetItem as a callback rather than placed after the call,
            // since the call is not awaited and AtcString may not be set yet when it returns.
            bindingContext.SetItem(flightId, () =>
            {
                Title = "Actions " + bindingContext.AtcString;
                NavigationService.CustomNavigationPage.SetTitlePosition(this, NavigationService.CustomNavigationPage.TitleAlignment.Center);
                NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);
            });
        }
    }
}
