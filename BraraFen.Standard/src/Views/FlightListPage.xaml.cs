/*
 * Hosts the flight list panel and its navigation bar, hooking filter and test-mode actions into
 * the bar and starting a forced refresh when the page is built. On iOS the page applies safe-area
 * insets itself, splitting them between its own padding and the panel's paddings by orientation.
 * It re-applies them on rotation notices and on SafeAreaInsets or Padding changes. While visible
 * it watches connectivity to show an offline banner, and an optional 10-second timer repeats
 * automatic refreshes until IsTimerActive is cleared in OnDisappearing.
 */
using BraraFen.Standard.Controls;
using System;
using System.Linq;
using System.Windows.Input;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.Base;
using BraraFen.Standard.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.HelperClasses;
using ListView = Xamarin.Forms.ListView;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Keys = GALRANIA.Core.Common.Keys;
using Point = System.Drawing.Point;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightListPage : BaseContentPage
    {
        /// <summary>
        /// Set after a portrait re-apply in the Padding handler so that the following Padding
        /// change clears it instead of re-applying again.
        /// </summary>
        private bool _isDoublePadding;
        /// <summary>
        /// Raises a change only on a real change; the StartTimer callback reads it to decide
        /// whether the timer stops.
        /// </summary>
        public bool IsTimerActive { get { return _isTimerActive; }
            set
            {
                if (_isTimerActive == value)
                {
                    return;
                }
                _isTimerActive = value;
                OnPropertyChanged("IsTimerActive");
            } }
        private bool _isTimerActive;
        /// <summary>
        /// Replaced by every new instance in the constructor, so it refers to the most recently
        /// built page.
        /// </summary>
        public static FlightListPage Current { get; private set; }
        /// <summary>
        /// Exposes the XAML panel; the private setter is used once, in the constructor.
        /// </summary>
        public StackLayoutFlightList PanelFlightList
        {
            get { return _panelFlightList; }
            private set
            {
                if (Equals(_panelFlightList, value))
                {
                    return;
                }
                _panelFlightList = value;
                OnPropertyChanged("PanelFlightList");
            }
        }
        private StackLayoutFlightList _panelFlightList;
        #region Flight list

        public FlightListPage()
        {
            InitializeComponent();
            this.Title = "Flights";
            navBar.Title = "Flight List";
            navBar.FilterCommand = FilterCommand;
            navBar.TestModeChangeAction = TestModeChangeAction;
            Current = this;
            // The panel gets the nav bar before the first refresh below.
            panelFlightList.CustomNavBar = navBar;
            PanelFlightList = panelFlightList;
            // Built-in safe-area handling is turned off because ConfigureSafeArea applies the
            // insets by hand.
            this.On<iOS>().SetUseSafeArea(false);
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.PropertyChanged += SafeAreaInsest_PropertyChanged;
                // Each orientation notice stores the object it receives, which OnDisappearing
                // disposes, and then re-applies the insets.
                DependencyService.Get<IShare>().ObserveOrientationDidChange(nsObject =>
                {
                    _rotateNotification = nsObject;
                    ConfigureSafeArea();
                });
                ConfigureSafeArea();
            }

            // Initial load: forced, not an auto-refresh.
            panelFlightList.HandleRefreshClicked(true, null, false, BaseCancellationToken);
        }

        private void CurrentOnConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            frmOffline.IsVisible = !e.IsConnected;
        }

        private void TestModeChangeAction()
        {
            // A fresh JoinableTaskContext and factory are made on every call; RunAsync starts the
            // LoginPage navigation without this method waiting on it.
            var joinableTaskFactory = new Microsoft.VisualStudio.Threading.JoinableTaskFactory(new Microsoft.VisualStudio.Threading.JoinableTaskContext());
            joinableTaskFactory.RunAsync(async () =>
            {
                await App.NavigationService.NavigateAsync("LoginPage", true);
            });
            
        }


        /// <summary>
        /// In portrait the page padding takes all four insets and the panel paddings are zeroed. In
        /// landscape only the side inset goes to the panel header, cells and SafeAreaInsets, while
        /// the page keeps just the bottom inset. For example, LandscapeLeft with insets
        /// (44,0,44,21) gives the panel right padding 44 and the page bottom padding 21. Any other
        /// orientation value leaves every padding unchanged.
        /// </summary>
        private void ConfigureSafeArea()
        {
            var orientation = DependencyService.Get<IShare>().GetDeviceOrientation();
            var insets = this.On<iOS>().SafeAreaInsets();
            if (new[] { Keys.Orientation.Portrait, Keys.Orientation.PortraitUpsideDown }.Contains(orientation))
            {
                Padding = new Thickness(insets.Left, insets.Top, insets.Right, insets.Bottom);

                panelFlightList.HeaderPadding = new Thickness(0, 0, 0, 0);
                panelFlightList.GridCellPadding = new Thickness(0, 0, 0, 0);
                panelFlightList.SafeAreaInsets = new Thickness(0, 0, 0, 0);
            }

            if (orientation == Keys.Orientation.LandscapeLeft)
            {
                panelFlightList.HeaderPadding = new Thickness(0, 0, insets.Right, 0);
                panelFlightList.GridCellPadding = new Thickness(0, 0, insets.Right, 0);
                panelFlightList.SafeAreaInsets = new Thickness(0, 0, insets.Right, 0);
                Padding = new Thickness(0, 0, 0, insets.Bottom);
            }

            if (orientation == Keys.Orientation.LandscapeRight)
            {
                panelFlightList.HeaderPadding = new Thickness(insets.Left, 0, 0, 0);
                panelFlightList.GridCellPadding = new Thickness(insets.Left, 0, 0, 0);
                panelFlightList.SafeAreaInsets = new Thickness(insets.Left, 0, 0, 0);
                Padding = new Thickness(0, 0, 0, insets.Bottom);
            }
        }

        private void SafeAreaInsest_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "SafeAreaInsets")
            {
                ConfigureSafeArea();
            }

            // Portrait only: re-applies when Padding no longer equals the insets, with
            // _isDoublePadding stopping the padding set by ConfigureSafeArea from causing another
            // pass.
            if (e.PropertyName == "Padding" && Device.RuntimePlatform == Device.iOS)
            {
                var orientation = DependencyService.Get<IShare>().GetDeviceOrientation();
                var insets = this.On<iOS>().SafeAreaInsets();
                if (new[] { Keys.Orientation.Portrait, Keys.Orientation.PortraitUpsideDown }.Contains(orientation))
                {
                    if (_isDoublePadding == false && Padding != insets)
                    {

                        ConfigureSafeArea();

                        _isDoublePadding = true;
                    }
                    else
                        _isDoublePadding = false;
                }
            }
        }
        /// <summary>
        /// Holds the last object from the iOS orientation observer so it can be disposed when the
        /// page disappears.
        /// </summary>
        private IDisposable _rotateNotification;

        /// <summary>
        /// Filtering
        /// </summary>
        public ICommand FilterCommand => new Command(Filtering);

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sets the banner for the current state, because the event below reports only later
            // changes.
            frmOffline.IsVisible = !Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
            // Subscribed on every appearance and removed in OnDisappearing, so handlers do not
            // pile up.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;
            if (Device.RuntimePlatform == Device.iOS)
            {
                BackgroundColor = Color.FromHex("#445C74");
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged -= CurrentOnConnectivityChanged;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only assigned on iOS, so disposal is limited to it.
                _rotateNotification?.Dispose();
            }
            // Makes the next timer tick return false, which ends the timer.
            IsTimerActive = false;
        }
        private bool _isGridResizing;

        /// <summary>
        /// _isGridResizing makes a call that arrives while rows are being replaced return at once.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_isGridResizing)
            {
                return;
            }

            _isGridResizing = true;
            base.OnSizeAllocated(width, height);
            if (width < height) //portrait
            {
                //row defs
                mainContainer.RowDefinitions[0] = new RowDefinition { Height = new GridLength(6, GridUnitType.Star) };
                // Star weights add up to 100, so the rows take 6%, 86% and 8% of the height in
                // portrait.
                mainContainer.RowDefinitions[1] = new RowDefinition { Height = new GridLength(86, GridUnitType.Star) };
                mainContainer.RowDefinitions[2] = new RowDefinition { Height = new GridLength(8, GridUnitType.Star) };

                //tabMenu override
                tabMenu.ImageSize = 56;
            }
            else
            {
                //row defs
                mainContainer.RowDefinitions[0] = new RowDefinition { Height = new GridLength(10, GridUnitType.Star) };
                // In landscape the split is 10%, 76% and 14%, giving the header and tab bar more
                // room, with smaller tab icons.
                mainContainer.RowDefinitions[1] = new RowDefinition { Height = new GridLength(76, GridUnitType.Star) };
                mainContainer.RowDefinitions[2] = new RowDefinition { Height = new GridLength(14, GridUnitType.Star) };

                //tabMenu override
                tabMenu.ImageSize = 46;
            }


            _isGridResizing = false;
        }

        /// <summary>
        /// Each call starts its own 10-second timer. A tick while the panel is busy skips the
        /// refresh but keeps the timer running. Once IsTimerActive is false the tick returns false
        /// and the timer stops. Otherwise it runs a forced auto-refresh.
        /// </summary>
        public void StartTimer()
        {
            IsTimerActive = true;
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                Console.WriteLine("\n =================Timer\n");
                if (panelFlightList.IsBusy)
                {
                    return true;
                }

                if (!IsTimerActive)
                {
                    return false;
                }
                panelFlightList.HandleRefreshClicked(forceRefresh: true, page: null, isAutoRefresh: true, cancellationToken: BaseCancellationToken);
                return true;
            });
        }

        private void Refresh_Clicked(object sender, EventArgs e)
        {
            if (!Utils.IsInternet())
            {
                // Without internet it shows a toast, calls SetBusy with an empty string on the
                // panel and skips the refresh.
                ToastUtils.ShowTemporayMessage(Keys.Enums.ToastType.Normal, AppResource.not_net);
                panelFlightList.SetBusy(string.Empty);
                return;
            }

            // Clears the filter indicator before a manual, non-auto refresh.
            navBar.IsFilterActive = false;
            panelFlightList.HandleRefreshClicked(forceRefresh: true, page: null, isAutoRefresh: false, cancellationToken: BaseCancellationToken);
        }

        public void HandleFilterDone()
        {
            // Forced, non-auto refresh after filtering.
            panelFlightList.HandleRefreshClicked(forceRefresh: true, page: null, isAutoRefresh: false, cancellationToken: BaseCancellationToken);
        }

        private void Filter_Clicked(object sender, EventArgs e)
        {
            // Opens the filter page only when the main page is a NavigationPage whose current page
            // is MasterDetialMainPage; otherwise nothing happens.
            if (Application.Current.MainPage is NavigationPage np && np.CurrentPage is MasterDetialMainPage dp)
            {
                navBar.IsFilterActive = false;
                dp.OpenFilerPage();
            }
        }

        /// <summary>
        /// Backs FilterCommand; unlike Filter_Clicked, it leaves navBar.IsFilterActive unchanged.
        /// </summary>
        private static void Filtering()
        {
            if (Application.Current.MainPage is NavigationPage np && np.CurrentPage is MasterDetialMainPage dp)
            {
                dp.OpenFilerPage();
            }
        }

        #endregion
    }
}
