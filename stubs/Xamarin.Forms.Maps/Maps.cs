// Stand-in for Xamarin.Forms.Maps: a geographic position, the great-circle distance between two
// positions, and the Map view that the app derives from (drawn by no renderer here).
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        private const double EarthRadiusMeters = 6371000.0;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        /// <summary>
        /// Great-circle distance by the haversine formula on a sphere of mean Earth radius.
        /// </summary>
        public static Distance BetweenPositions(Position position1, Position position2)
        {
            double lat1 = position1.Latitude * Math.PI / 180.0;
            double lat2 = position2.Latitude * Math.PI / 180.0;
            double dLat = lat2 - lat1;
            double dLon = (position2.Longitude - position1.Longitude) * Math.PI / 180.0;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return new Distance(2 * EarthRadiusMeters * Math.Asin(Math.Min(1.0, Math.Sqrt(a))));
        }
    }

    public class Map : View
    {
    }
}
