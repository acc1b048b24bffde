/*
 * Code-behind for a map page. The constructor binds the page to a view model taken from
 * ViewModelLocator, configures the map and starts a one-second timer whose ticks run
 * UpdatePlanesSource on the UI thread. Each size allocation picks portrait or landscape row
 * proportions and tab icon size. The timer runs only between appearing and disappearing.
 */
using System;
using System.Timers;
using BraraFen.Standard.Controls;
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightWatchPage
    {
        readonly FlightWatchPageViewModel _flightWatchViewModel = ViewModelLocator.FlightWatchPageViewModel;
        private OrientationValue _orientation;
        bool _isPortrait;
        double _screenHeight;
        private bool _isGridResizing;
        readonly Timer DateTimer = new Timer();

        public FlightWatchPage()
        {            
            InitializeComponent();
            navBar.Title = "FlightWatch";
            BindingContext = _flightWatchViewModel;
            map.DidFinishLoadingStyleCommand = new Command<Naxam.Controls.Forms.MapStyle>(MapStyleLoaded);
            map.MapStyle = Naxam.Controls.Forms.MapStyle.STREETS;
            map.RotateEnabled = false;
            map.ShowUserLocation = true;            
            // The timer ticks every 1000 ms while the page is shown; it stops when the page
            // disappears and starts again when it appears.
            DateTimer.Interval = 1000;
            DateTimer.Elapsed += new ElapsedEventHandler(UpdatePlanesSourceEvent);
            DateTimer.Start();
        }

        private void UpdatePlanesSourceEvent(Object source, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is posted to
            // the main thread before it can touch any views.
            Device.BeginInvokeOnMainThread(() => {
                UpdatePlanesSource();
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            _screenHeight = height;
            // A square size counts as landscape, because equal width and height fails this test.
            _isPortrait = width < height;
            GridSizeChange(width, height);
        }

        private void GridSizeChange(double width, double height)
        {
            // The flag skips any nested size allocation raised while the rows are being replaced,
            // so those changes cannot loop back into this method.
            if (_isGridResizing)
                return;
            _isGridResizing = true;
            // The base size allocation runs here rather than in OnSizeAllocated, so a call skipped
            // by the guard also skips the base layout.
            base.OnSizeAllocated(width, height);
            if (_isPortrait)
            {
                // The star weights add up to 100, so in portrait the rows get 6%, 86% and 8% of
                // the grid height.
                mainContainer.RowDefinitions[0] = new RowDefinition { Height = new GridLength(6, GridUnitType.Star) };
                mainContainer.RowDefinitions[1] = new RowDefinition { Height = new GridLength(86, GridUnitType.Star) };
                mainContainer.RowDefinitions[2] = new RowDefinition { Height = new GridLength(8, GridUnitType.Star) };
                tabMenu.ImageSize = 56;
            }
            else
            {
                // In landscape the top and bottom rows get 10% and 14%, leaving 76% for the middle
                // row.
                mainContainer.RowDefinitions[0] = new RowDefinition { Height = new GridLength(10, GridUnitType.Star) };
                mainContainer.RowDefinitions[1] = new RowDefinition { Height = new GridLength(76, GridUnitType.Star) };
                mainContainer.RowDefinitions[2] = new RowDefinition { Height = new GridLength(14, GridUnitType.Star) };
                tabMenu.ImageSize = 46;

            }
            _isGridResizing = false;
        }               

        
        private void UpdatePlanesSource()
        {
        }

        private void MapStyleLoaded(Naxam.Controls.Forms.MapStyle obj)
        {
        }
        
        private void MoveToCoordinates(double lat, double lon, double zoomDistance)
        {
            Naxam.Mapbox.LatLng newCenter = new Naxam.Mapbox.LatLng(lat, lon);
            // The map is not moved directly; the new zoom and centre are written to view model
            // properties.
            _flightWatchViewModel.CurrentZoom = zoomDistance;
            _flightWatchViewModel.CenterLocation = newCenter;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The constructor already started the timer, so on first appearance this call leaves
            // it running.
            DateTimer.Start();
            // This compares against the platform name string, and the background colour applies
            // only on iOS.
            if(Device.RuntimePlatform == "iOS")
            {
                BackgroundColor = Color.FromHex("#445C74");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DateTimer.Stop();
        }
    }
}
