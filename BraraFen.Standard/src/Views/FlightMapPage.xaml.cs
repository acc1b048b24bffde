/*
 * Shows one flight's recorded route on a Mapbox map page. The constructor checks a phone-state
 * permission on Android only before building the map. Without it, the user is offered the app
 * settings, the map container is emptied, and OnAppearing retries the check so the map is built
 * once the permission is present. InitMap fits the camera to the bounding box of the route points
 * and registers MapStyleLoaded, which draws the flown line, waypoint icons, a straight
 * first-to-last line and airport icons on top of the loaded style. Every drawing method reads the
 * shared _flightDetails and _currentMap, so it depends on InitMap having created the view.
 */
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Dtos;
using BraraFen.Standard.Helper;
using BraraFen.Standard.Interfaces;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Microsoft.AppCenter.Analytics;
using Naxam.Controls.Forms;
using Naxam.Mapbox;
using Naxam.Mapbox.Expressions;
using Naxam.Mapbox.Layers;
using Naxam.Mapbox.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightMapPage : BaseContentPage
    {        
        /// <summary>
        /// Null until InitMap runs; CheckPhonePermission treats null as "map still to be built",
        /// and every drawing method goes through its Functions.
        /// </summary>
        private MapView _currentMap;
        /// <summary>
        /// Set once in the constructor and read by both the camera fit and every drawn layer.
        /// </summary>
        private readonly FlightDto _flightDetails;

        public FlightMapPage(FlightDto flightDetails)
        {
            Analytics.TrackEvent("Flight map page visited");
            InitializeComponent();
            CustomNavigationPage.SetTitleColor(this, Color.White);
            Title = FlightListItemDto.GetFlightIdToShow(flightDetails.FlightLogId);

            _flightDetails = flightDetails;

            // Platforms other than Android skip the check and build the map right away.
            var havePermission = true;

            if (Device.RuntimePlatform == "Android")
            {
                havePermission = DependencyService.Get<ICheckPermission>().CheckPhoneStateReadPermission();
            }

            if (havePermission)
            {
                InitMap();
            }
            else
            {
                // SettingsPhonePrmission is async void and not awaited, so the container is
                // cleared as soon as the alert is shown, not after the user answers.
                SettingsPhonePrmission();
                mapContainer.Children.Clear();
            }
        }

        /// <summary>
        /// Only opens the settings; nothing is rebuilt here, and the map appears when OnAppearing
        /// finds the permission granted.
        /// </summary>
        private async void SettingsPhonePrmission()
        {
            bool answer = await Xamarin.Forms.Application.Current.MainPage
                    .DisplayAlert("No permission to call.", 
                    "Due to an issue in the map component we need access to your calls. We are not using or storing this data.", "Yes", "No");

            if (answer)
            {
                DependencyService.Get<ILocationService>().OpenAppSettings();
            }

            return;
        }

        /// <summary>
        /// Builds a fresh MapView on each call and stores it in _currentMap; with no route points,
        /// center and zoom are left unset.
        /// </summary>
        private void InitMap()
        {
            var map = new MapView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MapStyle = new MapStyle("https://api.mapbox.com/styles/v1/example-user/example-style?access_token=YOUR_MAPBOX_ACCESS_TOKEN"),
                ForegroundLoadColor = Color.White,
                RotateEnabled = false,
                DidFinishLoadingStyleCommand = new Command<MapStyle>(MapStyleLoaded)
            };

            // Translate the List of locations to center of map and zooming level.
            if (_flightDetails.RoutePoints?.Count > 0)
            {
                // Seeding the bounds from the first point rather than from extreme constants lets
                // the loop use plain Min and Max.
                var minlat = _flightDetails.RoutePoints[0].Lat;
                var minlon = _flightDetails.RoutePoints[0].Lon;
                var maxlat = minlat;
                var maxlon = minlon;

                foreach(var point in _flightDetails.RoutePoints)
                {
                    minlat = Math.Min(minlat, point.Lat);
                    minlon = Math.Min(minlon, point.Lon);
                    maxlat = Math.Max(maxlat, point.Lat);
                    maxlon = Math.Max(maxlon, point.Lon);
                }

                // The diagonal of the bounding box in meters stands for the extent the zoom level
                // must cover.
                var distancePast = Distance.BetweenPositions(new Position(minlat, minlon), new Position(maxlat, maxlon)).Meters;

                // Midpoint of the box, e.g. points (10, 20), (12, 21) and (11, 25) give bounds lat
                // 10–12 and lon 20–25, so the center is (11, 22.5).
                var center = new Position((minlat + maxlat) * 0.50, (minlon + maxlon) * 0.50);

                map.Center = new LatLng(center.Latitude, center.Longitude);

                // When the route spans more longitude than latitude, the distance is widened so
                // the zoom leaves room for the wide extent. For example, with a 2° latitude span
                // and a 10° longitude span, the ratio is 10 / 2 / 10 = 0.5, so the distance grows
                // by 50%. A route along one parallel has no latitude span to divide by.
                if(Math.Abs(minlat - maxlat) < Math.Abs(minlon - maxlon) && minlat != maxlat)
                    distancePast += distancePast * (Math.Abs(minlon - maxlon) / Math.Abs(minlat - maxlat) / 10);

                // The zoom comes from the center latitude and the possibly widened distance.
                map.ZoomLevel = MapboxHelper.CalculateZoomLevel(center.Latitude, distancePast);
            }

            _currentMap = map;

            // The view is added only to an empty container, so a repeated InitMap call does not
            // stack a second map beside the first.
            if (mapContainer.Children.Count == 0)
            {
                mapContainer.Children.Add(_currentMap);
            }
        }

        /// <summary>
        /// On Android, this builds the map the first time the permission is found, so coming back
        /// from the settings with it granted shows the map. On other platforms it does nothing,
        /// since the constructor already built the map.
        /// </summary>
        private void CheckPhonePermission()
        {
            if (Device.RuntimePlatform == "Android")
            {
                var havePermission = DependencyService.Get<ICheckPermission>().CheckPhoneStateReadPermission();

                if (havePermission)
                {
                    if (_currentMap == null)
                    {
                        InitMap();
                    }
                }

            }
        }

        /// <summary>
        /// This also runs right after construction; when the permission was already present,
        /// _currentMap is set by then and no second map is built.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            CheckPhonePermission();
        }

        /// <summary>
        /// Invoked through DidFinishLoadingStyleCommand. The four steps add their layers in this
        /// order, so the airport icons, added last, sit above the lines and waypoints.
        /// </summary>
        private void MapStyleLoaded(MapStyle obj)
        {
            // This runs on each style load, and the drawing needs at least two route points: a
            // line needs two positions, and the first and last points are taken off the waypoints.
            if (_flightDetails.RoutePoints?.Count > 1)
            {
                SetLinePath();
                SetPointPath();
                SetStraightPath();
                SetStartAndEndPoints();
            }
        }

        /// <summary>
        /// Set line path from all route points
        /// </summary>
        private void SetLinePath()
        {
            var features = new List<Feature>();

            // A single LineString through every route point in list order; each Position takes
            // latitude then longitude.
            features.Add(new Feature(new LineString(_flightDetails.RoutePoints.Select(x => new GeoJSON.Net.Geometry.Position(x.Lat, x.Lon)))));

            var collection = new FeatureCollection(features);
            // The layer id is the source id plus a suffix, so the source ids across the drawing
            // methods must stay distinct for the layer ids to stay distinct too.
            var geoJsonSource = new GeoJsonSource("path-line.source", collection);

            _currentMap.Functions.AddSource(geoJsonSource);
            _currentMap.Functions.AddLayer(new LineLayer(geoJsonSource.Id + ".linelayer", geoJsonSource.Id)
            {
                LineCap = "round",
                LineJoin = "round",
                LineBlur = 0.7f,
                LineWidth = 2f,
                LineColor = Color.FromHex("#DD0000E0")
            });
        }

        private void SetPointPath()
        {
            var features = new List<Feature>();

            // The image is registered with the style before the symbol layer refers to it by its
            // Id.
            IconImageSource waypointIcon = (ImageSource)"waypoint.png";
            _currentMap.Functions.AddStyleImage(waypointIcon);

            // Copying the list lets the airports be removed without changing
            // _flightDetails.RoutePoints, which the later drawing steps still index.
            var routePointsWihoutEdgeAiportrs = new List<RoutePointDto>(_flightDetails.RoutePoints);

            // Remove last and first points.
            routePointsWihoutEdgeAiportrs.RemoveAt(0);
            // With exactly two route points, both removals empty the copy and the layer is added
            // with an empty collection.
            routePointsWihoutEdgeAiportrs.RemoveAt(routePointsWihoutEdgeAiportrs.Count - 1);

            foreach (var point in routePointsWihoutEdgeAiportrs)
            {
                // Each waypoint feature carries its route point Id as the feature id and no
                // properties.
                features.Add(new Feature(new GeoJSON.Net.Geometry.Point(new GeoJSON.Net.Geometry.Position(point.Lat, point.Lon)), default, point.Id.ToString()));
            }

            var collection = new FeatureCollection(features);
            var geoJsonSource = new GeoJsonSource("path-points.source", collection);

            _currentMap.Functions.AddSource(geoJsonSource);
            // Allowing overlap keeps closely spaced waypoints all visible, and the negative second
            // offset shifts each icon upward from its point.
            _currentMap.Functions.AddLayer(new SymbolLayer(geoJsonSource.Id + ".layer", geoJsonSource.Id)
            {
                IconAllowOverlap = Expression.Literal<bool>(true),
                IconImage = Expression.Literal<string>(waypointIcon.Id),
                IconSize = Expression.Literal<float>(1.14f),
                IconOffset = Expression.Literal<float[]>(new float[2] { 0, -1.24f })
            });
        }

        private void SetStraightPath()
        {
            var features = new List<Feature>();

            // Only the first and last route points are used, giving a direct line to set against
            // the flown path.
            var startPosition = new GeoJSON.Net.Geometry.Position(_flightDetails.RoutePoints[0].Lat, _flightDetails.RoutePoints[0].Lon);

            var endPosition = new GeoJSON.Net.Geometry.Position(
                _flightDetails.RoutePoints[_flightDetails.RoutePoints.Count - 1].Lat, 
                _flightDetails.RoutePoints[_flightDetails.RoutePoints.Count - 1].Lon);

            features.Add(new Feature(new LineString(new List<GeoJSON.Net.Geometry.Position> { startPosition, endPosition })));

            var collection = new FeatureCollection(features);
            var geoJsonSource = new GeoJsonSource("straight-path-line.source", collection);

            _currentMap.Functions.AddSource(geoJsonSource);
            _currentMap.Functions.AddLayer(new LineLayer(geoJsonSource.Id + ".linelayer", geoJsonSource.Id)
            {
                LineCap = "round",
                LineJoin = "round",
                LineBlur = 0.7f,
                LineWidth = 2f,
                LineColor = Color.FromHex("#75E00000"),
            });
        }

        /// <summary>
        /// Start is added before end, so when both points coincide, as on a round trip, the end
        /// icon is drawn over the start icon.
        /// </summary>
        private void SetStartAndEndPoints()
        {
            SetStartPoint();
            SetEndPoint();
        }

        /// <summary>
        /// Uses its own image and source so the start icon differs from the end icon; the feature
        /// id is the first route point's Id.
        /// </summary>
        private void SetStartPoint()
        {
            var features = new List<Feature>();

            IconImageSource startAirportIcon = (ImageSource)"ICAO_symbol_84_blue_2.png";
            _currentMap.Functions.AddStyleImage(startAirportIcon);

            features.Add(new Feature(
                new GeoJSON.Net.Geometry.Point(new GeoJSON.Net.Geometry.Position(_flightDetails.RoutePoints[0].Lat, _flightDetails.RoutePoints[0].Lon)), 
                default, 
                _flightDetails.RoutePoints[0].Id.ToString()));

            var collection = new FeatureCollection(features);
            var geoJsonSource = new GeoJsonSource("path-points.start.source", collection);

            _currentMap.Functions.AddSource(geoJsonSource);
            _currentMap.Functions.AddLayer(new SymbolLayer(geoJsonSource.Id + ".layer", geoJsonSource.Id)
            {
                IconAllowOverlap = Expression.Literal<bool>(true),
                IconImage = Expression.Literal<string>(startAirportIcon.Id)
            });
        }

        /// <summary>
        /// Mirrors SetStartPoint for the last route point, with its own image and source id.
        /// </summary>
        private void SetEndPoint()
        {
            var features = new List<Feature>();

            IconImageSource endAirportIcon = (ImageSource)"ICAO_symbol_84_orange_2.png";
            _currentMap.Functions.AddStyleImage(endAirportIcon);

            features.Add(new Feature(
                new GeoJSON.Net.Geometry.Point(new GeoJSON.Net.Geometry.Position(
                    _flightDetails.RoutePoints[_flightDetails.RoutePoints.Count - 1].Lat,
                    _flightDetails.RoutePoints[_flightDetails.RoutePoints.Count - 1].Lon)),
                default,
                _flightDetails.RoutePoints[_flightDetails.RoutePoints.Count - 1].Id.ToString()));

            var collection = new FeatureCollection(features);
            var geoJsonSource = new GeoJsonSource("path-points.end.source", collection);

            _currentMap.Functions.AddSource(geoJsonSource);
            _currentMap.Functions.AddLayer(new SymbolLayer(geoJsonSource.Id + ".layer", geoJsonSource.Id)
            {
                IconAllowOverlap = Expression.Literal<bool>(true),
                IconImage = Expression.Literal<string>(endAirportIcon.Id)
            });
        }
    }
}
