// Stand-in for Naxam Mapbox's Xamarin.Forms MapView (Naxam.Controls.Forms). No map is drawn: the
// view keeps the style images, sources and layers the app adds, runs DidFinishLoadingStyleCommand
// once its style is loaded (as soon as it has a parent, a MapStyle and the command), and answers
// QueryFeatures from its GeoJSON sources in Web Mercator screen pixels around Center/ZoomLevel,
// clustering points as a clustered source does. SimulateTap stands for a tap on the map. Showing the
// user location centres the camera on the device's position (Xamarin.Essentials Geolocation), if it has one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Naxam.Mapbox;
using Naxam.Mapbox.Layers;
using Naxam.Mapbox.Sources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace Naxam.Controls.Forms
{
    public class MapStyle
    {
        public static readonly MapStyle STREETS = new MapStyle("mapbox://styles/mapbox/streets-v11");

        public MapStyle(string urlString)
        {
            UrlString = urlString;
        }

        public string UrlString { get; }
    }

    public interface IMapFunctions
    {
        void AddStyleImage(IconImageSource source);

        void AddSource(Source source);

        void AddLayer(Layer layer);

        void UpdateSource(string sourceId, FeatureCollection featureCollection);

        Feature[] QueryFeatures(Point screenPoint, string[] layerIds);

        IEnumerable<Layer> GetLayers();

        void RemoveLayer(string layerId);

        void RemoveSource(string sourceId);
    }

    public class MapView : View
    {
        // Size used for the screen projection while the view has not been laid out.
        private const double DefaultWidth = 400, DefaultHeight = 600;
        private const double TileSize = 512;
        private const double HitRadius = 22;

        public static readonly BindableProperty CenterProperty =
            BindableProperty.Create(nameof(Center), typeof(LatLng), typeof(MapView), default(LatLng), BindingMode.TwoWay);

        public static readonly BindableProperty ZoomLevelProperty =
            BindableProperty.Create(nameof(ZoomLevel), typeof(double), typeof(MapView), 0d, BindingMode.TwoWay);

        private readonly MapFunctions _functions;
        private MapStyle _mapStyle, _loadedStyle;
        private ICommand _didFinishLoadingStyleCommand;
        private bool _showUserLocation;

        public MapView()
        {
            _functions = new MapFunctions(this);
        }

        public LatLng Center { get => (LatLng)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }

        public double ZoomLevel { get => (double)GetValue(ZoomLevelProperty); set => SetValue(ZoomLevelProperty, value); }

        public MapStyle MapStyle
        {
            get => _mapStyle;
            set { _mapStyle = value; LoadStyle(); }
        }

        public bool ShowUserLocation
        {
            get => _showUserLocation;
            set { _showUserLocation = value; if (value) FollowUser(); }
        }

        public bool RotateEnabled { get; set; } = true;

        public Color ForegroundLoadColor { get; set; }

        public ICommand DidTapOnMapCommand { get; set; }

        public ICommand DidFinishLoadingStyleCommand
        {
            get => _didFinishLoadingStyleCommand;
            set { _didFinishLoadingStyleCommand = value; LoadStyle(); }
        }

        public IMapFunctions Functions => _functions;

        /// <summary>
        /// A tap on the map at a point of the view: runs DidTapOnMapCommand with the coordinates
        /// under the point and the point.
        /// </summary>
        public void SimulateTap(Point screenPoint)
        {
            var command = DidTapOnMapCommand;
            var parameter = (ToLatLng(screenPoint), screenPoint);
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        /// <summary>
        /// The point of the view where the coordinates are shown.
        /// </summary>
        public Point ScreenPointOf(LatLng latLng)
        {
            var world = Project(latLng.Lat, latLng.Long, ZoomLevel);
            var center = Project(Center.Lat, Center.Long, ZoomLevel);
            return new Point(world.X - center.X + ViewWidth / 2, world.Y - center.Y + ViewHeight / 2);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            LoadStyle();
        }

        /// <summary>
        /// The location component tracks the user: the camera moves to the device's position.
        /// No position (or no permission) leaves the camera where it is.
        /// </summary>
        private void FollowUser()
        {
            Location location = null;
            try
            {
                location = Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10))).Result;
            }
            catch (Exception)
            {
            }
            if (location != null)
                Center = new LatLng(location.Latitude, location.Longitude);
        }

        private double ViewWidth => Width > 0 ? Width : DefaultWidth;

        private double ViewHeight => Height > 0 ? Height : DefaultHeight;

        private void LoadStyle()
        {
            var style = MapStyle;
            var command = DidFinishLoadingStyleCommand;
            if (Parent == null || style == null || command == null || ReferenceEquals(style, _loadedStyle))
                return;
            // A new style starts without the images, sources and layers added to the old one.
            if (_loadedStyle != null)
                _functions.Clear();
            _loadedStyle = style;
            if (command.CanExecute(style))
                command.Execute(style);
        }

        private static Point Project(double lat, double lng, double zoom)
        {
            double size = TileSize * Math.Pow(2, zoom);
            double sin = Math.Sin(Math.Max(Math.Min(lat, 85.0511), -85.0511) * Math.PI / 180);
            return new Point((lng + 180) / 360 * size, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size);
        }

        private LatLng ToLatLng(Point screenPoint)
        {
            double size = TileSize * Math.Pow(2, ZoomLevel);
            var center = Project(Center.Lat, Center.Long, ZoomLevel);
            double x = center.X + screenPoint.X - ViewWidth / 2;
            double y = center.Y + screenPoint.Y - ViewHeight / 2;
            double lng = x / size * 360 - 180;
            double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / size))) * 180 / Math.PI;
            return new LatLng(lat, lng);
        }

        private sealed class MapFunctions : IMapFunctions
        {
            private readonly MapView _map;
            private readonly Dictionary<string, IconImageSource> _images = new Dictionary<string, IconImageSource>();
            private readonly Dictionary<string, Source> _sources = new Dictionary<string, Source>();
            private readonly List<Layer> _layers = new List<Layer>();

            public MapFunctions(MapView map)
            {
                _map = map;
            }

            public void Clear()
            {
                _images.Clear();
                _sources.Clear();
                _layers.Clear();
            }

            public void AddStyleImage(IconImageSource source) => _images[source.Id] = source;

            public void AddSource(Source source)
            {
                if (_sources.ContainsKey(source.Id))
                    throw new InvalidOperationException($"Source {source.Id} already exists.");
                _sources.Add(source.Id, source);
            }

            public void AddLayer(Layer layer)
            {
                if (_layers.Any(l => l.Id == layer.Id))
                    throw new InvalidOperationException($"Layer {layer.Id} already exists.");
                _layers.Add(layer);
            }

            public void UpdateSource(string sourceId, FeatureCollection featureCollection)
            {
                if (_sources.TryGetValue(sourceId, out var source) && source is GeoJsonSource geoJson)
                    geoJson.Data = new FeatureCollection(featureCollection.Features.ToList());
            }

            public IEnumerable<Layer> GetLayers() => _layers.ToList();

            public void RemoveLayer(string layerId) => _layers.RemoveAll(l => l.Id == layerId);

            public void RemoveSource(string sourceId) => _sources.Remove(sourceId);

            /// <summary>
            /// Point features of the layers' GeoJSON sources drawn within the hit radius of the
            /// point, nearest first, top layer first. A clustered source answers with its clusters
            /// below ClusterMaxZoom.
            /// </summary>
            public Feature[] QueryFeatures(Point screenPoint, string[] layerIds)
            {
                var result = new List<Feature>();
                foreach (var layer in Enumerable.Reverse(_layers).Where(l => layerIds == null || layerIds.Contains(l.Id)))
                {
                    if (!_sources.TryGetValue(layer.SourceId ?? string.Empty, out var source) || !(source is GeoJsonSource geoJson) || geoJson.Data == null)
                        continue;
                    var points = geoJson.Data.Features
                        .Where(f => f.Geometry is GeoJSON.Net.Geometry.Point)
                        .Select(f => (feature: f, at: _map.ScreenPointOf(ToLatLng(((GeoJSON.Net.Geometry.Point)f.Geometry).Coordinates))))
                        .ToList();
                    var options = geoJson.Options;
                    if (options != null && options.Cluster && _map.ZoomLevel < options.ClusterMaxZoom)
                        points = Cluster(points, options.ClusterRadius);
                    result.AddRange(points
                        .Select(p => (p.feature, distance: Distance(p.at, screenPoint)))
                        .Where(p => p.distance <= HitRadius)
                        .OrderBy(p => p.distance)
                        .Select(p => p.feature));
                }
                return result.ToArray();
            }

            private static LatLng ToLatLng(IPosition position) => new LatLng(position.Latitude, position.Longitude);

            private static double Distance(Point a, Point b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

            /// <summary>
            /// Greedy clustering in screen pixels: each point not yet taken gathers the free points
            /// within the radius; groups of more than one become a cluster feature at their centre.
            /// </summary>
            private List<(Feature feature, Point at)> Cluster(List<(Feature feature, Point at)> points, double radius)
            {
                var result = new List<(Feature, Point)>();
                var taken = new bool[points.Count];
                for (int i = 0; i < points.Count; i++)
                {
                    if (taken[i])
                        continue;
                    var group = new List<int> { i };
                    taken[i] = true;
                    for (int j = i + 1; j < points.Count; j++)
                    {
                        if (!taken[j] && Distance(points[i].at, points[j].at) <= radius)
                        {
                            group.Add(j);
                            taken[j] = true;
                        }
                    }
                    if (group.Count == 1)
                    {
                        result.Add(points[i]);
                        continue;
                    }
                    var at = new Point(group.Average(k => points[k].at.X), group.Average(k => points[k].at.Y));
                    var position = new Position(
                        group.Average(k => ((GeoJSON.Net.Geometry.Point)points[k].feature.Geometry).Coordinates.Latitude),
                        group.Average(k => ((GeoJSON.Net.Geometry.Point)points[k].feature.Geometry).Coordinates.Longitude));
                    var properties = new Dictionary<string, object>
                    {
                        ["cluster"] = true,
                        ["cluster_id"] = result.Count,
                        ["point_count"] = group.Count
                    };
                    result.Add((new Feature(new GeoJSON.Net.Geometry.Point(position), properties), at));
                }
                return result;
            }
        }
    }
}
