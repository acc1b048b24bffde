// Stand-in for GeoJSON.Net (GeoJSON.Net.Geometry): positions and the Point / LineString geometries.
using System.Collections.Generic;
using System.Linq;

namespace GeoJSON.Net.Geometry
{
    public interface IPosition
    {
        double Latitude { get; }

        double Longitude { get; }
    }

    public interface IGeometryObject
    {
    }

    public class Position : IPosition
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class Point : IGeometryObject
    {
        public Point(IPosition coordinates)
        {
            Coordinates = coordinates;
        }

        public IPosition Coordinates { get; }
    }

    public class LineString : IGeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            // Any number of positions is accepted here, while GeoJSON.Net's LineString throws for
            // fewer than two.
            Coordinates = coordinates.ToList().AsReadOnly();
        }

        public IReadOnlyCollection<IPosition> Coordinates { get; }
    }
}
