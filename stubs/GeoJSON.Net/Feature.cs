// Stand-in for GeoJSON.Net (GeoJSON.Net.Feature): a feature is a geometry with an id and properties.
using System.Collections.Generic;
using GeoJSON.Net.Geometry;

namespace GeoJSON.Net.Feature
{
    public class Feature
    {
        public Feature(IGeometryObject geometry, IDictionary<string, object> properties = null, string id = null)
        {
            Geometry = geometry;
            Properties = properties ?? new Dictionary<string, object>();
            Id = id;
        }

        public IGeometryObject Geometry { get; }

        public IDictionary<string, object> Properties { get; }

        public string Id { get; }
    }

    public class FeatureCollection
    {
        public FeatureCollection(List<Feature> features)
        {
            // A null list is kept here, while GeoJSON.Net's FeatureCollection throws
            // ArgumentNullException for it.
            Features = features;
        }

        public List<Feature> Features { get; }
    }
}
