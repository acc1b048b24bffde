/*
 * A bottom tab bar that labels its tab cells, switches the detail page of the app's master-detail
 * page when a tab is tapped, and shows a test-mode label. The constructor fills the cells once,
 * hooks size changes to adjust padding, and registers CallbackMode with a mode switcher service
 * resolved from the Autofac container. Logo taps go to that service, which calls CallbackMode to
 * flip the static UrlSelectorService.IsTestMode flag and refresh the label. The ImageSize,
 * FontSize and CurrentPageType properties push their new values into the child cells through their
 * change callbacks.
 */
using System;
using System.Linq;
using Autofac;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.CustomControls.NavigationService;
using BraraFen.Standard.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavBar
    {
        /// <summary>
        /// Fraction taken off the menu icon's size: with an ImageSize of 30 the menu icon is 30 -
        /// 30 * 0.133 = 26.01.
        /// </summary>
        private const double _menuCoefficient = 0.133;

        public static BindableProperty ImageSizeProperty =
            BindableProperty.Create(nameof(ImageSize), typeof(double), typeof(CustomNavBar), 30d,
                BindingMode.OneWay, null, ImageSizeChanged);

        public static BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomNavBarCell), 11d,
                BindingMode.OneWay, null, FontSizeChanged);

        public static BindableProperty CurrentPageProperty =
            BindableProperty.Create(nameof(CurrentPageType), typeof(BottomTabMenuType?), typeof(CustomNavBarCell), null,
                BindingMode.OneWay, null, CurrentPageChanged);

        /// <summary>
        /// TwoWay by default, so a binding on IsTestMode also receives the values CallbackMode
        /// writes.
        /// </summary>
        public static BindableProperty IsTestModeProperty =
            BindableProperty.Create(nameof(IsTestMode), typeof(bool), typeof(CustomNavBarCell), false,
                BindingMode.TwoWay, null, TestModeChanged);

        /// <summary>
        /// Its CallBack is pointed at CallbackMode in the constructor, so the service can trigger a
        /// mode toggle on this bar.
        /// </summary>
        private readonly GALRANIA.Core.Services.Interfaces.IModeSwitcher _modeSwitcherService;

        /// <summary>
        /// Invoked after each toggle in CallbackMode, once the static flag and the label have been
        /// updated.
        /// </summary>
        public System.Action TestModeChangeAction;

        public CustomNavBar()
        {
            // Must run first, because tabContainer, menuCell and lblTestMode are created by the
            // XAML.
            InitializeComponent();
            // Uses the ImageSize value at construction time (30 by default); later ImageSize
            // changes go through ImageSizeChanged instead.
            FillContainer(ImageSize);

            SizeChanged += (sender, e) =>
            {
                SetOrientation();
            };

            _modeSwitcherService = StartUp._containerAutoFac.Resolve<GALRANIA.Core.Services.Interfaces.IModeSwitcher>();
            _modeSwitcherService.CallBack = CallbackMode;
        }

        private void CallbackMode()
        {
            // The new value comes from the static flag, not from this property, so the bar follows
            // the global mode even if its own IsTestMode is out of step.
            var prevVal = IsTestMode;
            IsTestMode = !GALRANIA.Core.Services.UrlSelectorService.IsTestMode;
            GALRANIA.Core.Services.UrlSelectorService.IsTestMode = IsTestMode;

            // The change callback only runs when the stored value actually changes, so when it
            // stays the same the label is refreshed directly from the flag.
            if (prevVal == IsTestMode)
            {
                TestModeChanged(this, null, GALRANIA.Core.Services.UrlSelectorService.IsTestMode);
            }

            TestModeChangeAction?.Invoke();
        }

        private static void TestModeChanged(BindableObject bindable, object oldvalue, object newValue)
        {
            if (newValue is bool)
            {
                bool isvisible = (bool)newValue;
                if (bindable is CustomNavBar _this)
                {
                    // Any bool value updates the label: true shows "Test Mode" and false clears
                    // it; non-bool values are ignored.
                    _this.lblTestMode.Text = isvisible ? "Test Mode" : string.Empty;
                }
            }
        }

        public bool IsTestMode
        {
            get => (bool)GetValue(IsTestModeProperty);
            set
            {
                if (IsTestMode == value)
                {
                    return;
                }

                SetValue(IsTestModeProperty, value);
                OnPropertyChanged();
            }
        }

        private void FillContainer(double imageSize)
        {
            // The foreach casts every child to CustomNavBarCell, so tabContainer must hold only
            // cells.
            foreach (CustomNavBarCell child in tabContainer.Children)
            {
                // Cells with no Type are left alone, and any Type not listed below, such as Menu,
                // falls through the switch untouched.
                if (child.Type != null)
                {
                    switch (child.Type)
                    {
                        case BottomTabMenuType.Flightlist:
                            child.Text = "Flight List";
                            child.Image = ImageSource.FromFile("plane.png");
                            child.ImageWidth = imageSize;
                            child.ImageHeight = imageSize;
                            break;
                        case BottomTabMenuType.Airport:
                            child.Text = "Airport";
                            child.Image = ImageSource.FromFile("airport.png");
                            child.ImageWidth = imageSize;
                            child.ImageHeight = imageSize;
                            break;
                        case BottomTabMenuType.Route:
                            child.Text = "Route";
                            child.Image = ImageSource.FromFile("route.png");
                            child.ImageWidth = imageSize;
                            child.ImageHeight = imageSize;
                            break;
                        case BottomTabMenuType.FlightWatch:
                            child.Text = "FlightWatch";
                            child.Image = ImageSource.FromFile("radar.png");
                            child.ImageWidth = imageSize;
                            child.ImageHeight = imageSize;
                            break;
                    }

                }
            }

            // The menu cell is filled separately, with its icon shrunk by _menuCoefficient.
            menuCell.Text = "Menu";
            menuCell.Image = ImageSource.FromFile("hambMenu.png");
            menuCell.ImageWidth = imageSize - imageSize * _menuCoefficient;
            menuCell.ImageHeight = imageSize - imageSize * _menuCoefficient;
        }

        public double ImageSize
        {
            get => (double)GetValue(ImageSizeProperty);
            set
            {
                if (ImageSize == value)
                {
                    return;
                }

                SetValue(ImageSizeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// By the time this callback runs, navBar.ImageSize already returns the new value. It sets
        /// each cell's HeightRequest and WidthRequest rather than its image size, and Menu cells
        /// get the reduced size, e.g. 40 becomes 34.68.
        /// </summary>
        static void ImageSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                // Direct cast: the callback expects to be attached only to CustomNavBar instances.
                var navBar = (CustomNavBar)bindable;
                foreach (CustomNavBarCell navBarCell in navBar.tabContainer.Children)
                {
                    if (navBarCell.Type == BottomTabMenuType.Menu)
                    {
                        navBarCell.HeightRequest = navBar.ImageSize - navBar.ImageSize*_menuCoefficient;
                        navBarCell.WidthRequest = navBar.ImageSize - navBar.ImageSize * _menuCoefficient;
                    }
                    else
                    {
                        navBarCell.HeightRequest = navBar.ImageSize;
                        navBarCell.WidthRequest = navBar.ImageSize;
                    }

                }
            }
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set
            {
                if (FontSize == value)
                {
                    return;
                }

                SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }

        static void FontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                if (bindable is CustomNavBar navBar)
                {
                    // Uses the Xamarin.Forms.Internals ForEach extension; children that are not
                    // CustomNavBarCell are skipped here, unlike in FillContainer.
                    navBar.tabContainer.Children.ForEach(cell =>
                    {
                        if (cell is CustomNavBarCell navBarCell)
                        {
                            navBarCell.FontSize = (double)newValue;
                        }
                    });
                }
            }
        }

        public BottomTabMenuType? CurrentPageType
        {
            get => (BottomTabMenuType?)GetValue(CurrentPageProperty);
            set
            {
                if (CurrentPageType == value)
                {
                    return;
                }

                SetValue(CurrentPageProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null page type is ignored. Otherwise the first cell whose Type matches is marked
        /// selected.
        /// </summary>
        static void CurrentPageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                if (bindable is CustomNavBar navBar)
                {
                    // The lambda casts each child to CustomNavBarCell, so a non-cell child would
                    // throw here.
                    if (navBar.tabContainer.Children.FirstOrDefault(
                            c => navBar.CurrentPageType != null && ((CustomNavBarCell)c).Type == navBar.CurrentPageType) is CustomNavBarCell cell)
                    {
                        cell.IsSelected = true;
                    }

                    // Re-applies the label from the static flag, so a bar whose own IsTestMode
                    // never changed still shows the current mode.
                    TestModeChanged(bindable, null, GALRANIA.Core.Services.UrlSelectorService.IsTestMode);
                }
            }
        }

        void CellTapped(object sender, EventArgs e)
        {
            // The page hosting the tapped cell; if none is found, current is empty and no tab
            // navigates.
            var page = ((CustomNavBarCell)sender).GetParentPage();
            string current = page?.GetType().Name ?? string.Empty;

            // Navigation only happens when the main page is a NavigationPage whose current page is
            // the master-detail page; otherwise the tap does nothing.
            if (!(Application.Current.MainPage is NavigationPage np))
            {
                return;
            }

            if (!(np.CurrentPage is MasterDetialMainPage masterDetailPage))
            {
                return;
            }

            if (AirportsPage.Current != null)
            {
                AirportsPage.Current.IsAfterSettings = false;
            }

            // Each tab replaces the Detail with a new CustomNavigationPage unless its page is
            // already shown. Before the swap, the leaving page's token source is cancelled, which
            // requires that page to be a BaseContentPage.
            switch (((CustomNavBarCell)sender).Type)
            {
                case BottomTabMenuType.Flightlist:
                    // Both the phone and tablet start pages count as already being on the flight
                    // list.
                    if (!string.IsNullOrEmpty(current) &&
                        current != nameof(FlightListPage) && 
                        current != nameof(TabletMainPage))
                    {
                        ((BaseContentPage)page)?.BaseCancellationTokenSource.Cancel();
                        // Phones get FlightListPage and every other idiom gets TabletMainPage.
                        masterDetailPage.Detail = Device.Idiom == TargetIdiom.Phone ? new CustomNavigationPage(new FlightListPage()) : new CustomNavigationPage(new TabletMainPage());
                    }

                    break;
                case BottomTabMenuType.Airport:
                    if (!string.IsNullOrEmpty(current) && current != nameof(AirportsPage))
                    {
                        ((BaseContentPage)page)?.BaseCancellationTokenSource.Cancel();
                        masterDetailPage.Detail = new CustomNavigationPage(new AirportsPage());
                    }

                    break;
                case BottomTabMenuType.Route:
                    if (!string.IsNullOrEmpty(current) && current != nameof(RoutesPage))
                    {
                        ((BaseContentPage)page)?.BaseCancellationTokenSource.Cancel();
                        masterDetailPage.Detail = new CustomNavigationPage(new RoutesPage());
                    }

                    break;
                case BottomTabMenuType.FlightWatch:
                    if (!string.IsNullOrEmpty(current) && current != nameof(FlightWatchPage))
                    {
                        ((BaseContentPage)page)?.BaseCancellationTokenSource.Cancel();
                        masterDetailPage.Detail = new CustomNavigationPage(new FlightWatchPage());
                    }

                    break;
                case BottomTabMenuType.Menu:
                    // Setting false first makes the following true a real value change, so the
                    // flyout opens even when IsPresented was already true.
                    masterDetailPage.IsPresented = false;
                    masterDetailPage.IsPresented = true;
                    break;
            }
        }

        /// <summary>
        /// Landscape (width greater than height) gets 15 units of horizontal padding. Equal sizes,
        /// including the -1 values before the first layout, count as portrait and get none.
        /// </summary>
        void SetOrientation()
        {
            var width = Width;
            var height = Height;
            NavStack.Padding = width > height
                ? new Thickness(15, 0, 15, 0)
                : new Thickness(0);
        }

        /// <summary>
        /// Raised from SideMenuIcon_Tapped with this bar as the sender.
        /// </summary>
        public event EventHandler SideMenuIconClicked;

        /// <summary>
        /// Raised from RefreshIcon_Tapped with this bar as the sender.
        /// </summary>
        public event EventHandler RefreshIconClicked;

        public static BindableProperty IsConnectivityShownProperty =
            BindableProperty.Create(nameof(IsConnectivityShown), typeof(bool), typeof(CustomNavBar), false);

        /// <summary>
        /// Set by pages that show an offline notice of their own next to the bar.
        /// </summary>
        public bool IsConnectivityShown
        {
            get => (bool)GetValue(IsConnectivityShownProperty);
            set => SetValue(IsConnectivityShownProperty, value);
        }

        private void SideMenuIcon_Tapped(object sender, EventArgs e)
        {
            SideMenuIconClicked?.Invoke(this, e);
        }

        private void RefreshIcon_Tapped(object sender, EventArgs e)
        {
            RefreshIconClicked?.Invoke(this, e);
        }

        private void TapGestureLogo5_OnTapped(object sender, EventArgs e)
        {
            // Each logo tap is passed to the service; the service decides when to call
            // CallbackMode through CallBack.
            _modeSwitcherService.ClickListener();
        }
    }
}
