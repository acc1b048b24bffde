// Stand-in for Naxam Mapbox (namespaces Naxam.Mapbox, .Annotations, .Expressions, .Layers,
// .Sources): coordinates, style images, expressions, layers and sources as plain data that the
// MapView stand-in keeps.
using System;
using Xamarin.Forms;
using GeoJSON.Net.Feature;

namespace Naxam.Mapbox
{
    public struct LatLng : IEquatable<LatLng>
    {
        public LatLng(double lat, double lng)
        {
            Lat = lat;
            Long = lng;
        }

        public double Lat { get; }

        public double Long { get; }

        public bool Equals(LatLng other) => Lat == other.Lat && Long == other.Long;

        public override bool Equals(object obj) => obj is LatLng other && Equals(other);

        public override int GetHashCode() => Lat.GetHashCode() * 397 ^ Long.GetHashCode();

        public static bool operator ==(LatLng left, LatLng right) => left.Equals(right);

        public static bool operator !=(LatLng left, LatLng right) => !left.Equals(right);
    }

    /// <summary>
    /// An image registered in the map style under Id (the file name for file images).
    /// </summary>
    public class IconImageSource
    {
        public IconImageSource(string id, ImageSource source)
        {
            Id = id;
            Source = source;
        }

        public string Id { get; }

        public ImageSource Source { get; }

        public static implicit operator IconImageSource(ImageSource source)
        {
            return source == null ? null : new IconImageSource((source as FileImageSource)?.File ?? Guid.NewGuid().ToString(), source);
        }
    }
}

namespace Naxam.Mapbox.Annotations
{
    public class SymbolAnnotation
    {
        public string Id { get; set; }

        public LatLng Coordinates { get; set; }

        public IconImageSource IconImage { get; set; }

        public float IconSize { get; set; }

        public bool IsDraggable { get; set; }
    }
}

namespace Naxam.Mapbox.Expressions
{
    /// <summary>
    /// A style expression: an operator and its arguments ("literal", "get", "to-string").
    /// </summary>
    public class Expression
    {
        /// <summary>
        /// Only three operators can be built here, through Literal, Get and ToString, while the
        /// Mapbox style specification defines many more, such as match, case and interpolate.
        /// </summary>
        private Expression(string op, params object[] arguments)
        {
            Operator = op;
            Arguments = arguments;
        }

        public string Operator { get; }

        public object[] Arguments { get; }

        public static Expression Literal<T>(T value) => new Expression("literal", value);

        public static Expression Get(string key) => new Expression("get", key);

        public static Expression ToString(Expression input) => new Expression("to-string", input);

        public static implicit operator Expression(bool value) => Literal(value);

        public static implicit operator Expression(float value) => Literal(value);

        public static implicit operator Expression(string value) => Literal(value);

        public static implicit operator Expression(float[] value) => Literal(value);

        public static implicit operator Expression(Color value) => Literal(value);
    }
}

namespace Naxam.Mapbox.Layers
{
    using Naxam.Mapbox.Expressions;

    public abstract class Layer
    {
        protected Layer(string id, string sourceId)
        {
            Id = id;
            SourceId = sourceId;
        }

        public string Id { get; }

        public string SourceId { get; }
    }

    public class SymbolLayer : Layer
    {
        public SymbolLayer(string id, string sourceId) : base(id, sourceId)
        {
        }

        public Expression IconAllowOverlap { get; set; }

        public Expression IconImage { get; set; }

        public Expression IconOffset { get; set; }

        public Expression IconSize { get; set; }

        public Expression TextField { get; set; }

        public Expression TextSize { get; set; }

        public Expression TextColor { get; set; }

        public Expression TextIgnorePlacement { get; set; }

        public Expression TextOffset { get; set; }

        public Expression TextAllowOverlap { get; set; }
    }

    public class LineLayer : Layer
    {
        public LineLayer(string id, string sourceId) : base(id, sourceId)
        {
        }

        public Expression LineCap { get; set; }

        public Expression LineJoin { get; set; }

        public Expression LineBlur { get; set; }

        public Expression LineWidth { get; set; }

        public Expression LineColor { get; set; }
    }
}

namespace Naxam.Mapbox.Sources
{
    public abstract class Source
    {
        public string Id { get; set; }
    }

    public class GeoJsonOptions
    {
        public bool Cluster { get; set; }

        public int ClusterMaxZoom { get; set; } = 14;

        public int ClusterRadius { get; set; } = 50;
    }

    public class GeoJsonSource : Source
    {
        public GeoJsonSource()
        {
        }

        public GeoJsonSource(string id, FeatureCollection data)
        {
            Id = id;
            Data = data;
        }

        public FeatureCollection Data { get; set; }

        public GeoJsonOptions Options { get; set; }
    }

    /// <summary>
    /// Tiles served from Url; their features are not available to queries here.
    /// </summary>
    public class VectorSource : Source
    {
        public VectorSource(string id, string url)
        {
            Id = id;
            Url = url;
        }

        public string Url { get; }
    }
}
