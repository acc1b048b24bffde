using System;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.HelperClasses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BraraFen.Standard.ViewModels;
using GALRANIA.Core.CustomControls.NavigationService;
using NavigationService = GALRANIA.Core.CustomControls.NavigationService;

namespace BraraFen.Standard.Views
{
    /// <summary>
    /// Date time picker page for entering a flight delay.
    /// </summary>
    public partial class DateTimePickerPage : BaseContentPage
    {
        readonly int flightId;
        /// <summary>
        /// The view model comes from the locator, a new one for every instance of this page;
        /// SetItem fills it with this page's flight.
        /// </summary>
        readonly DelayTimePickerViewModel bindingContext = ViewModelLocator.DelayTimePickerViewModel;

        public DateTimePickerPage() : base()
        {
            InitializeComponent();
            BindingContext = bindingContext;
        }       

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraraFen.Standard.Views.DateTimePickerPage"/> class.
        /// </summary>
        /// <param name="flightId">Flight identifier.</param>
        public DateTimePickerPage(int flightId) : this()
        {
            this.flightId = flightId;
            BindingContext = bindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Runs on the main thread so the title set after the await is applied on the
                    // UI thread; flightId is 0 when the parameterless constructor was used.
                    await bindingContext.SetItem(this.flightId);
                    Title = "Delay " + bindingContext.AtcString;
                    NavigationService.CustomNavigationPage.SetTitlePosition(this, 
                                                                            NavigationService.CustomNavigationPage.TitleAlignment.Center);
                    NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);
                }
                catch (Exception e)
                {
                    ToastUtils.ShowTemporayMessage(ToastType.Error, "Failed to retrieve delay restrictions", 3000);
                    e.TrackErrorWithAdditionalParam();
                    // go back if there was a problem.
                    await this.Navigation.PopAsync ();
                }
            });
        }
    }
}
