/*
 * Shows the details of one flight list item. Each time the page appears, it copies the item's log
 * ID into the page title and the view model bound to panelFlightDetails, and starts loading that
 * view model by the item's ID. It also shows an offline frame while the device is disconnected.
 * The connectivity handler is attached in OnAppearing and detached in OnDisappearing, both only
 * once the frame has been found.
 */
using System;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.CustomControls.NavigationService;
using NavigationService = GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Models;
using Plugin.Connectivity;
using BraraFen.Standard.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GALRANIA.Core.Services;
using Plugin.Connectivity.Abstractions;
using BraraFen.Standard.ViewModels;
using System.Threading.Tasks;
using GALRANIA.Core.Dtos;

namespace BraraFen.Standard.Views.FlightDetials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightDetialsMain : BaseContentPage
    {
        private Frame _frameOffline;
        /// <summary>
        /// Null when the parameterless constructor is used, so SetItem returns early and the page
        /// keeps its XAML defaults.
        /// </summary>
        private readonly FlightListItemDto _item;

        public FlightDetialsMain()
        {
            InitializeComponent();
        }

        public FlightDetialsMain(FlightListItemDto item)
        {
            InitializeComponent();
            _item = item;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the title and view model are set again each time the
            // page comes back.
            SetItem(_item);

            var frameOfline = panelFlightDetails.FindByName<Frame>("frmOffline");
            if (frameOfline != null)
            {
                _frameOffline = frameOfline;
                // Sets the starting state here, because the event reports only later changes.
                _frameOffline.IsVisible = !CrossConnectivity.Current.IsConnected;
                CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;
            }
        }

        protected override void OnDisappearing()
        {
            if (_frameOffline != null)
            {
                CrossConnectivity.Current.ConnectivityChanged -= CurrentOnConnectivityChanged;
            }
            base.OnDisappearing();
        }

        private void CurrentOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (_frameOffline != null)
            {
                _frameOffline.IsVisible = !e.IsConnected;
            }
        }


        public void SetItem(FlightListItemDto item)
        {
            if (item == null)
                return;

            Title = item.FlightlogId;
            NavigationService.CustomNavigationPage.SetTitlePosition(this, NavigationService.CustomNavigationPage.TitleAlignment.Center);
            NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);
            DependencyService.Get<IShare>().RecoverTintColor();

            // The view model comes from the panel's binding context, not the page's. If it is some
            // other type, only the title and styling are updated.
            var fligthDetial = panelFlightDetails.BindingContext as FlightDetailsViewModel;
            if (fligthDetial != null)
            {
                fligthDetial.Title = Title;
                // SetItem returns without waiting; SetUserIdAsync runs on a thread-pool thread.
                _ = Task.Run(async () =>
                {
                    await fligthDetial.SetUserIdAsync(item.ID);
                });

            }
        }
    }
}
