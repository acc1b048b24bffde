/*
 * Shows airports as clustered pins on a Mapbox map, with an autocomplete search and a details
 * panel for the selected airport. The constructor builds the navigation bar for phone or tablet
 * and binds the page to the shared AirportsViewModel. It creates the map at once, except on
 * Android when the phone-state permission check fails; in that case OnAppearing later calls
 * CheckPhonePermission to retry. Once the map style loads, MapStyleLoaded builds the clustered
 * airport source and its layers, and _listOfAirportFeatures keeps a copy of that source's
 * features. Selecting an airport, from search or by tapping a pin, moves its feature out of that
 * list into a separate orange layer, and deselecting puts it back. Camera moves set CenterLocation
 * and CurrentZoom on the view model, and size changes recompute the grid rows, the details layout
 * and the suggestion list height.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Models;
using GALRANIA.Core.Services.Interfaces;
using BraraFen.Standard.Controls;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.ViewModels;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Microsoft.AppCenter.Analytics;
using Microsoft.VisualStudio.Threading;
using Naxam.Controls.Forms;
using Naxam.Mapbox;
using Naxam.Mapbox.Annotations;
using Naxam.Mapbox.Expressions;
using Naxam.Mapbox.Layers;
using Naxam.Mapbox.Sources;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Device = Xamarin.Forms.Device;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using Map = Xamarin.Forms.Maps.Map;
using Point = GeoJSON.Net.Geometry.Point;
using Task = System.Threading.Tasks.Task;
#endregion

namespace BraraFen.Standard.Views
{
	/// <summary>
	///     The airports page.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AirportsPage : BaseContentPage
	{
		#region Fields

		/// <summary>
		/// Set to the most recently built page, but only if the constructor reaches the end of its
		/// try block; other code can reach the page through this static field.
		/// </summary>
		public static AirportsPage Current;
		/// <summary>
		/// Set to false after a successful location lookup, and to true after the
		/// geolocation-disabled or permission-denied paths.
		/// </summary>
		public bool IsAfterSettings;

		private Position _prevViewPosition;
		private double _prevViewRadius;
		/// <summary>
		/// Number of search suggestions from the last FilteredItemsChanged event; it starts at 0,
		/// so the suggestion panel height is 0 until the first filter runs.
		/// </summary>
		private int airportsNum;

		/// <summary>
		/// Height of one suggestion row, used to size the suggestion panel.
		/// </summary>
		private const double HEIGHT_SEARCH_CELL = 45;
		private const double AIRPORT_ZOOM_DISTANCE = 1.4;
		private const double AIRPORTS_ZOOM_KM_VISIBLE = 120;
		private const double MAX_LATITUDE = 78;
		private const double MAP_ACTION_IMPRECISION = 0.05;
		/// <summary>
		/// Adds 46% to the radius passed to CalculateAiroportsIntoRadius.
		/// </summary>
		private const double PERCENT_EXTRA_RADIUS = 0.46;
		private const double EARTH_RADIUS = 6371;
		/// <summary>
		/// Twice EARTH_RADIUS, the 2R factor in the great-circle distance formula, so distances
		/// come out in kilometres.
		/// </summary>
		private const double EARTH_RADIUS_X2 = 12742;
		private const double P_DIV_180 = 0.017453292519943295;

		private List<Feature> _listOfAirportFeaturesValue;
		private MapView currentMap;

		private bool _isInit;
		private double heightSearchPercent;
		private readonly Position _defaultCoordinates;
		private readonly double _currentPositionRadius;
		private readonly int _clusterRadius;
		private readonly int _clusterZoom;
		private readonly IconImageSource _iconImageSourceBlue;
		private readonly IconImageSource _iconImageSourceOrange;
		private readonly string _airportsSourceId;
		private readonly string _airportsLayerId;
		private readonly string _airportsClusterCountLayerId;
		private readonly string _selectedAirportSourceId;
		private readonly string _selectedAirportLayerId;
		private readonly AirportsViewModel _airportsViewModel;

		/// <summary>
		/// Feature ids are airport FullName values, and the add/remove helpers match on that id.
		/// Equals on a List compares references, so only assigning a new list raises the change
		/// notification; the in-place Add and Remove calls do not.
		/// </summary>
		private List<Feature> _listOfAirportFeatures
		{
			get => _listOfAirportFeaturesValue;
			set
			{
				if (Equals(_listOfAirportFeatures, value)) return;
				_listOfAirportFeaturesValue = value;
				OnPropertyChanged(nameof(_listOfAirportFeatures));
			}
		}

		public Layout SearchContainer => searchContainer;

		public View BottomBoxSafeArea => bottomBoxForSaveArea;

		#endregion Fields

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="AirportsPage" /> class.
		/// </summary>
		public AirportsPage()
		{
			_isInit = true;
			heightSearchPercent = 0.5;
			// Used when the user declines to open settings after location permission is denied.
			_defaultCoordinates = new Position(55.740278, 9.151944);
			// Passed as the zoomDistance argument of MoveToCoordinates, so it becomes zoom level
			// 10.
			_currentPositionRadius = 10;
			// With these cluster options, points within 40 pixels are merged, and clustering stops
			// above zoom 15.
			_clusterRadius = 40;
			_clusterZoom = 15;
			// Strings convert implicitly to ImageSource; the Id of each source is referenced by
			// layers after AddStyleImage registers the image.
			_iconImageSourceBlue = (ImageSource) "airport_pin_512.png";
			_iconImageSourceOrange = (ImageSource) "airport_pin_512_orange.png";
			// These ids must match exactly across the AddSource, AddLayer, UpdateSource and
			// RemoveLayer calls below.
			_airportsSourceId = "airports.source";
			_airportsLayerId = "airports.layer";
			_airportsClusterCountLayerId = "count.layer";
			_selectedAirportSourceId = "airports.selected.source";
			_selectedAirportLayerId = "airports.selected.layer";
			_airportsViewModel = ViewModelLocator.AirportsViewModel;
			// Any failure during setup is reported and swallowed, which leaves the page partly
			// built; for example, Current stays unset.
			try
			{

				Analytics.TrackEvent("Airport page visited");
				InitializeComponent();

				// Phones get a custom nav bar; tablets hide the tab menu and let the info
				// container span two rows.
				if (Device.Idiom == TargetIdiom.Phone)
				{
					CustomNavBarPhone customNavBarPhone = new CustomNavBarPhone {Title = "Airports", IsFilterActive = false, VerticalOptions = LayoutOptions.FillAndExpand};
					navBarContainer.Children.Clear();
					navBarContainer.Children.Add(customNavBarPhone);
				}
				else
				{
					tabMenu.IsVisible = false;
					Grid.SetRowSpan(airportInfoContainer, 2);
				}

				BindingContext = _airportsViewModel;
				// Gives the view model a back-reference to this page.
				_airportsViewModel.CurrentAirportPage = this;

				var isMapEnabled = true;
				// On Android the map is created only when the phone-state read permission is held;
				// other platforms always get the map.
				if (Device.RuntimePlatform == Constant.Android)
				{
					isMapEnabled = DependencyService.Get<ICheckPermission>().CheckPhoneStateReadPermission();
				}

				if (isMapEnabled)
				{
					InitMap();
				}
				else
				{
					// Without that permission, the user is prompted and the map container is
					// emptied. CheckPhonePermission in OnAppearing creates the map once the
					// permission is granted.
					SettingsPhonePrmission();
					mapContainer.Children.Clear();
				}

				Current = this;
				On<iOS>().SetUseSafeArea(false);

				// Android hides the bottom safe-area box, and iOS tablets size it to the device's
				// bottom inset.
				if (Device.RuntimePlatform == Constant.Android)
				{
					ShowBottomBoxForSafeArea(false);
				}
				else if (Device.Idiom == TargetIdiom.Tablet)
				{
					double bottomSafeAreaHeight = DependencyService.Get<IShare>().GetBottomSafeAreaInsets();
					BottomBoxSafeArea.HeightRequest = bottomSafeAreaHeight;
				}
			}
			catch (Exception ex)
			{
				Utils.TrackErrorWithAdditionalParam(ex);
			}
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		///     Initializes the map.
		/// </summary>
		private void InitMap()
		{
			// The initial center and zoom come from the view model. Taps and style loading are
			// routed to AirportsMapClicked and MapStyleLoaded.
			MapView airportsMap = new MapView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Center = _airportsViewModel.CenterLocation,
				ZoomLevel = _airportsViewModel.CurrentZoom,
				DidTapOnMapCommand = new Command<(LatLng, Xamarin.Forms.Point)>(AirportsMapClicked),
				DidFinishLoadingStyleCommand = new Command<MapStyle>(MapStyleLoaded),
				ShowUserLocation = true,
				MapStyle = new MapStyle("https://api.mapbox.com/styles/v1/selnotix/ckko3erqq6bn317qisc5gi7m0?access_token=YOUR_MAPBOX_ACCESS_TOKEN"),
				RotateEnabled = false
			};
			currentMap = airportsMap;
			// The new map is added only if the container is empty, but currentMap points to the
			// new instance either way.
			if (mapContainer.Children.Count == 0)
				mapContainer.Children.Add(currentMap);
			// This is an async void call, so InitMap returns as soon as the location request first
			// awaits.
			MoveToCurrentPositionOrDefaultAsync();
		}

		private void ShowBottomBoxForSafeArea(bool isShow)
		{
			bottomBoxForSaveArea.IsVisible = isShow;
		}

		/// <summary>
		/// Runs after the style has loaded, because sources and layers can only be added then. The
		/// images are registered first so the layers can reference them by Id.
		/// </summary>
		private void MapStyleLoaded(MapStyle obj)
		{
			var features = new List<Feature>();

			var theme = Application.Current.RequestedTheme;
			currentMap.Functions.AddStyleImage(_iconImageSourceBlue);
			currentMap.Functions.AddStyleImage(_iconImageSourceOrange);
			
			foreach (var airport in _airportsViewModel.Airports)
			{
				// Each feature's id is the airport FullName. If two airports share a name, later
				// lookups such as FirstOrDefault find only the first one.
				features.Add(new Feature(new Point(new Position(airport.Lat, airport.Lon)), null, airport.FullName));
			}

			_listOfAirportFeatures = features;

			var featureCollection = new FeatureCollection(features);
			
			var airportsSource = new GeoJsonSource
			{
				Id = _airportsSourceId,
				Data = featureCollection,
				Options = new GeoJsonOptions
				{
					Cluster = true,
					ClusterMaxZoom = _clusterZoom,
					ClusterRadius = _clusterRadius
				}
			};
			currentMap.Functions.AddSource(airportsSource);

			// IconSize 0.0625 scales the 512-pixel pin to 32 pixels (512 × 0.0625 = 32), and the
			// offset raises it by 9 units.
			var symbolLayer = new SymbolLayer(_airportsLayerId, airportsSource.Id)
			{
				IconAllowOverlap = Expression.Literal(true),
				IconImage = Expression.Literal(_iconImageSourceBlue.Id),
				IconOffset = Expression.Literal(new[]{0d, -9}),
				IconSize = 0.0625f
			};
			currentMap.Functions.AddLayer(symbolLayer);

			// A second layer on the same source prints the point_count property of each cluster as
			// its label.
			var clusterLayer = new SymbolLayer(_airportsClusterCountLayerId, airportsSource.Id)
			{
				TextField = Expression.ToString(Expression.Get("point_count")),
				TextSize = 12f,
				TextColor = Color.Black,
				TextIgnorePlacement = true,
				TextOffset = new float[]{0, 0},
				TextAllowOverlap = true,
			};
			currentMap.Functions.AddLayer(clusterLayer);
			AddSelnotixLayers();
		}
		
		/// <summary>
		/// Adds a vector source and a LineLayer with default styling on top of the airport layers.
		/// </summary>
		private void AddSelnotixLayers()
		{
			var source = new VectorSource("fir-source",
				"https://api.mapbox.com/styles/v1/selnotix/ckqhprlqk0w4w17qfynv9jvxp?access_token=YOUR_MAPBOX_ACCESS_TOKEN");
			currentMap.Functions.AddSource(source);

			var layer = new LineLayer("fir-layer", "fir-source");
			currentMap.Functions.AddLayer(layer);
		}

		/// <summary>
		///     Moves to current position.
		/// </summary>
		/// <returns>The to current position or default async.</returns>
		public async void MoveToCurrentPositionOrDefaultAsync()
		{
			try
			{
				 // Asks for a medium-accuracy fix with a 10-second timeout. A null result leaves
				 // the camera where it is but still clears IsAfterSettings.
				 var currentLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
				 if (currentLocation != null)
				 {
					 MoveToCoordinates(currentLocation.Latitude, currentLocation.Longitude, _currentPositionRadius);
				 }

				IsAfterSettings = false;
			}
			catch (FeatureNotSupportedException fnsEx)
			{
				await Application.Current.MainPage.DisplayAlert("Geolocation error", "Device does not support geolocation", "OK");
				// Handle not supported on device exception
			}
			catch (FeatureNotEnabledException fneEx)
			{
				// Offers to open the geolocation settings; IsAfterSettings becomes true whatever
				// the user answers.
				if (await Application.Current.MainPage.DisplayAlert("Geolocation is disabled", "Geolocation is disabled. Do you want to go to settings to enable geolocation?", "Yes", "No"))
				{
					DependencyService.Get<ILocationService>().OpenGeolocationSettings();
				}

				IsAfterSettings = true;
				// Handle not enabled on device exception
			}
			catch (PermissionException pEx)
			{

				try
				{
					// Either the always or the when-in-use grant is enough to retry the lookup;
					// otherwise the user is offered the app settings. Both this branch and its
					// inner catch end with IsAfterSettings set to true.
					var backgroundStatus = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
					var foregroundStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
					if (backgroundStatus == PermissionStatus.Granted || foregroundStatus == PermissionStatus.Granted)
					{
						var currentLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));

						if (currentLocation != null)
						{
							MoveToCoordinates(currentLocation.Latitude, currentLocation.Longitude, _currentPositionRadius);
						}
					}
					else
					{
						SettingsPrmission();
					}

					IsAfterSettings = true;
				}
				catch (PermissionException permEx)
				{
					// Handle permission exception
					SettingsPrmission();
				}

				IsAfterSettings = true;
			}
			catch (Exception)
			{
				// Unable to get location
			}
		}

		private void SettingsPrmission()
		{
			// Starts the async prompt without waiting for it. Answering No centers the map on
			// _defaultCoordinates at zoom 10.
			new JoinableTaskContext().Factory.RunAsync(async () =>
			{
				if (await Application.Current.MainPage.DisplayAlert("Geolocation permission is denied.",
					"Do you want to go to settings to set permission?", "Yes", "No"))
				{
					DependencyService.Get<ILocationService>().OpenAppSettings();
				}
				else
				{
					MoveToCoordinates(_defaultCoordinates.Latitude, _defaultCoordinates.Longitude, _currentPositionRadius);
				}
			});
		}

		private void SettingsPhonePrmission()
		{
			new JoinableTaskContext().Factory.RunAsync(async () =>
			{
				// There is no fallback if the user answers No; the map container has already been
				// emptied by the constructor.
				if (await Application.Current.MainPage.DisplayAlert("No permission to call.", "Due to an issue in the map component we need access to your calls. We are not using or storing this data. You can still search for airports without giving this permission.", "Yes", "No"))
				{
					DependencyService.Get<ILocationService>().OpenAppSettings();
				}
			});
		}

		private void ChangeDocumentPanelVisibility(bool isVisible)
		{
			airportDocumentsContainer.IsVisible = isVisible;
		}

		private void AirportsMap_PropertyChanging(object sender, PropertyChangingEventArgs e)
		{
		}

		/// <summary>
		///     Gets the annotation by airport.
		/// </summary>
		/// <returns>The annotation by airport.</returns>
		/// <param name="airport">Airport.</param>
		private SymbolAnnotation GetAnnotationByAirport(AirportModel airport)
		{
			// Builds a draggable symbol annotation keyed by FullName, using the 32-pixel pin
			// image.
			SymbolAnnotation symbol = new SymbolAnnotation
			{
				Id = airport.FullName,
				Coordinates = new LatLng(airport.Lat, airport.Lon),
				IconImage = ImageSource.FromFile("airport_pin_32.png"),
				IconSize = 1.0f,
				IsDraggable = true
			};

			return symbol;
		}

		/// <summary>
		///     Calculates the airoports into radius.
		/// </summary>
		/// <returns>The airoports into radius.</returns>
		/// <param name="airports">Airports.</param>
		/// <param name="position">Position.</param>
		/// <param name="radius">Radius.</param>
		private List<AirportModel> CalculateAiroportsIntoRadius(List<AirportModel> airports, Position position,
			double radius)
		{
			Analytics.TrackEvent("Aiport list getting redious wise");
			List<AirportModel> airportsForRadius = new List<AirportModel>();

			// a is the haversine term written with the identity sin²(x/2) = (1 − cos x)/2, and
			// 2R·asin(√a) is the great-circle distance in km. With radius 100 the cutoff is 100 +
			// 46 = 146 km. An empty input list returns an empty list.
			foreach (AirportModel item in airports)
			{
				//Calculated the distance between two points
				double a =
					0.5 -
					Math.Cos((position.Latitude - item.Lat) * P_DIV_180) / 2 +
					Math.Cos(item.Lat * P_DIV_180) * Math.Cos(position.Latitude * P_DIV_180) *
					(1 - Math.Cos((position.Longitude - item.Lon) * P_DIV_180)) / 2;

				if (EARTH_RADIUS_X2 * Math.Asin(Math.Sqrt(a)) < radius + radius * PERCENT_EXTRA_RADIUS)
				{
					airportsForRadius.Add(item);
				}
			}

			return airportsForRadius;
		}

		/// <summary>
		/// Shows the offline banner whenever connectivity is lost.
		/// </summary>
		private void CurrentOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			frmOffline.IsVisible = !e.IsConnected;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// On Android, creates the map if the phone permission was granted since the page was
			// built.
			CheckPhonePermission();

			frmOffline.IsVisible = !CrossConnectivity.Current.IsConnected;
			// Subscribed here and removed in OnDisappearing, so repeated appearances do not stack
			// handlers.
			CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;

			if (Device.RuntimePlatform == Constant.iOS)
			{
				BackgroundColor = Color.FromHex("#445C74");
			}

			// Turns off the master-detail swipe gesture while this page is shown.
			if (Application.Current.MainPage is NavigationPage navigationPageMain)
			{
				if (navigationPageMain.RootPage is MasterDetialMainPage masterDetailpage)
					masterDetailpage.IsGestureEnabled = false;
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			CrossConnectivity.Current.ConnectivityChanged -= CurrentOnConnectivityChanged;
		}

		private void CheckPhonePermission()
		{
			if (Device.RuntimePlatform != Constant.Android)
				return;

			// Returns when the permission is still missing or a map already exists, so this path
			// creates the map at most once.
			if (!DependencyService.Get<ICheckPermission>().CheckPhoneStateReadPermission() || currentMap != null)
			{
				return;
			}

			InitMap();
		}

		/// <summary>
		/// Both setters do nothing until a map exists.
		/// </summary>
		public void SetMapCenter(LatLng latLng)
		{
			if (currentMap == null) return;
			currentMap.Center = latLng;
		}

        public void SetZoomLevel(double zoom)
        {
			if (currentMap == null) return;
			currentMap.ZoomLevel = zoom;
        }

        protected override void OnSizeAllocated(double width, double height)
		{
			// Height and orientation are cached before the three helpers read them. Each helper
			// calls base.OnSizeAllocated itself.
			_screenHeight = height;
			_isPortrait = width < height;
		    GridSizeChange(width, height);
		    DetailsSizeChange(width, height);
		    AirportSearchChange(width, height);
		}

	    #endregion Methods

	    #region Events

	    #region Change Size

		/// <summary>
		/// Re-entrancy guards: while any one of the three resize helpers is running, a nested size
		/// callback skips all of them.
		/// </summary>
		private bool _isGridResizing;
		private bool _isDetailsResizing;
	    private bool _isAirportSearchResizing;
		private bool _isPortrait;
		private bool _isDoublePadding;
	    private double _screenHeight;
		

	    /// <summary>
	    ///     Change size of grid dependent of orientation
	    /// </summary>
	    private void GridSizeChange(double width, double height)
	    {
		    if (_isGridResizing || _isDetailsResizing || _isAirportSearchResizing) return;
		    _isGridResizing = true;
			base.OnSizeAllocated(width, height);
			if (_isPortrait)
			{
				// Star heights out of a total of 100: portrait uses 6/86/8 and landscape uses
				// 8/78/14, giving the map row less share in landscape.
				mainContainer.RowDefinitions[0] = new RowDefinition {Height = new GridLength(6.0, GridUnitType.Star)};
				mainContainer.RowDefinitions[1] = new RowDefinition {Height = new GridLength(86.0, GridUnitType.Star)};
				mainContainer.RowDefinitions[2] = new RowDefinition {Height = new GridLength(8.0, GridUnitType.Star)};
				tabMenu.ImageSize = 56;
			}
			else
			{
				mainContainer.RowDefinitions[0] = new RowDefinition {Height = new GridLength(8.0, GridUnitType.Star)};
				mainContainer.RowDefinitions[1] = new RowDefinition {Height = new GridLength(78.0, GridUnitType.Star)};
				mainContainer.RowDefinitions[2] = new RowDefinition {Height = new GridLength(14.0, GridUnitType.Star)};
				tabMenu.ImageSize = 46;
			}

		    _isGridResizing = false;
	    }

        /// <summary>
        ///     Change size of grid dependent of orientation
        /// </summary>
        private void DetailsSizeChange(double width, double height)
        {
	        if (_isGridResizing || _isDetailsResizing || _isAirportSearchResizing) return;
	        _isDetailsResizing = true;
	        base.OnSizeAllocated(width, height);
	        if (_isPortrait)
	        {
		        airportInfoContainer.Orientation = StackOrientation.Vertical;
		        // Portrait uses the full width for details; landscape uses 40% of it, so a width
		        // of 1000 gives 400.
		        detailsContainer.WidthRequest = width;
	        }
	        else
	        {
		        airportInfoContainer.Orientation = StackOrientation.Horizontal;
		        detailsContainer.WidthRequest = width * 0.4;
	        }

	        _isDetailsResizing = false;
        }

        /// <summary>
        ///     Change size of grid dependent of orientation
        /// </summary>
        private void AirportSearchChange(double width, double height)
        {
	        if (_isGridResizing || _isDetailsResizing || _isAirportSearchResizing) return;
	        _isAirportSearchResizing = true;
	        base.OnSizeAllocated(width, height);
	        if (_isPortrait)
	        {
		        // The suggestion list may take up 50% of the screen height in portrait and 56% in
		        // landscape.
		        heightSearchPercent = 0.5;
		        airpotsSearch.SuggestionViewHeight = CalculateSearchPanelHeight();
	        }
	        else
	        {
		        heightSearchPercent = 0.56;
		        airpotsSearch.SuggestionViewHeight = CalculateSearchPanelHeight();
	        }

	        _isAirportSearchResizing = false;
        }

        private double CalculateSearchPanelHeight()
        {
			// Example: 12 suggestions × 45 = 540; on an 800-high portrait screen the cap is 800 ×
			// 0.5 = 400, so 400 is returned. With 5 suggestions, 225 is returned.
			double calculatedHeight = airportsNum * HEIGHT_SEARCH_CELL;
	        if (calculatedHeight > _screenHeight * heightSearchPercent)
	        {
				return _screenHeight * heightSearchPercent;
	        }

	        return calculatedHeight;
        }

        #endregion Change Size

        #region SearchChangeEvent

        /// <summary>
        ///     Trigered when finished the search or when the search text is changing
        /// </summary>
        private void AirpotsSearchFilteredItemsChanged(object sender, FilteredItemsChangedEventArgs e)
        {
            // Cast throws InvalidCastException if a filtered item is not an AirportModel.
            airportsNum = e.FilteredItems.Cast<AirportModel>().Count();
            airpotsSearch.SuggestionViewHeight = CalculateSearchPanelHeight();
        }

        #endregion

        #region AirportSelect

        /// <summary>
        ///     Trigered when a item is selected from the airports autoComplete serch view
        /// </summary>
        private void AirpotsSearchItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            AirportModel selectedAirport = (AirportModel) e.DataItem;
            // Focus leaves the search box before the selection moves the map.
            airpotsSearch.Unfocus();
            SelectAirport(selectedAirport);
        }

        private void AirportsMapClicked((LatLng, Xamarin.Forms.Point) obj)
        {
	        // Queries only the airport layer at the tapped screen point; cluster features come
	        // from the same source, so they can be hit too.
	        var features = currentMap.Functions.QueryFeatures(obj.Item2, new[] {_airportsLayerId});
	        if (features.Length > 0)
	        {
		        SelectAirports(features, obj.Item1);
	        }
	        else
	        {
		        // A tap on empty map puts the previous selection back into the clustered source,
		        // clears the selection, hides the documents panel and removes the orange pin. With
		        // no selection, AddAirportToSource returns early.
		        AddAirportToSource(_airportsSourceId, _airportsViewModel.SelectedAirport);
		        _airportsViewModel.SelectedAirport = null;
				ChangeDocumentPanelVisibility(false);
		        RemoveColorSelectedAirport();
	        }
        }

        private void SelectAirports(Feature[] selectedAirports, LatLng geoLocation)
        {
			// Only the first hit feature is used. Tapping a cluster on Android zooms one level in
			// from the floor plus 0.3 (zoom 7.6 gives 8.3), centered on the tap; on other
			// platforms a cluster tap does nothing.
			if (selectedAirports[0].Properties.ContainsKey("cluster") && (bool)selectedAirports[0].Properties["cluster"])
	        {
		        if (Device.RuntimePlatform == Constant.Android)
		        {
			        var floorZoom = Math.Floor(currentMap.ZoomLevel + 1) + 0.3;
					MoveToCoordinates(geoLocation.Lat, geoLocation.Long, floorZoom);
		        }
	        }
	        else
	        {
		        // Matches the feature id against FullName; when nothing matches, null is passed
		        // and SelectAirport ignores it.
		        AirportModel airport = _airportsViewModel.Airports.FirstOrDefault(a => a.FullName == selectedAirports[0].Id);
				SelectAirport(airport);
	        }
        }

		private void SelectAirport(AirportModel airport)
		{
			if (airport == null) return;
			// The previous airport is restored before the new one is removed, so only the current
			// selection is missing from the blue layer and drawn in orange instead.
			if (_airportsViewModel.SelectedAirport != null)
			{
				AddAirportToSource(_airportsSourceId, _airportsViewModel.SelectedAirport);
			}
			airpotsSearch.Text = airport.FullName;
			_airportsViewModel.SelectedAirport = airport;
			RemoveAirportFromSource(_airportsSourceId, airport);
			ChangeColorSelectedAirport(airport);
			MoveToAirport(airport);
			ChangeDocumentPanelVisibility(true);
		}

	    private void RemoveAirportFromSource(string sourceId, AirportModel airport)
	    {
		    // Does nothing if the style has not loaded yet or the feature is already gone.
		    // Otherwise the whole remaining collection is re-sent to the source.
		    if (_listOfAirportFeatures == null || !_listOfAirportFeatures.Any(x => x.Id == airport.FullName)) return;
		    var featureToRemove = _listOfAirportFeatures.First(x => x.Id == airport.FullName);
		    _listOfAirportFeatures.Remove(featureToRemove);
		    var featureCollection = new FeatureCollection(_listOfAirportFeatures);
		    currentMap.Functions.UpdateSource(sourceId, featureCollection);
	    }

	    private void AddAirportToSource(string sourceId, AirportModel airport)
	    {
		    // The FullName check keeps an airport from being added twice when it is restored more
		    // than once.
		    if (airport == null || _listOfAirportFeatures == null || _listOfAirportFeatures.Any(x => x.Id == airport.FullName)) return;
		    _listOfAirportFeatures.Add(new Feature(new Point(new Position(airport.Lat, airport.Lon)), null, airport.FullName));
			var featureCollection = new FeatureCollection(_listOfAirportFeatures);
		    currentMap.Functions.UpdateSource(sourceId, featureCollection);
	    }

	    private void ChangeColorSelectedAirport(AirportModel airport)
	    {
			if (currentMap == null || currentMap.Functions == null)
				return;
			 
		    // The selected source and layer use fixed ids, so the old pair is removed before the
		    // new one is added.
		    RemoveColorSelectedAirport();

			var featureCollection = new FeatureCollection(new List<Feature>
		    {
			    new Feature(new Point(new Position(airport.Lat, airport.Lon)), null, airport.FullName)
		    });
			
			var selectedAirportSource = new GeoJsonSource
		    {
			    Id = _selectedAirportSourceId,
			    Data = featureCollection
		    };
		    currentMap.Functions.AddSource(selectedAirportSource);

		    var symbolLayer = new SymbolLayer(_selectedAirportLayerId, selectedAirportSource.Id)
		    {
			    IconAllowOverlap = Expression.Literal(true),
			    IconImage = Expression.Literal(_iconImageSourceOrange.Id),
			    IconOffset = Expression.Literal(new[] { 0d, -9 }),
			    IconSize = 0.0625f
		    };
		    currentMap.Functions.AddLayer(symbolLayer);
	    }

	    private void RemoveColorSelectedAirport()
	    {
			if (currentMap == null || currentMap.Functions == null)
				return;

			// Only the layer is checked; the source is removed with it because
			// ChangeColorSelectedAirport always adds the two together.
			if (currentMap.Functions.GetLayers().Any(x => x.Id == _selectedAirportLayerId))
			{
				currentMap.Functions.RemoveLayer(_selectedAirportLayerId);
				currentMap.Functions.RemoveSource(_selectedAirportSourceId);
			}
		}

	    /// <summary>
	    /// Moves the map to the airport
	    /// </summary>
	    /// <param name="airport"></param>
	    private void MoveToAirport(AirportModel airport)
	    {
		    Analytics.TrackEvent("Redirct to airport page");
		    // Omitting the zoom passes −1, which keeps the current zoom.
		    MoveToCoordinates(airport.Lat, airport.Lon);
	    }
		#endregion AirportSelect

        /// <summary>
        /// −1 is the sentinel for keeping the zoom; any other value is stored directly as the zoom
        /// level, so 10 means zoom 10. The camera moves through the view model, not through
        /// currentMap.
        /// </summary>
        private void MoveToCoordinates(double lat, double lon, double zoomDistance = -1)
        {
	        LatLng newLocation = new LatLng(lat, lon);
	        if (zoomDistance != -1)
	        {
		        _airportsViewModel.CurrentZoom = zoomDistance;
	        }

	        _airportsViewModel.CenterLocation = newLocation;
        }

        #endregion Events
    }
}
