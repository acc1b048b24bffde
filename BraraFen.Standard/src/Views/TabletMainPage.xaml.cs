/*
 * Runs the tablet layout: a three-column grid with the flight list, a middle map-or-summary area
 * and flight details, plus a header row whose sizes change with orientation and with the chosen
 * side. Both constructors build the XAML and then call CustomIni to bind the page to itself and
 * collapse the map; the parameterless one also starts a flight-list refresh. Other code reaches
 * the page through the static Current and calls SetItem to load details and ShowMapOrSummary to
 * fill the middle area. SetMap stores the flight and the new MapView in fields, and MapStyleLoaded
 * later reads both to draw the route layers. The side-menu and filter taps share one flag that
 * ignores taps for 1300 ms after a panel opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Dtos;
using BraraFen.Standard.Controls;
using BraraFen.Standard.Helper;
using CommonStatic = GALRANIA.Core.Common.HelperClasses.CommonStatic;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.ViewModels;
using BraraFen.Standard.Views.FlightDetials;
using Microsoft.AppCenter.Analytics;
using Microsoft.VisualStudio.Threading;
using Naxam.Controls.Forms;
using Naxam.Mapbox;
using Naxam.Mapbox.Expressions;
using Naxam.Mapbox.Layers;
using Naxam.Mapbox.Sources;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using IShareLink = GALRANIA.Core.Common.Interfaces.IShareLink;

namespace BraraFen.Standard.Views
{
    public partial class TabletMainPage : BaseContentPage
    {
        public static readonly double ImageCoef = 0.8d;

        /// <summary>
        /// Unlike the parameterless constructor, this one hides the navigation bar at once, starts
        /// no list refresh, does not hook the test-mode action and has no try/catch, so an
        /// exception here reaches the caller. The header height is stored before
        /// InitializeComponent, so it is already set when the XAML controls are created.
        /// </summary>
        public TabletMainPage(string username, string password)
        {
            CommonStatic.Instance.TabletPageHeaderHeight = CommonStatic.Instance.GetMediumHeight + 14;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            CustomNavigationPage.SetBarBackground(this, Color.FromHex("#445C74"));
            CustomIni();
            PanelFlightList = panelFlightList;
            Current = this;
        }

        /// <summary>
        /// Any exception is reported and swallowed, so a failure part way through can leave Current
        /// and PanelFlightList unset while the page is still returned to the caller.
        /// </summary>
        public TabletMainPage()
        {
            try
            {
                Analytics.TrackEvent("Table main page visited");
                CommonStatic.Instance.TabletPageHeaderHeight = CommonStatic.Instance.GetMediumHeight + 14;
                InitializeComponent();
                CustomNavigationPage.SetBarBackground(this, Color.FromHex("#445C74"));

                CustomIni();
                // Starts a non-forced refresh, the same call UpdateList(false) makes. It runs
                // before PanelFlightList and Current are assigned.
                panelFlightList.HandleRefreshClicked(false, null, false, BaseCancellationToken);
                PanelFlightList = panelFlightList;
                Current = this;
                customNavBarTablet.TestModeChangeAction = TestModeChangeAction;
            }
            catch (Exception ex)
            {
                ex.TrackErrorWithAdditionalParam();
            }
        }
        /// <summary>
        /// The task from RunAsync is not awaited, so the handler returns before navigation to the
        /// login page finishes. Any exception stays inside the returned JoinableTask.
        /// </summary>
        private void TestModeChangeAction()
        {
            new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () =>
            {
                await App.NavigationService.NavigateAsync("LoginPage", true);
            });
        }

        /// <summary>
        /// The page is the binding context of its nav bar, TailLog button and offline notice. The
        /// map starts in the middle column, not expanded.
        /// </summary>
        private void CustomIni()
        {
            // TailLogCommand raises no change notification, so it has to be assigned before
            // BindingContext is set for the binding to see it. CustomIni runs after
            // InitializeComponent in both constructors, because the named controls it touches are
            // null before that.
            TailLogCommand = new Command(HandleTailLogClicked);
            _panelMenuMap = sideMapMenu;
            ExpandOrShrink(false);
            BindingContext = this;
        }

        public System.Windows.Input.ICommand TailLogCommand { get; private set; }

        /// <summary>
        /// Read at the moment a binding evaluates it and never re-announced. Live updates to the
        /// offline notice go through frmOffline.IsVisible in OnAppearing and
        /// CurrentOnConnectivityChanged.
        /// </summary>
        public bool IsOffline => !CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Builds a taillog deep link from the client id and key, the id of the flight last
        /// selected in the list and the trimmed stored user name. When no flight has been selected,
        /// the flightId parameter is left empty.
        /// </summary>
        private static void HandleTailLogClicked()
        {
            var userName = AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, string.Empty).Trim();

            var urlToSend = $"taillog://DownloadPlan/?clientId={AppConstants.ClientId}&clientKey={AppConstants.ClientKey}&flightId={FlightListViewModel.LastItemSelected?.ID}&username={userName}";

            // The fallback is taken only when the share service exists and reports false. If
            // DependencyService returns null, null == false is false, so the deep link is still
            // opened.
            if (DependencyService.Get<IShareLink>()?.CanOpenUri(urlToSend) == false)
            {
                urlToSend = "https://itunes.apple.com/dk/app/taillog/id947286350?l=da&mt=8";
            }
            // Fire-and-forget: the static handler returns at once, and errors from the launcher
            // stay in the unawaited task.
            new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () =>
            {
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(urlToSend));
            });
        }

        /// <summary>
        /// Keeps the overlay and the spinner in step, so one call both shows and starts them, or
        /// hides and stops them.
        /// </summary>
        public void SetBusy(bool value)
        {
            busyPanel.IsVisible = value;
            busyIndicator.IsRunning = value;
        }

        /// <summary>
        /// The parameterless constructor never hides the navigation bar, so this step covers it.
        /// The offline notice is refreshed from the current state because events are not received
        /// while the page is hidden. The handler added here is removed in OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IShare>().RecoverTintColor();

            frmOffline.IsVisible = !CrossConnectivity.Current.IsConnected;
            CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;
            // Turns off the master-detail swipe gesture while this page is shown, and
            // OnDisappearing turns it back on. This lookup uses the navigation root page, while
            // the side-panel taps look at the current page.
            if (Application.Current.MainPage is NavigationPage navigationPage)
            {
                if (navigationPage.RootPage is MasterDetialMainPage page)
                {
                    page.IsGestureEnabled = false;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossConnectivity.Current.ConnectivityChanged -= CurrentOnConnectivityChanged;
            if (Application.Current.MainPage is NavigationPage navigationPage)
            {
                if (navigationPage.RootPage is MasterDetialMainPage page)
                {
                    page.IsGestureEnabled = true;
                }
            }
        }

        /// <summary>
        /// Changes only IsEnabled, so the list stays on screen but stops taking input.
        /// </summary>
        public void SetFlightListVisibilty(bool value)
        {
            flightListContainer.IsEnabled = value;
        }

        private void CurrentOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            frmOffline.IsVisible = !e.IsConnected;
        }

        /// <summary>
        /// Public entry point for other code, which decides whether the refresh is forced.
        /// </summary>
        public void UpdateList(bool forceRefresh)
        {
            panelFlightList.HandleRefreshClicked(forceRefresh, null, false, BaseCancellationToken);
        }

        private void TabMenuButtonTapped(object sender, EventArgs e)
        {
        }

        private void BackTapped(object sender, EventArgs e)
        {
            ChangeSideDisplay();
        }

        private void ExpandOrShrinkTapped(object sender, EventArgs e)
        {
            ExpandOrShrink(!_isMapExpand);
        }

        /// <summary>
        /// Expanded, the map starts at column 0 and spans all three columns, and the list, details
        /// and filter are hidden. Collapsed, the map sits alone in column 1 and both side panels
        /// become visible. _isMapExpand records the state so the toggle tap can flip it.
        /// </summary>
        private void ExpandOrShrink(bool isExpand)
        {
            _isMapExpand = isExpand;

            expandMap.IsVisible = !_isMapExpand;
            shrinkMap.IsVisible = _isMapExpand;

            // The chained assignment gives both side panels the same visibility. ChangeSideDisplay
            // depends on this and then hides one of them.
            flightListContainer.IsVisible = panelFlightDetails.IsVisible = !_isMapExpand;

            if (_isMapExpand)
            {
                Grid.SetColumn(mapContainer, 0);
                Grid.SetColumnSpan(mapContainer, 3);
                filter.IsVisible = false;
            }
            else
            {
                Grid.SetColumn(mapContainer, 1);
                Grid.SetColumnSpan(mapContainer, 1);
                filter.IsVisible = true;
            }
        }

        /// <summary>
        /// Always builds a fresh MapView and swaps it into the container, which also replaces a
        /// summary shown there. The flight is stored first so MapStyleLoaded can read it later.
        /// With a null flight or no route points the map keeps its default view and gets no
        /// style-loaded command, so no route is drawn.
        /// </summary>
        public void SetMap(FlightDto flightDetails)
        {
            var mapView = new MapView();

            _flightDetails = flightDetails;

            mapView.VerticalOptions = LayoutOptions.FillAndExpand;
            mapView.HorizontalOptions = LayoutOptions.FillAndExpand;
            mapView.MapStyle = new MapStyle("https://api.mapbox.com/styles/v1/example-user/YOUR_STYLE_ID?access_token=YOUR_MAPBOX_ACCESS_TOKEN");
            mapView.RotateEnabled = false;
            mapView.ForegroundLoadColor = Color.White;

            if (flightDetails != null)
            {
                var points = flightDetails.RoutePoints;
                if (points != null && points.Any())
                {
                    // Seeding the box from the first point makes lat/lon the minimums and
                    // maxLat/maxLon the maximums. For example, points (55,10) and (57,12) give a
                    // box from (55,10) to (57,12) with its center at (56,11). A single point gives
                    // a box of zero size.
                    var lat = points[0].Lat;
                    var lon = points[0].Lon;
                    var maxLat = lat;
                    var maxLon = lon;
                    foreach (var point in flightDetails.RoutePoints)
                    {
                        lat = Math.Min(lat, point.Lat);
                        lon = Math.Min(lon, point.Lon);
                        maxLat = Math.Max(maxLat, point.Lat);
                        maxLon = Math.Max(maxLon, point.Lon);
                    }

                    var center = new Xamarin.Forms.Maps.Position((lat + maxLat) * 0.5, (lon + maxLon) * 0.5);

                    // The distance is the diagonal of the bounding box, measured from its
                    // south-west corner to its north-east corner.
                    var distance = Xamarin.Forms.Maps.Distance.BetweenPositions(new Xamarin.Forms.Maps.Position(lat, lon), new Xamarin.Forms.Maps.Position(maxLat, maxLon));

                    var distContour = distance.Meters;
                    // A route along one parallel has no latitude span to divide by.
                    if (Math.Abs(lat - maxLat) < Math.Abs(lon - maxLon) && lat != maxLat)
                    {
                        // A route wider in longitude than in latitude gets its distance enlarged
                        // by a tenth of the span ratio. For a latitude span of 1 and a longitude
                        // span of 5 the factor is 5/1/10 = 0.5, so distContour becomes 1.5 times
                        // the diagonal. That larger distance leads to a wider view.
                        distContour = distContour + distContour * (Math.Abs(lon - maxLon) / Math.Abs(lat - maxLat) / 10);
                    }

                    mapView.Center = new LatLng(center.Latitude, center.Longitude);
                    mapView.ZoomLevel = MapboxHelper.CalculateZoomLevel(center.Latitude, distContour);
                    // The route layers can only be added once the style has loaded, so drawing is
                    // deferred to this callback. Routes with no points never get a callback.
                    mapView.DidFinishLoadingStyleCommand = new Command(MapStyleLoaded);
                }
            }

            // MapStyleLoaded reads this field and _flightDetails rather than its own argument, so
            // it draws the most recently stored flight on the most recently created map.
            _mapView = mapView;
            mapViewContainer.Children.Clear();
            mapViewContainer.Children.Add(mapView);
        }

        /// <summary>
        /// Replaces the middle area with a white, vertically scrolling label. A null or empty
        /// summary shows the fixed no-summary text in the bold font, and a real summary uses the
        /// regular font. The caller must pass a non-null flight, which ShowMapOrSummary checks.
        /// _mapView still points at the removed map afterwards.
        /// </summary>
        private void ShowSumary(FlightDto flightDetailsExt)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };

            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.VerticalOptions = LayoutOptions.FillAndExpand;
            label.LineBreakMode = LineBreakMode.WordWrap;

            label.TextColor = Color.Black;

            var fontFamily = Utils.SummaryFontFamily;
            var fontFamilyBold = Utils.SummaryFontFamilyBold;

            if (string.IsNullOrEmpty(flightDetailsExt.FlightSummary))
            {
                label.FontFamily = fontFamilyBold;
                label.Text = AppResource.no_flight_summary_text;
            }
            else
            {
                label.FontFamily = fontFamily;
                label.Text = flightDetailsExt.FlightSummary;
            }

            var stackLayout = new StackLayout {Padding = new Thickness(20)};
            stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                Content = stackLayout
            };

            stackLayout.Children.Add(label);

            mapViewContainer.Children.Clear();
            mapViewContainer.Children.Add(scrollView);
        }

        /// <summary>
        /// Layers added later draw above earlier ones. With this order the straight line sits over
        /// the waypoint icons, and the start and end icons sit on top of everything.
        /// </summary>
        private void MapStyleLoaded(object obj)
        {
            var flightDetail = _flightDetails;

            if (flightDetail != null)
            {
                var points = flightDetail.RoutePoints;
                // A line needs two positions, and the first and last points are taken off the
                // waypoints, so a route of one point is not drawn.
                if (points.Count > 1)
                {
                    SetLinePath(_mapView, flightDetail);
                    SetPointPath(_mapView, flightDetail);
                    SetStraightPath(_mapView, flightDetail);
                    SetStartAndEndPoints(_mapView, flightDetail);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the details panel is bound to a FlightDetailsViewModel. It loads the
        /// flight by id, then sets the title to its FlightLogId, or to an empty string when no
        /// detail came back. The call returns at once, before loading finishes.
        /// </summary>
        public void SetItem(int id)
        {
            var flightDetailsViewModel = panelFlightDetails.BindingContext as FlightDetailsViewModel;
            if (flightDetailsViewModel != null)
            {
                flightDetailsViewModel.IsBusy = true;

                var jtf = new JoinableTaskFactory(new JoinableTaskContext());
                jtf.RunAsync(async () =>
                {
                    try
                    {
                        await flightDetailsViewModel.SetUserIdAsync(id);

                        var lgid = flightDetailsViewModel?.FlightDetial?.FlightLogId ?? string.Empty;
                        // The title is set after switching to the main thread, because it changes
                        // a property the view is bound to.
                        await jtf.SwitchToMainThreadAsync();
                        flightDetailsViewModel.Title = lgid;
                    }
                    catch (Exception ex)
                    {
                        // The task is not awaited, so a failed load is reported here.
                        Utils.TrackErrorWithAdditionalParam(ex);
                    }
                    finally
                    {
                        // The busy flag stays on for 2.5 seconds after success or failure. The
                        // timer fires only once because its callback returns false.
                        Device.StartTimer(TimeSpan.FromMilliseconds(2500), () =>
                        {
                            flightDetailsViewModel.IsBusy = false;
                            return false; // True = Repeat again, False = Stop the timer
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Each accepted tap installs a new MasterPage as the master and slides it open. Taps that
        /// arrive within the delay started by OpeningSidePanel are ignored.
        /// </summary>
        private void tapSideMenu_Tapped(object sender, EventArgs e)
        {
            if (_isSidePanelIsOpening)
            {
                return;
            }

            if (Application.Current.MainPage is NavigationPage navigation)
            {
                if (navigation.CurrentPage is MasterDetialMainPage page)
                {
                    OpeningSidePanel();
                    page.Master = new MasterPage();
                    page.IsPresented = true;
                }
            }
        }

        /// <summary>
        /// The refresh button always forces a refresh, unlike the first load in the constructor.
        /// </summary>
        private void BtnRefresh_Clicked(object sender, EventArgs e)
        {
            panelFlightList.HandleRefreshClicked(true, null, false, BaseCancellationToken);
        }

        /// <summary>
        /// Works like the side-menu tap but opens a FilterMasterPage. Both share
        /// _isSidePanelIsOpening, so a tap on either is ignored within 1300 ms of opening the
        /// other.
        /// </summary>
        private void FilterTapped(object sender, EventArgs e)
        {
            if (_isSidePanelIsOpening)
            {
                return;
            }

            if (Application.Current.MainPage is NavigationPage navigation)
            {
                if (navigation.CurrentPage is MasterDetialMainPage page)
                {
                    OpeningSidePanel();
                    page.Master = new FilterMasterPage();
                    page.IsPresented = true;
                }
            }
        }

        /// <summary>
        /// Flips between the list side and the details side. The list side uses star widths
        /// 46/8/46, giving the middle column 8% of the width. The details side uses 43/14/43,
        /// giving it 14%. These widths overwrite the ones set by OrientationChanged, and the other
        /// way round, so whichever runs last decides the layout.
        /// </summary>
        private void ChangeSideDisplay()
        {
            _isFlightList = !_isFlightList;
            // A side switch always leaves the map collapsed. Collapsing shows both panels, so it
            // comes before the one panel of this side is chosen.
            ExpandOrShrink(false);
            flightListContainer.IsVisible = _isFlightList;
            panelFlightDetails.IsVisible = !_isFlightList;
            expandMap.IsVisible = true;
            shrinkMap.IsVisible = false;
            var columnDefinitions = gridMain.ColumnDefinitions;
            if (_isFlightList)
            {
                columnDefinitions[0] = new ColumnDefinition
                {
                    Width = new GridLength(46, GridUnitType.Star)
                };
                columnDefinitions[1] = new ColumnDefinition
                {
                    Width = new GridLength(8, GridUnitType.Star)
                };
                columnDefinitions[2] = new ColumnDefinition
                {
                    Width = new GridLength(46, GridUnitType.Star)
                };
            }
            else
            {
                columnDefinitions[0] = new ColumnDefinition
                {
                    Width = new GridLength(43, GridUnitType.Star)
                };
                columnDefinitions[1] = new ColumnDefinition
                {
                    Width = new GridLength(14, GridUnitType.Star)
                };
                columnDefinitions[2] = new ColumnDefinition
                {
                    Width = new GridLength(43, GridUnitType.Star)
                };
            }
        }

        /// <summary>
        /// Portrait uses rows 6/94 and columns 40/25/35. Landscape uses rows 8/92 and columns
        /// 35/35/30. In landscape the middle column therefore gets 35% of the width, against 25% in
        /// portrait.
        /// </summary>
        protected override void OrientationChanged(OrientationValue orientation)
        {
            Analytics.TrackEvent("Orientation Change");
            base.OrientationChanged(orientation);
            var rowDefinitions = gridMain.RowDefinitions;
            var columnDefinitions = gridMain.ColumnDefinitions;
            if (orientation == OrientationValue.Portrait)
            {
                rowDefinitions[0] = new RowDefinition
                {
                    Height = new GridLength(6, GridUnitType.Star)
                };
                rowDefinitions[1] = new RowDefinition
                {
                    Height = new GridLength(94, GridUnitType.Star)
                };

                columnDefinitions[0] = new ColumnDefinition
                {
                    Width = new GridLength(40, GridUnitType.Star)
                };
                columnDefinitions[1] = new ColumnDefinition
                {
                    Width = new GridLength(25, GridUnitType.Star)
                };
                columnDefinitions[2] = new ColumnDefinition
                {
                    Width = new GridLength(35, GridUnitType.Star)
                };
            }
            else
            {
                rowDefinitions[0] = new RowDefinition
                {
                    Height = new GridLength(8, GridUnitType.Star)
                };
                rowDefinitions[1] = new RowDefinition
                {
                    Height = new GridLength(92, GridUnitType.Star)
                };

                columnDefinitions[0] = new ColumnDefinition
                {
                    Width = new GridLength(35, GridUnitType.Star)
                };
                columnDefinitions[1] = new ColumnDefinition
                {
                    Width = new GridLength(35, GridUnitType.Star)
                };
                columnDefinitions[2] = new ColumnDefinition
                {
                    Width = new GridLength(30, GridUnitType.Star)
                };
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A square size counts as portrait.
            _isPortrait = width <= height;
        }

        /// <summary>
        /// Draws one LineString through all route points in their list order. When a layer with the
        /// derived id already exists, only the source data is replaced. Otherwise the source and
        /// its layer are both added, so repeated calls on the same map do not add duplicate layers.
        /// </summary>
        private static void SetLinePath(MapView map, FlightDto flightDetails)
        {
            var features = new List<GeoJSON.Net.Feature.Feature>
            {  
                new GeoJSON.Net.Feature.Feature(new GeoJSON.Net.Geometry.LineString(flightDetails.RoutePoints.Select(x => new GeoJSON.Net.Geometry.Position(x.Lat, x.Lon)))),
            };

            var geoJsonCollection = new GeoJsonSource("path-line.source", new GeoJSON.Net.Feature.FeatureCollection(features));

            if (map.Functions.GetLayers().Any(x => x.Id == geoJsonCollection.Id + ".linelayer"))
            {
                map.Functions.UpdateSource(geoJsonCollection.Id, geoJsonCollection.Data);
            }
            else
            {
                map.Functions.AddSource(geoJsonCollection);

                map.Functions.AddLayer(new LineLayer(geoJsonCollection.Id + ".linelayer", geoJsonCollection.Id)
                {
                    LineCap = "round",
                    LineJoin = "round",
                    LineBlur = 0.7f,
                    LineWidth = 2f,
                    LineColor = Xamarin.Forms.Color.FromHex("#DD0000E0")
                });
            }
        }

        private static void SetPointPath(MapView map, FlightDto flightDetails)
        {
            var features = new List<GeoJSON.Net.Feature.Feature>();
            var img = (IconImageSource)(ImageSource)"waypoint.png";
            // The style image is registered on every call, including when the layer already
            // exists.
            map.Functions.AddStyleImage(img);

            // Works on a copy so RoutePoints stays whole for the other layers. The first and last
            // points are dropped because they get their own icons. For example, 5 route points
            // give 3 waypoint icons, and 2 points give an empty collection.
            var tempList = new List<RoutePointDto>(flightDetails.RoutePoints);
            tempList.RemoveAt(0);
            tempList.RemoveAt(tempList.Count - 1);

            foreach (var item in tempList)
            {
                features.Add(new GeoJSON.Net.Feature.Feature(new GeoJSON.Net.Geometry.Point(new GeoJSON.Net.Geometry.Position(item.Lat, item.Lon)), id: item.Id.ToString()));
            }

            var geoJsonCollection = new GeoJsonSource("path-points.source", new GeoJSON.Net.Feature.FeatureCollection(features));

            if (map.Functions.GetLayers().Any(x => x.Id == geoJsonCollection.Id + ".layer"))
            {
                map.Functions.UpdateSource(geoJsonCollection.Id, geoJsonCollection.Data);
            }
            else
            {
                map.Functions.AddSource(geoJsonCollection);

                // IconAllowOverlap keeps waypoint icons that collide with other symbols from being
                // hidden.
                map.Functions.AddLayer(new SymbolLayer(geoJsonCollection.Id + ".layer", geoJsonCollection.Id)
                {
                    IconAllowOverlap = Expression.Literal(true),
                    IconImage = Expression.Literal(img.Id),
                    IconSize = Expression.Literal(1.14f),
                    IconOffset = Expression.Literal(new float[] { 0, -1.24f }),
                });
            }
        }

        /// <summary>
        /// Draws a two-position line straight from the first route point to the last, in a
        /// different colour from the route line. It uses its own source id so it does not clash
        /// with the route-line layer.
        /// </summary>
        private static void SetStraightPath(MapView map, FlightDto flightDetails)
        {
            var features = new List<GeoJSON.Net.Feature.Feature>();

            var startPoint = new GeoJSON.Net.Geometry.Position(flightDetails.RoutePoints[0].Lat, flightDetails.RoutePoints[0].Lon);
            // [^1] selects the last route point.
            var lastPoint = new GeoJSON.Net.Geometry.Position(flightDetails.RoutePoints[^1].Lat, flightDetails.RoutePoints[^1].Lon);

            features.Add(new GeoJSON.Net.Feature.Feature(new GeoJSON.Net.Geometry.LineString(new List<GeoJSON.Net.Geometry.Position> { startPoint, lastPoint})));

            var featureCollection = new GeoJSON.Net.Feature.FeatureCollection(features);
            var geoJsonCollection = new GeoJsonSource("straight-path-line.source", featureCollection);

            if (map.Functions.GetLayers().Any(x => x.Id == geoJsonCollection.Id + ".linelayer"))
            {
                map.Functions.UpdateSource(geoJsonCollection.Id, featureCollection);
            }
            else
            {
                map.Functions.AddSource(geoJsonCollection);
                map.Functions.AddLayer(new LineLayer(geoJsonCollection.Id + ".linelayer", geoJsonCollection.Id)
                {
                    LineCap = "round",
                    LineJoin = "round",
                    LineBlur = 0.7f,
                    LineWidth = 2f,
                    LineColor = Color.FromHex("#75E00000")
                });
            }
        }

        /// <summary>
        /// Re-checks for a null flight and empty points, although MapStyleLoaded already requires
        /// more than one point.
        /// </summary>
        private static void SetStartAndEndPoints(MapView map, FlightDto flightDetails)
        {
            if (flightDetails != null)
            {
                var points = flightDetails.RoutePoints;
                if (points != null && points.Any())
                {
                    SetStartPoint(map, flightDetails);
                    SetEndPoint(map, flightDetails);
                }
            }
        }

        /// <summary>
        /// Marks the first route point with its own icon, source and layer, separate from the
        /// waypoints. It reuses the update-or-add pattern keyed on the layer id.
        /// </summary>
        private static void SetStartPoint(MapView map, FlightDto flightDetails)
        {
            var features = new List<GeoJSON.Net.Feature.Feature>();
            var img = (IconImageSource)(ImageSource)"ICAO_symbol_84_blue_2.png";
            map.Functions.AddStyleImage(img);

            features.Add(new GeoJSON.Net.Feature.Feature(new GeoJSON.Net.Geometry.Point(new GeoJSON.Net.Geometry.Position(flightDetails.RoutePoints[0].Lat, flightDetails.RoutePoints[0].Lon)), id: flightDetails.RoutePoints[0].Id.ToString()));

            var source = new GeoJsonSource("path-points.start.source", new GeoJSON.Net.Feature.FeatureCollection(features));

            if (map.Functions.GetLayers().Any(x => x.Id == source.Id + ".layer"))
            {
                map.Functions.UpdateSource(source.Id, source.Data);
            }
            else
            {
                map.Functions.AddSource(source);

                map.Functions.AddLayer(new SymbolLayer(source.Id + ".layer", source.Id)
                {
                    IconAllowOverlap = Expression.Literal(true),
                    IconImage = Expression.Literal(img.Id),
                });
            }
        }

        /// <summary>
        /// Same as SetStartPoint, but for the last route point and with a different icon.
        /// </summary>
        private static void SetEndPoint(MapView map, FlightDto flightDetails)
        {
            var features = new List<GeoJSON.Net.Feature.Feature>();
            var img = (IconImageSource)(ImageSource)"ICAO_symbol_84_orange_2.png";
            map.Functions.AddStyleImage(img);

            features.Add(
                new GeoJSON.Net.Feature.Feature(
                    new GeoJSON.Net.Geometry.Point(
                        new GeoJSON.Net.Geometry.Position(
                            flightDetails.RoutePoints[^1].Lat,
                            flightDetails.RoutePoints[^1].Lon)),
                    id: flightDetails.RoutePoints[^1].Id.ToString()));

            var source = new GeoJsonSource("path-points.end.source", new GeoJSON.Net.Feature.FeatureCollection(features));

            if (map.Functions.GetLayers().Any(x => x.Id == source.Id + ".layer"))
            {
                map.Functions.UpdateSource(source.Id, source.Data);
            }
            else
            {
                map.Functions.AddSource(source);

                map.Functions.AddLayer(new SymbolLayer(source.Id + ".layer", source.Id)
                {
                    IconAllowOverlap = Expression.Literal(true),
                    IconImage = Expression.Literal(img.Id),
                });
            }
        }

        /// <summary>
        /// Holds the most recently constructed page. It is set at the end of each constructor, so
        /// if the parameterless constructor fails it keeps its previous value.
        /// </summary>
        public static TabletMainPage Current { get; private set; }

        /// <summary>
        /// Raises PropertyChanged only when a different panel is assigned. Each constructor assigns
        /// it once.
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
                OnPropertyChanged(nameof(PanelFlightList));
            }
        }

        /// <summary>
        /// Raises the guard flag and clears it with a one-shot timer after _sidePanelDelay ms,
        /// which is the window in which repeated taps are ignored.
        /// </summary>
        private void OpeningSidePanel()
        {
            _isSidePanelIsOpening = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(_sidePanelDelay), () =>
            {
                _isSidePanelIsOpening = false;
                return false; // True = Repeat again, False = Stop the timer
            });
        }

        private StackLayout _panelMenuMap;
        private bool _isMapExpand;

        private FlightDto _flightDetails;

        private MapView _mapView;

        private const int _sidePanelDelay = 1300;
        private bool _isSidePanelIsOpening;

        private StackLayoutFlightList _panelFlightList;

        /// <summary>
        /// True until a summary is requested. It is updated even when ShowMapOrSummary receives a
        /// null flight.
        /// </summary>
        private bool _isMapShown = true;

        private bool _isPortrait = true;
        private bool _isFlightList = true;

        /// <summary>
        /// The requested mode is recorded before the null check. A null flight therefore changes
        /// the flag but leaves the middle area as it was.
        /// </summary>
        public void ShowMapOrSummary(FlightDto flightDetailsExt, bool isSummary )
        {
			_isMapShown = !isSummary;
			if (flightDetailsExt == null)
			{
				return;
			}
		
			if (_isMapShown)
			{
				SetMap(flightDetailsExt);
            }
			else
			{
				ShowSumary(flightDetailsExt);
			}
        }
    }
}
