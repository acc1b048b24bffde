/*
 * Sets up a Xamarin.Forms page showing WX data, built from a new, supplied or list-filled
 * WXPageViewModel set as its binding context. Each constructor loads the XAML, sets that context,
 * then calls FillMainItems, which must run last because it reads the context to build the title.
 */
using System.Collections.Generic;
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WXPage : ContentPage
    {
        public WXPage()
        {
            InitializeComponent();
            BindingContext = new WXPageViewModel();
            FillMainItems();
        }


        public WXPage(WXPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            FillMainItems();
        }

        public WXPage(List<GALRANIA.Core.Models.WXModel> wxs)
        {
            InitializeComponent();
            // WXs is set in the initializer, so the list is in place before FillMainItems runs.
            BindingContext = new WXPageViewModel() { WXs = wxs };
            FillMainItems();
        }

        public void FillMainItems()
        {
            // This is an iOS-specific setting that keeps content inside the safe area.
            On<iOS>().SetUseSafeArea(true);
            // The title comes from the view model's AirportName, so an AirportName of ABC gives
            // "WX - ABC".
            this.Title = "WX - " +(BindingContext as WXPageViewModel).AirportName;
            // These attached properties are read by CustomNavigationPage, giving this page a
            // centred white title on a fixed bar colour.
            GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.SetTitlePosition(this, GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.TitleAlignment.Center);
            GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);
            GALRANIA.Core.CustomControls.NavigationService.CustomNavigationPage.SetBarBackground(this, Xamarin.Forms.Color.FromHex("#445C74"));
        }

    }
}
